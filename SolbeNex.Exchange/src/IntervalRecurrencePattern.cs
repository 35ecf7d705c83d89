namespace SolbeNex.Exchange {
  /// <summary>
  /// The base class for interval based recurrence patterns.
  /// </summary>
  public abstract class IntervalRecurrencePattern : RecurrencePattern, System.IEquatable<IntervalRecurrencePattern> {
    private readonly int _Interval;

    /// <summary>
    /// Initializes a new instance of the <see cref="IntervalRecurrencePattern"/> class.
    /// </summary>
    /// <param name="interval">The interval.</param>
    protected IntervalRecurrencePattern(int interval) {
      _Interval = interval;
    }

    /// <summary>
    /// Gets the interval.
    /// </summary>
    /// <value>The interval.</value>
    public int Interval {
      get { return _Interval; }
    }
    /// <summary>
    /// Determines whether the specified <see cref="IntervalRecurrencePattern"/> is equal to this instance.
    /// </summary>
    /// <param name="intervalRecurrencePattern">The interval recurrence pattern.</param>
    /// <returns><c>true</c> if the specified <see cref="IntervalRecurrencePattern"/> is equal to this instance; otherwise, <c>false</c>.</returns>
    public bool Equals(IntervalRecurrencePattern intervalRecurrencePattern) {
      if (intervalRecurrencePattern == null)
        return false;

      return _Interval == intervalRecurrencePattern._Interval;
    }

    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
    /// <returns><c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.</returns>
    public override bool Equals(object obj) {
      if (ReferenceEquals(this, obj))
        return true;

      return this.Equals(obj as IntervalRecurrencePattern);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
    public override int GetHashCode() {
      return _Interval;
    }
  }
}
