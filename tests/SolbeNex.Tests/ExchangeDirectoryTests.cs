/*
 * Tests the Exchange library's directory side: finding contacts, groups, users and address lists
 * through the connection's directory access, and opening a mailbox over WebDAV as the connection
 * user. Tests that read or write mailbox content start a local WebDAV server first and dispose it
 * after the connection; the rest only query the directory. Expected names and legacy distinguished
 * names come from the directory's Exchange organisation data.
 */
using System;
using System.Linq;
using System.Net;
using ExchangeWebDav;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange;
using SolbeNex.Exchange.ActiveDirectory;
using Xunit;
using static SolbeNex.Tests.DirectoryHost;
using Connection = SolbeNex.Exchange.Connection;
using Contact = SolbeNex.Exchange.Contact;
using Group = SolbeNex.Exchange.Group;
using User = SolbeNex.Exchange.User;

namespace SolbeNex.Tests {
    /// <summary>
    /// The Exchange library's directory lookups against the Samba DC's Exchange organisation (Data/exchange.ldif),
    /// whose HTTP virtual server is the WebDAV stand-in on 127.0.0.1 and port SOLBENEX_WEBDAV_PORT.
    /// </summary>
    public class ExchangeDirectoryTests {
        /// <summary>
        /// The Sales group's legacy Exchange DN, used both as a lookup key with
        /// NameHint.LegacyExchangeDn and as the expected value.
        /// </summary>
        private const string SalesLegacyDn = "/o=SolbeNex/ou=First Administrative Group/cn=Recipients/cn=sales";

        // alice, both in the directory and on the stand-in
        private static Connection Connect() => new Connection(new NetworkCredential("alice@" + Setting("SOLBENEX_LDAP_DNSDOMAIN"), "Alice-Pass-1")) {
            // The directory server comes from the environment; mailbox access uses WebDAV with
            // Basic authentication and no connection security.
            ActiveDirectoryServer = Setting("SOLBENEX_LDAP_SERVER"), AccessMethod = AccessMethod.WebDav,
            AuthenticationType = AuthenticationType.Basic, ConnectionSecurity = ConnectionSecurity.None };

        /// <summary>
        /// The server's one account has the same name and password as the credential in Connect, so
        /// Basic authentication against it succeeds.
        /// </summary>
        private static ExchangeWebDavServer StartWebDav() =>
            ExchangeWebDavServer.Start(int.Parse(Setting("SOLBENEX_WEBDAV_PORT")), new MailboxAccount("alice", "Alice-Pass-1", "alice@solbenex.test"));

        [Fact]
        public void ContactsAndGroupsAreFoundByNameAndShowTheirDirectoryProperties() {
            using var connection = Connect();
            // Without a hint the contact is found by its mail address; with the DistinguishedName
            // hint a user entry also opens as a Contact and exposes its user principal name.
            var contact = new Contact("erin@partner.test", connection);
            contact.Refresh();
            Assert.Equal(("Erin", "Extern", "Erin Extern"), (contact.FirstName, contact.LastName, contact.DisplayName));
            var user = new Contact(Dn("Alice Able"), NameHint.DistinguishedName, connection);
            user.Refresh();
            Assert.Equal(("Alice", "alice@solbenex.test"), (user.FirstName, user.UserPrincipalName));

            // Finding the group by plain name and by legacy DN must give identical properties;
            // members are sorted so the check ignores server order.
            foreach (var group in new[] { new Group("Sales", connection), new Group(SalesLegacyDn, NameHint.LegacyExchangeDn, connection) }) {
                group.Refresh();
                Assert.Equal(("Sales", Dn("Sales"), SalesLegacyDn), (group.DisplayName, group.DistinguishedName, group.LegacyExchangeDistinguishedName));
                Assert.Equal(new[] { Dn("Alice Able"), Dn("Carol Cook"), Dn("Erin Extern") }, group.Members.OrderBy(m => m));
            }
        }

        [Fact]
        public void MailboxWithoutIdOpensTheMailboxTheDirectoryNamesForTheConnectionUser() {
            using var server = StartWebDav();
            using var connection = Connect();
            // With no id, the mailbox is the one the directory names for the connection user, so
            // its id starts with the server's URI for alice.
            var mailbox = new Mailbox(connection);
            Assert.StartsWith(server.GetMailboxUri("alice").ToString(), mailbox.Id);
            Assert.True(mailbox.DefaultFoldersAreAvailable);
            Assert.Equal("Inbox", mailbox.Inbox.Name);

            // an HTTP virtual server with neither URL nor bindings is reached on its server's address
            string exch1 = "CN=EXCH1,CN=Servers,CN=First Administrative Group,CN=Administrative Groups,CN=SolbeNex,CN=Microsoft Exchange,CN=Services,CN=Configuration," + Setting("SOLBENEX_LDAP_BASEDN");
            // Loads the Exchange server entry so the HTTP virtual server can fall back to that
            // server's address.
            var find = new ExchangeServerManager(connection.ActiveDirectoryConnection).GetGetExchangeServerOperation(exch1);
            find.RunSynchronously();
            // Only the bindings and URL attributes are loaded, and this entry has neither.
            var unbound = new SolbeNex.DirectoryServices.Item("CN=HTTP," + exch1, connection.ActiveDirectoryConnection);
            unbound.PropertiesToLoad.Add(SolbeNex.Exchange.ActiveDirectory.WellknownProperties.VirtualSmtpServer.ServerBindings);
            unbound.PropertiesToLoad.Add(SolbeNex.Exchange.ActiveDirectory.WellknownProperties.VirtualHttpDirectory.Url);
            unbound.Refresh();
            var builder = new UriBuilder();
            // ApplyServerBinding sets the builder's host; with no binding or URL it takes the
            // server's address.
            new HttpVirtualServer(unbound) { Server = find.Result }.ApplyServerBinding(builder);
            Assert.Equal("127.0.0.1", builder.Host);
        }

        [Fact]
        public void DistributionListMembersFromTheDirectoryResolveToUsersAndGroups() {
            using var server = StartWebDav();
            using var connection = Connect();
            // RefreshOptions limits this refresh to properties.
            var alice = new SolbeNex.Exchange.ActiveDirectory.User(new ActiveDirectoryUser(Dn("Alice Able"), connection.ActiveDirectoryConnection), connection) {
                RefreshOptions = UserRefreshOptions.Properties };
            alice.Refresh();
            var sales = new Group(Dn("Sales"), connection);
            sales.Refresh();
            // Bob's legacy DN is changed only in memory, never saved, so the list stores a member
            // address that no directory entry holds.
            var gone = new ActiveDirectoryUser(Dn("Bob Baker"), connection.ActiveDirectoryConnection);
            gone.Refresh(TimeSpan.FromSeconds(30));
            gone.Properties.SetPropertyValue(SolbeNex.Exchange.ActiveDirectory.WellknownProperties.User.LegacyExchangeDN, "/o=SolbeNex/ou=First Administrative Group/cn=Recipients/cn=gone");
            // The list is created in alice's Inbox on the WebDAV server and saved with a user, an
            // unresolvable user and a group.
            var list = new Mailbox(connection).Inbox.Items.Add<DistributionList>();
            list.Members.Add(new User(alice));
            list.Members.Add(new User(new SolbeNex.Exchange.ActiveDirectory.User(gone, connection)));
            list.Members.Add(sales);
            list.Save();

            // Reopening by id reads the saved list back rather than reusing the in-memory one.
            var reread = new DistributionList(list.Id, connection);
            reread.Refresh();
            // The unresolvable member keeps its slot as null, so members stay in the order they
            // were added.
            Assert.Equal(1, reread.UnresolvableEntries);
            Assert.Equal(new[] { "Alice Able", null, "Sales" }, reread.Members.Select(m => m?.Name));
            Assert.Equal(alice.LegacyExchangeDistinguishedName, Assert.IsType<User>(reread.Members[0]).LegacyExchangeDistinguishedName);
            Assert.Equal(SalesLegacyDn, Assert.IsType<Group>(reread.Members[2]).LegacyExchangeDistinguishedName);
        }

        [Fact]
        public void UserWithoutHomeStoreHasNoMailboxUrl() {
            using var connection = Connect();
            var bob = new SolbeNex.Exchange.ActiveDirectory.User(new ActiveDirectoryUser(Dn("Bob Baker"), connection.ActiveDirectoryConnection), connection);
            // Bob has no home store, so the default Refresh fails resolving his mailbox URL
            // instead of returning a user without one.
            Assert.Throws<MailboxUrlResolutionFailedException>(() => bob.Refresh());
        }

        [Fact]
        public void AddressListsAndTheirMembersAreFound() {
            using var connection = Connect();
            // Its result separates all address lists from global address lists, one of each here.
            var find = connection.ActiveDirectoryResolver.GetFindAddressListOperation();
            find.RunSynchronously();
            Assert.Equal("All Users", Assert.Single(find.Result.AllAddressLists).Name);
            AddressList global = Assert.Single(find.Result.GlobalAddressLists);
            Assert.Equal("Default Global Address List", global.Name);
            // FindMembers loads the global list's entries; they are sorted by name because the
            // server's order is not fixed.
            global.FindMembers();
            var members = global.Members.OrderBy(m => m.Name).ToList();
            Assert.Equal(new[] { "Alice Able", "Carol Cook", "Erin Extern" }, members.Select(m => m.Name));
            // Entries come back typed: alice as an Exchange User carrying her legacy DN, Erin as a
            // Contact entry.
            Assert.Equal("/o=SolbeNex/ou=First Administrative Group/cn=Recipients/cn=alice", Assert.IsType<User>(members[0]).LegacyExchangeDistinguishedName);
            Assert.Equal(AddressListEntryType.Contact, members[2].Type);
        }
    }
}
