/*
 * For a voice mail preview, saves the mail item's first wave attachment to the temp directory and
 * loads it into the voice form's player; for any other preview type it hides the form. In_Execute
 * drives the flow, Try_Save_Attachment_2_HD hands the saved path back through a callback, and both
 * report only through the two log events.
 */
namespace AddInOutlookApp.UM.MailItems.Voice {
    using System;
    using CALBEREL.EBCPatterns;

    using AddInOutlookApp.UM.Extensions;

    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;

    // This class provides a control that assigns a wave file to a voice control. 
    internal class AssingWaveFile2VoiceCtrl {
        private const string LogPrefix = "AssingWaveFile2VoiceCtrl - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        private void Fire_Out_Log_Debug(string a_msg) {
            var handle = Out_Log_Debug;
            handle?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg) {
            var handle = Out_Log_Error;
            handle?.Invoke(a_msg);
        }

        /// <summary>
        /// Component1 is the preview type, Component2 the mail item and Component3 the voice form;
        /// a missing form ends the call without touching anything.
        /// </summary>
        public void In_Execute(CALBERELTuple<ExplorerPreviewUmType, Outlook.MailItem, adxFrmVoice> a_msg) {
            if (a_msg.Component3 == null) {
                Fire_Out_Log_Debug("AssingWaveFile2VoiceCtrl - adxFrmVoice instance missing => leave");
                return;
            }
            if (a_msg.Component1 != ExplorerPreviewUmType.Voice) {
                a_msg.Component3.Visible = false;
                Fire_Out_Log_Debug(string.Format("{0}ExplorerPreviewUmType '{1}' => leave", LogPrefix, a_msg.Component1));
                return;
            }
            var fileName = string.Empty;

            // The lambda captures fileName so the path chosen inside the attachment loop is
            // available here once saving succeeds.
            if (Try_Save_Attachment_2_HD(a_msg.Component2, x => fileName = x)) {
                a_msg.Component3.Visible = true;
                Fire_Out_Log_Debug("AssingWaveFile2VoiceCtrl - Save attachment as file succeeded. Init_VoiceMailPlayer with: " + fileName);
                a_msg.Component3.Init_VoiceMailPlayer(fileName);
            }
            else {
                a_msg.Component3.Visible = false;
                Fire_Out_Log_Debug("AssingWaveFile2VoiceCtrl - Save attachment failed. Deinit_VoiceMailPlayer.");
                a_msg.Component3.DeInit_VoiceMailPlayer();
            }
        }

        private bool Try_Save_Attachment_2_HD(Outlook.MailItem a_olMailItem, System.Action<string> out_path) {
            var succeeded = false;
            try {
                // The callback returns true to pass over non-wave attachments and false right
                // after a wave attachment has been saved.
                a_olMailItem.Iterate_Attachments((olAttachment, index) => {
                    if (!olAttachment.Is_Wave()) {
                        return true;
                    }
                    olAttachment.Save_2_TempDirectory(x => {
                        Fire_Out_Log_Debug("AssingWaveFile2VoiceCtrl -  Try save file to: " + x);
                        out_path(x);
                    });
                    // succeeded is set only after Save_2_TempDirectory returns, so an exception
                    // while saving leaves the result false and is logged below.
                    succeeded = true;
                    return false;
                });
            }
            catch (System.Exception e) {
                Fire_Out_Log_Error(string.Format("{0}Try_Save_Attachment_2_HD Exception: {1}", LogPrefix, e));
            }

            return succeeded;
        }

    }
}
