/*
 * Wraps a native credentials handle from DsMakePasswordCredentials in a SafeHandle, so
 * DsFreePasswordCredentials is called when the handle is released. Create builds the handle from a
 * NetworkCredential, or from nulls when none is given. It then maps the returned Win32 error code
 * to managed exceptions.
 */
using System;
using System.Net;
using Microsoft.Win32.SafeHandles;

namespace SolbeNex.DirectoryServices
{
	internal class AuthenticationSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
		public AuthenticationSafeHandle()
			:base(true)
		{
			
		}

        /// <summary>
        /// Always reports success, because the native free call's outcome is not inspected.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            SafeNativeMethods.DsFreePasswordCredentials(handle);
            return true;
        }

        public static AuthenticationSafeHandle Create(NetworkCredential credential)
        {
            AuthenticationSafeHandle credentialsHandle;

            uint err;

            // If the NetworkCredential is null (not supplied by the user),
            // specify NULL for the user, domain and password fields. 
            if (credential == null)
            {
                err = SafeNativeMethods.DsMakePasswordCredentials(
                    null, null, null, out credentialsHandle);
            }
            else
            {
                err = SafeNativeMethods.DsMakePasswordCredentials(
                    credential.UserName, credential.Domain, credential.Password,
                    out credentialsHandle);
            }

            switch (err)
            {
                case 8: // ERROR_NOT_ENOUGH_MEMORY
                    throw new OutOfMemoryException("Not enough memory");
                case 0:
                    break;
                // The message names the domain and user but never includes the password.
                case 87: // ERROR_INVALID_PARAMETER
                    throw new InvalidOperationException(
                        $"The specified user was invalid ({GetUsername(credential)})");
                default:
	                throw new InvalidOperationException(
		                $"An unknown error while creating authentication handle (Error #{err})");
            }

            return credentialsHandle;
        }

		/// <summary>
		/// Returns "CORP\jdoe" for domain "CORP" and user "jdoe", and the bare user name when the
		/// domain is empty.
		/// </summary>
		private static string GetUsername(NetworkCredential credential)
		{
			if (!string.IsNullOrEmpty(credential.Domain))
			{
				return credential.Domain + "\\" + credential.UserName;
			}

			return credential.UserName;
		}

    }
}
