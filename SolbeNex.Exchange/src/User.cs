/*
 * Wraps a directory user whose data and operations live in an IUser implementation, such as the
 * members of distribution lists and address lists.
 */
using System;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a mail-enabled user of the directory.
	/// </summary>
	public class User : IAddressListEntry
	{
		private readonly EntityInterfaces.IUser _Implementation;

		/// <summary>
		/// Gets the IUser object that encapsulates the platform-specific methods required to access the user.
		/// </summary>
		internal EntityInterfaces.IUser Implementation
		{
			get { return _Implementation; }
		}

		/// <summary>
		/// Initializes a new user instance that is based on an existing EntityInterfaces.IUser implementation.
		/// </summary>
		/// <param name="implementation">The implementation to base this new User instance on.</param>
		public User(EntityInterfaces.IUser implementation)
		{
			if (implementation == null)
				throw new ArgumentNullException("implementation");

			_Implementation = implementation;
		}

		public string LegacyExchangeDistinguishedName
		{
			get { return _Implementation.LegacyExchangeDistinguishedName; }
		}

		string IAddressListEntry.Name
		{
			get { return _Implementation.Name; }
		}

		AddressListEntryType IAddressListEntry.Type
		{
			get { return _Implementation.Type; }
		}

		AddressListEntrySource IAddressListEntry.Source
		{
			get { return _Implementation.Source; }
		}
	}
}
