using System;
using System.Collections;
using System.Collections.Generic;

using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange {

  /// <summary>
  /// Represents a list of distribution list members.
  /// </summary>
  public class DistributionListMemberCollection : IEnumerable<IAddressListEntry> {

    #region Fields

    private readonly IDistributionListMemberCollection _Implementation;
    private readonly Connection _Connection;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DistributionListMemberCollection"/> class.
    /// </summary>
    /// <param name="implementation">The implementation.</param>
    /// <param name="connection">The connection.</param>
    public DistributionListMemberCollection(IDistributionListMemberCollection implementation, Connection connection) {
      _Implementation = implementation;
      _Connection = connection;
    }

    #endregion

    #region Methods
    /// <summary>
    /// Removes the item at the specified index.
    /// </summary>
    /// <param name="index">
    /// The index of the item to remove.
    /// </param>
    public void RemoveAt(int index) {
      _Implementation.RemoveAt(index);
    }

    /// <summary>
    /// Adds a contact to the distribution list.
    /// </summary>
    /// <param name="item">
    /// The contact item to add.
    /// </param>
    /// <param name="emailIndex">
    /// The email index.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// The <b>item</b> parameter may not be a null reference.
    /// </exception>
    public void Add(ContactItem item, EmailAddressIdentifier emailIndex) {
      if (item == null)
        throw new ArgumentNullException("item");

      _Implementation.Add((IContactItem)((Item)item).Implementation, emailIndex);
    }

    /// <summary>
    /// Adds a distribution list to the distribution list.
    /// </summary>
    /// <param name="list">
    /// The distribution list to add.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// The <b>list</b> parameter may not be a null reference.
    /// </exception>
    public void Add(DistributionList list) {
      if (list == null)
        throw new ArgumentNullException("list");

      _Implementation.Add(list.Implementation);
    }

    /// <summary>
    /// Adds the specified email address to the distribution list.
    /// </summary>
    /// <param name="emailAddress">The email address.</param>
    public void Add(EmailAddress emailAddress) {
      _Implementation.Add(emailAddress);
    }

    /// <summary>
    /// Adds a user to the distribution list.
    /// </summary>
    /// <param name="user">
    /// The user to add.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// The <b>user</b> parameter may not be a null reference.
    /// </exception>
    public void Add(User user) {
      if (user == null)
        throw new ArgumentNullException("user");

      _Implementation.Add(user.Implementation);
    }

    /// <summary>
    /// Adds a group to the distribution list.
    /// </summary>
    /// <param name="group">
    /// The group to add.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// The <b>group</b> parameter may not be a null reference.
    /// </exception>
    public void Add(Group group) {
      if (group == null)
        throw new ArgumentNullException("group");

      _Implementation.Add(group.Implementation);
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear() {
      _Implementation.Clear();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the member at the specified index.
    /// </summary>
    public IAddressListEntry this[int index] => (IAddressListEntry)EntityProvider.GetWrapperForImplementation(_Implementation[index]);

    /// <summary>
    /// Gets the number of elements contained in the list.
    /// </summary>
    /// <returns>
    /// The number of elements contained in the list.
    /// </returns>
    public int Count => _Implementation.Count;

    /// <summary>
    /// Gets a value indicating whether this list is read-only.
    /// </summary>
    public bool IsReadOnly => _Implementation.IsReadOnly;

    /// <summary>
    /// Gets the number of distribution list members whose email addresses could
    /// not be resolved.
    /// </summary>
    public int UnresolvableEntries => _Implementation.UnresolvableEntries;

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Gets an enumerator for the collection.
    /// </summary>
    /// <returns>An enumerator for the collection.</returns>
    public IEnumerator<IAddressListEntry> GetEnumerator() {
      foreach (IAddressListEntry member in _Implementation)
        yield return (IAddressListEntry)EntityProvider.GetWrapperForImplementation(member);
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }

    #endregion

  }
}
