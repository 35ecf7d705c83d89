/*
 * Models a mail message whose address fields (sender, from, to, cc, bcc, reply-to) are cached in
 * private fields, loaded from the item's property bag on first use and written back before a save.
 * The other message fields read and write the property bag directly. PreRefresh drops the cache so
 * the next access reloads it. PreSave loads the cache if needed, commits the lists, fills a
 * missing sender or from with the other, and writes both. Sending wraps a nested mailbox send
 * operation in an AsyncOperation and needs AssociatedMailbox to be set.
 */
using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolbeNex.Exchange.WebDav
{
    [Schema("IPM.Note", "urn:content-classes:message", typeof (WellknownProperties.Message))]
    public class MessageItem : Item, IMessageItem
    {

        public MessageItem(Folder parentFolder) : base(parentFolder)
        {
        }

        protected internal MessageItem(SimpleItem item) : base(item)
        {
        }

        public MessageItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the email message item has been read.
        /// </summary>
        /// <returns>
        ///     Boolean value indicating whether the email message has been read.
        /// </returns>
        public bool? IsRead
        {
            // Read state is bit 0x0001 of the integer MessageFlags property, and the getter tests
            // only that bit.
            get { return PropertyHelper.CheckFlagValue( this.Properties.GetPropertyValue<int>( WellknownProperties.Item.MessageFlags ), (int)MessageFlags.IsRead ); }

            // Assigning null clears the flag rather than leaving it unset, because
            // GetValueOrDefault turns null into false.
            set { PropertyHelper.SetFlagValue( WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsRead, value.GetValueOrDefault(), this.Properties ); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageItem"/> class.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <param name="connection">An connection associated with the object.</param>
        public MessageItem( string path, Connection connection ) : base( path, connection )
        {
        }

        #region MailAddress fix

        /// <summary>
        /// Cached address values are null until EnsureAddressProperties fills them, and PreRefresh
        /// sets them back to null.
        /// </summary>
        private ChangeNotifyCollection<EmailAddress> _ToRecipients;
        private ChangeNotifyCollection<EmailAddress> _BccRecipients;
        private ChangeNotifyCollection<EmailAddress> _CcRecipients;
        private EmailAddress _FromAddress;
        /// <summary>
        /// True once the cache has been filled from Properties; it stops a second load from
        /// overwriting edits made to the cached lists.
        /// </summary>
        private bool _PropertiesLoaded;
        private ChangeNotifyCollection<EmailAddress> _ReplyToAddress;
        private EmailAddress _SenderAddress;

        /// <summary>
        /// Clearing every cached address and the loaded flag makes the next access read the
        /// refreshed property values instead of stale ones.
        /// </summary>
        protected override void PreRefresh()
        {
            _ToRecipients = null;
            _CcRecipients = null;
            _BccRecipients = null;
            _SenderAddress = null;
            _FromAddress = null;
            _ReplyToAddress = null;
            _PropertiesLoaded = false;
            base.PreRefresh();
        }

        protected override void PreSave()
        {
            base.PreSave();

            // Loading first means all four lists are non-null below even if no address member was
            // ever read, while earlier edits survive because the load is skipped once done.
            EnsureAddressProperties();

            CommitAddressList( _ToRecipients, WellknownProperties.Message.ToRecipients );
            CommitAddressList( _CcRecipients, WellknownProperties.Message.CcRecipients );
            CommitAddressList( _BccRecipients, WellknownProperties.Message.BccRecipients );
            CommitAddressList( _ReplyToAddress, WellknownProperties.Message.ReplyTo );

            // For example, if only From was set, Sender gets the same EmailAddress instance, so
            // both properties are written with one address.
            if ( EnableSaveChecksAndDefaultValues )
                // Set sender property to from property and vice versa when only one of them is present.
            {
                if ( _SenderAddress == null && _FromAddress != null )
                {
                    _SenderAddress = _FromAddress;
                }
                else if ( _FromAddress == null && _SenderAddress != null )
                {
                    _FromAddress = _SenderAddress;
                }
            }

            // Sender and From are written on every save, as null when neither has a value.
            WellknownProperties.Message.Sender.SetValue( _SenderAddress, Properties );
            WellknownProperties.Message.From.SetValue( _FromAddress, Properties );
        }

        protected override void PostSave()
        {
            base.PostSave();

            // PreSave has already loaded all four lists, so they are non-null here, and resetting
            // them marks the saved contents as unchanged.
            _ToRecipients.ResetChanged();
            _CcRecipients.ResetChanged();
            _BccRecipients.ResetChanged();
            _ReplyToAddress.ResetChanged();
        }

        /// <summary>
        /// Loads all six address values from Properties in one pass, the first time any address
        /// member is used or a save starts; later calls return at once until PreRefresh resets the
        /// flag.
        /// </summary>
        private void EnsureAddressProperties()
        {
            if ( _PropertiesLoaded )
                return;

            LoadAddressList( out _ToRecipients, WellknownProperties.Message.ToRecipients );
            LoadAddressList( out _CcRecipients, WellknownProperties.Message.CcRecipients );
            LoadAddressList( out _BccRecipients, WellknownProperties.Message.BccRecipients );
            _FromAddress = WellknownProperties.Message.From.GetValue( Properties );
            _SenderAddress = WellknownProperties.Message.Sender.GetValue( Properties );
            LoadAddressList( out _ReplyToAddress, WellknownProperties.Message.ReplyTo );

            _PropertiesLoaded = true;
        }

        #endregion

        #region Send sync/async

        /// <summary>
        /// Raised through OnSendCompleted when the operation built by SendAsync reports completion.
        /// </summary>
        public event AsyncCompletedEventHandler SendCompleted;

        public void Send( bool saveInSentItems )
        {
            GetSendOperation( saveInSentItems ).RunSynchronously();
        }

        public void SendAsync( bool saveInSentItems )
        {
            // The handler forwards the operation's completion arguments to SendCompleted.
            AsyncOperation operation = GetSendOperation( saveInSentItems );
            operation.Completed += ( sender, e ) => OnSendCompleted( e );
            operation.Run();
        }

        protected virtual void OnSendCompleted( AsyncCompletedEventArgs e )
        {
            SendCompleted?.Invoke( this, e );
        }

        public AsyncOperation GetSendOperation( bool saveInSentItems )
        {
            // Because SendInternal is an iterator, its mailbox check runs only when the operation
            // enumerates it, not when the operation is built here.
            return new AsyncOperation( "Send", SendInternal( saveInSentItems ), OperationTracker, false, null );
        }

        private IEnumerable<OperationAction> SendInternal( bool saveInSentItems )
        {
            if ( AssociatedMailbox == null )
                throw new InvalidOperationException( "The AssociatedMailbox property must be set to use this method." );

            // The mailbox's send operation for a one-item array is nested, so its progress and
            // completion count as part of this operation.
            yield return
                new NestedOperation( AssociatedMailbox.GetSendOperation( new[] { this }, saveInSentItems, null ) );
        }

        #endregion


        #region IMessageItem Members
        /// <summary>
        /// Gets the sender of an email message.
        /// </summary>
        public EmailAddress Sender
        {
            get
            {
                EnsureAddressProperties();
                return _SenderAddress;
            }
            // Only the cached field changes, and PreSave writes it to Properties.
            set { EnsureAddressProperties(); _SenderAddress = value; }
        }

        /// <summary>
        /// Gets the email recipients the message is being sent to.
        /// </summary>
        public IList<EmailAddress> ToRecipients
        {
            get
            {
                EnsureAddressProperties();
                // The returned list is the cached collection itself, so adding or removing
                // addresses edits what PreSave commits.
                return _ToRecipients;
            }
        }

        /// <summary>
        /// Gets the email recipients the message is being copied to.
        /// </summary>
        public IList<EmailAddress> CcRecipients
        {
            get
            {
                EnsureAddressProperties();
                return _CcRecipients;
            }
        }

        /// <summary>
        /// Gets the email recipients the message is being blind copied to.
        /// </summary>
        public IList<EmailAddress> BccRecipients
        {
            get
            {
                EnsureAddressProperties();
                return _BccRecipients;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether a read receipt is requested for the email.
        /// </summary>
        public bool? IsReadReceiptRequested
        {
            // Unlike the address members, this and the following flags go straight to the property
            // bag with no local cache.
            get { return Properties.GetPropertyValue( WellknownProperties.Message.ReadReceiptRequested ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.ReadReceiptRequested, value ); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a delivery receipt is requested for the email.
        /// </summary>
        public bool? IsDeliveryReceiptRequested
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.DeliveryReceiptRequested ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.DeliveryReceiptRequested, value ); }
        }


        /// <summary>
        /// Gets a byte array that uniquely identifies the conversation thread that this email is a part of.
        /// </summary>
        public byte[] ConversationIndex
        {
            // Read-only here, because no member of this class writes this property.
            get { return Properties.GetPropertyValue( WellknownProperties.Message.ConversationIndex ); }
        }


        /// <summary>
        /// Gets or sets a value indicating the topic of the conversation thread.
        /// </summary>
        public string ConversationTopic
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.ConversationTopic ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.ConversationTopic, value ); }
        }


        /// <summary>
        /// Gets or sets representation of the StringFromAddress property.
        /// </summary>
        public EmailAddress From
        {
            get
            {
                EnsureAddressProperties();
                return _FromAddress;
            }
            // As with Sender, only the cache changes; if Sender is still null at save and checks
            // are enabled, Sender takes this address.
            set { EnsureAddressProperties(); _FromAddress = value; }
        }

        /// <summary>
        /// Gets or sets an Internet-standard value as defined in RFC2822 which uniquely identifies the email message.
        /// </summary>
        public string InternetMessageId
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.InternetMessageId ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.InternetMessageId, value ); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the sender of the email is requesting a response.
        /// </summary>
        public bool? IsResponseRequested
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.IsResponseRequested ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.IsResponseRequested, value ); }
        }

        /// <summary>
        /// Gets or sets a value indicating the conversation thread that this email is a part of.
        /// </summary>
        public string References
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.References ); }

            set { Properties.SetPropertyValue( WellknownProperties.Message.References, value ); }
        }

        /// <summary>
        /// Gets the representation of the ReplyTo email address(es).
        /// </summary>
        public IList<EmailAddress> ReplyTo
        {
            get
            {
                EnsureAddressProperties();
                return _ReplyToAddress;
            }
        }

        /// <summary>
        /// Gets the email message SCL value.
        /// </summary>
        public int? SpamConfidenceLevel
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Message.SpamConfidenceLevel ); }
        }

        #endregion
    }
}
