using CALBEREL.Atlas.VDir.Adapter.MAPI;
using Xunit;

namespace MapiAdapters.Tests
{
    public class LogTextTests
    {
        /// <summary>
        /// The contacts adapter logs its start with the text its ResX states for the key, the adapter's name filled in.
        /// </summary>
        [Fact]
        public void InitializingLogLineCarriesItsTextAndTheAdapterName()
        {
            Assert.Equal("Info: Adapter Kontakte: Beginne ...", ResX.Log_InitializingStartedObj("Kontakte").GetValueForLogging(false));
        }
    }
}
