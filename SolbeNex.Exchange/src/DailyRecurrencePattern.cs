/*
 * Adds nothing to the interval pattern it extends; the constructor only forwards the interval.
 */
namespace SolbeNex.Exchange
{
    public class DailyRecurrencePattern : IntervalRecurrencePattern
    {
        public DailyRecurrencePattern(int interval)
            : base(interval)
        {
        }
    }
}
