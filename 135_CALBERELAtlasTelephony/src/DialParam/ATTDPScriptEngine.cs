/*
 * Compiles and runs user C# scripts that build regular-expression match and replace strings for a
 * dial parameter, and reports progress and diagnostics to an optional execution context.
 * RunScriptAsync wraps a bare script body in a static Script.Run method and compiles it with
 * CS-Script, unless the script's cache file already exists. It then calls Script.Run with a
 * ScriptService of helpers, the owning DialParam, an InputData view of that parameter's group and
 * a fresh OutputData. The script fills OutputData through its Add and Log methods; afterwards the
 * trace lines and the match and replace counts are written to the context, which counts tasks
 * across runs and keeps the text log and errors.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.TPL;
using CSScriptLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CALBEREL.Atlas.Telephony.DialParam
{
	public static class ATTDPScriptEngine
	{
		/// <summary>
		/// Picks the line, column and error or warning text out of a compiler message such as
		/// "x.cs(12,5): error CS1002: ; expected". Multiline lets it match any line of a multi-line
		/// message, but only the first match is used.
		/// </summary>
		private static readonly Regex RegexCSError = new Regex(@"^.*\((?<Line>\d+),(?<Column>\d+)\): (?<Message>(?:error|warning).*)$", RegexOptions.Multiline | RegexOptions.Compiled);

		static ATTDPScriptEngine()
		{
			// Lets compiled scripts reference the assemblies the host already references, which
			// the wrapper's fully qualified ATTDPScriptEngine types depend on.
			CSScript.ShareHostRefAssemblies = true;
		}

		/// <summary>
		/// Returns null when cancellation was requested before starting, for a blank script, on
		/// cancellation during the run, and in compile-only mode. Compile and run failures are
		/// logged to a_context and rethrown with the script's Context added to the exception's
		/// Data.
		/// </summary>
		public static async Task<OutputData> RunScriptAsync(ATTDPRegExpScript a_script, CancellationToken a_cancel, ExecutionContext a_context = null, bool a_compileOnly = false)
		{
			if(a_script == null) {
				throw new ArgumentNullException(nameof(a_script));
			}

			var script = a_script.GetScript();
			if(script == null) {
				throw new ArgumentOutOfRangeException(nameof(a_script), "Invalid script");
			}

			OutputData output = null;

			int idxTask = 0;
			// Stays Canceled unless the task body reaches a success point, so a blank script is
			// counted by the context as a canceled task.
			var status = ExecutionContext.ExecutionStatus.Canceled;
			if(a_cancel.IsCancellationRequested) {
				return null;
			}

			try {
				if(a_context != null) {
					// The returned index prefixes the first line of every output call made for
					// this run.
					idxTask = a_context.AddTaskPending();
					a_context.AddOutput(idxTask, $"{a_script.Context}: running...");
				}

				if(String.IsNullOrWhiteSpace(script)) {
					if(a_context != null) {
						a_context.AddOutput(idxTask, $"{a_script.Context}: empty script", ExecutionContext.OutputFormatFlags.Warning | ExecutionContext.OutputFormatFlags.NewLine);
					}
					return null;
				}

				// Built before the task starts, from the dial parameter at the root of the
				// script's tree; its Own entry is passed to the script separately as well.
				var input = new InputData(a_script.Root.GetRoot<ATTDPDialParam>());
				await Task.Run(() =>
					{
						// An existing cached assembly file is reused as is; otherwise the source
						// is compiled and cache takes the path of the new assembly.
						var cache = a_script.ScriptCache as string;
						var scriptIn = script;
						int nAddLineCount = 0;

						if(!File.Exists(cache)) {
							if(script.IndexOf("public static class Script") == -1) {
								nAddLineCount = 9;
								script = "using System;   \r\nusing System.Collections.Generic;\r\nusing System.Linq;\r\nusing System.Text;\r\nusing System.Text.RegularExpressions;\r\npublic static class Script \r\n{\r\n    public static void Run(CALBEREL.Atlas.Telephony.DialParam.ATTDPScriptEngine.ScriptService Service, CALBEREL.Atlas.Telephony.DialParam.ATTDPScriptEngine.DialParam Own, CALBEREL.Atlas.Telephony.DialParam.ATTDPScriptEngine.InputData Data, CALBEREL.Atlas.Telephony.DialParam.ATTDPScriptEngine.OutputData Output)\r\n    {\r\n" + script + "        \r\n    }\r\n}";
							}

							try {
								cache = CSScript.CompileCode(script);
							}
							catch(Exception ex) {
								if(a_context != null) {
									var list = new List<Tuple<string, ExecutionContext.OutputFormatFlags>>();
									Match m = RegexCSError.Match(ex.Message);
									if(m != null && m.Success) {
										if(!Int32.TryParse(m.Groups["Line"].Value, out int nLine) || nLine <= nAddLineCount) {
											nLine = nAddLineCount + 1;
										}

										nLine -= nAddLineCount;
										if(!Int32.TryParse(m.Groups["Column"].Value, out int nPos) || nPos <= 0) {
											nPos = 0;
										}

										list.Add(Tuple.Create($"{a_script.Context}({nLine},{nPos}): {m.Groups["Message"].Value.Trim()}", ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.NewLine));
										// Shows the offending source line indented by two spaces,
										// then a caret under the column: column 5 puts the caret
										// after 5-1+2 = 6 spaces.
										if(nPos > 0 && nLine > 0) {
											var lines = Regex.Split(scriptIn, @"\r\n|\r|\n");
											if(lines != null && lines.Length >= nLine) {
												list.Add(Tuple.Create("  " + lines[nLine - 1], ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.Smaller | ExecutionContext.OutputFormatFlags.NewLine));
												list.Add(Tuple.Create(new String(' ', nPos - 1 + 2) + "^", ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.Smaller | ExecutionContext.OutputFormatFlags.NewLine));
											}
										}
									}
									else {
										list.Add(Tuple.Create($"{a_script.Context}: compilation error: {ex.Message}", ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.NewLine));
									}

									// Only the header line was added, so the whole original script
									// is shown in place of a single source line.
									if(list.Count == 1) {
										list.Add(Tuple.Create(scriptIn, ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.Smaller | ExecutionContext.OutputFormatFlags.NewLine));
									}

									a_context.AddError(idxTask, ex);
									a_context.AddOutput(idxTask, list.ToArray());
								}
								// Rethrown so the await below sees the failure and the outer catch
								// tags it with the script context.
								throw;
							}
						}

						if(!a_compileOnly) {
							// Created only when the script is run, so compile-only mode leaves
							// output null and no success summary is written.
							output = new OutputData();
							try {
								// Loads the compiled assembly and calls the static Script.Run by
								// name, with arguments in the wrapper's parameter order.
								using(var asm = new AsmHelper(cache, null, true)) {
									asm.Invoke("Script.Run", new ScriptService(), input.Own, input, output);
								}
								status = ExecutionContext.ExecutionStatus.Succeeded;
							}
							catch(Exception ex) {
								output = null;
								if(a_context != null) {
									a_context.AddError(idxTask, ex);
									a_context.AddOutput(idxTask, $"{a_script.Context}: execution error: {ex.Message}", ExecutionContext.OutputFormatFlags.Error | ExecutionContext.OutputFormatFlags.NewLine);
								}
								throw;
							}
						}
						else {
							status = ExecutionContext.ExecutionStatus.Succeeded;
						}
					}, a_cancel).ContinueWithThreadPool(false);
			}
			catch(TaskCanceledException) {
				output = null;
				status = ExecutionContext.ExecutionStatus.Failed;
				if(a_context != null) {
					a_context.AddOutput(idxTask, $"{a_script.Context}: canceled", ExecutionContext.OutputFormatFlags.Warning | ExecutionContext.OutputFormatFlags.NewLine);
				}
			}
			catch(Exception ex) {
				output = null;
				status = ExecutionContext.ExecutionStatus.Failed;
				ex.Data.Add("Script", a_script.Context);
				throw;
			}
			finally {
				// Runs even while an exception propagates, so every task that AddTaskPending
				// counted is also counted as finished.
				if(a_context != null) {
					if(output != null) {
						// IsValueCreated is true only if the script called the matching OutputData
						// method, so lists the script never touched are not created here.
						if(output.TraceData.IsValueCreated) {
							output.TraceData.Value.ForEach((x) => a_context.AddOutput(idxTask, x));
						}

						// The summary reports both counts when the script added matches and
						// replacements, only the match count when it added only matches, and
						// otherwise a warning for empty output.
						if(output.Match.IsValueCreated && output.Replace.IsValueCreated) {
							a_context.AddOutput(idxTask, $"{a_script.Context}: success, match-count={output.Match.Value.Count}, replace-count={output.Replace.Value.Count}", ExecutionContext.OutputFormatFlags.Success | ExecutionContext.OutputFormatFlags.NewLine);
						}
						else if(output.Match.IsValueCreated) {
							a_context.AddOutput(idxTask, $"{a_script.Context}: success, match-count={output.Match.Value.Count}", ExecutionContext.OutputFormatFlags.Success | ExecutionContext.OutputFormatFlags.NewLine);
						}
						else {
							a_context.AddOutput(idxTask, $"{a_script.Context}: success, empty output", ExecutionContext.OutputFormatFlags.Warning | ExecutionContext.OutputFormatFlags.NewLine);
						}
					}

					a_context.AddTaskFinished(status);
				}
			}

			return output;
		}

		public class InputData : MarshalByRefObject
		{
			/// <summary>
			/// Shared, read-only result for lookups with no names and for a parameter that has no
			/// default group.
			/// </summary>
			private static readonly ReadOnlyCollection<DialParam> m_emptyList = new ReadOnlyCollection<DialParam>(new List<DialParam>());

			public InputData(ATTDPDialParam a_dialParam)
			{
				if(a_dialParam == null) {
					throw new ArgumentNullException(nameof(a_dialParam));
				}

				this.Own = new DialParam(this, a_dialParam);

				var group = this.Own.DP.DefaultGroup;
				if(group != null) {
					// Compares by reference, so only the same ATTDPDialParam instance is excluded;
					// every other group member gets its own wrapper bound to this InputData.
					GroupExcludeOwn = new ReadOnlyCollection<DialParam>((from x in @group.DialParams where x != a_dialParam select new DialParam(this, x)).ToList());
				}
				else {
					GroupExcludeOwn = m_emptyList;
				}

				var list = GroupExcludeOwn.ToList();
				// Own is always at index 0 of Group, followed by the rest of the group in group
				// order.
				list.Insert(0, this.Own);
				this.Group = new ReadOnlyCollection<DialParam>(list);
			}

			public DialParam Own { get; private set; }

			public ReadOnlyCollection<DialParam> Group { get; set; }

			public ReadOnlyCollection<DialParam> GroupExcludeOwn { get; private set; }

			/// <summary>
			/// Resolves each non-blank name, first within Group and then among all dial parameters
			/// of the root. Repeated names yield repeated entries, and any unknown name throws.
			/// </summary>
			public ReadOnlyCollection<DialParam> ByName(params string[] a_names)
			{
				if(a_names == null || a_names.Length == 0) {
					return m_emptyList;
				}

				var param = new List<DialParam>();
				foreach(var name in a_names) {
					if(!String.IsNullOrWhiteSpace(name)) {
						var dialParam = Group.FirstOrDefault((x) => String.Equals(x.Name, name));
						if(dialParam == null) {
							// A parameter outside the group is wrapped afresh on each lookup, so
							// two lookups return different wrapper instances.
							var adp = this.Own.DP.Root.DialParams.FirstOrDefault((x) => String.Equals(x.Name, name));
							if(adp != null) {
								dialParam = new DialParam(this, adp);
							}
						}

						if(dialParam == null) {
							throw new ApplicationException(String.Format("DialParameter with name '{0}' not found", name));
						}

						param.Add(dialParam);
					}
				}

				return new ReadOnlyCollection<DialParam>(param);
			}
		}

		[Serializable]
		public class ScriptService
		{
			public string JoinGroup(params object[] a_data)
			{
				return ATTCltRoot.RegExpJoinGroup(a_data);
			}

			public string JoinGroupNBR(params object[] a_data)
			{
				return ATTCltRoot.RegExpJoinGroupWithoutBackRef(a_data);
			}

			/// <summary>
			/// An empty non-capturing group, which matches the empty string.
			/// </summary>
			public string EmptyGroup { get { return "(?:)"; } }

			public string ToRegExp(string a_str)
			{
				return ATTCltRoot.ToRegExpString(a_str);
			}

			/// <summary>
			/// Builds consecutive replacement references, e.g. (3, 2) gives "$2$3$4"; a count of
			/// zero or less gives an empty string.
			/// </summary>
			public string ReplaceGroups(int a_count, int a_firstNumber = 1)
			{
				StringBuilder sb = new StringBuilder();
				for(int i = a_firstNumber; i < a_firstNumber + a_count; i++) {
					sb.AppendFormat("${0}", i);
				}

				return sb.ToString();
			}

			/// <summary>
			/// In .NET replacement syntax the default $0 stands for the whole match.
			/// </summary>
			public string ReplaceGroup(int a_number = 0)
			{
				return $"${a_number}";
			}
		}

		/// <summary>
		/// The lists are Lazy so that RunScriptAsync can tell from IsValueCreated whether the
		/// script wrote to each of them.
		/// </summary>
		public class OutputData : MarshalByRefObject
		{
			internal readonly Lazy<List<string>> Match = new Lazy<List<string>>();
			internal readonly Lazy<List<string>> Replace = new Lazy<List<string>>();
			internal readonly Lazy<List<string>> TraceData = new Lazy<List<string>>();

			public void AddMatch(string a_match)
			{
				this.Match.Value.Add(a_match);
			}

			public void AddReplace(string a_replace)
			{
				this.Replace.Value.Add(a_replace);
			}

			/// <summary>
			/// Adding both values in one call keeps matching indexes in the Match and Replace lists
			/// when only this method is used.
			/// </summary>
			public void AddMatchReplace(string a_match, string a_replace)
			{
				this.Match.Value.Add(a_match);
				this.Replace.Value.Add(a_replace);
			}

			/// <summary>
			/// An empty format is ignored. Without arguments the format is stored verbatim, so
			/// braces in it need no escaping; a formatting failure stores the exception text in
			/// place of the message.
			/// </summary>
			public void Log(string a_format, params object[] a_params)
			{
				try {
					if(String.IsNullOrEmpty(a_format)) {
						return;
					}

					if(a_params == null || a_params.Length == 0) {
						this.TraceData.Value.Add(a_format);
					}
					else {
						this.TraceData.Value.Add(String.Format(a_format, a_params));
					}
				}
				catch(Exception ex) {
					this.TraceData.Value.Add(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Read-only view of a dial parameter for scripts, tied to the InputData that created it so
		/// routes can be computed relative to its Own parameter.
		/// </summary>
		public class DialParam : MarshalByRefObject
		{
			internal readonly ATTDPDialParam DP;
			internal readonly InputData Root;

			internal DialParam(InputData a_root, ATTDPDialParam a_dialParam)
			{
				if(a_root == null) {
					throw new ArgumentNullException(nameof(a_root));
				}

				if(a_dialParam == null) {
					throw new ArgumentNullException(nameof(a_dialParam));
				}

				this.Root = a_root;
				this.DP = a_dialParam;
			}

			public string Name
			{
				get
				{
					return this.DP.Name;
				}
			}

			public string CountryCode
			{
				get
				{
					return this.DP.CountryCode;
				}
			}

			public string AreaCode
			{
				get
				{
					return this.DP.AreaCode;
				}
			}

			public string HomeNumber
			{
				get
				{
					return this.DP.HomeNumber;
				}
			}

			public string NodeID
			{
				get
				{
					return this.DP.NodeID;
				}
			}

			public string DialRoute
			{
				get
				{
					return this.DP.DialRoute(false);
				}
			}

			public string ExternalDialRoute
			{
				get
				{
					// Compared by reference against the Own wrapper; the owner has no external
					// route to itself.
					if(this.Root.Own == this) {
						return String.Empty;
					}

					return this.Root.Own.DP.ExternalDialRoute(this.DP);
				}
			}

			public string InternalMatch
			{
				get
				{
					return this.DP.InternalRegExpMatch;
				}
			}

			public string InternalMatchGroup
			{
				get
				{
					// Wraps the internal match expression with the same group helper that
					// ScriptService.JoinGroup uses.
					return ATTCltRoot.RegExpJoinGroup(this.InternalMatch);
				}
			}

			public string InternalMatchGroupNBR
			{
				get
				{
					return ATTCltRoot.RegExpJoinGroupWithoutBackRef(this.InternalMatch);
				}
			}

			/// <summary>
			/// Loaded from configuration on first use and then kept for the life of this wrapper.
			/// </summary>
			private List<ATTStringListItem> m_tieLineCodes;
			public List<string> TieLineCodes(params char[] a_modifiers)
			{
				if(m_tieLineCodes == null) {
					m_tieLineCodes = this.DP.GetVarConfigStringList("TieLineCodes");
				}

				// The modifiers select items from the cached list; duplicate regular-expression
				// values are removed and first-seen order is kept.
				return (from x in ATTStringListItem.SelectItems(m_tieLineCodes, a_modifiers) select x.RegExpValue).Distinct().ToList();
			}

			private List<ATTStringListItem> m_nodeIDs;
			public List<string> NodeIDs(params char[] a_modifiers)
			{
				if(m_nodeIDs == null) {
					m_nodeIDs = this.DP.GetVarConfigStringList("NodeIDs", '!');
				}

				return (from x in ATTStringListItem.SelectItems(m_nodeIDs, a_modifiers) select x.RegExpValue).Distinct().ToList();
			}

			private List<ATTStringListItem> m_mulapPrefix;
			public List<string> MulapPrefix(params char[] a_modifiers)
			{
				if(m_mulapPrefix == null) {
					m_mulapPrefix = this.DP.GetVarConfigStringList("MulapPrefix", '!', 'x', 'X');
				}

				return (from x in ATTStringListItem.SelectItems(m_mulapPrefix, a_modifiers) select x.RegExpValue).Distinct().ToList();
			}
		}

		/// <summary>
		/// Collects results from any number of script runs: task counters updated with Interlocked,
		/// a locked text log mirrored to an optional output reporter, a thread-safe error list, and
		/// percentage progress.
		/// </summary>
		public class ExecutionContext
		{
			private int m_pendingTasks;
			private int m_finishedTasks;
			private int m_succeededTasks;
			private int m_failedTasks;
			private int m_canceledTasks;
			private readonly IProgress<int> m_progress;
			private readonly IProgress<Tuple<string, OutputFormatFlags>> m_progressOutput;
			private readonly StringBuilder m_output = new StringBuilder();
			private readonly ATThreadSafeList<Tuple<int, Exception>> m_errors = new ATThreadSafeList<Tuple<int, Exception>>();
			private readonly ATThreadSafeList<ExecutionStatus> m_status = new ATThreadSafeList<ExecutionStatus>();

			public ExecutionContext(IProgress<int> a_progress = null, IProgress<Tuple<string, OutputFormatFlags>> a_output = null)
			{
				m_progress = a_progress;
				m_progressOutput = a_output;
			}

			public int Pending { get { return m_pendingTasks; } }
			public int Finished { get { return m_finishedTasks; } }
			public int Succeeded { get { return m_succeededTasks; } }
			public int Failed { get { return m_failedTasks; } }
			public int Canceled { get { return m_canceledTasks; } }

			public string Output { get { return m_output.ToString(); } }
			public List<Tuple<int, Exception>> Errors { get { return new List<Tuple<int, Exception>>(m_errors); } }

			internal int AddTaskPending()
			{
				int result = Interlocked.Increment(ref m_pendingTasks);
				this.Report();
				return result;
			}

			internal void AddTaskFinished(ExecutionStatus a_status)
			{
				Interlocked.Increment(ref m_finishedTasks);
				switch(a_status) {
				case ExecutionStatus.Succeeded:
					Interlocked.Increment(ref m_succeededTasks);
					break;
				case ExecutionStatus.Failed:
					Interlocked.Increment(ref m_failedTasks);
					break;
				case ExecutionStatus.Canceled:
					Interlocked.Increment(ref m_canceledTasks);
					break;
				}
				this.Report();
			}

			private void Report()
			{
				if(m_progress == null) {
					return;
				}

				// Pending is incremented one task at a time, so the +1 keeps the percentage below
				// 100 while tasks are still starting. For example, 3 pending and 2 finished give
				// 200 / 4 = 50. Finished is clamped to at most ptasks, so the result never exceeds
				// 100.
				int ptasks = this.Pending + 1, ftasks = this.Finished;
				if(ftasks > ptasks) {
					ptasks = ftasks;
				}

				m_progress.Report((100 * ftasks) / ptasks);
			}

			internal void AddOutput(int a_idx, string a_text, OutputFormatFlags a_format = OutputFormatFlags.NewLine)
			{
				// Prefixes the text with the task index, e.g. "2> name: running...".
				AddOutput($"{a_idx}> {a_text}", a_format);
			}

			internal void AddOutput(string a_text, OutputFormatFlags a_format = OutputFormatFlags.NewLine)
			{
				if(a_text == null) {
					a_text = String.Empty;
				}

				// Appending and reporting happen under one lock, so the reporter receives lines in
				// the same order as the stored log.
				lock(m_output) {
					if((a_format & OutputFormatFlags.NewLine) != 0) {
						m_output.AppendLine(a_text);
					}
					else {
						m_output.Append(a_text);
					}

					if(m_progressOutput != null) {
						m_progressOutput.Report(Tuple.Create(a_text, a_format));
					}
				}
			}

			internal void AddOutput(params Tuple<string, OutputFormatFlags>[] a_output)
			{
				if(a_output == null) {
					return;
				}

				// The lock is re-entered by each inner AddOutput on the same thread; holding it
				// keeps the batch from being interleaved with other threads.
				lock(m_output) {
					a_output.ForEach((x) => AddOutput(x.Item1, x.Item2));
				}
			}

			internal void AddOutput(int a_idx, params Tuple<string, OutputFormatFlags>[] a_output)
			{
				if(a_output == null) {
					return;
				}

				lock(m_output) {
					for(int i = 0; i < a_output.Length; i++) {
						Tuple<string, OutputFormatFlags> x = a_output[i];
						// Only the first entry carries the task index; the following source and
						// caret lines are written unprefixed.
						if(i == 0) {
							AddOutput(a_idx, x.Item1, x.Item2);
						}
						else {
							AddOutput(x.Item1, x.Item2);
						}
					}
				}
			}

			internal void AddError(int a_idx, Exception a_error)
			{
				m_errors.Add(Tuple.Create(a_idx, a_error));
			}

			internal static void StartExcution(ExecutionContext a_context, object a_source)
			{
				// The first source to start claims the context, and later calls are ignored.
				if(a_context == null || a_context.ExecutionSource != null) {
					return;
				}

				a_context.ExecutionSource = a_source;
			}

			internal static void FinishExcution(ExecutionContext a_context, object a_source)
			{
				// Only the source that claimed the context writes the closing summary, which is
				// styled as an error if any task failed.
				if(a_context == null || a_context.ExecutionSource != a_source) {
					return;
				}

				var format = OutputFormatFlags.NewLine;
				if(a_context.Failed == 0) {
					format |= OutputFormatFlags.Success;
				}
				else {
					format |= OutputFormatFlags.Error;
				}

				a_context.AddOutput($"======== {a_context.Succeeded} succeeded, {a_context.Failed} failed, {a_context.Canceled} canceled ========", format);
			}

			internal object ExecutionSource { get; private set; }

			[Flags]
			public enum OutputFormatFlags
			{
				Default = 0,
				Success = 1,
				Warning = 2,
				Error = 4,

				Bold = 16,
				Italic = 32,
				Larger = 256,
				Smaller = 512,

				/// <summary>
				/// Set together with other flags to end the text with a line break; without it, the
				/// text is appended to the current line.
				/// </summary>
				NewLine = 4096,
			}

			internal enum ExecutionStatus
			{
				Succeeded,
				Failed,
				Canceled,
			}
		}
	}
}
