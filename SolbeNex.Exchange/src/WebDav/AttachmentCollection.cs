/*
 * Keeps a local list of the attachments under one WebDAV address and keeps it in step with the
 * server. Refresh rebuilds the list from an enumeration of the server's attachments. Add uploads
 * content with a PUT under this address, then inserts or replaces the local entry. Remove deletes
 * the attachment's resource, then drops it from the list. Each action is an AsyncOperation built
 * from an iterator: the plain method runs it on the calling thread, and the Async variant
 * subscribes to its events and raises them again from this collection. The interface members
 * accept only WebDav.Attachment instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

using IAttachmentCollectionInterface = SolbeNex.Exchange.EntityInterfaces.IAttachmentCollection;
using IAttachmentInterface = SolbeNex.Exchange.EntityInterfaces.IAttachment;


namespace SolbeNex.Exchange.WebDav
{
    public class AttachmentCollection : ObjectBase, IAttachmentCollectionInterface
	{
		/// <summary>
		/// Local cache that starts empty and changes only through Refresh, Add and Remove. Count is
		/// 0 until the first Refresh or Add has run.
		/// </summary>
		private readonly List<Attachment> _Attachments;


        #region Constructors

		internal AttachmentCollection(Uri address, Connection connection)
			: base (address, connection)
		{
			_Attachments = new List<Attachment>();
		}

        #endregion Constructors


        #region Public Properties
		
		/// <summary>
		/// Indexes the cached list, so an index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Attachment this[Int32 index] { get { return _Attachments[index]; } }
        public Int32 Count { get { return _Attachments.Count; } }

        IAttachmentInterface IAttachmentCollectionInterface.this[Int32 index] { get { return this[index]; } }

        #endregion Public Properties


        #region Public Methods

		public void Add(String name, Stream stream, String contentType)
		{
			GetAddOperation(name, stream, contentType, null).RunSynchronously();
		}

		public void AddAsync(String name, Stream stream, String contentType, Object userState)
		{
			var operation = GetAddOperation(name, stream, contentType, userState);
			operation.ProgressChanged += AddAsyncProgressChanged;
			operation.Completed += AddAsyncCompleted;
			operation.Run();
		}

		public void Refresh()
		{
			GetRefreshOperation().RunSynchronously();
		}

		public void RefreshAsync()
		{
			var operation = GetRefreshOperation();
			operation.ProgressChanged += RefreshAsyncProgressChanged;
			operation.Completed += RefreshAsync_Completed;
			operation.Run();
		}

		/// <summary>
		/// Looks up the entry first, so a bad index throws before any request is built. It then
		/// removes the entry exactly as Remove does.
		/// </summary>
		public void RemoveAt(Int32 index)
		{
			this.Remove(this[index]);
		}

		public void RemoveAtAsync(Int32 index, Object userState)
		{
			this.RemoveAsync(this[index], userState);
		}



		#region IAttachmentCollection implementation
				/// <summary>
				/// foreach over this binds to the public GetEnumerator, so each cached Attachment
				/// is yielded as the interface type.
				/// </summary>
				IEnumerator<IAttachmentInterface> IEnumerable<IAttachmentInterface>.GetEnumerator()
				{
					foreach (Attachment attachment in this)
						yield return attachment;
				}

				IEnumerator IEnumerable.GetEnumerator()
				{
					return _Attachments.GetEnumerator();
				}

				AsyncOperation IAttachmentCollectionInterface.GetAddOperation(String name, Stream stream, String contentType, Object userState)
				{
					return this.GetAddOperation(name, stream, contentType, userState);
				}

				AsyncOperation IAttachmentCollectionInterface.GetRefreshOperation()
				{
					return this.GetRefreshOperation();
				}

				/// <summary>
				/// Throws ArgumentException for any IAttachment that is not a WebDav.Attachment,
				/// before an operation is built.
				/// </summary>
				AsyncOperation IAttachmentCollectionInterface.GetRemoveOperation(IAttachmentInterface attachment, Object userState)
				{
					Attachment WebDavAttachment = attachment as Attachment;
					if (WebDavAttachment == null)
						throw new ArgumentException("The attachment must be of type WebDav.Attachment", "attachment");
				
					return this.GetRemoveOperation(WebDavAttachment, userState);
				}

				void IAttachmentCollectionInterface.Remove(IAttachmentInterface attachment)
				{
					Attachment WebDavAttachment = GetAttachmentFromIAttachment(attachment);
					this.Remove(WebDavAttachment);
				}

				void IAttachmentCollectionInterface.RemoveAsync(IAttachmentInterface attachment, Object userState)
				{
					Attachment WebDavAttachment = GetAttachmentFromIAttachment(attachment);
					this.RemoveAsync(WebDavAttachment, userState);
				}

                #endregion IAttachmentCollection implementation


                #endregion Public Methods


                #region Events

                /// <summary>
                /// These events are raised only for the Async methods. The synchronous Add, Refresh
                /// and Remove do not subscribe to their operations' events.
                /// </summary>
                public event AsyncCompletedEventHandler AddCompleted;
		public event AsyncCompletedEventHandler RefreshCompleted;
		public event AsyncCompletedEventHandler RemoveCompleted;
		

		private void AddAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
		{
			this.OnAddProgressChanged(e);
		}

		private void OnAddProgressChanged(ProgressStatusChangedEventArgs e)
		{
			if (this.AddProgressChanged != null)
				this.AddProgressChanged(this, e);
		}

		private void RefreshAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
		{
			this.OnRefreshProgressChanged(e);
		}

		private void OnRefreshProgressChanged(ProgressStatusChangedEventArgs e)
		{
			if (this.RefreshProgressChanged != null)
				this.RefreshProgressChanged(this, e);
		}

		/// <summary>
		/// Shared by the interface Remove paths. A null argument also throws ArgumentException,
		/// because the is test is false for null.
		/// </summary>
		private static Attachment GetAttachmentFromIAttachment(IAttachmentInterface attachment)
		{
			Attachment WebDavAttachment = attachment as Attachment;
			if (attachment is Attachment == false)
				throw new ArgumentException("The attachment must be of type WebDav.Attachment", "attachment");

			return WebDavAttachment;
		}


		#region IAttachmentCollection implementation

		public event ProgressStatusChangedEventHandler AddProgressChanged;
		public event ProgressStatusChangedEventHandler RefreshProgressChanged;

		#endregion IAttachmentCollection implementation

		#endregion Events


		#region Internals

        #region Methods

        public AsyncOperation GetAddOperation(String name, Stream stream, String contentType, Object userState)
        {
            // AddInternal is an iterator, so the upload and the list change happen only when the
            // operation runs, not when it is created.
            return new AsyncOperation("Add", this.AddInternal(name, stream, contentType), this.OperationsTracker, true, userState);
        }

        private IEnumerable<OperationAction> AddInternal(String name, Stream stream, String contentType)
        {
            // First, upload the new attachment. 
            Methods upload = new Methods(HttpPathUtility.GetUrlForRelativeName(this.Address, name), this.Connection);
            // The PUT goes to the address built from this collection's address and name, and the
            // request reads from the given stream.
            var uploadOperation = upload.Put(stream, contentType, null);
            yield return new NestedOperation(uploadOperation);

            // After the upload, finds the first cached entry whose name matches, ignoring case
            // under the current culture. Example: with "Report.PDF" cached, adding "report.pdf"
            // replaces that entry instead of appending a second one.
            Int32 index = -1;
            for (Int32 i = 0; i < _Attachments.Count; i++)
            {
                if (_Attachments[i].Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }

            // replace the existing entry.
            if (index != -1)
            {
                // The size is the stream length when the stream can seek, and 0 otherwise. The
                // entry is built with the address-only constructor, so its Properties stay null
                // until a Refresh replaces it.
                _Attachments[index] = new Attachment(upload.Address, name, stream.CanSeek ? (Int32)stream.Length : 0, this.Connection);
            }
            // add a new entry.
            else
            {
                _Attachments.Add(new Attachment(upload.Address, name, stream.CanSeek ? (Int32)stream.Length : 0, this.Connection));
            }
        }

        private void AddAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.OnAddCompleted(e);
        }

        protected virtual void OnAddCompleted(AsyncCompletedEventArgs e)
        {
            if (this.AddCompleted != null)
                this.AddCompleted(this, e);
        }

        public AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", this.RefreshInternal(), this.OperationsTracker, true, null);
        }

        /// <summary>
        /// Rebuilds the whole list from the server's enumeration of this address.
        /// </summary>
        private IEnumerable<OperationAction> RefreshInternal()
        {
            var operation = this.Methods.EnumerateAttachments(null);
            yield return new NestedOperation(operation);

            // The list is cleared only after the enumeration step has been yielded, then refilled
            // with one new Attachment per returned container. Attachment objects taken before a
            // refresh are no longer elements, so Remove on one of them throws
            // InvalidOperationException.
            _Attachments.Clear();
            foreach (PropertyContainer container in operation.Result)
            {
                _Attachments.Add(new Attachment(container, this.Connection));
            }
        }

        private void RefreshAsync_Completed(object sender, AsyncCompletedEventArgs e)
        {
            this.OnRefreshCompleted(e);
        }

        protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (this.RefreshCompleted != null)
                this.RefreshCompleted(this, e);
        }

        public AsyncOperation GetRemoveOperation(Attachment attachment, Object userState)
        {
            return new AsyncOperation("Remove", this.RemoveInternal(attachment), this.OperationsTracker, true, userState);
        }

        private IEnumerable<OperationAction> RemoveInternal(Attachment attachment)
        {
            // The check runs in the iterator body, so it happens when the operation executes, not
            // when GetRemoveOperation is called. Contains uses the list's default equality.
            if (!_Attachments.Contains(attachment))
                throw new InvalidOperationException("The specified attachment is not an element of this AttachmentCollection instance");

            Methods attachmentMethods = new Methods(attachment.Address, this.Connection);
            var operation = attachmentMethods.Delete(null);
            yield return new NestedOperation(operation);
			
			// The local entry is dropped only after the delete step has been yielded.
			_Attachments.Remove(attachment);
        }

        public void Remove(Attachment attachment)
        {
            this.GetRemoveOperation(attachment, null).RunSynchronously();
        }

        public void RemoveAsync(Attachment attachment, Object userState)
        {
            // Unlike AddAsync and RefreshAsync, no progress handler is attached here, so a removal
            // reports only its completion.
            var operation = this.GetRemoveOperation(attachment, userState);
            operation.Completed += Remove_Completed;
            operation.Run();
        }

        private void Remove_Completed(object sender, AsyncCompletedEventArgs e)
        {
            this.OnRemoveCompleted(e);
        }

        protected virtual void OnRemoveCompleted(AsyncCompletedEventArgs e)
        {
            if (this.RemoveCompleted != null)
                this.RemoveCompleted(this, e);
        }

        /// <summary>
        /// Because this enumerator is public, foreach over the collection binds here. As with any
        /// List&lt;T&gt;, changing the list while it is being enumerated makes the enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<Attachment> GetEnumerator()
        {
			return _Attachments.GetEnumerator();
		}

        #endregion Methods

        #endregion Internals
    }
}
