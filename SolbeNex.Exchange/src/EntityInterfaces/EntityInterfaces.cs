/*
 * Public contracts for Exchange entities: address lists, attachments and their collection,
 * calendar, contact and distribution-list items, folders and folder collections, free/busy data
 * and directory groups. Most long-running actions come as a trio: a blocking method, an ...Async
 * method and a Get...Operation method returning an AsyncOperation, next to a matching ...Completed
 * event of AsyncCompletedEventHandler type. Folders and groups pair a PropertyCollection with a
 * PropertiesToLoad list of property definitions. Entities link through members: folders expose
 * item and subfolder collections and a mailbox, and distribution lists hold address list entries.
 */
using SolbeNex.Data;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.Security;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.EntityInterfaces
{
    /// <summary>
    /// Named address list whose entries are exposed by Members; FindMembers, in its blocking, Async
    /// or operation form, gets those entries, and SearchMode is the mode that search uses, so it is
    /// set before the call.
    /// </summary>
    public interface IAddressList
    {
        /// <summary>
        /// Handlers receive AsyncCompletedEventArgs, which carry Error, Cancelled and UserState for
        /// the finished work.
        /// </summary>
        event AsyncCompletedEventHandler FindMembersCompleted;

        /// <summary>
        /// Gets or sets the search mode used to find members.
        /// </summary>
        SolbeNex.DirectoryServices.SearchMode SearchMode { get; set; }

        /// <summary>
        /// Gets the name of the address list.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a list of <see cref="IAddressListEntry"/> objects pointing to the entries of this address list.
        /// </summary>
        IList<IAddressListEntry> Members { get; }

        /// <summary>
        /// Gets the entries of the address list.
        /// </summary>
        void FindMembers();

        /// <summary>
        /// Asynchronously invokes <see cref="M:FindMembers"/>.
        /// </summary>
        void FindMembersAsync();

        /// <summary>
        /// Gets an asynchronous operation to find the entries of the address list.
        /// </summary>
        AsyncOperation GetFindMembersOperation();
    }

    /// <summary>
    /// One attachment: header values, WebDAV properties and a byte size describe it, and its
    /// content is read by writing it into a stream the caller supplies.
    /// </summary>
    public interface IAttachment
    {
        /// <summary>
        /// The userState handed to DownloadAsync or GetDownloadOperation is the state associated
        /// with that operation, so one handler can tell concurrent downloads apart.
        /// </summary>
        event AsyncCompletedEventHandler DownloadCompleted;

        /// <summary>
        /// Gets the value of the Content-Disposition header, if any.
        /// </summary>
        string ContentDisposition { get; }

        /// <summary>
        /// Gets the value of the Content-Type header, if any.
        /// </summary>
        string ContentType { get; }

        /// <summary>
        /// Gets the <see cref="PropertyCollection"/> containing the WebDAV properties of this attachment.
        /// </summary>
        PropertyCollection Properties { get; }

        /// <summary>
        /// Gets the size of the contents of the attachment in bytes.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Gets the name of the attachment.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get an asynchronous operation to download the contents of the attachment and write it to a given output stream.
        /// </summary>
        /// <param name="outputStream">The stream to write the contents of the attachment to.</param>
        /// <param name="userState">The state information to associate with this operation.</param>
        /// <returns>The asynchronous operation to download the attachment contents.</returns>
        AsyncOperation GetDownloadOperation(Stream outputStream, object userState);

        /// <summary>
        /// Download the contents of the attachment and write it to a given output stream.
        /// </summary>
        /// <param name="outputStream">The stream to write the contents of the attachment to.</param>
        void Download(Stream outputStream);

        /// <summary>
        /// Download the contents of the attachment and write it to a given output stream asynchronously.
        /// </summary>
        /// <param name="outputStream">The stream to write the contents of the attachment to.</param>
        void DownloadAsync(Stream outputStream, object userState);
    }

    /// <summary>
    /// Indexed, enumerable set of attachments; an addition takes a name, a content stream and a
    /// content type, and removal works by instance or by position.
    /// </summary>
    public interface IAttachmentCollection : System.Collections.Generic.IEnumerable<EntityInterfaces.IAttachment>
    {
        event AsyncCompletedEventHandler AddCompleted;
        event AsyncCompletedEventHandler RefreshCompleted;
        event AsyncCompletedEventHandler RemoveCompleted;

        /// <summary>
        /// Count and the int indexer give positional access, so RemoveAt(index) refers to the same
        /// ordering as this[index].
        /// </summary>
        int Count { get; }
        EntityInterfaces.IAttachment this[int index] { get; }

        /// <summary>
        /// Takes the same inputs as Add plus a userState, which is associated with the returned
        /// operation.
        /// </summary>
        AsyncOperation GetAddOperation(string name, Stream stream, string contentType, object userState);
        void Add(string name, Stream stream, string contentType);
        void AddAsync(string name, Stream stream, string contentType, object userState);
        /// <summary>
        /// Refresh, unlike Add and Remove, takes no userState in any of its forms.
        /// </summary>
        AsyncOperation GetRefreshOperation();
        void Refresh();
        void RefreshAsync();
        AsyncOperation GetRemoveOperation(EntityInterfaces.IAttachment attachment, object userState);
        void Remove(EntityInterfaces.IAttachment attachment);
        /// <summary>
        /// Removal by position has blocking and Async forms but no operation factory, and
        /// RemoveCompleted is the only removal event declared.
        /// </summary>
        void RemoveAt(int index);
        void RemoveAtAsync(int index, object userState);
        void RemoveAsync(EntityInterfaces.IAttachment attachment, object userState);
    }

    /// <summary>
    /// Calendar item built on IItem, grouped into appointment timing and place, meeting state and
    /// attendees, and calendar assistant settings, with Cancel offered as a trio plus
    /// CancelCompleted.
    /// </summary>
    public interface ICalendarItem
        : IItem
    {
        /// <summary>
        /// These two options are non-nullable, whereas nearly every other scalar here is nullable,
        /// so null stays distinct from any real value such as false or zero.
        /// </summary>
        bool SaveMeetingRequestsInSentItems { get; set; }

        SendMeetingUpdatesAndCancellations SendMeetingUpdatesAndCancellations { get; set; }

        event AsyncCompletedEventHandler CancelCompleted;

        void Cancel();
        void CancelAsync();
        AsyncOperation GetCancelOperation();

        #region Appointment properties

        /// <summary>
        /// StartDate, EndDate and the later Duration are separate settable nullable members; the
        /// interface declares no relation among them.
        /// </summary>
        DateTime? StartDate { get; set; }
        DateTime? EndDate { get; set; }

        bool? IsAllDayEvent { get; set; }

        FreeBusyStatus? FreeBusyStatus { get; set; }

        string Location { get; set; }

        string When { get; set; }

        /// <summary>
        /// Recurrence is a reference type, so it can also be null.
        /// </summary>
        Recurrence Recurrence { get; set; }

        #endregion

        #region Meeting properties
        
        /// <summary>
        /// Meeting state that is get-only here: IsMeeting, IsCancelled, IsRecurring,
        /// MeetingRequestWasSent, CalendarItemType, MeetingId and SequenceNumber expose no setter.
        /// </summary>
        bool? IsMeeting { get; }
       
        bool? IsCancelled { get; }
        
        bool? IsRecurring { get; }
       
        bool? MeetingRequestWasSent { get; }
        
        bool? IsResponseRequested { get; set; }
        
        CalendarItemType? CalendarItemType { get; }
        
        string MeetingId { get;  }
        
        ResponseType? ResponseType { get; set; }

        EmailAddress Organizer { get; set; }

        /// <summary>
        /// The three attendee lists are get-only, so any change goes through the returned IList
        /// instances, not by replacing them.
        /// </summary>
        IList<Attendee> RequiredAttendees { get; }

        IList<Attendee> OptionalAttendees { get; }

        IList<Attendee> Resources { get; }

        TimeSpan? Duration { get; set; }

        string TimeZone { get; set; }

        DateTime? ReplyTime { get; set; }

        /// <summary>
        /// Get-only and nullable, so callers must handle a null sequence number.
        /// </summary>
        int? SequenceNumber { get; }

        AppointmentState? State { get; set; }

        #endregion

        #region Calendar Assistant properties

        int? ConferenceType { get; set; }

        bool? AllowNewTimeProposal { get; set; }
        
        bool? IsOnlineMeeting { get; set; }
        
        string MeetingWorkspaceUrl { get; set; }
        
        string NetShowUrl { get; set; }

        #endregion
    }

    /// <summary>
    /// Directory contact as an address list entry, made of settable address, phone and organisation
    /// strings, get-only lists of extra numbers, and Refresh as a trio with RefreshCompleted.
    /// </summary>
    public interface IContact : IAddressListEntry
    {
        #region Address properties
        
        string Country { get; set; }
        
        string Company { get; set; }
        
        string Department { get; set; }
        
        string Description { get; set; }
        
        string FaxNumber { get; set; }
        
        string FirstName { get; set; }
        
        string HomePhone { get; set; }
        
        string Initials { get; set; }
        
        string IPPhone { get; set; }

        string City { get; set; }

        string MailAddress { get; set; }
        
        string MobilePhone { get; set; }
        
        /// <summary>
        /// Every Other... number collection is get-only, so numbers are edited in the returned
        /// lists rather than by assigning a new list.
        /// </summary>
        IList<string> OtherFaxNumbers { get; }
        
        IList<string> OtherHomeNumbers { get; }
        
        IList<string> OtherIPPhoneNumbers { get; }
        
        IList<string> OtherMobilePhoneNumbers { get; }
        
        IList<string> OtherPagerNumbers { get; }
        
        IList<string> OtherTelephoneNumbers { get; }
        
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


        #endregion

        AsyncOperation GetRefreshOperation();
        void Refresh();
        void RefreshAsync();

        event AsyncCompletedEventHandler RefreshCompleted;

        /// <summary>
        /// Settable, unlike the Name inherited from IAddressListEntry, which has only a getter.
        /// </summary>
        string DisplayName { get; set; }
    }

    /// <summary>
    /// Contact stored as an item, so it is both an IItem and an address list entry; Email1 to
    /// Email3 are three fixed address slots, and addresses and phone numbers come as get-only
    /// objects.
    /// </summary>
    public interface IContactItem : IItem, IAddressListEntry
    {
        #region Tasks Common
        
        EmailAddress Email1 { get; set; }
        
        EmailAddress Email2 { get; set; }
        
        EmailAddress Email3 { get; set; }
       
        string FileAs { get; set; }
        
        FileAsMapping? FileAsMapping { get; set; }
        
        /// <summary>
        /// Declared with new, so a call through IContactItem binds to this member and not to any
        /// same-named base member.
        /// </summary>
        new string DisplayName { get; set; }
        
        string GivenName { get; set; }
       
        string Initials { get; set; }
        
        string MiddleName { get; set; }
        
        string Nickname { get; set; }
        
        /// <summary>
        /// CompleteName, the three PhysicalAddress properties and PhoneNumbers are get-only, so any
        /// change goes through the returned objects.
        /// </summary>
        CompleteName CompleteName { get; }

        #endregion

        #region Contacts
        
        string CompanyName { get; set; }
        
        PhysicalAddress BusinessAddress { get; }
        
        PhysicalAddress HomeAddress { get; }
        
        PhysicalAddress OtherAddress { get; }
        
        PhoneNumberDictionary PhoneNumbers { get; }
        
        string AssistantName { get; set; }
        
        DateTime? Birthday { get; set; }
        
        string BusinessHomePage { get; set; }
        
        /// <summary>
        /// Children and Companies are get-only string lists, edited in place.
        /// </summary>
        IList<string> Children { get; }
        
        IList<string> Companies { get; }
        
        string Department { get; set; }
        
        string Generation { get; set; }
        
        string IMAddresses { get; set; }
        
        string JobTitle { get; set; }
        
        string Manager { get; set; }
        
        string Mileage { get; set; }
        
        string OfficeLocation { get; set; }
        
        PhysicalAddressType? PostalAddressIndex { get; set; }
        
        string Profession { get; set; }
        
        string SpouseName { get; set; }
        
        string Surname { get; set; }

        DateTime? WeddingAnniversary { get; set; }
        #endregion
    }
    
    /// <summary>
    /// Distribution list stored as an item; Members is declared new and typed as the member
    /// collection below, and UnresolvableEntries appears both here and on that collection.
    /// </summary>
    public interface IDistributionList : IItem, IAddressListEntry
    {
        int UnresolvableEntries { get; }
        new IDistributionListMemberCollection Members { get; }
    }

    /// <summary>
    /// List-like but not an IList: reads, lookups and removal work on IAddressListEntry, while
    /// adding needs one of the typed Add overloads, since no Add takes an IAddressListEntry.
    /// </summary>
    public interface IDistributionListMemberCollection : IEnumerable<IAddressListEntry>
    {
        int IndexOf(IAddressListEntry item);
        void RemoveAt(int index);

        /// <summary>
        /// The indexer has only a getter, so an entry cannot be replaced by position; remove it and
        /// add again instead.
        /// </summary>
        IAddressListEntry this[int index] { get; }

        /// <summary>
        /// A contact item has three address slots, so emailIndex identifies which of them the new
        /// member uses.
        /// </summary>
        void Add(IContactItem item, EmailAddressIdentifier emailIndex);
        void Add(IDistributionList list);
        void Add(EmailAddress emailAddress);
        void Add(IUser user);
        void Add(IGroup group);
        void Clear();
        bool Contains(IAddressListEntry item);
        void CopyTo(IAddressListEntry[] array, int arrayIndex);
        bool Remove(IAddressListEntry item);

        int Count { get; }
        bool IsReadOnly { get; }
        int UnresolvableEntries { get; }
    }

    /// <summary>
    /// Mailbox folder with its items, subfolders, security and properties; Save, Refresh, Delete,
    /// Copy, Move, Rename, ResetSecurityDescriptor and EnableServersideNotifications each have
    /// blocking, Async and operation forms plus a Completed event, while GetSecurity and
    /// SetSecurity are blocking only.
    /// </summary>
    public interface IFolder
    {
        /// <summary>
        /// A plain EventHandler, not tied to any one operation, unlike the Completed events.
        /// </summary>
        event System.EventHandler PropertiesChanged;
        event System.ComponentModel.AsyncCompletedEventHandler EnableServersideNotificationsCompleted;

        void EnableServersideNotifications();
        void EnableServersideNotificationsAsync();
        AsyncOperation GetEnableServersideNotificationsOperation();
        EntityInterfaces.IItemCollection Items { get; }

        long? FolderMessageSize { get; }
        long? UnreadItems { get; }
        string FolderClass { get; set; }
        FolderType FolderType { get; set; }

        bool? PublishInAddressBook { get; set; }

        /// <summary>
        /// Get-only list of property definitions edited in place, next to the PropertyCollection
        /// that holds property values.
        /// </summary>
        IList<IPropertyDefinition> PropertiesToLoad { get; }
        string Name { get; }
        PropertyCollection Properties { get; }
        string Id { get; }
        Connection Connection { get; }
        EntityInterfaces.IFolderCollection Folders { get; }
        EntityInterfaces.IMailbox AssociatedMailbox { get; set; }

        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler SaveCompleted;

        /// <summary>
        /// Gets the <see cref="SolbeNex.Exchange.Security.FolderSecurity"/> security informatio for this folder.
        /// </summary>
        FolderSecurity GetSecurity();

        /// <summary>
        /// Sets the <see cref="SolbeNex.Exchange.Security.FolderSecurity"/> security informatio for this folder.
        /// </summary>
        void SetSecurity(FolderSecurity security);
        AsyncOperation GetSaveOperation();
        void Save();
        void SaveAsync();
        AsyncOperation GetRefreshOperation();
        AsyncOperation GetDeleteOperation();
        void Delete();
        void DeleteAsync();
        void Refresh();
        void RefreshAsync();
        /// <summary>
        /// Copy overloads differ only by an optional newName and, unlike Move, also take a Depth
        /// scope.
        /// </summary>
        AsyncOperation GetCopyOperation(IFolder destination, string newName, OverwriteOption option, Depth scope);
        AsyncOperation GetCopyOperation(IFolder destination, OverwriteOption option, Depth scope);
        void Copy(IFolder destination, string newName, OverwriteOption option, Depth scope);
        void Copy(IFolder destination, OverwriteOption option, Depth scope);
        void CopyAsync(IFolder destination, string newName, OverwriteOption option, Depth scope);
        void CopyAsync(IFolder destination, OverwriteOption option, Depth scope);
        AsyncOperation GetMoveOperation(IFolder destination, string newName, OverwriteOption option);
        AsyncOperation GetMoveOperation(IFolder destination, OverwriteOption option);
        void Move(IFolder destination, string newName, OverwriteOption option);
        void Move(IFolder destination, OverwriteOption option);
        void MoveAsync(IFolder destination, string newName, OverwriteOption option);
        void MoveAsync(IFolder destination, OverwriteOption option);
        /// <summary>
        /// Rename takes only the new name, with no destination or OverwriteOption.
        /// </summary>
        AsyncOperation GetRenameOperation(string newName);
        void Rename(string newName);
        void RenameAsync(string newName);
        AsyncOperation GetResetSecurityDescriptorOperation();
        void ResetSecurityDescriptor();
        void ResetSecurityDescriptorAsync();

        event System.ComponentModel.AsyncCompletedEventHandler DeleteCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler CopyCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler MoveCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler RenameCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler ResetSecurityDescriptorCompleted;
    }

    /// <summary>
    /// Queried set of folders, reachable by position or by name; Scope, Constraints (an Expression)
    /// and OrderBy are settable query settings beside the Refresh trio.
    /// </summary>
    public interface IFolderCollection : System.Collections.Generic.IEnumerable<EntityInterfaces.IFolder>
    {
        /// <summary>
        /// ContentChanged is a plain EventHandler, while RefreshProgressChanged carries
        /// FindProgressChangedEventArgs for reporting progress.
        /// </summary>
        event System.EventHandler ContentChanged;
        event System.ComponentModel.AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;
        event System.EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged;

        void EnableServersideNotifications();
        void EnableServersideNotificationsAsync();
        AsyncOperation GetEnableServersideNotificationsOperation();
        int Count { get; }
        EntityInterfaces.IFolder this[int index] { get; }
        /// <summary>
        /// Contains(name) answers whether a name is present without using this indexer.
        /// </summary>
        EntityInterfaces.IFolder this[string name] { get; }
        bool Contains(string name);
        SearchScope Scope { get; set; }
        Expression Constraints
        {
            get;
            set;
        }
        string OrderBy { get; set; }
        void Refresh();
        void RefreshAsync();
        AsyncOperation GetRefreshOperation();
        /// <summary>
        /// Add has only a blocking form and returns an IFolder, unlike the other actions here,
        /// which come in trios.
        /// </summary>
        EntityInterfaces.IFolder Add(string name, FolderType folderType);
    }

    /// <summary>
    /// Free/busy data bounded by PublishStart and PublishEnd, with Refresh as a trio;
    /// GetAvailability answers either for one instant or as a sequence over a range stepped by
    /// interval.
    /// </summary>
    public interface IFreeBusyItem
    {
        event System.ComponentModel.AsyncCompletedEventHandler RefreshCompleted;

        /// <summary>
        /// Non-nullable, unlike the nullable calendar dates, so these bounds always hold a DateTime
        /// value.
        /// </summary>
        System.DateTime PublishStart { get; }
        System.DateTime PublishEnd { get; }
        void Refresh();
        void RefreshAsync();
        AsyncOperation GetRefreshOperation();
        FreeBusyStatus GetAvailability(System.DateTime date);
        IEnumerable<FreeBusyStatus> GetAvailability(System.DateTime startDate, System.DateTime endDate, System.TimeSpan interval);
    }

    /// <summary>
    /// Directory group as an address list entry: names and identifiers are get-only except
    /// DisplayName, Scope and PrincipalType are nullable, and Refresh is a trio with
    /// RefreshCompleted.
    /// </summary>
    public interface IGroup : IAddressListEntry
    {
        event AsyncCompletedEventHandler RefreshCompleted;

        /// <summary>
        /// Members are plain strings, not IAddressListEntry objects, and the list is get-only.
        /// </summary>
        IList<string> Members { get; }
        GroupScope? Scope { get; }
        string NT4AccountName { get; }
        PrincipalType? PrincipalType { get; }
        AsyncOperation GetRefreshOperation();
        void Refresh();
        void RefreshAsync();

        /// <summary>
        /// Get-only list of property definitions edited in place, paired with the Properties
        /// collection, as on IFolder.
        /// </summary>
        IList<IPropertyDefinition> PropertiesToLoad { get; }
        PropertyCollection Properties { get; }
        string DistinguishedName { get; }
        string DisplayName { get; set; }
        string LegacyExchangeDistinguishedName { get; }
    }
}
