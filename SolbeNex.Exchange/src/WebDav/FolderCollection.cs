/*
 * Keeps the subfolders of one parent Folder in a list and serves them by position, by name and by
 * enumeration. The name indexer resolves the name to a child URL under the parent's address and
 * matches by URL, while Contains compares Name case-insensitively. Setting AssociatedMailbox
 * passes the mailbox on to every folder currently in the list. Scope, Constraints and OrderBy
 * forward to _SimpleSearcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeNex.Threading;
using SolbeNex.Exchange.WebDav;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Expressions;
using SolbeNex.Data;

namespace SolbeNex.Exchange.WebDav
{
	/// The FolderCollection component provides a list of subfolders.
	/// Use the FolderCollection component to look up
    /// the subfolders of a given Folder item.
    /// Use the GetRefreshOperation method to initialize the folder list.
	///  Retrieving the folders
	///  FolderCollection folders = rootFolder.Folders;
	///  folders.Refresh();
	public partial class FolderCollection: IFolderCollection, IEnumerable<IFolder>
	{
		internal FolderCollection(Folder folder)
		{
			if (folder == null) 
			{
				throw new ArgumentNullException("folder");
			}
			
			// The parent is stored before Initialize is called, and name lookups later build child
			// URLs from its Address.
			_Folder = folder;
			
			Initialize();
		}
	
		private readonly Folder _Folder;
		private Mailbox _AssociatedMailbox;
		private readonly List<Folder> _Folders = new List<Folder>();

		internal Mailbox AssociatedMailbox
		{
			get
			{
				return _AssociatedMailbox;
			}
			set
			{
				_AssociatedMailbox = value;
				// Only folders already in the list get the mailbox here. Folders added afterwards
				// are not touched by this setter.
				foreach (Folder folder in _Folders)
				{
					folder.AssociatedMailbox = value;
				}
			}
		}

        /// The number of folders in the collection.
        public int Count
        {
            get	
            { 
                return _Folders.Count;
            }
        }
        			
		#region IFolderCollection Members
					
		IFolder IFolderCollection.this[int index]
		{
			get 
			{ 
				return this[index];
			}
		}

		IFolder IFolderCollection.this[string name]
		{
			get 
			{ 
				return this[name];
			}
		}
			
		#endregion
		
		/// The folder with the given index.
		public Folder this[int index]
		{
			get	
			{ 
				// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the List
				// indexer.
				return _Folders[index];
			}
		}
		
		/// The folder with the given name.
		public Folder this[string name]
		{
			get	
			{ 
		        // An empty name also throws ArgumentNullException, not ArgumentException.
		        if(string.IsNullOrEmpty(name))
		        {
		           	throw new ArgumentNullException("name");
		        }
		        
				// The name becomes a full URL under the parent, so folders are matched by Address
				// through CompareUrls rather than by Name.
				Uri address = HttpPathUtility.GetUrlForRelativeName(_Folder.Address, name);
				
				Folder folder = _Folders.Find(
				        delegate(Folder candidate)
				        {
				        	return (HttpPathUtility.CompareUrls(candidate.Address, address));
				        });
				
				if (folder == null)
				{
					// A missing folder throws here, whereas Contains returns false.
					throw new ArgumentException(string.Format("A folder with the name {0} could not be found.", name), "name");
				}
				
				return folder; 
			}
		}
		
		public bool Contains(string name)
		{
		    if(string.IsNullOrEmpty(name))
		    {
		       	throw new ArgumentNullException("name");
		    }
		    
		    foreach(Folder folder in _Folders)
		    {
		        // Compares Name ordinally and ignoring case, without building a URL the way the
		        // name indexer does.
		        if (folder.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
		        {
		            return true;
		        }
		    }
		    return false;
		}
		
		#region IFolderCollection Members

		IFolder IFolderCollection.Add(string name, FolderType folderType)
		{
			return Add(name, folderType);
		}

		#endregion
		
		
		public SearchScope Scope
		{
			get { return _SimpleSearcher.Scope; }
			set { _SimpleSearcher.Scope = value; }
		}

		public Expression Constraints
		{
			get { return _SimpleSearcher.Constraints; }
			set { _SimpleSearcher.Constraints = value; }
		}

		public string OrderBy
		{
			get { return _SimpleSearcher.OrderBy; }
			set { _SimpleSearcher.OrderBy = value; }
		}
		
		#region IEnumerable<IFolder> Members

		IEnumerator<IFolder> IEnumerable<IFolder>.GetEnumerator()
		{
			// Yields each Folder typed as IFolder. The public GetEnumerator hands back the list's
			// own enumerator instead.
			foreach(Folder folder in _Folders)
			{
				yield return folder;
			}
		}
		#endregion
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _Folders.GetEnumerator();
		}

		#endregion
	}
}
