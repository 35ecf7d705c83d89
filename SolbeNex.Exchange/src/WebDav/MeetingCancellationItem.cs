/*
 * A meeting cancellation: the message an organizer sends to the attendees of a cancelled meeting.
 */
using SolbeNex.Exchange.EntityInterfaces;
using System;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Binds this class to the canceled meeting message class and the calendar message content
    /// class, with meeting-message property definitions. It adds no members, so every appointment
    /// field it exposes comes from the meeting message base class.
    /// </summary>
    [Schema("IPM.Schedule.Meeting.Canceled", "urn:content-classes:calendarmessage", typeof(WellknownProperties.MeetingMessage))]
    public class MeetingCancellationItem : MeetingMessageItem, IMeetingCancellationItem
    {
        public MeetingCancellationItem(Folder parentFolder) : base(parentFolder)
        {
        }

        protected internal MeetingCancellationItem(SimpleItem item) : base(item)
        {
        }

        public MeetingCancellationItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        public MeetingCancellationItem(string path, Connection connection) : base(path, connection)
        {
        }
    }
}
