/*
 * Watches Outlook mail items and, for a voice message shown in an Explorer, re-enables its Reply
 * action. After the base connection step, Connected_To_MailItem checks the context. IsForwarded
 * then tests the form's category pair against two voice message classes and rules out items that
 * carry the message-class transport header. Only then does Enable_Action_Reply turn on the first
 * disabled reply-type action and save the item. COM objects are released in finally blocks, and
 * exceptions are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Action = Microsoft.Office.Interop.Outlook.Action;
using Headers = AddInOutlookApp.UM.MailItems.ParseTransportMessageHeaders.Headers;

namespace AddInOutlookApp.UM.WatchDogs
{
    internal class WatchDogVoice : WatchDogBase
    {
        #region Constructor

        public WatchDogVoice(IEnumerable<ProcessOlItemEventsStrategyBase> a_strategies)
            : base(a_strategies)
        {
        }

        #endregion

        #region Overrides of WatchDogBase

        protected override void Connected_To_MailItem()
        {
            // The base step runs in every context; the work below is for the Explorer only.
            base.Connected_To_MailItem();
            if (OlContext != OlContext.Explorer)
            {
                return;
            }

            if (!IsForwarded())
            {
                return;
            }
            Enable_Action_Reply();
        }

        private bool IsForwarded()
        {
            FormDescription olFormDescription = null;
            bool returnValue = false;
            try
            {
                olFormDescription = ((MailItem)ItemObj).FormDescription;
                // A form without a category or subcategory can't match a voice class, so false is
                // returned, and the finally block still releases the description.
                if (olFormDescription.Category == null || olFormDescription.CategorySub == null)
                {
                    return returnValue;
                }
                // Items that carry the message-class header are excluded even when their class is
                // a voice class.
                if (Is_VM_Sent_From_XPhoneServer())
                {
                    return returnValue;
                }
                returnValue = Is_Voice_MsgClass(olFormDescription);
            }
            catch (System.Exception exception)
            {
                // Any COM or cast failure leaves the result false.
                Fire_Out_Log_Error("WatchDogVoice IsForwarded Exception: " + exception);
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olFormDescription);
            }
            return returnValue;
        }

        /// <summary>
        /// A non-empty CALBERELMessageClass transport header counts as sent from the server. If the
        /// parser never calls back, the dictionary stays empty and the result is false.
        /// </summary>
        private bool Is_VM_Sent_From_XPhoneServer()
        {
            Dictionary <Headers, string > header_2_Values = new Dictionary<Headers, string >();

            ((MailItem)ItemObj).Try_Parse_SMTP_Header(new List<Headers>
                {
                    Headers.CALBERELMessageClass
                },
                x =>
                {
                    header_2_Values = x;
                });
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for a missing
            // key.
            return header_2_Values.ContainsKey(Headers.CALBERELMessageClass) && !String.IsNullOrEmpty(header_2_Values[Headers.CALBERELMessageClass]);
        }

        private bool Is_Voice_MsgClass(FormDescription olFormDescription)
        {
            // e.g. Category "IPM.Note.CALBEREL" and CategorySub "VoiceIn" give
            // "IPM.Note.CALBEREL.VoiceIn".
            string msgClass = olFormDescription.Category + "." + olFormDescription.CategorySub;
            // Compared case-insensitively, so a subcategory in different letter case still
            // matches.
            return String.Equals(msgClass, "IPM.Note.CALBEREL.VoiceIn", System.StringComparison.OrdinalIgnoreCase) ||
                   String.Equals(msgClass, "IPM.Note.CALBEREL.VoiceInForward", System.StringComparison.OrdinalIgnoreCase);
        }

        private void Enable_Action_Reply()
        {
            Actions olActions = null;
            Action olAction = null;
            try
            {
                olActions = ((MailItem)ItemObj).Actions;
                // Outlook collections are 1-based, so i runs from 1 to Count inclusive.
                for (int i = 1; i <= olActions.Count; i++)
                {
                    // Releases the action from the previous pass before fetching the next; the
                    // last one is released in finally.
                    ReleaseComObjectSafe.Execute(olAction);

                    olAction = null;
                    olAction = olActions[i];
                    // Skips actions that aren't replies and replies that are already enabled. Only
                    // the first disabled reply is changed, and the item is saved so the change
                    // persists.
                    if (olAction.CopyLike != OlActionCopyLike.olReply || olAction.Enabled) continue;
                    olAction.Enabled = true;
                    ((MailItem)ItemObj).Save();
                    break;
                }
            }
            catch (System.Exception exception)
            {
                Fire_Out_Log_Error("WatchDogVoice.EnableActionReply Exception: " + exception);
            }
            finally
            {
                // Runs on every exit path, including the break and any exception.
                ReleaseComObjectSafe.Execute(olActions, olAction);
            }
        }

        #endregion Overrides of WatchDogBase
    }
}
