// Example: finds a user in the directory by e-mail address and shows the manager, then opens the user's
// mailbox, lists the Inbox, sends a message to the user and lists the Inbox again.
//   dotnet run --project examples/Example [-- [--ews] [e-mail address]]
// It reads the SOLBENEX_LDAP_* settings that tools/samba-dc.sh start prints. The mailbox is on the WebDAV
// stand-in, which the example starts on 127.0.0.1 (port SOLBENEX_WEBDAV_PORT, else a free one), or with --ews
// on the Exchange Web Services stand-in.
using System;
using System.Linq;
using System.Net;
using ExchangeWebDav;
using SolbeNex.DirectoryServices;
using SolbeNex.Exchange;
using DirectoryConnection = SolbeNex.DirectoryServices.Connection;
using ExchangeConnection = SolbeNex.Exchange.Connection;

namespace SolbeNex.Examples {
    public static class Program {
        public static void Main(string[] args) {
            bool webServices = args.Contains("--ews");
            string address = args.FirstOrDefault(arg => !arg.StartsWith("--")) ?? "alice@solbenex.test";

            var administrator = new NetworkCredential(Setting("SOLBENEX_LDAP_USER"), Setting("SOLBENEX_LDAP_PASSWORD"));
            using var directory = new DirectoryConnection(Setting("SOLBENEX_LDAP_SERVER"), DirectoryIdentifierType.DomainController, false, administrator);
            var user = new ActiveDirectoryUser(address, NameHint.EmailAddress, directory);
            user.Refresh(TimeSpan.FromSeconds(30));
            Console.WriteLine("User:    {0} ({1})", user.DisplayName, user.DistinguishedName);
            ActiveDirectoryUser manager = user.GetManagerItem();
            manager.Refresh(TimeSpan.FromSeconds(30));
            Console.WriteLine("Manager: {0} ({1})", manager.DisplayName, manager.MailAddress);

            string account = user.NT4AccountName;
            var exchange = new ExchangeConnection(new NetworkCredential(account, "example-password"));
            ExchangeWebDavServer server = null;
            Mailbox mailbox;
            if (webServices) {
                exchange.AccessMethod = AccessMethod.WebServices;
                exchange.Environment.WebServicesUrl = new Uri("http://127.0.0.1/EWS/Exchange.asmx");
                mailbox = new Mailbox(exchange);
            } else {
                string port = Environment.GetEnvironmentVariable("SOLBENEX_WEBDAV_PORT");
                server = ExchangeWebDavServer.Start(port == null ? 0 : int.Parse(port), new MailboxAccount(account, "example-password", user.MailAddress));
                exchange.AccessMethod = AccessMethod.WebDav;
                exchange.ConnectionSecurity = ConnectionSecurity.None;
                exchange.AuthenticationType = SolbeNex.Exchange.AuthenticationType.Basic;
                mailbox = new Mailbox(server.GetMailboxUri(account).ToString(), exchange);
            }
            using (server) {
                Console.WriteLine("Mailbox: {0} over {1}", mailbox.Id, exchange.AccessMethod);
                ListInbox(mailbox);
                MessageItem message = mailbox.Drafts.Items.Add<MessageItem>();
                message.Subject = "Hello " + user.DisplayName;
                message.ToRecipients.Add(new EmailAddress(user.DisplayName, user.MailAddress));
                message.Send(true);
                Console.WriteLine("Sent:    \"{0}\" to {1}", message.Subject, user.MailAddress);
                ListInbox(mailbox);
            }
        }

        private static void ListInbox(Mailbox mailbox) {
            ItemCollection items = mailbox.Inbox.Items;
            items.Refresh();
            Console.WriteLine("Inbox:   {0} item(s)", items.Count);
            foreach (SolbeNex.Exchange.Item item in items) {
                Console.WriteLine("         {0:u}  {1}", item.Received, item.Subject);
            }
        }

        private static string Setting(string name) {
            return Environment.GetEnvironmentVariable(name)
                ?? throw new InvalidOperationException(name + " is not set: eval \"$(bash tools/samba-dc.sh start)\" first.");
        }
    }
}
