namespace SolbeNex.DirectoryServices
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.DirectoryServices.Protocols;
	using System.Linq;
	using System.Net;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Principal;
	using System.Text.RegularExpressions;
	using System.Threading;

	using SolbeNex.Threading;

	/// <summary>
	/// 	Provides access to an Active Directory domain.
	/// </summary>
	public sealed class Connection : IDisposable
	{
		/// <summary>
		/// 	Specifies a regular expression that allows to parse the Subject Alternative Name field of a X.509 certificate.
		/// </summary>
		static readonly Regex _SubjectAlternativeNameParser = new Regex(@"^DNS Name=(.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

		#region Private Variables
			/// <summary>
			/// 	Specifies the LDAP connection.
			/// </summary>
			private LdapConnection _Connection;

			/// <summary>
			/// 	Specifies whether the connection is initializing itself. If the connection is already initializing itself, 1 is specified. If the connection is not yet initialized, 0 is specified.
			/// </summary>
			private int _Initializing = 0;

			/// <summary>
			/// 	Specifies whether this instance is initialized. <b>true</b> if this instance is initialized; otherwise <b>false</b>.
			/// </summary>
			private bool _Initialized = false;

			/// <summary>
			/// 	Specifies an event that is set once the connection has initialized.
			/// </summary>
			private readonly ManualResetEvent _InitializationWaitHandle = new ManualResetEvent(false);

			private DirectoryServiceConnectionSafeHandle _DirectoryConnection;
		#endregion

		#region Properties
			/// <summary>
			/// 	Gets or sets the name of the domain controller that is used to communicate with.
			/// </summary>
			/// <value>The name of the domain controller.</value>
			public string DomainController { get; set; }

			internal DirectoryServiceConnectionSafeHandle DirectoryConnection
			{
				[DebuggerStepThrough]
				get
				{
					this.EnsureNativeDirectoryConnection();

					return this._DirectoryConnection;
				}
			}

			private void EnsureNativeDirectoryConnection()
			{
				lock (this.NativeConnectionLock)
				{
					if (this._DirectoryConnection is null == false)
					{
						return;
					}

					this._DirectoryConnection = DirectoryServiceConnectionSafeHandle.Create(this.DomainController, this.DnsDomainName, this.Credential);
				}
			}

			/// <summary>
			/// 	Gets the communications session options used for the operations.
			/// </summary>
			/// <value>The session options. If the session options are not available, null.</value>
			public LdapSessionOptions SessionOptions
			{
				[DebuggerStepThrough]
				get
				{
					try
					{
						return this._Connection.SessionOptions;
					}
					catch
					{
						return null;
					}
				}
			}

			/// <summary>
			/// 	Gets or sets how to handle partial results. This option affects the final results of the operation.
			/// </summary>
			/// <value>The partial result processing mode.</value>
			public PartialResultProcessing PartialResultProcessing { get; set; }

			/// <summary>
			/// 	Gets or sets the type of authentication that is used for client authentication.
			/// </summary>
			/// <value>The type of authentication.</value>
			public AuthType AuthenticationType { get; set; }

			/// <summary>
			/// 	Gets or sets the credentials of the user who is opening the connection.
			/// </summary>
			/// <value>The credential.</value>
			public NetworkCredential Credential { get; set; }

			///<summary>
			///	Gets or sets the name of the DNS domain used for identifying the directory.
			///</summary>
			///<returns>
			///The DNS name of the domain.
			///</returns>
			public string DnsDomainName { get; set; }

			/// <summary>
			/// 	Gets value indicating whether a TLS-encrypted connection is used by this instance.
			/// </summary>
			/// <value><b>true</b> if a TLS-encrypted connection is used; otherwise <b>false</b>.</value>
			public bool UseTls { get; }

			internal object NativeConnectionLock { get; } = new object();
		#endregion

		#region Constructors
			/// <summary>
			/// 	Initializes a new instance of the Connection class with the specified TLS support flag.
			/// </summary>
			/// <param name="useTls">true if a TLS-encrypted connection is desired; otherwise false</param>
			public Connection(bool useTls) : this(null, DirectoryIdentifierType.DnsDomain, useTls, null)
			{
			}

			/// <summary>
			/// 	Initializes a new instance of the Connection class with the specified domain binding providing a domain controller name, a TLS support flag, and the credentials to use in the connection.
			/// </summary>
			/// <param name="domainBinding">A string containing the name of the domain controller or the name of the DNS domain containing the LDAP server.</param>
			/// <param name="type">The binding identifier specifying whether the domain is an LDAP server or DNS domain.</param>
			/// <param name="useTls">if set to <c>true</c> a TLS-encrypted connection is used.</param>
			/// <param name="credential">The credential to use to authenticate the connection. If this parameter is a null reference (Nothing in Visual Basic), the network credentials for the current user will be used.</param>
			/// <exception cref="System.ArgumentException">The specified directory identifier type is invalid.</exception>
			public Connection(string domainBinding, DirectoryIdentifierType type, bool useTls, NetworkCredential credential = null)
			{
				if (type == DirectoryIdentifierType.DomainController)
				{
					this.DomainController = domainBinding;
				}
				else if (type == DirectoryIdentifierType.DnsDomain)
				{
					this.DnsDomainName = domainBinding;
				}
				else
				{
					throw new ArgumentException("The specified directory identifier type is invalid.", nameof(type));
				}

				this.Credential = credential ?? CredentialCache.DefaultNetworkCredentials;
				int port = useTls ? 636 : 389;
				this._Connection = new LdapConnection(new LdapDirectoryIdentifier(domainBinding, port, type == DirectoryIdentifierType.DnsDomain, false))
				{
					// we use Negotiate for bind, because it supports both, Kerberos and NTLM (and PKU2U), and not Simple bind, because it provides only cleartext, which is quite insecure.
					AutoBind = true,
					Credential = this.Credential,
					AuthType = AuthType.Negotiate
				};
				this._Connection.SessionOptions.ProtocolVersion = 3; // controls need LDAPv3, libldap defaults to version 2
				this.UseTls = useTls;

				if (useTls)
				{
					this._Connection.SessionOptions.SecureSocketLayer = true;
					this._Connection.SessionOptions.VerifyServerCertificate = VerifyServerCertificate;
				}
			}

			private static bool VerifyServerCertificate(LdapConnection connection, X509Certificate certificate)
			{
				X509Certificate2 cert = new X509Certificate2(certificate);
				string hostname = connection.SessionOptions.HostName;
				if (!MatchesDnsHostName(cert, hostname))
				{
					throw new System.Security.SecurityException("The server name " + hostname + " is not listed as a DNS name in the Subject Alternative Name field of the certificate presented by the server.");
				}

				X509Chain chain = new X509Chain(true);
				chain.Build(cert);
				if (chain.ChainStatus.Any(e => e.Status != X509ChainStatusFlags.NoError && e.Status != X509ChainStatusFlags.RevocationStatusUnknown && e.Status != X509ChainStatusFlags.OfflineRevocation))
				{
					throw new System.Security.SecurityException("The certificate presented by server " + hostname + " did not pass validation. Errors: " + string.Join("\r\n- ", chain.ChainStatus.Where(e => e.Status != X509ChainStatusFlags.NoError).Select(e => e.StatusInformation)));
				}

				return true;
			}

			private static IEnumerable<string> ParseSubjectAlternativeNames(X509Certificate2 cert)
			{
				return from ext in cert.Extensions.Cast<X509Extension>()
					   where ext.Oid.FriendlyName.Equals("Subject Alternative Name", StringComparison.Ordinal)
					   let data = new AsnEncodedData(ext.Oid, ext.RawData)
					   let text = data.Format(true)
					   from line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
					   let match = _SubjectAlternativeNameParser.Match(line)
					   where match.Success && match.Groups.Count > 0 && string.IsNullOrEmpty(match.Groups[1].Value) == false
					   select match.Groups[1].Value;
			}

			private static bool MatchesDnsHostName(X509Certificate2 certificate, string value)
			{
				if (certificate == null)
				{
					throw new ArgumentNullException(nameof(certificate));
				}
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("Value cannot be null or empty.", nameof(value));
				}

				IEnumerable<string> subjectAlternativeNames = ParseSubjectAlternativeNames(certificate);

				if (value.StartsWith("*", StringComparison.Ordinal))
				{
					return false;
				}

				foreach (string subjectAlternativeName in subjectAlternativeNames)
				{
					if (subjectAlternativeName.StartsWith("*"))
					{
						int index = value.IndexOf(".", StringComparison.Ordinal);
						if (index == -1 || index == value.Length - 1)
						{
							return false;
						}

						if (string.Equals(value.Substring(index + 1), subjectAlternativeName.Substring(2), StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}

						continue;
					}

					if (string.Equals(subjectAlternativeName, value, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}

				return false;
			}
		#endregion

		#region Methods
			/// <summary>
			/// 	Returns an <see cref = "AsyncOperation{DirectoryResponse}"/> instance that can be used to start an asynchronous operation.
			/// </summary>
			/// <param name="request">The directory request.</param>
			/// <param name="userState">A user state object passed to the operation. The caller can specify whatever it needs to distinguish the requests.</param>
			/// <returns>An <see cref = "AsyncOperation{DirectoryResponse}"/> instance that has all the proper callbacks populated for the operation.</returns>
			public AsyncOperation<DirectoryResponse> GetSendRequestOperation(DirectoryRequest request, object userState = null)
			{
				return new AsyncOperation<DirectoryResponse>(this.SendRequestInternal<object>(request, enablePartialResults: false, null), userState);
			}

			/// <summary>
			/// 	Returns an <see cref = "AsyncOperation{DirectoryResponse}"/> instance that can be used to start an asynchronous operation.
			/// </summary>
			/// <typeparam name="TPartialResult">Type of the partial result items. If <paramref name = "partialResultConverter"/> is null, the underlying object is cast to this type; otherwise <paramref name = "partialResultConverter"/> is used to create the value.</typeparam>
			/// <param name="request">The directory request.</param>
			/// <param name="partialResultConverter">A delegate that can be used to create the <typeparamref name = "TPartialResult"/> value from the partial result object. May be null.</param>
			/// <param name="userState">A user state object passed to the operation. The caller can specify whatever it needs to distinguish the requests.</param>
			/// <returns>An <see cref = "AsyncOperation{DirectoryResponse}"/> instance that has all the proper callbacks populated for the operation.</returns>
			public AsyncOperation<DirectoryResponse> GetSendRequestOperation<TPartialResult>(DirectoryRequest request, Converter<object, TPartialResult> partialResultConverter, object userState = null) where TPartialResult : class
			{
				return new AsyncOperation<DirectoryResponse>(this.SendRequestInternal(request, enablePartialResults: true, partialResultConverter), userState);
			}

			private IEnumerable<OperationAction> SendRequestInternal<TPartialResult>(DirectoryRequest request, bool enablePartialResults, Converter<object, TPartialResult> partialResultConverter) where TPartialResult : class
			{
				IAsyncResult asyncResult = null;
				LdapConnection ldap = null;
				try
				{
					if (this._Initialized == false)
					{
						if (Interlocked.Exchange(ref this._Initializing, 1) == 1)
						{
							this._InitializationWaitHandle.WaitOne();
							if (this._Initialized == false)
							{
								throw new InitializationFailedException("The initialization failed during another call");
							}
						}
						else
						{
							this.Initialize();
						}
					}

					ldap = this._Connection;
					asyncResult = ldap.BeginSendRequest(request, enablePartialResults ? PartialResultProcessing.ReturnPartialResults : PartialResultProcessing.NoPartialResultSupport, AsyncOperation.Current.CompleteAsyncOperation, null);

					if (asyncResult.CompletedSynchronously == false)
					{
						yield return OperationAction.WaitForAsyncCompletion();
					}

					if (enablePartialResults == true)
					{
						while (asyncResult.IsCompleted == false)
						{
							IList<TPartialResult> partialResults = ConvertItems(this._Connection.GetPartialResults(asyncResult), partialResultConverter);
							yield return new WaitForHandleOperation(asyncResult.AsyncWaitHandle, partialResults);
						}
					}

					DirectoryResponse response;
					try
					{
						response = ldap.EndSendRequest(asyncResult);
					}
					catch
					{
						asyncResult = null;
						throw;
					}

					asyncResult = null;
					yield return new OperationResult<DirectoryResponse>(response);
				}
				finally
				{
					if (asyncResult is null == false)
					{
						ldap.Abort(asyncResult);
					}
				}
			}

			private static IList<TPartialResult> ConvertItems<TPartialResult>(PartialResultsCollection result, Converter<object, TPartialResult> partialResultConverter) where TPartialResult : class
			{
				List<TPartialResult> results = new List<TPartialResult>();
				foreach (object item in result)
				{
					if (partialResultConverter is null == true)
					{
						TPartialResult convertedResult = item as TPartialResult;
						if (convertedResult is null == true)
						{
							throw new InvalidOperationException("The partial result item cannot be cast to type " + typeof(TPartialResult).Name + " and no converter was provided");
						}
						results.Add(convertedResult);
					}
					else
					{
						var convertedResult = partialResultConverter.Invoke(item);
						if (convertedResult is null == false)
						{
							results.Add(convertedResult);
						}
					}
				}
				return results.AsReadOnly();
			}

			/// <summary>
			/// 	Initializes the current connection.
			/// </summary>
			private void Initialize()
			{
				try
				{
					this._Connection.Bind(this.Credential);

					this._Initialized = true;
				}
				finally
				{
					this._Initializing = 0;
					this._InitializationWaitHandle.Set();
				}
			}
		#endregion

		#region Dispose Stuff
			/// <summary>
			/// 	Disposes the connection.
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true);
			}

			/// <summary>
			/// 	Disposes the connection.
			/// </summary>
			private void Dispose(bool disposing)
			{
				if (!disposing)
				{
					return;
				}

				DirectoryServiceConnectionSafeHandle directoryConnection;
				LdapConnection connection = Interlocked.Exchange(ref this._Connection, null);
				lock (this.NativeConnectionLock)
				{
					directoryConnection = Interlocked.Exchange(ref this._DirectoryConnection, null);
				}

				directoryConnection?.Dispose();

				connection?.Dispose();
			}
		#endregion
	}
}
