/*
 * Tracks whether Lync, Communicator, classic Teams or new Teams is running for the current user,
 * and publishes the result through the Running flags and the change-notifying IsLyncRunning
 * property. For each requested client, the constructor watches that client's subkey under HKCU
 * Software\IM Providers. Teams clients also collect process IDs from WMI process start and stop
 * traces, or from a 15-second polling timer if those watchers fail to start. Each trigger (a
 * registry change, a registry monitor error, a new process ID or a tracked process exiting) calls
 * GetLyncRunning and passes its result to SetLyncRunning. Dispose stops all watchers and reports
 * the client as not running.
 */
namespace CALBEREL.XPhone.ViewModel.Classes {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using Microsoft.Win32;
    using Microsoft.Win32.SafeHandles;
    using Timer = System.Timers.Timer;

    public sealed class LyncMonitor : ATPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Each value is a distinct bit, so one value can name several clients; for example, Lync |
        /// Teams is 5.
        /// </summary>
        [Flags]
        public enum LyncType {

            None = 0,

            Lync = 1,
            Communicator = 2,
            Teams = 4,
            TeamsNew = 8,

            All = Lync | Communicator | Teams | TeamsNew
        }

        /// <summary>
        /// a_types limits which clients are watched. A client whose setup throws is logged and left
        /// out of m_monitor, so it never counts as running.
        /// </summary>
        public LyncMonitor( LyncType a_types = LyncType.All )
		{
			RegistryKey? regProviders = null;
			try {
				var list = new List<Monitor>();
				regProviders = Registry.CurrentUser.OpenSubKey( @"Software\IM Providers", false );
				// Each tuple holds the flag, the subkey name under IM Providers, and the name
				// compared with Process.ProcessName (no ".exe").
				var types = new[]
				{
					(LyncType.Lync, "lync", "lync"),
					(LyncType.Communicator, "communicator", "communicator"),
					(LyncType.Teams, "teams", "teams"),
					(LyncType.TeamsNew, "msteams", "ms-teams"),
				};

				foreach ((LyncType t, string key, string pName) in types) {
					if ((t & a_types) == LyncType.None)
						continue;
					var regProvider = regProviders?.OpenSubKey( key, false );
					try {
						// Teams keys are created when they are absent, so a registry watcher can
						// be attached before Teams registers itself. Other clients without a key
						// are skipped.
						if ((t == LyncType.Teams || t == LyncType.TeamsNew) && regProvider == null) {
							Registry.CurrentUser.CreateSubKey( @"Software\IM Providers\" + key )?.Close();
							regProvider = regProviders?.OpenSubKey( key, false );
						}
						if (regProvider == null) {
							continue;
						}

						// The Value filter makes the watcher fire on value changes, such as the
						// UpAndRunning and ProcessId values that GetLyncRunning reads.
						var regMon = new ATRegistryMonitor( regProvider ) { NotifyFilter = ATRegistryMonitor.RegChangeNotifyFilter.Value };
						regMon.RegChanged += ( s, a ) => {
							MasterViewModel.Instance.Logger.TRACE( nameof(regMon.RegChanged) );
							this.SetLyncRunning( this.GetLyncRunning() );
						};
						regMon.Error += ( s, a ) => {
							MasterViewModel.Instance.Logger.ERROR( () => $"LyncMonitor failed: {a.GetException()}" );
							this.SetLyncRunning( this.GetLyncRunning() );
						};
						regMon.Start();
						var m = new Monitor( t, key, regMon, pName );
						m.ProcessIdAdded += ( s, a ) => {
							MasterViewModel.Instance.Logger.TRACE( nameof( m.ProcessIdAdded ) );
							this.SetLyncRunning( this.GetLyncRunning() );
						};
						list.Add( m );
					} catch (Exception e) {
						MasterViewModel.Instance.Logger.ERROR(e);
					} finally {
						regProvider?.Close();
					}
				}
				this.m_monitor = list.ToArray();
				// Only this subset receives WMI process IDs or polling updates. The Lync and
				// Communicator monitors get candidates solely from the registry ProcessId value.
				this.m_monitorTeams = this.m_monitor.Where(monitor => monitor.Type == LyncType.Teams || monitor.Type == LyncType.TeamsNew).ToArray();
				if (this.m_monitorTeams.Length > 0) {
					try {
						MasterViewModel.Instance.Logger.TRACE("Starting TeamsMonitor via ManagementEventWatcher");
#pragma warning disable CA1416, CA1416

						// Both traces are started before the initial scan, so a Teams process
						// launched during the scan still arrives as a start event.
						this.m_processStopWatch = new ManagementEventWatcher( new WqlEventQuery( "SELECT * FROM Win32_ProcessStopTrace" ) );
						this.m_processStopWatch.Scope.Options.EnablePrivileges = true;
						this.m_processStopWatch.EventArrived += this.processStopWatch_EventArrived;
						this.m_processStopWatch.Start();
						this.m_processStartWatch = new ManagementEventWatcher( new WqlEventQuery( "SELECT * FROM Win32_ProcessStartTrace" ) );
						this.m_processStartWatch.Scope.Options.EnablePrivileges = true;
						this.m_processStartWatch.EventArrived += this.processStartWatch_EventArrived;
						this.m_processStartWatch.Start();
						// Seeds every Teams monitor with the IDs of verified Teams processes that
						// are already running.
						this.m_monitorTeams.ForEach(monitor => monitor.SyncProcessIds(FindRunningTeamsProcessIds(monitor.Type)));
#pragma warning restore CA1416, CA1416
					} catch (Exception e) {
						MasterViewModel.Instance.Logger.ERROR(e);
						// Any watcher already created is discarded before falling back to polling.
						this.m_processStopWatch.SafeDispose();
						this.m_processStartWatch.SafeDispose();
						// Polling is set up only when a Teams installation is detected. Otherwise
						// Teams process IDs are not tracked at all.
						if (IsTeamsInstalled()) {
							MasterViewModel.Instance.Logger.TRACE("Starting TeamsMonitor via Polling");
							// The ManagementEventWatcher can fail with "Invalid class" while Windows is starting: Use polling as fallback instead

							this.m_processPollTimer = new Timer();
							this.m_processPollTimer.AutoReset = true;
							this.m_processPollTimer.Interval = 15 * 1000;
							this.m_processPollTimer.Elapsed += this.processPollTimer_Elapsed;
							this.m_processPollTimer.Start();
						}
					}
				}
			} catch (Exception e) {
				MasterViewModel.Instance.Logger.ERROR(e);
			} finally {
				regProviders?.Close();
			}
			// The types array lists each flag once, so the sum equals a bitwise OR. For example,
			// Lync (1) plus Teams (4) gives 5.
			this.Monitored = (LyncType)this.m_monitor.Sum(x => (int)x.Type);
			this.SetLyncRunning( this.GetLyncRunning() );
			MasterViewModel.Instance.Logger.TRACE( "LyncMonitor created, monitored={0}, running={1}", this.Monitored, this.Running );
		}

		~LyncMonitor()
		{
			this.Dispose( false );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		private void Dispose( bool a_disposing )
		{
			// The flag stops a second run when both Dispose and the finalizer reach this method.
			if (this.m_disposed) return;
			this.m_disposed = true;
			this.m_processStartWatch.SafeDispose();
			this.m_processStopWatch.SafeDispose();
			this.m_processPollTimer.SafeDispose();
			this.m_monitor.SafeDisposeAll( a_disposing );
			// Reports not running, so listeners see a final false.
			this.SetLyncRunning( false );
		}

        /// <summary>
        /// These are executable names as WMI reports them. They are used for exact matching on
        /// start events, as a path suffix in IsMicrosoftTeams, and in the LIKE query of
        /// FindRunningTeamsProcessIds.
        /// </summary>
        private static readonly (string exeName, LyncType type)[] s_wmiTeamsNames = {
            ("Teams.exe",    LyncType.Teams),
            ("ms-teams.exe", LyncType.TeamsNew),
        };

        private void processStartWatch_EventArrived(object sender, EventArrivedEventArgs e)
		{
            try {
                string? name = e.NewEvent.Properties["ProcessName"].Value as string;
                // When nothing matches, FirstOrDefault yields the default tuple with a null
                // exeName, which the next check rejects.
                var wmiTeamsName = s_wmiTeamsNames.FirstOrDefault(x => x.exeName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                if (wmiTeamsName.exeName != null) {
					var monitor = this.m_monitorTeams.FirstOrDefault(m => m.Type == wmiTeamsName.type);
					if (monitor != null) {
						// WMI boxes ProcessID as uint. It must be unboxed as uint before
						// converting, because unboxing straight to int throws
						// InvalidCastException.
						var processId = (int)(uint)e.NewEvent.Properties["ProcessID"].Value;
						// The executable's version info is checked, so an unrelated program with
						// the same file name is not counted.
						if (IsMicrosoftTeams(GetProcessPath(processId))) {
							monitor.AddProcessId( processId );
						}
					}
				}
            } catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
		}

		private void processStopWatch_EventArrived(object sender, EventArrivedEventArgs e)
		{
			try {
				var processId = (int)(uint)e.NewEvent.Properties["ProcessID"].Value;
				// Stop events are not filtered by name. The ID is removed from every Teams
				// monitor, which does nothing where it is absent.
				this.m_monitorTeams.ForEach( monitor => monitor.RemoveProcessId( processId ) );
			} catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
			}
		}

		private void processPollTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try {
				foreach (var monitor in m_monitorTeams) {
					// An empty set yields 0, which IsValidProcess rejects, so an empty set also
					// triggers a full rescan. Otherwise a rescan happens only when the first
					// tracked ID no longer opens.
					if (!IsValidProcess(monitor.ProcessIds.FirstOrDefault())) {
						monitor.SyncProcessIds(FindRunningTeamsProcessIds(monitor.Type));
					}
				}
            } catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
		}
        
		/// <summary>
		/// A process counts as valid when a query handle can be opened for it. The handle is
		/// released immediately by the using declaration, and ID 0 is rejected without calling the
		/// OS.
		/// </summary>
		private static bool IsValidProcess(int a_processId)
		{
			if (a_processId == 0)
				return false;
			try {
				using var hProc = OpenProcess(0x400 /*PROCESS_QUERY_INFORMATION*/, false, a_processId);
				if (!hProc.IsInvalid)
					return true;
			} catch { }
			return false;
		}

		/// <summary>
		/// Returns null when WMI finds no process with this ID (for example, it already exited) or
		/// when the query throws.
		/// </summary>
		private static string? GetProcessPath( int a_processId )
		{
			try {
				var query = string.Format("SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE ProcessId = {0}", a_processId);
				using var moSearcher = new ManagementObjectSearcher(query);
				using var moCollection = moSearcher.Get();
				var mo = moCollection.Cast<ManagementObject>().FirstOrDefault();
				if (mo != null)
					return (string?)mo["ExecutablePath"];
            } catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
			return null;
		}

		/// <summary>
		/// Checks the file-name suffix first, then a per-path cache, then the version resource.
		/// Missing files and non-matching files are cached as false too.
		/// </summary>
		private static bool IsMicrosoftTeams(string? a_path)
		{
			try {
				// Quick check for name
				if (string.IsNullOrEmpty(a_path) || !s_wmiTeamsNames.Any(it => a_path.EndsWith(it.exeName, StringComparison.InvariantCultureIgnoreCase)))
					return false;
				bool res;
				// Check for cache
				lock (s_verifiedTeams) {
					if (s_verifiedTeams.TryGetValue(a_path, out res))
						return res;
				}
				// Check for MS in file version
				res = false;
				if (File.Exists(a_path)) {
					var fileVersion = FileVersionInfo.GetVersionInfo(a_path);
					if (fileVersion != null) {
						// If ProductName or FileDescription is null, the lifted comparison null >=
						// 0 is false, so that property simply does not match.
						if (fileVersion.ProductName?.IndexOf("Microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0
							|| fileVersion.FileDescription?.IndexOf("Microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0
						) {
							res = true;
						}
					}
				}
				// Store result for later
				lock (s_verifiedTeams) {
					s_verifiedTeams[a_path] = res;
					return res;
				}
            } catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
			return false;
		}

		/// <summary>
		/// Returns an empty array for non-Teams types. If the query fails, the error is logged and
		/// whatever was collected so far is returned.
		/// </summary>
		private static int[] FindRunningTeamsProcessIds(LyncType a_type)
		{
			var ret = new List<int>();
			var wmiTeamsName = s_wmiTeamsNames.FirstOrDefault(x => x.type == a_type);
			if (wmiTeamsName.exeName == null)
				return ret.ToArray();
			try {
				var query = $"SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE Name LIKE '{wmiTeamsName.exeName}'";
				using (var moSearcher = new ManagementObjectSearcher(query)) {
					// Fix for "Management Exception".
					// https://stackoverflow.com/questions/3471654/uncalled-wmi-get-method-causes-managementexception
					moSearcher.Scope.Options.EnablePrivileges = true;
					using (var moCollection = moSearcher.Get()) {
						MasterViewModel.Instance.Logger.TRACE( "Found {0} processes LIKE '{1}'", moCollection.Count, wmiTeamsName.exeName );
						foreach (ManagementObject mo in moCollection.Cast<ManagementObject>()) {
							// Processes whose executable fails verification are traced and
							// skipped, so they never become candidates.
							if (IsMicrosoftTeams((string)mo["ExecutablePath"]))
								ret.Add((int)(uint)mo["ProcessId"]);
							else
								MasterViewModel.Instance.Logger.TRACE(() => $"Verify of Teams for {mo[ "ExecutablePath" ]} failed");
						}
					}
				}
			} catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
			}
			MasterViewModel.Instance.Logger.TRACE(() => $"Found {ret.Count} running Teams");
			return ret.ToArray();
		}

		/// <summary>
		/// Three independent indicators are checked in order, and the first one found returns true.
		/// Each key is released before the variable is reused, and the finally block releases the
		/// last one.
		/// </summary>
		private static bool IsTeamsInstalled()
		{
			RegistryKey? regTeams = null;
			try {
				regTeams = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Teams");
				if (regTeams != null && regTeams.GetValue("LoggedInOnce") is int val1 && val1 == 1)
					return true;
				regTeams.SafeDispose();

				regTeams = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\ms-teams.exe");
				// The App Paths key's default value holds an executable path. It counts only if
				// that file exists.
				if (regTeams != null && regTeams.GetValue("") is string path1 && File.Exists(path1))
					return true;
				regTeams.SafeDispose();

				regTeams = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{A7AB73A3-CB10-4AA5-9D38-6AEFFBDE4C91}");
				if (regTeams != null)
					return true;
			} catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
			} finally {
				regTeams.SafeDispose();
			}
			return false;
		}

		#region Runtime Monitor
		/// <summary>
		/// For each monitor, builds an ordered candidate list and marks the monitor's type as
		/// running at the first live process whose name matches. Stale IDs are pruned along the
		/// way.
		/// </summary>
		private (bool, LyncType) GetLyncRunning()
		{
			if (this.Monitored == LyncType.None)
				return (false, LyncType.None);
			RegistryKey? regLync = null;
			var running = LyncType.None;
			try {
				regLync = Registry.CurrentUser.OpenSubKey(@"Software\IM Providers", false);
				foreach (var monitor in this.m_monitor) {
					using var regProvider = regLync?.OpenSubKey(monitor.RegKey, false);
					try {
						if (regProvider == null) {
							monitor.ProcMon = null;
							continue;
						}

						var processIds = monitor.ProcessIds.ToList();
						// When the provider reports UpAndRunning, its ProcessId moves to the
						// front, or is added if not tracked. The current ProcMon is then moved in
						// front of it. Example: tracked [10, 20], registry 20, ProcMon 10 gives
						// [20, 10], then [10, 20].
						if ((int)regProvider.GetValue("UpAndRunning", 0) > 0) {
							var processId = (int)regProvider.GetValue("ProcessId", 0);
							if (processId != 0) {
								processIds.Remove(processId);
								processIds.Insert(0, processId);
							}
						}
						var proc = monitor.ProcMon;
						if (proc != null && processIds.Contains(proc.Id)) {
							processIds.Remove(proc.Id);
							processIds.Insert(0, proc.Id);
						}
						foreach (var processId in processIds) {
							// IDs that can no longer be opened are dropped from the monitor's set.
							if (!IsValidProcess(processId)) {
								monitor.RemoveProcessId( processId );
								continue;
							}
							try {
								proc = monitor.ProcMon;
								// A new Process object is created whenever the cached one has a
								// different ID or name. EnableRaisingEvents must be set for Exited
								// to fire, and that event re-runs the whole evaluation.
								if (proc?.Id != processId || !CompareProcessName( proc?.ProcessName, monitor.ProcName )) {
									monitor.ProcMon.SafeDispose();
									monitor.ProcMon = null;
									proc = Process.GetProcessById( processId );
									proc.Exited += ( s, a ) => {
										MasterViewModel.Instance.Logger.TRACE( "ProcessExited" );
										this.SetLyncRunning( this.GetLyncRunning() );
									};
									proc.EnableRaisingEvents = true;
								}
								// Finding one live process is enough for this type, so the
								// remaining candidates are not examined.
								if (!proc.HasExited && CompareProcessName( proc.ProcessName, monitor.ProcName )) {
									running |= monitor.Type;
									break;
								}
							} catch (Exception e) {
								// For example, GetProcessById throws when the process has already
								// ended. The ID is dropped, and each failure pauses the loop for
								// 300 ms.
								monitor.RemoveProcessId( processId );
								MasterViewModel.Instance.Logger.ERROR(e);
								Thread.Sleep(300); //to prevent locking up
							}
						}
					} finally {
						// A type that was not found running loses its cached Process, so no stale
						// Exited subscription is kept.
						if ((running & monitor.Type) == 0) {
							monitor.ProcMon.SafeDispose();
							monitor.ProcMon = null;
						}
					}
				}
			} catch (Exception e) {
                MasterViewModel.Instance.Logger.ERROR(e);
			} finally {
				regLync?.Close();
			}
			// The bool is true when any flag is set.
			return ((uint)running != 0, running);
		}

		private static bool CompareProcessName(string? a_processName, string a_compare)
		{
			var b = string.Equals(a_processName, a_compare, StringComparison.InvariantCultureIgnoreCase);
			if (!b) {
				if (a_compare == "teams")
					b = CompareProcessName(a_processName, "ms-teams");
				else if (a_compare == "ms-teams")
					b = CompareProcessName(a_processName, "teams");
			}
			return b;
		}
		#endregion // Runtime Monitor

		#region Properties
		public LyncType Monitored { get; private set; }
		public LyncType Running { get; private set; }
		[ATSupportPropertyChanged( true )] public bool IsLyncRunning => this.AutoGet( false );
		#endregion // Properties

		private void SetLyncRunning( (bool a_running, LyncType a_runningTypes) a_value ) =>
			this.SetLyncRunning( a_value.a_running, a_value.a_runningTypes );

		/// <summary>
		/// A false a_running forces Running to None. A true a_running with null types keeps the
		/// current Running value.
		/// </summary>
		private void SetLyncRunning( bool a_running, LyncType? a_runningTypes = null )
		{
			if (!a_running)
				a_runningTypes = LyncType.None;
			else if (a_runningTypes == null)
				a_runningTypes = this.Running;
			var change = this.Running != a_runningTypes;
			this.Running = a_runningTypes.Value;
			// If IsLyncRunning stays the same but the set of types changes (for example, Lync
			// running and then Teams also starting, so 1 becomes 5), a notification is still
			// raised so listeners re-read Running.
			if (this.AutoSet( a_running, IsLyncRunningProperty ))
				change = true;
			else if (change)
				this.RaisePropertyChanged( IsLyncRunningProperty, a_running, a_running );
			if (change)
				MasterViewModel.Instance.Logger.TRACE( "LyncRunning={0}, {1}", a_running, a_runningTypes );
		}

		public static readonly ATPropertyInfo IsLyncRunningProperty = ATPropertyInfo.Create<LyncMonitor>( c => c.IsLyncRunning, true );

        /// <summary>
        /// Holds one client's registry watcher, its candidate process IDs and the Process currently
        /// observed for it.
        /// </summary>
        private sealed class Monitor : IDisposable {
			public event EventHandler? ProcessIdAdded;

			public Monitor( LyncType  a_type, string  a_regKey, ATRegistryMonitor  a_regMon,
			                string a_procName, Func<bool, Process>?  a_isProcess = null )
			{
				this.Type     = a_type;
                this.RegKey   = a_regKey ?? throw new ArgumentNullException( nameof(a_regKey) );
                this.RegMon   = a_regMon ?? throw new ArgumentNullException( nameof(a_regMon) );
                this.ProcName = a_procName ?? throw new ArgumentNullException( nameof(a_procName) );
			}

			public LyncType Type { get; }
			public string RegKey { get; }
			public string Name { get; }
			public ATRegistryMonitor RegMon { get; }
			public string ProcName { get; }
			public Process? ProcMon { get; set; }

			/// <summary>
			/// Returns a copy taken under the lock, so callers iterate without holding it.
			/// </summary>
			public int[] ProcessIds {
				get {
					lock (this.m_processIds)
						return this.m_processIds.ToArray();
				}
			}

			readonly HashSet<int> m_processIds = new();

			/// <summary>
			/// The event fires only for an ID not already in the set. It is raised outside the
			/// lock, because its handler re-enters through ProcessIds.
			/// </summary>
			public void AddProcessId( int a_id )
			{
				lock (this.m_processIds)
					if (!this.m_processIds.Add( a_id ))
						return;
				ATCSServices.SaveInvoke( this.ProcessIdAdded, this, EventArgs.Empty );
			}

			/// <summary>
			/// Keeps only IDs present in a_ids, then adds each ID, raising ProcessIdAdded for new
			/// ones. Example: set {10, 20} with ids [20, 30] becomes {20}, then {20, 30}, with one
			/// event. A null a_ids empties the set.
			/// </summary>
			public void SyncProcessIds( int[]? a_ids )
			{
				lock (this.m_processIds) {
					if (a_ids == null) {
						this.m_processIds.Clear();
						return;
					}
					this.m_processIds.IntersectWith( a_ids );
				}
				a_ids.ForEach( id => this.AddProcessId( id ) );
			}

			public void RemoveProcessId( int a_id )
			{
				lock (this.m_processIds)
					this.m_processIds.Remove( a_id );
			}

            public void Dispose() => this.Dispose( true );

            public void Dispose( bool a_disposing )
            {
                this.RegMon.SafeDispose( a_disposing );
                this.ProcMon.SafeDispose( a_disposing );
            }
        }

		private bool m_disposed;
		private readonly Monitor[] m_monitor;
		private readonly ManagementEventWatcher m_processStartWatch;
		private readonly ManagementEventWatcher m_processStopWatch;
		private readonly Timer m_processPollTimer;
        /// <summary>
        /// Returns a handle that is invalid when the process cannot be opened.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeProcessHandle OpenProcess(int access, bool inherit, int processId);

        /// <summary>
        /// This cache is shared by all instances and keyed by full executable path. It is guarded
        /// by locking the dictionary itself.
        /// </summary>
        private readonly static Dictionary<string, bool> s_verifiedTeams = new Dictionary<string, bool>();

		private readonly Monitor[] m_monitorTeams;
	}
}
