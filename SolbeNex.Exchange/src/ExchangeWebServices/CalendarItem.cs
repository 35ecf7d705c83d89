/*
 * Wraps a web-service calendar item as an appointment or meeting. Properties read and write a
 * lazily created CalendarItemType property bag, and each setter records its change in
 * Modifications so a later save can send it. The three attendee lists are separate change-tracking
 * collections: PostRefresh fills them from the bag, and PreSave copies them back only when they
 * changed. PreProcessRequest adds the meeting-message options to create, update and delete
 * requests. Cancel runs the ordinary delete operation with the _Cancelling flag raised, so that
 * delete request carries cancellations. Dates are stored in UTC and returned in local time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using EWS = Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	using Extensibility;

	/// <summary>
	/// An appointment or meeting. Saving a new meeting sends its invitations and saving changes
	/// sends updates as <see cref="SendMeetingUpdatesAndCancellations"/> says; cancelling deletes the
	/// item and sends the cancellations the same way. <see cref="SaveMeetingRequestsInSentItems"/>
	/// decides whether copies of those messages stay in Sent Items.
	/// </summary>
	[Schema("IPM.Appointment", typeof(WellknownProperties.CalendarItem))]
	public class CalendarItem : Item, ICalendarItem
	{
		/// <summary>
		/// Typed view of the item's bag, assigned by SetPropertyBag; the PropertyBag getter calls
		/// InitializePropertyBag while it is still null.
		/// </summary>
		private EWS.CalendarItemType _PropertyBag;
		/// <summary>
		/// Callers edit these through the IList properties. PreSave copies a list into the bag only
		/// when its HasChanged flag is set, and PostRefresh rebuilds the list and clears the flag.
		/// </summary>
		private readonly ChangeNotifyCollection<Attendee> _RequiredAttendees = new ChangeNotifyCollection<Attendee>();
		private readonly ChangeNotifyCollection<Attendee> _OptionalAttendees = new ChangeNotifyCollection<Attendee>();
		private readonly ChangeNotifyCollection<Attendee> _Resources = new ChangeNotifyCollection<Attendee>();
		/// <summary>
		/// Defaults to true, so create, update and cancel requests use the ...AndSaveCopy options
		/// unless this is cleared. The exception is when updates or cancellations are sent to
		/// nobody.
		/// </summary>
		private bool _SaveMeetingRequestsInSentItems = true;
		/// <summary>
		/// Defaults to ToAll. Only update requests and cancelling delete requests read it; a create
		/// always sends invitations to all attendees, with or without a saved copy.
		/// </summary>
		private SendMeetingUpdatesAndCancellations _SendMeetingUpdatesAndCancellations = SendMeetingUpdatesAndCancellations.ToAll;
		/// <summary>
		/// True only while CancelInternal's nested delete runs. It lets PreProcessRequest tell a
		/// cancel from a plain delete, and a plain delete gets no cancellation setting at all.
		/// </summary>
		private bool _Cancelling;

		public CalendarItem(
			string id,
			Connection connection)
			: base(id, connection)
		{
		}

		public CalendarItem(
			Folder parentFolder)
			: base(parentFolder)
		{
		}

		protected internal CalendarItem(
			EWS.ItemIdType id,
			Connection connection)
			: base(id, connection)
		{
		}

		#region Meeting messages

		/// <summary>
		/// Applies to cancellations as well as invitations and updates: every branch of
		/// PreProcessRequest that sends messages uses it to choose between the SaveCopy and
		/// SendOnly variants.
		/// </summary>
		public bool SaveMeetingRequestsInSentItems
		{
			get { return _SaveMeetingRequestsInSentItems; }
			set { _SaveMeetingRequestsInSentItems = value; }
		}

		/// <summary>
		/// ToNone suppresses both update and cancellation messages. ToChanged narrows updates only,
		/// because a cancel takes the send-to-all branch for any value other than ToNone.
		/// </summary>
		public SendMeetingUpdatesAndCancellations SendMeetingUpdatesAndCancellations
		{
			get { return _SendMeetingUpdatesAndCancellations; }
			set { _SendMeetingUpdatesAndCancellations = value; }
		}

		/// <summary>
		/// Tells the server which meeting messages to send with a create, an update or a cancelling
		/// delete of this item.
		/// </summary>
		protected override void PreProcessRequest(EWS.BaseRequestType request)
		{
			// Runs the base handling before adding the calendar-specific fields to the same
			// request object.
			base.PreProcessRequest(request);
			// At most one of these casts succeeds; any other request type passes through with no
			// meeting options.
			EWS.CreateItemType create = request as EWS.CreateItemType;
			EWS.UpdateItemType update = request as EWS.UpdateItemType;
			EWS.DeleteItemType delete = request as EWS.DeleteItemType;
			if (create != null)
			{
				// Example: with the default true, a new meeting is created with
				// SendToAllAndSaveCopy; setting SaveMeetingRequestsInSentItems to false gives
				// SendOnlyToAll instead.
				create.SendMeetingInvitations = _SaveMeetingRequestsInSentItems ? EWS.CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy : EWS.CalendarItemCreateOrDeleteOperationType.SendOnlyToAll;
				// XmlSerializer writes an optional value-type field only when its matching
				// Specified flag is true, so without this line the option would not be sent.
				create.SendMeetingInvitationsSpecified = true;
			}
			else if (update != null)
			{
				// Any value other than ToNone and ToChanged, including ToAll, takes the default
				// branch and sends updates to all attendees.
				switch (_SendMeetingUpdatesAndCancellations)
				{
					case SendMeetingUpdatesAndCancellations.ToNone:
						update.SendMeetingInvitationsOrCancellations = EWS.CalendarItemUpdateOperationType.SendToNone;
						break;
					case SendMeetingUpdatesAndCancellations.ToChanged:
						update.SendMeetingInvitationsOrCancellations = _SaveMeetingRequestsInSentItems ? EWS.CalendarItemUpdateOperationType.SendToChangedAndSaveCopy : EWS.CalendarItemUpdateOperationType.SendOnlyToChanged;
						break;
					default:
						update.SendMeetingInvitationsOrCancellations = _SaveMeetingRequestsInSentItems ? EWS.CalendarItemUpdateOperationType.SendToAllAndSaveCopy : EWS.CalendarItemUpdateOperationType.SendOnlyToAll;
						break;
				}
				update.SendMeetingInvitationsOrCancellationsSpecified = true;
			}
			else if (delete != null && _Cancelling)
			{
				// Only ToNone suppresses cancellations. ToChanged falls into the else branch and
				// sends to all, since the create-or-delete option type offers no changed-only
				// choice.
				if (_SendMeetingUpdatesAndCancellations == SendMeetingUpdatesAndCancellations.ToNone)
					delete.SendMeetingCancellations = EWS.CalendarItemCreateOrDeleteOperationType.SendToNone;
				else
					delete.SendMeetingCancellations = _SaveMeetingRequestsInSentItems ? EWS.CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy : EWS.CalendarItemCreateOrDeleteOperationType.SendOnlyToAll;
				delete.SendMeetingCancellationsSpecified = true;
			}
		}

		#endregion

		#region Cancel

		/// <summary>
		/// Raised only by CancelAsync, when its operation completes; the synchronous Cancel never
		/// raises it.
		/// </summary>
		public event AsyncCompletedEventHandler CancelCompleted;

		public void Cancel()
		{
			// Runs the same operation on the calling thread, and CancelCompleted is not raised on
			// this path.
			GetCancelOperation().RunSynchronously();
		}

		public void CancelAsync()
		{
			AsyncOperation operation = GetCancelOperation();
			// The handler is attached before Run, so a completion that happens right away still
			// reaches OnCancelCompleted.
			operation.Completed += (sender, e) => OnCancelCompleted(e);
			operation.Run();
		}

		protected virtual void OnCancelCompleted(AsyncCompletedEventArgs e)
		{
			if (CancelCompleted != null)
				CancelCompleted(this, e);
		}

		/// <summary>
		/// Each call builds a fresh operation over a new CancelInternal iterator. Because it is an
		/// iterator, its body runs only when the operation starts enumerating it.
		/// </summary>
		public virtual AsyncOperation GetCancelOperation()
		{
			return new AsyncOperation("Cancel", CancelInternal(), OperationTracker);
		}

		/// <summary>
		/// Deletes the item, sending the cancellations with the delete request.
		/// </summary>
		private IEnumerable<OperationAction> CancelInternal()
		{
			// Raised inside the iterator, so the flag goes up only once the operation runs. It
			// stays up while the nested delete builds its request, so that request reaches
			// PreProcessRequest with the flag set.
			_Cancelling = true;
			try
			{
				yield return new NestedOperation(GetDeleteOperation());
			}
			finally
			{
				// The finally block lowers the flag whether the delete finishes, fails, or the
				// enumerator is disposed early, so a later plain delete sends no cancellations.
				_Cancelling = false;
			}
		}

		#endregion

		#region Appointment properties

		/// <summary>
		/// Stored in UTC and read back in local time: in a UTC+2 zone, a local 09:00 is stored as
		/// 07:00 UTC and read as 09:00. Setting null clears StartSpecified, stores
		/// default(DateTime) converted to UTC, and passes false as the has-value flag.
		/// </summary>
		public DateTime? StartDate
		{
			get
			{
				if (!PropertyBag.StartSpecified)
					return null;
				return PropertyBag.Start.ToLocalTime();
			}
			set
			{
				PropertyBag.StartSpecified = value.HasValue;
				PropertyBag.Start = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<EWS.CalendarItemType>(
					nameof(EWS.CalendarItemType.Start),
					value.HasValue,
					PropertyBag.Start,
					WellknownProperties.CalendarItem.StartDate);
			}
		}

		/// <summary>
		/// Same UTC storage, local read-back and null handling as StartDate.
		/// </summary>
		public DateTime? EndDate
		{
			get
			{
				if (!PropertyBag.EndSpecified)
					return null;
				return PropertyBag.End.ToLocalTime();
			}
			set
			{
				PropertyBag.EndSpecified = value.HasValue;
				PropertyBag.End = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<EWS.CalendarItemType>(
					nameof(EWS.CalendarItemType.End),
					value.HasValue,
					PropertyBag.End,
					WellknownProperties.CalendarItem.EndDate);
			}
		}

		/// <summary>
		/// Null stores false with IsAllDayEventSpecified cleared. The recorded change carries the
		/// nullable value itself rather than the bag field.
		/// </summary>
		public bool? IsAllDayEvent
		{
			get
			{
				if (!PropertyBag.IsAllDayEventSpecified)
					return null;
				return PropertyBag.IsAllDayEvent;
			}
			set
			{
				PropertyBag.IsAllDayEvent = value.GetValueOrDefault();
				PropertyBag.IsAllDayEventSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(IsAllDayEvent),
					value.HasValue,
					value,
					WellknownProperties.CalendarItem.IsAllDayEvent);
			}
		}

		/// <summary>
		/// The web-service free/busy values have the order of <see cref="SolbeNex.Exchange.FreeBusyStatus"/>.
		/// </summary>
		public FreeBusyStatus? FreeBusyStatus
		{
			get
			{
				if (!PropertyBag.LegacyFreeBusyStatusSpecified)
					return null;
				return (FreeBusyStatus)PropertyBag.LegacyFreeBusyStatus;
			}
			set
			{
				// Null stores the enum's zero value with the Specified flag cleared, so the getter
				// returns null again.
				PropertyBag.LegacyFreeBusyStatus = (EWS.LegacyFreeBusyType)value.GetValueOrDefault();
				PropertyBag.LegacyFreeBusyStatusSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(EWS.CalendarItemType.LegacyFreeBusyStatus),
					value.HasValue,
					PropertyBag.LegacyFreeBusyStatus,
					WellknownProperties.CalendarItem.FreeBusyStatus);
			}
		}

		public string Location
		{
			get { return PropertyBag.Location; }
			set
			{
				// Assigning the current value records nothing. Null is stored as null and recorded
				// with the has-value flag false.
				if (Location == value)
					return;
				PropertyBag.Location = value;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(Location),
					value != null,
					value,
					WellknownProperties.CalendarItem.Location);
			}
		}

		public string When
		{
			get { return PropertyBag.When; }
			set
			{
				if (When == value)
					return;
				PropertyBag.When = value;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(When),
					value != null,
					value,
					WellknownProperties.CalendarItem.When);
			}
		}

		public Recurrence Recurrence
		{
			get { return RecurrenceConverter.FromExchangeCalendarRecurrencePattern(PropertyBag.Recurrence); }
			set
			{
				// The converted web-service pattern is what the bag stores and what gets recorded;
				// null clears the bag's pattern.
				PropertyBag.Recurrence = (value != null) ? RecurrenceConverter.ToExchangeCalendarRecurrencePattern(value) : null;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(Recurrence),
					value != null,
					PropertyBag.Recurrence,
					WellknownProperties.CalendarItem.ReccurencePattern);
			}
		}

		#endregion

		#region Meeting properties

		/// <summary>
		/// These read-only values have no setter, so they never enter Modifications; they change
		/// only when the bag is loaded or replaced.
		/// </summary>
		public bool? IsMeeting
		{
			get
			{
				if (!PropertyBag.IsMeetingSpecified)
					return null;
				return PropertyBag.IsMeeting;
			}
		}

		public bool? IsCancelled
		{
			get
			{
				if (!PropertyBag.IsCancelledSpecified)
					return null;
				return PropertyBag.IsCancelled;
			}
		}

		public bool? IsRecurring
		{
			get
			{
				if (!PropertyBag.IsRecurringSpecified)
					return null;
				return PropertyBag.IsRecurring;
			}
		}

		public bool? MeetingRequestWasSent
		{
			get
			{
				if (!PropertyBag.MeetingRequestWasSentSpecified)
					return null;
				return PropertyBag.MeetingRequestWasSent;
			}
		}

		public bool? IsResponseRequested
		{
			get
			{
				if (!PropertyBag.IsResponseRequestedSpecified)
					return null;
				return PropertyBag.IsResponseRequested;
			}
			set
			{
				PropertyBag.IsResponseRequested = value.GetValueOrDefault();
				PropertyBag.IsResponseRequestedSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(IsResponseRequested),
					value.HasValue,
					value,
					WellknownProperties.CalendarItem.IsResponseRequested);
			}
		}

		/// <summary>
		/// The web-service item types have the order of <see cref="SolbeNex.Exchange.CalendarItemType"/>.
		/// </summary>
		public CalendarItemType? CalendarItemType
		{
			get
			{
				if (!PropertyBag.CalendarItemType1Specified)
					return null;
				return (CalendarItemType)PropertyBag.CalendarItemType1;
			}
		}

		public string MeetingId
		{
			// Read-only; returned straight from the bag's UID.
			get { return PropertyBag.UID; }
		}

		/// <summary>
		/// An extended property, requested through the class schema.
		/// </summary>
		public ResponseType? ResponseType
		{
			get { return Properties.GetPropertyValue(WellknownProperties.CalendarItem.ResponseType); }
			set { Properties.SetPropertyValue(WellknownProperties.CalendarItem.ResponseType, value); }
		}

		public EmailAddress Organizer
		{
			// Converted through the base class helpers in both directions. The has-value flag in
			// the setter follows whether the assigned address is null.
			get { return ConvertSingleRecipientToEmailAddress(PropertyBag.Organizer); }
			set
			{
				PropertyBag.Organizer = ConvertEmailAddressToSingleRecipient(value);
				Modifications.Set<EWS.CalendarItemType>(
					nameof(Organizer),
					value != null,
					PropertyBag.Organizer,
					WellknownProperties.CalendarItem.MeetingOrganizer);
			}
		}

		/// <summary>
		/// Returns the live tracked collection; edits reach the bag only when PreSave runs on the
		/// next save.
		/// </summary>
		public IList<Attendee> RequiredAttendees
		{
			get { return _RequiredAttendees; }
		}

		public IList<Attendee> OptionalAttendees
		{
			get { return _OptionalAttendees; }
		}

		public IList<Attendee> Resources
		{
			get { return _Resources; }
		}

		/// <summary>
		/// Travels as an xs:duration.
		/// </summary>
		public TimeSpan? Duration
		{
			get
			{
				// Null and empty strings both read as no duration. Example: 1.5 hours is written
				// as PT1H30M and parses back to 01:30:00.
				if (string.IsNullOrEmpty(PropertyBag.Duration))
					return null;
				return XmlConvert.ToTimeSpan(PropertyBag.Duration);
			}
			set
			{
				PropertyBag.Duration = (value != null) ? XmlConvert.ToString(value.Value) : null;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(Duration),
					value != null,
					PropertyBag.Duration,
					WellknownProperties.CalendarItem.Duration);
			}
		}

		public string TimeZone
		{
			get { return PropertyBag.TimeZone; }
			set
			{
				if (TimeZone == value)
					return;
				PropertyBag.TimeZone = value;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(TimeZone),
					value != null,
					value,
					WellknownProperties.CalendarItem.Timezone);
			}
		}

		/// <summary>
		/// Same UTC storage, local read-back and null handling as StartDate.
		/// </summary>
		public DateTime? ReplyTime
		{
			get
			{
				if (!PropertyBag.AppointmentReplyTimeSpecified)
					return null;
				return PropertyBag.AppointmentReplyTime.ToLocalTime();
			}
			set
			{
				PropertyBag.AppointmentReplyTimeSpecified = value.HasValue;
				PropertyBag.AppointmentReplyTime = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<EWS.CalendarItemType>(
					nameof(EWS.CalendarItemType.AppointmentReplyTime),
					value.HasValue,
					PropertyBag.AppointmentReplyTime,
					WellknownProperties.CalendarItem.AppointmentReplyTime);
			}
		}

		public int? SequenceNumber
		{
			get
			{
				if (!PropertyBag.AppointmentSequenceNumberSpecified)
					return null;
				return PropertyBag.AppointmentSequenceNumber;
			}
		}

		/// <summary>
		/// An extended property, requested through the class schema.
		/// </summary>
		public AppointmentState? State
		{
			get { return Properties.GetPropertyValue(WellknownProperties.CalendarItem.AppointmentState); }
			set { Properties.SetPropertyValue(WellknownProperties.CalendarItem.AppointmentState, value); }
		}

		/// <summary>
		/// Copies a changed attendee list into the property bag and records its modification.
		/// </summary>
		private void SaveAttendees(ChangeNotifyCollection<Attendee> list, string name, IExchangePropertyDefinition definition, Action<EWS.AttendeeType[]> store)
		{
			// An unchanged list leaves both the bag and Modifications untouched, so a list just
			// loaded by PostRefresh is not sent back.
			if (!list.HasChanged)
				return;
			// An empty list becomes null, so the field is recorded with the has-value flag false
			// rather than as an empty array. Each attendee carries only its mailbox.
			EWS.AttendeeType[] attendees = (list.Count == 0) ? null : Array.ConvertAll(list.ToArray(),
				attendee => new EWS.AttendeeType { Mailbox = ConvertEmailAddressToEmailAddressType(attendee) });
			// The delegate writes the matching bag field, which lets this one helper serve all
			// three lists.
			store(attendees);
			Modifications.Set<EWS.CalendarItemType>(name, attendees != null, attendees, definition);
			// Clearing the flag after recording means a second save without further edits sends
			// nothing for this list.
			list.ResetChanged();
		}

		/// <summary>
		/// Replaces the list's contents with the bag's attendees, and a null array gives an empty
		/// list. ResetChanged then makes the loaded contents the baseline that PreSave compares
		/// against.
		/// </summary>
		private static void PopulateAttendees(ChangeNotifyCollection<Attendee> list, EWS.AttendeeType[] attendees)
		{
			list.Clear();
			foreach (EWS.AttendeeType attendee in attendees ?? new EWS.AttendeeType[0])
			{
				// Only the mailbox name, address and routing type are carried into the Attendee.
				list.Add(new Attendee(attendee.Mailbox.Name, attendee.Mailbox.EmailAddress, attendee.Mailbox.RoutingType));
			}
			list.ResetChanged();
		}

		#endregion

		#region Calendar Assistant properties

		public int? ConferenceType
		{
			get
			{
				if (!PropertyBag.ConferenceTypeSpecified)
					return null;
				return PropertyBag.ConferenceType;
			}
			set
			{
				// Null stores 0 with ConferenceTypeSpecified cleared; the recorded change carries
				// the nullable value.
				PropertyBag.ConferenceType = value.GetValueOrDefault();
				PropertyBag.ConferenceTypeSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(ConferenceType),
					value.HasValue,
					value,
					WellknownProperties.CalendarItem.ConferenceType);
			}
		}

		public bool? AllowNewTimeProposal
		{
			get
			{
				if (!PropertyBag.AllowNewTimeProposalSpecified)
					return null;
				return PropertyBag.AllowNewTimeProposal;
			}
			set
			{
				PropertyBag.AllowNewTimeProposal = value.GetValueOrDefault();
				PropertyBag.AllowNewTimeProposalSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(AllowNewTimeProposal),
					value.HasValue,
					value,
					WellknownProperties.CalendarItem.AllowNewTimeProposal);
			}
		}

		public bool? IsOnlineMeeting
		{
			get
			{
				if (!PropertyBag.IsOnlineMeetingSpecified)
					return null;
				return PropertyBag.IsOnlineMeeting;
			}
			set
			{
				PropertyBag.IsOnlineMeeting = value.GetValueOrDefault();
				PropertyBag.IsOnlineMeetingSpecified = value.HasValue;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(IsOnlineMeeting),
					value.HasValue,
					value,
					WellknownProperties.CalendarItem.IsOnlineMeeting);
			}
		}

		public string MeetingWorkspaceUrl
		{
			get { return PropertyBag.MeetingWorkspaceUrl; }
			set
			{
				// Same rule as Location: an unchanged value records nothing, and null is recorded
				// with the flag false.
				if (MeetingWorkspaceUrl == value)
					return;
				PropertyBag.MeetingWorkspaceUrl = value;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(MeetingWorkspaceUrl),
					value != null,
					value,
					WellknownProperties.CalendarItem.MeetingWorkspaceUrl);
			}
		}

		public string NetShowUrl
		{
			get { return PropertyBag.NetShowUrl; }
			set
			{
				if (NetShowUrl == value)
					return;
				PropertyBag.NetShowUrl = value;
				Modifications.Set<EWS.CalendarItemType>(
					nameof(NetShowUrl),
					value != null,
					value,
					WellknownProperties.CalendarItem.NetShowUrl);
			}
		}

		#endregion

		#region Property bag

		protected override void PostRefresh()
		{
			// The base refresh runs first; the lists are then rebuilt from the bag it leaves and
			// marked unchanged.
			base.PostRefresh();
			PopulateAttendees(_RequiredAttendees, PropertyBag.RequiredAttendees);
			PopulateAttendees(_OptionalAttendees, PropertyBag.OptionalAttendees);
			PopulateAttendees(_Resources, PropertyBag.Resources);
		}

		protected override void PreSave()
		{
			// Scalar setters record their own changes, but list edits are folded into the bag and
			// Modifications only here, after the base PreSave.
			base.PreSave();
			SaveAttendees(_RequiredAttendees, nameof(EWS.CalendarItemType.RequiredAttendees), WellknownProperties.CalendarItem.RequiredAttendees, value => PropertyBag.RequiredAttendees = value);
			SaveAttendees(_OptionalAttendees, nameof(EWS.CalendarItemType.OptionalAttendees), WellknownProperties.CalendarItem.OptionalAttendees, value => PropertyBag.OptionalAttendees = value);
			SaveAttendees(_Resources, nameof(EWS.CalendarItemType.Resources), WellknownProperties.CalendarItem.Resources, value => PropertyBag.Resources = value);
		}

		private EWS.CalendarItemType PropertyBag
		{
			get
			{
				// Lazy creation: the getter relies on InitializePropertyBag leaving _PropertyBag
				// set.
				if (_PropertyBag == null)
					InitializePropertyBag();
				return _PropertyBag;
			}
		}

		protected override void SetPropertyBag(EWS.ItemType data)
		{
			base.SetPropertyBag(data);
			// The cast throws InvalidCastException if data is not a CalendarItemType.
			_PropertyBag = (EWS.CalendarItemType)data;
		}

		protected override EWS.ItemType CreatePropertyBag()
		{
			return new EWS.CalendarItemType();
		}

		#endregion
	}
}
