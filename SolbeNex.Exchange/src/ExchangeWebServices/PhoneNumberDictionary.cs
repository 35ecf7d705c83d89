using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
    /// <summary>
    /// The ExchangeWS implementation of the PhoneNumberDictionary class for
    /// the Exchange Web Services.
    /// </summary>
    internal class PhoneNumberDictionary : Exchange.PhoneNumberDictionary
    {
        #region *** Constructor ***

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="modifications">The PropertyModificationCollection to
        /// attach the PhoneNumberDictionary to.</param>
        public PhoneNumberDictionary(PropertyModificationCollection modifications)
        {
            this._Modifications = modifications;
        }   // <-- constructor

        #endregion  // Constructor

        #region *** Fields ***

        private readonly PropertyModificationCollection _Modifications;

        /// <summary>
        /// The internal dictionary of phone numbers. C#-Dictionary.
        /// </summary>
        private readonly Dictionary<PhoneNumberType, string>
            _Items = new Dictionary<PhoneNumberType,string>();
        #endregion  // Fields

        #region *** Methods ***

        /// <summary>
        /// Determines whether the current PhoneNumberDictionary object
        /// contains the specified key.
        /// </summary>
        /// <param name="key">The key type to search for.</param>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override bool ContainsKey(PhoneNumberType key)
        {
            return this._Items.ContainsKey(key);
        }   // <-- method ContainsKey

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The phone number to add.</param>
        public override void Add(PhoneNumberType key, string value)
        {
            this[key] = value;
        }   // <-- method Add

        /// <summary>
        /// Removes the value with the specified key from the
        /// PhoneNumberDictionary.
        /// </summary>
        /// <param name="key">The key to the value to be removed.</param>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override bool Remove(PhoneNumberType key)
        {
            if (!this._Items.ContainsKey(key)) return false;
            this._Items.Remove(key);
            this.PersistChange(key, null);
            return true;
        }   // <-- method Remove

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key whose value is to gotten.</param>
        /// <param name="value">When this method returns, <b>value</b> contains
        /// the value associated with the specified key, if the key is found;
        /// otherwise the value is <b>null</b>. (This value is passed
        /// uninitialized.)</param>
        public override bool TryGetValue(PhoneNumberType key, out string value)
        {
            return this._Items.TryGetValue(key, out value);
        }   // <-- method TryGetValue

        /// <summary>
        /// Gets or sets the phone number associated with the specified key.
        /// </summary>
        public override string this[PhoneNumberType key]
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this._Items[key];
            }   // <-- getter
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.Remove(key);
                    return;
                }
                this._Items[key] = value;
                this.PersistChange(key, value);
            }   // <-- setter
        }   // <-- method this[...]

        /// <summary>
        /// Gets a collection containing the keys of the PhoneNumberDictionary.
        /// </summary>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override ICollection<PhoneNumberType> Keys
        {
            get { return this._Items.Keys; }
        }   // <-- property Keys

        /// <summary>
        /// Gets a collection containing the values of the PhoneNumberDictionary.
        /// </summary>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override ICollection<string> Values
        {
            get { return this._Items.Values; }
        }   // <-- property Values

        /// <summary>
        /// Adds the specified value to the PhoneNumberDictionary.
        /// </summary>
        /// <param name="item">The value to add.</param>
        public override void Add(KeyValuePair<PhoneNumberType, string> item)
        {
            this[item.Key] = item.Value;
        }   // <-- method Add

        /// <summary>
        /// Removes all values from the collection.
        /// </summary>
        public override void Clear()
        {
            var keys = new List<PhoneNumberType>(this.Keys);
            foreach (var key in keys)
            {
                this.Remove(key);
            }   // <-- foreach
        }   // <-- method Clear

        /// <summary>
        /// Determines whether the PhoneNumberDictionary contains the key of
        /// the specified value.
        /// </summary>
        /// <param name="item">The value to search for.</param>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override bool Contains(KeyValuePair<PhoneNumberType, string> item)
        {
            return this.ContainsKey(item.Key);
        }   // <-- method Contains

        /// <summary>
        /// Copies the elements of the PhoneNumberDictionary to an Array, 
        /// starting at a particular Array index.
        /// </summary>
        /// <param name="array">A one-dimensional Array that is the destination
        /// of the elements copied from the current PhoneNumberDictionary. The
        /// Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which
        /// copying begins.</param>
        public override void CopyTo(KeyValuePair<PhoneNumberType, string>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<PhoneNumberType, string>>)this._Items).CopyTo(array, arrayIndex);
        }   // <-- method CopyTo

        /// <summary>
        /// Removes the first occurrence of a specific value from the collection.
        /// </summary>
        /// <param name="item">The value to remove from the collection.</param>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override bool Remove(KeyValuePair<PhoneNumberType, string> item)
        {
            return this.Remove(item.Key);
        }   // <-- method Remove

        #endregion  // Methods

        #region *** Properties ***

        /// <summary>
        /// Gets the number of phone numbers in the current PhoneNumberDictionary.
        /// </summary>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override int Count
        {
            get { return this._Items.Count; }
        }   // <-- property Count

        /// <summary>
        /// Gets a value that indicates whether or not the dictionary is
        /// read-only.
        /// </summary>
        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }   // <-- getter
        }   // <-- property IsReadOnly

        #endregion  // Properties

        #region *** Methods ***

        #if NETFS
        [System.Diagnostics.DebuggerNonUserCode]
        #endif
        protected override IEnumerator<KeyValuePair<PhoneNumberType, string>> GetEnumeratorInternal()
        {
            return this._Items.GetEnumerator();
        }  // <-- method GetEnumeratorInternal

        /// <summary>
        /// Stores the required instruction into the attached
        /// PropertyModificationCollection.
        /// </summary>
        private void PersistChange(PhoneNumberType index, string value)
        {
            _Modifications.Set(value != null, DictionaryURIType.contactsPhoneNumber, index.ToString(), delegate (ContactItemType obj)
            {
                var entry = new PhoneNumberDictionaryEntryType();
                entry.Key = ConvertPhoneNumberKey(index);
                entry.Value = value;
                obj.PhoneNumbers = new[] { entry };
            });
        }   // <-- method PersistChange

        /// <summary>
        /// Converts the C-Sharpy Phone node type into the ExchangeWS
        /// enumeration value.
        /// </summary>
        /// <param name="key">The key to convert.</param>
        /// <returns>The converted enumeration value.</returns>
        private static PhoneNumberKeyType ConvertPhoneNumberKey(PhoneNumberType key)
        {
            switch (key)
            {
                case PhoneNumberType.AssistantPhone:
                    return PhoneNumberKeyType.AssistantPhone;
                case PhoneNumberType.BusinessFax:
                    return PhoneNumberKeyType.BusinessFax;
                case PhoneNumberType.BusinessPhone:
                    return PhoneNumberKeyType.BusinessPhone;
                case PhoneNumberType.BusinessPhone2:
                    return PhoneNumberKeyType.BusinessPhone2;
                case PhoneNumberType.Callback:
                    return PhoneNumberKeyType.Callback;
                case PhoneNumberType.CarPhone:
                    return PhoneNumberKeyType.CarPhone;
                case PhoneNumberType.CompanyMainPhone:
                    return PhoneNumberKeyType.CompanyMainPhone;
                case PhoneNumberType.HomeFax:
                    return PhoneNumberKeyType.HomeFax;
                case PhoneNumberType.HomePhone:
                    return PhoneNumberKeyType.HomePhone;
                case PhoneNumberType.HomePhone2:
                    return PhoneNumberKeyType.HomePhone2;
                case PhoneNumberType.Isdn:
                    return PhoneNumberKeyType.Isdn;
                case PhoneNumberType.MobilePhone:
                    return PhoneNumberKeyType.MobilePhone;
                case PhoneNumberType.OtherFax:
                    return PhoneNumberKeyType.OtherFax;
                case PhoneNumberType.OtherTelephone:
                    return PhoneNumberKeyType.OtherTelephone;
                case PhoneNumberType.Pager:
                    return PhoneNumberKeyType.Pager;
                case PhoneNumberType.PrimaryPhone:
                    return PhoneNumberKeyType.PrimaryPhone;
                case PhoneNumberType.RadioPhone:
                    return PhoneNumberKeyType.RadioPhone;
                case PhoneNumberType.Telex:
                    return PhoneNumberKeyType.Telex;
                case PhoneNumberType.TtyTddPhone:
                    return PhoneNumberKeyType.TtyTddPhone;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("key", (int)key, typeof(PhoneNumberType));
            }   // <-- switch
        }   // <-- method ConvertPhoneNumberKey

        /// <summary>
        /// Converts the ExchangeWS PhoneNumberKeyType value into the C-Sharpy
        /// node type.
        /// </summary>
        /// <param name="key">The key to convert.</param>
        /// <returns>The converted enumeration value.</returns>
        private static PhoneNumberType ConvertPhoneNumberKey(PhoneNumberKeyType key)
        {
            switch (key)
            {
                case PhoneNumberKeyType.AssistantPhone:
                    return PhoneNumberType.AssistantPhone;
                case PhoneNumberKeyType.BusinessFax:
                    return PhoneNumberType.BusinessFax;
                case PhoneNumberKeyType.BusinessPhone:
                    return PhoneNumberType.BusinessPhone;
                case PhoneNumberKeyType.BusinessPhone2:
                    return PhoneNumberType.BusinessPhone2;
                case PhoneNumberKeyType.Callback:
                    return PhoneNumberType.Callback;
                case PhoneNumberKeyType.CarPhone:
                    return PhoneNumberType.CarPhone;
                case PhoneNumberKeyType.CompanyMainPhone:
                    return PhoneNumberType.CompanyMainPhone;
                case PhoneNumberKeyType.HomeFax:
                    return PhoneNumberType.HomeFax;
                case PhoneNumberKeyType.HomePhone:
                    return PhoneNumberType.HomePhone;
                case PhoneNumberKeyType.HomePhone2:
                    return PhoneNumberType.HomePhone2;
                case PhoneNumberKeyType.Isdn:
                    return PhoneNumberType.Isdn;
                case PhoneNumberKeyType.MobilePhone:
                    return PhoneNumberType.MobilePhone;
                case PhoneNumberKeyType.OtherFax:
                    return PhoneNumberType.OtherFax;
                case PhoneNumberKeyType.OtherTelephone:
                    return PhoneNumberType.OtherTelephone;
                case PhoneNumberKeyType.Pager:
                    return PhoneNumberType.Pager;
                case PhoneNumberKeyType.PrimaryPhone:
                    return PhoneNumberType.PrimaryPhone;
                case PhoneNumberKeyType.RadioPhone:
                    return PhoneNumberType.RadioPhone;
                case PhoneNumberKeyType.Telex:
                    return PhoneNumberType.Telex;
                case PhoneNumberKeyType.TtyTddPhone:
                    return PhoneNumberType.TtyTddPhone;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("key", (int)key, typeof(PhoneNumberKeyType));
            }   // <-- switch
        }   // <-- method ConvertPhoneNumberKey

        /// <summary>
        /// Gets the phone numbers as the entries a new contact item is sent with.
        /// </summary>
        public PhoneNumberDictionaryEntryType[] ToEntries()
        {
            var entries = new List<PhoneNumberDictionaryEntryType>();
            foreach (var item in this._Items)
            {
                entries.Add(new PhoneNumberDictionaryEntryType { Key = ConvertPhoneNumberKey(item.Key), Value = item.Value });
            }   // <-- foreach
            return entries.ToArray();
        }   // <-- method ToEntries

        /// <summary>
        /// Refreshes the collection.
        /// </summary>
        public void Refresh(IEnumerable<PhoneNumberDictionaryEntryType> items)
        {
            this._Items.Clear();

            if (items == null) return;
            foreach (var item in items)
            {
                this._Items.Add(ConvertPhoneNumberKey(item.Key), item.Value);
            }   // <-- foreach
        }   // <-- method Refresh

        #endregion  // Methods
    }   // <-- class PhoneNumberDictionary
}   // <-- namespace
