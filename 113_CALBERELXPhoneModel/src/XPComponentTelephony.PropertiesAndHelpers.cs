/*
 * Supplies the telephony component's shared helpers: observable property descriptors, shared
 * timing constants, and routines that resolve devices to CTI lines, read softphone registry
 * settings and check partner numbers. It also syncs a line's dial parameter into roaming
 * configuration, replays calls and conference rooms that arrived before their device existed,
 * reacts to call center changes, and tears down subscriptions on dispose. Pending calls and rooms
 * go back into the same add handlers (m_client_OnCallAdd, m_client_OnConferenceRoomAdd) once a
 * device in m_devices owns their line. Active-device changes are delayed and then serialized
 * through m_taskQueue.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0060 // Unused parameters
#pragma warning disable IDE0060 // Unused parameters
#pragma warning disable IDE0019 // Use pattern matching
#pragma warning disable RCS1163 // Unused parameter

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;
using Microsoft.Win32;
using CALBEREL.Atlas.ClientConfig;

namespace CALBEREL.XPhone.Model
{
    #region XPComponentTelephony

    public partial class XPComponentTelephony : XPComponent
    {
        #region properties

        private static readonly TimeSpan s_agentONDRingDelay = TimeSpan.FromSeconds(5);

        #endregion properties

        #region observable properties

        /// <summary>
        /// Each descriptor is built from a lambda selecting the property it describes; the first
        /// flag is true for scalar state and false only for the collection-like members Devices,
        /// Forwarding, DeviceAuthentication and Calls.
        /// </summary>
        public static readonly ATPropertyInfo ActiveDeviceProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.ActiveDevice, true, false);

        public static readonly ATPropertyInfo ActiveForwardingProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.ActiveForwarding, true, false);

        public static readonly ATPropertyInfo IsOnlineProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.IsOnline, true, false);

        public static readonly ATPropertyInfo IsOnlineChangedProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.IsOnlineChanged, true, false);

        public static readonly ATPropertyInfo IsOnlinePendingProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.IsOnlinePending, true, false);

        public static readonly ATPropertyInfo ActiveDeviceOnlineProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.ActiveDeviceOnline, true, false);

        public static readonly ATPropertyInfo AgentStateProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.AgentState, true, false);

        public static readonly ATPropertyInfo AgentProviderProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.AgentProvider, true, false);

        public static readonly ATPropertyInfo ActiveDeviceAuthenticationProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.ActiveDeviceAuthentication, true, false);

        public static readonly ATPropertyInfo DevicesProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.Devices, false, false);

        public static readonly ATPropertyInfo ForwardingProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.Forwarding, false, false);

        public static readonly ATPropertyInfo DeviceAuthenticationProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.DeviceAuthentication, false, false);

        public static readonly ATPropertyInfo AgentONDNumberProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.AgentONDNumber, true, false);

        public static readonly ATPropertyInfo CallsProperty = ATPropertyInfo.Create((XPComponentTelephony c) => c.Calls, false, false);

        #endregion observable properties

        #region pending calls

        /// <summary>
        /// Call this after m_devices changes; any exception is logged rather than rethrown.
        /// </summary>
        private void ReportPendingCallsAndRooms()
        {
            try
            {
                if (m_pendingCalls.Count > 0)
                {
                    // The loop iterates a ToList snapshot so entries can be removed from
                    // m_pendingCalls while iterating; a pass ends at the first entry whose line
                    // has no device yet, and the remaining entries wait for a later call.
                    foreach (var args in m_pendingCalls.ToList())
                    {
                        //test if call is still open, otherwise remove it from pending calls
                        if (!args.Line.IsOpen || !args.Line.IsInService) { m_pendingCalls.Remove(args); break;}

                        //test if we have a UI for the device yet
                        if (!m_devices.Any(x => x.Line == args.Line)) break;

                        // The entry is removed before re-dispatch so the add handler cannot see it
                        // as still pending.
                        m_pendingCalls.Remove(args);

                        // Only calls that have no XPCall extension yet and are not idle are
                        // replayed, so a call that ended or was already wrapped is dropped
                        // silently.
                        if (args.Call.Extensions.Find<XPCall>() == null && !args.Call.IsIdle)
                            m_client_OnCallAdd(m_client, args);
                    }
                }

                if (m_pendingRooms.Count > 0)
                {
                    // Rooms are kept as (line, room) tuples; Item1 is the line that decides
                    // readiness and Item2 is the room that is re-dispatched, using the same
                    // snapshot-and-stop logic as the calls above.
                    foreach (var tuple in m_pendingRooms.ToList())
                    {
                        //test if room is still open, otherwise remove it from pending rooms
                        if (!tuple.Item1.IsOpen || !tuple.Item1.IsInService) { m_pendingRooms.Remove(tuple); break; }

                        //test if we have a UI for the device yet
                        if (!m_devices.Any(x => x.Line == tuple.Item1)) break;

                        m_pendingRooms.Remove(tuple);

                        // A room is replayed only if it has no ATTConferenceRoomCommands extension
                        // yet and its data is not closed.
                        if (tuple.Item2.Data.Extensions.Find<ATTConferenceRoomCommands>() == null && !tuple.Item2.Data.IsClosed)
                            m_client_OnConferenceRoomAdd(m_client, tuple.Item2);
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }
        }
        #endregion pending calls

        /// <summary>
        /// Sync dialparam to config, if changed
        /// </summary>
        /// <returns>DialParam or null, if something went wrong</returns>
        private async Task<string> SyncDialParam(IATTLine a_line, bool a_syncConfig = true)
        {
            // A null line is a caller error and is thrown before the try block, so it is not
            // swallowed like the failures below.
            if (a_line == null) throw new ArgumentNullException(nameof(a_line));

            try
            {
                var configuration = Root.GetComponent<XPComponentConfiguration>();
                if (configuration != null)
                {
                    // An empty or null dial parameter ends with a warning and a null result;
                    // configuration is never written with an empty value.
                    var dialparam = a_line.GetDialParam();
                    if (!string.IsNullOrEmpty(dialparam))
                    {
                        //Replace tab char with space, since DialParam is not allowed to contain tabs on Premium1
                        dialparam = dialparam.Replace('\t', ' ');

                        // With a_syncConfig false the cleaned value is still returned, but
                        // configuration is not touched. Example: a line value "0\t9" becomes "0 9"
                        // and is committed only when it differs from the stored DialParam.
                        if (a_syncConfig)
                        {
                            //save to config if dialparam has changed
                            if (!string.Equals(configuration.AppDataRoaming.DialParam, dialparam))
                            {
                                var config = configuration.AppDataRoaming.GetSnapshot();
                                config.DialParam = dialparam;
                                await config.CommitChangesAsync().ContinueWithThreadPool(false);
                                // The cached default is cleared only after a successful commit, so
                                // the next lookup rebuilds it from the new configuration value.
                                m_defaultDialParam = null; //null cached defaultDialParam
                                XPLog.Telephony.INFO(() => "Sync finished: " + dialparam);
                            }
                            else
                            {
                                XPLog.Telephony.INFO(() => "Sync skipped: nothing has changed");
                            }
                        }
                        return dialparam;
                    }
                    else
                    {
                        XPLog.Telephony.WARNING(() => "Failed: Line.GetDialParam()=null");
                    }
                }
                else
                {
                    XPLog.Telephony.WARNING(() => "Failed: XPComponentConfiguration=null");
                }
            }
            catch (Exception e)
            {
                // Failures from the commit or the line are logged and give a null result, the same
                // as a missing configuration component.
                XPLog.Telephony.ERROR(() => $"Failed: {e}");
            }
            return null;
        }

        private async Task<bool> IsValidPartnerNumber(ATTCallNumber a_number)
        {
            // Empty numbers and a missing contacts component count as valid, so validation never
            // blocks when it cannot look anything up.
            if (ATTCallNumber.IsNullOrEmpty(a_number)) return true;
            var component = Root.GetComponent<XPComponentContacts>();
            if (component == null) return true;
            var type = await component.SearchNumberTypeAsync(ATTCallNumber.ToUri(a_number), CancellationToken.None).ContinueWithThreadPool(false);
            // Only numbers the contacts search classifies as AnyDevice or Voicemail are rejected;
            // every other type, including unknown ones, passes.
            var valid = type != XPCallNumberType.AnyDevice && type != XPCallNumberType.Voicemail;
            if (!valid)
            {
                XPLog.Telephony.TRACE(() => $"Invalid PartnerNumber: {ATTCallNumber.Trace(a_number)}, type={type}");
            }
            return valid;
        }

        private T GetSoftphoneSetting<T>(string a_name, T a_default = default(T))
        {
            try
            {
                // Values come from the current user's Softphone key; a missing key, a missing
                // value or any exception, including a failed cast, returns a_default.
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\Softphone"))
                {
                    if (key != null)
                    {
                        var value = key.GetValue(a_name);
                        if (value != null)
                        {
                            if (typeof(T) == typeof(string)) return (T)(object)value.ToString();
                            if (typeof(T) == typeof(bool))
                            {
                                // Booleans may be stored as text ("True" or "False") or as a
                                // DWORD, where any nonzero value such as 1 gives true; any other
                                // stored type fails the int cast and falls back to the default.
                                if (value is string) return (T)(object)Convert.ToBoolean((string)value);
                                else return (T)(object)Convert.ToBoolean((int)value);
                            }
                            // For other T the boxed registry value is unboxed directly, so T must
                            // match the stored kind exactly, for example int for a DWORD.
                            return (T)value;
                        }
                    }
                }
            }
            catch { }
            return a_default;
        }

        /// <summary>
        /// Resolves a device to its CTI line, in order: defaulting the device, taking the canonical
        /// instance from m_devices, finding the line, then checking service and FMC. Each failed
        /// step throws when a_throw is true and otherwise returns null.
        /// </summary>
        private IATTLine ValidateCTILine(ref IXPDevice a_device, bool a_forceOnline = true, bool a_forceFMC = false, bool a_throw = true)
        {
            if (a_device == null)
            {
                // With no device given, a_forceFMC prefers the first FMC device; otherwise, or
                // when none exists, the active device is used.
                if (a_forceFMC) a_device = Devices.FirstOrDefault(x => x.Type == XPDeviceType.FMC);
                if (a_device == null) a_device = ActiveDevice;
            }
            if (a_device == null)
            {
                if (a_throw) throw new XPException(ResX.Ids_Ex_DeviceOffline);
                return null;
            }
            //find the device object in our collection
            var deviceId = a_device.ID;
            var device = m_devices.FirstOrDefault(x => x.ID == deviceId);
            // The ref parameter is replaced with the instance held in m_devices, so callers
            // continue with the canonical object and not a copy matched only by ID.
            if (device != null) a_device = device;
            //find CTILine, either explicitly or fmc_line
            IATTLine line = a_device.Line as IATTLine;
            // Devices without their own line that report IsAnyDevice fall back to the client's
            // first FMC line.
            if (line == null && a_device.IsAnyDevice())
            {
                line = m_client.Lines.FirstOrDefault(x => x.IsFmcLine());
            }
            if (line == null)
            {
                // The message depends on whether the device was found in m_devices: a known device
                // with no line gives "Invalid CTI device", an unknown one gives the system-fail
                // telephone error.
                if (a_throw) if (device != null) throw new XPException("Invalid CTI device"); else throw new XPException(ResX.Ids_Ex_Telephone, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsSystemFail, null);
                return null;
            }
            // The in-service check runs before the FMC check, so an offline non-FMC line reports
            // the device as offline.
            if (a_forceOnline && !line.IsInService)
            {
                if (a_throw) throw new XPException(ResX.Ids_Ex_DeviceOffline);
                return null;
            }
            if (a_forceFMC && !line.IsFmcLine())
            {
                if (a_throw) throw new XPException("Invalid FMC device");
                return null;
            }
            return line;
        }

        /// <summary>
        /// Counts virtual lines whose flags lack VLFLAGS_CONFIG_NO_SELECT, that is, lines the user
        /// may select.
        /// </summary>
        private int CountVisibleDevices() => m_client.VLines.Count(x => (x.Flags & enumVirtualLineFlags.VLFLAGS_CONFIG_NO_SELECT) == 0);

        protected override void Dispose(bool a_disposing)
        {
            // m_disposed makes repeated calls a no-op for this class, while base.Dispose still
            // runs every time.
            if (!m_disposed)
            {
                m_disposed = true;
                // Event handlers are detached only on explicit disposal; the owned services below
                // are released either way through SafeDispose.
                if (a_disposing)
                {
                    m_client.OnLineChange -= m_client_OnLineChange;
                    m_client.OnConferenceChange -= m_client_OnConferenceChange;
                    m_client.OnCallAdd -= m_client_OnCallAdd;
                    m_client.OnCallChange -= m_client_OnCallChange;
                    m_client.OnConferenceRoomAdd -= m_client_OnConferenceRoomAdd;
                    m_connection.OnConnect -= m_connection_OnConnect;
                    m_connection.OnDisconnect -= m_connection_OnDisconnect;
                }
                m_observer.SafeDispose(a_disposing);
                m_simpleClient.SafeDispose(a_disposing);
                m_client.SafeDispose(a_disposing);
                m_conferenceService.SafeDispose();
                m_numberFormat.SafeDispose(a_disposing);
                m_callCenter.SafeDispose(a_disposing);
                m_userService.SafeDispose(a_disposing);
                CommandProvider.SafeDispose(a_disposing);
            }
            base.Dispose(a_disposing);
        }

        #region static

        /// <summary>
        /// Extract as Constant
        /// </summary>
        private static readonly IReadOnlyList<XPCall> m_emptyCalls = new List<XPCall>(0);
        /// <summary>
        /// Shared empty read-only lists let empty results be returned without allocating a new list
        /// each time.
        /// </summary>
        private static readonly IReadOnlyList<ATTConferenceMember> m_emptyConferenceMembers = new List<ATTConferenceMember>(0).AsReadOnly();

        public static readonly TimeSpan SoftphoneStartupTime = TimeSpan.FromSeconds(10);
        public static readonly TimeSpan OnlinePendingTime = TimeSpan.FromSeconds(25);
        public static readonly TimeSpan MainLineEventTime = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan UpdateDeviceDelay = TimeSpan.FromMilliseconds(1100);

        /// <summary>
        /// The property table holds a single entry that turns on EnableOwnerMode.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> ATTProperties = new Dictionary<string, string>
        {
            { "EnableOwnerMode", "true" }
        };

        #endregion static

        #region callcenter

        private void OnCallCenterContainerChanged(ATCallCenterContainer s, object o, NotifyCollectionChangedEventArgs c)
        {
            // Changes that arrive while the component is in any other state are ignored.
            if (State == XPComponentState.Running || State == XPComponentState.Starting)
            {
                s.SelfUser?.Extensions.GetOrAddExtension(() => new ATCallCenterUserCommands(s.SelfUser));

                //add ContactListObserver for all users
                var contactList = Root.GetComponentThrow<XPComponentContacts>().ContactList;
                // Each user gets an XPContactListObserver bound to the contact list and its
                // XmppAddress; the factory runs only when the extension has to be created.
                s.User.ForEach(x => x.Extensions.GetOrAddExtension(() => new XPContactListObserver(contactList, x.XmppAddress)));

                // The self user is added to m_observer only when its object state is not Idle; a
                // self user that is not an ATCallCenterObservableBase counts as Idle and is
                // skipped.
                if (((s.SelfUser as ATCallCenterObservableBase)?.ObjectState ?? ATCallCenterObjectState.Idle) != ATCallCenterObjectState.Idle) m_observer.TryAddSource(s.SelfUser);
                UpdateCallCenterSelfAgent(CallCenter);
            }
        }
        #endregion callcenter

        #region HandleActiveDeviceChanged

        private async Task HandleActiveDeviceChanged()
        {
            try
            {
                // The one-second delay lets rapid active-device changes settle before the work is
                // queued.
                await Task.Delay(TimeSpan.FromSeconds(1)).ContinueWithThreadPool(false);
                // The lambda reads ActiveDevice when the queued action runs, so the device handled
                // is the one that is active then, and m_taskQueue keeps it from overlapping other
                // queued work; all exceptions are swallowed.
                await m_taskQueue.EnqueueAction(() => HandleActiveDeviceChanged(ActiveDevice as XPDevice, null, true)).ContinueWithThreadPool(false);
            }
            catch { }
        }
        #endregion
    }

    #endregion XPComponentTelephony
}
