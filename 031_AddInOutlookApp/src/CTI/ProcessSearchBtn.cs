/*
 * Shows a small search box at the mouse pointer and closes it when the user clicks anywhere
 * outside it. In_Execute creates the form first and only then subscribes to a global mouse-click
 * hook. Each hooked click compares the cursor with the form's bounds. Both close paths, the
 * outside click and the form closing itself, unsubscribe the hook and clear
 * m_frmSearchContactInput, the one piece of state they share.
 */
namespace AddinOutlookApp.CTI
{
    using AddInOutlookApp.Common.HookManager;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Search Activity.
    /// </summary>
    internal class ProcessSearchBtn
    {
        /// <summary>
        /// LogPrefix.
        /// </summary>
        private const string LogPrefix = "AddinOutlookApp.CTI.ProcessSearchBtn - ";

        /// <summary>
        /// Search input form.
        /// </summary>
        private frmSearchContactInput m_frmSearchContactInput = null;

        /// <summary>
        /// Raises when Error Log were raised.
        /// </summary>
        public event Action<string> Out_Log_Error;

        /// <summary>
        /// Raises when Debug Log were raised.
        /// </summary>
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Retrieves the current cursor position in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Point lpPoint);

        /// <summary>
        /// This is the entry point for the process.
        /// </summary>
        public void In_Execute()
        {
            try
            {
                // The cursor is read before the form is created, so the form opens at the
                // pointer's screen position.
                Point point = new Point();
                GetCursorPos(ref point);

                this.m_frmSearchContactInput = new AddinOutlookApp.CTI.frmSearchContactInput();
                this.m_frmSearchContactInput.Closing += this.frmSearchContactInput_Close;
                this.m_frmSearchContactInput.Show();
                this.m_frmSearchContactInput.frmSearchContactInputLoad(point);
                // The form is hidden right after being positioned; when CTIModule exists, its
                // handle goes to ShowActionDlg, and otherwise nothing in this code shows it again.
                this.m_frmSearchContactInput.Visible = false;

                //update always on top-most position
                if (AddinModule.CurrentInstance.CTIModule != null)
                {
                    AddinModule.CurrentInstance.CTIModule.ShowActionDlg(m_frmSearchContactInput.Handle);
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix} - _frmSearchContactInput.Show() ");
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.search_Btn_OnClick Exception: {ex}");

                if (this.m_frmSearchContactInput != null)
                {
                    // The Closing handler is detached before Close so frmSearchContactInput_Close
                    // does not run, and the return that follows means the mouse hook is never
                    // registered for a form that is already gone.
                    this.m_frmSearchContactInput.Closing -= this.frmSearchContactInput_Close;
                    this.m_frmSearchContactInput.Close();
                    this.m_frmSearchContactInput = null;
                }

                return;
            }

            try
            {
                // The hook is registered only after the form was set up without error; if
                // registration fails, the failure is only logged and the form stays open without
                // outside-click closing.
                HookManager.MouseClick += this.HookManager_MouseClick;
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.HookManager registration Exception: {ex}");
            }
        }

        /// <summary>
        /// HookManager into mouse position.
        /// </summary>
        /// <param name="sender"> sender.</param>
        /// <param name="e"> e.</param>
        private void HookManager_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The coordinates in e are ignored; the check reads the cursor position itself.
                if (this.Is_Click_Outside_SearchContactForm())
                {
                    this.Close_SearchContactForm();
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke(string.Format("{0}HookManager_MouseClick Exception: {1}", LogPrefix, ex));
            }
        }

        /// <summary>
        /// Clik into form?.
        /// </summary>
        /// <returns>true: Click between.</returns>
        private bool Is_Click_Outside_SearchContactForm()
        {
            // With no form open, every click counts as inside, so the handler does nothing.
            if (this.m_frmSearchContactInput == null)
            {
                return false;
            }

            Point point = new Point();
            // Cursor and Location are both in screen coordinates, and the bounds are inclusive: a
            // form at (100, 200) sized 232 by 39 treats X from 100 to 332 and Y from 200 to 239 as
            // inside.
            GetCursorPos(ref point);

            //Comparison of click point inide the form
            if ((point.X >= this.m_frmSearchContactInput.Location.X) &&
                (point.X <= this.m_frmSearchContactInput.Location.X + this.m_frmSearchContactInput.Size.Width) &&
                (point.Y >= this.m_frmSearchContactInput.Location.Y) &&
                (point.Y <= this.m_frmSearchContactInput.Location.Y + this.m_frmSearchContactInput.Size.Height))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Close the form.
        /// </summary>
        private void Close_SearchContactForm()
        {
            if (this.m_frmSearchContactInput == null)
            {
                return;
            }

            // The hook and the Closing handler are detached before Close, so
            // frmSearchContactInput_Close does not repeat this cleanup.
            HookManager.MouseClick -= this.HookManager_MouseClick;
            this.m_frmSearchContactInput.Closing -= this.frmSearchContactInput_Close;
            this.m_frmSearchContactInput.Close();
            this.m_frmSearchContactInput = null;
        }

        /// <summary>
        /// Event for the Form.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void frmSearchContactInput_Close(object sender, CancelEventArgs e)
        {
            try
            {
                // This runs when the form closes itself through Return, Escape, Tab or its close
                // image, so the hook stops firing for a form that no longer exists.
                HookManager.MouseClick -= this.HookManager_MouseClick;
                this.m_frmSearchContactInput = null;
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}frmSearchContactInput_Close Exception: {ex}");
            }
        }
    }
}
