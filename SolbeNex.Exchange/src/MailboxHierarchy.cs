/*
 * Folder hierarchy counted as the default mailbox store only when its name is exactly MBX, with
 * case mattering.
 */
namespace SolbeNex.Exchange
{
	internal class MailboxHierarchy : FolderHierarchy
	{
		public bool IsDefaultMailboxStore { get { return Name == "MBX"; } }

		public MailboxHierarchy(string name) : base(name) { }
	}
}
