/*
 * Models a meeting cancellation message that either wraps a supplied implementation or gets one
 * for an id and connection from the entity provider.
 */
namespace SolbeNex.Exchange
{
	public class MeetingCancellationItem : MeetingMessageItem
	{
		#region Construction
		public MeetingCancellationItem(string id, Connection connection) : base(id, connection) { }
		public MeetingCancellationItem(EntityInterfaces.IMeetingCancellationItem implementation) : base(implementation) { }
		#endregion


		protected override EntityInterfaces.IItem CreateImplementation(string id, Connection connection)
		{
			// Requests the cancellation-specific interface, so the provider returns a cancellation
			// implementation.
			return Extensibility.EntityProvider.GetEntityImplementation<EntityInterfaces.IMeetingCancellationItem>(id, connection);
		}
	}
}
