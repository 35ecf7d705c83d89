/*
 * Exercises the Exchange object model through a WebDAV connection against an in-process server.
 * The helpers start a server with accounts whose password is "pw-" plus the user name, open a
 * Mailbox at a user's mailbox URI, and list a user's Inbox after a refresh. Connect comes from
 * WebDavTests through the static import. Data is created through one object and mostly checked
 * through new objects opened by id on fresh connections, so the assertions see what the server
 * stored rather than local state.
 */
using System;
using System.Linq;
using System.Threading;
using ExchangeWebDav;
using SolbeNex.Exchange;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Expressions;
using Xunit;
using static SolbeNex.Tests.WebDavTests;
using Dav = SolbeNex.Exchange.WebDav;

namespace SolbeNex.Tests {
    // Calendar, meetings, tasks, distribution lists, free/busy, notifications and search over WebDAV,
    // against the in-process stand-in server; each test has mailboxes of its own.
    public class WebDavMoreTests {
        /// <summary>
        /// Each account gets "pw-" plus its name as password, which matches the default password
        /// Connect falls back to.
        /// </summary>
        private static ExchangeWebDavServer Start(params string[] users) {
            return ExchangeWebDavServer.Start(users.Select(u => new MailboxAccount(u, "pw-" + u, u + "@solbenex.test")).ToArray());
        }

        private static Mailbox Open(ExchangeWebDavServer server, string user) {
            return new Mailbox(server.GetMailboxUri(user).ToString(), Connect(user));
        }

        /// <summary>
        /// Refresh loads the current server contents before the items are copied into an array for
        /// single-item assertions.
        /// </summary>
        private static Item[] Inbox(ExchangeWebDavServer server, string user) {
            ItemCollection items = Open(server, user).Inbox.Items;
            items.Refresh();
            return items.ToArray();
        }

        [Fact]
        public void MeetingIsSavedReadBackAndCancelled() {
            using ExchangeWebDavServer server = Start("org", "req", "opt", "room");
            Mailbox mailbox = Open(server, "org");
            mailbox.Calendar.Refresh();
            CalendarItem meeting = mailbox.Calendar.Items.Add<CalendarItem>();
            var start = new DateTime(2030, 5, 6, 9, 0, 0, DateTimeKind.Utc);
            meeting.Subject = "Planning";
            meeting.StartDate = start;
            meeting.EndDate = start.AddHours(1);
            meeting.Location = "Room 1";
            meeting.IsAllDayEvent = false;
            meeting.RequiredAttendees.Add(new Attendee("Req", "req@solbenex.test"));
            meeting.OptionalAttendees.Add(new Attendee("opt@solbenex.test"));
            meeting.Resources.Add(new Attendee("Room", "room@solbenex.test"));
            // The recurrence is limited to three occurrences, which are read back later as
            // NumberOfOccurrences together with an equal weekly pattern.
            meeting.Recurrence = new Recurrence(start, 3, new WeeklyRecurrencePattern(1, DaysOfWeek.Monday));
            meeting.Save();

            // A new object built from the id and a fresh connection shows what was stored; times
            // are compared in UTC.
            var read = new CalendarItem(meeting.Id, Connect("org"));
            read.Refresh();
            Assert.Equal(("Planning", start, start.AddHours(1), "Room 1", false), (read.Subject, read.StartDate.Value.ToUniversalTime(), read.EndDate.Value.ToUniversalTime(), read.Location, read.IsAllDayEvent.Value));
            Assert.Equal("req@solbenex.test", Assert.Single(read.RequiredAttendees).Address);
            Assert.Equal("opt@solbenex.test", Assert.Single(read.OptionalAttendees).Address);
            Assert.Equal("room@solbenex.test", Assert.Single(read.Resources).Address);
            Assert.True(read.IsMeeting);
            Assert.Equal((3, new WeeklyRecurrencePattern(1, DaysOfWeek.Monday)), (read.Recurrence.NumberOfOccurrences.Value, read.Recurrence.RecurrencePattern));
            mailbox.Calendar.Items.Refresh();
            Assert.Equal(start, Assert.IsType<CalendarItem>(Assert.Single(mailbox.Calendar.Items)).StartDate.Value.ToUniversalTime());
            // Saving a meeting with attendees delivers exactly one item to each attendee's inbox,
            // and its implementation is a meeting request carrying the subject, start and
            // location.
            foreach (string user in new[] { "req", "opt", "room" }) {
                var request = new Item(Assert.Single(Inbox(server, user)).Id, Connect(user));
                request.Refresh();
                var message = Assert.IsAssignableFrom<IMeetingRequestItem>(request.Implementation);
                Assert.Equal(("Planning", start, "Room 1"), (message.Subject, message.StartDate.Value.ToUniversalTime(), message.Location));
            }

            // A second calendar item, saved without attendees, is cancelled asynchronously through
            // an object opened by id, and CancelCompleted releases the wait.
            CalendarItem alone = mailbox.Calendar.Items.Add<CalendarItem>();
            alone.Save();
            using (var done = new ManualResetEventSlim()) {
                var byId = new CalendarItem(alone.Id, Connect("org"));
                byId.CancelCompleted += (s, e) => done.Set();
                byId.CancelAsync();
                Assert.True(done.Wait(10000));
            }
            // read was built from an id and a connection only, so its AssociatedMailbox is
            // assigned before Cancel is called.
            read.AssociatedMailbox = mailbox;
            read.Cancel();
            mailbox.Calendar.Items.Refresh();
            // Both cancellations remove their items, which leaves the calendar empty.
            Assert.Equal(0, mailbox.Calendar.Items.Count);
            // The required attendee's inbox now holds the earlier request and one other item, the
            // cancellation, which is picked out because its message class differs from the request
            // class.
            var cancellation = Assert.IsType<MeetingCancellationItem>(Assert.Single(Inbox(server, "req"), i => i.ItemClass != "IPM.Schedule.Meeting.Request"));
            Assert.Equal("Canceled: Planning", cancellation.Subject);
            var opened = new MeetingCancellationItem(cancellation.Id, Connect("req"));
            opened.Refresh();
            Assert.Equal("IPM.Schedule.Meeting.Canceled", opened.ItemClass);
        }

        [Fact]
        public void TaskIsCreatedAndListedByItsMessageClass() {
            using ExchangeWebDavServer server = Start("tasker");
            Mailbox mailbox = Open(server, "tasker");
            // The task is created at the WebDAV layer on the unwrapped Tasks folder, while the
            // plain Item saved next into the same folder is not a task.
            var task = Dav.Item.Create<Dav.TaskItem>(EntityProvider.Unwrap<Dav.Folder>(mailbox.Tasks));
            var due = new DateTime(2030, 1, 10, 0, 0, 0, DateTimeKind.Utc);
            task.Subject = "Report";
            task.DueDate = due;
            task.PercentComplete = 0.5;
            task.Status = TaskStatus.InProgress;
            // This recurrence has no occurrence count, and only its weekly pattern is checked on
            // read-back.
            task.Recurrence = new Recurrence(due, new WeeklyRecurrencePattern(2, DaysOfWeek.Friday));
            task.Save();
            Item note = mailbox.Tasks.Items.Add<Item>();
            note.Subject = "not a task";
            note.Save();

            mailbox.Tasks.Items.Refresh();
            // Two items were saved but only the task is listed, so the Tasks listing keeps just
            // items of the task message class.
            var read = Assert.IsAssignableFrom<ITaskItem>(Assert.Single(mailbox.Tasks.Items).Implementation);
            Assert.Equal(("Report", due, 0.5, TaskStatus.InProgress), (read.Subject, read.DueDate.Value.ToUniversalTime(), read.PercentComplete.Value, read.Status.Value));
            Assert.Equal(new WeeklyRecurrencePattern(2, DaysOfWeek.Friday), read.Recurrence.RecurrencePattern);
        }

        [Fact]
        public void DistributionListKeepsContactsAddressesAndLists() {
            using ExchangeWebDavServer server = Start("owner");
            Mailbox mailbox = Open(server, "owner");
            ContactItem contact = mailbox.Contacts.Items.Add<ContactItem>();
            contact.GivenName = "Erin";
            contact.Email1 = new EmailAddress("Erin Extern", "erin@partner.test");
            contact.Save();
            contact.Refresh();
            DistributionList inner = mailbox.Contacts.Items.Add<DistributionList>();
            inner.Subject = "Inner";
            inner.Save();
            inner.Refresh();
            DistributionList list = mailbox.Contacts.Items.Add<DistributionList>();
            list.Subject = "Team";
            // The contact joins through its first e-mail address, followed by two plain addresses
            // and then the inner list.
            list.Members.Add(contact, EmailAddressIdentifier.EmailAddress1);
            list.Members.Add(new EmailAddress("Gone", "gone@solbenex.test"));
            list.Members.Add(new EmailAddress("Dana", "dana@solbenex.test"));
            list.Members.Add(inner);
            // RemoveAt(1) drops the second member, the "Gone" address, so three members remain in
            // the order contact, address, list.
            list.Members.RemoveAt(1);
            list.Save();

            var read = new DistributionList(list.Id, Connect("owner"));
            read.Refresh();
            Assert.Equal("Team", ((IAddressListEntry)read).Name);
            // Read back by id, each member returns as its own type in the saved order: a
            // ContactItem, an EmailAddress and a DistributionList.
            IAddressListEntry[] members = read.Members.ToArray();
            Assert.Equal(3, members.Length);
            Assert.Equal("erin@partner.test", Assert.IsType<ContactItem>(members[0]).Email1.Address);
            Assert.Equal("dana@solbenex.test", Assert.IsType<EmailAddress>(members[1]).Address);
            Assert.Equal("Inner", Assert.IsType<DistributionList>(members[2]).Subject);
            mailbox.Contacts.Items.Refresh();
            // For the list obtained from the collection listing, Contains reports false for a
            // newly built address whose name and address equal a saved member's.
            var listed = EntityProvider.Unwrap<Dav.DistributionList>(mailbox.Contacts.Items.Single(i => i.Subject == "Team"));
            Assert.False(listed.Members.Contains(new EmailAddress("Dana", "dana@solbenex.test")));
        }

        [Fact]
        public void FreeBusyComesFromTheSavedAppointments() {
            using ExchangeWebDavServer server = Start("busy");
            Mailbox mailbox = Open(server, "busy");
            // Four one-hour appointments are saved on the following day, at 9, 11, 14 and 16, each
            // with a different status.
            DateTime day = DateTime.Today.AddDays(1);
            foreach (var (hour, status) in new[] { (9, FreeBusyStatus.Busy), (11, FreeBusyStatus.Tentative), (14, FreeBusyStatus.OutOfOffice), (16, FreeBusyStatus.Free) }) {
                CalendarItem item = mailbox.Calendar.Items.Add<CalendarItem>();
                item.Subject = status.ToString();
                item.StartDate = day.AddHours(hour);
                item.EndDate = day.AddHours(hour + 1);
                item.FreeBusyStatus = status;
                item.Save();
            }

            // The free/busy data is opened as an item at a fixed path under the mailbox URI and
            // loaded by Refresh.
            var freeBusy = new FreeBusyItem(server.GetMailboxUri("busy") + "NON_IPM_SUBTREE/FreeBusy%20Data/LocalFreebusy.EML", Connect("busy"));
            freeBusy.Refresh();
            // 9:30 lies inside the Busy appointment from 9 to 10.
            Assert.Equal(FreeBusyStatus.Busy, freeBusy.GetAvailability(day.AddHours(9.5)));
            // The range from 8 to 17 in one-hour steps gives nine slots: 8 Free, 9 Busy, 10 Free,
            // 11 Tentative, 12 and 13 Free, 14 OutOfOffice, 15 Free, and 16 Free because that
            // appointment is itself marked Free.
            Assert.Equal(new[] { FreeBusyStatus.Free, FreeBusyStatus.Busy, FreeBusyStatus.Free, FreeBusyStatus.Tentative, FreeBusyStatus.Free, FreeBusyStatus.Free, FreeBusyStatus.OutOfOffice, FreeBusyStatus.Free, FreeBusyStatus.Free },
                freeBusy.GetAvailability(day.AddHours(8), day.AddHours(17), TimeSpan.FromHours(1)));
            // A time past PublishEnd has no published data.
            Assert.Equal(FreeBusyStatus.NoData, freeBusy.GetAvailability(freeBusy.PublishEnd.AddDays(1)));
        }

        [Fact]
        public void ChangesMadeElsewhereRaiseNotifications() {
            using ExchangeWebDavServer server = Start("watcher", "writer");
            Mailbox mailbox = Open(server, "watcher");
            Folder inbox = mailbox.Inbox;
            MessageItem watched = inbox.Items.Add<MessageItem>();
            watched.Subject = "watched";
            watched.Save();
            // Events 0 to 3 signal, in order: the item's property change, the Inbox content
            // change, new mail in the mailbox and the Inbox's own property change.
            var events = Enumerable.Range(0, 4).Select(i => new ManualResetEvent(false)).ToArray();
            watched.PropertiesChanged += (s, e) => events[0].Set();
            // The waits below still expect every event despite this handler that throws.
            watched.PropertiesChanged += (s, e) => throw new InvalidOperationException("a failing subscriber");
            inbox.Items.ContentChanged += (s, e) => events[1].Set();
            mailbox.NewMail += (s, e) => events[2].Set();
            inbox.PropertiesChanged += (s, e) => events[3].Set();
            watched.EnableServersideNotifications();
            inbox.Items.EnableServersideNotifications();
            mailbox.EnableServersideNotifications();
            inbox.EnableServersideNotifications();

            // The change is made through a second object on its own connection, so only the
            // server-side subscriptions can report it to the watched objects.
            var other = new MessageItem(watched.Id, Connect("watcher"));
            other.Refresh();
            other.Subject = "changed";
            other.Save();
            Assert.True(WaitHandle.WaitAll(events.Take(2).ToArray(), 5000), "item and folder content");
            // Editing an existing item has not raised NewMail.
            Assert.False(events[2].WaitOne(0), "no mail yet");
            MessageItem mail = Open(server, "writer").Drafts.Items.Add<MessageItem>();
            mail.Subject = "hello";
            mail.ToRecipients.Add(new EmailAddress("watcher@solbenex.test"));
            // Mail sent from another account's drafts arrives in the watcher's Inbox and raises
            // NewMail together with the Inbox property change.
            mail.Send(false);
            Assert.True(WaitHandle.WaitAll(events.Skip(2).ToArray(), 5000), "new mail and folder");
            // SubscriptionManager is used statically, and removing all subscriptions leaves its
            // Count at zero.
            Dav.SubscriptionManager.GetRemoveAllOperation().RunSynchronously();
            Assert.Equal(0, Dav.SubscriptionManager.Count);
        }

        [Fact]
        public void SearcherFindsPagesAndAllWithConstraintsOrderAndMoreRoots() {
            using ExchangeWebDavServer server = Start("finder");
            Mailbox mailbox = Open(server, "finder");
            // Four messages go into the Inbox and one into Sent Items, and the constraint below
            // later excludes subject x.
            foreach (var (folder, subject) in new[] { (mailbox.Inbox, "d"), (mailbox.Inbox, "a"), (mailbox.Inbox, "x"), (mailbox.Inbox, "c"), (mailbox.SentItems, "b") }) {
                MessageItem message = folder.Items.Add<MessageItem>();
                message.Subject = subject;
                message.Save();
            }

            // The search starts at the Inbox and also covers Sent Items through
            // AdditionalSearchRoots.
            ISearcher searcher = new Dav.Searcher(new Uri(mailbox.Inbox.Id), Connect("finder"));
            searcher.AdditionalSearchRoots.Add(new Uri(mailbox.SentItems.Id));
            searcher.Constraints = Expression.NotEquals(WellknownProperties.Item.Subject, "x");
            searcher.OrderBy = "\"" + WellknownProperties.Item.Subject.Name + "\" DESC";
            searcher.PropertiesToLoad.Add(WellknownProperties.Item.Subject);
            searcher.PageSize = 2;
            searcher.FindPage();
            // With x excluded, the descending order is d c b a, so with PageSize 2 the first page
            // holds d and c and the search is not complete.
            Assert.Equal(("d c", false), (string.Join(" ", searcher.SearchResult.Select(i => i.Subject)), searcher.SearchCompleted));
            searcher.FindPage();
            // A second FindPage appends the next page to SearchResult, which then holds all four,
            // and marks the search complete.
            Assert.Equal(("d c b a", true), (string.Join(" ", searcher.SearchResult.Select(i => i.Subject)), searcher.SearchCompleted));
            searcher.PageSize = 3;
            searcher.FindAll();
            // FindAll with PageSize 3 yields the same four subjects in order rather than adding to
            // the previous result.
            Assert.Equal(new[] { "d", "c", "b", "a" }, searcher.SearchResult.Select(i => i.Subject));
        }

        [Fact]
        public void SubscriptionRefusesADeepDepth() {
            using ExchangeWebDavServer server = Start("deep");
            // Creating the operation succeeds, and the ArgumentException naming the depth
            // parameter is raised only when the operation runs.
            var operation = Dav.SubscriptionManager.GetAddOperation(server.GetMailboxUri("deep"), SubscriptionType.Update, Depth.Deep, null, Connect("deep"));
            Assert.Equal("depth", Assert.Throws<ArgumentException>(() => operation.RunSynchronously()).ParamName);
        }
    }
}
