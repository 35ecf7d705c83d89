/*
 * Reads an Exchange server's settings from a loaded directory item. The constructor derives
 * capability flags from the version number once, while the role, canonical name and TCP address
 * are read from the item on each access. Role and canonical name return null when the attribute is
 * absent. The HTTP virtual server collection is created with a reference back to this server,
 * which it hands to every virtual server added to it.
 */
using System;
using System.Globalization;

using SolbeNex.Exchange.Properties;
using SolbeNex.DirectoryServices;
using SolbeNex.Data;

namespace SolbeNex.Exchange.ActiveDirectory
{
	using Item = SolbeNex.DirectoryServices.Item;

	internal class ExchangeServer
	{
		private readonly Item _ServerNode;

		public string DistinguishedName
		{
			get
			{
				return _ServerNode.DistinguishedName;
			}
		}

		internal ExchangeServer(Item serverNode)
		{
			_VirtualHttpServers = new HttpVirtualServerCollection(this);
			_ServerNode = serverNode;
			if (serverNode.Properties.Contains(WellknownProperties.ExchangeServer.VersionNumber))
			{
				int version = serverNode.Properties.GetProperty<int>(WellknownProperties.ExchangeServer.VersionNumber).Value;
				// A version number of 6944 or higher enables WebDavReplication; a lower or missing
				// version leaves _Capabilities with no flags.
				if (version >= 6944)
				{
					_Capabilities |= Capabilities.WebDavReplication;
				}
			}
		}

		private readonly Capabilities _Capabilities;
		private readonly HttpVirtualServerCollection _VirtualHttpServers;
		public HttpVirtualServerCollection VirtualHttpServers
		{
			get
			{
				return _VirtualHttpServers;
			}
		}

		public bool? IsFrontEndServer
		{
			get
			{
				if(!_ServerNode.Properties.Contains(WellknownProperties.ExchangeServer.ServerRole))
				{ return null; }

				int flags = _ServerNode.Properties.GetProperty<int>(WellknownProperties.ExchangeServer.ServerRole).Value;
				// Any nonzero role value counts as a front-end server, e.g. 1 gives true and 0
				// gives false.
				return flags != 0;
			}
		}

		public string CanonicalName
		{
			get
			{
				if (!_ServerNode.Properties.Contains(WellknownProperties.Common.CanonicalName))
				{ return null; }

				return _ServerNode.Properties.GetProperty<string>(WellknownProperties.Common.CanonicalName).Value;
			}
		}

		public string ServerAddress
		{
			get
			{
				// The first value carrying the prefix wins; later ones are ignored.
				foreach(string address in _ServerNode.Properties.GetMultiValuedProperty<string>(WellknownProperties.ExchangeServer.NetworkAddress).Values)
				{
					if(address.StartsWith("ncacn_ip_tcp:", StringComparison.OrdinalIgnoreCase))
					{
						// Drops the 13-character "ncacn_ip_tcp:" prefix, so "ncacn_ip_tcp:srv01"
						// yields "srv01".
						return address.Substring(13);
					}
				}

				// Reached when no value has the prefix, including when the list is empty.
				throw new ServerTcpIpAddressNotFoundException(
					string.Format(
						CultureInfo.CurrentCulture,
						Resources.ServerTcpIpAddressNotFoundException,
						_ServerNode.DistinguishedName));				
			}
		}
	}
}
