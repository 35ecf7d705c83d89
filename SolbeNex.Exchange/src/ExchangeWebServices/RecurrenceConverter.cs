/*
 * Converts recurrences in both directions between the web-service calendar and task recurrence
 * types and the library's Recurrence model. On the web-service side the range sits in Item1 and
 * the pattern in Item. Patterns are matched by a chain of TryConvertPattern overloads: each call
 * gets an `as` cast that is null for a non-matching type, the overload then returns false and the
 * chain tries the next one. The first match wins. A pattern or range that no branch handles raises
 * NotSupportedException with the type's name.
 */
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.Properties;
using System;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	static class RecurrenceConverter
	{
		/// <summary>
		/// Null in gives null out. The pattern is converted before the range is examined, so an
		/// unsupported pattern throws even when the range type is valid.
		/// </summary>
		public static Recurrence FromExchangeCalendarRecurrencePattern(RecurrenceType recurrence)
		{
			if (recurrence == null)
			{
				return null;
			}

			// Each cast is null unless Item1 has that type, so the if-chain below picks the
			// constructor by the range's runtime type.
			EndDateRecurrenceRangeType endDateRecurrence = recurrence.Item1 as EndDateRecurrenceRangeType;
			NoEndRecurrenceRangeType noEndRecurrence = recurrence.Item1 as NoEndRecurrenceRangeType;
			NumberedRecurrenceRangeType numberedRecurrence = recurrence.Item1 as NumberedRecurrenceRangeType;

			RecurrencePattern pattern = ConvertRecurrencePatternFromExchangeRecurrencePattern(recurrence.Item);

			if (endDateRecurrence != null)
			{
				return new Recurrence(endDateRecurrence.StartDate, endDateRecurrence.EndDate, pattern);
			}
			else if (noEndRecurrence != null)
			{
				return new Recurrence(noEndRecurrence.StartDate, pattern);
			}
			else if (numberedRecurrence != null)
			{
				return new Recurrence(numberedRecurrence.StartDate, numberedRecurrence.NumberOfOccurrences, pattern);
			}
			// Reached for any range type other than end-date, no-end or numbered.
			throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidRecurrenceRangeType, recurrence.Item1.GetType().FullName));
		}

		/// <summary>
		/// Same steps as the calendar version; only the input type differs.
		/// </summary>
		public static Recurrence FromTaskRecurrencePattern(TaskRecurrenceType recurrence)
		{
			if (recurrence == null)
			{
				return null;
			}

			EndDateRecurrenceRangeType endDateRecurrence = recurrence.Item1 as EndDateRecurrenceRangeType;
			NoEndRecurrenceRangeType noEndRecurrence = recurrence.Item1 as NoEndRecurrenceRangeType;
			NumberedRecurrenceRangeType numberedRecurrence = recurrence.Item1 as NumberedRecurrenceRangeType;

			RecurrencePattern pattern = ConvertRecurrencePatternFromExchangeRecurrencePattern(recurrence.Item);

			if (endDateRecurrence != null)
			{
				return new Recurrence(endDateRecurrence.StartDate, endDateRecurrence.EndDate, pattern);
			}
			else if (noEndRecurrence != null)
			{
				return new Recurrence(noEndRecurrence.StartDate, pattern);
			}
			else if (numberedRecurrence != null)
			{
				return new Recurrence(numberedRecurrence.StartDate, numberedRecurrence.NumberOfOccurrences, pattern);
			}
			throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidRecurrenceRangeType, recurrence.Item1.GetType().FullName));
		}

		/// <summary>
		/// Tries each web-service pattern type in turn through its overload; all ten overloads
		/// return false on null, so only the one matching the runtime type produces a result.
		/// </summary>
		static RecurrencePattern ConvertRecurrencePatternFromExchangeRecurrencePattern(RecurrencePatternBaseType pattern)
		{
			RecurrencePattern result;

			if (TryConvertPattern(pattern as RelativeYearlyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as RelativeMonthlyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as AbsoluteYearlyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as DailyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as AbsoluteMonthlyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as WeeklyRecurrencePatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as WeeklyRegeneratingPatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as YearlyRegeneratingPatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as MonthlyRegeneratingPatternType, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as DailyRegeneratingPatternType, out result))
			{
				return result;
			}
			// Reached when the pattern matched none of the ten types.
			throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidRecurrencePattern, pattern.GetType().FullName));
		}

		static bool TryConvertPattern(YearlyRegeneratingPatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Each of the four regenerating overloads keeps only Interval plus a RegenerationType
			// tag, so the four web-service types share one model type; the reverse switch splits
			// them again by that tag.
			result = new RegeneratingRecurrencePattern(pattern.Interval, RegenerationType.Yearly);
			return true;
		}

		static bool TryConvertPattern(DailyRegeneratingPatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new RegeneratingRecurrencePattern(pattern.Interval, RegenerationType.Daily);
			return true;
		}

		static bool TryConvertPattern(MonthlyRegeneratingPatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new RegeneratingRecurrencePattern(pattern.Interval, RegenerationType.Monthly);
			return true;
		}

		static bool TryConvertPattern(WeeklyRegeneratingPatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new RegeneratingRecurrencePattern(pattern.Interval, RegenerationType.Weekly);
			return true;
		}

		static bool TryConvertPattern(WeeklyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// The web-service day list is text and is parsed into DaysOfWeek values.
			result = new WeeklyRecurrencePattern(pattern.Interval, Enum<DaysOfWeek>.Parse(pattern.DaysOfWeek));
			return true;
		}

		static bool TryConvertPattern(AbsoluteMonthlyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new AbsoluteMonthlyRecurrencePattern(pattern.Interval, pattern.DayOfMonth);

			return true;
		}

		static bool TryConvertPattern(DailyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new DailyRecurrencePattern(pattern.Interval);

			return true;
		}

		static bool TryConvertPattern(AbsoluteYearlyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Only day and month are carried and no Interval, in this direction and in the reverse
			// one. The month is cast by numeric value, so the two month enums must share their
			// numbering.
			result = new AbsoluteYearlyRecurrencePattern(pattern.DayOfMonth, (Month)pattern.Month);

			return true;
		}

		static bool TryConvertPattern(RelativeMonthlyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Here DaysOfWeek is cast as one enum value rather than parsed as a day list as in the
			// weekly and relative yearly cases; both casts depend on matching numeric values.
			result = new RelativeMonthlyRecurrencePattern(pattern.Interval, (DayOfWeekIndex)pattern.DayOfWeekIndex, (DayOfWeek)pattern.DaysOfWeek);

			return true;
		}

		static bool TryConvertPattern(RelativeYearlyRecurrencePatternType pattern, out RecurrencePattern result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Like the weekly case, the day list is parsed from text, and the index and month are
			// cast numerically; no Interval is read.
			result = new RelativeYearlyRecurrencePattern(Enum<DaysOfWeek>.Parse(pattern.DaysOfWeek), (DayOfWeekIndex)pattern.DayOfWeekIndex, (Month)pattern.Month);

			return true;
		}

		/// <summary>
		/// Null in gives null out; the range and the pattern are converted separately and placed in
		/// Item1 and Item.
		/// </summary>
		public static RecurrenceType ToExchangeCalendarRecurrencePattern(Recurrence value)
		{
			if (value == null)
			{
				return null;
			}

			return new RecurrenceType()
			{
				Item1 = ConvertRecurrenceRangeToExchangeRecurrenceRange(value),
				Item = ConvertRecurrencePatternToExchangeRecurrencePattern(value.RecurrencePattern),
			};
		}

		/// <summary>
		/// Task counterpart of the calendar conversion, sharing the same range and pattern helpers.
		/// </summary>
		public static TaskRecurrenceType ToExchangeTaskRecurrencePattern(Recurrence value)
		{
			if (value == null)
			{
				return null;
			}

			return new TaskRecurrenceType()
			{
				Item1 = ConvertRecurrenceRangeToExchangeRecurrenceRange(value),
				Item = ConvertRecurrencePatternToExchangeRecurrencePattern(value.RecurrencePattern),
			};
		}

		/// <summary>
		/// Model-to-service chain: seven model pattern types are tried in turn, and the single
		/// regenerating type fans out to four service types inside its overload.
		/// </summary>
		static RecurrencePatternBaseType ConvertRecurrencePatternToExchangeRecurrencePattern(RecurrencePattern pattern)
		{
			RecurrencePatternBaseType result;

			if (TryConvertPattern(pattern as RelativeYearlyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as RelativeMonthlyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as AbsoluteYearlyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as DailyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as AbsoluteMonthlyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as WeeklyRecurrencePattern, out result))
			{
				return result;
			}
			else if (TryConvertPattern(pattern as RegeneratingRecurrencePattern, out result))
			{
				return result;
			}
			// Reached for any model pattern type that no branch handles.
			throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidRecurrencePattern, pattern.GetType().FullName));
		}

		static RecurrenceRangeBaseType ConvertRecurrenceRangeToExchangeRecurrenceRange(Recurrence value)
		{
			// EndDate takes precedence, then NumberOfOccurrences, and a no-end range is built when
			// neither is set. Example: EndDate set and NumberOfOccurrences 10 gives an end-date
			// range and the count is dropped.
			if (value.EndDate.HasValue)
			{
				return new EndDateRecurrenceRangeType()
				{
					StartDate = value.StartDate,
					EndDate = value.EndDate.Value,
				};
			}
			else if (value.NumberOfOccurrences.HasValue)
			{
				return new NumberedRecurrenceRangeType()
				{
					StartDate = value.StartDate,
					NumberOfOccurrences = value.NumberOfOccurrences.Value,
				};
			}
			else
			{
				return new NoEndRecurrenceRangeType()
				{
					StartDate = value.StartDate,
				};
			}
		}

		static bool TryConvertPattern(RegeneratingRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// The tag picks the concrete service type; Interval is copied afterwards through the
			// shared base type, so all four cases must derive from RegeneratingPatternBaseType. An
			// unknown tag throws.
			switch (pattern.RegenerationType)
			{
				case RegenerationType.Daily:
					result = new DailyRegeneratingPatternType();
					break;
				case RegenerationType.Weekly:
					result = new WeeklyRegeneratingPatternType();
					break;
				case RegenerationType.Monthly:
					result = new MonthlyRegeneratingPatternType();
					break;
				case RegenerationType.Yearly:
					result = new YearlyRegeneratingPatternType();
					break;
				default:
					throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidRegeneratingRecurrencePatternType, pattern.RegenerationType));
			}

			((RegeneratingPatternBaseType)result).Interval = pattern.Interval;
			return true;
		}

		static bool TryConvertPattern(WeeklyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// The DaysOfWeek value is written as text with a single space between day names.
			result = new WeeklyRecurrencePatternType()
			{
				Interval = pattern.Interval,
				DaysOfWeek = Enum<DaysOfWeek>.ToString(pattern.DaysOfWeek, " "),
			};
			return true;
		}

		static bool TryConvertPattern(AbsoluteMonthlyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Interval and day of month are copied unchanged, with no range check here.
			result = new AbsoluteMonthlyRecurrencePatternType()
			{
				Interval = pattern.Interval,
				DayOfMonth = pattern.DayOfMonth,
			};
			return true;
		}

		static bool TryConvertPattern(DailyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			result = new DailyRecurrencePatternType
			{
				Interval = pattern.Interval,
			};
			return true;
		}

		static bool TryConvertPattern(AbsoluteYearlyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// Month is cast numerically, mirroring the inbound conversion; no Interval is written.
			result = new AbsoluteYearlyRecurrencePatternType()
			{
				Month = (MonthNamesType)pattern.Month,
				DayOfMonth = pattern.DayOfMonth,
			};
			return true;
		}

		static bool TryConvertPattern(RelativeMonthlyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// The single day and the index are cast numerically into the service enums, mirroring
			// the inbound relative monthly case.
			result = new RelativeMonthlyRecurrencePatternType()
			{
				Interval = pattern.Interval,
				DaysOfWeek = (DayOfWeekType)pattern.DayOfWeek,
				DayOfWeekIndex = (DayOfWeekIndexType)pattern.DayOfWeekIndex,
			};
			return true;
		}

		static bool TryConvertPattern(RelativeYearlyRecurrencePattern pattern, out RecurrencePatternBaseType result)
		{
			if (pattern == null)
			{
				result = null;
				return false;
			}

			// No Interval is written; days are turned into space-separated text as in the weekly
			// case, and month and index are cast numerically.
			result = new RelativeYearlyRecurrencePatternType()
			{
				Month = (MonthNamesType)pattern.Month,
				DaysOfWeek = Enum<DaysOfWeek>.ToString(pattern.DaysOfWeek, " "),
				DayOfWeekIndex = (DayOfWeekIndexType)pattern.DayOfWeekIndex,
			};
			return true;
		}
	}
}
