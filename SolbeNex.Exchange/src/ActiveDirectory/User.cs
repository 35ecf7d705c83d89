/*
 * Wraps an ActiveDirectoryUser as an IUser and address list entry, and adds two reads beyond the
 * directory properties: the mailbox, found through the connection's ActiveDirectoryResolver, and
 * the local free/busy item below that mailbox. A refresh is an iterator run by an AsyncOperation;
 * RefreshOptions selects which steps it performs, in the order properties, mailbox, availability.
 * Refresh runs it synchronously, RefreshAsync runs it and raises RefreshCompleted, and
 * GetRefreshOperation hands it to a caller to compose. Mailbox and Availabiltity stay null until a
 * refresh sets them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Data;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ActiveDirectory
{
  /// <summary>
  /// A directory user with an Exchange mailbox: its directory properties, and, as <see cref="RefreshOptions"/>
  /// ask, its mailbox (resolved through the directory) and its free/busy information.
  /// </summary>
  public class User : IUser, IAddressListEntry
  {
    /// <summary>The local free/busy message below the mailbox root.</summary>
    private const string LocalFreeBusyPath = "NON_IPM_SUBTREE/FreeBusy Data/LocalFreebusy.EML";

    private readonly ActiveDirectoryUser _BaseItem;
    private readonly Connection _Connection;
    /// <summary>
    /// Passed to every refresh operation this user creates.
    /// </summary>
    private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
    /// <summary>
    /// Read while a refresh runs, not when the operation is created, since the iterator body only
    /// starts on its first step.
    /// </summary>
    private UserRefreshOptions _RefreshOptions = UserRefreshOptions.Default;
    /// <summary>
    /// Set by a refresh that resolves the mailbox; also set when only availability is asked, since
    /// availability needs the mailbox URL.
    /// </summary>
    private IMailbox _Mailbox;
    private IFreeBusyItem _Availability;

    /// <summary>
    /// Occurs when an asynchronous refresh has completed.
    /// </summary>
    public event AsyncCompletedEventHandler RefreshCompleted;

    /// <summary>
    /// Initializes a new instance of the <see cref="User"/> class over a directory user.
    /// </summary>
    /// <param name="baseItem">The directory user.</param>
    /// <param name="connection">The connection to use for the mailbox.</param>
    public User(ActiveDirectoryUser baseItem, Connection connection)
    {
      if (baseItem == null)
      {
        throw new ArgumentNullException(nameof(baseItem));
      }

      if (connection == null)
      {
        throw new ArgumentNullException(nameof(connection));
      }
      this._BaseItem = baseItem;
      this._Connection = connection;
      // Loads the properties this class and the resolver read: the legacy DN for
      // LegacyExchangeDistinguishedName, and the proxy addresses and home store that
      // ActiveDirectoryResolver needs, which keeps it from refreshing the user a second time once
      // properties have been refreshed.
      foreach (IPropertyDefinition property in new IPropertyDefinition[] { WellknownProperties.User.LegacyExchangeDN, WellknownProperties.User.ProxyAddresses, WellknownProperties.User.HomeMDB })
      {
        // Skips properties already asked for so the load list gets no duplicates.
        if (!_BaseItem.PropertiesToLoad.Contains(property))
        {
          _BaseItem.PropertiesToLoad.Add(property);
        }
      }
    }

    public IList<string> ProxyAddresses => _BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.User.ProxyAddresses);

    /// <summary>
    /// Gets the free/busy information of the user, read by a refresh with <see cref="UserRefreshOptions.GetAvailability"/>.
    /// </summary>
    public IFreeBusyItem Availabiltity => _Availability;

    /// <summary>
    /// Gets the mailbox of the user, resolved by a refresh with <see cref="UserRefreshOptions.ResolveMailbox"/>.
    /// </summary>
    public IMailbox Mailbox => _Mailbox;

    /// <summary>
    /// Gets or sets what a refresh reads.
    /// </summary>
    public UserRefreshOptions RefreshOptions { get => _RefreshOptions; set => _RefreshOptions = value; }

    public string LegacyExchangeDistinguishedName => _BaseItem.Properties.GetPropertyValue(WellknownProperties.User.LegacyExchangeDN);

    public string DisplayName { get => _BaseItem.DisplayName; set => _BaseItem.DisplayName = value; }
    public string Country { get => _BaseItem.Country; set => _BaseItem.Country = value; }
    public string Company { get => _BaseItem.Company; set => _BaseItem.Company = value; }
    public string NT4AccountName => _BaseItem.NT4AccountName;
    public string Department { get => _BaseItem.Department; set => _BaseItem.Department = value; }
    public string Description { get => _BaseItem.Description; set => _BaseItem.Description = value; }
    public string FaxNumber { get => _BaseItem.FaxNumber; set => _BaseItem.FaxNumber = value; }
    public string FirstName { get => _BaseItem.FirstName; set => _BaseItem.FirstName = value; }
    public string HomePhone { get => _BaseItem.HomePhone; set => _BaseItem.HomePhone = value; }
    public string Initials { get => _BaseItem.Initials; set => _BaseItem.Initials = value; }
    public string IPPhone { get => _BaseItem.IPPhone; set => _BaseItem.IPPhone = value; }
    public string City { get => _BaseItem.City; set => _BaseItem.City = value; }
    public string MailAddress { get => _BaseItem.MailAddress; set => _BaseItem.MailAddress = value; }
    public string Manager { get => _BaseItem.Manager; set => _BaseItem.Manager = value; }
    public string MobilePhone { get => _BaseItem.MobilePhone; set => _BaseItem.MobilePhone = value; }
    public IList<string> OtherFaxNumbers => _BaseItem.OtherFaxNumbers;
    public IList<string> OtherHomeNumbers => _BaseItem.OtherHomeNumbers;
    public IList<string> OtherIPPhoneNumbers => _BaseItem.OtherIPPhoneNumbers;
    public IList<IPropertyDefinition> PropertiesToLoad => _BaseItem.PropertiesToLoad;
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

    public void Refresh()
    {
      // Raises no RefreshCompleted; only RefreshAsync does.
      GetRefreshOperation().RunSynchronously();
    }

    public void RefreshAsync()
    {
      AsyncOperation operation = GetRefreshOperation();
      // Subscribed before Run so the completion cannot fire before the handler exists.
      operation.Completed += (sender, e) => OnRefreshCompleted(e);
      operation.Run();
    }

    /// <summary>
    /// Gets an operation that reads the directory properties, the mailbox and the free/busy information, as
    /// <see cref="RefreshOptions"/> ask.
    /// </summary>
    public AsyncOperation GetRefreshOperation()
    {
      // Each call builds a fresh iterator over RefreshInternal, and all such operations share this
      // user's tracker.
      return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker, false, null);
    }

    protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
    {
      RefreshCompleted?.Invoke(this, e);
    }

    private IEnumerable<OperationAction> RefreshInternal()
    {
      // With Properties set, the directory item is refreshed first, so the resolver below finds
      // the home store already loaded.
      if ((_RefreshOptions & UserRefreshOptions.Properties) != 0)
      {
        yield return new NestedOperation(_BaseItem.GetRefreshOperation());
      }

      // Stops here unless the mailbox or availability is wanted, leaving _Mailbox and
      // _Availability as they were.
      if ((_RefreshOptions & (UserRefreshOptions.ResolveMailbox | UserRefreshOptions.GetAvailability)) == 0)
      {
        yield break;
      }

      AsyncOperation<IList<Uri>> resolveOperation = _Connection.ActiveDirectoryResolver.GetMailboxResolveOperation(_BaseItem);
      yield return new NestedOperation(resolveOperation);
      // The resolver throws when it finds no URL, so index 0 exists; it is the preferred URL, the
      // front-end form when the connection has a FrontendServerUrl.
      Uri mailboxUrl = resolveOperation.Result[0];
      _Mailbox = EntityProvider.GetEntityImplementation<IMailbox>(mailboxUrl.ToString(), _Connection);

      if ((_RefreshOptions & UserRefreshOptions.GetAvailability) != 0)
      {
        IFreeBusyItem availability = EntityProvider.GetEntityImplementation<IFreeBusyItem>(new Uri(mailboxUrl, LocalFreeBusyPath).ToString(), _Connection);
        yield return new NestedOperation(availability.GetRefreshOperation());
        // Assigned only after the nested refresh has handed control back here.
        _Availability = availability;
      }
    }

    /// <summary>
    /// Explicit, giving the address list name as the display name.
    /// </summary>
    string IAddressListEntry.Name => this.DisplayName;

    public AddressListEntryType Type => AddressListEntryType.User;

    public AddressListEntrySource Source => AddressListEntrySource.ActiveDirectory;
  }
}
