/*
 * Runs the mailbox object model end to end over the EWS access method. It covers default folders,
 * folder and item lifecycles, listing, filtering and paging, MIME content, sending, attachments,
 * contacts, calendar recurrence, and the errors for bad ids and unsupported requests. Every test
 * makes fresh users through NewUser, so tests share no folders or items and their order does not
 * matter. A common pattern is to change an object through one instance, save it, then refresh a
 * second instance of the same id. This shows the change made the round trip through the service
 * instead of only sitting in local state. Async calls are checked by waiting on their Completed
 * event with a ten-second limit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using SolbeNex.Exchange;
using SolbeNex.Expressions;
using Xunit;
using Ews = SolbeNex.Exchange.ExchangeWebServices;
using WebServiceInvocationFailedException = SolbeNex.Exchange.ExchangeWebServices.WebServiceInvocationFailedException;

namespace SolbeNex.Tests {
    // Each test works in mailboxes of its own users on the in-memory EWS stand-in (one store per process).
    public class ExchangeWebServicesTests {
        /// <summary>
        /// Builds a connection for one user that forces the WebServices access method and points at
        /// a fixed local EWS URL. Every user gets the same password.
        /// </summary>
        static Connection Connect(string user) {
            Connection connection = new Connection(new NetworkCredential(user, "pw")) { AccessMethod = AccessMethod.WebServices };
            connection.Environment.WebServicesUrl = new Uri("http://127.0.0.1/EWS/Exchange.asmx");
            return connection;
        }

        /// <summary>
        /// A GUID in N format (32 hex digits, no dashes) gives a new address on every call, which
        /// keeps each test's mailboxes apart.
        /// </summary>
        static string NewUser() => "u" + Guid.NewGuid().ToString("N") + "@solbenex.test";

        static Mailbox Open() => new Mailbox(Connect(NewUser()));

        /// <summary>
        /// Loads a second, independent instance of the same item by id on the same connection and
        /// refreshes it. Assertions then read what was stored rather than values still held in the
        /// original object. The open delegate picks the concrete item type's id-and-connection
        /// constructor.
        /// </summary>
        static T Reopen<T>(Mailbox mailbox, T item, Func<string, Connection, T> open) where T : Item {
            T copy = open(item.Id, mailbox.Connection);
            copy.Refresh();
            return copy;
        }

        [Fact]
        public void OpensMailboxAndDefaultFolders() {
            Mailbox mailbox = Open();
            // Name is read only after Refresh has loaded the mailbox from the service.
            mailbox.Refresh();
            Assert.Equal("Top of Information Store", mailbox.Name);
            Assert.True(mailbox.DefaultFoldersAreAvailable);
            // Assert.Same shows that a default folder property returns the same Folder object on
            // each read, not a new one every time.
            Assert.Same(mailbox.Inbox, mailbox.Inbox);
            var folders = new[] { (mailbox.Inbox, "Inbox"), (mailbox.Calendar, "Calendar"), (mailbox.Contacts, "Contacts"), (mailbox.Drafts, "Drafts"),
                (mailbox.SentItems, "Sent Items"), (mailbox.DeletedItems, "Deleted Items"), (mailbox.Tasks, "Tasks"), (mailbox.Outbox, "Outbox") };
            foreach ((Folder folder, string name) in folders) {
                // Each default folder has to be refreshed before its Name is filled in.
                folder.Refresh();
                Assert.Equal(name, folder.Name);
            }
            Assert.Equal(FolderType.CalendarFolder, mailbox.Calendar.FolderType);
            Assert.Equal(FolderType.ContactFolder, mailbox.Contacts.FolderType);

            // A Mailbox opened by Id on an existing connection must reach the same root. Its own
            // refreshes show this through a matching name and subfolder list.
            Mailbox byId = new Mailbox(mailbox.Id, mailbox.Connection);
            byId.Refresh();
            Assert.Equal(mailbox.Name, byId.Name);
            byId.Folders.Refresh();
            Assert.True(byId.Folders.Contains("Sent Items"));
        }

        [Fact]
        public void ManagesFolders() {
            Mailbox mailbox = Open();
            Folder inbox = mailbox.Inbox;
            // Add returns a folder that Save then creates. The ContactFolder type is what gives it
            // the IPF.Contact folder class checked below.
            Folder projects = inbox.Folders.Add("Projects", FolderType.ContactFolder);
            projects.Save();
            projects.Refresh();
            Assert.Equal("Projects", projects.Name);
            Assert.Equal(FolderType.ContactFolder, projects.FolderType);
            Assert.Equal("IPF.Contact", projects.FolderClass);

            using (ManualResetEventSlim done = new ManualResetEventSlim()) {
                // The handler is attached before RenameAsync starts, so a fast completion cannot
                // be missed. The Wait returns false if ten seconds pass first.
                projects.RenameCompleted += (sender, e) => done.Set();
                projects.RenameAsync("Plans");
                Assert.True(done.Wait(10000));
            }
            projects.Refresh();
            Assert.Equal("Plans", projects.Name);

            // The subfolder list is only what the last Refresh loaded, so it must be refreshed to
            // show the folder made and renamed above.
            inbox.Folders.Refresh();
            Assert.Equal(1, inbox.Folders.Count);
            Assert.Equal("Plans", inbox.Folders[0].Name);

            // Copy leaves the folder in the inbox and puts a copy named Plans into Drafts. Move
            // then takes the original to Deleted Items, which leaves the inbox with no subfolders.
            projects.Copy(mailbox.Drafts, OverwriteOption.None, Depth.Shallow);
            projects.Move(mailbox.DeletedItems, OverwriteOption.None);
            inbox.Folders.Refresh();
            Assert.Equal(0, inbox.Folders.Count);
            mailbox.Drafts.Folders.Refresh();
            // The indexer matches names without regard to case, so "plans" finds the folder named
            // Plans.
            Assert.Equal("Plans", mailbox.Drafts.Folders["plans"].Name);
            mailbox.DeletedItems.Folders.Refresh();
            Assert.True(mailbox.DeletedItems.Folders.Contains("Plans"));

            // The projects object still refers to the folder after Move, so Delete removes it from
            // Deleted Items. After that, refreshing the same object fails with
            // WebServiceInvocationFailedException.
            projects.Delete();
            mailbox.DeletedItems.Folders.Refresh();
            Assert.False(mailbox.DeletedItems.Folders.Contains("Plans"));
            Assert.Throws<WebServiceInvocationFailedException>(() => projects.Refresh());
        }

        [Fact]
        public void CreatesChangesCopiesMovesAndDeletesItems() {
            Mailbox mailbox = Open();
            // Items.Add<T> returns an unsaved item of the requested class for that folder.
            // Everything set before the first save is written by that save.
            MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
            message.Subject = "Draft";
            message.TextBody = "Hello";
            message.Importance = Importance.High;
            message.Categories.Add("Blue");
            using (ManualResetEventSlim done = new ManualResetEventSlim()) {
                message.SaveCompleted += (sender, e) => done.Set();
                message.SaveAsync();
                Assert.True(done.Wait(10000));
            }
            // The reopened copy shows each property set before SaveAsync was stored.
            MessageItem read = Reopen(mailbox, message, (id, c) => new MessageItem(id, c));
            Assert.Equal("Draft", read.Subject);
            Assert.Equal("Hello", read.TextBody);
            Assert.Equal(Importance.High, read.Importance);
            // Categories compares as a sequence of strings, so one added category reads back as a
            // one-element array.
            Assert.Equal(new[] { "Blue" }, read.Categories);

            read.Subject = "Changed";
            read.HtmlBody = "<b>Hi</b>";
            read.IconIndex = IconIndex.MailReplied;
            // Saving through the reopened copy and then refreshing the first instance shows that
            // changes flow from either object to the other.
            read.Save();
            message.Refresh();
            Assert.Equal("Changed", message.Subject);
            Assert.Equal("<b>Hi</b>", message.HtmlBody);
            Assert.Equal(IconIndex.MailReplied, message.IconIndex);
            // An item made only from an id and a connection, without a Refresh, can still be
            // changed and saved directly.
            MessageItem byId = new MessageItem(message.Id, mailbox.Connection);
            byId.IconIndex = IconIndex.MailForwarded;
            byId.Save();
            message.Refresh();
            Assert.Equal(IconIndex.MailForwarded, message.IconIndex);

            // Copy puts a new item in the Inbox and keeps message in Drafts. Move then takes
            // message itself to Sent Items under the same Id, as the single-item checks below
            // show.
            message.Copy(mailbox.Inbox, OverwriteOption.None);
            message.Move(mailbox.SentItems, OverwriteOption.None);
            mailbox.Inbox.Items.Refresh();
            Assert.Equal("Changed", Assert.Single(mailbox.Inbox.Items).Subject);
            mailbox.Drafts.Items.Refresh();
            Assert.Empty(mailbox.Drafts.Items);
            mailbox.SentItems.Items.Refresh();
            Assert.Equal(message.Id, Assert.Single(mailbox.SentItems.Items).Id);

            // Delete removes the item from the normal listing, yet it still appears once Scope is
            // SoftDeleted.
            message.Delete();
            mailbox.SentItems.Items.Refresh();
            Assert.Empty(mailbox.SentItems.Items);
            mailbox.SentItems.Items.Scope = SearchScope.SoftDeleted;
            mailbox.SentItems.Items.Refresh();
            Assert.Single(mailbox.SentItems.Items);
        }

        [Fact]
        public void ListsAndFiltersItems() {
            Mailbox mailbox = Open();
            Folder calendar = mailbox.Calendar;
            DateTime day = new DateTime(2030, 5, 6, 9, 0, 0, DateTimeKind.Local);
            // Makes three one-hour appointments named Meeting 0 to 2, one day apart.
            foreach (int i in new[] { 0, 1, 2 }) {
                CalendarItem appointment = calendar.Items.Add<CalendarItem>();
                appointment.Subject = "Meeting " + i;
                appointment.StartDate = day.AddDays(i);
                appointment.EndDate = day.AddDays(i).AddHours(1);
                appointment.Save();
            }
            ItemCollection items = calendar.Items;
            items.Refresh();
            Assert.Equal(3, items.Count);
            // The second Refresh must still give three, so Refresh replaces the list's contents
            // rather than adding to them.
            items.Refresh();
            Assert.Equal(3, items.Count);

            // Constraints narrows the next Refresh to items whose Subject is Meeting 1. With
            // PropertyScope.All, the result still comes back typed as CalendarItem.
            items.Constraints = Expression.Equals(WellknownProperties.Item.Subject, "Meeting 1");
            items.PropertyScope = PropertyScope.All;
            items.Refresh();
            Assert.Equal("Meeting 1", Assert.Single(items).Subject);
            Assert.IsType<CalendarItem>(items[0]);

            items.Constraints = null;
            // With appointments on day, day+1 and day+2, a range from day+1 to day+3 keeps Meeting
            // 1 and Meeting 2. Meeting 0 ends before the range begins. Constraints is cleared
            // first so it does not narrow this result.
            items.DateRange = new DateRange(day.AddDays(1), day.AddDays(3));
            using (ManualResetEventSlim done = new ManualResetEventSlim()) {
                items.RefreshCompleted += (sender, e) => done.Set();
                items.RefreshAsync();
                Assert.True(done.Wait(10000));
            }
            // Subjects are sorted before comparing, so the order the service returns does not
            // matter.
            Assert.Equal(new[] { "Meeting 1", "Meeting 2" }, items.Select(i => i.Subject).OrderBy(s => s));

            items.DateRange = null;
            // LimitToItemClasses lists only items of classes that were added. An unrelated class
            // matches nothing, and adding CalendarItem's class brings back all three. DateRange is
            // cleared first so it does not narrow this result.
            items.FilterOptions = ItemFilterOptions.LimitToItemClasses;
            items.AddItemClass("IPM.Appointment.Other");
            items.Refresh();
            Assert.Empty(items);
            items.AddItemClass<CalendarItem>();
            items.Refresh();
            Assert.Equal(3, items.Count);

            // Searcher pages directly with a PageSize of 2. The first FindPage gives Meeting 0 and
            // Meeting 1 with SearchCompleted false. The second gives only Meeting 2 and sets
            // SearchCompleted, so each page replaces SearchResult.
            Ews.Searcher searcher = new Ews.Searcher(calendar.Id, mailbox.Connection) { PageSize = 2 };
            searcher.FindPage();
            Assert.Equal(("Meeting 0 Meeting 1", false), (string.Join(" ", searcher.SearchResult.Select(i => i.Subject)), searcher.SearchCompleted));
            searcher.FindPage();
            Assert.Equal(("Meeting 2", true), (string.Join(" ", searcher.SearchResult.Select(i => i.Subject)), searcher.SearchCompleted));
            // FindAll still gathers all three items into SearchResult after paging has finished.
            searcher.FindAll();
            Assert.Equal(3, searcher.SearchResult.Count);
        }

        [Fact]
        public void SetsAndGetsMimeContent() {
            Mailbox mailbox = Open();
            MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
            message.Subject = "Mime";
            message.Save();
            MemoryStream made = new MemoryStream();
            // An item saved with only a Subject writes MIME that starts with its Subject header.
            message.GetContent(made);
            Assert.StartsWith("Subject: Mime\r\n", Encoding.UTF8.GetString(made.ToArray()));
            string mime = "Subject: From MIME\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody \u00e4\r\n";
            // SetContent on a saved item replaces its content. GetContent then returns exactly the
            // bytes given, including the non-ASCII character in the UTF-8 body.
            message.SetContent(new MemoryStream(Encoding.UTF8.GetBytes(mime)), "message/rfc822");
            MemoryStream output = new MemoryStream();
            message.GetContent(output);
            Assert.Equal(mime, Encoding.UTF8.GetString(output.ToArray()));

            MessageItem unsaved = mailbox.Drafts.Items.Add<MessageItem>();
            // SetContent and GetContent also work on an item that was never saved.
            unsaved.SetContent(new MemoryStream(Encoding.UTF8.GetBytes(mime)), "message/rfc822");
            output = new MemoryStream();
            unsaved.GetContent(output);
            Assert.Equal(mime, Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void SendsMessages() {
            string to = NewUser(), cc = NewUser();
            // The recipients' mailboxes are opened up front so their inboxes can be listed after
            // sending.
            Mailbox toBox = new Mailbox(Connect(to)), ccBox = new Mailbox(Connect(cc));
            Mailbox mailbox = Open();

            MessageItem first = mailbox.Drafts.Items.Add<MessageItem>();
            first.Subject = "First";
            first.ToRecipients.Add(new EmailAddress("To", to));
            // Send(true) sends the draft and keeps a copy in Sent Items, which is why only First
            // is found there below.
            first.Send(true);

            MessageItem[] batch = new[] { "Second", "Third" }.Select(subject => {
                MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
                message.Subject = subject;
                message.ToRecipients.Add(new EmailAddress(to));
                message.CCRecipients.Add(new EmailAddress(cc));
                return message;
            }).ToArray();
            // Mailbox.Send with false sends the whole batch without keeping copies. Second and
            // Third still leave Drafts, as the empty Drafts check shows.
            mailbox.Send(batch, false);

            toBox.Inbox.Items.Refresh();
            // The To user gets all three messages, both the single send and the batch.
            Assert.Equal(new[] { "First", "Second", "Third" }, toBox.Inbox.Items.Select(i => i.Subject).OrderBy(s => s));
            ccBox.Inbox.Items.Refresh();
            MessageItem received = (MessageItem)ccBox.Inbox.Items.Single(i => i.Subject == "Second");
            Assert.Equal(to, received.ToRecipients.Single().Address);
            Assert.Equal(cc, received.CCRecipients.Single().Address);
            // Delivered messages arrive unread.
            Assert.False(received.IsRead);
            mailbox.SentItems.Items.Refresh();
            Assert.Equal("First", Assert.Single(mailbox.SentItems.Items).Subject);
            mailbox.Drafts.Items.Refresh();
            Assert.Empty(mailbox.Drafts.Items);
        }

        [Fact]
        public void AddsListsDownloadsAndRemovesAttachments() {
            Mailbox mailbox = Open();
            MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
            message.Subject = "With attachment";
            // The message is saved before any attachment is added.
            message.Save();
            using (ManualResetEventSlim done = new ManualResetEventSlim()) {
                message.Attachments.AddCompleted += (sender, e) => done.Set();
                message.Attachments.AddAsync("a.txt", new MemoryStream(Encoding.UTF8.GetBytes("alpha")), "text/plain", null);
                Assert.True(done.Wait(10000));
            }
            message.Attachments.Add("b.bin", new MemoryStream(new byte[] { 1, 2, 3 }), "application/octet-stream");

            AttachmentCollection attachments = message.Attachments;
            attachments.Refresh();
            // Attachments are listed in the order they were added.
            Assert.Equal(new[] { "a.txt", "b.bin" }, attachments.Select(a => a.Name));
            Assert.Equal("text/plain", attachments[0].ContentType);
            MemoryStream content = new MemoryStream();
            attachments[0].Download(content);
            Assert.Equal("alpha", Encoding.UTF8.GetString(content.ToArray()));

            // Remove takes effect on the service, and Refresh is needed to see the shorter list.
            attachments.Remove(attachments[0]);
            attachments.Refresh();
            Assert.Equal("b.bin", Assert.Single(attachments).Name);
            message.Refresh();
            // HasAttachments stays true while one attachment remains.
            Assert.True(message.HasAttachments);
            attachments.Remove(attachments[0]);
            attachments.Refresh();
            Assert.Empty(attachments);
        }

        [Fact]
        public void StoresContacts() {
            Mailbox mailbox = Open();
            ContactItem contact = mailbox.Contacts.Items.Add<ContactItem>();
            contact.GivenName = "Ada";
            contact.Surname = "Lovelace";
            contact.DisplayName = "Ada Lovelace";
            contact.CompanyName = "Engines";
            contact.CompleteName.Title = "Countess";
            contact.Email1 = new EmailAddress("ada@solbenex.test");
            contact.Email2 = new EmailAddress("ada@engines.test");
            contact.BusinessAddress.Street = "1 Engine Row";
            contact.BusinessAddress.City = "London";
            contact.HomeAddress.PostalCode = "W1";
            contact.OtherAddress.City = "Albany";
            contact.OtherAddress.State = "NY";
            // PhoneNumbers is keyed by PhoneNumberType, and each key that is set becomes one
            // stored number.
            contact.PhoneNumbers[PhoneNumberType.BusinessPhone] = "+44 1";
            contact.PhoneNumbers[PhoneNumberType.MobilePhone] = "+44 2";
            contact.PostalAddressIndex = PhysicalAddressType.Business;
            contact.Save();

            // The reopened contact must return every field, address part and phone number set
            // above.
            ContactItem read = Reopen(mailbox, contact, (id, c) => new ContactItem(id, c));
            Assert.Equal("Ada", read.GivenName);
            Assert.Equal("Lovelace", read.Surname);
            Assert.Equal("Ada Lovelace", read.DisplayName);
            Assert.Equal("Engines", read.CompanyName);
            Assert.Equal("Countess", read.CompleteName.Title);
            Assert.Equal("ada@solbenex.test", read.Email1.Address);
            Assert.Equal("ada@engines.test", read.Email2.Address);
            Assert.Equal("London", read.BusinessAddress.City);
            Assert.Equal("1 Engine Row", read.BusinessAddress.Street);
            Assert.Equal("W1", read.HomeAddress.PostalCode);
            Assert.Equal("+44 1", read.PhoneNumbers[PhoneNumberType.BusinessPhone]);
            Assert.Equal("+44 2", read.PhoneNumbers[PhoneNumberType.MobilePhone]);
            Assert.Equal(PhysicalAddressType.Business, read.PostalAddressIndex);
            // A constraint on OtheOtherStateOrProvinceCity equal to NY finds exactly the one
            // contact saved above.
            mailbox.Contacts.Items.Constraints = Expression.Equals(WellknownProperties.Contact.OtheOtherStateOrProvinceCity, "NY");
            mailbox.Contacts.Items.Refresh();
            Assert.Single(mailbox.Contacts.Items);

            // These changes through read replace single fields, dictionary entries and the postal
            // address choice, and add to the list properties. Refreshing contact then shows each
            // one.
            read.Email1 = new EmailAddress("ada@analytical.test");
            read.BusinessAddress.City = "Paris";
            read.PhoneNumbers[PhoneNumberType.MobilePhone] = "+33 3";
            read.PostalAddressIndex = PhysicalAddressType.Home;
            read.Companies.Add("Globex");
            read.Children.Add("Ann");
            read.Save();
            contact.Refresh();
            Assert.Equal("ada@analytical.test", contact.Email1.Address);
            Assert.Equal("Paris", contact.BusinessAddress.City);
            Assert.Equal("+33 3", contact.PhoneNumbers[PhoneNumberType.MobilePhone]);
            Assert.Equal(PhysicalAddressType.Home, contact.PostalAddressIndex);
            Assert.Equal(new[] { "Globex" }, contact.Companies);
            // A second Refresh must give the same Companies, so reloading does not duplicate list
            // values.
            contact.Refresh();
            Assert.Equal(new[] { "Globex" }, contact.Companies);
            // Only the two phone keys that were set exist, since replacing the mobile number did
            // not add a third entry.
            Assert.Equal(2, contact.PhoneNumbers.ToArray().Length);
            // contact was refreshed after read saved Ann, so adding Ben appends to the stored list
            // instead of replacing it.
            contact.Children.Add("Ben");
            contact.Save();
            read.Refresh();
            Assert.Equal(new[] { "Ann", "Ben" }, read.Children);
        }

        [Fact]
        public void ReadsExtendedNumbersWhateverTheCulture() {
            // Defines a custom nullable double property by a bare property id, so its value
            // round-trips through the EWS extended-property form.
            var ratio = new Exchange.Extensibility.ExchangePropertyDefinition<double?>(0x7ff0);
            var written = new Data.PropertyCollection();
            written.SetPropertyValue(ratio, 0.25);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so the written text must still parse
            // back as 0.25 under it. The original culture is restored in finally, so other tests
            // keep it even if the assert fails.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try {
                var read = new Data.PropertyCollection();
                ratio.Read(ratio.GetExtendedPropertyModification(written), read);
                Assert.Equal(0.25, read.GetPropertyValue(ratio));
            }
            finally {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StoresCalendarItemsWithRecurrenceAndCancels() {
            string attendee = NewUser();
            Mailbox attendeeBox = new Mailbox(Connect(attendee));
            Mailbox mailbox = Open();
            DateTime start = new DateTime(2030, 1, 7, 10, 0, 0, DateTimeKind.Local);
            CalendarItem appointment = mailbox.Calendar.Items.Add<CalendarItem>();
            appointment.Subject = "Review";
            appointment.StartDate = start;
            appointment.EndDate = start.AddHours(1);
            appointment.Location = "Room 1";
            appointment.RequiredAttendees.Add(new Attendee("Guest", attendee));
            appointment.Save();

            // The reopened copy checks start, end, location and attendee, and shows that a meeting
            // without a recurrence is not recurring.
            CalendarItem read = Reopen(mailbox, appointment, (id, c) => new CalendarItem(id, c));
            Assert.Equal(start, read.StartDate);
            Assert.Equal(start.AddHours(1), read.EndDate);
            Assert.Equal("Room 1", read.Location);
            Assert.Equal(attendee, read.RequiredAttendees.Single().Address);
            Assert.False(read.IsRecurring);

            // One pattern of each kind is used. Each is saved through read and read back through
            // appointment, so pattern equality must compare values.
            RecurrencePattern[] patterns = {
                new DailyRecurrencePattern(2), new WeeklyRecurrencePattern(1, DaysOfWeek.Monday | DaysOfWeek.Friday),
                new AbsoluteMonthlyRecurrencePattern(1, 7), new RelativeMonthlyRecurrencePattern(2, DayOfWeekIndex.First, Exchange.DayOfWeek.Monday),
                new AbsoluteYearlyRecurrencePattern(7, Month.November), new RelativeYearlyRecurrencePattern(DaysOfWeek.Monday, DayOfWeekIndex.Last, Month.December) };
            foreach (RecurrencePattern pattern in patterns) {
                // start.Date is midnight of the first day, and each recurrence is set to five
                // occurrences.
                read.Recurrence = new Recurrence(start.Date, 5, pattern);
                read.IsAllDayEvent = true;
                read.Save();
                appointment.Refresh();
                Assert.Equal(pattern, appointment.Recurrence.RecurrencePattern);
                Assert.Equal(5, appointment.Recurrence.NumberOfOccurrences);
                Assert.True(appointment.IsRecurring);
                Assert.True(appointment.IsAllDayEvent);
            }

            // Cancel removes the meeting from the organizer's calendar. The attendee then receives
            // an item whose subject is the original prefixed with "Canceled: ".
            appointment.Cancel();
            mailbox.Calendar.Items.Refresh();
            Assert.Empty(mailbox.Calendar.Items);
            attendeeBox.Inbox.Items.Refresh();
            Assert.Contains(attendeeBox.Inbox.Items, i => i.Subject == "Canceled: Review");
        }

        [Fact]
        public void ReportsUnknownIdsAndUnsavedDeletes() {
            Mailbox mailbox = Open();
            // Refreshing an item whose id the service does not know fails with
            // WebServiceInvocationFailedException.
            Assert.Throws<WebServiceInvocationFailedException>(() => new MessageItem("unknown", mailbox.Connection).Refresh());
            MessageItem unsaved = mailbox.Drafts.Items.Add<MessageItem>();
            // An item that was never saved cannot be deleted and throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => unsaved.Delete());
        }

        [Fact]
        public void ReportsJobsTheBackEndDoesNotOffer() {
            Mailbox mailbox = Open();
            // Refreshing distribution lists and free/busy items, and reading folder security,
            // throw NotSupportedException through this access method.
            Assert.Throws<NotSupportedException>(() => new DistributionList("x", mailbox.Connection).Refresh());
            Assert.Throws<NotSupportedException>(() => new FreeBusyItem("x", mailbox.Connection).Refresh());
            Assert.Throws<NotSupportedException>(() => mailbox.Inbox.GetSecurity());
        }
    }
}
