/*
 * Hands out process-wide instance ids as atomic increments, starting at 1, so concurrent callers
 * never get the same id.
 */
using System.Threading;

namespace CALBEREL.Atlas.VDir.DirectorySearchService
{
  public static class VDSearchServiceServices
  {
    private static long _instanceId = 0;

    public static long GetInstanceId()
    {
      return Interlocked.Increment(ref _instanceId);
    }
  }
}
