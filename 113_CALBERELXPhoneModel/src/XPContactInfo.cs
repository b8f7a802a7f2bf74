/*
 * Keeps a cached list of server XMPP domains taken from the configuration component, uses it to
 * decide whether a contact is internal, and builds contact display names. The constructor
 * registers handlers for the configuration's common server and client template. StartObserver then
 * attaches the configuration as the observed source and refreshes both values once. Domain updates
 * raise a change notification only when the counts differ or an entry of one list is missing from
 * the other. The title flag is a static field shared by all instances and read by the static
 * GetDisplayName.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace CALBEREL.XPhone.Model
{
    internal class XPContactInfo : ATPropertyChangedBase
    {
        /// <summary>
        /// Shared empty list, so Domains never yields null and a null on either side of a
        /// comparison counts as empty.
        /// </summary>
        private static readonly IReadOnlyList<string> m_domainsEmpty = new List<string>().AsReadOnly();
        public static readonly ATPropertyInfo DomainsProperty = ATPropertyInfo.Create<XPContactInfo>(a_prop => a_prop.Domains);

        /// <summary>
        /// Null means not loaded yet or cleared by Reset; IsInternal uses this to trigger a
        /// refresh.
        /// </summary>
        private IReadOnlyList<string>? m_domains;
        internal readonly XPComponentContacts Component;

        [ATSupportPropertyChanged]
        public IReadOnlyList<string> Domains
        {
            get => m_domains ?? m_domainsEmpty;
            private set
            {
                if (null == value)
                {
                    value = m_domainsEmpty;
                }

                // Order is ignored: [a.com, b.com] replaced by [b.com, a.com] assigns nothing and
                // raises no notification.
                if (HasDomainsChanged(m_domains, value))
                {
                    var oldValue = m_domains;
                    m_domains = value;
                    RaisePropertyChanged(DomainsProperty, oldValue, value);
                }
            }
        }

        private bool HasDomainsChanged(IReadOnlyList<string>? a_oldDomains, IReadOnlyList<string>? a_newDomains)
        {
            if (null == a_oldDomains)
            {
                a_oldDomains = m_domainsEmpty;
            }

            if (null == a_newDomains)
            {
                a_newDomains = m_domainsEmpty;
            }

            if (a_oldDomains.Count != a_newDomains.Count)
            {
                return true;
            }

            // Both directions are needed when counts match: old [a, a] and new [a, b] pass this
            // check, but the next one finds b missing from old and reports a change.
            if (a_oldDomains.Any(a_d => a_newDomains.Contains(a_d) == false))
            {
                return true;
            }

            if (a_newDomains.Any(a_d => a_oldDomains.Contains(a_d) == false))
            {
                return true;
            }

            return false;
        }

        private readonly ATPropertyObserver m_observer =
           ATPropertyObserver.CreateWeak(
               ATPropertyObserver.SourceReference.Strong, null, true, true);

        public XPContactInfo(XPComponentContacts a_component)
        {
            Component = a_component;

            m_observer.RegisterHandler<XPComponentConfiguration>(
                XPComponentConfiguration.CommonServerProperty,
                CommonServerChangedHandler);
            m_observer.RegisterHandler<XPComponentConfiguration>(
                XPComponentConfiguration.ClientTemplateProperty,
                ClientTemplateChangedHandler);

            // The handlers only fire once StartObserver has added the configuration as a source.
            m_observer.CompleteRegistration();
        }
        internal void StartObserver()
        {
            // If no configuration exists, nothing is observed, but the refreshes below still run;
            // RefreshDomains then logs the lookup failure.
            var config = Component.Root.GetComponent<XPComponentConfiguration>();
            if (null != config)
            {
                m_observer.TryAddSource(config);
            }

            RefreshDomains();
            RefreshContactTitle();
        }

        private void ClientTemplateChangedHandler(XPComponentConfiguration a_xpComponentConfiguration, System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            RefreshContactTitle();
        }

        private void CommonServerChangedHandler(XPComponentConfiguration a_xpComponentConfiguration, System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            RefreshDomains();
        }


        public void Reset()
        {
            // Clears the cache without raising a notification; the next IsInternal call reloads
            // the domains.
            m_domains = null;
        }

        /// <summary>
        /// Indicates whether a user represented by the provided contact
        /// is deemed internal. Possible parameters that are considered:
        /// A) The user status flags,
        /// B) If set in server config, an email from a server domain.
        /// </summary>
        /// <returns>
        /// BOOL value indication whether user is internal or not
        /// </returns>
        public bool? IsInternal(VDCContact? a_contact, USMUserStatusFlags a_userStatus)
        {
            // Contactless user
            if (a_userStatus.HasFlag(USMUserStatusFlags.UserNotFound))
            {
                // Users flagged as not found are treated as internal before any domain data is
                // consulted.
                return true;
            }

            if (m_domains == null)
            {
                RefreshDomains();
            }

            // If m_domains are empty config had not been set at server
            if (Domains.Count == 0)
            {
                // Null means undecidable: with no server domains configured, no mail can be
                // matched.
                return null;
            }

            if (a_contact == null)
            {
                return null;
            }

            bool result = false;

            // Contacts from the contact list adapter count as internal if they are contact list
            // users, or otherwise if their original adapter is the current one.
            if (a_contact.AdapterRef.Id == CLSAdapter.Instance.Id)
            {
                if (a_contact.IsContactListUserContact())
                {
                    // Internal CL contact
                    return true;
                }

                result = (a_contact.OriginalAdapterRef == a_contact.AdapterRef);
            }

            // Check if any contact mail matches to serverdomain
            bool? mailFromServerDomainFound =
                IsAnyMailFromServerDomain(
                    m_domains,
                    a_contact.XmppAddress,
                    a_contact.EMail1,
                    a_contact.EMail2,
                    a_contact.EMail3);

            return mailFromServerDomainFound ?? result;
        }

        public static string GetDisplayName(VDCContact? a_contact)
        {
            if (a_contact == null)
            {
                return string.Empty;
            }

            string title = string.Empty;

            // The title is only picked up when the flag is on, so with the flag off the title
            // stays empty.
            if (ShowContactTitle && false == string.IsNullOrWhiteSpace(a_contact.Title.GetValueOrDefault()))
            {
                title = a_contact.Title.GetValueOrDefault();
            }

            string displayName = a_contact.DisplayName.GetValueOrDefault();
            // A non-blank display name is returned only when no title applies. With a title, the
            // code falls through so the title can prefix the first and last name.
            if (false == string.IsNullOrWhiteSpace(displayName))
            {
                if (string.IsNullOrEmpty(title))
                {
                    return displayName;
                }
                else
                {
                    if (string.IsNullOrEmpty(title) == false && false == ShowContactTitle)
                    {
                        return displayName;
                    }
                }
            }

            string fn = a_contact.FirstName.GetValueOrDefault();
            string sn = a_contact.Name.GetValueOrDefault();
            if (!string.IsNullOrWhiteSpace(fn) && !string.IsNullOrWhiteSpace(sn) && !string.IsNullOrWhiteSpace(title) && ShowContactTitle)
            {
                // Title "Dr", first name "A", surname "B" gives "Dr A B".
                return string.Format("{0} {1} {2}", title, fn, sn);
            }
            else if (!string.IsNullOrWhiteSpace(fn) && !string.IsNullOrWhiteSpace(sn))
            {
                return string.Format("{0} {1}", fn, sn);
            }
            // From here on the title is dropped: with only one name part, that part alone is
            // returned, surname first.
            if (!string.IsNullOrWhiteSpace(sn))
            {
                return sn;
            }

            else if (!string.IsNullOrWhiteSpace(fn))
            {
                return fn;
            }

            string company = a_contact.Company.GetValueOrDefault();
            if (!string.IsNullOrWhiteSpace(company))
            {
                return company;
            }

            return string.Empty;
        }

        /// <summary>
        /// Static, so the value set by any instance's RefreshContactTitle applies to every
        /// GetDisplayName call.
        /// </summary>
        public static bool ShowContactTitle = false;

        private void RefreshContactTitle()
        {
            var config = Component.Root.GetComponent<XPComponentConfiguration>();
            if (config?.ClientTemplate != null)
            {
                // Defaults to true when the template lacks the key; the user's own display name is
                // then recomputed so the new setting shows.
                ShowContactTitle = config.ClientTemplate.Get<bool>("ShowContactTitleInClients", true);
                Component.Root.Self.RefreshDisplayName();
            }
        }

        private static readonly IReadOnlyList<string> m_getIsInternalFields = new List<string>
        {
            "xmppAddress",
            "mail",
            "mail2",
            "mail3"
        }.AsReadOnly();

        /// <summary>
        /// Field names whose change can alter the result of GetDisplayName.
        /// </summary>
        private static readonly IReadOnlyList<string> m_getDisplayNameFields = new List<string>
        {
            "sn", // Surname
            "givenName",
            "displayName"
        }.AsReadOnly();

        /// <summary>
        /// True when any of the given field names is one of those fields; a null list yields false.
        /// </summary>
        public static bool IsFieldRelevantForGetDisplayName(
            IEnumerable<string>? a_contactFieldnames)
        {
            if (a_contactFieldnames is null)
            {
                return false;
            }

            return m_getDisplayNameFields.Any(
                x => a_contactFieldnames.Contains(x));
        }

        private static bool IsFieldRelevantForGetDisplayName(string a_contactFieldname)
        {
            return m_getDisplayNameFields.Contains(a_contactFieldname);
        }

        private void RefreshDomains()
        {
            try
            {
                // Failures here, such as a missing configuration, are caught below and only
                // traced, leaving the current domains untouched.
                var config = Component.Root.GetComponentThrow<XPComponentConfiguration>();

                // Without a common server the cache stays as it was; if it was null, IsInternal
                // keeps retrying on each call.
                if (null != config.CommonServer)
                {
                    // Server domains are normalized the same way mail domains are, so the later
                    // comparison can use plain string equality.
                    var newDomains =
                        config.CommonServer.XmppDomains.
                        Select(ATMailAddressHelper.NormalizeDomain).ToList().AsReadOnly();

                    Domains = newDomains;
                }
            }
            catch (Exception x)
            {
                XPLog.Contacts.TRACE(x);
            }
        }

        private static bool? IsAnyMailFromServerDomain(
            IReadOnlyList<string>? a_serverDomainNames,
            params VDCField?[] a_fieldsToCheck)
        {
            if (null == a_fieldsToCheck || a_fieldsToCheck.Length == 0 ||
                null == a_serverDomainNames || a_serverDomainNames.Count == 0)
            {
                return null;
            }

            bool? result = null;
            foreach (var fieldToCheck in a_fieldsToCheck)
            {
                bool? isFromServerDomain = IsMailFromServerDomain(a_serverDomainNames, fieldToCheck);
                if (isFromServerDomain.HasValue)
                {
                    result = isFromServerDomain;
                    if (isFromServerDomain.Value)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        private static bool? IsMailFromServerDomain(
            IReadOnlyList<string>? a_serverDomainNames,
            VDCField? a_fieldToCheck)
        {
            // Empty fields or a missing domain list give null, so they never override an earlier
            // answer.
            if (a_fieldToCheck == null || string.IsNullOrEmpty(a_fieldToCheck.Value) ||
                null == a_serverDomainNames || a_serverDomainNames.Count == 0)
            {
                return null;
            }

            string mailDomainName = ATMailAddressHelper.GetNormalizedDomainFromMail(a_fieldToCheck.Value);
            // Mail values without a usable domain part are undecidable rather than external.
            if (false == IsValidMailDomainName(mailDomainName))
            {
                return null;
            }

            return a_serverDomainNames.Any(serverDomain => IsMailDomainFromServerDomain(serverDomain, mailDomainName));
        }

        private static bool IsMailDomainFromServerDomain(string a_serverDomain, string a_mailDomain)
        {
            // The leading dot limits matches to real subdomains: mail.corp.com matches corp.com,
            // but notcorp.com does not.
            return
                a_mailDomain == a_serverDomain ||
                a_mailDomain.EndsWith("." + a_serverDomain);
        }

        private static bool IsValidMailDomainName(string a_mailDomainName)
        {
            if (string.IsNullOrWhiteSpace(a_mailDomainName))
            {
                return false;
            }
            // A domain made only of punctuation or symbols, such as "...", is rejected.
            return a_mailDomainName.Any(char.IsLetterOrDigit);
        }
    }
}
