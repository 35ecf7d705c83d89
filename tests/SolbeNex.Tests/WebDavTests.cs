using System;
using System.Linq;
using System.Net;
using ExchangeWebDav;
using SolbeNex.Exchange;
using Xunit;

namespace SolbeNex.Tests {
    /// <summary>One WebDAV stand-in for the class; each test works in mailboxes of its own.</summary>
    public sealed class WebDavServerFixture : IDisposable {
        public readonly ExchangeWebDavServer Server = ExchangeWebDavServer.Start(
            new[] { "box", "fold", "item", "list", "page", "mime", "send", "rcpt", "att", "cont", "err" }
                .Select(user => new MailboxAccount(user, "pw-" + user, user + "@solbenex.test")).ToArray());

        public void Dispose() { Server.Dispose(); }
    }

    public class WebDavTests : IClassFixture<WebDavServerFixture> {
        readonly ExchangeWebDavServer _Server;

        public WebDavTests(WebDavServerFixture fixture) { _Server = fixture.Server; }

        static Connection Connect(string user, string password = null) {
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
            mailbox.Contacts.Refresh();
            Assert.Equal(FolderType.ContactFolder, mailbox.Contacts.FolderType);
            Assert.Empty(mailbox.Contacts.Items);
        }

        [Fact]
        public void ItemOpensByIdAsItsOwnClass() {
            Mailbox mailbox = Open("item");
            MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
            message.Subject = "Hello";
            message.Save();
            mailbox.Drafts.Items.Refresh();
            Assert.IsType<MessageItem>(mailbox.Drafts.Items.Single());
            Item opened = new Item(message.Id, Connect("item"));
            opened.Refresh();
            Assert.Equal("Hello", opened.Subject);
            Assert.IsType<SolbeNex.Exchange.WebDav.MessageItem>(opened.Implementation);
        }
    }
}
