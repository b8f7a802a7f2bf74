/*
 * Drives Outlook over COM to open a draft of a given message class. An application object is
 * obtained, an item is added to its Drafts folder, and the item can then be shown or given a body
 * format. Each step is a Try_ method that returns false and raises Out_Log_Error instead of
 * throwing. When OutlookInstance.OutlookApp is set, it is reused and the typed interop is used.
 * Otherwise a new instance comes from COM activation by ProgID and is reached only through
 * late-bound reflection calls. The object that Try_StartOutlook hands out is what
 * Try_CreateMailItem takes as a_olApp.
 */
using System;
using System.Reflection;
using System.Threading;

using CALBEREL.GetUMSettings.Atlas;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal class OutlookAutomation
    {
        /// <summary>
        /// The numeric values match Outlook's OlBodyFormat constants, because Try_SetBodyFormat
        /// passes them straight to the late-bound BodyFormat property.
        /// </summary>
        public enum BodyFormats
        {
            olFormatHTML = 2,
            olFormatPlain = 1,
            olFormatRichText = 3,
            olFormatUnspecified = 0,
        }

        public event Action<string> Out_Log_Debug;
        public event Action<string> Out_Log_Error;

        private const string LogPrefix = "OutlookAutomation";

        public bool Try_StartOutlook(Action<object> out_olApp)
        {
            bool isRunning = false;

            try
            {
                // use running Outlook Instance or start a new one

                object olkApp;

                // A shared instance takes precedence. Only without one is an application object
                // obtained through COM activation of the registered ProgID.
                if (OutlookInstance.OutlookApp != null)
                {
                    olkApp = OutlookInstance.OutlookApp;
                }
                else
                {
                    olkApp = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
                }

                // The result is true as soon as an object came back. If activation or the wait
                // throws, the callback is never invoked and the exception is only logged.
                isRunning = (null != olkApp);
                // A fixed one-second pause follows, whether the instance was shared or newly
                // created.
                Wait_Until_Outlook_Is_Initialized();
                out_olApp(olkApp);
            }
            catch (Exception exc)
            {
                Out_Log_Error(string.Format("{0} Try_StartOutlook Exception: {1}", LogPrefix, exc));
            }

            return isRunning;
        }

        private static void Wait_Until_Outlook_Is_Initialized()
        {
            Thread.Sleep(1000);
        }

        public bool Try_CreateMailItem(object a_olApp, string a_msgClass, Action<object> out_MailItem)
        {
            object olkNs = null;
            object olkMsgFld = null;
            object olkMsgFolder = null;
            object mailItem = null;

            try
            {
                if (OutlookInstance.OutlookApp != null)
                {
                    Out_Log_Debug("laufende Outlook Session verwendet");
                    // The cast uses 'as', so an object of another type makes the next call throw.
                    // That exception is caught and reported, and the method returns false.
                    Microsoft.Office.Interop.Outlook._Application olkApp = (a_olApp as Microsoft.Office.Interop.Outlook._Application);

                    mailItem = (olkApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts).Items as Microsoft.Office.Interop.Outlook._Items).Add(a_msgClass);
                }
                else
                {
                    Out_Log_Debug("NEUE Outlook Session verwendet");
                    olkNs = a_olApp.GetType().InvokeMember("GetNamespace", BindingFlags.InvokeMethod, null, a_olApp, new object[] { "MAPI" });
                    // Late-bound calls cannot use the interop enum, so the numeric value of
                    // olFolderDrafts is written out here.
                    const int olFolderDrafts = 16;
                    olkMsgFld = olkNs.GetType().InvokeMember("GetDefaultFolder", BindingFlags.InvokeMethod, null, olkNs, new object[] { olFolderDrafts });
                    olkMsgFolder = olkMsgFld.GetType().InvokeMember("Items", BindingFlags.GetProperty, null, olkMsgFld, new object[] { });

                    mailItem = olkMsgFolder.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, olkMsgFolder, new object[] { a_msgClass });
                }

                out_MailItem(mailItem);
                return true;
            }
            catch (Exception exc)
            {
                Out_Log_Error(string.Format("{0} Try_CreateMailItem for MsgClass '{1}' Exception: {2}", LogPrefix, a_msgClass, exc));
            }
            finally
            {
                // Only the late-bound path keeps the namespace, folder and items collection in
                // locals, so only those are released. The new mail item is not released because it
                // is handed to the caller.
                if (OutlookInstance.OutlookApp == null)
                {
                    ReleaseComObjectSafe.Execute(new object[] { olkNs, olkMsgFld, olkMsgFolder });
                }
            }
            return false;
        }

        public bool Try_ShowMailItem(object a_olFaxMailItem, string a_msgClass)
        {
            try
            {
                // The message class string is passed as the single argument of the late-bound
                // Display call.
                a_olFaxMailItem.GetType().InvokeMember("Display", BindingFlags.InvokeMethod, null, a_olFaxMailItem, new object[] { a_msgClass });
                return true;
            }
            catch (Exception exc)
            {
                Out_Log_Error(string.Format("{0} Try_ShowMailItem for MsgClass '{1}' Exception: {2}", LogPrefix, a_msgClass, exc));
            }
            return false;
        }

        public bool Try_SetBodyFormat(object a_olMailItem, BodyFormats a_format)
        {
            try
            {
                a_olMailItem.GetType().InvokeMember("BodyFormat", BindingFlags.SetProperty, null, a_olMailItem, new object[] { a_format });
                return true;
            }
            catch (Exception exc)
            {
                Out_Log_Error(string.Format("{0} Try_SetBodyFormat to Format '{1}' Exception: {2}", LogPrefix, a_format, exc));
            }
            return false;
        }
    }
}
