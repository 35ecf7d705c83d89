namespace SolbeNex.Exchange
{
	/// <summary>
	/// A named folder hierarchy (a mailbox root or a public folder tree) and the addresses of its replicas.
	/// </summary>
	public abstract class FolderHierarchy
	{
		private readonly string _Name;
		private readonly ReplicateCollection _Replicates = new ReplicateCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="FolderHierarchy"/> class.
		/// </summary>
		/// <param name="name">The name of the hierarchy.</param>
		protected FolderHierarchy(string name) { _Name = name; }

		/// <summary>
		/// Gets the name of the hierarchy.
		/// </summary>
		public string Name { get { return _Name; } }

		/// <summary>
		/// Gets the addresses at which the hierarchy is reachable.
		/// </summary>
		public ReplicateCollection Replicates { get { return _Replicates; } }
	}
}
