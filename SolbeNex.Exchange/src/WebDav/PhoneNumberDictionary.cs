/*
 * Exposes a contact's phone numbers as a dictionary keyed by PhoneNumberType, with each number
 * kept in its own contact property rather than in a collection of its own. Every read and write
 * goes through the contact's Properties, and _Definitions maps each key, by its integer value, to
 * a property definition. An empty or missing property counts as absent. Enumeration walks every
 * enum value and yields only those that hold text, and Keys, Values, Count, Clear and CopyTo are
 * all built on that enumeration.
 */
using System;
using System.Collections.Generic;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Represents the phone numbers of a contact, each stored in its own contact property.
	/// </summary>
	class PhoneNumberDictionary : SolbeNex.Exchange.PhoneNumberDictionary
	{
		/// <summary>
		/// The property of each phone number, at the index of its <see cref="PhoneNumberType"/>.
		/// </summary>
		private static readonly ExchangePropertyDefinition<string>[] _Definitions = new ExchangePropertyDefinition<string>[]
		{
			WellknownProperties.Contact.AssistantPhone,
			WellknownProperties.Contact.BusinessFax,
			WellknownProperties.Contact.BusinessPhone,
			WellknownProperties.Contact.BusinessPhone2,
			WellknownProperties.Contact.Callback,
			WellknownProperties.Contact.CarPhone,
			WellknownProperties.Contact.CompanyMainPhone,
			WellknownProperties.Contact.HomeFax,
			WellknownProperties.Contact.HomePhone,
			WellknownProperties.Contact.HomePhone2,
			WellknownProperties.Contact.Isdn,
			WellknownProperties.Contact.MobilePhone,
			WellknownProperties.Contact.OtherFax,
			WellknownProperties.Contact.OtherTelephone,
			WellknownProperties.Contact.Pager,
			WellknownProperties.Contact.PrimaryPhone,
			WellknownProperties.Contact.RadioPhone,
			WellknownProperties.Contact.Telex,
			WellknownProperties.Contact.TtyTddPhone,
		};

		/// <summary>
		/// The contact whose Properties hold the numbers; nothing is cached here, so edits through
		/// either object show at once in the other.
		/// </summary>
		private readonly ContactItem _Contact;

		/// <summary>
		/// Initializes a new instance of the PhoneNumberDictionary class.
		/// </summary>
		/// <param name="contact">The <see cref="T:SolbeNex.Exchange.WebDav.ContactItem" /> to load the phone numbers from.</param>
		public PhoneNumberDictionary(ContactItem contact)
		{
			if(contact == null)
			{
				throw new ArgumentNullException("contact");
			}
			_Contact = contact;
		}

		/// <summary>
		/// Gets or sets the phone number of the given kind; setting null or an empty string removes it.
		/// </summary>
		public override string this[PhoneNumberType key]
		{
			get
			{
				string value;
				// A null or empty property reads as missing, so the indexer throws
				// KeyNotFoundException instead of returning an empty string.
				if(!TryGetValue(key, out value))
				{
					throw new KeyNotFoundException(key.ToString());
				}
				return value;
			}
			set
			{
				// Empty is treated like null, so an empty number is never stored; setting "" on a
				// key that has a number clears its property.
				if(string.IsNullOrEmpty(value))
				{
					Remove(key);
					return;
				}
				// The key's integer value indexes _Definitions: a key of value 0 maps to
				// AssistantPhone, and 2 maps to BusinessPhone; a value past the array's end throws
				// IndexOutOfRangeException.
				_Contact.Properties.SetPropertyValue<string>(_Definitions[(int)key], value);
			}
		}

		public override ICollection<PhoneNumberType> Keys
		{
			get
			{
				// Built fresh on each call, so the list is a snapshot that later edits do not
				// change.
				List<PhoneNumberType> keys = new List<PhoneNumberType>();
				foreach(KeyValuePair<PhoneNumberType, string> entry in this)
				{
					keys.Add(entry.Key);
				}
				return keys;
			}
		}

		public override ICollection<string> Values
		{
			get
			{
				List<string> values = new List<string>();
				foreach(KeyValuePair<PhoneNumberType, string> entry in this)
				{
					values.Add(entry.Value);
				}
				return values;
			}
		}

		public override int Count
		{
			// Counting enumerates every key, costing one property read per enum value.
			get { return Keys.Count; }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override bool ContainsKey(PhoneNumberType key)
		{
			string value;
			return TryGetValue(key, out value);
		}

		public override void Add(PhoneNumberType key, string value)
		{
			this[key] = value;
		}

		public override void Add(KeyValuePair<PhoneNumberType, string> item)
		{
			this[item.Key] = item.Value;
		}

		public override bool Remove(PhoneNumberType key)
		{
			// Removing records the property, so the next save removes it on the server.
			bool found = ContainsKey(key);
			// The property is removed even when no number was present; the return value reports
			// only whether one was present beforehand.
			_Contact.Properties.Remove(_Definitions[(int)key]);
			return found;
		}

		public override bool Remove(KeyValuePair<PhoneNumberType, string> item)
		{
			// Removes only when the stored value equals item.Value exactly; a different value
			// leaves the number in place and returns false.
			return Contains(item) && Remove(item.Key);
		}

		public override bool TryGetValue(PhoneNumberType key, out string value)
		{
			value = _Contact.Properties.GetPropertyValue<string>(_Definitions[(int)key]);
			return !string.IsNullOrEmpty(value);
		}

		public override void Clear()
		{
			// Keys returns a separate list, so removing inside the loop does not change the
			// sequence being iterated.
			foreach(PhoneNumberType key in Keys)
			{
				Remove(key);
			}
		}

		public override bool Contains(KeyValuePair<PhoneNumberType, string> item)
		{
			string value;
			return TryGetValue(item.Key, out value) && value == item.Value;
		}

		public override void CopyTo(KeyValuePair<PhoneNumberType, string>[] array, int arrayIndex)
		{
			// Copying through a List gives the usual null, range and space checks of List.CopyTo.
			new List<KeyValuePair<PhoneNumberType, string>>(this).CopyTo(array, arrayIndex);
		}

		protected override IEnumerator<KeyValuePair<PhoneNumberType, string>> GetEnumeratorInternal()
		{
			// Enum.GetValues yields the values sorted by value, so pairs come out in that order.
			foreach(PhoneNumberType key in Enum.GetValues(typeof(PhoneNumberType)))
			{
				string value;
				if(TryGetValue(key, out value))
				{
					yield return new KeyValuePair<PhoneNumberType, string>(key, value);
				}
			}
		}
	}
}
