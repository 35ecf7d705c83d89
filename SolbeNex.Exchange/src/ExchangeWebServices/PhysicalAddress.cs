using System;
using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
    /// <summary>
    /// Represents a physical address which is requested by a Contact Item.
    /// </summary>
    internal class PhysicalAddress : Exchange.PhysicalAddress
    {
        #region *** Constructor ***

        public PhysicalAddress(PropertyModificationCollection modifications,
            PhysicalAddressKeyType index)
        {
            _Modifications = modifications;
            _Store = new PhysicalAddressDictionaryEntryType();
            _Store.Key = index;
        }   // <-- constructor

        #endregion  // Constructor

        #region *** Fields ***

        private readonly PropertyModificationCollection _Modifications;

        private PhysicalAddressDictionaryEntryType _Store;

        /// <summary>
        /// Gets the internal PhysicalAddressDictionaryEntryType.
        /// </summary>
        public PhysicalAddressDictionaryEntryType Store
        {
            get
            {
                return _Store;
            }   // <-- getter

            set
            {
                _Store = value;
            }   // <-- setter
        }   // <-- property Store

        #endregion  // Fields

        #region *** Properties ***

        /// <summary>
        /// Gets the postal (ZIP) code for the address.
        /// </summary>
        public override string PostalCode
        {
            get
            {
                return _Store.PostalCode;
            }   // <-- getter

            set
            {
                if (value == this.PostalCode) return;

                _Store.PostalCode = value;
                this.PersistChange(DictionaryURIType.contactsPhysicalAddressPostalCode,
                    value != null,
                    delegate(PhysicalAddressDictionaryEntryType obj)
                {
                    obj.PostalCode = value;
                });
            }   // <-- setter
        }   // <-- property PostalCode

        /// <summary>
        /// Gets the country or region for the address.
        /// </summary>
        public override string Country
        {
            get
            {
                return _Store.CountryOrRegion;
            }   // <-- getter

            set
            {
                if (this.Country == value) return;

                _Store.CountryOrRegion = value;
                this.PersistChange(DictionaryURIType.contactsPhysicalAddressCountryOrRegion,
                    value != null,
                    delegate(PhysicalAddressDictionaryEntryType obj)
                {
                    obj.CountryOrRegion = value;
                });
            }   // <-- setter
        }   // <-- property Country

        /// <summary>
        /// Gets the state of the address.
        /// </summary>
        public override string State
        {
            get
            {
                return _Store.State;
            }   // <-- getter

            set
            {
                if (this.State == value) return;

                _Store.State = value;
                this.PersistChange(DictionaryURIType.contactsPhysicalAddressState,
                    value != null,
                    delegate(PhysicalAddressDictionaryEntryType obj)
                {
                    obj.State = value;
                });
            }   // <-- setter
        }   // <-- property State

        /// <summary>
        /// Gets the city of the address.
        /// </summary>
        public override string City
        {
            get
            {
                return _Store.City;
            }   // <-- getter

            set
            {
                if (this.City == value) return;

                _Store.City = value;
                this.PersistChange(DictionaryURIType.contactsPhysicalAddressCity,
                    value != null,
                    delegate(PhysicalAddressDictionaryEntryType obj)
                {
                    obj.City = value;
                });
            }   // <-- setter
        }   // <-- property City

        /// <summary>
        /// Gets the street of the address.
        /// </summary>
        public override string Street
        {
            get
            {
                return _Store.Street;
            }   // <-- getter

            set
            {
                if (this.Street == value) return;

                _Store.Street = value;
                this.PersistChange(DictionaryURIType.contactsPhysicalAddressStreet,
                    value != null,
                    delegate(PhysicalAddressDictionaryEntryType obj)
                {
                    obj.Street = value;
                });
            }   // <-- setter
        }   // <-- property Street
        #endregion  // Properties

        #region *** Methods ***

        /// <summary>
        /// Persists the specified changes.
        /// </summary>
        /// <param name="propertyUri">The URI of the affected property.</param>
        /// <param name="valueSpecified">A value indicating whether a value was
        /// specified for the Store's field as expressed in the property's URI.
        /// When the value is false the change will result in a deletion.</param>
        /// <param name="createChangeEntry">A delegate that populates the property's value.</param>
        private void PersistChange(DictionaryURIType propertyUri,
            bool valueSpecified, Action<PhysicalAddressDictionaryEntryType> createChangeEntry)
        {
            _Modifications.Set(valueSpecified, propertyUri, _Store.Key.ToString(), delegate(ContactItemType obj)
            {
                var entry = new PhysicalAddressDictionaryEntryType();
                entry.Key = _Store.Key;
                createChangeEntry(entry);
                obj.PhysicalAddresses = new[] { entry };
            });
        }   // <-- method PersistChange

        #endregion  // Methods
    }   // <-- class PhysicalAddress
}   // <-- namespace
