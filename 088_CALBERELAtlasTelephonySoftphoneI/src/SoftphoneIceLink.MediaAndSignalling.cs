/*
 * Connects the softphone's call and line signalling to its local audio: the audio sinks, the local
 * media lifetime, the HID phone and the effective per-device settings. Local media starts and HID
 * phone opens go through queues (m_localMediaQueue, m_openHIDPhoneQueue), so requests made close
 * together run one after another. Stopping media either tears it down at once or releases one
 * usage and schedules a teardown for when no calls remain. Most effective settings are read from
 * the active audio device config and fall back to the global property when the config has no
 * value. Signalling overrides refresh ringing, ringback and the on-hook signal, and device
 * notifications trigger a device refresh that may replace the active capture device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using AForge.Video.DirectShow;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.Vpx;
using VALMEBEX.IceLink.AForge;
using VALMEBEX.IceLink.Yuv;
using VALMEBEX.IceLink.Opus;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;

#pragma warning disable CS1591

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    #region SoftphoneIceLink

    /// <summary>
    /// The NA softphone powered by IceLink (WebRtc).
    /// </summary>
    public sealed partial class SoftphoneIceLink : ATTSoftphoneBase<FMCall>
    {
        internal List<NASink> GetActiveAudioSinks(bool a_aecContext)
        {
            // Collects the sinks of every call's remote media, and optionally the local
            // echo-cancellation sink, into one new list; null entries are dropped.
            List<NASink> sinks = null;
            try
            {
                // from renderer
                sinks = GetCalls()
                    .SelectMany(c => c.RemoteMedia.FM()?.AudioSinks ?? Enumerable.Empty<NASink>())
                    .Where(s => s != null)
                    .ToList();
            }
            catch (Exception ex1)
            {
                // If the call query fails, an empty list is used so that the capture part below
                // can still add its sink and the method never returns null.
                sinks = new List<NASink>();
                Log.ERROR(ex1);
            }

            try
            {
                // from capturer
                if (a_aecContext)
                {
                    var localMedia = m_localMedia.FM();
                    if (localMedia != null)
                    {
                        // A missing local media or a missing AEC context adds nothing; the list
                        // then holds only the render sinks.
                        var aecContext = localMedia.GetAecContext();
                        if (aecContext != null)
                            sinks.Add(aecContext.AudioSink);
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.ERROR(ex1);
            }

            return sinks;
        }

        internal bool AudioDeviceConfigContainsByReference(ATTAudioDeviceConfig a_config)
        {
            if (a_config == null)
                return false;
            // Null never matches; otherwise membership is tested with
            // m_compareDeviceConfigByReference as the equality comparer, not the config type's own
            // equality.
            return AudioDeviceConfig.Contains(a_config, m_compareDeviceConfigByReference);
        }

        internal Task OpenHIDPhoneAsync()
        {
            // When no server connection is allowed, the returned task is already complete and
            // nothing is queued.
            if (!IsActiveServerConnectionEnabled)
                return Task.FromResult(false);

            // Each request gets a rising number that tags it in the trace, so overlapping opens
            // can be told apart in the log.
            var counter = Interlocked.Increment(ref m_openHIDPhoneQueueCounter);
            return m_openHIDPhoneQueue.EnqueueFunc(async () =>
            {
                try
                {
                    await OpenHIDPhoneAsync(counter);
                    OnHIDStatusChanged(null);

                    // The enabled state is checked again after the await because it can change
                    // while the phone is opening; the activation step is then skipped.
                    if (!IsActiveServerConnectionEnabled)
                        return;

                    Log.TRACE("Opened HIDPhone #" + counter + ", CloseRequested is " + (m_hidPhone?.IsOpen != true), a_type: ATLogEventType.Auto, a_level: ATLogLevel.DebugHigh);

                    // The HID phone is activated only when at least one call exists at that
                    // moment.
                    InvokeHIDActivate(GetCalls().Count() > 0);
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            });
        }

        internal string GetStreamDumpFolder(bool? a_enableStreamDump = null)
        {
            // DisableAlways wins over everything, including an explicit true passed in.
            if ((StreamDumpFlags & ConnectionStreamDumpFlags.DisableAlways) != 0)
                return null;

            // A null argument falls back to EnableStreamDump; e.g. null with EnableStreamDump
            // false returns null, while true with EnableStreamDump false still goes on.
            if (!a_enableStreamDump ?? !EnableStreamDump)
                return null;

            try
            {
                var filesFolder = StreamDumpFolder;
                // An empty or blank setting selects a fixed Log\Softphone folder under the user's
                // local application data.
                if (string.IsNullOrWhiteSpace(filesFolder))
                    filesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL", "Log", "Softphone");
                if (!Directory.Exists(filesFolder))
                    Directory.CreateDirectory(filesFolder);
                // The folder is created on demand; any failure while resolving or creating it is
                // swallowed and yields null.
                return filesFolder;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Runs on the thread pool, so callers are not blocked by file enumeration; it resolves the
        /// folder the same way as GetStreamDumpFolder but never creates it.
        /// </summary>
        private Task DeleteOldStreamDumpsAsync(TimeSpan a_olderThen)
        {
            return Task.Run(() =>
            {
                try
                {
                    var filesFolder = StreamDumpFolder;
                    if (string.IsNullOrWhiteSpace(filesFolder))
                        filesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL", "Log", "Softphone");
                    if (!Directory.Exists(filesFolder))
                        return;

                    DateTime? maxLastWriteTime = null;
                    // A zero or negative age leaves the limit null, which deletes every dump file.
                    if (a_olderThen > TimeSpan.Zero)
                        maxLastWriteTime = DateTime.Now - a_olderThen;

                    // Only .mka files directly in the folder are considered; subfolders are not
                    // searched.
                    var files = Directory.EnumerateFiles(filesFolder, "*.mka", SearchOption.TopDirectoryOnly);

                    var deleted = 0;
                    foreach (var file in files)
                    {
                        try
                        {
                            if (maxLastWriteTime != null)
                            {
                                var lastWrite = File.GetLastWriteTime(file);
                                // Example: with a_olderThen of 2 days, a file last written 1 day
                                // ago is at or after the limit and is kept, while one written 3
                                // days ago is deleted.
                                if (lastWrite >= maxLastWriteTime)
                                    continue;
                            }

                            File.Delete(file);
                            ++deleted;
                        }
                        catch (Exception ex1)
                        {
                            // A file that cannot be read or deleted is logged and skipped, so one
                            // locked file does not stop the rest.
                            Log.WARNING(ex1);
                        }
                    }

                    Log.INFO("Deleted {0} dump files older then {1}", deleted, a_olderThen);
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            });
        }

        internal Task<Tuple<LocalMedia, Task>> StartLocalMediaAsync(FMCall a_call = null, bool a_start = true, bool a_startAsync = true)
        {
            // The queued function reads m_localMedia and its Id only when it runs, so each queued
            // start sees the media left by the start before it.
            return m_localMediaQueue.EnqueueFunc2(() => StartLocalMediaAsync(a_call, a_start, a_startAsync, m_localMedia, m_localMedia?.Id));
        }

        protected override void IsLocalAudioSourceEnabledChanged(bool a_enabled)
        {
            base.IsLocalAudioSourceEnabledChanged(a_enabled);

            // Without MicEnabledFollowsLocalMedia only the base handling runs and the local media
            // source keeps its state.
            if ((ConfigInternal.FMAudioFlags & FMAudioFlags.MicEnabledFollowsLocalMedia) == 0)
                return;

            var localMedia = m_localMedia;
            if (localMedia == null)
                return;

            // The microphone switch is mirrored onto the source of the current local media, if
            // any.
            localMedia.FM().IsSourceEnabled = a_enabled;
        }

        /// <summary>
        /// With a_ignoreUsage the shared media is torn down at once. Otherwise only the usage taken
        /// by a_media is released, and a full stop is scheduled after LocalMediaStopDelay. That
        /// later call, made only when no calls remain, stops whatever media is current then.
        /// </summary>
        internal async Task StopLocalMediaAsync(bool a_ignoreUsage = true, LocalMedia a_media = null)
        {
            try
            {
                var media = m_localMedia;
                // The usage is released only when the caller's media is still the current one, so
                // a stale media object cannot reduce the new media's usage.
                if (media != null && media == a_media)
                    media.FM().RemoveUsage();

                if (a_ignoreUsage)
                {
                    if (media != null)
                    {
                        // The fields are cleared before the awaited stop, so code reading
                        // m_localMedia during shutdown already sees no media.
                        m_localMedia = null;
                        m_localMediaStart = null;

                        try
                        {
                            Log.TRACE("Shutdown local media");
                            // Stop and Destroy failures are both ignored so that the off-hook
                            // reset below still runs.
                            await media.Stop().ToTask().ContinueWithThreadPool();
                        }
                        catch
                        {
                        }

                        try
                        {
                            media.Destroy();
                        }
                        catch
                        {
                        }

                        m_powerManagement.ResetOffHook();
                    }
                }
                else
                {
                    // LocalMedia Stop delayed until all calls have ended
                    ATCSServices.Forget(Task.Delay(LocalMediaStopDelay).ContinueWith(async t =>
                    {
                        // The check runs after the delay, so a call that started in the meantime
                        // keeps the media alive; the later call ignores usage and stops whatever
                        // media is current then.
                        if (!GetCalls().Any())
                            await StopLocalMediaAsync();
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        internal float ActiveSignalVolume(bool a_ring = false)
        {
            // Ring signals, or any signal when SignalFollowsSpeaker is set, use the signal volume;
            // other signals use the speaker volume. Example: a_ring false with the flag cleared
            // returns ActiveSpeakerVolume.
            if (a_ring || (ConfigInternal.AudioSignalFlags & ConfigAudioSignalFlags.SignalFollowsSpeaker) != 0)
            {
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null)
                    return activeConfig.SignalVolume ?? SignalVolume;
                return SignalVolume;
            }
            return ActiveSpeakerVolume;
        }

        internal float ActiveSpeakerVolume
        {
            get
            {
                // A device config value overrides the global SpeakerVolume; a null value in the
                // config falls back to it.
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null)
                    return activeConfig.SpeakerVolume ?? SpeakerVolume;
                return SpeakerVolume;
            }
        }

        internal float ActiveMicrophoneVolume
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null)
                    return activeConfig.MicrophoneVolume ?? MicrophoneVolume;
                return MicrophoneVolume;
            }
        }

        internal bool ActiveEnableRingSignal
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                // The device config is consulted only when the ring-device flags property may be
                // set.
                if (activeConfig != null && CanSetProperty(AutoSelectRingDeviceFlagsProperty.Name))
                {
                    // A resolved signal volume of exactly zero turns ringing off regardless of
                    // EnableRingSignal.
                    if ((activeConfig.SignalVolume ?? SignalVolume) == 0.0f)
                        return false;
                    // Without a per-device choice, ringing follows the SelectedDevice bit of
                    // AutoSelectRingDeviceFlags.
                    return activeConfig.EnableRingSignal ?? (AutoSelectRingDeviceFlags & ATTAutoSelectRingDeviceFlags.SelectedDevice) != 0;
                }
                return (AutoSelectRingDeviceFlags & ATTAutoSelectRingDeviceFlags.SelectedDevice) != 0;
            }
        }

        internal bool ActiveEnableHIDPhone
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                // This and the next three properties follow one rule: the device config value is
                // used only if the matching property may be set and the value is not null, else
                // the global property.
                if (activeConfig != null && CanSetProperty(EnableHIDPhoneProperty.Name))
                    return activeConfig.EnableHIDPhone ?? EnableHIDPhone;
                return EnableHIDPhone;
            }
        }

        internal ATTHIDPhoneFlags ActiveHIDPhoneFlags
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null && CanSetProperty(HIDPhoneFlagsProperty.Name))
                    return activeConfig.HIDPhoneFlags ?? HIDPhoneFlags;
                return HIDPhoneFlags;
            }
        }

        internal bool ActiveEnableEchoCanceller
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null && CanSetProperty(EnableEchoCancellerProperty.Name))
                    return activeConfig.EnableEchoCanceller ?? EnableEchoCanceller;
                return EnableEchoCanceller;
            }
        }

        internal bool ActiveEnableOnHookSignal
        {
            get
            {
                var activeConfig = ActiveAudioDeviceConfig;
                if (activeConfig != null && CanSetProperty(EnableOnHookSignalProperty.Name))
                    return activeConfig.EnableOnHookSignal ?? EnableOnHookSignal;
                return EnableOnHookSignal;
            }
        }

        /// <summary>
        /// Requires the softphone to be enabled and either a default communications capture
        /// endpoint or device emulation; checked again at each use because devices can change.
        /// </summary>
        internal bool IsActiveServerConnectionEnabled => IsEnabled && (NAHelpers.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications) != null || ConfigInternal.EmulateDevices);

        private void UpdateActiveServerConnection([CallerMemberName] string a_caller = "")
        {
            // Runs on the thread pool and is not awaited, so callers continue at once and errors
            // only reach the log.
            Task.Run(async () =>
            {
                try
                {
                    if (IsActiveServerConnectionEnabled)
                    {
                        // changed means no server status existed yet; the HID status event is
                        // raised only on such a transition, not on a reopen.
                        var changed = m_activeServerStatus == null;
                        await OpenServerSocketAsync(!changed, a_caller + " => UpdateActiveServerConnection");
                        if (changed)
                            OnHIDStatusChanged(null);
                    }
                    else
                    {
                        // Here changed means a status existed, so closing an already closed
                        // connection raises no status event.
                        var changed = m_activeServerStatus != null;

                        EventHandler ev = delegate
                        {
                            CloseServerSocket();
                        };
                        // Closing runs through SaveInvoke rather than a direct call.
                        ev.SaveInvoke(this, EventArgs.Empty);

                        if (changed)
                            OnHIDStatusChanged(null);
                    }
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            });
        }

        #region signaling/line overrides

        protected override void signalling_OnLineChange(IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures)
        {
            base.signalling_OnLineChange(a_line, a_nNewState, a_nOldState, a_nLineChange, a_nChangedFeatures);

            // XOR keeps the bits that differ between old and new state; ringing is refreshed only
            // when the connected or ignore-ringback bit flips.
            var changedFlags = a_nNewState ^ a_nOldState;
            if((changedFlags & (enumLineStates.LS_CONNECTED | enumLineStates.LSA_IGNORERINGBACK)) != 0)
                RefreshRinging();

            // Example: old state above LS_OFFHOOK and new state at or below it within LS_MASK
            // means the line just dropped back, so the on-hook signal plays once.
            if ((a_nOldState & enumLineStates.LS_MASK) > enumLineStates.LS_OFFHOOK
                && (a_nNewState & enumLineStates.LS_MASK) <= enumLineStates.LS_OFFHOOK)
            {
                SignalOnHook();
            }

            // The render device refresh runs in the background on every line change and is not
            // awaited.
            ATCSServices.Forget(RefreshActiveRenderDeviceAsync(true));
        }

        protected override void signalling_OnPhoneChange(object sender, ATTPhoneEventArgs e)
        {
            base.signalling_OnPhoneChange(sender, e);
        }
        #endregion

        #region signalling/call override

        protected override void signalling_OnCallNew(IATTLine a_line, IATTCall a_call)
        {
            base.signalling_OnCallNew(a_line, a_call);

            // Ringing is refreshed when it is already active or the new call's state counts as
            // ringing.
            if (IsRinging || FindRingingState(Tuple.Create(a_call, a_call.State, a_call.Flags, a_call.Flags2)) != null)
                RefreshRinging();

            if (IsRingback || FindRingbackState(new[] { Tuple.Create(a_call.State, a_call.Flags) }) != null)
                RefreshRingback();
        }

        protected override void signalling_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
        {
            base.signalling_OnCallChange(a_call, a_nNewState, a_nOldState, a_nNewFlags, a_nOldFlags, a_nCallChange, a_nChangedNumbers, a_nChangedInfos);

            // Both the new and the old state are tested, so a call leaving the ringing state also
            // stops the ring; flags2 are not part of this event and are passed as default.
            if (IsRinging || FindRingingState(Tuple.Create(a_call, a_nNewState, a_nNewFlags, default(enumCallStateFlags2)), Tuple.Create(a_call, a_nOldState, a_nOldFlags, default(enumCallStateFlags2))) != null)
                RefreshRinging();

            if (IsRingback || FindRingbackState(new[] { Tuple.Create(a_nNewState, a_nNewFlags), Tuple.Create(a_nOldState, a_nOldFlags) }) != null)
                RefreshRingback();
        }
        #endregion

        #region signalling/config override

        protected override void signalling_OnServerConfigChanged(object a_newServerConfig)
        {
            base.signalling_OnServerConfigChanged(a_newServerConfig);

            // The server configuration is applied and the internal config updated before the HID
            // phone reopens, so the open sees the new settings.
            SetServerConfiguration(a_newServerConfig);

            ConfigInternal.Update(a_newServerConfig, Log);

            OpenHIDPhoneAsync();
        }
        #endregion

        #region signalling/Call

        protected override void call_StateChanged(object sender, ATTSoftphoneCallBase.StateChangedEventArgs e)
        {
            base.call_StateChanged(sender, e);

            // A refresh is needed when ringback is active but the new state no longer asks for it,
            // or when either state involves ringback.
            if ((IsRingback && IsRingbackState(e.NewState) == false) || FindRingbackState(e.OldState, e.NewState) != null)
            {
                var watch = Stopwatch.StartNew();
                RefreshRingback();
                watch.Stop();
                // Logs the refresh when it takes longer than 250 ms, since it runs inside the
                // state change event.
                NAHelpers.TraceSlow(Log, watch, 250, () => "RefreshRingback (call_StateChanged)");
            }
        }
        #endregion

        /// <summary>
        /// CodeBase is a URI, so its path is unescaped to get a file system folder.
        /// </summary>
        private static string AssemblyFolder => Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path));
        private static string ProcessFolder => AppDomain.CurrentDomain.BaseDirectory;

        private static void EnableIceLinkUnmanagedDllLoad()
        {
            try
            {
                // The native library folder is chosen by pointer size: 8 bytes for a 64-bit
                // process, otherwise the x86 folder.
                var assFolder = Path.Combine(AssemblyFolder, IntPtr.Size == 8 ? @"lib\win_x64" : @"lib\win_x86");
                if (Directory.Exists(assFolder) == false)
                {
                    assFolder = AssemblyFolder;
                    // When there is no lib subfolder and the assembly lies in the process folder,
                    // PATH is left unchanged.
                    if (string.Equals(assFolder, ProcessFolder, StringComparison.InvariantCultureIgnoreCase))
                        return;
                }
                var path = Environment.GetEnvironmentVariable("PATH");
                // The folder is appended to PATH only if the text is not already present, so
                // repeated calls do not grow it; Windows also searches PATH when loading native
                // DLLs.
                if (path == null || path.IndexOf(assFolder) < 0)
                    Environment.SetEnvironmentVariable("PATH", path + ";" + assFolder);
            }
            catch
            {

            }
        }

        private string RingtoneFolder { get; set; }

        private void TraceDevices()
        {
            // Device tracing is skipped entirely below Debug level; the network part is built only
            // when that trace is written.
            if (!Log.IsLogEnabled(ATLogLevel.Debug))
                return;

            var str = NAHelpers.TraceDevices();
            Log.TRACE(str);

            Log.TRACE(() => "network-interfaces/adapters:" + Environment.NewLine + string.Join(Environment.NewLine, IPAddressExtensions.TraceNetworkInterfaces()));
        }

        internal Tuple<System.DateTime, bool> FindTestCall(ATGuid a_callId)
        {
            Tuple<System.DateTime, bool> testCall = null;
            // Known ids return their creation time and stream dump flag.
            if (m_testCalls.TryGetValue(a_callId, out testCall))
                return testCall;

            // delete out of date test calls
            if (m_testCalls.Count > 0)
            {
                // On a miss, entries older than five minutes are purged; a snapshot is iterated so
                // removal during the loop is allowed.
                var testCallTimeout = DateTime.Now - TimeSpan.FromMinutes(5);

                foreach (var testCallItem in m_testCalls.ToList())
                {
                    if (testCallItem.Value.Item1 < testCallTimeout)
                        m_testCalls.TryRemove(testCallItem.Key, out testCall);
                }
            }

            return null;
        }

        private ATGuid CreateTestCallId(bool a_enableStreamDump)
        {
            var testCallId = ATGuid.NewGuid();
            // Stores the creation time for the expiry check in FindTestCall together with the
            // stream dump choice.
            m_testCalls.TryAdd(testCallId, Tuple.Create(System.DateTime.Now, a_enableStreamDump));
            return testCallId;
        }

        internal void RaiseQoSSnapshot(FMCall a_call, bool a_disconnected, Func<ATTQoSSnapshot> a_getSnapshot)
        {
            // Snapshots are raised when enabled globally, and for test calls even when disabled.
            if (!EnableQoSSnapshot && !a_call.IsTestCall)
                return;

            // The snapshot is built through the passed factory inside the event argument creation.
            ATCSServices.SaveInvoke<ATTQoSSnapshotEventArgs>(OnQoSSnapshot, this, () => new ATTQoSSnapshotEventArgs(a_call.Id, a_disconnected, a_getSnapshot.Invoke()), true);
        }

        private bool HIDEnableRingingState()
        {
            return CanHaveActiveSoftphoneCalls;
        }

        private bool HIDEnableActiveState()
        {
            return HasActiveCalls();
        }

        private bool HIDEnableCommand((ATGuid? callId, string command) a_command)
        {
            // Commands are allowed while calls are active; without them only PickupSignalling
            // passes, and only when softphone calls are possible.
            if (HasActiveCalls())
                return true;
            if (CanHaveActiveSoftphoneCalls && a_command.command == "PickupSignalling")
                return true;
            return false;
        }
    }

    #endregion

    #region HIDPhone support

    partial class SoftphoneIceLink
    {
        /// <summary>
        /// Receives Core Audio endpoint notifications; default changes, additions, removals and
        /// state changes trigger a device refresh, while property changes are ignored.
        /// </summary>
        private class DeviceServiceCallback : IMMNotificationClient
        {
            private readonly SoftphoneIceLink Root;

            public DeviceServiceCallback(SoftphoneIceLink a_root)
            {
                Root = a_root;
            }

            public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
            {
                Root.RefreshDevices(true);
            }

            public void OnDeviceAdded(string pwstrDeviceId)
            {
                Root.RefreshDevices(true);
            }

            public void OnDeviceRemoved(string deviceId)
            {
                Root.RefreshDevices(true);
            }

            public void OnDeviceStateChanged(string deviceId, DeviceState newState)
            {
                Root.RefreshDevices(true);
            }

            public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
            {

            }
        }

        private bool RefreshActiveCaptureDevice()
        {
            try
            {
                var usecache = false;
                var devConfigs = SelectedAudioDeviceConfig;
                // With no selected configs, a temporary list is built from the selected device
                // names and usecache is set for SetUsedAudioDeviceConfig.
                if (devConfigs.Count == 0)
                {
                    devConfigs = ATTAudioDeviceConfig.CreateTemporaryListFromDeviceNames(AudioDevices, SelectedAudioCaptureDevice, SelectedAudioRenderDevice);
                    usecache = true;
                }

                // Picks the first config whose devices exist; a null result leaves the capture
                // device null.
                var task = ATTAudioDeviceConfig.FindFirstWithExistingDevices(devConfigs,
                    AudioDeviceConfig,
                    AudioDevices,
                    true);

                var captureDevices = NAHelpers.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);

                MMDevice cap = null;
                if (captureDevices != null && task != null)
                {
                    // find the current capture device object by id
                    cap =
                        captureDevices.FirstOrDefault(d => string.Equals(d.GetDeviceID(), task.Item3.Item1.CaptureID))
                     ?? captureDevices.FirstOrDefault(d => string.Equals(d.GetDeviceName(), task.Item3.Item1.CaptureName));
                }

                SetUsedAudioDeviceConfig(task, usecache);

                var oc = m_activeCaptureDeviceObject;
                // Returns false when nothing changed: both devices null, or the old and new
                // devices equal by NAHelpers.DeviceEquals.
                if (cap is null)
                {
                    if (oc is null)
                        return false;
                }
                else if (oc is object && NAHelpers.DeviceEquals(oc, cap))
                    return false;

                try
                {
                    var name = cap.GetDeviceFriendlyName();
                }
                catch { }

                // Returns true when the device changed, including when it disappeared and the
                // field becomes null.
                m_activeCaptureDeviceObject = cap;

                return true;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }

            return false;
        }
    }
    #endregion
}
