/*
 * Exposes an Exchange contact as typed properties, each reading or writing a named entry in the
 * item's property set through the WellknownProperties.Contact descriptors. The composite parts
 * (name, phone numbers and three addresses) are built once per instance by InitializeParts and are
 * handed this item as their owner. Two rules fill in FileAsMapping when it has no value: setting
 * DisplayName picks LastCommaFirst, and PreSave picks LastCommaFirstCompany when a surname or
 * given name is present. The contact also acts as an address list entry whose name is the
 * formatted complete name.
 */
using System;
using System.Collections.Generic;

using SolbeNex.Exchange.EntityInterfaces;

using IItemInterface = SolbeNex.Exchange.EntityInterfaces.IItem;
using IContactItemInterface = SolbeNex.Exchange.EntityInterfaces.IContactItem;



namespace SolbeNex.Exchange.WebDav
{
    [Schema("IPM.Contact", "urn:content-classes:person", typeof(WellknownProperties.Contact))]
    public class ContactItem : Item, IContactItemInterface
	{
		/// <summary>
		/// Created in InitializeParts and returned as-is by the matching getters, so every call to
		/// a getter yields the same instance for the life of this contact.
		/// </summary>
		private PhysicalAddress _BusinessAddress;
		private CompleteName _CompleteName;
		private PhysicalAddress _HomeAddress;
		private PhysicalAddress _OtherAddress;
		private PhoneNumberDictionary _TelephoneNumbers;


        #region Constructors

        /// <summary>
        /// Creates a new contact in the given folder; Initialize builds the parts and, when a base
        /// item exists, sets the contact message and content class.
        /// </summary>
        public ContactItem(Folder parentFolder)
			: base (parentFolder)
		{
			this.Initialize();
		}

		protected internal ContactItem(SimpleItem item)
			: base(item)
		{
			// An existing item keeps its message and content class, so only the parts are created.
			this.InitializeParts();
		}

		/// <summary>
		/// Opens the contact at an address or path; like the folder constructor it goes through
		/// Initialize, so it also sets the content class when BaseItem is non-null, unlike the
		/// SimpleItem constructor.
		/// </summary>
		public ContactItem(Uri address, Connection connection)
			: base(address, connection)
		{
			this.Initialize();
		}

		public ContactItem(String path, Connection connection)
			: base(path, connection)
		{
			this.Initialize();
		}

        #endregion Constructors


        #region Public Properties

        /// <summary>
        /// The three email slots go through the descriptors' own GetValue and SetValue, which take
        /// this property set as an argument, instead of through Properties.GetPropertyValue.
        /// </summary>
        public EmailAddress Email1
        {
            get { return WellknownProperties.Contact.Email1.GetValue(this.Properties); }
            set { WellknownProperties.Contact.Email1.SetValue(value, this.Properties); }
        }

        public EmailAddress Email2
        {
            get { return WellknownProperties.Contact.Email2.GetValue(this.Properties); }
            set { WellknownProperties.Contact.Email2.SetValue(value, this.Properties); }
        }

        public EmailAddress Email3
        {
            get { return WellknownProperties.Contact.Email3.GetValue(this.Properties); }
            set { WellknownProperties.Contact.Email3.SetValue(value, this.Properties); }
        }

        public String FileAs
        {
            get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.FileAs); }
            set { WellknownProperties.Contact.FileAs.SetValue(value, this.Properties); }
        }

        public FileAsMapping? FileAsMapping
        {
            get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.FileAsMapping); }
            set { this.Properties.SetPropertyValue(WellknownProperties.Contact.FileAsMapping, value); }
        }

		public String DisplayName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.DisplayName);}
			set 
			{ 
				this.Properties.SetPropertyValue(WellknownProperties.Contact.DisplayName, value); 
				// An existing mapping is left alone; an empty one becomes LastCommaFirst. Once it
				// is set, PreSave no longer applies its LastCommaFirstCompany default.
				// CompleteName.FullName writes the same DisplayName property directly through
				// Properties and skips this step.
				if (!this.FileAsMapping.HasValue)
					this.FileAsMapping = SolbeNex.Exchange.FileAsMapping.LastCommaFirst;
			}
		}

		public String GivenName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.GivenName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.GivenName, value); }
		}

		public String Initials
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Initials);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Initials, value); }
		}

		public String MiddleName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.MiddleName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.MiddleName, value); }
		}

		public String Nickname
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.NickName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.NickName, value); }
		}

		/// <summary>
		/// The returned name part reads and writes GivenName, Surname, DisplayName and the other
		/// name properties of this same contact, so edits through it and through the properties
		/// here touch the same data.
		/// </summary>
		public SolbeNex.Exchange.CompleteName CompleteName
		{
			get { return _CompleteName; }
		}

		public String CompanyName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.CompanyName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.CompanyName, value); }
		}

		public SolbeNex.Exchange.PhysicalAddress BusinessAddress
		{
			get { return _BusinessAddress; }
		}

		public SolbeNex.Exchange.PhysicalAddress HomeAddress
		{
			get { return _HomeAddress; }
		}

		public SolbeNex.Exchange.PhysicalAddress OtherAddress
		{
			get { return _OtherAddress; }
		}

		public SolbeNex.Exchange.PhoneNumberDictionary PhoneNumbers
		{
			get { return _TelephoneNumbers; }
		}

		public String AssistantName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.AssistantName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.AssistantName, value); }
		}

        public DateTime? Birthday
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Birthday);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Birthday, value); }
		}

		public String BusinessHomePage
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.BusinessHomepage);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.BusinessHomepage, value); }
		}

		public IList<String> Children
		{
			get
			{
				// EnsurePropertyExists runs before every read, so even a plain read of Children
				// touches the property set first; Companies follows the same two-step order.
				this.Properties.EnsurePropertyExists(WellknownProperties.Contact.Children);
				return this.Properties.GetMultiValuedPropertyValue(WellknownProperties.Contact.Children);
			}
		}

		public IList<String> Companies
		{
			get
			{
				this.Properties.EnsurePropertyExists(WellknownProperties.Contact.Companies);
				return this.Properties.GetMultiValuedPropertyValue(WellknownProperties.Contact.Companies);
			}
		}

		public ContactSource ContactSource
		{
			// Constant: every instance reports Exchange as its source, whichever constructor built
			// it.
			get { return ContactSource.Exchange; }
		}

		public String Department
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Department);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Department, value); }
		}

		public String Generation
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Generation);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Generation, value); }
		}

		public String IMAddresses
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.IMAddress);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.IMAddress, value); }
		}

		public String JobTitle
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.JobTitle);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.JobTitle, value); }
		}

		public String Manager
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Manager);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Manager, value); }
		}

		public String Mileage
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Mileage);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Mileage, value); }
		}

		public String OfficeLocation
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.OfficeLocation);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.OfficeLocation, value); }
		}

		public PhysicalAddressType? PostalAddressIndex
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.PostalAddressIndex);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.PostalAddressIndex, value); }
		}

		public String Profession
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Profession);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Profession, value); }
		}

		public String SpouseName
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.SpouseName);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.SpouseName, value); }
		}

		public String Surname
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.Surname);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.Surname, value); }
		}

        public DateTime? WeddingAnniversary
		{
			get { return this.Properties.GetPropertyValue(WellknownProperties.Contact.WeddingAnniversary);}
			set { this.Properties.SetPropertyValue(WellknownProperties.Contact.WeddingAnniversary, value); }
		}

		#endregion Public Properties


		#region IAddressListEntry implementation

		String IAddressListEntry.Name
		{
			// CompleteName.ToString joins Title, FirstName, MiddleName, LastName and Suffix with
			// single spaces and keeps the spaces for empty parts: with only first name Ann and
			// surname Lee, the result is " Ann  Lee ".
			get { return this.CompleteName.ToString(); }
		}

		public AddressListEntryType Type
		{
			get { return AddressListEntryType.Contact; }
		}

		public AddressListEntrySource Source
        {
            get { return AddressListEntrySource.Exchange; }
        }

        #endregion IAddressListEntry implementation


        #region Methods

        /// <summary>
        /// Used by the constructors that create or open an item by folder, address or path; the
        /// content class is written only when BaseItem is non-null.
        /// </summary>
        private void Initialize()
		{
			this.InitializeParts();

            if (this.BaseItem != null)
                this.SetContentClass("IPM.Contact", "urn:content-classes:contact");
        }

        /// <summary>
        /// Each part is given this contact as its owner; the three PhysicalAddress instances differ
        /// only by their PhysicalAddressType.
        /// </summary>
        private void InitializeParts()
		{
			_CompleteName = new CompleteName(this);
			_TelephoneNumbers = new PhoneNumberDictionary(this);

			_BusinessAddress = new PhysicalAddress(PhysicalAddressType.Business, this);
			_HomeAddress = new PhysicalAddress(PhysicalAddressType.Home, this);
			_OtherAddress = new PhysicalAddress(PhysicalAddressType.Other, this);
        }

        protected override void PreSave()
		{
			// The base checks run first, then the default below, which is skipped entirely when
			// EnableSaveChecksAndDefaultValues is false.
			base.PreSave();

			if (this.EnableSaveChecksAndDefaultValues)
			{
				// A contact with a surname or given name but no mapping gets
				// LastCommaFirstCompany; for example, setting only Surname to Lee on a new contact
				// leaves FileAsMapping null until this step sets it. A contact with neither name,
				// or whose mapping is already set (for instance by the DisplayName setter), is
				// left unchanged.
				if ((!String.IsNullOrEmpty(this.Surname) || !String.IsNullOrEmpty(this.GivenName))
						&& !this.FileAsMapping.HasValue)
					this.FileAsMapping = SolbeNex.Exchange.FileAsMapping.LastCommaFirstCompany;
			}
        }

        #endregion Methods
    }
}
