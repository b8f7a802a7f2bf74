/*
 * Builds a record of a sent fax or SMS in the user's Outlook store through Redemption RDO calls.
 * Execute creates an RDO session, logs on to the current Outlook profile and creates a mail item
 * of the subclass's MsgClass. It then sets the common sent-item properties, lets the subclass set
 * its type-specific ones through Try_SetRDOMailItemsProperties, and finally saves the item and
 * moves it to the Sent Items folder. The item and settings passed to Execute are kept in UmItem
 * and UmSettings so the subclass can read them during the property step. Each failed step ends the
 * run with a failed SendResult, and the finally block hands the session to ReleaseComObjectSafe on
 * every path.
 */
using System;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using Outlook=Microsoft.Office.Interop.Outlook;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SentItem
{
    /// <summary>
    /// T is the item type the subclass fills in, FaxItem or SmsItem in the two subclasses here.
    /// </summary>
    internal abstract class CreateSentItemBase<T>
    {
        protected abstract string LogPrefix { get; }

        protected abstract string MsgClass { get;}
        /// <summary>
        /// Set at the start of each Execute and read later by Try_SetRDOMailItemsProperties, so a
        /// second Execute running on the same instance at the same time would overwrite them.
        /// </summary>
        protected T              UmItem    { get; private set;}
        protected UMSettings     UmSettings{ get; private set;}
        public event        Action<string> Out_Log_Debug;
        public event        Action<string> Out_Log_Error;

        /// <summary>
        /// These helpers are passed as error callbacks to the Redemption calls, so subclass log
        /// output goes through the same events.
        /// </summary>
        protected void Fire_Out_Log_Debug(String a_msg)
        {
            Out_Log_Debug(a_msg);
        }

        protected void Fire_Out_Log_Error(String a_msg)
        {
            Out_Log_Error(a_msg);
        }



        /// <summary>
        /// out_sendResult is called only when a step fails, each time with false and a message for
        /// that step; a run that reaches SaveAndMove2SentItemsFolder reports nothing through it.
        /// </summary>
        public void Execute(T a_umItem, UMSettings a_umSettings, Action<SendResult> out_sendResult)
        {
            object rdoSession       = null;
            object rdoMailItem      = null;
            UmItem                  = a_umItem;
            UmSettings              = a_umSettings;

            try
            {
                Out_Log_Debug(String.Format("{0} Start CreateSentItem", LogPrefix));

                // The session arrives through the setter callback, so if creation fails rdoSession
                // is still null when the finally block passes it on.
                if (!Redemption.Try_RDO_CreateRdoSession(x => rdoSession = x,
                                                         errMsg => Out_Log_Error(String.Format("{0}{1}",LogPrefix,errMsg))))
                {
                    out_sendResult(new SendResult(false, "RdoSession could not be created"));
                    return;
                }

                var currentOlProfile = String.Empty;
                // The profile name found here is the one used to log on in the next step;
                // String.Empty is only the starting value.
                if (!Redemption.Try_RDO_GetCurrentOutlookProfile(x => currentOlProfile = x,
                                                                 logMsg => Out_Log_Debug(String.Format("{0}{1}",LogPrefix,logMsg)),
                                                                 errMsg => Out_Log_Error(String.Format("{0}{1}",LogPrefix,errMsg))))
                {
                    out_sendResult(new SendResult(false, "Could not get current Outlook Profile"));
                    return;
                }

                // Logs on with the profile found above, and the mail item is created only after
                // logon succeeds.
                if (!Redemption.Try_RDO_Logon(rdoSession, currentOlProfile, errMsg => Out_Log_Error(String.Format("{0}{1}", LogPrefix, errMsg))))
                {
                    out_sendResult(new SendResult(false, "Could not logon"));
                    return;
                }
                

                // MsgClass comes from the subclass and sets the item's message class, for example
                // IPM.Note.CALBEREL.FAX for faxes.
                if (!Redemption.Try_RDO_CreateMailItem(rdoSession, MsgClass, x => rdoMailItem = x,
                                                       errMsg => Out_Log_Error(String.Format("{0}{1}", LogPrefix, errMsg))))
                {
                    out_sendResult(new SendResult(false, "Could not create RdoMailItem"));
                    return;
                }

                // Common properties are set before the subclass's own; both failures report the
                // same message, so only the log tells them apart.
                if (!Try_SetCommonProperties(rdoMailItem, rdoSession))
                {
                    out_sendResult(new SendResult(false, "Could not create SentItems properties"));
                    return;
                }

                if (!Try_SetRDOMailItemsProperties(rdoMailItem, rdoSession))
                {
                    out_sendResult(new SendResult(false, "Could not create SentItems properties"));
                    return;
                }

                // Failures while saving or moving are not reported through out_sendResult; they
                // are only logged or swallowed.
                SaveAndMove2SentItemsFolder(rdoMailItem, rdoSession);
            }
            finally
            {
                ReleaseComObjectSafe.Execute(rdoSession);

                Out_Log_Debug(String.Format("{0} Finished CreateSentItem", LogPrefix));
            }
        }




        /// <summary>
        /// Marks the item as sent and read, stamps SentOn and ReceivedTime with the current local
        /// time as a string, and sets Sender and SentOnBehalfOf to the session's CurrentUser. Stops
        /// at the first setter that fails and returns true only after all of them succeed.
        /// </summary>
        private bool Try_SetCommonProperties(object a_rdoMailItem, object a_rdoSession)
        {
            object currentUser = null;
            var returnValue = false;
            try
            {
                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"Sent",true, Fire_Out_Log_Error))
                    return false;

                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem, "UnRead", false, Fire_Out_Log_Error))
                    return false;

                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"SentOn",DateTime.Now.ToString(), Fire_Out_Log_Error))
                    return false;

                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"ReceivedTime",DateTime.Now.ToString(),Fire_Out_Log_Error))
                     return false;

                // CurrentUser is read from the session, not the item; the object it yields is
                // released in the finally block.
                if (!Redemption.Try_RDO_GetProperty(a_rdoSession,
                                                    "CurrentUser",
                                                    x => currentUser = x,
                                                    Fire_Out_Log_Error))
                    return false;

                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"Sender", currentUser, Fire_Out_Log_Error))
                    return false;

                if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem, "SentOnBehalfOf", currentUser, Fire_Out_Log_Error))
                    return false;

                returnValue = true;
            }
            catch (Exception ex)
            {
                Out_Log_Error(String.Format("{0} Try_SetCommonProperties Exception: {1}", LogPrefix, ex));
            }
            finally 
            {
                ReleaseComObjectSafe.Execute(currentUser);
            }

            return returnValue;
        }

        /// <summary>
        /// Saves the item, looks up the store's default Sent Mail folder and moves the item there.
        /// A failed Save skips the lookup and the move; the Move result is kept only so it can be
        /// released, and any exception is swallowed.
        /// </summary>
        private void SaveAndMove2SentItemsFolder(object a_rdoMailItem, object a_rdoSession)
        {
            object rdoFolderSentItems = null;
            object rdoMovedSentItem   = null;

            try
            {
                if (!Redemption.Try_RDO_InvokeMethod(a_rdoMailItem,
                                                    "Save",
                                                    new object[] { },
                                                    x => { },
                                                    Fire_Out_Log_Error))
                return;

                if (!Redemption.Try_RDO_InvokeMethod(a_rdoSession,
                                                     "GetDefaultFolder",
                                                     new object[] { Outlook.OlDefaultFolders.olFolderSentMail },
                                                     x => rdoFolderSentItems = x,
                                                     x => Out_Log_Error(x)))
                    return;


                Redemption.Try_RDO_InvokeMethod(a_rdoMailItem,
                                                "Move",
                                                new object[] { rdoFolderSentItems },
                                                x => rdoMovedSentItem = x,
                                                x => Out_Log_Error(x));
            }
            catch (Exception)
            {
                // don't really care
            }
            finally 
            {
                ReleaseComObjectSafe.Execute(rdoFolderSentItems, rdoMovedSentItem);    
            }
        }

          
        
        protected abstract bool Try_SetRDOMailItemsProperties(object a_rdoMailItem, object a_rdoSession);
    }
}
