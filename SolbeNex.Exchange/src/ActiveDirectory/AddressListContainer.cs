/*
 * Holds two address list collections, the global lists and all lists, as plain settable properties
 * with no logic of their own; both stay null until a caller assigns them.
 */
using SolbeNex.Exchange.Properties;
using SolbeNex.DirectoryServices;

using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ActiveDirectory
{
	internal class AddressListContainer
	{
		private AddressListCollection _GlobalAddressLists;
		public AddressListCollection GlobalAddressLists
		{
			get
			{
				return _GlobalAddressLists;
			}
			set
			{
				_GlobalAddressLists = value;
			}
		}

		private AddressListCollection _AllAddressLists;
		public AddressListCollection AllAddressLists
		{
			get
			{
				return _AllAddressLists;
			}
			set
			{
				_AllAddressLists = value;
			}
		}
	}
}
