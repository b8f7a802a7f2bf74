/*
 * Holds the command-line options for converter mode: sync days, config file name, debug flags,
 * output mode and output folder. Match builds an instance by parsing arguments with NDesk.Options,
 * whose callbacks write straight into the protected fields. On failure it returns null and reports
 * the reason to a text writer or logger. Instances are created only through Create, Match and
 * Clone, and the Options property hands out copies.
 */
namespace CALBEREL.XpSyncOutlookOM
{
  using System;
  using System.IO;
  using NDesk.Options;
  using CALBEREL.Atlas.Log;
  using System.Windows;

  public class XpSyncOptions
  {
    public const string DefaultConfigFilename = "atlas.xml";

    protected static IATLog Logger { get { return Log.Write; } }
    public const string ArgConfigFilename = "ConfigFilename";
    public const string ArgDebugTest = "debug_test";
    public const string ArgDebugLogger = "debug_logger";
    public const string ArgHelpShort = "h";
    public const string ArgHelpLong = "help";
    public const string ArgProcessDispatcherLong = "dispatcher";
    public const string ArgProcessDispatcherShort = "disp";
    public const string ArgAttachDebugger = "debug_attach";

    #region [Options]
    protected bool _debugTestMode = false;
    protected bool _debugLogger = false;
    protected bool _showHelp = false;
    /// <summary>
    /// Overwritten only by a non-blank ConfigFilename value.
    /// </summary>
    protected string _configFilename = DefaultConfigFilename;
    /// <summary>
    /// Holds 0 after an out-of-range value, which converter mode treats as a reason to stop.
    /// </summary>
    protected int _syncDays = 30;
    protected string _userDataInitializerFile = null;
    /// <summary>
    /// Defaults to ServerSend; the output options in ParseArgs switch it to WriteFile or Both.
    /// </summary>
    protected XpSyncOutputOptions _outputOptions = XpSyncOutputOptions.ServerSend;
    protected string _syncResultOutputDir = null;
    protected bool _attachDebugger = false;
    #endregion

    /// <summary>
    /// Keeps the OptionSet after a help request so ShowHelp can print its descriptions later;
    /// otherwise it stays null.
    /// </summary>
    protected object _userData = null;
    protected string _someoption = null;

    /// <summary>
    /// Copies every field from src; a null src leaves the current values unchanged.
    /// </summary>
    protected void SetOptions(XpSyncOptions src)
    {
      if (src != null)
      {
        _configFilename = src._configFilename;
        _debugTestMode = src._debugTestMode;
        _debugLogger = src._debugLogger;
        _showHelp = src._showHelp;
        _syncDays = src._syncDays;
        _userDataInitializerFile = src._userDataInitializerFile;
        _outputOptions = src._outputOptions;
        _syncResultOutputDir = src._syncResultOutputDir;
        _attachDebugger = src._attachDebugger;
        _someoption = src._someoption;
        _userData = src._userData;
      }
    }

    public static XpSyncOptions Create(string configFilename)
    {
      return new XpSyncOptions()
      {
        ConfigFilename = configFilename
      };
    }

    /// <summary>
    /// Returns null for null or empty args without parsing, so callers keep their defaults. Parse
    /// messages are logged as a warning only when parsing fails.
    /// </summary>
    public static XpSyncOptions Match(string[] args, IATLog a_logger = null)
    {
      if (args == null)
      { return null; }
      if (args.Length < 1)
      { return null; }

      var logger = ATLogVerifier.Verify(a_logger);
      StringWriter sw = new StringWriter();
      XpSyncOptions retval = Match(args, sw);
      if (retval == null)
      {
        logger.WARNING(sw.ToString());
      }
      return retval;
    }

    /// <summary>
    /// Returns null when parsing reports an error or throws, writing a short reason or the
    /// exception to a_logger if one is given.
    /// </summary>
    public static XpSyncOptions Match(string[] args, System.IO.TextWriter a_logger)
    {
      TextWriter logWrite = a_logger;

      try
      {
        XpSyncOptions opt = new XpSyncOptions();
        StringWriter sw = new StringWriter();
        if (opt.ParseArgs(args, sw) == false)
        {
          int argsLength = args != null ? args.Length : 0;
          if (logWrite != null)
            logWrite.WriteLine(string.Format("XpSyncOptions.ParseArgs failed. Args passed({0}).", argsLength));

          return null;
        }

        return opt;
      }
      catch (Exception ex)
      {
        if (logWrite != null)
          logWrite.WriteLine(ex);
      }
      return null;
    }

    protected XpSyncOptions()
    {
    }

    protected XpSyncOptions(XpSyncOptions src)
    {
      SetOptions(src);
    }

    protected static XpSyncOptions Clone(XpSyncOptions src)
    {
      return new XpSyncOptions(src);
    }

    #region [Accessors]
    /// <summary>
    /// The getter returns a new copy, so callers cannot change this instance through it; the setter
    /// copies all fields from the value.
    /// </summary>
    public XpSyncOptions Options
    {
      get { return Clone(this); }
      set { SetOptions(value); }
    }

    public string ConfigFilename
    {
      get { return _configFilename; }
      set { _configFilename = value; }
    }

    public bool DebugTestMode
    {
      get { return _debugTestMode; }
    }

    public bool DebugLogger
    {
      get { return _debugLogger; }
    }

    public bool HelpRequested
    {
      get { return _showHelp; }
    }

    public int SyncDays
    {
      get { return _syncDays; }
    }

    public XpSyncOutputOptions OutputOptions
    {
      get { return _outputOptions; }
    }

    public String OutputDirectory
    {
      get { return _syncResultOutputDir; }
    }

    public bool AttachDebugger
    {
      get { return _attachDebugger; }
    }
    #endregion

    /// <summary>
    /// Writes nothing when either the writer or the option set is missing.
    /// </summary>
    protected static void ShowHelp(OptionSet p, System.IO.TextWriter a_logger)
    {
      if (a_logger == null)
        return;
      if (p == null)
        return;

      a_logger.WriteLine("Usage: add options to exec test...");
      a_logger.WriteLine();
      a_logger.WriteLine("Options:");
      p.WriteOptionDescriptions(a_logger);
    }

    /// <summary>
    /// Prints only after a help request, since _userData holds the OptionSet only then.
    /// </summary>
    public void ShowHelp(System.IO.TextWriter a_logger)
    {
      ShowHelp(this._userData as OptionSet, a_logger);
    }

    public void ShowHelpMessage()
    {
      StringWriter sw = new StringWriter();
      ShowHelp(sw);

      System.Windows.MessageBox.Show(sw.ToString(), "Help", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>
    /// Registers each option with its callback and parses args. It returns false only when
    /// NDesk.Options raises an OptionException, for example for a missing value after -sd or a
    /// value that is not an integer. Arguments that match no option come back from Parse unused and
    /// are ignored.
    /// </summary>
    protected bool ParseArgs(string[] args, System.IO.TextWriter a_logger)
    {
      var options = new OptionSet()
      {
        { "h|?|help", "show this message and exit", v => _showHelp = v != null },
      };
      options.Add<int>("sd|SyncDays=", "sync days.",
        v =>
        {
          _syncDays = v;
          // Out-of-range values are stored as 0: -sd=0 and -sd=200000 both give 0, while -sd=45
          // gives 45.
          if (_syncDays < 1)
          { _syncDays = 0; }
          if (_syncDays > 100000)
          { _syncDays = 0; }
        });

      options.Add("CF|ConfigFilename=", "name of config file (default=atlas.xml).",
        v =>
        {
          if (!string.IsNullOrWhiteSpace(v))
            _configFilename = v;
        });

      options.Add("dt|debug_test", "enable debug test mode.",
        v => _debugTestMode = v != null);

      options.Add("dl|debug_logger", "enable debug logger.",
        v => _debugLogger = v != null);

      options.Add("da|debug_attach", "enable attach debugger.",
        v => _attachDebugger = v != null);

      options.Add("attach", "enable attach debugger.",
        v => _attachDebugger = v != null);

      // The output options are applied in argument order, so the last one wins; for example, "-ob
      // -od=C:\out" ends with WriteFile and folder C:\out.
      options.Add("of|outfile", "create OUPUT file.\n",
        v => { _someoption =v; _outputOptions = XpSyncOutputOptions.WriteFile;});

      options.Add("od|outdir=", "{OUPUT} directory.\n",
        v => { _someoption =v; _outputOptions = XpSyncOutputOptions.WriteFile; _syncResultOutputDir = v; });

      options.Add("ob|outboth", "Send appointments and create OUPUT file.\n",
        v => { _someoption = v; _outputOptions = XpSyncOutputOptions.Both;});

      try
      {
        options.Parse(args);
      }
      catch (OptionException e)
      {
        if (a_logger != null)
          a_logger.Write("Note: ");
        if (a_logger != null)
          a_logger.WriteLine(e.Message);
        if (a_logger != null)
          a_logger.WriteLine("Try `-h or -help' for more information.");
        return false;
      }

      // A help request still counts as success; the option set is kept so ShowHelpMessage can show
      // it.
      if (_showHelp)
      {
        _userData = options;
        ShowHelp(options, a_logger);
        return true;
      }
      return true;
    }

  }

}
