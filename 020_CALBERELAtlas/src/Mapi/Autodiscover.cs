/*
 * Exchange autodiscover lookup of an Outlook mailbox's settings. Discover takes the domain after
 * the last '@' of the job's address and posts a fixed XML request to two URLs in turn; the first
 * reply that deserializes is used. A redirectAddr reply swaps the job's address and starts over,
 * and each round uses up one hop of the caller's ref counter. Post turns every failure into null,
 * so a failing URL only moves on to the next one. The AutodiscoverJob carries the address,
 * credentials, proxy and tracer through all steps.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Exchange autodiscover (Outlook provider, plain XML over HTTPS): the request for the mailbox is posted to
    /// https://&lt;domain&gt;/autodiscover/autodiscover.xml, then to https://autodiscover.&lt;domain&gt;/...; an
    /// answer that redirects to another address starts over with that address while hops remain.
    /// </summary>
    public static class Autodiscover
    {
        /// <summary>
        /// {0} receives the mailbox address, XML-escaped by Post.
        /// </summary>
        private const string RequestTemplate =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006\">" +
            "<Request><EMailAddress>{0}</EMailAddress>" +
            "<AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a</AcceptableResponseSchema>" +
            "</Request></Autodiscover>";

        /// <summary>
        /// Built once and reused for every reply.
        /// </summary>
        private static readonly XmlSerializer s_responseSerializer = new XmlSerializer(typeof(AutodiscoverResponse.AutodiscoverResponseXml));

        /// <summary>
        /// Returns the mailbox settings, or null when no server answered with them.
        /// </summary>
        public static AutodiscoverResponse.AutodiscoverResponseXml Discover(string a_email, NetworkCredential a_credentials, ref int a_hopsRemaining, bool a_allowSelfSignedCerts, TextWriter a_tracer)
        {
            var job = new AutodiscoverJob(a_tracer, a_email, a_credentials) { AllowSelfSignedCerts = a_allowSelfSignedCerts };
            // Post-decrement: with a_hopsRemaining = 2 the loop runs twice and leaves it at -1. A
            // null redirect address also ends the loop.
            while (job.Email != null && a_hopsRemaining-- > 0)
            {
                int at = job.Email.LastIndexOf('@');
                // An address without '@' has no domain, so the lookup ends at once.
                if (at < 0)
                {
                    return null;
                }
                string domain = job.Email.Substring(at + 1);

                AutodiscoverResponse.AutodiscoverResponseXml response = null;
                // The bare domain is tried first and the autodiscover. host second; the second is
                // posted only when the first gave null.
                foreach (var url in new[] { "https://" + domain + "/autodiscover/autodiscover.xml", "https://autodiscover." + domain + "/autodiscover/autodiscover.xml" })
                {
                    response = Post(job, url);
                    if (response != null)
                    {
                        break;
                    }
                }

                // account is null when both posts failed (response null) or the reply lacks the
                // elements; either case returns response as it is.
                var account = response?.OutlookData?.Account;
                // Any action other than redirectAddr is a final answer, returned unchanged.
                if (account == null || String.Compare(account.Action, "redirectAddr", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return response;
                }
                Trace(job, "Redirect to " + account.RedirectAddr);
                // The next round derives its domain from this address and uses up another hop.
                job.Email = account.RedirectAddr;
            }
            // Reached when the hops ran out or the redirect address was null.
            return null;
        }

        private static AutodiscoverResponse.AutodiscoverResponseXml Post(AutodiscoverJob a_job, string a_url)
        {
            try
            {
                Trace(a_job, "POST " + a_url);
                var request = (HttpWebRequest)WebRequest.Create(a_url);
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.Timeout = 30000;
                // Without explicit credentials the request authenticates as the process user.
                if (a_job.UserCredentials != null)
                {
                    request.Credentials = a_job.UserCredentials;
                }
                else
                {
                    request.UseDefaultCredentials = true;
                }
                if (a_job.Proxy != null)
                {
                    request.Proxy = a_job.Proxy;
                }
                if (a_job.AllowSelfSignedCerts)
                {
                    request.ServerCertificateValidationCallback = (a_sender, a_certificate, a_chain, a_errors) => true;
                }

                // Escaping keeps characters such as '&' or '<' in the address from breaking the
                // request XML.
                byte[] body = Encoding.UTF8.GetBytes(String.Format(RequestTemplate, System.Security.SecurityElement.Escape(a_job.Email)));
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                // GetResponse throws on error statuses; the catch below turns that into null.
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string xml = reader.ReadToEnd();
                    Trace(a_job, xml);
                    // A reply that does not match the response schema throws here and also ends as
                    // null.
                    return (AutodiscoverResponse.AutodiscoverResponseXml)s_responseSerializer.Deserialize(new StringReader(xml));
                }
            }
            catch (Exception ex)
            {
                Trace(a_job, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tracing is optional; a null tracer drops the text.
        /// </summary>
        private static void Trace(AutodiscoverJob a_job, string a_text)
        {
            if (a_job.Tracer != null)
            {
                a_job.Tracer.WriteLine(a_text);
            }
        }
    }
}
