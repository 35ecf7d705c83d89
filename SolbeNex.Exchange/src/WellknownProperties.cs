namespace SolbeNex.Exchange
{
    using Extensibility;
    using Microsoft.Exchange.WebServices;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>Wellknown properties supported by Microsoft Exchange.</summary>
    public static class WellknownProperties
    {
        /// <summary>Defines properties for exchanging security related information.</summary>
        public static class Security
        {
            /// <summary>Defines the binary representation of a Windows security descriptor.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> SecurityDescriptor = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_NT_SECURITY_DESCRIPTOR,
                isMultiValued: false);

            /// <summary>Defines the text based representation of a Windows security descriptor.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> XmlSecurityDescriptor = new ExchangePropertyDefinition<string>(
                tag: 3690,
                isMultiValued: false);
        }

        /// <summary>Defines Dav (Distributed Authoring and Versioning) properties used for WebDav communication.</summary>
        public static class Dav
        {
            /// <summary>Defines if an object is a folder in Exchange or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool> IsFolder = new ExchangePropertyDefinition<bool>(
                uri: "DAV:isfolder",
                isMultiValued: false);
        }

        /// <summary>Defines properties that are exchange specific.</summary>
        public static class Exchange
        {
            /// <summary>Defines the permanent url of an object. This is the locator you need to use to access the object in the store.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> PermanentUrl = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/permanenturl",
                isMultiValued: false);
        }

        /// <summary>Defines the properties used during event registration (pull subscriptions).</summary>
        public static class EventRegistration
        {
            /// <summary>A filter criteria used during registration.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Criteria = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/events/Criteria",
                isMultiValued: false);

            /// <summary>Enables or disables event registrations on exchange.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> Enabled = new ExchangePropertyDefinition<bool?>(
                uri: "http://schemas.microsoft.com/exchange/events/Enabled",
                isMultiValued: false);

            /// <summary>Defines the method that event notifications are pushed to the client.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> EventMethod = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/events/EventMethod",
                isMultiValued: false);

            /// <summary>Defines the match scope of a subscription.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MatchScope = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/events/MatchScope",
                isMultiValued: false);

            /// <summary>The priority given to event notifications during processing.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> Priority = new ExchangePropertyDefinition<int?>(
                uri: "http://schemas.microsoft.com/exchange/events/Priority",
                isMultiValued: false);

            /// <summary>The notification channel object.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> SinkClass = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/events/SinkClass",
                isMultiValued: false);
        }

        /// <summary>Defines any property of an attachment.</summary>
        public static class Attachment
        {
            /// <summary>Gets the size.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> Size = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_ATTACH_SIZE,
                isMultiValued: false);

            /// <summary>The stored filename of the attachment.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Filename = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ATTACH_LONG_FILENAME,
                isMultiValued: false);

            /// <summary>The short filename of the attachment.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ShortFilename = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ATTACH_FILENAME,
                isMultiValued: false);

            /// <summary>Defines how the attachment has to be treated.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ContentDisposition = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ATTACH_CONTENT_DISPOSITION,
                isMultiValued: false);

            /// <summary>Specifies the mime-type of the attachment.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MimeType = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ATTACH_MIME_TAG,
                isMultiValued: false);
        }

        /// <summary>Defines any property of an item (including reminders for instance)/</summary>
        public static class Item
        {
            /// <summary>Gets the unique exchange identifier of the item.</summary>
            /// <remarks>
            /// This is the EntryId of the message as createad by the MAPI Spooler.
            /// It can be stored as a string and be parsed with XmlConvert.FromBinHex.
            /// </remarks>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> EntryId = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_ENTRYID,
                uft: UnindexedFieldURIType.itemItemId,
                isMultiValued: false);

            /// <summary>Gets the security description of the item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> SecurityDescriptor = new ExchangePropertyDefinition<byte[]>(
                uri: "http://schemas.microsoft.com/exchange/ntsecuritydescriptor",
                isMultiValued: false);

            /// <summary>Gets the permanent url.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> PermanentUrl = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/permanenturl",
                isMultiValued: false);

            /// <summary>Gets the store entry id.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> StoreEntryId = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_STORE_ENTRYID,
                isMultiValued: false);

            /// <summary>Gets the content class.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ContentClass = new ExchangePropertyDefinition<string>(
                uri: "DAV:contentclass",
                isMultiValued: false);

            /// <summary>Gets the date the item was last modified.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> LastModified = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_LAST_MODIFICATION_TIME,
                isMultiValued: false);

            /// <summary>Gets the message class.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MessageClass = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_MESSAGE_CLASS,
                uft: UnindexedFieldURIType.itemItemClass,
                isMultiValued: false);

            /// <summary>Gets the subject.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Subject = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_SUBJECT,
                uft: UnindexedFieldURIType.itemSubject,
                isMultiValued: false);

            /// <summary>Gets the sensitivity.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<Sensitivity?> Sensitivity = new ExchangePropertyDefinition<Sensitivity?>(
                tag: PropertyTags.PR_SENSITIVITY,
                uft: UnindexedFieldURIType.itemSensitivity,
                isMultiValued: false);

            /// <summary>Gets the private flag.</summary>
            internal static readonly ExchangePropertyDefinition<bool?> PrivateFlag = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Private,
                isMultiValued: false);

            /// <summary>Gets the sensitivity header.</summary>
            internal static readonly ExchangePropertyDefinition<string> SensitivityHeader = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:mailheader:sensitivity",
                isMultiValued: false);

            /// <summary>Indicates the date/time the item has been received.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> Received = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_MESSAGE_DELIVERY_TIME,
                uft: UnindexedFieldURIType.itemDateTimeReceived,
                isMultiValued: false);

            /// <summary>Indicates the date/time the item has been received.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<DateTime?> ReceivedInternal = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_MESSAGE_DELIVERY_TIME,
                isMultiValued: false);

            /// <summary>Gets the size of the item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> Size = new ExchangePropertyDefinition<int?>(
                tag: PropertyTags.PR_MESSAGE_SIZE,
                uft: UnindexedFieldURIType.itemSize,
                isMultiValued: false);

            /// <summary>Gets or sets the categories the item belongs to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Categories = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/keywords-utf8",
                uft: UnindexedFieldURIType.itemCategories,
                isMultiValued: true);

            /// <summary>Defines the priority of an item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<int?> Priority = new ExchangePropertyDefinition<int?>(
                tag: PropertyTags.PR_PRIORITY,
                isMultiValued: false);

            /// <summary>Defines the importance of an item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<Importance?> Importance = new ExchangePropertyDefinition<Importance?>(
                tag: PropertyTags.PR_IMPORTANCE,
                uft: UnindexedFieldURIType.itemImportance,
                isMultiValued: false);

            /// <summary>Specifies the internet message identifier of the message this item is a reply to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> InReplyTo = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_IN_REPLY_TO_ID,
                uft: UnindexedFieldURIType.itemInReplyTo,
                isMultiValued: false);

            /// <summary>Indicates if this item is unsent or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsSubmitted = new ExchangePropertyDefinition<bool?>(
                uri: "urn:schemas:httpmail:submitted",
                uft: UnindexedFieldURIType.itemIsSubmitted,
                isMultiValued: false);

            /// <summary>Gets the plain body of the item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> TextBody = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_BODY,
                uft: UnindexedFieldURIType.itemBody,
                isMultiValued: false);

            /// <summary>Gets the HTML body of the item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HtmlBody = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:htmldescription",
                uft: UnindexedFieldURIType.itemBody,
                isMultiValued: false);

            /// <summary>Gets the (message) flags of the item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<int?> MessageFlags = new ExchangePropertyDefinition<int?>(
                tag: PropertyTags.PR_MESSAGE_FLAGS,
                isMultiValued: false);

            /// <summary>Gets the date the item has been sent.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> SentDate = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_CLIENT_SUBMIT_TIME,
                uft: UnindexedFieldURIType.itemDateTimeSent,
                isMultiValued: false);

            /// <summary>Gets the date the item has been sent.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<DateTime?> SentDateInternal = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_CLIENT_SUBMIT_TIME,
                isMultiValued: false);

            /// <summary>Gets the creation date of the item. The item might have been created previously to its saving date.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> CreationDate = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_CREATION_TIME,
                uft: UnindexedFieldURIType.itemDateTimeCreated,
                isMultiValued: false);

            /// <summary>Gets the date and time the reminder is due.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> ReminderDueBy = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.ReminderTime,
                uft: UnindexedFieldURIType.itemReminderDueBy,
                isMultiValued: false);

            /// <summary>Gets a value indicating if the reminder is set or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> ReminderIsSet = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Common,
                lid: 34051,
                uft: UnindexedFieldURIType.itemReminderIsSet,
                isMultiValued: false);

            /// <summary>Gets the number of minutes the reminder has to be preset before the event is due.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> ReminderMinutesBeforeStart = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.ReminderDelta,
                uft: UnindexedFieldURIType.itemReminderMinutesBeforeStart,
                isMultiValued: false);

            /// <summary>Indicates if the item has attachments or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> HasAttachments = new ExchangePropertyDefinition<bool?>(
                tag: PropertyTags.PR_HASATTACH,
                uft: UnindexedFieldURIType.itemHasAttachments,
                isMultiValued: false);

            /// <summary>The last verb that has been executed on this item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<LastVerbExcecuted?> LastVerbExecuted = new ExchangePropertyDefinition<LastVerbExcecuted?>(
                tag: PropertyTags.PR_LAST_VERB_EXECUTED,
                isMultiValued: false);

            /// <summary>The date of the execution of the last verb.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> LastVerbExecutedOn = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_LAST_VERB_EXECUTION_TIME,
                isMultiValued: false);

            /// <summary>The icon index persisted on this item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<IconIndex?> IconIndex = new ExchangePropertyDefinition<IconIndex?>(
                tag: PropertyTags.PR_ICON_INDEX,
                isMultiValued: false);

            /// <summary>Gets the message header collection</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Redundant")]
            public static readonly ExchangePropertyDefinition<string> MessageHeaders = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_TRANSPORT_MESSAGE_HEADERS,
                uft: UnindexedFieldURIType.itemInternetMessageHeaders,
                isMultiValued: false);

            /// <summary>Indicates if this item is hidden.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<bool?> DavIsHidden = new ExchangePropertyDefinition<bool?>(
                uri: "DAV:ishidden",
                isMultiValued: false);

            /// <summary>Indicates if this item is hidden.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsHidden = new ExchangePropertyDefinition<bool?>(
                tag: 26538,
                isMultiValued: false);
        }

        /// <summary>Defines any property of a message.</summary>
        public static class Message
        {
            /// <summary>Defines the source of responses to a message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ReplyTo = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_REPLY_RECIPIENT_NAMES,
                uft: UnindexedFieldURIType.messageReplyTo,
                isMultiValued: false);

            /// <summary>Defines who the message is sent to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ToRecipients = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:mailheader:to",
                uft: UnindexedFieldURIType.messageToRecipients,
                isMultiValued: false);

            /// <summary>Defines who the message is cc-ed to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> CcRecipients = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:mailheader:cc",
                uft: UnindexedFieldURIType.messageCcRecipients,
                isMultiValued: false);

            /// <summary>Defines who the message is bcc-ed to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BccRecipients = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:mailheader:bcc",
                uft: UnindexedFieldURIType.messageBccRecipients,
                isMultiValued: false);

            /// <summary>The conversation this message is part of.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> ConversationIndex = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_CONVERSATION_INDEX,
                uft: UnindexedFieldURIType.messageConversationIndex,
                isMultiValued: false);

            /// <summary>Defines whether the message asks for a response (= new time proposal) or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsResponseRequested = new ExchangePropertyDefinition<bool?>(
                tag: PropertyTags.PR_RESPONSE_REQUESTED,
                uft: UnindexedFieldURIType.messageIsResponseRequested,
                isMultiValued: false);

            /// <summary>Defines whether a read receipt is requested on this message or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> ReadReceiptRequested = new ExchangePropertyDefinition<bool?>(
                tag: PropertyTags.PR_READ_RECEIPT_REQUESTED,
                uft: UnindexedFieldURIType.messageIsReadReceiptRequested,
                isMultiValued: false);

            /// <summary>Defines whether a delivery receipt is requested on this message or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> DeliveryReceiptRequested = new ExchangePropertyDefinition<bool?>(
                tag: PropertyTags.PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED,
                uft: UnindexedFieldURIType.messageIsDeliveryReceiptRequested,
                isMultiValued: false);

            /// <summary>The conversation topic of the thread this message is part of.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ConversationTopic = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_CONVERSATION_TOPIC,
                uft: UnindexedFieldURIType.messageConversationTopic,
                isMultiValued: false);

            /// <summary>Internet message identifier of the message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> InternetMessageId = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_INTERNET_MESSAGE_ID,
                uft: UnindexedFieldURIType.messageInternetMessageId,
                isMultiValued: false);

            /// <summary>Lists several message identifiers this message  is a reply to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> References = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_INTERNET_REFERENCES,
                uft: UnindexedFieldURIType.messageReferences,
                isMultiValued: false);

            /// <summary>Indicates if the message is probably spam or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> SpamConfidenceLevel = new ExchangePropertyDefinition<int?>(
                tag: 16502,
                isMultiValued: false);

            /// <summary>Defines the sender of the message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> From = new EmailAddressPropertyDefinition(
                tag: PropertyTags.PR_SENT_REPRESENTING_EMAIL_ADDRESS,
                nameTag: PropertyTags.PR_SENT_REPRESENTING_NAME,
                addrtypeTag: PropertyTags.PR_SENT_REPRESENTING_ADDRTYPE,
                uftType: UnindexedFieldURIType.messageFrom);

            /// <summary>The actually sender of the message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> Sender = new EmailAddressPropertyDefinition(
                tag: PropertyTags.PR_SENDER_EMAIL_ADDRESS_W,
                nameTag: PropertyTags.PR_SENDER_NAME_W,
                addrtypeTag: PropertyTags.PR_SENDER_ADDRTYPE_W,
                uftType: UnindexedFieldURIType.messageSender);
        }

        /// <summary>Defines any property of a task</summary>
        public static class Task
        {
            /// <summary>Gets the work that has been done on this task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> ActualWork = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.ActualEffort,
                uft: UnindexedFieldURIType.taskActualWork,
                isMultiValued: false);

            /// <summary>Defines the role of the user for this task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Role = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.Role,
                isMultiValued: false);

            /// <summary>Gets the date and time the task has bee nassigned to the owner.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> AssignedTime = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Tasks,
                lid: 33045,
                uft: UnindexedFieldURIType.taskAssignedTime,
                isMultiValued: false);

            /// <summary>Defines the billing information of that task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BillingInformation = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: 34101,
                uft: UnindexedFieldURIType.taskBillingInformation,
                isMultiValued: false);

            /// <summary>Gets the number of changes to that task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> ChangeCount = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Tasks,
                lid: 33042,
                uft: UnindexedFieldURIType.taskChangeCount,
                isMultiValued: false);

            /// <summary>Gets the company names the task is associated with.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Companies = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Companies,
                uft: UnindexedFieldURIType.taskCompanies,
                isMultiValued: true);

            /// <summary>Gets the date the task has been completed.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> CompleteDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Tasks,
                lid: 33039,
                uft: UnindexedFieldURIType.taskCompleteDate,
                isMultiValued: false);

            /// <summary>Gets the contacts the task is associated with.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Contacts = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Contacts,
                uft: UnindexedFieldURIType.taskContacts,
                isMultiValued: true);

            /// <summary>Gets the delegation state od the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> DelegationState = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Tasks,
                lid: 33066,
                uft: UnindexedFieldURIType.taskDelegationState,
                isMultiValued: false);

            /// <summary>Gets the name of the delegator of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Delegator = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Tasks,
                lid: 33057,
                uft: UnindexedFieldURIType.taskDelegator,
                isMultiValued: false);

            /// <summary>Gets the due date of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> DueDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.DueDate,
                uft: UnindexedFieldURIType.taskDueDate,
                isMultiValued: false);

            /// <summary>Gets the UTC due date of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<DateTime?> UtcDueDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Common,
                lid: 34071,
                isMultiValued: false);

            /// <summary>Gets the UTC start date of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<DateTime?> UtcStartDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Common,
                lid: 34070,
                isMultiValued: false);

            /// <summary>Indicates if the task is editable or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> IsAssignmentEditable = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Common,
                lid: 34072,
                uft: UnindexedFieldURIType.taskIsAssignmentEditable,
                isMultiValued: false);

            /// <summary>Indicates if the task is complete or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsComplete = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.Complete,
                uft: UnindexedFieldURIType.taskIsComplete,
                isMultiValued: false);

            /// <summary>Indicates if the task is recurring or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsRecurring = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Tasks,
                lid: 33062,
                uft: UnindexedFieldURIType.taskIsRecurring,
                isMultiValued: false);

            /// <summary>Gets the recurrence-pattern of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> RecurrencePattern = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Tasks,
                lid: 33046,
                uft: UnindexedFieldURIType.taskRecurrence,
                isMultiValued: false);

            /// <summary>Indicates if the task is a team task or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsTeamTask = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Tasks,
                lid: 33027,
                uft: UnindexedFieldURIType.taskIsTeamTask,
                isMultiValued: false);

            /// <summary>Gets the mileage of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Mileage = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Mileage,
                uft: UnindexedFieldURIType.taskMileage,
                isMultiValued: false);

            /// <summary>Gets the owner of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Owner = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.Owner,
                uft: UnindexedFieldURIType.taskOwner,
                isMultiValued: false);

            /// <summary>Gets the percentage complete of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<double?> PercentComplete = new ExchangePropertyDefinition<double?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.PercentComplete,
                uft: UnindexedFieldURIType.taskPercentComplete,
                isMultiValued: false);

            /// <summary>Gets the start date of the task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> StartDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.StartDate,
                uft: UnindexedFieldURIType.taskStartDate,
                isMultiValued: false);

            /// <summary>Gets the task's status.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<TaskStatus?> TaskStatus = new ExchangePropertyDefinition<TaskStatus?>(
                ps: PropertySet.Tasks,
                lid: PropertyTags.PidLid.Tasks.Status,
                uft: UnindexedFieldURIType.taskStatus,
                isMultiValued: false);

            /// <summary>Gets a human readable text description of the current validstates.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> StatusDescription = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Tasks,
                lid: 33079,
                uft: UnindexedFieldURIType.taskStatusDescription,
                isMultiValued: false);

            /// <summary>Gets the total work that has been done on this task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> TotalWork = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Tasks,
                lid: 33041,
                uft: UnindexedFieldURIType.taskTotalWork,
                isMultiValued: false);

            /// <summary>Gets the recurrence settings of this task.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Redundant.")]
            internal static readonly ExchangePropertyDefinition<byte[]> TaskRecurrence = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Tasks,
                lid: 33046,
                uft: UnindexedFieldURIType.taskRecurrence,
                isMultiValued: false);

            /// <summary>Gets the date/time the item has been marked complete.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> FlagCompleteTime = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_FLAG_COMPLETE_TIME,
                uft: UnindexedFieldURIType.taskCompleteDate,
                isMultiValued: false);
        }

        /// <summary>Describes all properties that are available on contacts (and one-off contacts) in Microsoft Exchange.</summary>
        public static class Contact
        {
            /// <summary>The FileAs string under which the contact is stored exchange.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> FileAs = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:contacts:fileas",
                uft: UnindexedFieldURIType.contactsFileAs,
                isMultiValued: false,
                alternateDefinitions: new IExchangePropertyDefinition[] { new ExchangePropertyDefinition<string>("http://schemas.microsoft.com/mapi/fileunder", isMultiValued: false) });

            /// <summary>The order mapping FileAs strings for contacts directories.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<FileAsMapping?> FileAsMapping = new ExchangePropertyDefinition<FileAsMapping?>(
                uri: "urn:schemas:contacts:fileasid",
                uft: UnindexedFieldURIType.contactsFileAsMapping,
                isMultiValued: false);

            /// <summary>Gets the display name of an object.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> DisplayName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_DISPLAY_NAME,
                uft: UnindexedFieldURIType.contactsDisplayName,
                isMultiValued: false);

            /// <summary>Stores the given name of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> GivenName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_GIVEN_NAME,
                uft: UnindexedFieldURIType.contactsGivenName,
                isMultiValued: false);

            /// <summary>Stores the initials of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Initials = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_INITIALS,
                uft: UnindexedFieldURIType.contactsInitials,
                isMultiValued: false);

            /// <summary>Stores the middle name of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MiddleName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_MIDDLE_NAME,
                uft: UnindexedFieldURIType.contactsMiddleName,
                isMultiValued: false);

            /// <summary>Stores the nickname of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> NickName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_NICKNAME,
                uft: UnindexedFieldURIType.contactsNickname,
                isMultiValued: false);

            /// <summary>Stores the job title of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> JobTitle = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_TITLE,
                uft: UnindexedFieldURIType.contactsJobTitle,
                isMultiValued: false);

            /// <summary>Stores the appellation of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Prefix = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_DISPLAY_NAME_PREFIX,
                isMultiValued: false);

            /// <summary>Stores the surname of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Surname = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_SURNAME,
                uft: UnindexedFieldURIType.contactsSurname,
                isMultiValued: false);

            /// <summary>Stores the yomi first name of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<string> YomiFirstName = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.YomiFirstName,
                isMultiValued: false);

            /// <summary>Stores the yomi last name of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<string> YomiLastName = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.YomiLastName,
                isMultiValued: false);

            /// <summary>Stores the name of the company a contact belongs to.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> CompanyName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_COMPANY_NAME,
                uft: UnindexedFieldURIType.contactsCompanyName,
                isMultiValued: false);

            /// <summary>Stores the first email address of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> Email1 = new EmailAddressPropertyDefinition(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.Email1EmailAddress,
                nameLid: PropertyTags.PidLid.Email1DisplayName,
                entryIdLid: 32900,
                addrtypeLid: PropertyTags.PidLid.Email1AddressType,
                type: EmailAddressKeyType.EmailAddress1);

            /// <summary>Stores the second email address of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> Email2 = new EmailAddressPropertyDefinition(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.Email2EmailAddress,
                nameLid: PropertyTags.PidLid.Email2DisplayName,
                entryIdLid: 32916,
                addrtypeLid: PropertyTags.PidLid.Email2AddressType,
                type: EmailAddressKeyType.EmailAddress2);

            /// <summary>Stores the third email address of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> Email3 = new EmailAddressPropertyDefinition(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.Email3EmailAddress,
                nameLid: PropertyTags.PidLid.Email3DisplayName,
                entryIdLid: 32932,
                addrtypeLid: PropertyTags.PidLid.Email3AddressType,
                type: EmailAddressKeyType.EmailAddress3);

            /// <summary>Stores the city the contact lives in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeAddressCity = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_ADDRESS_CITY,
                dict: DictionaryURIType.contactsPhysicalAddressCity,
                type: PhysicalAddressKeyType.Home,
                isMultiValued: false);

            /// <summary>Stores the country or region the contact lives in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeAddressCountry = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_ADDRESS_COUNTRY,
                dict: DictionaryURIType.contactsPhysicalAddressCountryOrRegion,
                type: PhysicalAddressKeyType.Home,
                isMultiValued: false);

            /// <summary>Stores the postal code of the contact's home address.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomePostalCode = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_ADDRESS_POSTAL_CODE,
                dict: DictionaryURIType.contactsPhysicalAddressPostalCode,
                type: PhysicalAddressKeyType.Home,
                isMultiValued: false);

            /// <summary>Stores the state or province in which the contact lives.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeStateOrProvince = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_ADDRESS_STATE_OR_PROVINCE,
                dict: DictionaryURIType.contactsPhysicalAddressState,
                type: PhysicalAddressKeyType.Home,
                isMultiValued: false);

            /// <summary>Stores the street the contacts lives in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeStreet = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_ADDRESS_STREET,
                dict: DictionaryURIType.contactsPhysicalAddressStreet,
                type: PhysicalAddressKeyType.Home,
                isMultiValued: false);

            /// <summary>Stores the city of another address.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherCity = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_ADDRESS_CITY,
                dict: DictionaryURIType.contactsPhysicalAddressCity,
                type: PhysicalAddressKeyType.Other,
                isMultiValued: false);

            /// <summary>Stores the country or region of another address.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherCountry = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_ADDRESS_COUNTRY,
                dict: DictionaryURIType.contactsPhysicalAddressCountryOrRegion,
                type: PhysicalAddressKeyType.Other,
                isMultiValued: false);

            /// <summary>Stores the postal code of another address.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherPostalCode = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_ADDRESS_POSTAL_CODE,
                dict: DictionaryURIType.contactsPhysicalAddressPostalCode,
                type: PhysicalAddressKeyType.Other,
                isMultiValued: false);

            /// <summary>Stores the state or province in which the contact lives.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtheOtherStateOrProvinceCity = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_ADDRESS_STATE_OR_PROVINCE,
                dict: DictionaryURIType.contactsPhysicalAddressState,
                type: PhysicalAddressKeyType.Other,
                isMultiValued: false);

            /// <summary>Stores the street the contacts lives in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherStreet = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_ADDRESS_STREET,
                dict: DictionaryURIType.contactsPhysicalAddressStreet,
                type: PhysicalAddressKeyType.Other,
                isMultiValued: false);

            /// <summary>Stores the city the contact works in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessCity = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32838,
                dict: DictionaryURIType.contactsPhysicalAddressCity,
                type: PhysicalAddressKeyType.Business,
                isMultiValued: false);

            /// <summary>Stores the country or region the contact works in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessCountry = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32841,
                dict: DictionaryURIType.contactsPhysicalAddressCountryOrRegion,
                type: PhysicalAddressKeyType.Business,
                isMultiValued: false);

            /// <summary>Stores the postal code where the contact works.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessPostalCode = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32840,
                dict: DictionaryURIType.contactsPhysicalAddressPostalCode,
                type: PhysicalAddressKeyType.Business,
                isMultiValued: false);

            /// <summary>Stores the state or province in which the contact works.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessStateOrProvince = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32839,
                dict: DictionaryURIType.contactsPhysicalAddressState,
                type: PhysicalAddressKeyType.Business,
                isMultiValued: false);

            /// <summary>Stores the street where the contact works.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessStreet = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32837,
                dict: DictionaryURIType.contactsPhysicalAddressStreet,
                type: PhysicalAddressKeyType.Business,
                isMultiValued: false);

            /// <summary>Stores the fax number of a contact's home.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeFaxNumber = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_FAX_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.HomeFax,
                isMultiValued: false);

            /// <summary>Stores the phone where the assistant may be reached.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> AssistantPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ASSISTANT_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.AssistantPhone,
                isMultiValued: false);

            /// <summary>Stores another fax number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherFax = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_PRIMARY_FAX_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.OtherFax,
                isMultiValued: false);

            /// <summary>Stores the fax number at the contact's work.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessFax = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_BUSINESS_FAX_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.BusinessFax,
                isMultiValued: false);

            /// <summary>Stores the phone number of the contact's work.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_BUSINESS_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.BusinessPhone,
                isMultiValued: false);

            /// <summary>Stores the second business phone of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessPhone2 = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_BUSINESS2_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.BusinessPhone2,
                isMultiValued: false);

            /// <summary>Stores where the contact can be called back when he or she's not at home or work.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Callback = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_CALLBACK_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.Callback,
                isMultiValued: false);

            /// <summary>Stores the phone number in the car of the contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> CarPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_CAR_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.CarPhone,
                isMultiValued: false);

            /// <summary>Stores the phone number of the company's main phone system.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> CompanyMainPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_COMPANY_MAIN_PHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.CompanyMainPhone,
                isMultiValued: false);

            /// <summary>Stores the home fax number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomeFax = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_FAX_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.HomeFax,
                isMultiValued: false);

            /// <summary>Stores the home phone number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomePhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.HomePhone,
                isMultiValued: false);

            /// <summary>Stores the second home phone number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> HomePhone2 = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_HOME2_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.HomePhone2,
                isMultiValued: false);

            /// <summary>Stores the ISDN phone number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Isdn = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ISDN_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.Isdn,
                isMultiValued: false);

            /// <summary>Stores the mobile (cell) phone number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MobilePhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_MOBILE_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.MobilePhone,
                isMultiValued: false);

            /// <summary>Stores another phone.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OtherTelephone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_OTHER_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.OtherTelephone,
                isMultiValued: false);

            /// <summary>Stores the pager number of the contact.</summary>

            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Pager = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_PAGER_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.Pager,
                isMultiValued: false);

            /// <summary>Stores the primary phone number of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> PrimaryPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_PRIMARY_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.PrimaryPhone,
                isMultiValued: false);

            /// <summary>Stores the phone number of a contact's radio.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> RadioPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_RADIO_TELEPHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.RadioPhone,
                isMultiValued: false);

            /// <summary>Stores the telex number of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Telex = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_TELEX_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.Telex,
                isMultiValued: false);

            /// <summary>Stores the TTY or TDD phone of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> TtyTddPhone = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_TTYTDD_PHONE_NUMBER,
                dict: DictionaryURIType.contactsPhoneNumber,
                type: PhoneNumberType.TtyTddPhone,
                isMultiValued: false);

            /// <summary>Stores the name of the assistant.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> AssistantName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_ASSISTANT,
                uft: UnindexedFieldURIType.contactsAssistantName,
                isMultiValued: false);

            /// <summary>Stores the birthday of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> Birthday = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_BIRTHDAY,
                uft: UnindexedFieldURIType.contactsBirthday,
                isMultiValued: false);

            /// <summary>Stores the website of the company of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> BusinessHomepage = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_BUSINESS_HOME_PAGE,
                uft: UnindexedFieldURIType.contactsBusinessHomePage,
                isMultiValued: false);

            /// <summary>Stores the first name of the kids of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Children = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_CHILDRENS_NAMES,
                uft: UnindexedFieldURIType.contactsChildren,
                isMultiValued: true);

            /// <summary>Stores the name of the current work of the contact (i.e. the name of another contact).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Companies = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Companies,
                uft: UnindexedFieldURIType.contactsCompanies,
                isMultiValued: true);

            /// <summary>Stores the department within a company the contact works in.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Department = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_DEPARTMENT_NAME,
                uft: UnindexedFieldURIType.contactsDepartment,
                isMultiValued: false);

            /// <summary>Stores the generation (i.e. Junior) of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Generation = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_GENERATION,
                uft: UnindexedFieldURIType.contactsGeneration,
                isMultiValued: false);

            /// <summary>Stores the name and path of the messenger program of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> IMAddress = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.InstantMessagingAddress,
                uft: UnindexedFieldURIType.contactsImAddresses,
                isMultiValued: false);

            /// <summary>Stores the name of the manager of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Manager = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_MANAGER_NAME,
                uft: UnindexedFieldURIType.contactsManager,
                isMultiValued: false);

            /// <summary>Stores the mileage of the contact (i.e. 5k).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Mileage = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Common,
                lid: PropertyTags.PidLid.Mileage,
                uft: UnindexedFieldURIType.contactsMileage,
                isMultiValued: false);

            /// <summary>Stores the office location of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OfficeLocation = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_LOCATION,
                uft: UnindexedFieldURIType.contactsOfficeLocation,
                isMultiValued: false);

            /// <summary>Defines which of its addresses is the preferred one to send a letter.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<PhysicalAddressType?> PostalAddressIndex = new ExchangePropertyDefinition<PhysicalAddressType?>(
                ps: PropertySet.Address,
                lid: PropertyTags.PidLid.PostalAddressId,
                uft: UnindexedFieldURIType.contactsPostalAddressIndex,
                isMultiValued: false);

            /// <summary>Stores the profession the contact is working at (i.e. actor, executive).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Profession = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_PROFESSION,
                uft: UnindexedFieldURIType.contactsProfession,
                isMultiValued: false);

            /// <summary>Stores the name of the spouse.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> SpouseName = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_SPOUSE_NAME,
                uft: UnindexedFieldURIType.contactsSpouseName,
                isMultiValued: false);

            /// <summary>Stores the wedding anniversary of a contact.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> WeddingAnniversary = new ExchangePropertyDefinition<DateTime?>(
                tag: PropertyTags.PR_WEDDING_ANNIVERSARY,
                uft: UnindexedFieldURIType.contactsWeddingAnniversary,
                isMultiValued: false);
        }

        /// <summary>Defines any property of a calendar item.</summary>
        public static class CalendarItem
        {
            /// <summary>The start timestamp of the calendar item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> StartDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Appointment,
                lid: 33293,
                uft: UnindexedFieldURIType.calendarStart,
                isMultiValued: false,
                alternateDefinitions: new[] { new ExchangePropertyDefinition<DateTime?>(PropertyTags.PR_START_DATE, isMultiValued: false), new ExchangePropertyDefinition<DateTime?>(PropertySet.Common, 34070, isMultiValued: false) });

            /// <summary>The end timestamp of the calendar item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> EndDate = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Appointment,
                lid: 33294,
                uft: UnindexedFieldURIType.calendarEnd,
                isMultiValued: false,
                alternateDefinitions: new[] { new ExchangePropertyDefinition<DateTime?>(PropertyTags.PR_END_DATE, isMultiValued: false), new ExchangePropertyDefinition<DateTime?>(PropertySet.Common, 34071, isMultiValued: false) });

            /// <summary>Indicates if the calendar item is an all-day-event or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsAllDayEvent = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.SubType,
                uft: UnindexedFieldURIType.calendarIsAllDayEvent,
                isMultiValued: false);

            /// <summary>Indicates if a response on this item is requested or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsResponseRequested = new ExchangePropertyDefinition<bool?>(
                tag: PropertyTags.PR_RESPONSE_REQUESTED,
                uft: UnindexedFieldURIType.messageIsResponseRequested,
                isMultiValued: false);

            /// <summary>Defines the attendees status of this calendar item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<FreeBusyStatus?> FreeBusyStatus = new ExchangePropertyDefinition<FreeBusyStatus?>(
                ps: PropertySet.Appointment,
                lid: 33285,
                uft: UnindexedFieldURIType.calendarLegacyFreeBusyStatus,
                isMultiValued: false);

            /// <summary>Gets the location the event is associated with.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Location = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.Location,
                uft: UnindexedFieldURIType.calendarLocation,
                isMultiValued: false);

            /// <summary>Gets the description of when the event takes place.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> When = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Meeting,
                lid: 34,
                uft: UnindexedFieldURIType.calendarWhen,
                isMultiValued: false);

            /// <summary>Defines if the event is recurring or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsRecurring = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Appointment,
                lid: 33315,
                uft: UnindexedFieldURIType.calendarIsRecurring,
                isMultiValued: false);

            /// <summary>Indicates that the meeting request has been sent by the organizer.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<bool?> MeetingRequestWasSent = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Appointment,
                lid: 33321,
                uft: UnindexedFieldURIType.calendarMeetingRequestWasSent,
                isMultiValued: false);

            /// <summary>Defines the user's response type.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<ResponseType?> ResponseType = new ExchangePropertyDefinition<ResponseType?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.ResponseStatus,
                isMultiValued: false);

            /// <summary>Gets the e-mail address of the meeting organizer.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<EmailAddress> MeetingOrganizer = new EmailAddressPropertyDefinition(
                tag: PropertyTags.PR_SENT_REPRESENTING_EMAIL_ADDRESS,
                nameTag: PropertyTags.PR_SENT_REPRESENTING_NAME,
                addrtypeTag: PropertyTags.PR_SENT_REPRESENTING_ADDRTYPE,
                uftType: UnindexedFieldURIType.calendarOrganizer);

            /// <summary>Gets the required attendees as string;</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> RequiredAttendees = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:mailheader:to",
                uft: UnindexedFieldURIType.calendarRequiredAttendees,
                isMultiValued: false);

            /// <summary>Gets the optional attendees as string.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OptionalAttendees = new ExchangePropertyDefinition<string>(
                "urn:schemas:mailheader:cc",
                uft: UnindexedFieldURIType.calendarOptionalAttendees,
                isMultiValued: false);

            /// <summary>Gets resources attending the event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Resources = new ExchangePropertyDefinition<string>(
                "urn:schemas:mailheader:bcc",
                uft: UnindexedFieldURIType.calendarResources,
                isMultiValued: false);

            /// <summary>Gets the duration of the event due  end date - start date (might differ fo recurring events).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<TimeSpan?> Duration = new ExchangePropertyDefinition<TimeSpan?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.Duration,
                uft: UnindexedFieldURIType.calendarDuration,
                isMultiValued: false);

            /// <summary>Gets the timezone info for the event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Timezone = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Appointment,
                lid: 33332,
                uft: UnindexedFieldURIType.calendarTimeZone,
                isMultiValued: false);

            /// <summary>Gets the date and time the attendee replied to the meeting request.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> AppointmentReplyTime = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentReplyTime,
                uft: UnindexedFieldURIType.calendarAppointmentReplyTime,
                isMultiValued: false);

            /// <summary>Gets the appointment sequence number.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> AppointmentSequenceNumber = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentSequenceNumber,
                uft: UnindexedFieldURIType.calendarAppointmentSequenceNumber,
                isMultiValued: false);

            /// <summary>Gets the appointment sequence number of the last update (response).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> LastAppointmentSequenceNumber = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentLastSequence);

            /// <summary>Gets the appointment state.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<AppointmentState?> AppointmentState = new ExchangePropertyDefinition<AppointmentState?>(
                ps: PropertySet.Appointment,
                lid: 33303);

            /// <summary>Gets the recurrence type.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> RecurrenceType = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Appointment,
                lid: 33329);

            /// <summary>Gets/sets the way the meeting is held.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> ConferenceType = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.ConferencingType,
                uft: UnindexedFieldURIType.calendarConferenceType,
                isMultiValued: false);

            /// <summary>Indicates if new times are allowed to be proposed or not.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> AllowNewTimeProposal = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Appointment,
                lid: 33370,
                uft: UnindexedFieldURIType.calendarAllowNewTimeProposal,
                isMultiValued: false);

            /// <summary>Indicates if this is an online meeting.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<bool?> IsOnlineMeeting = new ExchangePropertyDefinition<bool?>(
                ps: PropertySet.Appointment,
                lid: 33344,
                uft: UnindexedFieldURIType.calendarIsOnlineMeeting,
                isMultiValued: false);

            /// <summary>Gets/sets the URL of a meeting workspace webpage that's associated with the event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MeetingWorkspaceUrl = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentWorkspaceUrl,
                uft: UnindexedFieldURIType.calendarMeetingWorkspaceUrl,
                isMultiValued: false);

            /// <summary>Gets/sets the URL of an Microsoft NetShow webpage that's associated with the event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> NetShowUrl = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentNetShowUrl,
                uft: UnindexedFieldURIType.calendarNetShowUrl,
                isMultiValued: false);

            /// <summary>Gets the recurrence pattern.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Redundant.")]
            public static readonly ExchangePropertyDefinition<byte[]> ReccurencePattern = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.Recur,
                uft: UnindexedFieldURIType.calendarRecurrence,
                isMultiValued: false);

            /// <summary>Determines if the item is a recurring child item.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<int?> InstanceType = new ExchangePropertyDefinition<int?>(
                uri: "urn:schemas:calendar:instancetype");

            /// <summary>Contains the cleaned up global object id.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<byte[]> CleanGlobalObjectId = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Meeting,
                lid: PropertyTags.PidLid.CleanGlobalObjectId);

            /// <summary>Contains the global object id.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<byte[]> GlobalObjectId = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Meeting,
                lid: PropertyTags.PidLid.GlobalObjectId);

            /// <summary>Gets the meeting id of the meeting.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MeetingId = new ExchangePropertyDefinition<string>(uri: "urn:schemas:calendar:uid", isMultiValued: false);
        }

        /// <summary>Encapsulates several properties provided by the mailbox as a whole.</summary>
        public class Mailbox
        {
            /// <summary>Gets the url where the calendar folder (containing all appointments) is found.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> CalendarFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:calendar",
                isMultiValued: false);

            /// <summary>Gets the url to the contacts folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> ContactsUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:contacts",
                isMultiValued: false);

            /// <summary>Gets the url to the deleted items folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> DeletedItemsFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:deleteditems",
                isMultiValued: false);

            /// <summary>Gets the url to the drafts folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> DraftsFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:drafts",
                isMultiValued: false);

            /// <summary>Gets the url to the (local) inbox folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> InboxFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:inbox",
                isMultiValued: false);

            /// <summary>Gets the url to the junk mail folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> JunkMailFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:junkemail",
                isMultiValued: false);

            /// <summary>Gets the url to the journal folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> JournalFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:journal",
                isMultiValued: false);

            /// <summary>Gets the url to the notes folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> NotesFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:notes",
                isMultiValued: false);

            /// <summary>Gets the url to the outbox folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> OutboxFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:outbox",
                isMultiValued: false);

            /// <summary>Gets the url to the sent items folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> SentItemsFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:sentitems",
                isMultiValued: false);

            /// <summary>Gets the url to the tasks folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> TasksFolderUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:tasks",
                isMultiValued: false);

            /// <summary>Gets the url to submit an e-mail which will be sent out from this mailbox.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MailSubmissionUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:sendmsg",
                isMultiValued: false);

            /// <summary>Gets the url of the mailbox itself.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> MailboxRootUrl = new ExchangePropertyDefinition<string>(
                uri: "urn:schemas:httpmail:msgfolderroots",
                isMultiValued: false);

            /// <summary>Initializes a new instance of the <see cref="Mailbox"/> class.</summary>
            public Mailbox()
            {
            }
        }

        /// <summary>Defines properties of a distribution list item.</summary>
        public static class DistributionList
        {
            /// <summary>Gets the string containing the members of a distribution list i.e. ";some.one@somewhere.domain;someone-else@somewhere-else.domain".</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Redundant.")]
            public static readonly ExchangePropertyDefinition<byte[]> Members = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Address,
                lid: 32853,
                isMultiValued: true);

            /// <summary>Gets the display name of the distribution list.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> Name = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Address,
                lid: 32851,
                isMultiValued: false,
                alternateDefinitions: new ExchangePropertyDefinition<string>[]
                {
                    // When a DL is created a value is stored as FileAs, conversationTopic and diplayName alternatively.
                    // the 'real' display name is stored on PidLidDistributionListName
                    WellknownProperties.Contact.FileAs,
                    WellknownProperties.Message.ConversationTopic,

                    // Keep in sync with Contact.DisplayName
                    new ExchangePropertyDefinition<string>(PropertyTags.PR_DISPLAY_NAME, isMultiValued: false)
                });
        }

        /// <summary>Defines any property of a free/busy item.</summary>
        internal static class FreeBusy
        {
            /// <summary>Gets the month number (0-11) where the attendee is busy.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> AllMonths = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_ALL_MONTHS,
                isMultiValued: true);

            /// <summary>Gets the months containing all events in Freebusy.BusyEvents and FreeBusy.TentativeEvents.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> AllEvents = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_FREEBUSY_ALL_EVENTS,
                isMultiValued: true);

            /// <summary>Gets the month number (0-11) where the attendee has a tentative event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> TentativeMonths = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_TENTATIVE_MONTHS,
                isMultiValued: true);

            /// <summary>Gets the months containing the start times and durations for Freebusy.TentativeMonths.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> TentativeEvents = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_FREEBUSY_TENTATIVE_EVENTS,
                isMultiValued: true);

            /// <summary>Gets the month number (0-11) where the attendee has a tentative event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> BusyMonths = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_BUSY_MONTHS,
                isMultiValued: true);

            /// <summary>Gets the months containing the start times and durations for Freebusy.BusyMonths.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> BusyEvents = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_FREEBUSY_BUSY_EVENTS,
                isMultiValued: true);

            /// <summary>Gets the month number (0-11) where the attendee has a tentative event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> OutOfOfficeMonths = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_OOF_MONTHS,
                isMultiValued: true);

            /// <summary>Gets the months containing the start times and durations for Freebusy.OutOfOfficeMonths.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> OutOfOfficeEvents = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_FREEBUSY_OOF_EVENTS,
                isMultiValued: true);

            /// <summary>Gets the start point of the attendee's schedule.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> PublishRangeStart = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_PUBLISH_START,
                isMultiValued: false);

            /// <summary>Gets the end point of the attendee's schedule.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int> PublishRangeEnd = new ExchangePropertyDefinition<int>(
                tag: PropertyTags.PR_FREEBUSY_PUBLISH_END,
                isMultiValued: false);
        }

        /// <summary>Provides access to meeting message properties.</summary>
        public class MeetingMessage
        {
            /// <summary>Gets the response state of a message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> ResponseState = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Meeting,
                lid: 33);

            /// <summary>Gets the response type of this meeting message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<ResponseType?> ResponseType = new ExchangePropertyDefinition<ResponseType?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.ResponseStatus);

            /// <summary>Gets the e-mail address of the delegate that received the meeting message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not relevant.")]
            public static readonly EmailAddressPropertyDefinition ReceivedRepresentingEmailAddress = new EmailAddressPropertyDefinition(
                tag: PropertyTags.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W,
                addrtypeTag: PropertyTags.PR_RCVD_REPRESENTING_ADDRTYPE_W,
                entryIdTag: PropertyTags.PR_RCVD_REPRESENTING_ENTRYID,
                nameTag: PropertyTags.PR_RCVD_REPRESENTING_NAME_W,
                uftType: UnindexedFieldURIType.messageReceivedRepresenting);

            /// <summary>Gets the e-mail address of the owner of the mailbox that received the message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly EmailAddressPropertyDefinition ReceivedByEmailAddress = new EmailAddressPropertyDefinition(
                tag: PropertyTags.PR_RECEIVED_BY_EMAIL_ADDRESS_W,
                addrtypeTag: PropertyTags.PR_RECEIVED_BY_ADDRTYPE,
                entryIdTag: PropertyTags.PR_RECEIVED_BY_ENTRYID,
                nameTag: PropertyTags.PR_RECEIVED_BY_NAME_W,
                uftType: UnindexedFieldURIType.messageReceivedBy);

            /// <summary>Contains the cleaned up global object id.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<byte[]> CleanGlobalObjectId = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Meeting,
                lid: PropertyTags.PidLid.CleanGlobalObjectId);

            /// <summary>Contains the global object id.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<byte[]> GlobalObjectId = new ExchangePropertyDefinition<byte[]>(
                ps: PropertySet.Meeting,
                lid: PropertyTags.PidLid.GlobalObjectId);

            /// <summary>Gets the method of this meeting message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            internal static readonly ExchangePropertyDefinition<string> Method = new ExchangePropertyDefinition<string>(uri: "urn:schemas:calendar:method", isMultiValued: false);
        }

        /// <summary>Provides access to meeting message properties.</summary>
        public class MeetingRequest
        {
            /// <summary>Gets the appointment class string, i.e. IPM.Appointment.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> AppointmentClass = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Meeting,
                lid: 36);

            /// <summary>Gets the date/time the invited person replied to the request.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<string> AppointmentReplyTime = new ExchangePropertyDefinition<string>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.AppointmentReplyTime);

            /// <summary>GSts the busy status the request sender is intended to have.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<FreeBusyStatus?> IntendedFreeBusyStatus = new ExchangePropertyDefinition<FreeBusyStatus?>(
                ps: PropertySet.Appointment,
                lid: PropertyTags.PidLid.Appointment.IntendedBusyStatus);

            /// <summary>Gets the old start date/time of the requested event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> OldStartWhole = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Appointment,
                lid: 41);

            /// <summary>Gets the old end date/time (pointing to the end of the last day) of the requested event.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<DateTime?> OldEndWhole = new ExchangePropertyDefinition<DateTime?>(
                ps: PropertySet.Appointment,
                lid: 42);

            /// <summary>Gets the calendar status of the attendee who send the meeting request.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<FreeBusyStatus?> FreeBusyStatus = new ExchangePropertyDefinition<FreeBusyStatus?>(
                ps: PropertySet.Appointment,
                lid: 33285,
                isMultiValued: false,
                alternateDefinitions: null);

            /// <summary>Gets the meeting request type state of the message.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Not useful.")]
            public static readonly ExchangePropertyDefinition<int?> MeetingRequestType = new ExchangePropertyDefinition<int?>(
                ps: PropertySet.Meeting,
                lid: PropertyTags.PidLid.Meeting.Type);
        }

        /// <summary>Defines any property of a folder.</summary>
        public class Folder
        {
            /// <summary>Gets the permanent url.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<string> PermanentUrl = new ExchangePropertyDefinition<string>(
                uri: "http://schemas.microsoft.com/exchange/permanenturl");

            /// <summary>Contains this folder's security descriptors in Exchange-specific format.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<byte[]> SecurityDescriptor = new ExchangePropertyDefinition<byte[]>(
                tag: PropertyTags.PR_NT_SECURITY_DESCRIPTOR,
                isMultiValued: false);

            /// <summary>Defines the type of the folder (i.e. Calendar, Contact, IPF.Note).</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<string> FolderClass = new ExchangePropertyDefinition<string>(
                tag: PropertyTags.PR_CONTAINER_CLASS,
                uft: UnindexedFieldURIType.folderFolderClass);

            /// <summary>Returns the number of unread messages in a folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<long?> UnreadMessageCount = new ExchangePropertyDefinition<long?>(
                tag: PropertyTags.PR_CONTENT_UNREAD,
                uft: UnindexedFieldURIType.folderUnreadCount);

            /// <summary>Returns the size of the folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<long?> FolderSize = new ExchangePropertyDefinition<long?>(
                tag: PropertyTags.PR_MESSAGE_SIZE,
                isMultiValued: false);

            /// <summary>Indicates if the folder is visible in the address book.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<bool?> PublishInAddressBook = new ExchangePropertyDefinition<bool?>(
                tag: 16358,
                isMultiValued: false);

            /// <summary>Specifies the type of content class for all messages in the folder.</summary>
            [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Nots useful.")]
            public static readonly ExchangePropertyDefinition<string> ContentClass = new ExchangePropertyDefinition<string>(
                uri: "DAV:contentclass",
                isMultiValued: false);
        }
    }
}
