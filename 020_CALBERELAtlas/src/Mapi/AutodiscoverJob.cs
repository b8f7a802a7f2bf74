/*
 * Holds the inputs for an Autodiscover request: the mailbox address, user credentials, an optional
 * web proxy with its own credentials, a trace writer and whether self-signed certificates are
 * allowed. It only stores values; every field is read and written through a matching property,
 * except MaxRedirects, which has no field.
 */
using System.IO;
using System.Net;

namespace CALBEREL.Atlas.Mapi
{
     public class AutodiscoverJob
    {
        private string m_email;
        private bool m_allowSelfSignedCerts;
        private System.Net.NetworkCredential m_userCredentials;
        private System.Net.NetworkCredential m_proxyCredentials;
        private System.Net.WebProxy m_proxy;
        private System.IO.TextWriter m_tracer;

        public AutodiscoverJob(System.IO.TextWriter tracer, string email, System.Net.NetworkCredential userCredentials)
        {
            init();
            m_tracer = tracer;
            m_email = email;
            m_userCredentials = userCredentials;
        }

        /// <summary>
        /// Convenience overloads pass null for whatever they leave out, so the tracer, address and
        /// credentials can stay null.
        /// </summary>
        public AutodiscoverJob(string email, System.Net.NetworkCredential userCredentials) : this(null, email, userCredentials)
        {
        }

        public AutodiscoverJob() : this(null, null, null)
        {
        }

        /// <summary>
        /// The constructor overwrites the tracer and address right after this, so in effect only
        /// the reset of the certificate flag to false remains. Proxy fields are not touched and
        /// start null.
        /// </summary>
        private void init()
        {
            m_tracer = null;
            m_email = null;
            m_allowSelfSignedCerts = false;
        }

        public TextWriter Tracer
        {
            get { return m_tracer; }
            set { m_tracer = value; }
        }

        /// <summary>
        /// Fixed at 2, with no setter, so callers cannot change the redirect limit through this
        /// class.
        /// </summary>
        public int MaxRedirects
        {
            get 
            { 
                return 2; 
            }
        }

        public NetworkCredential ProxyCredentials
        {
            get { return m_proxyCredentials; }
            set { m_proxyCredentials = value; }
        }

        public WebProxy Proxy
        {
            get { return m_proxy; }
            set { m_proxy = value; }
        }

        public NetworkCredential UserCredentials
        {
            get { return m_userCredentials; }
            set { m_userCredentials = value; }
        }

        public string Email
        {
            get { return m_email; }
            set { m_email = value; }
        }

        public bool AllowSelfSignedCerts
        {
            get { return m_allowSelfSignedCerts; }
            set { m_allowSelfSignedCerts = value; }
        }
    }
}
