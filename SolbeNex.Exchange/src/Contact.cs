using System;
using System.Collections.Generic;
using System.ComponentModel;

using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange {

  /// <summary>
  /// Describes an exchange contact.
  /// </summary>
  public sealed class Contact : IAddressListEntry {

    #region Fields
    private readonly IContact _Implementation;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Contact"/> class.
    /// </summary>
    /// <param name="implementation">The implementation.</param>
    public Contact(IContact implementation) {
      this._Implementation = implementation;
    }

    /// <summary>
    /// Initializes a new instance of the <b>Contact</b> class.
    /// </summary>
    /// <param name="name">
    /// The name of the contact.
    /// </param>
    /// <param name="connection">
    /// The connection used for calling the exchange web service.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <list type="table">
    ///   <item>
    ///     <term>name</term>
    ///     <description>The 'name' parameter must be specified.</description>
    ///   </item>
    ///   <item>
    ///     <term>connection</term>
    ///     <description>Must be specified.</description>
    ///   </item>
    /// </list>
    /// </exception>
    public Contact(string name, Connection connection) {
      if (connection == null)
        throw new ArgumentNullException(nameof(connection));
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));

      _Implementation = EntityProvider.GetEntityImplementation<IContact>(name, connection);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Contact"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="nameHint">The name hint.</param>
    /// <param name="connection">The connection.</param>
    public Contact(string name, NameHint nameHint, Connection connection) {
      if (connection == null)
        throw new ArgumentNullException(nameof(connection));
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));

      _Implementation = EntityProvider.GetEntityImplementation<IContact>(connection, name, nameHint);
    }
    #endregion

    #region Methods
    
    /// <summary>
    /// Gets the refresh operation.
    /// </summary>
    public AsyncOperation GetRefreshOperation() {
      return _Implementation.GetRefreshOperation();
    }

    /// <summary>
    /// Refreshes this instance.
    /// </summary>
    public void Refresh() {
      _Implementation.Refresh();
    }

    /// <summary>
    /// Refreshes this instance asynchronously.
    /// </summary>
    public void RefreshAsync() {
      _Implementation.RefreshAsync();
    }
    #endregion    

    #region Properties
    /// <summary>
    /// Gets or sets the country.
    /// </summary>
    public string Country {
      get { return _Implementation.Country; }
      set { _Implementation.Country = value; }
    }

    /// <summary>
    /// Gets or sets the company.
    /// </summary>
    public string Company {
      get { return _Implementation.Company; }
      set { _Implementation.Company = value; }
    }
    
    /// <summary>
    /// Gets or sets the department.
    /// </summary>
    public string Department {
      get { return _Implementation.Department; }
      set { _Implementation.Department = value; }
    }
    
    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description {
      get { return _Implementation.Description; }
      set { _Implementation.Description = value; }
    }
    
    /// <summary>
    /// Gets or sets the fax number.
    /// </summary>
    public string FaxNumber {
      get { return _Implementation.FaxNumber; }
      set { _Implementation.FaxNumber = value; }
    }
    
    /// <summary>
    /// Gets or sets the first name.
    /// </summary>
    public string FirstName {
      get { return _Implementation.FirstName; }
      set { _Implementation.FirstName = value; }
    }
    
    /// <summary>
    /// Gets or sets the home phone.
    /// </summary>
    public string HomePhone {
      get { return _Implementation.HomePhone; }
      set { _Implementation.HomePhone = value; }
    }
    
    /// <summary>
    /// Gets or sets the initials.
    /// </summary>
    public string Initials {
      get { return _Implementation.Initials; }
      set { _Implementation.Initials = value; }
    }
    
    /// <summary>
    /// Gets or sets the IP phone.
    /// </summary>
    public string IPPhone {
      get { return _Implementation.IPPhone; }
      set { _Implementation.IPPhone = value; }
    }
    
    /// <summary>
    /// Gets or sets the city.
    /// </summary>
    public string City {
      get { return _Implementation.City; }
      set { _Implementation.City = value; }
    }
    
    /// <summary>
    /// Gets or sets the mail address.
    /// </summary>
    public string MailAddress {
      get { return _Implementation.MailAddress; }
      set { _Implementation.MailAddress = value; }
    }
    
    /// <summary>
    /// Gets or sets the mobile phone.
    /// </summary>
    public string MobilePhone {
      get { return _Implementation.MobilePhone; }
      set { _Implementation.MobilePhone = value; }
    }
    
    /// <summary>
    /// Gets a list of other fax numbers.
    /// </summary>
    public IList<string> OtherFaxNumbers {
      get { return _Implementation.OtherFaxNumbers; }
    }
    
    /// <summary>
    /// Gets a list of other home numbers.
    /// </summary>
    public IList<string> OtherHomeNumbers {
      get { return _Implementation.OtherHomeNumbers; }
    }
    
    /// <summary>
    /// Gets a list of other IP phone numbers.
    /// </summary>
    public IList<string> OtherIPPhoneNumbers {
      get { return _Implementation.OtherIPPhoneNumbers; }
    }
    
    /// <summary>
    /// Gets a list of other mobile phone numbers.
    /// </summary>
    public IList<string> OtherMobilePhoneNumbers {
      get { return _Implementation.OtherMobilePhoneNumbers; }
    }
    
    /// <summary>
    /// Gets a list of other pager numbers.
    /// </summary>
    public IList<string> OtherPagerNumbers {
      get { return _Implementation.OtherPagerNumbers; }
    }
    
    /// <summary>
    /// Gets a list of other telephone numbers.
    /// </summary>
    public IList<string> OtherTelephoneNumbers {
      get { return _Implementation.OtherTelephoneNumbers; }
    }

    /// <summary>
    /// Gets or sets the pager number.
    /// </summary>
    public string PagerNumber {
      get { return _Implementation.PagerNumber; }
      set { _Implementation.PagerNumber = value; }
    }
    
    /// <summary>
    /// Gets or sets the office.
    /// </summary>
    public string Office {
      get { return _Implementation.Office; }
      set { _Implementation.Office = value; }
    }
    
    /// <summary>
    /// Gets or sets the postal code.
    /// </summary>
    public string PostalCode {
      get { return _Implementation.PostalCode; }
      set { _Implementation.PostalCode = value; }
    }

    /// <summary>
    /// Gets or sets the last name.
    /// </summary>
    public string LastName {
      get { return _Implementation.LastName; }
      set { _Implementation.LastName = value; }
    }
    
    /// <summary>
    /// Gets or sets the post office box.
    /// </summary>
    public string PostOfficeBox {
      get { return _Implementation.PostOfficeBox; }
      set { _Implementation.PostOfficeBox = value; }
    }
    
    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    public string State {
      get { return _Implementation.State; }
      set { _Implementation.State = value; }
    }
    
    /// <summary>
    /// Gets or sets the street address.
    /// </summary>
    public string StreetAddress {
      get { return _Implementation.StreetAddress; }
      set { _Implementation.StreetAddress = value; }
    }
    
    /// <summary>
    /// Gets or sets the telephone number.
    /// </summary>
    public string TelephoneNumber {
      get { return _Implementation.TelephoneNumber; }
      set { _Implementation.TelephoneNumber = value; }
    }
    
    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    public string Title {
      get { return _Implementation.Title; }
      set { _Implementation.Title = value; }
    }
    
    /// <summary>
    /// Gets or sets the other web page.
    /// </summary>
    public string OtherWebPage {
      get { return _Implementation.OtherWebPage; }
      set { _Implementation.OtherWebPage = value; }
    }
    
    /// <summary>
    /// Gets or sets the user principal name.
    /// </summary>
    public string UserPrincipalName {
      get { return _Implementation.UserPrincipalName; }
      set { _Implementation.UserPrincipalName = value; }
    }
    
    /// <summary>
    /// Gets or sets the web page.
    /// </summary>
    public string WebPage {
      get { return _Implementation.WebPage; }
      set { _Implementation.WebPage = value; }
    }

    /// <summary>
    /// Gets or sets the display name.
    /// </summary>
    /// <value>The display name.</value>
    public string DisplayName {
      get { return _Implementation.DisplayName; }
      set { _Implementation.DisplayName = value; }
    }

    #endregion

    #region Events
    /// <summary>
    /// An event that is raised once after the 'Refresh' operation has finished.
    /// </summary>
    public event AsyncCompletedEventHandler RefreshCompleted {
      add { _Implementation.RefreshCompleted += value; }
      remove { _Implementation.RefreshCompleted -= value; }
    }

    #endregion

    string IAddressListEntry.Name => _Implementation.Name;

    AddressListEntryType IAddressListEntry.Type => _Implementation.Type;

    AddressListEntrySource IAddressListEntry.Source => _Implementation.Source;

  }
}
