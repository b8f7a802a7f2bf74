/*
 * Picks the vector icon brush for a journal entry's communication state. The bound value may be an
 * XPJournalEntry, an Atlas JournalEntry or a bare ATComStateEnum. The first two are unwrapped to
 * their state and call serial. Follow-up calls replace the state's icon with one of two follow-up
 * icons. Otherwise a static table maps the state to a key in an icon dictionary that is loaded
 * once. When the icons cannot be loaded, the value carries no state, or the state has no key, a
 * transparent brush is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Converters
{
    public sealed class JournalComStateToBrushConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Caches the icon dictionary on first use and is shared by all instances of the converter.
        /// </summary>
        private static ResourceDictionary s_vectorIcons;
        /// <summary>
        /// Maps each communication state to a key in the icon dictionary, and several states share
        /// one icon. For example, both mailbox states use "VoicemailHoverDrawingBrush". A state
        /// missing from the table produces no key, which leaves the brush transparent.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Atlas.Journal.ATComStateEnum, string> s_brushDictionary =
           new System.Collections.Generic.Dictionary<Atlas.Journal.ATComStateEnum, string>()
           {
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStVoicemail,       "FaxReceivedDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMailbox,         "VoicemailHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMailboxOrphaned, "VoicemailHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallInAccDone,   "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallTransIn,     "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallInmissed,    "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallTransMiss,   "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedOut,       "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedAcc,       "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedMark,      "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedTrans,     "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedTraCan,    "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedRed,       "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedCan,       "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallMissAsm,     "AbsenceCallAssumedHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallMissAsmm,    "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmForw,     "AbsenceCallAssumedHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmTrans,    "AbsenceCallAssumedHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmMark,     "AbsenceCallAssumedHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmDone,     "InboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmRed,      "AbsenceCallAssumedHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissAsmCan,      "CallInAbsenceHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStFaxError,        "FaxErrorDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStFaxWait,         "FaxSendingDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStFaxDone,         "FaxSentDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStSMSError,        "SmsErrorDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStSMSWait,         "SmsSendingDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStSMSDone,         "SmsSentDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallProL,        "OutboundCallNoDialogPartnerHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallProD,        "OutboundCallNoDialogPartnerHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStCallPro,         "OutboundCallDoneHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStConfCurrent,     "GroupChatJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStConfWait,        "GroupChatJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStChatErr,         "ChatHoverJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStChat,            "ChatHoverJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStConfDone,        "GroupChatJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStChatDone,        "ChatHoverJournalDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStConfCall,        "GroupCallHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStMissedConfCall,  "GroupCallHoverDrawingBrush" },
                { CALBEREL.Atlas.Journal.ATComStateEnum.EnAtgcStConfMissed,      "GroupCallHoverDrawingBrush" }
           };

        #endregion // Properties

        /// <summary>
        /// Loads the icon resource dictionary from the styling assembly and keeps it in
        /// s_vectorIcons. If the load yields something other than a ResourceDictionary, the cache
        /// stays null and the next call tries the load again.
        /// </summary>
        static ResourceDictionary GetVectorIcons()
        {
            if (s_vectorIcons == null)
            {
                s_vectorIcons = Application.LoadComponent(new Uri("/CALBEREL.XPhone.Styling;component/VectorGraphics/VectorIcons.xaml",
                    UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }
            return s_vectorIcons;
        }

        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The default is transparent rather than null, so the target still receives a Brush
            // when no icon applies.
            Brush drawingBrush = Brushes.Transparent;
            ResourceDictionary vectorIcons = GetVectorIcons();

            // Return a transparent brush if icons are not available
            if (vectorIcons == null)
                return drawingBrush;

            CALBEREL.Atlas.Telephony.ATTCallSerial callSerial = null;
            var journalEntry = a_value as XPJournalEntry;
            // An XPJournalEntry is unwrapped to its base entry's state and call serial. The bare
            // state then passes through the next check unchanged, because it is not a
            // JournalEntry.
            if (journalEntry != null)
            {
                a_value = journalEntry.BaseEntry.ComState;
                callSerial = journalEntry.BaseEntry.CallSerial;
            }

            // A raw Atlas JournalEntry is unwrapped the same way, so all three input shapes reach
            // the enum check below.
            Atlas.Journal.JournalEntry journalEntryObj = a_value as Atlas.Journal.JournalEntry;
            if (journalEntryObj != null)
            {
                a_value = journalEntryObj.ComState;
                callSerial = journalEntryObj.CallSerial;
            }

            if (a_value is Atlas.Journal.ATComStateEnum)
            {
                Atlas.Journal.ATComStateEnum state = (Atlas.Journal.ATComStateEnum)a_value;
                // Follow-up status is read from the call serial and passed in with the state,
                // because GetBrushNameOfComState lets it take precedence over the table.
                string brushName = GetBrushNameOfComState(state, callSerial.IsCallFollowUp(), callSerial.IsCallFollowUpOutgoing());
                if (!String.IsNullOrEmpty(brushName))
                {
                    // The key comes from s_brushDictionary or one of the two follow-up names. A
                    // resource that is not a DrawingBrush makes the result null.
                    drawingBrush = vectorIcons[brushName] as DrawingBrush;
                }
            }
            return drawingBrush;
        }
        /// <summary>
        /// Returns the brush key for a state. For a follow-up call the state is ignored: outgoing
        /// picks the outgoing follow-up icon, otherwise the incoming one is used. For example,
        /// EnAtgcStFaxDone without follow-up gives "FaxSentDrawingBrush", and any state with an
        /// outgoing follow-up gives "InboundCallFollowUpOutgoingHoverDrawingBrush". A state without
        /// a table entry gives null.
        /// </summary>
        private static string GetBrushNameOfComState(Atlas.Journal.ATComStateEnum a_state, bool a_followUp, bool a_followUpOutgoing)
        {
            if (a_followUp)
                return a_followUpOutgoing ? "InboundCallFollowUpOutgoingHoverDrawingBrush" : "InboundCallFollowUpIncomingHoverDrawingBrush";

            string value;
            return s_brushDictionary.TryGetValue(a_state, out value) ? value : null;
        }

        /// <summary>
        /// The converter is one-way, so nothing converts back.
        /// </summary>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion // IValueConverter Members
    }
}
