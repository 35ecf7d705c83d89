/*
 * Wraps an ActiveDirectoryGroup as an IGroup and address list entry, forwarding membership, type,
 * properties and refresh members to it. The constructors make sure the legacy Exchange
 * distinguished name is among the properties to load, so LegacyExchangeDistinguishedName can be
 * read from the wrapped item after a refresh.
 */
using System.Collections.Generic;
using SolbeNex.Data;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.ActiveDirectory
{
  public class Group : IGroup, IAddressListEntry
  {
    private ActiveDirectoryGroup _BaseItem;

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

    public Group(ActiveDirectoryGroup baseItem)
    {
      this._BaseItem = baseItem;
      // Checked first so that wrapping the same directory group twice does not add the property a
      // second time.
      if (!_BaseItem.PropertiesToLoad.Contains(WellknownProperties.User.LegacyExchangeDN))
      {
        _BaseItem.PropertiesToLoad.Add(WellknownProperties.User.LegacyExchangeDN);
      }
    }

    public Group(string name, Connection connection) : this(name, default(NameHint), connection)
    {
    }

    /// <summary>
    /// Builds the directory group from the name and funnels into the wrapping constructor, which
    /// adds the legacy DN property.
    /// </summary>
    internal Group(string name, NameHint hint, Connection connection) : this(new ActiveDirectoryGroup(name, hint, connection.ActiveDirectoryConnection))
    {
    }

    public IList<string> Members => _BaseItem.Members;

    public GroupScope? Scope => _BaseItem.Scope;

    public GroupType? Type => _BaseItem.Type;

    public string NT4AccountName => _BaseItem.NT4AccountName;

    public PrincipalType? PrincipalType => _BaseItem.PrincipalType;

    public AsyncOperation GetRefreshOperation()
    {
      return _BaseItem.GetRefreshOperation();
    }

    public void Refresh()
    {
      _BaseItem.Refresh(System.TimeSpan.FromMinutes(1));
    }

    public void RefreshAsync()
    {
      _BaseItem.RefreshAsync();
    }

    public IList<IPropertyDefinition> PropertiesToLoad => _BaseItem.PropertiesToLoad;

    public PropertyCollection Properties => _BaseItem.Properties;

    public string DistinguishedName
    {
      get
      {
        return _BaseItem.DistinguishedName;
      }
    }

    public string DisplayName { get => _BaseItem.DisplayName; set => _BaseItem.DisplayName = value; }
    /// <summary>
    /// Reads the typed property from the loaded values, so it relies on the property added in the
    /// constructor having been loaded by a refresh.
    /// </summary>
    public string LegacyExchangeDistinguishedName => _BaseItem.Properties.GetProperty<string>(WellknownProperties.User.LegacyExchangeDN).Value;

    string IAddressListEntry.Name => this.DisplayName;

    /// <summary>
    /// Explicit because the public Type member already returns the group's GroupType.
    /// </summary>
    AddressListEntryType IAddressListEntry.Type => AddressListEntryType.Group;

    public AddressListEntrySource Source => AddressListEntrySource.ActiveDirectory;
  }
}
