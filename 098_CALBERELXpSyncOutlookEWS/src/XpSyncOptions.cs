/*
 * Parses the sync tool's command line into option values using NDesk.Options. Match builds an
 * instance and runs ParseArgs, whose OptionSet registers one handler per switch that writes into
 * the protected fields, and returns null when parsing fails. Read-only properties expose those
 * fields to Program and the loader factory, while Options, Clone and SetOptions copy the whole
 * field set between instances. Help can be printed later only after a help switch, because
 * ParseArgs keeps its OptionSet for ShowHelp in that case only.
 */
using NDesk.Options;
using System;
using System.IO;
using CALBEREL.ClientSync.EWS.ExchangeAccess;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas;

namespace CALBEREL.XpSyncOutlookEWS
{
    /// <summary>
    /// Parameters parsed by 'option set'.
    /// </summary>
    public class XpSyncOptions
    {
        // standard values
        public const string DefaultConfigFilename = @"atlas.xml";

        // command line
        public const string ArgConfigFilename = @"ConfigFilename";
        /// <summary>
        /// These names match the long forms registered in ParseArgs for the debug switches.
        /// </summary>
        public const string ArgDebugTest = @"debug_test";
        public const string ArgDebugLogger = @"debug_logger";
        public const string ArgDebugAttach = @"debug_attach";
        /// <summary>
        /// Short and long help names, also registered in ParseArgs as "h|?|help".
        /// </summary>
        public const string ArgHelpShort = @"h";
        public const string ArgHelpLong = @"help";
        public const string ArgProcessDispatcherLong = @"dispatcher";
        public const string ArgProcessDispatcherShort = @"disp";

        /// <summary>
        /// Parses args and logs a failure to the passed logger.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static XpSyncOptions Match(string[] args, IATLog a_logger = null)
        {
            // Null or empty argument arrays return null without logging, which Program treats as
            // "use defaults".
            if (args == null)
            {
                return null;
            }
            if (args.Length < 1)
            {
                return null;
            }

            IATLog logger = a_logger.Verify();
            {
                StringWriter logWriter = new StringWriter();

                // Text collected by the TextWriter overload reaches the log only when parsing
                // fails; on success it is dropped.
                XpSyncOptions syncOptions = Match(args, logWriter);
                if (syncOptions == null)
                {
                    logger.WARNING(logWriter.ToString());
                }

                return syncOptions;
            }
        }

        /// <summary>
        /// Logs to specific <see cref="System.IO.TextWriter"/>
        /// </summary>
        /// <param name="args"></param>
        /// <param name="a_logger"></param>
        /// <returns></returns>
        public static XpSyncOptions Match(string[] args, TextWriter a_logger)
        {
            // The caller's writer may be null, in which case failures are reported only through
            // the null result.
            TextWriter logger = a_logger;
            try
            {
                XpSyncOptions options = new XpSyncOptions();
                {
                    StringWriter logWriter = new StringWriter();
                    // ParseArgs writes its own messages, including OptionException text and help
                    // output, to this local writer, which is not passed on. The caller's writer
                    // receives only the summary line or an exception.
                    bool parsed = options.ParseArgs(args, logWriter);
                    if (!parsed)
                    {
                        // The argument count is computed null-safely because this overload, unlike
                        // the other, does not reject null args.
                        int argsCount = args?.Length ?? 0;
                        if (logger != null)
                        {
                            logger.WriteLine($@"{nameof(XpSyncOptions)}.{nameof(ParseArgs)} failed. Args passed({argsCount}).");
                        }
                        return null;
                    }

                    return options;
                }
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.WriteLine(e);
                }
            }

            // Reached only after an exception, which is written to the caller's writer if there is
            // one.
            return null;
        }

        /// <summary>
        /// Creates an instance with default values except for the config file name, without parsing
        /// any arguments.
        /// </summary>
        public static XpSyncOptions Create(string configFilename)
        {
            XpSyncOptions options = new XpSyncOptions()
            {
                ConfigFilename = configFilename
            };

            return options;
        }

        /// <summary>
        /// Sets all values from src.
        /// </summary>
        /// <param name="src"></param>
        protected void SetOptions(XpSyncOptions src)
        {
            // A null source leaves every field unchanged.
            if (src == null)
            {
                return;
            }

            // Every field is copied here, so a new field must also be added here or Clone and the
            // Options setter will drop it. Reference fields such as _userData end up shared, not
            // duplicated.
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
            _serializedCalendarUserData = src._serializedCalendarUserData;
            _authTypeArgument = src._authTypeArgument;
            _authType = src._authType;
            _appointmentOption = src._appointmentOption;
            _someoption = src._someoption;
            _userData = src._userData;
        }

        // Options for export
        protected string _configFilename = XpSyncOptions.DefaultConfigFilename;
        /// <summary>
        /// Each bool field starts as false, and the matching switch sets it to true when present.
        /// </summary>
        protected bool _debugTestMode = false;
        protected bool _debugLogger = false;
        protected bool _debugAttach = false;
        protected bool _showHelp = false;
        protected bool _verbose = false;
        protected bool _convert2Simple = false;
        /// <summary>
        /// The default of 30 matches Program's default. ParseArgs stores 0 for out-of-range values.
        /// </summary>
        protected int _syncDays = 30;
        protected string _userDataInitializerFile = null;
        /// <summary>
        /// Without any output switch, results are sent to the server only.
        /// </summary>
        protected XpSyncOutputOptions _outputOptions = XpSyncOutputOptions.ServerSend;
        protected string _syncResultOutputDir = null;

        // Options for User Config
        protected string _serializedCalendarUserData = null;    // json

        // Options for EWS
        protected string _authTypeArgument = null;
        protected EWSAuthType _authType = EWSAuthType.DefaultCredentials;
        protected CalendarSync.EWSClientAppointmentOption _appointmentOption = CalendarSync.EWSClientAppointmentOption.Default;
        /// <summary>
        /// Holds the raw value of whichever output switch, of, od or ob, was processed last.
        /// </summary>
        protected string _someoption = null;
        //
        protected object _userData = null;  // NDesk.Options.OptionSet

        //---------------------------------------------------------------------
        protected XpSyncOptions() { }

        /// <summary>
        /// Creates instance and sets all values from passed source.
        /// </summary>
        /// <param name="src"></param>
        protected XpSyncOptions(XpSyncOptions src) 
        {
            // Copies from src through SetOptions, so a null src yields an instance with default
            // values.
            SetOptions(src);
        }

        /// <summary>
        /// Creates instance and sets all values from passed source.
        /// </summary>
        /// <param name="src"></param>
        protected static XpSyncOptions Clone(XpSyncOptions src)
        {
            return new XpSyncOptions(src);
        }

        /// <summary>
        /// Wrapper around clone and seter.
        /// </summary>
        public XpSyncOptions Options
        {
            get
            {
                // The getter returns a new copy each time, so changes to it do not affect this
                // instance.
                return Clone(this);
            }
            set
            {
                // The setter copies all fields from the value into this instance; a null value is
                // ignored.
                SetOptions(value);
            }
        }

        public string ConfigFilename
        {
            get { return _configFilename; }
            set { _configFilename = value; }
        }

        /// <summary>
        /// Spectial mode when X+ Connect starts the EWSOutlookSync from the command line
        /// </summary>
        public bool DebugTestMode { get { return _debugTestMode; } }

        /// <summary>
        /// Enables the debug logger.
        /// </summary>
        public bool DebugLogger { get { return _debugLogger; } }

        /// <summary>
        /// Console.ReadLine before starting sync.
        /// </summary>
        public bool DebugAttach { get { return _debugAttach; } }

        public bool HelpRequested { get { return _showHelp; } }

        public string SerializedCalendarUserData { get { return _serializedCalendarUserData; } }
        public bool IsAuthTypeArgumentProvided()
        {
            // A whitespace-only value such as "  " counts as not provided, even though ParseArgs
            // stored it.
            if (string.IsNullOrWhiteSpace(_authTypeArgument))
            {
                return false;
            }

            if (_authTypeArgument.Length < 1)
            {
                return false;
            }

            return true;
        }

        public EWSAuthType AuthType { get { return _authType; } protected set { _authType = value; } }

        public CalendarSync.EWSClientAppointmentOption AppointmentOption { get { return _appointmentOption; } }

        /// <summary>
        /// Generate additional output. Default is FALSE
        /// </summary>
        public bool Verbose { get { return _verbose; } }

        /// <summary>
        /// Convert all available complex appointments into simple ones. Default is FALSE
        /// </summary>
        public bool Convert2Simple { get { return _convert2Simple; } }

        /// <summary>
        /// Merge appointments, max. sync days requested (client side filter)
        /// </summary>
        public int SyncDays { get { return _syncDays; } }

        public XpSyncOutputOptions OutputOptions { get { return _outputOptions; } }

        public string OutputDirectory { get { return _syncResultOutputDir; } }

        protected static void ShowHelp(OptionSet p, TextWriter a_logger)
        {
            // Nothing is printed without both a writer and an option set.
            if (a_logger == null)
            {
                return;
            }

            if (p == null)
            {
                return;
            }

            a_logger.WriteLine(@"Usage: add options to exec test...");
            a_logger.WriteLine();
            a_logger.WriteLine(@"Options:");
            p.WriteOptionDescriptions(a_logger);
        }

        /// <summary>
        /// Shows help to specific writer.
        /// </summary>
        /// <param name="a_logger"></param>
        public void ShowHelp(TextWriter a_logger)
        {
            // _userData is set only when a help switch was parsed, so on any other instance this
            // call prints nothing.
            ShowHelp(_userData as OptionSet, a_logger);
        }

        // http://www.ndesk.org/doc/ndesk-options/
        protected bool ParseArgs(string[] args, TextWriter a_logger)
        {
            // Each entry pairs NDesk prototype names with a handler. For switches without "=", the
            // handler gets null when the switch is turned off, which is why the flags test v !=
            // null.
            OptionSet p = new OptionSet()
            {
                { @"h|?|help",    @"show this message and exit", v => _showHelp = (v != null) },
                { @"sd|SyncDays=", @"sync days.", (int v) =>
                                                    {
                                                        // The "=" form makes NDesk convert the value to int,
                                                        // and a non-numeric value raises OptionException,
                                                        // which makes parsing fail.
                                                        _syncDays = v;

                                                        // Values outside 1 to 10000 are stored as 0 instead
                                                        // of being clamped: -sd=0 and -sd=20000 both give 0,
                                                        // while -sd=45 gives 45.
                                                        if (_syncDays < 1) { _syncDays = 0; }
                                                        if (_syncDays > 10000) { _syncDays = 0; }
                                                    }
                },
                { @"CF|ConfigFilename=", @"name of config file (default=" + DefaultConfigFilename + @").", v =>
                                                                                                            {
                                                                                                                        // A blank config file name keeps the previous value,
                                                                                                                        // which is atlas.xml by default.
                                                                                                                        if (!string.IsNullOrWhiteSpace(v))
                                                                                                                        {
                                                                                                                            _configFilename = v;
                                                                                                                        }
                                                                                                                    }
                },
                { @"debug",       @"enable debug test mode.", v => _debugTestMode = (v != null) },
                { @"dt|debug_test",   @"enable debug test mode.", v => _debugTestMode = (v != null) },
                { @"dl|debug_logger", @"enable debug logger.", v => _debugLogger = (v != null) },
                { @"da|debug_attach", @"enable debugger attach by console read.", v => _debugAttach = (v != null) },
                { @"attach", @"enable debugger attach by console read.", v => _debugAttach = (v != null) },
                { @"ud|UserData=", @"serialized user data.", v =>
                                                                {
                                                                    // A blank value keeps any earlier user data, so an
                                                                    // empty -ud does not clear it.
                                                                    if (!string.IsNullOrWhiteSpace(v))
                                                                    {
                                                                        _serializedCalendarUserData = v;
                                                                    }
                                                                }
                },
                { @"auth=", @"set authentication type.", v =>
                                                    {
                                                        // The raw text is kept for
                                                        // IsAuthTypeArgumentProvided, and the parsed type is
                                                        // stored separately.
                                                        _authTypeArgument = v;
                                                        _authType = ParseAuthType(_authTypeArgument);
                                                    }
                },
                { @"lc|ListCategories", "List master categories.\n", v => { if (v != null) _appointmentOption = CalendarSync.EWSClientAppointmentOption.ListCategories; } },
                { @"vb|verbose",      "create output verbose.\n", v => _verbose = (v != null) },
                { @"c2s|convert2simple",   "convert complex appointments to simple.\n", v => _convert2Simple = (v != null) },
                { @"of|outfile",     "create OUPUT file.\n", v =>
                    {
                        _someoption = v;
                        // Switches to file output without setting a directory, so OutputDirectory
                        // stays null unless od is also given.
                        _outputOptions = XpSyncOutputOptions.WriteFile;
                    }
                },
                { @"od|outdir=",   "{OUPUT} directory.\n", v =>
                    {
                        _someoption = v;
                        _outputOptions = XpSyncOutputOptions.WriteFile;
                        // Both of and od also set file output; when several output switches
                        // appear, the last one decides. For example, "-od=x -ob" gives Both with
                        // directory x.
                        _syncResultOutputDir = v;
                    }
                },
                { @"ob|outboth",   "Send appointments and create OUPUT file.\n", v =>
                    {
                        _someoption = v;
                        _outputOptions = XpSyncOutputOptions.Both;
                    }
                },
            };

            try
            {
                // Unrecognised arguments end up in the list Parse returns, which is not used, so
                // they do not make parsing fail.
                p.Parse(args);
            }
            catch (OptionException e)
            {
                if (a_logger != null) a_logger.Write(@"Note: ");
                if (a_logger != null) a_logger.WriteLine(e.Message);
                if (a_logger != null) a_logger.WriteLine(@"Try `-h or -help' for more information.");

                // A malformed option, such as a missing or non-numeric value, is reported to the
                // writer and makes Match return null.
                return false;
            }

            if (_showHelp)
            {
                // The option set is kept so that ShowHelp(TextWriter) can print the descriptions
                // again later.
                _userData = p;

                ShowHelp(p, a_logger);

                return true; // termination request = everything fine
            }

            return true;
        }

        /// <summary>
        /// Parses input string and returns auth type.
        /// </summary>
        /// <param name="sAuthType">Number or named string of auth type.</param>
        /// <returns>
        /// Matching abbrevation or default.
        /// </returns>
        protected EWSAuthType ParseAuthType(string sAuthType)
        {
            // Null, empty or whitespace input gives DefaultCredentials.
            if(string.IsNullOrWhiteSpace(sAuthType))
            {
                return EWSAuthType.DefaultCredentials;
            }
            // try as number

            int nAuthType = 0;
            bool parsed = int.TryParse(sAuthType, out nAuthType);
            if (parsed)
            {
                // Numeric input maps 1 to NetworkCredentials and 2 to O365. Any other number, such
                // as 0 or 3, gives DefaultCredentials.
                switch (nAuthType)
                {
                    case 1:
                        return EWSAuthType.NetworkCredentials;
                    case 2:
                        return EWSAuthType.O365;

                    default:
                        return EWSAuthType.DefaultCredentials;
                }
            }
            // try as string

            int compareValue = 0;

            // O365
            compareValue = string.Compare(sAuthType, @"o365", true);
            // Name matching ignores case, so "O365" or "NET" are accepted.
            if(compareValue == 0)
            {
                return EWSAuthType.O365;
            }

            // NTLM
            compareValue = string.Compare(sAuthType, @"net", true);
            if (compareValue == 0)
            {
                return EWSAuthType.NetworkCredentials;
            }

            // Any name other than o365 or net gives DefaultCredentials without a warning.
            return EWSAuthType.DefaultCredentials;
        }
    }
}
