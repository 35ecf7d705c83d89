/*
 * Ties each of a contact's three email address slots to a pair of MAPI named properties, one for
 * the display name and one for the address. It moves values between that pair and the EmailAddress
 * base. The internal constructor reads the slot's pair from an item. Save writes the current
 * DisplayName and Address back, Delete writes null to both, and SetItem changes which item these
 * calls act on. The public constructor sets no item, so SetItem must be called before Save or
 * Delete on such an instance.
 */
using System;
using SolbeNex.Exchange.WebDav;

namespace SolbeNex.Exchange
{
   /// <summary>
   /// Represents a single email address of a contact.
   /// </summary>
   public class ContactEmailAddress : EmailAddress, ICollectionEntry<EmailAddressIdentifier>
   {
      /// <summary>
      /// All six properties share one property set. Slot 1 uses 0x8080 and 0x8083, slot 2 uses
      /// 0x8090 and 0x8093, and slot 3 uses 0x80a0 and 0x80a3. Within each slot the address id is
      /// the display name id plus 3.
      /// </summary>
      private const string Email1DisplayNameProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x8080";
      private const string Email1AddressProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x8083";
      private const string Email2DisplayNameProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x8090";
      private const string Email2AddressProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x8093";
      private const string Email3DisplayNameProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x80a0";
      private const string Email3AddressProperty = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x80a3";

      /// <summary>
      /// Set only in the constructors, so an instance always reads and writes the same property
      /// pair, and it also serves as the collection key.
      /// </summary>
      private EmailAddressIdentifier _AddressIdentifier;
      /// <summary>
      /// Gets the key type of the address in order to manage multiple addresses.
      /// </summary>
      public EmailAddressIdentifier AddressIdentifier => _AddressIdentifier;

      /// <summary>
      /// Holds the slot's properties. It stays null for instances built by the public constructor
      /// until SetItem is called.
      /// </summary>
      private Item _Item;

      /// <summary>
      /// Initializes a new instance of the <see cref="ContactEmailAddress"/> class.
      /// </summary>
      /// <param name="addressIdentifier">The key type of the address.</param>
      /// <param name="displayName">The display name of the new instance.</param>
      /// <param name="address">The address of the new instance.</param>
      public ContactEmailAddress(EmailAddressIdentifier addressIdentifier, string displayName, string address)
         : base(displayName, address)
      {
         _AddressIdentifier = addressIdentifier;
      }

      /// <summary>
      /// The base starts with null values, and the switch below then replaces them with the item's
      /// stored values for the chosen slot.
      /// </summary>
      internal ContactEmailAddress(EmailAddressIdentifier addressIdentifier, Item item)
         : base(null, null)
      {
         _Item = item;
         _AddressIdentifier = addressIdentifier;
         switch (AddressIdentifier)
         {
            case EmailAddressIdentifier.EmailAddress1:
               DisplayName = _Item.GetPropertyValue<string>(Email1DisplayNameProperty);
               Address = _Item.GetPropertyValue<string>(Email1AddressProperty);
               break;
            case EmailAddressIdentifier.EmailAddress2:
               DisplayName = _Item.GetPropertyValue<string>(Email2DisplayNameProperty);
               Address = _Item.GetPropertyValue<string>(Email2AddressProperty);
               break;
            case EmailAddressIdentifier.EmailAddress3:
               DisplayName = _Item.GetPropertyValue<string>(Email3DisplayNameProperty);
               Address = _Item.GetPropertyValue<string>(Email3AddressProperty);
               break;
            // Any identifier other than the three slots throws, so such an instance cannot be
            // built from an item. The same check in Save and Delete catches instances from the
            // public constructor, which accepts any value.
            default:
               throw new NotSupportedException("The specified address type is not supported");
         }
      }

      /// <summary>
      /// Changes the container item of the collection entry.
      /// </summary>
      /// <param name="item">The new container item.</param>
      void ICollectionEntry<EmailAddressIdentifier>.SetItem(Item item)
      {
         // Only the target changes and no values are reread, so the next Save writes this
         // instance's DisplayName and Address into the new item's slot.
         _Item = item;
      }

      /// <summary>
      /// Saves the changes to the contact
      /// </summary>
      void ICollectionEntry<EmailAddressIdentifier>.Save()
      {
         // For example, with EmailAddress2 the 0x8090 property receives DisplayName and the 0x8093
         // property receives Address.
         switch (AddressIdentifier)
         {
            case EmailAddressIdentifier.EmailAddress1:
               _Item.SetPropertyValue<string>(Email1DisplayNameProperty, DisplayName);
               _Item.SetPropertyValue<string>(Email1AddressProperty, Address);
               break;
            case EmailAddressIdentifier.EmailAddress2:
               _Item.SetPropertyValue<string>(Email2DisplayNameProperty, DisplayName);
               _Item.SetPropertyValue<string>(Email2AddressProperty, Address);
               break;
            case EmailAddressIdentifier.EmailAddress3:
               _Item.SetPropertyValue<string>(Email3DisplayNameProperty, DisplayName);
               _Item.SetPropertyValue<string>(Email3AddressProperty, Address);
               break;
            default:
               throw new NotSupportedException("The specified address type is not supported");
         }
      }

      /// <summary>
      /// Clears the slot on the item by writing null to both properties, while this object's own
      /// DisplayName and Address stay unchanged.
      /// </summary>
      void ICollectionEntry<EmailAddressIdentifier>.Delete()
      {
         switch (AddressIdentifier)
         {
            case EmailAddressIdentifier.EmailAddress1:
               _Item.SetPropertyValue<string>(Email1DisplayNameProperty, null);
               _Item.SetPropertyValue<string>(Email1AddressProperty, null);
               break;
            case EmailAddressIdentifier.EmailAddress2:
               _Item.SetPropertyValue<string>(Email2DisplayNameProperty, null);
               _Item.SetPropertyValue<string>(Email2AddressProperty, null);
               break;
            case EmailAddressIdentifier.EmailAddress3:
               _Item.SetPropertyValue<string>(Email3DisplayNameProperty, null);
               _Item.SetPropertyValue<string>(Email3AddressProperty, null);
               break;
            default:
               throw new NotSupportedException("The specified address type is not supported");
         }
      }

      /// <summary>
      /// The slot identifier is the key, so entries for the same slot share one key.
      /// </summary>
      EmailAddressIdentifier ICollectionEntry<EmailAddressIdentifier>.GetKey()
      {
          return AddressIdentifier;
      }
   }
}
