/*
 * Covers the core Exchange object model over WebDAV against a single in-process server that the
 * fixture shares across the class. Tests open a mailbox by user name and create items or folders
 * through the collections' Add methods. After saving, they refresh collections or reopen objects
 * by id on new connections to check what the server kept. Connect builds the connection every test
 * uses, and WebDavMoreTests reuses it through a static import.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ExchangeWebDav;
using SolbeNex.Exchange;
using SolbeNex.Expressions;
using Xunit;

namespace SolbeNex.Tests {
    /// <summary>One WebDAV stand-in for the class; each test works in mailboxes of its own.</summary>
    public sealed class WebDavServerFixture : IDisposable {
        /// <summary>
        /// Eleven accounts, one for each user name the tests open, each with password "pw-" plus
        /// the name as Connect assumes by default; the server lives until the fixture is disposed.
        /// </summary>
        public readonly ExchangeWebDavServer Server = ExchangeWebDavServer.Start(
            new[] { "box", "fold", "item", "list", "page", "mime", "send", "rcpt", "att", "cont", "err" }
                .Select(user => new MailboxAccount(user, "pw-" + user, user + "@solbenex.test")).ToArray());

        public void Dispose() { Server.Dispose(); }
    }

    public class WebDavTests : IClassFixture<WebDavServerFixture> {
        readonly ExchangeWebDavServer _Server;

        public WebDavTests(WebDavServerFixture fixture) { _Server = fixture.Server; }

        /// <summary>
        /// Builds a WebDAV connection with Basic authentication and no transport security; a null
        /// password falls back to the "pw-" convention the accounts use.
        /// </summary>
        internal static Connection Connect(string user, string password = null) {
            return new Connection(new NetworkCredential(user, password ?? "pw-" + user)) {
                AccessMethod = AccessMethod.WebDav, ConnectionSecurity = ConnectionSecurity.None, AuthenticationType = AuthenticationType.Basic };
        }

        Mailbox Open(string user) { return new Mailbox(_Server.GetMailboxUri(user).ToString(), Connect(user)); }

        [Fact]
        public void MailboxOpensByUrlWithItsDefaultFolders() {
            Mailbox mailbox = Open("box");
            Assert.True(mailbox.DefaultFoldersAreAvailable);
            Assert.Equal("Inbox", mailbox.Inbox.Name);
            Assert.Equal("Sent Items", mailbox.SentItems.Name);
            // Contacts is refreshed before its type and items are read, and a new mailbox's
            // Contacts folder starts empty.
            mailbox.Contacts.Refresh();
            Assert.Equal(FolderType.ContactFolder, mailbox.Contacts.FolderType);
            Assert.Empty(mailbox.Contacts.Items);
        }

        [Fact]
        public void ItemsAreSavedChangedCopiedMovedDeletedAndOpenedById() {
            Mailbox mailbox = Open("item");
            MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
            message.Subject = "Hello";
            message.TextBody = "first";
            message.From = new EmailAddress("Bob", "bob@solbenex.test");
            message.Save();
            // Refresh reloads from the server, so the body and sender checks confirm what was
            // stored.
            message.Refresh();
            Assert.Equal("first", message.TextBody);
            Assert.Equal("bob@solbenex.test", message.From.Address);
            message.Subject = "Hello again";
            // Setting TextBody to null and saving clears it, and reopening by id below reads it
            // back as null.
            message.TextBody = null;
            message.Save();
            ContactItem contact = mailbox.Contacts.Items.Add<ContactItem>();
            contact.GivenName = "Ann";
            contact.Save();
            Item custom = mailbox.Drafts.Items.Add<Item>();
            custom.ItemClass = "IPM.Note.Custom";
            custom.Save();
            // An item class only derived from IPM.Note still resolves to the WebDAV MessageItem
            // implementation when opened by id.
            Assert.IsType<SolbeNex.Exchange.WebDav.MessageItem>(new Item(custom.Id, Connect("item")).Implementation);
            custom.Delete();

            Item opened = new Item(message.Id, Connect("item"));
            opened.Refresh();
            Assert.Equal("Hello again", opened.Subject);
            Assert.Null(opened.TextBody);
            Assert.IsType<SolbeNex.Exchange.WebDav.MessageItem>(opened.Implementation);
            Assert.IsType<SolbeNex.Exchange.WebDav.ContactItem>(new Item(contact.Id, Connect("item")).Implementation);

            // The copy keeps the subject "Hello again". The original is then moved to Junk Mail,
            // and saving it afterwards changes the moved item, which the junk check reads as
            // "Moved".
            opened.Copy(mailbox.Inbox, OverwriteOption.None);
            message.Move(mailbox.JunkMail, OverwriteOption.None);
            message.Subject = "Moved";
            message.Save();
            ItemCollection drafts = mailbox.Drafts.Items, inbox = mailbox.Inbox.Items, junk = mailbox.JunkMail.Items;
            drafts.Refresh(); inbox.Refresh(); junk.Refresh();
            // Drafts is empty, so Move removed the original and the deleted custom item is gone as
            // well.
            Assert.Empty(drafts);
            Assert.Equal("Hello again", Assert.IsType<MessageItem>(inbox.Single()).Subject);
            Assert.Equal("Moved", junk.Single().Subject);
            junk.Single().Delete();
            junk.Refresh();
            Assert.Empty(junk);
            mailbox.Contacts.Items.Refresh();
            Assert.Equal("Ann", Assert.IsType<ContactItem>(mailbox.Contacts.Items.Single()).GivenName);
        }

        [Fact]
        public void FoldersAreAddedRenamedCopiedMovedAndDeleted() {
            Mailbox mailbox = Open("fold");
            Folder projects = mailbox.Inbox.Folders.Add("Projects", FolderType.MailFolder);
            // A second Save on a folder that is already saved is accepted.
            projects.Save();
            projects.Save();
            projects.Folders.Add("Old", FolderType.MailFolder).Save();
            // Rename is applied to the saved folder, and the name is then read back from a
            // refreshed Inbox folder listing.
            projects.Rename("Work");
            projects.Refresh();
            mailbox.Inbox.Folders.Refresh();
            Folder work = mailbox.Inbox.Folders.Single();
            Assert.Equal("Work", work.Name);
            // The deep copy carries the subfolder Old into Drafts, and Move puts the original into
            // Junk Mail under a new name, which leaves Inbox without subfolders.
            work.Copy(mailbox.Drafts, OverwriteOption.None, Depth.Deep);
            work.Move(mailbox.JunkMail, "Moved", OverwriteOption.None);
            Folder inbox = mailbox.Inbox;
            inbox.Folders.Refresh();
            Assert.Equal(0, inbox.Folders.Count);
            mailbox.Drafts.Folders.Refresh();
            // The copy is found by name through the Folders indexer.
            Folder copy = mailbox.Drafts.Folders["Work"];
            copy.Folders.Refresh();
            Assert.Equal("Old", copy.Folders.Single().Name);
            mailbox.JunkMail.Folders.Refresh();
            Folder moved = mailbox.JunkMail.Folders.Single();
            moved.Refresh();
            Assert.Equal(FolderType.MailFolder, moved.FolderType);
            moved.Delete();
            mailbox.JunkMail.Folders.Refresh();
            Assert.Empty(mailbox.JunkMail.Folders);
        }
    
        [Fact]
        public void ItemsAreFilteredSortedAndLoadedToTheAskedScope() {
            Mailbox mailbox = Open("list");
            ItemCollection items = mailbox.Inbox.Items;
            foreach (string subject in new[] { "b", "a", "c", "hidden" }) {
                MessageItem message = items.Add<MessageItem>();
                message.Subject = subject;
                message.TextBody = "body " + subject;
                message.IsHidden = subject == "hidden";
                message.Save();
            }
            ContactItem contact = items.Add<ContactItem>();
            contact.Subject = "k";
            contact.Save();
            // Count is 5 right after the adds and before any Refresh, so it includes the hidden
            // message and the contact.
            Assert.Equal(5, items.Count);

            items.OrderBy = "\"" + WellknownProperties.Item.Subject.Name + "\" DESC";
            items.Refresh();
            // Descending by subject with default filtering, the hidden message is left out and the
            // contact k sorts first.
            Assert.Equal(new[] { "k", "c", "b", "a" }, items.Select(item => item.Subject));
            // The default property scope leaves TextBody unloaded in the listing.
            Assert.Null(items[1].TextBody);
            items.FilterOptions = ItemFilterOptions.IncludeHidden;
            items.Refresh();
            // IncludeHidden brings hidden back, and it sorts between k and c at index 1.
            Assert.Equal("hidden", items[1].Subject);
            items.FilterOptions = ItemFilterOptions.LimitToItemClasses;
            items.Refresh();
            // LimitToItemClasses replaces IncludeHidden, so hidden is excluded again and the
            // contact k is dropped as well.
            Assert.Equal(new[] { "c", "b", "a" }, items.Select(item => item.Subject));

            items.FilterOptions = ItemFilterOptions.None;
            // Only a matches this Or constraint, since no item has subject x.
            items.Constraints = Expression.Or(Expression.Equals(WellknownProperties.Item.Subject, "a"), Expression.Equals(WellknownProperties.Item.Subject, "x"));
            // PropertyScope.All makes the listing load TextBody, which the final check reads.
            items.PropertyScope = PropertyScope.All;
            using (var done = new ManualResetEventSlim()) {
                items.RefreshCompleted += (sender, e) => done.Set();
                // RefreshAsync reports through RefreshCompleted, and the wait is bounded at ten
                // seconds.
                items.RefreshAsync();
                Assert.True(done.Wait(10000));
            }
            Assert.Equal("body a", items.Single().TextBody);
        }

        [Fact]
        public void CalendarItemsAreListedWithinADateRange() {
            // This test shares the list account with the filtering test but works only in its
            // Calendar folder, so the Inbox items there do not affect it.
            Mailbox mailbox = Open("list");
            ItemCollection items = mailbox.Calendar.Items;
            foreach (int day in new[] { 3, 20 }) {
                CalendarItem appointment = items.Add<CalendarItem>();
                appointment.Subject = "day " + day;
                appointment.StartDate = new DateTime(2024, 5, day, 9, 0, 0, DateTimeKind.Utc);
                appointment.EndDate = new DateTime(2024, 5, day, 10, 0, 0, DateTimeKind.Utc);
                appointment.Save();
            }
            // The range covers only the first appointment's day, so the later one is filtered out.
            items.DateRange = new DateRange(new DateTime(2024, 5, 1), new DateTime(2024, 5, 10));
            items.Refresh();
            Assert.Equal("day 3", items.Single().Subject);
        }

        [Fact]
        public void ItemsArePagedPastTwoHundred() {
            Mailbox mailbox = Open("page");
            ItemCollection items = mailbox.Inbox.Items;
            for (int i = 0; i < 205; i++) {
                MessageItem message = items.Add<MessageItem>();
                message.Subject = "m" + i;
                message.Save();
            }
            int pages = 0;
            // One Refresh of 205 items produces two RefreshProgressChanged callbacks and delivers
            // all 205 distinct subjects.
            items.RefreshProgressChanged += (sender, e) => pages++;
            items.Refresh();
            Assert.Equal(205, items.Select(item => item.Subject).Distinct().Count());
            Assert.Equal(2, pages);
        }
    
        [Fact]
        public void MimeContentIsWrittenAndRead() {
            Mailbox mailbox = Open("mime");
            Item item = mailbox.Inbox.Items.Add<MessageItem>();
            // The raw RFC 822 message, with its headers, blank line and body, becomes the item's
            // content; Refresh then exposes the parsed Subject.
            item.SetContent(new MemoryStream(Encoding.ASCII.GetBytes("From: bob@solbenex.test\r\nSubject: Via MIME\r\nContent-Type: text/plain\r\n\r\nThe body.\r\n")), "message/rfc822");
            item.Refresh();
            Assert.Equal("Via MIME", item.Subject);
            var content = new MemoryStream();
            // GetContent writes the MIME text back, and it contains both the header and the body.
            item.GetContent(content);
            string mime = Encoding.ASCII.GetString(content.ToArray());
            Assert.Contains("Subject: Via MIME", mime);
            Assert.Contains("The body.", mime);
        }

        [Fact]
        public void MailIsSentWithAndWithoutACopyInSentItems() {
            Mailbox mailbox = Open("send");
            MessageItem kept = mailbox.Drafts.Items.Add<MessageItem>(), dropped = mailbox.Drafts.Items.Add<MessageItem>(), later = mailbox.Drafts.Items.Add<MessageItem>();
            foreach (MessageItem message in new[] { kept, dropped, later }) {
                message.ToRecipients.Add(new EmailAddress("Rcpt", "rcpt@solbenex.test"));
                message.Subject = message == kept ? "kept" : message == dropped ? "dropped" : "later";
            }
            // Send(true) keeps a copy in Sent Items, while the mailbox-level send and the
            // asynchronous send pass false, so only kept appears there.
            kept.Send(true);
            mailbox.Send(new[] { dropped }, false);
            using (var done = new ManualResetEventSlim()) {
                later.SendCompleted += (sender, e) => done.Set();
                later.SendAsync(false);
                Assert.True(done.Wait(10000));
            }

            ItemCollection sent = mailbox.SentItems.Items, drafts = mailbox.Drafts.Items, inbox = Open("rcpt").Inbox.Items;
            sent.Refresh(); drafts.Refresh(); inbox.Refresh();
            Assert.Equal("kept", sent.Single().Subject);
            // None of the three messages remains in Drafts after sending.
            Assert.Empty(drafts);
            // Ascending by subject puts kept at index 1, between dropped and later.
            inbox.OrderBy = "\"" + WellknownProperties.Item.Subject.Name + "\"";
            inbox.Refresh();
            Assert.Equal(new[] { "dropped", "kept", "later" }, inbox.Select(item => item.Subject));
            MessageItem received = Assert.IsType<MessageItem>(inbox[1]);
            // The received message carries the sending mailbox's address and is unread.
            Assert.Equal("send@solbenex.test", received.From.Address);
            Assert.False(received.IsRead);
        }
    
        [Fact]
        public void AttachmentsAreAddedListedDownloadedAndRemoved() {
            Mailbox mailbox = Open("att");
            MessageItem message = mailbox.Inbox.Items.Add<MessageItem>();
            message.Subject = "with files";
            // Attachments are added to the already saved message, and removing first.txt leaves
            // one.
            message.Save();
            message.Attachments.Add("first.txt", new MemoryStream(Encoding.ASCII.GetBytes("one")), "text/plain");
            message.Attachments.Add("second.txt", new MemoryStream(Encoding.ASCII.GetBytes("second")), "text/plain");
            message.Attachments.Remove(message.Attachments.First(attachment => attachment.Name == "first.txt"));

            message.Refresh();
            Assert.True(message.HasAttachments);
            AttachmentCollection attachments = message.Attachments;
            attachments.Refresh();
            Attachment second = attachments.Single();
            Assert.Equal("second.txt", second.Name);
            // Size 6 is the byte length of the ASCII text "second".
            Assert.Equal(6, second.Size);
            Assert.Equal("text/plain", second.ContentType);
            var content = new MemoryStream();
            second.Download(content);
            Assert.Equal("second", Encoding.ASCII.GetString(content.ToArray()));
        }
    
        [Fact]
        public void ContactsKeepNamesAddressesAndPhoneNumbers() {
            Mailbox mailbox = Open("cont");
            ContactItem contact = mailbox.Contacts.Items.Add<ContactItem>();
            contact.GivenName = "Ann";
            contact.Surname = "Able";
            contact.CompleteName.Title = "Dr.";
            // Email1 is given a display name, an address and an address type, while Email2 gets
            // only an address.
            contact.Email1 = new EmailAddress("Ann Able", "ann@solbenex.test", "SMTP");
            contact.Email2 = new EmailAddress("ann@home.test");
            contact.BusinessAddress.Street = "1 Main St";
            contact.BusinessAddress.City = "Springfield";
            contact.HomeAddress.PostalCode = "12345";
            // One phone number is set through the indexer and one through Add; both are stored,
            // which gives a count of 2.
            contact.PhoneNumbers[PhoneNumberType.BusinessPhone] = "+1 555 0100";
            contact.PhoneNumbers.Add(PhoneNumberType.MobilePhone, "+1 555 0199");
            contact.Save();

            ItemCollection contacts = mailbox.Contacts.Items;
            contacts.Refresh();
            ContactItem listed = Assert.IsType<ContactItem>(contacts.Single());
            // GivenName reads back through CompleteName.FirstName, unset parts such as
            // OtherAddress.City read as null, and HomePhone is absent.
            Assert.Equal("Ann", listed.CompleteName.FirstName);
            Assert.Equal("Able", listed.Surname);
            Assert.Equal("Dr.", listed.CompleteName.Title);
            Assert.Equal("ann@solbenex.test", listed.Email1.Address);
            Assert.Equal("Ann Able", listed.Email1.DisplayName);
            Assert.Equal("ann@home.test", listed.Email2.Address);
            Assert.Equal("Springfield", listed.BusinessAddress.City);
            Assert.Equal("1 Main St", listed.BusinessAddress.Street);
            Assert.Equal("12345", listed.HomeAddress.PostalCode);
            Assert.Null(listed.OtherAddress.City);
            Assert.Equal("+1 555 0100", listed.PhoneNumbers[PhoneNumberType.BusinessPhone]);
            Assert.Equal(2, listed.PhoneNumbers.Count);
            Assert.False(listed.PhoneNumbers.ContainsKey(PhoneNumberType.HomePhone));
        }
    
        [Fact]
        public void AWrongPasswordIsRefusedAndAMissingUrlIsNotFound() {
            Uri mailboxUri = _Server.GetMailboxUri("err");
            // The wrong password surfaces as UnauthorizedAccessException when the Inbox is first
            // accessed.
            Assert.Throws<UnauthorizedAccessException>(() => new Mailbox(mailboxUri.ToString(), Connect("err", "wrong")).Inbox);
            Folder missing = new Folder(new Uri(mailboxUri, "Nowhere").ToString(), Connect("err"));
            // A URL with nothing behind it throws RessourceNotFoundException on Refresh.
            Assert.Throws<RessourceNotFoundException>(() => missing.Refresh());
            Connection secure = Connect("err");
            secure.ConnectionSecurity = ConnectionSecurity.RequireSecure;
            // RequireSecure against this server, which the other tests reach with
            // ConnectionSecurity.None, ends in a WebException.
            Assert.Throws<WebException>(() => new Folder(mailboxUri.ToString(), secure).Refresh());

            using ExchangeWebDavServer replica = ExchangeWebDavServer.Start(new MailboxAccount("err", "pw-err", "err@solbenex.test"), new MailboxAccount("alt", "pw-alt", "alt@solbenex.test"));
            // The item is addressed at an alt mailbox on the shared server, which has no alt
            // account, and it lists the replica's alt URI as an alternate address.
            var moved = new SolbeNex.Exchange.WebDav.Item(_Server.GetMailboxUri("alt"), Connect("err")) { AlternateAddresses = { replica.GetMailboxUri("alt") } };
            moved.Refresh();
            // After Refresh, Address reports the alternate URI instead of the one it was built
            // with.
            Assert.Equal(replica.GetMailboxUri("alt"), moved.Address);
        }
    }
}
