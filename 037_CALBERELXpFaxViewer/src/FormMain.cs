/*
 * Shows the fax view control in a window and switches the window's language to the client's
 * setting once that setting is known. When the window handle is first created, the handlers are
 * wired and the background helper starts. Its Out_Process step asks getClientSettings for the
 * language. The resulting CultureInfo is handed to syncContext, and syncContext's Out_Msg applies
 * it to both resource cultures and redraws the title through InitTexts. Debug and error messages
 * from the helpers all go to the shared logging instance.
 */
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Globalization;
using System.Windows.Forms;
using CALBEREL.EBCPatterns;

namespace CALBEREL.XpFaxViewer
{
    public partial class FormMain : Form
    {
        // Members.

        private Asyncronize asyncGetClientLanguage;
        private IGetClientSettings getClientSettings;
        private Logging logging;
        /// <summary>
        /// Guards the wiring in OnHandleCreated, which WinForms raises again whenever the handle is
        /// recreated; without it, every handler would be added again and the language fetched
        /// again.
        /// </summary>
        private bool onHandleCreated;
        private SyncContext<CultureInfo> syncContext;


        // Properties.

        internal XpFaxViewDotNet.XpFaxView XpFaxView
        {
            // Exposes the control so Program can fill its forward fields and subscribe to its
            // events.
            get
            {
                return xpFaxView;
            }
        }


        // Constructors.

        public FormMain()
        {
            InitializeComponent();

            asyncGetClientLanguage = new Asyncronize();
            getClientSettings = new GetClientSettings.Atlas.GetClientSettings();
            logging = new Logging();
            onHandleCreated = false;
            syncContext = new SyncContext<CultureInfo>();

            // Sets the title under the culture current at construction; syncContext_Out_Msg calls
            // it again once the client language arrives.
            InitTexts();
        }


        // Methods.

        private void InitTexts()
        {
            Text = Resource.XpFax;
        }


        // Event handlers.

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Skips all wiring at design time so the designer never starts a language fetch.
            if (!DesignMode)
            {
                if (!onHandleCreated)
                {
                    onHandleCreated = true;

                    // Handlers are attached before In_Execute so a result or log message raised
                    // during the fetch is not missed.
                    getClientSettings.Out_GetClientLanguage += new Action<CultureInfo>(getClientSettings_Out_GetClientLanguage);
                    getClientSettings.Out_Log_Debug += new Action<string>(getClientSettings_Out_Log_Debug);
                    getClientSettings.Out_Log_Error += new Action<string>(getClientSettings_Out_Log_Error);
                    syncContext.Out_Msg += new Action<CultureInfo>(syncContext_Out_Msg);

                    try
                    {
                        if (!DesignMode)
                        {
                            asyncGetClientLanguage.Out_Exception += new Action<Exception>(asyncGetClientLanguage_Out_Exception);
                            asyncGetClientLanguage.Out_Process += new Action(asyncGetClientLanguage_Out_Process);
                            asyncGetClientLanguage.In_Execute();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Catches only failures raised while wiring or starting; errors the helper
                        // reports through Out_Exception are logged by
                        // asyncGetClientLanguage_Out_Exception instead.
                        logging.LogError(exception.Message);
                    }
                }
            }
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            // Moves keyboard focus into the viewer as soon as the window is first shown.
            xpFaxView.Focus();
        }

        private void asyncGetClientLanguage_Out_Exception(Exception obj)
        {
            logging.LogError(string.Format("Exception in Asyncronize GetClientLanguage: {0}", obj));
        }

        private void asyncGetClientLanguage_Out_Process()
        {
            getClientSettings.In_GetClientLanguage();
        }

        private void getClientSettings_Out_GetClientLanguage(CultureInfo obj)
        {
            // The culture is passed through syncContext rather than applied here, and
            // syncContext_Out_Msg does the actual update.
            syncContext.In_Msg(obj);
        }

        private void getClientSettings_Out_Log_Debug(string obj)
        {
            logging.LogDebug(obj);
        }

        private void getClientSettings_Out_Log_Error(string obj)
        {
            logging.LogError(obj);
        }

        private void syncContext_Out_Msg(CultureInfo obj)
        {
            // Both resource cultures are set so that InitTexts and any later lookups in either
            // resource set use the client language.
            Resource.Culture = obj;
            XpFaxShared.Resources.Util.Culture = obj;

            InitTexts();
        }
    }
}
