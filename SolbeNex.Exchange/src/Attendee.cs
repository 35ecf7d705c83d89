namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents an attendee of a meeting.
	/// </summary>
	public class Attendee : EmailAddress
	{
		public Attendee(string address)
			: base(address)
		{
		}

		public Attendee(string displayName, string address)
			: base(displayName, address)
		{
		}

		public Attendee(string displayName, string address, string addressType)
			: base(displayName, address, addressType)
		{
		}
	}
}
