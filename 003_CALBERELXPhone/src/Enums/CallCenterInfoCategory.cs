/*
 * Categories valued 0 to 9 in declaration order; inserting or reordering members shifts later
 * values.
 */
namespace CALBEREL.XPhone.Enums;

public enum CallCenterInfoCategory
{
    BusinessHours,
    AvailableAgentsCount,
    LongestWaitingCall,
    DistributionStrategy,
    AmountOfWaitingCalls,
    MyCumulatedQueueState,
    ReachabilityToday,
    ExcludingBusinessHours,
    AgentsInCallCount,
    MyRole
}
