using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.DashboardLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CALBEREL.Dashboard.Actions.Batch
{
    /// <summary>
    /// Executor for BATCH/RUN actions; an instance holds the collected output state of the timed
    /// Execute, so its fields are written both by that call and by the process's output handler
    /// threads.
    /// </summary>
    public class ActionExecutorRunBatch : IDashboardActionExecutor
    {
        /// <summary>
        /// Lock shared by the timed Execute and both output handlers, which run on other threads
        /// while the process is running.
        /// </summary>
        private readonly object _sync;
        private string _receivedOutputData;
        private string _receivedErrorData;
        /// <summary>
        /// Once true, the handlers stop appending lines, so the texts read for the result no longer
        /// change.
        /// </summary>
        private bool _isFinished;
        /// <summary>
        /// Set by any non-blank standard error line; it makes the timed Execute report Error even
        /// when the exit code is 0.
        /// </summary>
        private bool _isError;

        public ActionExecutorRunBatch()
        {
            _sync = new object();
            _receivedErrorData = string.Empty;
            _receivedOutputData = string.Empty;
            _isFinished = false;
            _isError = false;
        }

        public string ApplicationID => "BATCH";
        public string ActionID => "RUN";

        public void Execute(string actionString)
        {
            // Empty data means ExistsContext is false, so no JSON environment variables are added.
            Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
#pragma warning disable
            // Parse and missing-file failures are thrown outside the try block below, so they
            // reach the caller as ArgumentException; anything failing later is only logged.
            ATOperationResult<ActionString> parseResult = ActionString.Parse(actionString);

            if (parseResult.Failed)
            {
                ThrowParseFailedException(parseResult);
            }

            Log.Common.INFO("ActionString: {0}", actionString);
            if (!File.Exists(parseResult.Data.BatchFileNameAndPath))
            {
                ThrowMissingBatchFileNameException(parseResult.Data.BatchFileNameAndPath);
            }

            try
            {
                Log.Common.INFO("Execute batchfile '{0}' with parsed Arguments: '{1}'", parseResult.Data.BatchFileNameAndPath, parseResult.Data.Arguments);

                // No redirection here, because nothing reads the output on this path.
                ProcessStartInfo startInfo = CreateProcessStartInfo(parseResult);

                StringBuilder msg = new StringBuilder("EnviromentVariables added to process:");
                bool existsContext = ExistsContext(data);
                if (existsContext)
                {
                    // Data variables are added before XP.Action.Params, and both are only logged
                    // when at least one was added.
                    AddEnviromentVariablesFromData(startInfo, data, msg);
                }
                if (parseResult.Data.ExistsArguments)
                {
                    AddEnviromentVariableFromArguments(startInfo, parseResult.Data.Arguments, msg);
                }
                if (existsContext || parseResult.Data.ExistsArguments)
                {
                    Log.Common.INFO(msg);
                }

                Process process = new Process()
                {
                    StartInfo = startInfo,
                };
                // Does not wait for the process; the method returns as soon as Start has been
                // called.
                process.Start();

                Log.Common.INFO("Executing batchfile '{0}' finished", parseResult.Data.BatchFileNameAndPath);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        private void ThrowParseFailedException(ATOperationResult<ActionString> parseResult)
        {
            // Logs the parse messages before throwing so the reason also appears in the log.
            string msgs = parseResult.GetConcatenatedMessages();
            Log.Common.ERROR(msgs);
            throw new ArgumentException(msgs);
        }

        private void ThrowMissingBatchFileNameException(string batchFileName)
        {
            string msg = string.Format("Batchfile not found: '{0}'", batchFileName);
            Log.Common.ERROR(msg);
            throw new ArgumentException(msg);
        }

        private static ProcessStartInfo CreateProcessStartInfo(ATOperationResult<ActionString> parseResult,
                                                               bool isRedirectOutputs = false)
        {
            // UseShellExecute must be false for EnvironmentVariables and stream redirection to
            // take effect on the started process.
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                UseShellExecute = false,
                FileName = parseResult.Data.BatchFileNameAndPath,
                Arguments = EscapeBatchArguments(parseResult.Data.Arguments),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            // The extension test ignores case and trailing spaces, so "Run.PS1 " also counts as a
            // PowerShell script.
            if (startInfo.FileName.ToLower().Trim().EndsWith(".ps1"))
            {
                startInfo.FileName = "PowerShell.exe";
                // The working directory is the script folder so that the relative .\<name> path in
                // the arguments resolves; the escaped params are replaced here and reach a
                // PowerShell script only through the XP.Action.Params variable.
                startInfo.WorkingDirectory = parseResult.Data.BatchFilePath;
                var arguments = $"-NoProfile -ExecutionPolicy Bypass -File .\\{ parseResult.Data.BatchFileName } >$null";
                startInfo.Arguments = arguments;
                Log.Common.INFO("Start ps script: " + startInfo.FileName + " " + startInfo.Arguments);
            }
            if (isRedirectOutputs)
            {
                // Used only by the timed Execute, which reads both streams line by line through
                // the DataReceived events; both are decoded as UTF-8.
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.StandardOutputEncoding = Encoding.UTF8;
                startInfo.StandardErrorEncoding = Encoding.UTF8;
            }

            return startInfo;
        }

        /// <summary>
        /// Prefixes every cmd metacharacter in the list with a caret, e.g. a&amp;b 50% becomes
        /// a^&amp;b 50^%. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeBatchArguments(string arguments)
        {
            if (string.IsNullOrEmpty(arguments)) { return arguments; }

            // Twice the length covers the worst case where every character gets a caret.
            StringBuilder escaped = new StringBuilder(arguments.Length * 2);
            foreach (char c in arguments)
            {
                if ("^&|<>()%!\"".IndexOf(c) >= 0)
                {
                    escaped.Append('^');
                }
                escaped.Append(c);
            }
            return escaped.ToString();
        }

        private bool ExistsContext(string data)
        {
            return !string.IsNullOrEmpty(data);
        }

        /// <summary>
        /// Each leaf found by ParseData becomes one environment variable and one line of the log
        /// message.
        /// </summary>
        private void AddEnviromentVariablesFromData(ProcessStartInfo startInfo, string data, 
                                                    StringBuilder msg)
        {
            msg.AppendLine();
            ParseData(data, (key, value) =>
                            {
                                // EnvironmentVariables.Add throws on a key that is already
                                // present; that exception is raised inside ParseData's try, so it
                                // is logged there and the remaining entries are skipped.
                                startInfo.EnvironmentVariables.Add(key, value);
                                msg.AppendFormat("'{0}' - '{1}'", key, value);
                                msg.AppendLine();
                            });
        }

        /// <summary>
        /// Flattens a JSON object into name/value pairs. Input that is not a JSON object yields
        /// nothing; invalid JSON is logged with the data and yields only the pairs reported before
        /// the failure.
        /// </summary>
        internal void ParseData(string data, Action<string, string> addNameAndValue)
        {
            try
            {
                JObject jObject = JsonConvert.DeserializeObject(data) as JObject;
                if (jObject == null) { return; }

                int arrayItemCounter = 0;
                foreach (var item in jObject)
                {
                    // All top-level members share one counter. Arrays reset it, so nested elements
                    // under one property are numbered consecutively. A plain value is passed as its
                    // property, as a value alone yields nothing to enumerate.
                    ParseData(item.Value is JValue ? new[] { item.Value.Parent } : (IEnumerable)item.Value, addNameAndValue, ref arrayItemCounter);
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR("Exception: {0}" + Environment.NewLine + "JsonData: {1}",
                                 ex, data);
            }
        }

        /// <summary>
        /// Walks tokens recursively. Tracing {"a":"x","b":{"c":1},"d":[5,6]}: "a" gives a=x, the
        /// nested object gives b.c=1, and array values use the array path plus the counter, giving
        /// d0=5 and d1=6.
        /// </summary>
        private void ParseData(IEnumerable jContainer, Action<string, string> addNameAndValue, ref int arrayItemCounter)
        {
            foreach (object token in jContainer)
            {
                JProperty jProperty = token as JProperty;
                if (jProperty != null)
                {
                    // Enumerating the property yields its object value, which the IEnumerable
                    // branch below then walks property by property.
                    if (jProperty.Value is JObject)
                    {
                        ParseData(jProperty, addNameAndValue, ref arrayItemCounter);
                    }
                    else if (jProperty.Value is JArray)
                    {
                        // Each array reached through a property starts numbering at 0.
                        arrayItemCounter = 0;
                        ParseData(jProperty.Value, addNameAndValue, ref arrayItemCounter);
                    }
                    else
                    {
                        // A scalar property is named by its full path, e.g. b.c.
                        string newPath = PreparePathForEnviromentVarialbe(jProperty.Path);
                        addNameAndValue(newPath, jProperty.Value.ToString());
                    }
                    continue;
                }

                if (token is JValue)
                {
                    JValue value = token as JValue;
                    // Array elements have no name of their own, so the name is the array's path
                    // with the running counter appended.
                    string newPath = PreparePathForEnviromentVarialbe(value.Parent.Path+arrayItemCounter);
                    addNameAndValue(newPath, value.Value.ToString());
                    arrayItemCounter = arrayItemCounter + 1;
                    continue;
                }

                // Covers objects and arrays found inside arrays, e.g. [{"x":1}] under "d" yields
                // d0.x, since its path d[0].x loses its brackets.
                if (token is IEnumerable)
                {
                    IEnumerable enumerable = token as IEnumerable;
                    ParseData(enumerable, addNameAndValue, ref arrayItemCounter);
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes the quotes and brackets that Json.NET path syntax adds, e.g. d[0].x becomes d0.x
        /// and ['my key'] becomes my key.
        /// </summary>
        private string PreparePathForEnviromentVarialbe(string path)
        {
            return path.Replace("'", "").Replace("[", "").Replace("]", "");
        }

        private void AddEnviromentVariableFromArguments(ProcessStartInfo startInfo,
                                                        string arguments,
                                                        StringBuilder msg)
        {
            // The params text is passed unescaped under a fixed name; if the JSON data already
            // produced this name, Add throws and the outer catch handles it.
            startInfo.EnvironmentVariables.Add("XP.Action.Params", arguments);
            msg.AppendFormat("'{0}' - '{1}'", "XP.Action.Params", arguments);
        }

        /// <summary>
        /// Shows minutes, seconds and milliseconds, hours not included; 65.25 seconds gives Minutes
        /// 1, Seconds 5, Milliseconds 250, so "01:05:250".
        /// </summary>
        public string GetElapsedTime(Stopwatch watch)
        {
            TimeSpan ts = watch.Elapsed;
            return String.Format("{0:00}:{1:00}:{2:00}", ts.Minutes, ts.Seconds, ts.Milliseconds);
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
#pragma warning disable
            ATOperationResult<ActionString> parseResult = ActionString.Parse(actionString);

            if (parseResult.Failed)
            {
                ThrowParseFailedException(parseResult);
            }

            Log.Common.INFO("START - Execute with return value invoked. ActionString: {0} - TimeoutInMilliseconds: {1}",
                            actionString, timeoutInMilliseconds);
            if (!File.Exists(parseResult.Data.BatchFileNameAndPath))
            {
                ThrowMissingBatchFileNameException(parseResult.Data.BatchFileNameAndPath);
            }

            // Declared outside the try so the finally block can detach and dispose it whatever
            // path is taken.
            Process process = null;

            try
            {
                Log.Common.INFO("Execute batchfile '{0}' with parsed Arguments: '{1}'", parseResult.Data.BatchFileNameAndPath, parseResult.Data.Arguments);

                ProcessStartInfo startInfo = CreateProcessStartInfo(parseResult, true);

                StringBuilder msg = new StringBuilder("EnviromentVariables added to process:");
                bool existsContext = ExistsContext(data);
                if (existsContext)
                {
                    AddEnviromentVariablesFromData(startInfo, data, msg);
                }
                if (parseResult.Data.ExistsArguments)
                {
                    AddEnviromentVariableFromArguments(startInfo, parseResult.Data.Arguments, msg);
                }
                if (existsContext || parseResult.Data.ExistsArguments)
                {
                    Log.Common.INFO(msg);
                }

                process = new Process()
                {
                    StartInfo = startInfo,
                };
                // Handlers are attached before Start so no early line is missed.
                AttachToOutputs(process);

                Stopwatch watch = new Stopwatch();
                watch.Start();

                process.Start();

                // Asynchronous reading may only begin after Start; it keeps full pipe buffers from
                // blocking the child while this thread waits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                bool isExited = process.WaitForExit(timeoutInMilliseconds);
                // After an exit within the timeout, the parameterless wait lets the output handlers
                // receive the last lines before they are cut off below.
                if (isExited) { process.WaitForExit(); }
                // From here on the handlers discard lines, so the strings read below stay as they
                // are.
                lock (_sync)
                {
                    _isFinished = true;
                }

                // Detaching here and again in finally is harmless, as removing a handler that is
                // not attached changes nothing.
                DetachFromOutputs(process);

                watch.Stop();

                // A process still running after the timeout reports 0 here, so it falls through to
                // the TimeOut result instead of the exit-code error.
                int exitCode = GetExitCode(process);
                LogExecutionFinished(parseResult.Data.BatchFileNameAndPath, isExited, exitCode, watch);

                // Checked in order: any standard error text gives Error; else exit code 3 gives
                // Error with " ExitCode: 3" appended; else an exit within the timeout gives Ok
                // with the output; else TimeOut with the output collected so far.
                if (_isError) { return new DashboardActionExecutorResult(DashboardActionExecutorResult.StateKind.Error, _receivedErrorData); }
                if (exitCode != 0) { return new DashboardActionExecutorResult(DashboardActionExecutorResult.StateKind.Error, _receivedErrorData + " ExitCode: " + exitCode.ToString()); }
                if (isExited) { return new DashboardActionExecutorResult(DashboardActionExecutorResult.StateKind.Ok, _receivedOutputData); }
                return new DashboardActionExecutorResult(DashboardActionExecutorResult.StateKind.TimeOut, _receivedOutputData);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
                // Exceptions after validation become an Error result carrying the message instead
                // of being rethrown.
                return new DashboardActionExecutorResult(DashboardActionExecutorResult.StateKind.Error, ex.Message);
            }
            finally
            {
                if (process != null)
                {
                    DetachFromOutputs(process);
                    process.Dispose();
                }
            }
        }

        private void AttachToOutputs(Process process)
        {
            process.ErrorDataReceived += process_ErrorDataReceived;
            process.OutputDataReceived += process_OutputDataReceived;
        }
        private void DetachFromOutputs(Process process)
        {
            process.ErrorDataReceived -= process_ErrorDataReceived;
            process.OutputDataReceived -= process_OutputDataReceived;
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (_sync)
            {
                if (_isFinished) { return; }

                // Each line is stored followed by a newline; the lock keeps concurrent appends
                // from the handler thread intact.
                _receivedOutputData += e.Data;
                _receivedOutputData += Environment.NewLine;
            }
            Log.Common.INFO("ReceivedOutputData: {0}", e.Data);
        }

        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Blank error lines neither set the error flag nor add text.
            if (String.IsNullOrWhiteSpace(e.Data))
            {
                Log.Common.INFO("ReceivedErrorData - empty data ignored");
                return;
            }

            lock (_sync)
            {
                // Set before the finished check, so a non-blank error line still marks the run as
                // failed after collection has stopped, though its text is not kept.
                _isError = true;

                if (_isFinished) { return; }

                _receivedErrorData += e.Data;
                _receivedErrorData += Environment.NewLine;
            }
            Log.Common.ERROR("ReceivedErrorData: {0}", e.Data);
        }

        private int GetExitCode(Process process)
        {
            // ExitCode cannot be read from a process that has not exited, so 0 stands in for that
            // case.
            if(!process.HasExited) { return 0; }

            return process.ExitCode;
        }

        /// <summary>
        /// Writes one multi-line summary; blank collected texts are logged as empty.
        /// </summary>
        private void LogExecutionFinished(string batchFileName, bool isProcessExited, int exitCode, Stopwatch stopwatch)
        {
            StringBuilder msg = new StringBuilder();

            msg.AppendFormat("FINISHED executing BatchFile: {0}", batchFileName);
            msg.AppendLine();
            msg.AppendFormat("-> Process exited as expected: {0}", isProcessExited);
            msg.AppendLine();
            msg.AppendFormat("-> Process.ExitCode: {0}", exitCode);
            msg.AppendLine();
            msg.AppendFormat("-> Required time: {0}", GetElapsedTime(stopwatch));
            msg.AppendLine();
            msg.AppendFormat("-> ErrorOccured: {0}", _isError);
            msg.AppendLine();
            msg.AppendFormat("-> ReceivedErrorData: {0}", String.IsNullOrWhiteSpace(_receivedErrorData) ? String.Empty : _receivedErrorData);
            msg.AppendLine();
            msg.AppendFormat("-> ReceivedData: {0}", String.IsNullOrWhiteSpace(_receivedOutputData) ? String.Empty : _receivedOutputData);

            Log.Common.INFO(msg.ToString);
        }
    }

    class ActionString
    {
        private const string PrefixArgumentName = "name=";
        public string BatchFileNameAndPath { get; private set; }
        public string BatchFileName { get; private set; }
        public string BatchFilePath { get; private set; }
        public string Arguments { get; private set; }

        public bool ExistsArguments { get { return !string.IsNullOrEmpty(Arguments); } }

        public static ATOperationResult<ActionString> Parse(string actionString)
        {
            try
            {
                if (string.IsNullOrEmpty(actionString))
                {
                    return ATOperationResult<ActionString>.CreateFailed("ActionString is null or empty");
                }

                // E.g. "Name=Sync.ps1|Params=-q|x" splits into three parts; only the first two are
                // read, giving file Sync.ps1 and arguments -q, and the original letter case is
                // kept.
                string[] splitted = actionString.Split('|');
                if (IsParameterNameMissing(splitted[0]))
                {
                    return ATOperationResult<ActionString>.CreateFailed(
                        string.Format("ActionString does not contains Parameter 'Name'. Passed ActionString: '{0}'",
                                      actionString));
                }
                // Rejecting either slash keeps the name a plain file name inside the fixed folder.
                if (ContainsPath(splitted[0]))
                {
                    return ATOperationResult<ActionString>.CreateFailed(
                        string.Format("The parameter 'Name=' contains a path. Passed ActionString: '{0}'",
                                      actionString));
                }
                string batchFileName = ParseBatchFileName(splitted);
                if (IsBatchFileNameMissing(batchFileName))
                {
                    return ATOperationResult<ActionString>.CreateFailed(
                        string.Format("BatchFileName not found. Passed ActionString: '{0}'", actionString));
                }

                string fullPath = AddExpectedPath(batchFileName);
                string parsedArguments = ParseArguments(splitted);
                ActionString parsingResult = new ActionString()
                {
                    BatchFilePath = BatchFileExecutionPath(),
                    BatchFileName = batchFileName,
                    BatchFileNameAndPath = fullPath,
                    Arguments = parsedArguments
                };

                return ATOperationResult<ActionString>.CreateSucceeded(parsingResult);
            }
            catch (Exception ex)
            {
                return ATOperationResult<ActionString>.CreateFailed(ex.ToString());
            }
        }

        private static bool IsParameterNameMissing(string argument)
        {
            // The prefix test ignores case, so "Name=" and "NAME=" are both accepted.
            return !argument.ToLower().StartsWith(PrefixArgumentName);
        }

        private static bool ContainsPath(string argument)
        {
            return argument.Contains("\\") || argument.Contains("/");
        }

        private static string ParseBatchFileName(string[] splitted)
        {
            // Takes everything after the five prefix characters; "name=" alone gives an empty
            // name, which Parse then rejects.
            return splitted[0].Substring(PrefixArgumentName.Length);
        }

        private static string BatchFileExecutionPath()
        {
            // All scripts are resolved under the common x86 program files folder. For example,
            // "name=x.bat" maps to <CommonProgramFilesX86>\CALBEREL\AppLink\x.bat.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "CALBEREL", "AppLink");
        }

        private static string AddExpectedPath(string batchFileName)
        {
            return Path.Combine(BatchFileExecutionPath(), batchFileName);
        }

        private static bool IsBatchFileNameMissing(string batchFileName)
        {
            return string.IsNullOrEmpty(batchFileName);
        }

        private static string ParseArguments(string[] splitted)
        {
            // Params are optional; a missing second part or one without the params= prefix gives
            // an empty string, so ExistsArguments is false.
            if (splitted.Length == 1)
            {
                return string.Empty;
            }

            if (!splitted[1].ToLower().StartsWith("params="))
            {
                return string.Empty;
            }

            // A params value containing "|" is cut at that pipe by the earlier Split.
            return splitted[1].Substring("params=".Length);
        }
    }
}
