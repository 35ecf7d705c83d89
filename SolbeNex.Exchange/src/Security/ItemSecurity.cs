namespace SolbeNex.Exchange.Security
{
	/// <summary>
	/// The security descriptor of an item.
	/// </summary>
	public class ItemSecurity : ExchangeSecurity
	{
		public ItemSecurity(Connection connection)
			: base(connection)
		{
		}

		public ItemSecurity(byte[] securityDescriptor, int offset, Connection connection)
			: base(securityDescriptor, offset, connection)
		{
		}
	}
}
