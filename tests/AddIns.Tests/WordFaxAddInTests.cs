/*
 * Drives the fax add-in end to end the way Word would. WordHost creates the add-in module from its
 * registered ProgID, then runs the connection, startup and ribbon-load steps in that order.
 * ConnectedServer supplies a connector that reports itself connected with a logged-in user. The
 * test seeds the registry values the add-in reads and puts that connector in the static
 * ClientConnection slot. It then opens a document, clicks the fax ribbon button, and checks the
 * recorded print jobs and the active printer afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AddinExpress.MSO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Win32;
using Unity;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace AddIns.Tests
{
    /// <summary>
    /// Plays Word's part for the fax add-in, as Word does through Add-in Express: creates the module by its ProgID,
    /// connects it to Word, completes the startup and loads the ribbon.
    /// </summary>
    public static class WordHost
    {
        public static ADXAddinModule Start(Word.Application a_word)
        {
            // Word loads the assembly the ProgID is registered with.
            GC.KeepAlive(typeof(CALBEREL.AddInWordFaxApp.AddinModule));
            // Resolves the ProgID to a type and creates it through activation, as Word does; the
            // cast throws if the registered class is not an ADXAddinModule.
            var module = (ADXAddinModule)Activator.CreateInstance(Type.GetTypeFromProgID("AddInWordFaxApp.AddinModule"));
            // An empty array takes the place of Word's custom argument and is passed by reference
            // to both calls.
            Array custom = new object[0];
            module.OnConnection(a_word, 0, null, ref custom);
            module.OnStartupComplete(ref custom);
            // Loaded last, after startup completes, with the ribbon id of a Word document window
            // and empty customUI markup.
            module.RaiseRibbonLoad("Microsoft.Word.Document", "<customUI/>", null);
            return module;
        }
    }

    /// <summary>A server connection that is up: the state the add-in checks before it sends.</summary>
    internal class ConnectedServer : IATClientConnector
    {
        /// <summary>
        /// Only the connection state and identity members return usable values: Connection is null
        /// and Open throws, so any add-in path that opens or uses the service contract fails in
        /// this test.
        /// </summary>
        public IATServiceBaseContract Connection => null;
        public ATClientConnectorInfoFlags ConnectorInfo => ATClientConnectorInfoFlags.None;
        public bool? WasConnectedBeforeOnThisMachine => true;
        public string UcUsername => "JDoe";
        public ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
        public ATConnectionState ConnectionState => ATConnectionState.Connected;
        public ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_Current;
        public ATClientUserInfo LoggedInUserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "JDoe", CultureInfo.InvariantCulture);
        public bool IsOnlineMode => true;
        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }
        public OpenConnectionResult Open() => throw new NotSupportedException();
        public void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true) { }
        public void SwitchToOnlineOrOffline(bool a_isOnline) { }
        public void SetClientInfo(ATClientInfo a_clientInfo) { }
        public void Dispose() { }
    }

    [Collection("Registry")]
    public class WordFaxAddInTests
    {
        [Fact]
        public void Faxen_prints_the_active_document_on_the_fax_printer_and_restores_the_printer()
        {
            using (var registry = new TestRegistry())
            {
                // Seeds the Office install root and the fax printer name; the print job is later
                // expected under exactly this printer name.
                registry.Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot", "Path", "/opt/office");
                registry.Set(Registry.LocalMachine, @"SOFTWARE\CALBEREL\XPhone50\Printers", "Fax", "XPhone Fax");
                // ClientConnection.ClientConnector is static and shared, so the finally block
                // clears it to keep the connected state from reaching other tests.
                ClientConnection.ClientConnector = new ATClientConnector(typeof(IXPhoneContract), new ConnectedServer(), new UnityContainer());
                try
                {
                    var word = new Word.Application();
                    object missing = Type.Missing;
                    var letter = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                    var addin = WordHost.Start(word);

                    // Single throws if no button, or more than one, has this id, so a renamed or
                    // duplicated button fails here rather than at the assertions.
                    addin.GetContainer().Components.OfType<ADXRibbonButton>().Single(x => x.Id == "adxRibbonButton_4aea1acf4fb2491c98985b05911f083d").RaiseOnClick(null);

                    // Exactly one print job is expected: the new document, on the printer name
                    // read from the registry.
                    Assert.Equal(new[] { new KeyValuePair<string, Word.Document>("XPhone Fax", letter) }, word.PrintJobs);
                    // The active printer is back at its prior value, which shows the add-in
                    // restored it after printing.
                    Assert.Equal("Default Printer", word.ActivePrinter);
                }
                finally
                {
                    ClientConnection.ClientConnector = null;
                }
            }
        }
    }
}
