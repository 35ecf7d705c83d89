/*
 * Keeps a process-wide registry of subscriptions keyed by the id the server returns, and manages
 * their lifetime at the server. Adding subscribes and registers the result. Removing all
 * unsubscribes per address and then drops the registrations. Refreshing polls registered ids and
 * raises SubscriptionTriggered on the ones the server reports. The static constructor hooks
 * endpoint notifications and arms a one-shot thread-pool wait whose callback polls every
 * registered subscription and re-arms itself, which keeps the refresh cycle running. Ids from
 * notifications or polls that are not in the registry are ignored, and all operations share one
 * tracker.
 */
using SolbeNex.Exchange.Properties;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace SolbeNex.Exchange.WebDav
{
    static class SubscriptionManager
    {
        #region fields

        private static readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        /// <summary>
        /// Entries are added only by AddInternal and removed only through RemoveRegistration, after
        /// a cancel or a remove-all.
        /// </summary>
        private static readonly ConcurrentDictionary<long, Subscription> _Subscriptions = new ConcurrentDictionary<long, Subscription>();

        public static readonly TimeSpan DefaultRefeshInterval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Delay used when re-arming after an automatic refresh; it equals _RefreshInterval after a
        /// success and is shortened after a failure.
        /// </summary>
        private static TimeSpan _InteralRefreshInterval;
        private static TimeSpan _RefreshInterval;
        /// <summary>
        /// Each registration on this handle passes executeOnlyOnce true, so the callback runs at
        /// most once per registration and must register again to continue.
        /// </summary>
        private static readonly AutoResetEvent _RefreshWaitHandle;

        #endregion

        #region constructor and initialization

        static SubscriptionManager()
        {
            SubscriptionEndPoint.SubscriptionNotificationReceived += SubscriptionEndPoint_SubscriptionNotificationReceived;
            _RefreshWaitHandle = new AutoResetEvent(false);
            _RefreshInterval = DefaultRefeshInterval;
            // The first wait uses the interval current at type initialization; later changes take
            // effect only when the callback re-arms.
            ThreadPool.RegisterWaitForSingleObject(_RefreshWaitHandle, AutoRefresh_TimedCallback, null, (long)_RefreshInterval.TotalMilliseconds, true);
        }

        #endregion

        #region properties

        public static TimeSpan RefreshInterval
        {
            get { return _RefreshInterval; }
            set
            {
                // Rejected while any subscription exists, because each one was subscribed with a
                // lifetime of twice the interval in force at that time.
                if (_Subscriptions.Count > 0)
                    throw new InvalidOperationException(Resources.SubscriptionManagerHasActiveSubriptions);
                _RefreshInterval = value;
                // A wait that is already pending keeps its old timeout; the new value applies from
                // the next re-arm.
                _InteralRefreshInterval = value;
            }
        }

        public static int Count
        {
            get { return _Subscriptions.Count; }
        }

        #endregion

        #region methods

        #region subscription handling

        /// <summary>
        /// An unknown id is a no-op, so calling this twice for the same id is harmless.
        /// </summary>
        internal static void RemoveRegistration(long subscriptionId)
        {
            if (_Subscriptions.ContainsKey(subscriptionId))
                _Subscriptions.TryRemove(subscriptionId, out _);
        }

        #endregion

        #region autorefesh of registrations

        /// <summary>
        /// The timedOut flag is not used. With no subscriptions, the callback re-arms for the full
        /// interval without contacting the server.
        /// </summary>
        private static void AutoRefresh_TimedCallback(object state, bool timedOut)
        {
            if (_Subscriptions.Count > 0)
            {
                var operation = GetRefreshOperation();
                operation.Completed += AutoRefreshInternalCompleted;
                operation.Run();
            }
            else
                ThreadPool.RegisterWaitForSingleObject(_RefreshWaitHandle, AutoRefresh_TimedCallback, null, (long)_RefreshInterval.TotalMilliseconds , true);
        }

        private static void AutoRefreshInternalCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // After an error, the retry delay is half the interval but at least 10 seconds: 5
            // minutes gives 2.5 minutes, and 15 seconds gives 10 seconds.
            if (e.Error != null)
                _InteralRefreshInterval = TimeSpan.FromTicks(Math.Max(_RefreshInterval.Ticks / 2, TimeSpan.FromSeconds(10).Ticks));
            else
                _InteralRefreshInterval = _RefreshInterval;
            ThreadPool.RegisterWaitForSingleObject(_RefreshWaitHandle, AutoRefresh_TimedCallback, null, (long)_InteralRefreshInterval.TotalMilliseconds, true);
        }

        #region notification handling

        private static void SubscriptionEndPoint_SubscriptionNotificationReceived(object sender, SubscriptionNotificationEventArgs e)
        {
            // The confirmation poll runs with raiseEvents false, so each registered id is
            // signalled only by the loop below.
            ConfirmNotificationsAsync(e.SubscriptionIds);
            foreach (var subscriptionId in e.SubscriptionIds)
            {
                if (_Subscriptions.ContainsKey(subscriptionId))
                    _Subscriptions[subscriptionId].OnSubscriptionTriggered(EventArgs.Empty);
            }
        }

        #endregion

        #endregion

        #region Add

        /// <summary>
        /// Completes with the registered Subscription; the id becomes known only after the server
        /// answers.
        /// </summary>
        public static AsyncOperation<Subscription> GetAddOperation(Uri address, SubscriptionType subscriptionType, Depth depth, object userState, Connection connection)
        {
            return new AsyncOperation<Subscription>("Add", AddInternal(address, subscriptionType, depth, connection), _OperationTracker, true, userState);
        }

        private static IEnumerable<OperationAction> AddInternal(Uri address, SubscriptionType subscriptionType, Depth depth, Connection connection)
        {
            Subscription subscription;
            // The endpoint is started before subscribing, and its Path is passed to the server as
            // the notification target.
            SubscriptionEndPoint.Start();
            var methods = new Methods(address, connection);
            // The requested lifetime is twice RefreshInterval, which is 10 minutes at the default
            // 5-minute interval.
            var operation = methods.Subscribe(subscriptionType, depth, SubscriptionEndPoint.Path, TimeSpan.FromTicks(RefreshInterval.Ticks * 2));
            yield return new NestedOperation(operation);
            subscription = new Subscription(operation.Result, address, connection);
            ((IDictionary<long, Subscription>)_Subscriptions).Add(operation.Result, subscription);
            yield return new OperationResult<Subscription>(subscription);
        }

        #endregion

        #region Confirmation of received notifications

        /// <summary>
        /// Only ids still registered are polled; the operation is started and not awaited, and its
        /// result is unused.
        /// </summary>
        private static void ConfirmNotificationsAsync(IEnumerable<long> subscriptionIds)
        {
            var list = new List<Subscription>();
            foreach (long item in subscriptionIds)
            {
                if (_Subscriptions.ContainsKey(item))
                    list.Add(_Subscriptions[item]);
            }
            GetRefreshOperation(list, false).Run();
        }

        #endregion

        #region RemoveAll

        public static AsyncOperation GetRemoveAllOperation()
        {
            return new AsyncOperation("RemoveAll", RemoveAllInternal(), _OperationTracker);
        }

        private static IEnumerable<OperationAction> RemoveAllInternal()
        {
            // Subscriptions are grouped by address, so each address gets one Unsubscribe call
            // carrying all of its ids.
            var list = GroupSubscriptionsByUrl(_Subscriptions.Values);
            var operations = new List<NestedOperation>();
            foreach (var item in list)
            {
                var methods = new Methods(item.Key, item.Value[0].Connection);
                operations.Add(new NestedOperation(methods.Unsubscribe(item.Value.ConvertAll<long>(delegate (Subscription input) { return input.SubscriptionId; }))));
            }
            // Registrations are removed only after the parallel unsubscribe step has returned.
            yield return new ParallelOperation(2, operations);
            foreach (var item in list)
                item.Value.ForEach(delegate (Subscription input) { RemoveRegistration(input.SubscriptionId); });
        }

        #endregion

        #region Refresh

        public static AsyncOperation GetRefreshOperation()
        {
            return GetRefreshOperation(_Subscriptions.Values, true);
        }

        private static AsyncOperation<IList<Subscription>> GetRefreshOperation(IEnumerable<Subscription> subscriptions, bool raiseEvents)
        {
            return new AsyncOperation<IList<Subscription>>("Refresh", RefreshInternal(subscriptions, raiseEvents), _OperationTracker, true, null);
        }

        /// <summary>
        /// Example: subscriptions 1 and 2 at address A and 3 at B give two polls; if A returns [2]
        /// and B returns [], the result is [subscription 2].
        /// </summary>
        private static IEnumerable<OperationAction> RefreshInternal(IEnumerable<Subscription> subscriptions, bool raiseEvents)
        {
            var list = GroupSubscriptionsByUrl(subscriptions);
            var operations = new List<NestedOperation>();
            foreach (var item in list)
            {
                var methods = new Methods(item.Key, item.Value[0].Connection);
                operations.Add(new NestedOperation(methods.Poll(item.Value.ConvertAll<long>(delegate (Subscription input) { return input.SubscriptionId; }))));
            }
            yield return new ParallelOperation(2, operations);

            var subscriptionsTriggered = new List<Subscription>();
            foreach (var operation in operations)
            {
                // Each poll is expected to yield the list of triggered ids.
                var internalOperation = (AsyncOperation<IList<long>>)operation.Operation;
                foreach (long subscriptionId in internalOperation.Result)
                {
                    // Ids removed while the poll was running are skipped.
                    if (_Subscriptions.ContainsKey(subscriptionId))
                    {
                        var subscription = _Subscriptions[subscriptionId];
                        subscriptionsTriggered.Add(subscription);
                        if (raiseEvents)
                        {
                            // The event is raised through Send on the poll operation's
                            // SynchronizationContext, so this step waits for the handler to
                            // finish.
                            internalOperation.SynchronizationContext.Send(delegate (object s) { ((Subscription)s).OnSubscriptionTriggered(EventArgs.Empty); }, subscription);
                        }
                    }
                }
            }
            yield return new OperationResult<IList<Subscription>>(subscriptionsTriggered);
        }

        #endregion

        #region GroupSubscriptionsByUrl

        /// <summary>
        /// The lists keep input order, so item.Value[0] is the first subscription seen for an
        /// address, and its Connection is used for the whole group.
        /// </summary>
        private static Dictionary<Uri, List<Subscription>> GroupSubscriptionsByUrl(IEnumerable<Subscription> subscriptions)
        {
            var list = new Dictionary<Uri, List<Subscription>>();
            foreach (Subscription subscription in subscriptions)
            {
                if (!list.ContainsKey(subscription.Address))
                    list[subscription.Address] = new List<Subscription>();
                list[subscription.Address].Add(subscription);
            }
            return list;
        }

        #endregion

        #endregion
    }
}
