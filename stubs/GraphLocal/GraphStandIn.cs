// Stand-in for Microsoft Graph, the Azure AD sign-in and the Teams presence service (cloud services, not reachable
// here). An HttpListener on http://127.0.0.1:<port>/ answers the calls the M365 parts make, from the data it is given
// (a JSON object, see README of the project / Program.cs):
//   { "user": {...Graph user...}, "mailboxSettings": {...}, "events": [ ...Graph events as Graph returns them:
//     single instances, series masters (with their singleValueExtendedProperties), occurrences, exceptions... ],
//     "categories": [ {"id","displayName","color"} ], "teamsPresence": {"availability","activity"} }
// Graph (under /v1.0/me/ or /v1.0/users/{id}/): user, mailboxSettings, calendarView (events that overlap the asked
// window; series masters are not listed, as Graph does), calendarView/delta (first call: the window; later calls
// with the delta token: what SetEvents changed since, deleted events as "@removed"), calendar/events/{id},
// outlook/masterCategories (GET, POST, DELETE), subscriptions (GET: none; POST: the new one, with an id). Sign-in: user realm, instance discovery and the v2.0 token endpoint
// hand out tokens for any user/password (unsigned JWTs; nothing is verified). Teams: getpresence answers the given
// presence; forceavailability and the endpoint presence reports are recorded in Reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GraphLocal
{
    public class GraphStandIn : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();
        private readonly Thread m_thread;
        private List<JObject> m_events = new List<JObject>();
        private readonly List<KeyValuePair<int, string>> m_changes = new List<KeyValuePair<int, string>>();   // (version, event id)
        private readonly Dictionary<string, JObject> m_removed = new Dictionary<string, JObject>();
        private int m_version;

        public GraphStandIn(int a_port, JObject a_data)
        {
            Data = a_data ?? new JObject();
            BaseUrl = $"http://127.0.0.1:{a_port}/";
            m_events = (Data["events"] as JArray ?? new JArray()).Cast<JObject>().ToList();
            m_listener.Prefixes.Add(BaseUrl);
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true, Name = "GraphLocal" };
            m_thread.Start();
        }

        public string BaseUrl { get; }
        public JObject Data { get; }

        /// <summary>Where the requests are written as they come (the program writes them to its console).</summary>
        public TextWriter Trace { get; set; }

        /// <summary>Requests answered, as "METHOD path?query".</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>Teams presence sent by the client: "forceavailability {...}", "reportmyactivity {...}", ...</summary>
        public List<string> Reports { get; } = new List<string>();

        /// <summary>Replaces the calendar; the differences become the next delta answer.</summary>
        public void SetEvents(IEnumerable<JObject> a_events)
        {
            lock (m_lock)
            {
                var next = a_events.ToList();
                // The version counter is also the delta token handed out in Delta. Graph's delta
                // tokens are opaque strings, but here a token that is not a number makes int.Parse
                // throw, and Answer turns that into a 500.
                m_version++;
                foreach (var e in next.Where(n => !JToken.DeepEquals(n, m_events.FirstOrDefault(o => Id(o) == Id(n)))))
                    m_changes.Add(new KeyValuePair<int, string>(m_version, Id(e)));
                foreach (var e in m_events.Where(o => next.All(n => Id(n) != Id(o))))
                {
                    m_removed[Id(e)] = e;
                    m_changes.Add(new KeyValuePair<int, string>(m_version, Id(e)));
                }
                m_events = next;
            }
        }

        public void Dispose()
        {
            try { m_listener.Stop(); m_listener.Close(); } catch (Exception) { }
        }

        private static string Id(JObject a_event) => (string)a_event?["id"];

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext a_context)
        {
            var request = a_context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = request.Url.AbsolutePath.Trim('/');
            lock (m_lock) Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
            Trace?.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            int status = 200;
            JToken answer;
            try
            {
                answer = Route(request.HttpMethod, path, request.QueryString, body, ref status);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Error("generalException", ex.Message);
            }
            byte[] bytes = answer == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            a_context.Response.StatusCode = answer == null && status == 200 ? 204 : status;
            a_context.Response.ContentType = "application/json";
            a_context.Response.ContentLength64 = bytes.Length;
            a_context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            a_context.Response.Close();
        }

        private static JObject Error(string a_code, string a_message) =>
            new JObject { ["error"] = new JObject { ["code"] = a_code, ["message"] = a_message } };

        private JToken Route(string a_method, string a_path, System.Collections.Specialized.NameValueCollection a_query, string a_body, ref int a_status)
        {
            string[] parts = a_path.Split('/');
            // --- sign-in ---
            if (a_path.EndsWith("oauth2/v2.0/token"))
                return Token(parts[0], a_body);
            if (a_path.StartsWith("common/userrealm/", StringComparison.OrdinalIgnoreCase))
                return new JObject { ["ver"] = "1.0", ["account_type"] = "Managed", ["domain_name"] = parts.Last().Split('@').Last(),
                                     ["cloud_instance_name"] = "microsoftonline.com", ["cloud_audience_urn"] = "urn:federation:MicrosoftOnline" };
            if (a_path.EndsWith("discovery/instance"))
                return new JObject { ["tenant_discovery_endpoint"] = BaseUrl + "common/v2.0/.well-known/openid-configuration", ["api-version"] = "1.1",
                                     ["metadata"] = new JArray(new JObject { ["preferred_network"] = "login.microsoftonline.com", ["preferred_cache"] = "login.microsoftonline.com",
                                                                              ["aliases"] = new JArray("login.microsoftonline.com") }) };
            // --- Teams presence ---
            if (a_path.StartsWith("v1/presence/getpresence"))
            {
                var presence = Data["teamsPresence"] ?? new JObject { ["availability"] = "Available", ["activity"] = "Available" };
                return new JArray(JArray.Parse(a_body).Select(entry => new JObject { ["mri"] = entry["mri"], ["presence"] = presence.DeepClone() }));
            }
            if (a_path.StartsWith("v1/me/"))
            {
                lock (m_lock) Reports.Add(parts[2] + " " + a_method + " " + a_body);
                return null;
            }
            // --- Graph ---
            if (parts[0] != "v1.0" && parts[0] != "beta")
            {
                a_status = 404;
                return Error("BadRequest", "Unsupported path " + a_path);
            }
            if (parts.Length == 2 && parts[1] == "subscriptions")
            {
                // The new subscription is not kept, and it is not validated against its
                // notificationUrl as Graph does before creating one. No notification is ever sent.
                if (a_method != "POST")
                    return Page(new JObject[0], null);
                var added = JObject.Parse(a_body);
                added["id"] = Guid.NewGuid().ToString();
                a_status = 201;
                return added;
            }
            // Under users/{id}/ the id is skipped and never checked, so every id gets the same
            // user, mailbox and calendar data. Graph answers for that user or gives 404.
            int rest = parts[1] == "me" ? 2 : (parts[1] == "users" ? 3 : -1);
            if (rest < 0)
            {
                a_status = 404;
                return Error("BadRequest", "Unsupported path " + a_path);
            }
            string resource = string.Join("/", parts.Skip(rest)).Replace("microsoft.graph.", "");   // functions are called by their namespaced name
            if (resource == "")
                return Data["user"];
            if (resource == "mailboxSettings")
                return Data["mailboxSettings"] ?? new JObject { ["timeZone"] = "UTC" };
            // Graph rejects a calendarView that lacks startDateTime or endDateTime. Here a missing
            // bound is open-ended, and options such as $select, $top or $filter are ignored.
            if (resource == "calendarView")
                return Page(InWindow(a_query), null);
            if (resource == "calendarView/delta")
                return Delta(a_path, a_query);
            if (resource.StartsWith("calendar/events/") || resource.StartsWith("events/"))
            {
                JObject found;
                lock (m_lock) found = m_events.FirstOrDefault(e => Id(e) == parts.Last());
                if (found == null) a_status = 404;
                return found ?? Error("ErrorItemNotFound", "The specified object was not found in the store.");
            }
            if (resource.StartsWith("outlook/masterCategories"))
                return Categories(a_method, parts.Last(), a_body);
            a_status = 404;
            return Error("BadRequest", "Unsupported resource " + resource);
        }

        private static JObject Page(IEnumerable<JObject> a_items, string a_deltaLink)
        {
            var page = new JObject { ["value"] = new JArray(a_items) };
            if (a_deltaLink != null) page["@odata.deltaLink"] = a_deltaLink;
            return page;
        }

        private List<JObject> InWindow(System.Collections.Specialized.NameValueCollection a_query)
        {
            DateTime from = ParseTime(a_query["startDateTime"]) ?? DateTime.MinValue;
            DateTime to = ParseTime(a_query["endDateTime"]) ?? DateTime.MaxValue;
            lock (m_lock)
                return m_events.Where(e => (string)e["type"] != "seriesMaster"
                                           && ParseTime((string)e["start"]?["dateTime"]) < to
                                           && ParseTime((string)e["end"]?["dateTime"]) > from).ToList();
        }

        private static DateTime? ParseTime(string a_value)
        {
            DateTime value;
            return DateTime.TryParse(a_value, System.Globalization.CultureInfo.InvariantCulture,
                       System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out value)
                ? value : (DateTime?)null;
        }

        private JObject Delta(string a_path, System.Collections.Specialized.NameValueCollection a_query)
        {
            lock (m_lock)
            {
                string window = $"startDateTime={Uri.EscapeDataString(a_query["startDateTime"] ?? "")}&endDateTime={Uri.EscapeDataString(a_query["endDateTime"] ?? "")}";
                string link = BaseUrl + a_path + "?" + window + "&$deltatoken=" + m_version;
                string token = a_query["$deltatoken"];
                if (token == null)
                    return Page(InWindow(a_query), link);
                int since = int.Parse(token);
                var ids = m_changes.Where(c => c.Key > since).Select(c => c.Value).Distinct().ToList();
                var window2 = InWindow(a_query);
                // The whole round comes back in one page, never with an @odata.nextLink as Graph
                // may send. A changed id that is still present but outside the window is dropped.
                var items = ids.Select(id => window2.FirstOrDefault(e => Id(e) == id)
                                             ?? (m_events.Any(e => Id(e) == id) ? null
                                                 : new JObject { ["id"] = id, ["@removed"] = new JObject { ["reason"] = "deleted" } }))
                               .Where(e => e != null);
                return Page(items, link);
            }
        }

        private JToken Categories(string a_method, string a_id, string a_body)
        {
            lock (m_lock)
            {
                var list = Data["categories"] as JArray ?? (JArray)(Data["categories"] = new JArray());
                // Graph answers a created category with 201, while this stub gives 200. A DELETE
                // of an unknown id still gets 204 here, where Graph gives 404.
                if (a_method == "POST")
                {
                    var added = JObject.Parse(a_body);
                    added["id"] = Guid.NewGuid().ToString();
                    list.Add(added);
                    return added;
                }
                if (a_method == "DELETE")
                {
                    list.FirstOrDefault(c => (string)c["id"] == a_id)?.Remove();
                    return null;
                }
                return Page(list.Cast<JObject>(), null);
            }
        }

        /// <summary>
        /// v2.0 token endpoint: a token for the user of the password grant (or the app of the client-credentials grant),
        /// with the id token and client info MSAL keeps in its cache.
        /// </summary>
        private JObject Token(string a_tenant, string a_body)
        {
            // grant_type is never read, so a refresh or any other grant gets a fresh token like
            // the password grant. access_token is the id token itself, not a separate resource
            // token as Azure AD issues.
            var form = System.Web.HttpUtility.ParseQueryString(a_body);
            string user = form["username"] ?? (string)Data["user"]?["userPrincipalName"] ?? "user@standin.local";
            string oid = (string)Data["user"]?["id"] ?? Guid.NewGuid().ToString();
            string tid = Guid.TryParse(a_tenant, out _) ? a_tenant : "00000000-0000-0000-0000-0000000000aa";
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JObject { ["aud"] = form["client_id"], ["iss"] = BaseUrl + tid + "/v2.0", ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600,
                                       ["name"] = user, ["oid"] = oid, ["preferred_username"] = user, ["sub"] = oid, ["tid"] = tid, ["ver"] = "2.0" };
            string idToken = B64(new JObject { ["typ"] = "JWT", ["alg"] = "none" }) + "." + B64(claims) + ".";
            return new JObject
            {
                ["token_type"] = "Bearer", ["scope"] = form["scope"], ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
                ["access_token"] = idToken, ["refresh_token"] = Guid.NewGuid().ToString("N"), ["id_token"] = idToken,
                ["client_info"] = B64(new JObject { ["uid"] = oid, ["utid"] = tid })
            };
        }

        private static string B64(JObject a_json) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(a_json.ToString(Formatting.None))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
