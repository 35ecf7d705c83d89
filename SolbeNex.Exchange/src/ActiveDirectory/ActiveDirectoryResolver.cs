using System;
using System.Collections.Generic;

using SolbeNex.Exchange.Properties;
using SolbeNex.Threading;
using SolbeNex.DirectoryServices;

namespace SolbeNex.Exchange.ActiveDirectory
{
	using Item = SolbeNex.DirectoryServices.Item;
	using Searcher = SolbeNex.DirectoryServices.Searcher;
	using SearchMode = SolbeNex.DirectoryServices.SearchMode;
	using SearchScope = System.DirectoryServices.Protocols.SearchScope;

	/// <summary>
	/// Reads the Exchange organisation from the Active Directory: the mailbox URLs of a user (home store,
	/// Exchange server, HTTP virtual servers and virtual directories), the default SMTP domain (recipient
	/// policies) and the address lists.
	/// </summary>
	internal class ActiveDirectoryResolver : IActiveDirectoryResolver
	{
		/// <summary>The folder path name of an HTTP virtual directory that shows the mailboxes.</summary>
		private const string MailboxHierarchyName = "MBX";
		private const string ExchangeContainer = "CN=Microsoft Exchange,CN=Services,";
		private const string HttpVirtualServerFilter = "(objectClass=protocolCfgHTTPServer)";
		private const string HttpVirtualDirectoryFilter = "(objectClass=protocolCfgHTTPVirtualDirectory)";
		private const string RecipientPolicyFilter = "(objectClass=msExchRecipientPolicy)";
		private const string AddressListFilter = "(objectClass=addressBookContainer)";
		private const string GlobalAddressLists = ",CN=All Global Address Lists,";
		private const string AllAddressLists = ",CN=All Address Lists,";
		private const string PrimarySmtpDomainPrefix = "SMTP:@";
		private const string SmtpPrefix = "smtp:";

		private readonly Connection _Connection;

		/// <summary>The servers read so far and the mailbox hierarchies on them; locked while changed or read.</summary>
		private readonly TopologyInformation _Topology = new TopologyInformation();

		private string _ExchangeContainer;
		private string _DefaultSmtpDomain;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActiveDirectoryResolver"/> class.
		/// </summary>
		/// <param name="connection">The connection whose directory connection is read.</param>
		public ActiveDirectoryResolver(Connection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException(nameof(connection));
			}
			_Connection = connection;
		}

		private SolbeNex.DirectoryServices.Connection DirectoryConnection
		{
			get
			{
				return _Connection.ActiveDirectoryConnection;
			}
		}

		#region Mailbox
		/// <summary>
		/// Gets an operation that resolves the URLs of the mailbox of the specified user; the first URL is the
		/// preferred one. The user is refreshed first when its home store was not loaded.
		/// </summary>
		/// <param name="user">The user whose mailbox is resolved.</param>
		public AsyncOperation<IList<Uri>> GetMailboxResolveOperation(ActiveDirectoryUser user)
		{
			if (user == null)
			{
				throw new ArgumentNullException(nameof(user));
			}
			return new AsyncOperation<IList<Uri>>(ResolveMailboxInternal(user));
		}

		private IEnumerable<OperationAction> ResolveMailboxInternal(ActiveDirectoryUser user)
		{
			if (user.BaseItem == null || !user.Properties.Contains(WellknownProperties.User.HomeMDB))
			{
				user.PropertiesToLoad.Add(WellknownProperties.User.HomeMDB);
				user.PropertiesToLoad.Add(WellknownProperties.User.ProxyAddresses);
				yield return new NestedOperation(user.GetRefreshOperation());
			}

			string homeMdb = user.Properties.GetPropertyValue(WellknownProperties.User.HomeMDB);
			if (string.IsNullOrEmpty(homeMdb))
			{
				throw new MailboxUrlResolutionFailedException(Resources.MailboxAddressResolutionFailedException);
			}

			Item store = new Item(homeMdb, DirectoryConnection);
			store.PropertiesToLoad.Add(WellknownProperties.User.OwningServer);
			yield return new NestedOperation(store.GetRefreshOperation());
			string serverDn = store.Properties.GetPropertyValue(WellknownProperties.User.OwningServer);
			if (string.IsNullOrEmpty(serverDn))
			{
				throw new MailboxUrlResolutionFailedException(Resources.MailboxAddressResolutionFailedException);
			}

			bool serverIsKnown;
			lock (_Topology)
			{
				serverIsKnown = _Topology.Servers.Contains(serverDn);
			}
			if (!serverIsKnown)
			{
				yield return new NestedOperation(new AsyncOperation(LoadServerInternal(serverDn)));
			}

			AsyncOperation<string> domainOperation = GetDefaultSmtpDomainOperation();
			yield return new NestedOperation(domainOperation);

			IList<string> addresses = user.Properties.GetMultiValuedPropertyValue(WellknownProperties.User.ProxyAddresses) ?? Array.Empty<string>();
			List<Uri> urls = new List<Uri>();
			lock (_Topology)
			{
				foreach (MailboxHierarchy hierarchy in _Topology.Hierarchies)
				{
					string localPart = hierarchy.IsDefaultMailboxStore
						? GetLocalPart(addresses, domainOperation.Result) ?? GetLocalPart(addresses, null)
						: GetLocalPart(addresses, hierarchy.Name);
					if (localPart != null)
					{
						// the replicate on the user's server, else the first one (front end servers first)
						Uri url = new Uri(hierarchy.Replicates[serverDn], Uri.EscapeDataString(localPart) + "/");
						urls.Insert(hierarchy.IsDefaultMailboxStore ? 0 : urls.Count, url);
					}
				}
			}

			if (urls.Count == 0)
			{
				throw new MailboxUrlResolutionFailedException(Resources.MailboxAddressResolutionFailedException);
			}
			if (_Connection.FrontendServerUrl != null)
			{
				Uri frontend = _Connection.FrontendServerUrl;
				urls.Insert(0, new UriBuilder(urls[0]) { Scheme = frontend.Scheme, Host = frontend.Host, Port = frontend.Port }.Uri);
			}
			yield return new OperationResult<IList<Uri>>(urls.AsReadOnly());
		}

		/// <summary>
		/// Reads an Exchange server, its HTTP virtual servers and their mailbox virtual directories into the topology.
		/// </summary>
		private IEnumerable<OperationAction> LoadServerInternal(string serverDn)
		{
			AsyncOperation<ExchangeServer> serverOperation = new ExchangeServerManager(DirectoryConnection).GetGetExchangeServerOperation(serverDn);
			yield return new NestedOperation(serverOperation);
			ExchangeServer server = serverOperation.Result;

			Searcher virtualServers = new Searcher(serverDn, DirectoryConnection, WellknownProperties.Common.CanonicalName,
				WellknownProperties.VirtualSmtpServer.ServerBindings, WellknownProperties.VirtualHttpDirectory.Url);
			virtualServers.Constraints = HttpVirtualServerFilter;
			yield return new NestedOperation(virtualServers.GetFindOperation(SearchMode.FindAll, false));

			List<KeyValuePair<string, Uri>> mailboxRoots = new List<KeyValuePair<string, Uri>>();
			foreach (Item item in virtualServers.SearchResult)
			{
				HttpVirtualServer virtualServer = new HttpVirtualServer(item);
				server.VirtualHttpServers.Add(virtualServer);

				Searcher directories = new Searcher(item.DistinguishedName, DirectoryConnection, WellknownProperties.Common.CanonicalName,
					WellknownProperties.VirtualHttpDirectory.HierarchyName, WellknownProperties.User.DefaultDomain);
				directories.Constraints = HttpVirtualDirectoryFilter;
				directories.Scope = SearchScope.OneLevel;
				yield return new NestedOperation(directories.GetFindOperation(SearchMode.FindAll, false));

				foreach (Item directory in directories.SearchResult)
				{
					if (!MailboxHierarchyName.Equals(directory.Properties.GetPropertyValue(WellknownProperties.VirtualHttpDirectory.HierarchyName), StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					UriBuilder builder = new UriBuilder();
					virtualServer.ApplyServerBinding(builder);
					builder.Path = builder.Path.TrimEnd('/') + "/" + directory.Properties.GetPropertyValue(WellknownProperties.Common.CanonicalName) + "/";
					string domain = directory.Properties.GetPropertyValue(WellknownProperties.User.DefaultDomain);
					mailboxRoots.Add(new KeyValuePair<string, Uri>(string.IsNullOrEmpty(domain) ? MailboxHierarchyName : domain, builder.Uri));
				}
			}

			lock (_Topology)
			{
				if (!_Topology.Servers.Contains(serverDn))
				{
					_Topology.Servers.Add(server);
					foreach (KeyValuePair<string, Uri> root in mailboxRoots)
					{
						if (!_Topology.Hierarchies.Contains(root.Key))
						{
							_Topology.Hierarchies.Add(new MailboxHierarchy(root.Key));
						}
						ReplicateCollection replicates = _Topology.Hierarchies[root.Key].Replicates;
						replicates.Add(root.Value, server.IsFrontEndServer == true, serverDn);
						replicates.Sort();
					}
				}
			}
		}

		/// <summary>
		/// Gets the local part of the user's SMTP address in the specified domain, or of the primary SMTP
		/// address if <paramref name="domain"/> is null; null if there is none.
		/// </summary>
		private static string GetLocalPart(IList<string> proxyAddresses, string domain)
		{
			foreach (string address in proxyAddresses)
			{
				int at = address.LastIndexOf('@');
				if (at <= SmtpPrefix.Length || !address.StartsWith(SmtpPrefix, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (domain == null ? address.StartsWith(SmtpPrefix.ToUpperInvariant(), StringComparison.Ordinal)
					: string.Equals(address.Substring(at + 1), domain, StringComparison.OrdinalIgnoreCase))
				{
					return address.Substring(SmtpPrefix.Length, at - SmtpPrefix.Length);
				}
			}
			return null;
		}
		#endregion

		#region Default SMTP domain
		/// <summary>
		/// Gets an operation that reads the default SMTP domain: the domain of the first primary SMTP address
		/// (<c>SMTP:@domain</c>) of the recipient policies; null if there is none.
		/// </summary>
		public AsyncOperation<string> GetDefaultSmtpDomainOperation()
		{
			return new AsyncOperation<string>(GetDefaultSmtpDomainInternal());
		}

		private IEnumerable<OperationAction> GetDefaultSmtpDomainInternal()
		{
			if (_DefaultSmtpDomain == null)
			{
				Searcher policies = new Searcher(DirectoryConnection, WellknownProperties.RecipientPolicy.GatewayProxy);
				policies.Constraints = RecipientPolicyFilter;
				yield return new NestedOperation(new AsyncOperation(FindInExchangeContainerInternal(policies)));

				foreach (Item policy in policies.SearchResult)
				{
					foreach (string proxy in policy.Properties.GetMultiValuedPropertyValue(WellknownProperties.RecipientPolicy.GatewayProxy) ?? Array.Empty<string>())
					{
						if (_DefaultSmtpDomain == null && proxy.StartsWith(PrimarySmtpDomainPrefix, StringComparison.Ordinal))
						{
							_DefaultSmtpDomain = proxy.Substring(PrimarySmtpDomainPrefix.Length);
						}
					}
				}
			}
			yield return new OperationResult<string>(_DefaultSmtpDomain);
		}
		#endregion

		#region Address lists
		/// <summary>
		/// Gets an operation that finds the global address lists and all other address lists of the organisation.
		/// </summary>
		public AsyncOperation<AddressListContainer> GetFindAddressListOperation()
		{
			return new AsyncOperation<AddressListContainer>(FindAddressListsInternal());
		}

		private IEnumerable<OperationAction> FindAddressListsInternal()
		{
			Searcher searcher = new Searcher(DirectoryConnection, WellknownProperties.Common.CanonicalName);
			searcher.Constraints = AddressListFilter;
			yield return new NestedOperation(new AsyncOperation(FindInExchangeContainerInternal(searcher)));

			AddressListContainer container = new AddressListContainer();
			container.GlobalAddressLists = new AddressListCollection();
			container.AllAddressLists = new AddressListCollection();
			foreach (Item item in searcher.SearchResult)
			{
				AddressList list = new AddressList(item.Properties.GetPropertyValue(WellknownProperties.Common.CanonicalName), item.DistinguishedName, _Connection);
				if (item.DistinguishedName.IndexOf(GlobalAddressLists, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					container.GlobalAddressLists.Add(list);
				}
				else if (item.DistinguishedName.IndexOf(AllAddressLists, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					container.AllAddressLists.Add(list);
				}
			}
			yield return new OperationResult<AddressListContainer>(container);
		}
		#endregion

		/// <summary>
		/// Runs the searcher on the Exchange container of the configuration naming context (read from the root DSE once).
		/// </summary>
		private IEnumerable<OperationAction> FindInExchangeContainerInternal(Searcher searcher)
		{
			if (_ExchangeContainer == null)
			{
				Item rootDse = new Item(string.Empty, DirectoryConnection);
				rootDse.PropertiesToLoad.Add(WellknownProperties.RootDse.ConfigurationNamingContext);
				yield return new NestedOperation(rootDse.GetRefreshOperation());
				_ExchangeContainer = ExchangeContainer + rootDse.Properties.GetPropertyValue(WellknownProperties.RootDse.ConfigurationNamingContext);
			}
			searcher.SearchRoot = _ExchangeContainer;
			yield return new NestedOperation(searcher.GetFindOperation(SearchMode.FindAll, false));
		}
	}
}
