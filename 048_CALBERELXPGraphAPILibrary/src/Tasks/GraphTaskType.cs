/*
 * Graph task kinds: close, subscribe, sync, subscription checks and transaction. Base, value 0, is
 * the default.
 */
namespace CALBEREL.XPGraphAPILibrary.Tasks
{
    public enum GraphTaskType
    {
        Base = 0,

        CloseMailbox = 1,
        CloseAll = 2,
        Subscribe = 3,
        UnsubscribeMailbox = 4,
        UnsubscribeAll = 5,

        CalendarSync = 6,
        CategorySync = 7,
        DeltaQuerySync = 8,

        CheckSubscriptions = 9,
        CheckSubscriptionsDue = 10,
        UpdateSubscriptionsDue = 11,

        Transaction = 12,
    }
}
