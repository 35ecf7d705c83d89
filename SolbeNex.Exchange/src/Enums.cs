/*
 * Declares the enums and string-constant classes shared across the library, covering connection
 * and access settings, address-book entries, calendar recurrence parts, message and task state,
 * WebDAV schema URIs and MIME content types. Members marked [Flags] are bit sets meant to be
 * combined with | and tested with &. The others are plain ordinals, many with explicit numbers
 * that other code matches by value. ConnectionSecurity feeds
 * ExchangeEnvironment.SetExchangeWebServicesServer, and WindowsAddressBookEntryTypes packs two
 * small fields into one byte for ExchangeStoreReference to read.
 */
namespace SolbeNex.Exchange
{
    public enum AccessMethod
    {
        WebDav,
        WebServices,
    }

    public enum AddressListEntrySource
    {
        Unknown,
        ActiveDirectory,
        Exchange,
    }

    /// <summary>
    /// None gets 0 implicitly and Unknown is given 0 explicitly, so the two compare equal, and User
    /// continues from 1 up to DistributionList at 5.
    /// </summary>
    public enum AddressListEntryType
    {
        None,
        Unknown = 0,
        User,
        Group,
        Contact,
        EmailAddress,
        DistributionList,
    }

    /// <summary>
    /// Bit set: a received meeting that was cancelled is Meeting | Received | Cancelled = 1 | 2 | 4
    /// = 7.
    /// </summary>
    [System.Flags]
    public enum AppointmentState
        : int
    {
        None = 0,
        Meeting = 1,
        Received = 2,
        Cancelled = 4,
        Forward = 8
    }

    public enum AuthenticationType
    {
        None,
        Automatic,
        Basic,
        Ntlm,
        Negotiate,
        Oauth,
    }

    /// <summary>
    /// All is 3, that is DiscoverLegacyEnvironment | DiscoverWebServices, so testing for All
    /// succeeds only when both bits are set.
    /// </summary>
    [System.Flags]
    public enum AutoDiscoverOptions
        : int
    {
        None = 0,
        DiscoverLegacyEnvironment = 1,
        DiscoverWebServices = 2,
        All = 3,
    }

    public enum BodyType
    {
        Html,
        Text
    }

    public enum CalendarItemType
    {
        Single,
        Occurrence,
        Exception,
        RecurringMaster,
    }

    /// <summary>
    /// ExchangeEnvironment builds an http URL only for None; PreferSecure and RequireSecure both
    /// get https there.
    /// </summary>
    public enum ConnectionSecurity
    {
        None,
        PreferSecure,
        RequireSecure,
    }

    public enum ContactSource
    {
        ActiveDirectory,
        Exchange,
    }

    /// <summary>
    /// Inside this namespace this type hides System.DayOfWeek for unqualified uses. Values 0 to 6
    /// name single days, and 7 to 9 name groups of days.
    /// </summary>
    public enum DayOfWeek
        : int
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Day = 7,
        WeekDay = 8,
        WeekendDay = 9
    }

    public enum DayOfWeekIndex
        : int
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4
    }

    /// <summary>
    /// Each member is 1 shifted left by the DayOfWeek member of the same name, e.g. Wednesday 1
    /// &lt;&lt; 3 = 8 and WeekendDay 1 &lt;&lt; 9 = 512, so a set of days can be built from
    /// DayOfWeek values by shifting.
    /// </summary>
    [System.Flags]
    public enum DaysOfWeek
        : int
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        Day = 128,
        WeekDay = 256,
        WeekendDay = 512,
    }

    /// <summary>
    /// Both flags together give 3.
    /// </summary>
    [System.Flags]
    public enum DefaultProperties
    {
        FolderInformation = 1,
        SecurityInformation = 2,
    }

    public enum Depth
    {
        /// <summary>
        /// Retrieves properties only from the root of the folder or item.
        /// </summary>
        Shallow,

        /// <summary>
        /// Retrieves properties from the root of the folder and the child items of the folder.
        /// </summary>
        OneLevel,
        
        /// <summary>
        /// Retrieves properties from the child items of the folder.
        /// </summary>
        OneLevelNoRoot,
        
        /// <summary>
        /// Retrieves properties from the folder or item and all its subfolders.
        /// </summary>
        Deep,
        
        /// <summary>
        /// Retrieves properties from all the subfolders of the folder, excluding properties from the folder itself.
        /// </summary>
        DeepNoRoot,
    }

    public enum EmailAddressIdentifier
    {
        None,
        EmailAddress1,
        EmailAddress2,
        EmailAddress3,
    }

    /// <summary>
    /// Defines how a contact or distribution list will be sorted in an address book.
    /// </summary>
    public enum FileAsMapping
    {
        /// <summary>
        /// No FileAs mapping options are selected.
        /// </summary>
        None,

        /// <summary>
        /// LastName, FirstName.
        /// </summary>
        LastCommaFirst,

        /// <summary>
        /// FirstName LastName.
        /// </summary>
        FirstSpaceLast,

        /// <summary>
        /// Company.
        /// </summary>
        Company,

        /// <summary>
        /// LastName, FirstName (Company).
        /// </summary>
        LastCommaFirstCompany,

        /// <summary>
        /// Company (LastName, FirstName).
        /// </summary>
        CompanyLastFirst,

        /// <summary>
        /// LastName FirstName.
        /// </summary>
        LastFirst,

        /// <summary>
        /// LastName, FirstName (Company).
        /// </summary>
        LastFirstCompany,

        /// <summary>
        /// Company (LastName, FirstName).
        /// </summary>
        CompanyLastCommaFirst,

        /// <summary>
        /// LastName, FirstName Suffix.
        /// </summary>
        LastFirstSuffix,

        /// <summary>
        /// LastName FirstName (Company).
        /// </summary>
        LastSpaceFirstCompany,

        /// <summary>
        /// Company (LastName FirstName).
        /// </summary>
        CompanyLastSpaceFirst,

        /// <summary>
        /// LastName FirstName.
        /// </summary>
        LastSpaceFirst,
    }

    /// <summary>
    /// Values are explicit, from 0 for Unknown to 7 for TaskFolder.
    /// </summary>
    public enum FolderType
    {
        Unknown = 0,
        GenericFolder = 1,
        CalendarFolder = 2,
        ContactFolder = 3,
        JournalFolder = 4,
        MailFolder = 5,
        NoteFolder = 6,
        TaskFolder = 7,
    }

    /// <summary>
    /// The numbers equal those of FreeBusyType, so a cast between the two maps each member to the
    /// one with the same name.
    /// </summary>
    public enum FreeBusyStatus
    {
        Free = 0,
        Tentative = 1,
        Busy = 2,
        OutOfOffice = 3,
        NoData = 4,
    }

    /// <summary>
    /// Implicit members count on from the one before: MailUnread is 0x101, MailForwarded 0x106,
    /// MailSmimeSignedReplied 0x114 through MailSmimeSignedRead 0x118, and TaskRecur 0x501. None
    /// shares 0 with nothing else, while Default is -1.
    /// </summary>
    public enum IconIndex
    {
        None = 0,
        Default = -1,
        MailRead = 0x100,
        MailUnread,
        MailReplied = 0x105,
        MailForwarded,
        MailEncryptedReplied = 0x113,
        MailSmimeSignedReplied,
        MailEncryptedForwarded,
        MailSmimeSignedForwarded,
        MailEncryptedRead,
        MailSmimeSignedRead,
        TaskItem = 0x500,
        TaskRecur,
        TaskOwned = 0x502,
        TaskDelegated = 0x503,
    }

    public enum Importance
    {
        Low,
        Normal,
        High
    }

    [System.Flags]
    public enum ItemFilterOptions
        : int
    {
        None = 0,
        IncludeHidden = 1,
        LimitToItemClasses = 2,
    }

    /// <summary>
    /// After ReservedComposed = 100 the values count up by one, so ReplyToSender is 102 and
    /// ReplyToFolder is 108.
    /// </summary>
    public enum LastVerbExcecuted
    {
        Open = 0,
        ReservedComposed = 100,
        ReservedOpen,
        ReplyToSender,
        ReplyToAll,
        Forward,
        Print,
        SaveAs,
        ReservedDelivery,
        ReplyToFolder,
    }

    /// <summary>
    /// Bit set with no member for 16, so IsFromMe is 32. A read draft is IsRead | IsDraft = 1 | 8 =
    /// 9.
    /// </summary>
    [System.Flags]
    public enum MessageFlags
        : int
    {
        None = 0,
        IsRead = 1,
        IsUnmodified = 2,
        HasBeenSubmitted = 4,
        IsDraft = 8,
        IsFromMe = 32,
        IsAssociated = 64,
        IsResend = 128,
        IsReadReceiptPending = 256,
        IsNotReadReceiptPending = 512
    }

    /// <summary>
    /// Zero-based: January is 0 and December 11, one less than the month number of
    /// System.DateTime.Month.
    /// </summary>
    public enum Month
    {
        January = 0,
        February = 1,
        March = 2,
        April = 3,
        May = 4,
        June = 5,
        Jule = 6,
        August = 7,
        September = 8,
        October = 9,
        November = 10,
        December = 11
    }

    /// <summary>
    /// Every value ends in ':' or '/', so a local property name can follow by plain string
    /// concatenation.
    /// </summary>
    public static class Namespaces
    {
        public const string Dav = "DAV:";
        public const string Exchange = "http://schemas.microsoft.com/exchange/";
        public const string DataType = "urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/";
        public const string Xml = "xml:";
        public const string ExchangeEvents = "http://schemas.microsoft.com/exchange/events/";
        public const string WebDavReplication = "http://schemas.microsoft.com/repl/";
        public const string ExchangeSecurity = "http://schemas.microsoft.com/exchange/security/";
        public const string Mapi = "http://schemas.microsoft.com/mapi/";
        public const string MapiPropTag = "http://schemas.microsoft.com/mapi/proptag/";
        public const string Calendar = "urn:schemas:calendar:";
        public const string Contacts = "urn:schemas:contacts:";
        public const string HttpMail = "urn:schemas:httpmail:";
        public const string MailHeader = "urn:schemas:mailheader:";

        /// <summary>
        /// Each set is the Mapi id prefix followed by a braced GUID and a closing '/'.
        /// </summary>
        public static class PropertySets
        {

            // Common properties, used by all messages and most folders.

            public const string Common = "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/";

            // Task properties, used by task messages (IPM.Task class).

            public const string Tasks = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/";

            // Address properties, used by contacts and distribution lists.

            public const string Address = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/";

            // Appointment properties, used by nonmeeting messages in the calendar.

            public const string Appointment = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/";

            // Meeting properties, used by meeting messages in the calendar.

            public const string Meeting = "http://schemas.microsoft.com/mapi/id/{6ED8DA90-450B-101B-98DA-00AA003F1305}/";

            // Calendar Assistant properties, used by calendar messages.

            public const string CalendarAssistant = "http://schemas.microsoft.com/mapi/id/{11000E07-B51B-40D6-AF21-CAA85EDAB1D0}/";
        }
    }

    /// <summary>
    /// Unlike CopyOption this is a bit set, so Overwrite | AllowRename gives 3.
    /// </summary>
    [System.Flags]
    public enum OverwriteOption
        : int
    {
        None = 0,
        Overwrite = 1,
        AllowRename = 2
    }

    /// <summary>
    /// Values are explicit and run without gaps from 0 to 18, nineteen members in all.
    /// </summary>
    public enum PhoneNumberType
    {
        // the value of each enumeration item matches the index of the corresponding property definition

        AssistantPhone = 0,
        BusinessFax = 1,
        BusinessPhone = 2,
        BusinessPhone2 = 3,
        Callback = 4,
        CarPhone = 5,
        CompanyMainPhone = 6,
        HomeFax = 7,
        HomePhone = 8,
        HomePhone2 = 9,
        Isdn = 10,
        MobilePhone = 11,
        OtherFax = 12,
        OtherTelephone = 13,
        Pager = 14,
        PrimaryPhone = 15,
        RadioPhone = 16,
        Telex = 17,
        TtyTddPhone = 18,
    }

    /// <summary>
    /// Same names and order as PhysicalAddressIndex, with None at 0 and Other at 3.
    /// </summary>
    public enum PhysicalAddressType
    {
        None,
        Business,
        Home,
        Other,
    }

    internal enum PropertyModificationType
    {
        Set,
        Append,
        Remove,
    }

    public enum PropertyScope
    {
        Default,
        Identification,
        All,
    }

    public enum PropertySet
    {
        Meeting,
        Appointment,
        Common,
        PublicStrings,
        Address,
        InternetHeaders,
        CalendarAssistant,
        UnifiedMessaging,
        Tasks,
    }

    public enum RegenerationType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly,
    }

    public enum ResponseType
    {
        Unknown,
        Organizer,
        Tentative,
        Accept,
        Decline,
        NoResponseReceived,
    }

    public enum SearchMode
    {
        FindAll,
        FindPage,
    }

    public enum SearchScope
    {
        Shallow,
        Deep,
        Hierarchical,
        SoftDeleted,
    }

    public enum SendMeetingUpdatesAndCancellations
    {
        ToNone,
        ToChanged,
        ToAll,
    }

    public enum Sensitivity
    {
        Normal,
        Personal,
        Private,
        Confidential,
    }

    public enum ServerPreference
    {
        PreferFrontendServer,
        PreferBackendServer,
    }

    public enum SubscriptionType
    {
        None,
        Update,
        UpdateNewMember,
        Delete,
        Move,
        NewMail,
    }

    /// <summary>
    /// Values run from NoMatch at 0 to Max at 5.
    /// </summary>
    public enum TaskDelegationState
    {
        NoMatch,
        OwnNew,
        Owned,
        Accepted,
        Declined,
        Max
    }

    public enum TaskStatus
    {
        NotStarted,
        InProgress,
        Completed,
        WaitingOnOthers,
        Deferred,
    }

    /// <summary>
    /// Properties is 1, ResolveMailbox 2 and GetAvailability 4. Default is 3, so it does not
    /// include GetAvailability.
    /// </summary>
    [System.Flags]
    public enum UserRefreshOptions
        : int
    {
        None = 0,
        Properties = 1,
        ResolveMailbox = UserRefreshOptions.Properties << 1,
        GetAvailability = UserRefreshOptions.ResolveMailbox << 1,
        Default = UserRefreshOptions.Properties | UserRefreshOptions.ResolveMailbox
    }

    /// <summary>
    /// MIME type strings.
    /// </summary>
    public static class WellknownContentTypes
    {
        public const string MailMessage = "message/rfc822";
        public const string OctetStream = "application/octet-stream";
        public const string Xml = "text/xml";
        public const string Plaintext = "text/plain";
    }

    /// <summary>
    /// One byte holding two coded fields and one flag. The low four bits (ObjectTypeMask 15) hold a
    /// type code from 2 to 6, the bits under EmailIndexMask 112 hold one of 48, 64, 80 or 96, and
    /// 128 is a separate bit. For example, ContactPerson with EmailIndex2 is 3 | 80 = 83, and 83
    /// &amp; 15 = 3 while 83 &amp; 112 = 80. Codes must be compared after masking, not tested as
    /// single bits.
    /// </summary>
    [System.Flags]
    internal enum WindowsAddressBookEntryTypes
        : byte
    {
        None = 0,
        WabMember = 2,
        ContactPerson = 3,
        ContactDL = 4,
        DirectoryPerson = 5,
        DirectoryDL = 6,
        ObjectTypeMask = 15,
        NoEmailIndex = 48,
        EmailIndex1 = 64,
        EmailIndex2 = 80,
        EmailIndex3 = 96,
        EmailIndexMask = 112,
        Outlook = 128
    }
}
