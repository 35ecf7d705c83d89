using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using SolbeNex.Exchange.ActiveDirectory;
using SolbeNex.Threading;
using DistributionList = SolbeNex.Exchange.WebDav.DistributionList;
using Item = SolbeNex.Exchange.WebDav.Item;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// A reference ID to represent a contact or distribution list in a local Exchange store.
	/// </summary>
	internal class ExchangeStoreReference : EntryIdReference
	{
		#region fields

		private EmailAddressIdentifier _EmailIdentifier;
		private byte[] _EntryId;
		private bool _IsDistributionList;
		private bool _IsLocalStore;
		private string _Path;
		private Guid _StoreId;

		#endregion fields

		#region ctor

		private ExchangeStoreReference()
		{
		}

		#endregion ctor

		#region properties

		public Guid StoreId
		{
			get { return _StoreId; }
		}

		#endregion properties

		#region methods

		/// <summary>
		/// Creates a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class that references the given contact.
		/// </summary>
		/// <param name="item">The contact to reference.</param>
		/// <param name="emailIndex">The email address in the contact to reference.</param>
		/// <returns>The resulting reference ID.</returns>
		public static ExchangeStoreReference FromExchangeItem(ContactItem item, EmailAddressIdentifier emailIndex)
		{
			return new ExchangeStoreReference()
			{
				_EntryId = item.Properties.GetProperty(WellknownProperties.Item.EntryId).Value,
				_EmailIdentifier = emailIndex,
				_IsDistributionList = false
			};
		}

		/// <summary>
		/// Creates a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class that references the given distribution list.
		/// </summary>
		/// <param name="list">The list to reference.</param>
		/// <returns>The resulting reference ID.</returns>
		public static ExchangeStoreReference FromExchangeItem(DistributionList list)
		{
			return new ExchangeStoreReference()
			{
				_EntryId = list.Properties.GetProperty(WellknownProperties.Item.EntryId).Value,
				_EmailIdentifier = EmailAddressIdentifier.None,
				_IsDistributionList = true
			};
		}

		/// <summary>
		/// Gets a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class from the given binary representation.
		/// </summary>
		/// <param name="buffer">The byte array to read the reference from.</param>
		/// <returns>The resulting reference ID.</returns>
		public static ExchangeStoreReference FromByteArray(byte[] buffer)
		{
			return FromWindowsAddressBookEntry(new BinaryReader(new MemoryStream(buffer)), WindowsAddressBookEntryTypes.None, Guid.Empty, null);
		}

		public static ExchangeStoreReference FromOutlookAddressBookEntry(BinaryReader reader, Guid localStoreId, string address)
		{
			ExchangeStoreReference reference = new ExchangeStoreReference();

			reader.ReadUInt32();
			uint emailIndex = reader.ReadUInt32();
			switch(emailIndex)
			{
				case 0u:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress1;
					break;
				case 1u:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress2;
					break;
				case 2u:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress3;
					break;
				default:
					reference._EmailIdentifier = EmailAddressIdentifier.None;
					break;
			}

			reference.ReadItemLocation(reader, address);

			reference._IsLocalStore = reference._StoreId == localStoreId;

			return reference;
		}

		/// <summary>
		/// Gets a new instance of the <see cref="T:SolbeNex.Exchange.WebDav.EntryIdReference" /> class from the given Windows Address Book information.
		/// </summary>
		/// <param name="reader">The <see cref="T:System.IO.BinaryReader" /> to read the WAB entry from.</param>
		/// <param name="entryType">The type information of the WAB entry.</param>
		/// <param name="localStoreId">The GUID that identifies the local store the references were created from.</param>
		/// <param name="address">The current OWA server URL.</param>
		/// <returns>The resulting reference ID.</returns>
		public static ExchangeStoreReference FromWindowsAddressBookEntry(BinaryReader reader, WindowsAddressBookEntryTypes entryType, Guid localStoreId, string address)
		{
			ExchangeStoreReference reference = new ExchangeStoreReference();

			WindowsAddressBookEntryTypes emailIndex = entryType & WindowsAddressBookEntryTypes.EmailIndexMask;
			switch(emailIndex)
			{
				case WindowsAddressBookEntryTypes.EmailIndex1:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress1;
					break;
				case WindowsAddressBookEntryTypes.EmailIndex2:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress2;
					break;
				case WindowsAddressBookEntryTypes.EmailIndex3:
					reference._EmailIdentifier = EmailAddressIdentifier.EmailAddress3;
					break;
				default:
					reference._EmailIdentifier = EmailAddressIdentifier.None;
					break;
			}
			reference._IsDistributionList = (entryType & WindowsAddressBookEntryTypes.ContactDL) == WindowsAddressBookEntryTypes.ContactDL;

			reference.ReadItemLocation(reader, address);

			reference._IsLocalStore = reference._StoreId == localStoreId;

			return reference;
		}

		private void ReadItemLocation(BinaryReader reader, string baseAddress)
		{
			reader.ReadUInt32(); // reserved
			_StoreId = new Guid(reader.ReadBytes(16)); // MAPIStoreGUID
			reader.ReadUInt16(); // public folder guid present flags

			Guid folderGuid = ReadGuid(reader);
			ulong itemId = SwapUInt64(reader.ReadUInt64());

			if(reader.BaseStream.Length - reader.BaseStream.Position >= 24)
			{
				Guid parentFolderGuid = ReadGuid(reader);
				ulong parentItemId = SwapUInt64(reader.ReadUInt64());

				_Path = string.Format(CultureInfo.CurrentCulture, baseAddress + "/-FlatUrlSpace-/{0:N}-{1:x}/{2:N}-{3:x}", folderGuid, itemId, parentFolderGuid, parentItemId);
			}
			else
			{
				_Path = string.Format(CultureInfo.CurrentCulture, baseAddress + "/-FlatUrlSpace-/{0:N}-{1:x}", folderGuid, itemId);
			}
		}

		private static Guid ReadGuid(BinaryReader reader)
		{
			int data1 = SwapInt(reader.ReadUInt32());
			short data2 = SwapShort(reader.ReadUInt16());
			short data3 = SwapShort(reader.ReadUInt16());

			return new Guid(data1, data2, data3, reader.ReadBytes(8));
		}

		private static short SwapShort(ushort value)
		{
			return (short)((((value & 0xff00) >> 8) | ((value & 0x00ff) << 8)));
		}

		private static int SwapInt(uint value)
		{
			return (int)(((value & 0xFF000000) >> 24) | (((value & 0x00FF0000) >> 8)) | ((value & 0x0000FF00) << 8) | ((value & 0x000000FF) << 24));
		}

		private static ulong SwapUInt64(ulong value)
		{
			uint low = (uint)(value & uint.MaxValue);
			uint high = (uint)(value >> 32);

			low = ((low & 0xFF000000) >> 24) | ((low & 0x00FF0000) >> 8) | ((low & 0x0000FF00) << 8) | ((low & 0x000000FF) << 24);
			high = ((high & 0xFF000000) >> 24) | ((high & 0x00FF0000) >> 8) | ((high & 0x0000FF00) << 8) | ((high & 0x000000FF) << 24);

			return ((ulong)low << 32) | high;
		}

		protected override IEnumerable<OperationAction> ResolveInternal(Connection connection)
		{
			Item item;
			if(_IsDistributionList)
			{
				item = new DistributionList(_Path, connection);
				((DistributionList)item).ResolveMembers = false;
			}
			else
			{
				item = new ContactItem(_Path, connection);
			}
			AsyncOperation operation = item.GetRefreshOperation();
			yield return new NestedOperation(operation, new Type[] { typeof(WebException) });

			if(operation.OperationStatus == OperationStatus.Succeeded)
			{
				yield return new OperationResult<IAddressListEntry>((IAddressListEntry)item);
			}
			else
			{
				WebException exception = operation.Error as WebException;
				if(exception == null || (exception.Response is HttpWebResponse && ((HttpWebResponse)exception.Response).StatusCode == HttpStatusCode.NotFound))
				{
					yield return new OperationResult<IAddressListEntry>(null);
				}
				else
				{
					yield return new RethrowOperation(operation.Error);
				}
			}
		}

		/// <summary>
		/// Gets the binary content of the current reference.
		/// </summary>
		/// <returns>A new byte array that contains the binary representation of the reference.</returns>
		public override byte[] GetBinaryForm()
		{
			if(_EntryId == null)
			{
				throw new NotSupportedException("The binary form can only be constructed for references created from Exchange elements");
			}

			WindowsAddressBookEntryTypes entryFlags;
			using(MemoryStream stream = new MemoryStream())
			{
				using(BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(0); // clear flags
					writer.Write(EntryIdReference.WindowsAddressBook.ToByteArray());
					if(_IsDistributionList)
					{
						entryFlags = WindowsAddressBookEntryTypes.ContactDL | WindowsAddressBookEntryTypes.NoEmailIndex;
					}
					else
					{
						switch(_EmailIdentifier)
						{
							case EmailAddressIdentifier.EmailAddress1:
								entryFlags = WindowsAddressBookEntryTypes.EmailIndex1;
								break;
							case EmailAddressIdentifier.EmailAddress2:
								entryFlags = WindowsAddressBookEntryTypes.EmailIndex2;
								break;
							case EmailAddressIdentifier.EmailAddress3:
								entryFlags = WindowsAddressBookEntryTypes.EmailIndex3;
								break;
							default:
								throw new ArgumentException("emailIndex");
						}
						entryFlags |= WindowsAddressBookEntryTypes.ContactPerson;
					}
					writer.Write((byte)entryFlags);
					writer.Write(_EntryId);

					return stream.ToArray();
				}
			}
		}

		#endregion methods
	}
}
