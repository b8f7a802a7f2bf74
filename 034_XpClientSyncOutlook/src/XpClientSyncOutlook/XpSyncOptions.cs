/*
 * Parses the sync tool's command line into an options object with NDesk.Options and exposes the
 * results through read-only properties. Match is the entry point: it builds a fresh instance, runs
 * ParseArgs, and returns the instance, or null when parsing fails, logging the failure through an
 * IATLog or a TextWriter. ParseArgs binds each switch to a field through an OptionSet. When help
 * is asked for, it keeps that set in _userData so ShowHelp can print it later. SetOptions and the
 * Options property copy every field between instances.
 */
using System;
using System.IO;
using NDesk.Options;
using CALBEREL.Atlas.Log;

namespace XpClientSyncOutlook
{
    public class XpSyncOptions
    {
        // -------------------------------------------------------
        // common methods
        // -------------------------------------------------------
        #region common methods.

        // commmon constants.
        public const string DefaultConfigFilename = "atlas.xml";
        public const string ArgConfigFilename = "ConfigFilename";
        public const string ArgDebugTest = "debug_test";
        public const string ArgDebugLogger = "debug_logger";
        public const string ArgDebugAttach = "debug_attach";
        public const string ArgHelpShort = "h";
        public const string ArgHelpLong = "help";
        public const string ArgProcessDispatcherLong = "dispatcher";
        public const string ArgProcessDispatcherShort = "disp";

        // common values
        protected bool _debugTestMode = false;
        protected bool _debugLogger = false;
        protected bool _debugAttach = false;
        protected bool _showHelp = false;
        protected bool _verbose = false;
        protected String _configFilename = DefaultConfigFilename;
        protected String _userDataInitializerFile;

        /// <summary>
        /// Set by the outfile, outdir and outboth switches, with the last one given winning; it
        /// stays at the enum default when none is given.
        /// </summary>
        protected XpSyncOutputOptions _outputOptions;
        /// <summary>
        /// Only the outdir switch fills this; outfile and outboth leave it null.
        /// </summary>
        protected String _syncResultOutputDir;

        /// <summary>
        /// Set by table or filter, whichever comes last on the command line; otherwise it keeps the
        /// enum's default value.
        /// </summary>
        protected AppointmentLoadMethod _appointmentLoadMethod;

        protected String _someoption;
        
        /// <summary>
        /// Holds the OptionSet after a help request, typed as object; ShowHelp casts it back and
        /// prints nothing when it holds anything else.
        /// </summary>
        protected object _userData;

        /// <summary>
        /// Defaults to 30 days; the SyncDays switch overrides it, and out-of-range values become 0.
        /// </summary>
        protected int _syncDays = 30;

        protected XpSyncOptions()
        {
        }

        protected XpSyncOptions(XpSyncOptions src)
        {
            SetOptions(src);
        }

        /// <summary>
        /// Copies every instance field from src by assignment, so reference fields such as
        /// _userData end up shared; a null src changes nothing.
        /// </summary>
        protected void SetOptions(XpSyncOptions src)
        {
            if (src != null)
            {
                this._configFilename = src._configFilename;
                this._debugTestMode = src._debugTestMode;
                this._debugLogger = src._debugLogger;
                this._debugAttach = src._debugAttach;
                this._showHelp = src._showHelp;
                this._syncDays = src._syncDays;
                this._verbose = src._verbose;
                this._userDataInitializerFile = src._userDataInitializerFile;
                this._outputOptions = src._outputOptions;
                this._syncResultOutputDir = src._syncResultOutputDir;
                this._appointmentLoadMethod = src._appointmentLoadMethod;
                this._someoption = src._someoption;
                this._userData = src._userData;
            }
        }

        /// <summary>
        /// Builds an unparsed instance with only the config file name set; the other fields keep
        /// their initial values.
        /// </summary>
        public static XpSyncOptions Create(string configFilename)
        {
            return new XpSyncOptions() { ConfigFilename = configFilename };
        }

        protected static XpSyncOptions Clone(XpSyncOptions src)
        {
            return new XpSyncOptions(src);
        }

        /// <summary>
        /// Reading returns a new copy of this instance; assigning copies the given instance's
        /// fields into this one.
        /// </summary>
        public XpSyncOptions Options
        {
            get => Clone(this);
            set => SetOptions(value);
        }

        public string ConfigFilename
        {
            get => _configFilename;
            set => _configFilename = value;
        }

        public bool DebugTestMode => _debugTestMode;
        public bool DebugLogger => _debugLogger;
        public bool DebugAttach => _debugAttach;
        public bool HelpRequested => _showHelp;
        public bool Verbose => _verbose;
        public int SyncDays => _syncDays;
        public XpSyncOutputOptions OutputOptions => _outputOptions;
        public String OutputDirectory => _syncResultOutputDir;
        public AppointmentLoadMethod LoadMethod => _appointmentLoadMethod;

        protected static void ShowHelp(OptionSet p, TextWriter a_logger)
        {
            // Prints nothing without a writer or an option set, which is the case when help was
            // never requested.
            if (a_logger == null) return;
            if (p == null) return;

            a_logger.WriteLine("Usage: add options to exec test...");
            a_logger.WriteLine();
            a_logger.WriteLine("Options:");
            p.WriteOptionDescriptions(a_logger);
        }

        public void ShowHelp(TextWriter a_logger)
        {
            ShowHelp(this._userData as OptionSet, a_logger);
        }

        // -------------------------------------------------------
        // common processing.
        // -------------------------------------------------------

        protected bool ParseArgs(string[] args, TextWriter a_logger)
        {
            // Each entry maps a switch pattern to a setter. Flags without = set their field when
            // present (v is non-null), and when two switches set the same field, such as table and
            // filter, the last one on the command line wins.
            var p = new OptionSet()
            {
                {
                    "h|?|help", "show this message and exit", v => { _showHelp = (v != null); }
                },
                {
                    "sd|SyncDays=", "sync days.", (int v) =>
                    {
                        // Example: --sd=200000 stores 0, as do --sd=0 and --sd=-3, and Program
                        // then stops without syncing; a value that is not an integer makes Parse
                        // throw OptionException.
                        _syncDays = v;
                        if (_syncDays < 1) _syncDays = 0;
                        if (_syncDays > 100000) _syncDays = 0;
                    }
                },
                {
                    "t|table", "sync method mapi table", v => { _appointmentLoadMethod = AppointmentLoadMethod.Table; }
                },
                {
                    "f|filter", "sync method filter", v => { _appointmentLoadMethod = AppointmentLoadMethod.Filter; }
                },
                {
                    "CF|ConfigFilename=", "name of config file (default=atlas.xml).", v =>
                    {
                        // A blank value keeps the current file name, which is atlas.xml unless it
                        // was set otherwise.
                        if (string.IsNullOrWhiteSpace(v) == false)
                            _configFilename = v;
                    }
                },
                {
                    "debug", "enable debug test mode.", v => { _debugTestMode = (v != null); }
                },
                {
                    "dt|debug_test", "enable debug test mode.", v => { _debugTestMode = (v != null); }
                },
                {
                    "dl|debug_logger", "enable debug logger.", v => { _debugLogger = (v != null); }
                },
                {
                    "da|debug_attach", "enable debugger attach by console read.", v => { _debugAttach = (v != null); }
                },
                {
                    "attach", "enable debugger attach by console read.", v => { _debugAttach = (v != null); }
                },
                {
                    "vb|verbose", "create output verbose.\n", v => { _verbose = (v != null); }
                },
                {
                    "of|outfile", "create OUPUT file.\n",
                    v =>
                    {
                        _someoption = v;
                        _outputOptions = XpSyncOutputOptions.WriteFile;
                    }
                },
                {
                    "od|outdir=", "{OUPUT} directory.\n",
                    v =>
                    {
                        _someoption = v;
                        _outputOptions = XpSyncOutputOptions.WriteFile;
                        _syncResultOutputDir = v;
                    }
                },
                {
                    "ob|outboth", "Send appointments and create OUPUT file.\n",
                    v =>
                    {
                        _someoption = v;
                        _outputOptions = XpSyncOutputOptions.Both;
                    }
                },
            };

            try
            {
                // Arguments that match no switch are returned by Parse and ignored here.
                p.Parse(args);
            }
            catch (OptionException e)
            {
                // Parse errors are reported to the writer, if any, and give a false result; other
                // exceptions propagate to the caller.
                if (a_logger != null)
                    a_logger.Write("Note: ");
                if (a_logger != null)
                    a_logger.WriteLine(e.Message);
                if (a_logger != null)
                    a_logger.WriteLine("Try `-h or -help' for more information.");
                return false;
            }

            if (_showHelp)
            {
                // The option set is kept so ShowHelp(TextWriter) can print it again later to
                // another writer.
                _userData = p;
                ShowHelp(p, a_logger);
                return true;
            }
            return true;
        }


        /// <summary>
        /// Used by Program: a null or empty argument array yields null, so the defaults apply; on
        /// failure, the collected message is logged as a warning.
        /// </summary>
        public static XpSyncOptions Match(string[] args, IATLog a_logger = null)
        {
            if (args == null) return null;
            if (args.Length < 1) return null;
            IATLog log = ATLogVerifier.Verify(a_logger);

            // Messages from the inner Match are captured here and logged only when it returns
            // null.
            StringWriter sw = new StringWriter();
            var opts = XpSyncOptions.Match(args, sw);

            if(opts == null)
            {
                log.WARNING(sw.ToString());
            }
            return opts;
        }

        public static XpSyncOptions Match(string[] args, TextWriter a_logger)
        {
            // old style - just for keep it.
            TextWriter logger = a_logger;

            try
            {
                XpSyncOptions  _targetOptions = new XpSyncOptions();
                // ParseArgs writes its own messages, including help text, to this local writer,
                // which is then dropped; only the failure summary below reaches the caller's
                // logger.
                StringWriter sw = new StringWriter();
                if (_targetOptions.ParseArgs((string[])args, sw) == false)
                {
                    var aCnt = (args != null) ? args.Length : 0;
                    if (logger != null)  logger.WriteLine($"XpSyncOptions.ParseArgs failed. Args passed({aCnt}).");
                    return null;
                }
                return _targetOptions;
            }
            catch (Exception e)
            {
                // Exceptions other than OptionException are caught here, written to the logger and
                // turned into a null result.
                if (logger != null)
                    logger.WriteLine(e);
            }

            return null;
        }
        #endregion

    }
}
