/*
 * Holds an e-mail address that a one-off entry ID carries inline. EntryIdReference.DecodeEntry
 * reads the header and provider GUID, then passes the reader to the BinaryReader constructor. That
 * constructor reads a flags word and three null-terminated strings: display name, address type and
 * address. GetBinaryForm writes the same layout back, header and GUID included. Resolving returns
 * the stored address directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolbeNex.Threading;
using SolbeNex.Exchange.ActiveDirectory;

namespace SolbeNex.Exchange.WebDav
{
	internal class OneOffReference : EntryIdReference
	{
		private const uint UnicodeEncoding = 0x80000000;

		private readonly EmailAddress _Address;
		private readonly uint _Flags;

		public OneOffReference(BinaryReader reader)
		{
			_Flags = reader.ReadUInt32();
			Encoding encoding = ((_Flags & UnicodeEncoding) == UnicodeEncoding) ? Encoding.Unicode : Encoding.ASCII;
			string displayName = ReadString(reader, encoding);
			string addressType = ReadString(reader, encoding);
			string eMailAddress = ReadString(reader, encoding);
			_Address = new EmailAddress(displayName, eMailAddress, addressType);
		}

		public OneOffReference(EmailAddress address)
		{
			_Address = address;
			// 0x90010000 includes the 0x80000000 bit, so references built from an address write
			// their strings in UTF-16.
			_Flags = 0x90010000;
		}

		private static string ReadString(BinaryReader reader, Encoding encoding)
		{
			Stream stream = reader.BaseStream;

			int current = (int)stream.Position;

			byte[] buffer = new byte[stream.Length - current];
			stream.Read(buffer, 0, buffer.Length);

			char[] chars = encoding.GetChars(buffer);

			int length = 0;
			while(length < chars.Length && chars[length] != 0)
			{
				length++;
			}

			string value = new string(chars, 0, length);

			// Moves the stream to just past this string and its terminator, so the next call
			// starts at the next field. For example, "Bob" in UTF-16 advances 8 bytes. If no null
			// is found, the whole remainder becomes the value.
			current += encoding.GetByteCount(value + "\0");
			stream.Position = current;
			return value;
		}

		protected override IEnumerable<OperationAction> ResolveInternal(Connection connection)
		{
			yield return new OperationResult<IAddressListEntry>(_Address);
		}

		public override byte[] GetBinaryForm()
		{
			using(MemoryStream stream = new MemoryStream())
			{
				using(BinaryWriter writer = new BinaryWriter(stream))
				{
					Encoding encoding = ((_Flags & UnicodeEncoding) == UnicodeEncoding) ? Encoding.Unicode : Encoding.ASCII;
					writer.Write((uint)0); // reserved, must be 0
					writer.Write(OneOffEntryId.ToByteArray()); // ProviderUID, always A41F2B81-A3BE-1910-9D6E-00DD010F5402
					writer.Write(_Flags);
					WriteString(_Address.DisplayName, encoding, writer);
					WriteString(_Address.AddressType, encoding, writer);
					WriteString(_Address.Address, encoding, writer);

					return stream.ToArray();
				}
			}
		}

		private static void WriteString(string value, Encoding encoding, BinaryWriter writer)
		{
			// A null value is written as an empty string, so that field is only its terminator:
			// one byte in ASCII, two in UTF-16.
			writer.Write(encoding.GetBytes(value ?? string.Empty));
			writer.Write(encoding.GetBytes("\0"));
		}
	}
}
