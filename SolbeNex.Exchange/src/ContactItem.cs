/*
 * Wraps a contact item whose fields live in an IContactItem implementation. That implementation is
 * supplied to the constructor or created on first use from an id and a Connection through
 * EntityProvider. Each property passes through the Implementation getter, which loads the
 * implementation while the field is still null. Unlike the calendar wrapper, it adds no events of
 * its own.
 */
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a contact item.
	/// </summary>
	public class ContactItem : Item, IAddressListEntry
	{
		/// <summary>
		/// Private, so only the constructor taking an implementation and SetImplementation assign
		/// it.
		/// </summary>
		private IContactItem _Implementation;
		private IContactItem Implementation
		{
			// Calls InitializeImplementation while the field is null, then returns the field,
			// which only SetImplementation can have filled.
			get
			{
				if (_Implementation == null) InitializeImplementation();
				return _Implementation;
			}
		}

		/// <summary>
		/// Uses the supplied implementation directly, so this instance never loads lazily.
		/// </summary>
		public ContactItem(IContactItem implementation) : base(implementation)
		{
			_Implementation = implementation;
		}

		/// <summary>
		/// Defers loading: the id and connection go to the base, and the first property access
		/// fetches the contact.
		/// </summary>
		public ContactItem(String id, Connection connection)
			: base(id, connection)
		{
		}

		/// <summary>
		/// Throws InvalidCastException when given an IItem that is not an IContactItem. The field
		/// is assigned before the base call so overrides reached from it see the implementation.
		/// </summary>
		protected override void SetImplementation(IItem implementation)
		{
			_Implementation = (IContactItem)implementation;
			base.SetImplementation(implementation);
		}

		/// <summary>
		/// Asks EntityProvider for an IContactItem matching the id over the connection, returned as
		/// IItem for SetImplementation to cast back.
		/// </summary>
		protected override IItem CreateImplementation(string id, Connection connection)
		{
			return EntityProvider.GetEntityImplementation<IContactItem>(id, connection);
		}

		/// <summary>
		/// Three separate email slots, each read and written independently through the
		/// implementation; any access may trigger the lazy load.
		/// </summary>
		public EmailAddress Email1
		{
			get { return Implementation.Email1; }
			set { Implementation.Email1 = value; }
		}

		public EmailAddress Email2
		{
			get { return Implementation.Email2; }
			set { Implementation.Email2 = value; }
		}

		public EmailAddress Email3
		{
			get { return Implementation.Email3; }
			set { Implementation.Email3 = value; }
		}

		public String FileAs
		{
			get { return Implementation.FileAs; }
			set { Implementation.FileAs = value; }
		}

		public Nullable<FileAsMapping> FileAsMapping
		{
			get { return Implementation.FileAsMapping; }
			set { Implementation.FileAsMapping = value; }
		}

		public String DisplayName
		{
			get { return Implementation.DisplayName; }
			set { Implementation.DisplayName = value; }
		}

		public String GivenName
		{
			get { return Implementation.GivenName; }
			set { Implementation.GivenName = value; }
		}

		public String Initials
		{
			get { return Implementation.Initials; }
			set { Implementation.Initials = value; }
		}

		public String MiddleName
		{
			get { return Implementation.MiddleName; }
			set { Implementation.MiddleName = value; }
		}

		public String Nickname
		{
			get { return Implementation.Nickname; }
			set { Implementation.Nickname = value; }
		}

		/// <summary>
		/// CompleteName, the three addresses, PhoneNumbers, Children and Companies have no setter.
		/// Their objects come from the implementation and cannot be replaced from this wrapper.
		/// </summary>
		public CompleteName CompleteName
		{
			get { return Implementation.CompleteName; }
		}

		public String CompanyName
		{
			get { return Implementation.CompanyName; }
			set { Implementation.CompanyName = value; }
		}

		public PhysicalAddress BusinessAddress
		{
			get { return Implementation.BusinessAddress; }
		}

		public PhysicalAddress HomeAddress
		{
			get { return Implementation.HomeAddress; }
		}

		public PhysicalAddress OtherAddress
		{
			get { return Implementation.OtherAddress; }
		}

		/// <summary>
		/// Keyed by PhoneNumberType, so it holds at most one number per type; the dictionary is the
		/// one the implementation returns.
		/// </summary>
		public IDictionary<PhoneNumberType, string> PhoneNumbers
		{
			get { return Implementation.PhoneNumbers; }
		}

		public String AssistantName
		{
			get { return Implementation.AssistantName; }
			set { Implementation.AssistantName = value; }
		}

		public Nullable<DateTime> Birthday
		{
			get { return Implementation.Birthday; }
			set { Implementation.Birthday = value; }
		}

		public String BusinessHomePage
		{
			get { return Implementation.BusinessHomePage; }
			set { Implementation.BusinessHomePage = value; }
		}

		public IList<String> Children
		{
			get { return Implementation.Children; }
		}

		public IList<String> Companies
		{
			get { return Implementation.Companies; }
		}

		public String Department
		{
			get { return Implementation.Department; }
			set { Implementation.Department = value; }
		}

		public String Generation
		{
			get { return Implementation.Generation; }
			set { Implementation.Generation = value; }
		}

		/// <summary>
		/// A single String rather than a list, unlike Children and Companies.
		/// </summary>
		public String IMAddresses
		{
			get { return Implementation.IMAddresses; }
			set { Implementation.IMAddresses = value; }
		}

		public String JobTitle
		{
			get { return Implementation.JobTitle; }
			set { Implementation.JobTitle = value; }
		}

		public String Manager
		{
			get { return Implementation.Manager; }
			set { Implementation.Manager = value; }
		}

		public String Mileage
		{
			get { return Implementation.Mileage; }
			set { Implementation.Mileage = value; }
		}

		public String OfficeLocation
		{
			get { return Implementation.OfficeLocation; }
			set { Implementation.OfficeLocation = value; }
		}

		public Nullable<PhysicalAddressType> PostalAddressIndex
		{
			get { return Implementation.PostalAddressIndex; }
			set { Implementation.PostalAddressIndex = value; }
		}

		public String Profession
		{
			get { return Implementation.Profession; }
			set { Implementation.Profession = value; }
		}

		public String SpouseName
		{
			get { return Implementation.SpouseName; }
			set { Implementation.SpouseName = value; }
		}

		public String Surname
		{
			get { return Implementation.Surname; }
			set { Implementation.Surname = value; }
		}

		/// <summary>
		/// Nullable like Birthday, so null is a valid value to assign.
		/// </summary>
		public Nullable<DateTime> WeddingAnniversary
		{
			get { return Implementation.WeddingAnniversary; }
			set { Implementation.WeddingAnniversary = value; }
		}

		string IAddressListEntry.Name { get { return Implementation.Name; } }

		AddressListEntryType IAddressListEntry.Type { get { return Implementation.Type; } }

		AddressListEntrySource IAddressListEntry.Source { get { return Implementation.Source; } }
	}
}
