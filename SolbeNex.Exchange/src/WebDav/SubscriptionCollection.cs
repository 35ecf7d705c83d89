/*
 * Keeps the server subscriptions of one connection, keyed by the id the server returns, and a
 * local SubscriptionEndPoint that receives their notifications. Add starts the endpoint and
 * subscribes, and Refresh polls all subscriptions with one Poll per URL, triggering each
 * subscription the poll returns. A one-shot thread-pool wait on an AutoResetEvent drives the
 * automatic refresh, and each callback path re-arms it. Notifications from the endpoint are
 * confirmed by a poll that raises no events, then triggered directly. Dispose stops the timer
 * chain, unsubscribes everything and then disposes the endpoint.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using SolbeNex.Threading;
using SolbeNex.Exchange.WebDav.Request;
using SolbeNex.DirectoryServices;
using System.ComponentModel;

namespace SolbeNex.Exchange.WebDav
{
  public class SubscriptionCollection : ObjectBase, IEnumerable<Subscription>
  {
    /// <summary>
    /// Used as the refresh period until RefreshInterval is set; the server lifetime requested at
    /// Add is twice the interval, which gives 10 minutes at this default.
    /// </summary>
    public static readonly TimeSpan DefaultRefeshInterval = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Concurrent because the timer callbacks run on thread-pool threads while callers add and
    /// remove entries.
    /// </summary>
    private ConcurrentDictionary<long, Subscription> _Subscriptions;
    private SubscriptionEndPoint _SubscriptionEndPoint;
    private TimeSpan _RefreshInterval;
    /// <summary>
    /// The delay actually used after a failed automatic refresh; a successful refresh resets it to
    /// _RefreshInterval.
    /// </summary>
    private TimeSpan _InteralRefreshInterval;
    private bool _Disposing;
    /// <summary>
    /// Signalled only by Dispose, which wakes a pending wait early; otherwise every wait ends by
    /// timing out after the interval.
    /// </summary>
    private AutoResetEvent _RefreshWaitHandle;

    public event EventHandler<SubscriptionAddedEventArgs> AddCompleted;
    public event AsyncCompletedEventHandler RefreshCompleted;
    public event AsyncCompletedEventHandler RemoveAllCompleted;

    public SubscriptionCollection(Connection connection)
      : base(connection.CreateUrl("/"), connection)
    {
      this.Initialize();
    }

    /// <summary>
    /// The refresh interval of the subscriptions.
    /// </summary>
    public TimeSpan RefreshInterval
    {
      get
      {
        return this._RefreshInterval;
      }
      set
      {
        // The interval can't change while subscriptions exist, because their server lifetime was
        // requested as twice the interval that was in force when they were added.
        if(this._Subscriptions.Count > 0)
        {
          throw new InvalidOperationException(Properties.Resources.SubscriptionManagerHasActiveSubriptions);
        }

        this._RefreshInterval = value;
        this._InteralRefreshInterval = value;
      }
    }

    public int Port
    {
      get
      {
        return this._SubscriptionEndPoint.Port;
      }
      set
      {
        this._SubscriptionEndPoint.Port = value;
      }
    }

    private void Initialize()
    {
      this._Subscriptions = new ConcurrentDictionary<long, Subscription>();
      this._SubscriptionEndPoint = new SubscriptionEndPoint();
      // Hooked before any Add can start the endpoint, so no notification arrives without a
      // handler.
      this._SubscriptionEndPoint.SubscriptionNotificationReceived += new EventHandler<SubscriptionNotificationEventArgs>(this.SubscriptionEndPoint_SubscriptionNotificationReceived);
      this._RefreshWaitHandle = new AutoResetEvent(false);

      this._RefreshInterval = DefaultRefeshInterval;
      // With executeOnlyOnce set to true, the wait fires only once, so every callback path must
      // register it again. This first wait always uses the default interval, because it is
      // registered in the constructor before RefreshInterval can be set.
      ThreadPool.RegisterWaitForSingleObject(this._RefreshWaitHandle, new WaitOrTimerCallback(this.AutoRefresh_TimedCallback), null, (long)this._RefreshInterval.TotalMilliseconds, true);
    }

    public int Count
    {
      get
      {
        return this._Subscriptions.Count;
      }
    }

    internal void RemoveRegistration(long subscriptionId)
    {
      // An id that isn't registered is ignored.
      if(this._Subscriptions.ContainsKey(subscriptionId))
      {
        this._Subscriptions.TryRemove(subscriptionId, out _);
      }
    }

    private void AutoRefresh_TimedCallback(object state, bool timedOut)
    {
      // Dispose sets the flag before signalling, so this callback clears the handle and doesn't
      // re-register, which ends the refresh chain.
      if(this._Disposing)
      {
        this._RefreshWaitHandle = null;
        return;
      }

      // With subscriptions present, the completion and error handlers re-arm the timer; with none,
      // it is re-armed here straight away.
      if(this._Subscriptions.Count > 0)
      {
        AsyncOperation operation = this.GetRefreshOperation();
        operation.Error += new EventHandler<ExceptionEventArgs>(this.AutoRefreshInternalError);
        operation.Completed += new EventHandler<CompletedEventArgs>(this.AutoRefreshInternalCompleted);
        operation.Run();
      }
      else
      {
        ThreadPool.RegisterWaitForSingleObject(this._RefreshWaitHandle, new WaitOrTimerCallback(this.AutoRefresh_TimedCallback), null, (long)this._RefreshInterval.TotalMilliseconds, true);
      }
    }

    private void AutoRefreshInternalCompleted(object sender, CompletedEventArgs e)
    {
      this._InteralRefreshInterval = this._RefreshInterval;
      ThreadPool.RegisterWaitForSingleObject(this._RefreshWaitHandle, new WaitOrTimerCallback(this.AutoRefresh_TimedCallback), null, (long)this._RefreshInterval.TotalMilliseconds, true);
    }

    private void AutoRefreshInternalError(object sender, ExceptionEventArgs e)
    {
      // Backs off to half the interval, but never below 10 seconds: 5 minutes gives 2.5 minutes,
      // and 15 seconds gives 10 seconds.
      this._InteralRefreshInterval = TimeSpan.FromTicks(Math.Max(this._RefreshInterval.Ticks / 2, TimeSpan.FromSeconds(10).Ticks));
      ThreadPool.RegisterWaitForSingleObject(this._RefreshWaitHandle, new WaitOrTimerCallback(this.AutoRefresh_TimedCallback), null, (long)this._InteralRefreshInterval.TotalMilliseconds, true);
    }

    private void SubscriptionEndPoint_SubscriptionNotificationReceived(object sender, SubscriptionNotificationEventArgs e)
    {
      // The confirming poll runs with events off, so only the loop below triggers subscriptions;
      // ids that are no longer registered are skipped.
      this.ConfirmNotificationsAsync(e.SubscriptionIds);

      foreach(long id in e.SubscriptionIds)
      {
        if(this._Subscriptions.ContainsKey(id))
        {
          this._Subscriptions[id].OnSubscriptionTriggered(EventArgs.Empty);
        }
      }
    }

    protected virtual void OnAddCompleted(SubscriptionAddedEventArgs e)
    {
      if(this.AddCompleted != null)
      {
        this.AddCompleted(this, e);
      }
    }

    protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
    {
      if(this.RefreshCompleted != null)
      {
        this.RefreshCompleted(this, e);
      }
    }

    public Subscription Add(ItemBase item, SubscriptionType subscriptionType, Depth depth)
    {
      using(AsyncOperation<Subscription> operation = this.GetAddOperation(item, subscriptionType, depth))
      {
        operation.RunSynchronously();
        return operation.StatusInformation;
      }
    }

    public Subscription Add(Item item, SubscriptionType subscriptionType, Depth depth)
    {
      if(item == null)
      {
        throw new ArgumentNullException("item");
      }
      return this.Add(item.BaseItem, subscriptionType, depth);
    }

    public void AddAsync(ItemBase item, SubscriptionType subscriptionType, Depth depth)
    {
      // The order is initiate, then register after the handlers are attached; both handlers
      // unregister, so each started operation is unregistered once.
      AsyncOperationContext.InitiatePendingAsyncOperation();

      AsyncOperation operation = this.GetAddOperation(item, subscriptionType, depth);
      operation.Error += new EventHandler<ExceptionEventArgs>(this.AddInternalError);
      operation.Completed += new EventHandler<CompletedEventArgs>(this.AddInternalCompleted);
      AsyncOperationContext.RegisterPendingAsyncOperation(operation);
      operation.Run();
    }

    private void AddInternalCompleted(object sender, CompletedEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();

      var operation = (AsyncOperation<Subscription>)sender;

      // A missing result is reported as a cancelled add rather than an error.
      if(operation.StatusInformation != null)
      {
        this.OnAddCompleted(new SubscriptionAddedEventArgs(operation.StatusInformation, null, false, null));
      }
      else
      {
        this.OnAddCompleted(new SubscriptionAddedEventArgs(null, null, true, null));
      }
    }

    private void AddInternalError(object sender, ExceptionEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();
      this.OnAddCompleted(new SubscriptionAddedEventArgs(null, e.Exception, false, null));
    }

    public AsyncOperation<Subscription> GetAddOperation(ItemBase item, SubscriptionType subscriptionType, Depth depth)
    {
      return new AsyncOperation<Subscription>(this.AddInternal(item.Url, subscriptionType, depth));
    }

    public AsyncOperation<Subscription> GetAddOperation(Item item, SubscriptionType subscriptionType, Depth depth)
    {
      return this.GetAddOperation(item.BaseItem, subscriptionType, depth);
    }

    /// <summary>
    /// As an iterator, this body starts the endpoint and subscribes only when the operation runs,
    /// not when GetAddOperation is called.
    /// </summary>
    private IEnumerable<OperationAction> AddInternal(Uri url, SubscriptionType subscriptionType, Depth depth)
    {
      this._SubscriptionEndPoint.Start();

      using(var operation = this.Methods.Subscribe(url, subscriptionType, depth, this._SubscriptionEndPoint.Url, TimeSpan.FromTicks(this.RefreshInterval.Ticks * 2)))
      {
        yield return new NestedOperation(operation, false);
        Subscription subscription = new Subscription(operation.Result, url, this.Connection);
        ((IDictionary<long, Subscription>)this._Subscriptions).Add(operation.Result, subscription);
        yield return new OperationResult<Subscription>(subscription);
      }
    }

    /// <summary>
    /// Refreshes all registered subscriptions.
    /// </summary>
    public void Refresh()
    {
      using(AsyncOperation operation = this.GetRefreshOperation())
      {
        operation.RunSynchronously();
      }
    }

    public void RefreshAsync()
    {
      AsyncOperationContext.InitiatePendingAsyncOperation();

      AsyncOperation operation = this.GetRefreshOperation();
      AsyncOperationContext.RegisterPendingAsyncOperation(operation);
      operation.Error += new EventHandler<ExceptionEventArgs>(this.RefreshInternalError);
      operation.Completed += new EventHandler<CompletedEventArgs>(this.RefreshInternalCompleted);
      operation.Run();
    }

    private void RefreshInternalCompleted(object sender, CompletedEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();

      // Any status other than RanToCompletion is reported as cancelled, with no error attached.
      if(e.Status == OperationStatus.RanToCompletion)
      {
        this.OnRefreshCompleted(new AsyncCompletedEventArgs(null, false, null));
      }
      else
      {
        this.OnRefreshCompleted(new AsyncCompletedEventArgs(null, true, null));
      }
    }

    /// <summary>
    /// Polls only the notified ids that are still registered, and doesn't wait for the poll to
    /// finish.
    /// </summary>
    private void ConfirmNotificationsAsync(IEnumerable<long> subscriptionIds)
    {
      List<Subscription> subscriptions = new List<Subscription>();
      foreach(long id in subscriptionIds)
      {
        if(this._Subscriptions.ContainsKey(id))
        {
          subscriptions.Add(this._Subscriptions[id]);
        }
      }

      AsyncOperation operation = this.GetRefreshOperation(subscriptions, false);
      operation.Run();
    }

    private void RefreshInternalError(object sender, ExceptionEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();
      this.OnRefreshCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
    }

    #region RemoveAll

    public void RemoveAll()
    {
      using(AsyncOperation operation = this.GetRemoveAllOperation())
      {
        operation.RunSynchronously();
      }
    }

    public void RemoveAllAsync()
    {
      AsyncOperationContext.InitiatePendingAsyncOperation();
      AsyncOperation operation = this.GetRemoveAllOperation();
      operation.Error += new EventHandler<ExceptionEventArgs>(this.RemoveAllInternalError);
      operation.Completed += new EventHandler<CompletedEventArgs>(this.RemoveAllInternalCompleted);
      AsyncOperationContext.RegisterPendingAsyncOperation(operation);
      operation.Run();
    }

    private void RemoveAllInternalCompleted(object sender, CompletedEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();

      if(e.Status == OperationStatus.RanToCompletion)
      {
        this.OnRemoveAllCompleted(new AsyncCompletedEventArgs(null, false, null));
      }
      else
      {
        this.OnRemoveAllCompleted(new AsyncCompletedEventArgs(null, true, null));
      }
    }

    protected virtual void OnRemoveAllCompleted(AsyncCompletedEventArgs e)
    {
      if(this.RemoveAllCompleted != null)
      {
        this.RemoveAllCompleted(this, e);
      }
    }

    private void RemoveAllInternalError(object sender, ExceptionEventArgs e)
    {
      AsyncOperationContext.UnregisterPendingAsyncOperation();
      this.OnRemoveAllCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
    }

    public AsyncOperation GetRemoveAllOperation()
    {
      return new AsyncOperation(this.RemoveAllInternal());
    }

    private IEnumerable<OperationAction> RemoveAllInternal()
    {
      // Reads the registered subscriptions when the operation runs, grouped so each URL gets a
      // single Unsubscribe call.
      Dictionary<Uri, IList<long>> subscriptionsByUrl = GroupSubscriptionIdsByUrl(this._Subscriptions.Values);

      List<NestedOperation> operations = new List<NestedOperation>();
      foreach(KeyValuePair<Uri, IList<long>> pair in subscriptionsByUrl)
      {
        operations.Add(new NestedOperation(this.Methods.Unsubscribe(pair.Key, pair.Value), false));
      }

      yield return new ParallelOperations(operations, 2);

      // make sure all operations are disposed
      foreach(var operation in operations)
      {
        operation.Operation.Dispose();
      }

      // the unsubscribed ids are no longer registered
      foreach(KeyValuePair<Uri, IList<long>> pair in subscriptionsByUrl)
      {
        foreach(long id in pair.Value)
        {
          this.RemoveRegistration(id);
        }
      }
    }
    #endregion

    /// <summary>
    /// Polls every registered subscription and raises OnSubscriptionTriggered for each id the poll
    /// returns.
    /// </summary>
    public AsyncOperation<IList<Subscription>> GetRefreshOperation()
    {
      return this.GetRefreshOperation(this._Subscriptions.Values, true);
    }

    private AsyncOperation<IList<Subscription>> GetRefreshOperation(IEnumerable<Subscription> subscriptions, bool raiseEvents)
    {
      return new AsyncOperation<IList<Subscription>>(this.RefreshInternal(subscriptions, raiseEvents));
    }

    private IEnumerable<OperationAction> RefreshInternal(IEnumerable<Subscription> subscriptions, bool raiseEvents)
    {
      // Subscriptions 1 and 2 on URL A and subscription 3 on URL B group into {A: [1, 2], B: [3]},
      // which means two Poll requests.
      Dictionary<Uri, IList<long>> subscriptionsByUrl = GroupSubscriptionIdsByUrl(subscriptions);

      List<NestedOperation> operations = new List<NestedOperation>();
      foreach(KeyValuePair<Uri, IList<long>> pair in subscriptionsByUrl)
      {
        operations.Add(new NestedOperation(this.Methods.Poll(pair.Key, pair.Value), false));
      }

      yield return new ParallelOperations(operations, 2);

      List<Subscription> subscriptionList = new List<Subscription>();

      // make sure all operations are disposed
      foreach(var operation in operations)
      {
        // The cast goes through object because the static type of NestedOperation.Operation can't
        // be converted to the poll's result type directly.
        AsyncOperation<RequestStatus, IList<long>> op = (AsyncOperation<RequestStatus, IList<long>>)(object)operation.Operation;
        foreach(long id in op.Result)
        {
          // Ids returned by the poll but no longer registered are left out of the result and raise
          // no event.
          if(this._Subscriptions.ContainsKey(id))
          {
            Subscription subscription = this._Subscriptions[id];
            subscriptionList.Add(subscription);

            if(raiseEvents)
            {
              // we must make sure the event is fired in the right context
              op.SynchronizationContext.Send(s => ((Subscription)s).OnSubscriptionTriggered(EventArgs.Empty), subscription);
            }
          }
        }
        op.Dispose();
      }

      // The result lists only subscriptions whose ids came back from a poll, so it can be shorter
      // than the input.
      yield return new OperationResult<IList<Subscription>>(subscriptionList);
    }

    private static Dictionary<Uri , IList<long>> GroupSubscriptionIdsByUrl(IEnumerable<Subscription> subscriptions)
    {
      Dictionary<Uri, IList<long>> subscriptionsByUrl = new Dictionary<Uri,IList<long>>();
      foreach(Subscription subscription in subscriptions)
      {
        // A URL seen for the first time gets a new id list, and every later subscription on that
        // URL appends to it.
        if(!subscriptionsByUrl.ContainsKey(subscription.Url))
        {
          subscriptionsByUrl[subscription.Url] = new List<long>();
        }
        subscriptionsByUrl[subscription.Url].Add(subscription.SubscriptionId);
      }
      return subscriptionsByUrl;
    }

    #region IEnumerable<Subscription> Members

    IEnumerator<Subscription> IEnumerable<Subscription>.GetEnumerator()
    {
      // Values returns a snapshot of the dictionary, so adds or removals during enumeration aren't
      // seen.
      return this._Subscriptions.Values.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
      return this._Subscriptions.Values.GetEnumerator();
    }

    #endregion

    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if(!disposing)
      {
        return;
      }

      // The flag must be set before Set, so the woken callback stops instead of re-arming.
      // RemoveAll then runs synchronously and unsubscribes on the server before the endpoint is
      // closed.
      this._Disposing = true;
      this._RefreshWaitHandle.Set();
      this.RemoveAll();
      this._SubscriptionEndPoint.Dispose();
    }

    #endregion
  }
}
