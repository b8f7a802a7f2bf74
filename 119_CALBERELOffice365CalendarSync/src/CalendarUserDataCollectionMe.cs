using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tracing;

namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// Collection object with type <see cref="ICalendarUserDataCollection"/>.
    /// Only saves data for the <see cref="GraphUser"/>.
    /// Singleton.
    /// </summary>
    public class CalendarUserDataCollectionMe : ICalendarUserDataCollection
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so no other instance can exist.
        /// </summary>
        public static readonly ICalendarUserDataCollection Instance = new CalendarUserDataCollectionMe();

        /// <summary>
        /// Guards m_userEntry. The public members take this lock; the protected GetMailboxList does
        /// not, so callers must hold it.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// This implements a 1:1 mapping of what we need.
        /// Is simpler to implement but should still work.
        /// </summary>
        private readonly UserCollectionEntry m_userEntry = new UserCollectionEntry();

        private CalendarUserDataCollectionMe()
        {
        }

        /// <summary>
        /// Adds new <see cref="GraphUser"/>s to the collection.
        /// </summary>
        public bool AddOrUpdateUser(GraphUser a_userData)
        {
            if (a_userData == null)
            {
                return false;
            }

            // A user with an empty guid is rejected, because the entry uses the guid as its key
            // and treats an empty guid as "no user".
            if (ATGuid.EmptyGuid() == a_userData.UserGuid)
            {
                return false;
            }

            lock (m_lock)
            {
                // Replaces any user stored before, so at most one user is ever held; adding a
                // second user drops the first.
                m_userEntry.Value = a_userData;
            }

            return true;
        }

        /// <summary>
        /// Gets a string containing information for the given user.
        /// For information about format, see <see cref="GraphUser.ToShortString"/>.
        /// </summary>
        public string GetShortUserInfo(ATGuid a_userGuid)
        {
            // Calls GetUserData while already holding the lock; this works because Monitor locks
            // are reentrant for the same thread. GetUserData returns null for an unknown guid, and
            // an empty string is then returned.
            lock (m_lock)
            {
                GraphUser userData = GetUserData(a_userGuid);
                return userData == null ? string.Empty : userData.ToShortString();
            }
        }

        /// <summary>
        /// Gets the <see cref="GraphUser"/> data for the specified user guid.
        /// </summary>
        public GraphUser GetUserData(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                // Returns the stored user only when the guid matches; any other guid gives null.
                if (m_userEntry.ContainsKey(a_userGuid))
                {
                    return m_userEntry.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Removes the given user from the collection.
        /// </summary>
        public void RemoveUser(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                // Removing a guid that is not stored does nothing, so the current user stays.
                if (m_userEntry.ContainsKey(a_userGuid))
                {
                    m_userEntry.Clear();
                }
            }
        }

        public bool ContainsUser(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                return m_userEntry.ContainsKey(a_userGuid);
            }
        }

        /// <summary>
        /// Gets the users in the default <see cref="GraphMailboxList"/> m_format.
        /// </summary>
        public GraphMailboxList GetMailboxListSynchronized()
        {
            // Locked wrapper around GetMailboxList, which reads the entry without locking.
            lock (m_lock)
            {
                return GetMailboxList();
            }
        }

        /// <summary>
        /// Gets the users in the default <see cref="GraphMailboxList"/> m_format.
        /// </summary>
        protected GraphMailboxList GetMailboxList()
        {
            GraphMailboxList userMailboxList = new GraphMailboxList();

            try
            {
                GraphUser userData = m_userEntry.Value;
                if (null != userData)
                {
                    GraphMailbox mailbox = userData.ToMailbox();
                    userMailboxList.Add(mailbox);
                }
            }
            catch
            {
            }

            return userMailboxList;
        }

        /// <summary>
        /// Internal collection object with a 1:1 mapping. Simple implementation
        /// but sufficient for the graph API as only one one user object is ever reserved.
        /// </summary>
        private class UserCollectionEntry
        {
            private ATGuid m_userGuid;

            private GraphUser m_userData;

            public ATGuid Key
            {
                get { return m_userGuid; }
                protected set
                {
                    m_userGuid = value;
                }
            }

            /// <summary>
            /// Setting the value also sets the key: a null value resets the key to empty, otherwise
            /// the key becomes the user's guid.
            /// </summary>
            public GraphUser Value
            {
                get
                {
                    return m_userData;
                }

                set
                {
                    m_userData = value;
                    if (m_userData == null)
                        Key = ATGuid.Empty;
                    else
                        Key = m_userData.UserGuid;
                }
            }

            public void Clear()
            {
                m_userGuid = ATGuid.Empty;
                m_userData = null;
            }

            /// <summary>
            /// An empty key never matches, so asking for an empty guid returns false even when no
            /// user is stored.
            /// </summary>
            public bool ContainsKey(ATGuid a_userGuid)
            {
                if (ATGuid.Empty == m_userGuid)
                {
                    return false;
                }

                if (m_userGuid == a_userGuid)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
