using System;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Represents the business, home or other postal address of a contact.
	/// </summary>
	class PhysicalAddress : SolbeNex.Exchange.PhysicalAddress
	{
		private readonly ContactItem _Contact;
		private readonly ExchangePropertyDefinition<string> _PostalCode;
		private readonly ExchangePropertyDefinition<string> _Country;
		private readonly ExchangePropertyDefinition<string> _State;
		private readonly ExchangePropertyDefinition<string> _City;
		private readonly ExchangePropertyDefinition<string> _Street;

		/// <summary>
		/// Initializes a new instance of the PhysicalAddress class.
		/// </summary>
		/// <param name="type">The kind of address; it selects the contact properties the address is stored in.</param>
		/// <param name="contact">The <see cref="T:SolbeNex.Exchange.WebDav.ContactItem" /> to load the address from.</param>
		public PhysicalAddress(PhysicalAddressType type, ContactItem contact)
		{
			if(contact == null)
			{
				throw new ArgumentNullException("contact");
			}
			_Contact = contact;

			switch(type)
			{
				case PhysicalAddressType.Business:
					_PostalCode = WellknownProperties.Contact.BusinessPostalCode;
					_Country = WellknownProperties.Contact.BusinessCountry;
					_State = WellknownProperties.Contact.BusinessStateOrProvince;
					_City = WellknownProperties.Contact.BusinessCity;
					_Street = WellknownProperties.Contact.BusinessStreet;
					break;
				case PhysicalAddressType.Home:
					_PostalCode = WellknownProperties.Contact.HomePostalCode;
					_Country = WellknownProperties.Contact.HomeAddressCountry;
					_State = WellknownProperties.Contact.HomeStateOrProvince;
					_City = WellknownProperties.Contact.HomeAddressCity;
					_Street = WellknownProperties.Contact.HomeStreet;
					break;
				case PhysicalAddressType.Other:
					_PostalCode = WellknownProperties.Contact.OtherPostalCode;
					_Country = WellknownProperties.Contact.OtherCountry;
					_State = WellknownProperties.Contact.OtheOtherStateOrProvinceCity;
					_City = WellknownProperties.Contact.OtherCity;
					_Street = WellknownProperties.Contact.OtherStreet;
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, "Only business, home and other addresses are stored.");
			}
		}

		/// <summary>
		/// Gets or sets the postal (ZIP) code of the address.
		/// </summary>
		public override string PostalCode
		{
			get { return _Contact.Properties.GetPropertyValue<string>(_PostalCode); }
			set { _Contact.Properties.SetPropertyValue<string>(_PostalCode, value); }
		}

		/// <summary>
		/// Gets or sets the country or region of the address.
		/// </summary>
		public override string Country
		{
			get { return _Contact.Properties.GetPropertyValue<string>(_Country); }
			set { _Contact.Properties.SetPropertyValue<string>(_Country, value); }
		}

		/// <summary>
		/// Gets or sets the state or province of the address.
		/// </summary>
		public override string State
		{
			get { return _Contact.Properties.GetPropertyValue<string>(_State); }
			set { _Contact.Properties.SetPropertyValue<string>(_State, value); }
		}

		/// <summary>
		/// Gets or sets the city of the address.
		/// </summary>
		public override string City
		{
			get { return _Contact.Properties.GetPropertyValue<string>(_City); }
			set { _Contact.Properties.SetPropertyValue<string>(_City, value); }
		}

		/// <summary>
		/// Gets or sets the street of the address.
		/// </summary>
		public override string Street
		{
			get { return _Contact.Properties.GetPropertyValue<string>(_Street); }
			set { _Contact.Properties.SetPropertyValue<string>(_Street, value); }
		}
	}
}
