/*
 * The security descriptor of a folder. Each trustee has an allowing entry for the folder itself
 * and one for the items in it, which applies only to what the folder holds (object inherit,
 * inherit only). Denying entries are kept as they are and not reported.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SolbeNex.Exchange.Security
{
	public class FolderSecurity : ExchangeSecurity
	{
		private const AceFlags ItemAceFlags = AceFlags.ObjectInherit | AceFlags.InheritOnly;

		public FolderSecurity(Connection connection)
			: base(connection)
		{
		}

		public FolderSecurity(byte[] securityDescriptor, int offset, Connection connection)
			: base(securityDescriptor, offset, connection)
		{
		}

		/// <summary>
		/// Gets the rights of every trustee the descriptor allows anything, in the order of its entries.
		/// </summary>
		public IList<FolderAce> GetAccessControlEntries()
		{
			List<SecurityIdentifier> trustees = new List<SecurityIdentifier>();
			Dictionary<SecurityIdentifier, FolderAccessMasks> folderMasks = new Dictionary<SecurityIdentifier, FolderAccessMasks>();
			Dictionary<SecurityIdentifier, ItemAccessMasks> itemMasks = new Dictionary<SecurityIdentifier, ItemAccessMasks>();
			if (Descriptor.DiscretionaryAcl != null)
			{
				foreach (GenericAce entry in Descriptor.DiscretionaryAcl)
				{
					CommonAce ace = entry as CommonAce;
					if (ace == null || ace.AceQualifier != AceQualifier.AccessAllowed)
					{
						continue;
					}
					if (!trustees.Contains(ace.SecurityIdentifier))
					{
						trustees.Add(ace.SecurityIdentifier);
						folderMasks[ace.SecurityIdentifier] = FolderAccessMasks.None;
						itemMasks[ace.SecurityIdentifier] = ItemAccessMasks.None;
					}
					if ((ace.AceFlags & AceFlags.InheritOnly) == AceFlags.InheritOnly)
					{
						itemMasks[ace.SecurityIdentifier] |= (ItemAccessMasks)ace.AccessMask;
					}
					else
					{
						folderMasks[ace.SecurityIdentifier] |= (FolderAccessMasks)ace.AccessMask;
					}
				}
			}
			List<FolderAce> result = new List<FolderAce>();
			foreach (SecurityIdentifier trustee in trustees)
			{
				result.Add(new FolderAce(trustee, folderMasks[trustee], itemMasks[trustee]));
			}
			return result;
		}

		/// <summary>
		/// Replaces every entry of the trustee by entries that allow the given rights on the folder
		/// and on its items. The name is not resolved and no denying entries are written.
		/// </summary>
		public void DangerousSetAccess(SecurityIdentifier identity, FolderAccessMasks folderAccessMask, ItemAccessMasks itemAccessMask)
		{
			RemoveAccess(identity);
			if (Descriptor.DiscretionaryAcl == null)
			{
				Descriptor.DiscretionaryAcl = new RawAcl(RawAcl.AclRevision, 2);
				Descriptor.SetFlags(Descriptor.ControlFlags | ControlFlags.DiscretionaryAclPresent);
			}
			RawAcl acl = Descriptor.DiscretionaryAcl;
			acl.InsertAce(acl.Count, new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, (int)folderAccessMask, identity, false, null));
			acl.InsertAce(acl.Count, new CommonAce(ItemAceFlags, AceQualifier.AccessAllowed, (int)itemAccessMask, identity, false, null));
		}

		/// <summary>
		/// Removes every entry of the trustee.
		/// </summary>
		public void RemoveAccess(SecurityIdentifier identity)
		{
			RawAcl acl = Descriptor.DiscretionaryAcl;
			if (acl == null)
			{
				return;
			}
			for (int i = acl.Count - 1; i >= 0; i--)
			{
				KnownAce ace = acl[i] as KnownAce;
				if (ace != null && ace.SecurityIdentifier == identity)
				{
					acl.RemoveAce(i);
				}
			}
		}
	}
}
