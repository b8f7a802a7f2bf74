/*
 * A modal start-up dialog. It replaces its designer texts and icon with localized resources. On
 * OK, it reports the "do not show again" checkbox through a callback. Its link opens the add-in's
 * settings on a separate thread.
 */
using AddinOutlookApp.Sync.Extensions;
using CALBEREL.Atlas.Log;
using CALBEREL.Component.contracts.UserPresence;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace AddinOutlookApp.Sync
{
    internal partial class frmStartUp : Form
    {
        private readonly Action<bool> _doNotShowStartUpDialog;
        private string LogPrefix = "Sync.frmStartUp";

        public frmStartUp(Action<bool> a_doNotShowOnNextStartup)
        {
            InitializeComponent();
            _doNotShowStartUpDialog = a_doNotShowOnNextStartup;
            // This runs after InitializeComponent, so the resource texts overwrite the designer's
            // fixed German ones.
            AssingResources();
        }

        private void AssingResources()
        {
            Text = ResX.Dlg_Startup_DlgTitel;
            lblInfo1.Text = ResX.Dlg_Startup_lblInfo1;
            lblInfo2.Text = ResX.Dlg_Startup_lblInfo2;
            llblClick2ShowSettings.Text = ResX.Dlg_Startup_llblClick2ShowSettings;
            chkDoNotShowAgain.Text = ResX.Dlg_Startup_chkDoNotShowAgain;
            btnOK.Text = ResX.Dlg_Startup_btnOK;
            pctSyncIcon.Image = ResX.img_rbn_btn_sync_stopped.ToBitmap();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only OK reports the choice. The checkbox starts checked, so an unchanged click opts
            // out.
            _doNotShowStartUpDialog.Invoke(chkDoNotShowAgain.Checked);
            Close();
        }

        private void llblClick2ShowSettings_Click(object sender, EventArgs e)
        {
            try
            {
                Thread t = new Thread(AddinModule.CurrentInstance.ShowSettings);
                // The settings UI gets its own single-threaded-apartment thread, which Windows
                // Forms needs. Start returns at once, so this dialog is not blocked.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception ex)
            {
                // Only failures while creating or starting the thread land here. Exceptions inside
                // ShowSettings happen on the new thread and are not caught.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
    }
}
