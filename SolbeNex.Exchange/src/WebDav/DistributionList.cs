/*
 * Represents an Exchange distribution list whose members are held in a separate collection that is
 * rebuilt on refresh. A refresh runs the base item refresh first and then, unless member
 * resolution was switched off, replaces the member collection and nests its own refresh. Switching
 * resolution off lasts for one refresh only.
 */
using System;
using System.Collections.Generic;

using SolbeNex.Data;
using SolbeNex.Threading;
using SolbeNex.Exchange.EntityInterfaces;

namespace SolbeNex.Exchange.WebDav
{
	/// The Distribution List.
	[Schema("IPM.DistList", "urn:content-classes:group", typeof(WellknownProperties.DistributionList))]
	public class DistributionList : Item, IDistributionList, IAddressListEntry
	{
		public DistributionList(Folder parentFolder) : base(parentFolder)
		{
			Initialize();
		}
		
		protected internal DistributionList(SimpleItem item) : base(item)
		{
			Initialize();
		}

		public DistributionList(string path, Connection connection) : base(path, connection)
		{
			Initialize();
		}
		
		public DistributionList(Uri address, Connection connection) : base(address, connection)
		{
			Initialize();
		}
		        
		#region Private / Internal Fields
		
		private DistributionListMemberCollection _Members;
		private bool _ResolveMembers;
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Cleared by callers that need only the list's own properties, as ExchangeStoreReference
		/// does before resolving a reference; RefreshInternal sets it back to true.
		/// </summary>
		internal bool ResolveMembers
		{
			get
			{
				return _ResolveMembers;
			}
			set
			{
				_ResolveMembers = value;
			}
		}
		
		public DistributionListMemberCollection Members
		{
			get
			{
				return _Members;   
			}
		}
		
		public string Name
		{
			get
            {
            	// Falls back to Subject when the name property is null; the setter writes both, so
            	// they stay in step.
            	return Properties.GetPropertyValue(WellknownProperties.DistributionList.Name) ?? Subject;
            }
            set
            {
            	Subject = value;
            	WellknownProperties.DistributionList.Name.SetValue(value, Properties);
            }
		}		

		public int UnresolvableEntries
		{
			// Read from the current collection, which a refresh with resolution on replaces, so
			// the count reflects the most recently resolved members.
			get { return _Members.UnresolvableEntries;   }
		}
		
		public AddressListEntryType Type
		{
			get { return AddressListEntryType.DistributionList; }
		}
		
		public AddressListEntrySource Source
		{
			get { return AddressListEntrySource.Exchange; }
		}
		
		#endregion

		#region Refreshing
				
		public override AsyncOperation GetRefreshOperation()
		{
			return new AsyncOperation(RefreshInternal(), base.GetRefreshOperation());
		}
				
		private IEnumerable<OperationAction> RefreshInternal()
		{
			yield return new ExecuteBaseOperation();

			// Member resolution is skipped this once and the flag is reset, so the next refresh
			// resolves members again.
			if (!_ResolveMembers)
			{
				_ResolveMembers = true;
				yield break;
			}

			// A fresh collection replaces the old one before its refresh is nested, so members
			// from an earlier refresh are not carried over.
			_Members = new DistributionListMemberCollection(this);
			AsyncOperation operation = _Members.GetRefreshOperation();
			
			yield return new NestedOperation(operation);
		}
		
		#endregion
		
		private void Initialize()
		{
			_ResolveMembers = true;
			
			_Members = new DistributionListMemberCollection(this);
			
			SetContentClass("IPM.DistList", "urn:content-classes:group");
		}
		
		#region IDistributionList Members

		IDistributionListMemberCollection IDistributionList.Members
		{
			get { return Members; }
		}

		#endregion
	
		#region IAddressListEntry Members

		string IAddressListEntry.Name
		{
			get {
				return Name;
			}
		}

		#endregion
	}
}
