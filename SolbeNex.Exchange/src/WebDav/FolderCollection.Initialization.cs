/*
 * Creates the searcher this collection uses, bound to its folder's address and connection and
 * searching hierarchically.
 */
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.WebDav
{
	public partial class FolderCollection
	{
		private SimpleSearcher _SimpleSearcher;

		private void Initialize()
		{
			_SimpleSearcher = new SimpleSearcher(_Folder.Address, _Folder.Connection);
			_SimpleSearcher.Scope = SearchScope.Hierarchical;
		}
	}
}
