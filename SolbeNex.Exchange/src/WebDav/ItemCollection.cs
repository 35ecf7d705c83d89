using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using Expression = SolbeNex.Expressions.Expression;
using IItemCollection = SolbeNex.Exchange.EntityInterfaces.IItemCollection;
using IItem = SolbeNex.Exchange.EntityInterfaces.IItem;
using IMailbox = SolbeNex.Exchange.EntityInterfaces.IMailbox;
using Searcher = SolbeNex.Exchange.WebDav.Searcher;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Represents a collection of <see cref="Item"/> instances.
    /// </summary>
    /// <seealso cref="Item"/>
    public partial class ItemCollection : IItemCollection, IEnumerable, IEnumerable<Item>
    {
        #region fields

        private readonly Folder _Folder;
        private Expression _Constraint;
        private ItemFilterOptions _FilterOptions;
        private List<string> _MessageClasses;
        private readonly List<Item> _Items = new List<Item>();
        private readonly AsyncOperationTracker _OperationsTracker = new AsyncOperationTracker();
        private Searcher _Searcher;
        private Subscription _Subscription;
        private Mailbox _AssociatedMailbox;

        #endregion

        #region constructor/destructor

        internal ItemCollection
            (
            Folder folder
            )
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            _Folder = folder;
            Initialize();
        }

        #endregion

        #region properties

        public Connection Connection
        {
            get { return _Folder.Connection; }
        }

        #endregion

        #region methods

        #region EnableServersideNotifications [method]

        /// <summary>
        /// Raises the <see cref="EnableServersideNotificationsCompleted"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
        private void OnEnableServersideNotificationsCompleted(AsyncCompletedEventArgs e)
        {
            if (EnableServersideNotificationsCompleted != null)
                EnableServersideNotificationsCompleted(this, e);
        }

        /// <summary>
        /// Enables server side change notifications for the folder.
        /// </summary>
        public void EnableServersideNotifications()
        {
            GetEnableServersideNotificationsOperation().RunSynchronously();
        }

        public virtual void EnableServersideNotificationsAsync()
        {
            var operation = GetEnableServersideNotificationsOperation();
            operation.Completed += delegate (object sender, AsyncCompletedEventArgs e)
            {
                OnEnableServersideNotificationsCompleted(e);
            };
            operation.Run();
        }

        public virtual AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return new AsyncOperation("EnableServersideNotifications", EnableServersideNotificationsInternal(), _OperationsTracker);
        }

        private IEnumerable<OperationAction> EnableServersideNotificationsInternal()
        {
            if (_Subscription != null)
            {
                yield return new NestedOperation(_Subscription.GetCancelOperation());
            }
            var operation = SubscriptionManager.GetAddOperation(_Folder.Address, SubscriptionType.Update, Depth.OneLevel, false, Connection);
            yield return new NestedOperation(operation);

            _Subscription = operation.Result;
            _Subscription.SubscriptionTriggered += delegate (object a, EventArgs b) { OnContentChanged(EventArgs.Empty); };
        }

        #endregion

        #region ContentChanged [event]

        /// <summary>
        /// Raises the <see cref="ContentChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        private void OnContentChanged(EventArgs e)
        {
            if (ContentChanged != null)
                ContentChanged(this, e);
        }

        #endregion

        #endregion

        #region events

        /// <summary>
        /// Occurs when the content of the folder has changed.
        /// </summary>
        /// <remarks>To use this event, server side notifications have to be enabled with <see cref="EnableServersideNotifications()"/>.</remarks>
        public event EventHandler ContentChanged;

        /// <summary>
        /// Occurs after the <see cref="EnableServersideNotifications()"/> method has been completed.
        /// </summary>
        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

        #endregion
    }
}
