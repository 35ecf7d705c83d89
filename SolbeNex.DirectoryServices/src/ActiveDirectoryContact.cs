using System;
using System.Collections.Generic;
using System.Security.Principal;
using SolbeNex.Data;

namespace SolbeNex.DirectoryServices
{
    /// <summary>Represents a contact, or a user, loaded from an Active Directory data source.</summary>
    public class ActiveDirectoryContact : ActiveDirectoryPrincipal
    {
        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryContact"/> using the specific object identifier.
        /// </summary>
        /// <param name="objectId">A <see cref="Guid"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update.</param>
        public ActiveDirectoryContact(Guid objectId, Connection connection) : base(objectId, connection)
        {
            this.AddRequiredFields(SchemaMapping.ContactSchema);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryContact"/> using the specific object name.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update.</param>
        public ActiveDirectoryContact(string name, Connection connection) : base(name, connection)
        {
            this.AddRequiredFields(SchemaMapping.ContactSchema);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryContact"/> using the specific object SID.
        /// </summary>
        /// <param name="identifier">A <see cref="SecurityIdentifier"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update.</param>
        public ActiveDirectoryContact(SecurityIdentifier identifier, Connection connection) : base(identifier, connection)
        {
            this.AddRequiredFields(SchemaMapping.ContactSchema);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryContact"/> using the specific object name and will use the hint to determine how to resolve it.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that uniquely identities the Directory Service object.</param>
        /// <param name="hint">Determines how to resolve the unique name.</param>
        /// <param name="connection">Connection information for the source to update.</param>
        public ActiveDirectoryContact(string name, NameHint hint, Connection connection) : base(name, hint, connection)
        {
            this.AddRequiredFields(SchemaMapping.ContactSchema);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryContact"/> using the specified underlying <see cref="Item"/> object.
        /// </summary>
        /// <param name="baseItem">An <see cref="Item"/> object that was loaded from the Directory Service.</param>
        public ActiveDirectoryContact(Item baseItem) : base(baseItem)
        {
            this.AddRequiredFields(SchemaMapping.ContactSchema);
        }

        /// <summary>Gets or sets the country or region.</summary>
        public string Country
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Country); }
            set { Properties.SetPropertyValue(Constants.Contact.Country, value); }
        }

        /// <summary>Gets or sets the company.</summary>
        public string Company
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Company); }
            set { Properties.SetPropertyValue(Constants.Contact.Company, value); }
        }

        /// <summary>Gets or sets the department.</summary>
        public string Department
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Department); }
            set { Properties.SetPropertyValue(Constants.Contact.Department, value); }
        }

        /// <summary>Gets or sets the description.</summary>
        public string Description
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Description); }
            set { Properties.SetPropertyValue(Constants.Contact.Description, value); }
        }

        /// <summary>Gets or sets the fax number.</summary>
        public string FaxNumber
        {
            get { return Properties.GetPropertyValue(Constants.Contact.FaxNumber); }
            set { Properties.SetPropertyValue(Constants.Contact.FaxNumber, value); }
        }

        /// <summary>Gets or sets the first name.</summary>
        public string FirstName
        {
            get { return Properties.GetPropertyValue(Constants.Contact.FirstName); }
            set { Properties.SetPropertyValue(Constants.Contact.FirstName, value); }
        }

        /// <summary>Gets or sets the home telephone number.</summary>
        public string HomePhone
        {
            get { return Properties.GetPropertyValue(Constants.Contact.HomePhone); }
            set { Properties.SetPropertyValue(Constants.Contact.HomePhone, value); }
        }

        /// <summary>Gets or sets the initials.</summary>
        public string Initials
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Initials); }
            set { Properties.SetPropertyValue(Constants.Contact.Initials, value); }
        }

        /// <summary>Gets or sets the IP telephone number.</summary>
        public string IPPhone
        {
            get { return Properties.GetPropertyValue(Constants.Contact.IPPhone); }
            set { Properties.SetPropertyValue(Constants.Contact.IPPhone, value); }
        }

        /// <summary>Gets or sets the city.</summary>
        public string City
        {
            get { return Properties.GetPropertyValue(Constants.Contact.City); }
            set { Properties.SetPropertyValue(Constants.Contact.City, value); }
        }

        /// <summary>Gets or sets the e-mail address.</summary>
        public string MailAddress
        {
            get { return Properties.GetPropertyValue(Constants.Contact.MailAddress); }
            set { Properties.SetPropertyValue(Constants.Contact.MailAddress, value); }
        }

        /// <summary>Gets or sets the mobile telephone number.</summary>
        public string MobilePhone
        {
            get { return Properties.GetPropertyValue(Constants.Contact.MobilePhone); }
            set { Properties.SetPropertyValue(Constants.Contact.MobilePhone, value); }
        }

        /// <summary>Gets the list of further fax numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherFaxNumbers
        {
            get { return GetValues(Constants.Contact.OtherFaxNumbers); }
        }

        /// <summary>Gets the list of further home telephone numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherHomeNumbers
        {
            get { return GetValues(Constants.Contact.OtherHomeNumbers); }
        }

        /// <summary>Gets the list of further IP telephone numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherIPPhoneNumbers
        {
            get { return GetValues(Constants.Contact.OtherIPPhoneNumbers); }
        }

        /// <summary>Gets the list of further mobile telephone numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherMobilePhoneNumbers
        {
            get { return GetValues(Constants.Contact.OtherMobilePhoneNumbers); }
        }

        /// <summary>Gets the list of further pager numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherPagerNumbers
        {
            get { return GetValues(Constants.Contact.OtherPagerNumbers); }
        }

        /// <summary>Gets the list of further telephone numbers; changes to the list are saved with the item.</summary>
        public IList<string> OtherTelephoneNumbers
        {
            get { return GetValues(Constants.Contact.OtherTelephoneNumbers); }
        }

        /// <summary>Gets or sets the pager number.</summary>
        public string PagerNumber
        {
            get { return Properties.GetPropertyValue(Constants.Contact.PagerNumber); }
            set { Properties.SetPropertyValue(Constants.Contact.PagerNumber, value); }
        }

        /// <summary>Gets or sets the office.</summary>
        public string Office
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Office); }
            set { Properties.SetPropertyValue(Constants.Contact.Office, value); }
        }

        /// <summary>Gets or sets the postal code.</summary>
        public string PostalCode
        {
            get { return Properties.GetPropertyValue(Constants.Contact.PostalCode); }
            set { Properties.SetPropertyValue(Constants.Contact.PostalCode, value); }
        }

        /// <summary>Gets or sets the last name.</summary>
        public string LastName
        {
            get { return Properties.GetPropertyValue(Constants.Contact.LastName); }
            set { Properties.SetPropertyValue(Constants.Contact.LastName, value); }
        }

        /// <summary>Gets or sets the post office box.</summary>
        public string PostOfficeBox
        {
            get { return Properties.GetPropertyValue(Constants.Contact.PostOfficeBox); }
            set { Properties.SetPropertyValue(Constants.Contact.PostOfficeBox, value); }
        }

        /// <summary>Gets or sets the state or province.</summary>
        public string State
        {
            get { return Properties.GetPropertyValue(Constants.Contact.State); }
            set { Properties.SetPropertyValue(Constants.Contact.State, value); }
        }

        /// <summary>Gets or sets the street address.</summary>
        public string StreetAddress
        {
            get { return Properties.GetPropertyValue(Constants.Contact.StreetAddress); }
            set { Properties.SetPropertyValue(Constants.Contact.StreetAddress, value); }
        }

        /// <summary>Gets or sets the telephone number.</summary>
        public string TelephoneNumber
        {
            get { return Properties.GetPropertyValue(Constants.Contact.TelephoneNumber); }
            set { Properties.SetPropertyValue(Constants.Contact.TelephoneNumber, value); }
        }

        /// <summary>Gets or sets the job title.</summary>
        public string Title
        {
            get { return Properties.GetPropertyValue(Constants.Contact.Title); }
            set { Properties.SetPropertyValue(Constants.Contact.Title, value); }
        }

        /// <summary>Gets or sets a further web page.</summary>
        public string OtherWebPage
        {
            get { return Properties.GetPropertyValue(Constants.Contact.OtherWebPage); }
            set { Properties.SetPropertyValue(Constants.Contact.OtherWebPage, value); }
        }

        /// <summary>Gets or sets the user principal name.</summary>
        public string UserPrincipalName
        {
            get { return Properties.GetPropertyValue(Constants.Contact.UserPrincipalName); }
            set { Properties.SetPropertyValue(Constants.Contact.UserPrincipalName, value); }
        }

        /// <summary>Gets or sets the web page.</summary>
        public string WebPage
        {
            get { return Properties.GetPropertyValue(Constants.Contact.WebPage); }
            set { Properties.SetPropertyValue(Constants.Contact.WebPage, value); }
        }

        /// <summary>
        /// Gets the live list of values of a multi-valued attribute, adding an empty one when the
        /// attribute was not loaded.
        /// </summary>
        private IList<string> GetValues(PropertyDefinition<string> definition)
        {
            Properties.EnsurePropertyExists(definition);
            return Properties.GetMultiValuedPropertyValue(definition);
        }
    }
}
