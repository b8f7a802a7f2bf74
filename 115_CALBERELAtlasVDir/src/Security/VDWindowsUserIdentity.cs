/*
 * Represents a Windows account, identified by its SID, for access checks against directory ACLs.
 * The SID is serialized as text and rebuilt after deserialization. The Windows principal, the
 * linked user record and that record's guid are looked up lazily under one lock and cached in
 * fields. CheckAcl goes through ACL entries and grants on a match by the authenticated well-known
 * identity, the SID, Windows group membership, the linked user's guid or that user's parent guid.
 * The user data comes from a security access token fetched through loader-provided static
 * services, with one retry after a remoting failure.
 */
using System;
using System.Collections;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Extensions;

namespace CALBEREL.Atlas.VDir.Security
{    
    [Serializable]
    public class VDWindowsUserIdentity: IVDIdentity
    {
        /// <summary>
        /// One lock guards both the Windows principal cache and the user-record cache.
        /// </summary>
        private object m_sync = new object();

        /// <summary>
        /// The SID is carried across serialization in m_sidAsString instead of this field.
        /// </summary>
        [NonSerialized]
        private SecurityIdentifier m_userSid;
        private String m_sidAsString;

        /// <summary>
        /// Not serialized, so after deserialization the flag is false and the principal is looked
        /// up again on first access.
        /// </summary>
        [NonSerialized]
        private bool m_windowsUserSearched;
        [NonSerialized]
        private UserPrincipal m_windowsUser;

        /// <summary>
        /// These fields are not marked NonSerialized, so a found user record travels with a
        /// serialized copy.
        /// </summary>
        private bool m_atlasUserSearched;
        private ATUserSerial m_atlasUser;
        /// <summary>
        /// EmptyGuid stands for "not resolved yet or no linked user".
        /// </summary>
        private ATGuid m_atlasUserGuid = ATGuid.EmptyGuid();

        public const string IdentityType = "VDWindowsUserIdentity";

        public VDWindowsUserIdentity(SecurityIdentifier a_windowsUserSid)
        {
            m_userSid = a_windowsUserSid;
        }

        #region ISerializable Members

        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext a_context)
        {
            m_sidAsString = m_userSid.Value;
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext a_context)
        {
            // With an empty string the SID stays null after deserialization.
            if (!string.IsNullOrEmpty(m_sidAsString))
            {
                m_userSid = new SecurityIdentifier(m_sidAsString);
            }
        }

        string IVDIdentity.IdentityType
        {
            get { return VDWindowsUserIdentity.IdentityType; }
        }

        #endregion

        #region IVDIdentity Members

        /// <summary>
        /// Falls back to the SID text when no principal is found; a found principal's DisplayName
        /// is returned as is.
        /// </summary>
        public string Name
        {
            get 
            {
                UserPrincipal l_principal = WindowsUser;
                if (l_principal != null)
                {
                    return l_principal.DisplayName;
                }
                else
                {
                    return m_userSid.ToString();
                }
            }
        }
        /// <summary>
        /// The SID's string form, compared with ACE IdentityId values in MatchAce.
        /// </summary>
        public string Id
        {
            get { return m_userSid.ToString(); }
        }

        #endregion

        #region ACLs

        /// <summary>
        /// Entries only grant, never refuse: the method returns true on the first matching entry
        /// and false only after none grants. A ReadOnly request accepts any matching entry, while
        /// any other request needs a FullAccess entry; everyone-write grants any request.
        /// </summary>
        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right)
        {
            bool l_isReading = a_right == VDAccessRight.ReadOnly;

            if (a_acl.AllowsEveryoneWrite)
            {
                return true;
            }

            if (l_isReading)
            {
                if (a_acl.AllowsEveryoneRead)
                {
                    return true;
                }
            }

            foreach (VDAccessControlEntry ace in (ArrayList)a_acl)
            {
                if (VDWellknownAuthenticated.MatchAce(ace))
                {
                    if (l_isReading || ace.Right == VDAccessRight.FullAccess)
                    {
                        return true;
                    }
                }

                if (MatchAce(ace))
                {
                    if (l_isReading || ace.Right == VDAccessRight.FullAccess)
                    {
                        return true;
                    }
                }

                //the entry refers to a Windows user group, there is a potential match if the user is a member of the group
                if (ace.ACEType == VDACEType.WindowsGroup)
                {
                    if (MatchWindowsGroup(ace.IdentityId))
                    {
                        if (l_isReading || ace.Right == VDAccessRight.FullAccess)
                        {
                            return true;
                        }
                    }
                }
                if (ace.ACEType == VDACEType.AtlasUser)
                {
                    if (MatchAtlasUser(ace.IdentityId))
                    {
                        if (l_isReading || ace.Right == VDAccessRight.FullAccess)
                        {
                            return true;
                        }
                    }
                }
                //the entry refers to an Atlas user group, there is a potential match if the user is a member of the group
                if (ace.ACEType == VDACEType.AtlasGroup)
                {
                    ATUserSerial l_atlasUser = AtlasUser;
                    if (l_atlasUser != null)
                    {
                        // Only the linked user's direct parent guid is compared, as text, with the
                        // entry's id.
                        if (l_atlasUser.ParentObjectGuid.ToString() == ace.IdentityId)
                        {
                            if (l_isReading || ace.Right == VDAccessRight.FullAccess)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only WindowsUser entries whose id equals the SID text exactly, in case-sensitive ordinal
        /// comparison, match.
        /// </summary>
        public bool MatchAce(VDAccessControlEntry a_ace)
        {
            if (a_ace.ACEType == VDACEType.WindowsUser)
            {
                if (a_ace.IdentityId == Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The Windows user SID.
        /// </summary>
        public SecurityIdentifier WindowsUserSid
        {
            get { return m_userSid; }
        }

        /// <summary>
        /// The Windows user as a <c link="UserPrincipal">UserPrincipal</c> or <c>null</c> if the SID cannot be mapped.
        /// </summary>
        public UserPrincipal WindowsUser
        {
            get
            {
                try
                {
                    lock (m_sync)
                    {
                        if (m_windowsUserSearched)
                        {
                            return m_windowsUser;
                        }
                        // The flag is set before the lookup, so a null result or an exception is
                        // cached and never retried for this instance.
                        m_windowsUserSearched = true;
                        m_windowsUser = Extensions4WindowsPrincipal.LookupPrincipal(m_userSid) as UserPrincipal;
                    }
                }
                catch
                {
                    m_windowsUser = null;
                }
                return m_windowsUser;
            }
        }

        /// <summary>
        /// Checks whether the Windows user is a member of the specified Windows group.
        /// </summary>
        /// <param name="a_sid">The (Windows) group SID</param>
        /// <returns><c>true</c> if the user is a member of the specified Windows group.</returns>
        private bool MatchWindowsGroup(string a_sid)
        {
            try
            {
                return Extensions4WindowsPrincipal.BelongUserSid2GroupSid(m_userSid, new SecurityIdentifier(a_sid));
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The Atlas user associated with the Windows user or <c>null</c> if no Atlas user is associated.
        /// </summary>
        public ATUserSerial AtlasUser
        {
            get
            {
                try
                {
                    lock (m_sync)
                    {
                        if (m_atlasUserSearched)
                        {
                            return m_atlasUser;
                        }
                        // As with WindowsUser, the searched flag is set first, so a missing token
                        // or a failed fetch leaves null cached for good.
                        m_atlasUserSearched = true;
                        ATSecurityAccessToken token = GetSecurityAccessToken(m_userSid.ToString());
                        if (token != null)
                        {
                            m_atlasUser = GetUser(token.ClientUserID);
                        }
                        else
                        {
                            m_atlasUser = null;
                        }
                    }
                }
                catch
                {
                    m_atlasUser = null;
                }
                return m_atlasUser;
            }
        }

        /// <summary>
        /// Returns the objectGuid of the Atlas user associated with the Windows user or <see cref="ATGuid.EmptyGuid"/> if no Atlas user is associated.
        /// Only use this method if you only need the user guid but not the entire ATUserSerial object.
        /// </summary>
        public ATGuid AtlasUserGuid
        {
            // Prefers a cached user record, then a cached guid; otherwise it fetches only the
            // token. A missing token leaves the guid empty, so the next call asks again.
            get
            {
                try
                {
                    lock (m_sync)
                    {
                        if (m_atlasUserSearched && m_atlasUser != null)
                        {
                            return m_atlasUser.ObjectGuid;
                        }

                        if (!m_atlasUserGuid.IsEmptyGuid)
                        {
                            return m_atlasUserGuid;
                        }

                        ATSecurityAccessToken token = GetSecurityAccessToken(m_userSid.ToString());
                        if (token != null)
                        {
                            m_atlasUserGuid = token.ClientUserID;
                        }
                        else
                        {
                            m_atlasUserGuid = ATGuid.EmptyGuid();
                        }
                    }
                }
                catch
                {
                    m_atlasUserGuid = ATGuid.EmptyGuid();
                }
                return m_atlasUserGuid;
            }
        }

        /// <summary>
        /// Checks whether this user is the specified user.
        /// </summary>
        /// <param name="a_userGuid">the guid of the user</param>
        /// <returns><c>true</c> if the Atlas user associated with the Windows identity has the sepcified guid.</returns>
        private bool MatchAtlasUser(string a_userGuid)
        {
            try
            {
                ATUserSerial l_atlasUser = AtlasUser;
                if (l_atlasUser == null)
                {
                    return false;
                }
                // The guid's text form must match the entry's stored id exactly.
                return l_atlasUser.ObjectGuid.ToString() == a_userGuid;
            }
            catch
            {
            }
            return false;
        }

        private static IATUserManager m_userManager = null;
        /// <summary>
        /// The getter fetches the service from ATLoaderServices on every access; the setter is used
        /// to clear the reference after a remoting failure.
        /// </summary>
        private static IATUserManager UserManager
        {
            set
            {
                lock (typeof(VDWindowsUserIdentity))
                {
                    m_userManager = value;
                }
            }
            get
            {
                lock (typeof(VDWindowsUserIdentity))
                {
                    m_userManager = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as IATUserManager;

                    return m_userManager;
                }
            }
        }
        private static ATUserSerial GetUser(ATGuid a_userGuid)
        {
            // At most two calls: the first RemotingException clears the service and retries, the
            // second is rethrown. Other exceptions propagate at once.
            int l_attempts = 2;
            ATUserSerial result;
            while (true)
            {
                try
                {
                    result = UserManager.UserGet(a_userGuid, ATUserIncludeFlag.ContactAssignment, false, ATUserIncludeFlag.None);
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    if (--l_attempts <= 0)
                    {
                        throw;
                    }                
                    UserManager = null;
                    continue;
                }
                break;
            }
            return result;
        }

        private static IATNetAuthentication m_iATNetAuthentication = null;
        /// <summary>
        /// Assigning any value clears the stored reference; the getter fetches the service anew on
        /// every access.
        /// </summary>
        private static IATNetAuthentication Authentication
        {
            set
            {
                lock (typeof(VDWindowsUserIdentity))
                {
                    m_iATNetAuthentication = null;
                }
            }
            get
            {
                lock (typeof(VDWindowsUserIdentity))
                {
                    m_iATNetAuthentication = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameNetAuthentication) as IATNetAuthentication;

                    return m_iATNetAuthentication;
                }
            }
        }

        /// <summary>
        /// Same two-attempt pattern as GetUser, keyed by the system id, which callers here pass as
        /// the SID text.
        /// </summary>
        internal static ATSecurityAccessToken GetSecurityAccessToken(string a_systemId)
        {
            int l_attempts = 2;
            ATSecurityAccessToken result;
            while (true)
            {
                try
                {
                    result = Authentication.GetSecurityAccessToken(a_systemId);
                    break;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    Authentication = null;
                    if (--l_attempts <= 0)
                    {
                        throw;
                    }                
                }
            }
            return result;
        }


        #endregion
    }
}
