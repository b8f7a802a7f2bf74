/*
 * Handles the telephony operations of a user's component: agent state and provider bookkeeping,
 * resolving the agent's OND number, choosing and forwarding devices, hotkeys, dialing, comparing
 * numbers, and looking up softphone and forwarding features. Most public operations first call
 * ValidateCTILine, which can replace the passed device through its ref parameter, and then act on
 * the returned line's commands or features. Failures from the line are passed through
 * XPExceptionToDisplayConverter before they are rethrown, while the query and hotkey helpers log
 * errors and return null or false instead. Property state is kept through AutoGet/AutoSet, and
 * SetActiveDeviceAsync runs its work through m_taskQueue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using ATSynchronizationContext = System.Threading.SynchronizationContext;

namespace CALBEREL.XPhone.Model
{
    public partial class XPComponentTelephony : XPComponent
    {
        /// <summary>
        /// Applies an agent state reported by a_provider, but only if that provider owns the agent
        /// state; an AgentProvider of Unknown accepts any provider.
        /// </summary>
        void SetAgentState(enumAgentStates a_state, XPAgentProvider a_provider)
        {
            // Runs before the ownership check, so the comparison below sees whatever provider this
            // update leaves; the last argument is true only for a logged-off state.
            UpdateAgentProvider(CallCenter, false, a_state == enumAgentStates.AGENTSTATE_LOGGEDOFF);

            // A report from one provider while a different known provider is active is dropped
            // without touching the state.
            if (AgentProvider != XPAgentProvider.Unknown && AgentProvider != a_provider)
            {
                return;
            }

            // Logging and the SelfAgent notification happen only when AutoSet reports a change, so
            // a repeated identical state raises nothing.
            if (AutoSet(a_state, AgentStateProperty))
            {
                XPLog.Telephony.INFO("XPComponentTelephony({0}).AgentState={1}/{2}",
                                     new object[] { Root.Key, a_state, a_provider });
                SelfAgent.RaiseAgentChanged();
            }
        }

        /// <summary>
        /// Defaults to Unknown until a provider is set; the private setter logs only on an actual
        /// change.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public XPAgentProvider AgentProvider
        {
            get => AutoGet(XPAgentProvider.Unknown);
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Telephony.INFO("XPComponentTelephony({0}).AgentProvider={1}",
                                         new object[] { Root.Key, value });
                }
            }
        }

        /// <summary>
        /// Stays Empty unless SetAgentONDNumber resolves a number; CanMakeCall and MakeCallAsync
        /// use a non-empty value to pick the dial device.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATTCallNumber AgentONDNumber => AutoGet(ATTCallNumber.Empty);

        /// <summary>
        /// Resolves the OND number from a_number and stores it; any path that finds no usable
        /// number stores ATTCallNumber.Empty, which clears an earlier value.
        /// </summary>
        void SetAgentONDNumber(string a_number)
        {
            ATTCallNumber ond = ATTCallNumber.Empty;
            string number = null;

            // With AgentONDFlags zero the number stays null, so the stored OND number is reset to
            // Empty.
            if (AgentONDFlags != 0)
            {
                // The option value read from a_number takes precedence; the raw a_number is used
                // only when no option value is found and a_number itself is a valid telephone
                // number.
                number = ATTCltRoot.GetOptionString(a_number, "AgentOND", "ONDNumber", null);

                if (String.IsNullOrEmpty(number) && ATUri.IsValidTelephoneNumber(a_number))
                {
                    number = a_number;
                }
            }

            if (!String.IsNullOrWhiteSpace(number))
            {
                try
                {
                    // Conversion prefers the line whose virtual line has ChildIndex 0, but only
                    // while it is in service; otherwise it uses the default dial parameters, and
                    // without those it falls back to ToCallNumber as a partner number.
                    var line = Client.Lines.FirstOrDefault(x => x.VirtualLine.ChildIndex == 0);

                    if (line != null && line.IsInService)
                    {
                        ond = ATTCallNumber.CreateFromDialable(number, line);
                    }
                    else
                    {
                        var dialParam = GetDefaultDialParam();

                        if (dialParam != null)
                        {
                            ond = ATTCallNumber.CreateFromDialable(number, dialParam);
                        }
                        else
                        {
                            ond = ToCallNumber(number, enumCallNumbers.CN_PARTNER, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A conversion failure is logged and ond stays Empty, so a bad number clears
                    // the OND number rather than keeping an old one.
                    XPLog.Telephony.ERROR(ex);
                }
            }

            // On a change the first device refreshes its description and the dial device is
            // recomputed, since both depend on the OND number.
            if (AutoSet(ond, AgentONDNumberProperty))
            {
                (Devices.FirstOrDefault() as XPDevice)?.RaiseDescriptionChanged(true);
                UpdateDialDevice();
            }
        }

        /// <summary>
        /// With a_forcePropertyChange, listeners are notified with identical old and new values
        /// even when the provider did not change, so they can re-evaluate.
        /// </summary>
        void SetAgentProvider(XPAgentProvider a_provider, bool a_forcePropertyChange = false)
        {
            if (AutoSet(a_provider, AgentProviderProperty))
            {
                XPLog.Telephony.INFO("XPComponentTelephony({0}).AgentProvider={1}",
                                     new object[] { Root.Key, a_provider });
            }
            else if (a_forcePropertyChange)
            {
                RaisePropertyChanged(AgentProviderProperty, a_provider, a_provider);
            }
        }

        [ATSupportPropertyChanged(true)]
        public (XPDeviceAuthentication Authentication, string DeviceName, string DevicePassword)? ActiveDeviceAuthentication
        {
            // Null until an authentication is chosen; the setter logs only when the value changes.
            get => AutoGet<(XPDeviceAuthentication, string, string)?>(default((XPDeviceAuthentication, string, string)?));
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Telephony.TRACE(
                        "XPComponentTelephony({0}).ActiveDeviceAuthentication={1}",
                        new object[] { Root.Key, value });
                }
            }
        }

        public ATReadOnlyObservableCollection<XPDeviceAuthentication> DeviceAuthentication { get; private set; }

        /// <summary>
        /// Queued on m_taskQueue so that user-requested device switches run one at a time in
        /// request order.
        /// </summary>
        public Task SetActiveDeviceAsync(IXPDevice a_device, bool? a_overwriteFollowMe = default)
        {
            return m_taskQueue.EnqueueFunc(
                () => SetActiveDeviceAsync(a_device, Origin.User, false, false, a_overwriteFollowMe));
        }

        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "No")]
        public List<XPForwarding> GetCustomForwarding(IXPDevice a_device, bool a_onlyDefaultForwarding = false)
        {
            if (a_device == null)
            {
                return null;
            }

            if (a_onlyDefaultForwarding && a_device.Type == XPDeviceType.FMC)
            {
                if (!a_device.EnableCTIForwarding())
                {
                    return null;
                }

                // If the active device is FMC it must be this device; otherwise the first FMC
                // device in Devices must be. Any other FMC device yields null.
                var activeDevice = ActiveDevice;
                if (activeDevice != null && activeDevice.Type == XPDeviceType.FMC)
                {
                    if (activeDevice.ID != a_device.ID)
                    {
                        return null;
                    }
                }
                else
                {
                    var fmcDevice = Devices.FirstOrDefault(d => d.Type == XPDeviceType.FMC);
                    if (fmcDevice == null || fmcDevice.ID != a_device.ID)
                    {
                        return null;
                    }
                }
            }

            return GetForwarding(a_device, false);
        }

        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "No")]
        public List<XPForwarding> GetDefaultForwarding(IXPDevice a_device)
        {
            // Same lookup as GetCustomForwarding without its FMC checks, but asks GetForwarding
            // for default forwarding.
            return GetForwarding(a_device, true);
        }

        /// <summary>
        /// Uses the same call choice and test order as ExecuteHotkeyAsync, so it reports true
        /// exactly when that method would act, and false after any exception.
        /// </summary>
        public bool CanExecuteHotkey(XPHotkeyCommand a_command)
        {
            try
            {
                XPCall activeCall = null;
                // The copy is sorted, so Calls itself is not reordered; PreferConnected puts the
                // preferred call first, and that call is the one the hotkey acts on.
                var list = Calls.ToList();

                if (list != null && list.Count > 0)
                {
                    list.Sort(XPCallComparer.PreferConnected);
                    activeCall = list[0];
                }

                if (activeCall != null)
                {
                    if (activeCall.BaseCall != null)
                    {
                        // a_command is tested bit by bit in a fixed order: answer, drop, hold,
                        // unhold. For AnswerCall|DropCall on a call that can be picked up, the
                        // answer bit decides the result.
                        if (((a_command & XPHotkeyCommand.AnswerCall) != 0) && activeCall.BaseCall.CanPickup)
                        {
                            return true;
                        }

                        if (((a_command & XPHotkeyCommand.DropCall) != 0) && activeCall.BaseCall.CanDrop)
                        {
                            return true;
                        }

                        if (((a_command & XPHotkeyCommand.HoldCall) != 0) && activeCall.BaseCall.CanHold)
                        {
                            return true;
                        }

                        // Unholding is checked with CanPickup, the same capability as answering.
                        if (((a_command & XPHotkeyCommand.UnHoldCall) != 0) && activeCall.BaseCall.CanPickup)
                        {
                            return true;
                        }
                    }

                    // MakeCall is tested both with an active call and without one; the check is
                    // the same in both places.
                    if ((a_command & XPHotkeyCommand.MakeCall) != 0)
                    {
                        return CanMakeCall(a_enableAutoConsultation: true);
                    }
                }

                if ((a_command & XPHotkeyCommand.MakeCall) != 0)
                {
                    return CanMakeCall(a_enableAutoConsultation: true);
                }
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Performs only the first applicable action in the same order as CanExecuteHotkey.
        /// Exceptions are logged and swallowed, so a caller cannot tell a failed action from a
        /// command that did nothing.
        /// </summary>
        public async Task ExecuteHotkeyAsync(XPHotkeyCommand a_command,string a_number = null)
        {
            try
            {
                XPCall activeCall = null;
                var l_list = Calls.ToList();

                if (l_list != null && l_list.Count > 0)
                {
                    l_list.Sort(XPCallComparer.PreferConnected);
                    activeCall = l_list[0];
                }

                if (activeCall != null)
                {
                    if (activeCall.BaseCall != null)
                    {
                        if (((a_command & XPHotkeyCommand.AnswerCall) != 0) && activeCall.BaseCall.CanPickup)
                        {
                            await activeCall.BaseCall.PickupAsync().ContinueWithThreadPool();
                            return;
                        }

                        if (((a_command & XPHotkeyCommand.DropCall) != 0) && activeCall.BaseCall.CanDrop)
                        {
                            await activeCall.BaseCall.DropAsync().ContinueWithThreadPool();
                            return;
                        }

                        if (((a_command & XPHotkeyCommand.HoldCall) != 0) && activeCall.BaseCall.CanHold)
                        {
                            await activeCall.BaseCall.HoldAsync().ContinueWithThreadPool();
                            return;
                        }

                        if (((a_command & XPHotkeyCommand.UnHoldCall) != 0) && activeCall.BaseCall.CanPickup)
                        {
                            await activeCall.BaseCall.PickupAsync().ContinueWithThreadPool();
                            return;
                        }
                    }

                    if ((a_command & XPHotkeyCommand.MakeCall) != 0)
                    {
                        // With an active call the new call is placed from that call's device, with
                        // auto-consultation enabled.
                        await MakeCallAsync(a_number, activeCall.Device, true).ContinueWithThreadPool();
                        return;
                    }
                }

                if ((a_command & XPHotkeyCommand.MakeCall) != 0)
                {
                    // Without any call, a_number is dialed on the default device chosen by
                    // MakeCallAsync.
                    await MakeCallAsync(a_number,a_enableAutoConsultation:true).ContinueWithThreadPool();
                    return;
                }
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
            }
        }

        /// <summary>
        /// Works synchronously and returns a completed task. It sends a_digits to a_call, or finds
        /// a call on the validated line when a_call is null, and returns null when no suitable call
        /// is found.
        /// </summary>
        public Task<XPCall> DialDigitsAsync(string a_digits, IXPDevice a_device = null, XPCall a_call = null, Predicate<XPCall> a_callFilter = null)
        {
            if (a_digits == null)
            {
                throw new ArgumentNullException(nameof(a_digits));
            }

            if (a_call is null)
            {
                // Calls are sorted by time, and only the first one is considered when no filter is
                // given.
                var calls = ValidateCTILine(ref a_device, true, false, true).Calls(enumSortMode.SORTEMODE_TIME);

                if (calls.Count == 0)
                {
                    return Task.FromResult<XPCall>(null);
                }

                if (a_callFilter is null)
                {
                    var call                                                                = calls[0];
                    // That call must be at dial tone, must allow dialing and must carry an XPCall
                    // extension; otherwise nothing is dialed and null is returned.
                    if (call.State != enumCallStates.CS_DIALTONE || !call.CanDial) return Task.FromResult<XPCall>(null);
                    if ((a_call = call.Extensions.Find<XPCall>()) is null) return Task.FromResult<XPCall>(null);
                }
                else
                {
                    // With a filter, the first call whose XPCall extension passes it is used.
                    // State and CanDial are not checked on this path.
                    var call                                                                = calls.ToList().Select(x => x.Extensions.Find<XPCall>()).FirstOrDefault(x => x != null && a_callFilter(x));
                    if ((a_call = call) is null) return Task.FromResult<XPCall>(null);
                }
            }

            try
            {
                a_call.BaseCall.DialDigits(a_digits);
            }
            catch (Exception ex)
            {
                // Errors from the line are converted into display exceptions and rethrown, unlike
                // the null results for a missing call.
                throw XPExceptionToDisplayConverter.Convert(ex, null);
            }

            return Task.FromResult(a_call);
        }

        /// <summary>
        /// Reports whether the line's Dial command could run. It returns false when no line or Dial
        /// command is found, or when an exception is logged.
        /// </summary>
        public bool CanMakeCall(IXPDevice a_device = null, bool a_enableAutoConsultation = true)
        {
            try
            {
                // With no device given and an OND number set, the dial device from
                // UpdateDialDevice is used, the same choice MakeCallAsync makes.
                if (a_device == null && (!(ATTCallNumber.IsNullOrEmpty(AgentONDNumber))))
                {
                    a_device = UpdateDialDevice();
                }

                IATTLine line = ValidateCTILine(ref a_device, true, false, false);

                if (line == null)
                {
                    return false;
                }

                if (line.FindCommand(ATCommandId.Dial) is ATCommand<ATTCallNumber> cmd)
                {
                    // CanExecute gets a fixed number, so the answer depends on the line and the
                    // AutoConsultation flag and not on a real dialing target.
                    var param      = new ATTCallNumber("#91", line);
                    var additional = new ATCommandData();
                    additional.CommandData.SetValue("AutoConsultation", a_enableAutoConsultation);

                    return cmd.CanExecute(param, additional);
                }
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Places a call through the line's Dial command and returns its XPCall. It returns null
        /// when the command's task does not produce an IATTCall, and throws a display exception on
        /// failure.
        /// </summary>
        public async Task<XPCall> MakeCallAsync(string a_number, IXPDevice a_device = null, bool a_enableAutoConsultation = true)
        {
            if (a_number == null)
            {
                throw new ArgumentNullException(nameof(a_number));
            }

            if (a_device == null && (!(ATTCallNumber.IsNullOrEmpty(AgentONDNumber))))
            {
                a_device = UpdateDialDevice();
            }

            IATTLine line = ValidateCTILine(ref a_device, true, false, true);

            try
            {
                var cmd  = line.FindCommand(ATCommandId.Dial) as ATCommand<ATTCallNumber>;

                if (cmd is null)
                {
                    throw new XPException("Invalid CTI device");
                }

                var number = new ATTCallNumber(a_number, line);
                var additional = new ATCommandData();
                // Before the line publishes the new call, CreateCall builds its XPCall unpublished
                // and sets the dialed number, so the call is known with its target from the start;
                // the index argument is ignored.
                additional.CommandData.SetValue("CallPrePublish", (Action<IATTCall, int>)((call, idx)=>CreateCall(call, 
                                                                                                                     
                                                                                                                     x=>
                                                                                                                     {
                                                                                                                         x.IsPublished = false;
                                                                                                                         x.DialedNumber = new XPCallNumber(number);
                                                                                                                     })));
                additional.CommandData.SetValue("AutoConsultation",a_enableAutoConsultation);
                Task t = cmd.Execute(number, additional);

                // A null task means the command did not start: if CanExecute also refuses, the
                // call is reported as unsupported by the user's setup; otherwise the device is
                // reported offline.
                if (t is null)
                {
                    if (!cmd.CanExecute(number, additional))
                    {
                        throw new XPException(ResX.Ids_Ex_Telephone, new XPException("MakeCall not supported"),
                                              XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsUserFail);
                    }
                    else
                    {
                        throw new XPException(ResX.Ids_Ex_DeviceOffline);
                    }
                }

                await t.ContinueWithThreadPool();

                if (t is Task<IATTCall> tcall)
                {
                    // The result is read only after the await above, so Result does not block
                    // here.
                    return CreateCall(tcall.Result);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the ones thrown just above, passes through the
                // converter before it reaches the caller.
                throw XPExceptionToDisplayConverter.Convert(ex, null);
            }
        }

        /// <summary>
        /// Both numbers are required: null or empty strings throw ArgumentNullException. The line
        /// publishes the call itself (AutoPublish), and CreateCall wraps it.
        /// </summary>
        public async Task<XPCall> MakeAssistedCallAsync(string a_numberOwnDevice, string a_numberTarget, IXPDevice a_device = null)
        {
            if (string.IsNullOrEmpty(a_numberOwnDevice))
            {
                throw new ArgumentNullException(nameof(a_numberOwnDevice));
            }

            if (string.IsNullOrEmpty(a_numberTarget))
            {
                throw new ArgumentNullException(nameof(a_numberTarget));
            }

            IATTLine line = ValidateCTILine(ref a_device, true, true, true);

            try
            {
                var call = await line.MakeAssistedCallAsync(new ATTCallNumber(a_numberOwnDevice),
                                                            new ATTCallNumber(a_numberTarget),
                                                            new ATTMakeCallParams {AutoPublish = true})
                                     .ContinueWithThreadPool();

                return CreateCall(call);
            }
            catch (Exception ex)
            {
                throw XPExceptionToDisplayConverter.Convert(ex, null);
            }
        }

        /// <summary>
        /// An empty first number matches only a null, empty or whitespace string. For example, null
        /// and "  " are equal; otherwise the comparison is done in the context of ActiveLine.
        /// </summary>
        public bool NumberEquals(XPCallNumber a_number1, string a_number2)
        {
            return XPCallNumber.IsNullOrEmpty(a_number1)
                   ? String.IsNullOrWhiteSpace(a_number2)
                   : a_number1.NumberEquals(a_number2, ActiveLine);
        }

        /// <summary>
        /// Two empty numbers are equal; a non-empty first number is compared against the second
        /// using ActiveLine.
        /// </summary>
        public bool NumberEquals(XPCallNumber a_number1, XPCallNumber a_number2)
        {
            return XPCallNumber.IsNullOrEmpty(a_number1)
                   ? XPCallNumber.IsNullOrEmpty(a_number2)
                   : a_number1.NumberEquals(a_number2, ActiveLine);
        }

        public bool NumberEquals(XPCallNumber a_number1, ATTCallNumber a_number2)
        {
            return XPCallNumber.IsNullOrEmpty(a_number1)
                ? ATTCallNumber.IsNullOrEmpty(a_number2)
                : a_number1.NumberEquals(a_number2, ActiveLine);
        }

        /// <summary>
        /// Unlike the other overloads, two empty or invalid URIs are not equal, because both must
        /// be valid and non-empty before their numbers are compared on ActiveLine.
        /// </summary>
        public bool NumberEquals(ATUri a_number1, ATUri a_number2)
        {
            return ATUri.IsUriValidAndNotEmpty(a_number1, ATUri.UriKind.Unknown, false)
                && ATUri.IsUriValidAndNotEmpty(a_number2, ATUri.UriKind.Unknown, false)
                && new ATTCallNumber(a_number1.Number, ActiveLine).Equals(a_number2.Number);
        }

        /// <summary>
        /// Returns the two FMC forwardings, a display number and the matching FMC device (or null),
        /// or null when FMC forwarding cannot be described; exceptions are logged and also give
        /// null.
        /// </summary>
        public Tuple<XPForwarding, XPForwarding, XPCallNumber, IXPDevice> GetFollowMeForwardingInfo()
        {
            try
            {
                var device = m_devices.FirstOrDefault(d => d.Type == XPDeviceType.FMC);
                // Null when there is no FMC device, and also when that device enables CTI
                // forwarding, which GetCustomForwarding handles instead.
                if (device == null || device.EnableCTIForwarding())
                {
                    XPLog.Telephony.TRACE("<null>: no devices");

                    return null;
                }

                var forwardings = XPForwarding.CreateFMCForwarding(this, device, m_client);
                if (forwardings == null)
                {
                    XPLog.Telephony.TRACE("<null>: no FMC forwarding");

                    return null;
                }

                if (!(device.Line is IATTLine line))
                {
                    XPLog.Telephony.TRACE("<null>: offline");

                    return null;
                }

                // The line's FMC feature must report a known state and a non-empty FMC number;
                // otherwise null is returned.
                var fmcData = line.GetFeatureFmc();
                if (fmcData == null || fmcData.State == enumFeatureStates.FEATURESTATE_UNKNOWN ||
                    ATTCallNumber.IsNullOrEmpty(fmcData.FmcNumber))
                {
                    XPLog.Telephony.TRACE("<null>: FMC setting invalid");

                    return null;
                }

                // Looks for a configured FMC device that matches the FMC number; a match other
                // than the EMPTY-type device is returned with its own display number.
                device = QueryDevice(m_devices, null, null, XPDeviceType.FMC, fmcData.FmcNumber);

                if (device != null && device.ID != XPDevice.IDFromFmcDeviceType(Atlas.Telephony.Fmc.ATTFmcDeviceTypes.EMPTY))
                {
                    XPLog.Telephony.TRACE("{1}{0}{2}{0}{3}{0}{4}: FMC setting valid",
                                          new object[] { Environment.NewLine, forwardings[0], forwardings[1], device.DisplayNumber, device });

                    return Tuple.Create(forwardings[0], forwardings[1], device.DisplayNumber, (IXPDevice) device);
                }
                else
                {
                    // Without such a device the setting counts as temporary: the raw FMC number is
                    // shown in forwarding format and no device is returned.
                    var displayNumber = new XPCallNumber(fmcData.FmcNumber, XPCallNumberType.Any, XPCallNumberDisplayFormat.Forwarding);
                    XPLog.Telephony.TRACE("{1}{0}{2}{0}{3}: FMC setting temporary",
                                          new object[] { Environment.NewLine, forwardings[0], forwardings[1], displayNumber });

                    return Tuple.Create(forwardings[0], forwardings[1], displayNumber, (IXPDevice) null);
                }
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
            }

            return null;
        }

        public IATTSoftphone GetSoftphoneConnection(IXPDevice a_device = null)
        {
            // Returns a softphone only if the "Enable0" setting (default true) is on, a line is
            // found, the device is a softphone device, and the line's phone is an enabled
            // IATTSoftphone; otherwise null.
            if (!GetSoftphoneSetting("Enable0", true))
            {
                return null;
            }

            var line = ValidateCTILine(ref a_device, false, false, false);
            if (line == null)
            {
                return null;
            }

            if (a_device == null || !a_device.IsSoftphoneDevice())
            {
                return null;
            }

            if (!(line.Phone is IATTSoftphone softphone) || !softphone.IsSoftphoneEnabled)
            {
                return null;
            }

            return softphone;
        }

        public Tuple<ATTForwardDataList, enumFeatureForwardFlags> GetAdvancedForwarding(IXPDevice a_device = null)
        {
            // Null unless the line supports FEATURE_FORWARD, the feature is not read-only and
            // forward data exists; the data is returned together with the line's current forward
            // flags.
            IATTLine line = ValidateCTILine(ref a_device, false, false, false);
            if (line == null)
            {
                return null;
            }

            if ((line.Features & enumFeatures.FEATURE_FORWARD) == 0 ||
                (line.FeaturesReadonly & enumFeatures.FEATURE_FORWARD) != 0)
            {
                return null;
            }

            var fwd = line.GetFeatureForward(enumFeatures.FEATURE_FORWARD);
            if (fwd == null)
            {
                return null;
            }

            return Tuple.Create(fwd, line.FeatureForwardFlags);
        }

        public async Task SetAdvancedForwardingAsync(IXPDevice a_device, ATTForwardDataList a_fwd,
                                                     enumFeatureForwardFlags a_reset = enumFeatureForwardFlags.FWDFLAG_UNKNOWN)
        {
            // a_reset is passed through unchanged and defaults to FWDFLAG_UNKNOWN; failures are
            // converted to display exceptions.
            var line = ValidateCTILine(ref a_device, true, false, true);

            try
            {
                await line.SetFeatureForwardAsync(enumFeatures.FEATURE_FORWARD, a_fwd, a_reset).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                throw XPExceptionToDisplayConverter.Convert(ex, null);
            }
        }
    }
}
