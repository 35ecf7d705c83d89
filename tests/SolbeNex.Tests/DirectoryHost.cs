/*
 * Reads the test directory's server, account and base DN from environment variables, and builds
 * distinguished names and bound connections from them. Every accessor throws when its variable is
 * unset or empty, so a test run without the directory fails at its first lookup.
 */
using System;
using System.Net;
using SolbeNex.DirectoryServices;

namespace SolbeNex.Tests {
    /// <summary>The Samba domain controller of tools/samba-dc.sh, as its SOLBENEX_LDAP_* settings describe it.</summary>
    internal static class DirectoryHost {
        public static string Setting(string name) {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value)) {
                throw new InvalidOperationException(name + " is not set: start the domain controller with tools/samba-dc.sh (tools/test.sh does).");
            }
            return value;
        }

        public static string Users => "CN=Users," + Setting("SOLBENEX_LDAP_BASEDN");

        /// <summary>
        /// Dn("Alice Able") gives CN=Alice Able,CN=Users followed by the base DN.
        /// </summary>
        public static string Dn(string commonName) => "CN=" + commonName + "," + Users;

        /// <summary>
        /// A null password falls back to the configured one; passing a password lets a test bind
        /// with a different one.
        /// </summary>
        public static Connection Connect(string password = null) {
            var credential = new NetworkCredential(Setting("SOLBENEX_LDAP_USER"), password ?? Setting("SOLBENEX_LDAP_PASSWORD"));
            return new Connection(Setting("SOLBENEX_LDAP_SERVER"), DirectoryIdentifierType.DomainController, false, credential);
        }
    }
}
