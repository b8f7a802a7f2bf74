/*
 * Drives a HID telephony handset. Open accepts only a device whose usage page is the telephony
 * page, builds its configuration and capabilities from the device's button caps, and starts an
 * async read loop. Each input report is timestamped and queued, and a worker pairs it with the
 * next report if one arrives within an adaptive timeout; the pair or the single report then goes
 * to the absolute-button and toggle-button handlers, which raise input events. Lamp changes become
 * output reports that are queued, merged after a delay when allowed, and written to the device.
 * Close cancels the loop and drops the device, and work still pending for an old device is
 * discarded.
 */
#nullable disable

#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

using SimpleHID;
using SimpleHID.Report;

#endregion Imports

namespace CALBEREL.Atlas.Telephony.Softphone
{
	#region HIDPhoneInternal

	internal sealed class HIDPhoneInternal : HIDPhone
	{
		#region Constants

		/// <summary>
		/// Usage page numbers from the HID Usage Tables: 0x08 is LED and 0x0B is Telephony. Usage
		/// IDs are unique only within a page, so Hold and HookSwitch can both be 0x20; every
		/// FindButton call passes the page with the usage.
		/// </summary>
		private const ushort UsagePageLed = 0x08;
		private const ushort UsagePageTelephony = 0x0B;

		private const ushort UsageLedMute = 0x09;
		private const ushort UsageLedOffHook = 0x17;
		private const ushort UsageLedRing = 0x18;
		private const ushort UsageLedHold = 0x20;

		private const ushort UsageTelHookSwitch = 0x20;
		private const ushort UsageTelFlash = 0x21;
		private const ushort UsageTelDrop = 0x26;
		private const ushort UsageTelPhoneMute = 0x2F;
		private const ushort UsageTelRinger = 0x9E;

		#endregion Constants
		#region Fields

		/// <summary>
		/// Null while closed. The monitor loop and the output workers compare their captured device
		/// with this field to tell whether the device has been closed or replaced.
		/// </summary>
		private HIDDevice m_device;
		/// <summary>
		/// Built in Open. It holds each absolute input button and, where one exists, its toggle
		/// form. HandleAbsoluteInputReport matches incoming reports against this list.
		/// </summary>
		private IReadOnlyList<ButtonBaseItem> m_absoluteInputButtons;

		private readonly ATTaskQueueEx m_absoluteInputQueue = new ATTaskQueueEx();
		/// <summary>
		/// Holds the latest entry for each absolute button, replaced by IsButton match. A delayed
		/// raise fires only if its button entry is still present when the delay ends.
		/// </summary>
		private readonly ATThreadSafeList<ButtonBaseItem> m_absoluteInputState = new ATThreadSafeList<ButtonBaseItem>();

		/// <summary>
		/// Cancellation source of the running monitor loop. StopDeviceMonitor swaps it to null.
		/// </summary>
		private CancellationTokenSource m_monitorRunning;
		private readonly ATTaskQueueEx m_outputQueue = new ATTaskQueueEx();
		/// <summary>
		/// Pending output reports, each with its lamp state and a flag saying whether it may be
		/// merged with the next entry. Access is guarded by locking this queue.
		/// </summary>
		private readonly Queue<Tuple<List<ButtonBaseItem>, HidButtonLamp, bool>> m_outputQueueData = new Queue<Tuple<List<ButtonBaseItem>, HidButtonLamp, bool>>();
		/// <summary>
		/// Runs the work items that pair input reports and hand them to the handlers.
		/// </summary>
		private readonly ATTaskQueueEx m_monitorQueue = new ATTaskQueueEx();

		#endregion Fields
		#region Constructor

		public HIDPhoneInternal(ATTHIDPhoneFlags a_phoneFlags = ATTHIDPhoneFlags.Empty, Log.IATLog a_log = null, RegistryLog a_regLog = null)
			: base(a_phoneFlags, a_log, a_regLog)
		{
		}

		#endregion Constructor
		#region Properties

		public override string ToString() =>
			$"HIDPhoneInternal({ProductName}): caps={Config.Caps}, flags={Config.Flags}, commands={Config.Commands}, lamps={Config.Lamps}";

		#endregion Properties
		#region Methods

		public override bool Open(string a_devicePath, HIDInfoSet a_info, string a_serverConfig)
		{
			// At least one of the path and the info must be given. If both are given, the paths
			// must be equal.
			if (string.IsNullOrEmpty(a_devicePath) && (a_info == null))
			{
				throw new ArgumentNullException("a_devicePath");
			}
			if (a_info != null)
			{
				if (a_devicePath == null)
				{
					a_devicePath = a_info.DevicePath;
				}
				else if (a_devicePath != a_info.DevicePath)
				{
					throw new ArgumentNullException("a_devicePath");
				}
			}

			// Releases any earlier device and cancels its monitor loop, so calling Open again
			// reuses this instance.
			Close();
			try
			{
				m_device = new HIDDevice(Log);
				if (a_info != null)
					m_device.Init(a_info);
				else
					m_device.Init(a_devicePath);
				// A device on any other usage page is released, and Open returns false.
				if (m_device.UsagePage != UsagePageTelephony)
				{
					Close();
					return false;
				}
				DevicePath = m_device.DevicePath;
				ProductName = m_device.ProductName;
				Vid = m_device.Vid;
				Pid = m_device.Pid;
				// If no configuration is built, a default one is used.
				HIDPhoneConfig config = GetConfiguration(m_device, a_serverConfig) ?? new HIDPhoneConfig(null, null);
				Config = config;
				var buttons = m_device.InputButtonCaps.ConvertButtons(Config?.OverrideInputButtonAbsolute);
				var absolute = new List<ButtonBaseItem>();
				foreach (var bt in buttons.Where(b => b.IsAbsolute)) //also absolute buttons need a toggle representation for consistent merging
				{
					absolute.Add(bt);
					var bt_toggle = bt.ConvertButton(Config?.ConvertInputButton);
					if (bt_toggle != null)
						absolute.Add(bt_toggle);
				}
				m_absoluteInputButtons = absolute.AsReadOnly();

				// StartDeviceMonitor is async void. It returns at its first await and keeps
				// reading in the background.
				IsOpen = true;
				StartDeviceMonitor();
				return true;
			}
			catch (Exception ex)
			{
				// Any failure while opening is logged, the device is closed, and false is
				// returned.
				Log.ERROR(ex);
				Close();
			}
			return false;
		}
		public override void Close()
		{
			// The loop is cancelled before the device is disposed. Clearing m_device makes a
			// failing read in the old loop skip its error handling and makes queued output writes
			// return without writing.
			IsOpen = false;
			StopDeviceMonitor();
			m_device.SafeDispose();
			m_device = null;
		}
		/// <summary>sets state of phone lamps</summary>
		/// <param name="a_lamps">new value</param>
		/// <param name="a_lampsMask">affected bits</param>
		public override void RaiseOutputReport(HidButtonLamp? a_lamps = null, HidButtonLamp? a_lampsMask = null, (Guid, HidCallState)[] a_calls = null)
		{
			// Null lamps do nothing. With a mask, only lamps whose flags are in the mask are
			// written. For example, a mask of Mute writes only the mute LED and leaves the other
			// lamps untouched.
			if (a_lamps == null)
			{
				return;
			}
			else if (a_lampsMask != null)
			{
				WriteOutputReport(a_lamps.Value, a_filterButton: (button) => (a_lampsMask.Value & button.ToButtonLamp()) != 0);
			}
			else
			{
				WriteOutputReport(a_lamps.Value);
			}
		}

		public override string Trace() => m_device?.Trace();
		public override string Description() => nameof(HIDPhoneInternal);
		#endregion Methods
		#region Utilities

		/// <summary>
		/// Capabilities are evaluated with the new config's button conversions and then fed back
		/// into that config through InitCaps.
		/// </summary>
		private HIDPhoneConfig GetConfiguration(HIDDevice a_device, string a_serverConfig)
		{
			var config = new HIDPhoneConfig(a_device, null, PhoneFlags, a_serverConfig, Log);
			var caps = EvaluateCaps(a_device, config);
			config.InitCaps(caps);
			return config;
		}
		private ATTHIDPhoneCaps EvaluateCaps(HIDDevice a_device, HIDPhoneConfig a_config = null)
		{
			var caps = ATTHIDPhoneCaps.Empty;
			if (a_device.UsagePage != UsagePageTelephony)
			{
				return caps;
			}
			var buttonsOut = a_device.OutputButtonCaps;
			// Input buttons go through ConvertInputButton and then OverrideInputButtonAbsolute.
			// Open applies only the override.
			var buttonsIn = a_device.InputButtonCaps.ConvertButtons(a_config?.ConvertInputButton).ConvertButtons(a_config?.OverrideInputButtonAbsolute);

			// check support for input commands
			ButtonItem button;
			// A lamp capability is added only when its input command exists. For example, a hook
			// switch with an off-hook LED but no ring output gives CallHookSwitch, LampConnected
			// and LampOffHook.
			if ((button = buttonsIn.FindButton(UsagePageTelephony, UsageTelHookSwitch)) != null)
			{
				caps |= ATTHIDPhoneCaps.CallHookSwitch;
				if (buttonsOut.FindButton(UsagePageLed, UsageLedOffHook) != null)
				{
					caps |= ATTHIDPhoneCaps.LampConnected | ATTHIDPhoneCaps.LampOffHook;
				}
				// Either the LED ring usage or the telephony ringer usage is enough for a ringing
				// lamp.
				if (buttonsOut.FindButton(UsagePageLed, UsageLedRing) != null || buttonsOut.FindButton(UsagePageTelephony, UsageTelRinger) != null)
				{
					caps |= ATTHIDPhoneCaps.LampRinging;
				}
			}
			if ((button = buttonsIn.FindButton(UsagePageTelephony, UsageTelDrop)) != null)
			{
				caps |= ATTHIDPhoneCaps.CallDrop;
			}
			if ((button = buttonsIn.FindButton(UsagePageTelephony, UsageTelFlash)) != null)
			{
				caps |= ATTHIDPhoneCaps.CallFlash;
				if (buttonsOut.FindButton(UsagePageLed, UsageLedHold) != null)
				{
					caps |= ATTHIDPhoneCaps.LampHold;
				}
			}
			if ((button = buttonsIn.FindButton(UsagePageTelephony, UsageTelPhoneMute)) != null)
			{
				caps |= ATTHIDPhoneCaps.PhoneMuteUnmute;
				if (buttonsOut.FindButton(UsagePageLed, UsageLedMute) != null)
				{
					caps |= ATTHIDPhoneCaps.LampPhoneMute;
				}
			}
			return caps;
		}

		#endregion Utilities
		#region Operations

		private async void StartDeviceMonitor()
		{
			TeamsFakeLauncher teamsFake = null;
			try
			{
				// A failure here is only logged, and monitoring continues. The launcher is
				// disposed when the loop ends.
				if (Config.HasFlags(ConfigFlags.EnableTeamsFake, true))
				{
					teamsFake = new TeamsFakeLauncher();
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(() => $"Error while starting TeamsFake: {ex}");
			}

			var monitor = new CancellationTokenSource();
			// The local copy keeps this loop on its own token after StopDeviceMonitor clears the
			// field or a later Open replaces it.
			m_monitorRunning = monitor;

			// The captured device is compared with m_device in the catch, so a read failing after
			// Close or a reopen is not logged and does not reset IsOpen.
			var device = m_device;
			var watch = Stopwatch.StartNew();
			// The timeout starts at the init value and only ever shrinks, never below the minimum.
			int monitorToggleButtonTimeout = (int)Config.MonitorToggleButtonTimeoutInit.TotalMilliseconds;
			int monitorToggleButtonTimeoutMin = (int)Config.MonitorToggleButtonTimeoutMin.TotalMilliseconds;
			// Counts consecutive empty reports. Any non-empty report resets it to zero.
			long emptyImputCount = 0;

			try
			{
				var reportQueue = new Queue<Tuple<ReportId, List<ButtonBaseItem>>>();
				long tLast = 0;
				while (!monitor.IsCancellationRequested)
				{
					var report = await device.ReadInputReportAsync(monitor.Token).ContinueWithThreadPool();
					var id = NextInputReportId();

					// The read can complete after cancellation, so a late report is dropped
					// instead of being queued.
					if (monitor.IsCancellationRequested)
					{
						break;
					}
					report.ConvertButtons(Config?.OverrideInputButtonAbsolute);

					// The processing work items lock the same queue when they dequeue.
					lock (reportQueue)
					{
						long tCur = watch.ElapsedMilliseconds;
						long tDelta = tCur - tLast;
						Log.TRACE(() => $"Received next input after {tDelta} ms:{Environment.NewLine}{string.Join(Environment.NewLine, report)}");
						if (report.Count == 0)
						{
							emptyImputCount++;
						}
						else
						{
							emptyImputCount = 0;
						}
						// Only non-empty reports after the first one adapt the timeout, using the
						// gap times 1.75. For example, with init 500 and min 100, a 200 ms gap
						// gives 350 and the timeout becomes 350. A 40 ms gap gives 70, which is
						// below the minimum, so the timeout becomes 100. After that the condition
						// is false and the timeout stays fixed.
						if ((monitorToggleButtonTimeout > monitorToggleButtonTimeoutMin) && (tLast != 0) && (report.Count > 0))
						{
							tDelta = (long)(tDelta * 1.75);
							if (tDelta < monitorToggleButtonTimeoutMin)
							{
								monitorToggleButtonTimeout = monitorToggleButtonTimeoutMin;
								Log.TRACE(() => $"Set MonitorToggleButtonTimeout to minimum {monitorToggleButtonTimeoutMin}ms");
							}
							else if (tDelta < monitorToggleButtonTimeout)
							{
								monitorToggleButtonTimeout = (int)tDelta;
								Log.TRACE(() => $"Set MonitorToggleButtonTimeout to {monitorToggleButtonTimeout}ms");
							}
						}
						RegLog.LogInputReport(id, report, monitorToggleButtonTimeout);
						tLast = tCur;
						reportQueue.Enqueue(Tuple.Create(id, report));
					}

					// enqueue for processing
					m_monitorQueue.EnqueueFunc(
						async () =>
						{
							// Each read enqueues one work item. The item takes the oldest report,
							// waits the current timeout, then takes the next report if one has
							// arrived. An item whose report was already taken as a partner gets a
							// later report or returns on an empty queue.
							Tuple<ReportId, List<ButtonBaseItem>> report2 = null;
							Tuple<ReportId, List<ButtonBaseItem>> report1 = null;

							lock (reportQueue)
							{ // get pair of report from queue (only first and second report)
								if (reportQueue.Count == 0)
								{
									return;
								}
								report1 = reportQueue.Dequeue();
							}
							await Task.Delay(monitorToggleButtonTimeout);
							lock (reportQueue)
							{
								if (reportQueue.Count > 0)
									report2 = reportQueue.Dequeue();
							}
							// A single report is handled only as absolute. For a pair, the
							// absolute handler keeps the buttons that differ between the two
							// reports, and then the toggle handler compares both.
							if (report2 == null)
							{
								Log.TRACE("Absolute report pending");
								HandleAbsoluteInputReport(report1);
							}
							else
							{
								Log.TRACE("Toggle report pending");
								HandleAbsoluteInputReport(report2, report1);
							}
							HandleToggleInputReport(report1, report2);
						}
					).Forget();
					// From the third consecutive empty report on, the loop waits the minimum
					// timeout before reading again.
					if (report.Count == 0 && emptyImputCount > 2)
						await Task.Delay(monitorToggleButtonTimeoutMin).ContinueWithThreadPool();
				}
			}
			catch (Exception ex)
			{
				if (device == m_device)
				{
					Log.ERROR(ex);
					IsOpen = false;
				}
			}
			// Cleanup runs whether the loop ended by cancellation or by an exception.
			monitor.SafeDispose();
			watch.Stop();
			teamsFake.SafeDispose();
		}
		private void StopDeviceMonitor()
		{
			// Cancel on a source the finished loop has already disposed can throw, so errors here
			// are ignored.
			try
			{
				var monitor = m_monitorRunning;
				m_monitorRunning = null;
				monitor?.Cancel();
			}
			catch
			{
				// ignore
			}
		}

		private void HandleToggleInputReport(Tuple<ReportId, List<ButtonBaseItem>> a_report1, Tuple<ReportId, List<ButtonBaseItem>> a_report2)
		{
			try
			{
				if (a_report1?.Item2 == null)
				{
					return;
				}
				// With no second report, the comparison runs against a null list tagged
				// EmptyInput.
				if (a_report2 == null)
				{
					a_report2 = Tuple.Create<ReportId, List<ButtonBaseItem>>(ReportId.EmptyInput, null);
				}
				// The two config flags choose whether 0-to-1 and 1-to-0 transitions count as
				// toggle presses.
				var report = a_report1.Item2.FindToggleButtons(a_report2.Item2,
					null, // we handle absolute/movement buttons separately (no toggle press possible)
					Config.HasFlags(ConfigFlags.EnableToggleButton_0_to_1, true),
					Config.HasFlags(ConfigFlags.EnableToggleButton_1_to_0, true));
				if (report == null)
				{
					return;
				}
				// The event id is the larger of the two report ids, tagged TOG.
				var reportId = ReportId.MaxInput(a_report1.Item1, a_report2?.Item1).SetCommandType("TOG");

				Log.TRACE(() => $"{a_report1.Item1}/{a_report2.Item1}: Handling {report.Count} of {a_report1.Item2.Count}/{a_report2.Item2?.Count} toggle-buttons:{Environment.NewLine}{string.Join(Environment.NewLine, report)}");
				report.ForEach(bt => RaiseInputReport(reportId, bt as ButtonItem));
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		private void HandleAbsoluteInputReport(Tuple<ReportId, List<ButtonBaseItem>> a_report, Tuple<ReportId, List<ButtonBaseItem>> a_report1 = null)
		{
			if (a_report?.Item2 == null)
			{
				return;
			}
			try
			{
				// With no earlier report, every match passes. Otherwise the XOR keeps only buttons
				// present in exactly one of the two reports. For example, an earlier report with
				// hook and a later one with hook and mute keeps only mute.
				var report = m_absoluteInputButtons.FindAbsoluteButtons(a_report.Item2,
					bt1 => (a_report1?.Item2 == null) ||
						(a_report.Item2.Any(b2 => bt1.IsButton(b2)) ^ a_report1.Item2.Any(b2 => bt1.IsButton(b2)))
					);
				if (report == null)
				{
					return;
				}
				// State is updated before the delay. If a later report stores a different entry
				// for the same button within InputDelay, the earlier raise finds its button
				// missing and logs it as canceled.
				report.ForEach(bt => m_absoluteInputState.AddOrReplace(bt, x => x.IsButton(bt), false));
				var reportId = ReportId.MaxInput(a_report.Item1, a_report1?.Item1).SetCommandType("ABS");

				Log.TRACE(() => $"{reportId}: Handling {report.Count} absolute-buttons:{Environment.NewLine}{string.Join(Environment.NewLine, report)}");
				// An empty result still updates the state, so this return comes after that update.
				if (report.Count == 0)
				{
					return;
				}
				m_absoluteInputQueue.EnqueueFunc(async () =>
				{
					try
					{
						await Task.Delay(Config.InputDelay);
						report.ForEach(bt =>
						{
							if (m_absoluteInputState.Contains(bt))
								RaiseInputReport(reportId, bt as ButtonItem);
							else
								Log.TRACE(() => $"{reportId}: Canceled button: {bt}");
						});
					}
					catch (Exception ex)
					{
						Log.ERROR(ex);
					}
				});
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		#endregion Operations
		#region Commands

		#region Commands [Output]

		private void WriteOutputReport(HidButtonLamp a_lamps, bool? a_enableMerge = null, Func<Tuple<ushort, ushort>, bool> a_filterButton = null)
		{
			Log.INFO("Generating report for state: {0}", a_lamps);
			try
			{
				var device = m_device;
				if (device == null)
					return;
				var buttons = device.OutputButtonCaps;
				var pairs = new List<(Tuple<Tuple<ushort, ushort>, bool> Button, HidButtonLamp Lamp)>();
				// Pairs are built only for lamps enabled in Config.Lamps. Connected and OffHook
				// both target the off-hook LED.
				if ((Config.Lamps & HidButtonLamp.Connected) != 0)
				{
					pairs.Add((Tuple.Create(Tuple.Create(UsagePageLed, UsageLedOffHook), (a_lamps & HidButtonLamp.Connected) != 0), HidButtonLamp.Connected));
				}
				if ((Config.Lamps & HidButtonLamp.OffHook) != 0)
				{
					pairs.Add((Tuple.Create(Tuple.Create(UsagePageLed, UsageLedOffHook), (a_lamps & HidButtonLamp.OffHook) != 0), HidButtonLamp.OffHook));
				}
				if ((Config.Lamps & HidButtonLamp.Ringing) != 0)
				{
					// Ringing is written to every ring output the device has: the LED, the ringer,
					// or both.
					if (buttons.FindButton(UsagePageLed, UsageLedRing) != null)
						pairs.Add((Tuple.Create(Tuple.Create(UsagePageLed, UsageLedRing), (a_lamps & HidButtonLamp.Ringing) != 0), HidButtonLamp.Ringing));
					if (buttons.FindButton(UsagePageTelephony, UsageTelRinger) != null)
						pairs.Add((Tuple.Create(Tuple.Create(UsagePageTelephony, UsageTelRinger), (a_lamps & HidButtonLamp.Ringing) != 0), HidButtonLamp.Ringing));
				}
				if ((Config.Lamps & HidButtonLamp.Hold) != 0)
				{
					pairs.Add((Tuple.Create(Tuple.Create(UsagePageLed, UsageLedHold), (a_lamps & HidButtonLamp.Hold) != 0), HidButtonLamp.Hold));
				}
				if ((Config.Lamps & HidButtonLamp.Mute) != 0)
				{
					pairs.Add((Tuple.Create(Tuple.Create(UsagePageLed, UsageLedMute), (a_lamps & HidButtonLamp.Mute) != 0), HidButtonLamp.Mute));
				}
				if (a_filterButton != null)
				{
					pairs = pairs.Where(r => a_filterButton(r.Button.Item1)).ToList();
				}
				var report = buttons.CreateReport(pairs.Select(r => r.Button));
				if (report == null || report.Count == 0)
				{
					return;
				}
				lock (m_outputQueueData)
				{
					// Unless told otherwise, a report may be merged when any lamp is on. An
					// all-off state is not mergeable, so it ends a merge run.
					m_outputQueueData.Enqueue(Tuple.Create(report, a_lamps, a_enableMerge ?? (a_lamps != 0)));
				}
				m_outputQueue.EnqueueFunc(async () =>
				{
					try
					{
						Tuple<List<ButtonBaseItem>, HidButtonLamp, bool> data;
						// If every pending entry is mergeable, the worker waits OutputDelay so
						// that later changes can join the same write. Otherwise it writes at once.
						bool canMerge = false;
						lock (m_outputQueueData)
						{
							if (m_outputQueueData.Count == 0)
							{
								return;
							}
							canMerge = m_outputQueueData.All(q => q.Item3);
						}
						if (canMerge)
						{
							await Task.Delay(Config.OutputDelay);
						}
						int mergeCount = -1;
						report = null;
						lock (m_outputQueueData)
						{
							if (m_outputQueueData.Count == 0)
							{
								return;
							}
							// Entries are merged in order until the queue is empty or a
							// non-mergeable entry has been merged. For example, ring on, then mute
							// on, then all off gives no delay, one write, and a merge count of 2.
							// An entry that fails to merge is dequeued, logged as skipped, and
							// ends the run.
							do
							{
								data = m_outputQueueData.Dequeue();
								if (!data.Item1.MergeReport(ref report))
								{
									Log.INFO("Generating report for state: {0} skipped", data.Item2);
									break;
								}
								mergeCount++;
							}
							while ((m_outputQueueData.Count > 0) && (data.Item3));
						}
						if (report == null)
						{
							return;
						}
						// A report built for a device that has since been closed or replaced is
						// discarded.
						if (device != m_device)
						{
							return;
						}
						var id = NextOutputReportId();
						Log.TRACE(() => $"{id}: Writing {report.Count} buttons with #merge={mergeCount}: {Environment.NewLine}{string.Join(Environment.NewLine, report)}");
						RegLog.LogOutputReport(id, report);
						device.WriteOutputReport(report);
					}
					catch (Exception ex)
					{
						Log.ERROR(ex);
					}
				});
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		#endregion Commands [Output]
		#endregion Commands
	}

	#endregion HIDPhoneInternal
}
