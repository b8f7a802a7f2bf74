/*
 * Turns command-line arguments into a settings object for the sync tool, using an NDesk.Options
 * option set. Match creates an empty instance, ParseArgs registers each option with a callback
 * that writes straight into the protected fields, and the read-only properties expose the outcome.
 * A failed parse yields null, so callers fall back to their own defaults. Copies are made field by
 * field through SetOptions, which both the Options property and the copy constructor use.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Log;

namespace XpClientSyncOutlook
{
    /// <summary>
    /// Parse a XP command tool executable (XpAdmin, XpSyncOutlook) options passed to main on first 
    ///   call.
    /// </summary>
    public class XpSyncOptions
    {
        /// <summary>
        ///   The XP config file's default name.
        /// </summary>
        public const string DefaultConfigFilename = "atlas.xml";

        /// <summary>
        /// ConfigFilename option arg
        /// </summary>
        public const string ArgConfigFilename = @"ConfigFilename";

        /// <summary>
        /// debug_test option arg
        /// </summary>
        public const string ArgDebugTest = @"debug_test";

        /// <summary>
        /// debug_logger option arg
        /// </summary>
        public const string ArgDebugLogger = @"debug_logger";

        /// <summary>
        /// debug_attach option arg
        /// </summary>
        public const string ArgDebugAttach = @"debug_attach";

        /// <summary>
        /// h option arg
        /// </summary>
        public const string ArgHelpShort = @"h";

        /// <summary>
        /// help option arg
        /// </summary>
        public const string ArgHelpLong = @"help";

        /// <summary>
        /// "dispatcher" option arg to calculate calendar entries
        /// </summary>
        public const string ArgProcessDispatcherLong = @"dispatcher";

        /// <summary>
        /// "dispatcher" option arg to calculate calendar entries
        /// </summary>
        public const string ArgProcessDispatcherShort = @"disp";

        #region -- Copy and Cloning Support -----------------------------------

        /// <summary>
        ///   Copy options.
        /// </summary>
        protected void SetOptions(XpSyncOptions src)
        {
            // A null source leaves every field unchanged. Each field is copied by value or by
            // reference, so the option set held in _userData is shared with the copy.
            if (src == null)
            {
                return ;
            }
            _configFilename = src._configFilename;
            _debugTestMode = src._debugTestMode;
            _debugLogger = src._debugLogger;
            _debugAttach = src._debugAttach;
            _showHelp = src._showHelp;
            _verbose = src._verbose;
            _convert2Simple = src._convert2Simple;
            
            _syncDays = src._syncDays;
            
            _userDataInitializerFile = src._userDataInitializerFile;
            _outputOptions = src._outputOptions;
            _syncResultOutputDir = src._syncResultOutputDir;
            
            _appointmentLoadMethod = src._appointmentLoadMethod;
            
            _someoption = src._someoption;

            _userData = src._userData;
        }

        #endregion -- Copy and Cloning Support -----

        #region -- Creation support --------------------------------------------

        /// <summary>
        /// Only the config file name differs from the defaults of 30 days, Send output and the
        /// Default load method.
        /// </summary>
        public static XpSyncOptions Create(string configFilename)
        {
            return new XpSyncOptions {
                ConfigFilename = configFilename
            };
        }

        /// <summary>
        /// Null or empty args return null at once, so a caller with no arguments keeps its own
        /// defaults.
        /// </summary>
        public static XpSyncOptions Match(string[] args, IATLog a_logger = null)
        {
            if (args == null)
            {
                return null;
            }

            if (args.Length < 1)
            {
                return null;
            }

            IATLog log = ATLogVerifier.Verify(a_logger);
            var writer = new StringWriter();
            // Failure notes go to a StringWriter first and reach the log only as a single warning
            // when parsing fails.
            XpSyncOptions result = Match(args, writer);
            if (result == null)
            {
                log.WARNING(writer.ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns null on a parse failure or an exception, writing a short note to a_logger if one
        /// is given.
        /// </summary>
        public static XpSyncOptions Match(string[] args, TextWriter a_logger)
        {
            TextWriter log = a_logger;
            try
            {
                var result = new XpSyncOptions();

                // ParseArgs writes its detailed notes and any help text into this local writer,
                // which is not read afterwards, so on failure a_logger sees only the summary line.
                var writer = new StringWriter();
                if (! result.ParseArgs(args, writer))
                {
                    int argLen = args?.Length ?? 0;
                    log?.WriteLine($"XpSyncOptions.ParseArgs failed. Args passed({argLen}).");
                    return null;
                }
                return result;
            }
            catch (Exception e)
            {
                log?.WriteLine(e);
            }
            return null;
        }

        #endregion

        #region -- Option Data -- from Command Line ---------------------------

        /// <summary>
        ///   The XP config file name, given in command line, f.i. "ConfigFilename:Z:\UCSERV\atlas.xml".
        /// </summary>
        protected string _configFilename = DefaultConfigFilename;

        /// <summary>
        ///   Debug running option, given in command line, f.i. "debug_test:1 ...".
        /// </summary>
        protected bool _debugTestMode = false;
        /// <summary>
        /// These are set by the debug_logger and debug_attach options; Program waits for a console
        /// line when _debugAttach is set.
        /// </summary>
        protected bool _debugLogger = false;
        protected bool _debugAttach = false;

        /// <summary>
        ///   "help" argument registered : show system usage
        /// </summary>
        protected bool _showHelp = false;

        /// <summary>
        ///   A verbose flag evaluated from command line.
        /// </summary>
        protected bool _verbose = false;

        protected bool _convert2Simple = false;

        /// <summary>
        ///   number of days to sync, evaluated from command line.
        /// </summary>
        protected int _syncDays = 30;

        /// <summary>
        ///   The file name to initialize user data, given in command line, f.i.  
        ///   "file_init_user:Z:\UCSERV\CORE\xpadmin_users_init.xml".
        /// </summary>
        protected string _userDataInitializerFile;

        /// <summary>
        /// This stays Send unless an outfile, outdir or outboth option is parsed; only outdir fills
        /// _syncResultOutputDir.
        /// </summary>
        protected XpSyncOutputOptions _outputOptions = XpSyncOutputOptions.Send;
        protected string _syncResultOutputDir = null;

        /// <summary>
        ///   Calendar sync method arg
        ///     * t|table
        ///     * f|filter
        ///     * default
        /// </summary>
        protected AppointmentLoadMethod _appointmentLoadMethod = AppointmentLoadMethod.Default;
        #endregion -- Option Data ----------------

        /// <summary>
        /// Takes whatever value the output options pass to their callbacks; SetOptions copies it,
        /// but nothing else here reads it.
        /// </summary>
        protected string _someoption;


        /// <summary>
        /// Reading returns a new copy, so changing it leaves this instance untouched; assigning
        /// copies the given object's fields into this one.
        /// </summary>
        public XpSyncOptions Options
        {
            get { return Clone(this); }
            set { SetOptions(value); }
        }

        #region -- Read access to option settings ------------------------------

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

        public bool DebugAttach
        {
            get { return _debugAttach; }
        }

        public bool HelpRequested
        {
            get { return _showHelp; }
        }

        public bool Verbose
        {
            get { return _verbose; }
        }

        public bool Convert2Simple
        {
            get { return _convert2Simple; }
        }


        public int SyncDays
        {
            get { return _syncDays; }
        }

        public XpSyncOutputOptions OutputOptions
        {
            get { return _outputOptions; }
        }

        public string OutputDirectory
        {
            get { return _syncResultOutputDir; }
        }

        public AppointmentLoadMethod LoadMethod
        {
            get { return _appointmentLoadMethod; }
        }

        #endregion

        #region -- Option Initialization --------------------------------------

        /// <summary>
        /// Writes nothing if either the writer or the option set is null.
        /// </summary>
        protected static void ShowHelp(NDesk.Options.OptionSet p, TextWriter a_logger)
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
        /// _userData holds the option set only after a help request was parsed, so otherwise this
        /// prints nothing.
        /// </summary>
        public void ShowHelp(TextWriter a_logger)
        {
            ShowHelp(this._userData as NDesk.Options.OptionSet, a_logger);
        }

        /// <summary>
        /// Being protected, instances come only from Create, Match or cloning, and each starts with
        /// the field defaults.
        /// </summary>
        protected XpSyncOptions()
        {
            // hide default ctor
        }

        #endregion -- Option Initialization -------

        #region -- Cloning support ---------------------------------------------

        protected XpSyncOptions(XpSyncOptions src)
        {
            SetOptions(src);
        }

        /// <summary>
        /// Goes through the copy constructor, which delegates to SetOptions.
        /// </summary>
        protected static XpSyncOptions Clone(XpSyncOptions src)
        {
            return new XpSyncOptions(src);
        }
        #endregion -- Cloning support -------------

        #region -- parse args processing ---------------------------------------

        /// <summary>
        /// parses the command line options
        /// </summary>
        /// <param name="args">command line arguments</param>
        /// <param name="a_logger">output class to write to</param>
        /// <returns>
        /// true if parsing was successful, false otherwise.
        /// </returns>
        protected bool ParseArgs(string[] args, TextWriter a_logger)
        {
            // Names joined by | are aliases, and a trailing = makes a value required. Flag
            // callbacks get a non-null value when the flag is present and null for a trailing -,
            // so v != null turns, e.g., -debug on and -debug- off.
            var settings = new NDesk.Options.OptionSet
            {
                { ArgHelpShort + "|?|help",
                   string.Format( "show this message and exit" ),
                  v => _showHelp = v != null },
            };

            // The option set converts the value to int, so, e.g., -sd=abc fails the whole parse.
            settings.Add<int>(
                "sd|SyncDays=",
                string.Format("sync days."),
                v =>
                {
                    _syncDays = v;
                    // Values below 1 or above 100000 become 0; for example, -sd=200000 gives 0,
                    // which makes Program stop without syncing.
                    if (_syncDays < 1)
                    {
                        _syncDays = 0;
                    }
                    if (_syncDays > 100000)
                    {
                        _syncDays = 0;
                    } 
                }
            );

            // Table and filter write the same field, so the one parsed last wins.
            settings.Add(
                "t|table",
                string.Format("sync method mapi table"),
                v => _appointmentLoadMethod = AppointmentLoadMethod.Table
            );

            settings.Add(
                "f|filter",
                string.Format("sync method filter"),
                v => _appointmentLoadMethod = AppointmentLoadMethod.Filter
            );

            // A blank value keeps the previous name. The description shows the name current when
            // the set is built, normally atlas.xml.
            settings.Add(
                "CF|ConfigFilename=",
                string.Format("name of config file (default=" + ConfigFilename + ")."),
                v =>
                {
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        _configFilename = v;
                    }
                }
            );

            // Both debug and dt|debug_test switch the same flag, just as attach and
            // da|debug_attach do below.
            settings.Add(
                "debug",
                string.Format("enable debug test mode."),
                v => _debugTestMode = v != null
            );

            settings.Add(
                "dt|debug_test",
                string.Format("enable debug test mode."),
                v => _debugTestMode = v != null
            );

            settings.Add(
                "dl|debug_logger",
                string.Format("enable debug logger."),
                v => _debugLogger = v != null
            );

            settings.Add(
                "da|debug_attach",
                string.Format("enable debugger attach by console read."),
                v => _debugAttach = v != null
            );

            settings.Add(
                "attach",
                string.Format("enable debugger attach by console read."),
                v => _debugAttach = v != null
            );

            settings.Add(
                "vb|verbose",
                string.Format("create output verbose.\n"),
                v => _verbose = v != null
            );


            settings.Add(
                "c2s|convert2simple",
                string.Format("convert complex appointments to simple.\n"),
                v => _convert2Simple = v != null
            );

            // Of the three output options, the one parsed last decides _outputOptions. Outdir also
            // stores the directory, which a later outfile or outboth leaves in place.
            settings.Add(
                "of|outfile",
                string.Format("create OUPUT file.\n"),
                v => { _someoption = v; _outputOptions = XpSyncOutputOptions.WriteFile; }
            );
            settings.Add(
                "od|outdir=",
                "{OUPUT} directory.\n",
                v => { _someoption = v; _outputOptions = XpSyncOutputOptions.WriteFile; _syncResultOutputDir = v; }
            );

            settings.Add(
                "ob|outboth",
                string.Format("Send appointments and create OUPUT file.\n"),
                v => { _someoption = v; _outputOptions = XpSyncOutputOptions.Both; }
            );

            var options = settings;

            try
            {
                // Parse returns the arguments the set does not recognise, and they are ignored
                // here, so only malformed known options fail.
                options.Parse(args);
            }
            catch (NDesk.Options.OptionException e)
            {
                a_logger?.Write("Note: ");
                a_logger?.WriteLine(e.Message);
                a_logger?.WriteLine("Try `-h or -help' for more information.");
                return false;
            }

            // A help request still counts as success; the option set is kept in _userData so
            // ShowHelp(TextWriter) can print it again later.
            if (_showHelp)
            {
                _userData = options;
                ShowHelp(options, a_logger);
                return true;
            }

            return true;
        }

        #endregion -- parse args processing ----------
        /// <summary>
        /// Stays null unless help was requested; it is typed as object and cast back to
        /// NDesk.Options.OptionSet where it is used.
        /// </summary>
        protected object _userData;
    }
}
