/*
 * Wraps one mailbox folder and carries out its server-side actions through SOAP calls to the
 * Exchange web service. Each action (refresh, save, delete, copy, move, rename) is written as an
 * iterator of OperationAction steps inside an AsyncOperation. The plain method runs that operation
 * synchronously. The Async variant subscribes the matching On…Completed method to the operation's
 * Completed event, then starts it. Every iterator starts the SOAP call, yields a wait on its handle,
 * then ends the call and routes SOAP faults through WebServiceHelper. Loaded folder data lives in
 * _FolderProperties, and extended properties declared in the class schema are requested on refresh
 * and decoded into Properties through a static definition cache. A folder with no id counts as new
 * and is created on save; one with an id is updated from the recorded modifications.
 */
namespace SolbeNex.Exchange.ExchangeWebServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Web.Services.Protocols;

    using SolbeNex.Data;
    using SolbeNex.Exchange.EntityInterfaces;
    using SolbeNex.Exchange.Extensibility;
    using SolbeNex.Exchange.Properties;
    using SolbeNex.Exchange.Security;
    using SolbeNex.Threading;

    using Microsoft.Exchange.WebServices;

    using AsyncOperation = SolbeNex.Threading.AsyncOperation;
    using FolderType = SolbeNex.Exchange.FolderType;

    [Schema(typeof(WellknownProperties.Folder))]
    public class Folder : IFolder
    {
        #region Static fields

        /// <summary>
        /// Maps each extended-field path to the definition that can read it, and is shared by every
        /// Folder instance. Entries are added only by GetAdditionalSchemaProperties, which a
        /// refresh enumerates before it sends its request, so paths are registered before the
        /// response is parsed. A returned extended property whose path has no entry is skipped.
        /// </summary>
        private static readonly Dictionary<BasePathToElementType, IExchangePropertyDefinition> _PropertyDefinitionCache = new Dictionary<BasePathToElementType, IExchangePropertyDefinition>();

        #endregion

        #region Non-public fields

        /// <summary>
        /// Fixed at construction; folders built from a parent take the parent's connection.
        /// </summary>
        private readonly Connection _Connection;
        /// <summary>
        /// Created together with _Items by InitializeCollections in every constructor, with this
        /// folder as owner.
        /// </summary>
        private FolderCollection _Folders;
        /// <summary>
        /// Null for a folder opened from an id; set for folders built from server data or created
        /// under a parent.
        /// </summary>
        private readonly Folder _ParentFolder;
        private ItemCollection _Items;
        /// <summary>
        /// Null means the folder does not exist on the server yet. GetSaveOperation uses this to
        /// choose create or update, and delete, copy, move and rename refuse to run while it is
        /// null. SaveNewInternal fills it from the create response.
        /// </summary>
        private BaseFolderIdType _Id;
        private Mailbox _AssociatedMailbox;

        protected AsyncOperationTracker OperationTracker { get { return _OperationTracker; } }

        #endregion

        #region Public properties

        public Connection Connection
        {
            get { return _Connection; }
        }

        /// <summary>
        /// Internal as well as protected because other folders read it as the parent id for a
        /// create and as the destination id for a copy or move.
        /// </summary>
        protected internal BaseFolderIdType Id
        {
            get { return _Id; }
            protected set { _Id = value; }
        }

        public Mailbox AssociatedMailbox
        {
            get { return _AssociatedMailbox; }
            set { _AssociatedMailbox = value; }
        }

        /// <summary>
        /// The interface setter unwraps the given IMailbox to the concrete Mailbox through
        /// EntityProvider before storing it.
        /// </summary>
        IMailbox IFolder.AssociatedMailbox
        {
            get { return _AssociatedMailbox; }
            set { _AssociatedMailbox = EntityProvider.Unwrap<Mailbox>(value); }
        }

        /// <summary>
        /// Serialized form of the web-service id, produced by IdSerializer on each read.
        /// </summary>
        string IFolder.Id
        {
            get { return IdSerializer.ConvertToString(_Id); }
        }

        public Folder ParentFolder
        {
            get { return _ParentFolder; }
        }

        /// <summary>
        /// Reads the count only from a loaded FolderType. Example: if the server left
        /// UnreadCountSpecified false, the result is null rather than 0, even though UnreadCount
        /// then holds its default.
        /// </summary>
        public long? UnreadItems
        {
            get
            {
                Microsoft.Exchange.WebServices.FolderType ewsFolder = _FolderProperties as Microsoft.Exchange.WebServices.FolderType;
                if (ewsFolder == null || !ewsFolder.UnreadCountSpecified)
                {
                    return null;
                }
                return ewsFolder.UnreadCount;
            }
        }

        /// <summary>
        /// Reads and writes directly on _FolderProperties. For a new folder the value reaches the
        /// server because the create request sends the whole object. A refresh replaces that
        /// object, so a value set locally is then overwritten by the server's value.
        /// </summary>
        public string FolderClass
        {
            get { return _FolderProperties.FolderClass; }
            set { _FolderProperties.FolderClass = value; }
        }

        /// <summary>
        /// The setter is private and is called only by the creating constructor.
        /// </summary>
        public string Name
        {
            get { return _FolderProperties.DisplayName; }
            private set { _FolderProperties.DisplayName = value; }
        }

        /// <summary>
        /// Wraps a bare id string in a FolderIdType without a change key (a distinguished folder name
        /// such as "inbox" in a DistinguishedFolderIdType), so the first Save of such a folder runs a
        /// refresh before it updates.
        /// </summary>
        public Folder(string id, Connection connection)
            : this(WebServiceHelper.GetFolderId(id), connection)
        {
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Pending property changes. SaveInternal turns each entry into one update description. The
        /// collection is reset after a successful create or update and at the start of every
        /// refresh.
        /// </summary>
        private readonly PropertyModificationCollection _Modifications = new PropertyModificationCollection();
        /// <summary>
        /// Every AsyncOperation this folder builds is registered with this one tracker.
        /// </summary>
        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        private readonly List<IPropertyDefinition> _PropertiesToLoad = new List<IPropertyDefinition>();
        /// <summary>
        /// Values decoded from extended properties. Each refresh clears and refills it, and
        /// FolderMessageSize and PublishInAddressBook read and write through it.
        /// </summary>
        private readonly PropertyCollection _Properties = new PropertyCollection();
        /// <summary>
        /// Starts as a plain FolderType so that Name and FolderClass work before anything is
        /// loaded. A refresh replaces it with the server's object, and the creating constructor
        /// replaces it with a typed one.
        /// </summary>
        private BaseFolderType _FolderProperties = new Microsoft.Exchange.WebServices.FolderType();

        /// <summary>
        /// Opens an existing folder by id with no parent; properties stay at their defaults until
        /// Refresh runs.
        /// </summary>
        public Folder(BaseFolderIdType id, Connection connection)
        {
            _Connection = connection;
            _Id = id;

            InitializeCollections();
        }

        /// <summary>
        /// Must run after the other fields are set, because both collections are created with this
        /// folder as their owner.
        /// </summary>
        private void InitializeCollections()
        {
            _Folders = new FolderCollection(this);
            _Items = new ItemCollection(this);
        }

        #endregion

        #region Constructors

        public ItemCollection Items
        {
            get
            {
                return _Items;
            }
        }

        IItemCollection IFolder.Items
        {
            get
            {
                return _Items;
            }
        }

        /// <summary>
        /// Builds a folder from data the server already returned: the id comes from that data and
        /// the connection from the parent. Properties and extended values are loaded without
        /// another request.
        /// </summary>
        internal Folder(BaseFolderType folderInfo, Folder parentFolder)
        {
            _Id = folderInfo.FolderId;
            _ParentFolder = parentFolder;
            _Connection = parentFolder.Connection;

            InitializeFromWebserviceFolder(folderInfo);

            InitializeCollections();
        }

        /// <summary>
        /// Prepares a folder that does not exist yet. _Id stays null, so Save goes down the create
        /// path under parentFolder.
        /// </summary>
        internal Folder(string name, FolderType folderType, Folder parentFolder)
        {
            // An empty name is rejected with ArgumentNullException, the same as a null one.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (parentFolder == null)
            {
                throw new ArgumentNullException("parentFolder");
            }

            _ParentFolder = parentFolder;
            _Connection = parentFolder.Connection;

            // The folderType value selects which web-service folder class holds the properties,
            // and so which element the create request sends. Example: (name "Tasks",
            // FolderType.TaskFolder, parent) gives a TasksFolderType. Any value without its own
            // case gives a plain FolderType.
            switch (folderType)
            {
                case FolderType.CalendarFolder:
                    _FolderProperties = new CalendarFolderType();
                    break;

                case FolderType.ContactFolder:
                    _FolderProperties = new ContactsFolderType();
                    break;

                case FolderType.TaskFolder:
                    _FolderProperties = new TasksFolderType();
                    break;

                default:
                    _FolderProperties = new Microsoft.Exchange.WebServices.FolderType();
                    break;
            }

            Name = name;

            InitializeCollections();
        }
        #endregion

        /*
         *  Folder Management Interface implementation
         */

        #region WellknownClassName -> FolderType

        public FolderType FolderType
        {
            // Derived from FolderClass through WellknownFolderClassNames in both directions, so
            // setting it rewrites FolderClass.
            get { return WellknownFolderClassNames.ToFolderType(this.FolderClass); }
            set { this.FolderClass = WellknownFolderClassNames.FromFolderType(value); }
        }

        #endregion

        #region Folders

        public FolderCollection Folders
        {
            get { return _Folders; }
        }

        IFolderCollection IFolder.Folders
        {
            get { return _Folders; }
        }

        #endregion


        #region Refresh

        public event AsyncCompletedEventHandler RefreshCompleted;

        #region Non-public methods

        /// <summary>
        /// Replaces the whole property object, so unsaved local edits made through Name or
        /// FolderClass are lost. The extended properties are then decoded again from the new data.
        /// </summary>
        private void InitializeFromWebserviceFolder(BaseFolderType folder)
        {
            _FolderProperties = folder;

            ParseExtendenProperties(folder);
        }

        /// <summary>
        /// Returns null when the path was never registered in the cache, so the caller can skip
        /// that property.
        /// </summary>
        private static IExchangePropertyDefinition GetPropertyDefinitionForPathToExtendedProperty(ExtendedPropertyType property)
        {
            if (_PropertyDefinitionCache.ContainsKey(property.ExtendedFieldURI))
            {
                return _PropertyDefinitionCache[property.ExtendedFieldURI];
            }

            return null;
        }

        /// <summary>
        /// Clearing first means a property absent from the latest response does not keep a value
        /// from an earlier load. The cast reaches Collection&lt;Property&gt;.Clear on the property
        /// collection.
        /// </summary>
        private void ParseExtendenProperties(BaseFolderType data)
        {
            ((System.Collections.ObjectModel.Collection<Property>)this.Properties).Clear();

            // ExtendedProperty is null when the server returned no extended fields.
            if (data.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType property in data.ExtendedProperty)
                {
                    IExchangePropertyDefinition propertyDefinition = GetPropertyDefinitionForPathToExtendedProperty(property);
                    if (propertyDefinition == null)
                    {
                        continue;
                    }
                    // The definition decodes the raw value and writes the result into _Properties.
                    propertyDefinition.Read(property, _Properties);
                }
            }
        }

        #endregion

        /// <summary>
        /// Blocks until every step of the refresh operation has run.
        /// </summary>
        public void Refresh()
        {
            GetRefreshOperation().RunSynchronously();
        }

        /// <summary>
        /// Starts the refresh operation and returns at once; completion is reported only through
        /// RefreshCompleted, via OnRefreshCompleted with the operation's event args.
        /// </summary>
        public void RefreshAsync()
        {
            AsyncOperation operation = GetRefreshOperation();
            operation.Completed += (sender, e) => { OnRefreshCompleted(e); };
            operation.Run();
        }

        protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (RefreshCompleted != null)
            {
                RefreshCompleted(this, e);
            }
        }

        /// <summary>
        /// Builds a fresh iterator on each call. Because RefreshInternal is an iterator, it does no
        /// work until the operation enumerates it.
        /// </summary>
        public virtual AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
        }

        private IEnumerable<OperationAction> RefreshInternal()
        {
            // Pending modifications are discarded because the reloaded server values replace local
            // state.
            _Modifications.Reset();

            // The using block sits inside an iterator, so the client is disposed when the
            // iteration finishes or when the enumerator is disposed early.
            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Connection))
            {
                var request = new GetFolderType();

                // The subclass hook runs after the client exists and before the request is filled
                // in.
                PreRefresh();

                request.FolderIds = new BaseFolderIdType[] { _Id };
                // AllProperties returns the standard fields; the extended fields registered by the
                // schema are added next.
                request.FolderShape = new FolderResponseShapeType { BaseShape = DefaultShapeNamesType.AllProperties };

                // Enumerating GetAdditionalSchemaProperties also fills the static cache, which
                // must happen before the response is parsed below.
                request.FolderShape.AdditionalProperties = new List<BasePathToElementType>(GetAdditionalSchemaProperties()).ToArray();
                // With no extended fields the array is set to null, so the request carries no
                // empty AdditionalProperties element.
                if (request.FolderShape.AdditionalProperties.Length == 0)
                {
                    request.FolderShape.AdditionalProperties = null;
                }

                var readFolderAsyncResult = client.BeginGetFolder(request, null, null);

                // Yielding hands the wait to the operation, and the iterator resumes only after
                // the SOAP call's handle is signaled.
                yield return new WaitForHandleOperation(readFolderAsyncResult.AsyncWaitHandle);

                try
                {
                    GetFolderResponseType response = client.EndGetFolder(readFolderAsyncResult);

                    WebServiceHelper.EvaluateResponseMessage(response);

                    // Only one id was requested, so the first response message and its first
                    // folder are the result.
                    var responseMsg = ((FolderInfoResponseMessageType)response.ResponseMessages.Items[0]);

                    InitializeFromWebserviceFolder(responseMsg.Folders[0]);

                    // PostRefresh runs only when the response was accepted and the folder was
                    // reloaded.
                    PostRefresh();
                }
                catch (SoapException caughtException)
                {
                    // SOAP faults are converted by WebServiceHelper and thrown in their place.
                    throw WebServiceHelper.ProcessException(caughtException);
                }
            }
        }

        #region Server-side events

        protected virtual void PostRefresh()
        {
        }

        protected virtual void PreRefresh()
        {
        }

        #endregion

        #endregion

        #region Save

        public event AsyncCompletedEventHandler SaveCompleted;

        public void Save()
        {
            GetSaveOperation().RunSynchronously();
        }

        public void SaveAsync()
        {
            AsyncOperation operation = GetSaveOperation();
            operation.Completed += (sender, e) => OnSaveCompleted(e);
            operation.Run();
        }

        protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e)
        {
            if (SaveCompleted != null)
            {
                SaveCompleted(this, e);
            }
        }

        /// <summary>
        /// The choice depends only on whether an id exists. Example: a folder from the
        /// name-and-parent constructor has a null _Id and is created; a folder opened by id is
        /// updated.
        /// </summary>
        public virtual AsyncOperation GetSaveOperation()
        {
            // Save new folder

            if (_Id == null)
            {
                return new AsyncOperation("Save", SaveNewInternal(), _OperationTracker);
            }

            // Save existing folder

            else
            {
                return new AsyncOperation("Save", SaveInternal(), _OperationTracker);
            }
        }

        /// <summary>
        /// Creates a new Folder using the Web service.
        /// </summary>
        private IEnumerable<OperationAction> SaveNewInternal()
        {
            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(ParentFolder.Connection))
            {
                var request = new CreateFolderType();

                PreSave();

                request.ParentFolderId = new TargetFolderIdType();
                // The new folder is created under the parent's id, so a folder created this way
                // needs a ParentFolder.
                request.ParentFolderId.Item = ParentFolder.Id;

                request.Folders = new BaseFolderType[1];
                // The whole property object is sent, so the name, class and typed subclass all go
                // in one create request.
                request.Folders[0] = _FolderProperties;

                var createFolderAsyncResult = client.BeginCreateFolder(request, null, null);

                yield return new WaitForHandleOperation(createFolderAsyncResult.AsyncWaitHandle);

                CreateFolderResponseType response;
                try
                {
                    response = client.EndCreateFolder(createFolderAsyncResult);
                    // EvaluateResponseMessage checks the response content, while the catch handles
                    // SOAP faults thrown by the End call.
                    WebServiceHelper.EvaluateResponseMessage(response);
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }

                // A single folder was sent, so the first message carries its new id.
                FolderInfoResponseMessageType folderInfoResponseMessage = (FolderInfoResponseMessageType)response.ResponseMessages.Items[0];

                // store new folder id
                _Id = folderInfoResponseMessage.Folders[0].FolderId;
                // Everything was sent with the create, so no modification remains pending.
                _Modifications.Reset();

                PostSave();
            }
        }

        #region Server-side events

        protected virtual void PostSave()
        {
        }

        protected virtual void PreSave()
        {
        }

        #endregion

        /// <summary>
        /// Updates the Folder using the Web service.
        /// </summary>
        private IEnumerable<OperationAction> SaveInternal()
        {
            // Folder comparison requires ChangeKey, therefore refresh the folder first:

            FolderIdType folderIdType = _Id as FolderIdType;
            // Only a FolderIdType is checked. Example: a folder opened with Folder("abc",
            // connection) has an empty ChangeKey, so a refresh is queued first, while other id
            // kinds go straight to the update.
            if ((folderIdType != null) && String.IsNullOrEmpty(folderIdType.ChangeKey))
            {
                // The refresh is yielded as a nested step, so it completes before the update
                // request is built.
                yield return new NestedOperation(GetRefreshOperation());
            }

            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Connection))
            {
                var request = new UpdateFolderType();

                PreSave();

                // One change entry targets this folder and carries all of its updates.
                request.FolderChanges = new FolderChangeType[] { new FolderChangeType() };

                // get update description
                List<FolderChangeDescriptionType> changes = new List<FolderChangeDescriptionType>();
                // One update description per recorded modification. Example: two pending changes
                // produce an Updates array of length 2, and none produce an empty array.
                foreach (PropertyModification propertyMod in _Modifications)
                {
                    changes.Add(propertyMod.GetFolderPropertyUpdateDescription());
                }

                request.FolderChanges[0].Item = _Id;
                request.FolderChanges[0].Updates = changes.ToArray();

                var responseAsyncResult = client.BeginUpdateFolder(request, null, null);

                yield return new WaitForHandleOperation(responseAsyncResult.AsyncWaitHandle);

                try
                {
                    WebServiceHelper.EvaluateResponseMessage(client.EndUpdateFolder(responseAsyncResult));
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }

                // Reset only after success. If the call fails, the exception leaves the iterator
                // first and the modifications stay pending for another save.
                _Modifications.Reset();

                PostSave();
            }
        }

        #endregion

        #region Delete

        public event AsyncCompletedEventHandler DeleteCompleted;

        public void Delete()
        {
            GetDeleteOperation().RunSynchronously();
        }

        public void DeleteAsync()
        {
            AsyncOperation operation = GetDeleteOperation();
            operation.Completed += (sender, e) => OnDeleteCompleted(e);
            operation.Run();
        }

        protected virtual void OnDeleteCompleted(AsyncCompletedEventArgs e)
        {
            if (DeleteCompleted != null)
            {
                DeleteCompleted(this, e);
            }
        }

        public virtual AsyncOperation GetDeleteOperation()
        {
            // As with the other operations, the checks in DeleteInternal run when the operation
            // executes, not when this method returns.
            return new AsyncOperation("Delete", DeleteInternal(), _OperationTracker);
        }

        /// <summary>
        /// Deletes the Folder using the Web service.
        /// </summary>
        private IEnumerable<OperationAction> DeleteInternal()
        {
            // A folder that was never created has nothing to delete on the server.
            if (_Id == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeleteNewFolder);
            }

            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(Connection))
            {
                var request = new DeleteFolderType();

                request.FolderIds = new BaseFolderIdType[1];
                request.FolderIds[0] = _Id;

                // A soft delete is used rather than a hard delete or a move to Deleted Items.
                request.DeleteType = DisposalType.SoftDelete;

                var responseAsyncResult = client.BeginDeleteFolder(request, null, null);

                yield return new WaitForHandleOperation(responseAsyncResult.AsyncWaitHandle);

                try
                {
                    WebServiceHelper.EvaluateResponseMessage(client.EndDeleteFolder(responseAsyncResult));
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }
            }
        }

        #endregion

        #region Copy

        public event AsyncCompletedEventHandler CopyCompleted;

        public void Copy(Folder destinationFolder)
        {
            GetCopyOperation(destinationFolder).RunSynchronously();
        }

        public void CopyAsync(Folder destinationFolder)
        {
            AsyncOperation operation = GetCopyOperation(destinationFolder);
            operation.Completed += (sender, e) => OnCopyCompleted(e);
            operation.Run();
        }

        protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e)
        {
            if (CopyCompleted != null)
            {
                CopyCompleted(this, e);
            }
        }

        public virtual AsyncOperation GetCopyOperation(Folder destinationFolder)
        {
            return new AsyncOperation("Copy", CopyInternal(destinationFolder), _OperationTracker);
        }

        /// <summary>
        /// Copies the Folder using the Web Service.
        /// </summary>
        private IEnumerable<OperationAction> CopyInternal(Folder destinationFolder)
        {
            // These checks are inside an iterator, so the exceptions are raised when the copy
            // operation runs, not when GetCopyOperation is called.
            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }
            if (destinationFolder.Id == null)
            {
                throw new ArgumentException(Resources.ArgumentException_DestinationFolderIdNull, "destinationFolder");
            }
            // The folder itself must already exist on the server before it can be copied.
            if (_Id == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_DestinationFolderIdNull);
            }

            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Connection))
            {
                var request = new CopyFolderType();

                request.FolderIds = new BaseFolderIdType[1];
                request.FolderIds[0] = this._Id;

                request.ToFolderId = new TargetFolderIdType();
                // The destination is identified only by its web-service id, which is why a
                // destination that was never saved is rejected above.
                request.ToFolderId.Item = destinationFolder.Id;

                var responseAsyncResult = client.BeginCopyFolder(request, null, null);

                yield return new WaitForHandleOperation(responseAsyncResult.AsyncWaitHandle);

                try
                {
                    WebServiceHelper.EvaluateResponseMessage(client.EndCopyFolder(responseAsyncResult));
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }
            }
        }

        #endregion

        #region Move

        public event AsyncCompletedEventHandler MoveCompleted;

        public void Move(Folder destinationFolder)
        {
            GetMoveOperation(destinationFolder).RunSynchronously();
        }

        public void MoveAsync(Folder destinationFolder)
        {
            AsyncOperation operation = GetMoveOperation(destinationFolder);
            operation.Completed += (sender, e) => OnMoveCompleted(e);
            operation.Run();
        }

        protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e)
        {
            if (MoveCompleted != null)
            {
                MoveCompleted(this, e);
            }
        }

        public virtual AsyncOperation GetMoveOperation(Folder destinationFolder)
        {
            return new AsyncOperation("Move", MoveInternal(destinationFolder), _OperationTracker);
        }

        /// <summary>
        /// Moves the Folder using the Web Service.
        /// </summary>
        private IEnumerable<OperationAction> MoveInternal(Folder destinationFolder)
        {
            // Same checks as a copy, with the same deferred timing because this method is an
            // iterator.
            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }
            if (destinationFolder.Id == null)
            {
                throw new ArgumentException(Resources.ArgumentException_DestinationFolderIdNull, "destinationFolder");
            }
            if (_Id == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_DestinationFolderIdNull);
            }

            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Connection))
            {
                var request = new MoveFolderType();

                request.FolderIds = new BaseFolderIdType[1];
                request.FolderIds[0] = this._Id;

                request.ToFolderId = new TargetFolderIdType();
                request.ToFolderId.Item = destinationFolder.Id;

                // Sends a MoveFolder request; the local ParentFolder field is readonly and does
                // not change afterwards.
                var responseAsyncResult = client.BeginMoveFolder(request, null, null);

                yield return new WaitForHandleOperation(responseAsyncResult.AsyncWaitHandle);

                try
                {
                    WebServiceHelper.EvaluateResponseMessage(client.EndMoveFolder(responseAsyncResult));
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }
            }
        }

        #endregion

        #region Rename

        public event AsyncCompletedEventHandler RenameCompleted;

        public void Rename(string newName)
        {
            GetRenameOperation(newName).RunSynchronously();
        }

        public void RenameAsync(string newName)
        {
            AsyncOperation operation = GetRenameOperation(newName);
            operation.Completed += (sender, e) => OnRenameCompleted(e);
            operation.Run();
        }

        protected virtual void OnRenameCompleted(AsyncCompletedEventArgs e)
        {
            if (RenameCompleted != null)
            {
                RenameCompleted(this, e);
            }
        }

        public virtual AsyncOperation GetRenameOperation(string newName)
        {
            return new AsyncOperation("Rename", RenameInternal(newName), _OperationTracker);
        }

        /// <summary>
        /// Renames the Folder using the Web Service.
        /// </summary>
        private IEnumerable<OperationAction> RenameInternal(string newName)
        {
            // An empty name is rejected with ArgumentNullException, like a null one.
            if (String.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }
            if (_Id == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_DestinationFolderIdNull);
            }

            using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Connection))
            {
                // The rename builds its own single update and does not read or reset
                // _Modifications.
                var request = new UpdateFolderType();
                request.FolderChanges = new FolderChangeType[] { new FolderChangeType() };
                request.FolderChanges[0].Item = this._Id;

                request.FolderChanges[0].Updates = new FolderChangeDescriptionType[] { new FolderChangeDescriptionType() };
                var propertyUpdate = new SetFolderFieldType();
                // The path names the display-name field, and the FolderType below carries only the
                // new value for it.
                propertyUpdate.Item = new PathToUnindexedFieldType(UnindexedFieldURIType.folderDisplayName);
                var updatedProperty = new Microsoft.Exchange.WebServices.FolderType();
                updatedProperty.DisplayName = newName;
                propertyUpdate.Item1 = updatedProperty;
                request.FolderChanges[0].Updates[0] = propertyUpdate;

                var responseAsyncResult = client.BeginUpdateFolder(request, null, null);

                // The local Name is not changed by this operation and keeps its old value until
                // the next refresh.
                yield return new WaitForHandleOperation(responseAsyncResult.AsyncWaitHandle);

                try
                {
                    WebServiceHelper.EvaluateResponseMessage(client.EndUpdateFolder(responseAsyncResult));
                }
                catch (SoapException caughtException)
                {
                    throw WebServiceHelper.ProcessException(caughtException);
                }
            }
        }

        #endregion

        /// <summary>
        /// Walks the schema of the runtime type, so subclasses contribute their own properties.
        /// Only definitions that are IExchangePropertyDefinition with a PathToExtendedFieldType id
        /// are kept. Each kept definition is registered in the cache as it is yielded, so
        /// registration happens only when the caller enumerates.
        /// </summary>
        protected virtual IEnumerable<BasePathToElementType> GetAdditionalSchemaProperties()
        {
            foreach (IPropertyDefinition property in SchemaHelper.GetSchema(GetType()))
            {
                var xProp = property as IExchangePropertyDefinition;
                if ((xProp == null) || !(xProp.WebServicesId is PathToExtendedFieldType))
                {
                    continue;
                }
                _PropertyDefinitionCache[xProp.WebServicesId] = xProp;
                yield return xProp.WebServicesId;
            }
        }

        #region PropertiesChanged

        public event EventHandler PropertiesChanged;

        #endregion

        #region EnableServersideNotifications

        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

        /// <summary>
        /// Server-side notifications are not offered by the web-service back end.
        /// </summary>
        public void EnableServersideNotifications()
        {
            throw new NotSupportedException();
        }

        public void EnableServersideNotificationsAsync()
        {
            throw new NotSupportedException();
        }

        public AsyncOperation GetEnableServersideNotificationsOperation()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region FolderMessageSize

        public long? FolderMessageSize
        {
            // Filled only when a refresh decodes the matching extended property into Properties,
            // so the value reflects the last refresh.
            get { return this.Properties.GetPropertyValue(WellknownProperties.Folder.FolderSize); }
        }

        #endregion

        #region PublishInAddressBook

        public bool? PublishInAddressBook
        {
            get { return this.Properties.GetPropertyValue(WellknownProperties.Folder.PublishInAddressBook); }
            // The value is stored in Properties, which the next refresh clears and reloads from
            // the server.
            set { this.Properties.SetPropertyValue(WellknownProperties.Folder.PublishInAddressBook, value); }
        }

        #endregion

        #region PropertiesToLoad

        public IList<IPropertyDefinition> PropertiesToLoad
        {
            get { return _PropertiesToLoad; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The same collection instance for the folder's whole lifetime; refreshes clear and refill
        /// it in place.
        /// </summary>
        public PropertyCollection Properties
        {
            get { return _Properties; }
        }

        #endregion

        #region SetSecurity

        public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;

        /// <summary>
        /// Folder security is not offered by the web-service back end.
        /// </summary>
        public FolderSecurity GetSecurity()
        {
            throw new NotSupportedException();
        }

        public void SetSecurity(FolderSecurity security)
        {
            throw new NotSupportedException();
        }

        public AsyncOperation GetResetSecurityDescriptorOperation()
        {
            throw new NotSupportedException();
        }

        public void ResetSecurityDescriptor()
        {
            throw new NotSupportedException();
        }

        public void ResetSecurityDescriptorAsync()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Copy

        AsyncOperation IFolder.GetCopyOperation(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            // Interface copies unwrap the destination to the concrete Folder through
            // EntityProvider and delegate to the class's own copy operation.
            return GetCopyOperation(EntityProvider.Unwrap<Folder>(destination));
        }

        AsyncOperation IFolder.GetCopyOperation(IFolder destination, OverwriteOption option, Depth scope)
        {
            return GetCopyOperation(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.Copy(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            Copy(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.Copy(IFolder destination, OverwriteOption option, Depth scope)
        {
            Copy(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.CopyAsync(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            CopyAsync(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.CopyAsync(IFolder destination, OverwriteOption option, Depth scope)
        {
            CopyAsync(EntityProvider.Unwrap<Folder>(destination));
        }

        #endregion

        #region Move

        AsyncOperation IFolder.GetMoveOperation(IFolder destination, string newName, OverwriteOption option)
        {
            // Interface moves unwrap the destination the same way and delegate to the class's own
            // move operation.
            return GetMoveOperation(EntityProvider.Unwrap<Folder>(destination));
        }

        AsyncOperation IFolder.GetMoveOperation(IFolder destination, OverwriteOption option)
        {
            return GetMoveOperation(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.Move(IFolder destination, string newName, OverwriteOption option)
        {
            Move(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.Move(IFolder destination, OverwriteOption option)
        {
            Move(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.MoveAsync(IFolder destination, string newName, OverwriteOption option)
        {
            MoveAsync(EntityProvider.Unwrap<Folder>(destination));
        }

        void IFolder.MoveAsync(IFolder destination, OverwriteOption option)
        {
            MoveAsync(EntityProvider.Unwrap<Folder>(destination));
        }

        #endregion
    }
}
