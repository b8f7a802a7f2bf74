/*
 * Keeps the telephony component's list of selectable devices and its active device, and builds the
 * forwarding entries offered for a device. DoUpdateDevices loads devices from configuration when
 * the client is disconnected, or from the client's lines through GetRunningDevices, swaps them
 * into m_devices and then calls SetActiveDeviceAsync. SetActiveDeviceAsync checks the requested
 * device against m_devices, sends it to the client unless the request came from the server, and
 * stores its ID in roaming app data. It then refreshes forwarding and queues
 * HandleActiveDeviceChanged. GetForwarding builds an ordered list of follow-me, default, queue,
 * recent and active entries through the AddForwarding helpers.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.ClientConfig;
    using CALBEREL.Atlas.Config;
    using CALBEREL.Atlas.IM;
    using CALBEREL.Atlas.Journal;
    using CALBEREL.Atlas.MessageStore;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Conference;
    using CALBEREL.Atlas.Telephony.Fmc;
    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.UserPresence;
    using CALBEREL.Atlas.UserService;
    using CALBEREL.Common;
    using CALBEREL.XPhone.Model.Extensions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public partial class XPComponentTelephony : XPComponent
    {
        #region ActiveDevice
        #region Setter
        /// <summary>
        /// The argument is resolved by ID against m_devices, so the instance held in the list is
        /// what gets set. a_origin controls errors: only Origin.User throws XPException, and other
        /// origins return quietly. Origin.Server skips writing to the client, so a value reported
        /// by the server is only mirrored locally.
        /// </summary>
        private async Task SetActiveDeviceAsync(IXPDevice a_device, Origin a_origin, bool a_forceChanged = false, bool a_forceOnline = false, bool? a_overwriteFollowMe = null)
        {
            // Relies on the order of XPComponentState: any state beyond Stopping ends the call
            // without changes.
            if (State > XPComponentState.Stopping) { return; }
            XPDevice newDevice = null;
            bool newDeviceInvalidArgument = false;
            XPDevice oldDeviceActive = ActiveDevice as XPDevice;
            XPDevice oldDevice = null;
            bool connected = m_client.IsConnected;

            // get new
            if (a_device != null)
            {
                // A non-null argument whose ID is not in m_devices is an invalid argument, while a
                // null argument is allowed and clears the active device.
                newDevice = m_devices.FirstOrDefault(d => d.ID == a_device.ID);
                newDeviceInvalidArgument = newDevice == null;
            }

            // get old
            if (oldDeviceActive != null)
            {
                oldDevice = m_devices.FirstOrDefault(d => d.ID == oldDeviceActive.ID);
            }

            // a_forceOnline wins; otherwise the device counts as online only when it exists and is
            // in service. The result is compared with ActiveDeviceOnline further down to decide
            // whether the change handler must run.
            bool online = a_forceOnline;
            if (!online)
                online = newDevice != null && newDevice.IsInService;

            // trace
            XPLog.Telephony.TRACE(() => $"#DEVICE# origin={a_origin}, forceChanged={a_forceChanged}, forceOnline={a_forceOnline}->{online}, connected={connected}, {newDevice}, InvalidArgument={newDeviceInvalidArgument}, {a_device}");

            // invalid argument?
            if (newDeviceInvalidArgument)
            {
                if (a_origin == Origin.User)
                {
                    XPLog.Telephony.WARNING($"#DEVICE# Invalid device: {a_device}");
                    throw new XPException(new ArgumentOutOfRangeException("invalid device"));
                }
                return;
            }
            // invisible device?
            else if (newDevice != null && !newDevice.IsVisible)
            {
                if (a_origin == Origin.User)
                {
                    XPLog.Telephony.WARNING($"#DEVICE# Invalid hidden device: {a_device}");
                    throw new XPException(new ArgumentOutOfRangeException("invisible device"));
                }
                return;
            }

            // trace exception
            var traceException = new Lazy<Action<Exception>>(() => (Exception e)
                 => { XPLog.Telephony.ERROR("#DEVICE# Error while setting active device (origin={0}) to {1}: {2}", a_origin, newDevice, e); });

            // handle exceptions
            var handleException = new Lazy<Func<Exception, bool>>(() => (Exception e) =>
            {
                // Returns true only for a user request that already failed with an XPException, so
                // the caller rethrows it unchanged. Other user errors are wrapped with an offline
                // message if the device is not in service, or a general telephone message if it
                // is. Non-user origins return false, so the error is only logged.
                if (a_origin == Origin.User)
                {
                    if (e is XPException) { return true; }
                    if (!newDevice.IsInService)
                    {
                        throw new XPException(ResX.Ids_Ex_DeviceOffline, e, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsSystemFail | XPException.UXFeatureFlags.ProvidesActionOrHint);
                    }
                    else
                    {
                        throw new XPException(ResX.Ids_Ex_Telephone, e, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsSystemFail);
                    }
                }
                return false;
            });

            // set
            if (connected && newDevice != null && a_origin != Origin.Server)
            {
                try
                {
                    // FMC devices send their FMC type to the client along with
                    // a_overwriteFollowMe. With main line sync the client's MainLine becomes the
                    // device's line. Otherwise the FMC device is reset to EMPTY whenever the
                    // current main line is not an FMC line.
                    if (newDevice.Type == XPDeviceType.FMC)
                    {
                        var (type, isMobilOriginated) = newDevice.FmcDevice;
                        m_client.SetFmcDevice(type, a_overwriteFollowMe);
                    }
                    else if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync))
                    {
                        m_client.MainLine = newDevice.Line as IATTLine;
                    }
                    else if (!m_client.MainLine.IsFmcLine())
                    {
                        m_client.SetFmcDevice(ATTFmcDeviceTypes.EMPTY, null);
                    }
                }
                catch (Exception e)
                {
                    traceException.Value(e);
                    // Only FMC failures abort. The property goes back to the old device, or, if
                    // that changes nothing, a change notification with the unchanged value is
                    // raised so bindings show the old device again. Non-FMC failures fall through
                    // and the device is still set locally.
                    if (newDevice.Type == XPDeviceType.FMC)
                    {
                        if (!AutoSet(oldDevice, m_compareActiveDeviceByReference, ActiveDeviceProperty))
                            RaisePropertyChanged(ActiveDeviceProperty, oldDeviceActive, oldDeviceActive);

                        if (handleException.Value(e))
                        {
                            throw;
                        }
                        return;
                    }
                }
            }
            else if (a_origin == Origin.User && newDevice != null)
            {
                // Reached for a user request while the client is disconnected. The selection is
                // reverted as for an FMC failure, and nothing is saved or forwarded.
                XPLog.Telephony.WARNING($"#DEVICE# Setting device skipped: ActiveDeviceOnline={ActiveDeviceOnline}, connected={connected}: {newDevice}");

                if (!AutoSet(oldDevice, m_compareActiveDeviceByReference, ActiveDeviceProperty))
                    RaisePropertyChanged(ActiveDeviceProperty, oldDeviceActive, oldDeviceActive);
                return;
            }

            // changed is true only when AutoSet actually replaced the property value, compared by
            // reference or not according to m_compareActiveDeviceByReference.
            bool changed = AutoSet(newDevice, m_compareActiveDeviceByReference, ActiveDeviceProperty);
            // save
            try
            {
                var client = Root.GetComponent<XPComponentConfiguration>();
                // A null device is stored as ID 0. The snapshot is committed only when the stored
                // ID differs, so setting the same device again does not rewrite configuration.
                // Failures are only logged.
                int newID = newDevice != null ? a_device.ID : 0;
                if (client != null && client.AppDataRoaming.ActiveDevice != newID)
                {
                    var cp = client.AppDataRoaming.GetSnapshot();
                    cp.ActiveDevice = newID;
                    await cp.CommitChangesAsync(true).ContinueWithThreadPool();
                }
            }
            catch (Exception e)
            {
                traceException.Value(e);
            }

            // follow me
            try
            {
                // Forwarding is refreshed on the thread pool after the device is set, so it uses
                // the new device. Errors are logged, not passed on.
                await Task.Run(() => UpdateForwarding()).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                traceException.Value(e);
            }

            // HandleActiveDeviceChanged is queued on m_taskQueue and not awaited, so this method
            // can return before it runs. Example: the same device passed again, with online
            // unchanged and no force flag, queues nothing.
            try
            {
                // device changed?
                if (changed || a_forceChanged || online != ActiveDeviceOnline)
                {
                    m_taskQueue.EnqueueAction(() => HandleActiveDeviceChanged(newDevice)).Forget();
                }
                else
                {
                    // If nothing changed, no device is set, the client is connected and no device
                    // is visible, the component is still marked online.
                    if (newDevice == null && connected && CountVisibleDevices() == 0)
                    {
                        SetIsOnline(true, true);
                    }
                }
            }
            catch (Exception e)
            {
                traceException.Value(e);
            }
        }

        #endregion Setter
        #region Update  

        /// <summary>
        /// Returns a completed task when the component is stopping, or when configuration exists
        /// but has no Device section. The caller's member name is kept with the origin only for log
        /// output.
        /// </summary>
        private Task DoUpdateDevices(Origin a_origin, [CallerMemberName] string a_memberName = "")
        {
            if (State > XPComponentState.Stopping) { return Task.FromResult(false); }
            var origin = (origin: a_origin, memberName: a_memberName);

            var config = Root.GetComponent<XPComponentConfiguration>();
            List<XPDevice> configdevices = null;
            if (config != null)
            {
                if (config.Device == null)
                {
                    return Task.FromResult(false);
                }

                configdevices = config.Device.GetDevices();
            }

            // Offline path: keeps configured devices that have a display name and number and that
            // the template marks used and enabled. It swaps them into m_devices and restores the
            // active device saved in roaming app data.
            Func<Task> fnOffline = () =>
            {
                // build devices from configuration                
                configdevices = configdevices.Where(d => !string.IsNullOrEmpty(d.DisplayName) && !XPCallNumber.IsNullOrEmpty(d.DisplayNumber) && ConfigTemplate.IsDeviceUsed(d) && ConfigTemplate.IsDeviceEnabled(d)).ToList();
                m_devices.Swap(configdevices);

                XPLog.Telephony.INFO("Offline(origin={0}): Using devices from configuration", origin);

                return SetActiveDeviceAsync(configdevices.FirstOrDefault(d => d.ID == config.AppDataRoaming.ActiveDevice), a_origin);
            };

            if (!m_client.IsConnected)
            {
                return fnOffline();
            }
            // getting devices from server

            var runningDevices = GetRunningDevices();
            var serverdevices = runningDevices.Item1;
            var centerdevice = runningDevices.Item2;
            var activedevice = runningDevices.Item3;
            var serviceStatusInitialized = runningDevices.Item4;

            // GetRunningDevices reports this flag as true only when the client was connected both
            // before and after reading its lines, so a connection lost in between falls back to
            // configuration.
            if (!serviceStatusInitialized)
            {
                // we only have partial data and thus need to wait until these devices reported their ready status
                XPLog.Telephony.INFO("Offline(origin={0}, connected={1}): Some devices are still waiting on ServiceStatus", origin, serviceStatusInitialized);
                return fnOffline();
            }

            XPLog.Telephony.INFO("Online(origin={0}): Using devices from server, count={1}", origin, serverdevices.Count);
            // Server devices are filtered by the template and sorted. The running main device is
            // kept as active only if it is visible and survived the filter.
            var visibledevices = serverdevices.Where(x => ConfigTemplate.IsDeviceUsed(x) && ConfigTemplate.IsDeviceEnabled(x)).ToList();
            visibledevices.Sort(XPDeviceComparer.Default); // sorting is important for ATCHost.MainServiceConnection.RebuildService()
            XPDevice newActiveDevice = null;
            if (activedevice != null && activedevice.IsVisible && visibledevices.Contains(activedevice))
            {
                newActiveDevice = activedevice;
            }

            if (newActiveDevice != null)
            {
                XPLog.Telephony.INFO("Found active device {0} by RunningDevices", newActiveDevice);
            }
            else
            {
                XPLog.Telephony.WARNING("Initialized devices without active device");
            }

            // The conference device is added after sorting, so it always ends up last.
            if (ConfigTemplate.IsDeviceEnabled(centerdevice))
            {
                visibledevices.Add(centerdevice);
            }

            // The unfiltered server list is saved to configuration, which is what the offline path
            // reads later.
            m_devices.Swap(visibledevices);
            UpdateServiceStatus();

            if (config != null && config.Device != null)
            {
                config.Device.SaveDevices(serverdevices);
            }
            // forceChanged is true when filtering dropped the running main device, so the change
            // handler runs even though the property may end up null. forceOnline is set because
            // the data came from a connected client. ReportPendingCallsAndRooms runs once the set
            // task ends, whether it succeeded or faulted.
            return SetActiveDeviceAsync(newActiveDevice, a_origin, activedevice != newActiveDevice, true).ContinueWith(t =>
            {
                ReportPendingCallsAndRooms();
            });
        }

        /// <summary>
        /// With main line sync, or with no saved active device (ID 0), the virtual line's own flag
        /// decides. Otherwise the saved ID decides: if it is of FMC type, any FMC device matches;
        /// else only an exact ID match does. Example: saved ID of FMC type and an FMC device with
        /// another ID gives true.
        /// </summary>
        private bool IsUserMainLine(IATTVirtualLine a_vline, XPDevice a_device, XPComponentConfiguration a_config)
        {
            if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync) || a_config.AppDataRoaming.ActiveDevice == 0)
                return a_vline.UserMainLine;

            var devicetype = XPDevice.TypeFromID(a_config.AppDataRoaming.ActiveDevice);
            if (devicetype.HasValue && devicetype.Value == XPDeviceType.FMC && a_device.Type == XPDeviceType.FMC)
                return true;
            return a_device.ID == a_config.AppDataRoaming.ActiveDevice;
        }

        /// <summary>
        /// Returns the line devices, the conference device or null, the main device, and whether
        /// the client stayed connected. Lines are read in ChildIndex order. A CTI line gives one
        /// device and becomes main if it is the client's MainLine. An FMC line gives one device per
        /// entry in the client's FMC device list.
        /// </summary>
        private Tuple<List<XPDevice>, XPDevice, XPDevice, bool> GetRunningDevices()
        {
            var list = new List<XPDevice>();
            XPDevice mainDevice = null;
            bool isInitialized = m_client.IsConnected;

            foreach (var line in m_client.Lines.OrderBy(x => x.VirtualLine.ChildIndex))
            {
                if (line.IsCTILine())
                {
                    var newDevice = new XPDevice(this, line, Root.GetComponentThrow<XPComponentConfiguration>().Device);
                    if (mainDevice == null && m_client.MainLine == line)
                    {
                        mainDevice = newDevice;
                    }
                    list.Add(newDevice);
                }
                else if (line.IsFmcLine())
                {
                    var devices = m_client.FmcDevices;
                    var activeDevice = m_client.FmcDevice;
                    bool isMobileOriginated = false;
                    try
                    {
                        // Tests a bit of LineFlags to set isMobileOriginated, which selects the
                        // FMC entries to list. Any exception leaves it false.
                        isMobileOriginated = ((int)line.LineFlags & 0x10000) != 0;
                    }
                    catch
                    { }

                    if (devices != null)
                    {
                        foreach (var device in devices.GetList(isMobileOriginated))
                        {
                            var newDevice = new XPDevice(this, device.Item1, device.Item2, line);
                            if (activeDevice != null && activeDevice.Item1 == device.Item1)
                            {
                                // Without main line sync, the client's current FMC device becomes
                                // the main device even if a CTI device was already chosen. With
                                // sync, it does so only if no main device is set yet and this line
                                // is the client's MainLine.
                                if (!Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync) || (mainDevice == null && m_client.MainLine == line))
                                {
                                    mainDevice = newDevice;
                                }
                            }
                            list.Add(newDevice);
                        }
                    }
                }
            }

            // center
            XPDevice centerDevice = null;
            var conf = m_client.ConferenceLine;
            if (conf != null)
            {
                centerDevice = new XPDevice(this, conf);
            }
            return Tuple.Create(list, centerDevice, mainDevice, isInitialized && m_client.IsConnected);
        }

        #endregion Update
        #region Helper

        /// <summary>
        /// Matches by line GUID, type, number and name, never by ID, so a device rebuilt with a new
        /// ID can still be found.
        /// </summary>
        private static XPDevice QueryDevice(IEnumerable<XPDevice> a_devices, IXPDevice a_query)
        {
            if (a_query == null) { return null; }
            return QueryDevice(a_devices, null, a_query.LineGuid, a_query.Type, a_query.DisplayNumber.CallNumber, a_query.DisplayName);
        }

        /// <summary>
        /// A device must match every criterion that is given, and the first such device is
        /// remembered. When a name is given, an exact case-sensitive name match is returned at
        /// once; otherwise the first match is. Example: two devices with the same number named A
        /// and B; a query for B returns B, and a query for C returns the first one. Any exception
        /// returns null.
        /// </summary>
        private static XPDevice QueryDevice(IEnumerable<XPDevice> a_devices, int? a_id, ATGuid? a_lineGuid = null, XPDeviceType? a_type = null, ATTCallNumber a_displayNumber = null, string a_displayName = null)
        {
            try
            {
                XPDevice first = null;
                foreach (var device in a_devices)
                {
                    if (a_id.HasValue && device.ID != a_id.Value) { continue; }
                    if (a_lineGuid.HasValue && device.LineGuid != a_lineGuid.Value) { continue; }
                    if (a_type.HasValue && device.Type != a_type.Value) { continue; }
                    if (a_displayNumber != null && !device.DisplayNumber.NumberEquals(a_displayNumber)) { continue; }
                    {
                        if (first == null)
                        {
                            first = device;
                        }
                        if (a_displayName != null)
                        {
                            if (string.Equals(device.DisplayName, a_displayName))
                            {
                                return device;
                            }
                        }
                    }
                }
                return first;
            }
            catch { }
            return null;
        }
        #endregion Helper
        #endregion ActiveDevice

        #region Forwarding
        #region Getter

        /// <summary>
        /// Takes the first active entry of the default forwarding list, or null when no list can be
        /// built.
        /// </summary>
        private XPForwarding GetActiveForwarding(IXPDevice a_device)
        {
            var list = GetForwarding(a_device, true);
            if (list == null) { return null; }
            return list.FirstOrDefault(f => f.IsActive);
        }

        /// <summary>
        /// Returns null for a non-FMC device that is not the primary CTI device, and for any
        /// non-FMC device when a_onlyWhenActive is null. A primary CTI device, or no device at all,
        /// is replaced by the first FMC device in m_devices. A null a_onlyWhenActive is passed on
        /// as false.
        /// </summary>
        private List<XPForwarding> GetFollowMeForwarding(IXPDevice a_device = null, bool? a_onlyWhenActive = null)
        {
            if (a_device == null) { a_device = ActiveDevice; }

            if ((a_device != null && a_device.Type != XPDeviceType.FMC) && !a_device.IsPrimaryCTIDevice())
            {
                return null;
            }
            if ((a_device != null && a_device.Type != XPDeviceType.FMC) && a_onlyWhenActive == null)
            {
                return null;
            }

            if (a_device == null || a_device.Type != XPDeviceType.FMC)
            {
                a_device = m_devices.FirstOrDefault(d => d.Type == XPDeviceType.FMC);
            }

            return a_device == null ? null : XPForwarding.CreateFMCForwarding(this, a_device, m_client, a_onlyWhenActive.GetValueOrDefault());
        }

        #endregion Getter
        #region Add

        /// <summary>
        /// With a_active, an inactive item is dropped. An active follow-me entry already in the
        /// list whose mode is Off is switched off via SetFollowMeOff when the new item's mode is
        /// not Off, and the list is checked again. Any other active entry already present stops the
        /// new item from being added.
        /// </summary>
        private static void AddForwarding(ref List<XPForwarding> a_list, XPForwarding a_item, bool a_front = false, bool a_active = false)
        {
            if (a_item == null)
            {
                return;
            }
            if (a_active)
            {
                if (!a_item.IsActive)
                    return;

                XPForwarding oldActiveForwarding = a_list?.FirstOrDefault(x => x?.IsActive ?? false);
                for (XPForwarding x = oldActiveForwarding; x != null; x = (a_list?.FirstOrDefault(y => y?.IsActive ?? false)))
                    if (x.IsFollowMe && x.ForwardMode == ATTSimpleForwardMode.Off && a_item.ForwardMode != ATTSimpleForwardMode.Off)
                        x.SetFollowMeOff(false);
                    else
                        return;
            }
            // The list is created on first use, so callers start with null and get null back if
            // nothing was added.
            if (a_list == null)
            {
                a_list = new List<XPForwarding>() { a_item };
                return;
            }
            if (a_front)
            {
                a_list.Insert(0, a_item);
            }
            else
            {
                a_list.Add(a_item);
            }
        }

        /// <summary>
        /// Appends a whole range, creating the list from it when the list is still null. A null
        /// range leaves the list untouched.
        /// </summary>
        private static void AddForwarding(ref List<XPForwarding> a_list, IEnumerable<XPForwarding> a_range)
        {
            if (a_range == null) { return; }
            if (a_list == null)
            {
                a_list = new List<XPForwarding>(a_range);
                return;
            }
            a_list.AddRange(a_range);
        }

        /// <summary>
        /// Adds a Busy default forwarding for each of the user's numbers whose type is in
        /// ignoreTypes, ordered by type. Numbers with the same GetCnoHash for the device's line are
        /// added only once.
        /// </summary>
        private void AddDefaultForwarding(ref List<XPForwarding> a_list, IXPDevice a_device, XPComponentConfiguration a_config)
        {
            if (a_device == null || a_config == null)
            {
                return;
            }
            var ignoreTypes = new List<XPCallNumberType>() { XPCallNumberType.Office, XPCallNumberType.Mobile, XPCallNumberType.HomeOffice, XPCallNumberType.Voicemail };
            var numbers = a_config.Self.CallNumbers.Where(x => ignoreTypes.Contains(x.Type)).OrderBy(x => x.Type);
            HashSet<string> added = new HashSet<string>();
            foreach (var x in numbers)
            {
                if (added.Add(x.CallNumber.GetCnoHash(a_device.Line)))
                    AddForwarding(ref a_list, XPForwarding.CreateDefaultForwarding(this, a_device, ATTSimpleForwardMode.Busy, x, true));
            }
        }

        /// <summary>
        /// Returns null when there is no device, the client is disconnected, or the device's line
        /// is missing or out of service. a_default picks the default menu; otherwise the custom
        /// list is built.
        /// </summary>
        private List<XPForwarding> GetForwarding(IXPDevice a_device, bool a_default)
        {
            if (a_device == null || !m_client.IsConnected || a_device.Line == null || !a_device.Line.IsInService)
            {
                return null;
            }

            var activeFwding = XPForwarding.CreateCTIForwarding(this, a_device);

            List<XPForwarding> followMeFwding = null;
            List<XPForwarding> mergedList = null;
            var config = Root.GetComponent<XPComponentConfiguration>();
            if (a_default)
            {
                followMeFwding = GetFollowMeForwarding(a_device);
            }
            if (a_device.EnableCTIForwarding())
            {
                // Default CTI menu: a follow-me list whose first entry is Busy goes first.
                // Otherwise an Off entry is added when the device has a current CTI forwarding.
                if (a_default)
                {
                    // default
                    if (followMeFwding != null && followMeFwding[0].ForwardMode == ATTSimpleForwardMode.Busy)
                    {
                        AddForwarding(ref mergedList, followMeFwding);
                    }
                    else if (activeFwding != null)
                    {
                        AddForwarding(ref mergedList, XPForwarding.CreateCTIForwarding(this, a_device, ATTSimpleForwardMode.Off));
                    }

                    // The order is default numbers, forward to queue, separator, the current
                    // active entry (only if it is active and allowed by AddForwarding), then
                    // recent forwardings.
                    if (activeFwding != null)
                    {
                        AddDefaultForwarding(ref mergedList, a_device, config);
                        AddForwarding(ref mergedList, XPForwarding.CreateCTIForwarding(this, a_device, ATTSimpleForwardMode.ForwardQueue));
                        AddForwarding(ref mergedList, XPForwarding.SeperatorRecentForwarding); // sep
                        AddForwarding(ref mergedList, activeFwding, false, true);
                        AddForwarding(ref mergedList, XPForwarding.CreateRecentForwarding(this, a_device, config?.ClientData.RecentForwarding));
                    }

                }
                else
                {
                    // custom
                    if (activeFwding != null)
                    {
                        // The custom list is told whether a forwarding is currently on. The active
                        // entry is inserted at the front, ahead of the custom, separator and
                        // recent entries.
                        var customFwding = XPForwarding.CreateCustomForwarding(this, a_device, activeFwding.ForwardMode != ATTSimpleForwardMode.Off);
                        if (customFwding != null)
                        {
                            AddForwarding(ref mergedList, customFwding);
                            AddForwarding(ref mergedList, XPForwarding.SeperatorRecentForwarding); // sep
                            AddForwarding(ref mergedList, XPForwarding.CreateRecentForwarding(this, a_device, config?.ClientData.RecentForwarding));
                            AddForwarding(ref mergedList, activeFwding, true, true);
                        }
                    }


                }
            }
            else if (a_device.Type == XPDeviceType.FMC)
            {
                // FMC default menu: the follow-me entries, then the entries of the primary CTI
                // device, built in the same order as the CTI default menu.
                if (a_default)
                {
                    // fmc default
                    AddForwarding(ref mergedList, followMeFwding);

                    var cti = m_devices.FirstOrDefault(d => d.IsPrimaryCTIDevice());
                    if (cti != null)
                    {
                        activeFwding = XPForwarding.CreateCTIForwarding(this, cti, null, false);
                        if (activeFwding != null)
                        {
                            AddDefaultForwarding(ref mergedList, cti, config);
                            AddForwarding(ref mergedList, XPForwarding.CreateCTIForwarding(this, cti, ATTSimpleForwardMode.ForwardQueue));
                            AddForwarding(ref mergedList, XPForwarding.SeperatorRecentForwarding); // sep
                            AddForwarding(ref mergedList, activeFwding, false, true);
                            AddForwarding(ref mergedList, XPForwarding.CreateRecentForwarding(this, cti, config?.ClientData.RecentForwarding));
                        }
                    }
                }
            }

            // Entries that factories returned as null are removed, and a trailing separator is
            // dropped. Example: with no recent forwardings the separator would be last, so it
            // goes.
            if (mergedList != null)
            {
                mergedList.RemoveAll(f => f == null);

                if (mergedList.Last() == XPForwarding.SeperatorRecentForwarding)
                    mergedList.RemoveAt(mergedList.Count - 1);
            }
            return mergedList;
        }
        #endregion
        #endregion Forwarding
    }
};
