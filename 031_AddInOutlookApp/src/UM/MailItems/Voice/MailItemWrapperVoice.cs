/*
 * Voicemail wrapper: sending only marks it as sent. Init_VoiceMailPlayer saves a wave attachment
 * of the item to the temp directory and hands the saved file to the form's player.
 */
using AddInOutlookApp.UM.Extensions;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Wrapper of an opened voicemail: the voice form region plays its wave attachment.
    /// </summary>
    internal class MailItemWrapperVoice : MailItemWrapperBase
    {
        public MailItemWrapperVoice(Outlook.Inspector a_inspector, Outlook.MailItem a_item, MailItemWrappers a_container)
            : base(a_inspector, a_item, UMType.Voice, a_container)
        {
        }

        protected override void OnItemSend(ref bool a_cancel)
        {
            IsSent = true;
        }

        public void Init_VoiceMailPlayer(Voice.adxFrmVoice a_form)
        {
            // The callback returns true for attachments that are not wave files, and false once a
            // wave attachment has been handed to the save.
            Item.Iterate_Attachments((olAttachment, index) =>
            {
                if (!olAttachment.Is_Wave())
                    return true;
                olAttachment.Save_2_TempDirectory(x => a_form.Init_VoiceMailPlayer(x));
                return false;
            });
        }
    }
}
