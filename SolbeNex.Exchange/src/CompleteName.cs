namespace SolbeNex.Exchange
{
	/// <summary>
	/// The parts of a contact's name; each access method stores them in its own way.
	/// </summary>
	public abstract class CompleteName
	{
		public abstract string YomiLastName { get; set; }

		public abstract string YomiFirstName { get; set; }

		public abstract string NickName { get; set; }

		public abstract string FullName { get; set; }

		public abstract string Initials { get; set; }

		public abstract string Suffix { get; set; }

		public abstract string LastName { get; set; }

		public abstract string MiddleName { get; set; }

		public abstract string FirstName { get; set; }

		public abstract string Title { get; set; }
	}
}
