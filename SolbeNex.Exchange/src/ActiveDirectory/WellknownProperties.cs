/*
 * Holds shared, read-only PropertyDefinition instances, one per directory attribute, grouped into
 * nested static classes by the kind of directory object that carries them. Each definition pairs
 * an attribute name string with a value type (string, int or bool) and a boolean flag. Because
 * every field is static readonly, each instance is created once for its nested class and can never
 * be reassigned.
 */
using SolbeNex.Data;

namespace SolbeNex.Exchange.ActiveDirectory
{
    internal static class WellknownProperties
    {
        public static class Common
        {
            /// <summary>
            /// The attribute string, not the field name, is what the definition carries. Renaming a
            /// field leaves it unchanged, while editing the string changes it for every user of
            /// that field.
            /// </summary>
            public static readonly PropertyDefinition<string> DistinguishedName = new PropertyDefinition<string>("distinguishedName", false);
            public static readonly PropertyDefinition<string> CanonicalName = new PropertyDefinition<string>("cn", false);
            public static readonly PropertyDefinition<string> ObjectCategory = new PropertyDefinition<string>("objectCategory", false);
        }

        public static class User
        {
            public static readonly PropertyDefinition<string> HomeMDB = new PropertyDefinition<string>("homeMDB", false);
            public static readonly PropertyDefinition<string> OwningServer = new PropertyDefinition<string>("msExchOwningServer", false);
            public static readonly PropertyDefinition<string> DefaultDomain = new PropertyDefinition<string>("msExchDefaultDomain", false);
            /// <summary>
            /// The second argument is true only here and for GatewayProxy, ServerBindings and
            /// NetworkAddress; every other definition in this class passes false.
            /// </summary>
            public static readonly PropertyDefinition<string> ProxyAddresses = new PropertyDefinition<string>("proxyAddresses", true);
            public static readonly PropertyDefinition<bool> ShowInAddressBook = new PropertyDefinition<bool>("showInAddressBook", false);
            public static readonly PropertyDefinition<string> LegacyExchangeDN = new PropertyDefinition<string>("legacyExchangeDN", false);
        }

        public static class RecipientPolicy
        {
            public static readonly PropertyDefinition<string> GatewayProxy = new PropertyDefinition<string>("gatewayProxy", true);
        }

        public static class VirtualSmtpServer
        {
            public static readonly PropertyDefinition<string> ServerBindings = new PropertyDefinition<string>("msExchServerBindings", true);
        }

        public static class ExchangeServer
        {
            /// <summary>
            /// Typed int, like ServerRole and PublicFolderType, so the definition declares a
            /// numeric rather than a string value.
            /// </summary>
            public static readonly PropertyDefinition<int> VersionNumber = new PropertyDefinition<int>("versionNumber", false);
            public static readonly PropertyDefinition<string> NetworkAddress = new PropertyDefinition<string>("networkAddress", true);
            public static readonly PropertyDefinition<int> ServerRole = new PropertyDefinition<int>("serverRole", false);
        }

        public static class PublicFolderHierarchy
        {
            public static readonly PropertyDefinition<int> PublicFolderType = new PropertyDefinition<int>("msExchPFTreeType", false);
        }

        public static class VirtualHttpDirectory
        {
            public static readonly PropertyDefinition<string> HierarchyName = new PropertyDefinition<string>("folderPathname", false);
            public static readonly PropertyDefinition<string> Url = new PropertyDefinition<string>("url", false);
        }

        public static class RootDse
        {
            public static readonly PropertyDefinition<string> ConfigurationNamingContext = new PropertyDefinition<string>("configurationNamingContext", false);
        }
    }
}
