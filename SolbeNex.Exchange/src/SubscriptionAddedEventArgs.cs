/*
 * Completion data for adding a subscription, carrying the new Subscription along with the standard
 * error, cancelled flag and user state.
 */
namespace SolbeNex.Exchange
{
    using System;
    using System.ComponentModel;

    using SolbeNex.Exchange.WebDav;

    public class SubscriptionAddedEventArgs : AsyncCompletedEventArgs
    {
        Subscription _Subscription;

        public Subscription Subscription { get { return this._Subscription; } }

        public SubscriptionAddedEventArgs(Subscription subscription, Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
        {
            _Subscription = subscription;
        }
    }
}
