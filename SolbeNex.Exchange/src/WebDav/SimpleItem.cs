/*
 * Represents one item on the server by its address and keeps a local PropertyCollection that
 * Refresh fills through Methods.PropFind and Save writes back through Methods.PropPatch. Every
 * action follows one pattern: a Get...Operation method builds an AsyncOperation, the plain method
 * runs it with RunSynchronously, and the ...Async method hooks the operation's progress and
 * completion to the matching public events before calling Run. Several operations are iterator
 * methods. Each yields a nested request and then updates local state, such as the properties, the
 * permanent url or the subscription, once that request completes. Security is read from and
 * written to a binary descriptor property held in the same collection.
 */
namespace SolbeNex.Exchange.WebDav
{
    using SolbeNex.Data;
    using SolbeNex.Exchange.Properties;
    using SolbeNex.Exchange.Security;
    using SolbeNex.Threading;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using AsyncOperation = SolbeNex.Threading.AsyncOperation;

    /// <summary>
    /// Local state is only the property collection, the load settings, the attachments and an
    /// optional subscription; server calls go through Methods with OperationsTracker.
    /// </summary>
    public class SimpleItem : ObjectBase
    {
        #region Fields

        /// <summary>
        /// Eight bytes placed in front of the binary security form before it is stored as the
        /// descriptor property; SetSecurityInternal sizes its buffer as this length plus the
        /// descriptor's BinaryLength.
        /// </summary>
        private static readonly byte[] SecurityDescriptorPrefix = new byte[8] { 0x08, 0x00, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private AttachmentCollection _Attachments;
        private Subscription _Subscription;
        private DefaultProperties _DefaultPropertiesToLoad;
        /// <summary>
        /// Replaced as a whole by RefreshInternal, so a reference to the collection taken before a
        /// refresh no longer reflects this item afterwards.
        /// </summary>
        private PropertyCollection _Properties;
        /// <summary>
        /// Extra definitions requested on refresh; filled once by Initialize and editable through
        /// PropertiesToLoad.
        /// </summary>
        private PropertyDefinitionCollection _PropertiesToLoad;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The params array may be empty or null; Initialize copies any definitions into
        /// PropertiesToLoad, which RefreshInternal later requests.
        /// </summary>
        public SimpleItem(string path, Connection connection, params IPropertyDefinition[] propertiesToLoad)
            : base(path, connection)
        {
            this.Initialize(propertiesToLoad);
        }

        /// <summary>
        /// Builds an item from properties already at hand instead of loading them; PropertiesToLoad
        /// stays empty and a null sequence leaves Properties empty.
        /// </summary>
        internal SimpleItem(Uri address, Connection connection, IEnumerable<Property> properties)
            : base(address, connection)
        {
            this.Initialize(null);

            if (properties != null)
            {
                this._Properties.AddRange(properties);
            }
        }

        #endregion Constructor

        #region public  Properties

        /// <summary>
        /// Created once in Initialize from the address and connection the item had at construction.
        /// </summary>
        public AttachmentCollection Attachments
        {
            get
            {
                return this._Attachments;
            }
        }

        /// <summary>
        /// Gets or sets the class that determines the type of Outlook item (for
        /// example, mail, calendar, contact, remote mail). For example, the class value
        /// for an e-mail message is "IPM.Note". Every Outlook item has its own class.
        /// </summary>
        public string OutlookMessageClass
        {
            get
            {
                return this.Properties.GetPropertyValue<string>(WellknownProperties.Item.MessageClass);
            }

            set
            {
                this.Properties.SetPropertyValue(WellknownProperties.Item.MessageClass, value);
            }
        }

        /// <summary>
        /// Blocks until the subscription is created; after that PropertiesChanged fires whenever
        /// the server triggers it.
        /// </summary>
        public void EnableServersideNotifications()
        {
            this.GetEnableServersideNotificationsOperation().RunSynchronously();
        }

        /// <summary>
        /// Returns at once; EnableServersideNotificationsCompleted is raised with the operation's
        /// completion args when it finishes.
        /// </summary>
        public void EnableServersideNotificationsAsync()
        {
            var operation = this.GetEnableServersideNotificationsOperation();
            operation.Completed += (sender, e) => this.OnEnableServersideNotificationsCompleted(e);
            operation.Run();
        }

        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

        private void OnEnableServersideNotificationsCompleted(AsyncCompletedEventArgs e)
        {
            if (this.EnableServersideNotificationsCompleted != null)
            {
                this.EnableServersideNotificationsCompleted(this, e);
            }
        }

        /// <summary>
        /// Virtual so a derived item can supply its own operation; both the blocking and the async
        /// method go through it.
        /// </summary>
        public virtual AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return new AsyncOperation("EnableServersideNotifications", this.EnableServersideNotificationsInternal(), this.OperationsTracker);
        }

        /// <summary>
        /// The yield hands the nested add request to the runner, and only after it completes is the
        /// result stored and the handler attached.
        /// </summary>
        private IEnumerable<OperationAction> EnableServersideNotificationsInternal()
        {
            // A subscription of an earlier call is cancelled first, so its handler fires no more.
            if (this._Subscription != null)
            {
                yield return new NestedOperation(this._Subscription.GetCancelOperation());
            }

            // Subscribes for update notices on this item's address only, with Depth.Shallow.
            var operation = SubscriptionManager.GetAddOperation(this.Address, SubscriptionType.Update, Depth.Shallow, false, this.Connection);
            yield return new NestedOperation(operation);
            
            // Each successful call replaces the stored subscription and attaches a handler to the
            // new one.
            this._Subscription = operation.Result;
            // The handler only raises PropertiesChanged with EventArgs.Empty; it does not reload
            // Properties, so listeners call Refresh to see new values.
            this._Subscription.SubscriptionTriggered += (a, b) => this.OnPropertiesChanged(EventArgs.Empty);
        }

        #endregion public  Properties

        #region GetContent / SetContent

        public event ProgressStatusChangedEventHandler GetContentProgressChanged;
        public event AsyncCompletedEventHandler GetContentCompleted;
        public event ProgressStatusChangedEventHandler SetContentProgressChanged;
        public event AsyncCompletedEventHandler SetContentCompleted;

        /// <summary>
        /// Builds ItemSecurity from descriptor bytes already held in Properties, so the descriptor
        /// must have been loaded first, for example by a refresh with SecurityInformation set;
        /// otherwise an empty ItemSecurity for the connection is returned. No server request is
        /// made here.
        /// </summary>
        public ItemSecurity GetSecurity()
        {
            Property<byte[]> securityDescriptor = this.GetSecurityDescriptorProperty();
            if (securityDescriptor != null)
            {
                // The first byte of the stored value is passed as the descriptor version; a
                // zero-length value makes this index throw IndexOutOfRangeException.
                byte descriptorVersion = securityDescriptor.Value[0];
                return new ItemSecurity(securityDescriptor.Value, descriptorVersion, this.Connection);
            }
            else
            {
                return new ItemSecurity(this.Connection);
            }
        }

        /// <summary>
        /// Only changes the local descriptor property; the server sees it after the next Save.
        /// </summary>
        public void SetSecurity(ItemSecurity security)
        {
            this.SetSecurityInternal(security);
        }

        /// <summary>
        /// Creates an AsyncOperation instance that downloads the content from the item.
        /// </summary>
        /// <param name="outputStream">The stream that receives the content of the item.</param>
        public AsyncOperation GetGetContentOperation(Stream outputStream, object userState)
        {
            // Wraps the download with the tracker and carries userState into the wrapped
            // operation.
            return AsyncOperations.WrapOperation("GetContent", this.Methods.Get(outputStream, userState), OperationsTracker, true, userState);
        }

        /// <summary>
        /// Downloads the content from the item.
        /// </summary>
        /// <param name="outputStream">The stream that receives the content of the item.</param>
        public void GetContent(Stream outputStream)
        {
            this.GetGetContentOperation(outputStream, null).RunSynchronously();
        }

        /// <summary>
        /// Downloads the content from the item.
        /// </summary>
        /// <param name="outputStream">The stream that receives the content of the item.</param>
        public void GetContentAsync(Stream outputStream, object userState)
        {
            var operation = this.GetGetContentOperation(outputStream, userState);
            operation.ProgressChanged += (sender, e) => this.OnGetContentProgressChanged(e);
            operation.Completed += (sender, e) => this.OnGetContentCompleted(e);
            operation.Run();
        }

        private void OnGetContentProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.GetContentProgressChanged != null)
            {
                this.GetContentProgressChanged(this, e);
            }
        }

        protected virtual void OnGetContentCompleted(AsyncCompletedEventArgs e)
        {
            if (this.GetContentCompleted != null)
            {
                this.GetContentCompleted(this, e);
            }
        }

        /// <summary>
        /// Sets the content of the item. If a item with the specified
        /// url does not exist, a new item will be created.
        /// </summary>
        /// <param name="stream">The stream that contains the content that will be uploaded to the item.</param>
        public AsyncOperation GetSetContentOperation(Stream stream, string contentType)
        {
            // Returned as built by Methods.Put, without the WrapOperation naming and tracker used
            // for GetContent.
            return this.Methods.Put(stream, contentType);
        }

        /// <summary>
        /// Sets the content of the item. If a item with the specified
        /// url does not exist, a new item will be created.
        /// </summary>
        /// <param name="stream">The stream that contains the content that will be uploaded to the item.</param>
        public void SetContent(Stream stream, string contentType)
        {
            this.GetSetContentOperation(stream, contentType).RunSynchronously();
        }

        /// <summary>
        /// Sets the content of the item. If a item with the specified
        /// url does not exist, a new item will be created.
        /// </summary>
        /// <param name="stream">The stream that contains the content that will be uploaded to the item.</param>
        /// <param name="contentType">The content type of the stream to set. If you do not specify a content type the
        /// server will try to recognize the type from the content.</param>
        public void SetContentAsync(Stream stream, string contentType)
        {
            var operation = this.GetSetContentOperation(stream, contentType);
            operation.ProgressChanged += (sender, e) => this.OnSetContentProgressChanged(e);
            operation.Completed += (sender, e) => this.OnSetContentCompleted(e);
            operation.Run();
        }

        private void OnSetContentProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.SetContentProgressChanged != null)
            {
                this.SetContentProgressChanged(this, e);
            }
        }

        protected virtual void OnSetContentCompleted(AsyncCompletedEventArgs e)
        {
            if (this.SetContentCompleted != null)
            {
                this.SetContentCompleted(this, e);
            }
        }

        #endregion GetContent / SetContent

        #region Public Properties

        /// <summary>
        /// Gets or sets a list of <see cref="Uri"/> which can be used to reach the content of this item 
        /// (without authentication).
        /// </summary>
        public IList<Uri> AlternateAddresses
        {
            get
            {
                // Held by Methods rather than by the item, so reads and writes pass straight
                // through.
                return this.Methods.AlternateAddresses;
            }

            set
            {
                this.Methods.AlternateAddresses = value;
            }
        }

        /// <summary>
        /// Gets a collection containing the properties to load when a new instance of this object is created.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            get { return this._PropertiesToLoad; }
        }

        /// <summary>
        /// Gets or sets the default properties that getted as default when a new instance of the collection is created.
        /// </summary>
        public DefaultProperties DefaultPropertiesToLoad
        {
            get
            {
                return this._DefaultPropertiesToLoad;
            }

            set
            {
                this._DefaultPropertiesToLoad = value;
            }
        }

        /// <summary>
        /// Gets a value that represents the file or folder name of the item.
        /// </summary>
        public string Name
        {
            get
            {
                // Derived from the address on every read, so it follows the item's current
                // Address.
                return HttpPathUtility.GetFileOrFolderName(this.Address);
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the permanent url, a spezial exchange url which has no translations. This url give you
        /// a access even if any actions are perfomed on the original url.
        /// </summary>
        public Uri PermanentUrl
        {
            get
            {
                if (this.Properties.Contains(WellknownProperties.Item.PermanentUrl) == false)
                {
                    return null;
                }

                return new Uri(this._Properties.GetProperty(WellknownProperties.Exchange.PermanentUrl).Value);
            }

            set
            {
                // A null Uri stores a null string; DeleteInternal relies on this to clear the url
                // after a delete.
                this._Properties.SetPropertyValue(WellknownProperties.Exchange.PermanentUrl, value != null ? value.ToString() : null);
            }
        }

        public PropertyCollection Properties
        {
            get
            {
                return this._Properties;
            }
        }

        #endregion Public Properties

        #region Refresh

        public event ProgressStatusChangedEventHandler RefreshProgressChanged;
        public event AsyncCompletedEventHandler RefreshCompleted;

        #endregion Refresh

        #region Save

        public event ProgressStatusChangedEventHandler SaveProgressChanged;
        public event AsyncCompletedEventHandler SaveCompleted;

        #endregion Save

        #region Delete

        public event ProgressStatusChangedEventHandler DeleteProgressChanged;
        public event AsyncCompletedEventHandler DeleteCompleted;

        #endregion Delete

        #region Copy

        public event ProgressStatusChangedEventHandler CopyProgressChanged;
        public event AsyncCompletedEventHandler CopyCompleted;

        #endregion Copy

        #region Move

        public event ProgressStatusChangedEventHandler MoveProgressChanged;
        public event AsyncCompletedEventHandler MoveCompleted;

        #endregion Move

        #region Rename

        public event AsyncCompletedEventHandler RenameCompleted;
        public event ProgressStatusChangedEventHandler RenameProgressChanged;

        #endregion Rename

        #region ResetSecurityDescriptor

        public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;
        public event ProgressStatusChangedEventHandler ResetSecurityDescriptorProgressChanged;

        #endregion ResetSecurityDescriptor

        #region Subscription

        /// <summary>
        /// Raised only after EnableServersideNotifications has created a subscription.
        /// </summary>
        public event EventHandler PropertiesChanged;

        private void OnPropertiesChanged(EventArgs e)
        {
            if (this.PropertiesChanged != null)
            {
                this.PropertiesChanged(this, e);
            }
        }

        #endregion Subscription

        #region ToString

        /// <summary>
        /// Address must be set here, or ToString throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return this.Address.ToString();
        }

        #endregion ToString

        #region Security

        /// <summary>
        /// Returns null when the descriptor was neither loaded nor set, rather than throwing.
        /// </summary>
        protected internal Property<byte[]> GetSecurityDescriptorProperty()
        {
            if (this.Properties.TryGetProperty<byte[]>(WellknownProperties.Item.SecurityDescriptor, out Property<byte[]> securityDescriptor))
            {
                return securityDescriptor;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the stored value as prefix followed by the descriptor's binary form: with
        /// BinaryLength 40 the buffer is 48 bytes, bytes 0 to 7 hold the prefix and GetBinaryForm
        /// writes from offset 8.
        /// </summary>
        protected void SetSecurityInternal(ExchangeSecurity security)
        {
            Property<byte[]> securityDescriptor = this.GetSecurityDescriptorProperty();

            byte[] value = new byte[SecurityDescriptorPrefix.Length + security.BinaryLength];
            Buffer.BlockCopy(SecurityDescriptorPrefix, 0, value, 0, SecurityDescriptorPrefix.Length);
            security.GetBinaryForm(value, SecurityDescriptorPrefix.Length);

            // Nothing is sent to the server here; Save writes the collection later.
            this.Properties.SetPropertyValue(WellknownProperties.Item.SecurityDescriptor, value);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Called by both constructors after the base constructor, so Address and Connection are
        /// already set when the attachment collection is created.
        /// </summary>
        private void Initialize(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            this._Attachments = new AttachmentCollection(this.Address, this.Connection);
            this._Properties = new PropertyCollection();
            this._PropertiesToLoad = new PropertyDefinitionCollection();

            if (propertiesToLoad != null)
            {
                this._PropertiesToLoad.AddRange(propertiesToLoad);
            }
        }

        #endregion Helper Methods

        #region Save

        /// <summary>
        /// The iterator body does not start until the operation runs, so building the operation
        /// sends nothing.
        /// </summary>
        public virtual AsyncOperation GetSaveOperation()
        {
            return new AsyncOperation("Save", this.SaveInternal(), this.OperationsTracker);
        }

        private IEnumerable<OperationAction> SaveInternal()
        {
            int successCount = 0;
            int failedCount = 0;
            Dictionary<string, PropertyStatus> propertyStatus = new Dictionary<string, PropertyStatus>();
            // The whole collection is handed to PropPatch; the nested request must finish before
            // the response is examined.
            var operation = this.Methods.PropPatch(this.Properties);
            yield return new NestedOperation(operation);

            // With neither a result nor an error there is nothing to report, so the save ends
            // without touching change flags.
            if ((operation.Result == null) && (operation.Error == null))
            {
                yield break;
            }

            var properties = operation.Result.PropertyStatus;
            // A response without per-property status also ends the save quietly, leaving the local
            // change flags as they were.
            if (properties == null)
            {
                yield break;
            }

            // The server may return the item's permanent url; it is stored and its change flag
            // cleared at once so it does not count as a local change.
            if (string.IsNullOrEmpty(operation.Result.PermanentUrl) == false)
            {
                this._Properties.SetPropertyValue(WellknownProperties.Item.PermanentUrl, operation.Result.PermanentUrl);
                this.Properties[WellknownProperties.Item.PermanentUrl].ResetChanged();
            }

            // Counts properties the server reports as Found against any other status and records
            // each status by definition name; a repeated name makes Dictionary.Add throw
            // ArgumentException.
            foreach (Property pr in properties)
            {
                if (pr.Status == PropertyStatus.Found)
                {
                    ++successCount;
                }
                else
                {
                    ++failedCount;
                }

                propertyStatus.Add(pr.PropertyDefinition.Name, pr.Status);
            }

            // Every local change flag is cleared, including for properties the server rejected;
            // the failure details survive only in the exceptions below.
            foreach (Property pr in this._Properties)
            {
                pr.ResetChanged();
            }

            // Example: three reported properties with two Found and one not give success 2 and
            // failed 1, so a partial-failure exception; zero Found and two failed give
            // SaveOperationFailedException; no failures end normally.
            if (failedCount > 0)
            {
                if (successCount > 0)
                {
                    throw new SaveOperationPartiallyFailedException("Not all changes could be saved to the server.", propertyStatus);
                }
                else
                {
                    throw new SaveOperationFailedException("The changes could not be saved to the server.", propertyStatus);
                }
            }
        }

        public void Save()
        {
            this.GetSaveOperation().RunSynchronously();
        }

        public void SaveAsync()
        {
            // A new operation is built on each call, so the named handlers attached below belong
            // to that run only.
            var operation = this.GetSaveOperation();
            operation.ProgressChanged += this.SaveAsyncProgressChanged;
            operation.Completed += this.SaveAsyncCompleted;
            operation.Run();
        }

        private void SaveAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            this.OnSaveProgressChanged(e);
        }

        private void OnSaveProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.SaveProgressChanged != null)
            {
                this.SaveProgressChanged(this, e);
            }
        }

        private void SaveAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.OnSaveCompleted(e);
        }

        protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e)
        {
            if (this.SaveCompleted != null)
            {
                this.SaveCompleted(this, e);
            }
        }

        #endregion

        #region Refresh

        public virtual AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", this.RefreshInternal(), this.OperationsTracker);
        }

        private IEnumerable<OperationAction> RefreshInternal()
        {
            // Runs when the operation is first advanced, so this exception surfaces from running
            // the operation, not from GetRefreshOperation.
            if (this.Address == null)
            {
                throw new AddressNullException("No Address was specified for this item");
            }

            // Works on a copy, so the additions below never accumulate in PropertiesToLoad across
            // refreshes.
            var propertyList = new List<IPropertyDefinition>(this.PropertiesToLoad);
            // The extra definitions are added only when the caller asked for specific properties;
            // with an empty PropertiesToLoad the list stays empty and DefaultPropertiesToLoad is
            // not consulted.
            if (propertyList.Count > 0)
            {
                // DefaultPropertiesToLoad is tested as flags: with FolderInformation and
                // SecurityInformation both set and one requested property, the list sent has five
                // entries.
                if ((this.DefaultPropertiesToLoad & DefaultProperties.FolderInformation) != 0)
                {
                    propertyList.Add(WellknownProperties.Dav.IsFolder);
                }

                if ((this.DefaultPropertiesToLoad & DefaultProperties.SecurityInformation) != 0)
                {
                    propertyList.Add(WellknownProperties.Item.SecurityDescriptor);
                }

                // The permanent url and message class are always requested alongside a non-empty
                // list, which PermanentUrl and OutlookMessageClass read from.
                propertyList.Add(WellknownProperties.Exchange.PermanentUrl);
                propertyList.Add(WellknownProperties.Item.MessageClass);
            }

            var operation = this.Methods.PropFind(propertyList);
            yield return new NestedOperation(operation);
            // Replaces the whole collection with the server result, so unsaved local changes are
            // dropped.
            this._Properties = operation.Result;
        }

        #endregion

        #region Delete

        public virtual AsyncOperation GetDeleteOperation()
        {
            // The outer operation gets neither a name nor the tracker; only the nested delete is
            // wrapped with them.
            return new AsyncOperation(this.DeleteInternal());
        }

        private IEnumerable<OperationAction> DeleteInternal()
        {
            yield return new NestedOperation(AsyncOperations.WrapOperation("Delete", this.Methods.Delete(), OperationsTracker));
            // Reached only after the nested delete completes without throwing; it clears the
            // cached permanent url in the local properties.
            this.PermanentUrl = null;
        }

        public void Delete()
        {
            this.GetDeleteOperation().RunSynchronously();
        }

        public void DeleteAsync()
        {
            var operation = this.GetDeleteOperation();
            operation.Completed += DeleteAsyncCompleted;
            operation.ProgressChanged += DeleteAsyncProgressChanged;
            operation.Run();
        }

        private void DeleteAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            this.OnDeleteProgressChanged(e);
        }

        private void OnDeleteProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.DeleteProgressChanged != null)
            {
                this.DeleteProgressChanged(this, e);
            }
        }

        private void DeleteAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.OnDeleteCompleted(e);
        }

        #endregion

        #region Refresh

        public void Refresh()
        {
            // Blocks until the refreshed collection has replaced Properties.
            this.GetRefreshOperation().RunSynchronously();
        }

        public void RefreshAsync()
        {
            var operation = this.GetRefreshOperation();
            operation.ProgressChanged += this.RefreshAsyncProgressChanged;
            operation.Completed += this.RefreshAsyncCompleted;
            operation.Run();
        }

        private void RefreshAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            this.OnRefreshProgressChanged(e);
        }

        private void OnRefreshProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.RefreshProgressChanged != null)
            {
                this.RefreshProgressChanged(this, e);
            }
        }

        private void RefreshAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.OnRefreshCompleted(e);
        }

        protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (this.RefreshCompleted != null)
            {
                this.RefreshCompleted(this, e);
            }
        }

        #endregion

        #region Delete

        protected virtual void OnDeleteCompleted(AsyncCompletedEventArgs e)
        {
            if (this.DeleteCompleted != null)
            {
                this.DeleteCompleted(this, e);
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// The given path is turned into a full url for this connection before Methods.Copy is
        /// called; option and scope pass through unchanged.
        /// </summary>
        public AsyncOperation GetCopyOperation(string path, OverwriteOption option, Depth scope)
        {
            return AsyncOperations.WrapOperation(
                "Copy",
                this.Methods.Copy(HttpPathUtility.CreateFullQualifiedUrl(path, this.Connection), option, scope),
                OperationsTracker);
        }

        #endregion Copy

        #region Copy

        #region Events

        protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e)
        {
            if (this.CopyCompleted != null)
            {
                this.CopyCompleted(this, e);
            }
        }

        #endregion

        #region CopyTo

        public void Copy(string path, OverwriteOption option, Depth scope)
        {
            this.GetCopyOperation(path, option, scope).RunSynchronously();
        }

        public void CopyAsync(string path, OverwriteOption option, Depth scope)
        {
            var operation = this.GetCopyOperation(path, option, scope);
            operation.ProgressChanged += this.CopyAsync_ProgressChanged;
            operation.Completed += this.CopyInternalCompleted;
            operation.Run();
        }

        private void CopyAsync_ProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            this.OnCopyProgressChanged(e);
        }

        private void OnCopyProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.CopyProgressChanged != null)
            {
                this.CopyProgressChanged(this, e);
            }
        }

        private void CopyInternalCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.OnCopyCompleted(e);
        }

        #endregion

        #endregion

        #region Move

        public AsyncOperation GetMoveOperation(string path, OverwriteOption option)
        {
            // Uses the same path conversion as GetCopyOperation before handing the destination to
            // Methods.Move.
            return this.Methods.Move(HttpPathUtility.CreateFullQualifiedUrl(path, this.Connection), option);
        }

        #endregion

        #region Move

        #region Events

        protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e)
        {
            if (this.MoveCompleted != null)
            {
                this.MoveCompleted(this, e);
            }
        }

        #endregion

        #region MoveTo

        public void Move(string path, OverwriteOption option, Depth scope)
        {
            this.GetMoveOperation(path, option).RunSynchronously();
        }

        public void MoveAsync(string path, OverwriteOption option, Depth scope)
        {
            var operation = this.GetMoveOperation(path, option);
            operation.ProgressChanged += (sender, e) => this.OnMoveProgressChanged(e);
            operation.Completed += (sender, e) => this.OnMoveCompleted(e);
            operation.Run();
        }

        private void OnMoveProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.MoveProgressChanged != null)
            {
                this.MoveProgressChanged(this, e);
            }
        }

        #endregion

        #endregion

        #region Rename

        /// <summary>
        /// Validation runs eagerly, so a bad name throws from this call, and thus from Rename or
        /// RenameAsync, before any request is built.
        /// </summary>
        public AsyncOperation GetRenameOperation(string newName)
        {
            // Both null and an empty string are rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }
            // String.Normalize with no argument uses Unicode form C, so composed and decomposed
            // spellings of a name become the same string.
            newName = newName.Normalize();
            // A slash would turn the name into a path instead of a single segment.
            if (newName.Contains(@"/"))
            {
                throw new InvalidNameException(Resources.InvalidFilenameSpecified);
            }

            // Resolved relative to the current address, which replaces its last segment: an
            // address ending in /Inbox/a.eml with newName b.eml gives /Inbox/b.eml.
            var itemPath = new Uri(this.Address, newName);
            // OverwriteOption.None is passed for every rename.
            return this.Methods.Move(itemPath, OverwriteOption.None);
        }

        protected virtual void OnRenameCompleted(AsyncCompletedEventArgs e)
        {
            if (this.RenameCompleted != null)
            {
                this.RenameCompleted(this, e);
            }
        }

        public void Rename(string newName)
        {
            this.GetRenameOperation(newName).RunSynchronously();
        }

        public void RenameAsync(string newName)
        {
            var operation = this.GetRenameOperation(newName);
            operation.ProgressChanged += (sender, e) => this.OnRenameProgressChanged(e);
            operation.Completed += (sender, e) => this.OnRenameCompleted(e);
            operation.Run();
        }

        private void OnRenameProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.RenameProgressChanged != null)
            {
                this.RenameProgressChanged(this, e);
            }
        }

        #endregion Rename

        #region ResetSecurityDescriptor

        public AsyncOperation GetResetSecurityDescriptorOperation()
        {
            // Hands the request straight to Methods; this method itself does not change
            // Properties, so a Refresh reads the descriptor the server holds afterwards.
            return this.Methods.ResetSecurityDescriptor();
        }

        protected virtual void OnResetSecurityDescriptorCompleted(AsyncCompletedEventArgs e)
        {
            if (this.ResetSecurityDescriptorCompleted != null)
            {
                this.ResetSecurityDescriptorCompleted(this, e);
            }
        }

        public void ResetSecurityDescriptor()
        {
            this.GetResetSecurityDescriptorOperation().RunSynchronously();
        }

        public void ResetSecurityDescriptorAsync()
        {
            var operation = this.GetResetSecurityDescriptorOperation();
            operation.ProgressChanged += (sender, e) => this.OnResetSecurityDescriptorProgressChanged(e);
            operation.Completed += (sender, e) => this.OnResetSecurityDescriptorCompleted(e);
            operation.Run();
        }

        private void OnResetSecurityDescriptorProgressChanged(ProgressStatusChangedEventArgs e)
        {
            if (this.ResetSecurityDescriptorProgressChanged != null)
            {
                this.ResetSecurityDescriptorProgressChanged(this, e);
            }
        }

        #endregion ResetSecurityDescriptor
    }
}
