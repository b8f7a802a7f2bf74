/*
 * Represents an Atlas user as an access-control identity. It keeps the user's guid and loads the
 * full user record from the user manager only when first needed. ACL checks match entries against
 * that guid, the authenticated well-known identity, the user's parent object guid, the user's
 * stored Windows SID, and Windows groups containing that SID. The Atlas record and the looked-up
 * Windows principal are each fetched at most once per instance under one lock, and a failed fetch
 * is remembered as null. Static helpers resolve a user from an account and password or from a
 * session key, and each service call they make is retried once on RemotingException.
 */
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Extensions;
using System;
using System.DirectoryServices.AccountManagement;
using System.Runtime.Remoting;
using System.Security.Principal;

namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Binary-serializable: the Atlas guid, search flag and loaded record travel with the identity,
    /// while the Windows fields are excluded, so a deserialized copy repeats the Windows lookup.
    /// </summary>
    [Serializable]
    public class VDAtlasUserIdentity : IVDIdentity
    {        
        /// <summary>
        /// Set before the Windows lookup starts, so a failing or empty lookup is not repeated on
        /// later reads.
        /// </summary>
        [NonSerialized]
        private bool                            m_windowsUserSearched;

        /// <summary>
        /// Result of the Windows lookup; null when the user has no SID, when the principal found is
        /// not a user, or when the lookup threw.
        /// </summary>
        [NonSerialized]
        private UserPrincipal                   m_windowsUser;

        /// <summary>
        /// Set by both constructors; Id and MatchAce rely on it even when the record can't be
        /// loaded.
        /// </summary>
        private ATGuid                          m_atlasUserGuid;
        /// <summary>
        /// True once the record has been loaded or a load was attempted; the record-taking
        /// constructor sets it so no lookup happens.
        /// </summary>
        private bool                            m_atlasUserSearched;
        private ATUserSerial                    m_atlasUser;

        /// <summary>
        /// Guards both lazy lookups so concurrent readers don't fetch the same data twice.
        /// </summary>
        private object                          m_sync              = new object();

        public const string IdentityType = "VDAtlasUserIdentity";
        /// <summary>
        /// a_user must be non-null because its ObjectGuid is read here; the supplied record is used
        /// as is and no user-manager call is made.
        /// </summary>
        public VDAtlasUserIdentity(ATUserSerial a_user)
        {
            m_atlasUserGuid                   = a_user.ObjectGuid;
            m_atlasUser                         = a_user;
            m_atlasUserSearched                 = true;
        }

        /// <summary>
        /// Only the guid is stored. The record is fetched on the first read of AtlasUser, Name,
        /// WindowsUserSid or WindowsUser, or when an ACL check reaches a group or Windows entry.
        /// </summary>
        public VDAtlasUserIdentity(ATGuid a_userGuid)
        {
            m_atlasUserGuid   = a_userGuid;
        }

        #region Factory
        /// <summary>
        /// Authenticates the account and password, then loads the resulting user. A remoting
        /// failure surfaces after the second attempt, and other exceptions pass straight through.
        /// </summary>
        public static VDAtlasUserIdentity CreateIdentityFromCredentials(string a_account, string a_pwd)
        {
            return new VDAtlasUserIdentity(GetUser(a_account, a_pwd));
        }

        /// <summary>
        /// Same as the credential factory, but the user id comes from the token returned for the
        /// session key.
        /// </summary>
        public static VDAtlasUserIdentity CreateIdentityFromSessionkey(string a_sessionkey)
        {
            return new VDAtlasUserIdentity(GetUserFromSessionkey(a_sessionkey));
        }
        #endregion

        #region IVDPrincipal members

        string IVDIdentity.IdentityType => IdentityType;

        /// <summary>
        /// Falls back to the guid text when the record can't be loaded, so a name is always
        /// returned; reading it may trigger the remote lookup.
        /// </summary>
        public string Name
        {
            get
            {
                var atlasUser = AtlasUser;
                return atlasUser == null ? m_atlasUserGuid.ToString() : atlasUser.ObjectName;
            }
        }

        public string Id
        {
            get { return m_atlasUserGuid.ToString(); }
        }

        /// <summary>
        /// A ReadOnly request is satisfied by any matching entry, while every other right needs an
        /// entry whose right is FullAccess. Entries are checked in order and the first match
        /// grants; with no match, including an empty list without everyone flags, the result is
        /// false. Example: a write request against this user's entry holding ReadOnly fails, while
        /// a ReadOnly request against the same entry succeeds.
        /// </summary>
        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right)
        {
            var isReadAccess = (a_right == VDAccessRight.ReadOnly);

            // Everyone-write grants any requested right before any entry is examined.
            if (a_acl.AllowsEveryoneWrite)
                return true;

            if (isReadAccess && a_acl.AllowsEveryoneRead)
                return true;

            foreach (VDAccessControlEntry ace in a_acl)
            {
                // This match takes only the entry, not this user, so an entry it accepts grants
                // the same access to every Atlas user identity.
                if (VDWellknownAuthenticated.MatchAce(ace))
                {
                    if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                        return true;
                }

                // Direct match on this user's guid text, which needs no record lookup.
                if (MatchAce(ace))
                {
                    if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                        return true;
                }

                // A MailboxIdentity entry grants access when it matches the user's parent object guid
                // and ace.Right allows the requested right.
                if (ace.ACEType == VDACEType.AtlasGroup)
                {
                    // Group entries compare the guid text of the user's parent object with the
                    // entry's identity id; if the record can't be loaded, the entry is skipped.
                    var atlasUser = AtlasUser;
                    if (atlasUser != null)
                    {
                        if (atlasUser.ParentObjectGuid.ToString() == ace.IdentityId)
                        {
                            if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                                return true;
                        }
                    }
                }

                // The && short-circuit keeps MatchWindowsUser, and the record load it causes, from
                // running for other entry types.
                if (ace.ACEType == VDACEType.WindowsUser && MatchWindowsUser(ace.IdentityId))
                {
                    if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                        return true;
                }

                // Group membership is resolved through the user's Windows SID, so a user without a
                // SID never matches.
                if (ace.ACEType == VDACEType.WindowsGroup && MatchWindowsGroup(ace.IdentityId))
                {
                    if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                        return true;
                }
            }

            return false;
        }
        #endregion

        #region public stuff

        /// <summary>
        /// Exact, case-sensitive comparison of the entry id with the guid text from Id, limited to
        /// AtlasUser entries.
        /// </summary>
        public bool MatchAce(VDAccessControlEntry a_ace)
        {
            return a_ace.ACEType == VDACEType.AtlasUser &&
                a_ace.IdentityId == Id;
        }



        /// <summary>
        /// Compares the SID string stored on the Atlas record with the entry's string, ignoring
        /// case; a missing record or SID gives false.
        /// </summary>
        private bool MatchWindowsUser(string a_sid)
        {
            var atlasUser = AtlasUser;
            if (atlasUser == null)
                return false;

            if (atlasUser.WindowsSid == null)
                return false;

            if (String.Compare(atlasUser.WindowsSid, a_sid, true) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Any exception, such as one from a malformed SID string in the entry or on the record, is
        /// swallowed and treated as no membership.
        /// </summary>
        private bool MatchWindowsGroup(string a_sid)
        {
            try
            {
                SecurityIdentifier userSid = WindowsUserSid;
                if (userSid == null)
                    return false;

                return Extensions4WindowsPrincipal.BelongUserSid2GroupSid(userSid, new SecurityIdentifier(a_sid));
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Builds a new SecurityIdentifier from the record's SID string on each read; null when
        /// there is no record or no SID. A malformed stored string makes the constructor throw to
        /// the caller.
        /// </summary>
        public SecurityIdentifier WindowsUserSid
        {
            get
            {
                ATUserSerial atlasUser = AtlasUser;
                return atlasUser == null || atlasUser.WindowsSid == null ? null : new SecurityIdentifier(atlasUser.WindowsSid);
            }
        }

        /// <summary>
        /// Resolves the Windows account for the record's SID on first read. The cast yields null
        /// when the principal found is not a user, such as a group.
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
                            return m_windowsUser;

                        // Marked before the lookup, so an exception or null result is kept rather
                        // than retried on each access.
                        m_windowsUserSearched = true;

                        ATUserSerial atlasUser = AtlasUser;
                        if (atlasUser == null || String.IsNullOrEmpty(atlasUser.WindowsSid))
                        {
                            m_windowsUser = null;
                        }
                        else
                        {
                            m_windowsUser = Extensions4WindowsPrincipal.LookupPrincipal(new SecurityIdentifier(atlasUser.WindowsSid)) as UserPrincipal;
                        }
                    }
                }
                catch
                {
                    // Runs outside the lock, after the flag is already set, so later reads return
                    // this null.
                    m_windowsUser = null;
                }

                return m_windowsUser;
            }
        }

        /// <summary>
        /// Loads the record on first read. A failed load leaves null in place and is not retried
        /// for this instance, because the flag is already set. GetUser has already retried a
        /// RemotingException before any failure reaches this point.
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
                            return m_atlasUser;

                        m_atlasUserSearched = true;

                        m_atlasUser = GetUser(m_atlasUserGuid);
                    }
                }
                catch
                {
                    m_atlasUser = null;
                }

                return m_atlasUser;
            }
        }
        #endregion

        #region private

        private static IATUserManager m_userManager;
        /// <summary>
        /// Each read fetches the user manager from the loader again and stores it. Setting null
        /// between retries therefore only clears the field, and the next read obtains a fresh
        /// object.
        /// </summary>
        private static IATUserManager UserManager
        {
            get
            {
                lock (typeof(VDAtlasUserIdentity))
                {
                    m_userManager = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as IATUserManager;
                    return m_userManager;
                }
            }
            set
            {
                lock (typeof(VDAtlasUserIdentity))
                {
                    m_userManager = value;
                }
            }             
        }

        private static IATNetAuthentication m_NetAuthentication;
        /// <summary>
        /// Same pattern as UserManager, for the network authentication service.
        /// </summary>
        private static IATNetAuthentication NetAuthentication
        {
            get
            {
                lock (typeof(VDAtlasUserIdentity))
                {
                    m_NetAuthentication = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameNetAuthentication) as IATNetAuthentication;                    
                    return m_NetAuthentication;
                }
            }
            set
            {
                lock (typeof(VDAtlasUserIdentity))
                {
                    m_NetAuthentication = value;
                }
            }
        }

        /// <summary>
        /// Two attempts in total: numRetries starts at 2, the first RemotingException brings it to
        /// 1 and loops after resetting the manager, and the second brings it to 0 and rethrows. Any
        /// other exception propagates at once.
        /// </summary>
        private static ATUserSerial GetUser(ATGuid a_userGuid)
        {
            var numRetries = 2;
            while (true)
            {
                try
                {
                    return UserManager.UserGet(a_userGuid, ATUserIncludeFlag.User, false, ATUserIncludeFlag.None);
                }
                catch (RemotingException)
                {
                    if (--numRetries == 0)
                        throw;

                    UserManager = null;
                }
            }
        }

        /// <summary>
        /// Get the user for the given credentials
        /// </summary>
        private static ATUserSerial GetUser(string a_account, string a_pwd)
        {
            var numRetries = 2;
            while (true)
            {
                try
                {
                    // The inner GetUser(ATGuid) makes its own two attempts, and a
                    // RemotingException it rethrows is caught here too. A remoting failure during
                    // the user load can therefore cause up to four load attempts.
                    return GetUser(NetAuthentication.GetSecurityAccessTokenSimple(a_account, a_pwd, ATUserIncludeFlag.UserAll).ClientUserID);
                }
                catch (RemotingException)
                {
                    if (--numRetries == 0)
                        throw;

                    NetAuthentication = null;
                }
            }
        }

        private static ATUserSerial GetUserFromSessionkey(string a_sessionkey)
        {
            var numRetries = 2;
            while (true)
            {
                try
                {
                    // The session key is exchanged for an access token whose ClientUserID selects
                    // the user to load.
                    return GetUser(NetAuthentication.GetSecurityAccessTokenFromAuthorizationToken(a_sessionkey).ClientUserID);
                }
                catch (RemotingException)
                {
                    if (--numRetries == 0)
                        throw;

                    NetAuthentication = null;
                }
            }
        }
        #endregion
    }
}
