using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a mailbox which has ans Inbox, user-defined folders and items.
	/// </summary>
	public class Mailbox : Folder
	{
        /// <summary>
        /// The implementation holds all platform-specific methods required to communicate with the exchange server.
        /// </summary>
	    EntityInterfaces.IMailbox _Implementation;

        /// <summary>
        /// Gets the platform-specific object that implements communication with the exchange server.
        /// </summary>
        /// <remarks>
        /// If the implementation instance is not already available, it will be created.
        /// </remarks>
        public new EntityInterfaces.IMailbox Implementation
        {
            get
            {
                if (_Implementation == null)
                {
                    InitializeImplementation();
                }
                return _Implementation;
            }
        }

        /// <summary>
        /// Gets a value that represents whether the Exchange Store indicates the default-folder property set is available for this mailbox.
        /// </summary>
        public bool DefaultFoldersAreAvailable
        {
            get { return Implementation.DefaultFoldersAreAvailable; }
        }

        /// <summary>
        /// Provides an event handler for new mail arrivals.
        /// </summary>
        public event EventHandler NewMail
        {
            add { Implementation.NewMail += value; }
            remove { Implementation.NewMail -= value; }
        }

        /// <summary>
        /// Initializes a new mailbox object for the first mailbox that is connected to the current connection object.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        public Mailbox(Connection connection)
            : this((string) null, connection)
        {
        }

	    readonly Dictionary<EntityInterfaces.IFolder, Folder> _FolderInstanceCache = new Dictionary<EntityInterfaces.IFolder, Folder>();

	    /// <summary>
		/// Initializes a new mailbox object for the mailbox specified by the proposed id.
		/// </summary>
		/// <param name="id">The proposed id.</param>
		/// <param name="connection">The connection to use.</param>
	    public Mailbox(string id, Connection connection)
            : base(id, connection)
		{
		}

	    /// <summary>
		/// Initializes a mailbox instance based on an existing IMailbox implementation instance.
		/// </summary>
		/// <param name="implementation">The EntityInterfaces.IMailbox implementation pointer.</param>
        public Mailbox(EntityInterfaces.IMailbox implementation)
            : base(implementation)
		{
            _Implementation = implementation;
            WireUpEvents();
		}

        /// <summary>
        /// Sets the IMailbox object that holds the platform-specific implementation for exchange server communication.
        /// </summary>
        /// <param name="implementation">IMailbox object</param>
        protected override void SetImplementation(EntityInterfaces.IFolder implementation)
        {
            _Implementation = (EntityInterfaces.IMailbox)implementation;
            base.SetImplementation(implementation);
            WireUpEvents();
	    }

        private void WireUpEvents()
        {
            Implementation.SendCompleted += (sender, e) => OnSendCompleted(e);
        }

        /// <summary>
        /// Raises the <see cref="SendCompleted"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSendCompleted(AsyncCompletedEventArgs e)
        {
            if (SendCompleted != null) SendCompleted(this, e);
        }

        /// <summary>
        /// Returns a new IMailbox object that holds the platform-specific implementation for exchange server communication.
        /// </summary>
        /// <param name="id">the folder's id used for the new IFolder object</param>
        /// <param name="connection">a valid connection object that is used for the new IFolder object</param>
        /// <returns>A new IMailbox object.</returns>
        protected override EntityInterfaces.IFolder CreateImplementation(string id, Connection connection)
        {
            return EntityProvider.GetEntityImplementation<EntityInterfaces.IMailbox>(id, connection);
        }

        private static List<EntityInterfaces.IMessageItem> ConvertMessageItemsToIMessageItems<T>(IEnumerable<T> items) where T : MessageItem
        {
            List<EntityInterfaces.IMessageItem> mailItems = new List<EntityInterfaces.IMessageItem>();
            foreach (MessageItem item in items)
            {
                mailItems.Add(item.Implementation);
            }
            return mailItems;
        }

        /// <summary>
        /// Sends a derivate of MessageItem to its recipients.
        /// </summary>
        /// <param name="items">Items to send</param>
        /// <param name="saveInSentItems">Whether to keep a copy in the sent items folder</param>
        public void Send<T>(IEnumerable<T> items, bool saveInSentItems) where T: MessageItem
        {
            List<EntityInterfaces.IMessageItem> mailItems = ConvertMessageItemsToIMessageItems(items);
            Implementation.Send(mailItems, saveInSentItems);
        }

        /// <summary>
        /// Sends a derivate of MessageItem to its recipients.
        /// </summary>
        /// <param name="items">Items to send</param>
        /// <param name="saveInSentItems">Whether to keep a copy in the sent items folder</param>
        /// <param name="userState">Context data for the callback to distinguish multiple invocations</param>
        public void SendAsync<T>(IEnumerable<T> items, bool saveInSentItems, object userState) where T : MessageItem
        {
            List<EntityInterfaces.IMessageItem> mailItems = ConvertMessageItemsToIMessageItems(items);
            Implementation.SendAsync(mailItems, saveInSentItems, userState);
        }

        /// <summary>
        /// Gets an asynchronous operation that sends a derivate of MessageItem to its recipients.
        /// </summary>
        /// <param name="items">Items to send</param>
        /// <param name="saveInSentItems">Whether to keep a copy in the sent items folder</param>
        /// <param name="userState">Context data for the callback to distinguish multiple invocations</param>
        /// <returns>The AsynOperation object that will perform the task</returns>
        public AsyncOperation GetSendOperation<T>(IEnumerable<T> items, bool saveInSentItems, object userState) where T : MessageItem
        {
            List<EntityInterfaces.IMessageItem> mailItems = ConvertMessageItemsToIMessageItems(items);
            return Implementation.GetSendOperation(mailItems, saveInSentItems, userState);
        }

        /// <summary>
        /// Gets the Calendar folder associated with the specified mailbox.
        /// </summary>
        public Folder Calendar
        {
            get { return OpenFolder(Implementation.Calendar); }
        }

        /// <summary>
        /// Gets the Contacts folder associated with the specified mailbox.
        /// </summary>
        public Folder Contacts
        {
            get { return OpenFolder(Implementation.Contacts); }
        }

        /// <summary>
        /// Gets the Deleted Items folder associated with the specified mailbox.
        /// </summary>
        public Folder DeletedItems
        {
            get { return OpenFolder(Implementation.DeletedItems); }
        }

        /// <summary>
        /// Gets the Drafts folder associated with the specified mailbox.
        /// </summary>
        public Folder Drafts
        {
            get { return OpenFolder(Implementation.Drafts); }
        }

        /// <summary>
        /// Gets the Inbox folder associated with the specified mailbox.
        /// </summary>
        public Folder Inbox
        {
            get { return OpenFolder(Implementation.Inbox); }
        }

        /// <summary>
        /// Gets the Journal folder associated with the specified mailbox.
        /// </summary>
        public Folder Journal
        {
            get { return OpenFolder(Implementation.Journal); }
        }

        /// <summary>
        /// Gets the Junk Mail folder of the specified mailbox.
        /// </summary>
        public Folder JunkMail
        {
            get { return OpenFolder(Implementation.JunkMail); }
        }

        /// <summary>
        /// Gets the Notes folder associated with the specified mailbox.
        /// </summary>
        public Folder Notes
        {
            get { return OpenFolder(Implementation.Notes); }
        }

        /// <summary>
        /// Gets the Outbox folder associated with the specified mailbox.
        /// </summary>
        public Folder Outbox
        {
            get { return OpenFolder(Implementation.Outbox); }
        }

        /// <summary>
        /// Gets the Sent Items folder associated with the specified mailbox.
        /// </summary>
        public Folder SentItems
        {
            get { return OpenFolder(Implementation.SentItems); }
        }

        /// <summary>
        /// Gets the Tasks folder associated with the specified mailbox.
        /// </summary>
        public Folder Tasks
        {
            get { return OpenFolder(Implementation.Tasks); }
        }

        /// <summary>
        /// Occurs when an asynchronous send operation for the mailbox completes.
        /// </summary>
        public event AsyncCompletedEventHandler SendCompleted;

        private Folder OpenFolder(EntityInterfaces.IFolder folder)
        {
           if (!_FolderInstanceCache.ContainsKey(folder))
           {
              _FolderInstanceCache[folder] = new Folder(folder);
           }

           return _FolderInstanceCache[folder];
        }
    }
}
