// Stand-in for an Exchange server's WebDAV interface: answers the verbs the client sends (PROPFIND, PROPPATCH, MKCOL,
// DELETE, COPY, MOVE with mail submission, PUT, GET, X-MS-ENUMATTS, SEARCH, SUBSCRIBE, UNSUBSCRIBE, POLL) behind
// Basic authentication, from and into the in-memory store.
namespace ExchangeWebDav
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Xml;
    using Microsoft.AspNetCore.Http;

    /// <summary>A response: status, headers and an optional body.</summary>
    internal sealed class Reply
    {
        public Reply(int status, string contentType = null, byte[] body = null)
        {
            this.Status = status;
            this.ContentType = contentType;
            this.Body = body;
        }

        public int Status { get; }

        public string ContentType { get; }

        public byte[] Body { get; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    /// <summary>Builds a <c>DAV:multistatus</c> body with one propstat (status 200) per resource.</summary>
    internal sealed class MultiStatus
    {
        internal const string DataTypes = "urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/";
        private readonly StringBuilder _Xml = new StringBuilder("<?xml version=\"1.0\"?>\r\n<a:multistatus xmlns:a=\"DAV:\" xmlns:b=\"" + DataTypes + "\" xmlns:c=\"xml:\" xmlns:d=\"http://schemas.microsoft.com/Exchange/\">\r\n");

        public static string Escape(string text)
        {
            return SecurityElement.Escape(text);
        }

        /// <summary>Adds a response; a null value writes an empty element (PROPPATCH answers).</summary>
        public MultiStatus Add(string href, IEnumerable<KeyValuePair<string, Prop>> props)
        {
            // Every response carries a single propstat with status 200 OK, and this stub never
            // writes a 404 propstat, unlike a WebDAV server following RFC 4918, which lists
            // properties it cannot return under a separate propstat with a 404 status.
            this._Xml.Append("<a:response><a:href>").Append(Escape(href)).Append("</a:href><a:propstat><a:status>HTTP/1.1 200 OK</a:status><a:prop>\r\n");
            foreach (KeyValuePair<string, Prop> pair in props)
            {
                // Prefixed names, written raw: the client encodes a local name such as 0x8503 itself.
                Store.SplitName(pair.Key, out string ns, out string local);
                string tag = ns.Length > 0 ? "e:" + local : local;
                this._Xml.Append('<').Append(tag).Append(ns.Length > 0 ? " xmlns:e=\"" + Escape(ns) + "\"" : " xmlns=\"\"");
                Prop prop = pair.Value;
                if (prop == null)
                {
                    this._Xml.Append("/>\r\n");
                    continue;
                }
                if (prop.Type != null)
                {
                    this._Xml.Append(" b:dt=\"").Append(Escape(prop.Type)).Append('"');
                }
                this._Xml.Append('>');
                if (prop.IsMultiValued)
                {
                    prop.Values.ForEach(v => this._Xml.Append("<c:v>").Append(Escape(v)).Append("</c:v>"));
                }
                else
                {
                    this._Xml.Append(prop.IsXml ? prop.Value : Escape(prop.Value));
                }
                this._Xml.Append("</").Append(tag).Append(">\r\n");
            }
            this._Xml.Append("</a:prop></a:propstat></a:response>\r\n");
            return this;
        }

        public MultiStatus AddRaw(string xml)
        {
            this._Xml.Append(xml);
            return this;
        }

        public Reply ToReply()
        {
            // Exactly "text/xml": the client parses a body only for that content type.
            return new Reply(207, "text/xml", Encoding.UTF8.GetBytes(this._Xml.Append("</a:multistatus>").ToString()));
        }
    }

    /// <summary>Handles every request: authentication, then one verb against the store (one request at a time).</summary>
    internal sealed class DavHandler : IDisposable
    {
        private readonly Store _Store;
        private readonly UdpClient _Notifier = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private long _NextSubscriptionId = 1;
        private int _Sequence;

        public DavHandler(Store store)
        {
            this._Store = store;
            this._Store.SubscriptionFired += this.Notify;
        }

        public void Dispose()
        {
            this._Notifier.Dispose();
        }

        public async Task HandleAsync(HttpContext context)
        {
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            Reply reply;
            if (this.Authenticate(context.Request.Headers["Authorization"].FirstOrDefault()) == null)
            {
                reply = new Reply(401);
                reply.Headers["WWW-Authenticate"] = "Basic realm=\"ExchangeWebDav\"";
            }
            else
            {
                lock (this._Store)
                {
                    reply = this.Dispatch(context.Request, body.ToArray());
                }
            }

            HttpResponse response = context.Response;
            response.StatusCode = reply.Status;
            foreach (KeyValuePair<string, string> header in reply.Headers)
            {
                response.Headers[header.Key] = header.Value;
            }
            response.ContentLength = reply.Body == null ? 0 : reply.Body.Length;
            if (reply.Body != null)
            {
                response.ContentType = reply.ContentType;
                await response.Body.WriteAsync(reply.Body, 0, reply.Body.Length);
            }
        }

        /// <summary>Checks Basic credentials; the user may be given as user, DOMAIN\user, user@domain or the smtp address.</summary>
        private MailboxAccount Authenticate(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = credentials.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }
            string user = credentials.Substring(0, colon);
            user = user.Substring(user.LastIndexOf('\\') + 1);
            string password = credentials.Substring(colon + 1);
            return this._Store.Mailboxes.Select(m => m.Account).FirstOrDefault(a => a.Password == password
                && (string.Equals(user, a.User, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(user, a.SmtpAddress, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(user.Split('@')[0], a.User, StringComparison.OrdinalIgnoreCase)));
        }

        private Reply Dispatch(HttpRequest request, byte[] body)
        {
            string baseUrl = "http://" + request.Host.Value;
            string path = request.Path.Value ?? "/";
            Node node = this._Store.Resolve(path, out Node parent);
            string leaf = Store.Segments(path).LastOrDefault();
            string Header(string name) => request.Headers[name].FirstOrDefault();
            try
            {
                switch (request.Method.ToUpperInvariant())
                {
                    case "PROPFIND":
                        return node == null ? new Reply(404) : this.PropFind(node, body, Header("Depth"), baseUrl);
                    case "PROPPATCH":
                        return this.PropPatch(node, parent, leaf, body, baseUrl);
                    case "MKCOL":
                        return this.MkCol(node, parent, leaf, body);
                    case "DELETE":
                        return this.Delete(node);
                    case "COPY":
                    case "MOVE":
                        return this.CopyOrMove(request.Method.ToUpperInvariant() == "MOVE", node, Header);
                    case "PUT":
                        return this.Put(node, parent, leaf, body, request.ContentType);
                    case "GET":
                        return node == null ? new Reply(404)
                            : node.Kind == NodeKind.Attachment ? new Reply(200, node.ContentType ?? "application/octet-stream", node.Content ?? new byte[0])
                            : node.Kind == NodeKind.Item ? new Reply(200, "message/rfc822", Mime.Of(node)) : new Reply(403);
                    case "X-MS-ENUMATTS":
                        return node == null || node.Kind != NodeKind.Item ? new Reply(404)
                            : node.Children.Aggregate(new MultiStatus(), (m, a) => m.Add(Store.Url(a, baseUrl), Store.AttachmentProps(a))).ToReply();
                    case "SEARCH":
                        return this.Search(body, Header("Range"), baseUrl);
                    case "SUBSCRIBE":
                        return this.Subscribe(node, Header, baseUrl);
                    case "UNSUBSCRIBE":
                    case "POLL":
                        return this.Poll(request.Method.ToUpperInvariant() == "POLL", Header("Subscription-ID"), baseUrl + request.Path.ToUriComponent());
                    default:
                        return new Reply(405);
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is OverflowException)
            {
                return new Reply(400, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        #region Properties

        private static XmlDocument Load(byte[] body)
        {
            var document = new XmlDocument();
            document.Load(new MemoryStream(body));
            return document;
        }

        private static string NameOf(XmlElement element)
        {
            return element.NamespaceURI + XmlConvert.DecodeName(element.LocalName);
        }

        /// <summary>The property elements inside the DAV:prop children of an element.</summary>
        private static IEnumerable<XmlElement> PropElements(XmlElement parent)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "prop" && e.NamespaceURI == Store.Dav).SelectMany(p => p.ChildNodes.OfType<XmlElement>());
        }

        private Reply PropFind(Node node, byte[] body, string depth, string baseUrl)
        {
            List<string> names = null;
            if (body.Length > 0)
            {
                XmlElement root = Load(body).DocumentElement;
                if (root.ChildNodes.OfType<XmlElement>().Any(e => e.LocalName == "prop"))
                {
                    names = PropElements(root).Select(NameOf).Distinct().ToList();
                }
            }
            var result = new MultiStatus();
            IEnumerable<Node> nodes = new[] { node };
            if (depth == "1")
            {
                nodes = nodes.Concat(node.Listed);
            }
            foreach (Node n in nodes)
            {
                result.Add(Store.Url(n, baseUrl), names == null ? this._Store.All(n, baseUrl) : this.Selected(n, names, baseUrl));
            }
            return result.ToReply();
        }

        private IEnumerable<KeyValuePair<string, Prop>> Selected(Node node, IEnumerable<string> names, string baseUrl)
        {
            // Missing properties are left out: the client would count a 404 propstat entry as present.
            return names.Select(n => new KeyValuePair<string, Prop>(n, this._Store.Get(node, n, baseUrl))).Where(p => p.Value != null).ToList();
        }

        /// <summary>Applies the set and remove parts of a DAV:propertyupdate; returns the names touched.</summary>
        private static List<string> Update(Node node, byte[] body)
        {
            var names = new List<string>();
            foreach (XmlElement part in Load(body).DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                foreach (XmlElement element in PropElements(part))
                {
                    string name = NameOf(element);
                    names.Add(name);
                    if (part.LocalName == "remove")
                    {
                        node.Props.Remove(name);
                        continue;
                    }
                    string type = element.GetAttribute("dt", MultiStatus.DataTypes);
                    type = type.Length > 0 ? type : element.HasAttribute("dt") ? element.GetAttribute("dt") : null;
                    List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().ToList();
                    node.Props[name] = type != null && type.StartsWith("mv.", StringComparison.Ordinal) ? new Prop(type, children.Select(v => v.InnerText).ToArray())
                        : children.Count > 0 ? new Prop(type, element.InnerXml) { IsXml = true }
                        : new Prop(type, element.InnerText);
                }
            }
            return names.Distinct().ToList();
        }

        private Reply PropPatch(Node node, Node parent, string leaf, byte[] body, string baseUrl)
        {
            if (node == null)
            {
                // A PROPPATCH to a new url in a folder creates the item there.
                if (parent == null || !parent.IsFolder)
                {
                    return new Reply(409);
                }
                node = this._Store.NewNode(parent, leaf, NodeKind.Item);
            }
            List<string> names = Update(node, body);
            this._Store.Changed(node, "update");
            Reply reply = new MultiStatus().Add(Store.Url(node, baseUrl), names.Select(n => new KeyValuePair<string, Prop>(n, null))).ToReply();
            reply.Headers["MS-Exchange-Permanent-URL"] = Store.FlatUrl(node, baseUrl);
            return reply;
        }

        private Reply MkCol(Node node, Node parent, string leaf, byte[] body)
        {
            if (node != null)
            {
                return new Reply(405);
            }
            if (parent == null || !parent.IsFolder)
            {
                return new Reply(409);
            }
            Node folder = this._Store.NewNode(parent, leaf, NodeKind.Folder);
            if (body.Length > 0)
            {
                Update(folder, body);
            }
            return new Reply(201);
        }

        #endregion

        #region Resources

        private Reply Delete(Node node)
        {
            if (node == null)
            {
                return new Reply(404);
            }
            if (node.IsDefault)
            {
                return new Reply(403);
            }
            this._Store.Delete(node, true);
            return new Reply(200);
        }

        private Reply Put(Node node, Node parent, string leaf, byte[] body, string contentType)
        {
            int status = 200;
            if (node == null)
            {
                if (parent == null || parent.Kind == NodeKind.Attachment)
                {
                    return new Reply(409);
                }
                // Into a folder: a new item; into an item: a new attachment.
                node = this._Store.NewNode(parent, leaf, parent.IsFolder ? NodeKind.Item : NodeKind.Attachment);
                status = 201;
            }
            if (node.Kind == NodeKind.Folder)
            {
                return new Reply(405);
            }
            if (node.Kind == NodeKind.Attachment)
            {
                node.Content = body;
                node.ContentType = contentType;
                this._Store.Changed(node.Parent, "update");
            }
            else
            {
                Mime.Apply(node, body);
                this._Store.Changed(node, "update");
            }
            return new Reply(status);
        }

        private Reply CopyOrMove(bool move, Node node, Func<string, string> header)
        {
            string destination = header("Destination");
            if (destination == null || !Uri.TryCreate(destination, UriKind.Absolute, out Uri destinationUri))
            {
                return new Reply(400);
            }
            if (node == null)
            {
                return new Reply(404);
            }
            string path = Uri.UnescapeDataString(destinationUri.AbsolutePath);
            if (move && (destination.Contains(Store.SendMessageSegment) || path.Contains(Store.SendMessageSegment)))
            {
                return this.Send(node, this._Store.FindMailbox(Store.Segments(path).Skip(1).FirstOrDefault()) ?? node.Mailbox, header("SaveInSent"));
            }

            Node target = this._Store.Resolve(path, out Node parent);
            string name = Store.Segments(path).LastOrDefault();
            string depth = header("Depth") ?? "infinity";
            int levels = depth.StartsWith("0", StringComparison.Ordinal) ? 0 : depth.StartsWith("1", StringComparison.Ordinal) ? 1 : int.MaxValue;
            if (!move && depth.Contains("noroot") && node.IsFolder)
            {
                // The folder's children go into the destination folder.
                Node folder = target != null && target.IsFolder ? target : parent != null && parent.IsFolder ? this._Store.NewNode(parent, name, NodeKind.Folder) : null;
                if (folder == null)
                {
                    return new Reply(409);
                }
                node.Children.ToList().ForEach(c => this._Store.Copy(c, folder, Store.FreeName(folder, c.Name), levels - 1));
                return new Reply(201);
            }
            int status = 201;
            if (target == node || (move && node.IsDefault))
            {
                return new Reply(403);
            }
            if (target != null)
            {
                parent = target.Parent;
                if (header("Overwrite") == "T" && !target.IsDefault)
                {
                    this._Store.Delete(target, false);
                    status = 204;
                }
                else if (header("Allow-Rename") == "T")
                {
                    name = Store.FreeName(parent, name);
                }
                else
                {
                    return new Reply(412);
                }
            }
            if (parent == null || parent.Kind == NodeKind.Attachment || (parent.Kind == NodeKind.Item) != (node.Kind == NodeKind.Attachment) || parent.IsWithin(node))
            {
                return new Reply(409);
            }
            if (move)
            {
                this._Store.Move(node, parent, name);
            }
            else
            {
                this._Store.Copy(node, parent, name, levels);
            }
            return new Reply(status);
        }

        /// <summary>Sends a saved message: a copy into each known recipient's Inbox, the message itself into Sent Items unless SaveInSent is F.</summary>
        private Reply Send(Node message, Mailbox sender, string saveInSent)
        {
            if (message.Kind != NodeKind.Item)
            {
                return new Reply(409);
            }
            string now = Store.FormatDate(DateTime.UtcNow);
            foreach (string[] names in Store.FromAndSender)
            {
                if (Store.Stored(message, names[0]) == null)
                {
                    message.Props[names[0]] = new Prop(null, sender.Account.SmtpAddress);
                    message.Props[names[1]] = new Prop(null, sender.Account.User);
                    message.Props[names[2]] = new Prop(null, "SMTP");
                }
            }
            message.Props[Store.SubmitTime] = new Prop(Store.DateType, now);

            var recipients = new HashSet<string>(new[] { "to", "cc", "bcc" }.SelectMany(h => Store.Addresses(Store.StoredValue(message, Store.MailHeader + h))), StringComparer.OrdinalIgnoreCase);
            foreach (Mailbox mailbox in this._Store.Mailboxes.Where(m => recipients.Contains(m.Account.SmtpAddress)).ToList())
            {
                Node inbox = mailbox.DefaultFolders["inbox"];
                Node copy = this._Store.Copy(message, inbox, Store.FreeName(inbox, message.Name), 0);
                copy.Props.Remove(Store.MailHeader + "bcc");
                copy.Props.Remove(Store.HttpMail + "read");
                copy.Props[Store.MessageFlags] = new Prop("int", "0");
                copy.Props[Store.DeliveryTime] = new Prop(Store.DateType, now);
                this._Store.Changed(inbox, "newmail");
            }

            if (saveInSent == "F")
            {
                this._Store.Delete(message, false);
            }
            else
            {
                Node sent = sender.DefaultFolders["sentitems"];
                message.Props[Store.MessageFlags] = new Prop("int", "1");
                this._Store.Move(message, sent, Store.FreeName(sent, message.Name));
            }
            return new Reply(201);
        }

        #endregion

        #region Search

        private Reply Search(byte[] body, string range, string baseUrl)
        {
            XmlElement sql = Load(body).DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "sql");
            if (sql == null)
            {
                return new Reply(400);
            }
            var query = new Query(sql.InnerText);
            var rows = new List<Node>();
            foreach (KeyValuePair<string, string> scope in query.Scopes)
            {
                string path = Uri.TryCreate(new Uri(baseUrl), scope.Value, out Uri url) ? url.AbsolutePath : scope.Value;
                Node root = this._Store.Resolve(Uri.UnescapeDataString(path), out Node unused);
                if (root == null || !root.IsFolder)
                {
                    return new Reply(404);
                }
                IEnumerable<Node> Deep(Node folder) => folder.Listed.SelectMany(c => c.IsFolder ? new[] { c }.Concat(Deep(c)) : new[] { c });
                switch (scope.Key)
                {
                    case "shallow":
                        rows.AddRange(root.Listed);
                        break;
                    case "deep":
                        rows.AddRange(Deep(root));
                        break;
                    case "hierarchical":
                        rows.AddRange(root.Children.Where(c => c.IsFolder && !c.IsSystem));
                        break;
                    case "softdeleted":
                        rows.AddRange(root.Deleted);
                        break;
                    default:
                        return new Reply(400);
                }
            }

            rows = rows.Distinct().Where(n => query.Where == null || query.Where(name => this._Store.Get(n, name, baseUrl))).ToList();
            foreach (KeyValuePair<string, bool> order in Enumerable.Reverse(query.OrderBy))
            {
                // Stable sorts from the last key to the first give the whole ORDER BY list.
                List<Prop> keys = rows.Select(n => this._Store.Get(n, order.Key, baseUrl)).ToList();
                string type = keys.FirstOrDefault(k => k != null)?.Type;
                int Compare(int a, int b) => keys[a] == null || keys[b] == null ? (keys[a] == null ? 0 : 1) - (keys[b] == null ? 0 : 1) : Query.Compare(keys[a].Value, keys[b].Value, type) ?? string.CompareOrdinal(keys[a].Value, keys[b].Value);
                List<int> index = Enumerable.Range(0, rows.Count).OrderBy(i => i, Comparer<int>.Create((a, b) => order.Value ? Compare(b, a) : Compare(a, b))).ToList();
                rows = index.Select(i => rows[i]).ToList();
            }

            int total = rows.Count;
            string contentRange = null;
            Match rowRange = Regex.Match(range ?? "", @"rows\s*=\s*(?<from>\d+)\s*-\s*(?<to>\d*)", RegexOptions.IgnoreCase);
            if (rowRange.Success && total > 0)
            {
                int from = int.Parse(rowRange.Groups["from"].Value, CultureInfo.InvariantCulture);
                int to = rowRange.Groups["to"].Length > 0 ? Math.Min(int.Parse(rowRange.Groups["to"].Value, CultureInfo.InvariantCulture), total - 1) : total - 1;
                if (from >= total)
                {
                    var beyond = new Reply(416);
                    beyond.Headers["Content-Range"] = "rows */" + total.ToString(CultureInfo.InvariantCulture);
                    return beyond;
                }
                rows = rows.GetRange(from, to - from + 1);
                contentRange = string.Format(CultureInfo.InvariantCulture, "rows {0}-{1}; total={2}", from, to, total);
            }

            var result = new MultiStatus();
            foreach (Node n in rows)
            {
                result.Add(Store.Url(n, baseUrl), query.Select.Count == 0 ? this._Store.All(n, baseUrl) : this.Selected(n, query.Select.Distinct(), baseUrl));
            }
            Reply reply = result.ToReply();
            if (contentRange != null)
            {
                reply.Headers["Content-Range"] = contentRange;
            }
            return reply;
        }

        #endregion

        #region Notifications

        private Reply Subscribe(Node node, Func<string, string> header, string baseUrl)
        {
            if (node == null)
            {
                return new Reply(404);
            }
            string type = (header("Notification-type") ?? "update").ToLowerInvariant();
            var subscription = new Subscription
            {
                Id = this._NextSubscriptionId++,
                Node = node,
                Type = type.Contains("newmail") ? "newmail" : type,
                OneLevel = header("Depth") == "1",
                CallBack = header("Call-Back")
            };
            this._Store.Subscriptions.Add(subscription);
            var reply = new Reply(200);
            reply.Headers["Subscription-id"] = subscription.Id.ToString(CultureInfo.InvariantCulture);
            // The requested lifetime, or 3600 when none is sent, is only echoed back: in this stub
            // a subscription never runs out and leaves the list only through UNSUBSCRIBE, unlike
            // Exchange, where a subscription ends once its lifetime has passed.
            reply.Headers["Subscription-lifetime"] = header("Subscription-lifetime") ?? "3600";
            reply.Headers["Content-Location"] = Store.Url(node, baseUrl);
            return reply;
        }

        /// <summary>POLL answers the listed subscriptions that fired since the last POLL; UNSUBSCRIBE removes them.</summary>
        private Reply Poll(bool poll, string ids, string url)
        {
            var list = new HashSet<long>(Regex.Matches(ids ?? "", @"\d+").Select(m => long.Parse(m.Value, CultureInfo.InvariantCulture)));
            List<Subscription> subscriptions = this._Store.Subscriptions.Where(s => list.Contains(s.Id)).ToList();
            if (!poll)
            {
                this._Store.Subscriptions.RemoveAll(subscriptions.Contains);
                return new Reply(200);
            }
            List<Subscription> fired = subscriptions.Where(s => s.Fired).ToList();
            fired.ForEach(s => s.Fired = false);
            var result = new MultiStatus();
            if (fired.Count > 0)
            {
                // <li> must stay in no namespace: the client selects ex:subscriptionID/li.
                result.AddRaw("<a:response><a:href>" + MultiStatus.Escape(url) + "</a:href><a:status>HTTP/1.1 200 OK</a:status><d:subscriptionID>"
                    + string.Concat(fired.Select(s => "<li>" + s.Id.ToString(CultureInfo.InvariantCulture) + "</li>")) + "</d:subscriptionID></a:response>\r\n");
            }
            return result.ToReply();
        }

        /// <summary>Sends the UDP NOTIFY datagram to a fired subscription's Call-Back (httpu://host:port/...).</summary>
        private void Notify(Subscription subscription)
        {
            if (!Uri.TryCreate(subscription.CallBack, UriKind.Absolute, out Uri callBack) || callBack.Port <= 0)
            {
                return;
            }
            try
            {
                // The client listens on all its addresses, so a call-back host that is this machine is reached on loopback.
                IPAddress[] addresses = Dns.GetHostAddresses(callBack.Host);
                IPAddress address = string.Equals(callBack.Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase) || addresses.Any(IPAddress.IsLoopback)
                    ? IPAddress.Loopback
                    : addresses.First(a => a.AddressFamily == AddressFamily.InterNetwork);
                string text = string.Format(CultureInfo.InvariantCulture, "NOTIFY {0} HTTPU/1.1\r\nSubscription-id: {1}\r\nSequence-number: {2}\r\nContent-length: 0\r\n\r\n", subscription.CallBack, subscription.Id, ++this._Sequence);
                byte[] datagram = Encoding.UTF8.GetBytes(text);
                this._Notifier.Send(datagram, datagram.Length, new IPEndPoint(address, callBack.Port));
            }
            catch (Exception ex) when (ex is SocketException || ex is InvalidOperationException)
            {
                // A call-back that can't be reached is left to POLL.
            }
        }

        #endregion
    }
}
