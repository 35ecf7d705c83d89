/*
 * Base of the meeting messages (requests and cancellations): a mail message that also carries the
 * appointment it is about. The appointment fields are read from and written to the message's
 * property bag under the same names as on the calendar item.
 */
using SolbeNex.Exchange.EntityInterfaces;
using System;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Besides the meeting-message definitions, the schema lists the calendar item definitions as
    /// additional classes. The accessors below read and write those calendar item definitions
    /// directly in this message's property bag, so a value set here uses the same key as on a
    /// calendar item.
    /// </summary>
    [Schema("IPM.Schedule.Meeting", "urn:content-classes:calendarmessage", typeof(WellknownProperties.MeetingMessage), AdditionalPropertyDefinitionClasses = new[] { typeof(WellknownProperties.CalendarItem) })]
    public abstract class MeetingMessageItem : MessageItem, IMeetingMessageItem
    {
        // Each constructor only forwards to the message base class and adds no state; the class is
        // abstract, so instances come from subclasses.
        protected MeetingMessageItem(Folder parentFolder) : base(parentFolder)
        {
        }

        protected internal MeetingMessageItem(SimpleItem item) : base(item)
        {
        }

        protected MeetingMessageItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        protected MeetingMessageItem(string path, Connection connection) : base(path, connection)
        {
        }

        #region IMeetingMessageItem Members

        // The only accessor keyed by a meeting-message definition; all the others in this class
        // use calendar item definitions.
        public ResponseType? ResponseType
        {
            get { return Properties.GetPropertyValue( WellknownProperties.MeetingMessage.ResponseType ); }
            set { Properties.SetPropertyValue( WellknownProperties.MeetingMessage.ResponseType, value ); }
        }

        // Start, end and Duration are stored as separate properties; setting one does not update
        // the others, so a caller changing the time span must keep them consistent.
        public DateTime? StartDate
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.StartDate ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.StartDate, value ); }
        }

        public DateTime? EndDate
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.EndDate ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.EndDate, value ); }
        }

        public bool? IsAllDayEvent
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.IsAllDayEvent ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.IsAllDayEvent, value ); }
        }

        public FreeBusyStatus? FreeBusyStatus
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.FreeBusyStatus ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.FreeBusyStatus, value ); }
        }

        public string Location
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.Location ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.Location, value ); }
        }

        // A free string kept apart from StartDate and EndDate; writing either side never updates
        // the other.
        public string When
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.When ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.When, value ); }
        }

        /// <summary>
        /// Gets or sets whether the appointment is a meeting, the Meeting flag of its state.
        /// </summary>
        public bool? IsMeeting
        {
            get { return PropertyHelper.CheckFlagValue( State, AppointmentState.Meeting ); }
            // Setting true ORs the Meeting flag into State, while false or null clears it, and the
            // other flags stay as they were; a null State counts as the enum's default value. For
            // example, a State of Meeting|Cancelled set to false becomes Cancelled. Either way,
            // this setter writes a non-null State.
            set { State = value.GetValueOrDefault() ? State.GetValueOrDefault() | AppointmentState.Meeting : State.GetValueOrDefault() & ~AppointmentState.Meeting; }
        }

        /// <summary>
        /// Gets whether the meeting has been cancelled, the Cancelled flag of its state.
        /// </summary>
        public bool? IsCancelled
        {
            // Read-only: the Cancelled flag can change only by assigning State.
            get { return PropertyHelper.CheckFlagValue( State, AppointmentState.Cancelled ); }
        }

        public bool? IsRecurring
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.IsRecurring ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.IsRecurring, value ); }
        }

        public EmailAddress Organizer
        {
            // Unlike the other accessors, the value is read and written through the definition's
            // own GetValue and SetValue, with the property bag passed in.
            get { return WellknownProperties.CalendarItem.MeetingOrganizer.GetValue( Properties ); }
            set { WellknownProperties.CalendarItem.MeetingOrganizer.SetValue( value, Properties ); }
        }

        public TimeSpan? Duration
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.Duration ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.Duration, value ); }
        }

        public string TimeZone
        {
            // Maps to the calendar item's Timezone definition; the value is kept as a string.
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.Timezone ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.Timezone, value ); }
        }

        public DateTime? ReplyTime
        {
            // Backed by the appointment reply time definition rather than a meeting-message field.
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AppointmentReplyTime ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.AppointmentReplyTime, value ); }
        }

        public AppointmentState? State
        {
            // The raw flag set behind IsMeeting and IsCancelled; assigning it changes what both of
            // them report.
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AppointmentState ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.AppointmentState, value ); }
        }

        public bool? AllowNewTimeProposal
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AllowNewTimeProposal ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.AllowNewTimeProposal, value ); }
        }

        public bool? IsOnlineMeeting
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.IsOnlineMeeting ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.IsOnlineMeeting, value ); }
        }

        public string MeetingWorkspaceUrl
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.MeetingWorkspaceUrl ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.MeetingWorkspaceUrl, value ); }
        }

        public string NetShowUrl
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.NetShowUrl ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.NetShowUrl, value ); }
        }

        #endregion
    }
}
