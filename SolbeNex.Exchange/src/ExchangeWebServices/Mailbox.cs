/*
 * The root folder of a mailbox (the distinguished folder msgfolderroot unless another id is given)
 * with its distinguished default folders, each opened once and cached with this mailbox as its
 * associated mailbox. Sending saves each message and submits it through its own send operation.
 */
namespace SolbeNex.Exchange.ExchangeWebServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using SolbeNex.Exchange.EntityInterfaces;
    using SolbeNex.Exchange.Extensibility;
    using SolbeNex.Threading;

    using Microsoft.Exchange.WebServices;

    using AsyncOperation = SolbeNex.Threading.AsyncOperation;

    /// <summary>
    /// Represents a mailbox accessed through Exchange Web Services.
    /// </summary>
    public class Mailbox : Folder, IMailbox
    {
        #region Non-public fields

        /// <summary>
        /// The default folders opened so far, by their distinguished name.
        /// </summary>
        private readonly Dictionary<DistinguishedFolderIdNameType, Folder> _DefaultFolders = new Dictionary<DistinguishedFolderIdNameType, Folder>();

        #endregion

        #region Constructors

        /// <summary>
        /// Opens the root folder of the mailbox of the connection's user (or of the impersonated
        /// user).
        /// </summary>
        public Mailbox(Connection connection)
            : this((string)null, connection)
        {
        }

        /// <summary>
        /// Opens the mailbox whose root folder has the given id; a null id opens the root folder
        /// of the connection user's own mailbox.
        /// </summary>
        public Mailbox(string id, Connection connection)
            : base(id ?? DistinguishedFolderIdNameType.msgfolderroot.ToString(), connection)
        {
        }

        #endregion

        #region Default folders

        /// <summary>
        /// The distinguished folders are always available through the web service.
        /// </summary>
        public bool DefaultFoldersAreAvailable
        {
            get { return true; }
        }

        public Folder Calendar
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.calendar); }
        }

        public Folder Contacts
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.contacts); }
        }

        public Folder DeletedItems
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.deleteditems); }
        }

        public Folder Drafts
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.drafts); }
        }

        public Folder Inbox
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.inbox); }
        }

        public Folder Journal
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.journal); }
        }

        public Folder JunkMail
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.junkemail); }
        }

        public Folder Notes
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.notes); }
        }

        public Folder Outbox
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.outbox); }
        }

        public Folder SentItems
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.sentitems); }
        }

        public Folder Tasks
        {
            get { return OpenDefaultFolder(DistinguishedFolderIdNameType.tasks); }
        }

        IFolder IMailbox.Calendar { get { return Calendar; } }
        IFolder IMailbox.Contacts { get { return Contacts; } }
        IFolder IMailbox.DeletedItems { get { return DeletedItems; } }
        IFolder IMailbox.Drafts { get { return Drafts; } }
        IFolder IMailbox.Inbox { get { return Inbox; } }
        IFolder IMailbox.Journal { get { return Journal; } }
        IFolder IMailbox.JunkMail { get { return JunkMail; } }
        IFolder IMailbox.Notes { get { return Notes; } }
        IFolder IMailbox.Outbox { get { return Outbox; } }
        IFolder IMailbox.SentItems { get { return SentItems; } }
        IFolder IMailbox.Tasks { get { return Tasks; } }

        /// <summary>
        /// The folder is addressed by its distinguished id, which the server resolves within the
        /// mailbox of the connection's (or impersonated) user.
        /// </summary>
        private Folder OpenDefaultFolder(DistinguishedFolderIdNameType name)
        {
            Folder folder;
            if (!_DefaultFolders.TryGetValue(name, out folder))
            {
                folder = new Folder(new DistinguishedFolderIdType { Id = name }, Connection);
                folder.AssociatedMailbox = this;
                _DefaultFolders[name] = folder;
            }
            return folder;
        }

        #endregion

        #region Events

        /// <summary>
        /// Never raised: the web-service back end offers no server-side notifications.
        /// </summary>
        public event EventHandler NewMail;

        public event AsyncCompletedEventHandler SendCompleted;

        protected virtual void OnSendCompleted(AsyncCompletedEventArgs e)
        {
            if (SendCompleted != null)
            {
                SendCompleted(this, e);
            }
        }

        #endregion

        #region Send

        /// <summary>
        /// Sends the messages one after another; each one is saved first if it is new or changed.
        /// </summary>
        /// <param name="items">The messages to send.</param>
        /// <param name="saveInSentItems">If true, each message is kept in Sent Items.</param>
        public void Send(IEnumerable<MessageItem> items, bool saveInSentItems)
        {
            GetSendOperation(items, saveInSentItems, null).RunSynchronously();
        }

        public void SendAsync(IEnumerable<MessageItem> items, bool saveInSentItems, object userState)
        {
            AsyncOperation operation = GetSendOperation(items, saveInSentItems, userState);
            operation.Completed += (sender, e) => OnSendCompleted(e);
            operation.Run();
        }

        public AsyncOperation GetSendOperation(IEnumerable<MessageItem> items, bool saveInSentItems, object userState)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            return new AsyncOperation("Send", SendInternal(new List<MessageItem>(items), saveInSentItems), OperationTracker, true, userState);
        }

        private static IEnumerable<OperationAction> SendInternal(List<MessageItem> items, bool saveInSentItems)
        {
            foreach (MessageItem item in items)
            {
                yield return new NestedOperation(item.GetSendOperation(saveInSentItems));
            }
        }

        /// <summary>
        /// The interface hands in implementations; each is unwrapped to the web-service message.
        /// </summary>
        private static List<MessageItem> UnwrapMessages(IEnumerable<IMessageItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            List<MessageItem> messages = new List<MessageItem>();
            foreach (IMessageItem item in items)
            {
                messages.Add(EntityProvider.Unwrap<MessageItem>(item));
            }
            return messages;
        }

        AsyncOperation IMailbox.GetSendOperation(IEnumerable<IMessageItem> items, bool saveInSentItems, object userState)
        {
            return GetSendOperation(UnwrapMessages(items), saveInSentItems, userState);
        }

        void IMailbox.Send(IEnumerable<IMessageItem> items, bool saveInSentItems)
        {
            Send(UnwrapMessages(items), saveInSentItems);
        }

        void IMailbox.SendAsync(IEnumerable<IMessageItem> items, bool saveInSentItems, object userState)
        {
            SendAsync(UnwrapMessages(items), saveInSentItems, userState);
        }

        #endregion
    }
}
