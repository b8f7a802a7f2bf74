/*
 * Detects whether a message was last forwarded or replied to and switches its message class to a
 * matching forward or reply class, then asks the owner to save it. In_Execute fills three fields
 * in a fixed order: the icon index, the last verb executed and the message class. It stops at the
 * first read that fails. GetNewMsgClass then maps the class using those fields, and In_Execute
 * writes the new class, the icon index and the message flags back onto the item. Out_DoSaveMsgItem
 * is raised only after all of those steps succeed; this class never saves the item itself.
 */
using System;
using CALBEREL.AddIn.Outlook.Common;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    internal class ChangeForwardReply
    {
        private const string LogPrefix = "ChangeForwardReply -";
        /// <summary>
        /// Written as the icon index whenever the class is changed. It is also compared with the
        /// icon index that was read, so an item that already has both a forward/reply class and
        /// this icon is left alone.
        /// </summary>
        private const int FORM_ICON = 0xFFFF;
        /// <summary>
        /// These are MAPI property tags; the low word 0x0003 marks a 32-bit integer property, which
        /// is why each value read is parsed as an int.
        /// </summary>
        private const int PR_ICON_INDEX = 0x10800003;
        private const int PR_LAST_VERB_EXECUTED = 0x10810003;
        /// <summary>
        /// Message flags property; bit 1 (value 2) is the unmodified flag set in
        /// Set_MessageUnmodified.
        /// </summary>
        private const int PR_MESSAGE_FLAGS = 0x0E070003;


        /// <summary>
        /// Each run overwrites these fields before GetNewMsgClass reads them, and they keep their
        /// values between calls. m_iconIndex is not set in the constructor, so it starts at 0.
        /// </summary>
        private string m_msgClass;
        private int m_lastExVerbExecuted;
        private int m_iconIndex;


        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        /// <summary>
        /// Raised at the end of a fully successful run; the subscriber decides when and how the
        /// item is saved.
        /// </summary>
        public event Action Out_DoSaveMsgItem;


        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }
        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }


        public ChangeForwardReply()
        {
            m_msgClass = string.Empty;
            m_lastExVerbExecuted = 0;
        }


        /// <summary>
        /// A failed read returns silently here, because the helper has already logged it. In that
        /// case nothing is written and no save is requested.
        /// </summary>
        public void In_Execute(object a_rdmpMsgItem)
        {
            if (!Try_GetRedemptionIconIndex(a_rdmpMsgItem))
            {
                return;
            }

            if (!Try_GetRedemptionLastVerbExecuted(a_rdmpMsgItem))
            {
                return;
            }

            if (!Try_GetRedemptionMsgClass(a_rdmpMsgItem))
            {
                return;
            }

            // The subject only feeds the debug line, so a failed read is logged and the run
            // continues with an empty subject.
            string subject = string.Empty;
            Redemption.Try_MessageItem_GetSubject(
                a_rdmpMsgItem,
                x => subject = x,
                ex => Fire_Out_Log_Error(LogPrefix + " Try_MessageItem_GetSubject Exception: " + ex));

            // An empty result means the verb is neither forward nor reply, the class has no
            // mapping, or the item is already converted. Returning here means no property is
            // written.
            string newMsgClass = GetNewMsgClass();
            if (string.IsNullOrEmpty(newMsgClass))
            {
                return;
            }


            Fire_Out_Log_Debug("ChangeForwardReply - ChangeForwardReply from: '" + m_msgClass + "' => '" + newMsgClass + "', Subject: '" + subject + "'");

            // The writes run in order: class, icon, flags. If one fails, the later ones are
            // skipped and no save is requested, but the earlier changes remain on the unsaved
            // item.
            if (!Redemption.Try_MessageItem_SetMessageClass(
                a_rdmpMsgItem,
                newMsgClass,
                ex => Fire_Out_Log_Error(LogPrefix + "Try_MessageItem_SetMessageClass Exception: " + ex)))
            {
                return;
            }

            if (!Redemption.Try_MessageItem_SetFields(
                a_rdmpMsgItem,
                PR_ICON_INDEX,
                FORM_ICON,
                ex => Fire_Out_Log_Error(LogPrefix + "Try_MessageItem_SetFields Exception: " + ex)))
            {
                return;
            }

            if (!Set_MessageUnmodified(a_rdmpMsgItem))
            {
                return;
            }


            Out_DoSaveMsgItem?.Invoke();
        }


        /// <summary>
        /// Example: class "IPM.Note.CALBEREL.Fax" with verb 104 gives
        /// "IPM.Note.CALBEREL.FaxForward". The same class with verb 102 goes to Get_MsgClass_Reply,
        /// which has no case for Fax and returns empty.
        /// </summary>
        private string GetNewMsgClass()
        {
            if (string.IsNullOrEmpty(m_msgClass))
            {
                return string.Empty;
            }

            string retVal = string.Empty;

            if (Is_LastVerb_Forward())
            {
                retVal = Get_MsgClass_Forward();
            }
            else if (Is_LastVerb_Reply())
            {
                retVal = Get_MsgClass_Reply();
            }

            return retVal;
        }


        private bool Is_LastVerb_Forward()
        {
            return m_lastExVerbExecuted == 104;
        }


        private string Get_MsgClass_Forward()
        {
            switch (m_msgClass)
            {
                case "IPM.Note.CALBEREL.VoiceIn": return "IPM.Note.CALBEREL.VoiceInForward";
                case "IPM.Note.CALBEREL.Fax": return "IPM.Note.CALBEREL.FaxForward";
                case "IPM.Note.CALBEREL.FaxIn": return "IPM.Note.CALBEREL.FaxInForward";
                case "IPM.Note.CALBEREL.FaxNDR": return "IPM.Note.CALBEREL.FaxNDRForward";
                case "IPM.Note.CALBEREL.FaxDR": return "IPM.Note.CALBEREL.FaxDRForward";
                case "IPM.Note.CALBEREL.NDR": return "IPM.Note.CALBEREL.NDRForward";
                case "IPM.Note.CALBEREL.DR": return "IPM.Note.CALBEREL.DRForward";
                case "IPM.Note.CALBEREL.SMS": return "IPM.Note.CALBEREL.SMSForward";
                case "IPM.Note.CALBEREL.SMSIn": return "IPM.Note.CALBEREL.SMSInForward";

                // For a class that is already a forward class, the same class is returned while
                // the icon index differs from FORM_ICON, so only the icon and flags get rewritten.
                // Once the icon equals FORM_ICON the result is empty, and a repeated event causes
                // no further save.
                case "IPM.Note.CALBEREL.VoiceInForward":
                case "IPM.Note.CALBEREL.FaxForward":
                case "IPM.Note.CALBEREL.NDRForward":
                case "IPM.Note.CALBEREL.SMSForward":
                case "IPM.Note.CALBEREL.FaxInForward":
                case "IPM.Note.CALBEREL.SMSInForward":
                case "IPM.Note.CALBEREL.DRForward":

                    if (m_iconIndex != FORM_ICON)
                    {
                        return m_msgClass;
                    }

                    break;
            }

            return string.Empty;
        }


        private bool Is_LastVerb_Reply()
        {
            return m_lastExVerbExecuted == 102 ||
                   m_lastExVerbExecuted == 103;
        }


        /// <summary>
        /// FaxIn is the only class with a reply mapping. FaxInReply follows the same icon rule as
        /// the forward classes.
        /// </summary>
        private string Get_MsgClass_Reply()
        {
            switch (m_msgClass)
            {
                case "IPM.Note.CALBEREL.FaxIn": return "IPM.Note.CALBEREL.FaxInReply";
                case "IPM.Note.CALBEREL.FaxInReply":
                    if (m_iconIndex != FORM_ICON)
                    {
                        return m_msgClass;
                    }

                    break;
            }

            return string.Empty;
        }


        /// <summary>
        /// Using ToString and then TryParse accepts either a boxed integer or a numeric string. A
        /// null value returns false without logging; a parse failure is logged.
        /// </summary>
        private bool Try_GetRedemptionIconIndex(object a_rdmpMsg)
        {
            object rdmpIconIndexObj = null;
            if (!Redemption.Try_MessageItem_GetFields(a_rdmpMsg, PR_ICON_INDEX, x => rdmpIconIndexObj = x,
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetFields 'PR_ICON_INDEX' Exception: {ex}");
                    }))
            {
                return false;
            }

            if (rdmpIconIndexObj is null)
            {
                return false;
            }

            if (!int.TryParse(rdmpIconIndexObj.ToString(), out m_iconIndex))
            {
                Fire_Out_Log_Error($"{LogPrefix} TryParse '{rdmpIconIndexObj}' to datatype 'int' failed");
                return false;
            }

            return true;
        }


        private bool Try_GetRedemptionLastVerbExecuted(object a_rdmpMsg)
        {
            object rdmpLastVerbExecutedObj = null;
            if (!Redemption.Try_MessageItem_GetFields(a_rdmpMsg, PR_LAST_VERB_EXECUTED, x => rdmpLastVerbExecutedObj = x,
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetFields 'PR_LAST_VERB_EXECUTED' Exception: {ex}");
                    }))
            {
                return false;
            }

            if (rdmpLastVerbExecutedObj is null)
            {
                return false;
            }

            if (!int.TryParse(rdmpLastVerbExecutedObj.ToString(), out m_lastExVerbExecuted))
            {
                Fire_Out_Log_Error($"{LogPrefix} TryParse '{rdmpLastVerbExecutedObj}' to datatype 'int' failed");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Success depends only on the Redemption call. A class read as empty makes GetNewMsgClass
        /// return empty, which ends the run.
        /// </summary>
        private bool Try_GetRedemptionMsgClass(object a_rdmpMsg)
        {
            return Redemption.Try_MessageItem_GetMessageClass(
                a_rdmpMsg,
                x => m_msgClass = x,
                ex => Fire_Out_Log_Error($"{LogPrefix} Try_MessageItem_GetMessageClass Exception: {ex}")
            );
        }


        /// <summary>
        /// Reads the flags, sets one bit and writes them back. It returns false only when the flags
        /// cannot be read or parsed; a failed write is reported through the error callback.
        /// </summary>
        private bool Set_MessageUnmodified(object a_rdmpMsg)
        {
            object msgFlagsObj = null;
            if (!Redemption.Try_MessageItem_GetFields(a_rdmpMsg, PR_MESSAGE_FLAGS, x => msgFlagsObj = x,
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetFields 'PR_MESSAGE_FLAGS' Exception: {ex}");
                    }))
            {
                return false;
            }

            if (msgFlagsObj is null)
            {
                return false;
            }

            int propValue;
            if (!int.TryParse(msgFlagsObj.ToString(), out propValue))
            {
                Fire_Out_Log_Error("ChangeForwardReply -TryParse read PR_MESSAGE_FLAGS failed");
                return false;
            }


            // Sets bit 1, for example flags 1 become 3; other bits are kept.
            propValue |= 1 << 1;


            Redemption.Try_MessageItem_SetFields(a_rdmpMsg, PR_MESSAGE_FLAGS, propValue,
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetFields 'PR_MESSAGE_FLAGS' to 'UNMODIFIED' Exception: {ex}");
                    });

            return true;
        }
    }
}
