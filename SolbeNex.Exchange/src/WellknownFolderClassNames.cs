/*
 * The folder classes (PR_CONTAINER_CLASS) and WebDAV content classes of the folder types. A folder
 * class names its type also when it is refined by more parts, as IPF.Note.Custom does.
 */
using System;

namespace SolbeNex.Exchange
{
	public static class WellknownFolderClassNames
	{
		public const string GenericFolder = "IPF.Folder";
		public const string CalendarFolder = "IPF.Appointment";
		public const string ContactFolder = "IPF.Contact";
		public const string JournalFolder = "IPF.Journal";
		public const string MailFolder = "IPF.Note";
		public const string NoteFolder = "IPF.StickyNote";
		public const string TaskFolder = "IPF.Task";

		/// <summary>
		/// Finds the folder type whose class name equals the given class, ignoring case, or is a
		/// dotted prefix of it. For example, "ipf.note.custom" starts with "IPF.Note." and yields
		/// MailFolder. Types are tried in the order Enum.GetValues returns them, and the first
		/// match wins. Null, empty or unmatched input gives Unknown.
		/// </summary>
		public static FolderType ToFolderType(string folderClass)
		{
			if (!string.IsNullOrEmpty(folderClass))
			{
				foreach (FolderType folderType in Enum.GetValues(typeof(FolderType)))
				{
					// Types with no class name, such as Unknown, get null here and are skipped.
					string name = FromFolderType(folderType);
					if (name != null && (string.Equals(folderClass, name, StringComparison.OrdinalIgnoreCase)
						|| folderClass.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase)))
					{
						return folderType;
					}
				}
			}
			return FolderType.Unknown;
		}

		/// <summary>
		/// Any type not listed, including Unknown, gives null, and ToFolderType relies on that to
		/// skip it.
		/// </summary>
		public static string FromFolderType(FolderType folderType)
		{
			switch (folderType)
			{
				case FolderType.GenericFolder: return GenericFolder;
				case FolderType.CalendarFolder: return CalendarFolder;
				case FolderType.ContactFolder: return ContactFolder;
				case FolderType.JournalFolder: return JournalFolder;
				case FolderType.MailFolder: return MailFolder;
				case FolderType.NoteFolder: return NoteFolder;
				case FolderType.TaskFolder: return TaskFolder;
				default: return null;
			}
		}

		/// <summary>
		/// Makes the searcher create the items of the kinds a folder of the given type holds.
		/// </summary>
		public static void ConfigureSearcher(FolderType folderType, Searcher searcher)
		{
			// The searcher is checked even for folder types that leave it unchanged.
			if (searcher == null)
			{
				throw new ArgumentNullException("searcher");
			}
			// Only calendar and contact folders register item classes. Contact folders add both
			// contacts and distribution lists. Every other type leaves the searcher as it was.
			switch (folderType)
			{
				case FolderType.CalendarFolder:
					searcher.AddItemClass<CalendarItem>();
					break;
				case FolderType.ContactFolder:
					searcher.AddItemClass<ContactItem>();
					searcher.AddItemClass<DistributionList>();
					break;
			}
		}
	}

	/// <summary>
	/// Maps folder types to WebDAV content class URNs in the same way. It has no reverse lookup,
	/// and unlisted types give null.
	/// </summary>
	public static class WellknownFolderContentClassNames
	{
		public const string GenericFolder = "urn:content-classes:folder";
		public const string CalendarFolder = "urn:content-classes:calendarfolder";
		public const string ContactFolder = "urn:content-classes:contactfolder";
		public const string JournalFolder = "urn:content-classes:journalfolder";
		public const string MailFolder = "urn:content-classes:mailfolder";
		public const string NoteFolder = "urn:content-classes:notesfolder";
		public const string TaskFolder = "urn:content-classes:taskfolder";

		public static string FromFolderType(FolderType folderType)
		{
			switch (folderType)
			{
				case FolderType.GenericFolder: return GenericFolder;
				case FolderType.CalendarFolder: return CalendarFolder;
				case FolderType.ContactFolder: return ContactFolder;
				case FolderType.JournalFolder: return JournalFolder;
				case FolderType.MailFolder: return MailFolder;
				case FolderType.NoteFolder: return NoteFolder;
				case FolderType.TaskFolder: return TaskFolder;
				default: return null;
			}
		}
	}
}
