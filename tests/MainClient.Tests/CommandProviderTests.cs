/*
 * Builds the main client model on a connector that is not connected, registers a command provider
 * for the empty context, and checks which commands two toolbars receive and in what order.
 */
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.CommandProviders;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The main client's command provider fills the toolbars the model declares.
    /// </summary>
    public class CommandProviderTests
    {
        [Fact]
        public void The_text_box_and_voicemail_menus_get_the_command_providers_commands()
        {
            // The client model as the program creates it, on a connector that is not connected.
            ATWeakEventManagerServices.UseWPFImplementation = false;
            // Only the connector's Unity container is used; no connection is made to the host.
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            var client = new XPhoneClient(unity, XPComponentType.Main, XPComponentFlags.Default_Commander);
            var manager = client.Main.CommandManager;
            manager.RegisterCommandProvider<XPEmptyContext>(new CommandProvider());

            // Toolbars are created from the manager after the provider is registered, and
            // GetCommands fills their Collection.
            var textBoxMenu = manager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.CommonTextBoxOperations);
            textBoxMenu.GetCommands(new XPEmptyContext());
            // Separators are removed before comparing, so only the commands and their order count.
            Assert.Equal(new[] { ATCommandId.Undo, ATCommandId.Cut, ATCommandId.Copy, ATCommandId.Paste, ATCommandId.PasteExecute, ATCommandId.Delete, ATCommandId.SelectAll },
                textBoxMenu.Collection.Select(a_c => a_c.CommandId).Where(a_id => a_id != ATCommandId.Separator).ToArray());

            var voicemailMenu = manager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.VoicemailFileDropDown);
            voicemailMenu.GetCommands(new XPEmptyContext());
            // This menu is compared unfiltered: exactly these two commands, upload first.
            Assert.Equal(new[] { ATCommandId.UploadVoicemailFileCommand, ATCommandId.DownloadVoicemailFileCommand }, voicemailMenu.Collection.Select(a_c => a_c.CommandId).ToArray());
        }
    }
}
