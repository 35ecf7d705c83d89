using SolbeNex.Exchange.Properties;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolbeNex.Exchange.WebDav
{
    public sealed class Subscription : ObjectBase
    {
        #region fields

        private readonly long _SubscriptionId;

        #endregion

        #region constructor/destructor

        internal Subscription(long subscriptionId, Uri address, Connection connection)
            : base(address, connection)
        {
            _SubscriptionId = subscriptionId;
        }

        #endregion

        #region properties

        internal long SubscriptionId
        {
            get { return _SubscriptionId; }
        }

        #endregion

        #region methods

        #region EventHandler [event]

        /// <summary>
        /// Raises the <see cref="SubscriptionTriggered"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        internal void OnSubscriptionTriggered(EventArgs e)
        {
            if (SubscriptionTriggered != null)
                SubscriptionTriggered(this, e);
        }

        #endregion

        #region CancelAsync [method]

        /// <summary>
        /// Raises the <see cref="CancelCompleted"/> event.
        /// </summary>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains event data.</param>
        internal void OnCancelCompleted(AsyncCompletedEventArgs e)
        {
            if (CancelCompleted != null)
                CancelCompleted(this, e);
        }

        /// <summary>
        /// Sends a message to the server asking to terminate the subscription.<para/>
        /// If the subscription is terminated manually by calling this method, no <see cref="SubscriptionTriggered"/> event will ever be fired.
        /// </summary>
        public void Cancel()
        {
            GetCancelOperation().RunSynchronously();
        }

        /// <summary>
        /// Asynchronously sends a message to the server asking to terminate the subscription.<para/>
        /// If the subscription is terminated manually by calling this method, no <see cref="SubscriptionTriggered"/> event will ever be fired.
        /// </summary>
        public void CancelAsync()
        {
            var retval = GetCancelOperation();
            retval.Completed += delegate (object sender, AsyncCompletedEventArgs e)
            {
                OnCancelCompleted(new AsyncCompletedEventArgs(e.Error, false, null));
            };
            retval.Run();
        }

        /// <summary>
        /// Returns an object implementing the <see cref="IAsyncOperation"/> interface which terminates the subscription.
        /// </summary>
        /// <returns>An <see cref="IAsyncOperation"/> instance.</returns>
        public AsyncOperation GetCancelOperation()
        {
            return new AsyncOperation("Cancel", CancelInternal(), OperationsTracker);
        }

        private IEnumerable<OperationAction> CancelInternal()
        {
            var operation = Methods.Unsubscribe(new long[] { _SubscriptionId });
            yield return new NestedOperation(operation);

            SubscriptionManager.RemoveRegistration(_SubscriptionId);
        }

        #endregion

        #region RefreshAsync [Method]

        /// <summary>
        /// Raises the <see cref="RefreshCompleted"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
        internal void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (RefreshCompleted != null)
                RefreshCompleted(this, e);
        }

        /// <summary>
        /// Sends the refresh subscription message to the server.
        /// </summary>
        public void Refresh()
        {
            GetRefreshOperation().RunSynchronously();
        }

        /// <summary>
        /// Sends the refresh subscription message to the server in a background thread.<para/>
        /// If the entity has no subscription, a <see cref="SubscriptionTriggered"/> event is not fired. Only calling this method will possibly result in a <see cref="SubscriptionTriggered"/> event.
        /// </summary>
        public void RefreshAsync()
        {
            var operation = GetRefreshOperation();
            operation.Completed += delegate (object sender, AsyncCompletedEventArgs e)
            {
                OnRefreshCompleted(new AsyncCompletedEventArgs(e.Error, false, null));
            };
            operation.Run();
        }

        /// <summary>
        /// Returns an instance of an object implementing the <see cref="IAsyncOperation"/> interface which encapsules the asynchronous refresh of the <see cref="Subscription"/>.
        /// </summary>
        /// <returns>An <see cref="IAsyncOperation"/> instance.</returns>
        public AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", RefreshInternal(), OperationsTracker);
        }

        private IEnumerable<OperationAction> RefreshInternal()
        {
            var operation = Methods.Poll(new long[] { _SubscriptionId });
            yield return new NestedOperation(operation);

            if (operation.Result.Contains(_SubscriptionId))
                OnSubscriptionTriggered(EventArgs.Empty);
        }

        #endregion

        #region events

        /// <summary>
        /// Occurs when a server sends a SubscriptionTriggered event.
        /// </summary>
        public event EventHandler SubscriptionTriggered;

        /// <summary>
        /// Occurs when the <see cref="Cancel()"/> method is completed.
        /// </summary>
        public event AsyncCompletedEventHandler CancelCompleted;

        /// <summary>
        /// Occurs when the <see cref="Refresh()"/> method is completed.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted;

        #endregion

        #endregion
    }
}
