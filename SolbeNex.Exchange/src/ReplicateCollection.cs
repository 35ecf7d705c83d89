using System;
using System.Collections;
using System.Collections.Generic;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// A collection of <see cref="Uri"/> instances.
	/// </summary>
	public class ReplicateCollection : IEnumerable<Uri>
	{
		private readonly List<KeyValuePair<string, HierarchyAddress>> _Addresses;
		private ServerPreference _ServerPreference;

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear() { _Addresses.Clear(); }

		/// <summary>
		/// Gets or sets whether the <see cref="Uri"/>s are sorted with Uris pointing to Front End Servers at the beginning
		/// or at the end.
		/// </summary>
		public ServerPreference ServerPreference
		{
			get { return _ServerPreference; }
			set
			{
				if (_ServerPreference == value)
					return;
				_ServerPreference = value;
				Sort();
			}
		}

		/// <summary>
		/// Adds a <see cref="Uri"/> to the collection.
		/// </summary>
		/// <param name="address">A <see cref="Uri"/>.</param>
		public void Add(Uri address) { Add(address, false); }

		/// <summary>
		/// Adds a <see cref="Uri"/> to the collection.
		/// </summary>
		/// <param name="address">A <see cref="Uri"/>.</param>
		/// <param name="isFrontEndServer">Indicates whether the <paramref name="address"/> points to a Front End Server.</param>
		public void Add(Uri address, bool isFrontEndServer) { Add(address, isFrontEndServer, ""); }

		/// <summary>
		/// Adds a <see cref="Uri"/> to the collection.
		/// </summary>
		/// <param name="address">A <see cref="Uri"/>.</param>
		/// <param name="isFrontEndServer">Indicates whether the <paramref name="address"/> points to a Front End Server.</param>
		/// <param name="serverDn">The distinguished name of the server.</param>
		internal void Add(Uri address, bool isFrontEndServer, string serverDn)
		{
			if (address == null)
				throw new ArgumentNullException("address");
			_Addresses.Add(new KeyValuePair<string, HierarchyAddress>(serverDn, new HierarchyAddress(isFrontEndServer, address)));
		}

		internal void Sort() { _Addresses.Sort((a, b) => { return a.Value.IsOnFrontEndServer == b.Value.IsOnFrontEndServer ? 0 : !a.Value.IsOnFrontEndServer ? (ServerPreference == ServerPreference.PreferFrontendServer ? 1 : -1) : (ServerPreference == ServerPreference.PreferFrontendServer ? -1 : 1); }); }

		/// <summary>
		/// Initializes a new instance of the <see cref="ReplicateCollection"/> class.
		/// </summary>
		internal ReplicateCollection() { _Addresses = new List<KeyValuePair<string, HierarchyAddress>>(); }

		/// <summary>
		/// Gets a certain <see cref="Uri"/> instance from the collection.
		/// </summary>
		public virtual Uri this[int index] { get { return _Addresses[index].Value.Address; } }

		/// <summary>
		/// Gets a certain <see cref="Uri"/> instance from the collection.
		/// </summary>
		internal virtual Uri this[string preferredServerDistinguishedName]
		{
			get
			{
				if (preferredServerDistinguishedName == null)
					throw new ArgumentNullException("preferredServerDistinguishedName");

				foreach (var address in _Addresses)
				{
					if (address.Key.Equals(preferredServerDistinguishedName, StringComparison.OrdinalIgnoreCase))
						return address.Value.Address;
				}
				return this[0];
			}
		}

		/// <summary>
		/// Gets the number of <see cref="Uri"/> instances in the collection.
		/// </summary>
		public int Count
		{
			get { return _Addresses.Count; }
		}


		IEnumerator<Uri> IEnumerable<Uri>.GetEnumerator()
		{
			foreach (var address in _Addresses)
				yield return address.Value.Address;
		}

		/// <summary>
		/// Gets an <see cref="IEnumerator"/> to iterate over the collection.
		/// </summary>
		/// <returns>An <see cref="IEnumerator"/> to iterate over the collection.</returns>
		public IEnumerator GetEnumerator()
		{
			foreach (var address in _Addresses)
				yield return address.Value.Address;
		}
	}
}
