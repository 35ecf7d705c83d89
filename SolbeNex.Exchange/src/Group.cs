using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a security, distribution or query group.
	/// </summary>
	public class Group : IAddressListEntry
	{
		private readonly EntityInterfaces.IGroup _Implementation;

		/// <summary>
		/// Gets the IGroup object that encapsulates the platform-specific methods required to access the group.
		/// </summary>
		internal EntityInterfaces.IGroup Implementation
		{
			get { return _Implementation; }
		}

		/// <summary>
		/// Initializes a new group instance that is based on an existing EntityInterfaces.IGroup implementation.
		/// </summary>
		/// <param name="implementation">The implementation to base this new Group instance on.</param>
		public Group(EntityInterfaces.IGroup implementation)
		{
			if (implementation == null)
				throw new ArgumentNullException("implementation");

			_Implementation = implementation;
		}

		/// <summary>
		/// Initializes a new instance of the group class for the group specified by the group's HTTP-based URL.
		/// </summary>
		/// <remarks>
		/// This will result in a new IGroup instance being created. If you already have an instance of IGroup, use the overload that gets this instance for initialization.
		/// </remarks>
		/// <param name="name">A string that specifies the URL of the group or its DN.</param>
		/// <param name="connection">The connection to use for this group operation</param>
		/// <exception cref="ArgumentNullException">
		/// <para><c>connection</c> is null</para>
		/// or
		/// <para><c>name</c> is null or empty</para>
		/// </exception>
		public Group(string name, Connection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (String.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			_Implementation = EntityProvider.GetEntityImplementation<EntityInterfaces.IGroup>(name, connection);
		}

		/// <summary>
		/// Initializes a new instance of the group class for the group specified by its URL or DN.
		/// </summary>
		/// <remarks>
		/// This will result in a new IGroup instance being created. If you already have an instance of IGroup, use the overload that gets this instance for initialization.
		/// </remarks>
		/// <param name="name">A string that specifies the URL of the group or its DN.</param>
		/// <param name="nameHint">A DirectoryEntryNameHint that indicates how to interpret the name parameter.
		/// <para>If NameHint.HttpBasedUrl is set, name is interpreted as an HTTP-based URL.
		/// </para>If NameHint.DistinguishedName is set or the parameter is not specified, name is interpreted as a distinguished name.
		/// <para>Set to NameHint.HttpBasedUrl if name is an HTTP-based URL.
		/// </para>Set to NameHint.DistinguishedName or do not set a value for nameHint if name is a DN.
		/// </param>
		/// <param name="connection">The connection to use for this group operation</param>
		/// <exception cref="ArgumentNullException">
		/// <para><c>connection</c> is null</para>
		/// or
		/// <para><c>name</c> is null or empty</para>
		/// </exception>
		public Group(string name, NameHint nameHint, Connection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (String.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			_Implementation = EntityProvider.GetEntityImplementation<EntityInterfaces.IGroup>(connection, name, nameHint);
		}

		/// <summary>
		/// Gets an asynchronous operation that loads and refreshes the contents of the entity from its source.
		/// </summary>
		/// <returns>The asynchronous operation object that performs the task</returns>
		public AsyncOperation GetRefreshOperation()
		{
			return _Implementation.GetRefreshOperation();
		}

		/// <summary>
		/// Loads and refreshes the contents of the entity from its source.
		/// </summary>
		public void Refresh()
		{
			_Implementation.Refresh();
		}

		/// <summary>
		/// Loads and refreshes the contents of the entity from its source asynchronously.
		/// </summary>
		public void RefreshAsync()
		{
			_Implementation.RefreshAsync();
		}

		/// <summary>
		/// Gets a list of LegacyExchangeDNs of the group's members.
		/// </summary>
		/// <remarks>
		/// The returned list contains all members of the selected group. You cannot directly modify this collection. Use the Save method to save changes in group membership.
		/// </remarks>
		/// <example><code lang="C#">
		/// Group group = new Group(name, CreateConnection());
		/// group.Refresh();
		/// foreach (string legacyDN in group.Members)
		/// {
		///     // do something...
		/// }
		/// </code></example>
        public IList<string> Members
        {
            get { return _Implementation.Members; }
        }

		/// <summary>
		/// Gets a constant that corresponds to the scope of the group.
		/// </summary>
        public GroupScope? Scope
        {
            get { return _Implementation.Scope; }
        }

		/// <summary>
		/// Gets the NT account name of the group.
		/// </summary>
		/// <remarks>
		/// The NT account name consists of the domain's NT name, followed by a "\", followed by the SAMAccountName.
        /// If this name is unavailable, a null reference is returned instead.
		/// </remarks>
        public string NT4AccountName
        {
            get { return _Implementation.NT4AccountName; }
        }

		/// <summary>
		/// Gets whether this is a user or a group item.
		/// </summary>
        public PrincipalType? PrincipalType
        {
            get { return _Implementation.PrincipalType; }
        }

		/// <summary>
		/// Gets a list of properties that will be initialized during LDAP-based operations.
		/// </summary>
		/// <remarks>
		/// Refer to [MS-OXCFOLD] for further details about Exchange object's properties.
		/// </remarks>
		/// <example>
		/// For example, if you are interested in the PidTagDisplayName only, you would use:
		/// <code lang="C#">
		/// group.PropertiesToLoad.Add("PidTagDisplayName");
		/// </code>
		/// </example>
		public IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad
		{
			get { return _Implementation.PropertiesToLoad; }
		}

		/// <summary>
		/// Gets access to all properties provided by an LDAP-based object.
		/// </summary>
		public SolbeNex.Data.PropertyCollection Properties
		{
			get { return _Implementation.Properties; }
		}

		/// <summary>
		/// Gets the name of the object in DN form.
		/// </summary>
		/// <remarks>
		/// You cannot directly modify this property. To change the distinguished name, use the Rename method.
		/// </remarks>
		public string DistinguishedName
		{
			get { return _Implementation.DistinguishedName; }
		}

		/// <summary>
		/// Gets or sets the display name of an object. Property is null unless explicitly set.
		/// </summary>
		public string DisplayName
		{
			get { return _Implementation.DisplayName; }
			set { _Implementation.DisplayName = value; }
		}

        /// <summary>
        /// Gets the legacy LDAP distinguished name.
        /// </summary>
        public string LegacyExchangeDistinguishedName
        {
            get { return _Implementation.LegacyExchangeDistinguishedName; }
        }

        /// <summary>
        /// Occurs when an asynchronous refresh operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
		{
			add { _Implementation.RefreshCompleted += value; }
			remove { _Implementation.RefreshCompleted -= value; }
		}

        string IAddressListEntry.Name
        {
            get { return _Implementation.Name; }
        }

        AddressListEntryType IAddressListEntry.Type
        {
            get { return _Implementation.Type; }
        }

        AddressListEntrySource IAddressListEntry.Source
        {
            get { return _Implementation.Source; }
        }
	}
}
