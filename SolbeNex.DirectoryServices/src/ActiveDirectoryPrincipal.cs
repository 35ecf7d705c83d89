/*
 * Represents a directory principal that can be identified by a name in one of several formats, a
 * GUID, a SID or an existing item, and resolves that name to a concrete directory item when it is
 * refreshed. The refresh is an iterator of operation actions. If no hint was given, it first
 * classifies the name. It then builds an item directly from a DN or GUID form, translates an NT4
 * name or SID to a GUID, or runs a nested search that must match exactly one principal. Once
 * BaseItem is set, the item's own refresh runs as a nested operation. The static Open methods
 * refresh synchronously, then rebuild the principal through PrincipalResolver.CreatePrincipal and
 * throw if that returns null.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security.Principal;
using SolbeNex.Data;
using SolbeNex.DirectoryServices.Properties;
using SolbeNex.Expressions;
using SolbeNex.Threading;

namespace SolbeNex.DirectoryServices
{
	public class ActiveDirectoryPrincipal : ActiveDirectoryEntry
    {
        readonly Connection _Connection;
        readonly string _Name;
        /// <summary>
        /// Not readonly because DetermineNameHint replaces Auto with the detected kind on the first
        /// refresh.
        /// </summary>
        NameHint _NameHint;


		public ActiveDirectoryPrincipal(string name, Connection connection)
			: this(name, NameHint.Auto, connection)
        {

		}

		/// <summary>
		/// The GUID and Item constructors leave _Name null, so RefreshInternal never runs name
		/// resolution for these instances.
		/// </summary>
		public ActiveDirectoryPrincipal(Guid objectId, Connection connection)
			: base(objectId, connection)
        {
			this.AddRequiredFields(SchemaMapping.PrincipalSchema);
		}

        /// <summary>
        /// The SID is passed on as its string form with the Auto hint, so it is classified by name
        /// detection at refresh time.
        /// </summary>
        public ActiveDirectoryPrincipal(SecurityIdentifier identifier, Connection connection)
            : this(identifier.ToString(), connection)
		{
            this.AddRequiredFields(SchemaMapping.PrincipalSchema);
        }

        public ActiveDirectoryPrincipal(Item baseItem)
            : base(baseItem)
		{
			if (baseItem == null)
			{
				throw new ArgumentNullException("baseItem");
			}

			this.AddRequiredFields(SchemaMapping.PrincipalSchema);
		}

        /// <summary>
        /// No item is created here; resolution is deferred to refresh. An empty name is rejected
        /// with ArgumentNullException, the same as null.
        /// </summary>
        public ActiveDirectoryPrincipal(string name, NameHint hint, Connection connection)
        {
	        if (string.IsNullOrEmpty(name))
	        {
		        throw new ArgumentNullException("name");
	        }

	        if (connection == null)
	        {
		        throw new ArgumentNullException("connection");
	        }

	        this.AddRequiredFields(SchemaMapping.PrincipalSchema);
			_Name = name;
			_NameHint = hint;
			_Connection = connection;
        }

		public string NT4AccountName
		{
			get { return Properties.GetPropertyValue<string>(Constants.Common.NT4AccountName); }
		}

		public SecurityIdentifier ObjectSid
		{
			get
			{
				// Returns null when the attribute is absent; otherwise parses the binary SID
				// starting at offset 0.
				byte[] sidData = Properties.GetPropertyValue<byte[]>(Constants.Common.ObjectSid);
				if (sidData == null)
				{
					return null;
				}

				return new SecurityIdentifier(sidData, 0);
			}
		}

		public PrincipalType? PrincipalType
		{
			get { return Properties.GetPropertyValue<PrincipalType>(Constants.Common.SAMAccountType); }
		}

		/// <summary>
		/// Gets the groups for which this entry is a direct member. This doesn't include primary groups
        /// or nested group memberships.
		/// </summary>
		public IList<string> DirectGroupMemberShip
		{
			get { return Properties.GetMultiValuedPropertyValue<string>(Constants.GroupMembership.MemberOf); }
		}

		/// <summary>
		/// Each of these list properties returns an empty read-only list when its attribute is
		/// absent, via GetAsSecurityIdentifierList.
		/// </summary>
		public IList<SecurityIdentifier> CompleteGroupMembership
		{
			get { return GetAsSecurityIdentifierList(Constants.GroupMembership.TokenGroups); }
		}

		public IList<SecurityIdentifier> GlobalAndUniversalGroupMembership
		{
			get
			{
				return
					GetAsSecurityIdentifierList(Constants.GroupMembership.GlobalAndUniversalTokenGroups);
			}
		}

		public IList<SecurityIdentifier> NoGCAcceptableGroupMembership
		{
			get { return GetAsSecurityIdentifierList(Constants.GroupMembership.NoGCAcceptableTokenGroups); }
		}

        public override AsyncOperation GetRefreshOperation()
        {
            // Because RefreshInternal is an iterator, none of its body, not even PreRefresh, runs
            // until the AsyncOperation starts enumerating it.
            return new AsyncOperation("Refresh", RefreshInternal(), this.OperationTracker, false, null);
        }

        private IEnumerable<OperationAction> RefreshInternal()
		{
            PrincipalResolver searcher = null;

	        PreRefresh();
			// Name resolution happens only while no item exists. After it succeeds, BaseItem is
			// set, and later refreshes go straight to the item refresh.
			if (BaseItem == null && !string.IsNullOrEmpty(_Name))
			{
				if (_NameHint == NameHint.Auto)
				{
					DetermineNameHint();
				}

				switch (_NameHint)
				{
					case NameHint.DistinguishedName:
						BaseItem = new Item(_Name, _Connection);
						break;

					case NameHint.ObjectGuid:
						// For example, the name "3f2504e0-4f89-11d3-9a0c-0305e82c3301" becomes the
						// item path "<Guid=3f2504e0-4f89-11d3-9a0c-0305e82c3301>".
						BaseItem = new Item(string.Format("<Guid={0}>", _Name), _Connection);
						break;

					case NameHint.LegacyExchangeDn:
                        searcher = GetSearcher(Expression.Equals(Constants.Common.LegacyExchangeDn, _Name));
                        break;

					case NameHint.EmailAddress:
						searcher = GetSearcher(Expression.Equals(Constants.User.ProxyAddresses, "smtp:" + _Name));
						break;

					case NameHint.NT4AccountName:
					case NameHint.SecurityIdentifier:
						Guid id = TranslateNtAccountNameOrSecurityIdentifier();
						BaseItem = new Item(string.Format("<Guid={0}>", id), _Connection);
						break;

					case NameHint.AmbigousNameResolution:
						searcher = GetSearcher(Expression.Equals(Constants.Special.AmbiguousNameResolution, _Name));
                        break;

					default:
						throw new NotSupportedException(Resources.NotSupportedException_InvalidNameHintFormat(_NameHint));
				}

                // A searcher is set only in the LegacyExchangeDn, EmailAddress and ambiguous-name
                // cases. The search runs as a nested operation, and its results are inspected only
                // after it finishes. Exactly one match becomes the item, no match raises
                // IdentityNotMappedException, and more than one raises AmbiguousIdentityException
                // carrying the results.
                if (searcher != null)
                {
                    var nested = searcher.GetFindOperation();
                    yield return new NestedOperation(nested);

                    if (searcher.SearchResult.Count == 1)
                    {
                        BaseItem = searcher.SearchResult[0].BaseItem;
                    }
                    else if (searcher.SearchResult.Count == 0)
                    {
                        throw new IdentityNotMappedException(Resources.IdentityNotMappedExceptionTranslationFailedFormat(_Name));
                    }
                    else
                    {
                        throw new AmbiguousIdentityException(Resources.AmbiguousIdentityException_TheSpecifiedNameIsNotUniqueWithinTheForest, searcher.SearchResult);
                    }
                }
            }
			               
            var op = BaseItem.GetRefreshOperation();
            yield return new NestedOperation(op);
            PostRefresh();			
		}

		/// <summary>
		/// Renders the expression as a simple LDAP filter string and restricts matches to the kinds
		/// returned by GetResolveTypes.
		/// </summary>
		private PrincipalResolver GetSearcher(Expression expression)
		{
			return new PrincipalResolver(_Connection)
			{
				Filter = expression.ToString(new LdapFormatter()),
				FilterType = FilterType.SimpleLdapFilter,
				ResolveTypes = GetResolveTypes()
			};
		}

		/// <summary>
		/// The default limits name searches to users and contacts. Derived classes override this to
		/// change which object kinds a search may return.
		/// </summary>
		protected virtual ResolveTypes GetResolveTypes()
		{
			return ResolveTypes.User | ResolveTypes.Contacts;
		}

		/// <summary>
		/// The input format follows the hint, and SID input also matches SID history. Only the
		/// first result's status is checked. On success, the translated unique ID is parsed as a
		/// GUID.
		/// </summary>
		private Guid TranslateNtAccountNameOrSecurityIdentifier()
		{
			NameFormat format = _NameHint == NameHint.NT4AccountName
				? NameFormat.Nt4AccountName
				: NameFormat.SidOrSidHistory;

			var translator = new Translator(_Connection)
			{
				InputFormat = format,
				OutputFormat = NameFormat.UniqueId
			};

			var result = new List<TranslationResult>(translator.Translate(new[] { _Name }));
			if (result[0].Status == TranslationStatus.Success)
			{
				return new Guid(result[0].TranslatedName);
			}

			throw new IdentityNotMappedException(
				Resources.IdentityNotMappedExceptionTranslationFailedFormat(_Name));
		}

		/// <summary>
		/// Each recognized name type maps to the matching hint. Anything else falls back to an
		/// ambiguous-name-resolution search.
		/// </summary>
		private void DetermineNameHint()
		{
			switch(PrincipalInfo.DeterminePrincipalNameType(_Name))
			{
				case PrincipalNameType.DistinguishedName:
					_NameHint = NameHint.DistinguishedName;
					break;

				case PrincipalNameType.EmailAddress:
					_NameHint = NameHint.EmailAddress;
					break;

				case PrincipalNameType.Guid:
					_NameHint = NameHint.ObjectGuid;
					break;

				case PrincipalNameType.SecurityIdentifier:
					_NameHint = NameHint.SecurityIdentifier;
					break;

				case PrincipalNameType.LegacyExchangeDistinguishedName:
					_NameHint = NameHint.LegacyExchangeDn;
					break;

				case PrincipalNameType.Nt4AccountName:
					_NameHint = NameHint.NT4AccountName;
					break;

				default:
					_NameHint = NameHint.AmbigousNameResolution;
					break;
			}
		}

		/// <summary>
		/// Each binary value is parsed as a SID from offset 0. The list is returned as a read-only
		/// wrapper.
		/// </summary>
		private IList<SecurityIdentifier> GetAsSecurityIdentifierList(
			PropertyDefinition<byte[]> propertyDefinition)
		{
			var sids = new List<SecurityIdentifier>();
			var values = Properties.GetMultiValuedPropertyValue(propertyDefinition);
			if (values == null)
			{
				return sids.AsReadOnly();
			}

			foreach (byte[] v in values)
			{
				sids.Add(new SecurityIdentifier(v, 0));
			}
			return sids.AsReadOnly();
		}

		/// <summary>
		/// Translates a set of security identifiers to a non-SID format.
        /// </summary>
		/// <param name="sidsToTranslate">The set of security identifiers.</param>
        /// <param name="targetFormat">The output format.</param>
        /// <returns>A collection of all <see cref="TranslationResult"/>.</returns>
		/// <seealso cref="Translator"/>
		/// <seealso href="http://msdn.microsoft.com/en-us/library/system.security.principal.securityidentifier.aspx" target="_blank">
		/// SecurityIdentifier Class (MSDN)
		/// </seealso>
		/// <seealso href="http://msdn.microsoft.com/en-us/library/system.security.principal.ntaccount.aspx" target="_blank">
		/// NTAccount Class (MSDN)
		/// </seealso>
		[CLSCompliant(false)]
        public IEnumerable<TranslationResult> TranslateSids(
			IEnumerable<SecurityIdentifier> sidsToTranslate, NameFormat targetFormat)
        {
            // Uses the connection of BaseItem rather than _Connection, so BaseItem must already be
            // set, either by a refresh or by the Item constructor.
            var translator = new Translator(this.BaseItem.Connection);
            translator.InputFormat = NameFormat.SidOrSidHistory;
            translator.OutputFormat = targetFormat;

	        // Each SID is sent in its string form from SecurityIdentifier.Value.
	        var stringList = new List<string>();
	        foreach (var sid in sidsToTranslate)
	        {
		        stringList.Add(sid.Value);
	        }
			
            return translator.Translate(stringList);
		}

		/// <summary>
		/// The name goes through the Auto hint, so the "&lt;Guid=...&gt;" and "&lt;Sid=...&gt;"
		/// strings built by the other overloads are classified by the same detection. Refresh waits
		/// up to one minute before CreatePrincipal builds the returned instance from the resolved
		/// item.
		/// </summary>
		public static ActiveDirectoryPrincipal Open(string distinguishedName, Connection connection)
		{
			var p = new ActiveDirectoryPrincipal(distinguishedName, connection);
			p.Refresh(TimeSpan.FromMinutes(1));

			ActiveDirectoryPrincipal principal = PrincipalResolver.CreatePrincipal(p.BaseItem);
			if (principal == null)
			{
				throw new InvalidObjectCategoryException("The object doesn't have the proper object categories");
			}

			return principal;
		}

		/// <summary>
		/// Gets an Active Directory user, group, or contact with the specified Guid in the Active
		/// Directory domain.
		/// </summary>
		/// <param name="id">The GUID to search for.</param>
		/// <param name="connection">Specifies the connection to use.</param>
		/// <returns>An <see cref="ActiveDirectoryPrincipal"/> instance.</returns>
		public static ActiveDirectoryPrincipal Open(Guid id, Connection connection)
		{
			return Open(string.Format("<Guid={0}>", id), connection);
		}

		/// <summary>
		/// Gets an Active Directory user, group, or contact with the specified SecurityIdentifier
		/// in the Active Directory domain.
		/// </summary>
		/// <param name="sid">The SID to search for.</param>
		/// <param name="connection">Specifies the connection to use.</param>
		/// <returns>An <see cref="ActiveDirectoryPrincipal"/> instance.</returns>
		public static ActiveDirectoryPrincipal Open(SecurityIdentifier sid, Connection connection)
		{
			// SecurityIdentifier.ToString yields the "S-1-..." form, so the path reads like
			// "<Sid=S-1-5-21-...>".
			return Open(string.Format("<Sid={0}>", sid), connection);
		}
	}
}
