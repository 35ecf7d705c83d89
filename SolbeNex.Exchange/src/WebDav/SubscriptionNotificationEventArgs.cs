/*
 * Carries the ids from a server notification to SubscriptionManager, storing the list exactly as
 * passed rather than copying it.
 */
using System;
using System.Collections.Generic;

namespace SolbeNex.Exchange.WebDav
{
    class SubscriptionNotificationEventArgs : EventArgs
    {
        private readonly IList<long> _SubscriptionIds;

        public SubscriptionNotificationEventArgs(IList<long> subscriptionIds)
        {
            _SubscriptionIds = subscriptionIds;
        }

        public IList<long> SubscriptionIds
        {
            get { return _SubscriptionIds; }
        }
    }
}
