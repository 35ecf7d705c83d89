/*
 * Wraps an Exchange Web Services task record (TaskType) so callers read and write task fields as
 * nullable .NET values. Each setter updates the task bag and records the change through
 * Modifications.Set, passing whether the field now has a value. Nullable scalar fields use the
 * bag's Specified flags to stand for null, and dates are stored in UTC but returned in local time.
 * Companies and Contacts are change-tracked lists: PostRefresh fills them from the bag's arrays,
 * and PreSave copies them back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.EntityInterfaces;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	using Extensibility;

	/// <summary>
	/// A task.
	/// </summary>
	[Schema("IPM.Task", typeof(WellknownProperties.Task))]
	public class TaskItem : Item, ITaskItem
	{
		/// <summary>
		/// Holds the TaskType for this task; it stays null until SetPropertyBag assigns it, and the
		/// PropertyBag getter calls InitializePropertyBag while it is null.
		/// </summary>
		private TaskType _PropertyBag;
		/// <summary>
		/// Editable copies of the bag's Companies and Contacts arrays; their changed flags decide
		/// in PreSave whether an array is rebuilt and recorded.
		/// </summary>
		private readonly ChangeNotifyCollection<string> _Companies = new ChangeNotifyCollection<string>();
		private readonly ChangeNotifyCollection<string> _Contacts = new ChangeNotifyCollection<string>();

		public TaskItem(
			string id,
			Connection connection)
			: base(id, connection)
		{
		}

		public TaskItem(
			Folder parentFolder)
			: base(parentFolder)
		{
		}

		protected internal TaskItem(
			ItemIdType id,
			Connection connection)
			: base(id, connection)
		{
		}

		/// <summary>
		/// Marks the task completed on the given date; the change is sent with the next save.
		/// </summary>
		public void SetComplete(DateTime dateCompleted)
		{
			// Each of the three assignments goes through its own setter, so each records its own
			// modification. For example, SetComplete(d) leaves Status Completed, PercentComplete
			// 100 and CompleteDate at d converted to UTC.
			Status = TaskStatus.Completed;
			PercentComplete = 100;
			CompleteDate = dateCompleted;
		}

		#region Task properties

		/// <summary>
		/// An extended property, requested through the class schema.
		/// </summary>
		public string Role
		{
			// Unlike the other task fields, Role goes through the generic property collection
			// rather than the TaskType bag, so it has no Specified flag here.
			get { return Properties.GetPropertyValue(WellknownProperties.Task.Role); }
			set { Properties.SetPropertyValue(WellknownProperties.Task.Role, value); }
		}

		public int? ActualWork
		{
			get
			{
				// With Specified false the bag's int holds only its default, so null is returned
				// instead of a misleading 0.
				if (!PropertyBag.ActualWorkSpecified)
					return null;
				return PropertyBag.ActualWork;
			}
			set
			{
				// Null is stored as 0 with Specified false. For example, ActualWork = null leaves
				// 0 in the bag and records the change with hasValue false.
				PropertyBag.ActualWork = value.GetValueOrDefault();
				PropertyBag.ActualWorkSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(ActualWork), value.HasValue, value, WellknownProperties.Task.ActualWork);
			}
		}

		public DateTime? AssignedTime
		{
			get
			{
				if (!PropertyBag.AssignedTimeSpecified)
					return null;
				// The bag keeps UTC, so the getter converts back to local time on every read.
				return PropertyBag.AssignedTime.ToLocalTime();
			}
			set
			{
				PropertyBag.AssignedTimeSpecified = value.HasValue;
				// ToUniversalTime treats a Local or Unspecified value as local time and leaves a
				// Utc value unchanged. The modification records this converted UTC value rather
				// than the caller's value, and null records default(DateTime) with hasValue false.
				PropertyBag.AssignedTime = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<TaskType>(nameof(AssignedTime), value.HasValue, PropertyBag.AssignedTime, WellknownProperties.Task.AssignedTime);
			}
		}

		public Recurrence Recurrence
		{
			get { return RecurrenceConverter.FromTaskRecurrencePattern(PropertyBag.Recurrence); }
			set
			{
				// Null clears the pattern. Any other value is converted to the Exchange task
				// pattern first, and that converted pattern is what gets recorded.
				PropertyBag.Recurrence = (value != null) ? RecurrenceConverter.ToExchangeTaskRecurrencePattern(value) : null;
				Modifications.Set<TaskType>(nameof(Recurrence), value != null, PropertyBag.Recurrence, WellknownProperties.Task.RecurrencePattern);
			}
		}

		public string BillingInformation
		{
			get { return PropertyBag.BillingInformation; }
			set
			{
				// Assigning an equal string, including null over null, returns before anything is
				// recorded. The nullable setters have no such check and record every assignment.
				if (BillingInformation == value)
					return;
				PropertyBag.BillingInformation = value;
				Modifications.Set<TaskType>(nameof(BillingInformation), value != null, value, WellknownProperties.Task.BillingInformation);
			}
		}

		public int? ChangeCount
		{
			get
			{
				if (!PropertyBag.ChangeCountSpecified)
					return null;
				return PropertyBag.ChangeCount;
			}
			set
			{
				PropertyBag.ChangeCount = value.GetValueOrDefault();
				PropertyBag.ChangeCountSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(ChangeCount), value.HasValue, value, WellknownProperties.Task.ChangeCount);
			}
		}

		/// <summary>
		/// Returns the live tracked list; edits to it reach the bag only when PreSave copies it.
		/// </summary>
		public IList<string> Companies
		{
			get { return _Companies; }
		}

		public DateTime? CompleteDate
		{
			get
			{
				if (!PropertyBag.CompleteDateSpecified)
					return null;
				return PropertyBag.CompleteDate.ToLocalTime();
			}
			set
			{
				PropertyBag.CompleteDateSpecified = value.HasValue;
				PropertyBag.CompleteDate = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<TaskType>(nameof(CompleteDate), value.HasValue, PropertyBag.CompleteDate, WellknownProperties.Task.CompleteDate);
			}
		}

		public IList<string> Contacts
		{
			get { return _Contacts; }
		}

		/// <summary>
		/// The web-service delegation states have the order of <see cref="TaskDelegationState"/>.
		/// </summary>
		public TaskDelegationState? DelegationState
		{
			get
			{
				if (!PropertyBag.DelegationStateSpecified)
					return null;
				return (TaskDelegationState)PropertyBag.DelegationState;
			}
			set
			{
				// Null is stored as the enum value 0 with Specified false, so the getter still
				// returns null.
				PropertyBag.DelegationState = (TaskDelegateStateType)value.GetValueOrDefault();
				PropertyBag.DelegationStateSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(DelegationState), value.HasValue, PropertyBag.DelegationState, WellknownProperties.Task.DelegationState);
			}
		}

		public string Delegator
		{
			get { return PropertyBag.Delegator; }
			set
			{
				if (Delegator == value)
					return;
				PropertyBag.Delegator = value;
				Modifications.Set<TaskType>(nameof(Delegator), value != null, value, WellknownProperties.Task.Delegator);
			}
		}

		public DateTime? DueDate
		{
			get
			{
				if (!PropertyBag.DueDateSpecified)
					return null;
				return PropertyBag.DueDate.ToLocalTime();
			}
			set
			{
				PropertyBag.DueDateSpecified = value.HasValue;
				PropertyBag.DueDate = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<TaskType>(nameof(DueDate), value.HasValue, PropertyBag.DueDate, WellknownProperties.Task.DueDate);
			}
		}

		public int? IsAssignmentEditable
		{
			get
			{
				if (!PropertyBag.IsAssignmentEditableSpecified)
					return null;
				return PropertyBag.IsAssignmentEditable;
			}
			set
			{
				PropertyBag.IsAssignmentEditable = value.GetValueOrDefault();
				PropertyBag.IsAssignmentEditableSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(IsAssignmentEditable), value.HasValue, value, WellknownProperties.Task.IsAssignmentEditable);
			}
		}

		/// <summary>
		/// Only a getter exists, so this flag can't be written here; SetComplete changes Status,
		/// PercentComplete and CompleteDate instead.
		/// </summary>
		public bool? IsComplete
		{
			get
			{
				if (!PropertyBag.IsCompleteSpecified)
					return null;
				return PropertyBag.IsComplete;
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
			set
			{
				PropertyBag.IsRecurring = value.GetValueOrDefault();
				PropertyBag.IsRecurringSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(IsRecurring), value.HasValue, value, WellknownProperties.Task.IsRecurring);
			}
		}

		public bool? IsTeamTask
		{
			get
			{
				if (!PropertyBag.IsTeamTaskSpecified)
					return null;
				return PropertyBag.IsTeamTask;
			}
			set
			{
				PropertyBag.IsTeamTask = value.GetValueOrDefault();
				PropertyBag.IsTeamTaskSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(IsTeamTask), value.HasValue, value, WellknownProperties.Task.IsTeamTask);
			}
		}

		public string Mileage
		{
			get { return PropertyBag.Mileage; }
			set
			{
				if (Mileage == value)
					return;
				PropertyBag.Mileage = value;
				Modifications.Set<TaskType>(nameof(Mileage), value != null, value, WellknownProperties.Task.Mileage);
			}
		}

		public string Owner
		{
			get { return PropertyBag.Owner; }
			set
			{
				if (Owner == value)
					return;
				PropertyBag.Owner = value;
				Modifications.Set<TaskType>(nameof(Owner), value != null, value, WellknownProperties.Task.Owner);
			}
		}

		/// <summary>
		/// The web-service value, 0 to 100.
		/// </summary>
		public double? PercentComplete
		{
			get
			{
				if (!PropertyBag.PercentCompleteSpecified)
					return null;
				return PropertyBag.PercentComplete;
			}
			set
			{
				// No range check is done here, so keeping the value between 0 and 100 is up to the
				// caller.
				PropertyBag.PercentComplete = value.GetValueOrDefault();
				PropertyBag.PercentCompleteSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(PercentComplete), value.HasValue, value, WellknownProperties.Task.PercentComplete);
			}
		}

		public DateTime? StartDate
		{
			get
			{
				if (!PropertyBag.StartDateSpecified)
					return null;
				return PropertyBag.StartDate.ToLocalTime();
			}
			set
			{
				PropertyBag.StartDateSpecified = value.HasValue;
				PropertyBag.StartDate = value.GetValueOrDefault().ToUniversalTime();
				Modifications.Set<TaskType>(nameof(StartDate), value.HasValue, PropertyBag.StartDate, WellknownProperties.Task.StartDate);
			}
		}

		/// <summary>
		/// The web-service states have the order of <see cref="TaskStatus"/>.
		/// </summary>
		public TaskStatus? Status
		{
			get
			{
				if (!PropertyBag.StatusSpecified)
					return null;
				return (TaskStatus)PropertyBag.Status;
			}
			set
			{
				// The cast relies on the two enums sharing their order; null becomes value 0 with
				// Specified false.
				PropertyBag.Status = (TaskStatusType)value.GetValueOrDefault();
				PropertyBag.StatusSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(Status), value.HasValue, PropertyBag.Status, WellknownProperties.Task.TaskStatus);
			}
		}

		public string StatusDescription
		{
			get { return PropertyBag.StatusDescription; }
			set
			{
				if (StatusDescription == value)
					return;
				PropertyBag.StatusDescription = value;
				Modifications.Set<TaskType>(nameof(StatusDescription), value != null, value, WellknownProperties.Task.StatusDescription);
			}
		}

		public int? TotalWork
		{
			get
			{
				if (!PropertyBag.TotalWorkSpecified)
					return null;
				return PropertyBag.TotalWork;
			}
			set
			{
				PropertyBag.TotalWork = value.GetValueOrDefault();
				PropertyBag.TotalWorkSpecified = value.HasValue;
				Modifications.Set<TaskType>(nameof(TotalWork), value.HasValue, value, WellknownProperties.Task.TotalWork);
			}
		}

		#endregion

		#region Property bag

		protected override void PostRefresh()
		{
			base.PostRefresh();
			// A missing array yields an empty list. ResetChanged runs after the reload so that
			// loading the lists doesn't count as an edit that PreSave would record.
			_Companies.Clear();
			_Companies.AddRange(PropertyBag.Companies ?? new string[0]);
			_Companies.ResetChanged();
			_Contacts.Clear();
			_Contacts.AddRange(PropertyBag.Contacts ?? new string[0]);
			_Contacts.ResetChanged();
		}

		protected override void PreSave()
		{
			base.PreSave();
			// Only a list changed since the last refresh or save is copied and recorded, always
			// with hasValue true, so an emptied list is recorded as an empty array. The reset
			// afterwards keeps a second save from recording it again.
			if (_Companies.HasChanged)
			{
				PropertyBag.Companies = _Companies.ToArray();
				Modifications.Set<TaskType>(nameof(Companies), true, PropertyBag.Companies, WellknownProperties.Task.Companies);
				_Companies.ResetChanged();
			}
			if (_Contacts.HasChanged)
			{
				PropertyBag.Contacts = _Contacts.ToArray();
				Modifications.Set<TaskType>(nameof(Contacts), true, PropertyBag.Contacts, WellknownProperties.Task.Contacts);
				_Contacts.ResetChanged();
			}
		}

		/// <summary>
		/// Every task property above reads and writes through this getter.
		/// </summary>
		private TaskType PropertyBag
		{
			get
			{
				if (_PropertyBag == null)
					InitializePropertyBag();
				return _PropertyBag;
			}
		}

		protected override void SetPropertyBag(ItemType data)
		{
			base.SetPropertyBag(data);
			// The cast expects a TaskType; any other ItemType would throw InvalidCastException
			// here.
			_PropertyBag = (TaskType)data;
		}

		protected override ItemType CreatePropertyBag()
		{
			// Supplies the concrete bag type for a task that has no server data yet.
			return new TaskType();
		}

		#endregion
	}
}
