/*
 * Shows an error message box with an OK button, an error icon and the resource-defined error
 * title.
 */
using System.Windows.Forms;

namespace AddinOutlookApp.Conference
{
    internal static class MsgBox
    {
        public static DialogResult ShowError(string message)
        {
            return MessageBox.Show(message, ResX.MsgBoxTitleError, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
