using System.IO;
using System.ComponentModel;

using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
    /// <summary>
    /// Represents an attachment.
    /// </summary>
    public sealed class Attachment
    {
        /// <summary>
        /// Is fired if the attachment was downloaded 
        /// </summary>
        public event AsyncCompletedEventHandler DownloadCompleted
        {
            add { _Implementation.DownloadCompleted += value; }
            remove { _Implementation.DownloadCompleted -= value; }
        }

        /// <summary>
        /// Gets the actual implementation of the attachment.
        /// </summary>
        public IAttachment Implementation
        {
            get { return _Implementation; }
        }

        private readonly IAttachment _Implementation;

        public Attachment(IAttachment implementation)
        {
            _Implementation = implementation;
        }

        /// <summary>
        /// Gets an async. operation for asynchronously downloading the attachment.
        /// </summary>
        /// <param name="outputStream">The stream to which the the attachment's content 
        /// should be downloaded.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Download() method call from other 
        /// invocations of the same method.</param>
        /// <returns>The async. operation for downloading the attachment.</returns>
        public AsyncOperation GetDownloadOperation(Stream outputStream, object userState)
        {
            return _Implementation.GetDownloadOperation(outputStream, userState);
        }

        /// <summary>
        /// Downloads the attachment.
        /// </summary>
        /// <param name="outputStream">The stream to which the the attachment's content 
        /// should be downloaded.</param>
        public void Download(Stream outputStream)
        {
            _Implementation.Download(outputStream);
        }

        /// <summary>
        /// Downloads the attachment asynchronously.
        /// </summary>
        /// <param name="outputStream">The stream to which the the attachment's content 
        /// should be downloaded.</param>
        /// <param name="userState">A user-supplied object that distinguishes this 
        /// particular asynchronous operation of this Download() method call from other 
        /// invocations of the same method.</param>
        public void DownloadAsync(Stream outputStream, object userState)
        {
            _Implementation.DownloadAsync(outputStream, userState);
        }

        public string ContentDisposition
        {
            get { return _Implementation.ContentDisposition; }
        }

        public string ContentType
        {
            get { return _Implementation.ContentType; }
        }

        public PropertyCollection Properties
        {
            get { return _Implementation.Properties; }
        }

        public int Size
        {
            get { return _Implementation.Size; }
        }

        public string Name
        {
            get { return _Implementation.Name; }
        }
    }
}
