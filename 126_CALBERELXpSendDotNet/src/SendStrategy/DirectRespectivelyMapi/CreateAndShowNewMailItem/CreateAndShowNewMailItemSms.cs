/*
 * Fills a shown Outlook item of the SMS message class in three steps: message text, recipients,
 * then subject. The message text goes into the "txtMessage" control on the item's first modified
 * form page instead of the Body property. The step that fails stops the run, and the specific
 * error is logged by that step.
 */
using System;
using System.Reflection;
using System.Text;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.CreateAndShowNewMailItem
{
  internal class CreateAndShowNewMailItemSms : CreateAndShowNewMailItemBase<SmsItem>
  {
    protected override string LogPrefix { get; } = "SendStrategy.DirectRespectivelyMapi.CreateAndShowNewMailItemSms - ";

    protected override string MsgClass { get; } = "IPM.Note.CALBEREL.SMS";


    /// <summary>
    /// Runs the steps in order and stops at the first failure; each failure gives the caller the
    /// same generic message.
    /// </summary>
    protected override bool Try_Set_Parameters(object a_mailItem, Action<string> out_errMsg)
    {
      if (Try_Set_Sms_Message_Controls_Text(a_mailItem) == false) {
        out_errMsg("Failed to parameterize Outlook SmsMailItem");
        return false;
      }

      if (Try_Set_Sms_To(a_mailItem) == false) {
        out_errMsg("Failed to parameterize Outlook SmsMailItem");
        return false;
      }

      if (Try_Set_Sms_Subject(a_mailItem) == false) {
        out_errMsg("Failed to parameterize Outlook SmsMailItem");
        return false;
      }
      return true;
    }

    private bool Try_Set_Sms_Message_Controls_Text(object a_mailItem)
    {
      object inspector = null;
      object formPages = null;
      object sendDataPage = null;
      object formControls = null;
      object textboxControl = null;

      try {
        // An empty or null body counts as success and skips the form navigation, so no COM objects
        // are created.
        if (string.IsNullOrEmpty(UmItem.Body)) {
          return true;
        }

        // Walks Inspector, then ModifiedFormPages.Item(1), then Controls.Item("txtMessage"), and
        // sets that control's Text; every intermediate object is released in finally.
        inspector = a_mailItem.GetType().InvokeMember("GetInspector", BindingFlags.GetProperty, null, a_mailItem, new object[]{ });

        formPages = inspector.GetType().InvokeMember("ModifiedFormPages", BindingFlags.GetProperty, null, inspector, new object[]{ });

        sendDataPage = formPages.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, formPages, new object[] { 1 });

        formControls = sendDataPage.GetType().InvokeMember("Controls", BindingFlags.GetProperty, null, sendDataPage, new object[]{ });

        textboxControl = formControls.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, formControls, new object[] { "txtMessage" });
        textboxControl.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, textboxControl, new object[] { UmItem.Body });
        return true;
      }
      catch (Exception ex) {
        Fire_Out_Log_Error($"{LogPrefix} Try_Set_Sms_Message_Controls_Text Exception: {ex}");
      }
      finally {
        // ReSharper disable once RedundantArgumentDefaultValue
        ReleaseComObjectSafe.Execute(inspector, formPages, sendDataPage, formControls, textboxControl);
      }
      return false;
    }

    private bool Try_Set_Sms_To(object a_mailItem)
    {
      bool retVal = false;

      try {

        var toValue = new StringBuilder();
        // Every recipient contributes its Number, whatever its type, joined by ";". For example,
        // 111 and 222 give "111;222".
        UmItem.Recipients.ForEach((rec) =>
        {
          if (toValue.Length > 0) {
            toValue.Append(";");
          }
          toValue.Append(rec.Number);
        });

        // With no recipients the string stays empty and To is not written, which still counts as
        // success.
        if (toValue.Length > 0) {
          a_mailItem.GetType().InvokeMember("To", BindingFlags.SetProperty, null, a_mailItem, new object[] { toValue.ToString() });
        }

        retVal = true;
      }
      catch (Exception ex) {
        Fire_Out_Log_Error($"{LogPrefix} Try_Set_Sms_To Exception: {ex}");
      }
      return retVal;
    }

    private bool Try_Set_Sms_Subject(object a_mailItem)
    {
      bool retVal = false;
      try {
        // A null or empty subject becomes "UC SMS".
        a_mailItem.GetType().InvokeMember("Subject", BindingFlags.SetProperty, null, a_mailItem, new object[] { string.IsNullOrEmpty(UmItem.Subject) ? "UC SMS" : UmItem.Subject });
        retVal = true;
      }
      catch (Exception ex) {
        Fire_Out_Log_Error($"{LogPrefix} Try_Set_Sms_Subject Exception: {ex}");
      }
      return retVal;
    }
  }
}
