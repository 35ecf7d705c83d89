using System;

using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange {
  /// <summary>
  /// Describes a distribution list.
  /// </summary>
  public partial class DistributionList : Item, IAddressListEntry {

    private IDistributionList _Implementation;
    private readonly Connection _Connection;

    /// <summary>
    /// Gets the implementation.
    /// </summary>
    public IDistributionList Implementation {
      get {
        if (_Implementation == null)
          InitializeImplementation();

        return _Implementation;
      }
    }

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <b>DistributionList</b> class.
    /// </summary>
    /// <param name="implementation">The implementation to use.</param>
    /// <exception cref="ArgumentNullException">
    /// <b>implementation</b> is a null reference.
    /// </exception>
    public DistributionList(IDistributionList implementation)
      : base(implementation) {

      if (implementation == null) throw new ArgumentNullException(nameof(implementation));

      _Implementation = implementation;
      _Connection = implementation.Connection;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DistributionList"/> class.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="connection">The connection.</param>
    public DistributionList(string id, Connection connection)
      : base(id, connection) {

      _Connection = connection;
    }

    protected override void SetImplementation(IItem implementation) {
      _Implementation = (IDistributionList)implementation;
      base.SetImplementation(implementation);
    }

    protected override IItem CreateImplementation(string id, Connection connection) {
      return EntityProvider.GetEntityImplementation<IDistributionList>(id, connection);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the number of distribution list members whose email addresses could not be resolved.
    /// </summary>
    public int UnresolvableEntries {
      get { return Implementation.UnresolvableEntries; }
    }

    /// <summary>
    /// Gets the list of distribution list members.
    /// </summary>
    public DistributionListMemberCollection Members {
      get { return new DistributionListMemberCollection(Implementation.Members, _Connection); }
    }

    string IAddressListEntry.Name => Implementation.Name;
    AddressListEntryType IAddressListEntry.Type => Implementation.Type;
    AddressListEntrySource IAddressListEntry.Source => Implementation.Source;
    #endregion

  }
}
