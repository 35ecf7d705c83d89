// Stand-in for the data classes of the generated SOAP proxy of Exchange Web Services
// (namespace Microsoft.Exchange.WebServices), which cannot be had here and which .NET 10 could not
// generate (no System.Web.Services). Only the classes and members the project's code uses, in the shape
// it binds to, plus the few the stand-in server itself needs (see ExchangeServiceBinding.cs).
using System;
using System.Xml;

namespace Microsoft.Exchange.WebServices
{
    #region Ids

    /// <summary>
    /// Unlike the classes of the generated proxy, which carry XmlSerializer attributes that fix
    /// their SOAP element names and namespace, none of these classes has serialization attributes;
    /// they are plain objects passed in memory.
    /// </summary>
    public abstract class BaseItemIdType
    {
    }

    public class ItemIdType : BaseItemIdType
    {
        public ItemIdType()
        {
        }

        public ItemIdType(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
        public string ChangeKey { get; set; }

        /// <summary>The id as the project stores it (IdSerializer).</summary>
        public override string ToString() => Id;
    }

    public class RequestAttachmentIdType : BaseItemIdType
    {
        public string Id { get; set; }

        /// <summary>
        /// Returns the Id, which is null when it was never set; the generated proxy class has no
        /// ToString override and gives its type name.
        /// </summary>
        public override string ToString() => Id;
    }

    public class AttachmentIdType : RequestAttachmentIdType
    {
    }

    public abstract class BaseFolderIdType
    {
    }

    public class FolderIdType : BaseFolderIdType
    {
        public FolderIdType()
        {
        }

        public FolderIdType(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
        public string ChangeKey { get; set; }

        /// <summary>
        /// Returns the Id, as ItemIdType does; the generated proxy class has no such override and
        /// gives its type name.
        /// </summary>
        public override string ToString() => Id;
    }

    public class DistinguishedFolderIdType : BaseFolderIdType
    {
        public DistinguishedFolderIdNameType Id { get; set; }

        /// <summary>
        /// Gives the name of the enum member, since Id is an enum value and is never null; the
        /// generated proxy class gives its type name.
        /// </summary>
        public override string ToString() => Id.ToString();
    }

    public class TargetFolderIdType
    {
        public BaseFolderIdType Item { get; set; }
    }

    public class ExchangeImpersonationType
    {
        public ConnectingSIDType ConnectingSID { get; set; }
    }

    public class ConnectingSIDType
    {
        public string SID { get; set; }
        public string PrincipalName { get; set; }
        public string PrimarySmtpAddress { get; set; }
    }

    #endregion

    #region Paths and extended fields

    public abstract class BasePathToElementType
    {
    }

    public class PathToUnindexedFieldType : BasePathToElementType
    {
        public PathToUnindexedFieldType()
        {
        }

        public PathToUnindexedFieldType(UnindexedFieldURIType fieldURI)
        {
            FieldURI = fieldURI;
        }

        public UnindexedFieldURIType FieldURI { get; set; }
    }

    public class PathToIndexedFieldType : BasePathToElementType
    {
        public PathToIndexedFieldType()
        {
        }

        public PathToIndexedFieldType(DictionaryURIType fieldURI, string fieldIndex)
        {
            FieldURI = fieldURI;
            FieldIndex = fieldIndex;
        }

        public DictionaryURIType FieldURI { get; set; }
        public string FieldIndex { get; set; }
    }

    /// <summary>
    /// Path to an extended (MAPI) field: a property tag, or a property set with an id or a name.
    /// Equal paths name the same field, so a path that comes back in a response finds the definition
    /// the client registered under the path it requested.
    /// </summary>
    public class PathToExtendedFieldType : BasePathToElementType
    {
        public DistinguishedPropertySetType DistinguishedPropertySetId { get; set; }
        public bool DistinguishedPropertySetIdSpecified { get; set; }
        public string PropertySetId { get; set; }
        public string PropertyTag { get; set; }
        public string PropertyName { get; set; }
        public int PropertyId { get; set; }
        public bool PropertyIdSpecified { get; set; }
        public MapiPropertyTypeType PropertyType { get; set; }

        /// <summary>
        /// Compares by Key, whereas the generated proxy class inherits reference equality from
        /// object, so there two separately built paths to the same field are never equal and cannot
        /// find each other as dictionary keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PathToExtendedFieldType other && Key == other.Key;
        }

        /// <summary>
        /// Hashes the same Key that Equals compares, so two paths that are equal always fall in the
        /// same dictionary bucket.
        /// </summary>
        public override int GetHashCode() => Key.GetHashCode();

        /// <summary>The identity of the field; a tag compares by its number, "0x37" equals "55".</summary>
        private string Key
        {
            get
            {
                // Only a tag that starts with "0x" or "0X" and parses as hex is rewritten to
                // decimal: "0x37" parses to 55 and becomes "55", which matches a tag written as
                // "55"; a tag without the prefix is kept as written.
                string tag = PropertyTag;
                if (tag != null && tag.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(tag.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out int number))
                {
                    tag = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                // Joins six parts with "|", and a null part turns into an empty string. The set id
                // and property id count only when their Specified flag is true, so an unset id of
                // 0 does not count. PropertySetId is lowercased, so the case of the GUID is
                // ignored, while PropertyName keeps its case. For example, tag "0x37" with type
                // String gives "55|||||String".
                return string.Join("|", tag, DistinguishedPropertySetIdSpecified ? DistinguishedPropertySetId.ToString() : null,
                    PropertySetId?.ToLowerInvariant(), PropertyName, PropertyIdSpecified ? PropertyId.ToString() : null, PropertyType);
            }
        }
    }

    public class ExtendedPropertyType
    {
        public PathToExtendedFieldType ExtendedFieldURI { get; set; }

        /// <summary>A string (single value) or a <see cref="NonEmptyArrayOfPropertyValuesType"/>.</summary>
        public object Item { get; set; }
    }

    public class NonEmptyArrayOfPropertyValuesType
    {
        public string[] Items { get; set; }
    }

    #endregion

    #region Items

    public class ItemType
    {
        public MimeContentType MimeContent { get; set; }
        public ItemIdType ItemId { get; set; }
        public FolderIdType ParentFolderId { get; set; }
        public string ItemClass { get; set; }
        public string Subject { get; set; }
        public SensitivityChoicesType Sensitivity { get; set; }
        public bool SensitivitySpecified { get; set; }
        public BodyType Body { get; set; }
        public AttachmentType[] Attachments { get; set; }
        public DateTime DateTimeReceived { get; set; }
        public bool DateTimeReceivedSpecified { get; set; }
        public int Size { get; set; }
        public bool SizeSpecified { get; set; }
        public string[] Categories { get; set; }
        public ImportanceChoicesType Importance { get; set; }
        public bool ImportanceSpecified { get; set; }
        public string InReplyTo { get; set; }
        public bool IsSubmitted { get; set; }
        public bool IsSubmittedSpecified { get; set; }
        public bool IsDraft { get; set; }
        public bool IsDraftSpecified { get; set; }
        public bool IsFromMe { get; set; }
        public bool IsFromMeSpecified { get; set; }
        public bool IsResend { get; set; }
        public bool IsResendSpecified { get; set; }
        public bool IsUnmodified { get; set; }
        public bool IsUnmodifiedSpecified { get; set; }
        public DateTime DateTimeSent { get; set; }
        public bool DateTimeSentSpecified { get; set; }
        public DateTime DateTimeCreated { get; set; }
        public bool DateTimeCreatedSpecified { get; set; }
        public DateTime ReminderDueBy { get; set; }
        public bool ReminderDueBySpecified { get; set; }
        public bool ReminderIsSet { get; set; }
        public bool ReminderIsSetSpecified { get; set; }
        public string ReminderMinutesBeforeStart { get; set; }
        public bool HasAttachments { get; set; }
        public bool HasAttachmentsSpecified { get; set; }
        public ExtendedPropertyType[] ExtendedProperty { get; set; }
    }

    /// <summary>A mail message; the recipients, sender and read flag are what sending works with.</summary>
    public class MessageType : ItemType
    {
        public SingleRecipientType Sender { get; set; }
        public EmailAddressType[] ToRecipients { get; set; }
        public EmailAddressType[] CcRecipients { get; set; }
        public EmailAddressType[] BccRecipients { get; set; }
        public bool IsRead { get; set; }
        public bool IsReadSpecified { get; set; }
        public SingleRecipientType From { get; set; }
        public bool IsReadReceiptRequested { get; set; }
        public bool IsReadReceiptRequestedSpecified { get; set; }
        public bool IsDeliveryReceiptRequested { get; set; }
        public bool IsDeliveryReceiptRequestedSpecified { get; set; }
        public bool IsResponseRequested { get; set; }
        public bool IsResponseRequestedSpecified { get; set; }
        public byte[] ConversationIndex { get; set; }
        public string ConversationTopic { get; set; }
        public string InternetMessageId { get; set; }
        public string References { get; set; }
        public EmailAddressType[] ReplyTo { get; set; }
    }

    /// <summary>
    /// An appointment; Start and End are what a calendar view selects on. IsMeeting, IsRecurring,
    /// CalendarItemType1, UID, MeetingRequestWasSent and IsCancelled are kept by the server.
    /// </summary>
    public class CalendarItemType : ItemType
    {
        public DateTime Start { get; set; }
        public bool StartSpecified { get; set; }
        public DateTime End { get; set; }
        public bool EndSpecified { get; set; }
        public bool IsAllDayEvent { get; set; }
        public bool IsAllDayEventSpecified { get; set; }
        public LegacyFreeBusyType LegacyFreeBusyStatus { get; set; }
        public bool LegacyFreeBusyStatusSpecified { get; set; }
        public string Location { get; set; }
        public string When { get; set; }
        public bool IsMeeting { get; set; }
        public bool IsMeetingSpecified { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsCancelledSpecified { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsRecurringSpecified { get; set; }
        public bool MeetingRequestWasSent { get; set; }
        public bool MeetingRequestWasSentSpecified { get; set; }
        public bool IsResponseRequested { get; set; }
        public bool IsResponseRequestedSpecified { get; set; }
        public CalendarItemTypeType CalendarItemType1 { get; set; }
        public bool CalendarItemType1Specified { get; set; }
        public string UID { get; set; }
        public SingleRecipientType Organizer { get; set; }
        public AttendeeType[] RequiredAttendees { get; set; }
        public AttendeeType[] OptionalAttendees { get; set; }
        public AttendeeType[] Resources { get; set; }
        public string Duration { get; set; }
        public string TimeZone { get; set; }
        public DateTime AppointmentReplyTime { get; set; }
        public bool AppointmentReplyTimeSpecified { get; set; }
        public int AppointmentSequenceNumber { get; set; }
        public bool AppointmentSequenceNumberSpecified { get; set; }
        public RecurrenceType Recurrence { get; set; }
        public int ConferenceType { get; set; }
        public bool ConferenceTypeSpecified { get; set; }
        public bool AllowNewTimeProposal { get; set; }
        public bool AllowNewTimeProposalSpecified { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public bool IsOnlineMeetingSpecified { get; set; }
        public string MeetingWorkspaceUrl { get; set; }
        public string NetShowUrl { get; set; }
    }

    public class AttendeeType
    {
        public EmailAddressType Mailbox { get; set; }
    }

    /// <summary>A task; IsComplete and IsRecurring are kept by the server.</summary>
    public class TaskType : ItemType
    {
        public int ActualWork { get; set; }
        public bool ActualWorkSpecified { get; set; }
        public DateTime AssignedTime { get; set; }
        public bool AssignedTimeSpecified { get; set; }
        public string BillingInformation { get; set; }
        public int ChangeCount { get; set; }
        public bool ChangeCountSpecified { get; set; }
        public string[] Companies { get; set; }
        public DateTime CompleteDate { get; set; }
        public bool CompleteDateSpecified { get; set; }
        public string[] Contacts { get; set; }
        public TaskDelegateStateType DelegationState { get; set; }
        public bool DelegationStateSpecified { get; set; }
        public string Delegator { get; set; }
        public DateTime DueDate { get; set; }
        public bool DueDateSpecified { get; set; }
        public int IsAssignmentEditable { get; set; }
        public bool IsAssignmentEditableSpecified { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCompleteSpecified { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsRecurringSpecified { get; set; }
        public bool IsTeamTask { get; set; }
        public bool IsTeamTaskSpecified { get; set; }
        public string Mileage { get; set; }
        public string Owner { get; set; }
        public double PercentComplete { get; set; }
        public bool PercentCompleteSpecified { get; set; }
        public TaskRecurrenceType Recurrence { get; set; }
        public DateTime StartDate { get; set; }
        public bool StartDateSpecified { get; set; }
        public TaskStatusType Status { get; set; }
        public bool StatusSpecified { get; set; }
        public string StatusDescription { get; set; }
        public int TotalWork { get; set; }
        public bool TotalWorkSpecified { get; set; }
    }

    public class ContactItemType : ItemType
    {
        public string FileAs { get; set; }
        public FileAsMappingType FileAsMapping { get; set; }
        public bool FileAsMappingSpecified { get; set; }
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Initials { get; set; }
        public string MiddleName { get; set; }
        public string Nickname { get; set; }
        public CompleteNameType CompleteName { get; set; }
        public string CompanyName { get; set; }
        public EmailAddressDictionaryEntryType[] EmailAddresses { get; set; }
        public PhysicalAddressDictionaryEntryType[] PhysicalAddresses { get; set; }
        public PhoneNumberDictionaryEntryType[] PhoneNumbers { get; set; }
        public string AssistantName { get; set; }
        public DateTime Birthday { get; set; }
        public bool BirthdaySpecified { get; set; }
        public string BusinessHomePage { get; set; }
        public string[] Children { get; set; }
        public string[] Companies { get; set; }
        public string Department { get; set; }
        public string Generation { get; set; }
        public string ImAddresses { get; set; }
        public string JobTitle { get; set; }
        public string Manager { get; set; }
        public string Mileage { get; set; }
        public string OfficeLocation { get; set; }
        public PhysicalAddressIndexType PostalAddressIndex { get; set; }
        public bool PostalAddressIndexSpecified { get; set; }
        public string Profession { get; set; }
        public string SpouseName { get; set; }
        public string Surname { get; set; }
        public DateTime WeddingAnniversary { get; set; }
        public bool WeddingAnniversarySpecified { get; set; }
    }

    public class CompleteNameType
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Initials { get; set; }
        public string FullName { get; set; }
        public string Nickname { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
    }

    public class EmailAddressDictionaryEntryType
    {
        public EmailAddressKeyType Key { get; set; }
        public string Value { get; set; }
    }

    public class PhysicalAddressDictionaryEntryType
    {
        public PhysicalAddressKeyType Key { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryOrRegion { get; set; }
        public string PostalCode { get; set; }
    }

    public class PhoneNumberDictionaryEntryType
    {
        public PhoneNumberKeyType Key { get; set; }
        public string Value { get; set; }
    }

    public class BodyType
    {
        public BodyTypeType BodyType1 { get; set; }
        public string Value { get; set; }
    }

    public class MimeContentType
    {
        public string CharacterSet { get; set; }
        public string Value { get; set; }
    }

    public class EmailAddressType
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string RoutingType { get; set; }
    }

    public class SingleRecipientType
    {
        public EmailAddressType Item { get; set; }
    }

    public class AttachmentType
    {
        public AttachmentIdType AttachmentId { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string ContentLocation { get; set; }
    }

    public class FileAttachmentType : AttachmentType
    {
        public byte[] Content { get; set; }
    }

    #endregion

    #region Recurrences

    public class RecurrenceType
    {
        public RecurrencePatternBaseType Item { get; set; }
        public RecurrenceRangeBaseType Item1 { get; set; }
    }

    public class TaskRecurrenceType
    {
        public RecurrencePatternBaseType Item { get; set; }
        public RecurrenceRangeBaseType Item1 { get; set; }
    }

    public abstract class RecurrencePatternBaseType
    {
    }

    public abstract class IntervalRecurrencePatternBaseType : RecurrencePatternBaseType
    {
        public int Interval { get; set; }
    }

    public abstract class RegeneratingPatternBaseType : IntervalRecurrencePatternBaseType
    {
    }

    public class DailyRegeneratingPatternType : RegeneratingPatternBaseType
    {
    }

    public class WeeklyRegeneratingPatternType : RegeneratingPatternBaseType
    {
    }

    public class MonthlyRegeneratingPatternType : RegeneratingPatternBaseType
    {
    }

    public class YearlyRegeneratingPatternType : RegeneratingPatternBaseType
    {
    }

    public class DailyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
    }

    public class WeeklyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        /// <summary>Day names separated by spaces.</summary>
        public string DaysOfWeek { get; set; }
    }

    public class AbsoluteMonthlyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        public int DayOfMonth { get; set; }
    }

    public class RelativeMonthlyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        public DayOfWeekType DaysOfWeek { get; set; }
        public DayOfWeekIndexType DayOfWeekIndex { get; set; }
    }

    public class AbsoluteYearlyRecurrencePatternType : RecurrencePatternBaseType
    {
        public int DayOfMonth { get; set; }
        public MonthNamesType Month { get; set; }
    }

    public class RelativeYearlyRecurrencePatternType : RecurrencePatternBaseType
    {
        /// <summary>Day names separated by spaces.</summary>
        public string DaysOfWeek { get; set; }
        public DayOfWeekIndexType DayOfWeekIndex { get; set; }
        public MonthNamesType Month { get; set; }
    }

    public abstract class RecurrenceRangeBaseType
    {
        public DateTime StartDate { get; set; }
    }

    public class NoEndRecurrenceRangeType : RecurrenceRangeBaseType
    {
    }

    public class EndDateRecurrenceRangeType : RecurrenceRangeBaseType
    {
        public DateTime EndDate { get; set; }
    }

    public class NumberedRecurrenceRangeType : RecurrenceRangeBaseType
    {
        public int NumberOfOccurrences { get; set; }
    }

    #endregion

    #region Folders

    public abstract class BaseFolderType
    {
        public FolderIdType FolderId { get; set; }
        public string FolderClass { get; set; }
        public string DisplayName { get; set; }
        public ExtendedPropertyType[] ExtendedProperty { get; set; }
    }

    public class FolderType : BaseFolderType
    {
        public int UnreadCount { get; set; }
        public bool UnreadCountSpecified { get; set; }
    }

    public class CalendarFolderType : BaseFolderType
    {
    }

    public class ContactsFolderType : BaseFolderType
    {
    }

    public class TasksFolderType : FolderType
    {
    }

    #endregion

    #region Shapes, views and restrictions

    public class ItemResponseShapeType
    {
        public DefaultShapeNamesType BaseShape { get; set; }
        public bool IncludeMimeContent { get; set; }
        public BodyTypeResponseType BodyType { get; set; }
        public BasePathToElementType[] AdditionalProperties { get; set; }
    }

    public class FolderResponseShapeType
    {
        public DefaultShapeNamesType BaseShape { get; set; }
        public BasePathToElementType[] AdditionalProperties { get; set; }
    }

    public class AttachmentResponseShapeType
    {
        public bool IncludeMimeContent { get; set; }
        public bool IncludeMimeContentSpecified { get; set; }
    }

    public abstract class BasePagingType
    {
        public int MaxEntriesReturned { get; set; }
        public bool MaxEntriesReturnedSpecified { get; set; }
    }

    public class IndexedPageViewType : BasePagingType
    {
        public int Offset { get; set; }
        public IndexBasePointType BasePoint { get; set; }
    }

    public class CalendarViewType : BasePagingType
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class RestrictionType
    {
        public SearchExpressionType Item { get; set; }
    }

    public abstract class SearchExpressionType
    {
    }

    public abstract class MultipleOperandBooleanExpressionType : SearchExpressionType
    {
        public SearchExpressionType[] Items { get; set; }
    }

    public class AndType : MultipleOperandBooleanExpressionType
    {
    }

    public class OrType : MultipleOperandBooleanExpressionType
    {
    }

    public class NotType : SearchExpressionType
    {
        public SearchExpressionType Item { get; set; }
    }

    /// <summary>Compares the field at <see cref="Item"/> with the constant in <see cref="FieldURIOrConstant"/>.</summary>
    public abstract class TwoOperandExpressionType : SearchExpressionType
    {
        public BasePathToElementType Item { get; set; }
        public FieldURIOrConstantType FieldURIOrConstant { get; set; }
    }

    public class IsEqualToType : TwoOperandExpressionType
    {
    }

    public class IsGreaterThanType : TwoOperandExpressionType
    {
    }

    public class IsGreaterThanOrEqualToType : TwoOperandExpressionType
    {
    }

    public class IsLessThanType : TwoOperandExpressionType
    {
    }

    public class IsLessThanOrEqualToType : TwoOperandExpressionType
    {
    }

    public class FieldURIOrConstantType
    {
        /// <summary>A <see cref="ConstantValueType"/>.</summary>
        public object Item { get; set; }
    }

    public class ConstantValueType
    {
        public string Value { get; set; }
    }

    #endregion

    #region Changes

    public abstract class ChangeDescriptionType
    {
        public BasePathToElementType Item { get; set; }
    }

    public abstract class ItemChangeDescriptionType : ChangeDescriptionType
    {
    }

    public class SetItemFieldType : ItemChangeDescriptionType
    {
        public ItemType Item1 { get; set; }
    }

    public class AppendToItemFieldType : ItemChangeDescriptionType
    {
        public ItemType Item1 { get; set; }
    }

    public class DeleteItemFieldType : ItemChangeDescriptionType
    {
    }

    public class FolderChangeDescriptionType : ChangeDescriptionType
    {
    }

    public class SetFolderFieldType : FolderChangeDescriptionType
    {
        public BaseFolderType Item1 { get; set; }
    }

    public class AppendToFolderFieldType : FolderChangeDescriptionType
    {
        public BaseFolderType Item1 { get; set; }
    }

    public class DeleteFolderFieldType : FolderChangeDescriptionType
    {
    }

    public class ItemChangeType
    {
        public BaseItemIdType Item { get; set; }
        public ItemChangeDescriptionType[] Updates { get; set; }
    }

    public class FolderChangeType
    {
        public BaseFolderIdType Item { get; set; }
        public FolderChangeDescriptionType[] Updates { get; set; }
    }

    #endregion

    #region Requests

    public abstract class BaseRequestType
    {
    }

    public class FindItemType : BaseRequestType
    {
        public ItemResponseShapeType ItemShape { get; set; }
        public BasePagingType Item { get; set; }
        public RestrictionType Restriction { get; set; }
        public BaseFolderIdType[] ParentFolderIds { get; set; }
        public ItemQueryTraversalType Traversal { get; set; }
    }

    public class GetItemType : BaseRequestType
    {
        public ItemResponseShapeType ItemShape { get; set; }
        public BaseItemIdType[] ItemIds { get; set; }
    }

    public class CreateItemType : BaseRequestType
    {
        public TargetFolderIdType SavedItemFolderId { get; set; }
        public NonEmptyArrayOfAllItemsType Items { get; set; }
        public MessageDispositionType MessageDisposition { get; set; }
        public bool MessageDispositionSpecified { get; set; }
        public CalendarItemCreateOrDeleteOperationType SendMeetingInvitations { get; set; }
        public bool SendMeetingInvitationsSpecified { get; set; }
    }

    public class NonEmptyArrayOfAllItemsType
    {
        public ItemType[] Items { get; set; }
    }

    public class UpdateItemType : BaseRequestType
    {
        public ItemChangeType[] ItemChanges { get; set; }
        public CalendarItemUpdateOperationType SendMeetingInvitationsOrCancellations { get; set; }
        public bool SendMeetingInvitationsOrCancellationsSpecified { get; set; }
    }

    public class DeleteItemType : BaseRequestType
    {
        public BaseItemIdType[] ItemIds { get; set; }
        public DisposalType DeleteType { get; set; }
        public CalendarItemCreateOrDeleteOperationType SendMeetingCancellations { get; set; }
        public bool SendMeetingCancellationsSpecified { get; set; }
    }

    public abstract class BaseMoveCopyItemType : BaseRequestType
    {
        public TargetFolderIdType ToFolderId { get; set; }
        public BaseItemIdType[] ItemIds { get; set; }
    }

    public class CopyItemType : BaseMoveCopyItemType
    {
    }

    public class MoveItemType : BaseMoveCopyItemType
    {
    }

    /// <summary>Sends saved messages; a copy goes to <see cref="SavedItemFolderId"/> (Sent Items by default) when <see cref="SaveItemToFolder"/> is set.</summary>
    public class SendItemType : BaseRequestType
    {
        public BaseItemIdType[] ItemIds { get; set; }
        public TargetFolderIdType SavedItemFolderId { get; set; }
        public bool SaveItemToFolder { get; set; }
    }

    public class FindFolderType : BaseRequestType
    {
        public FolderResponseShapeType FolderShape { get; set; }
        public BaseFolderIdType[] ParentFolderIds { get; set; }
    }

    public class GetFolderType : BaseRequestType
    {
        public FolderResponseShapeType FolderShape { get; set; }
        public BaseFolderIdType[] FolderIds { get; set; }
    }

    public class CreateFolderType : BaseRequestType
    {
        public TargetFolderIdType ParentFolderId { get; set; }
        public BaseFolderType[] Folders { get; set; }
    }

    public class UpdateFolderType : BaseRequestType
    {
        public FolderChangeType[] FolderChanges { get; set; }
    }

    public class DeleteFolderType : BaseRequestType
    {
        public BaseFolderIdType[] FolderIds { get; set; }
        public DisposalType DeleteType { get; set; }
    }

    public abstract class BaseMoveCopyFolderType : BaseRequestType
    {
        public TargetFolderIdType ToFolderId { get; set; }
        public BaseFolderIdType[] FolderIds { get; set; }
    }

    public class CopyFolderType : BaseMoveCopyFolderType
    {
    }

    public class MoveFolderType : BaseMoveCopyFolderType
    {
    }

    public class GetAttachmentType : BaseRequestType
    {
        public AttachmentResponseShapeType AttachmentShape { get; set; }
        public RequestAttachmentIdType[] AttachmentIds { get; set; }
    }

    public class CreateAttachmentType : BaseRequestType
    {
        public ItemIdType ParentItemId { get; set; }
        public AttachmentType[] Attachments { get; set; }
    }

    public class DeleteAttachmentType : BaseRequestType
    {
        public RequestAttachmentIdType[] AttachmentIds { get; set; }
    }

    #endregion

    #region Responses

    public class ResponseMessageType
    {
        public string MessageText { get; set; }
        public ResponseCodeType ResponseCode { get; set; }
        public bool ResponseCodeSpecified { get; set; }
        public ResponseMessageTypeMessageXml MessageXml { get; set; }
        public ResponseClassType ResponseClass { get; set; }
    }

    public class ResponseMessageTypeMessageXml
    {
        public XmlElement[] Any { get; set; }
    }

    public class ItemInfoResponseMessageType : ResponseMessageType
    {
        public ArrayOfRealItemsType Items { get; set; }
    }

    public class ArrayOfRealItemsType
    {
        public ItemType[] Items { get; set; }
    }

    public class FindItemResponseMessageType : ResponseMessageType
    {
        public FindItemParentType RootFolder { get; set; }
    }

    public class FindItemParentType
    {
        /// <summary>An <see cref="ArrayOfRealItemsType"/>.</summary>
        public object Item { get; set; }
        public bool IncludesLastItemInRange { get; set; }
        public bool IncludesLastItemInRangeSpecified { get; set; }
    }

    public class FolderInfoResponseMessageType : ResponseMessageType
    {
        public BaseFolderType[] Folders { get; set; }
    }

    public class FindFolderResponseMessageType : ResponseMessageType
    {
        public FindFolderParentType RootFolder { get; set; }
    }

    public class FindFolderParentType
    {
        public BaseFolderType[] Folders { get; set; }
    }

    public class AttachmentInfoResponseMessageType : ResponseMessageType
    {
        public AttachmentType[] Attachments { get; set; }
    }

    public class ArrayOfResponseMessagesType
    {
        public ResponseMessageType[] Items { get; set; }
    }

    public class BaseResponseMessageType
    {
        public ArrayOfResponseMessagesType ResponseMessages { get; set; }
    }

    public class FindItemResponseType : BaseResponseMessageType
    {
    }

    public class GetItemResponseType : BaseResponseMessageType
    {
    }

    public class CreateItemResponseType : BaseResponseMessageType
    {
    }

    public class UpdateItemResponseType : BaseResponseMessageType
    {
    }

    public class DeleteItemResponseType : BaseResponseMessageType
    {
    }

    public class CopyItemResponseType : BaseResponseMessageType
    {
    }

    public class MoveItemResponseType : BaseResponseMessageType
    {
    }

    public class SendItemResponseType : BaseResponseMessageType
    {
    }

    public class FindFolderResponseType : BaseResponseMessageType
    {
    }

    public class GetFolderResponseType : BaseResponseMessageType
    {
    }

    public class CreateFolderResponseType : BaseResponseMessageType
    {
    }

    public class UpdateFolderResponseType : BaseResponseMessageType
    {
    }

    public class DeleteFolderResponseType : BaseResponseMessageType
    {
    }

    public class CopyFolderResponseType : BaseResponseMessageType
    {
    }

    public class MoveFolderResponseType : BaseResponseMessageType
    {
    }

    public class GetAttachmentResponseType : BaseResponseMessageType
    {
    }

    public class CreateAttachmentResponseType : BaseResponseMessageType
    {
    }

    public class DeleteAttachmentResponseType : BaseResponseMessageType
    {
    }

    #endregion
}
