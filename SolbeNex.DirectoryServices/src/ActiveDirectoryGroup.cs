using System.Collections.Generic;

namespace SolbeNex.DirectoryServices
{
    /// <summary>Represents a group loaded from an Active Directory data source.</summary>
    public class ActiveDirectoryGroup : ActiveDirectoryPrincipal
    {
        private const int SecurityEnabled = unchecked((int)0x80000000);
        private const int ScopeMask = 0xE;

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryGroup"/> using the specific object name and will use the hint to determine how to resolve it.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that uniquely identities the Directory Service object.</param>
        /// <param name="hint">Determines how to resolve the unique name.</param>
        /// <param name="connection">Connection information for the source to update.</param>
        public ActiveDirectoryGroup(string name, NameHint hint, Connection connection) : base(name, hint, connection)
        {
            this.AddRequiredFields(SchemaMapping.GroupSchema);
        }

        /// <summary>
        /// Generates a new instance of <see cref="ActiveDirectoryGroup"/> using the specified underlying <see cref="Item"/> object.
        /// </summary>
        /// <param name="baseItem">An <see cref="Item"/> object that was loaded from the Directory Service.</param>
        public ActiveDirectoryGroup(Item baseItem) : base(baseItem)
        {
            this.AddRequiredFields(SchemaMapping.GroupSchema);
        }

        /// <summary>Gets the distinguished names of the members of the group; null when none were loaded.</summary>
        public IList<string> Members
        {
            get { return Properties.GetMultiValuedPropertyValue(Constants.Group.Member); }
        }

        /// <summary>Gets the scope of the group; null when the group type was not loaded.</summary>
        public GroupScope? Scope
        {
            get
            {
                int? groupType = Properties.GetPropertyValue(Constants.Group.GroupType);
                return groupType.HasValue ? (GroupScope)(groupType.Value & ScopeMask) : (GroupScope?)null;
            }
        }

        /// <summary>Gets whether the group is a security or a distribution group; null when the group type was not loaded.</summary>
        public GroupType? Type
        {
            get
            {
                int? groupType = Properties.GetPropertyValue(Constants.Group.GroupType);
                if (!groupType.HasValue)
                {
                    return null;
                }
                return (groupType.Value & SecurityEnabled) != 0 ? GroupType.Security : GroupType.Distribution;
            }
        }

        /// <summary>
        /// Resolves names to groups only.
        /// </summary>
        protected override ResolveTypes GetResolveTypes()
        {
            return ResolveTypes.Group;
        }
    }
}
