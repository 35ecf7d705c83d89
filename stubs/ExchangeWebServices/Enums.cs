// Stand-in for the enumerations of the generated SOAP proxy of Exchange Web Services
// (namespace Microsoft.Exchange.WebServices), which cannot be had here. The first block is the
// wsdl-generated fragment of the proxy's enums; the second block holds the further enums and values
// the project's code uses.

namespace Microsoft.Exchange.WebServices
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum AffectedTaskOccurrencesType {
        
        /// <remarks/>
        AllOccurrences,
        
        /// <remarks/>
        SpecifiedOccurrenceOnly,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum AggregateType {
        
        /// <remarks/>
        Minimum,
        
        /// <remarks/>
        Maximum,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum BodyTypeResponseType {
        
        /// <remarks/>
        Best,
        
        /// <remarks/>
        HTML,
        
        /// <remarks/>
        Text,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum BodyTypeType {
        
        /// <remarks/>
        HTML,
        
        /// <remarks/>
        Text,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CalendarItemCreateOrDeleteOperationType {
        
        /// <remarks/>
        SendToNone,
        
        /// <remarks/>
        SendOnlyToAll,
        
        /// <remarks/>
        SendToAllAndSaveCopy,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CalendarItemTypeType {
        
        /// <remarks/>
        Single,
        
        /// <remarks/>
        Occurrence,
        
        /// <remarks/>
        Exception,
        
        /// <remarks/>
        RecurringMaster,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CalendarItemUpdateOperationType {
        
        /// <remarks/>
        SendToNone,
        
        /// <remarks/>
        SendOnlyToAll,
        
        /// <remarks/>
        SendOnlyToChanged,
        
        /// <remarks/>
        SendToAllAndSaveCopy,
        
        /// <remarks/>
        SendToChangedAndSaveCopy,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CalendarPermissionLevelType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Owner,
        
        /// <remarks/>
        PublishingEditor,
        
        /// <remarks/>
        Editor,
        
        /// <remarks/>
        PublishingAuthor,
        
        /// <remarks/>
        Author,
        
        /// <remarks/>
        NoneditingAuthor,
        
        /// <remarks/>
        Reviewer,
        
        /// <remarks/>
        Contributor,
        
        /// <remarks/>
        FreeBusyTimeOnly,
        
        /// <remarks/>
        FreeBusyTimeAndSubjectAndLocation,
        
        /// <remarks/>
        Custom,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CalendarPermissionReadAccessType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        TimeOnly,
        
        /// <remarks/>
        TimeAndSubjectAndLocation,
        
        /// <remarks/>
        FullDetails,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum ConflictResolutionType {
        
        /// <remarks/>
        NeverOverwrite,
        
        /// <remarks/>
        AutoResolve,
        
        /// <remarks/>
        AlwaysOverwrite,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum ContactSourceType {
        
        /// <remarks/>
        ActiveDirectory,
        
        /// <remarks/>
        Store,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum ContainmentComparisonType {
        
        /// <remarks/>
        Exact,
        
        /// <remarks/>
        IgnoreCase,
        
        /// <remarks/>
        IgnoreNonSpacingCharacters,
        
        /// <remarks/>
        Loose,
        
        /// <remarks/>
        IgnoreCaseAndNonSpacingCharacters,
        
        /// <remarks/>
        LooseAndIgnoreCase,
        
        /// <remarks/>
        LooseAndIgnoreNonSpace,
        
        /// <remarks/>
        LooseAndIgnoreCaseAndIgnoreNonSpace,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum ContainmentModeType {
        
        /// <remarks/>
        FullString,
        
        /// <remarks/>
        Prefixed,
        
        /// <remarks/>
        Substring,
        
        /// <remarks/>
        PrefixOnWords,
        
        /// <remarks/>
        ExactPhrase,
    }

    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum DayOfWeekIndexType {
        
        /// <remarks/>
        First,
        
        /// <remarks/>
        Second,
        
        /// <remarks/>
        Third,
        
        /// <remarks/>
        Fourth,
        
        /// <remarks/>
        Last,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum DayOfWeekType {
        
        /// <remarks/>
        Sunday,
        
        /// <remarks/>
        Monday,
        
        /// <remarks/>
        Tuesday,
        
        /// <remarks/>
        Wednesday,
        
        /// <remarks/>
        Thursday,
        
        /// <remarks/>
        Friday,
        
        /// <remarks/>
        Saturday,
        
        /// <remarks/>
        Day,
        
        /// <remarks/>
        Weekday,
        
        /// <remarks/>
        WeekendDay,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum DefaultShapeNamesType {
        
        /// <remarks/>
        IdOnly,
        
        /// <remarks/>
        Default,
        
        /// <remarks/>
        AllProperties,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum DelegateFolderPermissionLevelType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Editor,
        
        /// <remarks/>
        Reviewer,
        
        /// <remarks/>
        Author,
        
        /// <remarks/>
        Custom,
    }
    
    
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum DeliverMeetingRequestsType {
        
        /// <remarks/>
        DelegatesOnly,
        
        /// <remarks/>
        DelegatesAndMe,
        
        /// <remarks/>
        DelegatesAndSendInformationToMe,
    }
}

namespace Microsoft.Exchange.WebServices
{
    /// <summary>Indexed (dictionary) fields of a contact.</summary>
    public enum DictionaryURIType
    {
        contactsEmailAddress, contactsPhoneNumber, contactsPhysicalAddressCity, contactsPhysicalAddressCountryOrRegion, contactsPhysicalAddressPostalCode, contactsPhysicalAddressState, contactsPhysicalAddressStreet,
    }

    /// <summary>How an item or folder is deleted.</summary>
    public enum DisposalType
    {
        SoftDelete,
    }

    /// <summary>The well-known folders every mailbox has.</summary>
    public enum DistinguishedFolderIdNameType
    {
        msgfolderroot, inbox, calendar, contacts, deleteditems, drafts,
        journal, junkemail, notes, outbox, sentitems, tasks,
    }

    /// <summary>Named property sets of extended fields (same order as SolbeNex.Exchange.PropertySet).</summary>
    public enum DistinguishedPropertySetType
    {
        Meeting, Appointment, Common, PublicStrings, Address, InternetHeaders,
        CalendarAssistant, UnifiedMessaging, Task,
    }

    /// <summary>Keys of a contact's e-mail addresses.</summary>
    public enum EmailAddressKeyType
    {
        EmailAddress1, EmailAddress2, EmailAddress3,
    }

    /// <summary>How a contact is filed (same order as SolbeNex.Exchange.FileAsMapping).</summary>
    public enum FileAsMappingType
    {
        None, LastCommaFirst, FirstSpaceLast, Company, LastCommaFirstCompany, CompanyLastFirst,
        LastFirst, LastFirstCompany, CompanyLastCommaFirst, LastFirstSuffix, LastSpaceFirstCompany, CompanyLastSpaceFirst,
        LastSpaceFirst,
    }

    /// <summary>Importance of an item.</summary>
    public enum ImportanceChoicesType
    {
        Low, Normal, High,
    }

    /// <summary>Where an indexed page view counts its offset from.</summary>
    public enum IndexBasePointType
    {
        Beginning, End,
    }

    /// <summary>Which items of a folder FindItem looks at.</summary>
    public enum ItemQueryTraversalType
    {
        Shallow, SoftDeleted,
    }

    /// <summary>MAPI type of an extended field; the names ending in Array are multi-valued.</summary>
    public enum MapiPropertyTypeType
    {
        ApplicationTime, ApplicationTimeArray, Binary, BinaryArray, Boolean, CLSID,
        CLSIDArray, Currency, CurrencyArray, Double, DoubleArray, Error,
        Float, FloatArray, Integer, IntegerArray, Long, LongArray,
        Null, Object, ObjectArray, Short, ShortArray, SystemTime,
        SystemTimeArray, String, StringArray,
    }

    /// <summary>Free/busy status of an appointment (same order as SolbeNex.Exchange.FreeBusyStatus).</summary>
    public enum LegacyFreeBusyType
    {
        Free, Tentative, Busy, OOF, NoData,
    }

    /// <summary>Whether CreateItem saves a message, sends it, or both.</summary>
    public enum MessageDispositionType
    {
        SaveOnly, SendOnly, SendAndSaveCopy,
    }

    /// <summary>Months of a yearly recurrence.</summary>
    public enum MonthNamesType
    {
        January, February, March, April, May, June,
        July, August, September, October, November, December,
    }

    /// <summary>Keys of a contact's phone numbers (same order as SolbeNex.Exchange.PhoneNumberType).</summary>
    public enum PhoneNumberKeyType
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone,
        CompanyMainPhone, HomeFax, HomePhone, HomePhone2, Isdn, MobilePhone,
        OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex,
        TtyTddPhone,
    }

    /// <summary>Which address of a contact is the postal address.</summary>
    public enum PhysicalAddressIndexType
    {
        None, Business, Home, Other,
    }

    /// <summary>Keys of a contact's addresses.</summary>
    public enum PhysicalAddressKeyType
    {
        Home, Business, Other,
    }

    /// <summary>Outcome class of a response message.</summary>
    public enum ResponseClassType
    {
        Success, Warning, Error,
    }

    /// <summary>Codes the stand-in server answers with.</summary>
    public enum ResponseCodeType
    {
        NoError, ErrorInvalidExtendedProperty, ErrorItemNotFound, ErrorFolderNotFound, ErrorFolderExists, ErrorDeleteDistinguishedFolder,
        ErrorMoveCopyFailed, ErrorInvalidPropertySet, ErrorInvalidRecipients, ErrorInvalidRequest, ErrorSchemaValidation, ErrorInternalServerError,
    }

    /// <summary>Sensitivity of an item.</summary>
    public enum SensitivityChoicesType
    {
        Normal, Personal, Private, Confidential,
    }

    /// <summary>Delegation state of a task (same order as SolbeNex.Exchange.TaskDelegationState).</summary>
    public enum TaskDelegateStateType
    {
        NoMatch, OwnNew, Owned, Accepted, Declined, Max,
    }

    /// <summary>Status of a task (same order as SolbeNex.Exchange.TaskStatus).</summary>
    public enum TaskStatusType
    {
        NotStarted, InProgress, Completed, WaitingOnOthers, Deferred,
    }

    /// <summary>Paths of the plain (unindexed) fields; the part after the lower-case prefix names the member of the item or folder class.</summary>
    public enum UnindexedFieldURIType
    {
        calendarAllowNewTimeProposal, calendarAppointmentReplyTime, calendarAppointmentSequenceNumber, calendarConferenceType,
        calendarDuration, calendarEnd, calendarIsAllDayEvent, calendarIsOnlineMeeting,
        calendarIsRecurring, calendarLegacyFreeBusyStatus, calendarLocation, calendarMeetingRequestWasSent,
        calendarMeetingWorkspaceUrl, calendarNetShowUrl, calendarOptionalAttendees, calendarOrganizer,
        calendarRecurrence, calendarRequiredAttendees, calendarResources, calendarStart,
        calendarTimeZone, calendarWhen, contactsAssistantName, contactsBirthday,
        contactsBusinessHomePage, contactsChildren, contactsCompanies, contactsCompanyName,
        contactsCompleteName, contactsDepartment, contactsDisplayName, contactsFileAs,
        contactsFileAsMapping, contactsGeneration, contactsGivenName, contactsImAddresses,
        contactsInitials, contactsJobTitle, contactsManager, contactsMiddleName,
        contactsMileage, contactsNickname, contactsOfficeLocation, contactsPostalAddressIndex,
        contactsProfession, contactsSpouseName, contactsSurname, contactsWeddingAnniversary,
        folderDisplayName, folderFolderClass, folderUnreadCount, itemAttachments,
        itemBody, itemCategories, itemDateTimeCreated, itemDateTimeReceived,
        itemDateTimeSent, itemHasAttachments, itemImportance, itemInReplyTo,
        itemInternetMessageHeaders, itemIsFromMe, itemIsResend, itemIsSubmitted,
        itemItemClass, itemItemId, itemMimeContent, itemReminderDueBy,
        itemReminderIsSet, itemReminderMinutesBeforeStart, itemSensitivity, itemSize,
        itemSubject, messageBccRecipients, messageCcRecipients, messageConversationIndex,
        messageConversationTopic, messageFrom, messageInternetMessageId, messageIsDeliveryReceiptRequested,
        messageIsRead, messageIsReadReceiptRequested, messageIsResponseRequested, messageReceivedBy, messageReceivedRepresenting,
        messageReferences, messageReplyTo, messageSender, messageToRecipients,
        taskActualWork, taskAssignedTime, taskBillingInformation, taskChangeCount,
        taskCompanies, taskCompleteDate, taskContacts, taskDelegationState,
        taskDelegator, taskDueDate, taskIsAssignmentEditable, taskIsComplete,
        taskIsRecurring, taskIsTeamTask, taskMileage, taskOwner,
        taskPercentComplete, taskRecurrence, taskStartDate, taskStatus,
        taskStatusDescription, taskTotalWork,
    }
}
