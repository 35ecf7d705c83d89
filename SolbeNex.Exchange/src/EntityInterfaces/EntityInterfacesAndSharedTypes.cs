/*
 * Defines the contracts and shared types for working with Exchange entities: stored items, item
 * collections, mailboxes, messages, meeting messages, tasks, users and searchers, plus delegates
 * for creating items and permission bit masks. Most actions on these interfaces come in three
 * matching shapes: a blocking method, an Async method paired with a Completed event, and a
 * Get…Operation method returning an AsyncOperation. The flag enums give each permission a bit and
 * build named composite rights from them, and the remaining enums and constants list request
 * stages, recurrence kinds, recipient kinds and form-based sign-in paths.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices;
using SolbeNex.Data;

namespace SolbeNex.Exchange.EntityInterfaces
{
    /// <summary>
    /// Contract for a single stored item: a property bag, content as a stream, security, and copy,
    /// move, delete, save and refresh. Save, Delete, Refresh, Copy, Move, GetContent, SetContent
    /// and EnableServersideNotifications each come as a blocking call, an Async call with a
    /// Completed event, and an operation form. Rename appears only as GetRenameOperation, so no
    /// blocking or event-based rename is declared here.
    /// </summary>
    public interface IItem
    {
        event System.EventHandler PropertiesChanged;
        event System.ComponentModel.AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
        void EnableServersideNotifications();
        void EnableServersideNotificationsAsync();
        /// <summary>
        /// Operation form of the notification setup, returned as an AsyncOperation instead of being
        /// run at once.
        /// </summary>
        SolbeNex.Threading.AsyncOperation GetEnableServersideNotificationsOperation();
        bool EnableSaveChecksAndDefaultValues { get; set; }
        SolbeNex.Exchange.Connection Connection { get; }
        /// <summary>
        /// Nullable flags and dates like this one let an item report null instead of a default such
        /// as false or DateTime.MinValue.
        /// </summary>
        System.Nullable<bool> IsFromMe { get; set; }
        System.Nullable<bool> IsResend { get; set; }
        SolbeNex.Exchange.EntityInterfaces.IMailbox AssociatedMailbox { get; set; }
        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;
        SolbeNex.Exchange.Security.ItemSecurity GetSecurity();
        string Id { get; }
        /// <summary>
        /// The list is get-only, so callers add or remove definitions in place rather than
        /// assigning a new list.
        /// </summary>
        System.Collections.Generic.IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad { get; }
        void ResetSecurityDescriptor();
        void ResetSecurityDescriptorAsync();
        event System.ComponentModel.AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;
        void SetSecurity(SolbeNex.Exchange.Security.ItemSecurity security);
        SolbeNex.Threading.AsyncOperation GetSaveOperation();
        void Copy(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        /// <summary>
        /// Only the content-reading forms take a userState object; the SetContent forms do not.
        /// </summary>
        SolbeNex.Threading.AsyncOperation GetGetContentOperation(System.IO.Stream outputStream, object userState);
        void GetContent(System.IO.Stream outputStream);
        void GetContentAsync(System.IO.Stream outputStream, object userState);
        SolbeNex.Threading.AsyncOperation GetSetContentOperation(System.IO.Stream stream, string contentType);
        void SetContent(System.IO.Stream stream, string contentType);
        void SetContentAsync(System.IO.Stream stream, string contentType);
        event System.ComponentModel.AsyncCompletedEventHandler GetContentCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler SetContentCompleted;
        void CopyAsync(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        /// <summary>
        /// Move and MoveAsync have overloads with and without a newName, while Copy and CopyAsync
        /// have no newName overload; a renamed copy can only be made through GetCopyOperation.
        /// </summary>
        void Move(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, string newName, SolbeNex.Exchange.OverwriteOption option);
        void Move(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        void MoveAsync(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, string newName, SolbeNex.Exchange.OverwriteOption option);
        void MoveAsync(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        SolbeNex.Threading.AsyncOperation GetCopyOperation(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, string newName, SolbeNex.Exchange.OverwriteOption option);
        SolbeNex.Threading.AsyncOperation GetCopyOperation(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        SolbeNex.Threading.AsyncOperation GetDeleteOperation();
        SolbeNex.Threading.AsyncOperation GetMoveOperation(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, string newName, SolbeNex.Exchange.OverwriteOption option);
        SolbeNex.Threading.AsyncOperation GetMoveOperation(SolbeNex.Exchange.EntityInterfaces.IFolder destinationFolder, SolbeNex.Exchange.OverwriteOption option);
        SolbeNex.Threading.AsyncOperation GetRenameOperation(string newName);
        event System.ComponentModel.AsyncCompletedEventHandler CopyCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler MoveCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler SaveCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler DeleteCompleted;
        /// <summary>
        /// Properties is the general property collection, alongside the typed members such as
        /// Subject and Received that follow.
        /// </summary>
        SolbeNex.Data.PropertyCollection Properties { get; }
        SolbeNex.Exchange.EntityInterfaces.IAttachmentCollection Attachments { get; }
        void Refresh();
        void RefreshAsync();
        SolbeNex.Threading.AsyncOperation GetRefreshOperation();
        void Save();
        void SaveAsync();
        void Delete();
        void DeleteAsync();
        string Subject { get; set; }
        string ItemClass { get; set; }
        System.Nullable<bool> IsHidden { get; set; }
        System.Nullable<SolbeNex.Exchange.Sensitivity> Sensitivity { get; set; }
        System.Nullable<DateTime> Received { get; set; }
        string TextBody { get; set; }
        string HtmlBody { get; set; }
        /// <summary>
        /// Size, Created, IsUnmodified, MessageHeaders, ReminderIsSet and HasAttachments are
        /// get-only, so they can be read through this interface but not assigned.
        /// </summary>
        System.Nullable<int> Size { get; }
        System.Collections.Generic.IList<string> Categories { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] get; }
        System.Nullable<Importance> Importance { get; set; }
        string InReplyTo { get; set; }
        System.Nullable<bool> IsSubmitted { get; set; }
        System.Nullable<bool> IsDraft { get; set; }
        System.Nullable<bool> IsUnmodified { get; }
        string MessageHeaders { get; }
        System.Nullable<DateTime> Sent { get; set; }
        System.Nullable<DateTime> Created { get; }
        System.Nullable<DateTime> ReminderDueBy { get; set; }
        System.Nullable<bool> ReminderIsSet { get; }
        System.Nullable<int> ReminderMinutesBeforeStart { get; set; }
        System.Nullable<bool> HasAttachments { get; }
        System.Nullable<LastVerbExcecuted> LastVerbExecuted { get; set; }
        System.Nullable<DateTime> LastVerbExecutionTime { get; set; }
        System.Nullable<SolbeNex.Exchange.IconIndex> IconIndex { get; set; }
    }

    /// <summary>
    /// Contract for a queryable set of items. It enumerates without a generic type and exposes
    /// items by position or by name. It carries query settings (date range, filter options, scope,
    /// property scope, constraints, ordering, item classes) together with Refresh, whose progress
    /// is reported through RefreshProgressChanged.
    /// </summary>
    public interface IItemCollection : System.Collections.IEnumerable
    {
        event System.EventHandler ContentChanged;
        event System.ComponentModel.AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;
        event System.EventHandler<SolbeNex.Exchange.FindProgressChangedEventArgs> RefreshProgressChanged;
        int Count { get; }
        SolbeNex.Exchange.DateRange DateRange { get; set; }
        void EnableServersideNotifications();
        void EnableServersideNotificationsAsync();
        SolbeNex.Threading.AsyncOperation GetEnableServersideNotificationsOperation();
        SolbeNex.Exchange.ItemFilterOptions FilterOptions { get; set; }
        /// <summary>
        /// Two indexers: one takes a position from zero up to Count, the other a string name.
        /// </summary>
        SolbeNex.Exchange.EntityInterfaces.IItem this[int index] { get; }
        SolbeNex.Exchange.EntityInterfaces.IItem this[string name] { get; }
        System.Collections.Generic.IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad { get; }
        SolbeNex.Exchange.SearchScope Scope { get; set; }
        SolbeNex.Exchange.PropertyScope PropertyScope { get; set; }
        SolbeNex.Expressions.Expression Constraints { get; set; }
        string OrderBy { get; set; }
        /// <summary>
        /// Item classes can be added either as a .NET type or as a message class string.
        /// </summary>
        void AddItemClass(System.Type itemType);
        void AddItemClass(string outlookMessageClass);
        void Refresh();
        void RefreshAsync();
        SolbeNex.Threading.AsyncOperation GetRefreshOperation();
        /// <summary>
        /// Add takes the item type and returns the new item as an IItem.
        /// </summary>
        SolbeNex.Exchange.EntityInterfaces.IItem Add(System.Type itemType);
        SolbeNex.Exchange.Connection Connection { get; }
        SolbeNex.Exchange.EntityInterfaces.IMailbox AssociatedMailbox { get; set; }
    }

    /// <summary>
    /// A mailbox is also a folder, since it extends IFolder. It adds well-known folders as
    /// properties, a NewMail event, and batch sending of several messages in one call.
    /// DefaultFoldersAreAvailable is a separate flag that callers can read next to the folder
    /// properties.
    /// </summary>
    public interface IMailbox : SolbeNex.Exchange.EntityInterfaces.IFolder
    {
        event EventHandler NewMail;
        event System.ComponentModel.AsyncCompletedEventHandler SendCompleted;
        bool DefaultFoldersAreAvailable { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Calendar { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Contacts { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder DeletedItems { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Drafts { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Inbox { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Journal { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder JunkMail { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Notes { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Outbox { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder SentItems { get; }
        SolbeNex.Exchange.EntityInterfaces.IFolder Tasks { get; }
        /// <summary>
        /// The operation and Async send forms take a userState; the blocking Send does not.
        /// saveInSentItems is passed once and covers every message in the batch.
        /// </summary>
        SolbeNex.Threading.AsyncOperation GetSendOperation(IEnumerable<SolbeNex.Exchange.EntityInterfaces.IMessageItem> items, bool saveInSentItems, object userState);
        void Send(IEnumerable<SolbeNex.Exchange.EntityInterfaces.IMessageItem> items, bool saveInSentItems);
        void SendAsync(IEnumerable<SolbeNex.Exchange.EntityInterfaces.IMessageItem> items, bool saveInSentItems, object userState);
    }

    /// <summary>
    /// Meeting-related messages: timing, location, organizer, recurrence and response details on
    /// top of the message contract. Listing IItem again is redundant, because IMessageItem already
    /// extends it.
    /// </summary>
    public interface IMeetingMessageItem : SolbeNex.Exchange.EntityInterfaces.IMessageItem, SolbeNex.Exchange.EntityInterfaces.IItem
    {
        System.Nullable<SolbeNex.Exchange.ResponseType> ResponseType { get; set; }
        System.Nullable<DateTime> StartDate { get; set; }
        System.Nullable<DateTime> EndDate { get; set; }
        System.Nullable<bool> IsAllDayEvent { get; set; }
        System.Nullable<SolbeNex.Exchange.FreeBusyStatus> FreeBusyStatus { get; set; }
        string Location { get; set; }
        string When { get; set; }
        System.Nullable<bool> IsMeeting { get; set; }
        System.Nullable<bool> IsCancelled { get; }
        System.Nullable<bool> IsRecurring { get; set; }
        SolbeNex.Exchange.EmailAddress Organizer { get; set; }
        /// <summary>
        /// Duration is declared next to StartDate and EndDate as its own settable nullable member.
        /// </summary>
        System.Nullable<TimeSpan> Duration { get; set; }
        string TimeZone { get; set; }
        System.Nullable<DateTime> ReplyTime { get; set; }
        System.Nullable<SolbeNex.Exchange.AppointmentState> State { get; set; }
        System.Nullable<bool> AllowNewTimeProposal { get; set; }
        System.Nullable<bool> IsOnlineMeeting { get; set; }
        string MeetingWorkspaceUrl { get; set; }
        string NetShowUrl { get; set; }
    }

    /// <summary>
    /// Adds no members, so its only role is as a separate type that code can test for or cast to.
    /// </summary>
    public interface IMeetingCancellationItem : SolbeNex.Exchange.EntityInterfaces.IMeetingMessageItem
    {
    }

    /// <summary>
    /// Meeting requests add only the free/busy status the sender intends.
    /// </summary>
    public interface IMeetingRequestItem : SolbeNex.Exchange.EntityInterfaces.IMeetingMessageItem, SolbeNex.Exchange.EntityInterfaces.IMessageItem, SolbeNex.Exchange.EntityInterfaces.IItem
    {
        System.Nullable<SolbeNex.Exchange.FreeBusyStatus> IntendedFreeBusyStatus { get; set; }
    }

    /// <summary>
    /// Message contract: sending a single item, sender and recipient lists, receipts, read state
    /// and conversation threading. The recipient lists are get-only, so recipients are changed in
    /// place. IMailbox.Send is the batch counterpart of this per-item Send.
    /// </summary>
    public interface IMessageItem : SolbeNex.Exchange.EntityInterfaces.IItem
    {
        event System.ComponentModel.AsyncCompletedEventHandler SendCompleted;
        void Send(bool saveInSentItems);
        void SendAsync(bool saveInSentItems);
        SolbeNex.Threading.AsyncOperation GetSendOperation(bool saveInSentItems);
        SolbeNex.Exchange.EmailAddress Sender { get; set; }
        System.Collections.Generic.IList<SolbeNex.Exchange.EmailAddress> ToRecipients { get; }
        System.Collections.Generic.IList<SolbeNex.Exchange.EmailAddress> CcRecipients { get; }
        System.Collections.Generic.IList<SolbeNex.Exchange.EmailAddress> BccRecipients { get; }
        System.Nullable<bool> IsReadReceiptRequested { get; set; }
        System.Nullable<bool> IsDeliveryReceiptRequested { get; set; }
        System.Nullable<bool> IsRead { get; set; }
        /// <summary>
        /// The byte array is get-only at the property level only; nothing in this declaration stops
        /// a caller from changing its elements.
        /// </summary>
        byte[] ConversationIndex { get; }
        string ConversationTopic { get; set; }
        SolbeNex.Exchange.EmailAddress From { get; set; }
        string InternetMessageId { get; set; }
        System.Nullable<bool> IsResponseRequested { get; set; }
        string References { get; set; }
        System.Collections.Generic.IList<SolbeNex.Exchange.EmailAddress> ReplyTo { get; }
        System.Nullable<int> SpamConfidenceLevel { get; }
    }

    /// <summary>
    /// Contract for a paged search. FindPage and FindAll run the search, CurrentPage and PageSize
    /// track paging, and SearchCompleted is a flag that callers can read. Found items are gathered
    /// in SearchResult. Unlike the other interfaces, its operation forms are typed
    /// AsyncOperation&lt;FindProgress&gt;.
    /// </summary>
    public interface ISearcher
    {
        System.Collections.Generic.IList<SolbeNex.Exchange.EntityInterfaces.IItem> SearchResult { get; }
        SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.FindProgress> GetFindPageOperation();
        SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.FindProgress> GetFindAllOperation();
        SolbeNex.Exchange.PropertyScope PropertyScope { get; set; }
        event System.ComponentModel.AsyncCompletedEventHandler FindCompleted;
        event EventHandler<SolbeNex.Exchange.FindProgressChangedEventArgs> FindProgressChanged;
        int CurrentPage { get; }
        SolbeNex.Exchange.DateRange DateRange { get; set; }
        bool SearchCompleted { get; }
        /// <summary>
        /// Extra roots are held as Uri values in a get-only list, so callers add to it in place.
        /// </summary>
        System.Collections.Generic.IList<System.Uri> AdditionalSearchRoots { get; }
        SolbeNex.Exchange.SearchScope Scope { get; set; }
        SolbeNex.Expressions.Expression Constraints { get; set; }
        string OrderBy { get; set; }
        System.Collections.Generic.IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad { get; }
        int PageSize { get; set; }
        void FindAll();
        void FindPage();
        void FindAllAsync();
        void FindPageAsync();
        string Id { get; }
        SolbeNex.Exchange.Connection Connection { get; }
        void AddItemClass(System.Type itemType);
    }

    /// <summary>
    /// Task item contract: work amounts, dates, delegation, recurrence, status and completion.
    /// SetComplete takes the completion date as an argument, while IsComplete itself is read-only.
    /// </summary>
    public interface ITaskItem : SolbeNex.Exchange.EntityInterfaces.IItem
    {
        string Role { get; set; }
        System.Nullable<int> ActualWork { get; set; }
        System.Nullable<DateTime> AssignedTime { get; set; }
        SolbeNex.Exchange.Recurrence Recurrence { get; set; }
        string BillingInformation { get; set; }
        System.Nullable<int> ChangeCount { get; set; }
        System.Collections.Generic.IList<string> Companies { get; }
        System.Nullable<DateTime> CompleteDate { get; set; }
        System.Collections.Generic.IList<string> Contacts { get; }
        System.Nullable<SolbeNex.Exchange.TaskDelegationState> DelegationState { get; set; }
        string Delegator { get; set; }
        System.Nullable<DateTime> DueDate { get; set; }
        System.Nullable<int> IsAssignmentEditable { get; set; }
        System.Nullable<bool> IsComplete { get; }
        System.Nullable<bool> IsRecurring { get; set; }
        System.Nullable<bool> IsTeamTask { get; set; }
        string Mileage { get; set; }
        string Owner { get; set; }
        /// <summary>
        /// PercentComplete is a double rather than an int.
        /// </summary>
        System.Nullable<double> PercentComplete { get; set; }
        System.Nullable<DateTime> StartDate { get; set; }
        System.Nullable<SolbeNex.Exchange.TaskStatus> Status { get; set; }
        string StatusDescription { get; set; }
        System.Nullable<int> TotalWork { get; set; }
        void SetComplete(DateTime dateCompleted);
    }

    /// <summary>
    /// Directory user contract built on IAddressListEntry: identity, contact fields, lists of other
    /// phone numbers, and links to the user's mailbox and free/busy item. Refresh, its Async form
    /// with RefreshCompleted, and its operation form reload the entry. RefreshOptions and
    /// PropertiesToLoad are members alongside them.
    /// </summary>
    public interface IUser : SolbeNex.Exchange.IAddressListEntry
    {
        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;
        System.Collections.Generic.IList<string> ProxyAddresses { get; }
        SolbeNex.Exchange.EntityInterfaces.IFreeBusyItem Availabiltity { get; }
        SolbeNex.Exchange.EntityInterfaces.IMailbox Mailbox { get; }
        SolbeNex.Exchange.UserRefreshOptions RefreshOptions { get; set; }
        /// <summary>
        /// LegacyExchangeDistinguishedName and NT4AccountName are get-only, unlike the settable
        /// profile fields around them.
        /// </summary>
        string LegacyExchangeDistinguishedName { get; }
        string DisplayName { get; set; }
        string Country { get; set; }
        string Company { get; set; }
        string NT4AccountName { get; }
        string Department { get; set; }
        string Description { get; set; }
        string FaxNumber { get; set; }
        string FirstName { get; set; }
        string HomePhone { get; set; }
        string Initials { get; set; }
        string IPPhone { get; set; }
        string City { get; set; }
        string MailAddress { get; set; }
        string Manager { get; set; }
        string MobilePhone { get; set; }
        System.Collections.Generic.IList<string> OtherFaxNumbers { get; }
        System.Collections.Generic.IList<string> OtherHomeNumbers { get; }
        System.Collections.Generic.IList<string> OtherIPPhoneNumbers { get; }
        System.Collections.Generic.IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad { get; }
        System.Collections.Generic.IList<string> OtherMobilePhoneNumbers { get; }
        System.Collections.Generic.IList<string> OtherPagerNumbers { get; }
        System.Collections.Generic.IList<string> OtherTelephoneNumbers { get; }
        string PagerNumber { get; set; }
        string Office { get; set; }
        string PostalCode { get; set; }
        string LastName { get; set; }
        string PostOfficeBox { get; set; }
        string State { get; set; }
        string StreetAddress { get; set; }
        string TelephoneNumber { get; set; }
        string Title { get; set; }
        string OtherWebPage { get; set; }
        string UserPrincipalName { get; set; }
        string WebPage { get; set; }
        void Refresh();
        void RefreshAsync();
        SolbeNex.Threading.AsyncOperation GetRefreshOperation();
    }

}
namespace SolbeNex.Exchange.ExchangeWebServices
{
    /// <summary>
    /// Creates an Item for an existing server item from its ItemIdType and the connection.
    /// </summary>
    public delegate Item ExistingItemCreationStrategy(ItemIdType id, Connection connection);
    /// <summary>
    /// Creates a new Item from the folder that will contain it.
    /// </summary>
    public delegate Item NewItemCreationStrategy(Folder parentFolder);
}
namespace SolbeNex.Exchange.Extensibility
{
    /// <summary>
    /// Property definition that carries a web services path element. Read takes an
    /// ExtendedPropertyType and a PropertyCollection. GetExtendedPropertyModification returns an
    /// ExtendedPropertyType built from a PropertyCollection.
    /// </summary>
    public interface IExchangePropertyDefinition : SolbeNex.Data.IPropertyDefinition, IEquatable<SolbeNex.Data.IPropertyDefinition>
    {
        Microsoft.Exchange.WebServices.BasePathToElementType WebServicesId { get; }
        void Read(Microsoft.Exchange.WebServices.ExtendedPropertyType property, SolbeNex.Data.PropertyCollection properties);
        Microsoft.Exchange.WebServices.ExtendedPropertyType GetExtendedPropertyModification(SolbeNex.Data.PropertyCollection properties);
    }

    /// <summary>
    /// Returns an untyped object built from a string id and a connection.
    /// </summary>
    public delegate object ImplementationCreationStrategy(string id, SolbeNex.Exchange.Connection connection);
}
namespace SolbeNex.Exchange.Security
{
    /// <summary>
    /// Folder permission flags. Each member other than None is one bit, from 0x1 up to 0x400, so
    /// they combine with bitwise or. For example, Read | EditOwn is 0x08 | 0x10 = 0x18.
    /// </summary>
    [FlagsAttribute()]
    public enum AccessMasks
    {
        None = 0,
        FolderVisible = 0x00000001,
        FolderContact = 0x00000002,
        FolderOwner = 0x00000004,
        Read = 0x00000008,
        EditOwn = 0x00000010,
        EditAny = 0x00000020,
        DeleteOwn = 0x00000040,
        DeleteAny = 0x00000080,
        CreateSubFolder = 0x00000100,
        CreateItems = 0x00000200,
        Special = 0x00000400
    }
    /// <summary>
    /// Role values run from 0 to 10 and are not flags, so a value names one role and must not be
    /// or-ed with another.
    /// </summary>
    public enum AccessRole
    {
        None = 0,
        PublishingEditor = 1,
        Editor = 2,
        PublishingAuthor = 3,
        Author = 4,
        NonEditingAuthor = 5,
        Reviewer = 6,
        Contributor = 7,
        Owner = 8,
        FolderVisible = 9,
        Special = 10
    }
    /// <summary>
    /// Folder access rights as raw bits plus aliases and composites. FolderVisible works out to
    /// 0x00100000 | 0x00020000 | 0x80 | 0x20 | 0x08 | 0x01 = 0x001200A9, FolderOwner to 0x000D4910,
    /// and All to 0x001FC9FF, which leaves 0x200 and 0x400 unused. Names such as FolderOwner also
    /// exist in AccessMasks with different values, so casting one enum to the other does not carry
    /// their meaning over.
    /// </summary>
    [FlagsAttribute()]
    public enum FolderAccessMasks
    {
        None = 0x00000000,
        ListContents = 0x00000001,
        CreateItem = 0x00000002,
        CreateContainer = 0x00000004,
        ReadProperty = 0x00000008,
        WriteProperty = 0x00000010,
        WriteOwnProperties = 0x00000020,
        DeleteOwnItem = 0x00000040,
        ReadAttributes = 0x00000080,
        WriteAttributes = 0x00000100,
        ViewItems = 0x00000800,
        Owner = 0x00004000,
        Contact = 0x00008000,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        WriteSecurityDescriptor = 0x00040000,
        WriteOwner = 0x00080000,
        Synchronize = 0x00100000,
        /// <summary>
        /// These aliases share a value with another member, so ToString on such a value may print
        /// either name.
        /// </summary>
        CreateItems = CreateItem,
        ReadItems = ViewItems,
        CreateSubfolder = CreateContainer,
        FolderOwner = Owner | WriteOwner | WriteSecurityDescriptor | Delete |
            ReadItems | WriteAttributes | WriteProperty,
        FolderContact = Contact,
        FolderVisible = Synchronize | ReadControl | ReadAttributes | WriteOwnProperties |
            ReadProperty | ListContents,
        All = ListContents | CreateItem | CreateContainer | ReadProperty | WriteProperty |
            WriteOwnProperties | DeleteOwnItem | ReadAttributes | WriteAttributes |
            ViewItems | Owner | Contact | Delete | ReadControl | WriteSecurityDescriptor |
            WriteOwner | Synchronize
    }
    /// <summary>
    /// Item access rights as raw bits plus predefined composites. ReadItem works out to 0x001208A9,
    /// EditAny to 0x001E0116 and All to 0x001F0FBF. DeleteOwnItem here is 0x400, while the member
    /// with the same name in FolderAccessMasks is 0x40, so the bits of the two enums must not be
    /// mixed.
    /// </summary>
    [FlagsAttribute()]
    public enum ItemAccessMasks
    {
        None = 0,
        ReadBody = 0x00000001,
        WriteBody = 0x00000002,     // Edit
        AppendMessage = 0x00000004,
        ReadProperty = 0x00000008,
        WriteProperty = 0x00000010,
        Execute = 0x00000020,
        ReadAttributes = 0x00000080,
        WriteAttributes = 0x00000100,
        WriteOwnProperty = 0x00000200,
        DeleteOwnItem = 0x00000400,
        ViewItem = 0x00000800,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        WriteSecurityDescriptor = 0x00040000,
        WriteOwner = 0x00080000,
        Synchronize = 0x00100000,
        // Predefined View Rights            
        ReadItem = ViewItem | Synchronize | ReadControl | ReadBody |            // Read Only
            ReadProperty | Execute | ReadAttributes,
        /// <summary>
        /// EditOwn, DeleteOwn and DeleteAny are single-bit aliases, so testing for them checks
        /// exactly one bit.
        /// </summary>
        EditOwn = WriteOwnProperty,                    // Edit own items
        EditAny = Synchronize |                            // Edit any item
            WriteOwner |
            WriteSecurityDescriptor |
            ReadControl |
            WriteAttributes |
            WriteProperty |
            AppendMessage |
            WriteBody,
        DeleteOwn = DeleteOwnItem,                        // Delete own items
        DeleteAny = Delete,                            // Delete any item
        /// <summary>
        /// Several names in this union already belong to EditAny or are aliases, so repeating them
        /// does not change the value.
        /// </summary>
        All = EditAny |
                    Execute |
                    ReadBody |
                    ReadControl |
                    ReadProperty |
                    ReadAttributes |
                    WriteAttributes |
                    WriteBody |
                    WriteOwner |
                    WriteOwnProperty |
                    WriteProperty |
                    WriteSecurityDescriptor |
                    AppendMessage |
                    Delete |
                    DeleteOwn |
                    EditOwn |
                    ViewItem |
                    Synchronize |
                    DeleteAny
    }
    /// <summary>
    /// Unknown is 0 and the members after it take 1 through 4 implicitly, so
    /// default(SidAccountType) is Unknown.
    /// </summary>
    internal enum SidAccountType
    {
        Unknown = 0,
        User,
        Anonymous,
        Group,
        Everyone
    }
}
namespace SolbeNex.Exchange.WebDav.RecurrenceManagement
{
    /// <summary>
    /// Values are implicit, from Daily = 0 to Yearly = 3, so default(RecurrenceType) is Daily.
    /// </summary>
    internal enum RecurrenceType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
namespace SolbeNex.Exchange.WebDav.Request
{
    /// <summary>
    /// Relative sign-in paths for the two web-access layouts. Neither starts with a slash, so new
    /// Uri(baseUri, path) keeps a base that ends in a slash and replaces the last segment of one
    /// that does not. As constants, their text is copied into calling assemblies when those are
    /// compiled.
    /// </summary>
    internal static class FormbasedAuthenticationPaths
    {
        /// <summary>   
        /// Path to OWA 2007 authentication dll relative to the OWA Uri.
        /// </summary>
        public const string Exchange2007Path = @"owa/auth/owaauth.dll";
        /// <summary>
        /// Path to OWA 2003/2000 authentication dll relative to the OWA Uri.
        /// </summary>
        public const string LegacyAuthorizationPath = @"exchweb/bin/auth/owaauth.dll";
    }
    /// <summary>
    /// Stages take the values 0 through 4 in declaration order, and None is the default value.
    /// </summary>
    public enum RequestStatus
    {
        None,
        Initializing,
        PerformingFormbasedAuthentication,
        SendingRequest,
        ReceivingResponse,
    }
}
namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Wraps an already-fetched SimpleItem as an Item.
    /// </summary>
    public delegate Item CreateExistingItemStrategy(SimpleItem item);
    /// <summary>
    /// Builds a new Item for the given parent folder.
    /// </summary>
    public delegate Item CreateNewItemStrategy(Folder parentFolder);
    /// <summary>
    /// Opens an existing Item from its string id and a connection.
    /// </summary>
    public delegate Item OpenExistingItemStrategy(string id, Connection connection);
    /// <summary>
    /// Plain values 0 through 3, not flags, so All is a separate value and not the combined bits of
    /// Added, Existing and Removed.
    /// </summary>
    public enum RecipientType
    {
        All,
        Added,
        Existing,
        Removed,
    }
}
