/*
 * Checks that the static AccessCheck methods follow the UM settings loaded last from a played
 * config server. Load runs UserSettings against a TestConfigServer registered as the config
 * wrapper, and Features fills the feature list of a section. Each scenario fills the lic and wp
 * lists and a few other keys, loads the settings, and then queries AccessCheck. AccessCheck
 * answers from the state that loading left behind.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UMS;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.GetUMSettings.Atlas;
using Unity;
using Xunit;

namespace Settings.Tests
{
    /// <summary>
    /// This class shares the Registry collection with other tests that change registry keys, so
    /// xUnit does not run them in parallel.
    /// </summary>
    [Collection("Registry")]
    public class AccessCheckTests
    {
        /// <summary>Loads the UM settings through UserSettings from what the (played) server gives.</summary>
        private static UMSettings Load(TestConfigServer a_server)
        {
            var connector = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IUMSServicesContract)) { ServerHost = "localhost" });
            connector.Unity.RegisterInstance<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>(a_server);

            UMSettings loaded = null;
            var userSettings = new UserSettings();
            // The settings are kept only when the event reports success. If the event is not
            // raised during CreateUserSettings, Load returns null.
            userSettings.Out_UmSettings += (a_settings, a_success) => { if (a_success) loaded = a_settings; };
            userSettings.CreateUserSettings(connector);
            return loaded;
        }

        private static void Features(TestConfigServer a_server, string a_section, params string[] a_features)
        {
            // A section's list is a Count key plus one key per index. For example, two features
            // give Features/Count = 2, Features/0 and Features/1.
            a_server.Settings[a_section + "/Features/Count"] = a_features.Length.ToString();
            for (int i = 0; i < a_features.Length; i++)
                a_server.Settings[a_section + "/Features/" + i] = a_features[i];
        }

        [Fact]
        public void AccessCheckAllowsOnlyWhatLicenceWorkplaceAndTemplatesAllow()
        {
            using (new UserRegistryKeys(@"Software\CALBEREL\XPhone50", @"Software\CALBEREL\XPhone50\Localization"))
            {
                var allowing = new TestConfigServer();
                // Every feature is in both lists, all four integration types are 2, and the e-mail
                // and XMPP addresses are set, so every check below is expected to pass.
                Features(allowing, "lic", "Fax", "Sms", "VoiceMail", "Conference", "OutlookPresenceIntegration");
                Features(allowing, "wp", "Fax", "Sms", "VoiceMail", "Conference", "OutlookPresenceIntegration");
                foreach (var type in new[] { "Fax", "Sms", "Voicemail", "Telephony" })
                    allowing.Settings["wp/IntegrationType" + type] = "2";
                allowing.Settings["md/Email"] = "jdoe@example.com";
                allowing.Settings["md/XmppAddress"] = "jdoe@example.com";
                allowing.Settings["tt/ConferencingEnabled"] = "True";

                var settings = Load(allowing);
                Assert.Equal("jdoe@example.com", settings.PersonalSettings.XmppAddress);
                Assert.True(AccessCheck.AllowFaxUsage());
                Assert.True(AccessCheck.AllowSmsUsage());
                Assert.True(AccessCheck.AllowVoiceUsage());
                Assert.True(AccessCheck.AllowUmUsage());
                Assert.True(AccessCheck.AllowConferenceUsage());
                Assert.True(AccessCheck.AllowCalendarSyncUsage());

                // Fax on the workplace but not licensed, SMS only for the XPhone client, voice not on the
                // workplace, conference without e-mail address, no calendar licence.
                var refusing = new TestConfigServer();
                Features(refusing, "lic", "Sms", "VoiceMail", "Conference");
                Features(refusing, "wp", "Fax", "Sms", "Conference", "OutlookPresenceIntegration");
                foreach (var type in new[] { "Fax", "Voicemail" })
                    refusing.Settings["wp/IntegrationType" + type] = "2";
                // Value 1 here, against 2 in the allowing case, is what limits SMS to the XPhone
                // client.
                refusing.Settings["wp/IntegrationTypeSms"] = "1";
                refusing.Settings["tt/ConferencingEnabled"] = "True";
                refusing.Settings["md/Email"] = "";

                // The returned settings are not needed, because AccessCheck answers from the state
                // that this load leaves behind.
                Load(refusing);
                Assert.False(AccessCheck.AllowFaxUsage());
                Assert.False(AccessCheck.AllowSmsUsage());
                Assert.False(AccessCheck.AllowVoiceUsage());
                Assert.False(AccessCheck.AllowUmUsage());
                Assert.False(AccessCheck.AllowConferenceUsage());
                Assert.False(AccessCheck.AllowCalendarSyncUsage());
            }
        }
    }
}
