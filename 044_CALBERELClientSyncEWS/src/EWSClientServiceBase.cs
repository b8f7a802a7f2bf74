using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using System.Net;

namespace CALBEREL.ClientSync.EWS
{
    /// <summary>
    /// XPhone-Client EWS access service.
    /// </summary>
    public class EWSClientServiceBase
    {
        /// <summary>
        /// The process user.
        /// </summary>
        protected static string EmailProcessUser
        {
            // Double-checked lazy init: the unlocked read avoids locking once the address is
            // known.
            get
            {
                var emailProcessUser = s_emailProcessUser;
                if (!string.IsNullOrEmpty(emailProcessUser))
                    return emailProcessUser;

                lock (s_lock)
                {
                    // Re-checked under the lock because another thread may have filled it in
                    // meanwhile.
                    if (!string.IsNullOrEmpty(s_emailProcessUser))
                        return s_emailProcessUser;

                    var ebs_process_user = EWSClientMailbox.GetCurrentProcessUserMailbox();
                    // Item1 reports whether a mailbox was found; the address is lowercased so
                    // comparisons are case-insensitive.
                    if (ebs_process_user.Item1)
                        s_emailProcessUser = ebs_process_user.Item2.ToLower();
                    else
                        return ProcessUser.DefaultEmailProcessUser;

                    // Once a mailbox is found, the address is cached for the process lifetime and
                    // never re-resolved; the fallback value is not cached.
                    return s_emailProcessUser;
                }
            }
        }
        private static string s_emailProcessUser = null;

        /// <summary>
        /// Ctor.
        /// </summary>
        protected EWSClientServiceBase()
        {
            // EMPTY.
        }

        /// <summary>
        /// Impersonate user. Identify calendar to browse.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="emailAddress"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public static bool ImpersonateUser(ExchangeService service, string emailAddress, IATLog a_log = null)
        {
            // Verify supplies a usable logger when none is given.
            IATLog log = ATLogVerifier.Verify(a_log);
            if (service == null)
            {
                log.WARNING("InvalidParameter: ExchangeService == null.");
                return false;
            }
            try
            {
                // Clears impersonation for the process user, so calls run against the caller's own
                // mailbox instead of an impersonated SMTP address.
                if (EWSClientMailbox.IsProcessUserEmailAddress(emailAddress))
                    service.ImpersonatedUserId = null;
                else
                {
                    var impersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, emailAddress);
                    service.ImpersonatedUserId = impersonatedUserId;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return false;
        }
        
        /// <summary>
        /// Creates a credential for a user linked by username and password.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static ICredentials CreateCredentials(string username, string password, string domain, IATLog a_logger = null)
        {
            // Falls back to the library log when no logger is given.
            IATLog logger = a_logger;
            if (logger == null)
                logger = Log.EWSLibrary;

            try
            {
                // Whitespace-only domains are treated as absent and yield a credential without a
                // domain.
                if (string.IsNullOrWhiteSpace(domain))
                    return new NetworkCredential(username, password);
                else
                    return new NetworkCredential(username, password, domain);
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }
        /// <summary>
        /// Creates a credential for a user linked by username and password.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static ICredentials CreateCredentials(string username, string password, IATLog a_logger = null)
        {
            (string name, string domain) = SplitUsername(username, a_logger);
            // SplitUsername returns a null name for empty or too-short input, so no credential is
            // built.
            if (name == null) // empty username
                return null;
            return CreateCredentials(name, password, domain, a_logger);
        }

        /// <summary>
        /// Start EWS service with default user.
        /// </summary>
        /// <returns></returns>.
        protected static ExchangeService StartDefaultService(IATLog a_logger)
        {
            // Verify supplies a usable logger when none is given.
            IATLog log = ATLogVerifier.Verify(a_logger);
            try
            {
                // Resolving the process-user address may block the first time, while its mailbox
                // is looked up.
                var emailAddress = EmailProcessUser;

                // Start EWS Service with email autodiscovering
                var ewsService = new ExchangeService(Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2016);
                // Authenticates as the logged-on Windows user.
                ewsService.UseDefaultCredentials = true;
                // Autodiscovery follows only https redirections, as the callback decides.
                ewsService.AutodiscoverUrl(emailAddress, _onRedirectionUrlValidationCallback);
                return ewsService;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            // Any connection or discovery error is logged and reported as null.
            return null;
        }

        /// <summary>
        /// Start EWS service with a given user.
        /// </summary>
        /// <param name="credential"></param>
        /// <returns></returns>
        protected static ExchangeService StartService(System.Net.NetworkCredential credential, IATLog a_logger)
        {
            // Verify supplies a usable logger when none is given.
            IATLog log = ATLogVerifier.Verify(a_logger);
            try
            {
                var emailAddress = EmailProcessUser;

                // Start EWS Service with email autodiscovering
                var ewsService = new ExchangeService(Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2016);
                // SetCredential already runs autodiscovery with user@domain; the next call
                // discovers again for the process-user address. If SetCredential fails, the
                // given credential is still assigned to the service.
                if (!SetCredential(ewsService, credential, log))
                    ewsService.Credentials = credential;
                ewsService.AutodiscoverUrl(emailAddress, _onRedirectionUrlValidationCallback);
                return ewsService;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Close EWS service. Dispose EWS service.
        /// </summary>
        protected static void CloseService(ref ExchangeService a_service)
        {
            // Takes the reference and nulls the caller's field first, so the field is cleared even
            // if disposal throws.
            ExchangeService service = a_service;
            a_service = null;
            try
            {
                if (service != null)
                    service.SafeDispose();
            }
            catch { }
        }

        /// <summary>
        /// Splits username into username and server domain.
        /// </summary>
        /// <returns>[username][domain]</returns>
        public static (string, string) SplitUsername(string domainUser, IATLog a_logger = null)
        {
            // Null, blank or under three characters gives (null, null). Example: "ab" is rejected,
            // "a@b" gives ("a", "b").
            if (string.IsNullOrWhiteSpace(domainUser))
            {
                return (null, null);
            }
            if (domainUser.Length < 3)
            {
                return (null, null);
            }

            IATLog logger = a_logger;
            if (logger == null)
                logger = Log.EWSLibrary;

            try
            {
                var csv = domainUser.Split('@');
                if (csv == null)
                    return (null, null);

                switch (csv.Length)
                {
                    case 0:
                        return (null, null);

                    // No '@': the whole input is the name and the domain is null.
                    case 1:
                        return (csv[0], null);

                    // With several '@' only the first two parts are used. Example: "a@b@c" gives
                    // ("a", "b").
                    default:
                    case 2:
                        return (csv[0], csv[1]);
                }
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return (null, null);
        }

        #region s_autodiscoverAccess

        /// <summary>
        /// Call back method for EWSService.AutodiscoverUrl.
        /// </summary>
        /// <param name="redirectionUrl"></param>
        /// <returns></returns>
        protected static bool _onRedirectionUrlValidationCallback(string redirectionUrl)
        {
            bool result = false;
            // Rejects any redirect whose scheme is not https. A malformed URL makes the Uri
            // constructor throw.
            var redirectionUri = new Uri(redirectionUrl);
            if (redirectionUri.Scheme == "https")
                result = true;

            return result;
        }

        #endregion // s_autodiscoverAccess

        #region NetworkCredential

        /// <summary>
        /// Sets the credential of a given service.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        protected static bool SetCredential(ExchangeService service, System.Net.NetworkCredential credential, IATLog a_logger = null)
        {
            // Returns false without changes if the service, credential, user name or domain is
            // missing.
            if (service == null)
                return false;

            if (credential == null)
                return false;

            IATLog logger = a_logger;
            if (logger == null)
                logger = Log.EWSLibrary;

            try
            {
                var username = credential.UserName;
                if (string.IsNullOrWhiteSpace(username))
                    return false;

                var domain = credential.Domain;
                if (string.IsNullOrWhiteSpace(domain))
                    return false;

                var username_email = username + "@" + domain;
                service.Credentials = credential;
                service.AutodiscoverUrl(username_email);
                return true;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return false;
        }

        #endregion // NetworkCredential

        private static readonly object s_lock = new object();
    }
}
