/*
 * Models an appointment or meeting in a calendar folder. The appointment fields are read from and
 * written to the item's property bag; the attendee lists are cached like the recipients of a
 * message and written back before a save, and the recurrence is stored in its binary form. When a
 * meeting is saved or cancelled, a meeting request or cancellation is sent to its attendees through
 * the associated mailbox, as SendMeetingUpdatesAndCancellations says.
 */
using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.WebDav.RecurrenceManagement;
using SolbeNex.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// The Schema attribute ties this type to the "IPM.Appointment" and
    /// "urn:content-classes:appointment" identifiers and to WellknownProperties.CalendarItem, the
    /// definitions that its properties read and write.
    /// </summary>
    [Schema("IPM.Appointment", "urn:content-classes:appointment", typeof(WellknownProperties.CalendarItem))]
    public class CalendarItem : Item, ICalendarItem
    {
        /// <summary>
        /// By default, meeting messages are kept in Sent Items. With ToAll, every save of an item
        /// that has attendees sends a request, even if the attendee lists were not edited.
        /// </summary>
        private bool _SaveMeetingRequestsInSentItems = true;
        private SendMeetingUpdatesAndCancellations _SendMeetingUpdatesAndCancellations = SendMeetingUpdatesAndCancellations.ToAll;
        /// <summary>
        /// Lazily loaded attendee caches. Null means the list has not been read since construction
        /// or the last refresh, and a null list is not written back on save.
        /// </summary>
        private ChangeNotifyCollection<Attendee> _RequiredAttendees;
        private ChangeNotifyCollection<Attendee> _OptionalAttendees;
        private ChangeNotifyCollection<Attendee> _Resources;

        /// <summary>
        /// The constructors only forward to Item. The attendee caches start null and are loaded on
        /// first access.
        /// </summary>
        public CalendarItem(Folder parentFolder) : base(parentFolder)
        {
        }

        protected internal CalendarItem(SimpleItem item) : base(item)
        {
        }

        public CalendarItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        public CalendarItem(string path, Connection connection) : base(path, connection)
        {
        }

        #region Meeting messages

        /// <summary>
        /// Gets or sets whether the meeting requests and cancellations sent for this item are kept in Sent Items.
        /// </summary>
        public bool SaveMeetingRequestsInSentItems
        {
            get { return _SaveMeetingRequestsInSentItems; }
            set { _SaveMeetingRequestsInSentItems = value; }
        }

        /// <summary>
        /// Gets or sets when saving or cancelling a meeting sends requests or cancellations to its
        /// attendees: never, when the attendees changed, or always.
        /// </summary>
        public SendMeetingUpdatesAndCancellations SendMeetingUpdatesAndCancellations
        {
            get { return _SendMeetingUpdatesAndCancellations; }
            set { _SendMeetingUpdatesAndCancellations = value; }
        }

        /// <summary>
        /// Raised only by CancelAsync. The synchronous Cancel raises no event.
        /// </summary>
        public event AsyncCompletedEventHandler CancelCompleted;

        /// <summary>
        /// Runs the whole cancel sequence on the calling thread: first the optional cancellation
        /// message, then the delete.
        /// </summary>
        public void Cancel()
        {
            GetCancelOperation().RunSynchronously();
        }

        public void CancelAsync()
        {
            AsyncOperation operation = GetCancelOperation();
            // The lambda forwards completion to OnCancelCompleted, which raises CancelCompleted
            // with this item as sender.
            operation.Completed += ( sender, e ) => OnCancelCompleted( e );
            operation.Run();
        }

        protected virtual void OnCancelCompleted( AsyncCompletedEventArgs e )
        {
            CancelCompleted?.Invoke( this, e );
        }

        /// <summary>
        /// Returns an operation that sends a cancellation to the attendees of a meeting and deletes the item.
        /// </summary>
        public AsyncOperation GetCancelOperation()
        {
            // CancelInternal is an iterator, so nothing is sent or deleted until the returned
            // operation runs.
            return new AsyncOperation( "Cancel", CancelInternal(), OperationTracker );
        }

        private IEnumerable<OperationAction> CancelInternal()
        {
            // A cancellation is sent only when State has the Meeting flag, at least one attendee
            // list is non-empty and sending is not ToNone. Checking the attendees loads all three
            // lists. Otherwise the item is only deleted.
            if ( IsMeeting == true && HasAttendees() && SendMeetingUpdatesAndCancellations != SendMeetingUpdatesAndCancellations.ToNone )
            {
                // The message gets the subject prefix "Canceled: " and the state Meeting |
                // Cancelled. It is yielded before the delete step, so the send runs first.
                yield return new NestedOperation( new AsyncOperation( SendMeetingMessageInternal<MeetingCancellationItem>( "Canceled: ", AppointmentState.Meeting | AppointmentState.Cancelled ) ) );
            }

            // The delete is yielded last, and it runs whether or not a cancellation was sent.
            yield return new NestedOperation( GetDeleteOperation() );
        }

        /// <summary>
        /// Saves the item and, for a meeting, then sends the meeting request to its attendees.
        /// </summary>
        public override AsyncOperation GetSaveOperation()
        {
            // Replaces the base save with a sequence that wraps it, so anything that gets the save
            // operation here also gets the send step.
            return new AsyncOperation( SaveAndSendInternal() );
        }

        private IEnumerable<OperationAction> SaveAndSendInternal()
        {
            // Decided before the save, which resets the change flags of the attendee lists.
            bool send = HasAttendees()
                && SendMeetingUpdatesAndCancellations != SendMeetingUpdatesAndCancellations.ToNone
                && ( SendMeetingUpdatesAndCancellations == SendMeetingUpdatesAndCancellations.ToAll || AttendeesHaveChanged() );
            // Example: with ToAll and one required attendee, send is true. With a mode other than
            // ToNone and ToAll, and no edits to the loaded lists since they were loaded or last
            // saved, send is false. HasAttendees runs first and loads all three lists, so
            // AttendeesHaveChanged finds its fields non-null.
            if ( send )
            {
                // The flag is set before the save step so that it is stored by that same save.
                Properties.SetPropertyValue( WellknownProperties.CalendarItem.MeetingRequestWasSent, true );
            }

            // The base save runs PreSave and PostSave, which write the loaded lists and then clear
            // their change flags.
            yield return new NestedOperation( base.GetSaveOperation() );

            // The request is sent only after the save step and is built from the item's current
            // properties. If the mailbox check fails, the item has already been saved.
            if ( send )
            {
                yield return new NestedOperation( new AsyncOperation( SendMeetingMessageInternal<MeetingRequestItem>( string.Empty, AppointmentState.Meeting ) ) );
            }
        }

        /// <summary>
        /// Creates a meeting message of type <typeparamref name="T"/> about this appointment in the
        /// Drafts folder of the associated mailbox and sends it to the attendees.
        /// </summary>
        private IEnumerable<OperationAction> SendMeetingMessageInternal<T>( string subjectPrefix, AppointmentState state ) where T : MeetingMessageItem
        {
            // This is thrown when the operation reaches this step, not when GetSaveOperation or
            // GetCancelOperation is called.
            if ( AssociatedMailbox == null )
                throw new InvalidOperationException( "The AssociatedMailbox property must be set to use this method." );

            // The message is created in the mailbox's Drafts folder and takes its subject, body,
            // times, all-day flag, location and time zone from this item. The organizer is set
            // both as Organizer and as the sender.
            T message = Item.Create<T>( AssociatedMailbox.Drafts );
            message.Subject = subjectPrefix + Subject;
            message.TextBody = TextBody;
            message.StartDate = StartDate;
            message.EndDate = EndDate;
            message.IsAllDayEvent = IsAllDayEvent;
            message.Location = Location;
            message.TimeZone = TimeZone;
            message.State = state;
            message.Organizer = Organizer;
            message.From = Organizer;
            // MeetingId is copied as a raw property, so the message carries the same value as the
            // appointment.
            message.Properties.SetPropertyValue( WellknownProperties.CalendarItem.MeetingId, MeetingId );
            // Required attendees become To recipients, optional attendees Cc recipients, and
            // resources Bcc recipients.
            foreach ( Attendee attendee in RequiredAttendees )
                message.ToRecipients.Add( attendee );
            foreach ( Attendee attendee in OptionalAttendees )
                message.CcRecipients.Add( attendee );
            foreach ( Attendee attendee in Resources )
                message.BccRecipients.Add( attendee );

            // Sends the single message through the mailbox. SaveMeetingRequestsInSentItems decides
            // whether a copy is kept in Sent Items.
            yield return new NestedOperation( AssociatedMailbox.GetSendOperation( new[] { message }, SaveMeetingRequestsInSentItems, null ) );
        }

        private bool HasAttendees()
        {
            // Reading the three properties loads any list that is not yet cached, so this call
            // also fills all the caches.
            return RequiredAttendees.Count + OptionalAttendees.Count + Resources.Count > 0;
        }

        private bool AttendeesHaveChanged()
        {
            // Reads the fields directly, so all three lists must already be loaded. In
            // SaveAndSendInternal, the HasAttendees call before it makes sure of that.
            return _RequiredAttendees.HasChanged || _OptionalAttendees.HasChanged || _Resources.HasChanged;
        }

        #endregion

        #region Attendees

        /// <summary>
        /// Dropping the cached lists makes the next access read the refreshed properties.
        /// </summary>
        protected override void PreRefresh()
        {
            _RequiredAttendees = null;
            _OptionalAttendees = null;
            _Resources = null;
            base.PreRefresh();
        }

        protected override void PreSave()
        {
            // base.PreSave runs first. With EnableSaveChecksAndDefaultValues on, a null State
            // becomes just Meeting through GetValueOrDefault, and an existing State keeps its
            // other flags with Meeting added.
            base.PreSave();

            // An appointment with attendees is a meeting.
            if ( EnableSaveChecksAndDefaultValues && HasAttendees() && IsMeeting != true )
                State = State.GetValueOrDefault() | AppointmentState.Meeting;

            // The lists are written into the property bag before the save so that attendee edits
            // reach the stored properties. A list that was never loaded is skipped.
            CommitAttendees( _RequiredAttendees, WellknownProperties.CalendarItem.RequiredAttendees );
            CommitAttendees( _OptionalAttendees, WellknownProperties.CalendarItem.OptionalAttendees );
            CommitAttendees( _Resources, WellknownProperties.CalendarItem.Resources );
        }

        protected override void PostSave()
        {
            // The change flags are cleared after the save, so under the changed-only mode the next
            // save sends only if the lists are edited again.
            base.PostSave();
            _RequiredAttendees?.ResetChanged();
            _OptionalAttendees?.ResetChanged();
            _Resources?.ResetChanged();
        }

        /// <summary>
        /// On first access, fills the cache passed by ref from the stored address string, one
        /// Attendee per parsed address with its display name and address. It then clears the change
        /// flag, so loading does not count as an edit.
        /// </summary>
        private ChangeNotifyCollection<Attendee> LoadAttendees( ref ChangeNotifyCollection<Attendee> attendees, PropertyDefinition<string> propertyDefinition )
        {
            if ( attendees == null )
            {
                attendees = new ChangeNotifyCollection<Attendee>();
                foreach ( EmailAddress address in ParseAddresses( Properties.GetPropertyValue( propertyDefinition ) ) )
                    attendees.Add( new Attendee( address.DisplayName, address.Address ) );
                attendees.ResetChanged();
            }
            return attendees;
        }

        private void CommitAttendees( ChangeNotifyCollection<Attendee> attendees, PropertyDefinition<string> propertyDefinition )
        {
            // Lists that were not read leave the stored property alone.
            if ( attendees != null )
                CommitAddressList( attendees, propertyDefinition );
        }

        /// <summary>
        /// The same list object is returned until a refresh drops it, so edits made through it are
        /// kept and written on the next save.
        /// </summary>
        public IList<Attendee> RequiredAttendees
        {
            get { return LoadAttendees( ref _RequiredAttendees, WellknownProperties.CalendarItem.RequiredAttendees ); }
        }

        public IList<Attendee> OptionalAttendees
        {
            get { return LoadAttendees( ref _OptionalAttendees, WellknownProperties.CalendarItem.OptionalAttendees ); }
        }

        public IList<Attendee> Resources
        {
            get { return LoadAttendees( ref _Resources, WellknownProperties.CalendarItem.Resources ); }
        }

        #endregion

        #region Appointment properties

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

        public string When
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.When ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.When, value ); }
        }

        /// <summary>
        /// Gets or sets the recurrence of the appointment; null makes it a single appointment.
        /// </summary>
        public Recurrence Recurrence
        {
            // Each read deserializes the stored pattern again. Edits to the returned object reach
            // the item only when a Recurrence is assigned back through the setter.
            get { return RecurrenceSerializer.Deserialize( Properties.GetPropertyValue( WellknownProperties.CalendarItem.ReccurencePattern ) ); }
            set
            {
                // The pattern is serialized with StartDate and EndDate as they are at the moment
                // of assignment, so set the dates first. Later date changes do not rewrite the
                // stored pattern.
                if ( value == null )
                    Properties.Remove( WellknownProperties.CalendarItem.ReccurencePattern );
                else
                    Properties.SetPropertyValue( WellknownProperties.CalendarItem.ReccurencePattern, RecurrenceSerializer.Serialize( value, true, StartDate, EndDate ) );
                // IsRecurring follows the assignment: true for a recurrence, and false when null
                // removed the pattern.
                Properties.SetPropertyValue( WellknownProperties.CalendarItem.IsRecurring, value != null );
            }
        }

        #endregion

        #region Meeting properties

        public bool? IsMeeting
        {
            // Derived from the Meeting flag of State rather than stored on its own, so setting
            // State, or the flag that PreSave adds, changes it.
            get { return PropertyHelper.CheckFlagValue( State, AppointmentState.Meeting ); }
        }

        public bool? IsCancelled
        {
            get { return PropertyHelper.CheckFlagValue( State, AppointmentState.Cancelled ); }
        }

        public bool? IsRecurring
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.IsRecurring ); }
        }

        public bool? MeetingRequestWasSent
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.MeetingRequestWasSent ); }
        }

        public bool? IsResponseRequested
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.IsResponseRequested ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.IsResponseRequested, value ); }
        }

        /// <summary>
        /// Gets whether the item is a single appointment, a recurring master, an occurrence or an exception.
        /// </summary>
        public CalendarItemType? CalendarItemType
        {
            get
            {
                // The instance type is 0 for a single appointment, 1 for a master, 2 for an
                // occurrence and 3 for an exception.
                switch ( Properties.GetPropertyValue( WellknownProperties.CalendarItem.InstanceType ) )
                {
                    case 1:
                        return Exchange.CalendarItemType.RecurringMaster;
                    case 2:
                        return Exchange.CalendarItemType.Occurrence;
                    case 3:
                        return Exchange.CalendarItemType.Exception;
                    case 0:
                        return Exchange.CalendarItemType.Single;
                    default:
                        // Any other value, including a missing property, falls back on
                        // IsRecurring. Example: an item with no instance type and IsRecurring true
                        // counts as RecurringMaster, and anything else counts as Single.
                        return IsRecurring == true ? Exchange.CalendarItemType.RecurringMaster : Exchange.CalendarItemType.Single;
                }
            }
        }

        public string MeetingId
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.MeetingId ); }
        }

        public ResponseType? ResponseType
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.ResponseType ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.ResponseType, value ); }
        }

        public EmailAddress Organizer
        {
            // Read and written through the MeetingOrganizer definition's own GetValue and
            // SetValue, rather than through one property value of the bag.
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
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.Timezone ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.Timezone, value ); }
        }

        public DateTime? ReplyTime
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AppointmentReplyTime ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.AppointmentReplyTime, value ); }
        }

        /// <summary>
        /// Read-only here, and nothing in this class sets it.
        /// </summary>
        public int? SequenceNumber
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AppointmentSequenceNumber ); }
        }

        public AppointmentState? State
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.AppointmentState ); }
            // PreSave may add the Meeting flag to whatever value is set here, and IsMeeting and
            // IsCancelled read their flags from it.
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.AppointmentState, value ); }
        }

        #endregion

        #region Calendar Assistant properties

        /// <summary>
        /// Each property in this region reads or writes one stored value directly. This class does
        /// not validate or combine them.
        /// </summary>
        public int? ConferenceType
        {
            get { return Properties.GetPropertyValue( WellknownProperties.CalendarItem.ConferenceType ); }
            set { Properties.SetPropertyValue( WellknownProperties.CalendarItem.ConferenceType, value ); }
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
