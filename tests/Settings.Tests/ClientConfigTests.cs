/*
 * Checks CCUserSettings in its offline and online modes, and the GetClientSettings answers built
 * on it. The tests cover committing the local AppDataLocal section through a snapshot, defaults
 * that remain when the server sends no values, the Init flag combinations that are refused,
 * sections delivered by a TestConfigServer, and workplace and language answers read from the
 * settings and the registry. Registry keys and the log configuration are shared, so the class runs
 * in the Registry collection and the log test restores what it changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Template;
using CALBEREL.Component.contracts.GetClientSettings;
using Microsoft.Win32;
using Xunit;

namespace Settings.Tests
{
    [Collection("Registry")]
    public class ClientConfigTests
    {
        [Fact]
        public void LocalSectionIsSavedReadBackAndChangeIsNotified()
        {
            var user = "JDoe";
            var unity = TestConnectionState.Container(user, "Srv01");

            var settings = new CCUserSettings();
            settings.Init(unity, CCUserSettings.InitFlag.Offline);
            // The key joins the user and server names in lower case: JDoe on Srv01 gives
            // jdoe[srv01].
            Assert.Equal("jdoe[srv01]", settings.SettingsKey);
            Assert.Equal("", settings.AppDataLocal.DesktopWallPaper);

            var changed = new List<string>();
            settings.PropertiesChanged += (s, e) => { foreach (var p in e.Properties) if (p.PropertyName == "AppDataLocal") changed.Add(p.PropertyName); };

            // The live section cannot be committed, so changes go through a snapshot taken with
            // GetSnapshot.
            Assert.Throws<CCException>(() => settings.AppDataLocal.CommitChangesAsync(false).Wait());
            var snapshot = settings.AppDataLocal.GetSnapshot();
            snapshot.DesktopWallPaper = @"C:\wall.png";
            snapshot.CommitChangesAsync(false).Wait();

            // Committing the changed snapshot updates the live section and raises
            // PropertiesChanged exactly once for AppDataLocal.
            Assert.Single(changed);
            Assert.Equal(@"C:\wall.png", settings.AppDataLocal.DesktopWallPaper);

            // An unchanged commit raises nothing.
            changed.Clear();
            settings.AppDataLocal.GetSnapshot().CommitChangesAsync(false).Wait();
            Assert.Empty(changed);

            // A new instance for the same user and server reads the committed value back, so the
            // section is stored beyond the first instance.
            var again = new CCUserSettings();
            again.Init(TestConnectionState.Container(user, "Srv01"), CCUserSettings.InitFlag.Offline);
            Assert.Equal(@"C:\wall.png", again.AppDataLocal.DesktopWallPaper);
        }

        /// <summary>
        /// Template settings the server has not sent keep their defaults: a chat always begins new and is loaded
        /// when none is active, relationships are set by the user only. The settings log under the Application
        /// category.
        /// </summary>
        [Fact]
        public void TemplateSettingsWithoutServerValuesKeepTheirDefaults()
        {
            var settings = new CCUserSettings();
            settings.Init(TestConnectionState.Container("JRoe", "Srv02"), CCUserSettings.InitFlag.Offline);
            Assert.Equal(ATChatBehaviourEnum.AlwaysBeginNewChat | ATChatBehaviourEnum.LoadIfNoActiveChat, settings.ClientTemplate.ChatBehaviour);
            Assert.Equal(ATUserRelationshipMode.UserSetOnly, settings.ContactList.DefaultRelationshipMode);

            var manager = ATLogManagerBase.Instance;
            // The log configuration is global, so it is saved here and restored in finally so that
            // later tests see the old levels.
            var saved = manager.GetConfiguration();
            try
            {
                var levels = ATClientLogCategoryInfoList.CreateList();
                levels[ATLogLevelCategory.Application].LogLevel = TraceLevel.Verbose;
                manager.SaveConfiguration(levels);
                Assert.True(ATLogFactory.GetOrCreateClientLog("ClientConfig.LogCategory.Client").IsLogEnabled(ATLogLevel.Warning));
            }
            finally
            {
                manager.SaveConfiguration(saved);
            }
        }

        [Fact]
        public void InitRejectsFlagsWithoutAMode()
        {
            var unity = TestConnectionState.Container("u", "s");
            // InitFlag.None fails with the ids_CannotReadConfig message. Online without
            // Synchronous, and Offline with Synchronous, are also refused. Offline alone and
            // Online | Synchronous | WriteToRegistry are accepted in the other tests.
            Assert.Equal("ids_CannotReadConfig", Assert.Throws<CCException>(() => new CCUserSettings().Init(unity, CCUserSettings.InitFlag.None)).Message);
            Assert.Throws<CCException>(() => new CCUserSettings().Init(unity, CCUserSettings.InitFlag.Online));
            Assert.Throws<CCException>(() => new CCUserSettings().Init(unity, CCUserSettings.InitFlag.Offline | CCUserSettings.InitFlag.Synchronous));
        }

        [Fact]
        public void AClientWithoutLocalStorageTakesItsSettingsFromTheServer()
        {
            var server = new TestConfigServer();
            server.Settings["md/FirstName"] = "Anna";

            // The model's flags for a client without local storage (its master data, client template and client data changes are reported).
            var settings = new CCUserSettings();
            // Neither Online nor Offline is set, yet the master data comes from the server after
            // Start.
            settings.Init(server.Container(), CCUserSettings.InitFlag.NotifyMasterDataExternalChange | CCUserSettings.InitFlag.NotifyClientTemplateExternalChange | CCUserSettings.InitFlag.NotifyClientDataExternalChange);
            settings.Start();

            Assert.Equal("Anna", settings.MasterData.FirstName);
        }

        [Fact]
        public void ServerSectionsArriveAndTheClientSettingsAnswerFromTheWorkplace()
        {
            var server = new TestConfigServer();
            server.Settings["wp/IntegrationTypeFax"] = "3";
            server.Settings["wp/IntegrationTypeSms"] = "1";
            server.Settings["wp/IntegrationTypeTelephony"] = "2";
            server.Settings["fax/SmtpDomain"] = "fax.example";

            using (new UserRegistryKeys(@"Software\CALBEREL\XPhone50", @"Software\CALBEREL\XPhone50\Workplace", @"Software\CALBEREL\XPhone50\VoiceMailPlayer", @"Software\CALBEREL\XPhone50\Localization"))
            {
                var settings = new CCUserSettings();
                settings.Init(server.Container(), CCUserSettings.InitFlag.Online | CCUserSettings.InitFlag.Synchronous | CCUserSettings.InitFlag.WriteToRegistry);
                settings.Start();

                // The workplace value 3 reads as Commander | Groupware.
                Assert.Equal(ATTemplateIntegrationTypes.Commander | ATTemplateIntegrationTypes.Groupware, settings.Workplace.IntegrationTypeFax);
                Assert.Equal("fax.example", settings.Fax.SmtpDomain);
                // The fax section is filled from the server and is read-only.
                Assert.True(settings.Fax.IsReadOnly);

                var clientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();
                var answer = new Dictionary<WorkplaceInfos, bool>();
                clientSettings.Out_GetWorkplaceInformations += a_list => { foreach (var pair in a_list) answer.Add(pair.Key, pair.Value); };
                clientSettings.In_GetWorkplaceInformations(new[] { WorkplaceInfos.XPhone_Fax, WorkplaceInfos.Outlook_Fax, WorkplaceInfos.XPhone_SMS, WorkplaceInfos.Notes_SMS,
                    WorkplaceInfos.XPhone_Voice, WorkplaceInfos.Outlook_CTI, WorkplaceInfos.XPhone_CTI, WorkplaceInfos.Workplace });
                // The answers follow the order of the request. Fax 3 allows both XPhone_Fax and
                // Outlook_Fax. SMS 1 allows XPhone_SMS but not Notes_SMS. Telephony 2 allows
                // Outlook_CTI but not XPhone_CTI. Voice, which has no integration type set, and
                // Workplace are false.
                Assert.Equal(new[] { true, true, true, false, false, true, false, false }, answer.Values);

                CultureInfo language = null;
                clientSettings.Out_GetClientLanguage += a_culture => language = a_culture;
                // Without a LangID key the answer is the current UI culture; LCID 1031 then maps
                // to de-DE.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL\XPhone50\Localization\LangID", false);
                clientSettings.In_GetClientLanguage();
                Assert.Equal(CultureInfo.CurrentUICulture, language);
                Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\XPhone50\Localization\LangID").SetValue("LangID", 1031);
                clientSettings.In_GetClientLanguage();
                Assert.Equal("de-DE", language.Name);
            }
        }
    }
}
