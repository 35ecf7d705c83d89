/*
 * Holds the attachments of one Item and adds, removes and reloads them through Exchange Web
 * Services. Each public action has a synchronous form, an Async form that raises a completion
 * event, and a Get...Operation form that wraps a private iterator of steps. Each iterator sends
 * its request, waits on the request's handle and turns a SoapException into the library's
 * exception. Only Refresh changes the local list, by rebuilding it in UpdateAttachmentTable, so
 * Count and the indexers show the effect of Add or Remove only after a Refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using Microsoft.Exchange.WebServices;
using System.Web.Services.Protocols;
using System.IO;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	public class AttachmentCollection : IAttachmentCollection, IEnumerable<Attachment>
	{
		#region constructors

		public AttachmentCollection(Item item)
		{
			_Item = item;
		}

		#endregion constructors

		#region properties

		public Attachment this[int index]
		{
			get { return _Attachments[index]; }
		}

		IAttachment IAttachmentCollection.this[int index]
		{
			get { return _Attachments[index]; }
		}

		AsyncOperation IAttachmentCollection.GetRemoveOperation(IAttachment attachment, object userState)
		{
			return GetRemoveOperation(GetAttachmentFromIAttachment(attachment), userState);
		}

		/// <summary>
		/// Only instances of this namespace's Attachment carry the service id that RemoveInternal
		/// sends. A null argument throws ArgumentNullException and any other type throws
		/// ArgumentException.
		/// </summary>
		private static Attachment GetAttachmentFromIAttachment(IAttachment attachment)
		{
			if (attachment == null) throw new ArgumentNullException("attachment");

			var result = attachment as Attachment;

			if (!(attachment is Attachment)) throw new ArgumentException("The attachment must be of type ExchangeWebServices.Attachment", "attachment");
			return result;
		}

		void IAttachmentCollection.Remove(IAttachment attachment)
		{
			Remove(GetAttachmentFromIAttachment(attachment));
		}

		void IAttachmentCollection.RemoveAsync(IAttachment attachment, object userState)
		{
			RemoveAsync(GetAttachmentFromIAttachment(attachment), userState);
		}

		/// <summary>
		/// Yields the same objects held in the list, typed as IAttachment.
		/// </summary>
		IEnumerator<IAttachment> IEnumerable<IAttachment>.GetEnumerator()
		{
			foreach (var attachment in _Attachments)
			{
				yield return attachment;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<IAttachment>)this).GetEnumerator();
		}

		public int Count
		{
			get { return _Attachments.Count; }
		}

		#endregion properties

		#region events

		public event AsyncCompletedEventHandler RefreshCompleted;

		#endregion events

		#region methods

		public void Refresh()
		{
			this.GetRefreshOperation().RunSynchronously();
		}

		public void RemoveAt(int index)
		{
			// An index outside the list throws from List before any operation is built, in
			// RemoveAtAsync as well.
			Remove(_Attachments[index]);
		}


		public void RemoveAtAsync(int index, object userState)
		{
			RemoveAsync(_Attachments[index], userState);
		}

		public void RefreshAsync()
		{
			AsyncOperation operation = GetRefreshOperation();
			operation.Completed += (sender, e) => OnRefreshCompleted(e);
			operation.Run();
		}

		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			if (RefreshCompleted != null)
			{
				RefreshCompleted(this, e);
			}
		}

		public virtual AsyncOperation GetRefreshOperation()
		{
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker, false, null);
		}

		private IEnumerable<OperationAction> RefreshInternal()
		{
			// An item without an Id has never been saved, so there are no attachments to ask for.
			if (_Item.Id == null) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_RefreshOnNewItem);

			using (var client = WebServiceHelper.GetServiceClient(_Item.Connection))
			{
				var request = new GetItemType();
				request.ItemIds = new BaseItemIdType[] { _Item.Id };
				request.ItemShape = new ItemResponseShapeType();
				// IdOnly plus itemAttachments asks only for the attachment list of the item, with
				// no MIME content.
				request.ItemShape.BaseShape = DefaultShapeNamesType.IdOnly;
				request.ItemShape.AdditionalProperties = new BasePathToElementType[]
				{
					new PathToUnindexedFieldType(UnindexedFieldURIType.itemAttachments),
				};
				request.ItemShape.IncludeMimeContent = false;
				var iar = client.BeginGetItem(request, null, null);
				yield return new WaitForHandleOperation(iar.AsyncWaitHandle);

				try
				{
					var result = client.EndGetItem(iar);
					WebServiceHelper.EvaluateResponseMessage(result);
					var item = (ItemInfoResponseMessageType)result.ResponseMessages.Items[0];
					// One item id was sent, so the first item of the first response message holds
					// the attachments.
					UpdateAttachmentTable(item.Items.Items[0].Attachments);
				}
				catch (SoapException e)
				{
					throw WebServiceHelper.ProcessException(e);
				}
			}
		}

		#endregion methods

		#region Add method

		public event AsyncCompletedEventHandler AddCompleted;

		public void Add(string name, Stream stream, string contentType)
		{
			GetAddOperation(name, stream, contentType, null).RunSynchronously();
		}


		public void AddAsync(string name, Stream stream, string contentType, object userState)
		{
			AsyncOperation operation = GetAddOperation(name, stream, contentType, userState);
			operation.Completed += (sender, e) => OnAddCompleted(e);
			operation.Run();
		}

		protected virtual void OnAddCompleted(AsyncCompletedEventArgs e)
		{
			if (AddCompleted != null)
			{
				AddCompleted(this, e);
			}
		}

		public virtual AsyncOperation GetAddOperation(string name, Stream stream, string contentType, object userState)
		{
			return new AsyncOperation("Add", AddInternal(name, stream, contentType), _OperationTracker, false, userState);
		}

		/// <summary>
		/// Creates a file attachment on the parent item. The whole input stream is read into memory
		/// first, and the list here is left unchanged.
		/// </summary>
		private IEnumerable<OperationAction> AddInternal(string name, Stream stream, string contentType)
		{
			using (var client = WebServiceHelper.GetServiceClient(_Item.Connection))
			{
				var request = new CreateAttachmentType();
				request.ParentItemId = _Item.Id;

				var attachment = new FileAttachmentType();
				attachment.Name = name;
				attachment.ContentType = contentType;
				request.Attachments = new AttachmentType[] { attachment };

				using (var content = new MemoryStream())
				{
					// The copy must finish before Content is set and the request begins, because
					// the request carries the bytes inline.
					yield return new NestedOperation(AsyncOperations.Copy(stream, content, null));
					attachment.Content = content.ToArray();
				}

				var iar = client.BeginCreateAttachment(request, null, null);
				yield return new WaitForHandleOperation(iar.AsyncWaitHandle);

				try
				{
					var result = client.EndCreateAttachment(iar);
					WebServiceHelper.EvaluateResponseMessage(result);
				}
				catch (SoapException e)
				{
					throw WebServiceHelper.ProcessException(e);
				}
			}
		}

		#endregion Add method

		#region internal methods

		/// <summary>
		/// Replaces the whole list. It is cleared first, so a null list leaves the collection empty
		/// rather than keeping old entries.
		/// </summary>
		internal void UpdateAttachmentTable(IEnumerable<AttachmentType> attachments)
		{
			_Attachments.Clear();

			if (attachments == null) return;

			foreach (var attachment in attachments)
			{
				_Attachments.Add(new Attachment(attachment, _Item.Connection));
			}
		}

		#endregion internal methods

		#region Remove method

		public event AsyncCompletedEventHandler RemoveCompleted;

		public void Remove(Attachment attachment)
		{
			GetRemoveOperation(attachment, null).RunSynchronously();
		}


		public void RemoveAsync(Attachment attachment, object userState)
		{
			AsyncOperation operation = GetRemoveOperation(attachment, userState);
			operation.Completed += (sender, e) => OnRemoveCompleted(e);
			operation.Run();
		}

		protected virtual void OnRemoveCompleted(AsyncCompletedEventArgs e)
		{
			if (RemoveCompleted != null)
			{
				RemoveCompleted(this, e);
			}
		}

		public virtual AsyncOperation GetRemoveOperation(Attachment attachment, object userState)
		{
			return new AsyncOperation("Remove", RemoveInternal(attachment), _OperationTracker, true, userState);
		}

		/// <summary>
		/// Deletes the attachment by its service id. The local list still holds it until the next
		/// Refresh.
		/// </summary>
		private IEnumerable<OperationAction> RemoveInternal(Attachment attachment)
		{
			using (var client = WebServiceHelper.GetServiceClient(_Item.Connection))
			{
				var request = new DeleteAttachmentType();
				request.AttachmentIds = new RequestAttachmentIdType[] { attachment.Id };
				var iar = client.BeginDeleteAttachment(request, null, null);
				yield return new WaitForHandleOperation(iar.AsyncWaitHandle);

				try
				{
					var result = client.EndDeleteAttachment(iar);
					WebServiceHelper.EvaluateResponseMessage(result);
				}
				catch (SoapException e)
				{
					throw WebServiceHelper.ProcessException(e);
				}
			}
		}
		/// <summary>
		/// List's enumerator throws InvalidOperationException if UpdateAttachmentTable changes the
		/// list during enumeration.
		/// </summary>
		IEnumerator<Attachment> IEnumerable<Attachment>.GetEnumerator()
		{
			return _Attachments.GetEnumerator();
		}
		#endregion Remove method

		#region fields

		private readonly Item _Item;

		#endregion fields

		#region private properties

		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

		private readonly List<Attachment> _Attachments = new List<Attachment>();

		#endregion private properties
	}
}
