/*
 * Finds running processes by name and terminates each one, reporting whether every kill succeeded.
 * The public kill methods funnel into private helpers: the name lookup yields null for an empty
 * name or a lookup error, which counts as nothing to kill. Each found process is killed and then
 * disposed, and the per-process results are ANDed into one answer. StartupAndRunOnce only reports
 * whether a shared instance already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Principal;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /// <summary>
  /// Client adapter MAPI process helper.
  /// </summary>
  public class ClientAdapterProcess
  {
    #region attributes..
    public static string ClientAdapterMapiProcessName = "VDirClientAdapterMAPIProcess";
    #endregion

    #region members..
    private static readonly object s_lock = new object();

    private static ClientAdapterProcess s_instance = null;

    private List<string> m_runOnceProcessNames = null;

    private readonly object m_lock = new object();
    #endregion

    #region constructor..
    private ClientAdapterProcess(List<string> runOnceProcessNames)
    {
      m_runOnceProcessNames = runOnceProcessNames;
    }
    #endregion

    #region public interface..
    /// <summary>
    /// Returns true only when s_instance is already set, checked once without the lock and again
    /// under s_lock; otherwise it returns false and creates nothing.
    /// </summary>
    public static bool StartupAndRunOnce(string[] processNames)
    {
      bool result = false;

      // quick check..
      if (s_instance != null)
      {
        return true;
      }

      lock (s_lock)
      {
        if (s_instance != null)
        {
          return true;
        }
      } // lock..

      return result;
    }

    public static bool KillProcesses(string processName)
    {
      return killProcesses(processName);
    }

    public static bool KillClientAdapterMapiProcesses()
    {
      return KillProcesses(ClientAdapterMapiProcessName);
    }
    #endregion

    #region internal(privates) only..
    private static bool killProcesses(string processName)
    {
      bool retval = false;

      try
      {
        // A null array here means an empty name or a failed lookup, and both are reported as
        // success.
        Process[] processes = getProcessesByName(processName);
        if (processes == null)
        {
          // no process to kill..
          return true;
        }

        retval = killProcesses(processes);
      }
      catch (Exception)
      {
        retval = false;
      }

      return retval;
    }

    private static Process[] getProcessesByName(string processName)
    {
      if (string.IsNullOrEmpty(processName))
      {
        return null;
      }

      Process[] processes = null;

      try
      {
        processes = Process.GetProcessesByName(processName);
      }
      catch
      {
        processes = null;
      }

      return processes;
    }

    private static bool killProcesses(Process[] mapiProcesses)
    {
      if (mapiProcesses == null)
      {
        // already killed..
        return true;
      }

      int nProcesses = mapiProcesses.Count();
      if (nProcesses < 1)
      {
        // already killed..
        return true;
      }

      bool bool_result = false;
      bool retval = true;
      // The loop does not stop at a failure, so later processes are still killed; for three
      // processes where the second fails, true & false & true gives false.
      for (int i = 0; i < nProcesses; i++)
      {
        bool_result = killProcess(mapiProcesses[i]);
        retval &= bool_result;
      }

      return retval;
    }

    private static bool killProcess(Process mapiProcess)
    {
      if (mapiProcess == null)
      {
        // already killed..
        return true;
      }

      bool result = false;

      try
      {
        // Kill only requests termination, so true means the request was issued, not that the
        // process has already exited.
        mapiProcess.Kill();

        // The Kill method instruments the operating system to stop the process...
        result = true;
      }
      catch (Exception)
      {
        // may throw
        // - System.InvalidOperationException
        // - System.ComponentModel.Win32Exception
        // - System.NotSupportedException
        result = false;
      }

      // Dispose runs whether or not Kill threw, so the Process handle is always released.
      try
      {
        // always dispose..
        mapiProcess.Dispose();
      }
      catch { }

      return result;
    }
    #endregion
  } // ClientAdapterProcess..
}
