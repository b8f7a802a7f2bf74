/*
 * Wraps one telephony call from the Atlas layer as a model call with change-notifying properties
 * and a media connector that answers property queries through GetProperty. The constructor only
 * remembers the call. Attach is the IExtension<IATTCall> entry point: it subscribes OnCallChange
 * once, adds the command extension, and runs a first Update and a blocking number refresh. Each
 * later change flows through OnCallChange, which copies state through Update, picks media
 * properties from the change masks, fires them through the connector and refreshes partner and
 * connected numbers in the background. An optional AgentOND link to another XPCall can redirect
 * lookups to that call and forward changes to it. Detach unsubscribes, clears the call and resets
 * state on a pool thread, keeping connect time and history.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model.Extensions;
using PartyReason    = CALBEREL.XPhone.Model.XPCMediaParty.PartyReason;

#endregion

namespace CALBEREL.XPhone.Model
{
    public class XPCall : ATPropertyChangedBase, IExtensibleObject<XPCall>, IExtension<IATTCall>
    {
        /// <summary>
        /// These descriptors name the notifying properties. Update and
        /// UpdatePartnerAndConnectedNumber pass CallHistoryProperty, PartnerNumberProperty and
        /// ConnectedNumberProperty to AutoGet and AutoSet directly, which writes the backing values
        /// without running the public setters or their notifications.
        /// </summary>
        public static readonly ATPropertyInfo StateProperty                     = ATPropertyInfo.Create<XPCall>(c => c.State                               , true, false);
        public static readonly ATPropertyInfo FlagsProperty                     = ATPropertyInfo.Create<XPCall>(c => c.Flags                               , true, false);
        public static readonly ATPropertyInfo IsAssistedProperty                = ATPropertyInfo.Create<XPCall>(c => c.IsAssisted                          , true, false);
        public static readonly ATPropertyInfo AssistedStateProperty             = ATPropertyInfo.Create<XPCall>(c => c.AssistedState                      , true, false);
        public static readonly ATPropertyInfo PartnerNumberProperty             = ATPropertyInfo.Create<XPCall>(c => c.PartnerNumber                      , true, false);
        public static readonly ATPropertyInfo ConnectedNumberProperty           = ATPropertyInfo.Create<XPCall>(c => c.ConnectedNumber                    , true, false);
        public static readonly ATPropertyInfo TimeConnectedProperty             = ATPropertyInfo.Create<XPCall>(c => c.TimeConnected                      , true, false);
        public static readonly ATPropertyInfo CallHistoryProperty               = ATPropertyInfo.Create<XPCall>(c => c.CallHistory                        , true, false);
        public static readonly ATPropertyInfo DeviceProperty                    = ATPropertyInfo.Create<XPCall>(c => c.Device                             , true, false);
        internal static readonly ATPropertyInfo ConferenceRoomGuidProperty      = ATPropertyInfo.Create<XPCall>(c => c.ConferenceRoomGuid                 , true, false);

        /// <summary>
        /// Owning telephony component. It supplies the local time zone through Root, number
        /// formatting, the device list, the active device and the UpdateCalls hook that runs on
        /// attach and on each change.
        /// </summary>
        internal readonly XPComponentTelephony Component;

        /// <summary>
        /// Backing field of DialedNumber. It is written only through that setter, which may rebuild
        /// the number first.
        /// </summary>
        private        XPCallNumber m_dialedNumber       = null;

        /// <summary>
        /// Only stores the call. AttachOnce with a_init true sets BaseCall but does not subscribe,
        /// so no change events arrive until Attach is called with this same instance. The media
        /// connector is registered with GetProperty as its value source, and the
        /// FirePropertyChanged overloads later locate it through FindConnector.
        /// </summary>
        internal XPCall(XPComponentTelephony a_component, IATTCall a_call, IXPDevice a_device)
        {
            // The id is drawn before the argument checks, so a construction that throws still
            // consumes a number. Ids only grow, and all instances share the static counter.
            Id                   = Interlocked.Increment(ref m_nextId);

            if (a_component == null) throw new ArgumentNullException(nameof(a_component));
            if (a_call == null) throw new ArgumentNullException(nameof(a_call));

            Component            = a_component              ;
            Device               = a_device                 ;

            //
            // Extensions
            //

            Extensions           = new ExtensionCollection<XPCall>(this);

            //
            // MediaConnector
            //

            Extensions.Add(new XPCMediaConnector<XPCall>(null, GetProperty));

            //
            // Attach
            //
            AttachOnce(a_call, true);
        }

        /// <summary>
        /// Process-wide sequence number, shown by ToString to tell instances apart.
        /// </summary>
        public long Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Device on which the call is shown. OnCallChange may replace it when routing info names
        /// an FMC device type and IsAnyDevice holds for the current device.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IXPDevice Device
        {
            get => AutoGet<IXPDevice>();
            private set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        public enumCallStates State
        {
            get => AutoGet<enumCallStates>();
            private set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        public enumCallStateFlags Flags
        {
            get => AutoGet<enumCallStateFlags>();
            private set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        public bool IsAssisted
        {
            get => AutoGet<bool>();
            private set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        public enumCallStateFlags2 AssistedState
        {
            get => AutoGet<enumCallStateFlags2>();
            private set => AutoSet(value);
        }

        /// <summary>
        /// Converted on every read from the call's UTC start to the root's local time zone. A
        /// detached call reports DateTime.Today (midnight today), not MinValue as TimeFinished
        /// does.
        /// </summary>
        public DateTime TimeStarted
        {
            get
            {
                // ReSharper disable once ConstantConditionalAccessQualifier, PossibleNullReferenceException
                return BaseCall != null ? ATCSServices.ConvertTimeFromUtc(BaseCall.TimeStarted, Component.Root.LocalTimeZone) : DateTime.Today;
            }
        }

        public DateTime TimeFinished
        {
            get
            {
                // ReSharper disable once ConstantConditionalAccessQualifier, PossibleNullReferenceException
                return BaseCall != null ? ATCSServices.ConvertTimeFromUtc(BaseCall.TimeFinished, Component.Root.LocalTimeZone) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Stored, not computed: Update converts the call's UTC connect time into the root time
        /// zone. The value survives Detach, so a finished call still shows it, and it is MinValue
        /// until first set.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public DateTime TimeConnected
        {
            get => AutoGet(DateTime.MinValue);
            private set => AutoSet(value);
        }

        /// <summary>
        /// Read live from the wrapped call, so it drops to zero once the call is detached, unlike
        /// TimeConnected, which is kept.
        /// </summary>
        public TimeSpan TimeSpanConnected
        {
            get
            {
                // ReSharper disable once ConstantConditionalAccessQualifier, PossibleNullReferenceException
                return BaseCall?.TimeSpanConnected ?? TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Null once the call is detached; Guid below behaves the same way.
        /// </summary>
        public string CallID
        {
            get
            {
                // ReSharper disable once ConstantConditionalAccessQualifier, PossibleNullReferenceException
                return BaseCall?.CallID;
            }
        }

        public ATGuid? Guid
        {
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                return BaseCall?.Guid;
            }
        }

        /// <summary>True when the partner of this call is the device a conversation status reports.</summary>
        internal bool MatchSessionStatus(CALBEREL.Atlas.Conference.ATCConversationSessionStatus a_status)
        {
            // Prefers the partner number and uses the dialed number only when the partner number
            // is empty. A missing status or an empty device address never matches.
            if (a_status == null || string.IsNullOrEmpty(a_status.DeviceAddress)) return false;
            var number = GetDialedOrPartnerNumber(true);
            return !ATTCallNumber.IsNullOrEmpty(number) && number.Equals(a_status.DeviceAddress);
        }

        /// <summary>
        /// Example: with partner 123 and dialed 456, preferring the partner yields 123, otherwise
        /// 456. With an empty partner, both modes fall to the converted dialed number. With an
        /// empty dialed number, both yield the partner number, which may itself be Empty.
        /// </summary>
        public ATTCallNumber GetDialedOrPartnerNumber(bool a_preferPartner = true)
        {
            return a_preferPartner
                ? PartnerNumber.IsEmpty
                    ? XPCallNumber.Convert(DialedNumber)
                    : this.PartnerNumber
                : XPCallNumber.Convert(DialedNumber) is var a_dialedNumber && !a_dialedNumber.IsEmpty
                    ? a_dialedNumber
                    : this.PartnerNumber;
            
        }

        /// <summary>
        /// Classifies the chosen number through the contacts component. When that component is
        /// absent or returns null, the type is Any.
        /// </summary>
        public XPCallNumberType GetDialedOrPartnerNumberType(bool a_preferPartner = true)
        {
            XPComponentContacts a_components = Component.Root.GetComponent<XPComponentContacts>();
            return a_components?.GetWellknownNumberType(GetDialedOrPartnerNumber(a_preferPartner)) ?? XPCallNumberType.Any;
        }

        [ATSupportPropertyChanged(true)]
        public ATTCallNumber PartnerNumber
        {
            get => AutoGet(ATTCallNumber.Empty);
            internal set
            {
                // Null is stored as Empty so readers can test IsEmpty without a null check. Only
                // when AutoSet reports a real change does the setter trace and refire Description,
                // NativeDescription and ContactUri, the three media properties GetProperty derives
                // from this number.
                if(value == null) value = ATTCallNumber.Empty;

                if (AutoSet(value))
                {
                    XPLog.Conversation.TRACE(this);
                    FirePropertyChanged(XPCMediaProperty.Description
                                      , XPCMediaProperty.NativeDescription
                                      , XPCMediaProperty.ContactUri
                                       );
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public ATTCallNumber ConnectedNumber
        {
            get =>  AutoGet(ATTCallNumber.Empty);
            internal set
            {
                // Same null-to-Empty rule as PartnerNumber, but a change here refires only
                // ContactUri.
                if (value == null) value = ATTCallNumber.Empty;

                if (AutoSet(value))            
                {
                    XPLog.Conversation.TRACE(this);
                    FirePropertyChanged(XPCMediaProperty.ContactUri);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public string CallHistory
        {
            // Empty string when never set. Update rewrites it only when the raw stored value is
            // non-null, and Detach keeps it.
            get => AutoGet(string.Empty);
            private set => AutoSet(value);
        }

        /// <summary>
        /// Reads BaseCall once, so the detached check and the flag test see the same call. An
        /// incoming call (CSA_INCALL) prints IN- with its state. Any other call prints OUT- plus
        /// the dialed number, IsAssisted and the AgentOND link flags.
        /// </summary>
        public override string ToString()
        {
            IATTCall a_call = BaseCall;

            return a_call == null
                ? $"XPCall({Id}): detached"
                : a_call.Flags.HasFlag(enumCallStateFlags.CSA_INCALL)
                    ? $"XPCall({Id}): PartnerNumber={PartnerNumber}, Started={TimeStarted}, State=IN-{State}, CallID={CallID}, Device={Device}"
                    : $"XPCall({Id}): PartnerNumber={PartnerNumber}, DialedNumber={DialedNumber}, Started={TimeStarted}, State=OUT-{State}, CallID={CallID}, IsAssisted={IsAssisted}, Device={Device}, AgentOND={AgentONDCall?.Item2}";
        }

        /// <summary>
        /// Runs the action on a snapshot of BaseCall, so a concurrent Detach that clears it cannot
        /// make the action see null. The action is skipped without notice when the call is
        /// detached.
        /// </summary>
        internal void Execute(Action<IATTCall> a_execute)
        {
            if (a_execute == null) return;

            IATTCall a_call = BaseCall;

            if (a_call != null)
                a_execute(a_call);
        }

        /// <summary>
        /// Returns a_default when no function is given or the call is detached; otherwise returns
        /// the function's result for the snapshot call.
        /// </summary>
        internal TReturn Execute<TReturn>(Func<IATTCall, TReturn> a_execute, TReturn a_default = default)
        {
            if (a_execute == null)
                return a_default;

            // ReSharper disable once ConstantConditionalAccessQualifier, PossibleNullReferenceException
            return BaseCall is IATTCall a_call
                ? a_execute(a_call)
                : a_default;
        }

        /// <summary>
        /// The wrapped call. It is set only by the constructor and cleared by Detach, and never
        /// replaced by a different call, because AttachOnce seeds it only while it is empty.
        /// </summary>
        internal IATTCall BaseCall
        {
            get;
            private set;
        }

        /// <summary>
        /// Effective call for party and number lookups. A detached call gives null. With no link,
        /// or a link without Primary, it is the own BaseCall. A Primary link gives the linked
        /// XPCall's BaseCall, falling back to the own call when the linked one is detached.
        /// </summary>
        private IATTCall BaseCallFromAgentOND
        {
            get
            {
                if (BaseCall == null) return null;

                var a_agentONDCall = AgentONDCall;

                if (a_agentONDCall == null) return BaseCall;

                return (a_agentONDCall.Value.Item2 & XPAgendONDCallFlags.Primary) != 0
                    ? a_agentONDCall.Value.Item1.BaseCall ?? BaseCall
                    : BaseCall;
            }
        }

        internal bool IsPublished
        {
            get;
            set;
        }

        internal XPCallNumber DialedNumber
        {
            get => m_dialedNumber;
            set
            {
                try
                {
                    // A number whose CallNumber fails HasValidCnoService is rebuilt through
                    // Component.ToCallNumber from its raw value, keeping Type and DisplayFormat.
                    // Null or empty numbers are stored as given.
                    if (Component != null && XPCallNumber.IsNullOrEmpty(value) == false && value.CallNumber != null && !value.CallNumber.HasValidCnoService)
                    {
                        value = new XPCallNumber(
                            Component.ToCallNumber(value.CallNumber.GetCallNumber()),
                            value.Type,
                            value.DisplayFormat
                        );
                    }
                }
                catch
                {
                    // E.g. Changing user which causes CallNumbers to be invalid
                }

                // Reached both after a successful rebuild and after a swallowed failure; after a
                // failure the value passed in is stored unchanged.
                m_dialedNumber = value;
            }
        }

        /// <summary>
        /// While an effective call exists, the party always comes from that call's history and
        /// a_existing is ignored. Only a detached call falls back to the stored PartnerNumber: it
        /// returns null when that is Empty, reuses a_existing when its number compares equal, and
        /// otherwise builds a new CN_PARTNER party with no flags.
        /// </summary>
        internal ATTCallParty GetPartnerParty(ATTCallParty a_existing = null)
        {
            ATTCallNumber a_partnerNumber = this.PartnerNumber;
            var           a_baseCall      = BaseCallFromAgentOND;

            if (a_baseCall != null) return a_baseCall.GetPartnerPartyFromHistory(a_partnerNumber);

            if (a_partnerNumber.IsEmpty) return null;
        
            if (a_existing != null && a_existing.Number == a_partnerNumber) return a_existing;
        
            return new ATTCallParty(enumCallNumbers.CN_PARTNER, a_partnerNumber, null, enumCallStateFlags.CSF_EMPTY);
        }
        
        /// <summary>
        /// Same rules as GetPartnerParty, applied to ConnectedNumber. The detached fallback also
        /// labels its new party CN_PARTNER.
        /// </summary>
        internal ATTCallParty GetConnectedParty(ATTCallParty a_existing = null)
        {
            ATTCallNumber a_connectedNumber = this.ConnectedNumber;
            var           a_baseCall        = BaseCallFromAgentOND;

            if (a_baseCall != null) return a_baseCall.GetPartnerPartyFromHistory(a_connectedNumber);
        
            if (a_connectedNumber.IsEmpty) return null;
        
            if (a_existing != null && a_existing.Number == a_connectedNumber) return a_existing;
        
            return new ATTCallParty(enumCallNumbers.CN_PARTNER, a_connectedNumber, null, enumCallStateFlags.CSF_EMPTY);
        }

        /// <summary>
        /// Re-read by Update when CSA2 info changed or when no change info is given, and reset to
        /// null once the call is detached.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        internal ATGuid? ConferenceRoomGuid
        {
            get => AutoGet<ATGuid?>();
            private set => AutoSet(value);
        }

        /// <summary>
        /// Link to another XPCall with flags. Primary makes lookups use that call (see
        /// BaseCallFromAgentOND), and AnyDevice makes OnCallChange forward each change to it. Reads
        /// and writes hold DefaultPropertyLock in read or write mode.
        /// </summary>
        internal (XPCall Call, XPAgendONDCallFlags Flags)? AgentONDCall
        {
            get
            {
                using(new ATAutoLock(DefaultPropertyLock, ATAutoLock.LockMode.Read))
                    return m_agentONDCall;
            }
            set
            {
                using (new ATAutoLock(DefaultPropertyLock, ATAutoLock.LockMode.Write))
                    m_agentONDCall = value;

                // After storing the link, a change is replayed only when the call is attached and
                // its effective call now differs, that is, a Primary link to an attached call. The
                // replay keeps state and flags unchanged and sets every change mask, so all media
                // properties and numbers are recomputed from the linked call. Clearing the link,
                // or setting a non-Primary one, leaves both sides equal and triggers nothing.
                var a_call = BaseCall;

                if (a_call != null && !ReferenceEquals(a_call, BaseCallFromAgentOND))
                {
                    OnCallChange(a_call, a_call.State, a_call.State, a_call.Flags, a_call.Flags, enumCallChange.CC_ALL_MASK, enumCallNumbers.CN_ALL_MASK, enumCallInfo.CALLINFO_CALLDATA);
                }
            }
        }

        /// <summary>
        /// Handler for the wrapped call's change event. The AgentOND setter and a linked call
        /// forwarding its changes also call it directly. The masks tell which state, numbers and
        /// infos changed, and the handler reads current values from BaseCall rather than from the
        /// arguments.
        /// </summary>
        private void OnCallChange(
            IATTCall         a_call
          , enumCallStates   a_nNewState
          , enumCallStates   a_nOldState
          , enumCallStateFlags a_nNewFlags
          , enumCallStateFlags a_nOldFlags
          , enumCallChange a_nCallChange
          , enumCallNumbers  a_nChangedNumbers
          , enumCallInfo     a_nChangedInfos
        ) 
        {
            // ReSharper disable once PossibleNullReferenceException
            bool a_updateCalls = m_callUpdateInitialized;

            // UpdateCalls runs exactly once per change. Until it first returns true it runs before
            // processing, with a null result counting as false; from then on it runs at the end.
            // The snapshot taken above keeps the first true result from causing a second call for
            // the same change.
            if(!a_updateCalls)
                m_callUpdateInitialized = Component.UpdateCalls(this) ?? false;

            // Update receives the changed infos so that ConferenceRoomGuid is re-read only for
            // CSA2 changes.
            Update(a_nChangedInfos);

            //
            // Identify properties to be fired 
            //

            var a_fireProperty_lazy = new Lazy<HashSet<XPCMediaProperty>>();

            // The set is allocated only when some mask matches, and the HashSet drops duplicates.
            // Example: a pure CC_STATE change queues only State and Status, while a change with no
            // matching bits creates nothing, so the Lazy overload fires nothing.
            if ((a_nCallChange & (enumCallChange.CC_STATE | enumCallChange.CC_ATTRIBUTES)) != 0)
            {
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.State);
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.Status);
            }

            if ((a_nChangedInfos & enumCallInfo.CALLINFO_CALLDATA) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.Description);

            if ((a_nChangedInfos & enumCallInfo.CALLINFO_TIME_STARTED) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.TimeStarted);

            // A party is refired when either its number or its name info changed; the same pairing
            // applies to the redirecting and redirection parties below.
            if ((a_nChangedNumbers & enumCallNumbers.CN_PARTNER) != 0
             || (a_nChangedInfos   & enumCallInfo.CALLINFO_PARTNER_NAME) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.CalledParty);

            if ((a_nChangedNumbers & enumCallNumbers.CN_REDIRECTING) != 0
             || (a_nChangedInfos   & enumCallInfo.CALLINFO_REDIRECTING_NAME) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.RedirectingParty);

            if ((a_nChangedNumbers & enumCallNumbers.CN_REDIRECTION) != 0
             || (a_nChangedInfos   & enumCallInfo.CALLINFO_REDIRECTION_NAME) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.RedirectionParty);

            if ((a_nChangedInfos   & enumCallInfo.CALLINFO_PARTNER_CALLS) != 0)
                a_fireProperty_lazy.Value.Add(XPCMediaProperty.PartnerWaitingParty);

            FirePropertyChanged(a_fireProperty_lazy);
            
            // A new partner number, or the first move into CS_CONNECTED (e.g. DIALING to
            // CONNECTED), starts a background refresh of both numbers; its notifications may
            // arrive after this method returns. CallHistory is fired in that case and also
            // whenever any other media property was queued.
            if ((a_nChangedNumbers & enumCallNumbers.CN_PARTNER) != 0 || (a_nNewState == enumCallStates.CS_CONNECTED && a_nOldState != enumCallStates.CS_CONNECTED))
            {
                UpdatePartnerAndConnectedNumber(true);
                FirePropertyChanged(XPCMediaProperty.CallHistory);
            }
            else if (a_fireProperty_lazy.IsValueCreated)
            {
                FirePropertyChanged(XPCMediaProperty.CallHistory);
            }

            {
                // Only links flagged AnyDevice get the change forwarded. The linked call receives
                // the same states and masks together with its own BaseCall.
                var a_agentONDCall = AgentONDCall;

                if (a_agentONDCall != null && (a_agentONDCall.Value.Item2 & XPAgendONDCallFlags.AnyDevice) != 0)
                {
                    a_agentONDCall.Value.Item1.OnCallChange(a_agentONDCall.Value.Item1.BaseCall, a_nNewState, a_nOldState, a_nNewFlags, a_nOldFlags, a_nCallChange, a_nChangedNumbers, a_nChangedInfos);
                    XPLog.Telephony.TRACE(() => $"{this}: Forwarded CallChange to AgentONDCall: {a_agentONDCall}");
                }
            }

            // Use another device if the actual device 
            // does not seem to handle this call
            if ((a_nChangedInfos & enumCallInfo.CALLINFO_ROUTING) != 0 && Device.IsAnyDevice())
            {
                // The FMC device type comes from the call data. EMPTY, which also results when
                // there is no call data, keeps the current device.
                var a_fmcDeviceType = BaseCall.CallData?.FmcDeviceType ?? Atlas.Telephony.Fmc.ATTFmcDeviceTypes.EMPTY;

                if (a_fmcDeviceType != Atlas.Telephony.Fmc.ATTFmcDeviceTypes.EMPTY)
                {
                    // The first XPDevice in the component list with the same FMC type is chosen.
                    // Non-XPDevice entries and devices without an FMC tuple never match.
                    IXPDevice a_suitableDevice = Component.Devices.FirstOrDefault(d => d is XPDevice a_d && a_d.FmcDevice?.Item1 == a_fmcDeviceType);

                    if (a_suitableDevice != null && !ReferenceEquals(a_suitableDevice, Device))
                    {
                        // IsActiveDevice is refired because GetProperty answers it by comparing
                        // this Device with the component's active device.
                        Device = a_suitableDevice;
                        FirePropertyChanged(XPCMediaProperty.IsActiveDevice);
                    }
                }
            }

            // The post-processing UpdateCalls for calls that are already initialized (see the
            // snapshot taken at the top).
            if(a_updateCalls)
                Component.UpdateCalls(this);
        }

        /// <summary>
        /// Becomes true once Component.UpdateCalls returns true for this call, and is never reset.
        /// </summary>
        private          bool                             m_callUpdateInitialized = false;

        /// <summary>
        /// Value source of the media connector. Each query is answered from current state, reading
        /// BaseCall and the effective AgentOND call once so that one answer sees a consistent pair.
        /// Party properties return null (via break) when no party applies, and properties not
        /// handled here also yield null.
        /// </summary>
        private object GetProperty(XPCMedia a_media, XPCMediaConnector<XPCall> a_connector, XPCMediaProperty a_property)
        {
            IATTCall           a_call             = BaseCall;
            IATTCall           a_callFromAgentOnd = BaseCallFromAgentOND;
            ATTCallParty       a_partnerParty;

            switch (a_property)
            {
                case XPCMediaProperty.State:
                    return GetMediaState();

                case XPCMediaProperty.Status:
                    return GetMediaStatus();

                case XPCMediaProperty.Description:
                    // Empty text while detached. Otherwise it is the display name of the partner
                    // party found in the effective call's history, with numbers formatted in the
                    // default display format.
                    if (a_callFromAgentOnd == null) return string.Empty;

                    a_partnerParty = a_callFromAgentOnd.GetPartnerPartyFromHistory(this.PartnerNumber);
                    return ATTCallParty.GetDisplayName(a_partnerParty, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default));

                case XPCMediaProperty.NativeDescription:
                    // Formats only the stored partner number, with no name from history, so it
                    // still works after Detach.
                    return ATTCallNumber.GetDisplayNumber(this.PartnerNumber, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default));

                case XPCMediaProperty.ContactUri:
                    return ATTCallNumber.ToUri(this.PartnerNumber, true, true);

                case XPCMediaProperty.NativeCommands:
                    // Commands come from the wrapped call itself, not from the AgentOND call, and
                    // the shared empty list is returned while detached.
                    return a_call?.GetCommands() ?? ATCommand.EmptyList;

                case XPCMediaProperty.TimeStarted:
                    return TimeStarted;

                case XPCMediaProperty.CalledParty:
                    if (a_callFromAgentOnd == null) break;

                    {
                        var a_calledParty = a_callFromAgentOnd.CallParty(enumCallNumbers.CN_PARTNER);

                        // No called party is reported when the partner number equals the effective
                        // call's own line address. The called party always carries reason 0.
                        if (a_calledParty == null || ATTCallNumber.IsNullOrEmpty(a_calledParty.Number) || a_callFromAgentOnd.Line.AddressNumber == a_calledParty.Number)
                            break;

                        return new XPCMediaParty(PartyReason.Called, 0)
                        {
                            ContactUri  = ATTCallParty.ToUri(a_calledParty)                                           ,
                            Description = ATTCallParty.GetDisplayName(a_calledParty, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default)),
                            NumberParty = a_calledParty
                        };
                    }

                case XPCMediaProperty.RedirectingParty:
                    if (a_callFromAgentOnd == null) break;

                    {
                        var a_redirectingParty = a_callFromAgentOnd.CallParty(enumCallNumbers.CN_REDIRECTING);

                        if (a_redirectingParty == null || ATTCallNumber.IsNullOrEmpty(a_redirectingParty.Number))
                            break;

                        // Unlike the called party, the redirect reason is read from the party
                        // itself; the redirection case below does the same.
                        return new XPCMediaParty(PartyReason.Redirecting, ATTCallParty.GetReason(a_redirectingParty))
                        {
                            ContactUri  = ATTCallParty.ToUri(a_redirectingParty)                                           ,
                            Description = ATTCallParty.GetDisplayName(a_redirectingParty, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default)),
                            NumberParty = a_redirectingParty
                        };
                    }

                case XPCMediaProperty.RedirectionParty:
                    if (a_callFromAgentOnd == null) break;

                    {
                        var a_redirectionParty = a_callFromAgentOnd.CallParty(enumCallNumbers.CN_REDIRECTION);

                        if (a_redirectionParty == null || ATTCallNumber.IsNullOrEmpty(a_redirectionParty.Number))
                            break;

                        return new XPCMediaParty(PartyReason.Redirection, ATTCallParty.GetReason(a_redirectionParty))
                        {
                            ContactUri  = ATTCallParty.ToUri(a_redirectionParty)                                           ,
                            Description = ATTCallParty.GetDisplayName(a_redirectionParty, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default)),
                            NumberParty = a_redirectionParty
                        };
                    }

                case XPCMediaProperty.PartnerWaitingParty:
                    if (a_call == null) break;

                    // Only calls reporting CALLINFO_PARTNER_CALLS are inspected. Example: partner
                    // calls [connected A, on-hold B] yield B, and [connected A, signalling C]
                    // yield A. The waiting party carries CSA_TRANSFERRED, and errors while reading
                    // the partner calls are logged and answered with null.
                    if (a_call.HasInfos(enumCallInfo.CALLINFO_PARTNER_CALLS))
                    {
                        // Prefer call on hold, use any as fallback
                        try
                        {
                            var a_partnerCalls = a_call.PartnerCalls;
                            if (a_partnerCalls == null || a_partnerCalls.Count == 0) break;

                            var a_partnerCall = a_partnerCalls.FirstOrDefault(c => c.State == enumCallStates.CS_ONHOLD) ?? a_partnerCalls.First();
                            var a_waitingParty = new ATTCallParty(enumCallNumbers.CN_PARTNER, a_partnerCall.PartnerNumber, null, enumCallStateFlags.CSA_TRANSFERRED);

                            return new XPCMediaParty(PartyReason.PartnerCall, 0)
                            {
                                ContactUri  = ATTCallNumber.ToUri(a_partnerCall.PartnerNumber, true, true)  ,
                                Description = ATTCallParty.GetDisplayName(a_waitingParty, n => Component.NumberFormat.FormatDisplayNumber(n, XPCallNumberDisplayFormat.Default)),
                                NumberParty = a_waitingParty
                            };
                        }
                        catch(Exception e)
                        {
                            XPLog.Conversation.ERROR(e);
                            break;
                        }
                    }
                    break;
                case XPCMediaProperty.CallHistory:
                    return this.CallHistory;

                case XPCMediaProperty.IsActiveDevice:
                        // True when either device is unknown. When the active device is a
                        // softphone, any softphone device counts as active; otherwise the device
                        // IDs must match.
                        var a_activeDevice = Component.ActiveDevice;
                        return a_activeDevice == null || Device == null ? true 
                            : a_activeDevice.IsSoftphoneDevice() ? Device.IsSoftphoneDevice() : a_activeDevice.ID == Device.ID;
            }

            return null;
        }

        /// <summary>
        /// Detached calls map to Disconnected. Dialing splits on the ringback flag: with
        /// CSA_RINGBACK the state is Notified, otherwise Connecting. Any state not listed maps to
        /// Unknown.
        /// </summary>
        private XPCMediaState GetMediaState()
        {
            var a_call = BaseCall;
            if (a_call == null) return XPCMediaState.Disconnected;

            switch(a_call.State)
            {
                case enumCallStates.CS_IDLED:
                    return XPCMediaState.Disconnected;

                case enumCallStates.CS_IDLEC:
                    return XPCMediaState.Disconnecting;

                case enumCallStates.CS_ONHOLD:
                    return XPCMediaState.OnHold;

                case enumCallStates.CS_SIGNALLING:
                    return XPCMediaState.Offering;

                case enumCallStates.CS_BUSY:
                    return XPCMediaState.Failed;

                case enumCallStates.CS_DIALING:
                    if(a_call.HasFlags(enumCallStateFlags.CSA_RINGBACK))
                        return XPCMediaState.Notified;
                    return XPCMediaState.Connecting;

                case enumCallStates.CS_CONNECTED:
                    return XPCMediaState.Connected;

                default:
                    return XPCMediaState.Unknown;
            }
        }

        /// <summary>
        /// Only CS_CONNECTED is Active. Ended, busy and detached calls are Disabled, and dialing,
        /// signalling, on hold or any other state is Inactive.
        /// </summary>
        private XPCMediaStatus GetMediaStatus()
        {
            var a_call = BaseCall;
            if (a_call == null) return XPCMediaStatus.Disabled;

            switch (a_call.State)
            {
                case enumCallStates.CS_CONNECTED:
                    return XPCMediaStatus.Active;

                case enumCallStates.CS_IDLED:
                case enumCallStates.CS_BUSY:
                case enumCallStates.CS_IDLEC:
                    return XPCMediaStatus.Disabled;
                
                default:
                    return XPCMediaStatus.Inactive;
            }
        }

        // Interprete call state trying to eleminate professional call assist button lockout 
        //    when a call is blocking the other two buttons
        //    due to the design of the call assist buttons
        private static enumCallStateFlags2 EvaluateAssistedState(
            enumCallStates a_state
          , enumCallStateFlags2 a_flags
        )
        {
            // No support in states
            if ((a_state & (enumCallStates.CS_IDLED | enumCallStates.CS_BUSY | enumCallStates.CS_IDLEC)) != 0)
                return enumCallStateFlags2.CSA2_EMPTY;

            // Connected or on hold with at least one assistance flag
            if ((a_state & (enumCallStates.CS_CONNECTED | enumCallStates.CS_ONHOLD)) != 0 && ((enumCallStateFlags2.CSA2_ASSISTED_MASK | enumCallStateFlags2.CSA2_ASSISTED_RINGBACK | enumCallStateFlags2.CSA2_ASSISTED_DELIVERED | enumCallStateFlags2.CSA2_ASSISTED_PENDING | enumCallStateFlags2.CSA2_ASSISTED_INITIATED | enumCallStateFlags2.CSA2_LOCAL_CONNECT_PENDING | enumCallStateFlags2.CSA2_ASSISTED_INTERCONNECTED | enumCallStateFlags2.CSA2_ASSISTED_CONNECTED) & a_flags) != 0)
                return enumCallStateFlags2.CSA2_LOCAL_CONNECT_PENDING;

            // Hold
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_LOCAL_CONNECT_PENDING))
                return enumCallStateFlags2.CSA2_LOCAL_CONNECT_PENDING;

            // Conference
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_ASSISTED_INTERCONNECTED))
                return enumCallStateFlags2.CSA2_ASSISTED_INTERCONNECTED;

            // Consultation
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_ASSISTED_CONNECTED))
                return enumCallStateFlags2.CSA2_ASSISTED_CONNECTED;

            // Reroute
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_ASSISTED_PENDING ))
                return enumCallStateFlags2.CSA2_ASSISTED_PENDING;

            // Redirect
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_ASSISTED_INITIATED))
                return enumCallStateFlags2.CSA2_ASSISTED_INITIATED;

            // Consultation control
            if (a_flags.HasFlag(enumCallStateFlags2.CSA2_ASSISTED_RINGBACK))
                return enumCallStateFlags2.CSA2_ASSISTED_RINGBACK;

            // Normal
            return enumCallStateFlags2.CSA2_EMPTY;
        }

        /// <summary>
        /// Copies the call's state into the notifying properties inside one SuspendPropertyChanged
        /// scope. A null a_nChangedInfos, as passed from Attach and Detach, counts as a CSA2
        /// change, so ConferenceRoomGuid is always re-read on a full update.
        /// </summary>
        private void Update(enumCallInfo? a_nChangedInfos = default)
        {
            using(SuspendPropertyChanged())
            {
                IATTCall a_call = BaseCall;

                if (a_call == null)
                {
                    State                      =  0;
                    Flags                      =  0;
                    IsAssisted                 =  false;
                    AssistedState              =  0;
                    ConferenceRoomGuid         =  null;

                    // Keep TimeConnected and CallHistory as for the detached state
                    // That's useful for call history

                    return;
                }

                State                  =  a_call.State;
                Flags                  =  a_call.Flags;
                // Any one of the three assistance reasons makes the call assisted; the reason is a
                // counted field, so it is masked and compared, not tested bit by bit.
                var reason             =  a_call.Flags & enumCallStateFlags.CSA_REASON_MASK;
                IsAssisted             =  reason == enumCallStateFlags.CSA_ASSISTED || reason == enumCallStateFlags.CSA_REDIRECTED || reason == enumCallStateFlags.CSA_PICKUPED;
                // Evaluated only for assisted calls. EvaluateAssistedState checks in priority
                // order: an ended or busy state yields empty, and a connected or on-hold call with
                // any listed assistance flag collapses to LOCAL_CONNECT_PENDING. Otherwise the
                // first flag present among local connect pending, interconnected, connected,
                // pending, initiated and ringback wins. Example: signalling with INTERCONNECTED
                // and PENDING yields INTERCONNECTED.
                AssistedState          =  IsAssisted ? EvaluateAssistedState(a_call.State, a_call.Flags2) : 0;

                // Converted on every update, so a later connect time replaces an earlier one.
                TimeConnected          = ATCSServices.ConvertTimeFromUtc(a_call.TimeConnected, Component.Root.LocalTimeZone);

                try
                {
                    // History is reformatted only when the stored value, read with a null default,
                    // is non-null. A formatting error is logged and leaves the previous history in
                    // place.
                    if (AutoGet<string>(CallHistoryProperty, (string)null) != null)
                        CallHistory = ATTCltRoot.FormatCallHistory(a_call);
                }
                catch(Exception e)
                {
                    XPLog.Telephony.ERROR(e);
                }

                // Update call flags.
                if (((a_nChangedInfos ?? enumCallInfo.CALLINFO_CSA2) & enumCallInfo.CALLINFO_CSA2) != 0)
                     ConferenceRoomGuid = a_call.GetConfernceRoomGuid();
            }
        }

        /// <summary>
        /// Declared async void, so callers never wait beyond its first await, and every exception
        /// is caught and logged here. The connected number is the effective call's current
        /// CN_PARTNER number, and the partner number is the validated one from that call's history.
        /// </summary>
        private async void UpdatePartnerAndConnectedNumber(bool a_async = true)
        {
            try
            {
                var a_call = BaseCallFromAgentOND;
                if (a_call == null) return;
            
                var a_connectedNumber = a_call.CallNumber(enumCallNumbers.CN_PARTNER);
                
                ATTCallNumber a_number = null;

                // OnCallChange uses the awaiting mode. Attach uses the blocking mode, which waits
                // up to 200 ms; on timeout the current CN_PARTNER number also serves as the
                // partner number and a warning is logged.
                if (a_async)
                {
                    a_number = (await a_call.GetValidPartnerNumberFromHistoryAsync().ContinueWithThreadPool());
                } 
            
                else
                {
                    var a_numberTask = a_call.GetValidPartnerNumberFromHistoryAsync();
            
                    if (a_numberTask.Wait(TimeSpan.FromMilliseconds(200)))
                        a_number = a_numberTask.Result;
                    else
                    { 
                        a_number = a_connectedNumber;
                        XPLog.Telephony.WARNING(() => $"{this}Timeout while calling GetValidPartnerNumberFromHistoryAsync, using last number {a_number}");
                    }
                }
            
                var a_changedProperties = new List<XPCMediaProperty>();
            
                // Writes go through the property descriptors, bypassing the public setters, so
                // notifications are collected here instead. The validator fires
                // ContactSearchPending and accepts the value only when it differs from the stored
                // one; returning null keeps the old value.
                using (SuspendPropertyChanged())
                {
                    if (AutoSetAndValidateUpdate(a_number,
                        (ov, nv) =>
                        {
                            if (!Equals(ov, nv))
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                // Propagate update
                                FirePropertyChanged(XPCMediaProperty.ContactSearchPending);

                                // Set new value
                                return Tuple.Create(true, nv);
                            }

                            // Keep old value
                            return null;
                        }
                      , PartnerNumberProperty
                    ))
                    {
                        // A partner change refires the same three media properties that the
                        // PartnerNumber setter would.
                        a_changedProperties.Add(XPCMediaProperty.Description);
                        a_changedProperties.Add(XPCMediaProperty.NativeDescription);
                        a_changedProperties.Add(XPCMediaProperty.ContactUri);
                    }

                    if (AutoSet(a_connectedNumber, ConnectedNumberProperty))
                        a_changedProperties.Add(XPCMediaProperty.ConnectedParty);
                }

                // Traces only when the partner changed, which adds three entries. A
                // connected-number change alone adds one entry and is not traced.
                if (a_changedProperties.Count > 1)
                    XPLog.Conversation.TRACE(this);

                // The list is passed on even when it is empty.
                FirePropertyChanged(a_changedProperties);
            }
            catch(Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }
        }

        /// <summary>
        /// Every overload routes to this call's own media connector, found by FindConnector with a
        /// null URI. Without a connector nothing is fired, and a null property is passed through as
        /// given.
        /// </summary>
        public void FirePropertyChanged(XPCMediaProperty? a_property = null)
        {
            XPCMediaConnector<XPCall>.FindConnector(this, (ATUri)null, true)?.FirePropertyChanged(a_property);
        }

        public void FirePropertyChanged(params XPCMediaProperty[] a_properties)
        {
            XPCMediaConnector<XPCall>.FindConnector(this, (ATUri)null, true)?.FirePropertyChanged(a_properties);
        }

        public void FirePropertyChanged(IEnumerable<XPCMediaProperty> a_properties)
        {
            XPCMediaConnector<XPCall>.FindConnector(this, (ATUri)null, true)?.FirePropertyChanged(a_properties);
        }
      
       /// <summary>
       /// Skips the connector entirely when the set was never created, that is, when no property
       /// was queued.
       /// </summary>
       public void FirePropertyChanged(Lazy<HashSet<XPCMediaProperty>> a_properties)
        {
            if (a_properties.IsValueCreated == false) return;
            XPCMediaConnector<XPCall>.FindConnector(this, (ATUri)null, true)?.FirePropertyChanged(a_properties.Value.ToArray());
        }

        /// <summary>
        /// The call's own extension collection. It holds the media connector added by the
        /// constructor.
        /// </summary>
        public IExtensionCollection<XPCall> Extensions
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Stays 0 until the first full attach, then 1 for good. OnCallChange is therefore
        /// subscribed at most once, and a detached call is never attached again.
        /// </summary>
        private int     m_attacheOnce    = 0;
        /// <summary>
        /// Shared counter behind Id, incremented atomically.
        /// </summary>
        private static  long m_nextId;
        /// <summary>
        /// Backing value of AgentONDCall, accessed only under DefaultPropertyLock.
        /// </summary>
        private (XPCall Call, XPAgendONDCallFlags Flags)? m_agentONDCall;
        
        /// <summary>
        /// Combinable link flags. Primary redirects lookups to the linked call, and AnyDevice
        /// forwards changes to it.
        /// </summary>
        [Flags]
        internal enum XPAgendONDCallFlags
        {
            Empty     = 0,
            Primary   = 1,
            AnyDevice = 2,
            Hidden    = 4
        }

        /// <summary>
        /// With a_init, it only seeds BaseCall, and only while nothing is set yet. Otherwise it
        /// ignores a null owner or a detached call, throws ArgumentOutOfRangeException for an owner
        /// other than the constructor's call, and claims the once-flag atomically, so repeated or
        /// concurrent Attach calls run the rest only once.
        /// </summary>
        private void AttachOnce(IATTCall a_owner, bool a_init = true)
        {
            if (a_init)
            {
                if (BaseCall == null && m_attacheOnce == 0)
                    BaseCall = a_owner;

                return;
            }

            if (a_owner == null || BaseCall == null)
                return;

            if (!ReferenceEquals(a_owner, BaseCall))
                throw new ArgumentOutOfRangeException(nameof(a_owner));

            if (Interlocked.CompareExchange(ref m_attacheOnce, 1, 0) != 0)
                return;

            // The order matters: subscribe, notify the component, add the command extension, copy
            // state, then refresh the numbers.
            a_owner.OnCallChange += OnCallChange;

            Component.UpdateCalls(this);

            // Connect commands
            a_owner.Extensions.GetOrAddExtension(() => new Atlas.Telephony.Model.ATTCallCommands(a_owner));

            // ReSharper disable once PossibleNullReferenceException
            Update();

            // Blocking mode, so Attach may wait up to 200 ms for the partner number from history.
            UpdatePartnerAndConnectedNumber(false);
        }

        /// <summary>
        /// IExtension&lt;IATTCall&gt; entry point; AttachOnce holds its rules.
        /// </summary>
        public void Attach(IATTCall a_owner)
        {
            AttachOnce(a_owner, false);
        }

        /// <summary>
        /// Ignores any call other than the wrapped one. After it unsubscribes and clears BaseCall,
        /// Update resets state and a notification with no specific property is fired on a pool
        /// thread, so the caller does not run those handlers. TimeConnected and CallHistory are
        /// kept.
        /// </summary>
        public void Detach(IATTCall a_owner)
        {
            if (ReferenceEquals(a_owner, BaseCall))
            {
                BaseCall.OnCallChange -= OnCallChange;
                BaseCall               = null;

                Task.Run(() =>
                {
                    Update();
                    FirePropertyChanged();
                });
            }
        }
    }
}
