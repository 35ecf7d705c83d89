// Stand-in for the client class of the generated SOAP proxy of Exchange Web Services, which cannot be
// had here (.NET 10 has no System.Web.Services). Instead of posting SOAP to an Exchange server, each
// Begin/End pair runs the operation on the in-memory server of ExchangeStore.cs: the mailbox is the one
// of this binding's Url and user (the impersonated principal, else the user name of Credentials), the
// request is copied when the call begins and the response is a copy, so caller and store never share
// objects.
using System;
using System.Net;
using System.Threading.Tasks;

namespace Microsoft.Exchange.WebServices
{
    /// <summary>Runs Exchange Web Services operations in the Begin/End pattern.</summary>
    public class ExchangeServiceBinding : IDisposable
    {
        /// <summary>The service address; bindings with the same Url share one server.</summary>
        public string Url { get; set; }

        /// <summary>The caller's credentials; their user name selects the mailbox unless one is impersonated.</summary>
        public ICredentials Credentials { get; set; }

        /// <summary>The mailbox to act for: ConnectingSID.PrincipalName, PrimarySmtpAddress or SID.</summary>
        public ExchangeImpersonationType ExchangeImpersonation { get; set; }

        #region Operations

        public IAsyncResult BeginFindItem(FindItemType findItem1, AsyncCallback callback, object asyncState) =>
            Begin(findItem1, callback, asyncState, (store, request) => store.FindItem(request));

        public FindItemResponseType EndFindItem(IAsyncResult asyncResult) => End<FindItemResponseType>(asyncResult);

        public IAsyncResult BeginGetItem(GetItemType getItem1, AsyncCallback callback, object asyncState) =>
            Begin(getItem1, callback, asyncState, (store, request) => store.GetItem(request));

        public GetItemResponseType EndGetItem(IAsyncResult asyncResult) => End<GetItemResponseType>(asyncResult);

        public IAsyncResult BeginCreateItem(CreateItemType createItem1, AsyncCallback callback, object asyncState) =>
            Begin(createItem1, callback, asyncState, (store, request) => store.CreateItem(request));

        public CreateItemResponseType EndCreateItem(IAsyncResult asyncResult) => End<CreateItemResponseType>(asyncResult);

        public IAsyncResult BeginUpdateItem(UpdateItemType updateItem1, AsyncCallback callback, object asyncState) =>
            Begin(updateItem1, callback, asyncState, (store, request) => store.UpdateItem(request));

        public UpdateItemResponseType EndUpdateItem(IAsyncResult asyncResult) => End<UpdateItemResponseType>(asyncResult);

        public IAsyncResult BeginDeleteItem(DeleteItemType deleteItem1, AsyncCallback callback, object asyncState) =>
            Begin(deleteItem1, callback, asyncState, (store, request) => store.DeleteItem(request));

        public DeleteItemResponseType EndDeleteItem(IAsyncResult asyncResult) => End<DeleteItemResponseType>(asyncResult);

        public IAsyncResult BeginCopyItem(CopyItemType copyItem1, AsyncCallback callback, object asyncState) =>
            Begin(copyItem1, callback, asyncState, (store, request) => store.CopyItem(request));

        public CopyItemResponseType EndCopyItem(IAsyncResult asyncResult) => End<CopyItemResponseType>(asyncResult);

        public IAsyncResult BeginMoveItem(MoveItemType moveItem1, AsyncCallback callback, object asyncState) =>
            Begin(moveItem1, callback, asyncState, (store, request) => store.MoveItem(request));

        public MoveItemResponseType EndMoveItem(IAsyncResult asyncResult) => End<MoveItemResponseType>(asyncResult);

        public IAsyncResult BeginSendItem(SendItemType sendItem1, AsyncCallback callback, object asyncState) =>
            Begin(sendItem1, callback, asyncState, (store, request) => store.SendItem(request));

        public SendItemResponseType EndSendItem(IAsyncResult asyncResult) => End<SendItemResponseType>(asyncResult);

        public IAsyncResult BeginFindFolder(FindFolderType findFolder1, AsyncCallback callback, object asyncState) =>
            Begin(findFolder1, callback, asyncState, (store, request) => store.FindFolder(request));

        public FindFolderResponseType EndFindFolder(IAsyncResult asyncResult) => End<FindFolderResponseType>(asyncResult);

        public IAsyncResult BeginGetFolder(GetFolderType getFolder1, AsyncCallback callback, object asyncState) =>
            Begin(getFolder1, callback, asyncState, (store, request) => store.GetFolder(request));

        public GetFolderResponseType EndGetFolder(IAsyncResult asyncResult) => End<GetFolderResponseType>(asyncResult);

        public IAsyncResult BeginCreateFolder(CreateFolderType createFolder1, AsyncCallback callback, object asyncState) =>
            Begin(createFolder1, callback, asyncState, (store, request) => store.CreateFolder(request));

        public CreateFolderResponseType EndCreateFolder(IAsyncResult asyncResult) => End<CreateFolderResponseType>(asyncResult);

        public IAsyncResult BeginUpdateFolder(UpdateFolderType updateFolder1, AsyncCallback callback, object asyncState) =>
            Begin(updateFolder1, callback, asyncState, (store, request) => store.UpdateFolder(request));

        public UpdateFolderResponseType EndUpdateFolder(IAsyncResult asyncResult) => End<UpdateFolderResponseType>(asyncResult);

        public IAsyncResult BeginDeleteFolder(DeleteFolderType deleteFolder1, AsyncCallback callback, object asyncState) =>
            Begin(deleteFolder1, callback, asyncState, (store, request) => store.DeleteFolder(request));

        public DeleteFolderResponseType EndDeleteFolder(IAsyncResult asyncResult) => End<DeleteFolderResponseType>(asyncResult);

        public IAsyncResult BeginCopyFolder(CopyFolderType copyFolder1, AsyncCallback callback, object asyncState) =>
            Begin(copyFolder1, callback, asyncState, (store, request) => store.CopyFolder(request));

        public CopyFolderResponseType EndCopyFolder(IAsyncResult asyncResult) => End<CopyFolderResponseType>(asyncResult);

        public IAsyncResult BeginMoveFolder(MoveFolderType moveFolder1, AsyncCallback callback, object asyncState) =>
            Begin(moveFolder1, callback, asyncState, (store, request) => store.MoveFolder(request));

        public MoveFolderResponseType EndMoveFolder(IAsyncResult asyncResult) => End<MoveFolderResponseType>(asyncResult);

        public IAsyncResult BeginGetAttachment(GetAttachmentType getAttachment1, AsyncCallback callback, object asyncState) =>
            Begin(getAttachment1, callback, asyncState, (store, request) => store.GetAttachment(request));

        public GetAttachmentResponseType EndGetAttachment(IAsyncResult asyncResult) => End<GetAttachmentResponseType>(asyncResult);

        public IAsyncResult BeginCreateAttachment(CreateAttachmentType createAttachment1, AsyncCallback callback, object asyncState) =>
            Begin(createAttachment1, callback, asyncState, (store, request) => store.CreateAttachment(request));

        public CreateAttachmentResponseType EndCreateAttachment(IAsyncResult asyncResult) => End<CreateAttachmentResponseType>(asyncResult);

        public IAsyncResult BeginDeleteAttachment(DeleteAttachmentType deleteAttachment1, AsyncCallback callback, object asyncState) =>
            Begin(deleteAttachment1, callback, asyncState, (store, request) => store.DeleteAttachment(request));

        public DeleteAttachmentResponseType EndDeleteAttachment(IAsyncResult asyncResult) => End<DeleteAttachmentResponseType>(asyncResult);

        #endregion

        /// <summary>Nothing to release: no connection is held between calls.</summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Copies the request, then runs the operation on a pool thread. The returned task is the
        /// IAsyncResult: its wait handle is signalled when the response is ready, and the callback, if any,
        /// is called after that.
        /// </summary>
        private IAsyncResult Begin<TRequest, TResponse>(TRequest request, AsyncCallback callback, object asyncState,
            Func<ExchangeStore, TRequest, TResponse> operation)
        {
            if (string.IsNullOrEmpty(Url))
            {
                throw new InvalidOperationException("The Url of the service binding is not set.");
            }

            ExchangeStore store = ExchangeStore.Open(Url, MailboxName());
            TRequest copy = ExchangeStore.Copy(request);
            var completion = new TaskCompletionSource<TResponse>(asyncState);
            Task.Run(() =>
            {
                try
                {
                    completion.SetResult(store.Run(copy, operation));
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        /// <summary>Returns the response, or throws what the server raised (a SoapException for a fault).</summary>
        private static TResponse End<TResponse>(IAsyncResult asyncResult)
        {
            return ((Task<TResponse>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>The impersonated principal if one is set, else the user of the credentials ("domain\user" or "user").</summary>
        private string MailboxName()
        {
            ConnectingSIDType sid = ExchangeImpersonation?.ConnectingSID;
            string name = sid?.PrincipalName ?? sid?.PrimarySmtpAddress ?? sid?.SID;
            if (string.IsNullOrEmpty(name))
            {
                NetworkCredential credential = Credentials?.GetCredential(new Uri(Url), "Basic");
                name = credential == null || string.IsNullOrEmpty(credential.Domain)
                    ? credential?.UserName
                    : credential.Domain + "\\" + credential.UserName;
            }
            return name ?? string.Empty;
        }
    }
}
