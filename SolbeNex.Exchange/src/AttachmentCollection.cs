using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
    /// <summary>
    /// Represents a collection of attachments.
    /// </summary>
    public sealed class AttachmentCollection : IEnumerable<Attachment>
    {
        private readonly IAttachmentCollection _Implementation;

        /// <summary>
        /// Is fired if the attachment collection was refreshed.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
        {
            add { _Implementation.RefreshCompleted += value; }
            remove { _Implementation.RefreshCompleted -= value; }
        }

        /// <summary>
        /// Is fired if an attachment was added.
        /// </summary>
        public event AsyncCompletedEventHandler AddCompleted
        {
            add { _Implementation.AddCompleted += value; }
            remove { _Implementation.AddCompleted -= value; }
        }

        /// <summary>
        /// Is fired if an attachment was removed.
        /// </summary>
        public event AsyncCompletedEventHandler RemoveCompleted
        {
            add { _Implementation.RemoveCompleted += value; }
            remove { _Implementation.RemoveCompleted -= value; }
        }

        /// <summary>
        /// Gets the actual implementation of the attachment collection.
        /// </summary>
        public IAttachmentCollection Implementation
        {
            get { return _Implementation; }
        }

        public AttachmentCollection(IAttachmentCollection implementation)
        {
            _Implementation = implementation;
        }

        /// <summary>
        /// Gets an async. operation for asynchronously adding an attachment to the 
        /// attachment collection.
        /// </summary>
        /// <param name="name">The filename of the attachment.</param>
        /// <param name="stream">The stream that contains the attachment's content.</param>
        /// <param name="contentType">The attachment's content type.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Add() method call from other 
        /// invocations of the same method.</param>
        /// <returns>The async. operation for adding an attachment.</returns>
        public AsyncOperation GetAddOperation(string name, Stream stream, string contentType, object userState)
        {
            return _Implementation.GetAddOperation(name, stream, contentType, userState);
        }

        /// <summary>
        /// Adds an attachment to the attachment collection.
        /// </summary>
        /// <param name="name">The filename of the attachment.</param>
        /// <param name="stream">The stream that contains the attachment's content.</param>
        /// <param name="contentType">The attachment's content type.</param>
        public void Add(string name, Stream stream, string contentType)
        {
            _Implementation.Add(name, stream, contentType);
        }

        /// <summary>
        /// Adds an attachment to the attachment collection asynchronously.
        /// </summary>
        /// <param name="name">The filename of the attachment.</param>
        /// <param name="stream">The stream that contains the attachment's content.</param>
        /// <param name="contentType">The attachment's content type.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Add() method call from other 
        /// invocations of the same method.</param>
        public void AddAsync(string name, Stream stream, string contentType, object userState)
        {
            _Implementation.AddAsync(name, stream, contentType, userState);
        }

        /// <summary>
        /// Gets an async. operation for asynchronously refreshing the attachment 
        /// collection.
        /// </summary>
        /// <returns>The async. operation for refreshing the attachment collection.</returns>
        public AsyncOperation GetRefreshOperation()
        {
            return _Implementation.GetRefreshOperation();
        }

        /// <summary>
        /// Refreshes the attachment collection.
        /// </summary>
        public void Refresh()
        {
            _Implementation.Refresh();
        }

        /// <summary>
        /// Refreshes the attachment collection asynchronously.
        /// </summary>
        public void RefreshAsync()
        {
            _Implementation.RefreshAsync();
        }

        /// <summary>
        /// Gets an async. operation for asynchronously removing an attachment from the 
        /// attachment collection.
        /// </summary>
        /// <param name="attachment">The attachment to remove.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Remove() method call from other 
        /// invocations of the same method.</param>
        /// <returns>The async. operation for removing an attachment.</returns>
        public AsyncOperation GetRemoveOperation(Attachment attachment, object userState)
        {
            if (attachment == null)
            { 
                throw new ArgumentNullException("attachment"); 
            }
            return _Implementation.GetRemoveOperation(attachment.Implementation, userState);
        }

        /// <summary>
        /// Removes an attachment from the attachment collection.
        /// </summary>
        /// <param name="attachment">The attachment to remove.</param>
        public void Remove(Attachment attachment)
        {
            if (attachment == null)
            { 
                throw new ArgumentNullException("attachment"); 
            }
            _Implementation.Remove(attachment.Implementation);
        }

        /// <summary>
        /// Removes an attachment from the attachment collection.
        /// </summary>
        /// <param name="index">The zero-based index of the attachment to remove.</param>
        public void RemoveAt(int index)
        {
            _Implementation.RemoveAt(index);
        }

        /// <summary>
        /// Removes an attachment from the attachment collection asynchronously.
        /// </summary>
        /// <param name="index">The zero-based index of the attachment to remove.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Remove() method call from other 
        /// invocations of the same method.</param>
        public void RemoveAtAsync(int index, object userState)
        {
            _Implementation.RemoveAtAsync(index, userState);
        }

        /// <summary>
        /// Removes an attachment from the attachment collection asynchronously.
        /// </summary>
        /// <param name="attachment">The attachment to remove.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Remove() method call from other 
        /// invocations of the same method.</param>
        public void RemoveAsync(Attachment attachment, object userState)
        {
            if (attachment == null)
            { 
                throw new ArgumentNullException("attachment"); 
            }
            _Implementation.RemoveAsync(attachment.Implementation, userState);
        }

        public int Count
        {
            get { return _Implementation.Count; }
        }

        public Attachment this[int index]
        {
            get { return new Attachment(_Implementation[index]); }
        }

        public IEnumerator<Attachment> GetEnumerator()
        {
            foreach (IAttachment attachment in _Implementation)
            {
                yield return new Attachment(attachment);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
