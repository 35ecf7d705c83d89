/*
 * Models a task. Its fields are read from and written to the item's property bag; the recurrence
 * is stored in its binary form.
 */
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.WebDav.RecurrenceManagement;
using System;
using System.Collections.Generic;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// The Schema attribute names the message class, the content class and the
    /// WellknownProperties.Task type for this item class. SchemaAttributeNotDefinedException exists
    /// for a registered item class that lacks this attribute.
    /// </summary>
    [Schema("IPM.Task", "urn:content-classes:task", typeof(WellknownProperties.Task))]
    public class TaskItem : Item, ITaskItem
    {
        /// <summary>
        /// Each constructor only passes its arguments to Item. This one creates a task for the
        /// given parent folder.
        /// </summary>
        public TaskItem(Folder parentFolder) : base(parentFolder)
        {
        }

        /// <summary>
        /// Lets code in this assembly turn a SimpleItem into a typed task, such as one from a
        /// search that SimpleSearcher collects.
        /// </summary>
        protected internal TaskItem(SimpleItem item) : base(item)
        {
        }

        /// <summary>
        /// Opens the task at an absolute address over the given connection.
        /// </summary>
        public TaskItem(Uri address, Connection connection) : base(address, connection)
        {
        }

        /// <summary>
        /// Opens the task by a path string, not a Uri, over the given connection.
        /// </summary>
        public TaskItem(string path, Connection connection) : base(path, connection)
        {
        }

        #region ITaskItem Members

        /// <summary>
        /// Every property below works the same way. It reads and writes Properties through its
        /// matching WellknownProperties.Task definition, and nothing is cached in this class. The
        /// type of each property follows the value type of its definition.
        /// </summary>
        public string Role
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.Role ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.Role, value ); }
        }

        public int? ActualWork
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.ActualWork ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.ActualWork, value ); }
        }

        public DateTime? AssignedTime
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.AssignedTime ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.AssignedTime, value ); }
        }

        /// <summary>
        /// Gets or sets the recurrence of the task; null makes it a single task.
        /// </summary>
        public Recurrence Recurrence
        {
            // The stored binary pattern is deserialized on each read, and the result is not kept.
            // Changes made to the returned Recurrence reach the item only when it is assigned back
            // to this property.
            get { return RecurrenceSerializer.Deserialize( Properties.GetPropertyValue( WellknownProperties.Task.RecurrencePattern ) ); }
            set
            {
                // Null removes the pattern property instead of storing an empty value. Any other
                // value is serialized to the binary form, with false and two nulls as the extra
                // serializer arguments.
                if ( value == null )
                    Properties.Remove( WellknownProperties.Task.RecurrencePattern );
                else
                    Properties.SetPropertyValue( WellknownProperties.Task.RecurrencePattern, RecurrenceSerializer.Serialize( value, false, null, null ) );
                // Keeps IsRecurring in step with the pattern: true after a pattern is set, false
                // after it is removed. Setting IsRecurring directly does not touch the pattern.
                IsRecurring = value != null;
            }
        }

        public string BillingInformation
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.BillingInformation ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.BillingInformation, value ); }
        }

        public int? ChangeCount
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.ChangeCount ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.ChangeCount, value ); }
        }

        /// <summary>
        /// Has no setter, so the list returned here is the only access to the values.
        /// </summary>
        public IList<string> Companies
        {
            get
            {
                // EnsurePropertyExists runs before the list is fetched, so a task that has no
                // companies yet still gets its list.
                Properties.EnsurePropertyExists( WellknownProperties.Task.Companies );
                return Properties.GetMultiValuedPropertyValue( WellknownProperties.Task.Companies );
            }
        }

        public DateTime? CompleteDate
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.CompleteDate ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.CompleteDate, value ); }
        }

        /// <summary>
        /// Same pattern as Companies: the property is ensured first, and there is no setter.
        /// </summary>
        public IList<string> Contacts
        {
            get
            {
                Properties.EnsurePropertyExists( WellknownProperties.Task.Contacts );
                return Properties.GetMultiValuedPropertyValue( WellknownProperties.Task.Contacts );
            }
        }

        public TaskDelegationState? DelegationState
        {
            // The value is stored as int?. The casts map null to null in both directions, and any
            // other value to or from the enum's number.
            get { return (TaskDelegationState?)Properties.GetPropertyValue( WellknownProperties.Task.DelegationState ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.DelegationState, (int?)value ); }
        }

        public string Delegator
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.Delegator ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.Delegator, value ); }
        }

        public DateTime? DueDate
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.DueDate ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.DueDate, value ); }
        }

        public int? IsAssignmentEditable
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.IsAssignmentEditable ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.IsAssignmentEditable, value ); }
        }

        /// <summary>
        /// Read-only here. SetComplete is the only member of this class that writes it.
        /// </summary>
        public bool? IsComplete
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.IsComplete ); }
        }

        public bool? IsRecurring
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.IsRecurring ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.IsRecurring, value ); }
        }

        public bool? IsTeamTask
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.IsTeamTask ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.IsTeamTask, value ); }
        }

        public string Mileage
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.Mileage ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.Mileage, value ); }
        }

        public string Owner
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.Owner ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.Owner, value ); }
        }

        /// <summary>
        /// Stored as a fraction, not a percent. SetComplete writes 1.0 for fully done, so a task
        /// that is half done would hold 0.5.
        /// </summary>
        public double? PercentComplete
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.PercentComplete ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.PercentComplete, value ); }
        }

        public DateTime? StartDate
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.StartDate ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.StartDate, value ); }
        }

        public TaskStatus? Status
        {
            // Uses the TaskStatus definition, not a property named Status.
            get { return Properties.GetPropertyValue( WellknownProperties.Task.TaskStatus ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.TaskStatus, value ); }
        }

        public string StatusDescription
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.StatusDescription ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.StatusDescription, value ); }
        }

        public int? TotalWork
        {
            get { return Properties.GetPropertyValue( WellknownProperties.Task.TotalWork ); }
            set { Properties.SetPropertyValue( WellknownProperties.Task.TotalWork, value ); }
        }

        /// <summary>
        /// Marks the task complete at the given date: status completed, 100 percent done.
        /// </summary>
        public void SetComplete( DateTime dateCompleted )
        {
            // Writes the date, the status, the fraction and the IsComplete flag into the property
            // bag. Each step sets its own property, so their order does not matter.
            CompleteDate = dateCompleted;
            Status = TaskStatus.Completed;
            PercentComplete = 1.0;
            // IsComplete has no setter, so SetComplete writes it through Properties directly.
            Properties.SetPropertyValue( WellknownProperties.Task.IsComplete, true );
        }

        #endregion
    }
}
