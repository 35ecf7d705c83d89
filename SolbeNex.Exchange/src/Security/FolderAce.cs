/*
 * Holds one trustee's security identifier with two separate masks, one for rights on the folder
 * and one for rights on the items it contains. All three are set at construction and can only be
 * read afterward.
 */
using System.Security.Principal;

namespace SolbeNex.Exchange.Security
{
	/// <summary>
	/// The rights a trustee has on a folder and on the items in it.
	/// </summary>
	public class FolderAce
	{
		private readonly SecurityIdentifier _IdentityReference;
		private readonly FolderAccessMasks _FolderAccessMask;
		private readonly ItemAccessMasks _ItemAccessMask;

		/// <summary>
		/// No argument is checked; a null identifier is stored as given.
		/// </summary>
		public FolderAce(SecurityIdentifier identityReference, FolderAccessMasks folderAccessMask, ItemAccessMasks itemAccessMask)
		{
			_IdentityReference = identityReference;
			_FolderAccessMask = folderAccessMask;
			_ItemAccessMask = itemAccessMask;
		}

		public SecurityIdentifier IdentityReference
		{
			get { return _IdentityReference; }
		}

		public FolderAccessMasks FolderAccessMask
		{
			get { return _FolderAccessMask; }
		}

		public ItemAccessMasks ItemAccessMask
		{
			get { return _ItemAccessMask; }
		}
	}
}
