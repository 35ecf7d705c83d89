/*
 * Keys HTTP virtual servers by Id and points each inserted or replaced item at the owning server,
 * which ApplyServerBinding relies on.
 */
using System.Collections.ObjectModel;
using SolbeNex.DirectoryServices;

namespace SolbeNex.Exchange.ActiveDirectory
{
	internal class HttpVirtualServerCollection
		: KeyedCollection<string, HttpVirtualServer>
	{
		ExchangeServer _Server;

		public HttpVirtualServerCollection(ExchangeServer server)
		{
			_Server = server;
		}

		protected override string GetKeyForItem(HttpVirtualServer item)
		{
 			return item.Id;
		}

		protected override void InsertItem(int index, HttpVirtualServer item)
		{
			// The base insert runs first, so an item rejected there, for example one with a
			// duplicate key, never gets Server assigned.
			base.InsertItem(index, item);
			item.Server = _Server;
		}

		protected override void SetItem(int index, HttpVirtualServer item)
		{
			base.SetItem(index, item);
			item.Server = _Server;
		}
	}
}
