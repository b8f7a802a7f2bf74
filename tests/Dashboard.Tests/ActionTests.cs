/*
 * Tests the dashboard actions that ActionFactory loads from the plug-in folder. It checks which
 * action ids each app id offers, when an action is valid for a contact, the action strings built
 * from contact fields, and the URLs the executors launch. The browser is a recorder script from
 * AppLink, so each executor test reads the launched URLs back from the recorder's file. The
 * Registry collection runs these tests one after another, because they share the plug-in folder,
 * the current directory and the registry.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Dashboard.Actions;
using CALBEREL.DashboardLibrary;
using Xunit;

namespace Dashboard.Tests
{
    [Collection("Registry")]
    public class ActionTests
    {
        /// <summary>
        /// Builds the string the executor receives. The action creates a context for the contact
        /// under the invariant culture and returns a string only when IsValid holds; otherwise it
        /// returns null, which lets tests assert that an action does not apply.
        /// </summary>
        private static string ActionString(ActionFactory a_factory, string a_appId, string a_actionId, IDashboardContact a_contact)
        {
            IDashboardAction action = a_factory.GetAction(a_appId, a_actionId);
            IDashboardContext context = action.CreateContext(a_contact, CultureInfo.InvariantCulture);
            return action.IsValid(context) ? action.GetActionString(context) : null;
        }

        [Fact]
        public void ActionsAreOfferedForTheContactsOfTheirSource()
        {
            var factory = AppLink.Factory();
            var available = factory.GetAvailableActions();
            // Action ids are sorted before comparing, because the factory's order is not what is
            // tested.
            Assert.Equal(new[] { "NewContact", "OpenContact", "OpenEMail" }, available["MSOUTLOOK"].OrderBy(x => x));
            Assert.Equal(new[] { "NewContact", "OpenContact" }, available["NOTES"].OrderBy(x => x));
            Assert.Equal(new[] { "OpenContact" }, available["SALESFORCE"]);
            Assert.Equal(new[] { "OpenContact" }, available["MSCRM2011"]);

            var salesforce = new Contact { DBAPPLICATION = "SALESFORCE", DBSERVER = "eu1", DBNATIVEID = "003A" };
            var phoneOnly = new Contact { CNOMOBILE = "+49 170 1" };
            // A SALESFORCE contact yields the app id, server and native id joined by underscores.
            // The same contact is not valid for the NOTES or MSOUTLOOK actions.
            Assert.Equal("SALESFORCE_eu1_003A", ActionString(factory, "SALESFORCE", "OpenContact", salesforce));
            Assert.Null(ActionString(factory, "NOTES", "OpenContact", salesforce));
            Assert.Null(ActionString(factory, "MSOUTLOOK", "OpenContact", salesforce));
            // A contact with only a mobile number is not valid for OpenContact or OpenEMail, but
            // it is valid for the NOTES NewContact action.
            Assert.Null(ActionString(factory, "SALESFORCE", "OpenContact", phoneOnly));
            Assert.NotNull(ActionString(factory, "NOTES", "NewContact", phoneOnly));
            Assert.Null(ActionString(factory, "MSOUTLOOK", "OpenEMail", phoneOnly));
            // GetActionExecutor returns null for an action id that an app does not list. BATCH RUN
            // still gets an executor, even though ExistsAction reports that it does not exist.
            Assert.Null(factory.GetActionExecutor("SALESFORCE", "NewContact"));
            Assert.False(factory.ExistsAction("BATCH", "RUN"));
            Assert.NotNull(factory.GetActionExecutor("BATCH", "RUN"));
        }

        [Fact]
        public void SalesforceOpensTheContactUrl()
        {
            // Writes the executor's config file, naming the recorder as browser, before the
            // factory is created.
            string browser = AppLink.ConfigWithBrowser("ActionExecutorSalesforce.xml");
            var factory = AppLink.Factory();
            string actionString = ActionString(factory, "SALESFORCE", "OpenContact", new Contact { DBAPPLICATION = "SALESFORCE", DBSERVER = "eu1.my.salesforce.com", DBNATIVEID = "0031x00000ABC" });
            IDashboardActionExecutor executor = factory.GetActionExecutor("SALESFORCE", "OpenContact");

            executor.Execute(actionString);
            // The URL is https, then the DBSERVER host, then the native id as the path, all taken
            // from the action string built above.
            Assert.Equal(new[] { "https://eu1.my.salesforce.com/0031x00000ABC" }, AppLink.Recorded(browser));
            // The executor throws for an action string with a different app id, or one that lacks
            // its third part.
            Assert.Throws<ArgumentException>(() => executor.Execute("MSOUTLOOK_eu1_0031"));
            Assert.Throws<ArgumentException>(() => executor.Execute("SALESFORCE_eu1"));
        }

        [Fact]
        public void MscrmOpensTheRecordUrlOfItsVersion()
        {
            // The appid option goes into the config XML, and only the 2016 URL below uses it.
            string browser = AppLink.ConfigWithBrowser("ActionExecutorMscrm.xml", "<appid>app-1</appid>");
            var factory = AppLink.Factory();
            IDashboardActionExecutor executor = factory.GetActionExecutor("MSCRM2011", "OpenContact");
            string[] versions = { "2016", "4.0", "2013" };
            // Each pass waits for i+1 recorded lines, so the three launches are recorded in order.
            for (int i = 0; i < versions.Length; i++)
            {
                executor.Execute(ActionString(factory, "MSCRM2011", "OpenContact", new Contact
                {
                    DBAPPLICATION = "MSCRM2011", DBSERVER = "https://crm.test.local/", DBAPPVERSION = versions[i], DBINSTANCE = "crm",
                    DBDATABASE = "Sales_MSCRM", DBENTITYTYPE = "contact", DBNATIVEID = "1234-ab", DBPARENTID = "9"
                }));
                AppLink.Recorded(browser, i + 1);
            }
            // For 2016 the URL is main.aspx with the configured appid and the id in URL-encoded
            // braces. For 4.0 it is the SFA edit page with the plain id, under a path starting
            // with Sales as in the database name Sales_MSCRM. For 2013 it is main.aspx without the
            // appid or braces.
            Assert.Equal(new[]
            {
                "https://crm.test.local/main.aspx?appid=app-1&etn=contact&pagetype=entityrecord&id=%7B1234-ab%7D",
                "https://crm.test.local/Sales/SFA/conts/edit.aspx?id=1234-ab",
                "https://crm.test.local/main.aspx?etn=contact&pagetype=entityrecord&id=1234-ab",
            }, AppLink.Recorded(browser, 3));
        }

        [Fact]
        public void MsnavOpensTheRecordByItsBookmark()
        {
            string browser = AppLink.ConfigWithBrowser("ActionExecutorMsnav.xml");
            IDashboardActionExecutor executor = AppLink.Factory().GetActionExecutor("MSNAV", "OpenContact");

            // The action string is made of pipe-separated KEY=value pairs. Without a WEBSERVICE
            // pair, the executor builds the bookmark itself.
            executor.Execute("SERVER=nav01:7046|INSTANCE=DynamicsNAV|COMPANY=CRONUS AG|PAGE=5050|TABLE=5050|ID=CT000001");
            string url = AppLink.Recorded(browser).Single();
            // The company name is percent-encoded in the path, and the bookmark starts with 27
            // followed by an encoded semicolon.
            Assert.StartsWith("DynamicsNAV://nav01:7046/DynamicsNAV/CRONUS%20AG/runpage?page=5050&bookmark=27%3B", url);
            // The part after the encoded semicolon is base64 once unescaped, and only its leading
            // bytes are compared.
            byte[] bookmark = Convert.FromBase64String(Uri.UnescapeDataString(url.Substring(url.IndexOf("%3B") + 3)));
            Assert.Equal(new byte[] { 0xBA, 0x13, 0, 0, 0x02, 0x7B, 0xFF, (byte)'C' }, bookmark.Take(8));
            // A non-numeric PAGE value makes Execute throw ArgumentException.
            Assert.Throws<ArgumentException>(() => executor.Execute("SERVER=nav01|INSTANCE=NAV|COMPANY=C|PAGE=x|TABLE=5050|ID=1"));

            // The bookmark from NAV's GetBookmarkSvc web service (played by a listener on loopback).
            using (var listener = new HttpListener())
            {
                // The prefix ends with a slash, as HttpListener requires, and the same string is
                // passed to the executor as the WEBSERVICE value.
                string service = "http://127.0.0.1:" + FreePort() + "/NAV/WS/Codeunit/GetBookmarkSvc/";
                listener.Prefixes.Add(service);
                listener.Start();
                string request = null;
                // Serves exactly one request on a worker task and keeps its body, so the SOAP call
                // can be checked after Execute returns.
                var answer = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    request = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] reply = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><CallGetBookmarkSvc_Result xmlns=\"urn:microsoft-dynamics-schemas/codeunit/GetBookmarkSvc\"><return_value>5050|19%3BFromNav</return_value></CallGetBookmarkSvc_Result></s:Body></s:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                // With WEBSERVICE set, the bookmark comes from the service reply. The URL keeps
                // page 21 from PAGE and drops the reply's text before the pipe.
                executor.Execute("SERVER=nav01:7046|INSTANCE=NAV|COMPANY=C|PAGE=21|TABLE=18|ID=10000|WEBSERVICE=" + service);
                // Waits up to 10 seconds for the handler to finish before its captured request is
                // read.
                answer.Wait(10000);
                // The request body carries TABLE and ID joined by a pipe.
                Assert.Contains(">18|10000<", request);
                // The second recorded line comes from this launch; the first comes from the
                // earlier Execute.
                Assert.Equal("DynamicsNAV://nav01:7046/NAV/C/runpage?page=21&bookmark=19%3BFromNav", AppLink.Recorded(browser, 2)[1]);
            }
        }

        /// <summary>
        /// Binds to port 0 so the OS picks a free loopback port, reads the port and releases it
        /// before HttpListener claims it.
        /// </summary>
        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
