/*
 * Describes a monthly recurrence on a fixed day of the month and gives it value equality. Two
 * patterns match only when the inherited comparison and the day both match. The day is stored as
 * given, with no range check.
 */
using System;

namespace SolbeNex.Exchange
{
    public class AbsoluteMonthlyRecurrencePattern : IntervalRecurrencePattern
    {
        private readonly int _DayOfMonth;

        public AbsoluteMonthlyRecurrencePattern(int interval, int dayOfMonth)
            : base(interval)
        {
            _DayOfMonth = dayOfMonth;
        }

        public int DayOfMonth
        {
            get { return _DayOfMonth; }
        }

        public bool Equals(AbsoluteMonthlyRecurrencePattern absoluteMonthlyRecurrencePattern)
        {
            if (absoluteMonthlyRecurrencePattern == null)
            {
                return false;
            }
            // Lets the base class compare its own state first, so a mismatch there rejects the
            // pattern before the day is checked.
            if (!base.Equals(absoluteMonthlyRecurrencePattern))
            {
                return false;
            }
            return (_DayOfMonth == absoluteMonthlyRecurrencePattern._DayOfMonth);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return this.Equals(obj as AbsoluteMonthlyRecurrencePattern);
        }

        public override int GetHashCode()
        {
            // Mixes the day into the inherited hash, so day 15 adds 29 * 15 = 435 to the base
            // value.
            return base.GetHashCode() + 29 * _DayOfMonth;
        }
    }
}
