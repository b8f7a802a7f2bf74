/*
 * Resolves Windows security identifiers to directory principals and answers group membership
 * questions from a static cache. The cache maps each group SID to the SIDs of all users reachable
 * through nested groups. BelongUserSid2GroupSid fills the cache for a group on first use through
 * AddGroup, and a timer started in the static constructor rebuilds every cached entry every 14
 * minutes. A ReaderWriterLockSlim guards the dictionary; directory lookups run outside the lock,
 * and only the final store takes the write lock. Local machine groups are listed through
 * NetLocalGroupGetMembers, other groups through GroupPrincipal.GetMembers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Timers;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4WindowsPrincipal.cs
    /// Beschreibung: Sammlung von Extension-Methods für IdentityReferenceCollection.
    /// </summary>
    public static class Extensions4WindowsPrincipal
    {
        #region Cache für die AD Gruppen welche beim Logout während eines Callers aufkommen.
        /// <summary>
        /// Group SID mapped to the flattened list of user SIDs under it, including SIDs read from
        /// msRTCSIP-OriginatorSid; code in this class adds and replaces entries but never removes
        /// them.
        /// </summary>
        private static Dictionary<SecurityIdentifier, List<SecurityIdentifier>> m_cache;
        /// <summary>
        /// Refresh timer, created once in the static constructor and not stopped anywhere in this
        /// class.
        /// </summary>
        private static System.Timers.Timer m_timer;
        /// <summary>
        /// Guards m_cache. With NoRecursion, a thread that already holds the read lock throws if it
        /// asks for it again, so callers release the lock before calling other methods here that
        /// lock.
        /// </summary>
        private static ReaderWriterLockSlim m_rwLock;
        #endregion

        #region DLLImport
        /// <summary>
        /// Frees the buffer that NetLocalGroupGetMembers allocates; GetMembersSave calls it after
        /// it has read every entry.
        /// </summary>
        [DllImport("Netapi32.dll")]
        static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// Lists the members of a local group. Level 0 returns an array of
        /// LOCALGROUP_MEMBERS_INFO_0, each holding only a member SID pointer, and a null server
        /// name means the local computer.
        /// </summary>
        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupGetMembers(
        [MarshalAs(UnmanagedType.LPWStr)] string servername,
        [MarshalAs(UnmanagedType.LPWStr)] string localgroupname,
        int level,
        out IntPtr bufptr,
        int prefmaxlen,
        out int entriesread,
        out int totalentries,
        ref IntPtr resume_handle);
        #endregion

        #region Structure
        /// <summary>
        /// 0 LOCALGROUP_MEMBERS_INFO_0 lgrmi0_sid
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_MEMBERS_INFO_0
        {
            /// <summary>
            /// Points into the NetApi buffer and is valid only until NetApiBufferFree runs, so the
            /// SID must be copied into a SecurityIdentifier before then.
            /// </summary>
            public IntPtr lgrmi0_sid;
        }

        /// <summary>
        /// 2 LOCALGROUP_MEMBERS_INFO_2 lgrmi2_sid, lgrmi2_sidusage, lgrmi2_domainandname
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_MEMBERS_INFO_2
        {
            public IntPtr lgrmi2_sid;
            public int lgrmi2_sidusage;
            public string lgrmi2_domainandname;
        }
        #endregion

        #region VDPrincipalSearchResult
        /// <summary>
        /// Enumerable wrapper that lets a locally built member list and a GetMembers result be used
        /// the same way in a using block; Dispose passes the inner sequence to
        /// ATCSServices.SafeDispose.
        /// </summary>
        public class VDPrincipalSearchResult<T> : IEnumerable<T>, IDisposable
        {
            private IEnumerable<T> m_inner;

            internal VDPrincipalSearchResult(IEnumerable<T> a_array)
            {
                m_inner = a_array;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return m_inner.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return m_inner.GetEnumerator();
            }

            public void Dispose()
            {
                ATCSServices.SafeDispose(m_inner, true);
            }
        }
        #endregion

        #region Konstruktor / Operatoren
        /// <summary>
        /// Runs once before any member of the class is used, so the lock and the cache exist before
        /// the timer can fire. With AutoReset on, OnTimerElapsedEvent runs repeatedly on a
        /// thread-pool thread every 840000 ms (14 × 60 × 1000).
        /// </summary>
        static Extensions4WindowsPrincipal()
        {
            m_timer = null;
            m_rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            m_cache = new Dictionary<SecurityIdentifier, List<SecurityIdentifier>>();
            if (m_timer == null)
            {
                m_timer = new System.Timers.Timer();
                m_timer.AutoReset = true;
                m_timer.Elapsed += OnTimerElapsedEvent;
                m_timer.Interval = 840000;// 14Min 
                m_timer.Enabled = true;
            }
        }
        #endregion

        #region Timer
        /// <summary>
        /// Refreshes every cached group. It takes a snapshot of the keys under the read lock, then
        /// looks each group up again and recomputes its members outside the lock, taking the write
        /// lock only to replace the list. A group that can no longer be found keeps its old list. A
        /// failure for one SID is swallowed and the loop moves on to the next.
        /// </summary>
        private static void OnTimerElapsedEvent(object sender, ElapsedEventArgs e)
        {
            List<SecurityIdentifier> _keyList = null;
            m_rwLock.EnterReadLock();
            try
            {
                // ToList copies the keys so AddGroup can insert new entries after the read lock is
                // released without breaking this loop.
                _keyList = m_cache.Keys.ToList();
            }
            catch
            {

            }
            m_rwLock.ExitReadLock();

            // Null only when the key copy threw.
            if (_keyList == null) return;

            foreach (SecurityIdentifier _sid in _keyList)
            {
                GroupPrincipal _group = null;
                try
                {
                    _group = LookupPrincipal(_sid) as GroupPrincipal;
                    if (_group != null)
                    {
                        var _userSids = new HashSet<SecurityIdentifier>();
                        var _groupSids = new HashSet<SecurityIdentifier>();
                        GetGroupMembersRecursiv(_group, _userSids, _groupSids);
                        m_rwLock.EnterWriteLock();
                        try
                        {
                            // The member list is fully built before the write lock is taken, so
                            // the lock is held only for this assignment.
                            m_cache[_group.Sid] = new List<SecurityIdentifier>(_userSids);
                        }
                        catch
                        {

                        }
                        m_rwLock.ExitWriteLock();
                    }
                }
                catch
                {

                }
                finally
                {
                    // LookupPrincipal leaves its context open when it finds a principal, so this
                    // code disposes both. The context is read before the group is disposed.
                    if (_group != null)
                    {
                        PrincipalContext _context = _group.Context;
                        _group.Dispose();
                        if (_context != null) _context.Dispose();
                    }
                }
            }
        }
        #endregion

        #region BelongToGroup
        /// <summary>
        /// Prüft ob die SecurityIdentifier der Connection zu einer Gruppe gehört.
        /// </summary>
        /// <param name="a_principal">SID eines Benutzerkontos.</param>
        /// <param name="a_group">Gruppen auf dessen Zugehörigkeit überprüft werden soll.</param>
        /// <returns>Wahrheitswert</returns>
        public static Boolean BelongToGroup(this Principal a_principal, GroupPrincipal a_group)
        {
            // Only the group's SID is used; the check runs against the cached member list for that
            // SID.
            return a_principal.BelongToGroup(a_group.Sid);
        }

        /// <summary>
        /// Prüft ob die SecurityIdentifier der Connection zu einer Gruppe gehört.
        /// </summary>
        /// <param name="a_principal">SID eines Benutzerkontos.</param>
        /// <param name="a_groupSid">SID der Gruppen auf dessen Zugehörigkeit überprüft werden soll.</param>
        /// <returns>Wahrheitswert</returns>
        public static Boolean BelongToGroup(this Principal a_principal, SecurityIdentifier a_groupSid)
        {
            return BelongUserSid2GroupSid(a_principal.Sid, a_groupSid);
        }

        /// <summary>
        /// Prüft ob die SecurityIdentifier der Connection zu einer Gruppe gehört.
        /// </summary>
        /// <param name="a_userSid">SID eines Benutzerkontos.</param>
        /// <param name="a_groupSid">SID der Gruppen auf dessen Zugehörigkeit überprüft werden soll.</param>
        /// <returns>Wahrheitswert</returns>
        public static Boolean BelongUserSid2GroupSid(SecurityIdentifier a_userSid, SecurityIdentifier a_groupSid)
        {
            try
            {
                // Fills the cache for this group on first use. That can run a full recursive
                // directory query, so the first check per group is slow and later checks are
                // dictionary lookups. AddGroup takes and releases its own locks, so it must run
                // before the read lock below, which does not allow recursion.
                AddGroup(a_groupSid);
                m_rwLock.EnterReadLock();
                List<SecurityIdentifier> _users = null;
                // A group that could not be found has no entry, and the result is false.
                // Membership is exact SID equality against the flattened user list, and nested
                // group SIDs are not in that list, so asking about a subgroup's own SID returns
                // false.
                if (m_cache.TryGetValue(a_groupSid, out _users))
                {
                    if (_users != null)
                    {
                        return _users.Contains(a_userSid);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            // Any swallowed exception is also reported as not a member.
            return false;
        }
        #endregion

        #region GetMembers
        /// <summary>
        /// Lists the direct members of a group. For machine groups it calls NetLocalGroupGetMembers
        /// and resolves each returned SID through LookupPrincipal, dropping members that do not
        /// resolve; other groups use GetMembers. An exception in the machine branch returns the
        /// members collected up to that point.
        /// </summary>
        public static VDPrincipalSearchResult<Principal> GetMembersSave(this GroupPrincipal a_principal)
        {
            if (a_principal.ContextType == ContextType.Machine)
            {
                var _buffer = new List<Principal>();
                try
                {
                    int _read, _total;
                    IntPtr _resume = IntPtr.Zero;
                    IntPtr _bufptr;
                    // A prefmaxlen of -1 asks for all entries in one buffer, so no resume loop is
                    // needed; a nonzero return code or zero entries gives an empty result.
                    if (NetLocalGroupGetMembers(null, a_principal.Name, 0, out _bufptr, -1, out _read, out _total, ref _resume) == 0 && _read > 0)
                    {
                        IntPtr _iter = _bufptr;
                        for (int i = 0; i < _read; i++)
                        {
                            var _member = (LOCALGROUP_MEMBERS_INFO_0)Marshal.PtrToStructure(_iter, typeof(LOCALGROUP_MEMBERS_INFO_0));
                            // Moves forward one struct width, which is one pointer: 8 bytes per
                            // entry in a 64-bit process, 4 in a 32-bit one.
                            _iter += Marshal.SizeOf(typeof(LOCALGROUP_MEMBERS_INFO_0));
                            // Each resolved member carries its own open PrincipalContext, which
                            // whoever uses the member must dispose.
                            Principal _subItem = Extensions4WindowsPrincipal.LookupPrincipal(new SecurityIdentifier(_member.lgrmi0_sid));
                            if (_subItem != null)
                            {
                                _buffer.Add(_subItem);
                            }
                        }
                        // Called only after every SID in the buffer has been copied.
                        NetApiBufferFree(_bufptr);
                    }
                }
                catch
                {

                }
                return new VDPrincipalSearchResult<Principal>(_buffer);
            }
            else
            {
                return new VDPrincipalSearchResult<Principal>(a_principal.GetMembers());
            }
        }
        #endregion

        #region GetMembersRecursiv
        /// <summary>
        /// Flattens all user members, including those of nested groups, then looks each user SID up
        /// again. SIDs that do not resolve are dropped, and the group SIDs collected during the
        /// walk are not returned. Each returned principal has its own open context.
        /// </summary>
        public static VDPrincipalSearchResult<Principal> GetMembersRecursiveSave(this GroupPrincipal a_principal)
        {
            var _userSids = new HashSet<SecurityIdentifier>();
            var _groupSids = new HashSet<SecurityIdentifier>();
            GetGroupMembersRecursiv(a_principal, _userSids, _groupSids);

            var _result = new List<Principal>();
            foreach (SecurityIdentifier _sid in _userSids)
            {
                Principal _user = LookupPrincipal(_sid);
                if (_user != null)
                {
                    _result.Add(_user);
                }
            }

            return new VDPrincipalSearchResult<Principal>(_result);
        }
        #endregion

        #region AddGroup
        public static void AddGroup(string a_groupSid)
        {
            // The text must be a SID string such as "S-1-5-32-544"; invalid text throws from the
            // SecurityIdentifier constructor before the cache is touched.
            AddGroup(new SecurityIdentifier(a_groupSid));
        }

        /// <summary>
        /// Checks the cache under the read lock, looks the group up outside any lock, and hands it
        /// to AddGroup(GroupPrincipal), which checks again because another thread may have added it
        /// in the meantime. A SID that is not a group or cannot be found leaves the cache
        /// unchanged, so it is looked up again on the next call.
        /// </summary>
        public static void AddGroup(SecurityIdentifier a_groupSid)
        {
            bool _add = false;
            m_rwLock.EnterReadLock();
            try
            {
                _add = !m_cache.ContainsKey(a_groupSid);
            }
            catch
            {

            }
            m_rwLock.ExitReadLock();

            if (_add)
            {
                GroupPrincipal _groupPrincipal = null;
                try
                {
                    _groupPrincipal = LookupPrincipal(a_groupSid) as GroupPrincipal;
                    AddGroup(_groupPrincipal);
                }
                finally
                {
                    // Disposes the group and the context LookupPrincipal left open for it, after
                    // the cache update has finished with them.
                    if (_groupPrincipal != null)
                    {
                        PrincipalContext _context = _groupPrincipal.Context;
                        _groupPrincipal.Dispose();
                        if (_context != null) _context.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Null input is ignored. Members are computed outside the lock, and the indexer write
        /// means a concurrent insert for the same SID is overwritten instead of throwing; the later
        /// write wins.
        /// </summary>
        public static void AddGroup(GroupPrincipal a_groupPrincipal)
        {
            if (a_groupPrincipal == null) return;

            bool _add = false;
            m_rwLock.EnterReadLock();
            try
            {
                _add = !m_cache.ContainsKey(a_groupPrincipal.Sid);
            }
            catch
            {

            }
            m_rwLock.ExitReadLock();

            if (_add)
            {
                try
                {
                    var _userSids = new HashSet<SecurityIdentifier>();
                    var _groupSids = new HashSet<SecurityIdentifier>();
                    GetGroupMembersRecursiv(a_groupPrincipal, _userSids, _groupSids);
                    m_rwLock.EnterWriteLock();
                    try
                    {
                        m_cache[a_groupPrincipal.Sid] = new List<SecurityIdentifier>(_userSids);
                    }
                    catch
                    {

                    }
                    m_rwLock.ExitWriteLock();
                }
                catch
                {

                }
            }
        }
        #endregion

        /// <summary>
        /// Rekursive Ermittlung aller Benutzer einer Gruppe soweit diese in dem Gruppe direkt oder untergeordneten
        /// Gruppen sichtbar sind.
        /// </summary>
        /// <param name="a_users">Ausgabe aller gefundenen Benutzer</param>
        private static void GetGroupMembersRecursiv(Principal a_groupPrincipal, HashSet<SecurityIdentifier> a_users, HashSet<SecurityIdentifier> a_groups)
        {
            // Depth-first walk that puts user members into a_users and nested group SIDs into
            // a_groups. a_groups doubles as the visited set, so a group reached twice, or a cycle
            // such as A in B and B in A, is expanded only once. For example, group G with user U
            // and subgroup H, where H holds U and V, gives a_users {U, V} and a_groups {H}; G
            // itself is not added.
            GroupPrincipal _groupPrincipal = a_groupPrincipal as GroupPrincipal;
            // Ends the recursion when the principal is not a GroupPrincipal, including a null
            // passed in from a failed cast.
            if (_groupPrincipal == null) return;

            using (var _subEntrySearch = _groupPrincipal.GetMembersSave())
            {
                foreach (var _subEntry in _subEntrySearch)
                {
                    PrincipalContext _memberContext = null;
                    try
                    {
                        // Each member is disposed after use. For machine groups its context is
                        // disposed too, because LookupPrincipal created a separate context for
                        // each member; the contexts of members of other groups are not disposed
                        // here.
                        using (_subEntry)
                        {
                            if (_groupPrincipal.ContextType == ContextType.Machine) _memberContext = _subEntry.Context;
                            // Only the exact class string "group" recurses; every other member,
                            // computers included, is treated as a user.
                            if (_subEntry.StructuralObjectClass == "group")
                            {
                                if (a_groups.Add(_subEntry.Sid))
                                {
                                    GetGroupMembersRecursiv(_subEntry as GroupPrincipal, a_users, a_groups);
                                }
                            }
                            else
                            {
                                a_users.Add(_subEntry.Sid);
                                // A SID stored in the account's msRTCSIP-OriginatorSid attribute
                                // is added next to the account's own SID, so either one counts as
                                // a member.
                                SecurityIdentifier _sip = GetSecurityIdentifierFromAttribute(_subEntry, "msRTCSIP-OriginatorSid");
                                if (_sip != (SecurityIdentifier)null)
                                {
                                    a_users.Add(_sip);
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        if (_memberContext != null) _memberContext.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an account name to a principal. A leading ".\" or machine-name prefix is
        /// stripped, the name is translated to a SID, and the same three-step context search as
        /// LookupPrincipal(SecurityIdentifier) follows. Any failure, including an unknown name,
        /// returns null.
        /// </summary>
        public static Principal LookupPrincipal(string a_name)
        {
            try
            {
                string _name = a_name.Trim();
                if (_name.StartsWith(".\\"))
                {
                    _name = _name.Substring(2);
                }
                else if (_name.StartsWith(Environment.MachineName + "\\", StringComparison.InvariantCultureIgnoreCase))
                {
                    _name = _name.Substring(Environment.MachineName.Length+1);
                }
                Principal _principal = null;
                var _sid = new NTAccount(_name).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                byte[] _sidBytes = new byte[_sid.BinaryLength];
                _sid.GetBinaryForm(_sidBytes, 0);
                bool _isWellKnown = _sid.IsWellKnown();
                bool _isLocalAccount = _sid.IsLocalAccount();

                if (_isLocalAccount || _isWellKnown)
                {
                    var _localContext = new PrincipalContext(ContextType.Machine);
                    try
                    {
                        _principal = Principal.FindByIdentity(_localContext, IdentityType.Sid, _sid.Value);
                    }
                    catch
                    {

                    }
                    if (_principal == null) _localContext.Dispose();
                }

                if (_principal == null & !_isLocalAccount)
                {
                    string _netbios;
                    string _dnsname;
                    if (_sid.TryGetDomainNames(out _netbios, out _dnsname))
                    {
                        var _targetDomain = new PrincipalContext(ContextType.Domain, _dnsname ?? _netbios);
                        _principal = Principal.FindByIdentity(_targetDomain, IdentityType.Sid, _sid.Value);
                        if (_principal == null) _targetDomain.Dispose();
                    }
                }

                if (_principal == null && !_isLocalAccount && _isWellKnown)
                {
                    var _wellknownContext = new PrincipalContext(ContextType.Domain);
                    _principal = Principal.FindByIdentity(_wellknownContext, IdentityType.Sid, _sid.Value);
                    if (_principal == null) _wellknownContext.Dispose();
                }
                return _principal;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Tries up to three contexts in order. First the local machine, for local-account or
        /// well-known SIDs. Then, for SIDs that are not local, the domain named in the SID's
        /// account name, using its DNS name when one was found and the NetBIOS name otherwise.
        /// Last, the default domain context, for well-known SIDs still unresolved. A context that
        /// finds nothing is disposed; the one that finds the principal stays open, and the caller
        /// must dispose it through the principal's Context.
        /// </summary>
        public static Principal LookupPrincipal(SecurityIdentifier a_sid)
        {
            try
            {
                Principal _principal = null;
                bool _isWellKnown = a_sid.IsWellKnown();
                bool _isLocalAccount = a_sid.IsLocalAccount();

                if (_isLocalAccount || _isWellKnown)
                {
                    var _localContext = new PrincipalContext(ContextType.Machine);
                    try
                    {
                        _principal = Principal.FindByIdentity(_localContext, IdentityType.Sid, a_sid.Value);
                    }
                    catch
                    {

                    }
                    if (_principal == null) _localContext.Dispose();
                }

                if (_principal == null && !_isLocalAccount)
                {
                    string _netbios;
                    string _dnsname;
                    // TryGetDomainNames returns false only when the account name has no domain
                    // part. If its directory search fails it still returns true with only the
                    // NetBIOS name, leaving _dnsname null.
                    if (a_sid.TryGetDomainNames(out _netbios, out _dnsname))
                    {
                        var _targetDomain = new PrincipalContext(ContextType.Domain, _dnsname ?? _netbios);
                        _principal = Principal.FindByIdentity(_targetDomain, IdentityType.Sid, a_sid.Value);
                        if (_principal == null) _targetDomain.Dispose();
                    }
                }

                // Local accounts never reach a domain context; well-known SIDs the machine did not
                // resolve get this last try against the default domain.
                if (_principal == null && !_isLocalAccount && _isWellKnown)
                {
                    var _wellknownContext = new PrincipalContext(ContextType.Domain);
                    _principal = Principal.FindByIdentity(_wellknownContext, IdentityType.Sid, a_sid.Value);
                    if (_principal == null) _wellknownContext.Dispose();
                }

                // A failure anywhere above lands in the catch and returns null.
                return _principal;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Reads a SID-valued attribute from a user account's underlying DirectoryEntry. A binary
        /// value is parsed as a binary SID from offset 0; any other value is parsed as SID text.
        /// Returns null for a non-user principal, an underlying object that is not a
        /// DirectoryEntry, a missing or empty attribute, or any parse failure.
        /// </summary>
        public static SecurityIdentifier GetSecurityIdentifierFromAttribute(Principal a_principal, string a_attributeName)
        {
            if ((a_principal == null) || String.IsNullOrEmpty(a_attributeName)) return null;
            try
            {
                UserPrincipal _userPrincipal = a_principal as UserPrincipal;
                if (_userPrincipal == null) return null;

                if (_userPrincipal.GetUnderlyingObjectType() == typeof(DirectoryEntry))
                {
                    using (DirectoryEntry _de = (DirectoryEntry)_userPrincipal.GetUnderlyingObject())
                    {
                        if (_de.Properties.Contains(a_attributeName))
                        {
                            PropertyValueCollection _sipBytes = _de.Properties[a_attributeName];
                            if (_sipBytes.Count == 0) return null;
                            SecurityIdentifier _sip = null;
                            // With one value, Value is that value itself, such as a byte[] holding
                            // the binary SID. With several values it is an object array, the text
                            // parse then throws, and the method returns null.
                            if (_sipBytes.Value is byte[])
                            {
                                _sip = new SecurityIdentifier((byte[])(_sipBytes.Value), 0);
                            }
                            else
                            {
                                _sip = new SecurityIdentifier(_sipBytes.Value.ToString());
                            }
                            return _sip;
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }
    }
}
