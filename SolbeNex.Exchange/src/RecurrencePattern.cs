namespace SolbeNex.Exchange
{
    /// <summary>
    /// The base class of the patterns by which a calendar item or task recurs.
    /// </summary>
    public abstract class RecurrencePattern
    {
    }
}
