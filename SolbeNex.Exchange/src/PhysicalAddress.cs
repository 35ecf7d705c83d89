namespace SolbeNex.Exchange
{
	/// <summary>
	/// A postal address of a contact; each access method stores it in its own way.
	/// </summary>
	public abstract class PhysicalAddress
	{
		public abstract string PostalCode { get; set; }

		public abstract string Country { get; set; }

		public abstract string State { get; set; }

		public abstract string City { get; set; }

		public abstract string Street { get; set; }
	}
}
