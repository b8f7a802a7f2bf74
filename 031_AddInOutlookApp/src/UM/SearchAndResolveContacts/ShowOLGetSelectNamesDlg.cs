/*
 * Opens Outlook's Select Names dialog, set up for choosing fax or SMS recipients, and forwards
 * what the user picked. The session comes from AddinModule's Outlook application, and
 * GetPrepared_GetSelectedNamesDialog sets the To label and restricts the dialog to one To
 * selector. After Display returns, Out_SelectedRecipients fires only when at least one recipient
 * was chosen. Exceptions are logged, and the session and dialog COM objects are released in every
 * case.
 */
namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    using AddinOutlookApp;
    using CALBEREL.AddIn.Common;
    using CALBEREL.GetUMSettings.Atlas;
    using Microsoft.Office.Interop.Outlook;
    using System;

    internal class ShowOLGetSelectNamesDlg
    {
        private const string LogPrefix = "ShowOLGetSelectNamesDlg -";
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public void In_Execute(UMType a_umType)
        {
            Fire_Out_Log_Debug($"{LogPrefix} Start to show OL 'GetSelectedNamesDialog'");

            NameSpace olNameSpace = null;
            SelectNamesDialog olSelectNamesDialog = null;
            
            try
            {
                olNameSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                GetPrepared_GetSelectedNamesDialog(olNameSpace, a_umType, dlg => { olSelectNamesDialog = dlg; });
                olSelectNamesDialog.Display();
                Recipients olRecipients = olSelectNamesDialog.Recipients;
                // A cancelled dialog or an empty selection produces no event. Subscribers receive
                // the Recipients object before the dialog is released in the finally block.
                if (olRecipients != null && olRecipients.Count > 0)
                {
                    Out_SelectedRecipients?.Invoke(olRecipients, a_umType);
                }
            }
            catch (System.Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNameSpace, olSelectNamesDialog);
            }
        }

        private static void GetPrepared_GetSelectedNamesDialog(NameSpace a_nameSpace, UMType a_umType, Action<SelectNamesDialog> out_dlg)
        {
            SelectNamesDialog selNmDlg = a_nameSpace.GetSelectNamesDialog();
            // Sms gets the SMS label; every other type, Fax included, gets the fax label.
            selNmDlg.ToLabel = a_umType == UMType.Sms ? ResX.SelNmsDlg_Btn_To_SMS : ResX.SelNmsDlg_Btn_To_FAX;
            selNmDlg.NumberOfRecipientSelectors = OlRecipientSelectors.olShowTo;
            out_dlg.Invoke(selNmDlg);
        }

        public event Action<Recipients, UMType> Out_SelectedRecipients;
        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
    }
}
