/*
 * Declares P/Invoke signatures for ntdsapi functions that bind to a directory service with or
 * without credentials, build and free password credentials, and translate names with DsCrackNames.
 * The pointer DsCrackNames returns refers to a DS_NAME_RESULT whose Items field points to Count
 * consecutive DS_NAME_RESULT_ITEM structures, and that memory is released with DsFreeNameResult.
 * The uint results are Win32 status codes, with zero meaning success.
 */
using System;
using System.Runtime.InteropServices;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// The directory service functions of ntdsapi (Unicode entry points).
    /// </summary>
    internal static class SafeNativeMethods
    {
        private const string NtdsApi = "ntdsapi";

        [DllImport(NtdsApi, EntryPoint = "DsBindW", CharSet = CharSet.Unicode)]
        internal static extern uint DsBind(string domainControllerName, string dnsDomainName, out DirectoryServiceConnectionSafeHandle handle);

        [DllImport(NtdsApi, EntryPoint = "DsBindWithCredW", CharSet = CharSet.Unicode)]
        internal static extern uint DsBindWithCred(string domainControllerName, string dnsDomainName, AuthenticationSafeHandle authIdentity, out DirectoryServiceConnectionSafeHandle handle);

        /// <summary>
        /// The handle is passed by reference because the native function takes a pointer to the
        /// handle.
        /// </summary>
        [DllImport(NtdsApi, EntryPoint = "DsUnBindW", CharSet = CharSet.Unicode)]
        internal static extern uint DsUnBind(ref IntPtr handle);

        /// <summary>
        /// The credential handle this returns is what DsBindWithCred expects as authIdentity.
        /// </summary>
        [DllImport(NtdsApi, EntryPoint = "DsMakePasswordCredentialsW", CharSet = CharSet.Unicode)]
        internal static extern uint DsMakePasswordCredentials(string user, string domain, string password, out AuthenticationSafeHandle authIdentity);

        [DllImport(NtdsApi, EntryPoint = "DsFreePasswordCredentials")]
        internal static extern void DsFreePasswordCredentials(IntPtr authIdentity);

        /// <summary>
        /// Names holds count strings in formatOffered, and result receives one item per name in the
        /// same order.
        /// </summary>
        [DllImport(NtdsApi, EntryPoint = "DsCrackNamesW", CharSet = CharSet.Unicode)]
        internal static extern uint DsCrackNames(DirectoryServiceConnectionSafeHandle handle, TranslationFlags flags, NameFormat formatOffered, NameFormat formatDesired, uint count, string[] names, out IntPtr result);

        [DllImport(NtdsApi, EntryPoint = "DsFreeNameResultW")]
        internal static extern void DsFreeNameResult(IntPtr result);

        /// <summary>
        /// DS_NAME_RESULTW: the number of items and a pointer to the array of items.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DS_NAME_RESULT
        {
            public uint Count;
            public IntPtr Items;
        }

        /// <summary>
        /// DS_NAME_RESULT_ITEMW: status, domain and name, in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DS_NAME_RESULT_ITEM
        {
            /// <summary>
            /// Status is zero only when this name was translated. The fields must stay in native
            /// order because the layout is sequential.
            /// </summary>
            public uint Status;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Domain;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
        }
    }
}
