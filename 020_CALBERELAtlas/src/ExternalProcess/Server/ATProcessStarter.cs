/*
 * Starts an executable as a windowless child process and reports when it exits on its own. Start
 * stops and releases any previous process, then starts a new one with Exited hooked. The first
 * exit of a started process sets IsProcessAborted and raises ProcessAborted on a thread-pool
 * thread. A deliberate stop disables exit events first, so it does not count as an abort. Dispose
 * releases the handle without killing the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ExternalProcess.Server
{
  using Process = System.Diagnostics.Process;

  public class ATProcessStarter : IDisposable
  {
    public const int WaitForExitSeconds = 3;

    private readonly IATLog m_log;

    public Process OwnProcess { get; private set; }
    private string ProxyFullFilename { get; set; }
    public bool IsProcessAborted { get; private set; }

    /// <summary>
    /// Used only by Clone, which fills in the file name itself.
    /// </summary>
    private ATProcessStarter(IATLog a_log)
    {
      m_log = ATLogVerifier.Verify(a_log);
    }

    /// <summary>
    /// Resolves the file name against the current application domain's base directory.
    /// </summary>
    public ATProcessStarter(IATLog a_log, string a_filename) : this(a_log, AppDomain.CurrentDomain.SetupInformation.ApplicationBase, a_filename) { }

    public ATProcessStarter(IATLog a_log, string a_path, string a_filename)
    {
      m_log = ATLogVerifier.Verify(a_log);

      ProxyFullFilename = Path.Combine(a_path, a_filename);
    }

    public bool Start(string a_arguments)
    {
      return StartProcess(a_arguments);
    }

    /// <summary>
    /// Requires a started process whose id still exists, since it looks up a fresh Process object
    /// by id. The clone has no Exited handler, so it never raises ProcessAborted itself.
    /// </summary>
    public ATProcessStarter Clone()
    {
      var clone = new ATProcessStarter(m_log)
      {
        ProxyFullFilename = ProxyFullFilename,
        IsProcessAborted = IsProcessAborted,
        OwnProcess = Process.GetProcessById(OwnProcess.Id),
      };

      return clone;
    }

    public void Dispose()
    {
      try
      {
        if (OwnProcess != null)
        {
          CleanUp(OwnProcess);
        }

        OwnProcess = null;
      }
      catch { }
    }

    protected virtual IATLog Logger { get { return ATLogVerifier.Verify(m_log); } }

    /// <summary>
    /// A previous process is stopped first, so each starter owns at most one child.
    /// </summary>
    private bool StartProcess(string a_arguments)
    {
      if (OwnProcess != null)
      {
        StopAndCleanUp(OwnProcess);
      }

      // Reset so the new process's exit counts as an abort.
      IsProcessAborted = false;
      OwnProcess = new Process
                     {
                       StartInfo =
                       {
                         FileName = ProxyFullFilename,
                         CreateNoWindow = true,
                         Arguments = a_arguments
                       },
                       EnableRaisingEvents = true
                     };

      OwnProcess.Exited += VDProcess_Exited;
      // Returns the Process.Start result.
      return OwnProcess.Start();
    }

    private void VDProcess_Exited(object a_sender, EventArgs a_e)
    {
      var filename = ProxyFullFilename;
      Logger.TRACE("Process '" + filename + "' reported exited.");

      // A set flag means this process's exit was already reported, so ProcessAborted fires at most
      // once per started process.
      if (IsProcessAborted)
      {
        // Stop initiated from outside --> no ProcessAborted-event

        return;
      }
      IsProcessAborted = true;

      try
      {
        // Handlers run on a pool thread rather than on the Exited callback thread. A
        // ThreadAbortException there is reset so the pool thread survives.
        ThreadPool.QueueUserWorkItem(delegate
        {
          try
          {
            RaiseProcessAborted();
          }
          catch (ThreadAbortException)
          {
            Thread.ResetAbort();
          }
          catch (Exception ex)
          {
            Logger.WARNING(ex);
          }
        });
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
    }

    /// <summary>
    /// Refresh updates cached process information before HasExited is read during the stop.
    /// </summary>
    private void StopAndCleanUp(Process a_process)
    {
      try
      {
        a_process.Refresh();
        StopProcess(a_process);
        CleanUp(a_process);

        OwnProcess = null;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
    }

    /// <summary>
    /// Turning off EnableRaisingEvents before the kill keeps the deliberate exit from reaching
    /// VDProcess_Exited and firing ProcessAborted.
    /// </summary>
    private void StopProcess(object a_process)
    {
      Process proxyProcess = null;
      try
      {
        proxyProcess = (a_process as Process);
        if (proxyProcess != null)
        {
          proxyProcess.EnableRaisingEvents = false;
          WaitForExitOrKill(proxyProcess);
        }
      }
      catch (ThreadAbortException)
      {
        Thread.ResetAbort();
      }
      catch (Exception ex)
      {
        Logger.TRACE(ex);
      }
      finally
      {
        CleanUp(proxyProcess);
      }
    }

    /// <summary>
    /// Does not wait: a process still running is killed at once, and kill failures are logged.
    /// </summary>
    private void WaitForExitOrKill(Process a_process)
    {
      if (!a_process.HasExited)
      {
        try
        {
          a_process.Kill();
        }
        catch (Exception ex)
        {
          Logger.WARNING(ex);
        }
      }
    }

    /// <summary>
    /// Unhooks Exited before closing, so a released process can no longer call back into this
    /// starter.
    /// </summary>
    private void CleanUp(Process a_process)
    {
      try
      {
        if (a_process != null)
        {
          a_process.Exited -= VDProcess_Exited;
          a_process.Refresh();
          a_process.Close();
          a_process.Dispose();
        }
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
    }

    private void clearAllHandlers(Process a_process)
    {
    }


    public event EventHandler ProcessAborted;

    private void RaiseProcessAborted()
    {
      try
      {
        var processAbortedHandler = ProcessAborted;
        if (processAbortedHandler != null)
        {
          processAbortedHandler(this, EventArgs.Empty);
        }
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
    }
  }
}
