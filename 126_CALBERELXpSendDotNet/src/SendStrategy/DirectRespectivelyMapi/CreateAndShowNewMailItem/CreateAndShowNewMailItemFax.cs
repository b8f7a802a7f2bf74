/*
 * Fills a shown Outlook item of the fax message class with body, importance, subject, recipients
 * and attachments through late-bound COM calls. Before the item is created it writes "1" to a
 * registry flag, and the CleanUp hook writes "0", so the flag is set only during the base class's
 * create, show and fill steps. Before Outlook is started, it records whether an Outlook process
 * was already running.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.CreateAndShowNewMailItem
{
  internal class CreateAndShowNewMailItemFax
    : CreateAndShowNewMailItemBase<FaxItem>
  {
    private bool _outlookWasCreated;

    protected override string LogPrefix => "SendStrategy.DirectRespectivelyMapi.CreateAndShowNewMailItemFax - ";

    protected override string MsgClass => "IPM.Note.CALBEREL.FAX";

    /// <summary>
    /// The base class calls this before Try_StartOutlook, so the check sees the state before this
    /// run starts Outlook.
    /// </summary>
    protected override void Before_Start_Outlook()
    {
      _outlookWasCreated = Is_Outlook_Running() == false;
    }

    /// <summary>
    /// Returns true only if a process named "outlook" has a main module named outlook.exe, compared
    /// without regard to case; no match, or any exception, gives false.
    /// </summary>
    internal bool Is_Outlook_Running()
    {
      try {
        var outlookProcess = Process.GetProcessesByName("outlook");

        if (outlookProcess.Length == 0) {
          return false;
        }

        Fire_Out_Log_Debug($"{this.LogPrefix}Is_Outlook_Running Found Processes: {outlookProcess.Length}");

        foreach (var process in outlookProcess) {
          try {
            // Reading MainModule can throw for a single process, and in that case the error is
            // logged and the loop goes on to the next process.
            if (process.MainModule.ModuleName.ToLower() == "outlook.exe") {
              return true;
            }
          }
          catch (Exception ex) {
            Fire_Out_Log_Error($"{this.LogPrefix}Is_Outlook_Running Exception: {ex}");
          }
        }
      }
      catch (Exception ex) {
        Fire_Out_Log_Error($"{this.LogPrefix}Is_Outlook_Running Exception: {ex}");
      }
      return false;
    }

    protected override void Before_Create_MailItem()
    {
      // Written just before the item is created; failures are logged only and do not stop the
      // send.
      RegistryAccess.Write_2_Registry("Software\\CALBEREL\\XPhone50\\Outlook",
        "XpSendDotNetCreateNewFax",
        "1",
        (error) => Fire_Out_Log_Error(error));
      Fire_Out_Log_Debug(
        $"{LogPrefix} Wrote to '{@"XpSendDotNetCreateNewFax"}' value '1' to notify AddIn.Outlook.UM.App, that the MailItem was created by XpSendDotNet");
    }

    protected override bool Try_Set_Parameters(object a_olMailItem, Action<string> out_errMsg)
    {
      bool result = false;
      object attachments = null;

      try
      {
        // Properties are set through InvokeMember on the late-bound item, and Importance is
        // converted with ToOlImportance first.
        a_olMailItem.GetType().InvokeMember("Body", BindingFlags.SetProperty, null, a_olMailItem, new[] {UmItem.Body});
        a_olMailItem.GetType().InvokeMember("Importance", BindingFlags.SetProperty, null, a_olMailItem,
          new object[] { UmItem.Importance.ToOlImportance() });
        a_olMailItem.GetType().InvokeMember("Subject", BindingFlags.SetProperty, null, a_olMailItem, new[] {UmItem.Subject});

        // To recipients add their Number and Cc recipients add their EMail, joined by ";", while
        // other recipient types are skipped. For example, To numbers 111 and 222 give "111;222".
        var toValue = new StringBuilder();
        var ccValue = new StringBuilder();

        UmItem.Recipients.ForEach((XsDnRecipient rec) =>
        {
          void AddRecipient(StringBuilder builder, string value)
          {
            if (builder.Length > 0) {
              builder.Append(";");
            }

            builder.Append(value);
          }

          switch (rec.RecipientType) {
          case XsDnRecipientType.To: AddRecipient(toValue, rec.Number); break;
          case XsDnRecipientType.Cc: AddRecipient(ccValue, rec.EMail); break;
          }
        });

        a_olMailItem.GetType().InvokeMember("To", BindingFlags.SetProperty, null, a_olMailItem, new[] {toValue.ToString()});
        a_olMailItem.GetType().InvokeMember("Cc", BindingFlags.SetProperty, null, a_olMailItem, new[] {ccValue.ToString()});


        // The Attachments collection is fetched only if there is a file or a stream to add, so
        // attachments stays unset otherwise.
        if (UmItem.Has_Attachment_File() || UmItem.Has_Attachment_Stream()) {
          attachments = a_olMailItem.GetType().InvokeMember("Attachments", BindingFlags.GetProperty, null, a_olMailItem, new object[] { });
        }

        if (UmItem.Has_Attachment_File()) // AttachmentFilename(s) - FAX spezifisch
        {
          UmItem.AttachmentFileNames.ForEach((fileName) => {
            attachments.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, attachments, new object[] { fileName });
          });
        }

        if (UmItem.Has_Attachment_Stream()) {
          // The stream is saved to a file and the callback adds that file name; save errors are
          // only logged, and result still ends up true.
          UmItem.Save_Stream_2_File(UmItem.AttachmentStream, (fileName) => attachments.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, attachments, new object[] { fileName }), (errMsg) => Fire_Out_Log_Error($"{LogPrefix} {errMsg}"));
        }
        result = true;
      }
      catch (Exception ex)
      {
        // The full exception text goes to the base class's callback, which wraps it into the
        // failed SendResult.
        out_errMsg(ex.ToString());
        Fire_Out_Log_Error($"{LogPrefix} Try_Set_Parameters Exception: {ex}");
      }
      finally
      {
        // The Attachments COM object is released whether or not the parameters were set.
        ReleaseComObjectSafe.Execute(attachments);
      }
      return result;
    }

    private void Ensure_Correct_UI()
    {
      System.Threading.Thread.Sleep(_outlookWasCreated ? 10000 : 2000);
    }

    protected override void CleanUp()
    {
      // Resets the flag after every Exectue, including failed runs, because the base class calls
      // CleanUp from its finally block.
      RegistryAccess.Write_2_Registry("Software\\CALBEREL\\XPhone50\\Outlook", "XpSendDotNetCreateNewFax", "0", (x) => Fire_Out_Log_Error(x));
    }
  }
}
