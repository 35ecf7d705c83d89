/*
 * Holds the numbers that code elsewhere uses to name Exchange item and folder properties: plain
 * property ids in the outer class and long ids of named properties in the nested PidLid classes.
 * Nothing here does any work; each member is a compile-time const int, so its value is copied into
 * every caller at build time, and a changed value takes effect only once those callers are
 * rebuilt. The two kinds must not be mixed. An outer id becomes a full tag once a type is added in
 * the low 16 bits, while a long id means something only together with its property set.
 */
namespace SolbeNex.Exchange.Extensibility
{
	/// <summary>
	/// The MAPI property ids (the upper 16 bits of a property tag, without the type) of the
	/// properties Exchange keeps for items and folders.
	/// </summary>
	public static class PropertyTags
	{
		/// <summary>
		/// Each id here is the high half of a tag, and the type goes in the low half. PR_SUBJECT
		/// 0x0037 shifted left by 16 gives 0x00370000, and adding the Unicode string type 0x001F
		/// makes the tag 0x0037001F. The ids are kept in ascending order, which makes a duplicate
		/// easy to spot.
		/// </summary>
		public const int PR_IMPORTANCE = 0x0017;
		public const int PR_MESSAGE_CLASS = 0x001A;
		public const int PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED = 0x0023;
		public const int PR_PRIORITY = 0x0026;
		public const int PR_READ_RECEIPT_REQUESTED = 0x0029;
		public const int PR_SENSITIVITY = 0x0036;
		public const int PR_SUBJECT = 0x0037;
		public const int PR_CLIENT_SUBMIT_TIME = 0x0039;
		public const int PR_RECEIVED_BY_ENTRYID = 0x003F;
		/// <summary>
		/// Because the type is excluded, a _W suffix on a name changes nothing in the value; the
		/// caller still picks the string type when it builds the tag.
		/// </summary>
		public const int PR_RECEIVED_BY_NAME_W = 0x0040;
		public const int PR_SENT_REPRESENTING_NAME = 0x0042;
		public const int PR_RCVD_REPRESENTING_ENTRYID = 0x0043;
		public const int PR_RCVD_REPRESENTING_NAME_W = 0x0044;
		public const int PR_REPLY_RECIPIENT_NAMES = 0x0050;
		public const int PR_START_DATE = 0x0060;
		public const int PR_END_DATE = 0x0061;
		public const int PR_RESPONSE_REQUESTED = 0x0063;
		public const int PR_SENT_REPRESENTING_ADDRTYPE = 0x0064;
		public const int PR_SENT_REPRESENTING_EMAIL_ADDRESS = 0x0065;
		public const int PR_CONVERSATION_TOPIC = 0x0070;
		public const int PR_CONVERSATION_INDEX = 0x0071;
		public const int PR_RECEIVED_BY_ADDRTYPE = 0x0075;
		public const int PR_RECEIVED_BY_EMAIL_ADDRESS_W = 0x0076;
		public const int PR_RCVD_REPRESENTING_ADDRTYPE_W = 0x0077;
		public const int PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W = 0x0078;
		public const int PR_TRANSPORT_MESSAGE_HEADERS = 0x007D;
		public const int PR_SENDER_NAME_W = 0x0C1A;
		public const int PR_SENDER_ADDRTYPE_W = 0x0C1E;
		public const int PR_SENDER_EMAIL_ADDRESS_W = 0x0C1F;
		public const int PR_MESSAGE_DELIVERY_TIME = 0x0E06;
		public const int PR_MESSAGE_FLAGS = 0x0E07;
		public const int PR_MESSAGE_SIZE = 0x0E08;
		public const int PR_HASATTACH = 0x0E1B;
		public const int PR_ATTACH_SIZE = 0x0E20;
		public const int PR_NT_SECURITY_DESCRIPTOR = 0x0E27;
		public const int PR_STORE_ENTRYID = 0x0FFB;
		public const int PR_ENTRYID = 0x0FFF;
		public const int PR_BODY = 0x1000;
		public const int PR_INTERNET_MESSAGE_ID = 0x1035;
		public const int PR_INTERNET_REFERENCES = 0x1039;
		public const int PR_IN_REPLY_TO_ID = 0x1042;
		public const int PR_ICON_INDEX = 0x1080;
		public const int PR_LAST_VERB_EXECUTED = 0x1081;
		public const int PR_LAST_VERB_EXECUTION_TIME = 0x1082;
		public const int PR_FLAG_COMPLETE_TIME = 0x1091;
		public const int PR_DISPLAY_NAME = 0x3001;
		public const int PR_CREATION_TIME = 0x3007;
		public const int PR_LAST_MODIFICATION_TIME = 0x3008;
		public const int PR_CONTENT_UNREAD = 0x3603;
		public const int PR_CONTAINER_CLASS = 0x3613;
		public const int PR_ATTACH_FILENAME = 0x3704;
		public const int PR_ATTACH_LONG_FILENAME = 0x3707;
		public const int PR_ATTACH_MIME_TAG = 0x370E;
		public const int PR_ATTACH_CONTENT_DISPOSITION = 0x3716;
		public const int PR_CALLBACK_TELEPHONE_NUMBER = 0x3A02;
		public const int PR_GENERATION = 0x3A05;
		public const int PR_GIVEN_NAME = 0x3A06;
		public const int PR_BUSINESS_TELEPHONE_NUMBER = 0x3A08;
		public const int PR_HOME_TELEPHONE_NUMBER = 0x3A09;
		public const int PR_INITIALS = 0x3A0A;
		public const int PR_LOCATION = 0x3A0D;
		public const int PR_SURNAME = 0x3A11;
		public const int PR_COMPANY_NAME = 0x3A16;
		public const int PR_TITLE = 0x3A17;
		public const int PR_DEPARTMENT_NAME = 0x3A18;
		public const int PR_PRIMARY_TELEPHONE_NUMBER = 0x3A1A;
		public const int PR_BUSINESS2_TELEPHONE_NUMBER = 0x3A1B;
		public const int PR_MOBILE_TELEPHONE_NUMBER = 0x3A1C;
		public const int PR_RADIO_TELEPHONE_NUMBER = 0x3A1D;
		public const int PR_CAR_TELEPHONE_NUMBER = 0x3A1E;
		public const int PR_OTHER_TELEPHONE_NUMBER = 0x3A1F;
		public const int PR_PAGER_TELEPHONE_NUMBER = 0x3A21;
		public const int PR_PRIMARY_FAX_NUMBER = 0x3A23;
		public const int PR_BUSINESS_FAX_NUMBER = 0x3A24;
		public const int PR_HOME_FAX_NUMBER = 0x3A25;
		public const int PR_TELEX_NUMBER = 0x3A2C;
		public const int PR_ISDN_NUMBER = 0x3A2D;
		public const int PR_ASSISTANT_TELEPHONE_NUMBER = 0x3A2E;
		public const int PR_HOME2_TELEPHONE_NUMBER = 0x3A2F;
		public const int PR_ASSISTANT = 0x3A30;
		public const int PR_WEDDING_ANNIVERSARY = 0x3A41;
		public const int PR_BIRTHDAY = 0x3A42;
		public const int PR_MIDDLE_NAME = 0x3A44;
		public const int PR_DISPLAY_NAME_PREFIX = 0x3A45;
		public const int PR_PROFESSION = 0x3A46;
		public const int PR_SPOUSE_NAME = 0x3A48;
		public const int PR_TTYTDD_PHONE_NUMBER = 0x3A4B;
		public const int PR_MANAGER_NAME = 0x3A4E;
		public const int PR_NICKNAME = 0x3A4F;
		public const int PR_BUSINESS_HOME_PAGE = 0x3A51;
		public const int PR_COMPANY_MAIN_PHONE_NUMBER = 0x3A57;
		public const int PR_CHILDRENS_NAMES = 0x3A58;
		public const int PR_HOME_ADDRESS_CITY = 0x3A59;
		public const int PR_HOME_ADDRESS_COUNTRY = 0x3A5A;
		public const int PR_HOME_ADDRESS_POSTAL_CODE = 0x3A5B;
		public const int PR_HOME_ADDRESS_STATE_OR_PROVINCE = 0x3A5C;
		public const int PR_HOME_ADDRESS_STREET = 0x3A5D;
		public const int PR_OTHER_ADDRESS_CITY = 0x3A5F;
		public const int PR_OTHER_ADDRESS_COUNTRY = 0x3A60;
		public const int PR_OTHER_ADDRESS_POSTAL_CODE = 0x3A61;
		public const int PR_OTHER_ADDRESS_STATE_OR_PROVINCE = 0x3A62;
		public const int PR_OTHER_ADDRESS_STREET = 0x3A63;
		/// <summary>
		/// This is the highest block in the outer class, and every id in it stays below 0x8000.
		/// Shifting any of them left by 16 in an int therefore stays positive; 0x6856 becomes
		/// 0x68560000.
		/// </summary>
		public const int PR_FREEBUSY_PUBLISH_START = 0x6847;
		public const int PR_FREEBUSY_PUBLISH_END = 0x6848;
		public const int PR_FREEBUSY_ALL_MONTHS = 0x684F;
		public const int PR_FREEBUSY_ALL_EVENTS = 0x6850;
		public const int PR_FREEBUSY_TENTATIVE_MONTHS = 0x6851;
		public const int PR_FREEBUSY_TENTATIVE_EVENTS = 0x6852;
		public const int PR_FREEBUSY_BUSY_MONTHS = 0x6853;
		public const int PR_FREEBUSY_BUSY_EVENTS = 0x6854;
		public const int PR_FREEBUSY_OOF_MONTHS = 0x6855;
		public const int PR_FREEBUSY_OOF_EVENTS = 0x6856;

		/// <summary>
		/// The long ids (LIDs) of named properties, each in its property set.
		/// </summary>
		public static class PidLid
		{
			/// <summary>
			/// These are not property ids and must not be shifted into a tag directly. A long id
			/// names a property only together with its property set, and the constant does not
			/// store the set, so the caller must supply it. The top-level entries are not grouped
			/// by set. A value of 0x8000 or more shifted left by 16 in an int sets the sign bit, so
			/// 0x8201 would give a negative number.
			/// </summary>
			public const int AppointmentSequenceNumber = 0x8201;
			public const int AppointmentLastSequence = 0x8203;
			public const int AppointmentWorkspaceUrl = 0x8209;
			public const int AppointmentReplyTime = 0x8220;
			public const int ConferencingType = 0x8241;
			public const int AppointmentNetShowUrl = 0x8248;
			/// <summary>
			/// Long ids are not confined to the 0x8000 range. These two are small values, so a long
			/// id can't be told from a plain id by its size alone.
			/// </summary>
			public const int GlobalObjectId = 0x0003;
			public const int CleanGlobalObjectId = 0x0023;
			public const int PostalAddressId = 0x8022;
			public const int YomiFirstName = 0x802C;
			public const int YomiLastName = 0x802D;
			public const int InstantMessagingAddress = 0x8062;
			public const int Email1DisplayName = 0x8080;
			public const int Email1AddressType = 0x8082;
			public const int Email1EmailAddress = 0x8083;
			public const int Email2DisplayName = 0x8090;
			public const int Email2AddressType = 0x8092;
			public const int Email2EmailAddress = 0x8093;
			public const int Email3DisplayName = 0x80A0;
			public const int Email3AddressType = 0x80A2;
			public const int Email3EmailAddress = 0x80A3;
			public const int ReminderDelta = 0x8501;
			public const int ReminderTime = 0x8502;
			public const int Private = 0x8506;
			public const int Mileage = 0x8534;
			public const int Companies = 0x8539;
			public const int Contacts = 0x853A;

			/// <summary>Long ids in the Appointment property set.</summary>
			public static class Appointment
			{
				/// <summary>
				/// These ids are grouped by the set they are looked up in. The same number can mean
				/// different properties in different sets, so the nested class name is the only
				/// record here of which set to use.
				/// </summary>
				public const int Location = 0x8208;
				public const int Duration = 0x8213;
				public const int SubType = 0x8215;
				public const int Recur = 0x8216;
				public const int ResponseStatus = 0x8218;
				public const int IntendedBusyStatus = 0x8224;
			}

			/// <summary>Long ids in the Meeting property set.</summary>
			public static class Meeting
			{
				/// <summary>
				/// This value equals PR_PRIORITY 0x0026 in the outer class. The two stay distinct
				/// only because one is a long id within a set and the other is a plain id.
				/// </summary>
				public const int Type = 0x0026;
			}

			/// <summary>Long ids in the Tasks property set.</summary>
			public static class Tasks
			{
				/// <summary>
				/// These task ids are meaningful only with the Tasks set, even though their values,
				/// such as 0x8101, lie in the same numeric range as the appointment ids above.
				/// </summary>
				public const int Status = 0x8101;
				public const int PercentComplete = 0x8102;
				public const int StartDate = 0x8104;
				public const int DueDate = 0x8105;
				public const int ActualEffort = 0x8110;
				public const int Complete = 0x811C;
				public const int Owner = 0x811F;
				public const int Role = 0x8127;
			}
		}
	}
}
