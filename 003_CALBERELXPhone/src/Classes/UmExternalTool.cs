/*
 * Launches the fax and SMS programs found in the installation directory. The send dialogs get one
 * recipient written to a control file by UMFaxSmsControlFile, and the viewer gets a control file
 * for a received fax. Start throws ATException with the collected messages when creating the
 * control file failed. Otherwise it passes the quoted file path as the only argument, or no
 * argument for the empty dialogs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Starts the fax and SMS tools of the installation: empty, for recipients handed over in a ".grp"
    /// control file, or the fax viewer for a received fax (see UMFaxSmsControlFile).
    /// </summary>
    public static class UmExternalTool
    {
        private const string FaxDialog = "XpFaxDialog.exe";
        private const string SmsDialog = "XpSmsDialog.exe";
        private const string FaxViewer = "XpFaxViewer.exe";

        /// <summary>
        /// A tool counts as installed when its file exists at the combined path.
        /// </summary>
        public static bool IsFaxInstalled() => File.Exists(GetToolPath(FaxDialog));

        public static bool IsSmsInstalled() => File.Exists(GetToolPath(SmsDialog));

        public static bool HasNumber(VDCFieldCallNumber a_callNumber) => !string.IsNullOrWhiteSpace(GetNumber(a_callNumber));

        /// <summary>
        /// The number of a contact's call number field, empty if there is none.
        /// </summary>
        public static string GetNumber(VDCFieldCallNumber a_callNumber) => a_callNumber?.Value?.Number ?? string.Empty;

        public static void OpenEmptyFaxDialog() => Start(FaxDialog, null);

        public static void OpenEmptySmsDialog() => Start(SmsDialog, null);

        public static void OpenSendFaxDialog(XPContact a_contact, string a_number) => OpenSendDialog(UMFaxSmsControlFile.UmType.Fax, FaxDialog, a_contact, a_number);

        public static void OpenSendSmsDialog(XPContact a_contact, string a_number) => OpenSendDialog(UMFaxSmsControlFile.UmType.Sms, SmsDialog, a_contact, a_number);

        public static void OpenFaxViewer(ReceivedFaxData a_receivedFaxData) => Start(FaxViewer, UMFaxSmsControlFile.CreateFileToShowReceivedFax(a_receivedFaxData));

        private static void OpenSendDialog(UMFaxSmsControlFile.UmType a_umType, string a_tool, XPContact a_contact, string a_number)
        {
            // A null contact gives a recipient with only a number.
            var recipients = new List<UmMessageData> { new UmMessageData { Recipient = a_contact?.BaseContact, Number = a_number } };
            Start(a_tool, UMFaxSmsControlFile.CreateFileToSend(a_umType, recipients));
        }

        private static void Start(string a_tool, ATOperationResult<string> a_controlFile)
        {
            // A null control file means no argument; a failed one throws before any process
            // starts.
            if (a_controlFile != null && !a_controlFile.Success)
            {
                throw new ATException(a_controlFile.GetConcatenatedMessages());
            }
            // The quotes keep a path with spaces as one argument.
            Process.Start(GetToolPath(a_tool), a_controlFile == null ? string.Empty : "\"" + a_controlFile.Data + "\"");
        }

        private static string GetToolPath(string a_tool) => Path.Combine(GetXphoneInstallDir.Execute(), a_tool);
    }
}
