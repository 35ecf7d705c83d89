/*
 * The actions an operation's iterator yields. Each action is executed by the runner of the
 * operation (AsyncOperation.Step) and calls AsyncOperation.Resume exactly once when it has ended,
 * at once or later from the thread that ends its wait; an error passed to Resume ends the
 * operation with that error.
 */
namespace SolbeNex.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Tells the runner of an operation what to do before the operation's iterator is stepped again.
    /// </summary>
    public abstract class OperationAction
    {
        /// <summary>
        /// Executes the action for the operation that yielded it.
        /// </summary>
        internal abstract void Execute(AsyncOperation operation);

        /// <summary>
        /// Waits until <see cref="AsyncOperation.CompleteAsyncOperation"/> is called on the current
        /// operation (<see cref="AsyncOperation.Current"/>), e.g. as the callback of an asynchronous call.
        /// </summary>
        public static OperationAction WaitForAsyncCompletion()
        {
            return new DelegateAction(operation => operation.WaitForAsyncCompletion());
        }

        /// <summary>
        /// Waits until the asynchronous call has completed.
        /// </summary>
        public static OperationAction WaitForAsyncResultCompletion(IAsyncResult asyncResult)
        {
            return new WaitForHandleOperation(asyncResult.AsyncWaitHandle);
        }

        /// <summary>
        /// Ends the operation with the specified result; the iterator is not stepped again.
        /// </summary>
        public static OperationAction Return(object result)
        {
            return new DelegateAction(delegate(AsyncOperation operation)
            {
                operation.SetResult(result, true);
                operation.Resume(null);
            });
        }

        /// <summary>
        /// Runs another operation and waits until it has ended; its error ends this operation.
        /// </summary>
        public static OperationAction ExecuteAsync(AsyncOperation operation)
        {
            return new NestedOperation(operation);
        }

        private sealed class DelegateAction : OperationAction
        {
            private readonly Action<AsyncOperation> _Execute;

            public DelegateAction(Action<AsyncOperation> execute)
            {
                this._Execute = execute;
            }

            internal override void Execute(AsyncOperation operation)
            {
                this._Execute(operation);
            }
        }
    }

    /// <summary>
    /// Runs an operation nested in the current one and waits until it has ended. Its error ends the
    /// current operation, unless it is of one of the tolerated exception types: then the iterator
    /// goes on and can inspect the nested operation's <see cref="AsyncOperation.Error"/> and
    /// <see cref="AsyncOperation.OperationStatus"/>. Progress of the nested operation is reported
    /// as progress of the current one.
    /// </summary>
    public class NestedOperation : OperationAction
    {
        private readonly AsyncOperation _Operation;
        private readonly Type[] _ToleratedExceptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="NestedOperation"/> class.
        /// </summary>
        /// <param name="operation">The operation to run.</param>
        /// <param name="toleratedExceptions">The exception types that do not end the current operation.</param>
        public NestedOperation(AsyncOperation operation, params Type[] toleratedExceptions)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }
            this._Operation = operation;
            this._ToleratedExceptions = toleratedExceptions ?? Type.EmptyTypes;
        }

        /// <summary>
        /// Gets the nested operation.
        /// </summary>
        public AsyncOperation Operation
        {
            get { return this._Operation; }
        }

        internal override void Execute(AsyncOperation operation)
        {
            this.Start(operation, operation.Resume);
        }

        /// <summary>
        /// Starts the nested operation; <paramref name="finished"/> receives the error to pass on
        /// when it has ended.
        /// </summary>
        internal void Start(AsyncOperation parent, Action<Exception> finished)
        {
            try
            {
                this._Operation.Start(parent, parent.CapturedContext, delegate { finished(this.GetErrorToPassOn()); });
            }
            catch (Exception ex)
            {
                finished(ex);
                return;
            }
            this._Operation.Step();
        }

        private Exception GetErrorToPassOn()
        {
            Exception error = this._Operation.Error;
            if (error != null && Array.Exists(this._ToleratedExceptions, type => type.IsInstanceOfType(error)))
            {
                return null;
            }
            return error;
        }
    }

    /// <summary>
    /// Runs nested operations side by side, at most the specified number at a time, and waits until
    /// all have ended. The first error of a nested operation that is not tolerated ends the current
    /// operation.
    /// </summary>
    public class ParallelOperation : OperationAction
    {
        private readonly int _MaxParallel;
        private readonly List<NestedOperation> _Operations;
        private AsyncOperation _Owner;
        private int _Next;
        private int _Running;
        private Exception _Error;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParallelOperation"/> class.
        /// </summary>
        /// <param name="maxParallel">The number of operations that run at the same time at most.</param>
        /// <param name="operations">The operations to run.</param>
        public ParallelOperation(int maxParallel, IEnumerable<NestedOperation> operations)
        {
            this._MaxParallel = Math.Max(maxParallel, 1);
            this._Operations = new List<NestedOperation>(operations);
        }

        internal override void Execute(AsyncOperation operation)
        {
            this._Owner = operation;
            this._Running = 1;
            for (int i = 0; i < this._MaxParallel; i++)
            {
                this.StartNext();
            }
            this.Finished(null);
        }

        private void StartNext()
        {
            NestedOperation next;
            lock (this._Operations)
            {
                if (this._Next == this._Operations.Count)
                {
                    return;
                }
                next = this._Operations[this._Next++];
                this._Running++;
            }
            next.Start(this._Owner, this.OnFinished);
        }

        private void OnFinished(Exception error)
        {
            this.StartNext();
            this.Finished(error);
        }

        private void Finished(Exception error)
        {
            bool last;
            lock (this._Operations)
            {
                this._Error = this._Error ?? error;
                last = --this._Running == 0;
            }
            if (last)
            {
                this._Owner.Resume(this._Error);
            }
        }
    }

    /// <summary>
    /// Waits until the wait handle is signaled, after reporting the progress status if one is given.
    /// </summary>
    public class WaitForHandleOperation : OperationAction
    {
        private readonly WaitHandle _Handle;
        private readonly object _ProgressStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitForHandleOperation"/> class.
        /// </summary>
        /// <param name="handle">The handle to wait for.</param>
        /// <param name="progressStatus">A status reported through the ProgressChanged event before waiting, or null.</param>
        public WaitForHandleOperation(WaitHandle handle, object progressStatus = null)
        {
            this._Handle = handle;
            this._ProgressStatus = progressStatus;
        }

        internal override void Execute(AsyncOperation operation)
        {
            if (this._ProgressStatus != null)
            {
                operation.ReportProgress(this._ProgressStatus);
            }
            if (this._Handle.WaitOne(0))
            {
                operation.Resume(null);
                return;
            }
            ThreadPool.RegisterWaitForSingleObject(this._Handle, delegate { operation.Resume(null); }, null, Timeout.Infinite, true);
        }
    }

    /// <summary>
    /// Sets the result of the operation; the iterator goes on.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public class OperationResult<T> : OperationAction
    {
        private readonly T _Result;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationResult{T}"/> class.
        /// </summary>
        public OperationResult(T result)
        {
            this._Result = result;
        }

        internal override void Execute(AsyncOperation operation)
        {
            operation.SetResult(this._Result, false);
            operation.Resume(null);
        }
    }

    /// <summary>
    /// Reports progress of the operation through its ProgressChanged event.
    /// </summary>
    public class OperationProgress : OperationAction
    {
        private readonly object _Status;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationProgress"/> class.
        /// </summary>
        /// <param name="status">The progress status.</param>
        public OperationProgress(object status)
        {
            this._Status = status;
        }

        internal override void Execute(AsyncOperation operation)
        {
            operation.ReportProgress(this._Status);
            operation.Resume(null);
        }
    }

    /// <summary>
    /// Ends the operation with the specified exception, e.g. the error of a nested operation that
    /// was tolerated first.
    /// </summary>
    public class RethrowOperation : OperationAction
    {
        private readonly Exception _Exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="RethrowOperation"/> class.
        /// </summary>
        public RethrowOperation(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            this._Exception = exception;
        }

        internal override void Execute(AsyncOperation operation)
        {
            operation.Resume(this._Exception);
        }
    }

    /// <summary>
    /// Runs the base operation given to the operation's constructor as a nested operation.
    /// </summary>
    public class ExecuteBaseOperation : OperationAction
    {
        internal override void Execute(AsyncOperation operation)
        {
            if (operation.BaseOperation == null)
            {
                throw new InvalidOperationException("The operation has no base operation.");
            }
            new NestedOperation(operation.BaseOperation).Execute(operation);
        }
    }
}
