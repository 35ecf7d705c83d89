/*
 * An operation runs an iterator of OperationAction objects. The iterator does the work between
 * its yields; each action it yields tells the runner what to wait for (a nested operation, a wait
 * handle, an asynchronous call) before the iterator is stepped again, or reports a result or
 * progress. Stepping continues on the thread that ends the wait, so no thread blocks while an
 * operation waits, except the caller of RunSynchronously.
 * An exception thrown by the iterator, or the error of a nested operation it waits for, ends the
 * operation: the iterator is disposed (its finally blocks run), Error holds the exception,
 * RunSynchronously rethrows it and Completed carries it.
 */
namespace SolbeNex.Threading
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.ExceptionServices;
    using System.Threading;

    /// <summary>
    /// Represents an operation that can run synchronously or asynchronously.
    /// </summary>
    public class AsyncOperation
    {
        [ThreadStatic]
        private static AsyncOperation _Current;

        private static readonly SynchronizationContext _DefaultContext = new SynchronizationContext();

        private readonly string _Name;
        private readonly IEnumerable<OperationAction> _Body;
        private readonly AsyncOperationTracker _Tracker;
        private readonly bool _AllowMultipleInvocations;
        private readonly object _UserState;
        private readonly AsyncOperation _BaseOperation;
        private readonly object _SyncRoot = new object();

        private IEnumerator<OperationAction> _Enumerator;
        private AsyncOperation _Parent;
        private Action _Finished;
        private SynchronizationContext _Context;
        private OperationStatus _OperationStatus;
        private Exception _Error;
        private object _Result;
        private bool _Returned;
        private bool _Completed;

        // Set by whichever of the runner and the resuming action comes second (see Step/Resume).
        private int _Resumed;
        private Exception _ResumeError;

        // The latch between WaitForAsyncCompletion and CompleteAsyncOperation.
        private bool _WaitingForAsyncCompletion;
        private bool _AsyncCompletionPending;

        #region Constructors

        /// <summary>
        /// Initializes a new operation that runs the specified iterator.
        /// </summary>
        /// <param name="body">The iterator doing the work.</param>
        /// <param name="userState">A user state object passed to the Completed and ProgressChanged events.</param>
        public AsyncOperation(IEnumerable<OperationAction> body, object userState = null)
            : this(null, body, null, false, userState)
        {
        }

        /// <summary>
        /// Initializes a new operation that extends a base operation; the iterator runs the base
        /// operation where it yields an <see cref="ExecuteBaseOperation"/>.
        /// </summary>
        /// <param name="body">The iterator doing the work.</param>
        /// <param name="baseOperation">The operation of the base class.</param>
        public AsyncOperation(IEnumerable<OperationAction> body, AsyncOperation baseOperation)
            : this(null, body, null, false, null)
        {
            this._BaseOperation = baseOperation;
        }

        /// <summary>
        /// Initializes a new named operation that is tracked by the specified tracker.
        /// </summary>
        /// <param name="name">The name of the operation.</param>
        /// <param name="body">The iterator doing the work.</param>
        /// <param name="tracker">The tracker of the operations of the owning object.</param>
        /// <param name="allowMultipleInvocations">Determines whether operations with this name may run at the same time on the tracker.</param>
        /// <param name="userState">A user state object passed to the Completed and ProgressChanged events.</param>
        public AsyncOperation(string name, IEnumerable<OperationAction> body, AsyncOperationTracker tracker, bool allowMultipleInvocations = false, object userState = null)
        {
            if (body == null)
            {
                throw new ArgumentNullException("body");
            }
            this._Name = name;
            this._Body = body;
            this._Tracker = tracker;
            this._AllowMultipleInvocations = allowMultipleInvocations;
            this._UserState = userState;
        }

        #endregion

        #region Properties and Events

        /// <summary>
        /// Gets the operation whose iterator is being stepped on the current thread.
        /// </summary>
        public static AsyncOperation Current
        {
            [DebuggerStepThrough()]
            get { return _Current; }
        }

        /// <summary>
        /// Gets the status of the operation.
        /// </summary>
        public OperationStatus OperationStatus
        {
            [DebuggerStepThrough()]
            get { return this._OperationStatus; }
        }

        /// <summary>
        /// Gets the exception that ended the operation, or null.
        /// </summary>
        public Exception Error
        {
            [DebuggerStepThrough()]
            get { return this._Error; }
        }

        /// <summary>
        /// Gets the context the events of the operation are raised through: the context current
        /// when <see cref="Run"/> was called, the parent's for a nested operation, else a context
        /// that runs callbacks on the calling thread.
        /// </summary>
        public SynchronizationContext SynchronizationContext
        {
            get { return this._Context ?? _DefaultContext; }
        }

        /// <summary>
        /// Occurs when the operation has completed, successfully or with an error.
        /// </summary>
        public event AsyncCompletedEventHandler Completed;

        /// <summary>
        /// Occurs when the operation, or an operation nested in it, reports progress.
        /// </summary>
        public event ProgressStatusChangedEventHandler ProgressChanged;

        internal string Name
        {
            [DebuggerStepThrough()]
            get { return this._Name; }
        }

        internal bool AllowMultipleInvocations
        {
            [DebuggerStepThrough()]
            get { return this._AllowMultipleInvocations; }
        }

        internal AsyncOperation BaseOperation
        {
            [DebuggerStepThrough()]
            get { return this._BaseOperation; }
        }

        internal SynchronizationContext CapturedContext
        {
            [DebuggerStepThrough()]
            get { return this._Context; }
        }

        internal object ResultObject
        {
            [DebuggerStepThrough()]
            get { return this._Result; }
        }

        #endregion

        #region Running

        /// <summary>
        /// Starts the operation asynchronously; <see cref="Completed"/> is raised when it ends.
        /// </summary>
        public void Run()
        {
            this.Start(null, SynchronizationContext.Current, null);
            ThreadPool.QueueUserWorkItem(delegate { this.Step(); });
        }

        /// <summary>
        /// Runs the operation to its end and rethrows the exception that ended it.
        /// </summary>
        public void RunSynchronously()
        {
            this.Start(null, null, null);
            this.Step();
            lock (this._SyncRoot)
            {
                while (!this._Completed)
                {
                    Monitor.Wait(this._SyncRoot);
                }
            }
            if (this._Error != null)
            {
                ExceptionDispatchInfo.Capture(this._Error).Throw();
            }
        }

        /// <summary>
        /// Resumes the operation waiting in <see cref="OperationAction.WaitForAsyncCompletion"/>;
        /// usable as an <see cref="AsyncCallback"/>. A call for a result that completed
        /// synchronously is ignored.
        /// </summary>
        public void CompleteAsyncOperation(IAsyncResult result)
        {
            if (result != null && result.CompletedSynchronously)
            {
                return;
            }
            lock (this._SyncRoot)
            {
                if (!this._WaitingForAsyncCompletion)
                {
                    this._AsyncCompletionPending = true;
                    return;
                }
                this._WaitingForAsyncCompletion = false;
            }
            this.Resume(null);
        }

        internal void WaitForAsyncCompletion()
        {
            lock (this._SyncRoot)
            {
                if (!this._AsyncCompletionPending)
                {
                    this._WaitingForAsyncCompletion = true;
                    return;
                }
                this._AsyncCompletionPending = false;
            }
            this.Resume(null);
        }

        /// <summary>
        /// Prepares the operation to run; <paramref name="finished"/> is called when it has ended.
        /// </summary>
        internal void Start(AsyncOperation parent, SynchronizationContext context, Action finished)
        {
            if (this._Tracker != null)
            {
                this._Tracker.Register(this);
            }
            this._Parent = parent;
            this._Context = context;
            this._Finished = finished;
            this._Error = null;
            this._Result = null;
            this._Returned = false;
            this._Completed = false;
            this._OperationStatus = OperationStatus.Running;
            this._Enumerator = this._Body.GetEnumerator();
        }

        /// <summary>
        /// Steps the iterator until it yields an action that does not end at once, or until it ends.
        /// </summary>
        internal void Step()
        {
            while (true)
            {
                if (this._Returned)
                {
                    this.Complete(null);
                    return;
                }

                OperationAction action;
                AsyncOperation previous = _Current;
                _Current = this;
                try
                {
                    if (!this._Enumerator.MoveNext())
                    {
                        _Current = previous;
                        this.Complete(null);
                        return;
                    }
                    action = this._Enumerator.Current;
                }
                catch (Exception ex)
                {
                    _Current = previous;
                    this.Complete(ex);
                    return;
                }
                _Current = previous;

                if (action == null)
                {
                    continue;
                }

                this._Resumed = 0;
                try
                {
                    action.Execute(this);
                }
                catch (Exception ex)
                {
                    this.Resume(ex);
                }
                if (Interlocked.Exchange(ref this._Resumed, 1) == 0)
                {
                    // The action resumes the operation later, on the thread that ends its wait.
                    return;
                }
                if (this._ResumeError != null)
                {
                    this.Complete(this._ResumeError);
                    return;
                }
            }
        }

        /// <summary>
        /// Called once by the action the iterator yielded, when it has ended; an error ends the
        /// operation.
        /// </summary>
        internal void Resume(Exception error)
        {
            this._ResumeError = error;
            if (Interlocked.Exchange(ref this._Resumed, 1) == 0)
            {
                // Still inside the action's Execute: the loop in Step goes on.
                return;
            }
            if (error != null)
            {
                this.Complete(error);
            }
            else
            {
                this.Step();
            }
        }

        internal void SetResult(object result, bool endOperation)
        {
            this._Result = result;
            this._Returned = endOperation;
        }

        internal void ReportProgress(object status)
        {
            ProgressStatusChangedEventHandler handler = this.ProgressChanged;
            if (handler != null)
            {
                ProgressStatusChangedEventArgs e = new ProgressStatusChangedEventArgs(status, this._UserState);
                this.Invoke(delegate { handler(this, e); });
            }
            if (this._Parent != null)
            {
                this._Parent.ReportProgress(status);
            }
        }

        private void Complete(Exception error)
        {
            AsyncOperation previous = _Current;
            _Current = this;
            try
            {
                // Runs the finally blocks of an iterator that did not run to its end.
                this._Enumerator.Dispose();
            }
            catch (Exception ex)
            {
                error = error ?? ex;
            }
            _Current = previous;

            if (this._Tracker != null)
            {
                this._Tracker.Unregister(this);
            }
            this._Error = error;
            this._OperationStatus = error == null ? OperationStatus.Succeeded : OperationStatus.Failed;

            AsyncCompletedEventHandler handler = this.Completed;
            if (handler != null)
            {
                AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(error, false, this._UserState);
                this.Invoke(delegate { handler(this, e); });
            }

            lock (this._SyncRoot)
            {
                this._Completed = true;
                Monitor.PulseAll(this._SyncRoot);
            }
            if (this._Finished != null)
            {
                this._Finished();
            }
        }

        private void Invoke(SendOrPostCallback callback)
        {
            if (this._Context == null)
            {
                callback(null);
            }
            else
            {
                this._Context.Post(callback, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents an operation that has a result.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public class AsyncOperation<T> : AsyncOperation
    {
        /// <summary>
        /// Initializes a new operation that runs the specified iterator.
        /// </summary>
        /// <param name="body">The iterator doing the work.</param>
        /// <param name="userState">A user state object passed to the Completed and ProgressChanged events.</param>
        public AsyncOperation(IEnumerable<OperationAction> body, object userState = null)
            : base(body, userState)
        {
        }

        /// <summary>
        /// Initializes a new named operation that is tracked by the specified tracker.
        /// </summary>
        /// <param name="name">The name of the operation.</param>
        /// <param name="body">The iterator doing the work.</param>
        /// <param name="tracker">The tracker of the operations of the owning object.</param>
        /// <param name="allowMultipleInvocations">Determines whether operations with this name may run at the same time on the tracker.</param>
        /// <param name="userState">A user state object passed to the Completed and ProgressChanged events.</param>
        public AsyncOperation(string name, IEnumerable<OperationAction> body, AsyncOperationTracker tracker, bool allowMultipleInvocations = false, object userState = null)
            : base(name, body, tracker, allowMultipleInvocations, userState)
        {
        }

        /// <summary>
        /// Gets the result the iterator yielded last with <see cref="OperationResult{T}"/> or
        /// <see cref="OperationAction.Return"/>; the default value of <typeparamref name="T"/> if
        /// there is none.
        /// </summary>
        public T Result
        {
            get { return this.ResultObject == null ? default(T) : (T)this.ResultObject; }
        }
    }
}
