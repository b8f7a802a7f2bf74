/*
 * Holds a contact together with a timestamp and an adapter name, and round-trips them through
 * CCCustomData under three keys: timestamp, distinguished name and adapter name. An entry is built
 * either from a live contact or from saved configuration. An entry loaded from configuration has
 * only the distinguished name until TrySearchContactAsync looks the contact up and keeps it.
 * SmartDispose releases the contact, including one that a search still running returns later.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model {
    internal class XPInfoWhenAvailableData : IATSmartDisposable {
        /// <summary>
        /// NotSearched covers both a missing distinguished name and a search that threw.
        /// </summary>
        internal enum SearchContact {
            NotSearched,
            Found,
            NotFound
        }

        private const string TimeStampConfigKey = "TimeStamp";
        private const string DistinguishedNameConfigKey = "DistinguishedName";
        private const string AdapterDNConfigKey = "AdapterDN";

        private bool m_isSmartDisposed;

        internal DateTime TimeStamp { get; private set; }
        internal XPContact Contact { get; private set; }
        internal ATUri DistinguishedName { get; private set; }
        internal string AdapterDN { get; private set; }

        internal XPInfoWhenAvailableData(XPContact a_contact, string a_adapterDN) {
            Contact = a_contact;
            AdapterDN = a_adapterDN;
            TimeStamp = DateTime.UtcNow;
        }

        internal XPInfoWhenAvailableData(CCCustomData a_configData) {
            if(a_configData == null) {
                // Without stored data the timestamp is set one day back from now; with stored
                // data, a missing timestamp defaults to now.
                TimeStamp = DateTime.UtcNow.AddDays(-1);
                return;
            }

            TimeStamp = a_configData.GetDateTime(TimeStampConfigKey, DateTime.UtcNow);
            DistinguishedName = a_configData.Get<ATUri>(DistinguishedNameConfigKey, null);
            AdapterDN = a_configData.GetString(AdapterDNConfigKey, null);
        }

        internal CCCustomData GetConfigData() {
            // DistinguishedName is refreshed from the contact on every save when a contact is
            // present; an entry loaded from configuration only has it once a search has
            // found the contact, and until then keeps its stored name.
            if(Contact != null) {
                DistinguishedName = Contact.BaseContact.DistinguishedNameUri();
            }
            var result = new CCCustomData(null);
            result.Set(TimeStampConfigKey, TimeStamp);
            result.Set<ATUri>(DistinguishedNameConfigKey, DistinguishedName);
            result.Set(AdapterDNConfigKey, AdapterDN);
            return result;
        }

        internal async Task<SearchContact> TrySearchContactAsync(XPComponentContacts a_componentContacts) {
            if(DistinguishedName == null) {
                return SearchContact.NotSearched;
            }

            if(Contact != null) {
                return SearchContact.Found;
            }

            try {
                Contact = await a_componentContacts.SearchFirstAsync(DistinguishedName, null, XPContactExtensions.Disabled, null, null, null, "XPInfoWhenAvailable").ContinueWithThreadPool();
                return Contact != null ? SearchContact.Found : SearchContact.NotFound;
            } catch(Exception e) {
                XPLog.Contacts.ERROR(e);
                return SearchContact.NotSearched;
            } finally {
                // If SmartDispose ran while the search was awaited, the contact it returns is
                // disposed here; the result is still Found and Contact keeps the reference.
                if(m_isSmartDisposed && Contact != null) {
                    Contact.SmartDispose();
                }
            }
        }

        public void SmartDispose() {
            try {
                // The flag is set before disposing so that a search still running disposes its
                // result when it completes; any exception from disposal is ignored.
                m_isSmartDisposed = true;
                if(Contact != null) {
                    Contact.SmartDispose();
                }
            } catch(Exception) {
                // ignore
            }
        }
    }
}
