/*
 * A mail message whose typed properties read and write a MessageType bag created on first use,
 * recording each change in Modifications. The four recipient lists are change-tracking collections
 * kept apart from the bag: PostRefresh fills them from the bag after a load, and PreSave writes
 * back only the lists that changed. Sending first runs the item's save operation and then issues a
 * SendItem request for its Id, handing the wait for the response to the running operation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Services.Protocols;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	using Extensibility;

	/// <summary>
	/// A mail message. Sending saves it (creates or updates it) and then submits it with SendItem,
	/// which keeps it in Sent Items when asked to and removes it otherwise.
	/// </summary>
	[Schema("IPM.Note", typeof(WellknownProperties.Message))]
	public class MessageItem : Item, IMessageItem
	{
		/// <summary>
		/// Reached only through PropertyBag; SetPropertyBag replaces it when the base class
		/// supplies data.
		/// </summary>
		private MessageType _PropertyBag;
		/// <summary>
		/// Callers edit these through the IList properties; they are copied to and from the bag
		/// only in PreSave and PostRefresh.
		/// </summary>
		private readonly ChangeNotifyCollection<EmailAddress> _ToRecipients = new ChangeNotifyCollection<EmailAddress>();
		private readonly ChangeNotifyCollection<EmailAddress> _CcRecipients = new ChangeNotifyCollection<EmailAddress>();
		private readonly ChangeNotifyCollection<EmailAddress> _BccRecipients = new ChangeNotifyCollection<EmailAddress>();
		private readonly ChangeNotifyCollection<EmailAddress> _ReplyTo = new ChangeNotifyCollection<EmailAddress>();

		public MessageItem(
			string id,
			Connection connection)
			: base(id, connection)
		{
		}

		public MessageItem(
			Folder parentFolder)
			: base(parentFolder)
		{
		}

		protected internal MessageItem(
			ItemIdType id,
			Connection connection)
			: base(id, connection)
		{
		}

		#region Send

		public event AsyncCompletedEventHandler SendCompleted;

		public void Send(bool saveInSentItems)
		{
			GetSendOperation(saveInSentItems).RunSynchronously();
		}

		public void SendAsync(bool saveInSentItems)
		{
			AsyncOperation operation = GetSendOperation(saveInSentItems);
			operation.Completed += (sender, e) => OnSendCompleted(e);
			operation.Run();
		}

		protected virtual void OnSendCompleted(AsyncCompletedEventArgs e)
		{
			if (SendCompleted != null)
				SendCompleted(this, e);
		}

		public virtual AsyncOperation GetSendOperation(bool saveInSentItems)
		{
			// Nothing is sent until the operation runs, and each call gets its own iterator, so
			// two calls yield two independent sends.
			return new AsyncOperation("Send", SendInternal(saveInSentItems), OperationTracker);
		}

		private IEnumerable<OperationAction> SendInternal(bool saveInSentItems)
		{
			// The save must finish before the request is built, because the request names the item
			// by its Id.
			yield return new NestedOperation(GetSaveOperation());

			using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(Connection))
			{
				SendItemType request = new SendItemType();
				request.ItemIds = new BaseItemIdType[] { Id };
				// When false, the server keeps no copy; when true, the copy goes to the
				// distinguished sentitems folder resolved for the connection's mailbox.
				request.SaveItemToFolder = saveInSentItems;
				if (saveInSentItems)
				{
					request.SavedItemFolderId = new TargetFolderIdType();
					request.SavedItemFolderId.Item = new DistinguishedFolderIdType { Id = DistinguishedFolderIdNameType.sentitems };
				}
				// No callback is given; the iterator yields the wait handle to the operation and
				// resumes once the request has finished.
				IAsyncResult ar = client.BeginSendItem(request, null, null);
				yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

				try
				{
					// Error responses are checked by EvaluateResponseMessage, and SOAP faults are
					// rethrown as the exception ProcessException returns. The client is disposed
					// when the iterator leaves the using block, also on error.
					WebServiceHelper.EvaluateResponseMessage(client.EndSendItem(ar));
				}
				catch (SoapException ex)
				{
					throw WebServiceHelper.ProcessException(ex);
				}
			}
		}

		#endregion

		#region Recipients

		public EmailAddress Sender
		{
			get { return ConvertSingleRecipientToEmailAddress(PropertyBag.Sender); }
			set
			{
				// The bag is updated before the modification is recorded; a null address is
				// recorded with false as the second argument, next to the cleared bag value.
				PropertyBag.Sender = ConvertEmailAddressToSingleRecipient(value);
				Modifications.Set<MessageType>(
					nameof(Sender),
					value != null,
					PropertyBag.Sender,
					WellknownProperties.Message.Sender);
			}
		}

		public EmailAddress From
		{
			get { return ConvertSingleRecipientToEmailAddress(PropertyBag.From); }
			set
			{
				PropertyBag.From = ConvertEmailAddressToSingleRecipient(value);
				Modifications.Set<MessageType>(
					nameof(From),
					value != null,
					PropertyBag.From,
					WellknownProperties.Message.From);
			}
		}

		public IList<EmailAddress> ToRecipients
		{
			get { return _ToRecipients; }
		}

		public IList<EmailAddress> CcRecipients
		{
			get { return _CcRecipients; }
		}

		public IList<EmailAddress> BccRecipients
		{
			get { return _BccRecipients; }
		}

		public IList<EmailAddress> ReplyTo
		{
			get { return _ReplyTo; }
		}

		/// <summary>
		/// Copies a changed recipient list into the property bag and records its modification.
		/// </summary>
		private void SaveAddressList(ChangeNotifyCollection<EmailAddress> list, string name, IExchangePropertyDefinition definition, Action<EmailAddressType[]> store)
		{
			if (!list.HasChanged)
				return;
			// An empty list is stored as null, not as an empty array, and recorded with false; two
			// addresses give a two-element EmailAddressType array recorded with true.
			EmailAddressType[] addresses = (list.Count == 0) ? null : Array.ConvertAll(list.ToArray(), ConvertEmailAddressToEmailAddressType);
			store(addresses);
			Modifications.Set<MessageType>(name, addresses != null, addresses, definition);
			// Clears the change flag so a later save skips this list until it is edited again.
			list.ResetChanged();
		}

		#endregion

		#region Message properties

		public bool? IsReadReceiptRequested
		{
			get
			{
				if (!PropertyBag.IsReadReceiptRequestedSpecified)
					return null;
				return PropertyBag.IsReadReceiptRequested;
			}
			set
			{
				// A null value stores false with Specified off, so the getter returns null again;
				// true or false is stored with Specified on.
				PropertyBag.IsReadReceiptRequested = value.GetValueOrDefault();
				PropertyBag.IsReadReceiptRequestedSpecified = value.HasValue;
				Modifications.Set<MessageType>(
					nameof(IsReadReceiptRequested),
					value.HasValue,
					value,
					WellknownProperties.Message.ReadReceiptRequested);
			}
		}

		public bool? IsDeliveryReceiptRequested
		{
			get
			{
				if (!PropertyBag.IsDeliveryReceiptRequestedSpecified)
					return null;
				return PropertyBag.IsDeliveryReceiptRequested;
			}
			set
			{
				PropertyBag.IsDeliveryReceiptRequested = value.GetValueOrDefault();
				PropertyBag.IsDeliveryReceiptRequestedSpecified = value.HasValue;
				Modifications.Set<MessageType>(
					nameof(IsDeliveryReceiptRequested),
					value.HasValue,
					value,
					WellknownProperties.Message.DeliveryReceiptRequested);
			}
		}

		public bool? IsRead
		{
			get
			{
				if (!PropertyBag.IsReadSpecified)
					return null;
				return PropertyBag.IsRead;
			}
			set
			{
				PropertyBag.IsRead = value.GetValueOrDefault();
				PropertyBag.IsReadSpecified = value.HasValue;
				// Passes the unindexed field URI directly instead of a WellknownProperties
				// definition.
				Modifications.Set<MessageType>(
					nameof(IsRead),
					value.HasValue,
					value,
					UnindexedFieldURIType.messageIsRead);
			}
		}

		public bool? IsResponseRequested
		{
			get
			{
				if (!PropertyBag.IsResponseRequestedSpecified)
					return null;
				return PropertyBag.IsResponseRequested;
			}
			set
			{
				PropertyBag.IsResponseRequested = value.GetValueOrDefault();
				PropertyBag.IsResponseRequestedSpecified = value.HasValue;
				Modifications.Set<MessageType>(
					nameof(IsResponseRequested),
					value.HasValue,
					value,
					WellknownProperties.Message.IsResponseRequested);
			}
		}

		public byte[] ConversationIndex
		{
			get { return PropertyBag.ConversationIndex; }
		}

		public string ConversationTopic
		{
			get { return PropertyBag.ConversationTopic; }
			set
			{
				// Assigning the current value records no modification; the comparison reads
				// through PropertyBag, which creates the bag if there is none yet.
				if (ConversationTopic == value)
					return;
				PropertyBag.ConversationTopic = value;
				Modifications.Set<MessageType>(
					nameof(ConversationTopic),
					value != null,
					value,
					WellknownProperties.Message.ConversationTopic);
			}
		}

		public string InternetMessageId
		{
			get { return PropertyBag.InternetMessageId; }
			set
			{
				if (InternetMessageId == value)
					return;
				PropertyBag.InternetMessageId = value;
				Modifications.Set<MessageType>(
					nameof(InternetMessageId),
					value != null,
					value,
					WellknownProperties.Message.InternetMessageId);
			}
		}

		public string References
		{
			get { return PropertyBag.References; }
			set
			{
				if (References == value)
					return;
				PropertyBag.References = value;
				Modifications.Set<MessageType>(
					nameof(References),
					value != null,
					value,
					WellknownProperties.Message.References);
			}
		}

		/// <summary>
		/// An extended property, requested through the class schema.
		/// </summary>
		public int? SpamConfidenceLevel
		{
			get { return Properties.GetPropertyValue(WellknownProperties.Message.SpamConfidenceLevel); }
		}

		#endregion

		#region Property bag

		protected override void PostRefresh()
		{
			base.PostRefresh();
			// Runs after the base refresh, so the lists are filled from the recipients just loaded
			// into the bag.
			PopulateAddressList(_ToRecipients, PropertyBag.ToRecipients);
			PopulateAddressList(_CcRecipients, PropertyBag.CcRecipients);
			PopulateAddressList(_BccRecipients, PropertyBag.BccRecipients);
			PopulateAddressList(_ReplyTo, PropertyBag.ReplyTo);
		}

		protected override void PreSave()
		{
			base.PreSave();
			// Each lambda stores into the matching bag field; lists not changed since the last
			// refresh or save are skipped.
			SaveAddressList(_ToRecipients, nameof(MessageType.ToRecipients), WellknownProperties.Message.ToRecipients, value => PropertyBag.ToRecipients = value);
			SaveAddressList(_CcRecipients, nameof(MessageType.CcRecipients), WellknownProperties.Message.CcRecipients, value => PropertyBag.CcRecipients = value);
			SaveAddressList(_BccRecipients, nameof(MessageType.BccRecipients), WellknownProperties.Message.BccRecipients, value => PropertyBag.BccRecipients = value);
			SaveAddressList(_ReplyTo, nameof(MessageType.ReplyTo), WellknownProperties.Message.ReplyTo, value => PropertyBag.ReplyTo = value);
		}

		private MessageType PropertyBag
		{
			get
			{
				// Every property goes through this getter, so each read or write first calls
				// InitializePropertyBag when no bag has been set yet.
				if (_PropertyBag == null)
					InitializePropertyBag();
				return _PropertyBag;
			}
		}

		protected override void SetPropertyBag(ItemType data)
		{
			base.SetPropertyBag(data);
			// The data must be a MessageType; any other ItemType throws InvalidCastException here.
			_PropertyBag = (MessageType)data;
		}

		protected override ItemType CreatePropertyBag()
		{
			// Gives the base class the message-specific bag type that SetPropertyBag's cast
			// expects.
			return new MessageType();
		}

		#endregion
	}
}
