/*
 * Wraps a web-service contact. Most string and date properties read and write a lazily created
 * ContactItemType bag and record each change in Modifications. The name, the three postal
 * addresses and the phone numbers instead live in helper objects built over the same
 * Modifications. Initialize creates those helpers in every constructor and again on each
 * PostRefresh, which then loads them, the companies and children lists, and the e-mail fields from
 * the bag. PreSave writes changed lists back and, for a contact with no Id yet, copies the helper
 * data into the bag so the whole contact goes out at once. Enum properties are mapped member by
 * member.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.EntityInterfaces;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	using Extensibility;

	[Schema(typeof(WellknownProperties.Contact))]
	public class ContactItem : Item, IContactItem, IAddressListEntry
	{
		/// <summary>
		/// Typed view of the item's bag, assigned by SetPropertyBag and filled lazily through
		/// PropertyBag.
		/// </summary>
		private ContactItemType _PropertyBag;

		public ContactItem(
			string id,
			Connection connection)
			: base(id, connection)
		{
			Initialize();
		}

		public ContactItem(
			Folder parentFolder)
			: base(parentFolder)
		{
			Initialize();
		}

		protected internal ContactItem(
			ItemIdType id,
			Connection connection)
			: base(id, connection)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Every helper is replaced with a fresh one sharing Modifications, which drops
			// whatever the old helpers held; PostRefresh relies on this to load into empty
			// helpers.
			_CompleteName = new CompleteName(Modifications);

			// Each address helper is tied to its key type, which PostRefresh matches when it
			// assigns the bag's address entries.
			_HomeAddress = new PhysicalAddress(Modifications, PhysicalAddressKeyType.Home);
			_OtherAddress = new PhysicalAddress(Modifications, PhysicalAddressKeyType.Other);
			_BusinessAddress = new PhysicalAddress(Modifications, PhysicalAddressKeyType.Business);

			_PhoneNumbers = new PhoneNumberDictionary(Modifications);
		}

		private CompleteName _CompleteName;
		/// <summary>
		/// Change-tracked lists. PreSave writes one only when its HasChanged flag is set, and
		/// PostRefresh reloads both lists and clears the flags.
		/// </summary>
		private readonly ChangeNotifyCollection<string> _Companies = new ChangeNotifyCollection<string>();
		private readonly ChangeNotifyCollection<string> _Children = new ChangeNotifyCollection<string>();
		private PhysicalAddress _HomeAddress;
		private PhysicalAddress _BusinessAddress;
		private PhysicalAddress _OtherAddress;
		private PhoneNumberDictionary _PhoneNumbers;
		/// <summary>
		/// Cached addresses returned by the getters without reading the bag. The Email setters and
		/// PostRefresh set them.
		/// </summary>
		private EmailAddress _Email1;
		private EmailAddress _Email2;
		private EmailAddress _Email3;

		public EmailAddress Email1
		{
			get { return _Email1; }
			set
			{
				// The cache and the bag entry are updated together; Email2 and Email3 follow the
				// same steps with their own keys.
				_Email1 = value;
				SetEmailAddress(EmailAddressKeyType.EmailAddress1, value);
			}
		}

		public EmailAddress Email2
		{
			get { return _Email2; }
			set
			{
				_Email2 = value;
				SetEmailAddress(EmailAddressKeyType.EmailAddress2, value);
			}
		}

		public EmailAddress Email3
		{
			get { return _Email3; }
			set
			{
				_Email3 = value;
				SetEmailAddress(EmailAddressKeyType.EmailAddress3, value);
			}
		}

		/// <summary>
		/// Keeps the address in the property bag, which a new contact sends whole, and records the
		/// change of its dictionary entry for an update.
		/// </summary>
		private void SetEmailAddress(EmailAddressKeyType key, EmailAddress value)
		{
			// Only the address string is stored. For null, the entry holds a null address and is
			// used for the recorded change but is not kept in the bag.
			EmailAddressDictionaryEntryType entry = new EmailAddressDictionaryEntryType { Key = key, Value = value == null ? null : value.Address };
			// Works on a copy of the current entries, or on none when the bag has no array yet, so
			// one key can change without disturbing the others.
			List<EmailAddressDictionaryEntryType> entries = new List<EmailAddressDictionaryEntryType>(PropertyBag.EmailAddresses ?? new EmailAddressDictionaryEntryType[0]);
			// Removing first keeps at most one entry per key. Example: with entries for keys 1 and
			// 2, setting Email2 to null leaves only the key 1 entry in the bag.
			entries.RemoveAll(e => e.Key == key);
			if (value != null)
				entries.Add(entry);
			PropertyBag.EmailAddresses = entries.ToArray();
			// The delegate fills an outgoing bag with just this one entry. The key's name picks
			// the dictionary slot, and value != null is passed as the has-value flag.
			Modifications.Set(value != null, DictionaryURIType.contactsEmailAddress, key.ToString(), delegate(ContactItemType obj) { obj.EmailAddresses = new[] { entry }; });
		}

		protected override void PostRefresh()
		{
			// The base refresh runs first, so the bag read below holds the freshly loaded item.
			base.PostRefresh();
			// Fresh helpers come first, so a name or address missing from the bag shows as empty
			// rather than keeping earlier values.
			Initialize();

			// Clear, refill, then ResetChanged, so the loaded lists count as unchanged and PreSave
			// does not send them back.
			_Companies.Clear();
			if (PropertyBag.Companies != null)
			{
				_Companies.AddRange(PropertyBag.Companies);
			}
			_Companies.ResetChanged();
			_Children.Clear();
			if (PropertyBag.Children != null)
			{
				_Children.AddRange(PropertyBag.Children);
			}
			_Children.ResetChanged();

			// A contact without a name in the bag keeps the empty helper that Initialize just
			// created.
			if (PropertyBag.CompleteName != null)
			{
				_CompleteName.Store = PropertyBag.CompleteName ?? new CompleteNameType();
			}
			if (PropertyBag.PhysicalAddresses != null)
			{
				// Each entry goes to the helper for its key; keys other than Business, Home and
				// Other are ignored.
				foreach (var addressEntry in PropertyBag.PhysicalAddresses)
				{
					switch (addressEntry.Key)
					{
						case PhysicalAddressKeyType.Business:
							_BusinessAddress.Store = addressEntry;
							break;
						case PhysicalAddressKeyType.Home:
							_HomeAddress.Store = addressEntry;
							break;
						case PhysicalAddressKeyType.Other:
							_OtherAddress.Store = addressEntry;
							break;
					}
				}
			}
			if (PropertyBag.PhoneNumbers != null)
			{
				// Phone numbers are loaded only when the bag has them; otherwise the fresh empty
				// dictionary stays.
				_PhoneNumbers.Refresh(PropertyBag.PhoneNumbers);
			}

			if (PropertyBag.EmailAddresses != null)
			{
				foreach (var emailAddressEntry in this._PropertyBag.EmailAddresses)
				{
					// Entries with a null or empty value are skipped. Every other entry rebuilds
					// the cached EmailAddress for its key from the bare address string.
					if (!string.IsNullOrEmpty(emailAddressEntry.Value))
					{
						switch (emailAddressEntry.Key)
						{
							case EmailAddressKeyType.EmailAddress1:
								_Email1 = new EmailAddress(emailAddressEntry.Value);
								break;
							case EmailAddressKeyType.EmailAddress2:
								_Email2 = new EmailAddress(emailAddressEntry.Value);
								break;
							case EmailAddressKeyType.EmailAddress3:
								_Email3 = new EmailAddress(emailAddressEntry.Value);
								break;
						}
					}
				}
			}
		}

		public Exchange.PhysicalAddress HomeAddress
		{
			get { return _HomeAddress; }
		}

		public Exchange.PhysicalAddress BusinessAddress
		{
			get { return _BusinessAddress; }
		}

		public Exchange.PhysicalAddress OtherAddress
		{
			get { return _OtherAddress; }
		}

		protected override void PreSave()
		{
			// List edits are written after the base PreSave, following the same pattern as the
			// calendar attendees.
			base.PreSave();
			if (_Companies.HasChanged)
			{
				PropertyBag.Companies = _Companies.ToArray();
				// Example: removing the last company gives Count 0, so the field is recorded with
				// the has-value flag false and an empty array.
				Modifications.Set<ContactItemType>(nameof(Companies), _Companies.Count > 0, PropertyBag.Companies, UnindexedFieldURIType.contactsCompanies);
				_Companies.ResetChanged();
			}
			if (_Children.HasChanged)
			{
				PropertyBag.Children = _Children.ToArray();
				Modifications.Set<ContactItemType>(nameof(Children), _Children.Count > 0, PropertyBag.Children, UnindexedFieldURIType.contactsChildren);
				_Children.ResetChanged();
			}
			// Only a contact with no Id yet copies helper data into the bag here. For a saved
			// contact the helpers were built over Modifications, the same channel the setters
			// record into.
			if (Id == null)
			{
				// a new contact is sent whole: its name, addresses and phone numbers go in the bag
				PropertyBag.CompleteName = _CompleteName.Store;
				// An address is sent only if its street, city, state, country or postal code is
				// set. Example: a home address with only a city, plus two blank addresses, yields
				// one entry.
				PropertyBag.PhysicalAddresses = Array.FindAll(new[] { _HomeAddress.Store, _BusinessAddress.Store, _OtherAddress.Store },
					a => a.Street != null || a.City != null || a.State != null || a.CountryOrRegion != null || a.PostalCode != null);
				PropertyBag.PhoneNumbers = _PhoneNumbers.ToEntries();
			}
		}

		#region public Method/Function/Class/Delegate

		public string FileAs
		{
			get { return PropertyBag.FileAs; }
			set
			{
				// Assigning the current value records nothing. Null is stored as null and recorded
				// with the has-value flag false; the other string properties below follow the same
				// rule.
				if (FileAs == value)
					return;
				PropertyBag.FileAs = value;
				Modifications.Set<ContactItemType>(
					nameof(FileAs),
					value != null,
					value,
					UnindexedFieldURIType.contactsFileAs);
			}
		}

		public Exchange.FileAsMapping? FileAsMapping
		{
			get
			{
				if (!PropertyBag.FileAsMappingSpecified)
					return null;
				// Maps member by member rather than by cast, so the two enums need not share
				// numeric values; a specified value with no match reads as None.
				switch (PropertyBag.FileAsMapping)
				{
					case Microsoft.Exchange.WebServices.FileAsMappingType.Company:
						return Exchange.FileAsMapping.Company;
					case Microsoft.Exchange.WebServices.FileAsMappingType.CompanyLastCommaFirst:
						return Exchange.FileAsMapping.CompanyLastCommaFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.CompanyLastFirst:
						return Exchange.FileAsMapping.CompanyLastFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.CompanyLastSpaceFirst:
						return Exchange.FileAsMapping.CompanyLastSpaceFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.FirstSpaceLast:
						return Exchange.FileAsMapping.FirstSpaceLast;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastCommaFirst:
						return Exchange.FileAsMapping.LastCommaFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastCommaFirstCompany:
						return Exchange.FileAsMapping.LastCommaFirstCompany;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastFirst:
						return Exchange.FileAsMapping.LastFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastFirstCompany:
						return Exchange.FileAsMapping.LastFirstCompany;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastFirstSuffix:
						return Exchange.FileAsMapping.LastFirstSuffix;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastSpaceFirst:
						return Exchange.FileAsMapping.LastSpaceFirst;
					case Microsoft.Exchange.WebServices.FileAsMappingType.LastSpaceFirstCompany:
						return Exchange.FileAsMapping.LastSpaceFirstCompany;
				}
				return Exchange.FileAsMapping.None;
			}
			set
			{
				// Assigning the current mapping records nothing. Null stores
				// FileAsMappingType.None with Specified cleared, and value.HasValue becomes the
				// has-value flag.
				if (FileAsMapping == value)
					return;
				PropertyBag.FileAsMappingSpecified = value.HasValue;
				switch (value ?? Exchange.FileAsMapping.None)
				{
					case SolbeNex.Exchange.FileAsMapping.Company:
						PropertyBag.FileAsMapping = FileAsMappingType.Company;
						break;
					case SolbeNex.Exchange.FileAsMapping.CompanyLastCommaFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.CompanyLastCommaFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.CompanyLastFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.CompanyLastFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.CompanyLastSpaceFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.CompanyLastSpaceFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.FirstSpaceLast:
						PropertyBag.FileAsMapping = FileAsMappingType.FirstSpaceLast;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastCommaFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.LastCommaFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastCommaFirstCompany:
						PropertyBag.FileAsMapping = FileAsMappingType.LastCommaFirstCompany;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.LastFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastFirstCompany:
						PropertyBag.FileAsMapping = FileAsMappingType.LastFirstCompany;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastFirstSuffix:
						PropertyBag.FileAsMapping = FileAsMappingType.LastFirstSuffix;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastSpaceFirst:
						PropertyBag.FileAsMapping = FileAsMappingType.LastSpaceFirst;
						break;
					case SolbeNex.Exchange.FileAsMapping.LastSpaceFirstCompany:
						PropertyBag.FileAsMapping = FileAsMappingType.LastSpaceFirstCompany;
						break;
					default:
						PropertyBag.FileAsMapping = FileAsMappingType.None;
						break;
				}
				Modifications.Set<ContactItemType>(
					nameof(FileAsMapping),
					value.HasValue,
					PropertyBag.FileAsMapping,
					UnindexedFieldURIType.contactsFileAsMapping);
			}
		}

		public string DisplayName
		{
			get { return PropertyBag.DisplayName; }
			set
			{
				if (DisplayName == value)
					return;
				PropertyBag.DisplayName = value;
				Modifications.Set<ContactItemType>(
					nameof(DisplayName),
					value != null,
					value,
					UnindexedFieldURIType.contactsDisplayName);
			}
		}

		public string GivenName
		{
			get { return PropertyBag.GivenName; }
			set
			{
				if (GivenName == value)
					return;
				PropertyBag.GivenName = value;
				Modifications.Set<ContactItemType>(
					nameof(GivenName),
					value != null,
					value,
					UnindexedFieldURIType.contactsGivenName);
			}
		}

		public string Initials
		{
			get { return PropertyBag.Initials; }
			set
			{
				if (Initials == value)
					return;
				PropertyBag.Initials = value;
				Modifications.Set<ContactItemType>(
					nameof(Initials),
					value != null,
					value,
					UnindexedFieldURIType.contactsInitials);
			}
		}

		public string MiddleName
		{
			get { return PropertyBag.MiddleName; }
			set
			{
				if (MiddleName == value)
					return;
				PropertyBag.MiddleName = value;
				Modifications.Set<ContactItemType>(nameof(MiddleName), value != null, value, UnindexedFieldURIType.contactsMiddleName);
			}
		}

		public string Nickname
		{
			get { return PropertyBag.Nickname; }
			set
			{
				if (Nickname == value)
					return;
				PropertyBag.Nickname = value;
				Modifications.Set<ContactItemType>(nameof(Nickname), value != null, value, UnindexedFieldURIType.contactsNickname);
			}
		}

		public Exchange.CompleteName CompleteName
		{
			// Returns the current helper. PostRefresh replaces it, so a reference taken before a
			// refresh is not the one later loaded from the bag.
			get { return _CompleteName; }
		}

		public string CompanyName
		{
			get { return PropertyBag.CompanyName; }
			set
			{
				if (CompanyName == value)
					return;
				PropertyBag.CompanyName = value;
				Modifications.Set<ContactItemType>(
					nameof(CompanyName),
					value != null,
					value,
					UnindexedFieldURIType.contactsCompanyName);
			}
		}

		public Exchange.PhoneNumberDictionary PhoneNumbers
		{
			// Like CompleteName, this dictionary is replaced on each PostRefresh.
			get { return _PhoneNumbers; }
		}

		public string AssistantName
		{
			get { return PropertyBag.AssistantName; }
			set
			{
				if (AssistantName == value)
					return;
				PropertyBag.AssistantName = value;
				Modifications.Set<ContactItemType>(
					nameof(AssistantName),
					value != null,
					value,
					UnindexedFieldURIType.contactsAssistantName);
			}
		}

		public DateTime? Birthday
		{
			get
			{
				if (!PropertyBag.BirthdaySpecified)
					return null;
				return PropertyBag.Birthday.ToLocalTime();
			}
			set
			{
				// Null stores DateTime's default converted to UTC with Specified cleared. A date
				// is stored in UTC and read back in local time. It is recorded under a
				// WellknownProperties definition rather than a field URI, and every assignment is
				// recorded, even one that repeats the current value.
				PropertyBag.BirthdaySpecified = value != null;
				PropertyBag.Birthday = (value ?? new DateTime()).ToUniversalTime();
				Modifications.Set<ContactItemType>(
					nameof(Birthday),
					value != null,
					PropertyBag.Birthday,
					WellknownProperties.Contact.Birthday);
			}
		}

		public string BusinessHomePage
		{
			get { return PropertyBag.BusinessHomePage; }
			set
			{
				if (BusinessHomePage == value)
					return;
				PropertyBag.BusinessHomePage = value;
				Modifications.Set<ContactItemType>(
					nameof(BusinessHomePage),
					value != null,
					value,
					UnindexedFieldURIType.contactsBusinessHomePage);
			}
		}

		public IList<string> Children
		{
			// Live tracked list; edits reach the bag and Modifications through PreSave.
			get { return _Children; }
		}

		public IList<string> Companies
		{
			get { return _Companies; }
		}

		public string Department
		{
			get { return PropertyBag.Department; }
			set
			{
				if (Department == value)
					return;
				PropertyBag.Department = value;
				Modifications.Set<ContactItemType>(
					nameof(Department),
					value != null,
					value,
					UnindexedFieldURIType.contactsDepartment);
			}
		}

		public string Generation
		{
			get { return PropertyBag.Generation; }
			set
			{
				if (Generation == value)
					return;
				PropertyBag.Generation = value;
				Modifications.Set<ContactItemType>(
					nameof(Generation),
					value != null,
					value,
					UnindexedFieldURIType.contactsGeneration);
			}
		}

		public string IMAddresses
		{
			get { return PropertyBag.ImAddresses; }
			set
			{
				// One string in the bag's ImAddresses field, recorded under that bag field's name
				// and a WellknownProperties definition.
				if (IMAddresses == value)
					return;
				PropertyBag.ImAddresses = value;
				Modifications.Set<ContactItemType>(
					nameof(ContactItemType.ImAddresses),
					value != null,
					value,
					WellknownProperties.Contact.IMAddress);
			}
		}

		public string JobTitle
		{
			get { return PropertyBag.JobTitle; }
			set
			{
				if (JobTitle == value)
					return;
				PropertyBag.JobTitle = value;
				Modifications.Set<ContactItemType>(
					nameof(JobTitle),
					value != null,
					value,
					UnindexedFieldURIType.contactsJobTitle);
			}
		}

		public string Manager
		{
			get { return PropertyBag.Manager; }
			set
			{
				if (Manager == value)
					return;
				PropertyBag.Manager = value;
				Modifications.Set<ContactItemType>(
					nameof(Manager),
					value != null,
					value,
					UnindexedFieldURIType.contactsManager);
			}
		}

		public string Mileage
		{
			get { return PropertyBag.Mileage; }
			set
			{
				if (Mileage == value)
					return;
				PropertyBag.Mileage = value;
				Modifications.Set<ContactItemType>(
					nameof(Mileage),
					value != null,
					value,
					UnindexedFieldURIType.contactsMileage);
			}
		}

		public string OfficeLocation
		{
			get { return PropertyBag.OfficeLocation; }
			set
			{
				if (OfficeLocation == value)
					return;
				PropertyBag.OfficeLocation = value;
				Modifications.Set<ContactItemType>(
					nameof(OfficeLocation),
					value != null,
					value,
					UnindexedFieldURIType.contactsOfficeLocation);
			}
		}

		public PhysicalAddressType? PostalAddressIndex
		{
			get
			{
				if (!PropertyBag.PostalAddressIndexSpecified)
					return null;
				// Known indexes map to Business, Home or Other; a specified index with no match
				// reads as None.
				switch (PropertyBag.PostalAddressIndex)
				{
					case PhysicalAddressIndexType.Business:
						return PhysicalAddressType.Business;
					case PhysicalAddressIndexType.Home:
						return PhysicalAddressType.Home;
					case PhysicalAddressIndexType.Other:
						return PhysicalAddressType.Other;
				}
				return PhysicalAddressType.None;
			}
			set
			{
				// Specified follows whether value is null, and null or unmatched values store
				// PhysicalAddressIndexType.None. Every assignment is recorded, even one that
				// repeats the current value.
				PropertyBag.PostalAddressIndexSpecified = value != null;
				switch (value ?? PhysicalAddressType.None)
				{
					case SolbeNex.Exchange.PhysicalAddressType.Business:
						PropertyBag.PostalAddressIndex = PhysicalAddressIndexType.Business;
						break;
					case SolbeNex.Exchange.PhysicalAddressType.Home:
						PropertyBag.PostalAddressIndex = PhysicalAddressIndexType.Home;
						break;
					case SolbeNex.Exchange.PhysicalAddressType.Other:
						PropertyBag.PostalAddressIndex = PhysicalAddressIndexType.Other;
						break;
					default:
						PropertyBag.PostalAddressIndex = PhysicalAddressIndexType.None;
						break;
				}
				Modifications.Set<ContactItemType>(
					nameof(PostalAddressIndex),
					value.HasValue,
					PropertyBag.PostalAddressIndex,
					UnindexedFieldURIType.contactsPostalAddressIndex);
			}
		}

		public string Profession
		{
			get { return PropertyBag.Profession; }
			set
			{
				if (Profession == value)
					return;
				PropertyBag.Profession = value;
				Modifications.Set<ContactItemType>(
					nameof(Profession),
					value != null,
					value,
					UnindexedFieldURIType.contactsProfession);
			}
		}

		public string SpouseName
		{
			get { return PropertyBag.SpouseName; }
			set
			{
				if (SpouseName == value)
					return;
				PropertyBag.SpouseName = value;
				Modifications.Set<ContactItemType>(
					nameof(SpouseName),
					value != null,
					value,
					UnindexedFieldURIType.contactsSpouseName);
			}
		}

		public string Surname
		{
			get { return PropertyBag.Surname; }
			set
			{
				if (Surname == value)
					return;
				PropertyBag.Surname = value;
				Modifications.Set<ContactItemType>(
					nameof(Surname),
					value != null,
					value,
					UnindexedFieldURIType.contactsSurname);
			}
		}

		public DateTime? WeddingAnniversary
		{
			get
			{
				if (!PropertyBag.WeddingAnniversarySpecified)
					return null;
				return PropertyBag.WeddingAnniversary.ToLocalTime();
			}
			set
			{
				// Same UTC storage and null handling as Birthday, but recorded under the
				// contactsWeddingAnniversary field URI.
				PropertyBag.WeddingAnniversary = (value ?? new DateTime()).ToUniversalTime();
				PropertyBag.WeddingAnniversarySpecified = value != null;
				Modifications.Set<ContactItemType>(
					nameof(WeddingAnniversary),
					value != null,
					PropertyBag.WeddingAnniversary,
					UnindexedFieldURIType.contactsWeddingAnniversary);
			}
		}

		private ContactItemType PropertyBag
		{
			get
			{
				// Lazy creation: the getter relies on InitializePropertyBag leaving _PropertyBag
				// set.
				if (_PropertyBag == null)
					InitializePropertyBag();
				return _PropertyBag;
			}
		}

		protected override void SetPropertyBag(ItemType data)
		{
			base.SetPropertyBag(data);
			// The cast throws InvalidCastException if data is not a ContactItemType.
			_PropertyBag = (ContactItemType)data;
		}

		protected override ItemType CreatePropertyBag()
		{
			return new ContactItemType();
		}

		#endregion

		#region Implementation of IAddressListEntry

		string IAddressListEntry.Name
		{
			// The address-list name is the display name, so a contact without one has a null name
			// here.
			get { return DisplayName; }
		}

		AddressListEntryType IAddressListEntry.Type
		{
			// A fixed answer; it does not depend on what the item holds.
			get { return AddressListEntryType.Contact; }
		}

		AddressListEntrySource IAddressListEntry.Source
		{
			get { return AddressListEntrySource.Exchange; }
		}

		#endregion
	}
}
