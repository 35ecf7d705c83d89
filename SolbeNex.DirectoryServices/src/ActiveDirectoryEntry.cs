using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SolbeNex.Data;
using SolbeNex.DirectoryServices.Properties;
using SolbeNex.Threading;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Represents an Active Directory object on top of the <see cref="Item"/> that holds its attributes.
    /// </summary>
    /// <remarks>
    /// An entry loads the attributes of its <see cref="PropertiesToLoad"/>, which the derived classes
    /// fill with the attributes they read (see <see cref="AddRequiredFields"/>); the list is handed on
    /// to the base item whenever the base item is set and before every refresh.
    /// </remarks>
    public abstract class ActiveDirectoryEntry
    {
        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        private readonly PropertyDefinitionCollection _PropertiesToLoad = new PropertyDefinitionCollection();
        private Item _BaseItem;

        /// <summary>
        /// Initializes a new entry that is bound to its base item later.
        /// </summary>
        protected ActiveDirectoryEntry()
        {
        }

        /// <summary>
        /// Initializes a new entry for the object with the specified objectGUID.
        /// </summary>
        /// <param name="objectId">The objectGUID of the object.</param>
        /// <param name="connection">The connection to the directory.</param>
        protected ActiveDirectoryEntry(Guid objectId, Connection connection)
            : this(new Item(string.Format("<GUID={0}>", objectId), connection))
        {
        }

        /// <summary>
        /// Initializes a new entry on top of the specified item.
        /// </summary>
        /// <param name="baseItem">The item holding the attributes of the object.</param>
        protected ActiveDirectoryEntry(Item baseItem)
        {
            this._BaseItem = baseItem;
        }

        /// <summary>
        /// Occurs when an asynchronous refresh has completed.
        /// </summary>
        public event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;

        /// <summary>
        /// Gets the list of attributes to load.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            [DebuggerStepThrough]
            get { return this._PropertiesToLoad; }
        }

        /// <summary>
        /// Gets the item holding the attributes of the object; null until the object is resolved.
        /// </summary>
        public Item BaseItem
        {
            [DebuggerStepThrough]
            get { return this._BaseItem; }
            protected set
            {
                this._BaseItem = value;
                this.ApplyPropertiesToLoad();
            }
        }

        /// <summary>
        /// Gets the attributes of the object.
        /// </summary>
        /// <exception cref="InvalidOperationException">The entry is not bound to its base item yet.</exception>
        public PropertyCollection Properties
        {
            get { return this.GetBoundItem().Properties; }
        }

        /// <summary>
        /// Gets the distinguished name of the object.
        /// </summary>
        public string DistinguishedName
        {
            get { return this.GetBoundItem().DistinguishedName; }
        }

        /// <summary>
        /// Gets or sets the display name of the object.
        /// </summary>
        public string DisplayName
        {
            get { return this.Properties.GetPropertyValue(Constants.Common.DisplayName); }
            set { this.Properties.SetPropertyValue(Constants.Common.DisplayName, value); }
        }

        /// <summary>
        /// Gets the object classes of the object; empty when they were not loaded.
        /// </summary>
        public IList<string> ObjectClass
        {
            get { return this.Properties.GetMultiValuedPropertyValue(Constants.Common.ObjectClass) ?? Array.Empty<string>(); }
        }

        /// <summary>
        /// Gets the tracker of the operations of this entry.
        /// </summary>
        protected AsyncOperationTracker OperationTracker
        {
            [DebuggerStepThrough]
            get { return this._OperationTracker; }
        }

        /// <summary>
        /// Gets an operation that resolves the object, if necessary, and loads its attributes.
        /// </summary>
        public abstract AsyncOperation GetRefreshOperation();

        /// <summary>
        /// Loads the attributes of the object and waits at most the specified time.
        /// </summary>
        /// <param name="timeout">The time to wait for the refresh.</param>
        /// <exception cref="TimeoutException">The refresh did not complete in time.</exception>
        public void Refresh(TimeSpan timeout)
        {
            Task refresh = Task.Run(new Action(this.GetRefreshOperation().RunSynchronously));
            if (!((IAsyncResult)refresh).AsyncWaitHandle.WaitOne(timeout))
            {
                throw new TimeoutException("The refresh did not complete within " + timeout + ".");
            }
            refresh.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Loads the attributes of the object asynchronously; <see cref="RefreshCompleted"/> is raised when done.
        /// </summary>
        public void RefreshAsync()
        {
            AsyncOperation operation = this.GetRefreshOperation();
            operation.Completed += delegate(object sender, System.ComponentModel.AsyncCompletedEventArgs e) { this.OnRefreshCompleted(e); };
            operation.Run();
        }

        /// <summary>
        /// Raises the <see cref="RefreshCompleted"/> event.
        /// </summary>
        protected virtual void OnRefreshCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            this.RefreshCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Adds the attributes of the specified schema mapping to the attributes to load.
        /// </summary>
        protected void AddRequiredFields(SchemaMapping schema)
        {
            foreach (IPropertyDefinition definition in schema.Properties)
            {
                if (!this._PropertiesToLoad.Contains(definition))
                {
                    this._PropertiesToLoad.Add(definition);
                }
            }
        }

        /// <summary>
        /// Called before the object is refreshed: hands the attributes to load on to the base item.
        /// </summary>
        protected virtual void PreRefresh()
        {
            this.ApplyPropertiesToLoad();
        }

        /// <summary>
        /// Called after the attributes of the object have been loaded.
        /// </summary>
        protected virtual void PostRefresh()
        {
        }

        private void ApplyPropertiesToLoad()
        {
            if (this._BaseItem == null)
            {
                return;
            }
            foreach (IPropertyDefinition definition in this._PropertiesToLoad)
            {
                if (!this._BaseItem.PropertiesToLoad.Contains(definition))
                {
                    this._BaseItem.PropertiesToLoad.Add(definition);
                }
            }
        }

        private Item GetBoundItem()
        {
            if (this._BaseItem == null)
            {
                throw new InvalidOperationException(Resources.NotInitializedException_NotBoundToBaseItem);
            }
            return this._BaseItem;
        }
    }
}
