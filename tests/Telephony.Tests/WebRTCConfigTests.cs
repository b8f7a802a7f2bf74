using CALBEREL.Atlas.Telephony.WebRTC;
using Xunit;

namespace Telephony.Tests
{
    public class WebRTCConfigTests
    {
        [Fact]
        public void EmptyConfigListsNoStunTurnServers()
        {
            Assert.Empty(ATTWebRTCConfig.Empty.StunTurnServers);
        }
    }
}
