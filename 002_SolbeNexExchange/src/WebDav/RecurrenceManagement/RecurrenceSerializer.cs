namespace SolbeNex.Exchange.WebDav.RecurrenceManagement
{
    using Properties;
    using SolbeNex.Exchange.WebDav.Object.Enumerations;

    internal static class RecurrenceSerializer
    {
    }
}
