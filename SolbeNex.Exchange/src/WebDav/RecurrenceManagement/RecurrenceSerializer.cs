/*
 * Converts a Recurrence to and from the byte layout kept in the recurrence property, writing and
 * reading little-endian values through BinaryWriter and BinaryReader. Serialize maps the pattern
 * subclass to a recurrence type, a pattern-type code, a period and zero to two pattern-specific
 * values. It then writes a fixed header, those values, the end rule and the start and end dates as
 * minutes since 1601-01-01. Deserialize reads the same fields in the same order, skips counted
 * lists it does not use and rebuilds the matching pattern subclass, so a layout change in one
 * method must be mirrored in the other.
 */
using System;
using System.IO;

namespace SolbeNex.Exchange.WebDav.RecurrenceManagement
{
    using Properties;

    /// <summary>
    /// Writes and reads the binary recurrence pattern that Exchange stores in the recurrence
    /// property of appointments and tasks (a recurrence pattern, for appointments followed by the
    /// time of day of the occurrences). Exceptions and deleted occurrences are not written.
    /// </summary>
    internal static class RecurrenceSerializer
    {
        /// <summary>
        /// Written twice at the head of each pattern; Deserialize reads both as one 32-bit value
        /// and ignores it.
        /// </summary>
        private const ushort Version = 0x3004;
        /// <summary>
        /// Pattern-type codes fix how many pattern-specific values follow the period: none for
        /// PatternDay, one for PatternWeek and PatternMonth, two for PatternMonthNth, which is
        /// exactly how Deserialize decides what to read.
        /// </summary>
        private const ushort PatternDay = 0x0000;
        private const ushort PatternWeek = 0x0001;
        private const ushort PatternMonth = 0x0002;
        private const ushort PatternMonthNth = 0x0003;
        /// <summary>
        /// End-rule codes; Deserialize treats any value other than EndAfterDate and
        /// EndAfterOccurrences like EndNever.
        /// </summary>
        private const uint EndAfterDate = 0x2021;
        private const uint EndAfterOccurrences = 0x2022;
        private const uint EndNever = 0x2023;
        /// <summary>
        /// Written in place of an end date when there is none; Deserialize converts it like any
        /// date but only uses the end date under EndAfterDate.
        /// </summary>
        private const uint NoEndDate = 0x5AE980DF;
        /// <summary>
        /// Zero point for every stored date and offset, all counted in whole minutes from this
        /// midnight.
        /// </summary>
        private static readonly DateTime _Origin = new DateTime(1601, 1, 1);

        /// <summary>
        /// Encodes a recurrence; for an appointment the time of day of <paramref name="start"/> and
        /// <paramref name="end"/> is stored too.
        /// </summary>
        public static byte[] Serialize(Recurrence recurrence, bool isAppointment, DateTime? start, DateTime? end)
        {
            RecurrencePattern pattern = recurrence.RecurrencePattern;
            RecurrenceType type;
            ushort patternType;
            uint period;
            uint[] specific;
            // Set only for regenerating patterns; written as a 32-bit flag that makes Deserialize
            // rebuild a RegeneratingRecurrencePattern.
            bool sliding = false;

            if (pattern is RegeneratingRecurrencePattern regenerating)
            {
                sliding = true;
                // The cast carries the numeric value across, so RegenerationType and
                // RecurrenceType must keep matching values for each kind.
                type = (RecurrenceType)regenerating.RegenerationType;
                patternType = type == RecurrenceType.Daily ? PatternDay : type == RecurrenceType.Weekly ? PatternWeek : PatternMonth;
                // Period units depend on type: minutes for daily, weeks for weekly, months for
                // monthly and yearly; e.g. every 3 days gives 3 * 1440 = 4320, every 2 years gives
                // 24.
                period = (uint)regenerating.Interval * (type == RecurrenceType.Daily ? 1440u : type == RecurrenceType.Yearly ? 12u : 1u);
                // Weekly stores one bit for the start date's weekday (System.DayOfWeek, Sunday is
                // 0), e.g. a Wednesday start gives 1 << 3 = 8; monthly and yearly store the
                // start's day of month.
                specific = type == RecurrenceType.Weekly ? new uint[] { 1u << (int)recurrence.StartDate.DayOfWeek }
                    : type == RecurrenceType.Daily ? new uint[0] : new uint[] { (uint)recurrence.StartDate.Day };
            }
            else if (pattern is DailyRecurrencePattern daily)
            {
                type = RecurrenceType.Daily;
                patternType = PatternDay;
                // An interval of 2 days is stored as 2880 minutes.
                period = (uint)daily.Interval * 1440;
                specific = new uint[0];
            }
            else if (pattern is WeeklyRecurrencePattern weekly)
            {
                type = RecurrenceType.Weekly;
                patternType = PatternWeek;
                period = (uint)weekly.Interval;
                // Only the low seven bits of the DaysOfWeek flags are kept; Deserialize casts the
                // stored value straight back to DaysOfWeek.
                specific = new uint[] { (uint)weekly.DaysOfWeek & 0x7F };
            }
            else if (pattern is AbsoluteMonthlyRecurrencePattern absoluteMonthly)
            {
                type = RecurrenceType.Monthly;
                patternType = PatternMonth;
                period = (uint)absoluteMonthly.Interval;
                specific = new uint[] { (uint)absoluteMonthly.DayOfMonth };
            }
            else if (pattern is RelativeMonthlyRecurrencePattern relativeMonthly)
            {
                type = RecurrenceType.Monthly;
                patternType = PatternMonthNth;
                period = (uint)relativeMonthly.Interval;
                // The weekday becomes a mask through DayMask, and the zero-based DayOfWeekIndex is
                // stored one higher, e.g. index 0 is written as 1.
                specific = new uint[] { DayMask(relativeMonthly.DayOfWeek), (uint)relativeMonthly.DayOfWeekIndex + 1 };
            }
            else if (pattern is AbsoluteYearlyRecurrencePattern absoluteYearly)
            {
                type = RecurrenceType.Yearly;
                patternType = PatternMonth;
                // Yearly is written as a month pattern with a 12-month period; the month is not
                // stored but is taken back from the start date's month in Deserialize.
                period = 12;
                specific = new uint[] { (uint)absoluteYearly.DayOfMonth };
            }
            else if (pattern is RelativeYearlyRecurrencePattern relativeYearly)
            {
                type = RecurrenceType.Yearly;
                patternType = PatternMonthNth;
                period = 12;
                // Here the days are already DaysOfWeek flags, so they are masked instead of
                // passing through DayMask as in the monthly case.
                specific = new uint[] { (uint)relativeYearly.DaysOfWeek & 0x7F, (uint)relativeYearly.DayOfWeekIndex + 1 };
            }
            else
            {
                // Any other pattern type, or a null pattern, is rejected before anything is
                // written.
                throw new InvalidRecurrencePatternException(string.Format(Resources.NotSupportedException_InvalidRecurrencePattern, pattern == null ? "null" : pattern.GetType().Name));
            }

            // Only the date part is used for the stored start and the first-occurrence offset;
            // times of day go into the appointment section.
            DateTime startDate = recurrence.StartDate.Date;
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Version);
                writer.Write(Version);
                // The type is stored as an offset from 0x200A, which Deserialize subtracts again.
                writer.Write((ushort)(0x200A + (int)type));
                writer.Write(patternType);
                // A 16-bit field written as zero and skipped by Deserialize.
                writer.Write((ushort)0);
                writer.Write(FirstDateTime(type, startDate, period));
                writer.Write(period);
                writer.Write(sliding ? 1u : 0u);
                // Writes zero, one or two values; the count must agree with patternType because
                // Deserialize picks how many to read from patternType alone.
                foreach (uint value in specific)
                {
                    writer.Write(value);
                }
                // When both an end date and a count are set, the end date wins.
                writer.Write(recurrence.EndDate.HasValue ? EndAfterDate : recurrence.NumberOfOccurrences.HasValue ? EndAfterOccurrences : EndNever);
                // The count field is always present and is zero when no count is set.
                writer.Write((uint)recurrence.NumberOfOccurrences.GetValueOrDefault());
                // Deserialize reads these three zeros as one ignored value followed by two empty
                // counted lists.
                writer.Write(0u);
                writer.Write(0u);
                writer.Write(0u);
                writer.Write(Minutes(startDate));
                writer.Write(recurrence.EndDate.HasValue ? Minutes(recurrence.EndDate.Value.Date) : NoEndDate);
                // The appointment section holds start and end time of day in minutes after
                // midnight; Deserialize stops before it.
                if (isAppointment)
                {
                    writer.Write(0x3006u);
                    writer.Write(0x3009u);
                    // A null start or end is written as 0; e.g. 09:30 gives 570 and 10:15 gives
                    // 615.
                    writer.Write((uint)start.GetValueOrDefault().TimeOfDay.TotalMinutes);
                    writer.Write((uint)end.GetValueOrDefault().TimeOfDay.TotalMinutes);
                    writer.Write((ushort)0);
                    writer.Write(0u);
                    writer.Write(0u);
                }
                // Flushed before ToArray so the returned copy holds every written value.
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes a recurrence pattern written by Exchange or by <see cref="Serialize"/>; null for no pattern.
        /// </summary>
        public static Recurrence Deserialize(byte[] data)
        {
            // A null or empty array means the item has no recurrence.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                {
                    reader.ReadUInt32();
                    // A code that maps to none of Daily, Weekly, Monthly or Yearly reaches the
                    // throw below, except for sliding patterns, which take the type as it is.
                    RecurrenceType type = (RecurrenceType)(reader.ReadUInt16() - 0x200A);
                    ushort patternType = reader.ReadUInt16();
                    reader.ReadUInt16();
                    // The first-occurrence offset is not needed to rebuild the pattern and is
                    // skipped.
                    reader.ReadUInt32();
                    uint period = reader.ReadUInt32();
                    bool sliding = reader.ReadUInt32() != 0;
                    // The number of pattern-specific values is chosen by patternType as Serialize
                    // wrote them: none for day patterns, two for nth-weekday patterns.
                    uint first = patternType == PatternDay ? 0 : reader.ReadUInt32();
                    uint second = patternType == PatternMonthNth ? reader.ReadUInt32() : 0;
                    uint endType = reader.ReadUInt32();
                    // Read even when the end rule is not a count; only used under
                    // EndAfterOccurrences.
                    int occurrences = (int)reader.ReadUInt32();
                    reader.ReadUInt32();
                    // Each of these two fields counts four-byte entries that follow it, which are
                    // skipped, e.g. a count of 3 skips 12 bytes; seeking past the end does not
                    // throw, so a too-large count shows up as EndOfStreamException on the next
                    // read.
                    reader.BaseStream.Seek(4 * reader.ReadUInt32(), SeekOrigin.Current);
                    reader.BaseStream.Seek(4 * reader.ReadUInt32(), SeekOrigin.Current);
                    // The appointment time section after the end date is never read.
                    DateTime startDate = _Origin.AddMinutes(reader.ReadUInt32());
                    DateTime endDate = _Origin.AddMinutes(reader.ReadUInt32());

                    RecurrencePattern pattern;
                    if (sliding)
                    {
                        // Intervals are converted back from stored units: 4320 / 1440 = 3 days for
                        // daily, 24 / 12 = 2 years for yearly, unchanged otherwise.
                        pattern = new RegeneratingRecurrencePattern((int)(type == RecurrenceType.Daily ? period / 1440 : type == RecurrenceType.Yearly ? period / 12 : period), (RegenerationType)type);
                    }
                    else if (type == RecurrenceType.Daily)
                    {
                        pattern = new DailyRecurrencePattern((int)(period / 1440));
                    }
                    else if (type == RecurrenceType.Weekly)
                    {
                        // The stored mask is cast directly to DaysOfWeek, mirroring the & 0x7F in
                        // Serialize.
                        pattern = new WeeklyRecurrencePattern((int)period, (DaysOfWeek)first);
                    }
                    else if (type == RecurrenceType.Monthly)
                    {
                        // The stored index is one higher than DayOfWeekIndex, so 1 becomes index
                        // 0; the weekday comes from DayOfWeekFromMask.
                        pattern = patternType == PatternMonthNth
                            ? (RecurrencePattern)new RelativeMonthlyRecurrencePattern((int)period, (DayOfWeekIndex)(second - 1), DayOfWeekFromMask(first))
                            : new AbsoluteMonthlyRecurrencePattern((int)period, (int)first);
                    }
                    else if (type == RecurrenceType.Yearly)
                    {
                        // The month is not stored, so it is taken from the start date; Month is
                        // zero-based here, e.g. a March start gives (Month)2.
                        pattern = patternType == PatternMonthNth
                            ? (RecurrencePattern)new RelativeYearlyRecurrencePattern((DaysOfWeek)first, (DayOfWeekIndex)(second - 1), (Month)(startDate.Month - 1))
                            : new AbsoluteYearlyRecurrencePattern((int)first, (Month)(startDate.Month - 1));
                    }
                    else
                    {
                        throw new InvalidRecurrencePatternException(string.Format(Resources.NotSupportedException_InvalidRecurrencePattern, type));
                    }

                    // Any end type other than the two known codes, including EndNever, yields a
                    // recurrence with no end.
                    switch (endType)
                    {
                        case EndAfterDate:
                            return new Recurrence(startDate, endDate, pattern);
                        case EndAfterOccurrences:
                            return new Recurrence(startDate, occurrences, pattern);
                        default:
                            return new Recurrence(startDate, pattern);
                    }
                }
            }
            catch (EndOfStreamException ex)
            {
                // Truncated data makes a read run past the end, which is reported as an invalid
                // pattern instead of a stream error.
                throw new InvalidRecurrencePatternException("The recurrence pattern is incomplete.", ex);
            }
        }

        /// <summary>
        /// Whole minutes from _Origin to date; any fraction of a minute is dropped by the cast.
        /// </summary>
        private static uint Minutes(DateTime date)
        {
            return (uint)(date - _Origin).TotalMinutes;
        }

        /// <summary>
        /// The offset of the first possible occurrence within one period, counted from 1601-01-01.
        /// </summary>
        private static uint FirstDateTime(RecurrenceType type, DateTime startDate, uint period)
        {
            switch (type)
            {
                case RecurrenceType.Daily:
                    // E.g. a 2-day period (2880) with a start an odd number of days after
                    // 1601-01-01 gives 1440.
                    return Minutes(startDate) % period;
                case RecurrenceType.Weekly:
                    // The week (starting on Sunday) of the start date, within the period of weeks.
                    DateTime weekStart = startDate.AddDays(-(int)startDate.DayOfWeek);
                    // Period in weeks times 10080 minutes per week gives the modulus.
                    return Minutes(weekStart) % (period * 10080);
                default:
                    // The first day of the month of the start date, within the period of months.
                    int months = ((startDate.Year - 1601) * 12 + startDate.Month - 1) % (int)period;
                    return Minutes(_Origin.AddMonths(months));
            }
        }

        /// <summary>
        /// Grouped values Day, WeekDay and WeekendDay map to fixed multi-bit masks; any other value
        /// maps to one bit at its numeric position.
        /// </summary>
        private static uint DayMask(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Day:
                    return 0x7F;
                case DayOfWeek.WeekDay:
                    return 0x3E;
                case DayOfWeek.WeekendDay:
                    return 0x41;
                default:
                    return 1u << (int)dayOfWeek;
            }
        }

        /// <summary>
        /// Reverses DayMask: the three grouped masks map back exactly; any other mask yields its
        /// lowest set bit among bits 0 to 5, or 6 when none is set, e.g. 0x0C gives 2 and 0x40 or 0
        /// gives 6.
        /// </summary>
        private static DayOfWeek DayOfWeekFromMask(uint mask)
        {
            switch (mask)
            {
                case 0x7F:
                    return DayOfWeek.Day;
                case 0x3E:
                    return DayOfWeek.WeekDay;
                case 0x41:
                    return DayOfWeek.WeekendDay;
                default:
                    int day = 0;
                    while (day < 6 && (mask & (1u << day)) == 0)
                    {
                        day++;
                    }
                    return (DayOfWeek)day;
            }
        }
    }
}
