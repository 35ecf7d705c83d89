/*
 * Keys Exchange servers by distinguished name, so a server is looked up by its DN and the same DN
 * cannot be added twice.
 */
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;

using SolbeNex.Exchange.Properties;
using SolbeNex.DirectoryServices;
using SolbeNex.Data;

namespace SolbeNex.Exchange.ActiveDirectory
{
	internal class ServerCollection
		: KeyedCollection<string, ExchangeServer>
	{
		protected override string GetKeyForItem(ExchangeServer item)
		{
			return item.DistinguishedName;
		}
	}
}
