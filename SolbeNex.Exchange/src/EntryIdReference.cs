/*
 * Decodes a stored address entry identifier into a reference that can later be resolved to an
 * address list entry. The bytes are read in order: four leading bytes are skipped, a 16-byte
 * provider identifier picks the decoder, and each decoder consumes the rest of the stream. Wrapper
 * entries recurse into a nested identifier, and one-off entries carry a display name, address and
 * address type inline, resolving without contacting the server. Unknown providers or entry types
 * raise NotSupportedException.
 */
using System.IO;
using System.Text;

namespace SolbeNex.Exchange
{
    using System;
    using System.Collections.Generic;

    using SolbeNex.Exchange.WebDav;
    using SolbeNex.Threading;

    abstract class  EntryIdReference
    {
        static readonly Guid ExchangeAddressBook = new Guid("c840a7dc-42c0-1a10-b4b9-08002b2fe182");
        static readonly Guid OutlookAddressBook = new Guid("0aaa42fe-c718-101a-e885-0b651c240000");
        static readonly Guid OneOffEntryId = new Guid("a41f2b81-a3be-1910-9d6e-00dd010f5402");

        static readonly Guid WindowsAddressBook = new Guid("d3ad91c0-9d51-11cf-a4a9-00aa0047faa4");

        protected abstract IEnumerable<OperationAction> ResolveInternal(Connection connection);

        public AsyncOperation<IAddressListEntry> GetResolveOperation(Connection connection)
        {
            return new AsyncOperation<IAddressListEntry>(this.ResolveInternal(connection));
        }

        internal static EntryIdReference DecodeEntryId(byte[] buffer, Guid localStoreId, string baseUrl)
        {
            // Disposing the reader also closes the MemoryStream over the buffer.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer)))
            {
                return DecodeEntry(reader, localStoreId, baseUrl);
            }
        }

        static EntryIdReference DecodeEntry(BinaryReader reader, Guid localStoreId, string baseUrl)
        {
            reader.ReadUInt32();
            // These 16 bytes are compared with the four provider constants; Guid's byte-array
            // constructor takes the first three fields in little-endian order.
            Guid providerUID = new Guid(reader.ReadBytes(16));
            if (providerUID == WindowsAddressBook)
            {
                return DecodeWindowsAddressBookEntry(reader, localStoreId, baseUrl);
            }
            else if (providerUID == ExchangeAddressBook)
            {
                return DecodeActiveDirectoryEntry(reader);
            }
            else if (providerUID == OutlookAddressBook)
            {
                return new ExchangeStoreReference(reader, localStoreId, baseUrl);
            }
            else if (providerUID == OneOffEntryId)
            {
                return new OneOffReference(reader);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        static EntryIdReference DecodeWindowsAddressBookEntry(BinaryReader reader, Guid localStoreId, string baseUrl)
        {
            WindowsAddressBookEntryType entryType = (WindowsAddressBookEntryType)reader.ReadByte();
            // Only the low four bits choose the case; for contact entries, the full byte with its
            // upper bits is what ExchangeStoreReference receives.
            switch (entryType & WindowsAddressBookEntryType.ObjectTypeMask)
            {
                case WindowsAddressBookEntryType.None:
                case WindowsAddressBookEntryType.DirectoryPerson:
                case WindowsAddressBookEntryType.DirectoryDL:
                    // These kinds wrap another complete identifier, so decoding starts again from
                    // its four leading bytes and provider identifier.
                    return DecodeEntry(reader, localStoreId, baseUrl);
                case WindowsAddressBookEntryType.ContactPerson:
                case WindowsAddressBookEntryType.ContactDL:
                    return DecodeExchangeAddressBookEntry(reader, entryType, localStoreId, baseUrl);
                default:
                    throw new NotSupportedException();
            }
        }

        static EntryIdReference DecodeActiveDirectoryEntry(BinaryReader reader)
        {
            return new ActiveDirectoryReference(reader);
        }

        static EntryIdReference DecodeExchangeAddressBookEntry(BinaryReader reader, WindowsAddressBookEntryType entryType, Guid localStoreId, string baseUrl)
        {
            return new ExchangeStoreReference(reader, entryType, localStoreId, baseUrl);
        }
    }

    class OneOffReference : EntryIdReference
    {
        const uint UnicodeFlag = 0x80000000;

        EmailAddress _Address;

        public OneOffReference(BinaryReader reader)
        {
            uint flags = reader.ReadUInt32();
            // When the top bit of the flags is set, the strings are UTF-16 little-endian;
            // otherwise they are single-byte ASCII.
            Encoding encoding = ((flags & UnicodeFlag) == UnicodeFlag) ? Encoding.Unicode : Encoding.ASCII;

            string displayName = ReadString(reader, encoding);
            string address = ReadString(reader, encoding);
            string addressType = ReadString(reader, encoding);
            // The strings are stored as display name, address, then address type, while
            // EmailAddress takes the type before the address.
            _Address = new EmailAddress(displayName, addressType, address);
        }

        static string ReadString(BinaryReader reader, Encoding encoding)
        {
            Stream stream = reader.BaseStream;

            // Decodes every remaining byte, cuts the text at the first NUL, then moves the stream
            // just past that string and its terminator. For ASCII "Bob" followed by a zero byte
            // the position advances 4; in UTF-16 the same text advances 8. If no NUL is found, the
            // string takes all remaining text.
            int i = (int)stream.Position;
            Byte[] buffer = new Byte[stream.Length - i];
            stream.Read(buffer, 0, buffer.Length);
            Char[] chars = encoding.GetChars(buffer);
            int length = 0;
            while (length < chars.Length && chars[length] != '\0')
            {
                length++;
            }
            string s = new String(chars, 0, length);
            i += encoding.GetByteCount(s + '\0');
            stream.Position = i;
            return s;
        }

        protected override IEnumerable<OperationAction> ResolveInternal(Connection connection)
        {
            // The address was decoded up front, so resolving yields it at once and never uses the
            // connection.
            yield return new OperationResult<IAddressListEntry>(_Address);
        }
    }
}
