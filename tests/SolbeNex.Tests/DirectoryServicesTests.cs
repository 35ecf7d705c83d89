/*
 * Integration tests that run SolbeNex.DirectoryServices against a live domain controller
 * configured by environment variables, using fixed entries under its Users container. Every test
 * opens and disposes its own bound connection through DirectoryHost, then reads entries through
 * Item, Searcher, ActiveDirectoryPrincipal or Translator. Tests that write attributes restore the
 * prior value in a finally block, so later tests and reruns still see the fixed data. Paging and
 * sorting checks compare against an unpaged FindAll with the same filter rather than a fixed list,
 * so they hold however many users exist beyond the minimum asserted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolbeNex.Data;
using SolbeNex.DirectoryServices;
using Xunit;
using static SolbeNex.Tests.DirectoryHost;

namespace SolbeNex.Tests {
    public class DirectoryServicesTests {
        /// <summary>
        /// Computer accounts also carry objectClass user, so the negated clause keeps them out of
        /// the counts and name lists.
        /// </summary>
        private const string UserFilter = "(&(objectClass=user)(!(objectClass=computer)))";

        /// <summary>
        /// Keeps the enumeration order of the items, so comparing two of these lists checks order
        /// as well as content.
        /// </summary>
        private static List<string> Names(IEnumerable<Item> items) =>
            items.Select(item => item.Properties.GetPropertyValue(Constants.Common.NT4AccountName)).ToList();

        [Fact]
        public void ConnectionBindsWithTheCredentialAndSendsARequest() {
            using var connection = Connect();
            // The operation is created unstarted; RunSynchronously runs the bind and search on
            // this thread, and Result then holds the response, which for a search request is a
            // SearchResponse.
            var operation = connection.GetSendRequestOperation(new SearchRequest(Users, "(sAMAccountName=alice)", SearchScope.OneLevel, "cn"));
            operation.RunSynchronously();
            var entry = Assert.Single(((SearchResponse)operation.Result).Entries.Cast<SearchResultEntry>());
            Assert.Equal(Dn("Alice Able"), entry.DistinguishedName);
        }

        [Fact]
        public void WrongPasswordFailsOnEveryCallInsteadOfHanging() {
            // A bind with the wrong password must fail with LdapException; the second pass checks
            // that a connection whose bind already failed fails again instead of blocking.
            using var connection = Connect("wrong-password");
            for (int i = 0; i < 2; i++) {
                var refresh = Task.Run(() => new Item(Dn("Alice Able"), connection).Refresh());
                // Waiting on the handle with a timeout turns a hang into an assertion failure
                // rather than a stuck run; refresh.Exception is the task's AggregateException,
                // whose InnerException is what Refresh threw.
                Assert.True(((IAsyncResult)refresh).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "call " + i + " hangs");
                Assert.IsType<LdapException>(refresh.Exception.InnerException);
            }
        }

        [Fact]
        public void ItemRefreshReadsTypedAttributesSynchronouslyAndAsynchronously() {
            using var connection = Connect();
            var item = new Item(Dn("Alice Able"), connection);
            item.Refresh();
            Assert.Equal("alice", item.Properties.GetPropertyValue(Constants.Common.NT4AccountName));
            // Typed definitions convert the raw values, userAccountControl to int and the binary
            // objectGUID to Guid.
            Assert.Equal(512, item.Properties.GetPropertyValue(new PropertyDefinition<int>("userAccountControl", false)));
            Assert.NotEqual(Guid.Empty, item.Properties.GetPropertyValue(new PropertyDefinition<Guid>("objectGUID", false)));
            // Multi-valued attributes come back in no guaranteed order, so they are sorted; under
            // ordinal order the uppercase "SMTP:" entry precedes "smtp:".
            Assert.Equal(new[] { "SMTP:alice@solbenex.test", "smtp:a.able@solbenex.test" },
                item.Properties.GetMultiValuedPropertyValue(new PropertyDefinition<string>("proxyAddresses", true)).OrderBy(a => a, StringComparer.Ordinal));

            var asyncItem = new Item(Dn("Bob Baker"), connection);
            // With an explicit load list only displayName is requested, which the single-property
            // assertion at the end confirms.
            asyncItem.PropertiesToLoad.Add(Constants.Common.DisplayName);
            var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
            asyncItem.RefreshCompleted += (sender, e) => completed.SetResult(e);
            asyncItem.RefreshAsync();
            // The completion event may arrive on another thread; the task source hands its
            // arguments back here, and Error stays null on success.
            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(completed.Task.Result.Error);
            Assert.Equal("Bob Baker", asyncItem.Properties.GetPropertyValue(Constants.Common.DisplayName));
            Assert.Single(asyncItem.Properties);
        }

        [Fact]
        public void UnknownDistinguishedNameRaisesNoSuchObject() {
            using var connection = Connect();
            // A missing entry surfaces as the server's NoSuchObject result code on
            // DirectoryOperationException, not as an empty item.
            var error = Assert.Throws<DirectoryOperationException>(() => new Item(Dn("Nobody Here"), connection).Refresh());
            Assert.Equal(ResultCode.NoSuchObject, error.Response.ResultCode);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveWritesChangedAttributesWithAndWithoutLazyCommit(bool lazyCommit) {
            using var connection = Connect();
            // Each case writes to its own user so the two rows never share an entry, and the GUID
            // makes a value that a stale read could not already hold.
            string user = lazyCommit ? Dn("Dana One") : Dn("Dana Two"), text = "saved " + Guid.NewGuid();
            var item = new Item(user, connection);
            item.Refresh();
            try {
                item.Properties.SetPropertyValue(Constants.Contact.Description, text);
                item.Save(lazyCommit);
                // A new Item reads from the server again, so the check cannot pass on the first
                // item's cached properties.
                var reread = new Item(user, connection);
                reread.Refresh();
                Assert.Equal(text, reread.Properties.GetPropertyValue(Constants.Contact.Description));
            } finally {
                // Setting null removes the attribute, as the final Refresh and Contains check
                // confirm; the cleanup saves without lazy commit in both cases.
                item.Properties.SetPropertyValue(Constants.Contact.Description, null);
                item.Save(false);
            }
            item.Refresh();
            Assert.False(item.Properties.Contains(Constants.Contact.Description));
        }

        [Fact]
        public void FindAllReadsEveryPageAndHonoursScopeSizeLimitAndSortKeys() {
            using var connection = Connect();
            // The unpaged search is the reference list; the paged one fetches two entries per page
            // with a reverse sort on sAMAccountName (SortKey's third argument), so it must read
            // several pages in server order.
            var all = new Searcher(Users, connection) { Constraints = UserFilter };
            all.FindAll();
            var paged = new Searcher(Users, connection) { Constraints = UserFilter, PageSize = 2 };
            paged.SortKeys.Add(new SortKey("sAMAccountName", null, true));
            paged.FindAll();
            // More than four users means a page size of two needs at least three pages.
            Assert.True(all.SearchResult.Count > 4);
            // Equal only if every page was read and the server applied the descending sort,
            // matched here case-insensitively.
            Assert.Equal(Names(all.SearchResult).OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), Names(paged.SearchResult));
            // A second FindAll on the same searcher replaces the earlier results rather than
            // appending to them.
            paged.Constraints = "(sAMAccountName=alice)";
            paged.FindAll();
            Assert.Equal(new[] { "alice" }, Names(paged.SearchResult));

            // SizeLimit caps the search at two entries, and FindAll returns those two instead of
            // failing.
            var limited = new Searcher(Users, connection) { Constraints = UserFilter, SizeLimit = 2 };
            limited.FindAll();
            Assert.Equal(2, limited.SearchResult.Count);

            // The account lies under CN=Users, two levels below the base DN, so a one-level search
            // from the base finds nothing.
            var oneLevel = new Searcher(Setting("SOLBENEX_LDAP_BASEDN"), connection) { Constraints = "(sAMAccountName=alice)", Scope = SearchScope.OneLevel };
            oneLevel.FindAll();
            Assert.Empty(oneLevel.SearchResult);
        }

        [Fact]
        public void FindPageContinuesWithTheSearchTokenInAnotherSearcher() {
            using var connection = Connect();
            // The third argument limits loaded properties to the account name; the continuation
            // searchers keep that limit, as the single-property check below shows.
            var first = new Searcher(Users, connection, Constants.Common.NT4AccountName) { Constraints = UserFilter, PageSize = 2 };
            first.SortKeys.Add(new SortKey("sAMAccountName", null, false));
            first.FindPage();
            var names = Names(first.SearchResult);
            // A second FindPage on the same searcher continues past the first page, so four
            // distinct names mean no page repeated.
            first.FindPage();
            names.AddRange(Names(first.SearchResult));
            Assert.Equal(4, names.Distinct().Count());
            // SearchToken is null after the last page; each searcher built from it resumes where
            // the previous one stopped.
            for (var token = first.SearchToken; token != null;) {
                var next = new Searcher(connection, token);
                next.FindPage();
                Assert.InRange(next.SearchResult.Count, 1, 2);
                Assert.Single(next.SearchResult.First().Properties);
                names.AddRange(Names(next.SearchResult));
                token = next.SearchToken;
            }
            var all = new Searcher(Users, connection) { Constraints = UserFilter };
            all.FindAll();
            // The concatenated pages equal the full list sorted ascending, so sort order and
            // position survive across searchers.
            Assert.Equal(Names(all.SearchResult).OrderBy(n => n, StringComparer.OrdinalIgnoreCase), names);
        }

        [Theory]
        [InlineData(Searcher.DefaultDomain)]
        [InlineData(Searcher.RootDomain)]
        public void FindAllAsyncSearchesFromTheNamingContextOfTheRootDse(string root) {
            using var connection = Connect();
            // SearchRoot starts as a marker constant; after the search it holds the naming context
            // read from the root DSE, which here is the base DN for both markers.
            var searcher = new Searcher(root, connection) { Constraints = "(sAMAccountName=alice)" };
            var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
            searcher.FindCompleted += (sender, e) => completed.SetResult(e);
            searcher.FindAllAsync();
            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(completed.Task.Result.Error);
            Assert.Equal(Setting("SOLBENEX_LDAP_BASEDN"), searcher.SearchRoot);
            Assert.Equal(Dn("Alice Able"), Assert.Single(searcher.SearchResult).DistinguishedName);
        }

        [Fact]
        public void PrincipalResolvesFromEveryKindOfName() {
            using var connection = Connect();
            var alice = new Item(Dn("Alice Able"), connection);
            alice.Refresh();
            Guid id = alice.Properties.GetPropertyValue(new PropertyDefinition<Guid>("objectGUID", false));
            // One account named five ways: GUID in extended-DN form, bare GUID string, a secondary
            // proxy address, legacy Exchange DN and a display-name prefix; the Guid constructor
            // adds a sixth.
            var names = new[] { "<GUID=" + id + ">", id.ToString(), "a.able@solbenex.test",
                "/o=SolbeNex/ou=First Administrative Group/cn=Recipients/cn=alice", "Alice Ab" };
            foreach (var principal in names.Select(name => new ActiveDirectoryPrincipal(name, connection)).Append(new ActiveDirectoryPrincipal(id, connection))) {
                principal.Refresh(TimeSpan.FromSeconds(30));
                Assert.Equal("alice", principal.NT4AccountName);
            }
            // Open picks the subclass from the entry's type: user, contact or group.
            Assert.IsType<ActiveDirectoryUser>(ActiveDirectoryPrincipal.Open(id, connection));
            Assert.IsType<ActiveDirectoryContact>(ActiveDirectoryPrincipal.Open(Dn("Erin Extern"), connection));
            var group = Assert.IsType<ActiveDirectoryGroup>(ActiveDirectoryPrincipal.Open(Dn("Sales"), connection));
            group.Refresh(TimeSpan.FromSeconds(30));
            Assert.Equal(3, group.Members.Count);
            Assert.Equal(GroupScope.Global, group.Scope);
            Assert.Equal(PrincipalType.GroupObject, group.PrincipalType);
        }

        [Fact]
        public void AmbiguousNameRaisesAmbiguousIdentityException() {
            using var connection = Connect();
            // "Dana" matches both Dana entries, so Refresh throws and lists every candidate;
            // sorting removes the server's order.
            var error = Assert.Throws<AmbiguousIdentityException>(() => new ActiveDirectoryUser("Dana", connection).Refresh(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { Dn("Dana One"), Dn("Dana Two") }, error.Principals.Select(p => p.DistinguishedName).OrderBy(dn => dn));
        }

        [Fact]
        public void UserReadsIdentityAndGroupMembership() {
            using var connection = Connect();
            var alice = new ActiveDirectoryUser("alice@solbenex.test", connection);
            alice.Refresh(TimeSpan.FromSeconds(30));
            Assert.Equal("alice", alice.NT4AccountName);
            Assert.Equal(PrincipalType.UserObject, alice.PrincipalType);
            // DirectGroupMemberShip holds the distinguished names of groups that list the user
            // directly, here only Sales.
            Assert.Equal(new[] { Dn("Sales") }, alice.DirectGroupMemberShip);
            var sales = new Item(Dn("Sales"), connection);
            sales.Refresh();
            // tokenGroups holds binary group SIDs, so Sales is matched by its objectSid.
            Assert.Contains(sales.Properties.GetPropertyValue(Constants.Common.ObjectSid), alice.Properties.GetMultiValuedPropertyValue(Constants.GroupMembership.TokenGroups));
        }

        [Fact]
        public void ManagerIsReadSetAndOpened() {
            using var connection = Connect();
            var carol = new ActiveDirectoryUser(Dn("Carol Cook"), connection);
            carol.Refresh(TimeSpan.FromSeconds(30));
            // Manager is the manager's distinguished name; GetManagerItem opens it as a user and
            // throws ManagerNotSpecifiedException for a user without one.
            Assert.Equal(Dn("Bob Baker"), carol.Manager);
            var bob = carol.GetManagerItem();
            bob.Refresh(TimeSpan.FromSeconds(30));
            Assert.Equal("bob", bob.NT4AccountName);
            Assert.Throws<ManagerNotSpecifiedException>(() => bob.GetManagerItem());

            // The change is saved to the server, so the finally block restores Bob Baker whether
            // or not the re-read check passes.
            try {
                carol.Manager = Dn("Alice Able");
                carol.BaseItem.Save(false);
                var reread = new ActiveDirectoryUser(Dn("Carol Cook"), connection);
                reread.Refresh(TimeSpan.FromSeconds(30));
                Assert.Equal(Dn("Alice Able"), reread.Manager);
            } finally {
                carol.Manager = Dn("Bob Baker");
                carol.BaseItem.Save(false);
            }
        }

        [Fact]
        public void TranslatorTranslatesSeveralNt4NamesToDistinguishedNamesAndGuids() {
            using var connection = Connect();
            string domain = Setting("SOLBENEX_LDAP_DOMAIN");
            // NT4 names (DOMAIN\account) translate to RFC 1779 distinguished names, several in one
            // call.
            var translator = new Translator(connection) { InputFormat = NameFormat.Nt4AccountName, OutputFormat = NameFormat.Fqdn1779Name };
            var results = translator.Translate(domain + "\\alice", domain + "\\nobody", domain + "\\bob").ToList();
            // Results keep input order and each carries its own status; a name not found gives
            // NotFound with a null TranslatedName but keeps its OriginalName.
            Assert.Equal(new[] { TranslationStatus.Success, TranslationStatus.NotFound, TranslationStatus.Success }, results.Select(r => r.Status));
            Assert.Equal(new[] { Dn("Alice Able"), null, Dn("Bob Baker") }, results.Select(r => r.TranslatedName));
            Assert.Equal(domain + "\\nobody", results[1].OriginalName);
            // Domain holds the DNS domain name, compared case-insensitively.
            Assert.Equal(Setting("SOLBENEX_LDAP_DNSDOMAIN"), results[0].Domain, ignoreCase: true);

            // With UniqueId output the translated name is a GUID string that parses to the
            // account's objectGUID; the list overload behaves like the params one.
            translator.OutputFormat = NameFormat.UniqueId;
            var ids = translator.Translate(new List<string> { domain + "\\alice", domain + "\\nobody" }).ToList();
            var alice = new Item(Dn("Alice Able"), connection);
            alice.Refresh();
            Assert.Equal(alice.Properties.GetPropertyValue(new PropertyDefinition<Guid>("objectGUID", false)), new Guid(ids[0].TranslatedName));
            Assert.Equal(TranslationStatus.NotFound, ids[1].Status);
        }

        [Fact]
        public void PrincipalResolvesNt4NamesAndSecurityIdentifierStrings() {
            using var connection = Connect();
            var alice = new Item(Dn("Alice Able"), connection);
            alice.Refresh();
            // Renders the binary SID as text: byte 0 is the revision, byte 1 the sub-authority
            // count, bytes 2 to 7 a 48-bit big-endian identifier authority, and 32-bit
            // sub-authorities follow from offset 8.
            byte[] sid = alice.Properties.GetPropertyValue(Constants.Common.ObjectSid);
            long authority = 0;
            // Shifts each byte in from the right; authority bytes 00 00 00 00 00 05 accumulate to
            // 5.
            for (int i = 2; i < 8; i++) {
                authority = authority << 8 | sid[i];
            }
            // BitConverter reads host byte order, little-endian on the usual platforms, matching
            // how sub-authorities are stored; with a count of 5 it reads offsets 8, 12, 16, 20 and
            // 24.
            string sidText = "S-" + sid[0] + "-" + authority + string.Concat(Enumerable.Range(0, sid[1]).Select(i => "-" + BitConverter.ToUInt32(sid, 8 + 4 * i)));
            // Both the DOMAIN\account form and the SID string must resolve to the same entry and
            // the same direct group.
            foreach (string name in new[] { Setting("SOLBENEX_LDAP_DOMAIN") + "\\alice", sidText }) {
                var principal = new ActiveDirectoryPrincipal(name, connection);
                principal.Refresh(TimeSpan.FromSeconds(30));
                Assert.Equal("alice", principal.NT4AccountName);
                Assert.Equal(Dn("Alice Able"), principal.DistinguishedName);
                Assert.Equal(Dn("Sales"), Assert.Single(principal.DirectGroupMemberShip));
            }
        }
    }
}
