/*
 * Drives SetAddInInfos against the registry in one test. A per-user LoadBehavior of 2 stays
 * unchanged while the add-in has no HKLM key, and becomes 3 once that key exists. The second run
 * also removes the Resiliency DisabledItems key and enters the add-in's ProgId with 1 in
 * DoNotDisableAddinList. TestRegistry records every key it sets or creates, so disposing it puts
 * the registry back.
 */
using Microsoft.Win32;
using Outlook.ForceAddInLoad.App;
using Xunit;

namespace AddIns.Tests
{
    /// <summary>Outlook.ForceAddInLoad.App's work (its Main creates SetAddInInfos) on Mono's registry.</summary>
    [Collection("Registry")]
    public class ForceAddInLoadTests
    {
        private const string AddIn = @"SOFTWARE\Microsoft\Office\Outlook\Addins\AddinOutlookApp.AddinModule";
        private const string Resiliency = @"Software\Microsoft\Office\16.0\Outlook\Resiliency";

        [Fact]
        public void Installed_addin_gets_LoadBehavior_3_and_Outlooks_disabled_items_are_cleared()
        {
            using (var registry = new TestRegistry())
            {
                // An Office 16.0 install with an x64 Bitness value is in place before either run,
                // matching the 16.0 Resiliency path the assertions read.
                registry.Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\Office\16.0\Outlook", "Bitness", "x64");
                registry.Set(Registry.CurrentUser, AddIn, "LoadBehavior", 2, RegistryValueKind.DWord);
                registry.Set(Registry.CurrentUser, Resiliency + @"\DisabledItems", "1A2B", new byte[] { 1 }, RegistryValueKind.Binary);

                // Not installed for all users (HKLM): nothing changes.
                new SetAddInInfos(string.Empty);
                Assert.Equal(2, TestRegistry.Get(Registry.CurrentUser, AddIn, "LoadBehavior"));

                // The empty HKLM key is the only change between the two runs, so its existence
                // alone decides the second run's outcome.
                registry.CreateKey(Registry.LocalMachine, AddIn);
                new SetAddInInfos(string.Empty);

                Assert.Equal(3, TestRegistry.Get(Registry.CurrentUser, AddIn, "LoadBehavior"));
                Assert.Null(Registry.CurrentUser.OpenSubKey(Resiliency + @"\DisabledItems"));
                Assert.Equal(1, TestRegistry.Get(Registry.CurrentUser, Resiliency + @"\DoNotDisableAddinList", "AddinOutlookApp.AddinModule"));
                // Its log is switched on by a category of its own.
                Assert.Equal("Everything", TestSupport.LogCategory.Of(CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateClientLog("Outlook.ForceAddInLoad.App")));
            }
        }
    }
}
