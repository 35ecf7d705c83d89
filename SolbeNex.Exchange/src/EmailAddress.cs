/*
 * An e-mail address with a display name and an address type (SMTP unless given). Two addresses are
 * equal when address and address type match, ignoring case; the display name does not count.
 * ToString gives the form "name" <address>, or <address> without a name, which the WebDAV
 * recipient lists are written in and parsed from.
 */
using System;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents an e-mail address.
	/// </summary>
	public class EmailAddress : IAddressListEntry, IEquatable<EmailAddress>
	{
		private string _DisplayName;
		private string _Address;
		private string _AddressType;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress"/> class for an SMTP address.
		/// </summary>
		/// <param name="address">The address.</param>
		public EmailAddress(string address)
			: this(null, address)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress"/> class for an SMTP address.
		/// </summary>
		/// <param name="displayName">The display name.</param>
		/// <param name="address">The address.</param>
		public EmailAddress(string displayName, string address)
			: this(displayName, address, "SMTP")
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress"/> class.
		/// </summary>
		/// <param name="displayName">The display name.</param>
		/// <param name="address">The address.</param>
		/// <param name="addressType">The address type, such as SMTP or EX.</param>
		public EmailAddress(string displayName, string address, string addressType)
		{
			_DisplayName = displayName;
			_Address = address;
			_AddressType = addressType;
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public string DisplayName
		{
			get { return _DisplayName; }
			protected set { _DisplayName = value; }
		}

		/// <summary>
		/// Gets the address.
		/// </summary>
		public string Address
		{
			get { return _Address; }
			protected set { _Address = value; }
		}

		/// <summary>
		/// Gets the address type.
		/// </summary>
		public string AddressType
		{
			get { return _AddressType; }
			protected set { _AddressType = value; }
		}

		/// <summary>
		/// Returns the address in the form "name" &lt;address&gt;.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(_DisplayName))
			{
				return "<" + _Address + ">";
			}
			return "\"" + _DisplayName + "\" <" + _Address + ">";
		}

		public bool Equals(EmailAddress other)
		{
			if (other == null)
			{
				return false;
			}
			return string.Equals(_Address, other._Address, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(_AddressType, other._AddressType, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as EmailAddress);
		}

		public override int GetHashCode()
		{
			return _Address == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_Address);
		}

		#region IAddressListEntry Members

		string IAddressListEntry.Name
		{
			get { return string.IsNullOrEmpty(_DisplayName) ? _Address : _DisplayName; }
		}

		AddressListEntryType IAddressListEntry.Type
		{
			get { return AddressListEntryType.EmailAddress; }
		}

		AddressListEntrySource IAddressListEntry.Source
		{
			get { return AddressListEntrySource.Unknown; }
		}

		#endregion
	}
}
