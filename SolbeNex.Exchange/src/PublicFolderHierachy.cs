/*
 * Folder hierarchy whose default flag is set once by the constructor and can only be read
 * afterwards.
 */
namespace SolbeNex.Exchange
{
	internal class PublicFolderHierachy : FolderHierarchy
	{
		private readonly bool _IsDefaultHierachy;

		public PublicFolderHierachy(string name, bool isDefaultHierachy) : base(name) { _IsDefaultHierachy = isDefaultHierachy; }

		public bool IsDefaultHierachy { get { return _IsDefaultHierachy; } }
	}
}
