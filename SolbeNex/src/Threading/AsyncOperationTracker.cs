namespace SolbeNex.Threading
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Tracks the running operations of an object. An operation whose name is already running on
    /// the tracker cannot start, unless both allow multiple invocations; it then throws an
    /// <see cref="InvalidOperationException"/>.
    /// </summary>
    public class AsyncOperationTracker
    {
        private readonly List<AsyncOperation> _RunningOperations = new List<AsyncOperation>();

        internal void Register(AsyncOperation operation)
        {
            lock (this._RunningOperations)
            {
                foreach (AsyncOperation running in this._RunningOperations)
                {
                    if (running.Name == operation.Name && !(running.AllowMultipleInvocations && operation.AllowMultipleInvocations))
                    {
                        throw new InvalidOperationException(string.Format("The operation {0} is already running.", operation.Name));
                    }
                }
                this._RunningOperations.Add(operation);
            }
        }

        internal void Unregister(AsyncOperation operation)
        {
            lock (this._RunningOperations)
            {
                this._RunningOperations.Remove(operation);
            }
        }
    }
}
