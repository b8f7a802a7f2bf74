/*
 * Opens a new Outlook item of a subclass-chosen message class, fills it from the given fax or SMS
 * item, and reports through a SendResult callback. Exectue waits on a named mutex, calls the
 * Before_Start_Outlook hook, starts Outlook, calls Before_Create_MailItem, creates and shows the
 * item, switches it to plain text, pauses, and then calls the subclass's Try_Set_Parameters.
 * UmItem exposes the current call's item to the subclass. The finally block always releases the
 * COM objects, releases the mutex if it was acquired, and calls the CleanUp hook.
 */
using System;
using System.Threading;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.CreateAndShowNewMailItem
{
  internal abstract class CreateAndShowNewMailItemBase<T>
  {
    private readonly OutlookAutomation _olAutomation;
    private Mutex _mutex;

    protected abstract string LogPrefix { get; }
    protected abstract string MsgClass { get; }
    protected abstract bool Try_Set_Parameters(object a_olMailItem, Action<string> out_errMsg);


    #region Log

    public event Action<string> Out_Log_Debug;
    public event Action<string> Out_Log_Error;

    /// <summary>
    /// These let subclasses raise the log events, which they cannot invoke directly.
    /// </summary>
    protected void Fire_Out_Log_Debug(string a_msg)
    {
      Out_Log_Debug(a_msg);
    }

    protected void Fire_Out_Log_Error(string a_msg)
    {
      Out_Log_Error(a_msg);
    }

    #endregion

    /// <summary>
    /// Set at the start of every Exectue, before any hook runs, so that the hooks and
    /// Try_Set_Parameters read the current item.
    /// </summary>
    protected T UmItem { get; private set; }

    protected CreateAndShowNewMailItemBase()
    {
      _olAutomation = new OutlookAutomation();
      _olAutomation.Out_Log_Debug += (x) => Out_Log_Debug(x);
      _olAutomation.Out_Log_Error += (x) => Out_Log_Error(x);
    }

    public void Exectue(T a_UmItem, Action<SendResult> out_SendResult)
    {
      object outlookApplication = null;
      object mailItem = null;
      bool mutexOwned = false;
      this.UmItem = a_UmItem;

      try
      {
        this._mutex = new Mutex(false, "XpSendDotNetShowMailItem");
        // The wait gives up after six minutes and the run continues anyway; mutexOwned then stays
        // false, so finally does not release a mutex this thread never acquired.
        mutexOwned = _mutex.WaitOne(TimeSpan.FromMinutes(6));
        Before_Start_Outlook();

        // The Outlook application object comes back through the callback; each failing step sends
        // one failed SendResult and returns, and finally still runs.
        if (this._olAutomation.Try_StartOutlook((x) => outlookApplication = x) == false) {
          out_SendResult(new SendResult(false, "Start Outlook failed"));
          return;
        }
        Before_Create_MailItem();

        if (this._olAutomation.Try_CreateMailItem(outlookApplication, MsgClass, (x) => mailItem = x) == false) {
          out_SendResult(new SendResult(false, "Failed to create Outlook MailItem"));
          return;
        }
        if (this._olAutomation.Try_ShowMailItem(mailItem, MsgClass) == false) {
          out_SendResult(new SendResult(false, "Failed to send Outlook MailItem"));
          return;
        }
        this._olAutomation.Try_SetBodyFormat(mailItem, OutlookAutomation.BodyFormats.olFormatPlain);

        System.Threading.Thread.Sleep(2000);

        // On failure, Try_Set_Parameters itself reports the failed result through the wrapped
        // callback, so only success is reported here.
        if (Try_Set_Parameters(mailItem, (errMsg) => out_SendResult(new SendResult(false, $"Failed to parametrize Outlook MailItem: {errMsg}") )) == false) {
          return;
        }
        out_SendResult(new SendResult(true, string.Empty));
      }
      catch (AbandonedMutexException abandonedMutexException)
      {
        // In this path, no SendResult is passed to the callback.
        if (abandonedMutexException.Mutex != null) {
          abandonedMutexException.Mutex.ReleaseMutex();
        }
        else {
          // The wait took the abandoned mutex, so the finally block releases it.
          mutexOwned = true;
        }

      }
      finally
      {
        // When a shared OutlookInstance.OutlookApp exists, only the mail item is released and the
        // application object is left alone; otherwise both are released.
        if (GetUMSettings.Atlas.OutlookInstance.OutlookApp != null) {
          ReleaseComObjectSafe.Execute(mailItem);
        }
        else {
          // ReSharper disable once RedundantArgumentDefaultValue
          ReleaseComObjectSafe.Execute(outlookApplication, mailItem);
        }
        // The mutex is released whenever it was acquired, so every path that takes it must reach
        // this block.
        if (this._mutex != null) {
          if (mutexOwned) {
            this._mutex.ReleaseMutex();
          }
          this._mutex.Close();
        }

        // Runs after every Exectue, whether it succeeds, fails or throws, which is where the fax
        // subclass resets its registry flag.
        CleanUp();
      }
    }

    protected virtual void Before_Start_Outlook()
    {
    }

    protected virtual void Before_Create_MailItem()
    {
    }

    protected virtual void CleanUp()
    {
    }
  }
}
