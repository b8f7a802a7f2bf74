using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tracing;
using CALBEREL.Atlas;
using System.Collections.Generic;

namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// The instance of that collection stores the data of all users handled by the calendar sync.
    /// </summary>
    public class CalendarUserDataCollection : ICalendarUserDataCollection
    {
        #region - - -     singleton   - - -
        public static readonly ICalendarUserDataCollection Instance = new CalendarUserDataCollection();
        private CalendarUserDataCollection()
        {
        }
        #endregion

        #region - - -     memb.variables   - - -
        readonly object m_lock = new object();
        readonly Dictionary<ATGuid, GraphUser> m_userDatas = new Dictionary<ATGuid, GraphUser>();
        #endregion

        #region - - -     interface   - - -
        #region Sync calls (to be used only by Atlas)
        /// <summary>
        /// Adds the entry if new and updates this entry if existing.
        /// The entry is identified in the inner Dictionary by the UserGuid value of the a_userData object.
        /// The function fails if a_userData==null or a_userData.UserGuid is empty.
        /// </summary>
        /// <param name="a_userData">The data used to identify the user and to update or add the data.</param>
        /// <returns>true if the entry was added or updated</returns>
        public bool AddOrUpdateUser(GraphUser a_userData)
        {
            if (a_userData == null)
            {
                return false;
            }
            if (ATGuid.EmptyGuid() == a_userData.UserGuid)
            {
                return false;
            }
            lock (m_lock)
            {
                if (m_userDatas.ContainsKey(a_userData.UserGuid))
                {
                    m_userDatas[a_userData.UserGuid] = a_userData;
                }
                else
                {
                    m_userDatas.Add(a_userData.UserGuid, a_userData);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string for an unknown guid, for which GetUserData returns null.
        /// </summary>
        public string GetShortUserInfo(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                GraphUser userData = GetUserData(a_userGuid);
                return userData == null ? string.Empty : userData.ToShortString();
            }
        }

        public GraphUser GetUserData(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                if (m_userDatas.ContainsKey(a_userGuid))
                {
                    return m_userDatas[a_userGuid];
                }
                return null;
            }
        }

        public void RemoveUser(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                if (m_userDatas.ContainsKey(a_userGuid))
                {
                    m_userDatas.Remove(a_userGuid);
                }
            }
        }

        public bool ContainsUser(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                return m_userDatas.ContainsKey(a_userGuid);
            }
        }

        #endregion
        #region Async calls  (to be used only by XPOffice365ClientSync)
        public GraphMailboxList GetMailboxListSynchronized()
        {
            lock (m_lock)
            {
                return GetMailboxList();
            }
        }
        #endregion
        #endregion

        #region Internal functions

        #region Mailbox API for XPOffice365ClientSync
        /// <summary>
        /// Must be called while m_lock is held: enumerating m_userDatas while another thread
        /// changes it can throw. Users whose conversion throws are left out without a log entry, so
        /// the list can be shorter than the user count.
        /// </summary>
        protected GraphMailboxList GetMailboxList()
        {
            GraphMailboxList mailboxList = new GraphMailboxList();
            try
            {
                m_userDatas.Values.ForEach(userData =>
                {
                    try
                    {
                        if (userData != null)
                        {
                            GraphMailbox mbox = userData.ToMailbox();
                            mailboxList.Add(mbox);
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {
                return mailboxList;
            }
            return mailboxList;
        }
        #endregion
        #endregion
    }
}
