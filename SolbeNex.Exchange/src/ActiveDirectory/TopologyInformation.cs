/*
 * Holds the hierarchy and server collections, created with the instance and exposed without
 * setters, so callers fill them in place.
 */
using SolbeNex.Exchange.Properties;

namespace SolbeNex.Exchange.ActiveDirectory
{
	internal class TopologyInformation
	{
		private readonly HierarchyCollection _Hierarchies = new HierarchyCollection();
		public HierarchyCollection Hierarchies
		{
			get
			{
				return _Hierarchies;
			}
		}

		private readonly ServerCollection _Servers = new ServerCollection();
		public ServerCollection Servers
		{
			get
			{
				return _Servers;
			}
		}
	}
}
