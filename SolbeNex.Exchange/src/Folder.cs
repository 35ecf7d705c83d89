using System;
using System.ComponentModel;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a folder, which is usually stored in a mailbox.
	/// </summary>
    public class Folder
    {
        #region Fields
        /// <summary>
        /// The implementation holds all platform-specific methods required to communicate with the exchange server.
        /// </summary>
        EntityInterfaces.IFolder _Implementation;

        /// <summary>
        /// The folder's items are also associated with the current connection.
        /// Therefore, we will keep this connection object, so we can create additional entities later on.
        /// </summary>
        readonly Connection _Connection;

        /// <summary>
        /// Keeps a wrapper object for the folder's Items collection.
        /// </summary>
        ItemCollection _Items;

        /// <summary>
        /// Keeps a wrapper object for the folder's Folders collection.
        /// </summary>
        FolderCollection _Folders;

        /// <summary>
        /// Text uniquely identifying this folder.
        /// </summary>
        readonly string _Id;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the platform-specific object that implements communication with the exchange server.
        /// </summary>
        /// <remarks>
        /// If the implementation instance is not already available, it will be created.
        /// </remarks>
        public EntityInterfaces.IFolder Implementation
        {
            get
            {
                if (_Implementation == null)
                {
                    InitializeImplementation();
                }
                return _Implementation;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates and sets the platform-specific object that implements communication with the exchange server.
        /// </summary>
        protected void InitializeImplementation()
        {
            SetImplementation(CreateImplementation(_Id, _Connection));
        }

		/// <summary>
		/// Gets or sets the mailbox associated with the folder.
		/// </summary>
        public Mailbox AssociatedMailbox
        {
            get { return (Mailbox)EntityProvider.GetWrapperForImplementation(Implementation.AssociatedMailbox); }
            set { Implementation.AssociatedMailbox = value != null ? value.Implementation : null; }
        }

        /// <summary>
        /// Enables server-side notifications.
        /// </summary>
        public void EnableServersideNotifications()
        {
            Implementation.EnableServersideNotifications();
        }

        /// <summary>
        /// Enables server-side notification asynchronously.
        /// </summary>
        public void EnableServersideNotificationsAsync()
        {
            Implementation.EnableServersideNotificationsAsync();
        }

		/// <summary>
		/// Gets the folder message size.
		/// </summary>
		public long? FolderMessageSize
		{
			get { return Implementation.FolderMessageSize; }
		}

		/// <summary>
		/// Gets the number of unread items.
		/// </summary>
		public long? UnreadItems
		{
			get { return Implementation.UnreadItems; }
		}

        /// <summary>
        /// Gets an asynchronous operation that enables server-side notifications.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return Implementation.GetEnableServersideNotificationsOperation();
        }

        /// <summary>
        /// Occurs when an asynchronous enabling of server-based notifications completes.
        /// </summary>
        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted
        {
            add { Implementation.EnableServersideNotificationsCompleted += value; }
            remove { Implementation.EnableServersideNotificationsCompleted -= value; }
        }
        #endregion

        /// <summary>
        /// Occurs when some property values are changed.
        /// </summary>
        public event EventHandler PropertiesChanged
        {
            add { Implementation.PropertiesChanged += value; }
            remove { Implementation.PropertiesChanged -= value; }
        }

        /// <summary>
        /// Initializes a new folder object for the folder with the specified id.
        /// </summary>
        /// <param name="id">Exchange protocol-specific id of the folder.</param>
        /// <param name="connection">The connection to use.</param>
        public Folder(string id, Connection connection)
        {
            _Connection = connection;
            _Id = id;
        }

        /// <summary>
        /// Gets or sets the folder's exchange protocol-specific class.
        /// The FolderClass property takes precedence over the FolderType property.
        /// </summary>
        public string FolderClass
        {
            get { return Implementation.FolderClass; }
            set { Implementation.FolderClass = value; }
        }

        /// <summary>
        /// Sets the IFolder object that holds the platform-specific implementation for exchange server communication.
        /// </summary>
        /// <param name="implementation">IFolder object</param>
        protected virtual void SetImplementation(EntityInterfaces.IFolder implementation)
        {
            _Implementation = implementation;

            _Items = new ItemCollection(implementation.Items);
            _Folders = new FolderCollection(implementation.Folders);
        }

        /// <summary>
        /// Returns a new IFolder object that holds the platform-specific implementation for exchange server communication.
        /// </summary>
        /// <param name="id">the folder's id used for the new IFolder object</param>
        /// <param name="connection">a valid connection object that is used for the new IFolder object</param>
        /// <returns>A new IFolder object.</returns>
        protected virtual EntityInterfaces.IFolder CreateImplementation(string id, Connection connection)
        {
            return EntityProvider.GetEntityImplementation<EntityInterfaces.IFolder>(id, connection);
        }

        /// <summary>
        /// Initializes a new instance of the folder class using an existing implementation.
        /// </summary>
        /// <param name="implementation">IFolder object</param>
        public Folder(EntityInterfaces.IFolder implementation)
        {
            _Implementation = implementation;
            _Connection = implementation.Connection;

            _Items = new ItemCollection(implementation.Items);
            _Folders = new FolderCollection(implementation.Folders);
        }

        /// <summary>
        /// Gets or sets the folder type.
        /// </summary>
        public FolderType FolderType
        {
            get { return Implementation.FolderType; }
            set { Implementation.FolderType = value; }
        }

        /// <summary>
        /// Gets an access control list object with default values for the current folder.
        /// </summary>
        /// <returns>FolderSecurity object</returns>
        public FolderSecurity GetSecurity()
        {
            return Implementation.GetSecurity();
        }

        /// <summary>
        /// Sets an access control list for the current resource.
        /// </summary>
        /// <param name="security">The access control list object that contains the access control security to be applied to the current resource.</param>
        public void SetSecurity(FolderSecurity security)
        {
            Implementation.SetSecurity(security);
        }

		/// <summary>
		/// Gets the display name of the folder.
		/// </summary>
        public string Name
        {
            get { return Implementation.Name; }
        }

        /// <summary>
        /// Gets an asynchronous operation that saves the properties of the folder.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetSaveOperation()
        {
            return Implementation.GetSaveOperation();
        }

		/// <summary>
		/// Saves the properties of the current folder.
		/// </summary>
		public void Save()
        {
            Implementation.Save();
        }

		/// <summary>
		/// Saves the properties of the current folder asynchronously.
		/// </summary>
		public void SaveAsync()
        {
            Implementation.SaveAsync();
        }

        /// <summary>
        /// Gets an asynchronous operation that refreshes the properties of the folder.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetRefreshOperation()
        {
            return Implementation.GetRefreshOperation();
        }

        /// <summary>
        /// Gets an asynchronous operation that deletes the folder.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetDeleteOperation()
        {
            return Implementation.GetDeleteOperation();
        }

		/// <summary>
		/// Deletes the current folder.
		/// </summary>
		public void Delete()
        {
            Implementation.Delete();
        }

        /// <summary>
        /// Deletes the current folder asynchronously.
        /// </summary>
        public void DeleteAsync()
        {
            Implementation.DeleteAsync();
        }

        /// <summary>
        /// Refreshes the current folder.
        /// </summary>
        public void Refresh()
        {
            Implementation.Refresh();
        }

        /// <summary>
        /// Refreshes the current folder asynchronously.
        /// </summary>
        public void RefreshAsync()
        {
            Implementation.RefreshAsync();
        }

        /// <summary>
        /// Gets an asynchronous operation that copies the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetCopyOperation(Folder destination, string newName, OverwriteOption option, Depth scope)
        {
            return Implementation.GetCopyOperation(destination.Implementation, newName, option, scope);
        }

        /// <summary>
        /// Gets an asynchronous operation that copies the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetCopyOperation(Folder destination, OverwriteOption option, Depth scope)
        {
            return Implementation.GetCopyOperation(destination.Implementation, option, scope);
        }

        /// <summary>
        /// Copies the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        public void Copy(Folder destination, string newName, OverwriteOption option, Depth scope)
        {
            Implementation.Copy(destination.Implementation, newName, option, scope);
        }

        /// <summary>
        /// Copies the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        public void Copy(Folder destination, OverwriteOption option, Depth scope)
        {
            Implementation.Copy(destination.Implementation, option, scope);
        }

        /// <summary>
        /// Copies the current folder and its content to a specified destination asynchronously.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        public void CopyAsync(Folder destination, string newName, OverwriteOption option, Depth scope)
        {
            Implementation.CopyAsync(destination.Implementation, newName, option, scope);
        }

        /// <summary>
        /// Copies the current folder and its content to a specified destination asynchronously.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <param name="scope">Only the specified folder or all subfolders as well</param>
        public void CopyAsync(Folder destination, OverwriteOption option, Depth scope)
        {
            Implementation.CopyAsync(destination.Implementation, option, scope);
        }

        /// <summary>
        /// Gets an asynchronous operation that moves the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetMoveOperation(Folder destination, string newName, OverwriteOption option)
        {
            return Implementation.GetMoveOperation(destination.Implementation, newName, option);
        }

        /// <summary>
        /// Gets an asynchronous operation that moves the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetMoveOperation(Folder destination, OverwriteOption option)
        {
            return Implementation.GetMoveOperation(destination.Implementation, option);
        }

        /// <summary>
        /// Moves the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        public void Move(Folder destination, string newName, OverwriteOption option)
        {
            Implementation.Move(destination.Implementation, newName, option);
        }

        /// <summary>
        /// Moves the current folder and its content to a specified destination.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        public void Move(Folder destination, OverwriteOption option)
        {
            Implementation.Move(destination.Implementation, option);
        }

        /// <summary>
        /// Moves the current folder and its content to a specified destination asynchronously.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="newName">Name of the new folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        public void MoveAsync(Folder destination, string newName, OverwriteOption option)
        {
            Implementation.MoveAsync(destination.Implementation, newName, option);
        }

        /// <summary>
        /// Moves the current folder and its content to a specified destination asynchronously.
        /// </summary>
        /// <param name="destination">Destination folder</param>
        /// <param name="option">Whether to overwrite existing folders</param>
        public void MoveAsync(Folder destination, OverwriteOption option)
        {
            Implementation.MoveAsync(destination.Implementation, option);
        }

        /// <summary>
        /// Gets an asynchronous operation that renames the folder.
        /// </summary>
        /// <param name="newName">The new name of the current folder</param>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetRenameOperation(string newName)
        {
            return Implementation.GetRenameOperation(newName);
        }

        /// <summary>
        /// Renames the current folder.
        /// </summary>
        /// <param name="newName">The new name of the current folder</param>
        public void Rename(string newName)
        {
            Implementation.Rename(newName);
        }

        /// <summary>
        /// Renames the current folder asynchronously.
        /// </summary>
        /// <param name="newName">The new name of the current folder</param>
        public void RenameAsync(string newName)
        {
            Implementation.RenameAsync(newName);
        }

        /// <summary>
        /// Gets an asynchronously operation that resets the folder's permissions to those of the parent folder.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetResetSecurityDescriptorOperation()
        {
            return Implementation.GetResetSecurityDescriptorOperation();
        }

        /// <summary>
        /// Resets the folder's permissions to those of the parent folder.
        /// </summary>
        public void ResetSecurityDescriptor()
        {
            Implementation.ResetSecurityDescriptor();
        }

        /// <summary>
        /// Resets asynchronously the folder's permissions to those of the parent folder.
        /// </summary>
        public void ResetSecurityDescriptorAsync()
        {
            Implementation.ResetSecurityDescriptorAsync();
        }

        /// <summary>
        /// Gets the folder's items collection.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                if (_Items == null)
                {
                    InitializeImplementation();
                }
                return _Items;
            }
        }

		/// <summary>
		/// Gets the folder's subfolders collection.
		/// </summary>
        public FolderCollection Folders
        {
            get
            {
                if (_Folders == null)
                {
                    InitializeImplementation();
                }
                return _Folders;
            }
        }

        /// <summary>
        /// Gets a list of properties that will be initialized during LDAP-based operations.
        /// </summary>
        /// <remarks>
        /// Refer to [MS-OXCFOLD] for further details about Exchange object's properties.
        /// </remarks>
        /// <example>
        /// For example, if you are interested in retrieving the default message class of the folder during calls to Find, you would use:
        /// <code lang="C#">
        /// folderCollection.PropertiesToLoad.Add("PidTagDefaultMessageClass");
        /// </code>
        /// </example>
        public System.Collections.Generic.IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad
        {
            get { return Implementation.PropertiesToLoad; }
        }

        /// <summary>
        /// Gets access to all properties provided by an LDAP-based object.
        /// </summary>
        public SolbeNex.Data.PropertyCollection Properties
        {
            get { return Implementation.Properties; }
        }

        /// <summary>
        /// Gets the unique identifier associated with a folder.
        /// A folder IS assigned an identifier when it is created.
        /// </summary>
        public string Id
        {
            get { return Implementation.Id; }
        }

        /// <summary>
        /// Gets the connection object that is assigned to this folder.
        /// </summary>
        /// <remarks>
        /// This connection will be used for all operations requiring server access.
        /// </remarks>
        public Connection Connection
        {
            get { return Implementation.Connection; }
        }

        /// <summary>
        /// Occurs when an asynchronous refresh operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
        {
            add { Implementation.RefreshCompleted += value; }
            remove { Implementation.RefreshCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous save operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler SaveCompleted
        {
            add { Implementation.SaveCompleted += value; }
            remove { Implementation.SaveCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous delete operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler DeleteCompleted
        {
            add { Implementation.DeleteCompleted += value; }
            remove { Implementation.DeleteCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous copy operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler CopyCompleted
        {
            add { Implementation.CopyCompleted += value; }
            remove { Implementation.CopyCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous move operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler MoveCompleted
        {
            add { Implementation.MoveCompleted += value; }
            remove { Implementation.MoveCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous rename operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler RenameCompleted
        {
            add { Implementation.RenameCompleted += value; }
            remove { Implementation.RenameCompleted -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous reset security descriptor operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted
        {
            add { Implementation.ResetSecurityDescriptorCompleted += value; }
            remove { Implementation.ResetSecurityDescriptorCompleted -= value; }
        }
    }

	/// <summary>
	/// Represents a collection of <see cref="Folder"/> objects.
	/// </summary>
    public sealed class FolderCollection : System.Collections.Generic.IEnumerable<Folder>
    {
        private readonly EntityInterfaces.IFolderCollection _Implementation;

        /// <summary>
        /// Initializes a new instance of the folder collection class with the specified implementation pointer.
        /// </summary>
        public FolderCollection(EntityInterfaces.IFolderCollection implementation)
        {
            _Implementation = implementation;
        }

        /// <summary>
        /// Gets the folder at the specified index location in the collection. 
        /// </summary>
        public Folder this[int index]
        {
            get { return new Folder(_Implementation[index]); }
        }

        /// <summary>
        /// Enables server-side notifications.
        /// </summary>
        public void EnableServersideNotifications()
        {
            _Implementation.EnableServersideNotifications();
        }

        /// <summary>
        /// Enables server-side notification asynchronously.
        /// </summary>
        public void EnableServersideNotificationsAsync()
        {
            _Implementation.EnableServersideNotificationsAsync();
        }

        /// <summary>
        /// Gets an asynchronous operation that enables server-side notifications.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetEnableServersideNotificationsOperation()
        {
            return _Implementation.GetEnableServersideNotificationsOperation();
        }

        /// <summary>
        /// Occurs when items are added or removed from the collection, or when any item in the collection is updated.
        /// </summary>
        public event EventHandler ContentChanged
        {
            add { _Implementation.ContentChanged += value; }
            remove { _Implementation.ContentChanged -= value; }
        }

        /// <summary>
        /// Occurs when an asynchronous enabling of server-based notifications completes.
        /// </summary>
        public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted
        {
            add { _Implementation.EnableServersideNotificationsCompleted += value; }
            remove { _Implementation.EnableServersideNotificationsCompleted -= value; }
        }

        /// <summary>
        /// Gets the folder with the specified name. 
        /// </summary>
        public Folder this[string name]
        {
            get { return new Folder(_Implementation[name]); }
        }

        /// <summary>
        ///  Loads and refreshes the contents of the collection from its source.
        /// </summary>
        public void Refresh()
        {
            _Implementation.Refresh();
        }

        /// <summary>
        /// Loads and refreshes the contents of the collection from its source.
        /// </summary>
        public void RefreshAsync()
        {
            _Implementation.RefreshAsync();
        }

        /// <summary>
        /// Gets an asynchronous operation that loads and refreshes the contents of the collection from its source.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetRefreshOperation()
        {
            return _Implementation.GetRefreshOperation();
        }

        /// <summary>
        /// Adds a new item to the folder collection.
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="folderType">Type of the folder to create</param>
        /// <returns>New folder instance for the new folder</returns>
        public Folder Add(string name, FolderType folderType)
        {
            return new Folder(_Implementation.Add(name, folderType));
        }

        /// <summary>
        /// Gets the number of folders in the folder collection.
        /// </summary>
        public int Count
        {
            get { return _Implementation.Count; }
        }

        /// <summary>
        /// Gets or sets the scope (i.e. is limited to the current folder or should go deeper)
        /// </summary>
        public SearchScope Scope
        {
            get { return _Implementation.Scope; }
            set { _Implementation.Scope = value; }
        }

        /// <summary>
        /// Determines whether a specified folder is in the folder collection.
        /// </summary>
        /// <param name="name">Name of the folder to look for</param>
        /// <returns>True if the folder exists, otherwise false</returns>
        public bool Contains(string name)
        {
            return _Implementation.Contains(name);
        }

        /// <summary>
        /// Gets or sets an expression to limit the results for the collection of items returned from Find operations.
        /// </summary>
        public SolbeNex.Expressions.Expression Constraints
        {
            get { return _Implementation.Constraints; }
            set { _Implementation.Constraints = value; }
        }

        /// <summary>
        /// Gets or sets the sort order of the collection of items returned by a Find operation.
        /// </summary>
        public string OrderBy
        {
            get { return _Implementation.OrderBy; }
            set { _Implementation.OrderBy = value; }
        }

        /// <summary>
        /// Occurs when an asynchronous refresh operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
        {
            add { _Implementation.RefreshCompleted += value; }
            remove { _Implementation.RefreshCompleted -= value; }
        }

        /// <summary>
        /// Raised during the execution of the Refresh method.
        /// </summary>
        public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged
        {
            add { _Implementation.RefreshProgressChanged += value; }
            remove { _Implementation.RefreshProgressChanged -= value; }
        }

        /// <summary>
        /// Exposes an enumerator that will iterate through the collection.
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerator<Folder> GetEnumerator()
        {
            foreach (EntityInterfaces.IFolder folder in _Implementation)
            {
                yield return new Folder(folder);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
