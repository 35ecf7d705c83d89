using System;
using System.ComponentModel;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Event arguments for the completion of an asynchronous operation which adds a subscription.
    /// </summary>
    public class SubscriptionAddedEventArgs : AsyncCompletedEventArgs
    {
        #region field

        private readonly Subscription _Subscription;

        #endregion

        #region properties

        /// <summary>
        /// Gets the resulting <see cref="Subscription"/>.
        /// </summary>
        public Subscription Subscription
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return _Subscription;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of <see cref="SubscriptionAddedEventArgs"/>.
        /// </summary>
        /// <param name="subscription">The <see cref="Subscription"/> which was created.</param>
        /// <param name="error">The error that occurred in the operation.</param>
        /// <param name="cancelled">Whether the operation was cancelled.</param>
        /// <param name="userState">The user state.</param>
        public SubscriptionAddedEventArgs(Subscription subscription, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            _Subscription = subscription;
        }

        #endregion
    }
}
