/*
 * Resolves an email address for a VDPrincipal by one of two routes: an AD route that finds a
 * Windows SID among the principal's identities and reads the address from its Windows user, and an
 * XPhone route that finds an Atlas user GUID and reads the address from its Atlas user. Start sets
 * which routes are enabled and can create a timed cache, and Stop clears that cache.
 * GetMailIdentity returns null until Start has completed, and it tries the AD route before the
 * XPhone route. Both routes use the one cache, keyed by SID or by GUID.
 */
using System;
using System.DirectoryServices.AccountManagement;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public class CachedMailIdenityManager
    {
        #region attributes

        /// <summary>
        /// Exists only while caching is enabled; when it is null, both lookup routes read the
        /// principal every time and store nothing.
        /// </summary>
        private ATTimedCache<string, string> m_cache;

        private int m_lookupCacheTimeoutInMin = 0;
        private bool m_isLookupCacheEnabled = false;

        private bool m_identifyByAD = false;
        private bool m_identifyByXphone = false;

        protected bool m_isStarted = false;
        #endregion

        #region Start()
        /// <summary>
        /// Start the manager.
        /// </summary>
        /// <param name="a_identifyByAD">Take user email from AD id.</param>
        /// <param name="a_identifyByXphone">Take user email from Xphone UserGUID id.</param>
        /// <param name="a_isLookupCacheEnabled">Indicates whether AD lookup should be cached.</param>
        /// <param name="a_lookupCacheTimeoutInMin">Items remain in cache for the given duration in minutes. Removed if exceeded.</param>
        public void Start(bool a_identifyByAD, bool a_identifyByXphone, bool a_isLookupCacheEnabled, int a_lookupCacheTimeoutInMin)
        {
            m_identifyByAD = a_identifyByAD;
            m_identifyByXphone = a_identifyByXphone;
            m_isLookupCacheEnabled = a_isLookupCacheEnabled;
            m_lookupCacheTimeoutInMin = a_lookupCacheTimeoutInMin;
            if (m_isLookupCacheEnabled)
            {
                // The flags above are already assigned when this throws, but m_isStarted stays
                // false, so GetMailIdentity keeps returning null.
                if (m_lookupCacheTimeoutInMin <= 0)
                {
                    throw new ArgumentOutOfRangeException(ResXEngine.Ids_Ex_Identity_CacheTimeIsNullObj);
                }
                // For example, a timeout of 15 lets each cached address live for 15 minutes before
                // it is removed.
                m_cache = new ATTimedCache<string, string> { DefaultLifetime = TimeSpan.FromMinutes(m_lookupCacheTimeoutInMin) };
            }
            m_isStarted = true;
        }

        public void Stop()
        {
            // Once cleared, GetMailIdentity returns null until Start is called again.
            m_isStarted = false;
            if (m_cache != null)
            {
                m_cache.Clear();
                m_cache = null;
            }
        }
        #endregion

        #region GetMailIdentity()
        public string GetMailIdentity(VDPrincipal a_principalBase)
        {
            if (!m_isStarted)
            {
                return null;
            }
            string sid;
            string guid;

            try
            {
                if (a_principalBase == null)
                {
                    return null;
                }
                // When both routes are enabled and a SID is found, the AD result is returned even
                // if it is null, so the XPhone route is not tried.
                if (m_identifyByAD && TryToFindADSid(a_principalBase, out sid))
                {
                    string mail = TryToGetMailByAd(a_principalBase, sid);
                    Common.LOG_DEBUGHIGH("CachedMailIdenityManager.GetMailIdentity()", "Create by AD: '" + mail + "'.");
                    return mail;
                }
                if (m_identifyByXphone && TryToFindXPGuid(a_principalBase, out guid))
                {
                    string mail = TryToGetMailByXp(a_principalBase, guid);
                    Common.LOG_DEBUGHIGH("CachedMailIdenityManager.GetMailIdentity()", "Create by XPhone User: '" + mail + "'.");
                    return mail;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookups is logged as a warning, and the method falls through
                // to return null.
                Common.WARNING(ex);
            }

            return null;
        }


        #region AD
        /// <summary>
        /// A Windows identity with a non-empty Id is preferred over any Atlas identity that carries
        /// a Windows SID; on false, a_sid is left as an empty string.
        /// </summary>
        private bool TryToFindADSid(VDPrincipal a_principal, out string a_sid)
        {
            a_sid = string.Empty;
            foreach (IVDIdentity identity in a_principal.Identities)
            {
                if (identity.IdentityType == "VDWindowsUserIdentity" && !string.IsNullOrEmpty(identity.Id))
                {
                    a_sid = identity.Id;
                    return true;
                }
            }
            foreach (IVDIdentity identity in a_principal.Identities)
            {
                if (identity.IdentityType == "VDAtlasUserIdentity")
                {
                    VDAtlasUserIdentity id = identity as VDAtlasUserIdentity;
                    if (id != null && !string.IsNullOrEmpty(id.AtlasUser.WindowsSid))
                    {
                        a_sid = id.AtlasUser.WindowsSid;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A cache hit returns the stored address without touching the principal; on a miss, the
        /// address comes from the Windows user and is cached under the SID.
        /// </summary>
        private string TryToGetMailByAd(VDPrincipal a_principal, string a_sid)
        {
            string email;
            if (m_cache != null)
            {
                if (m_cache.TryGetValue(a_sid, out email))
                {
                    return email;
                }
            }

            UserPrincipal adUser = a_principal?.WindowsUser;
            if (adUser != null)
            {
                email = adUser.EmailAddress;
                if (m_cache != null)
                {
                    m_cache.Add(a_sid, email);
                }
                return email;
            }

            // With no Windows user, nothing is cached, so the next call looks the principal up
            // again.
            return null;
        }
        #endregion

        #region XPhone
        /// <summary>
        /// The preference is the reverse of the AD search: the first Atlas identity's Id is taken
        /// without an emptiness check, and only then is a Windows identity with a non-empty Atlas
        /// GUID considered.
        /// </summary>
        private bool TryToFindXPGuid(VDPrincipal a_principal, out string a_guid)
        {
            a_guid = string.Empty;
            foreach (IVDIdentity identity in a_principal.Identities)
            {
                if (identity.IdentityType == "VDAtlasUserIdentity")
                {
                    a_guid = identity.Id;
                    return true;
                }
            }
            foreach (IVDIdentity identity in a_principal.Identities)
            {
                if (identity.IdentityType == "VDWindowsUserIdentity")
                {
                    VDWindowsUserIdentity id = identity as VDWindowsUserIdentity;

                    if ((id != null) && (!id.AtlasUserGuid.IsEmptyGuid))
                    {
                        a_guid = id.AtlasUserGuid.ToString();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the address straight from the principal's Atlas user and caches it under the GUID;
        /// unlike the AD route, there is no null check before it.
        /// </summary>
        private string TryToGetMailByXp(VDPrincipal a_principal, string a_guid)
        {
            string email;
            if (m_cache != null)
            {
                if (m_cache.TryGetValue(a_guid, out email))
                {
                    return email;
                }
            }
            email = a_principal.AtlasUser.Email;
            if (m_cache != null)
            {
                m_cache.Add(a_guid, email);
            }
            return email;
        }
        #endregion

        #endregion
    }
}
