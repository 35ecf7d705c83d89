/*
 * Wraps a directory user entry on top of ActiveDirectoryContact, adding a way to build the entry
 * for the signed-in Windows account and to read, set and follow the manager link. Every
 * constructor passes its arguments straight to the base class, so an instance can be built from a
 * Guid, a name, a name with a NameHint, a SecurityIdentifier or an already loaded Item.
 * GetManagerItem reads the Manager string and feeds it back into the string constructor on this
 * entry's own connection, so walking up a reporting chain is a repeated Manager read followed by
 * GetManagerItem.
 */
using System;
using System.Security.Principal;

namespace SolbeNex.DirectoryServices
{
    /// <summary>Represents an object loaded from an Active Directory data source.</summary>
    public class ActiveDirectoryUser : ActiveDirectoryContact
    {
        /// <summary>
        /// Generates a resolve query to find a user in the Active Directory.
        /// </summary>
        protected override ResolveTypes GetResolveTypes()
        {
            // This override changes nothing in how the object is built; it only reports
            // ResolveTypes.User where the base class asks which kinds of object to resolve.
            return ResolveTypes.User;
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryUser"/> that representes the current user.
        /// </summary>
        /// <param name="connection">Connection information for the source to update. Use <c>Connection.Default</c> to update the current domain.</param>
        /// <returns>An <see cref="ActiveDirectoryUser"/> object representing the current user.</returns>
        public static ActiveDirectoryUser GetCurrent(Connection connection)
        {
            // The argument check comes first, so a null connection is reported as
            // ArgumentNullException before the current Windows identity is read.
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // WindowsIdentity.GetCurrent returns the identity of the calling thread, which is the
            // impersonated account while impersonation is active, and its User SID selects the
            // SecurityIdentifier constructor.
            return new ActiveDirectoryUser(WindowsIdentity.GetCurrent().User, connection);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryItem"/> using the specific object identifier.
        /// </summary>
        /// <param name="objectId">A <see cref="Guid"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update. Use <c>Connection.Default</c> to update the current domain.</param>
        public ActiveDirectoryUser(Guid objectId, Connection connection) : base(objectId, connection) { }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryUser"/> using the specific object name.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update. Use <c>Connection.Default</c> to update the current domain.</param>
        public ActiveDirectoryUser(string name, Connection connection) : base(name, connection) { }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryUser"/> using the specific object SID.
        /// </summary>
        /// <param name="identifier">A <see cref="SecurityIdentifier"/> that uniquely identities the Directory Service object.</param>
        /// <param name="connection">Connection information for the source to update. Use <c>Connection.Default</c> to update the current domain.</param>
        public ActiveDirectoryUser(SecurityIdentifier identifier, Connection connection) : base(identifier, connection) { }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryItem"/> using the specific object name and will use the hint to determine how to resolve it.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that uniquely identities the Directory Service object.</param>
        /// <param name="hint">Determines how to resolve the unique name.</param>
        /// <param name="connection">Connection information for the source to update. Use <c>Connection.Default</c> to update the current domain.</param>
        public ActiveDirectoryUser(string name, NameHint hint, Connection connection) : base(name, hint, connection) { }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryItem"/> using the specified underlying <see cref="Item"/> object.
        /// </summary>
        /// <param name="baseItem">An <see cref="Item"/> object that was loaded from the Directory Service.</param>
        public ActiveDirectoryUser(Item baseItem) : base(baseItem) { }

        /// <summary>Gets or sets the string representation of the object's manager's distinguished name.</summary>
        /// <value>A string representing the object's manager's distinguished name. If no manager is attached, NULL is returned.</value>
        /// <remarks>
        /// To determine whether a user has a manager, test this property for NULL or check <see cref="GetManagerItem"/> for an exception of type <see cref="ManagerNotSpecifiedException"/>.
        /// </remarks>
        public string Manager
        {
            // The manager is read as a string from the property keyed by Constants.User.Manager.
            get { return Properties.GetPropertyValue<string>(Constants.User.Manager); }
            // Whatever string is stored here is later handed to the name constructor by
            // GetManagerItem, so it must be a name that the same connection can resolve.
            set { Properties.SetPropertyValue(Constants.User.Manager, value); }
        }

        /// <summary>
        /// Gets the <see cref="ActiveDirectoryUser"/> of the current object's manager if exists or throws a <see cref="ManagerNotSpecifiedException"/>.
        /// </summary>
        public ActiveDirectoryUser GetManagerItem()
        {
            // An empty string counts as no manager, the same as null, and the Manager getter is
            // read again two lines below.
            if (string.IsNullOrEmpty(Manager))
            {
                // The message carries this entry's DistinguishedName, so a log shows which user
                // lacked a manager.
                throw new ManagerNotSpecifiedException("No manager has been specified on item " + DistinguishedName);
            }

            // The lookup uses the string constructor without a NameHint and reuses
            // BaseItem.Connection, so the manager is looked up on the same source as this user;
            // the result is an ActiveDirectoryUser, so its resolve types are again
            // ResolveTypes.User.
            return new ActiveDirectoryUser(Manager, BaseItem.Connection);
        }
    }
}
