using System;
using System.Collections.Generic;
using System.IO;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// The base class of all reference IDs used in the WebDAV provider module
	/// </summary>
	internal abstract class EntryIdReference
	{
		#region fields

		protected static readonly Guid ExchangeAddressBook = new Guid("c840a7dc-42c0-1a10-b4b9-08002b2fe182");
		protected static readonly Guid OneOffEntryId = new Guid("a41f2b81-a3be-1910-9d6e-00dd010f5402");
		protected static readonly Guid OutlookAddressBook = new Guid("0aaa42fe-c718-101a-e885-0b651c240000");
		protected static readonly Guid WindowsAddressBook = new Guid("d3ad91c0-9d51-11cf-a4a9-00aa0047faa4");

		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

		#endregion fields

		#region ctor

		/// <summary>
		/// Create a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class.
		/// </summary>
		protected EntryIdReference()
		{
		}

		#endregion

		#region methods

		protected abstract IEnumerable<OperationAction> ResolveInternal(Connection connection);

		/// <summary>
		/// Gets the binary content of the current reference.
		/// </summary>
		/// <returns>A new byte array that contains the binary representation of the reference.</returns>
		public abstract byte[] GetBinaryForm();

		/// <summary>
		/// Gets the resolve operation to resolve the reference to an <see cref="T:SolbeNex.Exchange.IAddressListEntry" />.
		/// </summary>
		/// <param name="connection">The <see cref="T:SolbeNex.Exchange.IConnection" /> that can be used to open the referred item.</param>
		/// <returns>The resulting operation.</returns>
		public AsyncOperation<IAddressListEntry> GetResolveOperation(Connection connection)
		{
			return new AsyncOperation<IAddressListEntry>("Resolve", ResolveInternal(connection), _OperationTracker);
		}

		#endregion

		#region static
		internal static EntryIdReference DecodeEntryId(byte[] buffer, Guid localStoreId, string baseAddress)
		{
			using(BinaryReader reader = new BinaryReader(new MemoryStream(buffer)))
			{
				return DecodeEntry(reader, localStoreId, baseAddress);
			}
		}

		/// <summary>
		/// Creates a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class from the given buffer.
		/// </summary>
		/// <param name="reader">The <see cref="T:System.IO.BinaryReader" /> to read the buffer from.</param>
		/// <param name="localStoreId">The GUID that identifies the local store the references were created from.</param>
		/// <param name="baseAddress">The current OWA server URL.</param>
		/// <returns>The resulting reference object.</returns>
		public static EntryIdReference DecodeEntry(BinaryReader reader, Guid localStoreId, string baseAddress)
		{
			reader.ReadUInt32(); // reserved, must be 0

			Guid providerGuid = new Guid(reader.ReadBytes(16));
			if(providerGuid == WindowsAddressBook)
			{
				return DecodeWindowsAddressBookEntry(reader, localStoreId, baseAddress);
			}
			else if(providerGuid == ExchangeAddressBook)
			{
				return new ActiveDirectoryReference(reader);
			}
			else if(providerGuid == OutlookAddressBook)
			{
				return ExchangeStoreReference.FromOutlookAddressBookEntry(reader, localStoreId, baseAddress);
			}
			else if(providerGuid == OneOffEntryId)
			{
				return new OneOffReference(reader);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		private static EntryIdReference DecodeWindowsAddressBookEntry(BinaryReader reader, Guid localStoreId, string baseAddress)
		{
			WindowsAddressBookEntryTypes entryType = (WindowsAddressBookEntryTypes)reader.ReadByte();
			WindowsAddressBookEntryTypes objectType = entryType & WindowsAddressBookEntryTypes.ObjectTypeMask;
			switch(objectType)
			{
				case WindowsAddressBookEntryTypes.None:
				case WindowsAddressBookEntryTypes.DirectoryDL:
				case WindowsAddressBookEntryTypes.DirectoryPerson:
					return EntryIdReference.DecodeEntry(reader, localStoreId, baseAddress);
				case WindowsAddressBookEntryTypes.ContactPerson:
				case WindowsAddressBookEntryTypes.ContactDL:
					return ExchangeStoreReference.FromWindowsAddressBookEntry(reader, entryType, localStoreId, baseAddress);
				default:
					throw new NotImplementedException();

			}
		}
		#endregion
	}
}
