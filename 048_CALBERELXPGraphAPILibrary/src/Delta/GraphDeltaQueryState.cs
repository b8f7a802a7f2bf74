/*
 * Delta query states; Udef, value 0, is the default.
 */
namespace CALBEREL.XPGraphAPILibrary.Delta
{
    public enum GraphDeltaQueryState
    {
        Udef = 0,
        Initialized = 1,
        QueryPending = 2,
        QueryExecuted = 3,
    }
}
