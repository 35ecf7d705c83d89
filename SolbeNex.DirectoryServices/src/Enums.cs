/*
 * The enumerations of the directory library. PrincipalType holds the sAMAccountType values, GroupScope
 * and GroupType the bits of groupType, and NameFormat, TranslationFlags and TranslationStatus the
 * DS_NAME_FORMAT, DS_NAME_FLAGS and DS_NAME_ERROR values of the native name translation.
 */
using System;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Specifies the kind of directory identifier passed to a <see cref="Connection"/>.
    /// </summary>
    public enum DirectoryIdentifierType
    {
        /// <summary>The identifier is the name of a domain controller (an LDAP server).</summary>
        DomainController,

        /// <summary>The identifier is the name of a DNS domain.</summary>
        DnsDomain
    }

    /// <summary>
    /// Specifies which naming contexts a search covers besides the one of its search root.
    /// </summary>
    public enum NamingContextScope
    {
        /// <summary>The search is not restricted and sends no search options.</summary>
        None = 0,

        /// <summary>The search does not follow references into subordinate domains.</summary>
        Domain,

        /// <summary>The search spans all naming contexts of the forest (phantom root).</summary>
        IncludeSubDomains
    }

    /// <summary>
    /// Specifies whether a search returns all results or the next page.
    /// </summary>
    public enum SearchMode
    {
        /// <summary>All pages are read.</summary>
        FindAll,

        /// <summary>One page is read; the search token continues the search.</summary>
        FindPage
    }

    /// <summary>
    /// Specifies how the name passed to a principal is interpreted.
    /// </summary>
    public enum NameHint
    {
        /// <summary>The kind of name is determined from the name itself.</summary>
        Auto = 0,

        /// <summary>A distinguished name, including the &lt;GUID=…&gt; and &lt;SID=…&gt; forms.</summary>
        DistinguishedName,

        /// <summary>The objectGUID of the object.</summary>
        ObjectGuid,

        /// <summary>The legacyExchangeDN of the object.</summary>
        LegacyExchangeDn,

        /// <summary>An SMTP address of the object.</summary>
        EmailAddress,

        /// <summary>An account name of the form DOMAIN\user.</summary>
        NT4AccountName,

        /// <summary>A security identifier in its string form.</summary>
        SecurityIdentifier,

        /// <summary>A text resolved by ambiguous name resolution.</summary>
        AmbigousNameResolution
    }

    /// <summary>
    /// Specifies the kind of a principal name as determined by <see cref="PrincipalInfo"/>.
    /// </summary>
    public enum PrincipalNameType
    {
        /// <summary>The name has no recognised form.</summary>
        Unknown = 0,

        /// <summary>A distinguished name, including the &lt;GUID=…&gt; and &lt;SID=…&gt; forms.</summary>
        DistinguishedName,

        /// <summary>An e-mail address.</summary>
        EmailAddress,

        /// <summary>A GUID.</summary>
        Guid,

        /// <summary>A security identifier in its string form.</summary>
        SecurityIdentifier,

        /// <summary>A legacy Exchange distinguished name (/o=…/ou=…/cn=…).</summary>
        LegacyExchangeDistinguishedName,

        /// <summary>An account name of the form DOMAIN\user.</summary>
        Nt4AccountName
    }

    /// <summary>
    /// Specifies the kinds of principals a <see cref="PrincipalResolver"/> returns.
    /// </summary>
    [Flags]
    public enum ResolveTypes
    {
        /// <summary>User objects.</summary>
        User = 1,

        /// <summary>Contact objects.</summary>
        Contacts = 2,

        /// <summary>Group objects.</summary>
        Group = 4
    }

    /// <summary>
    /// Specifies how the filter of a <see cref="PrincipalResolver"/> is written.
    /// </summary>
    public enum FilterType
    {
        /// <summary>The filter is an LDAP filter; the enclosing parentheses may be left out.</summary>
        SimpleLdapFilter = 0
    }

    /// <summary>
    /// Specifies the type of a security principal; the values are those of the sAMAccountType attribute.
    /// </summary>
    public enum PrincipalType
    {
        DomainObject = 0x0,
        GroupObject = 0x10000000,
        NonSecurityGroupObject = 0x10000001,
        AliasObject = 0x20000000,
        NonSecurityAliasObject = 0x20000001,
        UserObject = 0x30000000,
        NormalUserAccount = UserObject,
        MachineAccount = 0x30000001,
        TrustAccount = 0x30000002,
        AppBasicGroup = 0x40000000,
        AppQueryGroup = 0x40000001
    }

    /// <summary>
    /// Specifies the scope of a group; the values are the scope bits of the groupType attribute.
    /// </summary>
    public enum GroupScope
    {
        /// <summary>A global group.</summary>
        Global = 0x2,

        /// <summary>A domain local group.</summary>
        DomainLocal = 0x4,

        /// <summary>A universal group.</summary>
        Universal = 0x8
    }

    /// <summary>
    /// Specifies whether a group is a security group or a distribution group.
    /// </summary>
    public enum GroupType
    {
        /// <summary>A distribution group.</summary>
        Distribution,

        /// <summary>A security group.</summary>
        Security
    }

    /// <summary>
    /// Specifies the format of a name to translate (DS_NAME_FORMAT).
    /// </summary>
    public enum NameFormat : uint
    {
        UnknownName = 0,
        Fqdn1779Name = 1,
        Nt4AccountName = 2,
        DisplayName = 3,
        UniqueId = 6,
        CanonicalName = 7,
        UserPrincipalName = 8,
        CanonicalNameEx = 9,
        ServicePrincipalName = 10,
        SidOrSidHistory = 11,
        DnsDomainName = 12
    }

    /// <summary>
    /// Specifies options of a name translation (DS_NAME_FLAGS).
    /// </summary>
    [Flags]
    public enum TranslationFlags
    {
        None = 0x0,
        SyntacticalOnly = 0x1,
        EvalAtDC = 0x2,
        GCVerify = 0x4,
        TrustReferral = 0x8
    }

    /// <summary>
    /// Specifies the result of the translation of one name (DS_NAME_ERROR).
    /// </summary>
    public enum TranslationStatus
    {
        Success = 0,
        Resolving = 1,
        NotFound = 2,
        NotUnique = 3,
        NoMapping = 4,
        DomainOnly = 5,
        NoSyntacticalMapping = 6,
        TrustReferral = 7
    }
}
