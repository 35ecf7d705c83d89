using System;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Ein Zeitraum der Frei/Gebucht-Informationen mit seinem Status; Einträge sortieren nach Beginn.
    /// </summary>
    internal sealed class FreeBusyEntry
        : IComparable<FreeBusyEntry>
    {
        private readonly FreeBusyStatus _FreeBusyStatus;

        /// <summary>Erzeugt einen neuen Eintrag mit dem angegebenen Status.</summary>
        public FreeBusyEntry(FreeBusyStatus freeBusyStatus)
        {
            _FreeBusyStatus = freeBusyStatus;
        }

        /// <summary>Der Beginn des Zeitraums.</summary>
        public DateTime Start { get; set; }

        /// <summary>Das Ende des Zeitraums.</summary>
        public DateTime End { get; set; }

        /// <summary>Der Status des Zeitraums.</summary>
        public FreeBusyStatus FreeBusyStatus
        {
            get { return _FreeBusyStatus; }
        }

        /// <summary>Vergleicht die Einträge nach ihrem Beginn.</summary>
        public int CompareTo(FreeBusyEntry other)
        {
            return other == null ? 1 : Start.CompareTo(other.Start);
        }
    }
}
