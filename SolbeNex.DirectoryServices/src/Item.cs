using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices.Protocols;
using SolbeNex.Data;
using SolbeNex.Threading;
using System.Diagnostics;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Represents an item in the directory.
    /// </summary>
    public class Item
    {
        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

        private readonly bool _IsNew;
        private readonly PropertyCollection _Properties;
        private readonly PropertyDefinitionCollection _PropertiesToLoad;
        private Connection _Connection;
        private string _DistinguishedName; // the distinguished name of the item

        /// <summary>
        /// Common constructor initializing the attributes of the Item class.
        /// </summary>
        private Item()
        {
            this._PropertiesToLoad = new PropertyDefinitionCollection();
            this._Properties = new PropertyCollection();
        }

        /// <summary>
        /// Initializes a new Item instance by specifying the distinguished name of the item.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the item as a string.</param>
        /// <param name="connection">The Connection object to use when commiting (read/save) changes.</param>
        public Item(string distinguishedName, Connection connection)
            : this(distinguishedName, connection, false)
        {
        }

        internal Item(string distinguishedName, SearchResultAttributeCollection attributes, Connection connection)
            : this(distinguishedName, connection)
        {
            foreach (var attr in attributes.Values.Cast<DirectoryAttribute>())
            {
                this.Properties.Add(new RawProperty(attr));
            }
        }

        /// <summary>
        /// Initializes a new Item instance by specifying the distinguished name of the item.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the item as a string.</param>
        /// <param name="connection">The Connection object to use when commiting (read/save) changes.</param>
        /// <param name="isNew">Determines whether this is a new object.</param>
        internal Item(string distinguishedName, Connection connection, bool isNew)
            : this()
        {
            this._DistinguishedName = distinguishedName;
            this._Connection = connection;
            this._IsNew = isNew;
        }

        /// <summary>
        /// Gets a list of propertydefinitions to load.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            [DebuggerStepThrough]
            get { return this._PropertiesToLoad; }
        }

        /// <summary>
        /// Gets or sets the distinguished name of the object.
        /// </summary>
        public string DistinguishedName
        {
            [DebuggerStepThrough]
            get { return this._DistinguishedName; }
            [DebuggerStepThrough]
            set { this._DistinguishedName = value; }
        }

        /// <summary>
        /// Gets or sets the connection used to read and commit changes to the directory.
        /// </summary>
        public Connection Connection
        {
            [DebuggerStepThrough]
            get { return this._Connection; }
            [DebuggerStepThrough]
            set { this._Connection = value; }
        }

        /// <summary>
        /// Gets the collection of properties.
        /// </summary>
        public PropertyCollection Properties
        {
            [DebuggerStepThrough]
            get { return this._Properties; }
        }

        #region Reading and Saving
        /// <summary>
        /// Occurs when refresh is completed.
        /// </summary>
        public event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;

        /// <summary>
        /// Occurs when save is completed.
        /// </summary>
        public event System.ComponentModel.AsyncCompletedEventHandler SaveCompleted;

        /// <summary>
        /// Raises the RefreshCompleted event.
        /// </summary>
        protected virtual void OnRefreshCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (RefreshCompleted != null)
            {
                RefreshCompleted(this, e);
            }
        }

        /// <summary>
        /// Reads all properties of the specified item synchronously.
        /// </summary>
        public void Refresh()
        {
            GetRefreshOperation().RunSynchronously();
        }

        /// <summary>
        /// Reads all properties of the specified item asynchronously.
        /// </summary>
        public void RefreshAsync()
        {
            AsyncOperation op = GetRefreshOperation();
            op.Completed += RefreshCompleted;
            op.Run();
        }

        /// <summary>
        /// Gets an AsyncOperation object used to work with this item asynchronously.
        /// </summary>
        public AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
        }

        /// <summary>
        /// Reads the specified properties into memory.
        /// </summary>
        private IEnumerable<OperationAction> RefreshInternal()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The Connection property has not been initialized");
            }

            // retrieve all attributes and their values
            SearchRequest request = new SearchRequest(this.DistinguishedName, null, SearchScope.Base,
                                        this._PropertiesToLoad.ToStringArray());
            AsyncOperation<DirectoryResponse> operation = this.Connection.GetSendRequestOperation(request);
            yield return new NestedOperation(operation);

            // copy attributes into the Properties property
            ParseResponse((SearchResponse)operation.Result);
        }

        private void ParseResponse(SearchResponse response)
        {
            if (response.Entries.Count == 0)
            {
                StringBuilder msg = new StringBuilder();
                _ = msg.AppendFormat("Incomplete response received from {0}.\r\n", response.MatchedDN);
                _ = msg.AppendFormat("Distinguished Name: {0}\r\n", this._DistinguishedName);
                _ = msg.AppendFormat("Result code: {0}\r\n", response.ResultCode);
                _ = msg.AppendFormat("Error message: {0}\r\n", response.ErrorMessage);

                msg.AppendLine("Referrals:");
                foreach (Uri uri in response.Referral)
                {
                    _ = msg.AppendFormat("\t{0}", uri);
                }

                msg.AppendLine("References:");
                foreach (SearchResultReference reference in response.References)
                {
                    foreach (Uri uri in reference.Reference)
                    {
                        _ = msg.AppendFormat("\t{0}", uri);
                    }
                }

                throw new SearchRequestFailedException(msg.ToString());
            }

            SearchResultEntry firstEntry = response.Entries[0];
            this._DistinguishedName = firstEntry.DistinguishedName;
            this._Properties.Clear();
            foreach (DirectoryAttribute attr in firstEntry.Attributes.Values.Cast<DirectoryAttribute>())
            {
                this._Properties.Add(new RawProperty(attr));
            }
        }

        /// <summary>
        /// Raises the SaveCompleted event.
        /// </summary>
        protected virtual void OnSaveCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (SaveCompleted != null)
            {
                SaveCompleted(this, e);
            }
        }

        /// <summary>
        /// Save any changes made synchronously.
        /// </summary>
        /// <param name="lazyCommit">Determines whether to use LazyCommit.</param>
        /// <remarks>The LazyCommit is created for applications, which modify data but are not interested in waiting
        /// until the modifications have been committed to disk, they store it in memory and then commit it to disk.</remarks>
        public void Save(bool lazyCommit)
        {
            GetSaveOperation(lazyCommit).RunSynchronously();
        }

        /// <summary>
        /// Save any changes made asynchronously.
        /// </summary>
        /// <param name="lazyCommit">Determines whether to use LazyCommit.</param>
        /// <remarks>The LazyCommit is created for applications, which modify data but are not interested in waiting
        /// until the modifications have been committed to disk, they store it in memory and then commit it to disk.</remarks>
        public void SaveAsync(bool lazyCommit)
        {
            AsyncOperation op = GetSaveOperation(lazyCommit);
            op.Completed += this.SaveCompleted;
            op.Run();
        }

        /// <summary>
        /// Gets an AsyncOperation object that can be used to save any changes made asynchronously.
        /// </summary>
        /// <param name="lazyCommit">Determines whether to use LazyCommit.</param>
        /// <remarks>The LazyCommit is created for applications, which modify data but are not interested in waiting
        /// until the modifications have been committed to disk, they store it in memory and then commit it to disk.</remarks>
        public AsyncOperation GetSaveOperation(bool lazyCommit)
        {
            return new AsyncOperation("Save", SaveInternal(lazyCommit), _OperationTracker);
        }

        /// <summary>
        /// Save any modified properties to disk.
        /// </summary>
        /// <param name="lazyCommit">Determines whether to use LazyCommit.</param>
        /// <remarks>The LazyCommit is created for applications, which modify data but are not interested in waiting
        /// until the modifications have been committed to disk, they store it in memory and then commit it to disk.</remarks>
        private IEnumerable<OperationAction> SaveInternal(bool lazyCommit)
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The Connection property has not been initialized");
            }

            ModifyRequest modifyRequest =
                new ModifyRequest(DistinguishedName, Array.Empty<DirectoryAttributeModification>());

            foreach (Property property in this._Properties)
            {
                if (property.HasChanged)
                {
                    if (((IPropertyDefinition)property).IsMultivalued)
                    {
                        modifyRequest.Modifications.Add(PropertyEncoder.GetMultivaluedPropertyModification(property));
                    }
                    else
                    {
                        modifyRequest.Modifications.Add(PropertyEncoder.GetPropertyModification(property));
                    }
                }
            }

            if (lazyCommit)
            {
                modifyRequest.Controls.Add(new LazyCommitControl { IsCritical = false });
            }

            if (modifyRequest.Modifications.Count == 0)
            {
                yield break;
            }

            AsyncOperation<DirectoryResponse> o = this.Connection.GetSendRequestOperation(modifyRequest);
            yield return new NestedOperation(o);
        }

        #endregion
    }

}
