/*
 * Starts sapshcut.exe with command-line options built from a pipe-separated action string. Execute
 * parses the string into the nested ActionString and makes sure the XML config file exists. Values
 * from the config then override the parsed ones, and the result is turned into the argument line
 * used to start the process. Parse failures are logged and thrown as ArgumentException, while
 * failures after parsing are logged and swallowed. The most recently built argument line is kept
 * in Arguments.
 */
namespace CALBEREL.Dashboard.Actions.Sap
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.DashboardLibrary;

    /// <summary> Class represents an IDashboardActionExecutor to opens sapshcut.exe (SAP GUI). </summary>
    public class ActionExecutorShowSapGui : IDashboardActionExecutor
    {
        /// <summary>
        /// Config file name shared by the IsMissing, Create and Load calls in Execute, so all three
        /// work on the same file.
        /// </summary>
        private const string ConfigFileName = "ActionExecutorShowSapGui.xml";

        /// <summary>
        /// Holds the argument line from the latest Execute that got past config loading and
        /// argument building. It keeps its previous value when parsing fails or an exception is
        /// thrown before the assignment.
        /// </summary>
        internal string Arguments { get; private set; }

        /// <summary> Initializes a new instance of the <see cref="ActionExecutorShowSapGui"/> class.</summary>
        public ActionExecutorShowSapGui()
        {
            this.Arguments = string.Empty;
        }

        /// <inheritdoc/>
        public string ApplicationID => "SAP";

        /// <inheritdoc/>
        public string ActionID => "ShowSAPGUI";

        /// <inheritdoc/>
        public void Execute(string actionString)
        {
            // Passes an empty data string, so both overloads follow the same path.
            this.Execute(actionString, string.Empty);
        }

        /// <inheritdoc/>
        public void Execute(string actionString, string data)
        {
            // Parsing fails only for a null or empty action string.
            ATOperationResult<ActionString> result = ActionString.Parse(actionString);

            if (result.Failed)
            {
                string message = result.GetConcatenatedMessages();

                Log.Common.ERROR(message);
                // This throw sits outside the try block, so unlike later errors it reaches the
                // caller.
                throw new ArgumentException(message);
            }

            Log.Common.INFO("ActionString: {0}", new object[] { actionString });

            try
            {
                // On first use the config file is created from ActionString.Attributes. That list
                // holds six of the eight attribute names and leaves out REUSE and MAXGUI.
                if (ActionExecutorConfig.IsMissing(ConfigFileName))
                {
                    ActionExecutorConfig.Create(ActionString.Attributes, ConfigFileName);
                }

                var config = ActionExecutorConfig.Load(ConfigFileName);

                // For each attribute the config supplies, the config value replaces the parsed
                // one, so an action string cannot override a configured SYSTEM, USER and so on.
                result.Data.AssignValuesFromConfig(config);

                string arguments = result.Data.GetCommandLineArgForSapShCut();

                this.Arguments = arguments;

                this.InvokeSapChCutExe(arguments);
            }
            catch (Exception exception)
            {
                // Any failure in config handling, argument building or process start is logged and
                // swallowed, so callers get no signal that the program did not start.
                Log.Common.ERROR(exception);
            }
        }

        private void InvokeSapChCutExe(string arguments)
        {
            Log.Common.INFO("Invoke {0} with argument: {1}", new List<object> { "sapshcut.exe", arguments });
            Process.Start("sapshcut.exe", arguments);
        }

        /// <inheritdoc/>
        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            // Only the overloads without a result are supported, and this one always throws
            // NotImplementedException.
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }

        /// <summary>
        /// Holds one optional value per attribute, where null means the attribute is absent.
        /// Instances come only from Parse, because the constructor is private.
        /// </summary>
        private class ActionString
        {
            private const string AttributeSystem = "SYSTEM";
            private const string AttributeGui = "GUI";
            private const string AttributeLanguage = "LANGUAGE";
            private const string AttributeClient = "CLIENT";
            private const string AttributeUser = "USER";
            private const string AttributeCommand = "COMMAND";
            private const string AttributeReuse = "REUSE";
            private const string AttributeMaxgui = "MAXGUI";

            private const string PrefixSystem = AttributeSystem + "=";
            private const string PrefixGui = AttributeGui + "=";
            private const string PrefixLanguage = AttributeLanguage + "=";
            private const string PrefixClient = AttributeClient + "=";
            private const string PrefixUser = AttributeUser + "=";
            private const string PrefixCommand = AttributeCommand + "=";
            private const string PrefixReuse = AttributeReuse + "=";
            private const string PrefixMaxgui = AttributeMaxgui + "=";

            /// <summary>
            /// Attribute names written into a newly created config file, although the parser also
            /// reads REUSE and MAXGUI.
            /// </summary>
            private static readonly List<string> _attributes = new List<string>
            {
                AttributeSystem, AttributeGui, AttributeLanguage, AttributeClient, AttributeUser, AttributeCommand
            };

            private string _system;
            private string _gui;
            private string _language;
            private string _client;
            private string _user;
            private string _command;
            private string _reuse;
            private string _maxgui;

            private ActionString()
            {
            }

            public static List<string> Attributes
            {
                get { return _attributes; }
            }

            public static ATOperationResult<ActionString> Parse(string actionString)
            {
                if (string.IsNullOrEmpty(actionString))
                {
                    return ATOperationResult<ActionString>.CreateFailed(
                        "Argument 'actionString' is null or empty");
                }

                // For example, "SYSTEM=PRD|CLIENT=100|USER=X" splits into three segments and
                // yields system PRD, client 100 and user X, with the other five fields left null.
                // Prefix matching is case-sensitive, so "system=PRD" is ignored.
                string[] splitted = actionString.Split('|');
                string system = null;

                // The existence check guards GetValue, whose First call would throw when no
                // segment has the prefix.
                if (ExistsAttribute(splitted, PrefixSystem))
                {
                    system = GetValue(splitted, PrefixSystem);
                }

                string gui = null;

                if (ExistsAttribute(splitted, PrefixGui))
                {
                    gui = GetValue(splitted, PrefixGui);
                }

                string language = null;

                if (ExistsAttribute(splitted, PrefixLanguage))
                {
                    language = GetValue(splitted, PrefixLanguage);
                }

                string command = null;

                if (ExistsAttribute(splitted, PrefixCommand))
                {
                    command = GetValue(splitted, PrefixCommand);
                }

                string client = null;

                if (ExistsAttribute(splitted, PrefixClient))
                {
                    client = GetValue(splitted, PrefixClient);
                }

                string user = null;

                if (ExistsAttribute(splitted, PrefixUser))
                {
                    user = GetValue(splitted, PrefixUser);
                }

                string reuse = null;

                if (ExistsAttribute(splitted, PrefixReuse))
                {
                    reuse = GetValue(splitted, PrefixReuse);
                }

                string maxgui = null;

                if (ExistsAttribute(splitted, PrefixMaxgui))
                {
                    maxgui = GetValue(splitted, PrefixMaxgui);
                }

                return ATOperationResult<ActionString>.CreateSucceeded(
                    new ActionString
                    {
                        _client = client,
                        _command = command,
                        _gui = gui,
                        _language = language,
                        _system = system,
                        _user = user,
                        _reuse = reuse,
                        _maxgui = maxgui
                    });
            }

            private static bool ExistsAttribute(string[] splitted, string prefix)
            {
                // A segment matches only when it starts with the prefix including its equals sign,
                // so "GUI=" does not match a segment such as "GUIX=1".
                return splitted.Any(s => s.StartsWith(prefix));
            }

            private static string GetValue(string[] splitted, string prefix)
            {
                // When several segments carry the same prefix, only the first one counts.
                return splitted.First(s => s.StartsWith(prefix)).Replace(prefix, string.Empty);
            }

            /// <summary>
            /// Only attributes present in the config overwrite fields, and the rest keep their
            /// parsed values. REUSE is never read here, so it can come only from the action string.
            /// </summary>
            public void AssignValuesFromConfig(ActionExecutorConfig config)
            {
                string value;

                if (config.TryGetValue(AttributeSystem, out value))
                {
                    _system = value;
                }

                if (config.TryGetValue(AttributeGui, out value))
                {
                    _gui = value;
                }

                if (config.TryGetValue(AttributeLanguage, out value))
                {
                    _language = value;
                }

                if (config.TryGetValue(AttributeClient, out value))
                {
                    _client = value;
                }

                if (config.TryGetValue(AttributeUser, out value))
                {
                    _user = value;
                }

                if (config.TryGetValue(AttributeCommand, out value))
                {
                    _command = value;
                }

                if (config.TryGetValue(AttributeMaxgui, out value))
                {
                    _maxgui = value;
                }
            }

            /// <summary>
            /// Each present value adds one option followed by a space, in a fixed order. A value
            /// that is present but empty still adds its option, so "SYSTEM=" gives -system="".
            /// </summary>
            public string GetCommandLineArgForSapShCut()
            {
                var sb = new StringBuilder();

                if (Exists(_system))
                {
                    sb.AppendFormat("-system=\"{0}\" ", Sanitize(_system));
                }

                if (Exists(_gui))
                {
                    sb.AppendFormat("-gui=\"{0}\" ", Sanitize(_gui));
                }

                if (Exists(_language))
                {
                    // Language and reuse are written without quotes, so SanitizeUnquoted strips
                    // whitespace as well as quotes to keep each of them a single argument.
                    sb.AppendFormat("-language={0} ", SanitizeUnquoted(_language));
                }

                if (Exists(_client))
                {
                    sb.AppendFormat("-client=\"{0}\" ", Sanitize(_client));
                }

                if (Exists(_user))
                {
                    sb.AppendFormat("-user=\"{0}\" ", Sanitize(_user));
                }

                if (Exists(_command))
                {
                    sb.AppendFormat("-command=\"{0}\" ", Sanitize(_command));
                }

                if (Exists(_reuse))
                {
                    sb.AppendFormat("-reuse={0} ", SanitizeUnquoted(_reuse));
                }

                // MAXGUI acts as a flag: only the exact value 1 adds -maxgui, and any other value,
                // such as "true", adds nothing.
                if (Exists(_maxgui) && _maxgui == "1")
                {
                    sb.Append("-maxgui ");
                }

                return sb.ToString();
            }

            private static bool Exists(string parameter)
            {
                return parameter != null;
            }

            private static string Sanitize(string value)
            {
                // Removing quotes keeps a value from closing its surrounding quotes and adding
                // further arguments. Spaces are kept because the value stays quoted. Trailing
                // backslashes are doubled so they do not escape the closing quote.
                string sanitized = value.Replace("\"", string.Empty);
                // Counts the backslashes at the end. For a value ending in two backslashes,
                // trailing is 2, so two more are appended and four come before the closing quote.
                int trailing = sanitized.Length - sanitized.TrimEnd('\\').Length;
                return sanitized + new string('\\', trailing);
            }

            private static string SanitizeUnquoted(string value)
            {
                // For example, a value of "E N" written with its quotes becomes EN.
                return new string(value.Where(c => c != '"' && !char.IsWhiteSpace(c)).ToArray());
            }
        }
    }
}
