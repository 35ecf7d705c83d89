/*
 * Pairs an interval, handed to the base pattern, with a week index and a weekday that pick the day
 * in the month. All values are set only in the constructor, and equality and hashing extend the
 * base results with both fields.
 */
namespace SolbeNex.Exchange
{
    /// <summary>
    /// Recurs every <see cref="IntervalRecurrencePattern.Interval"/> months on a day given relative
    /// to the month, such as the second Tuesday.
    /// </summary>
    public class RelativeMonthlyRecurrencePattern : IntervalRecurrencePattern
    {
        private readonly DayOfWeekIndex _DayOfWeekIndex;
        private readonly DayOfWeek _DayOfWeek;

        public RelativeMonthlyRecurrencePattern(int interval, DayOfWeekIndex dayOfWeekIndex, DayOfWeek dayOfWeek)
            : base(interval)
        {
            _DayOfWeekIndex = dayOfWeekIndex;
            _DayOfWeek = dayOfWeek;
        }

        public DayOfWeekIndex DayOfWeekIndex
        {
            get { return _DayOfWeekIndex; }
        }

        public DayOfWeek DayOfWeek
        {
            get { return _DayOfWeek; }
        }

        public override bool Equals(object obj)
        {
            RelativeMonthlyRecurrencePattern other = obj as RelativeMonthlyRecurrencePattern;
            // The as cast rejects null and unrelated types; the base check runs first, then both
            // relative-day fields must match.
            return other != null && base.Equals(other) && _DayOfWeekIndex == other._DayOfWeekIndex && _DayOfWeek == other._DayOfWeek;
        }

        public override int GetHashCode()
        {
            // Example: a base hash of 10, an index value of 1 and a weekday value of 2 give 10 +
            // 29 + 62 = 101.
            return base.GetHashCode() + 29 * (int)_DayOfWeekIndex + 31 * (int)_DayOfWeek;
        }
    }
}
