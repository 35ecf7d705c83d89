using System;
using Range = SolbeNex.Exchange.WebDav.Range;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Provides data for the events that report the progress of a search.
	/// </summary>
	public class FindProgressChangedEventArgs : EventArgs
	{
		private readonly Range _Range;
		private readonly int? _Count;
		private readonly object _UserState;

		public FindProgressChangedEventArgs(Range range, int? count, object userState)
		{
			_Range = range;
			_Count = count;
			_UserState = userState;
		}

		public Range Range
		{
			get { return _Range; }
		}

		public int? Count
		{
			get { return _Count; }
		}

		public object UserState
		{
			get { return _UserState; }
		}
	}
}
