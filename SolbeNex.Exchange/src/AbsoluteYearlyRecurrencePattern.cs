/*
 * Describes a yearly recurrence on a fixed day of a given month and compares patterns by both
 * values. The day and month are stored as given, with no range check, and never change after
 * construction.
 */
using System;

namespace SolbeNex.Exchange
{
    public class AbsoluteYearlyRecurrencePattern : RecurrencePattern, IEquatable<AbsoluteYearlyRecurrencePattern>
    {
        private readonly int _DayOfMonth;

        private readonly Month _Month;

        public int DayOfMonth
        {
            get { return _DayOfMonth; }
        }

        public Month Month
        {
            get { return _Month; }
        }

        public AbsoluteYearlyRecurrencePattern(int dayOfMonth, Month month)
        {
            _DayOfMonth = dayOfMonth;
            _Month = month;
        }

        public bool Equals(AbsoluteYearlyRecurrencePattern absoluteYearlyRecurrencePattern)
        {
            if (absoluteYearlyRecurrencePattern == null)
            {
                return false;
            }
            // object.Equals compares the months and tolerates null on either side without
            // dereferencing it.
            return ((_DayOfMonth == absoluteYearlyRecurrencePattern._DayOfMonth) && object.Equals(_Month, absoluteYearlyRecurrencePattern._Month));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return this.Equals(obj as AbsoluteYearlyRecurrencePattern);
        }

        public override int GetHashCode()
        {
            // For example, day 10 with a month whose hash is 3 gives 10 + 29 * 3 = 97.
            return _DayOfMonth + 29 * _Month.GetHashCode();
        }
    }
}
