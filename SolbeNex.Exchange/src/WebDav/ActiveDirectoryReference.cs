using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.ActiveDirectory;
using SolbeNex.Threading;
using ActiveDirectoryUser = SolbeNex.Exchange.ActiveDirectory.User;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Represents a reference to an entry in Active Directory.
	/// </summary>
	class ActiveDirectoryReference : EntryIdReference
	{
		#region fields

		private readonly bool _IsDistributionList;
		private readonly string _LegacyExchangeDN;

		#endregion fields

		#region ctor

		/// <summary>
		/// Initializes a new instance of the ActiveDirectoryReference class.
		/// </summary>
		/// <param name="legacyExchangeDn">The legacy Exchange DN of the item to reference.</param>
		/// <param name="isDistributionList">Specifies whether the referenced item is a distribution list.</param>
		public ActiveDirectoryReference(string legacyExchangeDn, bool isDistributionList)
		{
			_LegacyExchangeDN = legacyExchangeDn;
			_IsDistributionList = isDistributionList;
		}

		/// <summary>
		/// Initializes a new instance of the ActiveDirectoryReference class based on the specified <see cref="T:System.IO.BinaryReader" />.
		/// </summary>
		/// <param name="reader">The <see cref="T:System.IO.BinaryReader" /> to read the data from.</param>
		public ActiveDirectoryReference(BinaryReader reader)
		{
			reader.ReadUInt32(); // reserved
			_IsDistributionList = Convert.ToBoolean(reader.ReadUInt32());

			string data = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
			if(data.EndsWith("\0"))
			{
				_LegacyExchangeDN = data.Substring(0, data.Length - 1);
			}
			else
			{
				_LegacyExchangeDN = data;
			}
		}

		#endregion ctor

		#region methods

		/// <summary>
		/// Gets the resolve operation to resolve the reference to an <see cref="T:SolbeNex.Exchange.IAddressListEntry" />.
		/// </summary>
		/// <param name="connection">The <see cref="T:SolbeNex.Exchange.IConnection" /> that can be used to open the referred item.</param>
		/// <returns>The resulting operation.</returns>
		protected override IEnumerable<OperationAction> ResolveInternal(Connection connection)
		{
			PrincipalResolver resolver = new PrincipalResolver("", connection.ActiveDirectoryConnection);
			resolver.Filter = string.Format("{0}={1}", ActiveDirectory.WellknownProperties.User.LegacyExchangeDN, EscapeFilterValue(_LegacyExchangeDN));
			resolver.FilterType = FilterType.SimpleLdapFilter;
			resolver.ResolveTypes = ResolveTypes.User | ResolveTypes.Group | ResolveTypes.Contacts;
			resolver.PropertiesToLoad.Add(ActiveDirectory.WellknownProperties.User.HomeMDB);
			resolver.PropertiesToLoad.Add(ActiveDirectory.WellknownProperties.User.ProxyAddresses);
			resolver.PropertiesToLoad.Add(Constants.Common.DisplayName);
			resolver.PropertiesToLoad.Add(ActiveDirectory.WellknownProperties.User.LegacyExchangeDN);
			resolver.SearchMode = SolbeNex.DirectoryServices.SearchMode.FindAll;
			yield return new NestedOperation(resolver.GetFindOperation());

			if(resolver.SearchResult.Count == 0)
			{
				yield return new OperationResult<IAddressListEntry>(null);
				yield break;
			}

			ActiveDirectoryPrincipal principal = resolver.SearchResult[0];
			if(principal is SolbeNex.DirectoryServices.ActiveDirectoryUser)
			{
				yield return new OperationResult<IAddressListEntry>(new ActiveDirectoryUser((SolbeNex.DirectoryServices.ActiveDirectoryUser)principal, connection));
			}
			else if(principal is ActiveDirectoryContact)
			{
				yield return new OperationResult<IAddressListEntry>(new ActiveDirectory.Contact((ActiveDirectoryContact)principal));
			}
			else
			{
				yield return new OperationResult<IAddressListEntry>(new ActiveDirectory.Group((ActiveDirectoryGroup)principal));
			}
		}

		private static string EscapeFilterValue(string value)
		{
			if(value == null)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder(value.Length);
			foreach(char c in value)
			{
				switch(c)
				{
					case '\\': builder.Append(@"\5c"); break;
					case '*': builder.Append(@"\2a"); break;
					case '(': builder.Append(@"\28"); break;
					case ')': builder.Append(@"\29"); break;
					case '\0': builder.Append(@"\00"); break;
					default: builder.Append(c); break;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Gets the binary content of the current reference.
		/// </summary>
		/// <returns>A new byte array that contains the binary representation of the reference.</returns>
		public override byte[] GetBinaryForm()
		{
			using(MemoryStream stream = new MemoryStream())
			{
				using(BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII))
				{
					writer.Write((uint)0); // four-byte flags section, must be set to 0
					writer.Write(WindowsAddressBook.ToByteArray()); // Windows Address Book Entries (d3ad91c0-9d51-11cf-a4a9-00aa0047faa4)
					WindowsAddressBookEntryTypes flags = (_IsDistributionList ? WindowsAddressBookEntryTypes.DirectoryDL : WindowsAddressBookEntryTypes.DirectoryPerson)
						| WindowsAddressBookEntryTypes.NoEmailIndex
						| WindowsAddressBookEntryTypes.Outlook;
					writer.Write((byte)flags);
					writer.Write((uint)0); // reserved

					writer.Write(ExchangeAddressBook.ToByteArray());
					writer.Write((uint)1);

					writer.Write(_IsDistributionList ? 1 : 0);
					writer.Write(Encoding.ASCII.GetBytes(_LegacyExchangeDN));
					writer.Write('\0');
				}

				return stream.ToArray();
			}
		}

		#endregion methods
	}
}
