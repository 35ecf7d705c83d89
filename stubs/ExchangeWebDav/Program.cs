// Stand-in for an Exchange server's WebDAV interface: an HTTP server (ASP.NET Core on Kestrel, 127.0.0.1 only) with
// mailboxes kept in memory. Tests start it in-process with ExchangeWebDavServer.Start; a person starts it with
//   dotnet run --project stubs/ExchangeWebDav -- --urls http://127.0.0.1:PORT --mailbox user:password:smtp-address
namespace ExchangeWebDav
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Hosting.Server;
    using Microsoft.AspNetCore.Hosting.Server.Features;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>An account with its mailbox at <c>/exchange/&lt;user&gt;/</c>.</summary>
    public sealed class MailboxAccount
    {
        /// <summary>Initializes a new instance of the <see cref="MailboxAccount"/> class.</summary>
        /// <param name="user">The account name; also the mailbox's url segment. Basic authentication accepts it as
        /// <c>user</c>, <c>DOMAIN\user</c>, <c>user@domain</c> or the smtp address.</param>
        /// <param name="password">The password.</param>
        /// <param name="smtpAddress">The smtp address that mail sent to is delivered to this mailbox's Inbox.</param>
        public MailboxAccount(string user, string password, string smtpAddress)
        {
            this.User = user ?? throw new ArgumentNullException(nameof(user));
            this.Password = password ?? throw new ArgumentNullException(nameof(password));
            this.SmtpAddress = smtpAddress ?? throw new ArgumentNullException(nameof(smtpAddress));
        }

        /// <summary>Gets the account name.</summary>
        public string User { get; }

        /// <summary>Gets the password.</summary>
        public string Password { get; }

        /// <summary>Gets the smtp address.</summary>
        public string SmtpAddress { get; }
    }

    /// <summary>A running stand-in server; <see cref="Dispose"/> stops it.</summary>
    public sealed class ExchangeWebDavServer : IDisposable
    {
        private readonly WebApplication _Application;
        private readonly DavHandler _Handler;

        private ExchangeWebDavServer(WebApplication application, DavHandler handler, Uri baseAddress)
        {
            this._Application = application;
            this._Handler = handler;
            this.BaseAddress = baseAddress;
        }

        /// <summary>Gets the server's address, <c>http://127.0.0.1:PORT/</c>.</summary>
        public Uri BaseAddress { get; }

        /// <summary>Starts a server on a free port of 127.0.0.1 with a mailbox for each account.</summary>
        public static ExchangeWebDavServer Start(params MailboxAccount[] accounts)
        {
            return Start(0, accounts);
        }

        /// <summary>Starts a server on the given port of 127.0.0.1 (0 = a free one) with a mailbox for each account.</summary>
        public static ExchangeWebDavServer Start(int port, params MailboxAccount[] accounts)
        {
            // No configuration is read, so the only endpoint is this one on 127.0.0.1.
            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            WebApplication application = builder.Build();
            var handler = new DavHandler(new Store(accounts));
            application.Run(handler.HandleAsync);
            application.StartAsync().GetAwaiter().GetResult();
            string address = application.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ExchangeWebDavServer(application, handler, new Uri(address.TrimEnd('/') + "/"));
        }

        /// <summary>Gets the url of a user's mailbox root, <c>http://127.0.0.1:PORT/exchange/&lt;user&gt;/</c>.</summary>
        public Uri GetMailboxUri(string user)
        {
            return new Uri(this.BaseAddress, "exchange/" + Uri.EscapeDataString(user) + "/");
        }

        /// <summary>Stops the server.</summary>
        public void Dispose()
        {
            this._Application.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)this._Application).Dispose();
            this._Handler.Dispose();
        }

        /// <summary>Starts the server for a person: <c>--urls http://127.0.0.1:PORT</c> (only the port is used) and
        /// <c>--mailbox user:password:smtp-address</c> once per mailbox; runs until Ctrl+C.</summary>
        public static void Main(string[] args)
        {
            int port = 0;
            var accounts = new List<MailboxAccount>();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                string value = args[i + 1];
                if (args[i] == "--urls")
                {
                    port = int.Parse(Regex.Match(value.Split(';')[0], @":(\d+)/?$").Groups[1].Value);
                }
                else if (args[i] == "--mailbox")
                {
                    int first = value.IndexOf(':'), last = value.LastIndexOf(':');
                    accounts.Add(new MailboxAccount(value.Substring(0, first), value.Substring(first + 1, last - first - 1), value.Substring(last + 1)));
                }
            }

            using (ExchangeWebDavServer server = Start(port, accounts.ToArray()))
            {
                Console.WriteLine("Exchange WebDAV stand-in on {0}", server.BaseAddress);
                accounts.ForEach(a => Console.WriteLine("  mailbox {0} ({1})", server.GetMailboxUri(a.User), a.SmtpAddress));
                Console.WriteLine("Press Ctrl+C to stop.");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
        }
    }
}
