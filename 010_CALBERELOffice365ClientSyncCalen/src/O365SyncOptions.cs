/*
 * Reads the calendar sync's command-line arguments into one options object that startup code
 * queries to choose a run mode and its settings. Match builds a fresh instance and calls
 * ParseArgs, whose NDesk.Options callbacks write the protected fields in argument order, so a
 * later option overrides an earlier one that sets the same field. Parse problems are gathered in a
 * StringWriter and passed on as a warning, and a failed parse yields null rather than a partly
 * filled object. When help is requested, the OptionSet is kept so the usage text can be printed
 * later. The Options property hands out copies made through the copy constructor.
 */
using System;
using System.IO;
using NDesk.Options;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class O365SyncOptions
    {
        /// <summary>
        /// Config file used when no CF or ConfigFilename argument overrides it.
        /// </summary>
        public const String DefaultConfigFilename = "atlas.xml";
        public const String ArgConfigFilename = "ConfigFilename";
        public const String ArgDebugTest = "debug_test";
        public const String ArgDebugLogger = "debug_logger";
        public const String ArgDebugAttach = "debug_attach";
        public const String ArgHelpShort = "h";
        public const String ArgHelpLong = "help";
        public const String ArgProcessDispatcherLong = "dispatcher";
        public const String ArgProcessDispatcherShort = "disp";

        /// <summary>
        /// Codes stored in _executeTest by the ati, atib and atieui switches, then mapped back to
        /// AquireTokenInteractiveOptions by OptionAquireTokenInteractive.
        /// </summary>
        public const int DebugTestTokenInteractive = 10;                // -ati, --AquireTokenInteractive
        public const int DebugTestTokenInteractiveDefaultBrowser = 11;  // -atib, --atidb
        public const int DebugTestTokenInteractiveEmbeddedUI = 12;      // -atieui

        protected bool _debugTestMode;
        protected bool _debugLogger;
        protected bool _debugAttach;
        protected bool _showHelp;

        // for userData initialize test
        protected String _userDataInitializerFile;

        // config
        protected String _configFilename = DefaultConfigFilename;
        // calendar output options
        protected O365OutputOptions _outputOptions;
        /// <summary>
        /// Set only by the od/outdir option and otherwise left null; it is passed to the output
        /// factory as the directory for the XML writer.
        /// </summary>
        protected String _syncResultOutputDir;
        /// <summary>
        /// Left at the enum's default when no sync-mode switch is given, which sends Main to the
        /// service-host path.
        /// </summary>
        protected O365CalendarSyncMode _calendarSyncMode;
        /// <summary>
        /// Filled only by a non-blank ud/UserData value; a normal CalSync run needs it and fails
        /// without it.
        /// </summary>
        protected String _serializedCalendarUserData;
        protected bool _verbose;
        protected bool _convert2Simple;
        /// <summary>
        /// Holds one of the DebugTest codes; when several token switches are given, the last one
        /// parsed wins.
        /// </summary>
        protected int _executeTest;    // for debug only
        protected String _someoption;  // for debug only
        /// <summary>
        /// Starts at 30; ParseArgs replaces it with the sd/cs value, or with 0 when that value is
        /// outside 1..10000.
        /// </summary>
        protected int _syncDays = 30;
        /// <summary>
        /// Holds the OptionSet only after help was requested, which is what makes the instance
        /// ShowHelp print anything.
        /// </summary>
        protected object _userData;

        protected O365SyncOptions()
        {
        }

        /// <summary>
        /// Copy constructor behind Clone, used so that Options returns a separate instance.
        /// </summary>
        protected O365SyncOptions(O365SyncOptions src)
        {
            SetOptions(src);
        }

        /// <summary>
        /// Null src leaves every field as it is. Fields are assigned one by one, so reference-typed
        /// values such as _userData end up shared between source and target.
        /// </summary>
        protected void SetOptions(O365SyncOptions src)
        {
            if (src != null)
            {
                this._configFilename = src._configFilename;
                this._debugTestMode = src._debugTestMode;
                this._debugLogger = src._debugLogger;
                this._debugAttach = src._debugAttach;
                this._showHelp = src._showHelp;
                this._syncDays = src._syncDays;
                this._userDataInitializerFile = src._userDataInitializerFile;
                this._outputOptions = src._outputOptions;
                this._syncResultOutputDir = src._syncResultOutputDir;
                this._calendarSyncMode = src._calendarSyncMode;
                this._serializedCalendarUserData = src._serializedCalendarUserData;
                this._verbose = src._verbose;
                this._convert2Simple = src._convert2Simple;
                this._executeTest = src._executeTest;
                this._someoption = src._someoption;
                this._userData = src._userData;
            }
        }

        /// <summary>
        /// Builds an instance with default settings except the config file, without parsing any
        /// arguments.
        /// </summary>
        public static O365SyncOptions Create(String configFilename)
        {
            O365SyncOptions options = new O365SyncOptions();
            options.ConfigFilename = configFilename;
            return options;
        }

        protected static O365SyncOptions Clone(O365SyncOptions src)
        {
            return new O365SyncOptions(src);
        }

        /// <summary>
        /// The getter returns a new copy of this instance, not the instance itself. The setter
        /// overwrites the fields from the given value and ignores null.
        /// </summary>
        public O365SyncOptions Options
        {
            get
            {
                return O365SyncOptions.Clone(this);
            }
            set
            {
                SetOptions(value);
            }
        }

        public String ConfigFilename
        {
            get { return _configFilename; }
            set { _configFilename = value; }
        }

        public bool DebugTestMode
        {
            get
            {
                return _debugTestMode;
            }
        }

        public bool DebugLogger
        {
            get
            {
                return _debugLogger;
            }
        }

        public bool DebugAttach
        {
            get
            {
                return _debugAttach;
            }
        }

        public bool HelpRequested
        {
            get
            {
                return _showHelp;
            }
        }

        /// <summary>
        /// Maps the numeric test code back to the token option. Any other code, including the
        /// initial 0, gives None.
        /// </summary>
        public AquireTokenInteractiveOptions OptionAquireTokenInteractive
        {
            get
            {
                // debug only, aquire token interactive test

                // -ati, --AquireTokenInteractive
                if (O365SyncOptions.DebugTestTokenInteractive == _executeTest)
                {
                    return AquireTokenInteractiveOptions.Default;
                }

                // -atib, --atidb
                if (O365SyncOptions.DebugTestTokenInteractiveDefaultBrowser == _executeTest)
                {
                    return AquireTokenInteractiveOptions.DefaultBrowser;
                }

                // -atieui
                if (O365SyncOptions.DebugTestTokenInteractiveEmbeddedUI == _executeTest)
                {
                    return AquireTokenInteractiveOptions.EmbeddedUi;
                }

                return AquireTokenInteractiveOptions.None;
            }
        }

        /// <summary>
        /// Counts any mapped value whose underlying number is non-zero as a request.
        /// </summary>
        public bool IsAquireTokenInteractiveTestRequested()
        {
            AquireTokenInteractiveOptions aqOptions = this.OptionAquireTokenInteractive;
            if (0 != aqOptions)
            {
                return true;
            }
            return false;
        }

        public int SyncDays
        {
            get
            {
                return _syncDays;
            }
        }

        public String SerializedCalendarUserData
        {
            get { return _serializedCalendarUserData; }
        }

        public bool Verbose
        {
            get
            {
                return _verbose;
            }
        }

        public bool Convert2Simple
        {
            get
            {
                return _convert2Simple;
            }
        }

        public O365CalendarSyncMode CalendarSyncMode
        {
            get
            {
                return _calendarSyncMode;
            }
        }

        public O365OutputOptions OutputOptions
        {
            get
            {
                return _outputOptions;
            }
        }

        public String OutputDirectory
        {
            get
            {
                return _syncResultOutputDir;
            }
        }

        /// <summary>
        /// Null or empty args return null without logging, which makes Main fall through to the
        /// service host. Otherwise parse failures and exceptions are written to a local buffer, and
        /// that text is logged once as a warning when the result is null.
        /// </summary>
        public static O365SyncOptions Match(String[] args, IATLog a_logger = null)
        {
            if (args == null)
            {
                return null;
            }
            int argLen = args.Length;
            if (argLen < 1)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            StringWriter err = new StringWriter();
            O365SyncOptions options =  Match(args, err);
            if (options == null)
            {
                logger.WARNING(err.ToString());
            }
            return options;
        }

        /// <summary>
        /// A parse failure writes only an argument-count line to logger, because ParseArgs reports
        /// into its own local StringWriter. Exceptions are written to logger and end in null as
        /// well.
        /// </summary>
        public static O365SyncOptions Match(String[] args, TextWriter a_logger)
        {
            TextWriter logger = a_logger;
            try
            {
                O365SyncOptions options = new O365SyncOptions();
                StringWriter err = new StringWriter();
                if (!options.ParseArgs(args, err))
                {
                    int argLen = (args != null) ? args.Length : 0;
                    if (logger != null)
                    {
                        logger.WriteLine(String.Format("XpSyncOptions.ParseArgs failed. Args passed({0}).", argLen));
                    }
                    return null;
                }
                return options;
            }
            catch (System.Exception ex)
            {
                if (logger != null)
                {
                    logger.WriteLine(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when either argument is null; otherwise prints a fixed header followed by
        /// the OptionSet's generated option descriptions.
        /// </summary>
        protected static void ShowHelp(OptionSet p, TextWriter a_logger)
        {
            if (a_logger == null)
            {
                return;
            }
            if (p == null)
            {
                return;
            }
            a_logger.WriteLine("Usage: add options to exec test...");
            a_logger.WriteLine();
            a_logger.WriteLine("Options:");
            p.WriteOptionDescriptions(a_logger);
        }

        /// <summary>
        /// Prints only when ParseArgs stored the OptionSet, that is when help was requested; in
        /// every other case the cast yields null and nothing is written.
        /// </summary>
        public void ShowHelp(TextWriter a_logger)
        {
            O365SyncOptions.ShowHelp(_userData as OptionSet, a_logger);
        }

        /// <summary>
        /// Collects the help text in a buffer and hands it over in one call. The string can be
        /// empty when no help was requested.
        /// </summary>
        public void ShowHelp(Action<String> a_fnLogger)
        {
            StringWriter sw = new StringWriter();
            this.ShowHelp(sw);
            var func = a_fnLogger;
            if (func != null)
            {
                func(sw.ToString());
            }
        }

        /// <summary>
        /// Returns false only when NDesk.Options throws an OptionException, for example for a
        /// missing value or a non-integer value on sd=; every other case returns true.
        /// </summary>
        protected bool ParseArgs(String[] args, TextWriter a_logger)
        {
            // In each prototype, "|" separates aliases, a trailing "=" makes a value required, and
            // names without "=" are flags whose callback value is null when the flag is turned off
            // with a trailing minus.
            var p = new OptionSet () {
			    { "h|?|help", "show this message and exit", 
			        v => { _showHelp = v != null; }
                },
			    { "sd|SyncDays=", "immediate sync with sync days.",
                    (int v) => 
                    {
                        // Values from 1 to 10000 are kept and any other value becomes 0; for
                        // example, sd=0 and sd=20000 both give 0. CmdMain later replaces 0 with
                        // 30.
                        _syncDays = v;
                        if (_syncDays < 1)
                        {
                            _syncDays = 0;
                        }
                        if (_syncDays > 10000)
                        {
                            _syncDays = 0;
                        }
                        // Passing a day count also selects CalSync mode, so no separate sm switch
                        // is needed.
                        _calendarSyncMode = O365CalendarSyncMode.CalSync;
                    }
                },
			    { "cs|CalSync=", "immediate sync with sync days.",
                    (int v) => 
                    {
                        // Same handling as sd, so cs=45 gives 45 days in CalSync mode.
                        _syncDays = v;
                        if (_syncDays < 1)
                        {
                            _syncDays = 0;
                        }
                        if (_syncDays > 10000)
                        {
                            _syncDays = 0;
                        }
                        _calendarSyncMode = O365CalendarSyncMode.CalSync;
                    }
                },
                { "sm|SyncMode", "immediate calendar sync request", 
                    v => 
                    {
                        // Selects CalSync without touching the day count, which stays at 30 unless
                        // sd or cs is also given.
                        _calendarSyncMode = O365CalendarSyncMode.CalSync;
                    }
                },
                { "ud|UserData=", "serialized user data.", 
                    (String v) => 
                    {
                        // A blank value is ignored and leaves the earlier value in place.
                        if (!String.IsNullOrWhiteSpace(v))
                        {
                            _serializedCalendarUserData = v;
                        }
                    }
                },
                { "cl|CmdLine", "Standalone calendar sync",
                    v =>
                    {
                        // A later sm, sd or cs argument overrides this mode, and the reverse is
                        // also true, because callbacks run in argument order.
                        _calendarSyncMode = O365CalendarSyncMode.CmdLine;
                    }
                },
                { "CF|ConfigFilename=", "name of config file (default=atlas.xml).", 
                    (String v) => 
                    {
                        // A blank name keeps the atlas.xml default.
                        if (!String.IsNullOrWhiteSpace(v))
                        {
                            _configFilename = v;
                        }
                    }
                },
                { "debug", "enable debug test mode.",
                    v =>
                    {
                        // Both debug and dt/debug_test set the same flag.
                        _debugTestMode = (v != null);
                    }
                },
                { "dt|debug_test", "enable debug test mode.", 
                    v =>
                    {
                        _debugTestMode = (v != null);
                    }
                },
                { "dl|debug_logger", "enable debug logger.", 
                    v =>
                    {
                        _debugLogger = (v != null);
                    }
                },
                { "da|debug_attach", "enable debugger attach by console read.", 
                    v =>
                    {
                        // Main answers this flag with a confirmation dialog before it continues in
                        // debug test mode.
                        _debugAttach = (v != null);
                    }
                },
                { "attach", "enable debugger attach by console read.",
                    v =>
                    {
                        _debugAttach = (v != null);
                    }
                },
                { "ati|AquireTokenInteractive", 
                    "test aquire token interactive.\n",
                    v =>
                    {
                        _executeTest = O365SyncOptions.DebugTestTokenInteractive;
                    }
                },
                { "atib|atidb", 
                    "test aquire token interactive use default browser.\n",
                    v =>
                    {
                        _executeTest = O365SyncOptions.DebugTestTokenInteractiveDefaultBrowser;
                    }
                },
                { "atieui", 
                    "test aquire token interactive use embedded ui.\n",
                    v =>
                    {
                        _executeTest = O365SyncOptions.DebugTestTokenInteractiveEmbeddedUI;
                    }
                },
                { "vb|verbose", 
                    "create output verbose.\n",
                    v =>
                    {
                        _verbose = (v != null);
                    }
                },
                { "c2s|convert2simple", 
                    "convert complex appointments to simple.\n",
                    v =>
                    {
                        _convert2Simple = (v != null);
                    }
                },
                { "of|outfile", 
                    "create OUPUT file.\n",
                    v =>
                    {
                        // Selects file-only output; a later ob or od changes the output mode
                        // again.
                        _someoption = v;
                        _outputOptions = O365OutputOptions.WriteFile;
                    }
                },
                { "od|outdir=", 
                    "{OUPUT} directory.\n",
                    v =>
                    {
                        // Sets both the output directory and file-only output, so od=X followed by
                        // ob gives Both output that writes to X.
                        _someoption = v;
                        _outputOptions = O365OutputOptions.WriteFile;
                        _syncResultOutputDir = v;
                    }
                },
                { "ob|outboth", 
                    "Send appointments and create OUPUT file.\n",
                    v =>
                    {
                        _someoption = v;
                        // Selects output to a file and to the UserPresence sender at once.
                        _outputOptions = O365OutputOptions.Both;
                    }
                }
            };
            try
            {
                // Arguments are processed left to right. Arguments that match no option are
                // returned by Parse and not used here.
                p.Parse(args);
            }
            catch (OptionException e)
            {
                // The note and the hint go to a_logger, which Match passes as a local
                // StringWriter.
                if (a_logger != null) a_logger.Write("Note: ");
                if (a_logger != null) a_logger.WriteLine(e.Message);
                if (a_logger != null) a_logger.WriteLine("Try `-h or -help' for more information.");
                return false;
            }
            // The OptionSet is kept for later ShowHelp calls, and help still counts as a
            // successful parse.
            if (_showHelp)
            {
                _userData = p;
                ShowHelp(p, a_logger);
                return true;
            }
            return true;
        }
    }
}
