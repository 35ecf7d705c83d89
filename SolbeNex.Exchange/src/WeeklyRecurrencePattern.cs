/*
 * Describes a recurrence that repeats every given interval on a set of weekdays, and widens the
 * base equality so two patterns match only when the base comparison holds and their day sets are
 * equal.
 */
namespace SolbeNex.Exchange
{
    public class WeeklyRecurrencePattern : IntervalRecurrencePattern
    {
        private readonly DaysOfWeek _DaysOfWeek;

        public WeeklyRecurrencePattern(int interval, DaysOfWeek daysOfWeek)
            : base(interval)
        {
            _DaysOfWeek = daysOfWeek;
        }

        public DaysOfWeek DaysOfWeek
        {
            get { return _DaysOfWeek; }
        }

        public override bool Equals(object obj)
        {
            // A null or different type makes "as" yield null, so Equals returns false.
            WeeklyRecurrencePattern other = obj as WeeklyRecurrencePattern;
            return other != null && base.Equals(other) && _DaysOfWeek == other._DaysOfWeek;
        }

        public override int GetHashCode()
        {
            // Mixes the day set into the base hash so patterns with different days usually hash
            // apart.
            return base.GetHashCode() + 29 * (int)_DaysOfWeek;
        }
    }
}
