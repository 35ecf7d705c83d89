/*
 * Reads a free/busy item and answers availability queries against it. A refresh asks the wrapped
 * item for the free/busy properties, reads the publish range, decodes the busy, tentative and
 * out-of-office month lists into timed entries and sorts them. The availability methods then check
 * a date, or a series of dates, against the publish range and those entries. Refresh, RefreshAsync
 * and GetRefreshOperation all run the same refresh logic; RefreshAsync reports through
 * RefreshCompleted.
 */
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;
using SolbeNex.Exchange;

namespace SolbeNex.Exchange.WebDav
{
    public sealed class FreeBusyItem
        : IFreeBusyItem
    {

        private readonly SimpleItem _BaseItem;
        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        /// <summary>
        /// Decoded entries from all three statuses, replaced on every refresh; never null because
        /// the constructors set it first.
        /// </summary>
        private List<FreeBusyEntry> _Entries;
        /// <summary>
        /// Publish range in local time; stays at the DateTime default until a refresh finds both
        /// range properties.
        /// </summary>
        private DateTime _PublishEnd;
        private DateTime _PublishStart;


        #region constructors
        /// <summary>Erzeugt eine neue Instanz des <see cref="FreeBusyItem"/> Objekts.</summary>
        public FreeBusyItem(String path, Connection connection)
        {
            Initialize();

            _BaseItem = new SimpleItem(path, connection);
        }


        /// <summary>Erzeugt eine neue Instanz des <see cref="FreeBusyItem"/> Objekts.</summary>
        public FreeBusyItem(Uri address, Connection connection)
        {
            Initialize();

            _BaseItem = new SimpleItem(address, connection, (IEnumerable<SolbeNex.Data.Property>)null);
        }
        #endregion


        #region properties
        public DateTime PublishStart
        {
            get { return _PublishStart; }
        }


        public DateTime PublishEnd
        {
            get { return _PublishEnd; }
        }
        #endregion


        #region public methods

        /// <summary>
        /// Aktualisiert die vorhanden Daten, interne Implementierung des Ladevorgangs.
        /// </summary>
        private IEnumerable<OperationAction> RefreshInternal()
        {
            // State is reset before loading, so a refresh that fails or finds no data leaves an
            // empty list and a default publish range.
            _Entries = new List<FreeBusyEntry>();
            _PublishStart = default(DateTime);
            _PublishEnd = default(DateTime);

            // add Properties to load for Freebusy
            foreach (SolbeNex.Data.IPropertyDefinition prop in SchemaHelper.ExtractFieldValues(typeof(WellknownProperties.FreeBusy)))
            {
                _BaseItem.PropertiesToLoad.Add(prop);
            }

            AsyncOperation operation = _BaseItem.GetRefreshOperation();
            // Not-found is the tolerated error here; when the nested refresh ends with an error
            // set, the refresh stops with the reset state.
            yield return new NestedOperation(operation, typeof(RessourceNotFoundException));
            if (operation.Error != null)
            {
                yield break;
            }

            // Publish Start and End
            if (this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.PublishRangeStart) && this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.PublishRangeEnd))
            {
                _PublishStart = ParseSysTime(this._BaseItem.Properties.GetPropertyValue(WellknownProperties.FreeBusy.PublishRangeStart));
                _PublishEnd = ParseSysTime(this._BaseItem.Properties.GetPropertyValue(WellknownProperties.FreeBusy.PublishRangeEnd));
            }
            
            // BusyEntries lesen
            if (this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.BusyEvents) && this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.BusyMonths))
            {
                // Each status needs both its month list and its event list; if either is missing,
                // that status contributes no entries.
                ParseFreeBusyEntries(this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.BusyMonths), this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.BusyEvents), FreeBusyStatus.Busy);
            }

            // TentativeEntries lesen
            if (this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.TentativeMonths) && this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.TentativeEvents))
            {
                ParseFreeBusyEntries(this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.TentativeMonths), this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.TentativeEvents), FreeBusyStatus.Tentative);
            }

            // OutOfOfficeEntries lesen
            if (this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.OutOfOfficeMonths) && this._BaseItem.Properties.Contains(WellknownProperties.FreeBusy.OutOfOfficeEvents))
            {
                ParseFreeBusyEntries(this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.OutOfOfficeMonths), this._BaseItem.Properties.GetMultiValuedPropertyValue(WellknownProperties.FreeBusy.OutOfOfficeEvents), FreeBusyStatus.OutOfOffice);
            }

            // GetAvailability scans this sorted list and stops at the first entry starting after
            // the queried date.
            _Entries.Sort();
        }


        /// <summary>Startet die Aktualisierung dieser Instanz.</summary>
        public void Refresh()
        {
            GetRefreshOperation().RunSynchronously();
        }


        /// <summary>Startet die Aktualisierung asynchron. Sobald der Vorgang abgeschlossen ist wird das <see cref="RefreshCompleted"/>-Ereignis ausgelöst.</summary>
        public void RefreshAsync()
        {
            AsyncOperation operation = GetRefreshOperation();
            // Each call subscribes to its own new operation, so RefreshCompleted fires once per
            // RefreshAsync call.
            operation.Completed += RefreshAsyncCompleted;
            operation.Run();
        }

        /// <summary>Gibt eine Operation zurück, die beim Ausführen die Eigenschaften neu lädt.</summary>
        public AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker, false);
        }


        public event AsyncCompletedEventHandler RefreshCompleted;


        /// <summary>
        /// Ermittelt den Status zum angegebenen Datum.
        /// </summary>
        public FreeBusyStatus GetAvailability(DateTime date)
        {
            int index = 0;
            FreeBusyStatus status = FreeBusyStatus.Free;

            // Before a refresh has set a range, both bounds are the DateTime default minimum, so
            // every date past that minimum is reported as NoData.
            if ((date < this.PublishStart) || (date > this.PublishEnd))
                return FreeBusyStatus.NoData;

            // Die Einträge sind sortiert. Der Abschnitt mit den prüfrelevanten Einträge wird von links nach rechts durchlaufen.

            while ((index < _Entries.Count) && (_Entries[index].Start <= date))
            {
                // An entry covers the date when Start <= date < End; among covering entries the
                // status with the larger numeric value wins, and Free is returned when none covers
                // it.
                if(_Entries[index].End > date)
                {
                    // der Eintrag trifft zu, der high status gewinnt
                    status = (FreeBusyStatus)Math.Max((int)status, (int)_Entries[index].FreeBusyStatus);
                }

                index++;
            }

            return status;
        }


        /// <summary>
        /// Ermittelt den Status für den angegebenen Zeitraum und gibt diese als Array zurück.
        /// </summary>
        /// <param name="startDate">Das Startdatum</param>
        /// <param name="endDate">Das Enddatum</param>
        /// <param name="interval">Die Interval in dem die Verfügbarkeit geprüft werden soll. Min 15 Minuten.</param>
        public IEnumerable<FreeBusyStatus> GetAvailability(DateTime startDate, DateTime endDate, TimeSpan interval)
        {
            // Because this method is an iterator, the interval check and the loop run only when
            // the result is enumerated, not when it is called.
            if (interval < TimeSpan.FromMinutes(15))
                throw new ArgumentOutOfRangeException(nameof(interval), interval, "The interval musst be equal or greater than 15 minutes");

            // endDate is exclusive: from 9:00 to 10:00 with a 30-minute interval the dates checked
            // are 9:00 and 9:30, giving two statuses.
            for (DateTime date = startDate; date < endDate; date = date + interval)
            {
                yield return GetAvailability(date);
            }
        }
        #endregion


        #region internal methods
        private void Initialize()
        {
            _Entries = new List<FreeBusyEntry>();
        }


        /// <summary>
        /// The value counts minutes from the fixed UTC base below; for example 60 yields that base
        /// plus one hour, then converted to local time.
        /// </summary>
        private static DateTime ParseSysTime(Int32 value)
        {
            DateTime time = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromMinutes(value);
            return time.ToLocalTime();
        }


        /// <summary>
        /// Each month value packs the year above the low four bits and the month in the low four,
        /// so year*16+month gives the first of that month; its byte array holds four-byte records
        /// of two little-endian UInt16 minute offsets from that first day, start then end.
        /// </summary>
        private void ParseFreeBusyEntries(IList<Int32> monthValues, IList<Byte[]> eventEntries, FreeBusyStatus freeBusyStatus)
        {
            // monthValues[i] and eventEntries[i] describe the same month; pairs are taken up to
            // the shorter list, so extra items in the longer one are ignored.
            for(int i = 0; i < Math.Min(monthValues.Count, eventEntries.Count); i++)
            {
                // Datum des Monats
                DateTime firstDayOfMonth = new DateTime(monthValues[i] >> 4, monthValues[i] & 0x0f, 1);
                BinaryReader entryReader = new BinaryReader(new MemoryStream(eventEntries[i]), Encoding.Unicode);
                // Reading stops when fewer than four bytes remain, so a trailing partial record is
                // dropped. Example: offsets 540 and 600 give 9:00 to 10:00 on the first day, then
                // passed through ToLocalTime, which treats these unspecified times as UTC.
                while ((entryReader.BaseStream.Length - entryReader.BaseStream.Position) >= 4)
                {
                    FreeBusyEntry fbEntry = new FreeBusyEntry(freeBusyStatus);
                    fbEntry.Start = (firstDayOfMonth + TimeSpan.FromMinutes(entryReader.ReadUInt16())).ToLocalTime();
                    fbEntry.End = (firstDayOfMonth + TimeSpan.FromMinutes(entryReader.ReadUInt16())).ToLocalTime();

                    _Entries.Add(fbEntry);
                }
            }
        }


        private void RefreshAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnRefreshCompleted(e);
        }


        private void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
            if (RefreshCompleted != null)
            {
                RefreshCompleted(this, e);
            }
        }
        #endregion
    }

}
