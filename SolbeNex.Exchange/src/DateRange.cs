/*
 * Holds a start and end time that are set only in the constructor. Construction is refused when
 * the start lies after the end, and ranges compare by value.
 */
using System;

using SolbeNex.Exchange.Properties;

namespace SolbeNex.Exchange
{
    public class DateRange : IEquatable<DateRange>
    {
        private DateTime _StartDate;

        private DateTime _EndDate;

        public DateRange(DateTime startDate, DateTime endDate)
        {
            // Equal dates pass, so a zero-length range is allowed; only a later start throws, with
            // endDate named as the offending argument.
            if (startDate > endDate)
            {
                throw new ArgumentException(Resources.ArgumentException_StartDateGreaterEndDate, "endDate");
            }
            _StartDate = startDate;
            _EndDate = endDate;
        }

        public DateTime StartDate
        {
            get { return _StartDate; }
        }

        public DateTime EndDate
        {
            get { return _EndDate; }
        }

        public bool Equals(DateRange dateRange)
        {
            if (dateRange == null)
            {
                return false;
            }
            // DateTime equality compares ticks only, so two ranges that differ only in
            // DateTimeKind still count as equal.
            return ((_StartDate == dateRange._StartDate) && (_EndDate == dateRange._EndDate));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return this.Equals(obj as DateRange);
        }

        public override int GetHashCode()
        {
            return _StartDate.GetHashCode() + 29 * _EndDate.GetHashCode();
        }
    }
}
