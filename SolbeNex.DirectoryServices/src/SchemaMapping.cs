using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolbeNex.Data;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// A set of directory attributes that an entry class reads; an entry loads the attributes of
    /// its schema mappings with every refresh.
    /// </summary>
    public sealed class SchemaMapping
    {
        /// <summary>
        /// The attributes of every principal, including the constructed token groups, which the
        /// directory returns only when they are asked for by name.
        /// </summary>
        public static readonly SchemaMapping PrincipalSchema = new SchemaMapping(
            Constants.Common.DisplayName, Constants.Common.ObjectClass, Constants.Common.NT4AccountName,
            Constants.Common.ObjectSid, Constants.Common.SAMAccountType, Constants.GroupMembership.MemberOf,
            Constants.GroupMembership.TokenGroups, Constants.GroupMembership.GlobalAndUniversalTokenGroups,
            Constants.GroupMembership.NoGCAcceptableTokenGroups);

        /// <summary>
        /// The attributes of contacts and users.
        /// </summary>
        public static readonly SchemaMapping ContactSchema = new SchemaMapping(
            Constants.Contact.Country, Constants.Contact.Company, Constants.Contact.Department, Constants.Contact.Description,
            Constants.Contact.FaxNumber, Constants.Contact.FirstName, Constants.Contact.HomePhone, Constants.Contact.Initials,
            Constants.Contact.IPPhone, Constants.Contact.City, Constants.Contact.MailAddress, Constants.Contact.MobilePhone,
            Constants.Contact.OtherFaxNumbers, Constants.Contact.OtherHomeNumbers, Constants.Contact.OtherIPPhoneNumbers,
            Constants.Contact.OtherMobilePhoneNumbers, Constants.Contact.OtherPagerNumbers, Constants.Contact.OtherTelephoneNumbers,
            Constants.Contact.PagerNumber, Constants.Contact.Office, Constants.Contact.PostalCode, Constants.Contact.LastName,
            Constants.Contact.PostOfficeBox, Constants.Contact.State, Constants.Contact.StreetAddress, Constants.Contact.TelephoneNumber,
            Constants.Contact.Title, Constants.Contact.OtherWebPage, Constants.Contact.UserPrincipalName, Constants.Contact.WebPage,
            Constants.User.Manager);

        /// <summary>
        /// The attributes of groups.
        /// </summary>
        public static readonly SchemaMapping GroupSchema = new SchemaMapping(Constants.Group.Member, Constants.Group.GroupType);

        private readonly ReadOnlyCollection<IPropertyDefinition> _Properties;

        private SchemaMapping(params IPropertyDefinition[] properties)
        {
            this._Properties = new ReadOnlyCollection<IPropertyDefinition>(properties);
        }

        /// <summary>
        /// Gets the definitions of the attributes of this mapping.
        /// </summary>
        public IList<IPropertyDefinition> Properties
        {
            get { return this._Properties; }
        }
    }
}
