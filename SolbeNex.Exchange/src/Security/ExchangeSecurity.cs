/*
 * The Windows security descriptor of an Exchange folder or item, in the self-relative binary form
 * the store keeps after its header. Reading and writing it needs SecurityIdentifier and the access
 * control classes of Windows, so on other systems every constructor throws
 * PlatformNotSupportedException.
 */
using System;
using System.Security.AccessControl;

namespace SolbeNex.Exchange.Security
{
	public abstract class ExchangeSecurity
	{
		private readonly RawSecurityDescriptor _Descriptor;
		private readonly Connection _Connection;

		/// <summary>
		/// Initializes an empty security descriptor, with an empty access control list.
		/// </summary>
		protected ExchangeSecurity(Connection connection)
		{
			_Descriptor = new RawSecurityDescriptor(ControlFlags.DiscretionaryAclPresent | ControlFlags.SelfRelative, null, null, null, new RawAcl(RawAcl.AclRevision, 0));
			_Connection = connection;
		}

		/// <summary>
		/// Reads the security descriptor that starts at <paramref name="offset"/> in <paramref name="securityDescriptor"/>.
		/// </summary>
		protected ExchangeSecurity(byte[] securityDescriptor, int offset, Connection connection)
		{
			_Descriptor = new RawSecurityDescriptor(securityDescriptor, offset);
			_Connection = connection;
		}

		/// <summary>
		/// Gets the connection the descriptor was read through.
		/// </summary>
		public Connection Connection
		{
			get { return _Connection; }
		}

		/// <summary>
		/// Gets the length of the binary form in bytes.
		/// </summary>
		public int BinaryLength
		{
			get { return _Descriptor.BinaryLength; }
		}

		/// <summary>
		/// Writes the binary form into <paramref name="binaryForm"/>, starting at <paramref name="offset"/>.
		/// </summary>
		public void GetBinaryForm(byte[] binaryForm, int offset)
		{
			_Descriptor.GetBinaryForm(binaryForm, offset);
		}

		protected RawSecurityDescriptor Descriptor
		{
			get { return _Descriptor; }
		}
	}
}
