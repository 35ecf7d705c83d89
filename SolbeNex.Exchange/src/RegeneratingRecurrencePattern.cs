/*
 * Keeps an interval, passed to the base pattern, and a regeneration type, both set only in the
 * constructor. Equality and the hash code build on the base results and add the regeneration type.
 */
namespace SolbeNex.Exchange
{
    /// <summary>
    /// Recurs <see cref="IntervalRecurrencePattern.Interval"/> days, weeks, months or years after
    /// the previous occurrence was completed.
    /// </summary>
    public class RegeneratingRecurrencePattern : IntervalRecurrencePattern
    {
        private readonly RegenerationType _RegenerationType;

        public RegeneratingRecurrencePattern(int interval, RegenerationType regenerationType)
            : base(interval)
        {
            _RegenerationType = regenerationType;
        }

        public RegenerationType RegenerationType
        {
            get { return _RegenerationType; }
        }

        public override bool Equals(object obj)
        {
            RegeneratingRecurrencePattern other = obj as RegeneratingRecurrencePattern;
            // The as cast yields null for null or for any object that is not this type or derived
            // from it, so Equals returns false for those.
            return other != null && base.Equals(other) && _RegenerationType == other._RegenerationType;
        }

        public override int GetHashCode()
        {
            // Example: a base hash of 10 and a regeneration type whose value is 2 give 10 + 29 * 2
            // = 68.
            return base.GetHashCode() + 29 * (int)_RegenerationType;
        }
    }
}
