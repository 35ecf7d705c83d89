/*
 * Sends WebDAV requests for one resource address over a shared Connection and turns the XML
 * replies into property collections, search results and subscription ids. Each public method wraps
 * a private iterator in an AsyncOperation. The iterator builds RequestSettings, yields the request
 * as a NestedOperation, and after it completes copies the reply's address into Address before it
 * yields any result. Iterators run lazily, so request bodies are built only when the operation
 * runs; Subscribe and Poll check their arguments sooner. Address and AlternateAddresses are the
 * shared state: each request starts from the current Address, and each completed request can
 * change it for the next.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;
    using SolbeNex;
    using SolbeNex.Data;
    using SolbeNex.Exchange;
    using SolbeNex.Exchange.WebDav.Request;
    using SolbeNex.Threading;

    public class Methods
    {
        /// <summary>
        /// Pulls the digits after "total=" out of a Content-Range header; with ExplicitCapture only
        /// the named group is kept, so a header containing "total=42" gives "42" in the count
        /// group.
        /// </summary>
        private static readonly Regex _TotalItemCountFinder = new Regex("total=(?<count>\\d*)", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Connection _Connection;
        private Uri _Address;
        /// <summary>
        /// Every request built here gets this list, so replacing it through the setter affects only
        /// requests built afterwards.
        /// </summary>
        private IList<Uri> _AlternateAddresses;

        /// <summary>
        /// Creates a new <see cref="T:SolbeNex.Exchange.WebDav.Methods" /> instance.
        /// </summary>
        /// <param name="address">The initial address to work on.</param>
        /// <param name="connection">The connection to use for all operations.</param>
        public Methods(Uri address, Connection connection)
        {
            // Only the connection is required; a null address is accepted here and passed on
            // unchanged to the first request.
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            this._Address = address;
            this._Connection = connection;
            this._AlternateAddresses = new List<Uri>();
        }

        /// <summary>
        /// Retrieves the current address.
        /// </summary>
        /// <value>The address to work on.</value>
        /// <remarks>The address is automatically updated after a WebDav operation.</remarks>
        public Uri Address
        {
            get
            {
                return this._Address;
            }
            set
            {
                this._Address = value;
            }
        }

        /// <summary>
        /// Gets the list of alernate addresses to try if the current address does not work.
        /// </summary>
        /// <value>The alernate addresses.</value>
        public IList<Uri> AlternateAddresses
        {
            get
            {
                return this._AlternateAddresses;
            }
            set
            {
                this._AlternateAddresses = value;
            }
        }

        /// <summary>
        /// Retrieves the connection used to executed all operations.
        /// </summary>
        /// <value>The connection object.</value>
        public Connection Connection
        {
            get
            {
                return this._Connection;
            }
        }

        /// <summary>
        /// propertiesToLoad may be null or empty, in which case the body asks for all properties
        /// instead of a named set.
        /// </summary>
        public AsyncOperation<PropertyCollection> PropFind(IEnumerable<IPropertyDefinition> propertiesToLoad, object userState = null)
        {
            return new AsyncOperation<PropertyCollection>(PropFindInternal(propertiesToLoad), userState);
        }

        public AsyncOperation<PropPatchResult> PropPatch(PropertyCollection properties, object userState = null)
        {
            return new AsyncOperation<PropPatchResult>(PropPatchInternal(properties), userState);
        }

        /// <summary>
        /// Yields nothing when there is nothing to send, so the operation then completes without an
        /// OperationResult.
        /// </summary>
        private IEnumerable<OperationAction> PropPatchInternal(PropertyCollection properties)
        {
            Stream patch;
            // A false return means no property changed and none was removed, so no PROPPATCH is
            // sent at all.
            if (!TryPreparePropertyUpdate(properties, out patch, null))
            {
                yield break;
            }

            using (patch)
            {
                // Depth "0" limits the patch to the resource itself, not its children.
                var settings = new RequestSettings(this._Address, "PROPPATCH") { Request = patch, Depth = "0", AlternateAddresses = AlternateAddresses };
                var action = Request.Request.Create(settings, _Connection, null);
                yield return new NestedOperation(action);
                // The request may have been served at one of the alternate addresses, so the
                // reply's address replaces the current one before the body is parsed.
                Address = action.Result.Address;

                // The reply carries both the item's permanent URL header and a multistatus body,
                // and each property in the body keeps the status of the propstat it came from.
                PropPatchResult result = new PropPatchResult(action.Result.Headers["MS-Exchange-Permanent-URL"], ParseResponse(action.Result.Content.CreateNavigator()));
                yield return new OperationResult<PropPatchResult>(result);
            }
        }

        public AsyncOperation BatchPropPatch(PropertyCollection properties, string[] targets, object userState = null)
        {
            return new AsyncOperation(BatchPropPatchInternal(properties, targets), userState);
        }

        /// <summary>
        /// Same body as PROPPATCH plus a target list, sent as BPROPPATCH to the current address so
        /// one request can update several resources; no result is yielded.
        /// </summary>
        private IEnumerable<OperationAction> BatchPropPatchInternal(PropertyCollection properties, IEnumerable<string> targets)
        {
            Stream patch;
            // Passing targets here adds a DAV:target block with one href per entry; the targets
            // alone never make hasChanges true.
            if (!TryPreparePropertyUpdate(properties, out patch, targets))
            {
                yield break;
            }

            using (patch)
            {
                var settings = new RequestSettings(this._Address, "BPROPPATCH") { Request = patch, Depth = "0", AlternateAddresses = AlternateAddresses };
                var action = Request.Request.Create(settings, _Connection, null);
                yield return new NestedOperation(action);
                Address = action.Result.Address;
            }
        }

        /// <summary>
        /// Deletes the current item.
        /// </summary>
        /// <param name="userState">User state.</param>
        /// <returns>An aync operation handle.</returns>
        public AsyncOperation Delete(object userState = null)
        {
            return new AsyncOperation(DeleteInternal(), userState);
        }

        /// <summary>
        /// The current address is the item that gets deleted, and the reply's address is still
        /// copied back afterwards like every other verb.
        /// </summary>
        private IEnumerable<OperationAction> DeleteInternal()
        {
            var settings = new RequestSettings(this._Address, "DELETE");
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;
        }

        public AsyncOperation MKCol(PropertyCollection properties, object userState = null)
        {
            return new AsyncOperation(MKColInternal(properties), userState);
        }

        /// <summary>
        /// A collection is created at the current address, with initial properties sent as a
        /// PROPPATCH-style body when there are any.
        /// </summary>
        private IEnumerable<OperationAction> MKColInternal(PropertyCollection properties)
        {
            Stream requestStream;
            // An empty collection skips the XML body altogether, so MKCOL is sent with no request
            // content.
            if (properties.Count > 0)
            {
                if (!TryPreparePropertyUpdate(properties, out requestStream, null))
                {
                    // With properties present but none changed or removed, the collection is still
                    // created, only without a body.
                    requestStream = null;
                }
            }
            else
            {
                requestStream = null;
            }

            // A using statement accepts a null resource, so the bodiless cases need no separate
            // branch.
            using (requestStream)
            {
                var settings = new RequestSettings(this._Address, "MKCOL") { Request = requestStream, Depth = "0", AlternateAddresses = AlternateAddresses };
                var action = Request.Request.Create(settings, _Connection, null);
                yield return new NestedOperation(action);
                Address = action.Result.Address;
            }
        }

        /// <summary>
        /// Builds a DAV:propertyupdate document in memory: changed properties go under set/prop,
        /// removed ones under remove/prop, and optional targets under target. The return value
        /// tells callers whether the set or remove blocks carry anything.
        /// </summary>
        private static bool TryPreparePropertyUpdate(PropertyCollection properties, out Stream stream, IEnumerable<string> targets)
        {
            bool hasChanges = false;
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Encoding = Encoding.UTF8;
            xmlSettings.Indent = true;
            xmlSettings.CheckCharacters = false;

            // The stream is created before any check, so callers get a readable stream even when
            // the result is false.
            stream = new MemoryStream();
            // Changed properties whose value is now null are taken out of the collection first, so
            // they are not written as set values below; this changes the caller's collection.
            ProcessEmptyProperties(properties);

            // XmlWriterSettings leaves CloseOutput false, so disposing the writer flushes it but
            // keeps the MemoryStream open for the rewind and the caller.
            using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
            {
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

                writer.WriteStartElement("propertyupdate", "DAV:");
                writer.WriteAttributeString("xmlns", "dt", null, "urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/");

                writer.WriteStartElement("set", "DAV:");
                writer.WriteStartElement("prop", "DAV:");
                foreach (Property property in properties)
                {
                    if (property.HasChanged)
                    {
                        PropertyEncoder.SaveProperty(property, writer);
                        hasChanges = true;
                    }
                }
                writer.WriteEndElement(); // </prop>
                writer.WriteEndElement(); // </set>

                // The remove block is written only when there are removals, but one removal alone
                // is enough to make the update worth sending.
                if (properties.RemovedProperties.Count > 0)
                {
                    hasChanges = true;
                    writer.WriteStartElement("remove", "DAV:");
                    writer.WriteStartElement("prop", "DAV:");

                    foreach (var property in properties.RemovedProperties)
                    {
                        // A removal needs only the element name, so an empty element is written
                        // for each removed property.
                        PropertyEncoder.WriteEncodedStartElementForPropertyName(writer, property.Name);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement(); // </prop>
                    writer.WriteEndElement(); // </remove>
                }


                // Null targets means an ordinary PROPPATCH, while a non-null but empty sequence
                // still writes an empty target element.
                if (targets != null)
                {
                    writer.WriteStartElement("target", "DAV:");
                    foreach (string target in targets)
                    {
                        writer.WriteElementString("href", "DAV:", target);
                    }
                    writer.WriteEndElement();
                }


                writer.WriteEndElement(); // </propertyupdate>
                writer.WriteEndDocument();
            }

            // Rewinding makes the request sender read the document from its first byte instead of
            // from the end where writing stopped.
            stream.Seek(0, SeekOrigin.Begin);
            return hasChanges;
        }

        /// <summary>
        /// Candidates are gathered first and removed in a second loop because removing from a
        /// collection while iterating over it with foreach is not allowed.
        /// </summary>
        private static void ProcessEmptyProperties(ICollection<Property> properties)
        {
            var emptyProperties = new List<Property>();
            foreach (Property property in properties)
            {
                // A null value that has not changed stays, so only values that were cleared since
                // loading are dropped.
                if (property.PropertyValueIsNull && property.HasChanged)
                {
                    emptyProperties.Add(property);
                }
            }

            foreach (var property in emptyProperties)
            {
                properties.Remove(property);
            }
        }

        /// <summary>
        /// PROPFIND is sent at depth 0, so the reply describes only the current resource, and its
        /// properties come back as one collection.
        /// </summary>
        private IEnumerable<OperationAction> PropFindInternal(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            // The body names each requested property, or asks for all of them when none are given.
            MemoryStream propfindDocument = PreparePropFindBody(propertiesToLoad);
            var settings = new RequestSettings(this._Address, "PROPFIND") { Request = propfindDocument, AlternateAddresses = AlternateAddresses, Depth = "0" };
            var action = Request.Request.Create(settings, _Connection, null);

            yield return new NestedOperation(action);

            Response response = action.Result;
            Address = action.Result.Address;
            PropertyCollection props = ParseResponse(response.Content.CreateNavigator());

            yield return new OperationResult<PropertyCollection>(props);
        }

        /// <summary>
        /// Writes a DAV:propfind document: either an allprop request or a prop element that holds
        /// one empty element per distinct property name.
        /// </summary>
        private static MemoryStream PreparePropFindBody(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            List<string> queriedProperties = new List<string>();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.CheckCharacters = false;

            MemoryStream stream;
            bool requestSpecificProperties = false;
            stream = new MemoryStream();

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("propfind", "DAV:");

                // Only checks that at least one definition exists; the sequence is then enumerated
                // again in the loop below.
                if (propertiesToLoad != null && propertiesToLoad.GetEnumerator().MoveNext())
                {
                    requestSpecificProperties = true;
                }

                if (!requestSpecificProperties)
                {
                    // The all-properties form nests an allprop element from the Exchange namespace
                    // inside DAV:allprop.
                    writer.WriteStartElement("allprop", "DAV:");
                    writer.WriteElementString("allprop", "http://schemas.microsoft.com/exchange/", null);
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("prop", "DAV:");
                    foreach (IPropertyDefinition propertyDef in propertiesToLoad)
                    {
                        // Repeated names are written once; for example, a list with the same
                        // definition twice yields a single element.
                        if (!queriedProperties.Contains(propertyDef.Name))
                        {
                            queriedProperties.Add(propertyDef.Name);
                            string schema, lastName;

                            PropertyEncoder.ParsePropertyName(propertyDef.Name, out schema, out lastName);
                            // An XML local name cannot start with a digit, so such names are
                            // escaped; for example "1abc" becomes "_x0031_abc".
                            if (Char.IsDigit(lastName[0]))
                            {
                                // The element is written with prefix "a", the parsed last name as
                                // local name, the schema as namespace, and empty content.
                                writer.WriteElementString("a", XmlConvert.EncodeLocalName(lastName), schema, "");
                            }
                            else
                            {
                                writer.WriteElementString("a", lastName, schema, "");
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Every propstat of every response in the multistatus is decoded into one flat collection,
        /// so properties reported under different statuses end up side by side.
        /// </summary>
        private static PropertyCollection ParseResponse(XPathNavigator navi)
        {
            XmlNamespaceManager dav = new XmlNamespaceManager(navi.NameTable);
            dav.AddNamespace("dav", "DAV:");

            PropertyCollection result = new PropertyCollection();

            foreach (XPathNavigator propstat in navi.Select("dav:multistatus/dav:response/dav:propstat", dav))
            {
                result.AddRange(DecodeSingleResponse(propstat));
            }

            return result;
        }

        public AsyncOperation<SearchResult> Search(SearchSettings settings, object userState = null)
        {
            return new AsyncOperation<SearchResult>(SearchInternal(settings), userState);
        }

        /// <summary>
        /// Builds and sends a SEARCH request whose body holds an SQL query, then turns each
        /// response element into a SimpleItem with its address and properties.
        /// </summary>
        private IEnumerable<OperationAction> SearchInternal(SearchSettings settings)
        {
            using (Stream stream = PrepareSearchRequest(this._Address, settings))
            {
                var request = new RequestSettings(this._Address, "SEARCH") { Request = stream, Depth = "0", AlternateAddresses = AlternateAddresses };

                // Ranges from the settings are passed on as request ranges, which is how the
                // server is asked for one page of rows.
                foreach (Range range in settings.Ranges)
                {
                    request.Ranges.Add(range);
                }

                var action = Request.Request.Create(request, _Connection, null);

                // Listing WebException lets such a failure come back here as a failed status
                // instead of aborting this operation, so the checks below can inspect it.
                yield return new NestedOperation(action, new Type[] { typeof(WebException) });

                // Failures that are not WebExceptions are handed back through RethrowOperation
                // unchanged.
                if (action.OperationStatus == OperationStatus.Failed)
                {
                    WebException we = action.Error as WebException;
                    if (we == null)
                    {
                        yield return new RethrowOperation(action.Error);
                        yield break;
                    }

                    // A WebException with no response, such as one from a failed connection, has
                    // no status code to check and is thrown directly.
                    HttpWebResponse response = (HttpWebResponse)we.Response;
                    if (response == null)
                    {
                        throw we;
                    }

                    // A requested range the server cannot satisfy is read as a search past the
                    // last row, so an empty result with a total of 0 is returned instead of an
                    // error.
                    if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                    {
                        yield return new OperationResult<SearchResult>(new SearchResult(new List<SimpleItem>(), 0));
                        yield break;
                    }

                    // Every other HTTP status is passed back as the original error.
                    yield return new RethrowOperation(action.Error);
                }
                else
                {
                    // The address is updated only when the request succeeded.
                    Address = action.Result.Address;
                }

                Response searchResponse = action.Result;

                int? totalItemCount;
                // Without a Content-Range header the total stays null; with one such as "rows 0-9;
                // total=42" it is 42.
                if (!String.IsNullOrEmpty(searchResponse.Headers["Content-Range"]))
                {
                    totalItemCount = Int32.Parse(_TotalItemCountFinder.Match(searchResponse.Headers["Content-Range"]).Groups["count"].Value);
                }
                else
                {
                    totalItemCount = null;
                }

                XPathNavigator navigator = searchResponse.Content.CreateNavigator();
                XmlNamespaceManager davImp = new XmlNamespaceManager(navigator.NameTable);
                davImp.AddNamespace("dav", "DAV:");

                List<SimpleItem> items = new List<SimpleItem>();

                // Each response becomes one SimpleItem that shares this connection, and the list
                // is wrapped read-only before it is returned.
                foreach (XPathNavigator node in navigator.Select("dav:multistatus/dav:response", davImp))
                {
                    PropertyContainer parsedProperties = ParseSingleResponse(node);
                    SimpleItem item = new SimpleItem(parsedProperties.Address, this.Connection, parsedProperties.Properties);
                    items.Add(item);
                }

                yield return new OperationResult<SearchResult>(new SearchResult(items.AsReadOnly(), totalItemCount));
            }
        }

        /// <summary>
        /// Reads one multistatus response: the href text becomes the address, and only the first
        /// propstat beneath it is decoded into properties.
        /// </summary>
        public static PropertyContainer ParseSingleResponse(XPathNavigator node)
        {
            XmlNamespaceManager xmlns = new XmlNamespaceManager(node.NameTable);
            xmlns.AddNamespace("dav", "DAV:");

            return new PropertyContainer()
            {
                Address = new Uri(node.SelectSingleNode("dav:href", xmlns).Value),
                Properties = DecodeSingleResponse(node.SelectSingleNode("dav:propstat", xmlns))
            };
        }

        /// <summary>
        /// Writes a DAV:searchrequest with one sql element whose text is SELECT, FROM SCOPE, an
        /// optional WHERE and an optional ORDER BY, in that order.
        /// </summary>
        private static Stream PrepareSearchRequest(Uri address, SearchSettings settings)
        {
            List<string> queriedProperties = new List<string>();

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.CheckCharacters = false;
            xmlSettings.Encoding = Encoding.UTF8;

            MemoryStream stream = new MemoryStream();

            using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
            {
                writer.WriteStartElement("searchrequest", "DAV:");

                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("SELECT ");

                // An empty property list selects every column with "*".
                if (settings.PropertiesToLoad.Count == 0)
                {
                    builder.Append("*");
                }
                else
                {
                    foreach (IPropertyDefinition propertyDef in settings.PropertiesToLoad)
                    {
                        if (!queriedProperties.Contains(propertyDef.Name))
                        {
                            queriedProperties.Add(propertyDef.Name);
                            // Each distinct name is quoted and followed by ", ", so names a and b
                            // give "\"a\", \"b\", " before the trim below.
                            builder.AppendFormat("\"{0}\", ", propertyDef.Name);
                        }
                    }

                    // Removes the trailing ", " left by the last name; this leaves one name with
                    // no separator and several names separated by commas.
                    builder.Remove(builder.Length - 2, 2);
                }

                builder.Append(" FROM SCOPE (");
                // The first scope is the full current address, with any double quote replaced by
                // %22 so it cannot end the quoted string early.
                builder.AppendFormat("'{0} TRAVERSAL OF \"{1}\"'", settings.Scope, address.ToString().Replace("\"", "%22"));
                foreach (Uri item in settings.AdditionalSearchRoots)
                {
                    // Additional roots use only their absolute path, each in its own quoted
                    // TRAVERSAL OF clause joined by a comma, with the same scope keyword as the
                    // first.
                    builder.AppendFormat(", '{0} TRAVERSAL OF \"{1}\"'", settings.Scope, item.AbsolutePath.Replace("\"", "%22"));
                }
                builder.Append(") ");

                // Constraints are inserted verbatim after WHERE, so they must already be valid
                // query syntax.
                if (!String.IsNullOrEmpty(settings.Constraints))
                {
                    builder.Append("WHERE ");
                    builder.Append(settings.Constraints);
                    builder.Append(" ");
                }

                if (!String.IsNullOrEmpty(settings.OrderBy))
                {
                    builder.AppendFormat("ORDER BY {0}", settings.OrderBy);
                }

                writer.WriteElementString("sql", "DAV:", builder.ToString());

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Turns one propstat into properties, one per child element of dav:prop, each built
        /// together with the propstat's status text.
        /// </summary>
        private static Property[] DecodeSingleResponse(XPathNavigator result)
        {
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(result.NameTable);
            namespaceManager.AddNamespace("dav", "DAV:");

            // The status is read once and shared by every property in this propstat.
            string status = result.SelectSingleNode("dav:status", namespaceManager).Value;
            XPathNodeIterator propertiesFound = result.Select("dav:prop/*", namespaceManager);

            List<Property> properties = new List<Property>();

            foreach (XPathNavigator navi in propertiesFound)
            {
                properties.Add(PropertyEncoder.CreateProperty(navi, status));
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Copies the current item to a new location.
        /// </summary>
        /// <param name="destination">The destination of the copied item.</param>
        /// <param name="option">The overwrite options.</param>
        /// <param name="scope">The scope indicates whether the item is copied alone or together with all childs.</param>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation Copy(Uri destination, OverwriteOption option, Depth scope, object userState = null)
        {
            return new AsyncOperation(CopyInternal(destination, option, scope), userState);
        }

        private IEnumerable<OperationAction> CopyInternal(Uri destination, OverwriteOption option, Depth scope)
        {
            // Copy takes its Depth header from the caller's scope, while Move always uses a deep
            // scope.
            var settings = CreateCopyOrMoveRequest("COPY", destination, option, scope);
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;
        }

        /// <summary>
        /// Maps the scope to the Depth header value; for example OneLevelNoRoot gives "1, noroot",
        /// and any value not listed gives "0".
        /// </summary>
        private static string GetDepthHeader(Depth scope)
        {
            switch (scope)
            {
                case Depth.Deep:
                    return "infinity";
                case Depth.OneLevel:
                    return "1";
                case Depth.OneLevelNoRoot:
                    return "1, noroot";
                case Depth.DeepNoRoot:
                    return "infinity, noroot";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Moves the current item to a new location.
        /// </summary>
        /// <param name="destination">The destination of the moved item.</param>
        /// <param name="option">The overwrite options.</param>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation Move(Uri destination, OverwriteOption option, object userState = null)
        {
            return Move(destination, option, null, userState);
        }

        /// <summary>
        /// Moves the current item to a new location.
        /// </summary>
        /// <param name="destination">The destination of the moved item.</param>
        /// <param name="option">The overwrite options.</param>
        /// <param name="additionalHeaders">Additional headers to send.</param>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation Move(Uri destination, OverwriteOption option, IEnumerable<KeyValuePair<string, string>> additionalHeaders, object userState = null)
        {
            return new AsyncOperation(MoveInternal(destination, option, additionalHeaders), userState);
        }

        private IEnumerable<OperationAction> MoveInternal(Uri destination, OverwriteOption option, IEnumerable<KeyValuePair<string, string>> additionalHeaders)
        {
            // Move always sends Depth "infinity", so a collection is moved together with
            // everything under it.
            var settings = CreateCopyOrMoveRequest("MOVE", destination, option, Depth.Deep);
            settings.AlternateAddresses = AlternateAddresses;

            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    // Extra headers are added after Destination, Allow-Rename and Overwrite are
                    // set.
                    settings.Headers.Add(header.Key, header.Value);
                }
            }

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            // Unlike the other verbs, the new address is the requested destination rather than the
            // address in the reply.
            Address = destination;
        }

        /// <summary>
        /// Each overwrite flag is tested on its own; for example, options holding only AllowRename
        /// send Allow-Rename "T" and Overwrite "F".
        /// </summary>
        private RequestSettings CreateCopyOrMoveRequest(string operation, Uri destination, OverwriteOption options, Depth scope)
        {
            return new RequestSettings(this._Address, operation)
            {
                Headers = {
                        { "Destination", destination.ToString() },
                        { "Allow-Rename", (options & OverwriteOption.AllowRename) == OverwriteOption.AllowRename ? "T" : "F" },
                        { "Overwrite", (options & OverwriteOption.Overwrite) == OverwriteOption.Overwrite ? "T" : "F" }
                    },
                Depth = GetDepthHeader(scope)
            };
        }

        /// <summary>
        /// Puts (register) a stream in the database.
        /// </summary>
        /// <param name="stream">The stream to put.</param>
        /// <param name="contentType">The stream's content type.</param>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation Put(Stream stream, string contentType, object userState = null)
        {
            return new AsyncOperation(PutInternal(stream, contentType), userState);
        }

        private IEnumerable<OperationAction> PutInternal(Stream stream, string contentType)
        {
            var settings = new RequestSettings(this._Address, "PUT");
            settings.ContentType = contentType;
            // PUT and GET, the two calls that carry raw content streams, both turn the translate
            // header off.
            settings.TranslateHeader = false;
            settings.AlternateAddresses = AlternateAddresses;
            settings.Request = stream;

            var action = Request.Request.Create(settings, _Connection, null);

            yield return new NestedOperation(action);
            Address = action.Result.Address;
        }

        /// <summary>
        /// Enumerates all attachments of the current item.
        /// </summary>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation<PropertyContainer[]> EnumerateAttachments(object userState = null)
        {
            return new AsyncOperation<PropertyContainer[]>(EnumerateAttachmentsInternal(), userState);
        }

        /// <summary>
        /// X-MS-ENUMATTS lists the current item's attachments, and each response element gives one
        /// attachment address and its properties.
        /// </summary>
        private IEnumerable<OperationAction> EnumerateAttachmentsInternal()
        {
            var settings = new RequestSettings(this._Address, "X-MS-ENUMATTS");
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;

            XPathNavigator navigator = action.Result.Content.CreateNavigator();
            XmlNamespaceManager davImp = new XmlNamespaceManager(navigator.NameTable);
            davImp.AddNamespace("dav", "DAV:");

            List<PropertyContainer> result = new List<PropertyContainer>();
            // The result keeps the order of the response elements in the reply.
            foreach (XPathNavigator node in navigator.Select("dav:multistatus/dav:response", davImp))
            {
                result.Add(ParseSingleResponse(node));
            }

            yield return new OperationResult<PropertyContainer[]>(result.ToArray());
        }

        /// <summary>
        /// Gets the current item.
        /// </summary>
        /// <param name="outputStream">The stream to copy the item to.</param>
        /// <param name="userState">User state.</param>
        /// <returns>An async operation handle.</returns>
        public AsyncOperation Get(Stream outputStream, object userState = null)
        {
            return new AsyncOperation(GetInternal(outputStream), userState);
        }

        private IEnumerable<OperationAction> GetInternal(Stream outputStream)
        {
            var settings = new RequestSettings(this._Address, "GET");
            // The item's content is written to the caller's stream, which the caller keeps and
            // must dispose.
            settings.OutputStream = outputStream;
            settings.TranslateHeader = false;
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;
        }

        public AsyncOperation ResetSecurityDescriptor(object userState = null)
        {
            return new AsyncOperation(ResetSecurityDescriptorInternal(), userState);
        }

        /// <summary>
        /// A new collection is built with the security descriptor property removed, and the update
        /// is then run through PropPatch against the current address.
        /// </summary>
        private IEnumerable<OperationAction> ResetSecurityDescriptorInternal()
        {
            PropertyCollection properties = new PropertyCollection();
            properties.Remove(WellknownProperties.Security.XmlSecurityDescriptor);

            var patchAction = PropPatch(properties, null);
            yield return new NestedOperation(patchAction);
        }

        public AsyncOperation<long> Subscribe(SubscriptionType type, Depth depth, string callbackUrl, TimeSpan lifetime, object userState = null)
        {
            // Only depths outside these three are accepted, and the check runs as soon as this
            // method is called rather than when the operation starts.
            if (depth == Depth.Deep || depth == Depth.DeepNoRoot || depth == Depth.OneLevelNoRoot)
            {
                throw new ArgumentException(Properties.Resources.InvalidSubscriptionDepth, "depth");
            }

            return new AsyncOperation<long>(SubscribeInternal(type, depth, callbackUrl, lifetime), userState);
        }

        private IEnumerable<OperationAction> SubscribeInternal(SubscriptionType type, Depth depth, string callbackAddress, TimeSpan lifeTime)
        {
            var settings = new RequestSettings(this._Address, "SUBSCRIBE");
            // The notification type comes from GetSubscriptionTypeHeader, and the callback URL is
            // sent unchanged in Call-Back.
            settings.Headers.Add("Notification-type", GetSubscriptionTypeHeader(type));
            settings.Depth = GetDepthHeader(depth);
            // The lifetime is sent in seconds; for example, a ten-minute TimeSpan becomes "600".
            settings.Headers.Add("Subscription-lifetime", lifeTime.TotalSeconds.ToString());
            settings.Headers.Add("Call-Back", callbackAddress);
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;

            // The reply's Subscription-id header is parsed as a 64-bit number and becomes the
            // operation's result.
            yield return new OperationResult<long>(Int64.Parse(action.Result.Headers["Subscription-id"]));
        }

        private static string GetSubscriptionTypeHeader(SubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case SubscriptionType.UpdateNewMember:
                    return "update/newmember";
                case SubscriptionType.NewMail:
                    return "pragma/<http://schemas.microsoft.com/exchange/newmail";
                default:
                    // Types without a fixed header string send their enum member name.
                    return subscriptionType.ToString();
            }
        }

        public AsyncOperation Unsubscribe(long[] subscriptionIds, object userState = null)
        {
            return new AsyncOperation(UnsubscribeInternal(subscriptionIds), userState);
        }

        public AsyncOperation Unsubscribe(IEnumerable<long> subscriptionIds, object userState = null)
        {
            return new AsyncOperation(UnsubscribeInternal(subscriptionIds), userState);
        }

        /// <summary>
        /// All ids go into one comma-separated Subscription-ID header, so one request cancels
        /// several subscriptions.
        /// </summary>
        private IEnumerable<OperationAction> UnsubscribeInternal(IEnumerable<long> subscriptionIds)
        {
            var settings = new RequestSettings(this._Address, "UNSUBSCRIBE");
            settings.Headers.Add("Subscription-ID", BuildSubriptionIdHeader(subscriptionIds));
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;
        }

        public AsyncOperation<IList<long>> Poll(IEnumerable<long> subscriptionIds, object userState = null)
        {
            // The null check runs when Poll is called, before any operation is built.
            if (subscriptionIds == null)
            {
                throw new ArgumentNullException("subscriptionIds");
            }

            return new AsyncOperation<IList<long>>(PollInternal(subscriptionIds), userState);
        }

        private IEnumerable<OperationAction> PollInternal(IEnumerable<long> subscriptionIds)
        {
            var settings = new RequestSettings(this._Address, "POLL");
            settings.Headers.Add("Subscription-ID", BuildSubriptionIdHeader(subscriptionIds));
            settings.AlternateAddresses = AlternateAddresses;

            var action = Request.Request.Create(settings, _Connection, null);
            yield return new NestedOperation(action);
            Address = action.Result.Address;

            XPathNavigator navigator = action.Result.Content.CreateNavigator();
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(navigator.NameTable);
            xmlNamespaceManager.AddNamespace("ex", "http://schemas.microsoft.com/Exchange/");
            xmlNamespaceManager.AddNamespace("dav", "DAV:");

            // Only responses whose status is exactly "HTTP/1.1 200 OK" are read, and li is matched
            // with no namespace under the Exchange subscriptionID element.
            XPathNodeIterator nodes = navigator.Select("dav:multistatus/dav:response[dav:status = 'HTTP/1.1 200 OK']/ex:subscriptionID/li", xmlNamespaceManager);
            List<long> result = new List<long>();
            foreach (XPathNavigator node in nodes)
            {
                result.Add(node.ValueAsLong);
            }

            // The ids are returned in document order as a read-only list.
            yield return new OperationResult<IList<long>>(result.AsReadOnly());
        }

        /// <summary>
        /// Joins the ids with commas; for example 5 and 9 first give "5,9," and the trailing comma
        /// is then removed, giving "5,9".
        /// </summary>
        private static string BuildSubriptionIdHeader(IEnumerable<long> subscriptionIds)
        {
            StringBuilder subIdHeaderBuilder = new StringBuilder();
            foreach (long subId in subscriptionIds)
            {
                subIdHeaderBuilder.AppendFormat("{0},", subId);
            }
            // No ids leaves the builder empty, and the guard stops Remove from being called with a
            // negative start index.
            if (subIdHeaderBuilder.Length > 0)
            {
                subIdHeaderBuilder.Remove(subIdHeaderBuilder.Length - 1, 1);
            }
            return subIdHeaderBuilder.ToString();
        }
    }
}
