// Stand-in for an Exchange server's WebDAV interface: the local free/busy message of each mailbox,
// NON_IPM_SUBTREE/FreeBusy Data/LocalFreebusy.EML. Its PR_FREEBUSY_* properties are computed from the
// appointments in the mailbox's Calendar whenever they are read: the published range is the current
// month and the next (UTC); each appointment counts from its start to its end with its busy status
// (tentative, busy or out of office; free and cancelled ones are left out). Recurrences are not expanded.
namespace ExchangeWebDav
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    internal static class FreeBusy
    {
        public const string ItemName = "LocalFreebusy.EML";
        private const string Appointment = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/0x";
        private static readonly DateTime _Origin = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Adds the publish range and the months and events of each busy status (tentative 1, busy 2, out of office 3).</summary>
        public static void AddTo(Dictionary<string, Prop> result, Mailbox mailbox)
        {
            DateTime now = DateTime.UtcNow, first = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            result[Store.Tag + "6847"] = new Prop("int", Minutes(first - _Origin));
            result[Store.Tag + "6848"] = new Prop("int", Minutes(first.AddMonths(2) - _Origin));
            var months = new SortedDictionary<int, MemoryStream>[4];
            foreach (Node item in mailbox.DefaultFolders["calendar"].Items)
            {
                DateTime? start = Date(item, "820d"), end = Date(item, "820e");
                int status = Number(item, "8205") ?? 2;
                if (start == null || end == null || status < 1 || status > 3 || ((Number(item, "8217") ?? 0) & 4) != 0)
                {
                    continue;
                }
                // An appointment is written into each month it touches, in minutes from the month's start.
                for (DateTime month = new DateTime(start.Value.Year, start.Value.Month, 1, 0, 0, 0, DateTimeKind.Utc); month < end; month = month.AddMonths(1))
                {
                    months[status] = months[status] ?? new SortedDictionary<int, MemoryStream>();
                    int key = (month.Year << 4) | month.Month;
                    MemoryStream events = months[status].TryGetValue(key, out MemoryStream stream) ? stream : months[status][key] = new MemoryStream();
                    DateTime from = start < month ? month : start.Value, to = end > month.AddMonths(1) ? month.AddMonths(1) : end.Value;
                    events.Write(BitConverter.GetBytes((ushort)(from - month).TotalMinutes));
                    events.Write(BitConverter.GetBytes((ushort)(to - month).TotalMinutes));
                }
            }
            for (int status = 1; status <= 3; status++)
            {
                if (months[status] != null)
                {
                    string id = (0x6851 + 2 * (status - 1)).ToString("x4", CultureInfo.InvariantCulture);
                    result[Store.Tag + id] = new Prop("mv.int", months[status].Keys.Select(k => k.ToString(CultureInfo.InvariantCulture)).ToArray());
                    result[Store.Tag + (0x6852 + 2 * (status - 1)).ToString("x4", CultureInfo.InvariantCulture)] = new Prop("mv.bin.base64", months[status].Values.Select(s => Convert.ToBase64String(s.ToArray())).ToArray());
                }
            }
        }

        private static string Minutes(TimeSpan span)
        {
            return ((long)span.TotalMinutes).ToString(CultureInfo.InvariantCulture);
        }

        private static DateTime? Date(Node item, string lid)
        {
            string value = Store.StoredValue(item, Appointment + lid);
            return value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime date) ? date : (DateTime?)null;
        }

        private static int? Number(Node item, string lid)
        {
            string value = Store.StoredValue(item, Appointment + lid);
            return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : (int?)null;
        }
    }
}
