/*
 * Extension methods that close the sync connection, form and module, and run actions on the sync
 * form's UI thread, turning exceptions into logged errors or warnings and a bool result. A null
 * receiver means there is nothing to do, so the close helpers return true for it. The optional
 * logger is passed through ATLogVerifier.Verify before use.
 */
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

using System.Reflection;
using System.Windows.Forms;


namespace CALBEREL.XpSyncNotesDotNet
{ 
    public static class SyncNotesExtensions
    {
        /// <summary>
        /// Returns false only when Disconnect throws; the exception is logged as an error.
        /// </summary>
        internal static bool CloseSafe(this AUPConnection connection, IATLog a_logger = null)
        {
            if (connection == null)
                return true;           
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                connection.Disconnect();
                return true;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return false;
        }


        /// <summary>
        /// Unlike the other close helpers, a failing Close is neither logged nor rethrown; the
        /// result is just false.
        /// </summary>
        internal static bool CloseSafe(this frmSync syncForm)
        {
            if (syncForm == null)
                return true;
            try
            {
                if (syncForm != null)
                    syncForm.Close();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Runs the action synchronously through Invoke, blocking the caller until the UI thread
        /// has run it. A hidden form or a null action is skipped without notice, and any failure is
        /// logged only as a warning.
        /// </summary>
        internal static void InvokeSafe(this frmSync syncForm, Action<frmSync> fnInvokeOnForm, IATLog a_logger = null)
        {
            if (syncForm == null) return;
            if (fnInvokeOnForm == null) return;
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                if (syncForm.Visible)
                    syncForm.Invoke(new MethodInvoker(() => { fnInvokeOnForm(syncForm); }));
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
        }


        internal static bool CloseSafe(this ModSync syncModule, IATLog a_logger = null)
        {
            if (syncModule == null)
                return true;
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                syncModule.Close();
                return true;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return false;
        }


        /// <summary>
        /// There is no try/catch here: an exception from Invoke or from setting Visible reaches the
        /// caller.
        /// </summary>
        public static void SetVisibleSafe(this frmSync syncForm, bool visible)
        {
            if (syncForm == null) return;
            if (syncForm.InvokeRequired)
                syncForm.Invoke(new MethodInvoker(() => { syncForm.Visible = visible; }));
            else syncForm.Visible = visible;
        }


        /// <summary>
        /// Shows, raises and repaints the form in one marshalled call, so all three steps run
        /// together on the UI thread.
        /// </summary>
        public static void BringToFrontSafe(this frmSync syncForm)
        {
            if (syncForm == null) return;
            if (syncForm.InvokeRequired)
                syncForm.Invoke(new MethodInvoker(() => { syncForm.Visible = true; syncForm.BringToFront(); syncForm.Refresh(); }));
            else 
            { 
                syncForm.Visible = true; 
                syncForm.BringToFront();
                syncForm.Refresh();
            }
        }


        public static void SetCaptionsSafe(this frmSync syncForm, IATLog a_logger = null)
        {
            if (syncForm == null) return;
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                if (syncForm.InvokeRequired)
                    syncForm.Invoke(new MethodInvoker(() => { syncForm.SetCaptionsRunning(); }));
                else syncForm.SetCaptionsRunning();
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
        }
    }
}
