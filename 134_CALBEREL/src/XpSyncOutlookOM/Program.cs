/*
 * Entry point that chooses between two modes. When an argument names the sync mode, the process
 * either runs as a COM server or starts an interactive sync through ModSync. Otherwise it loads
 * calendar appointments for a number of days and hands them to an output built from the parsed
 * options, optionally with a console logger for debugging.
 */
namespace CALBEREL.XpSyncOutlookOM
{
  using System;
  using System.Linq;
  using System.Windows.Forms;
  using CALBEREL.Atlas.Log;
  using CALBEREL.XpSync.Logging;
  using CALBEREL.XpSyncOutlookOM;

  internal static class Program
  {
    /// <summary>
    /// Blocks only for loggers that implement IXpSyncLogEx, such as the console logger created in
    /// debug test mode, so its output can be read before the process exits.
    /// </summary>
    static void WaitForKeypressIfNecessary(IATLog debugLogger)
    {
      if (debugLogger == null)
      { return; }
      var logEx = debugLogger as IXpSyncLogEx;
      if (logEx != null)
      {
        logEx.WaitForFinish(null);
      }
    }

    public const string SyncModeLong = "syncmode";
    public const string SyncModeShort = "sm";

    /// <summary>
    /// An argument matches when it is exactly one character longer than the name and contains it,
    /// ignoring case. So a one-character prefix such as "-sm" or "/syncmode" (9 characters, 8 + 1)
    /// is accepted.
    /// </summary>
    static bool IsSyncModeRequested(string[] args)
    {
      if (args == null) return false;
      if (args.Length < 1) return false;
      int SyncModeLongLength = SyncModeLong.Length + 1;
      int SyncModeShortLength = SyncModeShort.Length + 1;

      foreach (var arg in args)
      {
        if (string.IsNullOrEmpty(arg)) continue;
        var lowerArg = arg.ToLower();
        int cmplen = lowerArg.Length;
        if (SyncModeShortLength == cmplen)
        {
          if (lowerArg.Contains(SyncModeShort))
          {
            return true;
          }
        }
        if (SyncModeLongLength == cmplen)
        {
          if (lowerArg.Contains(SyncModeLong))
          {
            return true;
          }
        }
      }
      return false;
    }

    static void SyncModeMain(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      bool embedding = false;

      // The registration switches are handled first and return without syncing.
      if (args.Any(s => s.ToLower().Equals("-regserver") || s.ToLower().Equals("/regserver")))
      {
        COMHelper.Register(typeof(CAppSync));
        return;
      }
      else if (args.Any(s => s.ToLower().Equals("-unregserver") || s.ToLower().Equals("/unregserver")))
      {
        COMHelper.Unregister(typeof(CAppSync));
        return;
      }
      foreach (string s in args)
      {
        // Unlike the switches above, this comparison is case-sensitive; COM passes -Embedding when
        // it launches an out-of-process server.
        if (s.Equals("-Embedding"))
        {
          embedding = true;
        }
      }
      if (embedding)
      {
        ExeCOMServer.Instance.Run();
      }
      else
      {
        ModSync.Instance.StartSync(
          CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.Empty,
          "StartModeApplication", false);
      }
    }

    /// <summary>
    /// Returns true on help or a successful LoadAndSend. Returns false when the day count is below
    /// 1, the debugger prompt is cancelled, or the sync throws.
    /// </summary>
    static bool ConverterModeMain(string[] args)
    {
      int nDays = 30;
      bool debugTest = false;
      bool attachDebugger = false;

      // set configuraion and preferences
      IATLog debugLogger = null;
      XpSyncOptions options = null;
      // A single numeric argument is a bare day count; for example, "45" gives 45 days and no
      // options object. Anything else goes through the option parser.
      if (args.Length == 1)
      {
        int days = 0;
        if (int.TryParse(args[0], out days))
        {
          nDays = days;
        }
        else
        {
          options = XpSyncOptions.Match(args);
        }
      }
      else
      {
        options = XpSyncOptions.Match(args);
      }
      // When parsing fails, options stays null and the defaults of 30 days and no debugging
      // remain.
      if (options != null)
      {
        if (options.HelpRequested)
        {
          options.ShowHelpMessage();
          return true;
        }

        debugTest = options.DebugTestMode;
        nDays = options.SyncDays;
        attachDebugger = options.AttachDebugger;
      }

      // Catches the 0 that XpSyncOptions stores for an out-of-range SyncDays value, as well as a
      // bare number below 1.
      if (nDays < 1)
      {
        return false;
      }

      if (attachDebugger)
      {
        DialogResult dlgRes = MessageBox.Show("Attach debugger now...", "Attach Debugger", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
        if (DialogResult.OK != dlgRes)
        {
          return false;
        }
        // Attaching implies debug test mode, so a console and a console logger are set up as well.
        debugTest = true;
      }

      // Setting this will print to debug console
      try
      {
        if (debugTest)
        {
          XpSyncOutlookOMConsole.AllocConsole();
          debugLogger = new XpSyncConsoleLogger();
        }

        var rc = COutlookAppointments.LoadAndSend(AppointmentOutputFactory.Create(options), nDays, debugLogger);
        WaitForKeypressIfNecessary(debugLogger);
        return rc;
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(string.Format("Calendar sync failed: {0}", ex));
      }
      return false;
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // Runs on an STA thread as Windows Forms and COM require; the mode is chosen from the raw
      // arguments before any option parsing.
      if (IsSyncModeRequested(args))
      { SyncModeMain(args); }
      else
      { ConverterModeMain(args); }
    }
  }
}
