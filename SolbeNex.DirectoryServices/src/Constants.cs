/*
 * Declares the LDAP attribute names the library uses, grouped by kind of directory object. Names
 * used only inside filter expressions are string constants. All others are static
 * PropertyDefinition instances, whose type argument gives the .NET type the value is handled in.
 * Each instance is created once per nested class and shared by every caller.
 */
using SolbeNex.Data;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Names and property definitions of the directory attributes the library reads and writes.
    /// </summary>
    /// <remarks>
    /// Attribute names that are used to build filter expressions are strings; the others are property
    /// definitions for a <see cref="PropertyCollection"/>.
    /// </remarks>
    public static class Constants
    {
        /// <summary>
        /// Attributes of every directory object.
        /// </summary>
        public static class Common
        {
            public static readonly PropertyDefinition<string> DisplayName = new PropertyDefinition<string>("displayName", false);
            /// <summary>
            /// In this class only objectClass passes true as the second argument, and an object
            /// carries several objectClass values; a user, for example, has top, person,
            /// organizationalPerson and user.
            /// </summary>
            public static readonly PropertyDefinition<string> ObjectClass = new PropertyDefinition<string>("objectClass", true);
            public static readonly PropertyDefinition<string> NT4AccountName = new PropertyDefinition<string>("sAMAccountName", false);
            /// <summary>
            /// The SID is read in its binary form, not the S-1-… string form that PrincipalInfo
            /// recognises.
            /// </summary>
            public static readonly PropertyDefinition<byte[]> ObjectSid = new PropertyDefinition<byte[]>("objectSid", false);
            /// <summary>
            /// Typed as PrincipalType because that enum's members carry the sAMAccountType numbers
            /// themselves; for example, 0x30000000 reads as UserObject (also named
            /// NormalUserAccount) and 0x10000000 as GroupObject.
            /// </summary>
            public static readonly PropertyDefinition<PrincipalType> SAMAccountType = new PropertyDefinition<PrincipalType>("sAMAccountType", false);
            /// <summary>
            /// Kept as a string so it can go into filter expressions; its values have the
            /// /o=…/ou=…/cn=… form that PrincipalInfo recognises by the leading slash.
            /// </summary>
            public const string LegacyExchangeDn = "legacyExchangeDN";
        }

        /// <summary>
        /// Attributes of users.
        /// </summary>
        public static class User
        {
            /// <summary>
            /// A string for use in filters; one object holds several addresses here, each prefixed
            /// with its address type, such as SMTP:.
            /// </summary>
            public const string ProxyAddresses = "proxyAddresses";
            /// <summary>
            /// Holds the distinguished name of the manager's directory object, not a display name.
            /// </summary>
            public static readonly PropertyDefinition<string> Manager = new PropertyDefinition<string>("manager", false);
        }

        /// <summary>
        /// Attributes of contacts and users (organizationalPerson).
        /// </summary>
        public static class Contact
        {
            /// <summary>
            /// Several LDAP names here are short forms unlike the member names: co is the country
            /// name, l the city, sn the last name and st the state or province.
            /// </summary>
            public static readonly PropertyDefinition<string> Country = new PropertyDefinition<string>("co", false);
            public static readonly PropertyDefinition<string> Company = new PropertyDefinition<string>("company", false);
            public static readonly PropertyDefinition<string> Department = new PropertyDefinition<string>("department", false);
            public static readonly PropertyDefinition<string> Description = new PropertyDefinition<string>("description", false);
            public static readonly PropertyDefinition<string> FaxNumber = new PropertyDefinition<string>("facsimileTelephoneNumber", false);
            public static readonly PropertyDefinition<string> FirstName = new PropertyDefinition<string>("givenName", false);
            public static readonly PropertyDefinition<string> HomePhone = new PropertyDefinition<string>("homePhone", false);
            public static readonly PropertyDefinition<string> Initials = new PropertyDefinition<string>("initials", false);
            public static readonly PropertyDefinition<string> IPPhone = new PropertyDefinition<string>("ipPhone", false);
            public static readonly PropertyDefinition<string> City = new PropertyDefinition<string>("l", false);
            public static readonly PropertyDefinition<string> MailAddress = new PropertyDefinition<string>("mail", false);
            public static readonly PropertyDefinition<string> MobilePhone = new PropertyDefinition<string>("mobile", false);
            /// <summary>
            /// The Other… definitions pass true as the second argument because each holds a list of
            /// extra numbers beside the single primary number defined next to it.
            /// </summary>
            public static readonly PropertyDefinition<string> OtherFaxNumbers = new PropertyDefinition<string>("otherFacsimileTelephoneNumber", true);
            public static readonly PropertyDefinition<string> OtherHomeNumbers = new PropertyDefinition<string>("otherHomePhone", true);
            public static readonly PropertyDefinition<string> OtherIPPhoneNumbers = new PropertyDefinition<string>("otherIpPhone", true);
            public static readonly PropertyDefinition<string> OtherMobilePhoneNumbers = new PropertyDefinition<string>("otherMobile", true);
            public static readonly PropertyDefinition<string> OtherPagerNumbers = new PropertyDefinition<string>("otherPager", true);
            public static readonly PropertyDefinition<string> OtherTelephoneNumbers = new PropertyDefinition<string>("otherTelephone", true);
            public static readonly PropertyDefinition<string> PagerNumber = new PropertyDefinition<string>("pager", false);
            public static readonly PropertyDefinition<string> Office = new PropertyDefinition<string>("physicalDeliveryOfficeName", false);
            public static readonly PropertyDefinition<string> PostalCode = new PropertyDefinition<string>("postalCode", false);
            public static readonly PropertyDefinition<string> LastName = new PropertyDefinition<string>("sn", false);
            public static readonly PropertyDefinition<string> PostOfficeBox = new PropertyDefinition<string>("postOfficeBox", false);
            public static readonly PropertyDefinition<string> State = new PropertyDefinition<string>("st", false);
            public static readonly PropertyDefinition<string> StreetAddress = new PropertyDefinition<string>("streetAddress", false);
            public static readonly PropertyDefinition<string> TelephoneNumber = new PropertyDefinition<string>("telephoneNumber", false);
            public static readonly PropertyDefinition<string> Title = new PropertyDefinition<string>("title", false);
            public static readonly PropertyDefinition<string> OtherWebPage = new PropertyDefinition<string>("url", false);
            /// <summary>
            /// Values take the name@suffix form, so PrincipalInfo would classify such a text as
            /// EmailAddress.
            /// </summary>
            public static readonly PropertyDefinition<string> UserPrincipalName = new PropertyDefinition<string>("userPrincipalName", false);
            public static readonly PropertyDefinition<string> WebPage = new PropertyDefinition<string>("wWWHomePage", false);
        }

        /// <summary>
        /// Attributes of groups.
        /// </summary>
        public static class Group
        {
            /// <summary>
            /// Holds one distinguished name per member, so a group has as many values as it has
            /// members.
            /// </summary>
            public static readonly PropertyDefinition<string> Member = new PropertyDefinition<string>("member", true);
            /// <summary>
            /// The low bits are the GroupScope values 0x2, 0x4 and 0x8, and the top bit marks a
            /// security group; a global security group has 0x80000002, which read as int is
            /// -2147483646.
            /// </summary>
            public static readonly PropertyDefinition<int?> GroupType = new PropertyDefinition<int?>("groupType", false);
        }

        /// <summary>
        /// Pseudo attributes that exist only in filters.
        /// </summary>
        public static class Special
        {
            /// <summary>
            /// Not stored on any object: a filter such as (anr=text) makes the server match the
            /// text against several naming attributes at once.
            /// </summary>
            public const string AmbiguousNameResolution = "anr";
        }

        /// <summary>
        /// Attributes holding the group membership of a principal.
        /// </summary>
        public static class GroupMembership
        {
            /// <summary>
            /// Holds the distinguished names of the groups whose member attribute lists the
            /// principal directly, without nested groups.
            /// </summary>
            public static readonly PropertyDefinition<string> MemberOf = new PropertyDefinition<string>("memberOf", true);
            /// <summary>
            /// The token group attributes are computed by the server and hold binary SIDs of
            /// groups, nested ones included; the server returns them only for a base-scope search
            /// on the principal, such as the one Item.RefreshInternal sends.
            /// </summary>
            public static readonly PropertyDefinition<byte[]> TokenGroups = new PropertyDefinition<byte[]>("tokenGroups", true);
            /// <summary>
            /// This variant is limited to global and universal groups, and the next one can be
            /// computed without a global catalog.
            /// </summary>
            public static readonly PropertyDefinition<byte[]> GlobalAndUniversalTokenGroups = new PropertyDefinition<byte[]>("tokenGroupsGlobalAndUniversal", true);
            public static readonly PropertyDefinition<byte[]> NoGCAcceptableTokenGroups = new PropertyDefinition<byte[]>("tokenGroupsNoGCAcceptable", true);
        }

        /// <summary>
        /// Attributes of the rootDSE.
        /// </summary>
        public static class RootDse
        {
            /// <summary>
            /// Names the domain of the queried server, while rootDomainNamingContext names the
            /// forest's root domain; in a forest of one domain both hold the same distinguished
            /// name.
            /// </summary>
            public static readonly PropertyDefinition<string> DefaultNamingContext = new PropertyDefinition<string>("defaultNamingContext", false);
            public static readonly PropertyDefinition<string> RootNamingContext = new PropertyDefinition<string>("rootDomainNamingContext", false);
        }
    }
}
