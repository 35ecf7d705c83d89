using System;

namespace SolbeNex.Exchange
{
    /// <summary>
    /// Describes when a calendar item or task recurs: a pattern and a range, which starts at a
    /// date and ends at a date, after a number of occurrences, or never.
    /// </summary>
    public class Recurrence
    {
        private readonly DateTime _StartDate;
        private readonly DateTime? _EndDate;
        private readonly int? _NumberOfOccurrences;
        private readonly RecurrencePattern _RecurrencePattern;

        public Recurrence(DateTime startDate, DateTime endDate, RecurrencePattern recurrencePattern)
            : this(startDate, recurrencePattern)
        {
            _EndDate = endDate;
        }

        public Recurrence(DateTime startDate, int numberOfOccurrences, RecurrencePattern recurrencePattern)
            : this(startDate, recurrencePattern)
        {
            _NumberOfOccurrences = numberOfOccurrences;
        }

        public Recurrence(DateTime startDate, RecurrencePattern recurrencePattern)
        {
            if (recurrencePattern == null)
            {
                throw new ArgumentNullException("recurrencePattern");
            }
            _StartDate = startDate;
            _RecurrencePattern = recurrencePattern;
        }

        public DateTime StartDate
        {
            get { return _StartDate; }
        }

        /// <summary>
        /// Gets the date of the last occurrence, or null when the range does not end at a date.
        /// </summary>
        public DateTime? EndDate
        {
            get { return _EndDate; }
        }

        /// <summary>
        /// Gets the number of occurrences, or null when the range does not end after a number of occurrences.
        /// </summary>
        public int? NumberOfOccurrences
        {
            get { return _NumberOfOccurrences; }
        }

        public RecurrencePattern RecurrencePattern
        {
            get { return _RecurrencePattern; }
        }
    }
}
