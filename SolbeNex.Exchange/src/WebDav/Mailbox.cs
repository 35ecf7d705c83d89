// ReSharper disable once CheckNamespace
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using JetBrains.Annotations;
    using System.Linq;

    using SolbeNex.Data;
    using SolbeNex.Exchange.EntityInterfaces;
    using SolbeNex.Exchange.Properties;
    using SolbeNex.Threading;
    using AsyncOperation = SolbeNex.Threading.AsyncOperation;

    /// <summary>
    /// Represents a WebDav mailbox.
    /// </summary>
    public class Mailbox : Folder, IMailbox
    {
        #region Static fields

        private static readonly PropertyDefinitionCollection _ItemFields =
            new PropertyDefinitionCollection(SchemaHelper.ExtractFieldValues(typeof(WellknownProperties.Mailbox)));

        #endregion

        #region Fields 

        /// <summary>
        /// Specifies whether calendar etc. are available or not.
        /// </summary>
        private bool _DefaultFoldersAreAvailable;

        /// <summary>
        /// Stores the cached wellknown-folder objects.
        /// </summary>
        private Dictionary<PropertyDefinition<string>, Folder> _FolderCache;

        /// <summary>
        /// A subscription for new mail.
        /// </summary>
        private Subscription _Subscription;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Mailbox"/> class.
        /// </summary>
        /// <param name="path">Path to mailbox.</param>
        /// <param name="connection">Connection.</param>
        /// <param name="propertiesToLoad">A list of property definitions to load. Pass "null" to load the default schema.</param>
        public Mailbox(
            [NotNull] string path, [NotNull] Connection connection, [CanBeNull] params IPropertyDefinition[] propertiesToLoad)
            : base(path, connection, propertiesToLoad)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mailbox"/> class.
        /// </summary>
        /// <param name="path">Path to mailbox.</param>
        /// <param name="connection">Connection.</param>
        public Mailbox([NotNull] string path, [NotNull] Connection connection)
            : this(path, connection, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mailbox"/> class.
        /// </summary>
        /// <param name="address">Path to mailbox.</param>
        /// <param name="connection">Connection.</param>
        public Mailbox([NotNull] Uri address, [NotNull] Connection connection)
            : base(address, connection)
        {
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the calendar folder.
        /// </summary>
        /// <value>The calendar folder.</value>
        public Folder Calendar
        {
            [NotNull]
            get
            {
                EnsureInstanceIsInitialized(WellknownProperties.Mailbox.CalendarFolderUrl);

                if (!_FolderCache.ContainsKey(WellknownProperties.Mailbox.CalendarFolderUrl))
                {
                    var folder = new CalendarFolder(new Uri(Properties.GetProperty(WellknownProperties.Mailbox.CalendarFolderUrl).Value), Address, Connection)
                    {
                        AssociatedMailbox = this
                    };
                    folder.Items.AddItemClass<CalendarItem>();
                    folder.Items.FilterOptions |= ItemFilterOptions.LimitToItemClasses;
                    _FolderCache[WellknownProperties.Mailbox.CalendarFolderUrl] = folder;
                }

                return _FolderCache[WellknownProperties.Mailbox.CalendarFolderUrl];
            }
        }

        /// <summary>
        /// Gets the contacts folder.
        /// </summary>
        /// <value>The contacts folder.</value>
        public Folder Contacts
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.ContactsUrl, true, typeof(ContactItem), typeof(DistributionList)); }
        }

        /// <summary>
        /// Gets the deleted items folder.
        /// </summary>
        /// <value>The deleted items folder.</value>
        public Folder DeletedItems
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.DeletedItemsFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the drafts folder.
        /// </summary>
        /// <value>The drafts folder.</value>
        public Folder Drafts
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.DraftsFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the inbox folder.
        /// </summary>
        /// <value>The inbox folder.</value>
        public Folder Inbox
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.InboxFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the mail submission folder.
        /// </summary>
        /// <value>The mail submission folder.</value>
        private Folder MailSubmissionFolder
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.MailSubmissionUrl, false); }
        }

        /// <summary>
        /// Gets the journal folder.
        /// </summary>
        /// <value>The journal folder.</value>
        public Folder Journal
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.JournalFolderUrl, false); }
        }

        /// <summary>
        /// Gets the junk mail folder.
        /// </summary>
        /// <value>The junk mail folder.</value>
        public Folder JunkMail
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.JunkMailFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the notes folder.
        /// </summary>
        /// <value>The notes folder.</value>
        public Folder Notes
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.NotesFolderUrl, false); }
        }

        /// <summary>
        /// Gets the outbox folder.
        /// </summary>
        /// <value>The outbox folder.</value>
        public Folder Outbox
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.OutboxFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the sent items folder.
        /// </summary>
        /// <value>The sent items folder.</value>
        public Folder SentItems
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.SentItemsFolderUrl, false, typeof(MessageItem)); }
        }

        /// <summary>
        /// Gets the tasks folder.
        /// </summary>
        /// <value>The tasks folder.</value>
        public Folder Tasks
        {
            [NotNull]
            get { return OpenWellknownFolder(WellknownProperties.Mailbox.TasksFolderUrl, true, typeof(TaskItem)); }
        }

        #endregion

        /// <summary>
        /// Returns an operation that enables server-side notifications, including a new mail subscription on the inbox.
        /// </summary>
        public override AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return new AsyncOperation(
                EnableServersideNotificationsInternal(), base.GetEnableServersideNotificationsOperation());
        }

        #region Events

        /// <summary>
        /// Occurs when the mailbox receives new mail.
        /// </summary>
        public event EventHandler NewMail;

        /// <summary>
        /// Occurs when an asynchronous sending operation has completed. 
        /// The <see cref="AsyncCompletedEventArgs.UserState" /> object will be the one passed when calling <see cref="SendAsync{T}(IEnumerable{T}, bool, object)" />.
        /// </summary>
        public event AsyncCompletedEventHandler SendCompleted;

        #endregion

        /// <summary>
        /// Gets a value indicating whether folder providing e.g. calendar, contacts in WebDav are available operations should be sent on.
        /// </summary>
        /// <value><c>True</c> if folders are available; <c>false</c> otherwise.</value>
        public bool DefaultFoldersAreAvailable
        {
            get
            {
                return _DefaultFoldersAreAvailable;
            }
        }

        /// <summary>
        /// Gets the calendar folder.
        /// </summary>
        /// <value>The calendar folder.</value>
        IFolder IMailbox.Calendar
        {
            get 
            {
                return this.Calendar;
            }
        }

        /// <summary>
        /// Gets the contacts folder.
        /// </summary>
        /// <value>The contacts folder.</value>
        IFolder IMailbox.Contacts
        {
            get 
            {
                return this.Contacts;
            }
        }

        /// <summary>
        /// Gets the deleted items folder.
        /// </summary>
        /// <value>The deleted items folder.</value>
        IFolder IMailbox.DeletedItems
        {
            get 
            {
                return this.DeletedItems;
            }
        }

        /// <summary>
        /// Gets the drafts folder.
        /// </summary>
        /// <value>The drafts folder.</value>
        IFolder IMailbox.Drafts
        {
            get 
            {
                return this.Drafts;
            }
        }

        /// <summary>
        /// Gets the inbox folder.
        /// </summary>
        /// <value>The inbox folder.</value>
        IFolder IMailbox.Inbox
        {
            get 
            {
                return this.Inbox;
            }
        }

        /// <summary>
        /// Gets the journal folder.
        /// </summary>
        /// <value>The journal folder.</value>
        IFolder IMailbox.Journal
        {
            get 
            {
                return this.Journal;
            }
        }

        /// <summary>
        /// Gets the junk mail folder.
        /// </summary>
        /// <value>The junk mail folder.</value>
        IFolder IMailbox.JunkMail
        {
            get 
            {
                return this.JunkMail;
            }
        }

        /// <summary>
        /// Gets the notes folder.
        /// </summary>
        /// <value>The notes folder.</value>
        IFolder IMailbox.Notes
        {
            get 
            {
                return this.Notes;
            }
        }

        /// <summary>
        /// Gets the outbox folder.
        /// </summary>
        /// <value>The outbox folder.</value>
        IFolder IMailbox.Outbox
        {
            get 
            {
                return this.Outbox;
            }
        }

        /// <summary>
        /// Gets the sent items folder.
        /// </summary>
        /// <value>The sent items folder.</value>
        IFolder IMailbox.SentItems
        {
            get 
            {
                return this.SentItems;
            }
        }

        /// <summary>
        /// Gets the tasks folder.
        /// </summary>
        /// <value>The tasks folder.</value>
        IFolder IMailbox.Tasks
        {
            get 
            {
                return this.Tasks;
            }
        }

        /// <summary>
        /// Returns an operation that sends the specified mail via the Exchange server.
        /// </summary>
        /// <param name="items">A list of messages to be sent.</param>
        /// <param name="saveInSentItems">If true, all messages are saved to Sent Items after sending.</param>
        AsyncOperation IMailbox.GetSendOperation(IEnumerable<IMessageItem> items, bool saveInSentItems, [CanBeNull] object userState)
        {
            List<MessageItem> convertedMessages = CastIMessageItemsToMessageItems(items);
            return GetSendOperation(convertedMessages, saveInSentItems, userState);
        }

        /// <summary>
        /// Sends the specified items.
        /// </summary>
        /// <param name="items">A list of items to be sent.</param>
        /// <param name="saveInSentItems">If true, all mail is saved to Sent Items after sending.</param>
        void IMailbox.Send(IEnumerable<IMessageItem> items, bool saveInSentItems)
        {
            List<MessageItem> convertedMessages = CastIMessageItemsToMessageItems(items);
            Send(convertedMessages, saveInSentItems);
        }

        /// <summary>
        /// Sends the specified items.
        /// </summary>
        /// <param name="items">A list of items to be sent.</param>
        /// <param name="saveInSentItems">If true, all mail is saved to Sent Items after sending.</param>
        /// <param name="userState">A user supplied parameter which will be returned in the <see cref="System.ComponentModel.AsyncCompletedEventArgs" /> object when sending has finished.</param>
        void IMailbox.SendAsync(IEnumerable<IMessageItem> items, bool saveInSentItems, [CanBeNull] object userState)
        {
            List<MessageItem> convertedMessages = CastIMessageItemsToMessageItems(items);
            SendAsync(convertedMessages, saveInSentItems, userState);
        }

        /// <summary>
        /// Performs operations after finishing a refresh operation on remote server.          
        /// </summary>
        protected override void PostRefresh()
        {
            base.PostRefresh();

            _DefaultFoldersAreAvailable = true;
        }

        /// <summary>
        /// Internal method to get an operation to enable server-side notifications on well-known folders.
        /// </summary>
        /// <returns>Operation actions</returns>
        IEnumerable<OperationAction> EnableServersideNotificationsInternal()
        {
            EnsureInstanceIsInitialized(WellknownProperties.Mailbox.InboxFolderUrl);

            yield return new ExecuteBaseOperation();

            if (_Subscription != null)
            {
                yield return new NestedOperation(_Subscription.GetCancelOperation());
            }

            // Start subscription
            AsyncOperation<Subscription> operation = SubscriptionManager.GetAddOperation(
                Inbox.Address, SubscriptionType.NewMail, Depth.Shallow, false, Connection);

            yield return new NestedOperation(operation);

            _Subscription = operation.Result;

            // Raise new mail event for simplifying use
            _Subscription.SubscriptionTriggered += (s, e) => OnNewMail(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="E:NewMail" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnNewMail(EventArgs e)
        {
            if (NewMail != null)
            {
                NewMail(this, e);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            foreach (IPropertyDefinition definition in _ItemFields)
            {
                PropertiesToLoad.Add(definition);
            }

            _FolderCache = new Dictionary<PropertyDefinition<string>, Folder>();
        }

        #region Messaging

        /// <summary>
        /// Returns an operation that sends the specified mail via the Exchange server.
        /// </summary>
        /// <param name="items">A list of messages to be sent.</param>
        /// <param name="saveInSentItems">If true, all messages are saved to Sent Items after sending.</param>
        /// <param name="userState">A user supplied parameter which will be returned in the <see cref="System.ComponentModel.AsyncCompletedEventArgs" /> object when sending has finished.</param>
        public AsyncOperation GetSendOperation<T>([NotNull] IEnumerable<T> items, bool saveInSentItems, [CanBeNull]object userState) where T : MessageItem 
        {
            EnsureInstanceIsInitialized(WellknownProperties.Mailbox.MailSubmissionUrl);

            List<MessageItem> itemList = new List<MessageItem>();

            foreach (T item in items)
            {
                itemList.Add(item);
            }

            return new AsyncOperation("Send", SendInternal(itemList, saveInSentItems), OperationTracker, true, userState);
        }

        /// <summary>
        /// Internal method to return operation that sends mails.
        /// </summary>
        /// <param name="items">The mail instances that should be sent.</param>
        /// <param name="saveInSentItems">If true, mail is saved to Sent Items after sending.</param>
        /// <returns>Operation actions</returns>
        private IEnumerable<OperationAction> SendInternal<T>(IEnumerable<T> items, bool saveInSentItems) where T : MessageItem
        {
            List<NestedOperation> operations = new List<NestedOperation>();

            foreach (T item in items)
            {
                operations.Add(new NestedOperation(new AsyncOperation(SendInternal(item, saveInSentItems))));
            }

            if (operations.Count > 0)
            {
                yield return new ParallelOperation(2, operations);
            }
        }

        /// <summary>
        /// Returns an operation that sends the specified mail via the WebDav server.
        /// </summary>
        /// <param name="item">The mail instance that should be sent.</param>
        /// <param name="saveInSentItems">Specifies whether to save mail in Sent Items folder after it has been sent.</param>
        /// <param name="userState">A user supplied parameter which will be returned in the <see cref="System.ComponentModel.AsyncCompletedEventArgs" /> object when sending has finished.</param>
        /// <returns>The created operation.</returns>
        public AsyncOperation GetSendOperation(MessageItem item, bool saveInSentItems, object userState)
        {
            return new AsyncOperation(SendInternal(item, saveInSentItems), userState);
        }

        /// <summary>
        /// Internal method to return operation that sends mail by moving it to the mail submission folder.
        /// </summary>
        /// <param name="mail">The mail instance that should be sent.</param>
        /// <param name="saveInSentItems">If true, mail is saved to Sent Items after sending.</param>
        /// <returns>Operation actions.</returns>
        private IEnumerable<OperationAction> SendInternal(MessageItem mail, bool saveInSentItems)
        {
            if (mail == null)
            {
                throw new ArgumentNullException("mail");
            }

            AsyncOperation operation;

            if (mail.PermanentUrl == null)
            {
                operation = mail.GetSaveOperation();
                yield return new NestedOperation(operation);
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();

            if (!saveInSentItems)
            {
                headers.Add("SaveInSent", "F");
            }

            Methods methods = new Methods(mail.Address, Connection);
            operation = methods.Move(MailSubmissionFolder.Address, OverwriteOption.None, headers);
            yield return new NestedOperation(operation);
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Internal method to open a well-known folder.
        /// </summary>
        /// <param name="folderId">Folder ID as defined in <see cref="WellknownProperties.Mailbox"/>.</param>
        /// <param name="limitItemsToItemTypes">Sets <see cref="ItemFilterOptions.LimitToItemClasses"/> when true.</param>
        /// <param name="itemTypes">A list of item classes that are added to the item collection of the folder.</param>
        /// <returns>An instance of a <see cref="Folder"/> object.</returns>
        [NotNull]
        private Folder OpenWellknownFolder(PropertyDefinition<string> folderId, bool limitItemsToItemTypes, [CanBeNull] params Type[] itemTypes)
        {
            EnsureInstanceIsInitialized(folderId);

            if (!_FolderCache.ContainsKey(folderId))
            {
                Folder folder = new Folder(new Uri(Properties.GetProperty(folderId).Value), Connection);
                folder.AssociatedMailbox = this;
                
                if (limitItemsToItemTypes)
                {
                    folder.Items.FilterOptions |= ItemFilterOptions.LimitToItemClasses;
                }

                if (itemTypes != null)
                {
                    foreach (Type itemType in itemTypes)
                    {
                        ((IItemCollection)folder.Items).AddItemClass(itemType);
                    }
                }

                _FolderCache[folderId] = folder;
            }

            return _FolderCache[folderId];
        }

        /// <summary>
        /// Internal method to make sure an instance is initialized.
        /// </summary>
        /// <param name="folderId">ID of folder to open.</param>
        /// <exception cref="ArgumentNullException">folderId is null.</exception>
        /// <exception cref="NotInitializedException">Mailbox wasn't initialized.</exception>
        /// <exception cref="DefaultFolderNotAccessibleException">The appropriate folder specified wasn't found.</exception>
        private void EnsureInstanceIsInitialized(PropertyDefinition<string> folderId)
        {
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }

            if (!DefaultFoldersAreAvailable)
            {
                throw new NotInitializedException(Resources.InstanceNotInitializedException);
            }

            if (!Properties.Contains(folderId))
            {
                throw new DefaultFolderNotAccessibleException(Resources.Default_FolderNotAccessibleException_DefaultMessage);
            }
        }

        #endregion

        public void Send<T>(IEnumerable<T> items, bool saveInSentItems) where T : MessageItem
        {
            GetSendOperation(items, saveInSentItems, null).RunSynchronously();
        }

        public void SendAsync<T>(IEnumerable<T> items, bool saveInSentItems, [CanBeNull] object userState) where T : MessageItem
        {
            AsyncOperation operation = GetSendOperation(items, saveInSentItems, userState);
            operation.Completed += SendAsyncCompleted;
            operation.Run();
        }

        private void SendAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnSendCompleted(e);
        }

        protected virtual void OnSendCompleted(AsyncCompletedEventArgs e)
        {
            if (SendCompleted != null)
            {
                SendCompleted(this, e);
            }
        }

        private static List<MessageItem> CastIMessageItemsToMessageItems(IEnumerable<IMessageItem> items)
        {
            List<MessageItem> convertedMessages = new List<MessageItem>();

            foreach (IMessageItem item in items)
            {
                MessageItem convertedItem = item as MessageItem;

                if (convertedItem == null)
                {
                    throw new InvalidOperationException("The mail instance must be of type WebDav.Item or derived from it.");
                }

                convertedMessages.Add(convertedItem);
            }

            return convertedMessages;
        }
    }
}
