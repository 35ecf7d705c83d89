/*
 * Wraps one mailbox item reached over WebDAV. Almost every member forwards to a SimpleItem held in
 * BaseItem, while common mail properties are read from and written to that item's property
 * collection. Refresh and Save are built as AsyncOperations from iterator methods that run the
 * PreRefresh/PostRefresh or PreSave/PostSave hooks around a nested SimpleItem operation.
 * Categories are kept in a change-tracked list and written back only when they were edited. A
 * static registry links expressions on the message class to creation strategies, which lets Create
 * return the matching subclass for a loaded item or build a new item of a requested type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using SolbeNex.Data;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Properties;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using SolbeNex.Expressions;

using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// The first Schema attribute on a runtime type supplies the default message class and content
	/// class. ResetContentClass reads it, and so does the RegisterMessageClass overload that takes
	/// no expression.
	/// </summary>
	[Schema("IPM.Note", "urn:content-classes:message", typeof(WellknownProperties.Item))]
	public class Item : IItem
	{
		#region Private fields

		/// <summary>
		/// Working copy of the item's categories. PostRefresh fills it from the loaded property,
		/// and PreSave writes it back only when its change flag is set.
		/// </summary>
		private readonly ChangeNotifyCollection<string> _Categories = new ChangeNotifyCollection<string>();
		private bool _EnableSaveChecksAndDefaultValues = true;
		/// <summary>
		/// Assigned only by the constructor that creates a new item in a folder. It stays null for
		/// items opened from a path, an address or a SimpleItem.
		/// </summary>
		private readonly Folder _ParentFolder;
		/// <summary>
		/// Property definitions taken from the type's schema when the item is constructed.
		/// PreRefresh adds them to PropertiesToLoad so that each refresh fetches them.
		/// </summary>
		private readonly PropertyDefinitionCollection _RequiredFields = new PropertyDefinitionCollection();
		/// <summary>
		/// The underlying WebDAV item that holds the properties, the address and the network
		/// operations. Assign it through BaseItem so that InitializeBaseItem runs.
		/// </summary>
		private SimpleItem _BaseItem;
		/// <summary>
		/// Matches an optional name in double quotes, optional whitespace, and then an address in
		/// angle brackets. For example, "Name" &lt;addr&gt; gives name=Name and address=addr.
		/// ExplicitCapture keeps only the named groups, and IgnorePatternWhitespace allows the
		/// inline # comments.
		/// </summary>
		private static readonly Regex _EmailAddressParser = new Regex(@"(\""
			(?<name>.*?)\"")?  # Parse the name, encapsulated in quotation marks
			\s*?
			(\<(?<address>.*?)\>) # Parse the email address", RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
		/// <summary>
		/// Every registration, keyed by the expression tested against an item's properties. Create
		/// takes the first entry in enumeration order whose expression evaluates to true.
		/// </summary>
		private static readonly Dictionary<Expression, ItemCreationStrategies> _MessageClassToItemTypeMapping = new Dictionary<Expression, ItemCreationStrategies>();
		/// <summary>
		/// One strategy per CLR type, and the first registration for a type wins. Create(Folder,
		/// Type) uses it to build new items, with an exact type match only.
		/// </summary>
		private static readonly Dictionary<Type, ItemCreationStrategies> _ItemTypeMapping = new Dictionary<Type, ItemCreationStrategies>();
		private Mailbox _AssociatedMailbox;

		#endregion

		#region Constructors

		/// <summary>
		/// Registers the built-in item types. Each call without a class string matches on the
		/// Outlook message class from that type's Schema attribute. Every call also adds the
		/// properties it compares to CoreProperties.
		/// </summary>
		static Item()
		{
			RegisterMessageClass<CalendarItem>(
				(id, connection) => new CalendarItem(id, connection),
				(item) => new CalendarItem(item),
				(parentFolder) => new CalendarItem(parentFolder)
				);
			RegisterMessageClass<ContactItem>(
				(id, connection) => new ContactItem(id, connection),
				(item) => new ContactItem(item),
				(parentFolder) => new ContactItem(parentFolder)
				);
			RegisterMessageClass<MessageItem>(
				(id, connection) => new MessageItem(id, connection),
				(item) => new MessageItem(item),
				(parentFolder) => new MessageItem(parentFolder)
				);
			RegisterMessageClass<Item>(
				(id, connection) => new Item(id, connection),
				(item) => new Item(item),
				(parentFolder) => new Item(parentFolder)
				);
			// Registers MessageItem a second time for "IPM.Post". Because MessageItem is already
			// in _ItemTypeMapping, only the expression map gains an entry, and Create(Folder,
			// Type) keeps the earlier strategy.
			RegisterMessageClass<MessageItem>(
				"IPM.Post",
				(id, connection) => new MessageItem(id, connection),
				(item) => new MessageItem(item),
				(parentFolder) => new MessageItem(parentFolder)
				);
			RegisterMessageClass<TaskItem>(
				(id, connection) => new TaskItem(id, connection),
				(item) => new TaskItem(item),
				(parentFolder) => new TaskItem(parentFolder)
				);
			RegisterMessageClass<DistributionList>(
				(id, connection) => new DistributionList(id, connection),
				(item) => new DistributionList(item),
				(parentFolder) => new DistributionList(parentFolder)
				);
			RegisterMessageClass<MeetingRequestItem>(
				(id, connection) => new MeetingRequestItem(id, connection),
				(item) => new MeetingRequestItem(item),
				(parentFolder) => new MeetingRequestItem(parentFolder)
				);
			RegisterMessageClass<MeetingCancellationItem>(
				(id, connection) => new MeetingCancellationItem(id, connection),
				(item) => new MeetingCancellationItem(item),
				(parentFolder) => new MeetingCancellationItem(parentFolder)
				);
		}

		/// <summary>
		/// Opens an existing item at the specified path.
		/// </summary>
		/// <param name="path">The path of the item.</param>
		/// <param name="connection">The connection to use.</param>
		public Item(string path, Connection connection)
			: this()
		{
			AddRequiredFields();
			// Assigning BaseItem runs InitializeBaseItem. That fills in the schema's default
			// message and content class when the loaded values are empty.
			BaseItem = new SimpleItem(path, connection);
		}

		/// <summary>
		/// Creates an item based on an existing item.
		/// </summary>
		/// <param name="item">The existing item.</param>
		protected Item(SimpleItem item)
			: this()
		{
			AddRequiredFields();
			BaseItem = item;
		}

		/// <summary>
		/// Creates a new item in the specified folder.
		/// </summary>
		/// <param name="parentFolder">The parent folder.</param>
		public Item(Folder parentFolder)
		{
			_ParentFolder = parentFolder;
			// A new item gets a unique name: a new GUID plus ".eml", resolved against the parent
			// folder's address.
			Uri address = HttpPathUtility.GetUrlForRelativeName(parentFolder.Address, Guid.NewGuid().ToString() + ".eml");
			// Passing a null property list creates the SimpleItem without preloaded properties.
			// The BaseItem setter then fills in the default classes if none are present.
			BaseItem = new SimpleItem(address, parentFolder.Connection, (IEnumerable<Property>)null);
		}

		/// <summary>
		/// Opens an existing item at the specified address.
		/// </summary>
		/// <param name="address">The address of the item.</param>
		/// <param name="connection">The connection to use.</param>
		public Item(Uri address, Connection connection)
			: this()
		{
			AddRequiredFields();
			BaseItem = new SimpleItem(address, connection, (IEnumerable<Property>)null);
		}

		/// <summary>
		/// Every chained constructor runs this first, so the schema's required fields are
		/// registered before BaseItem is assigned.
		/// </summary>
		private Item()
		{
			AddRequiredFields();
		}

		#endregion

		#region Public propeties

		public Mailbox AssociatedMailbox
		{
			// Plain backing field with no type check, unlike the IItem setter below.
			get { return _AssociatedMailbox; }
			set { _AssociatedMailbox = value; }
		}

		IMailbox IItem.AssociatedMailbox
		{
			get { return _AssociatedMailbox; }
			// Only a concrete Mailbox is accepted. Null or any other IMailbox implementation
			// throws InvalidOperationException, because the is-check fails for both.
			set
			{
				if (!(value is Mailbox))
				{
					throw new InvalidOperationException("The specified mailbox has an invalid type.");
				}
				_AssociatedMailbox = value as Mailbox;
			}
		}

		/// <summary>
		/// Enables server side notifications for this item.
		/// </summary>
		public void EnableServersideNotifications()
		{
			_BaseItem.EnableServersideNotifications();
		}

		/// <summary>
		/// Enables server side notifications for this item.
		/// </summary>
		public void EnableServersideNotificationsAsync()
		{
			_BaseItem.EnableServersideNotificationsAsync();
		}

		/// <summary>
		/// Occurs when server side event notifications have detected a change in the server.
		/// </summary>
		public event EventHandler PropertiesChanged
		{
			// These events forward to the SimpleItem that is current when the handler is added.
			// Handlers stay on the old SimpleItem if BaseItem is replaced later.
			add { _BaseItem.PropertiesChanged += value; }
			remove { _BaseItem.PropertiesChanged -= value; }
		}

		public virtual AsyncOperation GetEnableServersideNotificationsOperation()
		{
			return _BaseItem.GetEnableServersideNotificationsOperation();
		}

		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted
		{
			add { _BaseItem.EnableServersideNotificationsCompleted += value; }
			remove { _BaseItem.EnableServersideNotificationsCompleted -= value; }
		}

		/// <summary>
		/// Shared by all instances and filled only by UpdateCorePropertySet during registration.
		/// With the built-in registrations, it holds the MessageClass property.
		/// </summary>
		private static readonly PropertyDefinitionCollection _CoreProperties = new PropertyDefinitionCollection();
		/// <summary>
		/// Gets a set of property definitions which are core properties of the objects to construct.
		/// </summary>
		/// <value>The core properties.</value>
		/// <remarks>These properties are defined by the expressions passed to RegisterMessageClass().
		/// </remarks>
		public static IEnumerable<IPropertyDefinition> CoreProperties
		{
			// Exposed as a read-only view, so callers can't add definitions without registering a
			// class.
			get { return _CoreProperties.AsReadOnly(); }
		}

		#endregion

		#region Public properties and methods

		/// <summary>
		/// Gets the attachment collection of the item.
		/// </summary>
		/// <value>The attachments.</value>
		public AttachmentCollection Attachments
		{
			get { return BaseItem.Attachments; }
		}


		public event AsyncCompletedEventHandler SaveCompleted;

		public bool EnableSaveChecksAndDefaultValues
		{
			get { return _EnableSaveChecksAndDefaultValues; }
			set { _EnableSaveChecksAndDefaultValues = value; }
		}

		public IList<IPropertyDefinition> PropertiesToLoad
		{
			get { return _BaseItem.PropertiesToLoad; }
		}

		Connection IItem.Connection
		{
			get { return _BaseItem.Connection; }
		}

		/// <summary>
		/// Gets a list of WebDAV internet locators.
		/// </summary>
		/// <value>A list of internet locators.</value>
		public IList<Uri> AlternateAddresses
		{
			get { return BaseItem.AlternateAddresses; }
			set { BaseItem.AlternateAddresses = value; }
		}

		public event AsyncCompletedEventHandler RefreshCompleted;

		public ItemSecurity GetSecurity()
		{
			return BaseItem.GetSecurity();
		}

		/// <summary>
		/// Passed to the Refresh, Save and named Copy and Move operations, which all share this
		/// instance's tracker.
		/// </summary>
		protected AsyncOperationTracker OperationTracker
		{
			get { return _OperationTracker; }
		}
		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

		string IItem.Id
		{
			// Uses the server-assigned permanent URL when one exists, and otherwise the current
			// address.
			get { return (PermanentUrl ?? Address).ToString(); }
		}

		public Uri Address
		{
			get
			{
				return BaseItem.Address;
			}
			protected set
			{
				// Writes the field directly rather than through BaseItem, so InitializeBaseItem
				// doesn't run.
				_BaseItem.Address = value;
			}
		}

		public string TextBody
		{
			get { return Properties.GetPropertyValue<string>(WellknownProperties.Item.TextBody); }
			set { Properties.SetPropertyValue<string>(WellknownProperties.Item.TextBody, value); }
		}

		public string HtmlBody
		{
			get { return Properties.GetPropertyValue<string>(WellknownProperties.Item.HtmlBody); }
			set { Properties.SetPropertyValue<string>(WellknownProperties.Item.HtmlBody, value); }
		}

		/// <summary>
		/// Gets the permanent url the webserver assigned to the item.
		/// </summary>
		/// <value>The permanent url.</value>
		public Uri PermanentUrl
		{
			get { return _BaseItem.PermanentUrl; }
		}

		/// <summary>
		/// Resets the security descriptor to its default values.
		/// </summary>
		public void ResetSecurityDescriptor()
		{
			_BaseItem.ResetSecurityDescriptor();
		}

		/// <summary>
		/// Resets the security descriptor to its default values.
		/// </summary>
		public void ResetSecurityDescriptorAsync()
		{
			_BaseItem.ResetSecurityDescriptorAsync();
		}

		public virtual AsyncOperation GetDeleteOperation()
		{
			return _BaseItem.GetDeleteOperation();
		}

		/// <summary>
		/// Removes the specified item or folder.
		/// </summary>
		public void Delete()
		{
			_BaseItem.Delete();
		}

		public void DeleteAsync()
		{
			_BaseItem.DeleteAsync();
		}

		public event AsyncCompletedEventHandler DeleteCompleted
		{
			add { _BaseItem.DeleteCompleted += value; }
			remove { _BaseItem.DeleteCompleted -= value; }
		}

		// True when the item has been marked as hidden.
		public bool? IsHidden
		{
			// A missing value reads as false through the default passed to GetPropertyValue.
			get { return Properties.GetPropertyValue<bool>(WellknownProperties.Item.IsHidden, false); }
			set
			{
				// Both the item flag and the DAV flag are written, so the two stay in step.
				// Setting null writes null to both.
				Properties.SetPropertyValue(WellknownProperties.Item.IsHidden, value);
				Properties.SetPropertyValue(WellknownProperties.Item.DavIsHidden, value);
			}
		}

		public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted
		{
			add { _BaseItem.ResetSecurityDescriptorCompleted += value; }
			remove { _BaseItem.ResetSecurityDescriptorCompleted -= value; }
		}

		/// <summary>
		/// Sets the security descriptor of the existing item.
		/// </summary>
		/// <param name="security">The security.</param>
		public void SetSecurity(ItemSecurity security)
		{
			BaseItem.SetSecurity(security);
		}

		/// <summary>
		/// Retrieves the content from the item.
		/// </summary>
		/// <param name="outputStream">The output stream to write the content to.</param>
		public void GetContent(Stream outputStream)
		{
			_BaseItem.GetContent(outputStream);
		}


		public void GetContentAsync(Stream outputStream, object userState)
		{
			_BaseItem.GetContentAsync(outputStream, userState);
		}

		/// <summary>
		/// Replace the message body of the item with the content supplied on an input stream.
		/// </summary>
		/// <param name="stream">The new item message body.</param>
		/// <param name="contentType">The mime type of the <paramref name="stream"/>.</param>
		public void SetContent(Stream stream, string contentType)
		{
			_BaseItem.SetContent(stream, contentType);
		}

		/// <summary>
		/// Replace the message body of the item with the content supplied on an input stream.
		/// </summary>
		/// <param name="stream">The new item message body.</param>
		/// <param name="contentType">The mime type of the <paramref name="stream"/>.</param>
		public void SetContentAsync(Stream stream, string contentType)
		{
			_BaseItem.SetContentAsync(stream, contentType);
		}

		public event AsyncCompletedEventHandler GetContentCompleted
		{
			add { _BaseItem.GetContentCompleted += value; }
			remove { _BaseItem.GetContentCompleted -= value; }
		}

		public event AsyncCompletedEventHandler SetContentCompleted
		{
			add { _BaseItem.SetContentCompleted += value; }
			remove { _BaseItem.SetContentCompleted -= value; }
		}

		/// <summary>
		/// Occurs when a copy operation has completed, either successfuly, or unsuccessfully.
		/// </summary>
		public event AsyncCompletedEventHandler CopyCompleted;

		/// <summary>
		/// Occurs when a move operation has completed, either successfuly, or unsuccessfully.
		/// </summary>
		public event AsyncCompletedEventHandler MoveCompleted;

		/// <summary>
		/// Sets the class of the item, sets both the OutlookClass and the ContentClass.
		/// </summary>
		/// <param name="outlookClass">The message class of the item.</param>
		/// <param name="contentClass">The WebDAV content class of the item.</param>
		public void SetContentClass(string outlookClass, string contentClass)
		{
			// Sets both values through their property setters, in this order, on the current
			// BaseItem's properties.
			ItemClass = outlookClass;
			ContentClass = contentClass;
		}

		public PropertyCollection Properties
		{
			get { return BaseItem.Properties; }
		}

		public void Refresh()
		{
			// Runs the whole refresh pipeline, PreRefresh, the nested SimpleItem refresh and
			// PostRefresh, on the calling thread. RefreshCompleted is not raised here, because
			// only RefreshAsync attaches that handler.
			GetRefreshOperation().RunSynchronously();
		}

		public void RefreshAsync()
		{
			AsyncOperation operation = GetRefreshOperation();

			// The handler is attached before Run, so RefreshCompleted is raised even if the
			// operation finishes at once.
			operation.Completed += new AsyncCompletedEventHandler(RefreshAsyncCompleted);

			operation.Run();
		}

		public virtual AsyncOperation GetRefreshOperation()
		{
			// RefreshInternal is an iterator, so PreRefresh doesn't run until the operation starts
			// enumerating it. Creating the operation has no effect on its own.
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
		}

		/// <summary>
		/// Stores the changes made to the properties to the WebDAV item.
		/// </summary>

		public void Save()
		{
			// Synchronous save. SaveCompleted is raised only by SaveAsync, which is the only path
			// that attaches SaveAsyncCompleted.
			GetSaveOperation().RunSynchronously();
		}

		public void SaveAsync()
		{
			AsyncOperation operation = GetSaveOperation();

			operation.Completed += new AsyncCompletedEventHandler(SaveAsyncCompleted);

			operation.Run();
		}

		public virtual AsyncOperation GetSaveOperation()
		{
			// SaveInternal is lazy. PreSave, and its check that BaseItem is set, run only when the
			// returned operation runs.
			return new AsyncOperation("Save", SaveInternal(), OperationTracker);
		}

		private IEnumerable<OperationAction> SaveInternal()
		{
			// Copies edited categories into the property collection before the nested save, so
			// they are part of what gets sent.
			PreSave();

			AsyncOperation nestedOperation = BaseItem.GetSaveOperation();

			// Hands control to the SimpleItem save. PostSave runs when the enumeration resumes
			// after that nested operation.
			yield return new NestedOperation(nestedOperation);

			PostSave();
		}

		protected virtual void PostSave()
		{
		}

		/// <summary>
		/// Gets or sets the subject of the item.
		/// </summary>
		/// <value>The subject of the item.</value>
		public string Subject
		{
			get { return Properties.GetPropertyValue(WellknownProperties.Item.Subject); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.Subject, value); }
		}

		/// <summary>
		/// Gets or sets the item class of the item.
		/// </summary>
		/// <value>The item class of the item.</value>
		public string ItemClass
		{
			get { return Properties.GetPropertyValue(WellknownProperties.Item.MessageClass); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.MessageClass, value); }
		}

		/// <summary>
		/// Gets or sets the content class of the item.
		/// </summary>
		/// <value>The content class of the item.</value>
		public string ContentClass
		{
			get { return Properties.GetPropertyValue(WellknownProperties.Item.ContentClass); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.ContentClass, value); }
		}

		/// <summary>
		/// Gets or sets the item sensitivity.
		/// </summary>
		/// <value>The item sensitivity.</value>
		public Sensitivity? Sensitivity
		{
			// Prefers the value last assigned through this setter over the stored property, so a
			// value set before saving reads back unchanged.
			get { return _Sensitivity ?? Properties.GetPropertyValue<Sensitivity>(WellknownProperties.Item.Sensitivity); }
			set
			{
				// A null assignment is cached as the enum's default value, not as null, so the
				// getter never falls through to the property afterwards.
				_Sensitivity = value.GetValueOrDefault();

				// The private flag is true only for Private. Every other value, including null,
				// writes false.
				Properties.SetPropertyValue(WellknownProperties.Item.PrivateFlag, value.GetValueOrDefault() == Exchange.Sensitivity.Private);

				// Normal, Private and Personal are written to the header as their enum names.
				// Confidential gets its own header text. Any other value leaves the header
				// property unchanged.
				switch (value.GetValueOrDefault())
				{
					case Exchange.Sensitivity.Normal:
					case Exchange.Sensitivity.Private:
					case Exchange.Sensitivity.Personal:
						Properties.SetPropertyValue(WellknownProperties.Item.SensitivityHeader, value.GetValueOrDefault().ToString());
						break;

					case Exchange.Sensitivity.Confidential:
						Properties.SetPropertyValue(WellknownProperties.Item.SensitivityHeader, "Company-Confidential");
						break;
				}
			}
		}

		private Sensitivity? _Sensitivity;

		/// <summary>
		/// Gets or sets the received date of the item.
		/// </summary>
		/// <value>The received date of the item.</value>
		public DateTime? Received
		{
			get { return Properties.GetPropertyValue<DateTime>(WellknownProperties.Item.Received); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.Received, value); }
		}

		/// <summary>
		/// Gets the size of the item.
		/// </summary>
		/// <value>The size of the item.</value>
		public int? Size
		{
			get { return Properties.GetPropertyValue<int>(WellknownProperties.Item.Size); }
		}

		/// <summary>
		/// Gets the categories to which the item belongs.
		/// </summary>
		/// <value>The list of categories the item belongs to.</value>
		public IList<string> Categories
		{
			// Synchronized locks this instance only while the getter returns the list. Calls made
			// on the returned list are not covered by that lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return _Categories; }
		}

		/// <summary>
		/// Gets or sets the importance flag of the item.
		/// </summary>
		/// <value>The importance flag of the item.</value>
		public Importance? Importance
		{
			get
			{
				// The Importance property takes precedence. Priority is read only when Importance
				// is missing.
				Importance? value = Properties.GetPropertyValue<Importance>(WellknownProperties.Item.Importance);
				if (value == null)
				{
					// When there is no importance flag set, we check for a priority field.
					int? priority = Properties.GetPropertyValue<int>(WellknownProperties.Item.Priority, 0);
					// Maps priority to importance by adding one. For example, a stored priority of
					// 0 yields the importance value 1.
					value = priority == null ? null : (Importance?)(priority + 1);
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					// Use the priority field to store the importance.
					// The priority is the importance value minus one.
					Properties.SetPropertyValue(WellknownProperties.Item.Priority, (int)value.GetValueOrDefault() - 1);
					Properties.SetPropertyValue(WellknownProperties.Item.Importance, value);
				}
				else
				{
					// Clearing importance nulls both fields, so the getter's priority fallback
					// also finds nothing.
					Properties.SetPropertyValue(WellknownProperties.Item.Priority, (int?)null);
					Properties.SetPropertyValue(WellknownProperties.Item.Importance, (Importance?)null);
				}
			}
		}

		/// <summary>
		/// Gets or sets the identifier of the message to which this item is a reply.
		/// </summary>
		/// <value>The in-reply-to-identifier.</value>
		public string InReplyTo
		{
			get { return Properties.GetPropertyValue<string>(WellknownProperties.Item.InReplyTo); }
			set { Properties.SetPropertyValue<string>(WellknownProperties.Item.InReplyTo, value); }
		}

		/// <summary>
		/// Gets or sets whether the item was sent by the logged on user.
		/// </summary>
		/// <value>The from-me flag of the item.</value>
		public bool? IsFromMe
		{
			// Tests bit 32 of the MessageFlags value. The setter changes only that bit through
			// PropertyHelper and treats null as false.
			get { return PropertyHelper.CheckFlagValue(Properties.GetPropertyValue<int>(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsFromMe); }
			set { PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsFromMe, value.GetValueOrDefault(), Properties); }
		}

		/// <summary>
		/// Gets or sets whether the item is a resend.
		/// </summary>
		/// <value>The resend flag of the item.</value>
		public bool? IsResend
		{
			// Same pattern as IsFromMe, using bit 128 of MessageFlags.
			get { return PropertyHelper.CheckFlagValue(Properties.GetPropertyValue<int>(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsResend); }
			set { PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsResend, value.GetValueOrDefault(), Properties); }
		}

		/// <summary>
		/// Gets or sets whether the item has been sent.
		/// </summary>
		/// <value>The sent boolean of the item.</value>
		public bool? IsSubmitted
		{
			// Same pattern, using bit 4 of MessageFlags.
			get { return PropertyHelper.CheckFlagValue(Properties.GetPropertyValue<int>(WellknownProperties.Item.MessageFlags), (int)MessageFlags.HasBeenSubmitted); }
			set { PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.HasBeenSubmitted, value.GetValueOrDefault(), Properties); }
		}

		/// <summary>
		/// Gets or sets whether the item is a draft.
		/// </summary>
		/// <value>The draft boolean of the item.</value>
		public bool? IsDraft
		{
			// Same pattern, using bit 8 of MessageFlags.
			get { return PropertyHelper.CheckFlagValue(Properties.GetPropertyValue<int>(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsDraft); }
			set { PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsDraft, value.GetValueOrDefault(), Properties); }
		}

		/// <summary>
		/// Gets or sets whether the item has not been modified since last time opened.
		/// </summary>
		/// <value>The unmodified flag of the item.</value>
		public bool? IsUnmodified
		{
			// Same pattern, using bit 2 of MessageFlags.
			get { return PropertyHelper.CheckFlagValue(Properties.GetPropertyValue<int>(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsUnmodified); }
			set { PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsUnmodified, value.GetValueOrDefault(), Properties); }
		}

		/// <summary>
		/// Gets the message headers of the item.
		/// </summary>
		/// <value>The message headers.</value>
		public string MessageHeaders
		{
			get { return Properties.GetPropertyValue<string>(WellknownProperties.Item.MessageHeaders); }
		}

		/// <summary>
		/// Gets or sets the date and time a message was sent
		/// </summary>
		/// <value>The sent date.</value>
		public DateTime? Sent
		{
			get { return Properties.GetPropertyValue<DateTime>(WellknownProperties.Item.SentDate); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.SentDate, value); }
		}

		/// <summary>
		/// Gets the date and time the message was creates
		/// </summary>
		/// <value>The creation date.</value>
		public DateTime? Created
		{
			get { return Properties.GetPropertyValue<DateTime>(WellknownProperties.Item.CreationDate); }
		}


		/// <summary>
		/// Gets or sets the time when a reminder is due.
		/// </summary>
		/// <value>The reminder due by date.</value>
		public DateTime? ReminderDueBy
		{
			get { return Properties.GetPropertyValue<DateTime>(WellknownProperties.Item.ReminderDueBy); }
			set
			{
				Properties.SetPropertyValue(WellknownProperties.Item.ReminderDueBy, value);
				// The reminder flag follows whether a due time was given. Assigning null here
				// clears ReminderIsSet even if minutes-before-start is still set.
				ReminderIsSet = value.HasValue;
			}
		}

		/// <summary>
		/// Gets or sets whether a reminder has been set for this item.
		/// </summary>
		/// <value>The reminder is set.</value>
		public bool? ReminderIsSet
		{
			get { return Properties.GetPropertyValue<bool>(WellknownProperties.Item.ReminderIsSet); }
			// Private, so the flag changes only through ReminderDueBy and
			// ReminderMinutesBeforeStart.
			private set { Properties.SetPropertyValue(WellknownProperties.Item.ReminderIsSet, value); }
		}

		/// <summary>
		/// Gets or sets the minutes before the start of an event that the alarm is be set.
		/// </summary>
		/// <value>Reminder minutes before start.</value>
		public int? ReminderMinutesBeforeStart
		{
			get { return Properties.GetPropertyValue<int>(WellknownProperties.Item.ReminderMinutesBeforeStart); }
			set
			{
				Properties.SetPropertyValue(WellknownProperties.Item.ReminderMinutesBeforeStart, value);
				// As with ReminderDueBy, the last of the two reminder setters to run decides the
				// flag.
				ReminderIsSet = value.HasValue;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this item has attachments.
		/// </summary>
		/// <value><c>true</c> if this item has attachments; otherwise, <c>false</c>.</value>
		public bool? HasAttachments
		{
			get { return Properties.GetPropertyValue<bool>(WellknownProperties.Item.HasAttachments); }
		}


		/// <summary>
		/// Gets or sets the the verb executed on this item.
		/// </summary>
		/// <value>The last verb executed.</value>
		public LastVerbExcecuted? LastVerbExecuted
		{
			get
			{
				return Properties.GetPropertyValue<LastVerbExcecuted>(WellknownProperties.Item.LastVerbExecuted);
			}
			set
			{
				Properties.SetPropertyValue(WellknownProperties.Item.LastVerbExecuted, value);
			}
		}

		/// <summary>
		/// Gets or sets the last verb execution time.
		/// </summary>
		/// <value>The last verb execution.</value>
		public DateTime? LastVerbExecutionTime
		{
			get { return Properties.GetPropertyValue<DateTime>(WellknownProperties.Item.LastVerbExecutedOn); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.LastVerbExecutedOn, value); }
		}

		/// <summary>
		/// Gets or sets the icon index used by Outlook.
		/// </summary>
		/// <value>The index of the icon.</value>
		public IconIndex? IconIndex
		{
			get { return Properties.GetPropertyValue<IconIndex>(WellknownProperties.Item.IconIndex); }
			set { Properties.SetPropertyValue(WellknownProperties.Item.IconIndex, value); }
		}

		#endregion

		#region Interface implementations

		AsyncOperation IItem.GetSaveOperation()
		{
			return GetSaveOperation();
		}

		void IItem.Copy(IFolder destinationFolder, OverwriteOption option)
		{
			// The interface overloads accept any IFolder, but GetFolderFromIFolder throws unless
			// it is a WebDAV Folder.
			Copy(GetFolderFromIFolder(destinationFolder), option);
		}

		AsyncOperation IItem.GetGetContentOperation(Stream outputStream, object userState)
		{
			return GetGetContentOperation(outputStream, userState);
		}

		AsyncOperation IItem.GetSetContentOperation(Stream stream, string contentType)
		{
			return GetSetContentOperation(stream, contentType);
		}

		AsyncOperation IItem.GetRenameOperation(string newName)
		{
			return GetRenameOperation(newName);
		}

		IAttachmentCollection IItem.Attachments
		{
			get { return Attachments; }
		}


		void IItem.CopyAsync(IFolder destinationFolder, OverwriteOption option)
		{
			CopyAsync(GetFolderFromIFolder(destinationFolder), option);
		}

		void IItem.Move(IFolder destinationFolder, string newName, OverwriteOption option)
		{
			Move(GetFolderFromIFolder(destinationFolder), newName, option);
		}

		void IItem.Move(IFolder destinationFolder, OverwriteOption option)
		{
			Move(GetFolderFromIFolder(destinationFolder), option);
		}

		void IItem.MoveAsync(IFolder destinationFolder, string newName, OverwriteOption option)
		{
			MoveAsync(GetFolderFromIFolder(destinationFolder), newName, option);
		}

		void IItem.MoveAsync(IFolder destinationFolder, OverwriteOption option)
		{
			MoveAsync(GetFolderFromIFolder(destinationFolder), option);
		}

		AsyncOperation IItem.GetCopyOperation(IFolder destinationFolder, string newName, OverwriteOption option)
		{
			return GetCopyOperation(GetFolderFromIFolder(destinationFolder), newName, option);
		}

		AsyncOperation IItem.GetCopyOperation(IFolder destinationFolder, OverwriteOption option)
		{
			return GetCopyOperation(GetFolderFromIFolder(destinationFolder), option);
		}

		AsyncOperation IItem.GetMoveOperation(IFolder destinationFolder, string newName, OverwriteOption option)
		{
			return GetMoveOperation(GetFolderFromIFolder(destinationFolder), newName, option);
		}

		AsyncOperation IItem.GetMoveOperation(IFolder destinationFolder, OverwriteOption option)
		{
			return GetMoveOperation(GetFolderFromIFolder(destinationFolder), option);
		}

		#endregion

		#region Protected methods and properties

		protected virtual void PostRefresh()
		{
			// Rebuilds the category list from the freshly loaded multi-valued property, replacing
			// any unsaved edits.
			_Categories.Clear();
			_Categories.AddRange(Properties.GetMultiValuedPropertyValue<string>(WellknownProperties.Item.Categories) ?? new string[0]);
			// Clears the change flag so loaded categories are not treated as edits, and the next
			// PreSave skips writing them.
			_Categories.ResetChanged();
		}
		#endregion

		#region Copy & Move Implementation

		/// <summary>
		/// Copies this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void Copy(Folder destinationFolder, string newName, OverwriteOption option)
		{
			GetCopyOperation(destinationFolder, newName, option).RunSynchronously();
		}

		public void Copy(Folder destinationFolder, OverwriteOption option)
		{
			// A null name makes CopyInternal reuse the item's current name at the destination.
			Copy(destinationFolder, null, option);
		}

		public AsyncOperation GetCopyOperation(Folder destinationFolder, string newName, OverwriteOption option)
		{
			return new AsyncOperation("Copy", CopyInternal(destinationFolder, newName, option), _OperationTracker);
		}

		public AsyncOperation GetCopyOperation(Folder destinationFolder, OverwriteOption option)
		{
			// Runs the same CopyInternal steps as the named overload, but builds the operation
			// with the one-argument AsyncOperation constructor, so no name or tracker is passed.
			return new AsyncOperation(CopyInternal(destinationFolder, null, option));
		}

		private IEnumerable<OperationAction> CopyInternal(Folder destinationFolder, string newName, OverwriteOption option)
		{
			// This check sits inside an iterator, so a null folder throws only when the operation
			// runs, not when the operation is created.
			if (destinationFolder == null)
			{
				throw new ArgumentNullException("destinationFolder");
			}

			UriBuilder destinationBuilder = new UriBuilder(destinationFolder.Address);
			if (!string.IsNullOrEmpty(newName))
			{
				// The new name is Unicode-normalized (form C by default), then passed through
				// XmlConvert.EncodeName, and is appended as the last path segment under the
				// folder.
				destinationBuilder.Path = destinationBuilder.Path + "/" + XmlConvert.EncodeName(newName.Normalize());
			}
			else
			{
				// Without a new name, the item keeps its existing name under the destination
				// folder's path.
				destinationBuilder.Path = destinationBuilder.Path + "/" + BaseItem.Name;
				newName = BaseItem.Name;
			}

			// Copies with Depth.Shallow and the caller's overwrite option to the full target URL
			// built above.
			AsyncOperation nestedOperation = BaseItem.GetCopyOperation(destinationBuilder.ToString(), option, Depth.Shallow);

			yield return new NestedOperation(nestedOperation);
		}

		/// <summary>
		/// Called when the copy operation has successfully completed.
		/// </summary>
		protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e)
		{
			if (CopyCompleted != null)
			{
				CopyCompleted(this, e);
			}
		}

		/// <summary>
		/// Copies this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void CopyAsync(Folder destinationFolder, string newName, OverwriteOption option)
		{
			AsyncOperation operation = GetCopyOperation(destinationFolder, newName, option);

			// CopyCompleted is raised only on this asynchronous path, through
			// CopyInternalCompleted. The synchronous Copy does not raise it.
			operation.Completed += new AsyncCompletedEventHandler(CopyInternalCompleted);

			operation.Run();
		}

		/// <summary>
		/// Copies this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void CopyAsync(Folder destinationFolder, OverwriteOption option)
		{
			CopyAsync(destinationFolder, null, option);
		}

		private void CopyInternalCompleted(object sender, AsyncCompletedEventArgs e)
		{
			OnCopyCompleted(e);
		}


		/// <summary>
		/// Moves this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void Move(Folder destinationFolder, string newName, OverwriteOption option)
		{
			GetMoveOperation(destinationFolder, newName, option).RunSynchronously();
		}

		/// <summary>
		/// Moves this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void Move(Folder destinationFolder, OverwriteOption option)
		{
			Move(destinationFolder, null, option);
		}

		public AsyncOperation GetMoveOperation(Folder destinationFolder, string newName, OverwriteOption option)
		{
			return new AsyncOperation("Move", MoveInternal(destinationFolder, newName, option), OperationTracker);
		}

		public AsyncOperation GetMoveOperation(Folder destinationFolder, OverwriteOption option)
		{
			// Like the copy counterpart, this overload builds the operation without a name or
			// tracker.
			return new AsyncOperation(MoveInternal(destinationFolder, null, option));
		}

		/// <summary>
		/// Builds the target URL the same way as CopyInternal. The null check is likewise deferred
		/// until the operation runs.
		/// </summary>
		private IEnumerable<OperationAction> MoveInternal(Folder destinationFolder, string newName, OverwriteOption option)
		{
			if (destinationFolder == null)
			{
				throw new ArgumentNullException("destinationFolder");
			}

			UriBuilder destinationBuilder = new UriBuilder(destinationFolder.Address);
			if (!string.IsNullOrEmpty(newName))
			{
				destinationBuilder.Path = destinationBuilder.Path + "/" + XmlConvert.EncodeName(newName.Normalize());
			}
			else
			{
				destinationBuilder.Path = destinationBuilder.Path + "/" + BaseItem.Name;
				newName = BaseItem.Name;
			}

			// The move itself is done by the SimpleItem, using the target URL and overwrite
			// option.
			AsyncOperation nestedOperation = BaseItem.GetMoveOperation(destinationBuilder.ToString(), option);

			yield return new NestedOperation(nestedOperation);
		}


		/// <summary>
		/// Called when the move operation has successfully completed.
		/// </summary>
		protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e)
		{
			if (MoveCompleted != null)
			{
				MoveCompleted(this, e);
			}
		}

		/// <summary>
		/// Moves this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void MoveAsync(Folder destinationFolder, string newName, OverwriteOption option)
		{
			AsyncOperation operation = GetMoveOperation(destinationFolder, newName, option);

			// MoveCompleted is raised only on this asynchronous path.
			operation.Completed += new AsyncCompletedEventHandler(MoveInternalCompleted);

			operation.Run();
		}

		/// <summary>
		/// Moves this item to the destinationFolder.
		/// </summary>
		/// <param name="destinationFolder">The destination folder.</param>
		public void MoveAsync(Folder destinationFolder, OverwriteOption option)
		{
			MoveAsync(destinationFolder, null, option);
		}

		private void MoveInternalCompleted(object sender, AsyncCompletedEventArgs e)
		{
			OnMoveCompleted(e);
		}

		public AsyncOperation GetGetContentOperation(Stream outputStream, object userState)
		{
			return _BaseItem.GetGetContentOperation(outputStream, userState);
		}

		public AsyncOperation GetSetContentOperation(Stream stream, string contentType)
		{
			return _BaseItem.GetSetContentOperation(stream, contentType);
		}

		public AsyncOperation GetRenameOperation(string newName)
		{
			return _BaseItem.GetRenameOperation(newName);
		}
		#endregion

		#region BaseItem Management

		protected internal SimpleItem BaseItem
		{
			[DebuggerStepThrough]
			get { return _BaseItem; }
			[DebuggerStepThrough]
			set
			{
				// No changes, no need to update
				if (_BaseItem == value)
				{
					return;
				}

				_BaseItem = value;

				// Assigning null stores null and skips initialization. Property access then fails
				// until a new item is assigned.
				if (_BaseItem != null)
				{
					InitializeBaseItem();
				}
			}
		}

		protected virtual void InitializeBaseItem()
		{
			// If the item class or the content class is not known, derive both from the
			// schema attribute of the item type.
			if (string.IsNullOrEmpty(ItemClass) || string.IsNullOrEmpty(ContentClass))
			{
				ResetContentClass();
			}
		}

		public void ResetContentClass()
		{
			// Find the SchemaAttibute which defines the relevant information
			SchemaAttribute[] attributes = SchemaAttribute.GetAttributes(GetType(), false);

			// Requires the runtime type to carry a Schema attribute. With none, indexing the empty
			// array throws IndexOutOfRangeException.
			string itemClass = attributes[0].OutlookMessageClass;
			string contentClass = attributes[0].WebDavContentClass;

			SetContentClass(itemClass, contentClass);
		}

		protected virtual void PreRefresh()
		{
			// Make sure all fields are loaded
			foreach (IPropertyDefinition requiredField in _RequiredFields)
			{
				// Adds each required field only once, so repeated refreshes don't grow
				// PropertiesToLoad.
				if (!BaseItem.PropertiesToLoad.Contains(requiredField))
				{
					BaseItem.PropertiesToLoad.Add(requiredField);
				}
			}
		}

		protected virtual void PreSave()
		{
			// Runs when a save operation starts, so a missing SimpleItem surfaces as an exception
			// from that operation.
			if (BaseItem == null)
			{
				throw new InvalidOperationException("There is no exchange item associated with this instance");
			}

			if (_Categories != null)
			{
				// Unchanged categories are not written, so a save doesn't overwrite values already
				// stored on the server.
				if (_Categories.HasChanged)
				{
					MultiValuedProperty<string> property;
					// Reuses the existing multi-valued property when there is one. Otherwise it
					// creates a property with the Categories definition.
					if (!BaseItem.Properties.TryGetMultiValuedProperty(WellknownProperties.Item.Categories, out property))
					{
						property = new MultiValuedProperty<string>(WellknownProperties.Item.Categories);
					}

					// The values are cleared and refilled, so the property ends up holding exactly
					// the current list, in order.
					property.Values.Clear();
					foreach (string category in _Categories)
					{
						property.Values.Add(category);
					}

					BaseItem.Properties.Add(property);
				}
				// The flag is reset before the nested save runs, whether or not anything was
				// written.
				_Categories.ResetChanged();
			}
		}

		private IEnumerable<OperationAction> RefreshInternal()
		{
			// Required fields are merged in before the nested refresh is created, so that refresh
			// loads them.
			PreRefresh();

			AsyncOperation nestedOperation = BaseItem.GetRefreshOperation();

			yield return new NestedOperation(nestedOperation);

			// Runs after the nested refresh resumes, so categories are rebuilt from the newly
			// loaded properties.
			PostRefresh();
		}

		private void RefreshAsyncCompleted(object sender, AsyncCompletedEventArgs e)
		{
			OnRefreshCompleted(e);
		}

		/// <summary>
		/// Called when the refresh operation has successfully completed.
		/// </summary>
		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			// Raised for both success and failure. The caller inspects the event arguments to tell
			// which.
			if (RefreshCompleted != null)
			{
				RefreshCompleted(this, e);
			}
		}

		private void SaveAsyncCompleted(object sender, AsyncCompletedEventArgs e)
		{
			OnSaveCompleted(e);
		}

		/// <summary>
		/// Called when the save operation has successfully completed.
		/// </summary>
		protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e)
		{
			if (SaveCompleted != null)
			{
				SaveCompleted(this, e);
			}
		}
		#endregion

		#region Field management

		protected void AddRequiredFields(IEnumerable<IPropertyDefinition> fields)
		{
			// Appends the definitions as given.
			_RequiredFields.AddRange(fields);
		}

		protected void AddRequiredFields(Type schemaClass)
		{
			// SchemaHelper.ExtractFieldValues reads the definitions from the given schema class.
			_RequiredFields.AddRange(SchemaHelper.ExtractFieldValues(schemaClass));
		}

		protected void AddRequiredFields()
		{
			// Uses the schema of the runtime type, so subclasses pick up their own fields through
			// the same call.
			AddRequiredFields(GetSchemaProperties());
		}
		#endregion


		private IEnumerable<IPropertyDefinition> GetSchemaProperties()
		{
			return SchemaHelper.GetSchema(GetType());
		}

		/// <summary>
		/// Loads the specified address from the properties of the item.
		/// </summary>
		/// <param name="address">The field into which to put the loaded value.</param>
		/// <param name="propertyDefinition">The property definition for the address</param>
		internal void LoadAddress(out EmailAddress address, PropertyDefinition<string> propertyDefinition)
		{
			// Keeps only the first parsed address. An empty or missing property gives null.
			List<EmailAddress> addressList = ParseAddresses(Properties.GetPropertyValue(propertyDefinition));
			address = addressList.Count > 0 ? addressList[0] : null;
		}

		protected static List<EmailAddress> ParseAddresses(string addresses)
		{
			List<EmailAddress> list = new List<EmailAddress>();

			// Null or empty input returns an empty list without running the regex.
			if (string.IsNullOrEmpty(addresses))
			{
				return list;
			}

			// Each regex match becomes one entry. Text between matches, such as the commas, is
			// ignored.
			foreach (Match match in _EmailAddressParser.Matches(addresses))
			{
				// A match without a quoted name gets an empty name, not null.
				string name = match.Groups["name"].Success ? match.Groups["name"].Value : "";
				string address = match.Groups["address"].Success ? match.Groups["address"].Value : "";

				if (address != null)
				{
					list.Add(new EmailAddress(name, address));
				}
			}

			return list;
		}

		/// <summary>
		/// Loads the specified recipients from the properties of the item.
		/// </summary>
		/// <param name="recipients">The field into which to put the loaded value.</param>
		/// <param name="propertyDefinition">The property definition for the recipient addresses.</param>
		internal void LoadAddressList(out ChangeNotifyCollection<EmailAddress> recipients, PropertyDefinition<string> propertyDefinition)
		{
			recipients = new ChangeNotifyCollection<EmailAddress>();

			// Parses the stored property into a new list, then clears its change flag so loading
			// doesn't count as an edit.
			recipients.AddRange(ParseAddresses(Properties.GetPropertyValue(propertyDefinition)));
			recipients.ResetChanged();
		}

		/// <summary>
		/// Assigns the recipents to the properties of the item, so the item can be saved.
		/// </summary>
		/// <param name="list">The list of recipients to assign to the item properties.</param>
		/// <param name="propertyDefinition">The property definition for the recipient addresses.</param>
		internal void CommitAddressList<T>(ChangeNotifyCollection<T> list, PropertyDefinition<string> propertyDefinition)
			where T : EmailAddress
		{
			// Lists that were not modified after LoadAddressList are left alone, so the stored
			// property is not rewritten.
			if (!list.HasChanged)
			{
				return;
			}

			StringBuilder recipientList = new StringBuilder();
			foreach (T email in list)
			{
				// Each entry is appended through its string form, followed by ", ".
				recipientList.Append(email);
				recipientList.Append(", ");
			}

			// Drops the separator after the last entry. For example, three entries produce "a, b,
			// c, " and end as "a, b, c".
			if (recipientList.Length > 2)
			{
				// Remove last delimiting comma and space.
				recipientList.Remove(recipientList.Length - 2, 2);
			}

			// An edited but empty list writes an empty string.
			Properties.SetPropertyValue(propertyDefinition, recipientList.ToString());
		}

		private static Folder GetFolderFromIFolder(IFolder destinationFolder)
		{
			Folder result = destinationFolder as Folder;
			// A null argument also fails this test, so it throws InvalidOperationException rather
			// than ArgumentNullException.
			if (!(destinationFolder is Folder))
			{
				throw new InvalidOperationException(Resources.InvalidOperationExceptionDestinationFolderMustWebDavFolder);
			}
			return result;
		}

		/// <summary>
		/// Registers a item-type by the value of the MessageClass property.
		/// </summary>
		/// <param name="outlookMessageClass">The item-type to identify.</param>
		/// <param name="openExistingItem">A method to open an existing item by HRef.</param>
		/// <param name="createExisintItem">A method to create an existing item from a SimpleItem.</param>
		/// <param name="createNewItem">A method to create a new item for this target type.</param>
		public static void RegisterMessageClass<ItemType>(string outlookMessageClass, OpenExistingItemStrategy openExistingItem, CreateExistingItemStrategy createExisintItem, CreateNewItemStrategy createNewItem)
			where ItemType : Item
		{
			// Wraps the class string in an equality test on MessageClass and registers that
			// expression.
			RegisterMessageClass<ItemType>(
				Expression.Equals(WellknownProperties.Item.MessageClass, outlookMessageClass),
				openExistingItem,
				createExisintItem,
				createNewItem
				);
		}

		/// <summary>
		/// Registers a item-type by the value of the MessageClass property, using the schema property attribute to identify the item-type.
		/// </summary>
		/// <param name="openExistingItem">A method to open an existing item by HRef.</param>
		/// <param name="createExisintItem">A method to create an existing item from a SimpleItem.</param>
		/// <param name="createNewItem">A method to create a new item for this target type.</param>
		public static void RegisterMessageClass<ItemType>(OpenExistingItemStrategy openExistingItem, CreateExistingItemStrategy createExisintItem, CreateNewItemStrategy createNewItem)
			where ItemType : Item
		{
			// Registration fails early with SchemaAttributeNotDefinedException when the type has
			// no Schema attribute.
			SchemaAttribute[] attributes = SchemaAttribute.GetAttributes(typeof(ItemType), false);
			if (attributes.Length == 0)
			{
				throw new SchemaAttributeNotDefinedException("The specified ItemType has no SchemaAttribute attached to it.");
			}

			RegisterMessageClass<ItemType>(
				Expression.Equals(WellknownProperties.Item.MessageClass, attributes[0].OutlookMessageClass),
				openExistingItem,
				createExisintItem,
				createNewItem
				);
		}

		/// <summary>
		/// Registers a item-type with an expression to determine the type for constructing.
		/// </summary>
		/// <remarks>Whether constructing a new item, or when using Create() to defining the type of item to return,
		/// the CreationStrategies for an ItemType specified will determine how the item is created.
		/// </remarks>
		/// <param name="expression">The expression to use for checking against properties of a WebDAV item.</param>
		/// <param name="openExistingItem">A method to open an existing item by HRef.</param>
		/// <param name="createExisintItem">A method to create an existing item from a SimpleItem.</param>
		/// <param name="createNewItem">A method to create a new item for this target type.</param>
		public static void RegisterMessageClass<ItemType>(Expression expression, OpenExistingItemStrategy openExistingItem, CreateExistingItemStrategy createExisintItem, CreateNewItemStrategy createNewItem)
			where ItemType : Item
		{
			// The three factory delegates are bundled into one strategy. The same instance goes
			// into both maps.
			ItemCreationStrategies creationStrategy = new ItemCreationStrategies(openExistingItem, createExisintItem, createNewItem);

			// Dictionary.Add throws when an equal key is already present, so registering the same
			// expression twice fails.
			_MessageClassToItemTypeMapping.Add(expression, creationStrategy);

			// Only the first registration for a type is kept for new-item creation. Later ones
			// affect only the expression lookup.
			if (!_ItemTypeMapping.ContainsKey(typeof(ItemType)))
			{
				_ItemTypeMapping.Add(typeof(ItemType), creationStrategy);
			}

			// Records every property the expression compares, so CoreProperties lists what Create
			// needs to evaluate the registrations.
			UpdateCorePropertySet(expression);
		}

		private static void UpdateCorePropertySet(Expression expression)
		{
			// If the expression we registered was a group of expressions, we need to recurse this method to get them all defined.
			if (expression is OperatorExpression operatorExpression)
			{
				// Operator expressions are walked recursively, so the property definitions of
				// every nested comparison are collected.
				foreach (Expression exp in operatorExpression.Expressions)
				{
					UpdateCorePropertySet(exp);
				}
			}
			else
			{
				if (expression is ICompareExpression compareExpression)
				{
					// Only comparison leaves contribute definitions. Other expression kinds add
					// nothing.
					_CoreProperties.Add(compareExpression.PropertyDefinition);
				}
			}
		}

		/// <summary>
		/// Constructs a new item instance with the specified WebDAV item.
		/// </summary>
		/// <returns>An item instance.</returns>
		public static Item Create(SimpleItem item)
		{
			string messageClass;
			ItemCreationStrategies found = null;
			PropertyCollection properties;

			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Take the message class of the item and try to locate a matching
			// class by shortening it part by part.
			messageClass = item.OutlookMessageClass ?? string.Empty;
			properties = item.Properties;

			// Tests every registration against the item's loaded properties. When none matches,
			// the class string loses its last dot-separated part and the registrations are tested
			// again with it as the message class. For example, "IPM.Note.X" becomes "IPM.Note",
			// then "IPM", and the loop stops at the break because no dot is left.
			do
			{
				foreach (KeyValuePair<Expression, ItemCreationStrategies> kvp in _MessageClassToItemTypeMapping)
				{
					// The first expression in enumeration order that evaluates to true decides the
					// strategy.
					if (kvp.Key.Evaluate(properties))
					{
						found = kvp.Value;
						break;
					}
				}

				if (found == null)
				{
					// Shorten the item-type by one package and try again.
					int lastPackagePart = messageClass.LastIndexOf('.');
					if (lastPackagePart == -1)
					{
						break;
					}

					messageClass = messageClass.Substring(0, lastPackagePart);
					properties = new PropertyCollection();
					properties.AddRange(item.Properties);
					properties.Add(new Property<string>(WellknownProperties.Item.MessageClass, messageClass));
				}

			} while (found == null && !string.IsNullOrEmpty(messageClass));

			// With no match, the default strategy wraps the item as a plain Item.
			found = found ?? _DefaultStrategy;

			// The strategy wraps the existing SimpleItem without loading it again.
			Item result = found.CreateExistingItem(item);
			// Fills the category list from the properties the SimpleItem has already loaded, as a
			// refresh would.
			result.PostRefresh();

			return result;
		}

		internal static Item Create(Folder parentFolder, Type itemType)
		{
			if (parentFolder == null)
			{
				throw new ArgumentNullException("parentFolder");
			}

			if (itemType == null)
			{
				throw new ArgumentNullException("itemType");
			}

			// Only an exact type lookup is done. A subclass that was never registered falls
			// through to the exception below.
			if (_ItemTypeMapping.ContainsKey(itemType))
			{
				return _ItemTypeMapping[itemType].CreateNewItem(parentFolder);
			}

			throw new NotSupportedException(string.Format(Resources.NotSupportedException_InvalidTargetType, itemType.FullName));
		}

		/// <summary>
		/// Creates an item in the parent folder.
		/// </summary>
		/// <typeparam name="ItemType">The type of item create.</typeparam>
		/// <param name="parentFolder">The parent folder.</param>
		/// <returns>A new item.</returns>
		public static ItemType Create<ItemType>(Folder parentFolder)
			where ItemType : Item
		{
			// The cast succeeds because the strategy registered for ItemType builds that type.
			return (ItemType)Create(parentFolder, typeof(ItemType));
		}

		#region Nested type: IItem implementation
		AsyncOperation IItem.GetDeleteOperation()
		{
			return GetDeleteOperation();
		}
		#endregion

		/// <summary>
		/// The fallback used by Create(SimpleItem), built with the same three factories as the Item
		/// registration.
		/// </summary>
		private static readonly ItemCreationStrategies _DefaultStrategy = new ItemCreationStrategies((uri, connection) => new Item(uri, connection),
						(existingItem) => new Item(existingItem),
						(parentFolder) => new Item(parentFolder)
						);
	}
}
