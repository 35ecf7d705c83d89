/*
 * Holds the settings for reaching one mail server environment: default server name, credential,
 * security level, access method, authentication type and impersonation options, plus a
 * case-insensitive cookie cache keyed by string. A directory connection is built lazily on the
 * first read of ActiveDirectoryConnection from ActiveDirectoryServer, ConnectionSecurity,
 * Credential and UseGlobalCatalog. Once it exists, setting the server or the catalog flag throws,
 * so configure those first. The resolver is also created lazily, under a lock on the instance.
 * Dispose detaches the directory connection atomically and disposes it, and Close simply calls
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Threading;

using SolbeNex.Exchange.ActiveDirectory;
using SolbeNex.Exchange.Properties;
using System.Runtime.CompilerServices;

namespace SolbeNex.Exchange
{
	using Diagnostics;

	using DirectoryServices;

	using AD = DirectoryServices;

	/// <summary>
	/// Encapsulates the environment for access to one exchange environment.
	/// </summary>
	public class Connection : IDisposable
	{
		internal static Trace Trace = new Trace("solbenex.exchange");

		/// <summary>
		/// Built by the parameterless constructor, so it starts with the default network
		/// credentials, PreferSecure, Automatic authentication and no default server name; every
		/// caller shares this one instance.
		/// </summary>
		private static readonly Connection _DefaultConnection = new Connection();
		/// <summary>
		/// Static, so one value is shared by all instances; it stays 0 until set.
		/// </summary>
		private static int _SubscriptionPort;
		private readonly Dictionary<String, CookieCollection> _FormBasedAuthenticationCache;
		private readonly ImpersonationOptions _ImpersonationOptions = new ImpersonationOptions();
		private string _DefaultExchangeServerName;
		private string _ActiveDirectoryServer;
		private ConnectionSecurity _ConnectionSecurity;
		private NetworkCredential _Credential;
		/// <summary>
		/// Null until EnsureActiveDirectoryConnection first runs, and null again after Dispose;
		/// while it is non-null, the ActiveDirectoryServer and UseGlobalCatalog setters throw.
		/// </summary>
		private AD.Connection _ActiveDirectoryConnection;
		private bool _UseGlobalCatalog;
		private IActiveDirectoryResolver _ActiveDirectoryResolver;
		private ExchangeEnvironment _Environment;

		private AccessMethod _AccessMethod;

		/// <summary>
		/// Gets or sets the type of the authentication.
		/// </summary>
		/// <value>The type of the authentication.</value>
		public AuthenticationType AuthenticationType { get; set; }

		/// <summary>
		/// Gets or sets the subscription port.
		/// </summary>
		/// <value>The subscription port.</value>
		public static Int32 SubscriptionPort { get { return _SubscriptionPort; } set { _SubscriptionPort = value; } }

		/// <summary>
		/// Gets the impersonation options.
		/// </summary>
		/// <value>The impersonation options.</value>
		public ImpersonationOptions ImpersonationOptions { get { return _ImpersonationOptions; } }
		private Uri _FrontendServerUrl;
		///<summary>
		///Gets or defines the URL to a frontend server that should be used in OWA scenarios to avoid a detour via the backend server
		///</summary>
		public Uri FrontendServerUrl { get => _FrontendServerUrl; set => _FrontendServerUrl = value; }

		/// <summary>
		/// Gets the default connection.
		/// </summary>
		/// <value>The default connection.</value>
		public static Connection DefaultConnection { get { return _DefaultConnection; } }

		/// <summary>
		/// Gets or sets the environment.
		/// </summary>
		/// <value>The environment.</value>
		public ExchangeEnvironment Environment { get { return _Environment; } set { _Environment = value; } }

		/// <summary>
		/// Gets or sets the access method that will be used for accessing Exchange data.
		/// </summary>
		/// <value>The access method.</value>
		public AccessMethod AccessMethod { get { return _AccessMethod; } set { _AccessMethod = value; } }

		internal IActiveDirectoryResolver ActiveDirectoryResolver
		{
			get
			{
				// Locking the instance keeps two threads from each creating a resolver; only the
				// resolver is guarded here, not the directory connection.
				lock (this)
				{
					if (this._ActiveDirectoryResolver == null)
						this._ActiveDirectoryResolver = new ActiveDirectoryResolver(this);
					return this._ActiveDirectoryResolver;
				}
			}
		}
		
		internal IDictionary<String, CookieCollection> FormBasedAuthenticationCache
		{
			get { return _FormBasedAuthenticationCache; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the global address list for resolving E-Mail addresses.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [use global catalog]; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This property may only be changed prior to any resolvation of addresses, which means
		/// that a single instance must always be configured to either use the global catalog or 
		/// use the "old" way of reading data from AD.
		/// </remarks>
		public Boolean UseGlobalCatalog
		{
			get { return _UseGlobalCatalog; }
			set
			{
				// The flag is only read when the directory connection is created, so a change made
				// afterwards would have no effect; throwing makes that visible.
				if (_ActiveDirectoryConnection != null)
					throw new InvalidOperationException(Resources.CannotChangeADSettings);
				_UseGlobalCatalog = value;
			}
		}

		/// <summary>
		/// Gets the active directory connection.
		/// </summary>
		/// <value>The active directory connection.</value>
		public AD.Connection ActiveDirectoryConnection
		{
			get
			{
				EnsureActiveDirectoryConnection();
				return _ActiveDirectoryConnection;
			}
		}

		private void EnsureActiveDirectoryConnection()
		{
			// Returns early once built, so the server, security, credential and catalog settings
			// are captured only on the first call.
			if (_ActiveDirectoryConnection != null)
				return;

			// The third argument turns on TLS (LDAPS), which only RequireSecure demands; the
			// default PreferSecure uses plain LDAP.
			_ActiveDirectoryConnection = new AD.Connection(ActiveDirectoryServer, DirectoryIdentifierType.DomainController, ConnectionSecurity == ConnectionSecurity.RequireSecure, null)
			{
				DomainController = _ActiveDirectoryServer,
			};
			// Must follow the assignment above, because ConfigureCredential writes into
			// _ActiveDirectoryConnection.
			this.ConfigureCredential();
			if (UseGlobalCatalog)
			{
				// The OR keeps any locator flags already set and only adds the global catalog
				// requirement.
				_ActiveDirectoryConnection.SessionOptions.LocatorFlag |= LocatorFlags.GCRequired;
			}
		}

		private void ConfigureCredential()
		{
			// A null or empty user name falls back to the process's default network credentials;
			// both branches use Negotiate, so only the credential differs. A null Credential would
			// throw here.
			if (String.IsNullOrEmpty(Credential.UserName))
			{
				_ActiveDirectoryConnection.Credential = CredentialCache.DefaultNetworkCredentials;
				_ActiveDirectoryConnection.AuthenticationType = AuthType.Negotiate;
			}
			else
			{
				_ActiveDirectoryConnection.Credential = _Credential;
				_ActiveDirectoryConnection.AuthenticationType = AuthType.Negotiate;
			}
		}

		/// <summary>
		/// Gets or sets the name of the active directory server.
		/// </summary>
		/// <value>The name of the active directory server.</value>
		public string ActiveDirectoryServer
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _ActiveDirectoryServer; }
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Same guard as UseGlobalCatalog: the server name is only read when the directory
				// connection is created.
				if (_ActiveDirectoryConnection != null)
					throw new InvalidOperationException(Resources.CannotChangeADSettings);
				_ActiveDirectoryServer = value;
			}
		}

		/// <summary>
		/// Gets the name of the default exchange server.
		/// </summary>
		/// <value>The name of the default exchange server.</value>
		public string DefaultExchangeServerName { get { return _DefaultExchangeServerName; } set { _DefaultExchangeServerName = value; } }

		/// <summary>
		/// Gets or sets the connection security.
		/// </summary>
		/// <value>The connection security.</value>
		public ConnectionSecurity ConnectionSecurity { get { return _ConnectionSecurity; } set { _ConnectionSecurity = value; } }

		/// <summary>
		/// Gets or sets the credential.
		/// </summary>
		/// <value>The credential.</value>
		public NetworkCredential Credential { get { return _Credential; } set { _Credential = value; } }

		/// <summary>
		/// Default setting is <see cref="ConnectionSecurity.PreferSecure"/>
		/// </summary>
		/// <param name="defaultServer"></param>
		/// <param name="credential"></param>
		public Connection(string defaultServer, NetworkCredential credential)
			: this(credential)
		{
			// Runs after both chained constructors, so the credential is already stored and
			// Environment already exists for the call below.
			if (String.IsNullOrEmpty(defaultServer))
				throw new ArgumentNullException("defaultServer");
			this.DefaultExchangeServerName = defaultServer;
			// Hands the server name on to the environment, so DefaultExchangeServerName and the
			// environment's server start with the same value.
			this.Environment.SetExchangeWebServicesServer(defaultServer);
		}

		/// <summary>
		/// Creates a new instance of the class <see cref="Connection"/>.
		/// </summary>
		/// <param name="credential">The credential.</param>
		public Connection(NetworkCredential credential)
			: this()
		{
			// Replaces the default credentials set by the parameterless constructor; a null passed
			// here is stored as is.
			_Credential = credential;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="Connection"/> class.
		/// </summary>
		public Connection()
		{
			Credential = CredentialCache.DefaultNetworkCredentials;
			_ConnectionSecurity = ConnectionSecurity.PreferSecure;
			_Environment = new ExchangeEnvironment(this);
			// Keys compare ignoring case, so "Server1" and "SERVER1" share one cookie collection.
			_FormBasedAuthenticationCache = new Dictionary<string, CookieCollection>(StringComparer.OrdinalIgnoreCase);
			this.AuthenticationType = AuthenticationType.Automatic;
		}

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by this <see cref="Connection"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(Boolean disposing)
		{
			// With disposing false, the method returns without touching the directory connection,
			// because that is a managed object.
			if (!disposing)
				return;
			// Swapping in null atomically means a second Dispose sees null and skips disposing. A
			// later read of ActiveDirectoryConnection would then build a fresh connection, and the
			// AD setters work again.
			AD.Connection adConnection = Interlocked.Exchange(ref _ActiveDirectoryConnection, null);
			if (adConnection != null)
				adConnection.Dispose();
		}

		#endregion

		/// <summary>
		/// Frees all resources associated with this <see cref="Connection"/>.
		/// </summary>
		public void Close()
		{
			// Same effect as Dispose, including suppressing finalization.
			Dispose();
		}
	}
}
