/*
 * Defines an e-mail address that Exchange keeps in several properties: the address, under this
 * definition's own name, the display name, the address type and, for some, an entry id. GetValue
 * combines them into an EmailAddress; SetValue writes them and removes the entry id, which no
 * longer matches a new address.
 */
namespace SolbeNex.Exchange.Extensibility
{
	using System.Collections.Generic;

	using Microsoft.Exchange.WebServices;

	using SolbeNex.Data;

	public class EmailAddressPropertyDefinition : ExchangePropertyDefinition<EmailAddress>
	{
		private readonly ExchangePropertyDefinition<string> _Address;
		private readonly ExchangePropertyDefinition<string> _DisplayName;
		private readonly ExchangePropertyDefinition<string> _AddressType;
		private readonly ExchangePropertyDefinition<byte[]> _EntryId;

		public EmailAddressPropertyDefinition(int tag, int nameTag, int addrtypeTag, UnindexedFieldURIType uftType, int? entryIdTag = null)
			: base(tag, uftType)
		{
			_Address = new ExchangePropertyDefinition<string>(tag);
			_DisplayName = new ExchangePropertyDefinition<string>(nameTag);
			_AddressType = new ExchangePropertyDefinition<string>(addrtypeTag);
			if (entryIdTag.HasValue)
				_EntryId = new ExchangePropertyDefinition<byte[]>(entryIdTag.Value);
		}

		public EmailAddressPropertyDefinition(PropertySet ps, int lid, int nameLid, int entryIdLid, int addrtypeLid, EmailAddressKeyType type)
			: base(ps, lid, DictionaryURIType.contactsEmailAddress, type)
		{
			_Address = new ExchangePropertyDefinition<string>(ps, lid);
			_DisplayName = new ExchangePropertyDefinition<string>(ps, nameLid);
			_AddressType = new ExchangePropertyDefinition<string>(ps, addrtypeLid);
			_EntryId = new ExchangePropertyDefinition<byte[]>(ps, entryIdLid);
		}

		/// <summary>
		/// Gets the definitions of the display name and the address type, which a search or refresh must load too.
		/// </summary>
		internal IEnumerable<IPropertyDefinition> Parts
		{
			get { return new IPropertyDefinition[] { _DisplayName, _AddressType }; }
		}

		/// <summary>
		/// Gets the address, or null when neither address nor display name is present.
		/// </summary>
		public override EmailAddress GetValue(PropertyCollection properties)
		{
			string address = _Address.GetValue(properties);
			string displayName = _DisplayName.GetValue(properties);
			if (address == null && displayName == null)
				return null;
			return new EmailAddress(displayName, address, _AddressType.GetValue(properties));
		}

		public override void SetValue(EmailAddress value, PropertyCollection properties)
		{
			_Address.SetValue(value == null ? null : value.Address, properties);
			_DisplayName.SetValue(value == null ? null : value.DisplayName, properties);
			_AddressType.SetValue(value == null ? null : value.AddressType, properties);
			if (_EntryId != null)
				properties.Remove(_EntryId);
		}
	}
}
