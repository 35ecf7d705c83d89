/*
 * Represents one attachment of an item reached over WebDAV, holding its name, size and content
 * metadata, and downloads its content into a caller's stream. Both download paths use the
 * operation from GetDownloadOperation. Download runs it to the end on the calling thread.
 * DownloadAsync subscribes to the operation's progress and completion and raises them again as
 * this attachment's DownloadProgressChanged and DownloadCompleted events, with the attachment as
 * sender.
 */
using System;
using System.ComponentModel;
using System.IO;

using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using SolbeNex.Data;

using IAttachmentInterface = SolbeNex.Exchange.EntityInterfaces.IAttachment;

namespace SolbeNex.Exchange.WebDav
{
    public class Attachment : ObjectBase, IAttachmentInterface
	{
		private readonly String _ContentDisposition;
		private readonly String _ContentType;
		private readonly String _Name;
		private readonly PropertyCollection _Properties;
		private readonly Int32 _Size;


        #region Constructors

		/// <summary>
		/// Builds an entry from a known address, name and size only. Properties, ContentDisposition
		/// and ContentType stay null for an attachment made this way.
		/// </summary>
		internal Attachment(Uri address, String name, Int32 size, Connection connection)
			: base (address, connection)
		{
			_Name = name;
			_Size = size;
		}

		/// <summary>
		/// Copies the container's properties into a new collection, then reads the cached fields
		/// from that copy.
		/// </summary>
		internal Attachment(PropertyContainer container, Connection connection)
			: base (container.Address, connection)
		{
			_Properties = new PropertyCollection();
			_Properties.AddRange(container.Properties);

			Property<Int32> sizeProperty;
			Property<String> stringProperty;

			// The name is taken from Filename, then from ShortFilename, and otherwise is the
			// literal "<unknown name>".
			if (this.Properties.TryGetProperty(WellknownProperties.Attachment.Filename, out stringProperty))
				_Name = stringProperty.Value;
			else if (this.Properties.TryGetProperty(WellknownProperties.Attachment.ShortFilename, out stringProperty))
				_Name = stringProperty.Value;
			else
				_Name = "<unknown name>";

			// A missing size reads as 0, and a missing disposition or MIME type reads as an empty
			// string.
			_Size = this.Properties.TryGetProperty(WellknownProperties.Attachment.Size, out sizeProperty) ? sizeProperty.Value : 0;
			_ContentDisposition = this.Properties.TryGetProperty(WellknownProperties.Attachment.ContentDisposition, out stringProperty) ? stringProperty.Value : "";
			_ContentType = this.Properties.TryGetProperty(WellknownProperties.Attachment.MimeType, out stringProperty) ? stringProperty.Value : "";
        }
        
        #endregion Constructors


        #region Public Properties

        public String ContentDisposition
		{
			get { return _ContentDisposition; }
		}

		public String ContentType
		{
			get { return _ContentType; }
		}

		public PropertyCollection Properties
		{
			get { return _Properties; }
		}

		public Int32 Size
		{
			get { return _Size; }
		}

        public String Name
		{
			get { return _Name; }
		}

        #endregion Public Properties


        #region Methods

		/// <summary>
		/// Runs on the calling thread and raises neither DownloadProgressChanged nor
		/// DownloadCompleted, since it does not subscribe to the operation's events.
		/// </summary>
		public void Download(Stream outputStream)
		{
			GetDownloadOperation(outputStream, null).RunSynchronously();
		}
		
		/// <summary>
		/// The handlers are attached before Run starts the operation. userState is passed into the
		/// operation unchanged.
		/// </summary>
		public void DownloadAsync(Stream outputStream, Object userState)
		{
			var operation = this.GetDownloadOperation(outputStream, userState);
			operation.ProgressChanged += DownloadAsyncProgressChanged;
			operation.Completed += DownloadAsyncCompleted;
			operation.Run();
		}

		private void DownloadAsyncCompleted(object sender, AsyncCompletedEventArgs e)
		{
			this.OnDownloadCompleted(e);
		}

		private void OnDownloadCompleted(AsyncCompletedEventArgs e)
		{
			if (this.DownloadCompleted != null)
				this.DownloadCompleted(this, e);
		}

		private void DownloadAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
		{
			this.OnDownloadProgressChanged(e);
		}

		private void OnDownloadProgressChanged(ProgressStatusChangedEventArgs e)
		{
			if (this.DownloadProgressChanged != null)
				this.DownloadProgressChanged(this, e);
		}

		/// <summary>
		/// The interface member forwards to the public method, so both build the same kind of
		/// operation.
		/// </summary>
		AsyncOperation IAttachmentInterface.GetDownloadOperation(Stream outputStream, Object userState)
		{
			return this.GetDownloadOperation(outputStream, userState);
		}

		public event AsyncCompletedEventHandler DownloadCompleted;
		public event ProgressStatusChangedEventHandler DownloadProgressChanged;

		/// <summary>
		/// Wraps the Get request on this attachment's address, with outputStream as its target, in
		/// an operation named "Download". The operation is tracked by OperationsTracker and carries
		/// userState.
		/// </summary>
		public AsyncOperation GetDownloadOperation(Stream outputStream, Object userState)
		{
			return AsyncOperations.WrapOperation("Download", this.Methods.Get(outputStream, null), this.OperationsTracker, true, userState);
        }

        #endregion Methods
    }
}
