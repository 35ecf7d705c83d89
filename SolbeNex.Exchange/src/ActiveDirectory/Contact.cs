/*
 * Wraps an ActiveDirectoryContact and exposes it as an IContact and an address list entry. Every
 * contact property reads and writes the wrapped item directly, so values set here live only in
 * that item. The refresh members and the RefreshCompleted event are forwarded to it as well. An
 * instance is built either around an existing directory contact or from a name and the directory
 * connection of a Connection.
 */
using System;
using System.Collections.Generic;
using SolbeNex.Data;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.ActiveDirectory
{
  public class Contact : IContact, IAddressListEntry
  {
    private ActiveDirectoryContact _BaseItem;

    /// <summary>
    /// Used where a directory contact already exists; a null item is rejected at once because every
    /// member dereferences _BaseItem.
    /// </summary>
    internal Contact(ActiveDirectoryContact baseItem)
    {
      if (baseItem == null)
      {
        throw new ArgumentNullException(nameof(baseItem));
      }
      this._BaseItem = baseItem;
    }

    /// <summary>
    /// Passes the default NameHint value on to the internal constructor.
    /// </summary>
    public Contact(string name, Connection connection) : this(name, default(NameHint), connection)
    {
    }

    internal Contact(string name, NameHint hint, Connection connection)
    {
      // The connection is checked before the name, so when both are missing the connection is the
      // one reported.
      if (connection == null)
      {
        throw new ArgumentNullException(nameof(connection));
      }

      // An empty name is rejected with ArgumentNullException too, not with ArgumentException.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException(nameof(name));
      }
      // Only the connection's directory connection is handed on; the contact keeps no reference to
      // the Connection itself.
      this._BaseItem = new ActiveDirectoryContact(name, hint, connection.ActiveDirectoryConnection);
    }

    public string Country { get => _BaseItem.Country; set => _BaseItem.Country = value; }
    public string Company { get => _BaseItem.Company; set => _BaseItem.Company = value; }
    public string Department { get => _BaseItem.Department; set => _BaseItem.Department = value; }
    public string Description { get => _BaseItem.Description; set => _BaseItem.Description = value; }
    public string FaxNumber { get => _BaseItem.FaxNumber; set => _BaseItem.FaxNumber = value; }
    public string FirstName { get => _BaseItem.FirstName; set => _BaseItem.FirstName = value; }
    public string HomePhone { get => _BaseItem.HomePhone; set => _BaseItem.HomePhone = value; }
    public string Initials { get => _BaseItem.Initials; set => _BaseItem.Initials = value; }
    public string IPPhone { get => _BaseItem.IPPhone; set => _BaseItem.IPPhone = value; }
    public string City { get => _BaseItem.City; set => _BaseItem.City = value; }
    public string MailAddress { get => _BaseItem.MailAddress; set => _BaseItem.MailAddress = value; }
    public string MobilePhone { get => _BaseItem.MobilePhone; set => _BaseItem.MobilePhone = value; }
    /// <summary>
    /// The multi-valued members have no setters and return whatever list the base item exposes, so
    /// changes go through the returned list.
    /// </summary>
    public IList<string> OtherFaxNumbers => _BaseItem.OtherFaxNumbers;
    public IList<string> OtherHomeNumbers => _BaseItem.OtherHomeNumbers;
    public IList<string> OtherIPPhoneNumbers => _BaseItem.OtherIPPhoneNumbers;
    public IList<string> OtherMobilePhoneNumbers => _BaseItem.OtherMobilePhoneNumbers;
    public IList<string> OtherPagerNumbers => _BaseItem.OtherPagerNumbers;
    public IList<string> OtherTelephoneNumbers => _BaseItem.OtherTelephoneNumbers;
    public string PagerNumber { get => _BaseItem.PagerNumber; set => _BaseItem.PagerNumber = value; }
    public string Office { get => _BaseItem.Office; set => _BaseItem.Office = value; }
    public string PostalCode { get => _BaseItem.PostalCode; set => _BaseItem.PostalCode = value; }
    public string LastName { get => _BaseItem.LastName; set => _BaseItem.LastName = value; }
    public string PostOfficeBox { get => _BaseItem.PostOfficeBox; set => _BaseItem.PostOfficeBox = value; }
    public string State { get => _BaseItem.State; set => _BaseItem.State = value; }
    public string StreetAddress { get => _BaseItem.StreetAddress; set => _BaseItem.StreetAddress = value; }
    public string TelephoneNumber { get => _BaseItem.TelephoneNumber; set => _BaseItem.TelephoneNumber = value; }
    public string Title { get => _BaseItem.Title; set => _BaseItem.Title = value; }
    public string OtherWebPage { get => _BaseItem.OtherWebPage; set => _BaseItem.OtherWebPage = value; }
    public string UserPrincipalName { get => _BaseItem.UserPrincipalName; set => _BaseItem.UserPrincipalName = value; }
    public string WebPage { get => _BaseItem.WebPage; set => _BaseItem.WebPage = value; }

    public AsyncOperation GetRefreshOperation()
    {
      return _BaseItem.GetRefreshOperation();
    }

    public void Refresh()
    {
      // Blocks, passing one minute as the time span to the base item's Refresh.
      _BaseItem.Refresh(TimeSpan.FromMinutes(1));
    }

    public void RefreshAsync()
    {
      _BaseItem.RefreshAsync();
    }

    /// <summary>
    /// Handlers are attached to the base item's event, so they run when the base item completes
    /// RefreshAsync; the wrapper keeps no handler list of its own.
    /// </summary>
    public event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted
    {
      add
      {
        _BaseItem.RefreshCompleted += value;
      }
      remove
      {
        _BaseItem.RefreshCompleted -= value;
      }
    }

    public string DisplayName { get => _BaseItem.DisplayName; set => _BaseItem.DisplayName = value; }
    
    /// <summary>
    /// Implemented explicitly so the address list name is the display name without adding a public
    /// Name member.
    /// </summary>
    string IAddressListEntry.Name => _BaseItem.DisplayName;

    public AddressListEntryType Type => AddressListEntryType.Contact;

    /// <summary>
    /// Contacts report Exchange as their source, while Group and User report ActiveDirectory.
    /// </summary>
    public AddressListEntrySource Source => AddressListEntrySource.Exchange;
  }
}
