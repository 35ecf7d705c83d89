/*
 * Wraps one Exchange item and keeps its state in two places: a lazily created EWS ItemType
 * "property bag" behind the first-class properties, and a PropertyCollection for extended
 * properties. Each setter writes the bag and records the change in a modification list. Refresh,
 * Save, Delete, Copy, Move, GetContent and SetContent each build an AsyncOperation on one shared
 * tracker from an iterator that yields while the web call runs. Save chooses CreateItem when the
 * item has no Id, and otherwise UpdateItem built from the recorded modifications and the changed
 * extended properties. Two static tables map EWS item types and wrapper classes to factories for
 * loaded and new items, and virtual Pre/Post hooks let subclasses join the refresh and save flows.
 */
namespace SolbeNex.Exchange.ExchangeWebServices {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Text;

  using SolbeNex.Data;
  using SolbeNex.Exchange.EntityInterfaces;
  using SolbeNex.Exchange.Extensibility;
  using SolbeNex.Exchange.Properties;
  using SolbeNex.Threading;

  using AsyncOperation = SolbeNex.Threading.AsyncOperation;
  using EWS = Microsoft.Exchange.WebServices;

  [Schema(typeof(WellknownProperties.Item))]
  public class Item: IItem {
    #region Private Fields

    /// <summary>
    /// Holds extended-property values. ParseExtendenProperties clears and refills it whenever a bag
    /// is installed, and entries whose HasChanged is set are turned into extended-property updates
    /// at save time.
    /// </summary>
    private readonly PropertyCollection _Properties = new PropertyCollection();
    /// <summary>
    /// Mirrors ItemProperties.Categories. PostRefresh copies the server array in and clears the
    /// change flag. PreSave writes the list back to the bag, and records a modification, only when
    /// HasChanged is set.
    /// </summary>
    private readonly ChangeNotifyCollection<string> _Categories = new ChangeNotifyCollection<string>();
    /// <summary>
    /// Gets one entry per changed first-class property through Set. SaveInternal turns the entries
    /// into update descriptions. It is reset after a successful create, update or delete, and at
    /// the start of SetContentInternal, so only the MIME content is sent then.
    /// </summary>
    private readonly PropertyModificationCollection _Modifications = new PropertyModificationCollection();
    /// <summary>
    /// Handed to every AsyncOperation this class builds in its Get...Operation methods and in
    /// RefreshInternal's nested identification refresh.
    /// </summary>
    private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
    /// <summary>
    /// When true, PreSave marks an item that has no Id yet as unmodified just before CreateItem is
    /// sent.
    /// </summary>
    private Boolean _EnableSaveChecksAndDefaultValues = true;

    #endregion Private Fields

    #region Constructors

    /// <summary>
    /// Builds a new, unsaved item. With no Id, GetSaveOperation picks CreateInternal, and Refresh,
    /// Delete, Copy, Move and GetContent throw until a save has stored the server Id. The
    /// connection is taken from the parent folder.
    /// </summary>
    public Item(Folder parentFolder) {
      if (parentFolder == null) {
        throw new ArgumentNullException("parentFolder");
      }
      this._ParentFolder = parentFolder;
      this._Connection = parentFolder.Connection;
      this._Attachments = new AttachmentCollection(this);
    }

    /// <summary>
    /// Wraps the string in an ItemIdType that has no change key. SaveInternal handles that case by
    /// running an id-only refresh first to get the current change key.
    /// </summary>
    public Item(String id, Connection connection)
      : this(new EWS.ItemIdType(id), connection) {
      this._Attachments = new AttachmentCollection(this);
    }

    /// <summary>
    /// Used for items that already exist on the server. Only the connection is checked for null;
    /// ParentFolder stays null until PostRefresh builds one from the bag's ParentFolderId.
    /// </summary>
    internal protected Item(EWS.ItemIdType id, Connection connection) {
      if (connection == null) {
        throw new ArgumentNullException("connection");
      }
      this._Id = id;
      this._Connection = connection;
      this._Attachments = new AttachmentCollection(this);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gives subclasses the same tracker, so their own operations are tracked together with this
    /// class's operations.
    /// </summary>
    protected AsyncOperationTracker OperationTracker {
      get {
        return this._OperationTracker;
      }
    }

    public Connection Connection {
      get {
        return this._Connection;
      }
    }

    internal protected EWS.ItemIdType Id {
      get {
        return this._Id;
      }
    }

    /// <summary>
    /// Exposes the Id to interface callers as a string made by IdSerializer, while the typed EWS Id
    /// stays internal.
    /// </summary>
    String IItem.Id {
      get {
        return IdSerializer.ConvertToString(this.Id);
      }
    }

    /// <summary>
    /// Subclasses record their own first-class property changes here, so SaveInternal sends them
    /// with the base class's changes.
    /// </summary>
    protected PropertyModificationCollection Modifications {
      get {
        return this._Modifications;
      }
    }

    #endregion Properties

    #region Static Members

    /// <summary>
    /// Keyed by the runtime EWS type of an item returned by the server. Lookup is by exact type, so
    /// an EWS type without its own entry falls back to a plain Item in CreateItemForEWSItem.
    /// </summary>
    private static readonly Dictionary<Type, ExistingItemCreationStrategy> _RegisteredEWSItemTypeMapping = new Dictionary<Type, ExistingItemCreationStrategy>();
    /// <summary>
    /// Keyed by wrapper class and used by CreateItem to build new, unsaved items inside a parent
    /// folder.
    /// </summary>
    private static readonly Dictionary<Type, NewItemCreationStrategy> _RegisteredsItemTypes = new Dictionary<Type, NewItemCreationStrategy>();
    /// <summary>
    /// Shared by all items. GetAdditionalSchemaProperties fills it while it builds a refresh
    /// request, and ParseExtendenProperties reads it. A server extended property whose path has not
    /// been registered here is skipped when a bag is parsed.
    /// </summary>
    private static readonly Dictionary<EWS.BasePathToElementType, IExchangePropertyDefinition> _PropertyDefinitionCache = new Dictionary<EWS.BasePathToElementType, IExchangePropertyDefinition>();

    /// <summary>
    /// Registers five wrapper/EWS type pairs. Dictionary.Add throws on a duplicate key, so each EWS
    /// type and each wrapper class can be registered only once.
    /// </summary>
    static Item() {
      RegisterItemType<ContactItem, EWS.ContactItemType>(
        delegate (EWS.ItemIdType id, Connection connection) {
          return new ContactItem(id, connection);
        },
        delegate (Folder parentFolder) {
          return new ContactItem(parentFolder);
        });
      RegisterItemType<MessageItem, EWS.MessageType>(
        delegate (EWS.ItemIdType id, Connection connection) {
          return new MessageItem(id, connection);
        },
        delegate (Folder parentFolder) {
          return new MessageItem(parentFolder);
        });
      RegisterItemType<CalendarItem, EWS.CalendarItemType>(
        delegate (EWS.ItemIdType id, Connection connection) {
          return new CalendarItem(id, connection);
        },
        delegate (Folder parentFolder) {
          return new CalendarItem(parentFolder);
        });
      RegisterItemType<TaskItem, EWS.TaskType>(
        delegate (EWS.ItemIdType id, Connection connection) {
          return new TaskItem(id, connection);
        },
        delegate (Folder parentFolder) {
          return new TaskItem(parentFolder);
        });
      RegisterItemType<Item, EWS.ItemType>(
        delegate (EWS.ItemIdType id, Connection connection) {
          return new Item(id, connection);
        },
        delegate (Folder parentFolder) {
          return new Item(parentFolder);
        });
    }

    /// <summary>
    /// Adds one factory to each table. The generic constraints keep the wrapper a subclass of Item
    /// and the EWS type a subclass of EWS.ItemType.
    /// </summary>
    private static void RegisterItemType<ItemType, EWSItemType>(ExistingItemCreationStrategy createExistingItemStrategy, NewItemCreationStrategy createNewItemStrategy)
      where ItemType: Item
      where EWSItemType: EWS.ItemType {
      Item._RegisteredEWSItemTypeMapping.Add(typeof(EWSItemType), createExistingItemStrategy);
      Item._RegisteredsItemTypes.Add(typeof(ItemType), createNewItemStrategy);
    }

    #endregion Static Members

    #region IItem Members

    /// <summary>
    /// Read-only here; the value is set only through the IItem.AssociatedMailbox setter.
    /// </summary>
    public Mailbox AssociatedMailbox {
      get {
        return this._AssociatedMailbox;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    IMailbox IItem.AssociatedMailbox {
      get {
        return this._AssociatedMailbox;
      }
      set {
        // Stores the concrete Mailbox that EntityProvider.Unwrap returns for the interface value,
        // so the public getter can hand back the concrete type.
        this._AssociatedMailbox = EntityProvider.Unwrap<Mailbox>(value);
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public PropertyCollection Properties {
      get {
        return this._Properties;
      }
    }

    public AttachmentCollection Attachments {
      get {
        return this._Attachments;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    IAttachmentCollection IItem.Attachments => this._Attachments;

    /// <summary>
    /// Setting a folder also swaps the connection used by later requests, and setting null clears
    /// _Connection as well.
    /// </summary>
    public Folder ParentFolder {
      get {
        return this._ParentFolder;
      }
      set {
        this._ParentFolder = value;
        this._Connection = (value != null) ? value.Connection : null;
      }
    }


    #endregion IItem Members

    #region Fields

    private Connection _Connection;
    private EWS.ItemIdType _Id;
    /// <summary>
    /// Null until ItemProperties is first read or SetPropertyBag installs a bag from the server.
    /// </summary>
    private EWS.ItemType _ItemProperties;
    private Folder _ParentFolder;
    private readonly AttachmentCollection _Attachments;
    private Mailbox _AssociatedMailbox;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Any read goes through ItemProperties, so it creates the bag if none exists yet.
    /// </summary>
    public String ItemClass {
      get {
        return this.ItemProperties.ItemClass;
      }
      set {
        // An unchanged value returns early, so no modification is recorded for it.
        if (this.ItemClass == value) {
          return;
        }
        this.ItemProperties.ItemClass = value;
        // The second argument is value != null, so assigning null records the change with that
        // flag false rather than skipping it.
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.ItemClass), (value != null), value, WellknownProperties.Item.MessageClass);
      }
    }

    public String Subject {
      get {
        return this.ItemProperties.Subject;
      }
      set {
        if (this.Subject == value) {
          return;
        }
        this.ItemProperties.Subject = value;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Subject), (value != null), value, WellknownProperties.Item.Subject);
      }
    }

    /// <summary>
    /// Returns null when the server did not send a sensitivity. An EWS value that is not one of the
    /// four listed falls through to Normal.
    /// </summary>
    public Sensitivity? Sensitivity {
      get {
        if (!this.ItemProperties.SensitivitySpecified)
          return null;

        switch (this.ItemProperties.Sensitivity) {
          case EWS.SensitivityChoicesType.Confidential:
            return SolbeNex.Exchange.Sensitivity.Confidential;

          case EWS.SensitivityChoicesType.Normal:
            return SolbeNex.Exchange.Sensitivity.Normal;

          case EWS.SensitivityChoicesType.Personal:
            return SolbeNex.Exchange.Sensitivity.Personal;

          case EWS.SensitivityChoicesType.Private:
            return SolbeNex.Exchange.Sensitivity.Private;
        }
        return SolbeNex.Exchange.Sensitivity.Normal;
      }
      set {
        // The comparison goes through the getter, so an unspecified sensitivity (null) and an
        // explicit null are treated as equal and nothing is recorded.
        if (this.Sensitivity == value) {
          return;
        }
        // For null, GetValueOrDefault gives Normal, so the bag holds Normal with
        // SensitivitySpecified false. For example, assigning null after Private leaves Sensitivity
        // = Normal, Specified = false, and the modification records false.
        this.ItemProperties.SensitivitySpecified = value.HasValue;
        switch (value.GetValueOrDefault(SolbeNex.Exchange.Sensitivity.Normal)) {
          case SolbeNex.Exchange.Sensitivity.Confidential:
            this.ItemProperties.Sensitivity = EWS.SensitivityChoicesType.Confidential;
            break;

          default:
            this.ItemProperties.Sensitivity = EWS.SensitivityChoicesType.Normal;
            break;

          case SolbeNex.Exchange.Sensitivity.Personal:
            this.ItemProperties.Sensitivity = EWS.SensitivityChoicesType.Personal;
            break;

          case SolbeNex.Exchange.Sensitivity.Private:
            this.ItemProperties.Sensitivity = EWS.SensitivityChoicesType.Private;
            break;
        }
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Sensitivity), this.ItemProperties.SensitivitySpecified, this.ItemProperties.Sensitivity, WellknownProperties.Item.Sensitivity);
      }
    }

    public String TextBody {
      get {
        // Text and HTML share one Body object, so this returns null whenever the stored body is
        // HTML.
        if (this.ItemProperties.Body == null || this.ItemProperties.Body.BodyType1 != EWS.BodyTypeType.Text) {
          return null;
        }
        return this.ItemProperties.Body.Value;
      }
      set {
        // There is no equality check: each assignment rewrites the shared body as text and records
        // a Body modification. Setting TextBody after HtmlBody therefore makes HtmlBody return
        // null.
        if (this.ItemProperties.Body == null) {
          this.ItemProperties.Body = new EWS.BodyType();
        }
        this.ItemProperties.Body.BodyType1 = EWS.BodyTypeType.Text;
        this.ItemProperties.Body.Value = value;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Body), (value != null), this.ItemProperties.Body, WellknownProperties.Item.TextBody);
      }
    }

    public String HtmlBody {
      get {
        // Returns null whenever the shared body is plain text.
        if (this.ItemProperties.Body == null || this.ItemProperties.Body.BodyType1 != EWS.BodyTypeType.HTML) {
          return null;
        }
        return this.ItemProperties.Body.Value;
      }
      set {
        // Mirrors TextBody, but marks the shared body as HTML. The last body setter called decides
        // the body type that is sent.
        if (this.ItemProperties.Body == null) {
          this.ItemProperties.Body = new EWS.BodyType();
        }
        this.ItemProperties.Body.BodyType1 = EWS.BodyTypeType.HTML;
        this.ItemProperties.Body.Value = value;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Body), (value != null), this.ItemProperties.Body, WellknownProperties.Item.HtmlBody);
      }
    }

    public DateTime? Received {
      get {
        // A value in the extended ReceivedInternal property takes priority over the bag's
        // DateTimeReceived. Both are held in UTC and returned in local time.
        DateTime? dT = this.Properties.GetPropertyValue(WellknownProperties.Item.ReceivedInternal);
        if (dT != null) {
          return dT.Value.ToLocalTime();
        }
        if (!this.ItemProperties.DateTimeReceivedSpecified) {
          return default(DateTime?);
        }
        return this.ItemProperties.DateTimeReceived.ToLocalTime();
      }
      set {
        // Writes only the extended property, stored as UTC, so the change reaches the server
        // through GetModifiedExtendedProperties and not the modification list.
        Properties.SetPropertyValue(WellknownProperties.Item.ReceivedInternal, ((value != null) ? value.Value.ToUniversalTime() : default(DateTime?)));
      }
    }

    public Int32? Size {
      get {
        // Read-only; set only from a bag loaded from the server.
        if (!this.ItemProperties.SizeSpecified) {
          return null;
        }
        return this.ItemProperties.Size;
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public IList<String> Categories {
      get {
        return this._Categories;
      }
    }

    /// <summary>
    /// Returns null when not specified. Any EWS value other than Low or High reads as Normal.
    /// </summary>
    public Importance? Importance {
      get {
        if (!this.ItemProperties.ImportanceSpecified) {
          return null;
        }
        switch (this.ItemProperties.Importance) {
          case EWS.ImportanceChoicesType.Low:
            return SolbeNex.Exchange.Importance.Low;

          case EWS.ImportanceChoicesType.High:
            return SolbeNex.Exchange.Importance.High;

          default:
            return SolbeNex.Exchange.Importance.Normal;
        }
      }
      set {
        // The comparison goes through the getter, so re-assigning the current value records
        // nothing.
        if (this.Importance == value) {
          return;
        }
        // Null stores Normal with ImportanceSpecified false, and the modification is recorded with
        // hasValue false.
        this.ItemProperties.ImportanceSpecified = value.HasValue;
        switch (value.GetValueOrDefault(SolbeNex.Exchange.Importance.Normal)) {
          case SolbeNex.Exchange.Importance.Low:
            this.ItemProperties.Importance = EWS.ImportanceChoicesType.Low;
            break;

          case SolbeNex.Exchange.Importance.High:
            this.ItemProperties.Importance = EWS.ImportanceChoicesType.High;
            break;

          default:
            this.ItemProperties.Importance = EWS.ImportanceChoicesType.Normal;
            break;
        }
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Importance), value.HasValue, this.ItemProperties.Importance, WellknownProperties.Item.Importance);
      }
    }

    public String InReplyTo {
      get {
        return this.ItemProperties.InReplyTo;
      }
      set {
        // Unlike Subject, there is no equality check, so assigning the current value again still
        // records a modification.
        this.ItemProperties.InReplyTo = value;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.InReplyTo), (value != null), value, WellknownProperties.Item.InReplyTo);
      }
    }

    public Boolean? IsSubmitted {
      get {
        if (!this.ItemProperties.IsSubmittedSpecified) {
          return null;
        }
        return this.ItemProperties.IsSubmitted;
      }
      set {
        // Null stores false in the bag with IsSubmittedSpecified false; the recorded value is the
        // nullable itself.
        this.ItemProperties.IsSubmitted = value.GetValueOrDefault();
        this.ItemProperties.IsSubmittedSpecified = value.HasValue;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.IsSubmitted), value.HasValue, value, WellknownProperties.Item.IsSubmitted);
      }
    }

    /// <summary>
    /// A bit is set here the first time IsDraft or IsUnmodified is assigned, and nothing in this
    /// class clears it. From then on those getters read the MessageFlags extended property instead
    /// of the bag.
    /// </summary>
    private MessageFlags _MessageFlagsSpecified;

    public Boolean? IsDraft {
      get {
        // Once IsDraft has been assigned, the answer comes from the draft bit of the MessageFlags
        // extended property.
        if ((this._MessageFlagsSpecified & MessageFlags.IsDraft) == MessageFlags.IsDraft) {
          return PropertyHelper.CheckFlagValue(this.Properties.GetPropertyValue(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsDraft);
        }
        if (!this.ItemProperties.IsDraftSpecified) {
          return null;
        }
        return this.ItemProperties.IsDraft;
      }
      // Null is treated as false. The setter changes only the draft bit inside MessageFlags, which
      // is saved as an extended property, and records nothing in the modification list.
      set {
        this._MessageFlagsSpecified |= MessageFlags.IsDraft;
        PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsDraft, value.GetValueOrDefault(), this.Properties);
      }
    }

    public Boolean? IsFromMe {
      get {
        if (!this.ItemProperties.IsFromMeSpecified) {
          return null;
        }
        return this.ItemProperties.IsFromMe;
      }
      set {
        this.ItemProperties.IsFromMe = value.GetValueOrDefault();
        this.ItemProperties.IsFromMeSpecified = value.HasValue;
        // Uses the raw EWS field URI instead of a WellknownProperties entry; the store pattern is
        // otherwise the same as IsSubmitted.
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.IsFromMe), value.HasValue, value, EWS.UnindexedFieldURIType.itemIsFromMe);
      }
    }

    public Boolean? IsResend {
      get {
        if (!this.ItemProperties.IsResendSpecified) {
          return null;
        }
        return this.ItemProperties.IsResend;
      }
      set {
        this.ItemProperties.IsResend = value.GetValueOrDefault();
        this.ItemProperties.IsResendSpecified = value.HasValue;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.IsResend), value.HasValue, value, EWS.UnindexedFieldURIType.itemIsResend);
      }
    }

    public Boolean? IsUnmodified {
      get {
        // Works like IsDraft, but for the unmodified bit. PreSave also sets this to true on new
        // items when save checks are enabled.
        if ((this._MessageFlagsSpecified & MessageFlags.IsUnmodified) == MessageFlags.IsUnmodified) {
          return PropertyHelper.CheckFlagValue(this.Properties.GetPropertyValue(WellknownProperties.Item.MessageFlags), (int)MessageFlags.IsUnmodified);
        }
        if (!this.ItemProperties.IsUnmodifiedSpecified) {
          return null;
        }
        return this.ItemProperties.IsUnmodified;
      }
      set {
        this._MessageFlagsSpecified |= MessageFlags.IsUnmodified;
        PropertyHelper.SetFlagValue(WellknownProperties.Item.MessageFlags, (int)MessageFlags.IsUnmodified, value.GetValueOrDefault(), this.Properties);
      }
    }

    public String MessageHeaders {
      get {
        throw new NotImplementedException();
      }
    }

    public DateTime? Sent {
      get {
        // Same precedence as Received: the extended SentDateInternal value wins over the bag's
        // DateTimeSent, and the result is converted to local time.
        DateTime? dT = this.Properties.GetPropertyValue(WellknownProperties.Item.SentDateInternal);
        if (dT != null) {
          return dT.Value.ToLocalTime();
        }
        if (!this.ItemProperties.DateTimeSentSpecified) {
          return default(DateTime?);
        }
        return this.ItemProperties.DateTimeSent.ToLocalTime();
      }
      set {
        // Stores UTC in the extended property only; the bag's DateTimeSent is left unchanged.
        Properties.SetPropertyValue(WellknownProperties.Item.SentDateInternal, ((value != null) ? value.Value.ToUniversalTime() : default(DateTime?)));
      }
    }

    public DateTime? Created {
      get {
        if (!this.ItemProperties.DateTimeCreatedSpecified) {
          return null;
        }
        return this.ItemProperties.DateTimeCreated.ToLocalTime();
      }
    }

    /// <summary>
    /// The bag holds UTC, and the getter returns local time. The setter compares in local time, so
    /// the value it receives is expected to be local.
    /// </summary>
    public DateTime? ReminderDueBy {
      get {
        if (!this.ItemProperties.ReminderDueBySpecified) {
          return null;
        }
        return this.ItemProperties.ReminderDueBy.ToLocalTime();
      }
      set {
        if (this.ReminderDueBy == value) {
          return;
        }
        // For null, default(DateTime).ToUniversalTime() is stored, but ReminderDueBySpecified is
        // false and the modification is recorded with hasValue false.
        this.ItemProperties.ReminderDueBySpecified = value.HasValue;
        this.ItemProperties.ReminderDueBy = value.GetValueOrDefault().ToUniversalTime();
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.ReminderDueBy), value.HasValue, this.ItemProperties.ReminderDueBy, EWS.UnindexedFieldURIType.itemReminderDueBy);
      }
    }

    public Boolean? ReminderIsSet {
      get {
        if (!this.ItemProperties.ReminderIsSetSpecified) {
          return null;
        }
        return this.ItemProperties.ReminderIsSet;
      }
      set {
        this.ItemProperties.ReminderIsSet = value.GetValueOrDefault();
        this.ItemProperties.ReminderIsSetSpecified = value.HasValue;
        this._Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.ReminderIsSet), value.HasValue, value, EWS.UnindexedFieldURIType.itemReminderIsSet);
      }
    }

    public Int32? ReminderMinutesBeforeStart {
      get {
        // The bag keeps this as a string. Null or empty gives null, "15" gives 15, and text that
        // TryParse cannot read, such as "abc", also gives null.
        if (String.IsNullOrEmpty(this.ItemProperties.ReminderMinutesBeforeStart)) {
          return null;
        }
        Int32 remindMinutes;
        if (Int32.TryParse(this.ItemProperties.ReminderMinutesBeforeStart, out remindMinutes)) {
          return remindMinutes;
        }
        return null;
      }
      set {
        if (this.ReminderMinutesBeforeStart == value) {
          return;
        }
        // Writes the number back as text, so 15 is stored as "15", and null clears the string.
        this.ItemProperties.ReminderMinutesBeforeStart = (value != null) ? value.ToString() : null;
        this.Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.ReminderMinutesBeforeStart), value != null, this.ItemProperties.ReminderMinutesBeforeStart, WellknownProperties.Item.ReminderMinutesBeforeStart);
      }
    }

    public bool? HasAttachments {
      get {
        if (!this.ItemProperties.HasAttachmentsSpecified) {
          return null;
        }
        return this.ItemProperties.HasAttachments;
      }
    }

    /// <summary>
    /// Builds the bag on first use through the virtual CreatePropertyBag, so a subclass gets its
    /// own EWS item type. SetPropertyBag also wires up attachments and extended properties.
    /// </summary>
    private EWS.ItemType ItemProperties {
      get {
        if (_ItemProperties == null) {
          this.SetPropertyBag(this.CreatePropertyBag());
        }
        return _ItemProperties;
      }
    }

    #endregion Properties

    #region Protected Methods

    /// <summary>
    /// An override can return a more specific EWS item type. The base returns a plain ItemType.
    /// </summary>
    protected virtual EWS.ItemType CreatePropertyBag() {
      return new EWS.ItemType();
    }

    /// <summary>
    /// Runs after a successful create, update or delete, once the modification list has been reset.
    /// </summary>
    protected virtual void PostSave() {
    }

    /// <summary>
    /// Runs before a full-scope refresh request is built; it is skipped for identification-only
    /// refreshes.
    /// </summary>
    protected virtual void PreRefresh() {
    }

    /// <summary>
    /// Runs after a server bag is installed. It reloads the categories, clears their change flag so
    /// loaded categories are not sent back as edits, and builds a parent folder from ParentFolderId
    /// when none is set.
    /// </summary>
    protected virtual void PostRefresh() {
      this._Categories.Clear();
      if (this.ItemProperties.Categories != null) {
        this._Categories.AddRange(this.ItemProperties.Categories);
      }
      this._Categories.ResetChanged();
      if (_ParentFolder == null) {
        _ParentFolder = new Folder(ItemProperties.ParentFolderId, _Connection);
      }
    }

    /// <summary>
    /// Called by create, update and delete before their requests are built. Categories are sent as
    /// a whole array, and only when the list reports changes.
    /// </summary>
    protected virtual void PreSave() {
      if (this._Categories.HasChanged) {
        this.ItemProperties.Categories = this._Categories.ToArray();
        this.Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.Categories), true, this.ItemProperties.Categories, WellknownProperties.Item.Categories);
        this._Categories.ResetChanged();
      }
      if (this.EnableSaveChecksAndDefaultValues && this._Id == null) {
        this.IsUnmodified = true;
      }
    }

    #endregion Protected Methods

    #region Implementation of IEntity

    public event AsyncCompletedEventHandler RefreshCompleted;

    /// <summary>
    /// Runs the full-scope refresh on the calling thread and returns only when it ends.
    /// </summary>
    public void Refresh() {
      this.GetRefreshOperation().RunSynchronously();
    }

    public void RefreshAsync() {
      AsyncOperation operation = this.GetRefreshOperation();
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnRefreshCompleted(e);
      };
      operation.Run();
    }

    /// <summary>
    /// Raised from the operation's Completed handler set up in RefreshAsync.
    /// </summary>
    protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e) {
      if (this.RefreshCompleted != null) {
        this.RefreshCompleted(this, e);
      }
    }

    /// <summary>
    /// Each call builds a new iterator; its body, including the Id check, runs only when the
    /// operation enumerates it.
    /// </summary>
    public virtual AsyncOperation GetRefreshOperation() {
      return new AsyncOperation(nameof(Item.Refresh), this.RefreshInternal(PropertyScope.All), this._OperationTracker);
    }

    /// <summary>
    /// Used by SaveInternal to fetch only the current Id and change key, without replacing the bag.
    /// </summary>
    private AsyncOperation GetRefreshOperation(PropertyScope scope) {
      return new AsyncOperation(nameof(Item.Refresh), this.RefreshInternal(scope), this._OperationTracker);
    }

    private IEnumerable<OperationAction> RefreshInternal(PropertyScope scope) {
      // Because this is an iterator, this throw happens when the operation starts running it, not
      // when GetRefreshOperation is called.
      if (this._Id == null) {
        throw new InvalidOperationException(Resources.InvalidOperationException_RefreshOnNewItem);
      }
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        if (scope != PropertyScope.Identification) {
          this.PreRefresh();
        }

        EWS.GetItemType request = new EWS.GetItemType();
        request.ItemIds = new EWS.BaseItemIdType[] { this._Id };
        request.ItemShape = new EWS.ItemResponseShapeType();
        // An identification refresh asks only for the Id (IdOnly). Any other scope asks for all
        // properties.
        request.ItemShape.BaseShape = (scope == PropertyScope.Identification) ? EWS.DefaultShapeNamesType.IdOnly : EWS.DefaultShapeNamesType.AllProperties;
        request.ItemShape.BodyType = EWS.BodyTypeResponseType.Best;
        request.ItemShape.IncludeMimeContent = false;
        // Building this list also fills the static path-to-definition cache that
        // ParseExtendenProperties relies on when the response arrives.
        request.ItemShape.AdditionalProperties = new List<EWS.BasePathToElementType>(GetAdditionalSchemaProperties()).ToArray();
        // An empty array becomes null, so no AdditionalProperties element is sent.
        if (request.ItemShape.AdditionalProperties.Length == 0) {
          request.ItemShape.AdditionalProperties = null;
        }

        // The iterator yields here and resumes when the handle signals, so EndGetItem does not
        // block.
        IAsyncResult ar = client.BeginGetItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.GetItemResponseType response = client.EndGetItem(ar);
          WebServiceHelper.EvaluateResponseMessage(response.ResponseMessages.Items[0]);
          // The server's Id replaces the local one, because the returned Id carries the current
          // change key.
          this._Id = ((EWS.ItemInfoResponseMessageType)response.ResponseMessages.Items[0]).Items.Items[0].ItemId;
          if (scope != PropertyScope.Identification) {
            // Only a full refresh installs the returned bag, which clears and reparses the
            // extended properties, and then runs PostRefresh.
            this.SetPropertyBag(((EWS.ItemInfoResponseMessageType)response.ResponseMessages.Items[0]).Items.Items[0]);
            this.PostRefresh();
          }
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          // SOAP faults are converted by WebServiceHelper.ProcessException and rethrown, so
          // callers see that exception rather than the raw SoapException.
          throw WebServiceHelper.ProcessException(ex);
        }
      }
    }

    /// <summary>
    /// Keeps only schema properties whose web services path is an extended field. As a side effect
    /// it caches each definition by that path.
    /// </summary>
    protected virtual IEnumerable<EWS.BasePathToElementType> GetAdditionalSchemaProperties() {
      foreach (IPropertyDefinition property in SchemaHelper.GetSchema(this.GetType())) {
        IExchangePropertyDefinition exchangeProperty = property as IExchangePropertyDefinition;
        if (exchangeProperty != null && exchangeProperty.WebServicesId is EWS.PathToExtendedFieldType) {
          _PropertyDefinitionCache[exchangeProperty.WebServicesId] = exchangeProperty;
          yield return exchangeProperty.WebServicesId;
        }
      }
    }

    public event AsyncCompletedEventHandler SaveCompleted;

    /// <summary>
    /// Blocks until the create or update finishes.
    /// </summary>
    public void Save() {
      this.GetSaveOperation().RunSynchronously();
    }

    public void SaveAsync() {
      AsyncOperation operation = this.GetSaveOperation();
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnSaveCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e) {
      if (this.SaveCompleted != null) {
        this.SaveCompleted(this, e);
      }
    }

    public virtual AsyncOperation GetSaveOperation() {
      // Create or update is chosen when the operation is built. An operation built while the Id is
      // null will always create, even if it runs later.
      return new AsyncOperation("Save", _Id == null ? this.CreateInternal() : this.SaveInternal(), this._OperationTracker);
    }

    private IEnumerable<OperationAction> CreateInternal() {
      // Uses the parent folder's connection, and the folder's Id becomes the save target, so a new
      // item needs a ParentFolder.
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this.ParentFolder.Connection)) {
        EWS.CreateItemType request = new EWS.CreateItemType();

        // Runs before the bag goes into the request, so the category and IsUnmodified changes made
        // by PreSave are included.
        this.PreSave();

        request.SavedItemFolderId = new EWS.TargetFolderIdType();
        request.SavedItemFolderId.Item = this.ParentFolder.Id;
        request.Items = new EWS.NonEmptyArrayOfAllItemsType();
        // A create sends the whole bag, not the modification list.
        request.Items.Items = new EWS.ItemType[] { this.ItemProperties };
        // Extended properties are attached to the bag itself, so they travel with the CreateItem
        // request.
        this.ItemProperties.ExtendedProperty = new List<EWS.ExtendedPropertyType>(GetModifiedExtendedProperties()).ToArray();

        this.PreProcessRequest(request);
        IAsyncResult ar = client.BeginCreateItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.CreateItemResponseType response = client.EndCreateItem(ar);
          WebServiceHelper.EvaluateResponseMessage(response);
          EWS.ItemInfoResponseMessageType message = (EWS.ItemInfoResponseMessageType)response.ResponseMessages.Items[0];
          // Storing the new Id makes the next GetSaveOperation choose SaveInternal.
          this._Id = message.Items.Items[0].ItemId;
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }

        // This is reached only when the call succeeded, because a failure throws above, so a
        // failed save keeps its pending modifications.
        this._Modifications.Reset();
        this.PostSave();
      }
    }

    private IEnumerable<OperationAction> SaveInternal() {
      // An Id without a change key, such as one built from a plain string, is first completed by a
      // nested id-only refresh.
      if (this._Id != null && string.IsNullOrEmpty(this._Id.ChangeKey)) {
        yield return new NestedOperation(this.GetRefreshOperation(PropertyScope.Identification));
      }

      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        EWS.UpdateItemType request = new EWS.UpdateItemType();

        // Runs before the modifications are read, so the category changes it records are part of
        // this update.
        this.PreSave();

        request.ItemChanges = new EWS.ItemChangeType[] { new EWS.ItemChangeType() };
        List<EWS.ItemChangeDescriptionType> updates = new List<EWS.ItemChangeDescriptionType>();
        foreach (PropertyModification modification in this._Modifications) {
          updates.Add(modification.GetItemPropertyUpdateDescription());
        }
        foreach (EWS.ExtendedPropertyType property in this.GetModifiedExtendedProperties()) {
          if (property != null) {
            // Each changed extended property becomes its own SetItemField, holding its URI and an
            // ItemType that carries only that property.
            updates.Add(new EWS.SetItemFieldType { Item = property.ExtendedFieldURI, Item1 = new EWS.ItemType { ExtendedProperty = new EWS.ExtendedPropertyType[] { property } } });
          }
        }
        // The request has one change entry, which targets this item's Id and change key.
        request.ItemChanges[0].Item = this._Id;
        request.ItemChanges[0].Updates = updates.ToArray();

        this.PreProcessRequest(request);
        IAsyncResult ar = client.BeginUpdateItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.UpdateItemResponseType response = client.EndUpdateItem(ar);
          // Modifications are reset below only when this check and EndUpdateItem succeed.
          WebServiceHelper.EvaluateResponseMessage(response);
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }

        this._Modifications.Reset();
        this.PostSave();
      }
    }

    #endregion

    /// <summary>
    /// Turns each changed property that has an Exchange definition into an EWS extended property.
    /// The definition builds the value from the whole collection, which flag-style properties such
    /// as MessageFlags need.
    /// </summary>
    private IEnumerable<EWS.ExtendedPropertyType> GetModifiedExtendedProperties() {
      foreach (Property property in this.Properties) {
        if (property.HasChanged) {
          IExchangePropertyDefinition exchangeProperty = property.PropertyDefinition as IExchangePropertyDefinition;
          if (exchangeProperty != null) {
            yield return exchangeProperty.GetExtendedPropertyModification(this.Properties);
          }
        }
      }
    }

    /// <summary>
    /// Hook called just before create, update and delete requests are sent. Copy, move, refresh and
    /// content requests do not call it.
    /// </summary>
    protected virtual void PreProcessRequest(EWS.BaseRequestType request) {
    }

    #region Internal stuff

    /// <summary>
    /// Picks the factory by the exact runtime EWS type, so a MessageType gives a MessageItem. It
    /// then installs the server bag and runs PostRefresh, as a full refresh would, but does not
    /// call PreRefresh.
    /// </summary>
    internal static Item CreateItemForEWSItem(EWS.ItemType item, Connection connection) {
      if (item == null) {
        throw new ArgumentNullException("item");
      }
      if (connection == null) {
        throw new ArgumentNullException("connection");
      }
      ExistingItemCreationStrategy strategy;
      if (Item._RegisteredEWSItemTypeMapping.ContainsKey(item.GetType())) {
        strategy = Item._RegisteredEWSItemTypeMapping[item.GetType()];
      }
      else {
        strategy = delegate (EWS.ItemIdType id, Connection conn) {
          return new Item(id, conn);
        };
      }
      // The factory receives the server's ItemId, so the item can later be saved as an update.
      Item createdItem = strategy(item.ItemId, connection);
      createdItem.SetPropertyBag(item);
      createdItem.PostRefresh();
      return createdItem;
    }

    /// <summary>
    /// The cast matches because CreateItem looks up the exact type that typeof(T) supplies.
    /// </summary>
    public static T CreateItem<T>(Folder parentFolder) where T: Item {
      return (T)Item.CreateItem(typeof(T), parentFolder);
    }

    internal static Item CreateItem(Type itemType, Folder parentFolder) {
      if (parentFolder == null) {
        throw new ArgumentNullException("parentFolder");
      }
      // The assignability check comes first. After it, only exactly registered classes are built,
      // so an unregistered subclass of Item gets NotSupportedException.
      if (!typeof(Item).IsAssignableFrom(itemType)) {
        throw new ArgumentException($"The specified itemtype {itemType.FullName} is not assignable to {typeof(Item).FullName}.");
      }
      if (Item._RegisteredsItemTypes.ContainsKey(itemType)) {
        return Item._RegisteredsItemTypes[itemType](parentFolder);
      }
      throw new NotSupportedException(String.Format(Resources.NotSupportedException_InvalidTargetType, itemType.FullName));
    }

    /// <summary>
    /// Order: the bag is stored first, then the attachment table and the extended properties are
    /// rebuilt from it.
    /// </summary>
    protected virtual void SetPropertyBag(EWS.ItemType data) {
      this._ItemProperties = data;
      this._Attachments.UpdateAttachmentTable(data.Attachments);
      this.ParseExtendenProperties(data);
    }

    private void ParseExtendenProperties(EWS.ItemType data) {
      // Clearing first means extended properties missing from the new bag no longer keep old
      // values.
      this.Properties.Clear();
      if (data.ExtendedProperty == null) {
        return;
      }
      foreach (EWS.ExtendedPropertyType item in data.ExtendedProperty) {
        IExchangePropertyDefinition propDef = GetPropertyDefinitionForPathToExtendedProperty(item);
        if (propDef != null) {
          // Only paths already cached from a refresh request are read into the collection; others
          // are skipped.
          propDef.Read(item, this._Properties);
        }
      }
    }

    private static IExchangePropertyDefinition GetPropertyDefinitionForPathToExtendedProperty(EWS.ExtendedPropertyType property) {
      if (_PropertyDefinitionCache.ContainsKey(property.ExtendedFieldURI)) {
        return _PropertyDefinitionCache[property.ExtendedFieldURI];
      }
      return null;
    }

    /// <summary>
    /// Lets subclasses install a fresh, empty bag of their own type on demand.
    /// </summary>
    protected void InitializePropertyBag() {
      this.SetPropertyBag(this.CreatePropertyBag());
    }

    #endregion

    #region Helper methods

    protected static EWS.EmailAddressType ConvertEmailAddressToEmailAddressType(EmailAddress recipient) {
      // Maps address, display name and routing type one to one; a null recipient is not handled
      // here.
      return new EWS.EmailAddressType {
        EmailAddress = recipient.Address,
        Name = recipient.DisplayName,
        RoutingType = recipient.AddressType
      };
    }

    protected static EmailAddress ConvertSingleRecipientToEmailAddress(EWS.SingleRecipientType recipient) {
      // Null-safe: a missing recipient or a recipient without an address gives null.
      if (recipient == null || recipient.Item == null) {
        return null;
      }
      return Item.ConvertEmailAddressTypeToEmailAddress(recipient.Item);
    }

    protected static EmailAddress ConvertEmailAddressTypeToEmailAddress(EWS.EmailAddressType address) {
      return new EmailAddress(address.Name, address.EmailAddress, address.RoutingType);
    }

    protected static EWS.SingleRecipientType ConvertEmailAddressToSingleRecipient(EmailAddress address) {
      if (address == null) {
        return null;
      }
      return new EWS.SingleRecipientType {
        Item = Item.ConvertEmailAddressToEmailAddressType(address)
      };
    }

    /// <summary>
    /// Rebuilds the list and then clears its change flag, so loaded addresses are not sent back as
    /// edits. A null source leaves an empty, unchanged list.
    /// </summary>
    internal static void PopulateAddressList(ChangeNotifyCollection<EmailAddress> list, IEnumerable<EWS.EmailAddressType> sourceItems) {
      list.Clear();
      if (sourceItems == null) {
        list.ResetChanged();
        return;
      }
      foreach (EWS.EmailAddressType item in sourceItems) {
        list.Add(Item.ConvertEmailAddressTypeToEmailAddress(item));
      }
      list.ResetChanged();
    }

    #endregion

    #region Implementation of IDeletableEntity
    public event AsyncCompletedEventHandler DeleteCompleted;

    public void Delete() {
      this.GetDeleteOperation().RunSynchronously();
    }

    public void DeleteAsync() {
      AsyncOperation operation = this.GetDeleteOperation();
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnDeleteCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnDeleteCompleted(AsyncCompletedEventArgs e) {
      if (this.DeleteCompleted != null) {
        this.DeleteCompleted(this, e);
      }
    }

    public virtual AsyncOperation GetDeleteOperation() {
      return new AsyncOperation(nameof(Item.Delete), this.DeleteInternal(), this._OperationTracker);
    }

    private IEnumerable<OperationAction> DeleteInternal() {
      // Checked when the operation starts running, so deleting an unsaved item fails then.
      if (this._Id == null) {
        throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeleteNewItem);
      }
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        EWS.DeleteItemType request = new EWS.DeleteItemType();

        // PreSave runs here too, even though the request itself carries only the item Id.
        this.PreSave();

        // Soft delete is requested, and a successful delete resets the pending modifications.
        request.DeleteType = EWS.DisposalType.SoftDelete;
        request.ItemIds = new EWS.BaseItemIdType[] { this._Id };
        this.PreProcessRequest(request);
        IAsyncResult ar = client.BeginDeleteItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.DeleteItemResponseType response = client.EndDeleteItem(ar);
          WebServiceHelper.EvaluateResponseMessage(response);
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }

        this._Modifications.Reset();
        this.PostSave();
      }
    }

    #endregion

    #region Implementation of ICopyableEntity
    public event AsyncCompletedEventHandler CopyCompleted;

    public void Copy(Folder destinationFolder) {
      this.GetCopyOperation(destinationFolder).RunSynchronously();
    }

    public void CopyAsync(Folder destinationFolder) {
      AsyncOperation operation = this.GetCopyOperation(destinationFolder);
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnCopyCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnCopyCompleted(AsyncCompletedEventArgs e) {
      if (this.CopyCompleted != null) {
        this.CopyCompleted(this, e);
      }
    }

    public virtual AsyncOperation GetCopyOperation(Folder destinationFolder) {
      return new AsyncOperation(nameof(Item.Copy), this.CopyInternal(destinationFolder), this._OperationTracker);
    }

    /// <summary>
    /// Copies by Id into the destination folder. The response is only checked for errors, so this
    /// item keeps its own Id and parent.
    /// </summary>
    private IEnumerable<OperationAction> CopyInternal(Folder destinationFolder) {
      if (this._Id == null) {
        throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeleteNewItem);
      }
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        EWS.CopyItemType request = new EWS.CopyItemType();
        request.ItemIds = new EWS.BaseItemIdType[] { this._Id };
        request.ToFolderId = new EWS.TargetFolderIdType();
        request.ToFolderId.Item = destinationFolder.Id;
        IAsyncResult ar = client.BeginCopyItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.CopyItemResponseType response = client.EndCopyItem(ar);
          WebServiceHelper.EvaluateResponseMessage(response);
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }
      }
    }
    #endregion

    #region Implementation of IMoveableEntity
    public event AsyncCompletedEventHandler MoveCompleted;

    public void Move(Folder destinationFolder) {
      this.GetMoveOperation(destinationFolder).RunSynchronously();
    }

    public void MoveAsync(Folder destinationFolder) {
      AsyncOperation operation = this.GetMoveOperation(destinationFolder);
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnMoveCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e) {
      if (this.MoveCompleted != null) {
        this.MoveCompleted(this, e);
      }
    }

    public virtual AsyncOperation GetMoveOperation(Folder destinationFolder) {
      return new AsyncOperation(nameof(Item.Move), this.MoveInternal(destinationFolder), this._OperationTracker);
    }

    /// <summary>
    /// All three checks run when the operation starts, before any client is created.
    /// </summary>
    private IEnumerable<OperationAction> MoveInternal(Folder destinationFolder) {
      if (destinationFolder == null) {
        throw new ArgumentNullException("destinationFolder");
      }
      if (destinationFolder.Id == null) {
        throw new ArgumentException(Resources.ArgumentException_DestinationFolderIdNull, "destinationFolder");
      }
      if (this._Id == null) {
        throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeleteNewItem);
      }
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        EWS.MoveItemType request = new EWS.MoveItemType();
        request.ItemIds = new EWS.BaseItemIdType[] { this._Id };
        request.ToFolderId = new EWS.TargetFolderIdType();
        // The target is the destination folder's EWS Id, which is checked for null above.
        request.ToFolderId.Item = destinationFolder.Id;
        IAsyncResult ar = client.BeginMoveItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.MoveItemResponseType response = client.EndMoveItem(ar);
          WebServiceHelper.EvaluateResponseMessage(response);
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }
      }
    }
    #endregion

    #region Protocol methods
    public event AsyncCompletedEventHandler GetContentCompleted;

    public void GetContent(Stream output) {
      this.GetGetContentOperation(output, null).RunSynchronously();
    }

    public void GetContentAsync(Stream output, Object userState) {
      AsyncOperation operation = this.GetGetContentOperation(output, userState);
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnGetContentCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnGetContentCompleted(AsyncCompletedEventArgs e) {
      if (this.GetContentCompleted != null) {
        this.GetContentCompleted(this, e);
      }
    }

    /// <summary>
    /// The caller's userState is handed to the operation, which passes it on to the completion
    /// arguments.
    /// </summary>
    public virtual AsyncOperation GetGetContentOperation(Stream output, Object userState) {
      return new AsyncOperation(nameof(Item.GetContent), this.GetContentInternal(output), this._OperationTracker, true, userState);
    }

    private IEnumerable<OperationAction> GetContentInternal(Stream output) {
      if (this._Id == null) {
        throw new InvalidOperationException(Resources.InvalidOperationException_RefreshOnNewItem);
      }
      using (EWS.ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(this._Connection)) {
        EWS.GetItemType request = new EWS.GetItemType();
        request.ItemIds = new EWS.BaseItemIdType[] { this._Id };
        request.ItemShape = new EWS.ItemResponseShapeType();
        // Asks only for the Id plus the MIME content, so the bag and extended properties are left
        // unchanged.
        request.ItemShape.BaseShape = EWS.DefaultShapeNamesType.IdOnly;
        request.ItemShape.BodyType = EWS.BodyTypeResponseType.Best;
        request.ItemShape.IncludeMimeContent = true;

        IAsyncResult ar = client.BeginGetItem(request, null, null);
        yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

        try {
          EWS.GetItemResponseType response = client.EndGetItem(ar);
          EWS.MimeContentType mimeContent = ((EWS.ItemInfoResponseMessageType)response.ResponseMessages.Items[0]).Items.Items[0].MimeContent;
          // The base64 MIME text is decoded in memory and then copied into the caller's stream
          // synchronously, inside this iterator.
          using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(mimeContent.Value))) {
            AsyncOperations.Copy(stream, output, null).RunSynchronously();
          }
        }
        catch (System.Web.Services.Protocols.SoapException ex) {
          throw WebServiceHelper.ProcessException(ex);
        }
      }
    }
    #endregion

    #region Implementation of ISaveableItem
    public event AsyncCompletedEventHandler SetContentCompleted;

    public void SetContent(Stream stream, String contentType) {
      this.GetSetContentOperation(stream, contentType).RunSynchronously();
    }

    public void SetContentAsync(Stream stream, String contentType) {
      AsyncOperation operation = this.GetSetContentOperation(stream, contentType);
      operation.Completed += delegate (Object sender, AsyncCompletedEventArgs e) {
        OnSetContentCompleted(e);
      };
      operation.Run();
    }

    protected virtual void OnSetContentCompleted(AsyncCompletedEventArgs e) {
      if (this.SetContentCompleted != null) {
        this.SetContentCompleted(this, e);
      }
    }

    public virtual AsyncOperation GetSetContentOperation(Stream stream, String contentType) {
      return new AsyncOperation(nameof(Item.SetContent), this.SetContentInternal(stream), this._OperationTracker);
    }

    /// <summary>
    /// Copies the input into memory through a nested operation, stores it as base64 MIME content,
    /// and then runs a nested save. The contentType parameter is not used.
    /// </summary>
    private IEnumerable<OperationAction> SetContentInternal(Stream stream) {
      EWS.MimeContentType mimeContent = new EWS.MimeContentType();
      Byte[] content;
      using (MemoryStream tmp = new MemoryStream()) {
        yield return new NestedOperation(AsyncOperations.Copy(stream, tmp, null));
        content = tmp.ToArray();
      }
      mimeContent.Value = Convert.ToBase64String(content);
      mimeContent.CharacterSet = "UTF-8";
      this.ItemProperties.MimeContent = mimeContent;
      // Clearing pending modifications first means an update sends only the MIME content.
      this.Modifications.Reset();
      this.Modifications.Set<EWS.ItemType>(nameof(EWS.ItemType.MimeContent), true, mimeContent, EWS.UnindexedFieldURIType.itemMimeContent);
      // Create or update is chosen here, after the copy, from whether the item has an Id at this
      // point.
      yield return new NestedOperation(this.GetSaveOperation());
    }

    #endregion

    #region Not implemented Members
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public event EventHandler PropertiesChanged;
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public void EnableServersideNotifications() {
      throw new NotImplementedException();
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public void EnableServersideNotificationsAsync() {
      throw new NotImplementedException();
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public AsyncOperation GetEnableServersideNotificationsOperation() {
      throw new NotImplementedException();
    }

    public Boolean EnableSaveChecksAndDefaultValues {
      get {
        return this._EnableSaveChecksAndDefaultValues;
      }
      set {
        this._EnableSaveChecksAndDefaultValues = value;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public SolbeNex.Exchange.Security.ItemSecurity GetSecurity() {
      throw new NotImplementedException();
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public IList<IPropertyDefinition> PropertiesToLoad {
      get {
        throw new NotImplementedException();
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public void ResetSecurityDescriptor() {
      throw new NotImplementedException();
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public void ResetSecurityDescriptorAsync() {
      throw new NotImplementedException();
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public void SetSecurity(SolbeNex.Exchange.Security.ItemSecurity security) {
      throw new NotImplementedException();

    }

    public bool? IsHidden {
      get {
        return false;
      }
      set {
      }
    }

    /// <summary>
    /// Kept in the extended-property collection, so changes are saved through
    /// GetModifiedExtendedProperties.
    /// </summary>
    public LastVerbExcecuted? LastVerbExecuted {
      get { return Properties.GetPropertyValue(WellknownProperties.Item.LastVerbExecuted); }
      set { Properties.SetPropertyValue(WellknownProperties.Item.LastVerbExecuted, value); }
    }

    public DateTime? LastVerbExecutionTime {
      get { return Properties.GetPropertyValue(WellknownProperties.Item.LastVerbExecutedOn); }
      set { Properties.SetPropertyValue(WellknownProperties.Item.LastVerbExecutedOn, value); }
    }

    public IconIndex? IconIndex {
      get { return Properties.GetPropertyValue(WellknownProperties.Item.IconIndex); }
      set { Properties.SetPropertyValue(WellknownProperties.Item.IconIndex, value); }
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.Copy(IFolder destinationFolder, OverwriteOption option) {
      this.Copy(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.CopyAsync(IFolder destinationFolder, OverwriteOption option) {
      this.CopyAsync(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.Move(IFolder destinationFolder, String newName, OverwriteOption option) {
      this.Move(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.Move(IFolder destinationFolder, OverwriteOption option) {
      this.Move(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.MoveAsync(IFolder destinationFolder, String newName, OverwriteOption option) {
      this.MoveAsync(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    void IItem.MoveAsync(IFolder destinationFolder, OverwriteOption option) {
      this.MoveAsync(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    AsyncOperation IItem.GetCopyOperation(IFolder destinationFolder, String newName, OverwriteOption option) {
      return this.GetCopyOperation(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]

    AsyncOperation IItem.GetCopyOperation(IFolder destinationFolder, OverwriteOption option) {
      return this.GetCopyOperation(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    AsyncOperation IItem.GetMoveOperation(IFolder destinationFolder, String newName, OverwriteOption option) {
      return this.GetMoveOperation(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    AsyncOperation IItem.GetMoveOperation(IFolder destinationFolder, OverwriteOption option) {
      return this.GetMoveOperation(EntityProvider.Unwrap<Folder>(destinationFolder));
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    AsyncOperation IItem.GetRenameOperation(String newName) {
      throw new NotImplementedException();
    }
    #endregion

  }
}
