/*
 * Classifies a principal name by testing its text against a fixed sequence of patterns and
 * returning the first kind that matches, so the order of the checks decides names that fit several
 * forms. Nothing is looked up in the directory; the result describes only the text.
 */
using System;
using System.Text.RegularExpressions;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Determines the kind of a principal name.
    /// </summary>
    public static class PrincipalInfo
    {
        private static readonly Regex _ExtendedDistinguishedNameParser = new Regex(@"^<(GUID|SID)=[^>]+>$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Checks only that the text starts with an attribute name followed by '='; the rest is not
        /// validated, so "cn=" alone matches.
        /// </summary>
        private static readonly Regex _DistinguishedNameParser = new Regex(@"^[A-Za-z][A-Za-z0-9-]*\s*=", RegexOptions.CultureInvariant);
        private static readonly Regex _SecurityIdentifierParser = new Regex(@"^S-1(-\d+)+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// A domain part without \, /, @ or =, then one backslash, then a user part with no further
        /// backslash; "A\B\C" therefore falls through to Unknown.
        /// </summary>
        private static readonly Regex _Nt4AccountNameParser = new Regex(@"^[^\\/@=]+\\[^\\]+$", RegexOptions.CultureInvariant);
        private static readonly Regex _EmailAddressParser = new Regex(@"^[^@\s\\]+@[^@\s\\]+$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Determines the kind of the specified name. The extended forms &lt;GUID=…&gt; and
        /// &lt;SID=…&gt; count as distinguished names; a name of no known form is
        /// <see cref="PrincipalNameType.Unknown"/>.
        /// </summary>
        /// <param name="name">The name of a principal.</param>
        public static PrincipalNameType DeterminePrincipalNameType(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (_ExtendedDistinguishedNameParser.IsMatch(name))
            {
                return PrincipalNameType.DistinguishedName;
            }
            if (name.StartsWith("/", StringComparison.Ordinal))
            {
                return PrincipalNameType.LegacyExchangeDistinguishedName;
            }
            if (Guid.TryParse(name, out _))
            {
                return PrincipalNameType.Guid;
            }
            // Matching ignores case, so "s-1-5-32-544" counts as a SID just like "S-1-5-32-544".
            if (_SecurityIdentifierParser.IsMatch(name))
            {
                return PrincipalNameType.SecurityIdentifier;
            }
            // Tested before the e-mail pattern on purpose: "mail=a@b" fits both, and this order
            // makes it a DistinguishedName.
            if (_DistinguishedNameParser.IsMatch(name))
            {
                return PrincipalNameType.DistinguishedName;
            }
            if (_Nt4AccountNameParser.IsMatch(name))
            {
                return PrincipalNameType.Nt4AccountName;
            }
            if (_EmailAddressParser.IsMatch(name))
            {
                return PrincipalNameType.EmailAddress;
            }
            return PrincipalNameType.Unknown;
        }
    }
}
