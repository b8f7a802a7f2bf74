using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using Xunit;

namespace GroupwareSync.Tests
{
    public class LogCategoryTests
    {
        // The Redemption sync program's log has no level category of its own: its switch stays off unless named.
        [Fact]
        public void Redemption_sync_logs_under_the_undefined_category()
        {
            RuntimeHelpers.RunClassConstructor(typeof(XpClientSyncOutlook.XpSyncOptions).Assembly.GetType("XpClientSyncOutlook.ATLog").TypeHandle);
            Assert.Equal("Undefined", TestSupport.LogCategory.Of(ATLogFactory.GetOrCreateClientLog("XpSyncOutlookRedemption64")));
        }
    }
}
