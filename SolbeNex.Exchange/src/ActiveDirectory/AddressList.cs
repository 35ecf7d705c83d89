/*
 * Wraps one directory address list and loads its members through a stepwise asynchronous
 * operation. FindMembers runs that operation to completion on the calling thread, and
 * FindMembersAsync runs it with the FindMembersCompleted handlers attached; both get it from
 * GetFindMembersOperation. The FindInternal iterator searches for users and contacts whose
 * show-in-address-book attribute matches the list's distinguished name, wraps each hit and stores
 * the result. In FindPage mode it keeps the resolver's search token, so the next call carries on
 * from it instead of starting a new search. Members throws until a search has finished.
 */
using System.Collections.Generic;
using System.ComponentModel;

using SolbeNex.Exchange.Properties;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using SolbeNex.DirectoryServices;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ActiveDirectory
{
	using SearchMode = SolbeNex.DirectoryServices.SearchMode;

	#region Address List
	public class AddressList : IAddressList
	{
		private readonly string _Name;
		public string Name
		{
			get
			{
				return _Name;
			}
		}

		private readonly string _DistinguishedName;

		private IList<IAddressListEntry> _Members;

		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

		private readonly Connection _Connection;

		#region FindMembersAsync
		public event AsyncCompletedEventHandler FindMembersCompleted;

		#endregion

		internal AddressList(string name, string distinguishedName, Connection connection)
		{
			_Name = name;
			_DistinguishedName = distinguishedName;
			_Connection = connection;
		}

		/// <summary>
		/// Throws NotInitializedException until FindInternal has run to its end at least once,
		/// because _Members stays null before that.
		/// </summary>
		public IList<IAddressListEntry> Members
		{
			get
			{
				if (_Members == null)
				{
					throw new NotInitializedException(Resources.InstanceNotInitializedException);
				}

				return _Members;
			}
		}

		#region Overloaded Find Members
		public void FindMembers()
		{
			GetFindMembersOperation().RunSynchronously();
		}

		public void FindMembersAsync()
		{
			AsyncOperation operation = GetFindMembersOperation();
			// Only the handlers subscribed at this moment are attached; handlers added to the
			// event later do not see this run.
			operation.Completed += FindMembersCompleted;
			operation.Run();
		}

		protected virtual void OnFindMembersCompleted(AsyncCompletedEventArgs e)
		{
			if (FindMembersCompleted != null)
			{
				FindMembersCompleted(this, e);
			}
		}

		public AsyncOperation GetFindMembersOperation()
		{
			// FindInternal is an iterator, so nothing is searched here; its body runs only as the
			// returned operation steps through it, and each call builds a fresh iterator.
			return new AsyncOperation("FindMember", FindInternal(), _OperationTracker, false, null);
		}
		#endregion

		private SearchMode _SearchMode;
		public SearchMode SearchMode
		{
			get
			{
				return _SearchMode;
			}
			set
			{
				_SearchMode = value;
			}
		}

		private SearchToken _SearchToken;

		private IEnumerable<OperationAction> FindInternal()
		{
			PrincipalResolver resolver;
			// A stored token in FindPage mode builds the resolver from that token, so none of the
			// filter or property settings below are applied again.
			if (_SearchMode == SearchMode.FindPage && _SearchToken != null)
			{
				resolver = new PrincipalResolver(_SearchToken, _Connection.ActiveDirectoryConnection);
			}
			else
			{
				resolver = new PrincipalResolver("", _Connection.ActiveDirectoryConnection);
				// With a distinguished name such as "CN=Staff,CN=Lists", the filter reads
				// "<attribute name>=CN=Staff,CN=Lists".
				resolver.Filter = string.Format("{0}={1}",
					WellknownProperties.User.ShowInAddressBook.Name, _DistinguishedName);
				resolver.FilterType = FilterType.SimpleLdapFilter;
				resolver.ResolveTypes = ResolveTypes.Contacts | ResolveTypes.User;
				resolver.PropertiesToLoad.Add(WellknownProperties.User.HomeMDB);
				resolver.PropertiesToLoad.Add(WellknownProperties.User.ProxyAddresses);
				resolver.PropertiesToLoad.Add(Constants.Common.DisplayName);
				resolver.PropertiesToLoad.Add(WellknownProperties.User.LegacyExchangeDN);
				resolver.SearchMode = this.SearchMode;
			}

			AsyncOperation findOperation = resolver.GetFindOperation();
			// The outer operation waits on the nested find, so the lines below run only after the
			// search has completed.
			yield return new NestedOperation(findOperation);
			// Other modes leave any earlier token in place.
			if(this.SearchMode == SearchMode.FindPage)
			{
				_SearchToken = resolver.SearchToken;
			}

			List<IAddressListEntry> result = new List<IAddressListEntry>();
			// Principals that are neither users nor contacts are skipped.
			foreach (SolbeNex.DirectoryServices.ActiveDirectoryPrincipal item in resolver.SearchResult)
			{
				if (item is ActiveDirectoryUser)
				{
					result.Add(new SolbeNex.Exchange.User(new User((ActiveDirectoryUser)item, _Connection)));
				}
				else if (item is ActiveDirectoryContact)
				{
					result.Add(new Contact((ActiveDirectoryContact)item));
				}
			}

			// Replaces the previous member list rather than adding to it.
			_Members = result.AsReadOnly();
		}
	}
	#endregion

}
