/*
 * Starts a virtual directory under a given licensed mode, then creates and activates one local
 * test adapter and polls its state. Under XPhoneEnterprise the adapter must end Deactivated; under
 * Unlimited it must end Active.
 */
using System.Diagnostics;
using System.Threading;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using Xunit;

namespace VDirEngine.Tests
{
    [Collection("VDirEngine")]
    public class LicensingTests
    {
        /// <summary>
        /// In an edition that limits the adapter count, an adapter that activates beyond the count is stopped for
        /// licensing; without that limit it stays active.
        /// </summary>
        [Theory]
        [InlineData(VDLicensedMode.XPhoneEnterprise, VDAdapterState.Deactivated)]
        [InlineData(VDLicensedMode.Unlimited, VDAdapterState.Active)]
        public void AdapterBeyondTheLicensedCountIsStopped(VDLicensedMode a_mode, VDAdapterState a_expected)
        {
            TestEnvironment.UseTempLocalData();
            TestEnvironment.UseTestModeClientModule();
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            TestContacts.Data = LuceneIndexStrategyTests.SampleContacts();

            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            // The mode under test is fixed when configuration begins, before the directory and the
            // adapter are activated.
            vdir.BeginConfiguration(a_mode, 0);
            vdir.Activate();
            var config = vdir.CreateAdapterConfig(TestLocalAdapter.Type);
            config.Name = "Local";
            VDAdapterBase adapter = vdir.CreateAdapter(config.GetConfiguration());
            vdir.ActivateAdapter(adapter.Guid);

            var watch = Stopwatch.StartNew();
            // Polls every 50 ms for up to 20 seconds, until the expected state is reached and no
            // task is running on the adapter.
            while ((adapter.State != a_expected || adapter.ActiveTask != VDTask.None) && watch.Elapsed.TotalSeconds < 20)
            {
                Thread.Sleep(50);
            }
            // The extra half second lets a later state change show before the assert, so an
            // adapter that is Active only briefly fails the Unlimited case.
            Thread.Sleep(500);
            Assert.Equal(a_expected, adapter.State);
        }
    }
}
