namespace SolbeNex.Threading
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Represents the method that handles the ProgressChanged event of an <see cref="AsyncOperation"/>.
    /// </summary>
    public delegate void ProgressStatusChangedEventHandler(object sender, ProgressStatusChangedEventArgs e);

    /// <summary>
    /// Provides the progress status an operation reported.
    /// </summary>
    public class ProgressStatusChangedEventArgs : EventArgs
    {
        private readonly object _Status;
        private readonly object _UserState;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status">The progress status.</param>
        /// <param name="userState">The user state of the operation.</param>
        public ProgressStatusChangedEventArgs(object status, object userState)
        {
            this._Status = status;
            this._UserState = userState;
        }

        /// <summary>
        /// Gets the progress status.
        /// </summary>
        public object Status
        {
            [DebuggerStepThrough()]
            get { return this._Status; }
        }

        /// <summary>
        /// Gets the user state of the operation.
        /// </summary>
        public object UserState
        {
            [DebuggerStepThrough()]
            get { return this._UserState; }
        }
    }
}
