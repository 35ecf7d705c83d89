/*
 * Declares every IDictionary member keyed by PhoneNumberType with string values as abstract, so
 * each subclass supplies its own storage. Only enumeration is implemented here, and both
 * enumerator forms pass through to one protected method.
 */
using System.Collections;
using System.Collections.Generic;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// The phone numbers of a contact by their kind; each access method stores them in its own way.
	/// </summary>
	public abstract class PhoneNumberDictionary : IDictionary<PhoneNumberType, string>
	{
		public abstract bool ContainsKey(PhoneNumberType key);

		public abstract void Add(PhoneNumberType key, string value);

		public abstract bool Remove(PhoneNumberType key);

		public abstract bool TryGetValue(PhoneNumberType key, out string value);

		public abstract string this[PhoneNumberType key] { get; set; }

		public abstract ICollection<PhoneNumberType> Keys { get; }

		public abstract ICollection<string> Values { get; }

		public abstract void Add(KeyValuePair<PhoneNumberType, string> item);

		public abstract void Clear();

		public abstract bool Contains(KeyValuePair<PhoneNumberType, string> item);

		public abstract void CopyTo(KeyValuePair<PhoneNumberType, string>[] array, int arrayIndex);

		public abstract bool Remove(KeyValuePair<PhoneNumberType, string> item);

		public abstract int Count { get; }

		public abstract bool IsReadOnly { get; }

		public IEnumerator<KeyValuePair<PhoneNumberType, string>> GetEnumerator()
		{
			return GetEnumeratorInternal();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumeratorInternal();
		}

		/// <summary>
		/// This is the only enumeration a subclass writes. The public generic GetEnumerator and the
		/// explicit non-generic one both return its result, so foreach over either interface sees
		/// the same pairs.
		/// </summary>
		protected abstract IEnumerator<KeyValuePair<PhoneNumberType, string>> GetEnumeratorInternal();
	}
}
