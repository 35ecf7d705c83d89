/*
 * Keeps a distribution list's members as two parallel sequences: decoded entries in _Members and
 * their binary references in the owning list's multi-valued member property, matched index for
 * index. The constructor reads the member property, permanent URL and entry id from the owning
 * list, then decodes each stored reference into an entry. Each Add builds a reference of one kind
 * (one-off address, store item, or directory user or group), then appends the entry and the
 * reference's bytes together, creating the property on the owning list if it is absent. Refresh
 * resolves the entries through nested operations and then counts those left unresolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeNex.Data;
using SolbeNex.Exchange.ActiveDirectory;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.WebDav {
	using User = ActiveDirectory.User;
	using Group = ActiveDirectory.Group;

	public class DistributionListMemberCollection : IDistributionListMemberCollection {

		private readonly string _BaseAddress;
		private readonly Connection _Connection;
		/// <summary>
		/// Same order and length as _MemberProperty.Values, so one index names the same member in
		/// both; every mutator below changes both together.
		/// </summary>
		private readonly List<DistributionListEntry> _Members;
		private readonly DistributionList _OwningList;
		private readonly Guid _OwnStoreId;
		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
		/// <summary>
		/// Null until the owning list already has a member property or EnsureInternalMemberProperty
		/// creates one.
		/// </summary>
		private MultiValuedProperty<byte[]> _MemberProperty;
		/// <summary>
		/// Raised by RefreshInternal for each entry whose Entry is still null after resolving.
		/// </summary>
		private int _UnresolvableEntries = 0;

		public DistributionListMemberCollection(DistributionList list) {
			if (list == null) {
				throw new ArgumentNullException("list");
			}

			_Connection = list.BaseItem.Connection;
			_OwningList = list;
			// All three properties are optional; an absent one leaves its field null or at its
			// default.
			if (list.Properties.Contains(WellknownProperties.DistributionList.Members)) {
				_MemberProperty = list.Properties.GetMultiValuedProperty(WellknownProperties.DistributionList.Members);
			}
			if (list.Properties.Contains(WellknownProperties.Exchange.PermanentUrl)) {
				_BaseAddress = GetBaseAddress(list.Properties.GetProperty(WellknownProperties.Exchange.PermanentUrl).Value);
			}
			if (list.Properties.Contains(WellknownProperties.Item.EntryId)) {
				_OwnStoreId = GetStoreId(list.Properties.GetProperty(WellknownProperties.Item.EntryId).Value);
			}

			_Members = new List<DistributionListEntry>();
			// With no member property there is nothing to decode and _Members stays empty.
			if (_MemberProperty != null) {
				DecodeMembers();
			}
		}

		internal AsyncOperation GetRefreshOperation() {
			// RefreshInternal is an iterator, so none of its work runs here; it starts only when
			// the returned operation enumerates it.
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
		}

		public int IndexOf(IAddressListEntry item) {
			for (var i = 0; i < _Members.Count; i++) {
				// Compares with DistributionListEntry.Equals, so the first matching member wins
				// when duplicates exist.
				if (_Members[i].Equals(item)) {
					return i;
				}
			}
			return -1;
		}

		public void RemoveAt(int index) {
			// The same index is removed from both sequences to keep them aligned.
			_MemberProperty.Values.RemoveAt(index);
			_Members.RemoveAt(index);
		}

		public IAddressListEntry this[int index] {
			get { return _Members[index].Entry; }
		}

		public void Add(EmailAddress emailAddress) {
			EnsureInternalMemberProperty();

			var oneOffRef = new OneOffReference(emailAddress);

			_Members.Add(new DistributionListEntry(oneOffRef, emailAddress));
			_MemberProperty.Values.Add(oneOffRef.GetBinaryForm());
		}

		public void Clear() {
			if (_MemberProperty != null) {
				_MemberProperty.Values.Clear();
			}
			_Members.Clear();
		}

		public bool Contains(IAddressListEntry item) {
			return IndexOf(item) != -1;
		}

		/// <summary>
		/// Writes Count entries from arrayIndex onward, so the array needs that many slots from
		/// there.
		/// </summary>
		public void CopyTo(IAddressListEntry[] array, int arrayIndex) {
			for(var i = 0; i < _Members.Count; i++) {
				array[arrayIndex + i] = _Members[i].Entry;
			}
		}

		public bool Remove(IAddressListEntry item) {
			var index = IndexOf(item);
			if (index == -1) {
				return false;
			}
			RemoveAt(index);
			return true;
		}

		public int Count {
			get { return _Members.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		public int UnresolvableEntries {
			get { return _UnresolvableEntries; }
		}

		/// <summary>
		/// Yields each member's Entry, which can be null for members that did not resolve.
		/// </summary>
		IEnumerator<IAddressListEntry> IEnumerable<IAddressListEntry>.GetEnumerator() {
			foreach (var entry in _Members) {
				yield return entry.Entry;
			}
		}

		public IEnumerator GetEnumerator() {
			return ((IEnumerable<IAddressListEntry>)this).GetEnumerator();
		}

		/// <summary>
		/// The interface Adds accept only the concrete WebDav or ActiveDirectory types that the
		/// typed Add overloads take; other implementations get ArgumentException, null gets
		/// ArgumentNullException.
		/// </summary>
		void IDistributionListMemberCollection.Add(IContactItem item, EmailAddressIdentifier emailIndex) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			var contactItem = item as ContactItem;
			if (contactItem == null) {
				throw new ArgumentException("The item instance must be of type WebDav.ContactItem");
			}

			Add(contactItem, emailIndex);
		}

		void IDistributionListMemberCollection.Add(IDistributionList list) {
			if (list == null) {
				throw new ArgumentNullException("list");
			}

			var distList = list as DistributionList;
			if (distList == null) {
				throw new ArgumentException("The list instance must be of type WebDav.DistributionList");
			}

			Add(distList);
		}

		void IDistributionListMemberCollection.Add(IUser user) {
			if (user == null) {
				throw new ArgumentNullException("user");
			}

			var adUser = user as User;
			if (adUser == null) {
				throw new ArgumentException("The user instance must be of type ActiveDirectory.User");
			}

			Add(adUser);
		}

		void IDistributionListMemberCollection.Add(IGroup group) {
			if (group == null) {
				throw new ArgumentNullException("group");
			}

			var adGroup = group as Group;
			if (adGroup == null) {
				throw new ArgumentException("The group instance must be of type ActiveDirectory.Group");
			}

			Add(adGroup);
		}

		private IEnumerable<OperationAction> RefreshInternal() {

			if (_Members.Count == 0) {
				// nothing to do
				yield break;
			}

			var resolveOperations = new List<NestedOperation>();

			foreach (var member in _Members) {
				// One nested resolve operation per member, in _Members order.
				resolveOperations.Add(new NestedOperation(member.GetResolveOperation(_Connection)));
			}

			// The unresolved count below runs only after this yielded step, so it sees the results
			// of resolving.
			yield return new ParallelOperation(4, resolveOperations);

			foreach (var entry in _Members) {
				if (entry.Entry == null) {
					_UnresolvableEntries++;
				}
			}
		}

		private void DecodeMembers() {
			foreach (var member in _MemberProperty.Values) {
				// Each stored value is decoded relative to this list's store id and base address
				// read in the constructor.
				var reference = EntryIdReference.DecodeEntryId(member, _OwnStoreId, _BaseAddress);
				_Members.Add(new DistributionListEntry(reference));
			}
		}

		public void Add(ContactItem item, EmailAddressIdentifier emailIndex) {
			
			EnsureInternalMemberProperty();

			// emailIndex selects which of the contact's addresses the stored reference points to.
			var storeRef = ExchangeStoreReference.FromExchangeItem(item, emailIndex);

			_Members.Add(new DistributionListEntry(storeRef, item));
			_MemberProperty.Values.Add(storeRef.GetBinaryForm());
		}

		public void Add(DistributionList list) {
			
			EnsureInternalMemberProperty();

			var storeRef = ExchangeStoreReference.FromExchangeItem(list);

			_Members.Add(new DistributionListEntry(storeRef, list));
			_MemberProperty.Values.Add(storeRef.GetBinaryForm());
		}

		public void Add(User user) {
			
			EnsureInternalMemberProperty();

			// The flag is false for a user; Add(Group) passes true.
			var adRef = new ActiveDirectoryReference(user.LegacyExchangeDistinguishedName, false);

			_Members.Add(new DistributionListEntry(adRef, user));
			_MemberProperty.Values.Add(adRef.GetBinaryForm());
		}

		private void EnsureInternalMemberProperty() {
			if (_MemberProperty == null) {
				_MemberProperty = new MultiValuedProperty<byte[]>(WellknownProperties.DistributionList.Members);
				// Adding the new property to the owning list is what makes later member bytes part
				// of the list's properties.
				_OwningList.Properties.Add(_MemberProperty);
			}
		}

		private static Guid GetStoreId(byte[] entryId) {
			// The store id comes from the list's own entry id, parsed as a store reference.
			return ExchangeStoreReference.FromByteArray(entryId).StoreId;
		}

		private static string GetBaseAddress(string permanentUrl) {
			var uri = new Uri(permanentUrl);
			var path = uri.GetLeftPart(UriPartial.Authority) + uri.PathAndQuery;
			// If the marker is absent, IndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException, failing the constructor.
			path = path.Substring(0, path.IndexOf("/-FlatUrlSpace-/"));
			return path;
		}

		public void Add(Group group) {

			EnsureInternalMemberProperty();

			// The flag is true for a group, false for a user.
			var adRef = new ActiveDirectoryReference(group.LegacyExchangeDistinguishedName, true);

			_Members.Add(new DistributionListEntry(adRef, group));
			_MemberProperty.Values.Add(adRef.GetBinaryForm());
		}
	}
}
