using CALBEREL.Atlas.Telephony;
using Xunit;

namespace Telephony.Tests
{
    public class ResourceTextTests
    {
        /// <summary>
        /// An operation that times out fails with the SDK's timeout text from the TelephonyCltExport table; no file
        /// states that text, so it is the key followed by the operation's name.
        /// </summary>
        [Fact]
        public void TimeoutMessageNamesTheOperation()
        {
            Assert.Equal("ids_ex_AsyncTimeout MakeCall", AsyncOperation.CreateTimeoutException("MakeCall").Message);
        }
    }
}
