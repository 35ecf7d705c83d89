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
        
        public ExchangeStoreReference(byte[] buffer) : 
                this(new BinaryReader(new MemoryStream(buffer)), (WindowsAddressBookEntryType)0, System.Guid.Empty, null) {
        }
        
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
            switch ((WindowsAddressBookEntryType)((byte)(((byte)entryType) & 112))) {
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
            _IsDistributionList = ((byte)(((byte)entryType) & 4)) == 4;
            ReadItemLocation(reader, url);
            _IsLocalStore = (_StoreId == localStoreId);
        }

        private void ReadItemLocation(BinaryReader reader, string baseUrl) {
            reader.ReadUInt32();
            _StoreId = new System.Guid(reader.ReadBytes(16));
            reader.ReadUInt16();
            System.Guid storeId = ReadGuid(reader);
            ulong uniqueId = SwapUInt64(reader.ReadUInt64());

            if (reader.BaseStream.Length - reader.BaseStream.Position >= 24) {
                System.Guid folderId = ReadGuid(reader);
                ulong folderUniqueId = SwapUInt64(reader.ReadUInt64());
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

        private static System.Guid ReadGuid(BinaryReader reader) {
            int swapInt = SwapInt(reader.ReadUInt32());
            short swapShort = SwapShort(reader.ReadUInt16());
            short swapShort2 = SwapShort(reader.ReadUInt16());
            return new System.Guid(swapInt, swapShort, swapShort2, reader.ReadBytes(8));
        }

        private static short SwapShort(ushort value) {
            ushort num = (ushort)((((ushort)(value & 65280)) >> 8) | (((ushort)(value & 255)) << 8));
            return (short)num;
        }

        private static int SwapInt(uint value) {
            uint num = ((((uint)(value & 4278190080U)) >> 24) | (((uint)(value & 16711680)) >> 8)) 
                    | (((value & 255U)) << 24) | (((uint)(value & 65280)) << 8);
            return (int)num;
        }

        private static ulong SwapUInt64(ulong value) {
            uint num = (uint)(value & uint.MaxValue);
            uint num2 = (uint)(value >> 32) & uint.MaxValue;
            num = ((((num & 4278190080U) >> 24) | ((num & 16711680) >> 8)) 
                        | ((num & 65280) << 8)) | (((uint)(num & 255)) << 24);
            num2 = ((((num2 & 4278190080U) >> 24) | ((num2 & 16711680) >> 8)) 
                        | ((num2 & 65280) << 8)) | (((uint)(num2 & 255)) << 24);
            ulong num3 = (((ulong)(num)) << 32) | ((ulong)(num2));
            return num3;
        }
        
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
