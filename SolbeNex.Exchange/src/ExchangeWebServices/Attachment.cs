/*
 * Wraps one attachment described by Exchange Web Services and downloads its content. The
 * constructor copies the id, name, content type and location from the service's AttachmentType.
 * Download and DownloadAsync both run the operation built by GetDownloadOperation, which wraps the
 * DownloadInternal steps. Those steps fetch the attachment by id, wait on the request's handle,
 * and copy a file attachment's bytes into the caller's stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using System.Web.Services.Protocols;
using SolbeNex.Data;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	public class Attachment : IAttachment
	{
		#region constructors

		internal Attachment(AttachmentType attachmentInfo, Connection connection)
		{
			if (attachmentInfo == null) throw new ArgumentNullException("attachmentInfo");
			if (connection == null) throw new ArgumentNullException("connection");

			_Connection = connection;
			_ContentLocation = attachmentInfo.ContentLocation;
			_ContentType = attachmentInfo.ContentType;
			_Name = attachmentInfo.Name;
			_Id = attachmentInfo.AttachmentId;
		}

		#endregion constructors

		#region properties

		/// <summary>
		/// Fixed values: ContentDisposition is always null and Size always -1, whatever the
		/// attachment.
		/// </summary>
		public string ContentDisposition { get { return null; } }
		public int Size { get { return -1; } }
		public string ContentLocation { get { return _ContentLocation; } }
		public string ContentType { get { return _ContentType; } }
		public PropertyCollection Properties { get { throw new NotImplementedException(); } }
		public string Name { get { return _Name; } }

		#endregion properties

		#region events

		public event AsyncCompletedEventHandler DownloadCompleted;

		#endregion events

		#region methods

		public void Download(Stream output)
		{
			GetDownloadOperation(output, null).RunSynchronously();
		}

		public void DownloadAsync(Stream output, object userState)
		{
			AsyncOperation operation = GetDownloadOperation(output, userState);
			// The handler is attached before Run so DownloadCompleted is raised when the operation
			// completes. The synchronous Download does not raise it.
			operation.Completed += (sender, e) => OnDownloadCompleted(e);
			operation.Run();
		}


		protected virtual void OnDownloadCompleted(AsyncCompletedEventArgs e)
		{
			if (DownloadCompleted != null)
			{
				DownloadCompleted(this, e);
			}
		}

		/// <summary>
		/// DownloadInternal is an iterator, so its checks on output run when the operation first
		/// steps, not when it is created.
		/// </summary>
		public virtual AsyncOperation GetDownloadOperation(Stream output, object userState)
		{
			return new AsyncOperation("Download", DownloadInternal(output), _OperationTracker, true, userState);
		}

		private IEnumerable<OperationAction> DownloadInternal(Stream output)
		{
			if (output == null) throw new ArgumentNullException("output");
			if (!output.CanWrite) throw new ArgumentException(SolbeNex.Exchange.Properties.Resources.InvalidOperation_OutputStreamNotWritable, "output");

			using (var client = WebServiceHelper.GetServiceClient(_Connection))
			{
				var request = new GetAttachmentType();
				request.AttachmentIds = new RequestAttachmentIdType[] { _Id };
				request.AttachmentShape = new AttachmentResponseShapeType();
				request.AttachmentShape.IncludeMimeContent = true;
				request.AttachmentShape.IncludeMimeContentSpecified = true;

				var iar = client.BeginGetAttachment(request, null, null);
				yield return new WaitForHandleOperation(iar.AsyncWaitHandle);
				var result = client.EndGetAttachment(iar);
				WebServiceHelper.EvaluateResponseMessage(result);
				// One id was sent, so the first response message and its first attachment are
				// read.
				var info = (AttachmentInfoResponseMessageType)result.ResponseMessages.Items[0];
				var attachment = info.Attachments[0];

				// Only file attachments carry Content. Any other attachment type throws
				// NotSupportedException naming that type.
				if (attachment is FileAttachmentType fileAttachment)
				{
					var content = new MemoryStream(fileAttachment.Content);
					yield return new NestedOperation(AsyncOperations.Copy(content, output, null));
				}
				else
				{
					throw new NotSupportedException(String.Format(SolbeNex.Exchange.Properties.Resources.NotSupportedException_InvalidAttachmentType, attachment.GetType()));
				}
			}
		}

		#endregion methods

		#region fields

		private readonly AttachmentIdType _Id;
		private readonly string _ContentLocation;
		private readonly string _ContentType;
		private readonly string _Name;
		private readonly Connection _Connection;

		#endregion fields

		#region internal properties

		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

		internal AttachmentIdType Id { get { return _Id; } }

		#endregion internal properties
	}
}
