using CALBEREL.Atlas.Log;
using Xunit;

namespace FaxSms.Tests
{
    public class SendLogTests
    {
        // The fax/SMS sender's log has no level category of its own: its switch stays off unless named.
        [Fact]
        public void Sender_logs_under_the_undefined_category()
        {
            new CALBEREL.XpSendDotNet.XpSendDotNet();
            Assert.Equal("Undefined", TestSupport.LogCategory.Of(ATLogFactory.GetOrCreateClientLog("XpSendDotNet")));
        }
    }
}
