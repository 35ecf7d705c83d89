/*
 * Wraps a SimpleItem that holds a folder's address, connection and property bag, and adds
 * folder-specific properties, security, save, refresh, copy, move, rename and delete on top of it.
 * Most operations are iterator methods. Each one yields a NestedOperation around the base item's
 * own operation and then runs its follow-up steps. Each public action comes in three forms: a
 * Get...Operation factory, a synchronous call that uses RunSynchronously, and an Async call that
 * runs the operation and raises a Completed event. The item and folder collections are created
 * with this folder as their owner, and they receive its associated mailbox whenever that mailbox
 * is set. Explicit IFolder members accept only WebDav Folder instances and forward to the typed
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Properties;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// The property definition class named here, plus any additional classes, is read by
    /// GetSchemaProperties on every refresh. Because that lookup uses GetType(), a Schema attribute
    /// on a subclass is seen as well.
    /// </summary>
    [Schema("IPF.Folder", "urn:content-classes:folder", typeof (WellknownProperties.Folder))]
    public class Folder : IFolder
    {
        /// <summary>
        /// Holds the address, connection and property collection; nearly every member of this class
        /// delegates to it.
        /// </summary>
        readonly SimpleItem _BaseItem;
        readonly FolderCollection _Folders;
        readonly ItemCollection _Items;
        /// <summary>
        /// Selects between MKCol creation and a normal save in SaveInternal; it changes only
        /// through the IsNew setter.
        /// </summary>
        bool _IsNew;
        /// <summary>
        /// Shared by the refresh, notification and named copy and move operations; the save
        /// operation and the copy and move overloads without a name are created without it.
        /// </summary>
        readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        /// <summary>
        /// Assigned only after the subscription add operation has finished, so it stays null until
        /// server-side notifications have been enabled.
        /// </summary>
        Subscription _Subscription;

        public event EventHandler PropertiesChanged;
        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

        private Mailbox _AssociatedMailbox;
        public Mailbox AssociatedMailbox
        {
            get
            {
                return this._AssociatedMailbox;
            }
            set
            {
                // The field is set first, then both child collections, so the folder, its items
                // and its subfolders always carry the same mailbox.
                this._AssociatedMailbox = value;
                this._Items.AssociatedMailbox = value;
                this._Folders.AssociatedMailbox = value;
            }
        }
        IMailbox IFolder.AssociatedMailbox
        {
            get
            {
                return this._AssociatedMailbox;
            }
            set
            {
                // Null also fails the type test, so clearing the mailbox through IFolder throws;
                // only the typed property accepts null.
                if (!(value is Mailbox))
                {
                    throw new InvalidOperationException("The specified mailbox has an invalid type.");
                }
                this.AssociatedMailbox = value as Mailbox;
            }
        }

        protected AsyncOperationTracker OperationTracker
        {
            get { return this._OperationTracker; }
        }

        public Folder(string path, Connection connection, params IPropertyDefinition[] propertiesToLoad)
        {
            // An empty path is rejected too, and it is reported as ArgumentNullException.
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // Here the definitions go straight into the SimpleItem constructor, whereas the Uri
            // constructor sets DefaultPropertiesToLoad and then appends them one by one.
            _BaseItem = new SimpleItem(path, connection, propertiesToLoad);
            _Items = new ItemCollection(this);
            _Folders = new FolderCollection(this);
        }

        /// <summary>
        ///     Enables Server-side notifications. Usage PropertiesChanged event.
        /// </summary>
        public virtual void EnableServersideNotifications()
        {
            GetEnableServersideNotificationsOperation().RunSynchronously();
        }

        public void EnableServersideNotificationsAsync()
        {
            var operation = GetEnableServersideNotificationsOperation();
            // Completed is wired only on this path; EnableServersideNotifications runs the same
            // operation synchronously and never raises EnableServersideNotificationsCompleted.
            operation.Completed += (sender, e) => OnEnableServersideNotificationsCompleted(e);
            operation.Run();
        }

        private void OnEnableServersideNotificationsCompleted(AsyncCompletedEventArgs e)
        {
            if (this.EnableServersideNotificationsCompleted != null)
            {
                this.EnableServersideNotificationsCompleted(this, e);
            }
        }

        public virtual AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return new AsyncOperation("EnableServersideNotifications", EnableServersideNotificationsInternal(),
                OperationTracker, false);
        }

        /// <summary>
        /// Runs lazily, so nothing is requested until the AsyncOperation enumerates it. It asks for
        /// an update subscription at shallow depth on the current Address and waits for it through
        /// NestedOperation. It then keeps the result and turns each trigger into PropertiesChanged.
        /// A later run cancels the subscription of the earlier one before it adds another and
        /// replaces _Subscription.
        /// </summary>
        private IEnumerable<OperationAction> EnableServersideNotificationsInternal()
        {
            if (_Subscription != null)
            {
                yield return new NestedOperation(_Subscription.GetCancelOperation());
            }
            var operation = SubscriptionManager.GetAddOperation(
                Address,
                SubscriptionType.Update,
                Depth.Shallow,
                false,
                Connection);
            yield return new NestedOperation(operation);
            _Subscription = operation.Result;
            _Subscription.SubscriptionTriggered += (a, b) => OnPropertiesChanged(EventArgs.Empty);
        }

        private void OnPropertiesChanged(EventArgs e)
        {
            if (PropertiesChanged != null)
            {
                PropertiesChanged(this, e);
            }
        }

        /// <summary>
        /// Uses the given SimpleItem as is, leaving its properties to load and its defaults
        /// untouched.
        /// </summary>
        public Folder(SimpleItem baseItem)
        {
            if (baseItem == null)
            {
                throw new ArgumentNullException("baseItem");
            }
            _BaseItem = baseItem;
            _Items = new ItemCollection(this);
            _Folders = new FolderCollection(this);
        }

        public Folder(Uri address, Connection connection, params IPropertyDefinition[] propertiesToLoad)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // The item starts with no properties and with SecurityInformation as its default load
            // set. The extra definitions are then appended to PropertiesToLoad, and a null array
            // is skipped.
            _BaseItem = new SimpleItem(address, connection, (IEnumerable<Property>) null);
            _BaseItem.DefaultPropertiesToLoad = DefaultProperties.SecurityInformation;
            _Items = new ItemCollection(this);
            _Folders = new FolderCollection(this);

            if (propertiesToLoad != null)
            {
                foreach (IPropertyDefinition definition in propertiesToLoad)
                {
                    _BaseItem.PropertiesToLoad.Add(definition);
                }
            }
        }

        public ItemCollection Items
        {
            get { return _Items; }
        }

        public FolderCollection Folders
        {
            get { return _Folders; }
        }

        /// <summary>
        /// Raised only through RefreshAsync; Refresh runs the same operation without wiring this
        /// event.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted;

        public event AsyncCompletedEventHandler SaveCompleted;

        public bool IsNew
        {
            get { return _IsNew; }
            set { _IsNew = value; }
        }

        /// <summary>
        /// When SecurityDescriptor has been loaded, the full byte array is passed along with its
        /// first byte as the revision header. Otherwise the FolderSecurity is built from the
        /// connection alone.
        /// </summary>
        public FolderSecurity GetSecurity()
        {
            Property<byte[]> securityDescriptorProperty;
            if (this.Properties.TryGetProperty(WellknownProperties.Item.SecurityDescriptor, out securityDescriptorProperty))
            {
                byte revisionHeader = securityDescriptorProperty.Value[0];
                return new FolderSecurity(securityDescriptorProperty.Value, revisionHeader, this.Connection);
            }
            return new FolderSecurity(this.Connection);
        }


        /// <summary>
        /// Only the in-memory property value changes; no request is made here. If
        /// SecurityDescriptor has not been loaded, the call does nothing. The new value keeps the
        /// first 8 bytes of the current value and appends the security's binary form. For example,
        /// with a BinaryLength of 20 the array is 28 bytes: bytes 0–7 are copied and bytes 8–27 are
        /// written by GetBinaryForm. The current value therefore needs at least 8 bytes.
        /// </summary>
        public virtual void SetSecurity(FolderSecurity security)
        {
            Property<byte[]> securityDescriptorProperty;
            if (this.Properties.TryGetProperty(WellknownProperties.Item.SecurityDescriptor, out securityDescriptorProperty))
            {
                byte[] newSecurityDescriptor = new byte[8 + security.BinaryLength];
                Buffer.BlockCopy(securityDescriptorProperty.Value, 0, newSecurityDescriptor, 0, 8);
                security.GetBinaryForm(newSecurityDescriptor, 8);
                securityDescriptorProperty.Value = newSecurityDescriptor;

            }
        }

        IItemCollection IFolder.Items
        {
            get { return _Items; }
        }

        IFolderCollection IFolder.Folders
        {
            get { return _Folders; }
        }

        public long? FolderMessageSize
        {
            get { return _BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.FolderSize); }
        }

        public long? UnreadItems
        {
            get { return _BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.UnreadMessageCount); }
        }


        public string FolderClass
        {
            get { return _BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.FolderClass); }
            set { _BaseItem.Properties.SetPropertyValue(WellknownProperties.Folder.FolderClass, value); }
        }

        public FolderType FolderType
        {
            // The type is derived from FolderClass alone; ContentClass plays no part in the
            // getter.
            get { return WellknownFolderClassNames.ToFolderType(_BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.FolderClass)); }
            set
            {
                // Both class strings are derived from the same FolderType, so setting the type
                // replaces both values together.
                FolderClass = WellknownFolderClassNames.FromFolderType(value);
                ContentClass = WellknownFolderContentClassNames.FromFolderType(value);
            }
        }

        public string ContentClass
        {
            get { return _BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.ContentClass); }
            set { _BaseItem.Properties.SetPropertyValue(WellknownProperties.Folder.ContentClass, value); }
        }

        public bool? PublishInAddressBook
        {
            get { return _BaseItem.Properties.GetPropertyValue(WellknownProperties.Folder.PublishInAddressBook); }
            set { _BaseItem.Properties.SetPropertyValue(WellknownProperties.Folder.PublishInAddressBook, value); }
        }

        /// <summary>
        /// Creates an asynchronous operation to save all properties.
        /// </summary>
        /// <returns>Returns an asynchronous operation.</returns>
        public virtual AsyncOperation GetSaveOperation()
        {
            // Unlike refresh, the save operation is created without a name and without the
            // tracker.
            return new AsyncOperation(SaveInternal());
        }

        /// <summary>
        /// Saves all properties.
        /// </summary>
        public void Save()
        {
            GetSaveOperation().RunSynchronously();
        }

        /// <summary>
        /// Asynchronously saves all properties.
        /// </summary>
        public void SaveAsync()
        {
            var operation = GetSaveOperation();
            // Only this path raises SaveCompleted; Save runs the same operation without attaching
            // the handler.
            operation.Completed += SaveAsyncCompleted;
            operation.Run();
        }

        /// <summary>
        /// Creates an asychronous operation to refresh the folder.
        /// </summary>
        /// <returns>Returns an asynchronous operation.</returns>
        public virtual AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker, false);
        }

        /// <summary>
        /// Creates an asychronous operation to delete the folder.
        /// </summary>
        /// <returns>Returns an asynchronous operation.</returns>
        public virtual AsyncOperation GetDeleteOperation()
        {
            // Delete, rename and security reset go straight to the base item, with no folder-level
            // pre or post steps and without this folder's tracker.
            return _BaseItem.GetDeleteOperation();
        }

        /// <summary>
        /// Deletes the folder at
        /// the server.
        /// </summary>
        public void Delete()
        {
            _BaseItem.Delete();
        }

        /// <summary>
        /// Asynchronously deletes the folder at
        /// the server.
        /// </summary>
        public void DeleteAsync()
        {
            _BaseItem.DeleteAsync();
        }

        /// <summary>
        /// Refreshes the properties of the
        /// base item.
        /// </summary>
        public void Refresh()
        {
            GetRefreshOperation().RunSynchronously();
        }

        /// <summary>
        /// Asynchronously refreshes the properties of the
        /// base item.
        /// </summary>
        public void RefreshAsync()
        {
            var operation = GetRefreshOperation();
            operation.Completed += RefreshAsyncCompleted;
            operation.Run();
        }

        public AsyncOperation GetRenameOperation(string newName)
        {
            return _BaseItem.GetRenameOperation(newName);
        }

        /// <summary>
        /// Renames the resource at the server.
        /// </summary>
        /// <param name="newName">
        /// Specifies the new name of the resource.
        /// </param>
        public void Rename(string newName)
        {
            _BaseItem.Rename(newName);
        }

        /// <summary>
        /// Asynchronously renames the resource at the server.
        /// </summary>
        /// <param name="newName">
        /// Specifies the new name of the resource.
        /// </param>
        public void RenameAsync(string newName)
        {
            _BaseItem.RenameAsync(newName);
        }

        /// <summary>
        /// Creates an asynchronous operation to reset the security descriptor.
        /// </summary>
        /// <returns>Returns an asynchronous operation.</returns>
        public virtual AsyncOperation GetResetSecurityDescriptorOperation()
        {
            return _BaseItem.GetResetSecurityDescriptorOperation();
        }

        /// <summary>
        /// Resets the security descriptor to the default value.
        /// </summary>
        public void ResetSecurityDescriptor()
        {
            _BaseItem.ResetSecurityDescriptor();
        }

        /// <summary>
        /// Asynchronously resets the security descriptor to the default value.
        /// </summary>
        public void ResetSecurityDescriptorAsync()
        {
            _BaseItem.ResetSecurityDescriptorAsync();
        }

        public IList<IPropertyDefinition> PropertiesToLoad
        {
            get { return _BaseItem.PropertiesToLoad; }
        }

        public string Name
        {
            get { return _BaseItem.Name; }
        }

        public Uri PermanentUrl
        {
            get { return _BaseItem.PermanentUrl; }
        }

        /// <summary>
        /// Gets the property collection.
        /// </summary>
        public PropertyCollection Properties
        {
            get { return _BaseItem.Properties; }
        }

        string IFolder.Id
        {
            // PermanentUrl is preferred, and Address is used whenever PermanentUrl is null.
            get { return (PermanentUrl ?? Address).ToString(); }
        }

        /// <summary>
        /// DeleteCompleted event is raised asynchronously,
        /// when the service finished deleting the folder.
        /// </summary>
        public event AsyncCompletedEventHandler DeleteCompleted
        {
            // Handlers are stored on the base item, so the event belongs to whatever the base item
            // raises for its delete.
            add { _BaseItem.DeleteCompleted += value; }
            remove { _BaseItem.DeleteCompleted -= value; }
        }

        public event AsyncCompletedEventHandler CopyCompleted;

        public event AsyncCompletedEventHandler MoveCompleted;

        /// <summary>
        /// RenameCompleted event is raised asynchronously,
        /// when the service finished renaming the folder.
        /// </summary>
        public event AsyncCompletedEventHandler RenameCompleted
        {
            add { _BaseItem.RenameCompleted += value; }
            remove { _BaseItem.RenameCompleted -= value; }
        }

        /// <summary>
        /// ResetSecurityDescriptorCompleted event is raised asynchronously,
        /// when the service finished the operation.
        /// </summary>
        public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted
        {
            add { _BaseItem.ResetSecurityDescriptorCompleted += value; }
            remove { _BaseItem.ResetSecurityDescriptorCompleted -= value; }
        }

        /// <summary>
        /// Gets or sets the base item's address.
        /// </summary>
        public Uri Address
        {
            get { return _BaseItem.Address; }
            set { _BaseItem.Address = value; }
        }

        /// <summary>
        /// Gets the connection the item is associated with.
        /// </summary>
        public Connection Connection
        {
            get { return _BaseItem.Connection; }
        }

        /// <summary>
        /// PreSave runs when the operation starts enumerating, not when GetSaveOperation is called.
        /// A new folder is created with MKCol carrying the current properties; otherwise the base
        /// item's save runs. PostSave follows the nested operation; the folder then exists, so IsNew
        /// is reset.
        /// </summary>
        IEnumerable<OperationAction> SaveInternal()
        {
            PreSave();

            AsyncOperation operation = IsNew ? _BaseItem.Methods.MKCol(_BaseItem.Properties) : _BaseItem.GetSaveOperation();

            yield return new NestedOperation(operation);
            IsNew = false;

            PostSave();
        }

        /// <summary>
        /// Empty extension points that subclasses override to run code after and before the nested
        /// save.
        /// </summary>
        protected virtual void PostSave()
        {
        }

        protected virtual void PreSave()
        {
        }

        void SaveAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnSaveCompleted(e);
        }

        protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e)
        {
            if (SaveCompleted != null)
            {
                SaveCompleted(this, e);
            }
        }



        public void Copy(Folder destinationFolder, string newName, OverwriteOption option, Depth scope)
        {
            GetCopyOperation(destinationFolder, newName, option, scope).RunSynchronously();
        }

        public void Copy(Folder destinationFolder, OverwriteOption option, Depth scope)
        {
            Copy(destinationFolder, null, option, scope);
        }


        /// <summary>
        /// This overload is named and tracked, while the overload without a name below builds an
        /// untracked, unnamed operation.
        /// </summary>
        public AsyncOperation GetCopyOperation(Folder destinationFolder, string newName, OverwriteOption option, Depth scope)
        {
            return new AsyncOperation("Copy", CopyInternal(destinationFolder, newName, option, scope), _OperationTracker, false);
        }

        public AsyncOperation GetCopyOperation(Folder destinationFolder, OverwriteOption option, Depth scope)
        {
            return new AsyncOperation(CopyInternal(destinationFolder, null, option, scope));
        }

        /// <summary>
        /// Because this is an iterator, the null check throws when the operation runs, not when it
        /// is created. The target is the destination's address with one segment appended, without
        /// trimming any trailing slash. A given name is normalized and encoded with
        /// XmlConvert.EncodeName, so "My Folder" under /public/Target becomes
        /// /public/Target/My_x0020_Folder. Without a name, the source's own Name is appended
        /// unencoded.
        /// </summary>
        private IEnumerable<OperationAction> CopyInternal(Folder destinationFolder, string newName, OverwriteOption option, Depth scope)
        {
            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }

            UriBuilder destination = new UriBuilder(destinationFolder.Address);
            if (!string.IsNullOrEmpty(newName))
            {
                destination.Path += "/" + XmlConvert.EncodeName(newName.Normalize());
            }
            else
            {
                destination.Path += "/" + _BaseItem.Name;
                newName = _BaseItem.Name;
            }

            var operation = _BaseItem.GetCopyOperation(destination.ToString(), option, scope);
            yield return new NestedOperation(operation);
            // Runs after the nested copy. It registers the folder in the destination's collection
            // under the raw newName, not the encoded segment, and with this folder's type.
            destinationFolder.Folders.Add(newName, this.FolderType);
        }

        protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e)
        {
            if (CopyCompleted != null)
            {
                CopyCompleted(this, e);
            }
        }

        public void CopyAsync(Folder destinationFolder, string newName, OverwriteOption option, Depth scope)
        {
            var operation = GetCopyOperation(destinationFolder, newName, option, scope);
            // CopyCompleted is raised only on the async path; Copy runs the operation
            // synchronously without this handler.
            operation.Completed += CopyInternalCompleted;
            operation.Run();
        }

        public void CopyAsync(Folder destinationFolder, OverwriteOption option, Depth scope)
        {
            CopyAsync(destinationFolder, null, option, scope);
        }

        private void CopyInternalCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnCopyCompleted(e);
        }

        public void Move(Folder destinationFolder, string newName, OverwriteOption option)
        {
            GetMoveOperation(destinationFolder, newName, option).RunSynchronously();
        }

        public void Move(Folder destinationFolder, OverwriteOption option)
        {
            Move(destinationFolder, null, option);
        }



        public AsyncOperation GetMoveOperation(Folder destinationFolder, string newName, OverwriteOption option)
        {
            return new AsyncOperation("Move", MoveInternal(destinationFolder, newName, option), _OperationTracker, false);
        }

        public AsyncOperation GetMoveOperation(Folder destinationFolder, OverwriteOption option)
        {
            return new AsyncOperation(MoveInternal(destinationFolder, null, option));
        }

        /// <summary>
        /// Gets the underlying WebDav folder instance from an IFolder instance.
        /// </summary>
        /// <param name="destinationFolder">The folder to get the underlying WebDav folder instance from.</param>
        /// <remarks>Throws an exception if <see cref="destinationFolder"/> is not an instance of Folder.</remarks>
        /// <returns>The underlying WebDav folder instance.</returns>
        static Folder GetFolderFromIFolder(IFolder destinationFolder)
        {
            // A null argument fails the type test as well, so through IFolder it surfaces as
            // InvalidOperationException and never reaches the ArgumentNullException checks in
            // CopyInternal or MoveInternal.
            var result = destinationFolder as Folder;
            if (!(destinationFolder is Folder))
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionDestinationFolderMustWebDavFolder);
            }
            return result;
        }

        /// <summary>
        /// Builds the target path exactly as CopyInternal does. Move takes no depth, and it rejects
        /// AllowRename before any request is made, reporting the value through
        /// InvalidEnumArgumentException.
        /// </summary>
        private IEnumerable<OperationAction> MoveInternal(Folder destinationFolder, string newName, OverwriteOption option)
        {
            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }
            if (OverwriteOption.AllowRename == option)
            {
                throw new InvalidEnumArgumentException("option", (int)OverwriteOption.AllowRename, typeof(OverwriteOption));
            }

            UriBuilder destination = new UriBuilder(destinationFolder.Address);
            if (!string.IsNullOrEmpty(newName))
            {
                destination.Path += "/" + XmlConvert.EncodeName(newName.Normalize());
            }
            else
            {
                destination.Path += "/" + _BaseItem.Name;
                newName = _BaseItem.Name;
            }

            AsyncOperation operation = _BaseItem.GetMoveOperation(destination.ToString(), option);

            yield return new NestedOperation(operation);
            // As with copy, the destination's collection gets the unencoded name and this folder's
            // type once the nested move has been awaited.
            destinationFolder.Folders.Add(newName, this.FolderType);
        }

        protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e)
        {
            if (MoveCompleted != null)
            {
                MoveCompleted(this, e);
            }
        }

        public void MoveAsync(Folder destinationFolder, string newName, OverwriteOption option)
        {
            var operation = GetMoveOperation(destinationFolder, newName, option);
            // MoveCompleted is raised only through MoveAsync; Move never wires it.
            operation.Completed += MoveInternalCompleted;
            operation.Run();
        }

        public void MoveAsync(Folder destinationFolder, OverwriteOption option)
        {
            MoveAsync(destinationFolder, null, option);
        }

        private void MoveInternalCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnMoveCompleted(e);
        }

        /// <summary>
        /// Schema definitions are appended to PropertiesToLoad on every run without checking for
        /// entries already there. Because this happens before PreRefresh, and the base item's
        /// refresh is built only after it, PreRefresh can still adjust the list.
        /// </summary>
        IEnumerable<OperationAction> RefreshInternal()
        {
            foreach (var definition in GetSchemaProperties())
            {
                _BaseItem.PropertiesToLoad.Add(definition);
            }

            PreRefresh();
            var operation = _BaseItem.GetRefreshOperation();
            yield return new NestedOperation(operation);
            PostRefresh();
        }

        protected virtual void PostRefresh()
        {
        }

        protected virtual void PreRefresh()
        {
        }

        /// <summary>
        /// For each Schema attribute on the runtime type, yields the values
        /// SchemaHelper.ExtractFieldValues returns for its PropertyDefinitionClass, then those for
        /// each additional class in order.
        /// </summary>
        IEnumerable<IPropertyDefinition> GetSchemaProperties()
        {
            foreach (var attribute in SchemaAttribute.GetAttributes(GetType(), true))
            {
                var definitions = SchemaHelper.ExtractFieldValues(attribute.PropertyDefinitionClass);
                foreach (var definition in definitions)
                {
                    yield return definition;
                }
                foreach (var definitionClass in attribute.AdditionalPropertyDefinitionClasses)
                {
                    var additionalDefinitions = SchemaHelper.ExtractFieldValues(definitionClass);
                    foreach (var definition in additionalDefinitions)
                    {
                        yield return definition;
                    }
                }
            }
        }

        void RefreshAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnRefreshCompleted(e);
        }

        protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (RefreshCompleted != null)
            {
                RefreshCompleted(this, e);
            }
        }

        /// <summary>
        /// Each explicit IFolder member converts its destination through GetFolderFromIFolder and
        /// forwards to the matching typed overload, so tracking and events match the typed calls.
        /// </summary>
        AsyncOperation IFolder.GetCopyOperation(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            return GetCopyOperation(GetFolderFromIFolder(destination), newName, option, scope);
        }

        AsyncOperation IFolder.GetCopyOperation(IFolder destination, OverwriteOption option, Depth scope)
        {
            return GetCopyOperation(GetFolderFromIFolder(destination), option, scope);
        }

        void IFolder.Copy(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            this.Copy(GetFolderFromIFolder(destination), newName, option, scope);
        }

        void IFolder.Copy(IFolder destination, OverwriteOption option, Depth scope)
        {
            this.Copy(GetFolderFromIFolder(destination), option, scope);
        }

        void IFolder.CopyAsync(IFolder destination, string newName, OverwriteOption option, Depth scope)
        {
            this.CopyAsync(GetFolderFromIFolder(destination), newName, option, scope);
        }

        void IFolder.CopyAsync(IFolder destination, OverwriteOption option, Depth scope)
        {
            this.CopyAsync(GetFolderFromIFolder(destination), option, scope);
        }

        AsyncOperation IFolder.GetMoveOperation(IFolder destination, string newName, OverwriteOption option)
        {
            return GetMoveOperation(GetFolderFromIFolder(destination), newName, option);
        }

        AsyncOperation IFolder.GetMoveOperation(IFolder destination, OverwriteOption option)
        {
            return GetMoveOperation(GetFolderFromIFolder(destination), option);
        }

        void IFolder.Move(IFolder destination, string newName, OverwriteOption option)
        {
            Move(GetFolderFromIFolder(destination), newName, option);
        }

        void IFolder.Move(IFolder destination, OverwriteOption option)
        {
            Move(GetFolderFromIFolder(destination), option);
        }

        void IFolder.MoveAsync(IFolder destination, string newName, OverwriteOption option)
        {
            MoveAsync(GetFolderFromIFolder(destination), newName, option);
        }

        void IFolder.MoveAsync(IFolder destination, OverwriteOption option)
        {
            MoveAsync(GetFolderFromIFolder(destination), option);
        }
    }
}
