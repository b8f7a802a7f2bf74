/*
 * Keeps the FMC device choice and FMC device list for one virtual line in step with the telephony
 * server. It also packs device changes into event arguments. ATTFmcDeviceConfig turns get and set
 * calls into TelephonyClient requests and picks the tuple-based or selection-based API by client
 * version. When the matching event flags are on, it caches the active device and the device list.
 * The EventFilter setter queues UpdateEventFilter, which enables server events and seeds the
 * device cache through FireDeviceChanged. Change notifications go through the same m_eventQueue.
 * WaitDeviceActivationAsync watches line and phone changes until the FMC feature matches the
 * configured device.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Fmc
{
    public class ATTFmcDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Used when only a device type is known: the ringing types copy the device type and
        /// softphone parallel ringing is reported as false on both sides.
        /// </summary>
        internal ATTFmcDeviceEventArgs(ATTFmcDeviceTypes a_newFmcDevice, ATTFmcDeviceTypes a_oldFmcDevice, bool a_newFollowMe, bool a_oldFollomMe)
        {
            NewFmcDevice = a_newFmcDevice;
            NewFmcDeviceRinging = a_newFmcDevice;
            OldFmcDevice = a_oldFmcDevice;
            OldFmcDeviceRinging = a_oldFmcDevice;
            NewSoftponeParallelRinging = false;
            OldSoftponeParallelRinging = false;
            NewFollowMe = a_newFollowMe;
            OldFollowMe = a_oldFollomMe;
        }
        /// <summary>
        /// Null selections are replaced by ATTFmcDeviceSelection.Empty, so every property is filled
        /// even when there was no previous device.
        /// </summary>
        internal ATTFmcDeviceEventArgs(ATTFmcDeviceSelection a_newFmcDevice, ATTFmcDeviceSelection a_oldFmcDevice)
        {
            if (a_newFmcDevice == null)
                a_newFmcDevice = ATTFmcDeviceSelection.Empty;
            if (a_oldFmcDevice == null)
                a_oldFmcDevice = ATTFmcDeviceSelection.Empty;
            NewFmcDevice = a_newFmcDevice.Type;
            OldFmcDevice = a_oldFmcDevice.Type;
            NewFmcDeviceRinging = a_newFmcDevice.GetRingingTypes();
            OldFmcDeviceRinging = a_oldFmcDevice.GetRingingTypes();
            NewSoftponeParallelRinging = a_newFmcDevice.IsSoftponeParallelRinging;
            OldSoftponeParallelRinging = a_oldFmcDevice.IsSoftponeParallelRinging;
            NewFollowMe = a_newFmcDevice.GetFollowMe();
            OldFollowMe = a_oldFmcDevice.GetFollowMe();
        }

        public ATTFmcDeviceTypes NewFmcDevice { get; private set; }
        public ATTFmcDeviceTypes OldFmcDevice { get; private set; }
        public ATTFmcDeviceTypes NewFmcDeviceRinging { get; private set; }
        public ATTFmcDeviceTypes OldFmcDeviceRinging { get; private set; }
        public bool NewSoftponeParallelRinging { get; private set; }
        public bool OldSoftponeParallelRinging { get; private set; }
        public bool NewFollowMe { get; private set; }
        public bool OldFollowMe { get; private set; }
        public override string ToString()
        {
            return $"ATTFmcDeviceEventArgs: FmcDevice={OldFmcDevice}->{NewFmcDevice}, FollowMe={OldFollowMe}->{NewFollowMe}, SoftphoneParallelRinging={OldSoftponeParallelRinging}->{NewSoftponeParallelRinging}";
        }
    }

    public class ATTFmcDeviceConfig
    {
        /// <summary>
        /// Used by WaitDeviceActivationAsync when no timeout is given.
        /// </summary>
        private static readonly TimeSpan s_defaultDeviceActivationTimeout = TimeSpan.FromMilliseconds(5000);

        private readonly IntCltConnection Root;
        private readonly IntVirtualLine m_virtualLine;
        /// <summary>
        /// Held as an int so the flag enum can be swapped with Interlocked.CompareExchange.
        /// </summary>
        private int m_eventFilter;
        /// <summary>
        /// Cached active device; it is only filled while DeviceChange events are enabled and
        /// cleared by ResetEventData when they are not.
        /// </summary>
        private ATTFmcDeviceSelection m_activeDevice;
        private ATTFmcDeviceList m_activeDeviceList;
        public event EventHandler<ATTFmcDeviceEventArgs> OnDeviceChanged;
        public event EventHandler<EventArgs> OnDeviceListChanged;
        /// <summary>
        /// Runs filter updates and event invocations one after another, away from the caller of the
        /// setter.
        /// </summary>
        ATTaskQueueEx m_eventQueue = new ATTaskQueueEx();

        internal ATTFmcDeviceConfig(IntCltConnection a_root, IntVirtualLine a_virtualLine)
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));
            if (a_virtualLine == null)
                throw new ArgumentNullException(nameof(a_virtualLine));
            Root = a_root;
            m_virtualLine = a_virtualLine;
        }

        public IATTConnection Connection => Root;
        public IATTVirtualLine VirtualLine => m_virtualLine;

        public ATTFmcConfigEvents EventFilter
        {
            // Does nothing when the connection is not the owner of this virtual line; the false
            // argument asks ACOwner for a result instead of the single-argument form used
            // elsewhere.
            set
            {
                if (!Root.ACOwner(VirtualLine.Guid, false))
                    return;
                // Stores the new value and returns the earlier one; work is only done when it
                // differed, so setting the same filter twice queues one update.
                if (Interlocked.CompareExchange(ref m_eventFilter, (int)value, m_eventFilter) != (int)value)
                {
                    ResetEventData(value);
                    m_eventQueue.EnqueueAction(() => UpdateEventFilter());
                }
            }
            get => (ATTFmcConfigEvents)m_eventFilter;
        }

        /// <summary>
        /// Drops each cache whose event flag is off, because without change events nothing would
        /// invalidate it.
        /// </summary>
        private void ResetEventData(ATTFmcConfigEvents a_eventFilter)
        {
            if ((a_eventFilter & ATTFmcConfigEvents.DeviceChange) == 0)
                m_activeDevice = null;
            if ((a_eventFilter & ATTFmcConfigEvents.DeviceListChange) == 0)
                m_activeDeviceList = null;
        }

        /// <summary>
        /// Reads EventFilter when it runs, not when it was queued, so a burst of setter calls ends
        /// with the server holding the latest value.
        /// </summary>
        private void UpdateEventFilter()
        {
            var newVal = EventFilter;
            try
            {
                Root.TelephonyClient.EnableFmcConfigEvents(newVal, null);
                ResetEventData(newVal);
                if (newVal.HasFlag(ATTFmcConfigEvents.DeviceChange))
                {
                    ATTFmcDeviceSelection activeDevice = null;
                    // Older clients only know the tuple form of the device, which is converted
                    // into a selection.
                    if (Root.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.AST_7_7)
                    {
                        Tuple<ATTFmcDeviceTypes, bool> device;
                        Root.TelephonyClient.GetFmcDevice(m_virtualLine.GuidStr, out device);
                        activeDevice = ATTFmcDeviceSelection.Convert(device);
                    }
                    else
                    {
                        Root.TelephonyClient.GetFmcDevice(m_virtualLine.GuidStr, out activeDevice);
                    }
                    // Seeds m_activeDevice, so later GetDevice and GetDeviceSelection calls can
                    // answer from the cache.
                    FireDeviceChanged(activeDevice);
                }
            }
            catch
            {
                // A failure while enabling events or reading the device is swallowed; the caches
                // are reset for the current filter so that stale data is not served.
                ResetEventData(newVal);
            }
        }

        /// <summary>
        /// Answers from the cached selection when there is one; otherwise it asks the server every
        /// time and does not store the result.
        /// </summary>
        public Tuple<ATTFmcDeviceTypes, bool> GetDevice()
        {
            Root.ACOwner(VirtualLine.Guid);

            var activeDevice = m_activeDevice;
            if (activeDevice != null)
                return ATTFmcDeviceSelection.Convert(activeDevice);

            Tuple<ATTFmcDeviceTypes, bool> device;
            Root.TelephonyClient.GetFmcDevice(m_virtualLine.GuidStr, out device);
            return device;
        }

        /// <summary>
        /// Same cache as GetDevice, but it keeps the full selection, including ringing types and
        /// parallel ringing, on newer clients.
        /// </summary>
        public ATTFmcDeviceSelection GetDeviceSelection()
        {
            Root.ACOwner(VirtualLine.Guid);

            var activeDevice = m_activeDevice;
            if (activeDevice != null)
                return activeDevice;

            if (Root.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.AST_7_7)
            {
                return ATTFmcDeviceSelection.Convert(GetDevice());
            }
            else
            {
                Root.TelephonyClient.GetFmcDevice(m_virtualLine.GuidStr, out activeDevice);
                return activeDevice;
            }
        }

        /// <summary>
        /// Sends the chosen device to the server and reports the device the server returns, which
        /// may differ from the request.
        /// </summary>
        public void SetDevice(ATTFmcDeviceTypes a_fmcDevice, bool? a_followMe = default(bool?), bool a_setUserMainLine = true, bool? a_softphoneParallelRinging = default(bool?))
        {
            Root.ACOwner(VirtualLine.Guid);

            // EMPTY would turn FMC off, which goes through DisableDevice instead.
            if (a_fmcDevice == ATTFmcDeviceTypes.EMPTY)
                throw new ArgumentOutOfRangeException(nameof(a_fmcDevice), "Use DisableDevice to disabe FMC");

            string opts = null;
            // Asks the server to make this virtual line the user's main line as part of the same
            // request.
            if (a_setUserMainLine)
                ATTCltRoot.AddOptionString(ref opts, "UserMainLine", m_virtualLine.GuidStr);

            ATTFmcDeviceSelection activeDevice;
            ATGuid? newUserMainLine;
            if (Root.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.AST_7_7)
            {
                Tuple<ATTFmcDeviceTypes, bool> device;
                Root.TelephonyClient.SetFmcDevice(m_virtualLine.GuidStr, a_fmcDevice, a_followMe, opts, null, out device, out newUserMainLine, null);
                activeDevice = ATTFmcDeviceSelection.Convert(device);
            }
            else
            {
                ATTFmcDeviceTypes? activeDevices = default(ATTFmcDeviceTypes?);
                // Parallel ringing only applies to softphone types; for example SOFTPHONE with
                // a_softphoneParallelRinging true sends SOFTPHONE | SOFTPHONE_MOBILE as active
                // devices, while a null or false flag sends no active devices. Older clients
                // ignore this argument.
                if ((a_softphoneParallelRinging ?? false) && a_fmcDevice.IsSoftphoneType())
                {
                    activeDevices = ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE;
                }
                var fmcDevice = new ATTFmcDeviceSelection(a_fmcDevice, a_followMe, activeDevices);
                Root.TelephonyClient.SetFmcDevice(m_virtualLine.GuidStr, fmcDevice, opts, null, out activeDevice, out newUserMainLine, null);
            }

            // The server reports the main line it now uses, and the virtual line updates its flags
            // to match.
            if (newUserMainLine != null)
                m_virtualLine.SetUserMainLineFlags(newUserMainLine.Value);

            FireDeviceChanged(activeDevice);
        }

        /// <summary>
        /// Sets the device to EMPTY through the tuple API for every client version, and can move
        /// the user main line to another line at the same time.
        /// </summary>
        public void DisableDevice(IATTVirtualLine a_setUserMainLine = null)
        {
            Root.ACOwner(VirtualLine.Guid);

            string opts = null;
            if (a_setUserMainLine != null)
            {
                // The new main line must share this line's parent.
                if (a_setUserMainLine.Parent != VirtualLine.Parent)
                    throw new ArgumentOutOfRangeException(nameof(a_setUserMainLine), "Different parent for UserMainLine");

                ATTCltRoot.AddOptionString(ref opts, "UserMainLine", a_setUserMainLine.Guid.ToString());
            }

            Tuple<ATTFmcDeviceTypes, bool> device;
            ATGuid? newUserMainLine;
            Root.TelephonyClient.SetFmcDevice(m_virtualLine.GuidStr, ATTFmcDeviceTypes.EMPTY, false, opts, null, out device, out newUserMainLine, null);
            if (newUserMainLine != null)
                m_virtualLine.SetUserMainLineFlags(newUserMainLine.Value);
            FireDeviceChanged(ATTFmcDeviceSelection.Convert(device));
        }

        public ATTFmcDeviceList GetDeviceList()
        {
            Root.ACOwner(VirtualLine.Guid);
            var activeDeviceList = m_activeDeviceList;
            if (activeDeviceList != null)
                return activeDeviceList;

            Root.TelephonyClient.GetFmcDeviceList(m_virtualLine.GuidStr, out activeDeviceList);
            // The fetched list is only cached while list-change events are on, since
            // FireDeviceListChanged is what clears it.
            if (EventFilter.HasFlag(ATTFmcConfigEvents.DeviceListChange))
                m_activeDeviceList = activeDeviceList;
            return activeDeviceList;
        }

        /// <summary>
        /// The cache is not touched here; a server list-change event, if enabled, clears it through
        /// FireDeviceListChanged.
        /// </summary>
        public void SetDeviceList(ATTFmcDeviceList a_deviceList)
        {
            Root.ACOwner(VirtualLine.Guid);

            if (a_deviceList == null)
                throw new ArgumentNullException(nameof(a_deviceList));
            Root.TelephonyClient.SetFmcDeviceList(m_virtualLine.GuidStr, a_deviceList, null, null);
        }

        /// <summary>
        /// Completes with true once the line's FMC feature matches the configured device, or false
        /// on timeout or when the device cannot be checked. An exception raised while checking is
        /// rethrown from the awaited task.
        /// </summary>
        public async Task<bool> WaitDeviceActivationAsync(TimeSpan? a_timeout = null, bool? a_softphoneAnyActive = null, ATGuid? a_softphoneGuidActive = null)
        {
            var device = GetDevice();
            if (device == null)
                return false;

            // Finds the device list entry for the active device type; its CallNumber is what a
            // non-softphone FMC number must match.
            var deviceData = GetDeviceList()?.GetList(true).FirstOrDefault(d => d.Item1 == device.Item1);
            if (device.Item1 != ATTFmcDeviceTypes.EMPTY)
            {
                // A real device needs a list entry, and a non-softphone device also needs a call
                // number; without one there is nothing to compare.
                if (deviceData == null || (!device.Item1.IsSoftphoneType() && string.IsNullOrEmpty(deviceData.Item2.CallNumber)))
                    return false;
            }
            var fmcLine = m_virtualLine.GetAt<IATTLine>();
            if (fmcLine?.IsInService != true)
                return false;

            IATTPhone fmcPhone = null;
            // Softphones also need the line's phone in service, so its state changes are watched
            // as well.
            if (device.Item1.IsSoftphoneType())
            {
                fmcPhone = fmcLine.Phone;
            }

            if (a_timeout == null)
                a_timeout = s_defaultDeviceActivationTimeout;

            var tcs = new TaskCompletionSource<bool>();
            // Only FMC number feature changes on the line lead to a new check.
            ATTOnLineChangeEventHandler lineHandler = (a_line, a_nNewState, a_nOldState, a_nLineChange, a_nChangedFeatures) =>
            {
                if (a_nChangedFeatures.HasFlag(enumFeatures.FEATURE_FMC_NUMBER))
                    checkDevice();
            };
            EventHandler<ATTPhoneEventArgs> phoneHandler = (sender, e) =>
            {
                if (e.Change.HasFlag(enumPhoneChange.PC_STATE))
                    checkDevice();
            };

            // Runs on every relevant event and once directly; TrySetResult and TrySetException let
            // only the first outcome count.
            void checkDevice()
            {
                try
                {
                    var fmc = fmcLine.GetFeatureFmc();
                    if (fmc == null)
                        return;

                    // For a disabled device, success means the FMC feature is off.
                    if (device.Item1 == ATTFmcDeviceTypes.EMPTY)
                    {
                        if (fmc.State == enumFeatureStates.FEATURESTATE_OFF)
                            tcs.TrySetResult(true);
                        return;
                    }
                    if (fmc.State != enumFeatureStates.FEATURESTATE_ON)
                        return;
                    // Follow-me on the line must match the setting read from the device.
                    if (device.Item2 != fmc.FollowMe)
                        return;
                    if (device.Item1.IsSoftphoneType())
                    {
                        if (!fmc.Softphone)
                            return;
                        if (fmcPhone?.IsInService != true)
                        {
                            return;
                        }

                        // A specific softphone client id, when given, has to be listed; otherwise
                        // a_softphoneAnyActive true needs at least one connected client. With
                        // neither, an in-service phone is enough.
                        if (a_softphoneGuidActive != null)
                        {
                            if (fmc.SoftphoneClientIdentities?.ContainsKey(a_softphoneGuidActive.Value.Guid) != true)
                            {
                                return;
                            }
                        }
                        else if (a_softphoneAnyActive == true)
                        {
                            if (fmc.SoftphoneClientCount <= 0)
                            {
                                return;
                            }
                        }

                        tcs.TrySetResult(true);
                        return;
                    }
                    // A non-softphone device counts as active only when the feature is not in
                    // softphone mode and its FMC number equals the list entry's call number.
                    if (fmc.Softphone)
                        return;
                    if (!fmc.FmcNumber.Equals(deviceData.Item2.CallNumber))
                        return;

                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }

            try
            {
                // Handlers are added before the first check, so a change between the check and the
                // wait is not lost.
                fmcLine.OnLineChange += lineHandler;
                if (fmcPhone != null)
                {
                    fmcPhone.OnPhoneChange += phoneHandler;
                }
                checkDevice();

                await Task.WhenAny(Task.Delay(a_timeout.Value), tcs.Task).ContinueWithThreadPool();
                // After the timeout the task completes with false unless it already finished.
                tcs.TrySetResult(false);
            }
            finally
            {
                fmcLine.OnLineChange -= lineHandler;
                if (fmcPhone != null)
                {
                    fmcPhone.OnPhoneChange -= phoneHandler;
                }
            }

            // Awaited after the handlers are removed, which yields true, false or the exception
            // recorded by checkDevice.
            return await tcs.Task.ContinueWithThreadPool();
        }

        /// <summary>
        /// Null devices are ignored, and nothing is cached or raised unless DeviceChange events are
        /// enabled.
        /// </summary>
        internal void FireDeviceChanged(ATTFmcDeviceSelection a_activeDevice)
        {
            if (a_activeDevice == null)
                return;
            if (EventFilter.HasFlag(ATTFmcConfigEvents.DeviceChange))
            {
                if (m_activeDevice == null)
                    m_activeDevice = Interlocked.CompareExchange(ref m_activeDevice, ATTFmcDeviceSelection.Empty, null);
                // Stores the new device and gets the one it replaced.
                var oldDevice = Interlocked.CompareExchange(ref m_activeDevice, a_activeDevice, m_activeDevice);
                // An equal device raises no event, so repeated reports of the same selection stay
                // quiet.
                if (a_activeDevice.Equals(oldDevice))
                    return;
                if (oldDevice == null)
                    oldDevice = ATTFmcDeviceSelection.Empty;
                // The old device falls back to Empty so handlers always get two selections; the
                // handler runs later on m_eventQueue.
                m_eventQueue.EnqueueAction(() => ATCSServices.SaveInvoke(OnDeviceChanged, this, new ATTFmcDeviceEventArgs(a_activeDevice, oldDevice)));
            }
        }

        /// <summary>
        /// Clears the cached list so the next GetDeviceList call fetches it from the server, then
        /// queues the notification.
        /// </summary>
        internal void FireDeviceListChanged()
        {
            if (EventFilter.HasFlag(ATTFmcConfigEvents.DeviceListChange))
            {
                m_activeDeviceList = null;
                m_eventQueue.EnqueueAction(() => ATCSServices.SaveInvoke(OnDeviceListChanged, this, EventArgs.Empty));
            }
        }
    }
}
