/*
 * Sends HTTP requests as iterator-driven asynchronous operations: each iterator yields
 * OperationAction values that suspend it until a begin/end network call or a nested operation
 * finishes, and Create wraps DoRequestAsync in an AsyncOperation. DoRequestAsync runs up to four
 * passes, building each HttpWebRequest through GetRequestObject. Between passes it falls back from
 * HTTPS to HTTP on connection failures, moves to alternate addresses on error replies and logs in
 * through DoFormBasedAuthentication when a host needs cookies. State persists in the process-wide
 * _HostSecurityCache and in the connection's FormBasedAuthenticationCache, where a null entry
 * means a login is due.
 */
namespace SolbeNex.Exchange.WebDav.Request
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Net;
    using System.IO;
    using System.Web;
    using System.Xml.XPath;
    using System.Text.RegularExpressions;
    using System.Xml;
    using SolbeNex.Diagnostics;
    using SolbeNex.Threading;
    using Properties;

    internal static class Request
    {
        private static readonly Trace _Trace = new Trace("SolbeNex.Exchange.WebDav.Request");

        /// <summary>
        /// Shared by every connection in the process: maps a host name, ignoring case, to whether
        /// the last PreferSecure request that got as far as BeginGetResponse used HTTPS.
        /// </summary>
        private static readonly Dictionary<string, bool> _HostSecurityCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Matches the local name after the prefix in a prefixed start or end tag, e.g. href in
        /// &lt;d:href&gt; or &lt;/d:href&gt;; unprefixed tags and attribute names are not matched.
        /// </summary>
        private static readonly Regex _TagNameRegexFinder = new Regex(@"(?<=\</?\w+\:)\w+", RegexOptions.Compiled);

        /// <summary>
        /// The request steps only run as the AsyncOperation drives the iterator; the final Response
        /// arrives through OperationAction.Return.
        /// </summary>
        public static AsyncOperation<Response> Create(RequestSettings info, Connection connection, object userState)
        {
            return new AsyncOperation<Response>(DoRequestAsync(info, connection), userState);
        }

        private static AsyncOperation<CookieCollection> DoFormBasedAuthentication(RequestSettings info, Connection connection)
        {
            // Its result is the cookie collection the iterator hands back through
            // OperationAction.Return.
            return new AsyncOperation<CookieCollection>(DoFormbasedAuthenticationAsync(info, connection), null);
        }

        private static IEnumerable<OperationAction> DoFormbasedAuthenticationAsync(RequestSettings info, Connection connection)
        {
            using (TraceOperation operation = _Trace.StartOperation(@"Executing formbased authentication"))
            {
                // Attempt form based authentication on the following locations:
                // https://host/exchweb/bin/auth/owaauth.dll
                // https://host/owa/auth/owaauth.dll
                Queue<Uri> locationQueue = new Queue<Uri>();

                // Login goes over HTTPS to the address's host on the default port, whatever scheme
                // or port the request address uses.
                UriBuilder builder = new UriBuilder(Uri.UriSchemeHttps, info.Address.Host);
                builder.Path = "exchweb/bin/auth/owaauth.dll";
                locationQueue.Enqueue(builder.Uri);

                builder.Path = "owa/auth/owaauth.dll";
                locationQueue.Enqueue(builder.Uri);

                // Each pass posts the login form to the next queued location; it ends by returning
                // cookies, by throwing, or with continue, which moves on while locations remain.
                do
                {
                    Uri location = locationQueue.Dequeue();
                    _Trace.Verbose("Attempting Formbased authentication on {0}", location);
                    HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(location);
                    webrequest.Method = "POST";
                    // A cookie container is needed for response.Cookies to be filled in, and
                    // redirects are not followed so the cookies checked are those set by the login
                    // reply itself.
                    webrequest.CookieContainer = new CookieContainer();
                    webrequest.ContentType = @"application/x-www-form-urlencoded";
                    webrequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2)";
                    webrequest.AllowAutoRedirect = false;

                    string username;
                    // Domain and user name are joined with a backslash when a domain is set;
                    // otherwise the bare user name is sent.
                    if (!String.IsNullOrEmpty(connection.Credential.Domain))
                    {
                        username = String.Format(@"{0}\{1}", connection.Credential.Domain, connection.Credential.UserName);
                    }
                    else
                    {
                        username = connection.Credential.UserName;
                    }
                    _Trace.Verbose("Username is {0}", username);

                    // Every form value is URL-encoded; destination carries the requested address.
                    byte[] data = Encoding.UTF8.GetBytes(
                        String.Format(
                            @"destination={0}&flags=0&username={1}&password={2}&SubmitCreds=Log+On&forcedownlevel=0&trusted=0",
                            HttpUtility.UrlEncode(info.Address.ToString()),
                            HttpUtility.UrlEncode(username),
                            HttpUtility.UrlEncode(connection.Credential.Password)));
                    webrequest.ContentLength = data.Length;

                    Stream stream = null;
                    IAsyncResult ar;
                    try
                    {
                        // Begin call, wait and end call sit in separate blocks because C# forbids
                        // yield return inside a try block that has a catch clause; the outer
                        // try/finally, which is allowed, disposes the stream.
                        ar = webrequest.BeginGetRequestStream(null, null);
                        yield return OperationAction.WaitForAsyncResultCompletion(ar);

                        try
                        {
                            stream = webrequest.EndGetRequestStream(ar);
                        }
                        catch (WebException ex)
                        {
                            // A 502, 404 or 401 reply marks this location as unusable and moves to
                            // the next one; anything else is rethrown after enrichment.
                            EnrichException(connection, location, ex);
                            if (ProcessFbaExecption(ex) == false)
                            {
                                throw;
                            }
                            else
                            {
                                // The FBA url is not valid, try the next one
                                continue;
                            }
                        }

                        ar = stream.BeginWrite(data, 0, data.Length, null, null);
                        yield return OperationAction.WaitForAsyncResultCompletion(ar);

                        stream.EndWrite(ar);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }

                    HttpWebResponse response = null;
                    try
                    {
                        // Only starting the response call is guarded here; the wait follows
                        // outside the try for the same yield restriction.
                        ar = webrequest.BeginGetResponse(null, null);
                    }
                    catch (WebException ex)
                    {
                        EnrichException(connection, location, ex);
                        throw;
                    }
                    yield return OperationAction.WaitForAsyncResultCompletion(ar);

                    try
                    {
                        try
                        {
                            response = (HttpWebResponse)webrequest.EndGetResponse(ar);
                        }
                        catch (WebException ex)
                        {
                            // The check runs before enrichment here, so a skipped location leaves
                            // the exception's Data untouched.
                            if (ProcessFbaExecption(ex) == true)
                            {
                                // The FBA url is not valid, try the next one
                                continue;
                            }
                            else
                            {
                                EnrichException(connection, location, ex);
                                throw;
                            }
                        }

                        using (Stream responseStream = response.GetResponseStream())
                        {
                            StreamReader streamReader = new StreamReader(responseStream);
                            string result = streamReader.ReadToEnd();
                        }

                        // Fewer than two cookies in the login reply counts as a failed login,
                        // whatever the status code.
                        if (response.Cookies.Count < 2)
                        {
                            _Trace.Warning("Authentication failed.");
                            throw new UnauthorizedAccessException(Resources.FormBasedAuthenticationFailed);
                        }

                        _Trace.Verbose("Authentication seems to be successful.");
                        // Hands back the cookies; yield break ends the iterator, so the finally
                        // closes the response and no further location is tried.
                        yield return OperationAction.Return(response.Cookies);
                        yield break;
                    }
                    finally
                    {
                        if (response != null)
                        {
                            response.Close();
                        }
                    }
                } while (locationQueue.Count > 0);
            }
        }

        /// <summary>
        /// Adds user name, URL, status and, when a reply exists, its details and full body to
        /// ex.Data. Data.Add throws on a duplicate key, so this must run at most once per
        /// exception; reading the body also consumes the reply stream.
        /// </summary>
        private static void EnrichException(Connection connection, Uri url, WebException ex)
        {
            ex.Data.Add("Requesting user", connection.Credential.UserName);
            ex.Data.Add("Url", url.ToString());
            ex.Data.Add("Web request status", ex.Status);
            if (ex.Response != null)
            {
                HttpWebResponse response = (HttpWebResponse)ex.Response;
                ex.Data.Add("Response.Method", response.Method);
                ex.Data.Add("Response.ResponseUri", response.ResponseUri);
                ex.Data.Add("Response.Server", response.Server);
                ex.Data.Add("Response.StatusCode", response.StatusCode);
                ex.Data.Add("Response.StatusDescription", response.StatusDescription);

                using (Stream stream = response.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(stream);
                    String data = reader.ReadToEnd();
                    ex.Data.Add("Response data", data);
                }
            }
            else
            {
                ex.Data.Add("Response", "Response was null");
            }
        }

        /// <summary>
        /// True means only that this login location is unusable (502, 404 or 401); false for no
        /// reply or any other status.
        /// </summary>
        private static bool ProcessFbaExecption(WebException ex)
        {
            if (ex.Response == null)
            {
                return false;
            }
            HttpWebResponse response = (HttpWebResponse)ex.Response;

            // There are some situations where this happens (e.g. for 2003 hosted and sharepoint, wehn the paths are careated, but not yet active):
            //                       The remote server returned an error: (502) Bad Gateway.
            if (response.StatusCode == HttpStatusCode.BadGateway
                || response.StatusCode == HttpStatusCode.NotFound
                || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a <see cref="HttpWebRequest"/> object with the most commonly used settings.
        /// </summary>
        /// <param name="connection">The <see cref="Connection"/> this object will be sent on.</param>
        internal static HttpWebRequest GetRequestObject(RequestSettings info, Connection connection)
        {
            // Uses the primary address, and HTTPS unless the connection's security is None.
            return GetRequestObject(info, -1, connection.ConnectionSecurity != ConnectionSecurity.None, connection);
        }

        internal static HttpWebRequest GetRequestObject(RequestSettings info, int replicaIndex, bool secureConnection, Connection connection)
        {
            // replicaIndex -1 selects info.Address; 0 and above select entries of
            // AlternateAddresses.
            Uri url = (replicaIndex == -1) ? info.Address : info.AlternateAddresses[replicaIndex];

            UriBuilder builder = new UriBuilder(secureConnection ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, url.Host);
            builder.Path = url.LocalPath;
            builder.Query = url.Query;

            if (!url.IsDefaultPort)
            {
                builder.Port = url.Port;
            }

            _Trace.Verbose("Creating request object for {0} on {1}", info.Method, builder.Uri.ToString());
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(builder.Uri);
            webrequest.CookieContainer = new CookieContainer();

            // Cached login cookies for the host replace credentials entirely; no entry or a null
            // entry falls back to the configured credentials.
            if (connection.FormBasedAuthenticationCache.ContainsKey(builder.Host) && connection.FormBasedAuthenticationCache[builder.Host] != null)
            {
                _Trace.Verbose("Using cached cookies for form based authentication");
                webrequest.CookieContainer.Add(connection.FormBasedAuthenticationCache[builder.Host]);
            }
            else
            {
                // Storing the credential in a CredentialCache under one scheme limits it to that
                // scheme for this URI; Automatic passes the bare credential so the framework
                // chooses the scheme.
                CredentialCache credentialCache = new CredentialCache();

                _Trace.Verbose("Using the specified credentials for authentication");
                switch (connection.AuthenticationType)
                {
                    case AuthenticationType.None:
                        break;
                    case AuthenticationType.Automatic:
                        webrequest.Credentials = connection.Credential;
                        break;
                    case AuthenticationType.Basic:
                        credentialCache.Add(builder.Uri, @"Basic", connection.Credential);
                        webrequest.Credentials = credentialCache;
                        break;
                    case AuthenticationType.Ntlm:
                        credentialCache.Add(builder.Uri, @"NTLM", connection.Credential);
                        webrequest.Credentials = credentialCache;
                        break;
                    case AuthenticationType.Negotiate:
                        credentialCache.Add(builder.Uri, @"NEGOTIATE", connection.Credential);
                        webrequest.Credentials = credentialCache;
                        break;
                    default:
                        throw new NotSupportedException(String.Format(@"The authentication type {0} is not supported", connection.AuthenticationType));
                }
            }

            webrequest.Method = info.Method;
            return webrequest;
        }

        private static IEnumerable<OperationAction> DoRequestAsync(RequestSettings info, Connection connection)
        {
            // -1 means the primary address; each failing status with alternates left advances it
            // by one.
            int replicaIndex = -1;

            // The loop continues while retries <= MaxRetries after the increment at the start of
            // each pass, so at most four passes are made, with HTTP fallbacks, address switches
            // and logins all using them up.
            const int MaxRetries = 3;

            using (TraceOperation operation = _Trace.StartOperation(@"Executing {0} on {1}", info.Method, info.Address))
            {
                // Was there a previous connection to this host that preferred a secure one? If so, use its setting again.
                bool secureConnection;
                // Under PreferSecure a host seen before keeps the scheme recorded then; otherwise
                // HTTPS is used unless security is None.
                if (connection.ConnectionSecurity == ConnectionSecurity.PreferSecure && _HostSecurityCache.ContainsKey(info.Address.Host))
                {
                    secureConnection = _HostSecurityCache[info.Address.Host];
                    if (secureConnection)
                    {
                        _Trace.Verbose(@"Connection to the host {0} was encrypted in the past. Using this setting again.", info.Address.Host);
                    }
                    else
                    {
                        _Trace.Verbose(@"Connection to the host {0} was NOT encrypted in the past. Using this setting again.", info.Address.Host);
                    }
                }
                else
                {
                    secureConnection = connection.ConnectionSecurity != ConnectionSecurity.None;
                    if (secureConnection)
                    {
                        _Trace.Verbose(@"Connection to the host {0} will be encrypted.", info.Address.Host);
                    }
                    else
                    {
                        _Trace.Verbose(@"Connection to the host {0} will NOT be encrypted", info.Address.Host);
                    }
                }

                int retries = 0;
                // fbaAuthenticationFailed records that some pass got a 440 reply, for the message
                // after the loop; fbaTicketRenewed is reset each pass and marks a login done in
                // the current pass.
                bool fbaAuthenticationFailed = false;
                bool fbaTicketRenewed = false;
                bool finished;
                Uri usedAddress;
                do
                {
                    _Trace.Verbose("Executing request");

                    int currentRetry = retries++;
                    HttpWebRequest webrequest = null;
                    fbaTicketRenewed = false;
                    // Login cookies are keyed by the host actually contacted, which differs from
                    // info.Address.Host once an alternate address is in use.
                    string host = replicaIndex == -1 ? info.Address.Host : info.AlternateAddresses[replicaIndex].Host;
                    try
                    {
                        // Every path that wants another pass sets finished to false before
                        // continue; continue in this do-while runs the finally block and then
                        // tests the loop condition.
                        finished = true;

                        // A key present means the host uses form-based login; a null value means
                        // its cookies are missing or expired and a login must come before the
                        // request is built.
                        if (connection.FormBasedAuthenticationCache.ContainsKey(host))
                    {
                            // If FBA is active, check if we have an outdated cookie cache and renew that first.
                            if (connection.FormBasedAuthenticationCache[host] == null)
                            {
                                _Trace.Verbose(@"Form based authentication is enabled for the host {0}, but no cookies could be found. Loggin in to OWA.", host);
                                AsyncOperation<CookieCollection> ao = DoFormBasedAuthentication(info, connection);
                                // Waits for the nested login, then stores its cookies so
                                // GetRequestObject sends them instead of credentials.
                                yield return OperationAction.ExecuteAsync(ao);
                                connection.FormBasedAuthenticationCache[host] = ao.Result;
                                _Trace.Verbose(@"Login was successful.");
                                fbaTicketRenewed = true;
                            }
                        }

                        webrequest = GetRequestObject(info, replicaIndex, secureConnection, connection);
                        usedAddress = webrequest.Address;

                        // We do automatic decompression of the server response using gzip and deflate encodings.
                        webrequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                        // Add Translate header if set
                        if (info.TranslateHeader.HasValue)
                        {
                            _Trace.Verbose(@"Adding Translate Header. Value: {0}", info.TranslateHeader.Value);
                            webrequest.Headers.Add(@"Translate", info.TranslateHeader.Value == true ? @"T" : @"F");
                        }

                        // Add Content Type if set.
                        if (!String.IsNullOrEmpty(info.ContentType))
                        {
                            _Trace.Verbose(@"Setting content type to {0}", info.ContentType);
                            webrequest.ContentType = info.ContentType;
                        }

                        if (info.Depth != null)
                        {
                            _Trace.Verbose(@"Adding Depth header with value {0}", info.Depth);
                            webrequest.Headers.Add(@"Depth", info.Depth);
                        }

                        // Add user specified headers
                        if (info.Headers.Count > 0)
                        {
                            foreach (string key in info.Headers)
                            {
                                // Header names or values the framework rejects with
                                // ArgumentException are rethrown as
                                // UnableToAddHeaderToRequestException naming the header.
                                try
                                {
                                    _Trace.Verbose(@"Adding custom header named {0}. Value: {1}", key, info.Headers[key]);
                                    webrequest.Headers.Add(key, info.Headers[key]);
                                }
                                catch (ArgumentException ex)
                                {
                                    throw new UnableToAddHeaderToRequestException(key, String.Format(@"Could not add header {0} to the request. Error: {1}", key, ex.Message), ex);
                                }
                            }
                        }

                        // Add ranges.
                        foreach (WebDav.Range range in info.Ranges)
                        {
                            _Trace.Verbose(@"Adding range header. Value: {0}-{1}", range.From, range.To);
                            // Each range becomes a Range header in rows units rather than bytes.
                            webrequest.AddRange(@"rows", range.From, range.To);
                        }

                        // Add request
                        if (info.Request != null)
                        {
                            // A body without an explicit content type is sent as text/xml.
                            if (String.IsNullOrEmpty(webrequest.ContentType))
                            {
                                _Trace.Verbose(@"Setting content type to {0}", @"text/xml");
                                webrequest.ContentType = @"text/xml";
                            }

                            long contentLength = info.Request.Length;
                            _Trace.Verbose(@"Content-Length: {0}", contentLength);
                            webrequest.ContentLength = contentLength;

                            _Trace.Verbose(@"Getting request stream");
                            IAsyncResult ar = webrequest.BeginGetRequestStream(null, null);
                            yield return OperationAction.WaitForAsyncResultCompletion(ar);

                            // The body is rewound on every pass so a retry sends it from the
                            // start; info.Request must therefore be seekable and have a known
                            // Length.
                            info.Request.Seek(0, SeekOrigin.Begin);

                            Stream stream;
                            try
                            {
                                stream = webrequest.EndGetRequestStream(ar);
                                _Trace.Verbose(@"Get request stream completed.");
                            }
                            catch (WebException ex)
                            {
                                _Trace.Error(@"The request stream could not be retrieved. Exception: {0}", ex.Message);
                                // Only ConnectFailure or SendFailure can lead to a retry, and not
                                // when HTTPS is required or plain HTTP was the only choice; then a
                                // pass already on HTTP fails, while one on HTTPS makes the next
                                // pass try plain HTTP.
                                if (((ex.Status != WebExceptionStatus.ConnectFailure && ex.Status != WebExceptionStatus.SendFailure)
                                        || connection.ConnectionSecurity == ConnectionSecurity.RequireSecure
                                        || ((connection.ConnectionSecurity == ConnectionSecurity.None) && secureConnection == false)))
                                {
                                    _Trace.Error(@"The exception could not be handled. Rethrowing it.");
                                    EnrichException(connection, usedAddress, ex);
                                    throw;
                                }
                                else
                                {
                                    if (secureConnection == false)
                                    {
                                        _Trace.Error(@"Already on a non-secure connection. Aborting request.");
                                        EnrichException(connection, usedAddress, ex);
                                        throw;
                                    }
                                    else
                                    {
                                        // We failed to connect? Perhaps the server is runnig on an unsecured connection only.
                                        _Trace.Error(@"Failed to connect to the server. Trying again on an unsecured connection.", ex.Message);
                                        // The switch to HTTP holds for the rest of this request
                                        // and uses up one pass.
                                        secureConnection = false;

                                        finished = false;
                                        continue;
                                    }
                                }
                            }
                            using (stream)
                            {
                                _Trace.Verbose(@"Sending request to the server");
                                // Copies exactly Length bytes of the body and waits for the copy;
                                // the using block closes the request stream before the response is
                                // requested.
                                yield return OperationAction.ExecuteAsync(AsyncOperations.Copy(info.Request, stream, info.Request.Length, null));
                                stream.Flush();
                                _Trace.Verbose(@"Request sent.");
                            }
                        }

                        // Get response
                        IAsyncResult ar2;
                        try
                        {
                            _Trace.Verbose(@"Getting response");
                            ar2 = webrequest.BeginGetResponse(null, null);
                        }
                        catch (WebException ex)
                        {
                            _Trace.Error(@"Failed to get response. Exception: {0}", ex.Message);

                            // Same fallback rule as for the request stream, except that only
                            // ConnectFailure qualifies here.
                            if (ex.Status != WebExceptionStatus.ConnectFailure
                                || connection.ConnectionSecurity == ConnectionSecurity.RequireSecure
                                || (connection.ConnectionSecurity == ConnectionSecurity.None) && secureConnection == false)
                            {
                                _Trace.Error(@"Cannot handle exception at this point. Rethrowing it.");
                                EnrichException(connection, usedAddress, ex);
                                throw;
                            }
                            else
                            {
                                if (secureConnection == false)
                                {
                                    _Trace.Error(@"Already on an unsecured connection. Aborting.");
                                    EnrichException(connection, usedAddress, ex);
                                    throw;
                                }

                                // We failed to connect? Perhaps the server is runnig on an unsecured connection only.
                                secureConnection = false;

                                finished = false;
                                continue;
                            }
                        }

                        // Connection via HTTP was successful. Cache this value.
                        if (connection.ConnectionSecurity == ConnectionSecurity.PreferSecure)
                        {
                            // Recorded as soon as BeginGetResponse has started without throwing,
                            // before any reply arrives, and always under the primary host name
                            // even when an alternate address is in use.
                            _HostSecurityCache[info.Address.Host] = secureConnection;
                        }

                        yield return OperationAction.WaitForAsyncResultCompletion(ar2);

                        HttpWebResponse response;
                        try
                        {
                            response = (HttpWebResponse)webrequest.EndGetResponse(ar2);
                            _Trace.Verbose(@"Got a response from the server.");
                        }
                        catch (WebException ex)
                        {
                            _Trace.Error(@"Failed to get a response from the server. Error: {0}", ex.Message);

                            // Without a reply, such as on a timeout or a failed name lookup, there
                            // is no status to act on, so the error is rethrown.
                            if (ex.Response == null)
                            {
                                EnrichException(connection, usedAddress, ex);
                                throw;
                            }

                            // 404, 401 and other statuses move to the next alternate when one
                            // remains, e.g. with two alternates the indexes -1, 0 and 1 are tried
                            // in turn and the last failure is thrown; 400 always throws.
                            switch (((HttpWebResponse)ex.Response).StatusCode)
                            {
                                case HttpStatusCode.NotFound:
                                    // If there are more replicas, try those first
                                    if (replicaIndex + 1 < info.AlternateAddresses.Count)
                                    {
                                        _Trace.Warning(@"The url was invalid (Server returned 404-NotFound). Trying next address.");
                                        replicaIndex++;
                                    }
                                    else
                                    {
                                        _Trace.Warning(@"The url was invalid (Server returned 404-NotFound). Aborting.");
                                        throw new RessourceNotFoundException(String.Format(Resources.ResourceNotFoundException, info.Address), webrequest.Address, ex);
                                    }
                                    break;
                                case HttpStatusCode.Unauthorized:
                                    // If there are more replicas, try those first
                                    if (replicaIndex + 1 < info.AlternateAddresses.Count)
                                    {
                                        _Trace.Warning(@"Authorization failed on this address. Trying next address.");
                                        replicaIndex++;
                                    }
                                    else
                                    {
                                        _Trace.Warning(@"Authorization failed on this address. Aborting.");
                                        throw new UnauthorizedAccessException(String.Format(Resources.UnauthorizedAccessExceptionAccessWasDeniedToResource, webrequest.Address), ex);
                                    }
                                    break;
                                case HttpStatusCode.BadRequest:
                                    _Trace.Error(@"The request was invalid (Bad Request).");
                                    throw new InvalidRequestException(String.Format(Resources.InvalidRequestExceptionRequestInvalidForAddressAndMethod, webrequest.Address, info.Method));
                                // 440 is not a member of HttpStatusCode, hence the cast; the code
                                // treats it as expired login cookies.
                                case (HttpStatusCode)440:
                                    // Form based authentication is enabled, perhaps an outdated form based cache.
                                    _Trace.Verbose(@"Authorization failed and Formbased authentication is enabled on the server.");
                                    // A 440 after a login in this same pass fails the request
                                    // instead of looping; otherwise clearing the cookies makes the
                                    // next pass log in again.
                                    if (fbaTicketRenewed)
                                    {
                                    _Trace.Warning(@"The OWA ticket has been renewed, but the requst still failed with an authentication error. Aborting.");
                                    throw new UnauthorizedAccessException(String.Format(@"The FormBasedAuthentication for url {0} failed with an unknown reason", usedAddress));
                                }
                                else
                                {
                                    _Trace.Verbose(@"FBA ticket will be renewed next time a request is made.");
                                    connection.FormBasedAuthenticationCache[host] = null;
                                    finished = false;
                                    fbaAuthenticationFailed = true;
                                    break;
                                }

                                default:
                                    if (replicaIndex + 1 < info.AlternateAddresses.Count)
                                {
                                        _Trace.Warning(@"The request on this address failed. Trying next one.");
                                    replicaIndex++;
                                }
                                else
                                {
                                        _Trace.Error(@"Request failed. Aborting request.");
                                        EnrichException(connection, usedAddress, ex);
                                        throw;
                                    }
                                    break;
                            }

                            // Release the web request since we no longer need it. If another loop is required we build a new request.
                            ex.Response.Close();
                            webrequest = null;
                            finished = false;
                            continue;
                        }

                        // Release the webrequest object since we no longer need it
                        webrequest = null;

                        using (response)
                        {
                            _Trace.Verbose(@"Parsing response");
                            XPathDocument doc = null;

                            // Update the FBA ticket cache with returned cookies if available
                            if (connection.FormBasedAuthenticationCache.ContainsKey(host) && response.Cookies != null && response.Cookies.Count >= 2)
                            {
                                _Trace.Verbose(@"Updating FBA ticket cache.");
                                connection.FormBasedAuthenticationCache[host] = response.Cookies;
                            }

                            // A length of -1 (unknown) still reads the body, with an initial
                            // capacity of 0; only an explicit 0 skips reading.
                            if (response.ContentLength != 0)
                            {
                                // A caller-supplied OutputStream receives the body and is rewound
                                // but never parsed; otherwise the body goes into a memory stream
                                // that is parsed only when the content type is exactly text/xml.
                                Stream stream = info.OutputStream ?? new MemoryStream((int)Math.Max(response.ContentLength, 0));
                                using (Stream responseStream = response.GetResponseStream())
                                {
                                    yield return OperationAction.ExecuteAsync(AsyncOperations.Copy(responseStream, stream, null));
                                    responseStream.Flush();
                                }

                                // Rewinding requires that a caller-supplied OutputStream be
                                // seekable.
                                stream.Seek(0, SeekOrigin.Begin);
                                if (info.OutputStream == null && response.ContentType == @"text/xml")
                                {
                                    doc = ParseResponse(stream);
                                }
                                _Trace.Verbose(@"Parse complete");
                            }

                            // Hands back the response; doc is null when the body was empty, went
                            // to OutputStream or was not text/xml.
                            yield return OperationAction.Return(new Response(doc, response.Headers, usedAddress));
                            doc = null;
                        }
                    }
                    finally
                    {
                        // Abort the request. We no longer need it.
                    
                        if (webrequest != null)
                        {
                            _Trace.Verbose(@"Aborting request");
                            webrequest.Abort();
                        }
                    }

                    webrequest = null;

                    // Should we retry?
                } while (finished == false && retries <= MaxRetries);

                // Leaving the loop with finished still false means every pass was used up; the
                // message depends on whether a 440 reply was seen.
                if (finished == false)
                {
                    if (fbaAuthenticationFailed)
                    {
                        _Trace.Warning(@"Formbased authentication failed. Aborting.");
                        throw new InvalidRequestException(String.Format(@"The FormBasedAuthentication for url {0} failed with an unknown reason", usedAddress));
                    }
                    else
                    {
                        _Trace.Warning(@"The request failed for an unknown reason. Aborting.");
                        throw new InvalidRequestException(String.Format(@"The webrequest for address {0} failed with an unknown reason.", usedAddress));
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites each line so prefixed tag local names become valid XML names through
        /// XmlConvert.EncodeLocalName, e.g. a local name 1st becomes _x0031_st, then loads the
        /// result; disposing the reader also closes stream, which is always the internal memory
        /// stream here.
        /// </summary>
        private static XPathDocument ParseResponse(Stream stream)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            using (StreamReader reader = new StreamReader(stream))
            {
                string currentLine = reader.ReadLine();

                while (currentLine != null)
                {
                    xmlBuilder.AppendLine(_TagNameRegexFinder.Replace(currentLine, delegate(Match match)
                    {
                        return XmlConvert.EncodeLocalName(match.Value);
                    }));
                    currentLine = reader.ReadLine();
                }

                XmlReaderSettings settings = new XmlReaderSettings();

                // Lets characters outside the XML character range through without the reader
                // throwing.
                settings.CheckCharacters = false; 

                return new XPathDocument(XmlReader.Create(new StringReader(xmlBuilder.ToString()), settings));
            }
        }
    }
}
