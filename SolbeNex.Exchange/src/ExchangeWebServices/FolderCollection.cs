/*
 * Keeps an in-memory list of the child folders of one parent Folder and fills it from an Exchange
 * FindFolder request. Refresh and RefreshAsync both get an AsyncOperation from
 * GetRefreshOperation, which wraps the RefreshInternal iterator together with the shared tracker.
 * The iterator sends the request, yields a wait on the web call's handle, and then replaces the
 * list with new Folder objects parented to the same folder. Indexers, Contains, Count and
 * enumeration all read that list, so they reflect only the last completed refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Exchange.WebServices;

using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	/// <summary>
	/// Represents a collection of folders of type <see cref="Folder"/> on an Exchange server.
	/// </summary>
	public class FolderCollection : IFolderCollection, IEnumerable<Folder>
	{
		/// <summary>
		/// Every refresh operation this collection creates is handed this single tracker.
		/// </summary>
		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
		/// <summary>
		/// Empty until a refresh completes, then cleared and refilled by each refresh.
		/// </summary>
		private readonly List<Folder> _Folders = new List<Folder>();

		/// <summary>
		/// Supplies the connection and Id for the request, and becomes the parent of every Folder
		/// built from the response.
		/// </summary>
		private readonly Folder _Folder;
		private SearchScope _Scope;
		private Expression _Constraints;
		private string _OrderBy;
		private IMailbox _AssociatedMailbox;

		/// <summary>
		/// Nothing is fetched here, so the collection stays empty until a refresh runs.
		/// </summary>
		public FolderCollection(Folder folder)
		{
			_Folder = folder;
		}

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		/// <param name="index">The index of the item.</param>
		/// <returns></returns>
		public Folder this[int index]
		{
			get { return _Folders[index]; }
		}

		/// <summary>
		/// Gets the item with the specified name.
		/// </summary>
		/// <param name="name">The name of the item.</param>
		/// <returns>A <see cref="Folder"/></returns>
		public Folder this[string name]
		{
			get
			{
				// An empty name is rejected the same way as null.
				if (string.IsNullOrEmpty(name)) { throw new ArgumentNullException("name"); }

				// Linear scan that returns the first case-insensitive match, so "inbox" finds
				// "Inbox"; with two such names, the earlier one in server order wins.
				foreach (Folder f in _Folders)
				{
					if (f.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
					{
						return f;
					}
				}

				// Throws instead of returning null, so call Contains first when a miss is
				// expected.
				throw new ArgumentException(string.Format("A folder with the name {0} could not be found.", name), "name");
			}
		}

		/// <summary>
		/// Gets the number of folders that are currently in this collection.
		/// </summary>
		public int Count
		{
			get { return _Folders.Count; }
		}

		/// <summary>
		/// Occurs when an asynchronous refresh operation finishes. (See <see cref="RefreshAsync"/>)
		/// </summary>
		public event AsyncCompletedEventHandler RefreshCompleted;

		/// <summary>
		/// Synchronously retrieves a collection of folders from the Exchange server.
		/// </summary>
		public void Refresh()
		{
			// Runs the iterator on the calling thread and blocks until the request finishes.
			GetRefreshOperation().RunSynchronously();
		}

		/// <summary>
		/// Asynchronously retrives a collection of folders from the Exchange server.
		/// </summary>
		public void RefreshAsync()
		{
			var operation = GetRefreshOperation();
			// Forwards the operation's completion arguments to OnRefreshCompleted.
			operation.Completed += (sender, e) => OnRefreshCompleted(e);
			operation.Run();
		}

		/// <summary>
		/// Raises the <see cref="RefreshCompleted"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			// Copying to a local keeps a handler that unsubscribes after the null check from
			// causing a null reference.
			var handler = RefreshCompleted;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Gets the <see cref="AsyncOperation"/> that needs to be run to refresh this folder.
		/// </summary>
		/// <returns></returns>
		public virtual AsyncOperation GetRefreshOperation()
		{
			// Each call builds a fresh iterator, and its body only runs as the operation
			// enumerates it.
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
		}

		/// <summary>
		/// Provides the logic for refreshing this folder.
		/// </summary>
		/// <returns>The <see cref="IEnumerable{OperationAction}"/> through which the folder is refreshed asynchronously.</returns>
		private IEnumerable<OperationAction> RefreshInternal()
		{
			// The using block spans the yield, so the client stays open across the wait and is
			// disposed when the iterator finishes or is disposed.
			using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(_Folder.Connection))
			{
				#region Send request

				BaseFolderIdType folderId = _Folder.Id;
				FindFolderType request = new FindFolderType()
				{
					ParentFolderIds = new BaseFolderIdType[] { folderId },
					FolderShape = new FolderResponseShapeType() 
									{ 
										BaseShape = DefaultShapeNamesType.AllProperties,
									}
				};

				var ar = client.BeginFindFolder(request, null, null);
				// Control goes back to the operation, which resumes here once the handle signals,
				// so EndFindFolder does not block.
				yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

				var response = client.EndFindFolder(ar);
				// This runs before Clear, so any exception it raises leaves the previous folder
				// list intact.
				WebServiceHelper.EvaluateResponseMessage(response);

				#endregion

				#region Process response

				// Only the first message is read, because the request names a single parent
				// folder.
				var responseMessage = (FindFolderResponseMessageType)response.ResponseMessages.Items[0];

				// Folders from the previous refresh are dropped and replaced by new objects, not
				// updated in place.
				_Folders.Clear();
				foreach (BaseFolderType fType in responseMessage.RootFolder.Folders)
				{
					_Folders.Add(new Folder(fType, _Folder));
				}

				#endregion
			}
		}

		#region IEnumerable<Folder> Members

		/// <summary>
		/// The list's enumerator fails if a refresh changes the list during enumeration.
		/// </summary>
		IEnumerator<Folder> IEnumerable<Folder>.GetEnumerator()
		{
			return _Folders.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// The non-generic enumerator is routed through the generic one, so both share one
			// path.
			return ((IEnumerable<Folder>)this).GetEnumerator();
		}

		#endregion

		#region IFolderCollection Members

		public event EventHandler ContentChanged;
		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
		public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged;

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

		public bool Contains(string name)
		{
			// Uses the same name rules as the string indexer but returns false on a miss instead
			// of throwing.
			if (string.IsNullOrEmpty(name)) { throw new ArgumentNullException("name"); }

			foreach (Folder f in _Folders)
			{
				if (f.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		public SearchScope Scope
		{
			get { return _Scope; }
			set { _Scope = value; }
		}

		public Expression Constraints
		{
			get { return _Constraints; }
			set { _Constraints = value; }
		}

		public string OrderBy
		{
			get { return _OrderBy; }
			set { _OrderBy = value; }
		}

		public IMailbox AssociatedMailbox
		{
			get { return _AssociatedMailbox; }
			set { _AssociatedMailbox = value; }
		}

	    IFolder IFolderCollection.Add(string name, FolderType folderType)
	    {
            return Add(name, folderType);
        }

	    IFolder IFolderCollection.this[int index]
	    {
            get { return this[index]; }
        }

        IFolder IFolderCollection.this[string name]
        {
            get { return this[name]; }
        }

        IEnumerator<IFolder> IEnumerable<IFolder>.GetEnumerator()
        {
            // Enumerates through this collection and widens each Folder to IFolder.
            foreach (Folder folder in this)
            {
                yield return folder;
            }
        }

        public Folder Add(string name, FolderType folderType)
	    {
	        // Builds a Folder from the name and type with this collection's parent folder as its
	        // parent; the list itself is left unchanged.
	        return new Folder(name, folderType, _Folder);
	    }
	    #endregion
	}
}
