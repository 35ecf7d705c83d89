namespace SolbeNex.DirectoryServices
{
	using System;
	using System.ComponentModel;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Security.Principal;
	using System.Threading;

	using Microsoft.Win32.SafeHandles;

	/// <summary>
	/// 	Specifies a safe handle owning a DS_HANDLE handle.
	/// </summary>
	public class DirectoryServiceConnectionSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private const uint ErrorAccessDenied = 5;
		private const uint ErrorInvalidDomainName = 1212;
		private const uint ErrorNoSuchDomain = 1355;
		private const uint RpcServerUnavailable = 1722;

		private AuthenticationSafeHandle _AuthenticationHandle;

		/// <summary>
		/// 	Initializes a new instance of the DirectoryServiceConnectionSafeHandle class.
		/// </summary>
		public DirectoryServiceConnectionSafeHandle() : base(true)
		{
		}

		/// <summary>
		/// 	When overridden in a derived class, executes the code required to free the handle.
		/// </summary>
		///<returns>
		/// 	true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, it generates a releaseHandleFailed MDA Managed Debugging Assistant.
		///</returns>
		protected override bool ReleaseHandle()
		{
			SafeNativeMethods.DsUnBind(ref handle);
			handle = IntPtr.Zero;

			var authenticationHandle = Interlocked.Exchange(ref this._AuthenticationHandle, null);
			if (authenticationHandle is null == false)
			{
				authenticationHandle.Dispose();
			}

			return true;
		}

		#region Static Members
			/// <summary>
			/// 	Creates a new instance of the DirectoryServiceConnectionSafeHandle class which represents a native connection to an Active Directory domain controller.
			/// </summary>
			/// <param name="domainControllerName">The fully-qualified directory service name of the domain controller to be used. May be null. Null or empty, if nor specified.</param>
			/// <param name="dnsDomainName">The fully-qualified directory service name of the domain. May be null. Null or empty, if not specified.</param>
			/// <param name="credential">The credential to be used to connection to the domain controller. If <see cref="CredentialCache.DefaultNetworkCredentials"/> is specified, the credential of the current user or thread is used.</param>
			/// <returns>An instance of the DirectoryServiceConnectionSafeHandle class representing a native connection to the an Active Directory domain controller.</returns>
			public static DirectoryServiceConnectionSafeHandle Create(string domainControllerName, string dnsDomainName, NetworkCredential credential)
			{
				DirectoryServiceConnectionSafeHandle handle;
				uint result;
				if (credential == CredentialCache.DefaultNetworkCredentials)
				{
					result = SafeNativeMethods.DsBind(domainControllerName.IsNullOrEmpty() == true ? null : domainControllerName, dnsDomainName, out handle);
				}
				else
				{
					AuthenticationSafeHandle authenticationData = AuthenticationSafeHandle.Create(credential);
					result = SafeNativeMethods.DsBindWithCred(domainControllerName.IsNullOrEmpty() == true ? null : domainControllerName, dnsDomainName, authenticationData, out handle);
					if (result == 0)
					{
						handle._AuthenticationHandle = authenticationData;
					}
					else
					{
						authenticationData.Dispose();
					}
				}

				if (result != 0)
				{
					throw CreateBindToDomainControllerFailedException(result, domainControllerName, dnsDomainName, credential);
				}

				return handle;
			}

			private static Exception CreateBindToDomainControllerFailedException(uint errorCode, string domainControllerName, string dnsDomainName, NetworkCredential credential)
			{
				switch (errorCode)
				{
					case ErrorInvalidDomainName:
						return new ArgumentException("The specified domainname (" + (dnsDomainName ?? "<NULL>") + ") is invalid.");
					case ErrorNoSuchDomain:
						return new ArgumentException("No domain controller is available for the specified domain (" + (dnsDomainName ?? "<NULL>") + ") or the domain does not exist.");
					case ErrorAccessDenied:
						string name;
						if (credential is null == true)
						{
							name = "<unknown>";
						}
						else if (credential == CredentialCache.DefaultNetworkCredentials)
						{
							name = WindowsIdentity.GetCurrent()?.Name ?? "<unknown>";
						}
						else
						{
							name = credential.Domain + @"\" + credential.UserName;
						}
						return new UnauthorizedAccessException("Access to the domain was denied. The credential used for the access was " + name + ".") { HelpLink = "http://community.example/forums/thread/416.aspx" };
					case RpcServerUnavailable:
						return new ArgumentException("Failed to bind to the specified domain controller (" + (domainControllerName ?? "<NULL>") + "). The server is unavailable.");
					default:
						return new Win32Exception((int) errorCode);
				}
			}
		#endregion
	}
}
