/*
 * Answers FMC state queries, exposes the telephony client and services to the rest of the model,
 * runs the component's create, start, stop and connection hooks, and holds helpers for calls,
 * conference members and call numbers. The shared telephony client m_client and the device list
 * m_devices feed almost every member. StartAsync waits for the contacts component before it builds
 * the partner number filter; CreateCall attaches that filter, a command extension and an XPCall
 * wrapper to each raw call. GetCalls later reads those XPCall extensions back from the lines.
 * Number helpers tie a plain number to a device's line service, or to the default dial parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Model;

using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;

using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.XPhone.Model
{
    public partial class XPComponentTelephony : XPComponent
    {
        #region Methods

        /// <summary>
        /// Retrieves the FMC OneNumberService
        /// </summary>
        /// <returns>The current FMC OneNumberService</returns>
        public ATTFmcOneNumberService GetOneNumberService()
        {
            // Any exception is passed through XPExceptionToDisplayConverter and the converted
            // exception is thrown. While the client is disconnected, the default value comes back
            // instead.
            try
            {
                if (!m_client.IsConnected)
                {
                    return default;
                }
                // The one-number service is only offered when at least one device can set
                // follow-me. The trailing `?? default` covers a client that has no FMC device
                // data.
                if (!m_devices.Any(d => d.CanSetFollowMe))
                {
                    return default;
                }
                return m_client.FmcDevices?.FmcOneNumberService ?? default;
            }
            catch (Exception err)
            {
                throw XPExceptionToDisplayConverter.Convert(err, null);
            }
        }

        /// <summary>
        /// Retrieves the FMC SoftphoneParallelRinging state
        /// </summary>
        /// <returns>The current FMC SoftphoneParallelRinging state</returns>
        public bool? GetSoftphoneParallelRinging()
        {
            try
            {
                if (!m_client.IsConnected)
                {
                    return default;
                }

                // Parallel ringing only applies with two or more softphone devices. With zero or
                // one, null is returned even if the client holds a value.
                if (m_devices.Count(d => d.IsSoftphoneDevice()) < 2)
                {
                    return default;
                }

                return m_client.FmcDevices?.SoftphoneParallelRinging;
            }
            catch (Exception err)
            {
                throw XPExceptionToDisplayConverter.Convert(err, null);
            }
        }

        /// <summary>
        /// Retrieves the FMC SoftphoneAutoDeviceSelection state
        /// </summary>
        /// <returns>The current FMC SoftphoneAutoDeviceSelection state</returns>
        public ATTFmcAutoDeviceSelection? GetSoftphoneAutoDeviceSelection()
        {
            try
            {
                if (!m_client.IsConnected)
                {
                    return default;
                }

                // Uses the same two-softphone threshold as GetSoftphoneParallelRinging, so both
                // settings are available or hidden together.
                if (m_devices.Count(d => d.IsSoftphoneDevice()) < 2)
                {
                    return default;
                }

                return m_client.FmcDevices?.SoftphoneAutoDeviceSelection;
            }
            catch (Exception err)
            {
                throw XPExceptionToDisplayConverter.Convert(err, null);
            }
        }


        #endregion

        #region Internals

        internal ATContractWrapper<IConferenceContract> ConferenceService
        {
            get { return m_conferenceService; }
        }

        internal ATTClient Client
        {
            get { return m_client; }
        }

        internal ATTRemote SimpleClient
        {
            get { return m_simpleClient; }
        }

        internal ATCallCenterClientService CallCenter
        {
            get { return m_callCenter; }
        }

        internal ATTUserService UserService
        {
            get { return m_userService; }
        }

        /// <summary>
        /// Null when there is no active device.
        /// </summary>
        internal IATTLineBase ActiveLine => ActiveDevice?.Line;

        internal IATTAgent Agent => m_client.Agent;

        /// <summary>
        /// The first line flagged as FMC, or null when the client has none.
        /// </summary>
        internal IATTLine FmcLine => m_client.Lines.FirstOrDefault(x => x.IsFmcLine());

        internal bool IsConnected => m_client.IsConnected;

        internal XPTelephonyCommandProvider CommandProvider { get; private set; }
        internal TelephonyTemplate ConfigTemplate { get; private set; }
        internal CallNumberFormatWrapper NumberFormat => m_numberFormat;
        internal XPContactSelfAgent SelfAgent { get; private set; }

        /// <summary>
        /// Calls the base hook first, then registers the one command provider for every context
        /// type it serves. The command manager then asks it for commands on contacts, members,
        /// numbers, conversations, toasts, groups and call center users and queues.
        /// </summary>
        internal override void OnComponentsCreated()
        {
            base.OnComponentsCreated();

            Root.Main.CommandManager.RegisterCommandProvider<XPContact>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<XPCMember>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<XPCallNumber>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<XPConversation>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<XPCToast>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<IEnumerable<XPCallNumber>>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<XPEmptyContext>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<Tuple<XPCMember, XPCallNumber>>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<Tuple<XPConversation, XPCallNumber>>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<IEnumerable<XPContact>>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<CLSGroup>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<Tuple<ATCallCenterUser, ATCallCenterQueue>>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<ATCallCenterUser>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<ATCallCenterQueue>(CommandProvider);
            Root.Main.CommandManager.RegisterCommandProvider<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(CommandProvider);

            // The configuration component may be missing. Then no observer sources are added, and
            // TelephonyTemplate is built from a null template.
            XPComponentConfiguration config = Root.GetComponent<XPComponentConfiguration>();

            if (config != null)
            {
                m_observer.AddSource(config, ATPropertyObserver.SourceReference.Default);
                m_observer.AddSource(config.Device, ATPropertyObserver.SourceReference.Default);
            }

            ConfigTemplate = new TelephonyTemplate(config?.TelephonyTemplate);
            // Runs after ConfigTemplate is set.
            NumberFormat.Init();
        }

        internal override async Task StartAsync()
        {
            try
            {
                // A missing or different environment value only logs a warning, and the start goes
                // on.
                if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableFTMforCOM))
                {
                    if (Environment.GetEnvironmentVariable("CALBERELClientProcess_Telephony_EnableFTM", EnvironmentVariableTarget.Process) != "1")
                    {
                        XPLog.Telephony.WARNING("Environment-Variable CALBERELClientProcess_Telephony_EnableFTM is not properly set");
                    }
                }

                // The partner number filter is only built after the contacts component runs,
                // because it checks numbers through IsValidPartnerNumber. Without a contacts
                // component the filter stays unset, and CreateCall skips it.
                if (Root.GetComponent<XPComponentContacts>() is XPComponentContacts contacts)
                {
                    await contacts.WaitRunning().ContinueWithThreadPool();

                    m_partnerNumberFilter = new ATTCallNumberFilter(IsValidPartnerNumber);
                }

                // The client start runs on a thread pool task, so a blocking start does not hold
                // the caller's thread.
                await Task.Run(() => m_client.Start(true)).ContinueWithThreadPool();

                if (Root.GetComponent<XPComponentConfiguration>() is XPComponentConfiguration config)
                {
                    // Call center setup runs only after the client has started, using the
                    // configuration's client data.
                    await InitCallCenterAsync(config?.ClientData).ContinueWithThreadPool();
                }
            }
            catch (Exception err)
            {
                // A failure is logged and recorded as the start error, but base.StartAsync below
                // still runs.
                XPLog.Contacts.ERROR(err);
                SetErrorStateFromStart(err);
            }

            await base.StartAsync().ContinueWithThreadPool();
        }

        internal override async Task StopAsync()
        {
            try
            {
                // Stop errors are logged and swallowed, so base.StopAsync always runs.
                await Task.Run(() => m_client.Stop()).ContinueWithThreadPool();
            }
            catch (Exception err)
            {
                XPLog.Contacts.ERROR(err);
            }

            await base.StopAsync().ContinueWithThreadPool();
        }

        protected override void OnConnectionStateChanged(XPComponentServer a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
        {
            base.OnConnectionStateChanged(a_source, a_change);

            // IsOnlinePending stays true for OnlinePendingTime after each connect. The captured
            // ConnectionTime guards the timer: if the connection drops and comes back during the
            // delay, ConnectionTime changes. The older timer then leaves the flag alone, and the
            // newer one clears it.
            if (a_source.ConnectionState == ATConnectionState.Connected)
            {
                IsOnlinePending = true;
                var connectedTime = a_source.ConnectionTime;
                Task.Delay(OnlinePendingTime).ContinueWith(t =>
                {
                    if (connectedTime == a_source.ConnectionTime)
                    {
                        IsOnlinePending = false;
                    }
                });
            }
        }
        /// <summary>
        /// Returns null for a null call. The XPCall is built inside the factory given to
        /// GetOrAddExtension, and a_afterCreate runs there. So the callback only runs when that
        /// factory runs, not when an existing wrapper is returned.
        /// </summary>
        internal XPCall CreateCall(IATTCall a_call, Action<XPCall> a_afterCreate = null)
        {
            if (a_call == null)
            {
                return null;
            }
            // The command extension and partner filter are attached before the XPCall wrapper is
            // looked up or created.
            a_call.Extensions.GetOrAddExtension(() => new ATTCallCommands(a_call));

            if (m_partnerNumberFilter != null)
            {
                a_call.Extensions.TryAddExtension(m_partnerNumberFilter, false);
            }

            XPCall call = a_call.Extensions.GetOrAddExtension(() =>
            {
                IXPDevice xpDevice = null;

                // FMC calls resolve their device in stages, each tried only while none is found.
                // First the FMC device type from the call data, then the active device for
                // incoming calls, then a softphone or display-number match, and last the active
                // device with a warning. Calls on other lines, and FMC calls still unresolved,
                // fall through to the line match below.
                if (a_call.Line.IsFmcLine())
                {
                    ATTCallNumber deviceNumber = a_call.AssistedNumber;

                    if (xpDevice == null)
                    {
                        ATTFmcDeviceTypes fmcDeviceType = a_call.CallData?.FmcDeviceType ?? default;
                        // EMPTY means the call data carries no device type, so this stage is
                        // skipped.
                        if (fmcDeviceType != ATTFmcDeviceTypes.EMPTY)
                        {
                            xpDevice = m_devices.FirstOrDefault(d => d.FmcDevice?.Item1 == fmcDeviceType);
                        }
                    }
                    if (xpDevice == null)
                    {
                        // Incoming calls
                        if (a_call.State == enumCallStates.CS_SIGNALLING || a_call.State == enumCallStates.CS_IDLE)
                        {
                            xpDevice = ActiveDevice;

                            // The active device is only kept when IsAnyDevice holds for it.
                            if (!xpDevice.IsAnyDevice())
                            {
                                xpDevice = null;
                            }
                        }
                    }
                    if (xpDevice == null)
                    {
                        bool isSoftphoneDevice = ActiveDevice.IsSoftphoneDevice();

                        // Without an assisted number, the line's FMC feature supplies both the
                        // number and the softphone flag. The flag then replaces the one taken from
                        // the active device.
                        if (ATTCallNumber.IsNullOrEmpty(deviceNumber))
                        {
                            ATTFmcData feat = a_call.Line.GetFeatureFmc();
                            if (feat != null)
                            {
                                deviceNumber = feat.FmcNumber;
                                isSoftphoneDevice = feat.Softphone;
                            }
                        }

                        if (isSoftphoneDevice)
                        {
                            xpDevice = ActiveDevice;
                            if (!xpDevice.IsSoftphoneDevice())
                            {
                                // When the active device is not a softphone, the first softphone
                                // device in m_devices is used.
                                xpDevice = m_devices.FirstOrDefault(x => x.IsSoftphoneDevice());
                            }
                        }
                        else if (!ATTCallNumber.IsNullOrEmpty(deviceNumber))
                        {
                            // Non-softphone calls are matched by comparing each device's display
                            // number with the device number.
                            xpDevice = m_devices.FirstOrDefault(x => x.DisplayNumberEquals(deviceNumber));
                        }
                    }
                    if (xpDevice == null)
                    {
                        xpDevice = ActiveDevice;
                        if (!xpDevice.IsAnyDevice())
                        {
                            xpDevice = null;
                        }

                        // The logged device can be null when the active device fails IsAnyDevice.
                        XPLog.Telephony.WARNING("New FMC call: devicenumber {0} not found -> using active device {1}", deviceNumber, xpDevice);
                    }
                }
                if (xpDevice == null)
                {
                    // Matches the device whose line is the call's line; null when none matches.
                    xpDevice = m_devices.FirstOrDefault(x => x.Line == a_call.Line);
                }

                XPCall create = new XPCall(this, a_call, xpDevice);

                if (a_afterCreate != null)
                {
                    a_afterCreate(create);
                }
                return create;
            });
            // Logged each time, including when an existing wrapper is returned.
            XPLog.Telephony.INFO("New call: [{0}]{1}", a_call.Guid, call);
            return call;
        }

        /// <summary>
        /// Collects XPCall wrappers from device lines, optionally limited to one device, a line
        /// filter and a call filter. The lazy list is only allocated once a call matches; otherwise
        /// the shared m_emptyCalls is returned. An exception while reading a line is swallowed, and
        /// that line is skipped.
        /// </summary>
        internal IReadOnlyList<XPCall> GetCalls(IXPDevice a_device = null, Func<IATTLine, bool> a_lineFilter = null, Func<XPCall, bool> a_callFilter = null)
        {
            Lazy<List<XPCall>> lazyList = new Lazy<List<XPCall>>();

            foreach (var device in m_devices)
            {
                if (a_device != null && a_device != device)
                {
                    continue;
                }

                if (device.Line is IATTLine line)
                {
                    try
                    {
                        if (line.Count > 0)
                        {
                            // A null filter gives null, then false, so the line is kept. A filter
                            // returning false becomes true, so the line is skipped.
                            if (!a_lineFilter?.Invoke(line) ?? false)
                            {
                                continue;
                            }

                            // Raw calls without an XPCall extension, such as those never passed
                            // through CreateCall, are left out.
                            var calls = line.CallList.Select(c => c.Extensions.Find<XPCall>()).Where(c => c != null && (a_callFilter?.Invoke(c) ?? true));
                            // The Any check keeps the lazy list uncreated when a line yields no
                            // matching call.
                            if (calls.Any())
                            {
                                lazyList.Value.AddRange(calls);
                            }
                        }
                    }
                    catch { }
                }
            }

            if (!lazyList.IsValueCreated)
            {
                return m_emptyCalls;
            }
            return lazyList.Value;
        }

        private IReadOnlyList<XPCall> GetCallsForAttachFsConference()
        {
            // Selects connected calls on lines not flagged as setting up a conference.
            return GetCalls(null,
                l => !l.Flags.HasFlag(enumLineFlags.FLAG_SETUP_CONFERENCE),
                c => c.State == enumCallStates.CS_CONNECTED);
        }

        /// <summary>
        /// Gets conference members
        /// </summary>
        /// <param name="a_roomGuid">GUID od a_room</param>
        /// <param name="a_activeOnly">Return only members joined the room</param>
        internal IReadOnlyList<ATTConferenceMember> GetConferenceMembers(ATGuid? a_roomGuid = default, bool a_activeOnly = true)
        {
            // The self member is inserted at index 0, so it comes first in the result. Kicked and
            // deleted members are always excluded. With a_activeOnly, only members with the
            // signalling or connected flag are included.
            Lazy<List<ATTConferenceMember>> lazyList = new Lazy<List<ATTConferenceMember>>();

            var devLine = GetConferenceDevice(true);

            // Without a conference device and line, the shared empty list is returned.
            if (devLine != null)
            {
                foreach (var room in devLine.Item2.Rooms)
                {
                    // Without a room GUID, members of every room are collected.
                    if (!a_roomGuid.HasValue || a_roomGuid.Value == room.Guid)
                    {
                        foreach (var member in room.Members)
                        {
                            if (member.State != enumConferenceMemberStates.CFMS_KICKED && member.State != enumConferenceMemberStates.CFMS_DELETED)
                            {
                                // The state is tested as a bit mask, so a state carrying either
                                // flag passes.
                                if (!a_activeOnly || (member.State & (enumConferenceMemberStates.CFMS_SIGNALLING | enumConferenceMemberStates.CFMS_CONNECTED)) != 0)
                                {
                                    if (member.IsSelf)
                                    {
                                        lazyList.Value.Insert(0, member);
                                    }
                                    else
                                    {
                                        lazyList.Value.Add(member);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (!lazyList.IsValueCreated)
            {
                return m_emptyConferenceMembers;
            }
            return lazyList.Value;
        }

        /// <summary>
        /// Shows the conference if hidden. 
        /// </summary>
        /// <param name="a_conferenceGuidOrDBGuid">GUID or DB-Guid of the selected conference</param>
        /// <returns>The conference room, its conversation and whether it was hidden;
        /// null when the conference does not exist or is closed.
        /// </returns>
        internal async Task<Tuple<ATTConferenceRoom, XPConversation, bool>> ShowConferenceAsync(ATGuid a_conferenceGuidOrDBGuid)
        {
            var devLine = GetConferenceDevice(true);

            if (devLine != null)
            {
                // The room is looked up by GUID first and by DB GUID only when that fails.
                var room = devLine.Item2.Rooms.FirstOrDefault(r => r.Guid == a_conferenceGuidOrDBGuid);
                if (room == null)
                {
                    room = devLine.Item2.Rooms.FirstOrDefault(r => r.DBGuid == a_conferenceGuidOrDBGuid);
                }

                if (room != null && !room.IsClosed)
                {
                    bool hidden = false;
                    // A failed unhide is swallowed, but the result still reports that the room was
                    // hidden.
                    if (room.Self != null && room.Self.IsHidden)
                    {
                        hidden = true;
                        try
                        {
                            await room.Self.UnhideAsync(true).ContinueWithThreadPool();
                        }
                        catch { }
                    }
                    // The room's conversation comes from UpdateConference, with this method's name
                    // passed along.
                    return Tuple.Create(room, UpdateConference(room, true, nameof(ShowConferenceAsync)), hidden);
                }
            }
            return null;
        }

        internal bool IsInternalNumber(ATUri a_number, bool a_anyDevice = true)
        {
            // The URI is validated with kind Unknown before its number goes to the string
            // overload.
            return ATUri.IsUriValidAndNotEmpty(a_number, ATUri.UriKind.Unknown, true) && IsInternalNumber(a_number.Number, a_anyDevice);
        }

        /// <summary>
        /// Checks whether the call number is an internal XP number
        /// </summary>
        /// <param name="a_number">the call number</param>
        /// <param name="a_anyDevice">False: check the active device only</param>
        internal bool IsInternalNumber(string a_number, bool a_anyDevice = true)
        {
            if (string.IsNullOrWhiteSpace(a_number))
            {
                return false;
            }

            // The internal flag comes from the number built by ToCallNumber, which ties it to a
            // device's line service. With a_anyDevice false, only the active device is used.
            var ccn = ToCallNumber(a_number, enumCallNumbers.CN_UNKNOWN, a_anyDevice);
            return ccn.IsInternal;
        }
        internal string FormatDisplayNumber(ATTCallNumber a_number, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default)
        {
            return m_numberFormat.FormatDisplayNumber(a_number, a_format);
        }

        internal ATTCallNumber ToUmsCallNumber(ATUri a_number, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN)
        {
            // Only valid, non-empty Tel URIs are converted; anything else gives the empty number.
            if (ATUri.IsUriValidAndNotEmpty(a_number, ATUri.UriKind.Tel, false))
            {
                return ToUmsCallNumber(a_number.Number, a_cnoType);
            }
            return ATTCallNumber.Empty;
        }

        internal ATTCallNumber ToUmsCallNumber(string a_number, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN)
        {
            if (string.IsNullOrEmpty(a_number))
            {
                return ATTCallNumber.Empty;
            }

            // A full UMS number needs a configuration with a UMS section holding at least one base
            // number, and only the first base number is used. If any part is missing, or
            // BaseNumbers is empty, a plain number is built.
            if (Root.GetComponent<XPComponentConfiguration>() is { } component)
            {
                if (component.Ums is { } section)
                {
                    if (section.BaseNumbers is { } c && c.Count > 0)
                    {
                        return new ATTCallNumber(a_number, section.CountryCode, section.AreaCode, c.First(), section.LengthOfInternalNumbers, a_cnoType);
                    }
                }
            }

            return new ATTCallNumber(a_number);
        }

        // translation for ATT - Service, CallByCallProvider, TelDisplay, IsPartnerNumber is private
        internal ATTCallNumber ToCallNumber(ATUri a_number, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN, bool a_anyDevice = true)
        {
            if (ATUri.IsUriValidAndNotEmpty(a_number, ATUri.UriKind.Tel, false))
            {
                return ToCallNumber(a_number.Number, a_cnoType, a_anyDevice);
            }
            return ATTCallNumber.Empty;
        }

        internal ATTCallNumber ToCallNumber(string a_number, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN, bool a_anyDevice = true)
        {
            if (string.IsNullOrWhiteSpace(a_number))
            {
                return ATTCallNumber.Empty;
            }

            // Only unknown, all-mask and partner types are accepted; any other type throws
            // ArgumentOutOfRangeException.
            switch (a_cnoType)
            {
                case enumCallNumbers.CN_UNKNOWN:
                case enumCallNumbers.CN_ALL_MASK:
                case enumCallNumbers.CN_PARTNER:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(a_cnoType));
            }

            // Returns on the first eligible device. A device is eligible when it is in service, or
            // when it has ID 1001, is out of service and default dial parameters exist. With
            // a_anyDevice false, only the active device counts. Example: device 1001 out of
            // service with default parameters, listed before an in-service device, gives a number
            // set from the defaults.
            foreach (var device in m_devices)
            {
                ATTCallNumber defaultParam = null;
                if (!device.IsInService && device.ID == 1001)
                {
                    defaultParam = GetDefaultDialParam();
                }
                if (!a_anyDevice && device != ActiveDevice)
                {
                    continue;
                }
                if (defaultParam == null && !device.IsInService)
                {
                    continue;
                }
                ATTCallNumber callNumber = new ATTCallNumber(a_number, a_cnoType);

                if (defaultParam == null)
                {
                    callNumber.UpdateCnoService(device.Line);
                }
                else
                {
                    callNumber.UpdateCnoService(defaultParam);
                }
                return callNumber;
            }

            // With no eligible device, the number carries no line service.
            return new ATTCallNumber(a_number, a_cnoType);
        }

        // translation for ATT - Service, CallByCallProvider, TelDisplay, IsPartnerNumber is private
        internal Tuple<bool, ATTCallNumber> AttachNumberToDevice(ATTCallNumber a_number, IXPDevice a_device = null, bool a_forceAttachEmptyNumber = false, bool a_primaryDevice = false)
        {
            // Returns success plus the number to use. An empty number succeeds unchanged unless
            // a_forceAttachEmptyNumber is set.
            if (!a_forceAttachEmptyNumber && ATTCallNumber.IsNullOrEmpty(a_number))
            {
                return Tuple.Create(true, ATTCallNumber.Empty);
            }

            // For the primary device, any given device is ignored and only the default dial
            // parameters are tried. Otherwise the active device is the fallback, and with neither
            // device the original number is returned as a failure.
            if (a_primaryDevice)
            {
                a_device = null;
            }
            else
            {
                if (a_device == null)
                {
                    a_device = ActiveDevice;
                }
                if (a_device == null)
                {
                    return Tuple.Create(false, a_number);
                }
            }

            ATTCallNumber callNumber = null;
            if (a_device != null && a_device.Line.HasValidCnoService())
            {
                // A number already bound to the line's service is returned as it is.
                if (a_number.CnoServiceGuid == a_device.Line.CnoServiceGuid())
                {
                    return Tuple.Create(true, a_number);
                }
                callNumber = a_number.UpdateCnoService(a_device.Line);
            }
            else if (a_primaryDevice || (a_device != null && a_device.ID == 1001))
            {
                var defaultParam = GetDefaultDialParam();
                if (defaultParam != null)
                {
                    if (a_number.CnoServiceGuid == defaultParam.CnoServiceGuid)
                    {
                        return Tuple.Create(true, a_number);
                    }
                    callNumber = a_number.UpdateCnoService(defaultParam);
                }
            }
            // Failure returns the original number, not the partly updated one.
            if (callNumber == null || !callNumber.HasValidCnoService)
            {
                return Tuple.Create(false, a_number);
            }
            return Tuple.Create(true, callNumber);
        }
        #endregion
    }
}
