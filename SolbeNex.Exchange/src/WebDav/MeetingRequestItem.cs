/*
 * A meeting request: the invitation an organizer sends to the attendees of a meeting.
 */
using SolbeNex.Exchange.EntityInterfaces;
using System;

namespace SolbeNex.Exchange.WebDav
{
    [Schema("IPM.Schedule.Meeting.Request", "urn:content-classes:calendarmessage", typeof(WellknownProperties.MeetingRequest))]
    public class MeetingRequestItem : MeetingMessageItem, IMeetingRequestItem
    {
        public MeetingRequestItem(Folder parentFolder) : base(parentFolder)
        {
        }

        protected internal MeetingRequestItem(SimpleItem item) : base(item)
        {
        }

        public MeetingRequestItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        public MeetingRequestItem(string path, Connection connection) : base(path, connection)
        {
        }

        /// <summary>
        /// Gets or sets the free/busy status the organizer intends for the attendees.
        /// </summary>
        public FreeBusyStatus? IntendedFreeBusyStatus
        {
            get { return Properties.GetPropertyValue( WellknownProperties.MeetingRequest.IntendedFreeBusyStatus ); }
            set { Properties.SetPropertyValue( WellknownProperties.MeetingRequest.IntendedFreeBusyStatus, value ); }
        }
    }
}
