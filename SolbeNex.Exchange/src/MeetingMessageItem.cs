/*
 * Models a meeting message, the base of meeting requests and cancellations, around an
 * IMeetingMessageItem implementation.
 */
namespace SolbeNex.Exchange
{
	public class MeetingMessageItem : MessageItem
	{
		#region Construction
		public MeetingMessageItem(string id, Connection connection) : base(id, connection) { }
		public MeetingMessageItem(EntityInterfaces.IMeetingMessageItem implementation) : base(implementation) { }
		#endregion
	}
}
