/*
 * Wraps a directory item describing an HTTP virtual server and applies its address to a URI.
 * ApplyServerBinding prefers the item's URL; without one it parses the first server binding,
 * falling back to the owning server's TCP address when the binding has no host. That fallback
 * needs Server, which HttpVirtualServerCollection sets when the item is added.
 */
using System;
using System.Collections.Generic;
using SolbeNex.DirectoryServices;
using SolbeNex.Data;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.ActiveDirectory
{
	using Item = SolbeNex.DirectoryServices.Item;

	internal class HttpVirtualServer
	{
		private Item _BaseItem;

		private ExchangeServer _Server;
		internal ExchangeServer Server
		{
			get
			{
				return _Server;
			}
			set
			{
				_Server = value;
			}
		}

		public string Id
		{
			get
			{
				return _BaseItem.Properties.GetProperty<string>(WellknownProperties.Common.CanonicalName).Value;
			}
		}

		public HttpVirtualServer(Item baseItem)
		{
			_BaseItem = baseItem;
		}

		public void ApplyServerBinding(UriBuilder builder)
		{
			// With a URL, the host, scheme, path and port are all copied from it and the network
			// binding is not consulted.
			if (!string.IsNullOrEmpty(Url))
			{
				UriBuilder urlBuilder = new UriBuilder(Url);
				builder.Host = urlBuilder.Host;
				builder.Scheme = urlBuilder.Scheme;
				builder.Path = urlBuilder.Path;
				builder.Port = urlBuilder.Port;
				return;
			}

			string[] parts = NetworkBinding.Split(':');
			if (parts.Length < 3 || string.IsNullOrEmpty(parts[2]))
			{
				builder.Host = string.IsNullOrEmpty(parts[0]) ? _Server.ServerAddress : parts[0];
			}
			else
			{
				builder.Host = parts[2];
			}
			// A missing port or port 80 leaves the builder's port unchanged.
			if (parts.Length > 1 && !string.IsNullOrEmpty(parts[1]) && (parts[1] != "80"))
			{
				builder.Port = int.Parse(parts[1]);
			}
		}

		public string Binding
		{
			get
			{
				// Only a null URL falls back to the network binding.
				return Url ?? NetworkBinding;
			}
		}

		/* Non Public Api */

		private string NetworkBinding
		{
			get
			{
				// Only the first binding is used; when there are none, the empty string makes
				// ApplyServerBinding use the server address.
				IList<string> bindings = _BaseItem.Properties.GetMultiValuedPropertyValue<string>(WellknownProperties.VirtualSmtpServer.ServerBindings);
				if (bindings != null && bindings.Count > 0)
				{
					return bindings[0];
				}
				else
				{
					return string.Empty;
				}
			}
		}

		private string Url
		{
			get
			{
				return _BaseItem.Properties.GetPropertyValue<string>(WellknownProperties.VirtualHttpDirectory.Url);
			}
		}
	}
}
