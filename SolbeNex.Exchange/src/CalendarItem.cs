/*
 * Wraps a calendar item whose data and operations live in an ICalendarItem implementation. That
 * implementation is either handed to the constructor or created on first use from an id and a
 * Connection through EntityProvider. Every property and cancel method goes through the
 * Implementation getter, so with the id constructor the first member access is what triggers
 * loading. Cancellation runs synchronously, asynchronously with CancelCompleted raised from this
 * wrapper, or through the AsyncOperation returned by GetCancelOperation.
 */
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a calendar item.
	/// </summary>
	public class CalendarItem : Item
	{
		/// <summary>
		/// Private, so only the implementation constructor and SetImplementation assign it; after
		/// the id constructor it stays null until loaded.
		/// </summary>
		private ICalendarItem _Implementation;
		private ICalendarItem Implementation
		{
			// Item.Implementation loads lazily and wires the events, CancelCompleted included.
			get { return (ICalendarItem)base.Implementation; }
		}

		/// <summary>
		/// Reads the field directly rather than through Implementation, so the implementation must
		/// already be set when this runs. The anonymous handler forwards the implementation's
		/// CancelCompleted to OnCancelCompleted.
		/// </summary>
		protected override void WireEvents()
		{
			base.WireEvents();
			_Implementation.CancelCompleted += delegate(Object sender, AsyncCompletedEventArgs e) { OnCancelCompleted(e); } ;
		}

		/// <summary>
		/// Re-raises with this wrapper as sender, so handlers see the CalendarItem rather than the
		/// implementation; with no subscribers nothing happens.
		/// </summary>
		protected virtual void OnCancelCompleted(AsyncCompletedEventArgs e)
		{
			if (CancelCompleted != null)
			{
				CancelCompleted(this, e);
			}
		}

		/// <summary>
		/// Stores the supplied implementation at once, so this instance never loads lazily.
		/// </summary>
		public CalendarItem(ICalendarItem implementation) : base(implementation)
		{
			_Implementation = implementation;
		}

		/// <summary>
		/// Leaves the implementation unset; it is fetched with this id and connection on the first
		/// member access.
		/// </summary>
		public CalendarItem(String id, Connection connection)
			: base(id, connection)
		{
		}

		/// <summary>
		/// The cast throws InvalidCastException for an IItem that is not an ICalendarItem. The
		/// field is set before the base call so any override reached from it already finds the
		/// implementation.
		/// </summary>
		protected override void SetImplementation(IItem implementation)
		{
			_Implementation = (ICalendarItem)implementation;
			base.SetImplementation(implementation);
		}

		/// <summary>
		/// Returns an ICalendarItem typed as IItem, which SetImplementation casts back.
		/// </summary>
		protected override IItem CreateImplementation(string id, Connection connection)
		{
			return EntityProvider.GetEntityImplementation<ICalendarItem>(id, connection);
		}

		public void Cancel()
		{
			Implementation.Cancel();
		}

		/// <summary>
		/// Completion is reported through CancelCompleted, which WireEvents forwards from the
		/// implementation.
		/// </summary>
		public void CancelAsync()
		{
			Implementation.CancelAsync();
		}

		public SolbeNex.Threading.AsyncOperation GetCancelOperation()
		{
			return Implementation.GetCancelOperation();
		}

		/// <summary>
		/// Every property below only passes through to Implementation, so any read or write may
		/// load it first; those without a setter are read-only here.
		/// </summary>
		public Recurrence Recurrence
		{
			get { return Implementation.Recurrence; }
			set { Implementation.Recurrence = value; }
		}

		public event AsyncCompletedEventHandler CancelCompleted;

		public Nullable<DateTime> StartDate
		{
			get { return Implementation.StartDate; }
			set { Implementation.StartDate = value; }
		}
		public Nullable<DateTime> EndDate
		{
			get { return Implementation.EndDate; }
			set { Implementation.EndDate = value; }
		}
		public Nullable<Boolean> IsAllDayEvent
		{
			get { return Implementation.IsAllDayEvent; }
			set { Implementation.IsAllDayEvent = value; }
		}


		public Nullable<FreeBusyStatus> FreeBusyStatus
		{
			get { return Implementation.FreeBusyStatus; }
			set { Implementation.FreeBusyStatus = value; }
		}

		public String Location
		{
			get { return Implementation.Location; }
			set { Implementation.Location = value; }
		}


		public String When
		{
			get { return Implementation.When; }
			set { Implementation.When = value; }
		}

		public Nullable<Boolean> IsMeeting
		{
			get { return Implementation.IsMeeting; }
		}


		public Nullable<Boolean> IsCancelled
		{
			get { return Implementation.IsCancelled; }
		}

		public Nullable<Boolean> IsRecurring
		{
			get { return Implementation.IsRecurring; }
		}


		public Nullable<Boolean> MeetingRequestWasSent
		{
			get { return Implementation.MeetingRequestWasSent; }
		}


		public Nullable<Boolean> IsResponseRequested
		{
			get { return Implementation.IsResponseRequested; }
			set { Implementation.IsResponseRequested = value; }
		}


		public Nullable<CalendarItemType> CalendarItemType
		{
			get { return Implementation.CalendarItemType; }
		}

		public Boolean SaveMeetingRequestsInSentItems
		{
			get { return Implementation.SaveMeetingRequestsInSentItems; }
			set { Implementation.SaveMeetingRequestsInSentItems = value; }
		}

		public SendMeetingUpdatesAndCancellations SendMeetingUpdatesAndCancellations
		{
			get { return Implementation.SendMeetingUpdatesAndCancellations; }
			set { Implementation.SendMeetingUpdatesAndCancellations = value; }
		}
		public Nullable<ResponseType> ResponseType
		{
			get { return Implementation.ResponseType; }
			set { Implementation.ResponseType = value; }
		}

		public EmailAddress Organizer
		{
			get { return Implementation.Organizer; }
			set { Implementation.Organizer = value; }
		}
		public String MeetingId
		{
			get { return Implementation.MeetingId; }
		}
		/// <summary>
		/// The attendee lists come straight from the implementation and cannot be replaced from
		/// this wrapper.
		/// </summary>
		public IList<Attendee> RequiredAttendees
		{
			get { return Implementation.RequiredAttendees; }
		}
		public IList<Attendee> OptionalAttendees
		{
			get { return Implementation.OptionalAttendees; }
		}
		public IList<Attendee> Resources
		{
			get { return Implementation.Resources; }
		}


		public Nullable<TimeSpan> Duration
		{
			get { return Implementation.Duration; }
			set { Implementation.Duration = value; }
		}

		public String TimeZone
		{
			get { return Implementation.TimeZone; }
			set { Implementation.TimeZone = value; }
		}

		public Nullable<DateTime> ReplyTime
		{
			get { return Implementation.ReplyTime; }
			set { Implementation.ReplyTime = value; }
		}

		public Nullable<Int32> SequenceNumber
		{
			get { return Implementation.SequenceNumber; }
		}

		public Nullable<AppointmentState> State
		{
			get { return Implementation.State; }
			set { Implementation.State = value; }
		}

		public Nullable<Int32> ConferenceType
		{
			get { return Implementation.ConferenceType; }
			set { Implementation.ConferenceType = value; }
		}

		public Nullable<Boolean> AllowNewTimeProposal
		{
			get { return Implementation.AllowNewTimeProposal; }
			set { Implementation.AllowNewTimeProposal = value; }
		}

		public Nullable<Boolean> IsOnlineMeeting
		{
			get { return Implementation.IsOnlineMeeting; }
			set { Implementation.IsOnlineMeeting = value; }
		}

		public String MeetingWorkspaceUrl
		{
			get { return Implementation.MeetingWorkspaceUrl; }
			set { Implementation.MeetingWorkspaceUrl = value; }
		}

		public String NetShowUrl
		{
			get { return Implementation.NetShowUrl; }
			set { Implementation.NetShowUrl = value; }
		}
	}
}
