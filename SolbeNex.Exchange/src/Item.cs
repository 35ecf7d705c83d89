using System;
using System.ComponentModel;
using System.IO;

using SolbeNex.Data;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents either an item or a folder.
	/// </summary>
	public class Item
	{
		private readonly Connection _Connection;
		private readonly string _Id;

		private IItem _Implementation;

		private bool _EventsAreWiredUp;

		/// <summary>
		/// Initialises a new instance of the <see cref="Item"/> class.
		/// </summary>
		/// <param name="id">The Id of an item in the repository, without URL encoding applied.</param>
		/// <param name="connection">The <see cref="Connection"/> the item belongs to.</param>
		public Item(string id, Connection connection)
		{
			_Id = id;
			_Connection = connection;
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="Item"/> class.
		/// </summary>
		/// <param name="implementation">The <see cref="IItem"/> that holds the actual implementation.</param>
		public Item(IItem implementation)
		{
			_Implementation = implementation;
			_Connection = _Implementation.Connection;
		}

		/// <summary>
		/// Occurs when the item's properties changed.
		/// </summary>
		public event EventHandler PropertiesChanged;

		/// <summary>
		/// Occurs when refreshing the item completed.
		/// </summary>
		public event AsyncCompletedEventHandler RefreshCompleted;
		/// <summary>
		/// Occurs when resetting security completed.
		/// </summary>
		public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;
		/// <summary>
		/// Occurs when getting Content completed.
		/// </summary>
		public event AsyncCompletedEventHandler GetContentCompleted;
		/// <summary>
		/// Occurs when setting Content completed.
		/// </summary>
		public event AsyncCompletedEventHandler SetContentCompleted;
		/// <summary>
		/// Occurs when copying the item completed.
		/// </summary>
		public event AsyncCompletedEventHandler CopyCompleted;
		/// <summary>
		/// Occurs when moving (or renaming) the item completed.
		/// </summary>
		public event AsyncCompletedEventHandler MoveCompleted;
		/// <summary>
		/// Occurs when saving changed item settings completed.
		/// </summary>
		public event AsyncCompletedEventHandler SaveCompleted;
		/// <summary>
		/// Occurs when deleting the item completed.
		/// </summary>
		public event AsyncCompletedEventHandler DeleteCompleted;
		/// <summary>
		/// Occurs when enabling serverside notifications completed.
		/// </summary>
		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

		/// <summary>
		/// Wires the events of <see cref="Implementation"/>.
		/// </summary>
		protected virtual void WireEvents()
		{
			_EventsAreWiredUp = true;
			_Implementation.CopyCompleted += (sender, e) => { OnCopyCompleted(e); };
			_Implementation.DeleteCompleted += (sender, e) => { OnDeleteCompleted(e); };
			_Implementation.EnableServersideNotificationsCompleted += (sender, e) => { OnEnableServersideNotificationsCompleted(e); };
			_Implementation.GetContentCompleted += (sender, e) => { OnGetContentCompleted(e); };
			_Implementation.MoveCompleted += (sender, e) => { OnMoveCompleted(e); };
			_Implementation.PropertiesChanged += (sender, e) => { OnPropertiesChanged(e); };
			_Implementation.RefreshCompleted += (sender, e) => { OnRefreshCompleted(e); };
			_Implementation.ResetSecurityDescriptorCompleted += (sender, e) => { OnResetSecurityDescriptorCompleted(e); };
			_Implementation.SaveCompleted += (sender, e) => { OnSaveCompleted(e); };
			_Implementation.SetContentCompleted += (sender, e) => { OnSetContentCompleted(e); };
		}

		/// <summary>
		/// Raises the <see cref="SetContentCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnSetContentCompleted(AsyncCompletedEventArgs e) { if (SetContentCompleted != null) SetContentCompleted(this, e); }

		/// <summary>
		/// Raises the <see cref="SaveCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e) { if (SaveCompleted != null) SaveCompleted(this, e); }

		/// <summary>
		/// Raises the <see cref="ResetSecurityDescriptorCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnResetSecurityDescriptorCompleted(AsyncCompletedEventArgs e) { if (ResetSecurityDescriptorCompleted != null) ResetSecurityDescriptorCompleted(this, e); }

		/// <summary>
		/// Raises the <see cref="RefreshCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e) { if (RefreshCompleted != null) RefreshCompleted(this, e); }

		/// <summary>
		/// Raises the <see cref="PropertiesChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnPropertiesChanged(EventArgs e) { if (PropertiesChanged != null) PropertiesChanged(this, e); }

		/// <summary>
		/// Raises the <see cref="MoveCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e) { if (MoveCompleted != null) MoveCompleted(this, e); }

		/// <summary>
		/// Raises the <see cref="GetContentCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnGetContentCompleted(AsyncCompletedEventArgs e) { if (GetContentCompleted != null) GetContentCompleted(this, e); }
		
		/// <summary>
		/// Raises the <see cref="EnableServersideNotificationsCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnEnableServersideNotificationsCompleted(AsyncCompletedEventArgs e) { if (EnableServersideNotificationsCompleted != null) EnableServersideNotificationsCompleted(this, e); }
		
		/// <summary>
		/// Raises the <see cref="DeleteCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnDeleteCompleted(AsyncCompletedEventArgs e) { if (DeleteCompleted != null) DeleteCompleted(this, e); }
		
		/// <summary>
		/// Raises the <see cref="CopyCompleted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the result of the operation.</param>
		protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e) { if (CopyCompleted != null) CopyCompleted(this, e); }

		/// <summary>
		/// Enables notifications that happen by moving items and folders into a monitored store.
		/// </summary>
		public void EnableServersideNotifications() { Implementation.EnableServersideNotifications(); }

		/// <summary>
		/// Enables notifications that happen by moving items and folders into a monitored store - asynchronously.
		/// </summary>
		public void EnableServersideNotificationsAsync() { Implementation.EnableServersideNotificationsAsync(); }

		/// <summary>
		/// Gets an asynchronous operation for <see cref="EnableServersideNotifications"/>.
		/// </summary>
		/// <returns>A <see cref="AsyncOperation"/> for <see cref="EnableServersideNotifications"/>.</returns>
		public AsyncOperation GetEnableServersideNotificationsOperation() { return Implementation.GetEnableServersideNotificationsOperation(); }

		/// <summary>
		/// Gets the <see cref="IItem"/> that holds the actual implementation of the <see cref="Item"/>.
		/// </summary>
		public IItem Implementation
		{
			get
			{
				if (_Implementation == null)
					InitializeImplementation();
				if (!_EventsAreWiredUp)
					WireEvents();
				return _Implementation;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Mailbox"/> associated with the item.
		/// </summary>
		public Mailbox AssociatedMailbox
		{
			get { return (Mailbox)EntityProvider.GetWrapperForImplementation(Implementation.AssociatedMailbox); }
			set { Implementation.AssociatedMailbox = value == null ? null : value.Implementation; }
		}

		/// <summary>
		/// Defines which properties will be retrieved from the server when refreshing the <see cref="Item"/>.
		/// </summary>
		public System.Collections.Generic.IList<IPropertyDefinition> PropertiesToLoad { get { return Implementation.PropertiesToLoad; } }

		/// <summary>
		/// Gets the <see cref="SolbeNex.Exchange.Connection"/> the <see cref="Item"/> belongs to.
		/// </summary>
		protected Connection Connection { get { return _Connection; } }

		/// <summary>
		/// Gets or sets a value indicating whether to fill required properties that don't already have a value when the item is saved.
		/// </summary>
		/// <value>If <see langword="true"/>, required properties which don't already have a value are filled with a default value when the item is saved.</value>
		public Boolean EnableSaveChecksAndDefaultValues { get { return Implementation.EnableSaveChecksAndDefaultValues; } set { Implementation.EnableSaveChecksAndDefaultValues = value; } }

		/// <summary>
		/// Gets the Id of the item.
		/// </summary>
		/// <value>The Id of the item, without URL-encoding.</value>
		public String Id { get { return Implementation.Id; } }

		/// <summary>
		/// Gets the complete collection of properties of an <see cref="Item"/>.
		/// </summary>
		/// <returns>A <see cref="PropertyCollection"/> holding the properties of the item.</returns>
		public PropertyCollection Properties { get { return Implementation.Properties; } }

		/// <summary>
		/// Gets a collection of <see cref="Attachment"/> instances that represent an item's file and item attachments.
		/// </summary>
		public AttachmentCollection Attachments { get { return new AttachmentCollection(Implementation.Attachments); } }

		/// <summary>
		/// Gets or sets the subject of the Item.
		/// </summary>
		public String Subject { get { return Implementation.Subject; } set { Implementation.Subject = value; } }

		/// <summary>
		/// Gets or sets the item class.
		/// </summary>
		/// <value>The item class</value>
		public String ItemClass { get { return Implementation.ItemClass; } set { Implementation.ItemClass = value; } }

		/// <summary>
		/// Gets or sets the sensitivity of an item.
		/// </summary>
		/// <value>One of the <see cref="Sensitivity"/> values.</value>
		public Sensitivity? Sensitivity { get { return Implementation.Sensitivity; } set { Implementation.Sensitivity = value; } }

		/// <summary>
		/// Gets or sets the HTML body of the Item.
		/// </summary>
		public String HtmlBody { get { return Implementation.HtmlBody; } set { Implementation.HtmlBody = value; } }

		/// <summary>
		/// Gets or sets the plain text body of the Item.
		/// </summary>
		public String TextBody { get { return Implementation.TextBody; } set { Implementation.TextBody = value; } }

		/// <summary>
		/// Gets or sets the date and time an Item was received.
		/// </summary>
		public DateTime? Received { get { return Implementation.Received; } set { Implementation.Received = value; } }

		/// <summary>
		/// Gets the size of the Item.
		/// </summary>
		public Int32? Size { get { return Implementation.Size; } }

		/// <summary>
		/// Gets the list of categories for an Item.
		/// </summary>
		public System.Collections.Generic.IList<String> Categories { get { return Implementation.Categories; } }

		/// <summary>
		/// Gets or sets the Importance of an Item.
		/// </summary>
		public Importance? Importance { get { return Implementation.Importance; } set { Implementation.Importance = value; } }

		/// <summary>
		/// Gets or sets the identifier of the message this Item replies to.
		/// </summary>
		public String InReplyTo { get { return Implementation.InReplyTo; } set { Implementation.InReplyTo = value; } }

		/// <summary>
		/// Gets or sets a value indicating whether an Item has been submitted.
		/// </summary>
		public Boolean? IsSubmitted { get { return Implementation.IsSubmitted; } set { Implementation.IsSubmitted = value; } }

		/// <summary>
		/// Gets or sets a value indicating whether an Item is a draft in the store.
		/// </summary>
		public Boolean? IsDraft { get { return Implementation.IsDraft; } set { Implementation.IsDraft = value; } }

		/// <summary>
		/// Gets a value indicating whether an Item has been submitted more than once to the store.
		/// </summary>
		public Boolean? IsResend { get { return Implementation.IsResend; } }

		/// <summary>
		/// Gets or sets a value indicating whether an Item is hidden.
		/// </summary>
		public Boolean? IsHidden { get { return Implementation.IsHidden; } set { Implementation.IsHidden = value; } }

		/// <summary>
		/// Gets a value indicating whether an Item is unmodified.
		/// </summary>
		public Boolean? IsUnmodified { get { return Implementation.IsUnmodified; } }

		/// <summary>
		/// Gets the Internet message headers of an Item.
		/// </summary>
		public String MessageHeaders { get { return Implementation.MessageHeaders; } }

		/// <summary>
		/// Gets or sets a time stamp indicating the date and time the Item was dispatched.
		/// </summary>
		public DateTime? Sent { get { return Implementation.Sent; } set { Implementation.Sent = value; } }

		/// <summary>
		/// Gets the date and time the Item was created.
		/// </summary>
		public DateTime? Created { get { return Implementation.Created; } }

		/// <summary>
		/// Gets or sets the date and time a reminder is due.
		/// </summary>
		public DateTime? ReminderDueBy { get { return Implementation.ReminderDueBy; } set { Implementation.ReminderDueBy = value; } }

		/// <summary>
		/// Gets a value indicating whether a reminder has been set for an Item.
		/// </summary>
		public Boolean? ReminderIsSet { get { return Implementation.ReminderIsSet; } }

		/// <summary>
		/// Gets or sets the number of minutes before the start time at which a reminder is displayed.
		/// </summary>
		public Int32? ReminderMinutesBeforeStart { get { return Implementation.ReminderMinutesBeforeStart; } set { Implementation.ReminderMinutesBeforeStart = value; } }

		/// <summary>
		/// Gets a value indicating whether an Item has attachments.
		/// </summary>
		public Boolean? HasAttachments { get { return Implementation.HasAttachments; } }

		/// <summary>
		/// Gets or sets the most recent method a user has executed on an email item.
		/// </summary>
		public LastVerbExcecuted? LastVerbExecuted { get { return Implementation.LastVerbExecuted; } set { Implementation.LastVerbExecuted = value; } }

		/// <summary>
		/// Gets or sets the date and time an email item was most recently replied to or forwarded.
		/// </summary>
		public DateTime? LastVerbExecutionTime { get { return Implementation.LastVerbExecutionTime; } set { Implementation.LastVerbExecutionTime = value; } }

		/// <summary>
		/// Gets or sets the index of the icon displayed in Microsoft Exchange Server 2003 clients to identify an e-mail message.
		/// </summary>
		public IconIndex? IconIndex { get { return Implementation.IconIndex; } set { Implementation.IconIndex = value; } }

		/// <summary>
		/// Sets the <see cref="Implementation"/> for this <see cref="Item"/>.
		/// </summary>
		protected void InitializeImplementation()
		{
			SetImplementation(CreateImplementation(_Id, _Connection));
		}

		/// <summary>
		/// Sets the <see cref="Implementation"/> for this <see cref="Item"/>.
		/// </summary>
		/// <param name="implementation">The <see cref="IItem"/> that holds
		/// the actual implementation of the <see cref="Item"/>.</param>
		protected virtual void SetImplementation(IItem implementation) { _Implementation = implementation; }

		/// <summary>
		/// Creates the implementation for this <see cref="Item"/>.
		/// </summary>
		/// <param name="id">The Id of an item in the repository, without URL encoding applied.</param>
		/// <param name="connection">The <see cref="Connection"/> the item belongs to.</param>
		/// <returns>An instance of <see cref="IItem"/> that represents the actual implementation.</returns>
		protected virtual IItem CreateImplementation(string id, Connection connection) { return EntityProvider.GetEntityImplementation<IItem>(id, connection); }

		/// <summary>
		/// Gets the security descriptor of this <see cref="Item"/>.
		/// </summary>
		public ItemSecurity GetSecurity() { return Implementation.GetSecurity(); }

		/// <summary>
		/// Resets the security descriptor of this <see cref="Item"/>.
		/// </summary>
		public void ResetSecurityDescriptor() { Implementation.ResetSecurityDescriptor(); }

		/// <summary>
		/// Resets the security descriptor of this <see cref="Item"/> - asynchronously.
		/// </summary>
		public void ResetSecurityDescriptorAsync() { Implementation.ResetSecurityDescriptorAsync(); }

		/// <summary>
		/// Sets the security of this <see cref="Item"/>.
		/// </summary>
		/// <param name="security">The new <see cref="ItemSecurity"/> of the item.</param>
		public void SetSecurity(ItemSecurity security) { Implementation.SetSecurity(security); }

		/// <summary>
		/// Gets an asynchronous operation for <see cref="Save()"/>.
		/// </summary>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Save()"/>.</returns>
		public AsyncOperation GetSaveOperation() { return Implementation.GetSaveOperation(); }

		/// <summary>
		/// Copies this <see cref="Item"/> to the specified <paramref name="destinationFolder"/> on the destination server
		/// using its name on the source server.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to copy the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void Copy(Folder destinationFolder, OverwriteOption option) { Implementation.Copy(destinationFolder.Implementation, option); }

		/// <summary>
		/// Gets an <see cref="AsyncOperation"/> for <see cref="GetContent(Stream)"/>.
		/// </summary>
		/// <param name="outputStream">A <see cref="Stream"/> to write the content of the <see cref="Item"/> to.</param>
		/// <param name="userState">A user-supplied value.</param>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="GetContent(Stream)"/>.</returns>
		public AsyncOperation GetGetContentOperation(Stream outputStream, Object userState) { return Implementation.GetGetContentOperation(outputStream, userState); }

		/// <summary>
		/// Writes the content of the item to a <see cref="Stream"/>.
		/// </summary>
		/// <param name="outputStream">A <see cref="Stream"/> to write the content of the <see cref="Item"/> to.</param>
		public void GetContent(Stream outputStream) { Implementation.GetContent(outputStream); }

		/// <summary>
		/// Writes the content of the item to a <see cref="Stream"/> - asynchronously.
		/// </summary>
		/// <param name="outputStream">A <see cref="Stream"/> to write the content of the <see cref="Item"/> to.</param>
		/// <param name="userState">A user-supplied value.</param>
		public void GetContentAsync(Stream outputStream, Object userState) { Implementation.GetContentAsync(outputStream, userState); }

		/// <summary>
		/// Gets an asynchronous operation for <see cref="Delete()"/>.
		/// </summary>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Delete()"/>.</returns>
		public AsyncOperation GetDeleteOperation() { return Implementation.GetDeleteOperation(); }

		/// <summary>
		/// Gets an <see cref="AsyncOperation"/> for <see cref="SetContent(Stream, String)"/>.
		/// </summary>
		/// <param name="stream">A <see cref="Stream"/> to get content from to store in the item.</param>
		/// <param name="contentType">The content type.</param>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="SetContent(Stream, String)"/>.</returns>
		public AsyncOperation GetSetContentOperation(Stream stream, String contentType) { return Implementation.GetSetContentOperation(stream, contentType); }

		/// <summary>
		/// Sets the item's content.
		/// </summary>
		/// <param name="stream">A <see cref="Stream"/> to get content from to store in the item.</param>
		/// <param name="contentType">The content type.</param>
		public void SetContent(Stream stream, String contentType) { Implementation.SetContent(stream, contentType); }

		/// <summary>
		/// Sets the item's content - asynchronously.
		/// </summary>
		/// <param name="stream">A <see cref="Stream"/> to get content from to store in the item.</param>
		/// <param name="contentType">The content type.</param>
		public void SetContentAsync(Stream stream, String contentType) { Implementation.SetContentAsync(stream, contentType); }

		/// <summary>
		/// Copies this <see cref="Item"/> to the specified <paramref name="destinationFolder"/> - asynchronously.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to copy the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void CopyAsync(Folder destinationFolder, OverwriteOption option) { Implementation.CopyAsync(destinationFolder.Implementation, option); }

		/// <summary>
		/// Moves/renames this item to the specified <paramref name="destinationFolder"/> on the destination server
		/// and renames it to <paramref name="newName"/>.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="newName">The new name for the item on the destination server.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void Move(Folder destinationFolder, String newName, OverwriteOption option) { Implementation.Move(destinationFolder.Implementation, newName, option); }

		/// <summary>
		/// Moves this item to the specified <paramref name="destinationFolder"/> on the destination server
		/// using its name on the source server.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void Move(Folder destinationFolder, OverwriteOption option) { Implementation.Move(destinationFolder.Implementation, option); }

		/// <summary>
		/// Moves/renames this item to the specified <paramref name="destinationFolder"/> on the destination server
		/// and renames it to <paramref name="newName"/> - asynchronously.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="newName">The new name for the item on the destination server.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void MoveAsync(Folder destinationFolder, String newName, OverwriteOption option) { Implementation.MoveAsync(destinationFolder.Implementation, newName, option); }

		/// <summary>
		/// Moves this item to the specified <paramref name="destinationFolder"/> on the destination server
		/// using its name on the source server - asynchronously.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		public void MoveAsync(Folder destinationFolder, OverwriteOption option) { Implementation.MoveAsync(destinationFolder.Implementation, option); }
		/// <summary>
		/// Gets an asynchronous operation that copies this item to <paramref name="destinationFolder"/> under the name <paramref name="newName"/>.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to copy the item to.</param>
		/// <param name="newName">The new name for the item on the destination server.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		/// <returns>An <see cref="AsyncOperation"/> for the copy.</returns>
		public AsyncOperation GetCopyOperation(Folder destinationFolder, String newName, OverwriteOption option) { return Implementation.GetCopyOperation(destinationFolder.Implementation, newName, option); }
		/// <summary>
		/// Gets an asynchronous operation for <see cref="Copy(Folder, OverwriteOption)"/>.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to copy the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Copy(Folder, OverwriteOption)"/>.</returns>
		public AsyncOperation GetCopyOperation(Folder destinationFolder, OverwriteOption option) { return Implementation.GetCopyOperation(destinationFolder.Implementation, option); }

		/// <summary>
		/// Gets an asynchronous operation for <see cref="Move(Folder, String, OverwriteOption)"/>.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="newName">The new name for the item on the destination server.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Move(Folder, String, OverwriteOption)"/>.</returns>
		public AsyncOperation GetMoveOperation(Folder destinationFolder, String newName, OverwriteOption option) { return Implementation.GetMoveOperation(destinationFolder.Implementation, newName, option); }
		/// <summary>
		/// Gets an asynchronous operation for <see cref="Move(Folder, OverwriteOption)"/>.
		/// </summary>
		/// <param name="destinationFolder">The <see cref="Folder"/> to move the item to.</param>
		/// <param name="option">An <see cref="OverwriteOption"/> value that specifies whether to overwrite an existing
		/// item on the destination server.</param>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Move(Folder, OverwriteOption)"/>.</returns>

		public AsyncOperation GetMoveOperation(Folder destinationFolder, OverwriteOption option) { return Implementation.GetMoveOperation(destinationFolder.Implementation, option); }

		/// <summary>
		/// Gets an asynchronous operation that renames this item to <paramref name="newName"/>.
		/// </summary>
		/// <param name="newName">The new name for the item on the destination server.</param>
		/// <returns>An <see cref="AsyncOperation"/> for the rename.</returns>
		public AsyncOperation GetRenameOperation(String newName) { return Implementation.GetRenameOperation(newName); }

		/// <summary>
		/// Reloads the properties of this <see cref="Item"/> from the server.
		/// </summary>
		public void Refresh() { Implementation.Refresh(); }

		/// <summary>
		/// Reloads the properties of this <see cref="Item"/> from the server - asynchronously.
		/// </summary>
		public void RefreshAsync() { Implementation.RefreshAsync(); }

		/// <summary>
		/// Gets an asynchronous operation for <see cref="Refresh()"/>.
		/// </summary>
		/// <returns>An <see cref="AsyncOperation"/> for <see cref="Refresh()"/>.</returns>
		public AsyncOperation GetRefreshOperation() { return Implementation.GetRefreshOperation(); }

		/// <summary>
		/// Saves the changed settings of this <see cref="Item"/>.
		/// </summary>
		public void Save() { Implementation.Save(); }

		/// <summary>
		/// Saves the changed settings of this <see cref="Item"/> - asynchronously.
		/// </summary>
		public void SaveAsync() { Implementation.SaveAsync(); }
		
		/// <summary>
		/// Deletes this <see cref="Item"/>.
		/// </summary>
		public void Delete() { Implementation.Delete(); }

		/// <summary>
		/// Deletes this <see cref="Item"/> - asynchronously.
		/// </summary>
		public void DeleteAsync() { Implementation.DeleteAsync(); }
	}
}
