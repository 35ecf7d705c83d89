/*
 * Describes a yearly recurrence by weekdays, a week index and a month, all set only in the
 * constructor. It derives straight from RecurrencePattern and carries no interval, so equality and
 * hashing rest on these three fields alone.
 */
namespace SolbeNex.Exchange
{
    /// <summary>
    /// Recurs every year in a month on a day given relative to the month, such as the last Friday
    /// of March.
    /// </summary>
    public class RelativeYearlyRecurrencePattern : RecurrencePattern
    {
        private readonly DaysOfWeek _DaysOfWeek;
        private readonly DayOfWeekIndex _DayOfWeekIndex;
        private readonly Month _Month;

        public RelativeYearlyRecurrencePattern(DaysOfWeek daysOfWeek, DayOfWeekIndex dayOfWeekIndex, Month month)
        {
            _DaysOfWeek = daysOfWeek;
            _DayOfWeekIndex = dayOfWeekIndex;
            _Month = month;
        }

        public DaysOfWeek DaysOfWeek
        {
            get { return _DaysOfWeek; }
        }

        public DayOfWeekIndex DayOfWeekIndex
        {
            get { return _DayOfWeekIndex; }
        }

        public Month Month
        {
            get { return _Month; }
        }

        public override bool Equals(object obj)
        {
            RelativeYearlyRecurrencePattern other = obj as RelativeYearlyRecurrencePattern;
            // There is no base comparison here, since the parent class is not the interval
            // pattern; all three fields must be equal.
            return other != null && _DaysOfWeek == other._DaysOfWeek && _DayOfWeekIndex == other._DayOfWeekIndex && _Month == other._Month;
        }

        public override int GetHashCode()
        {
            // Example: field values 3, 1 and 4 give 3 + 29 * 1 + 31 * 4 = 156.
            return (int)_DaysOfWeek + 29 * (int)_DayOfWeekIndex + 31 * (int)_Month;
        }
    }
}
