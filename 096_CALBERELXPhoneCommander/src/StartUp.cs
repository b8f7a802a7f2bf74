using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Resource;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Commander
{
    public class Startup
    {
        [STAThread]
        public static void Main(string[] a_args)
        {
            // Must run before anything else reads configuration, so that a corrupt user file is
            // set aside before it can break start-up.
            CheckUserConfig();

            CheckFirstInstanceAndRunApp(a_args);
        }

        /// <summary>
        /// Check user private configuration and try to correct it if it is corrupt. 
        /// </summary>
        private static void CheckUserConfig()
        {
            try
            {
                // Opening is done only to provoke a ConfigurationErrorsException; the result is
                // discarded.
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException cex)
            {
                // Configuration exception may result from corrupt client.config, therefore rename it.
                try
                {
                    // The exception names the file that failed to parse; when it is null or empty,
                    // nothing is copied or deleted.
                    string filename = cex.Filename;
                    if (!string.IsNullOrEmpty(filename))
                    {
                        // backup corrupt configuration file with fixed name "client.config.corrupt".
                        File.Copy(filename, filename + ".corrupt", true);
                        // Deleting the file lets the next opening start again from defaults. An
                        // earlier ".corrupt" backup is overwritten by the copy above.
                        File.Delete(filename);
                    }
                }
                catch (Exception) { }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Die Methode trägt dafür Sorge, dass jeweils nur eine Instanz der Anwendung gestartet wird (unabhängig davon, ob nur
        /// Commander oder auch UAC.PRO geöffnet wird).
        /// Wenn in dieser Methode ein Aufruf des Commanders erkannt wird und nur Commander verwendet wird, funktioniert das Verschieben des
        /// Fensters häufig nicht richtig, weil ab einer .NET Version vergessen wird, dass der Commander der Vordergrundprozess ist.
        /// In dieser Situation hilft auch ein Focussetzen nicht.
        /// Daher wurde die Aufrufsituatuion, bei der es nur um das Anzeigen des Commander-Fensters geht, in die MessageHelper.cs verlagert.
        /// </summary>
        /// <param name="a_args">Über die Commandozeile übergebene Parameter.</param>
        private static void CheckFirstInstanceAndRunApp(string[] a_args)
        {
            CommanderInstance instanceForCommander = null;

            try
            {
                // The instance is disposed in the finally block on every path, including after
                // RunApp returns, so ownership of first-instance status lasts for the whole run.
                instanceForCommander = CommanderInstance.InstanceForCommander;

                if (!instanceForCommander.IsFirstInstance)
                {
                    // A later launch only passes its arguments, such as call links, to the running
                    // copy and then exits without starting the UI.
                    ShowFirstInstance(a_args);
                }
                else
                {
                    RunApp();
                }
            }
            catch (Exception exception)
            {
                // Any failure during start-up is shown to the user instead of ending the process
                // silently.
                MessageBox.Show(exception.GetDetailedMessage(App.Logger), exception.GetType().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                instanceForCommander?.Dispose();
            }
        }


        /// <summary>
        /// Wenn der XPhoneCommander bereits gestartet ist, wird der Aufruf ignoriert, abgesehen von der Telefonie.
        /// Wird die Applikation mit einem tel: Parameter aufgerufen, wird die Nummer in die Tray-Bar übergeben
        /// und der schon vorhandenen Prozess wird über Named-Pipes über den Aufruf informiert.
        /// Hat der Anwender einen aktiven Anruf, wird er gefragt, welchen Anruf er machen will.
        /// 
        /// Aufrufvarianten von CALBEREL.XPhone.Commander.exe:
        /// tel:&lt;Rufnummer&gt;
        /// Aufruf an Kontakt(Ziel) mit Source und Target (PlaceCallEx) (Hat immer ein "voice:" als Prefix):
        /// voice:?source=&lt;Rufnummer&gt;&amp;target=&lt;Ziel&gt;&amp;targetType=1&amp;mediatype=1&amp;mediasubtype=1
        /// </summary>
        /// <param name="a_args">Command Line Parameter</param>
        private static void ShowFirstInstance(string[] a_args)
        {
            MessageHelper messageHelper = new MessageHelper();
            messageHelper.SendCommandLineArgs(a_args);
        }

        /// <summary>
        /// Starten der Anwendung 
        /// </summary>
        private static void RunApp()
        {
            var container = ATThreadSafeUnityContainer.Create();
            // The container is placed in the call context before the language is set and the App
            // is built, so code running during construction can resolve it.
            container.SetToCallContext();

            SetCurrentLanguage();

            var app = new App(container);
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// Sets the language for the current thread
        /// </summary>
        private static void SetCurrentLanguage()
        {
            CultureInfo newCulture = ATResourceServices.CurrentResourceCultureInfo;
            // The default culture properties cover threads created later, while the two
            // current-culture properties change only the thread already running.
            CultureInfo.DefaultThreadCurrentUICulture = newCulture;
            CultureInfo.DefaultThreadCurrentCulture = newCulture;
            CultureInfo.CurrentCulture = newCulture;
            CultureInfo.CurrentUICulture = newCulture;
        }
    }
}
