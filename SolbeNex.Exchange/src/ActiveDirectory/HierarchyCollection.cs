/*
 * Keys folder hierarchies by Name, so Contains and the string indexer look them up by name.
 */
using System.Collections.ObjectModel;

namespace SolbeNex.Exchange.ActiveDirectory
{
	public class HierarchyCollection : KeyedCollection<string, FolderHierarchy>
	{
		protected override string GetKeyForItem(FolderHierarchy item)
		{
			return item.Name;
		}
	}
}
