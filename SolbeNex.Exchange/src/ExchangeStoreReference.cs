/*
 * Decodes a binary entry id that points at a contact or distribution list in an Exchange store,
 * builds a "-FlatUrlSpace-" URL from it, and resolves that URL by refreshing a ContactItem or
 * DistributionList. The constructors read a short header that picks the e-mail slot, then
 * ReadItemLocation reads the store and item identifiers. The swap helpers turn big-endian fields,
 * which BinaryReader reads as little-endian, into their values. ResolveInternal runs as a sequence
 * of operation steps and yields the loaded entry, or null when the item does not exist.
 */
namespace SolbeNex.Exchange {
    using SolbeNex.Exchange.WebDav;
    using SolbeNex.Threading;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    
    internal class ExchangeStoreReference : EntryIdReference {
        private System.Guid _StoreId;
        
        private bool _IsLocalStore;
        
        private string _Path;
        
        private EmailAddressIdentifier _EmailIdentifier;
        
        private bool _IsDistributionList;
        
        public System.Guid StoreId {
            get {
                return _StoreId;
            }
        }
        
        /// <summary>
        /// The null url is concatenated as an empty string, so the path starts with
        /// "/-FlatUrlSpace-".
        /// </summary>
        public ExchangeStoreReference(byte[] buffer) : 
                this(new BinaryReader(new MemoryStream(buffer)), WindowsAddressBookEntryType.None, System.Guid.Empty, null) {
        }
        
        /// <summary>
        /// The first 32-bit field is skipped. The second picks the slot: 0, 1 and 2 map to
        /// EmailAddress1 to EmailAddress3, and any other number gives None.
        /// </summary>
        public ExchangeStoreReference(BinaryReader reader, System.Guid localStoreId, string url) {
            reader.ReadUInt32();
            switch (reader.ReadUInt32()) {
                case 0:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress1;
                    break;
                case 1:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress2;
                    break;
                case 2:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress3;
                    break;
                default:
                    _EmailIdentifier = EmailAddressIdentifier.None;
                    break;
            }
            ReadItemLocation(reader, url);
            _IsLocalStore = (_StoreId == localStoreId);
        }
        
        public ExchangeStoreReference(BinaryReader reader, WindowsAddressBookEntryType entryType, 
                    System.Guid localStoreId, string url) {
            // Only the e-mail index bits count here: an entry type of 83 masks to 80, giving
            // EmailAddress2, while NoEmailIndex (48) falls to None.
            switch (entryType & WindowsAddressBookEntryType.EmailIndexMask) {
                case WindowsAddressBookEntryType.EmailIndex1:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress1;
                    break;
                case WindowsAddressBookEntryType.EmailIndex2:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress2;
                    break;
                case WindowsAddressBookEntryType.EmailIndex3:
                    _EmailIdentifier = EmailAddressIdentifier.EmailAddress3;
                    break;
                default:
                    _EmailIdentifier = EmailAddressIdentifier.None;
                    break;
            }
            // Checks only that every bit of ContactDL (4) is set in the entry type.
            _IsDistributionList = (entryType & WindowsAddressBookEntryType.ContactDL) == WindowsAddressBookEntryType.ContactDL;
            ReadItemLocation(reader, url);
            _IsLocalStore = (_StoreId == localStoreId);
        }

        /// <summary>
        /// Layout read in order: a skipped 32-bit field, 16 bytes taken as _StoreId in Guid byte
        /// order, a skipped 16-bit field, a big-endian GUID, and a big-endian 64-bit item id.
        /// </summary>
        private void ReadItemLocation(BinaryReader reader, string baseUrl) {
            reader.ReadUInt32();
            _StoreId = new System.Guid(reader.ReadBytes(16));
            reader.ReadUInt16();
            System.Guid storeId = ReadGuid(reader);
            ulong uniqueId = SwapUInt64(reader.ReadUInt64());

            // 24 bytes are a 16-byte GUID plus an 8-byte id. With fewer left the folder part is
            // omitted and the path names the store entry alone.
            if (reader.BaseStream.Length - reader.BaseStream.Position >= 24) {
                System.Guid folderId = ReadGuid(reader);
                ulong folderUniqueId = SwapUInt64(reader.ReadUInt64());
                // {0:N} writes the GUID as 32 hex digits without hyphens and {1:x} writes
                // lowercase hex without leading zeros, so an id of 0x2A becomes "2a".
                _Path = string.Format(
                            CultureInfo.CurrentCulture, 
                            baseUrl + "/-FlatUrlSpace-/{0:N}-{1:x}/{2:N}-{3:x}", 
                            storeId, 
                            uniqueId, 
                            folderId, 
                            folderUniqueId);
            }
            else {
                _Path = string.Format(
                            CultureInfo.CurrentCulture, 
                            baseUrl + "/-FlatUrlSpace-/{0:N}-{1:x}", 
                            storeId,
                            uniqueId);
            }
        }

        /// <summary>
        /// The first three GUID fields are stored big-endian and are swapped; the last 8 bytes are
        /// taken as they are.
        /// </summary>
        private static System.Guid ReadGuid(BinaryReader reader) {
            int data1 = SwapInt(reader.ReadUInt32());
            short data2 = SwapShort(reader.ReadUInt16());
            short data3 = SwapShort(reader.ReadUInt16());
            return new System.Guid(data1, data2, data3, reader.ReadBytes(8));
        }

        private static short SwapShort(ushort value) {
            // Exchanges the two bytes, e.g. 0x1234 becomes 0x3412.
            return (short)(((value & 0xFF00) >> 8) | ((value & 0x00FF) << 8));
        }

        private static int SwapInt(uint value) {
            return (int)(((value & 0xFF000000) >> 24) | ((value & 0x00FF0000) >> 8)
                    | ((value & 0x000000FF) << 24) | ((value & 0x0000FF00) << 8));
        }

        /// <summary>
        /// Reverses all eight bytes by swapping within each half and then exchanging the halves:
        /// 0x0102030405060708 becomes 0x0807060504030201.
        /// </summary>
        private static ulong SwapUInt64(ulong value) {
            uint low = (uint)(value & uint.MaxValue);
            uint high = (uint)(value >> 32);
            low = ((low & 0xFF000000) >> 24) | ((low & 0x00FF0000) >> 8)
                        | ((low & 0x0000FF00) << 8) | ((low & 0x000000FF) << 24);
            high = ((high & 0xFF000000) >> 24) | ((high & 0x00FF0000) >> 8)
                        | ((high & 0x0000FF00) << 8) | ((high & 0x000000FF) << 24);
            return ((ulong)low << 32) | high;
        }
        
        /// <summary>
        /// Picks the item class from the entry-type flag, runs the item's refresh as a nested step,
        /// and yields the item as the result once it completes.
        /// </summary>
        protected override IEnumerable<OperationAction> ResolveInternal(Connection connection) {
            Item item;
            if (_IsDistributionList) {
                item = new DistributionList(_Path, connection);
                ((DistributionList)(item)).ResolveMembers = false;
            }
            else {
                item = new ContactItem(_Path, connection);
            }
            using (AsyncOperation operation = item.GetRefreshOperation()) {
                yield return new NestedOperation(operation, false, typeof(WebException));
                if (operation.Status == OperationStatus.RanToCompletion) {
                    yield return new OperationResult<IAddressListEntry>((IAddressListEntry)(object)item);
                }
                else {
                    WebException exception = (operation.Exception as WebException);
                    HttpWebResponse response = (exception != null) ? (exception.Response as HttpWebResponse) : null;
                    // A failure that is not a WebException, or an HTTP 404 response, yields a null
                    // result. Any other WebException is rethrown.
                    if ((exception == null) || ((response != null) && (response.StatusCode 
                                == HttpStatusCode.NotFound))) {
                        yield return new OperationResult<IAddressListEntry>(null);
                    }
                    else {
                        throw exception;
                    }
                }
            }
        }
    }
}
