using System;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// The address of one replica of a <see cref="FolderHierarchy"/>.
	/// </summary>
	internal class HierarchyAddress
	{
		private readonly bool _IsOnFrontEndServer;
		private readonly Uri _Address;

		/// <summary>
		/// Initializes a new instance of the <see cref="HierarchyAddress"/> class.
		/// </summary>
		/// <param name="isFrontEnd">Indicates whether the <paramref name="address"/> points to a Front End Server.</param>
		/// <param name="address">The address of the replica.</param>
		public HierarchyAddress(bool isFrontEnd, Uri address)
		{
			_IsOnFrontEndServer = isFrontEnd;
			_Address = address;
		}

		/// <summary>
		/// Gets the address of the replica.
		/// </summary>
		public Uri Address { get { return _Address; } }

		/// <summary>
		/// Gets whether the replica is on a Front End Server.
		/// </summary>
		public bool IsOnFrontEndServer { get { return _IsOnFrontEndServer; } }
	}
}
