/*
 * Contract for a GUID-keyed store of Graph users, covering add or update, lookup, removal,
 * membership checks and a synchronized mailbox list.
 */
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tracing;

namespace CALBEREL.Office365.CalendarSync
{
    public interface ICalendarUserDataCollection
    {
        bool AddOrUpdateUser(GraphUser a_userData);

        string GetShortUserInfo(ATGuid a_userGuid);

        GraphUser GetUserData(ATGuid a_userGuid);

        void RemoveUser(ATGuid a_userGuid);

        bool ContainsUser(ATGuid a_userGuid);

        GraphMailboxList GetMailboxListSynchronized();
    }
}
