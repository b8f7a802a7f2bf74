using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint.Commander;
using CALBEREL.Atlas.VDir.Mapping;
using Xunit;

namespace VDirEngine.Tests
{
    [Collection("VDirEngine")]
    public class CommanderEndpointTests
    {
        /// <summary>
        /// The COMMANDER endpoint's configuration keeps numbers in the network format and its XMPP entries hidden,
        /// write-only and allowed to be empty; the endpoint itself runs with the communication terminal's format.
        /// </summary>
        [Fact]
        public void CommanderEndpointKeepsItsNumberFormatsAndXmppEntries()
        {
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            var configuration = new Configuration(VDConfigSchema.DefaultSchema);
            Assert.Equal(VDPhoneNumberFormat.Networkformat, configuration.PhoneNumberFormat);
            Assert.True(configuration.Mapping.TryGetMappingEntry("xmppAccount", out VDMappingEntry xmppAccount));
            Assert.Equal(VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty, xmppAccount.Flags);

            var endpoint = new VDEndpointCommander(new VirtualDirectory(new VDDirectorySerial("LOCAL")));
            endpoint.SetConfiguration(configuration.Serialize());
            Assert.Equal(VDPhoneNumberFormat.CommTerminal, endpoint.PhoneNumberFormat);
        }

        /// <summary>
        /// Each COMMANDER configuration gets its own default mapping: an entry removed from one is still in the next.
        /// </summary>
        [Fact]
        public void CommanderConfigurationsDoNotShareTheirDefaultMapping()
        {
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            new Configuration(VDConfigSchema.DefaultSchema).Mapping.RemoveMappingEntry("xmppAccount");
            Assert.True(new Configuration(VDConfigSchema.DefaultSchema).Mapping.ContainsMappingEntry("xmppAccount"));
        }
    }
}
