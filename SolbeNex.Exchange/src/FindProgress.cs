using Range = SolbeNex.Exchange.WebDav.Range;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// The progress of a search: the rows found by its last step and the number of rows in all,
	/// when the server tells it.
	/// </summary>
	public class FindProgress
	{
		private readonly Range _Range;
		private readonly int? _Count;

		public FindProgress(Range range, int? count)
		{
			_Range = range;
			_Count = count;
		}

		public Range Range
		{
			get { return _Range; }
		}

		public int? Count
		{
			get { return _Count; }
		}
	}
}
