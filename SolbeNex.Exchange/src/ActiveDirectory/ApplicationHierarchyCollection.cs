/*
 * Groups replica addresses under public folder hierarchies keyed by name, creating the hierarchy
 * the first time a name appears.
 */
using System;

namespace SolbeNex.Exchange.ActiveDirectory
{
	public class ApplicationHierarchyCollection
		: HierarchyCollection
	{
		public void Add(string name, Uri address)
		{
			FolderHierarchy fh;
			if (!Contains(name))
			{
				fh = new PublicFolderHierachy(name, false);
				Add(fh);
			}
			else
			{
				fh = this[name];
			}
			// Repeating a name with another address adds another replica to the same hierarchy.
			fh.Replicates.Add(address, false, null);
		}
	}
}
