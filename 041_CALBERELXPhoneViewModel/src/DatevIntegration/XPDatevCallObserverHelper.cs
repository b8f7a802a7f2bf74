/*
 * Follows one telephone conversation and reports its call to an external integration through
 * XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy: a NewCall first, then CallStateChanged
 * and CallAdressatChanged updates carrying the SyncID that NewCall returned. A constructor sets up
 * a property observer with handlers for the primary member, the conversation state, the member
 * contact and the call state, then ObserveCall builds ActiveCall from the current call and may
 * send NewCall at once. Later events refresh ActiveCall (state, direction, number, addressee name,
 * id and data source) and pass a chain of settings gates before anything is sent. The
 * NewCallSentToDatev flag is shared by every handler: updates go out only after NewCall did. A
 * Terminated conversation triggers Dispose, which reports a final state through TerminateCall and
 * clears all fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using XPDatevIntegrationInterface;

namespace CALBEREL.XPhone.ViewModel.DatevIntegration
{
    /// <summary>
    /// Holds state for a single conversation; after Dispose every field is cleared and Disposed
    /// stays true, so the instance is not meant to be reused.
    /// </summary>
    internal class XPDatevCallObserverHelper : IDisposable
    {
        /// <summary>
        /// Created in Initialize; every handler below is driven by it, and its sources are the
        /// conversation, its primary member and the call.
        /// </summary>
        private ATPropertyObserver m_observer;
        /// <summary>
        /// Last call seen by ObserveCall, XpCallOnStateChanged or XpcMemberContactChanged;
        /// TerminateCall reads its TimeConnected to choose between a finished and an absent call.
        /// </summary>
        private XPCall m_callTemp;
        /// <summary>
        /// When true, most gates are bypassed: automatic submission, the addressee-id requirement,
        /// connected-only transfer and the internal/external number check. Set by the constructors
        /// and overwritten by AttachToObservedCall.
        /// </summary>
        private bool m_forceSubmition;
        private XPConversation m_conversation;
        /// <summary>
        /// Set only by AttachToObservedCall; when true ObserveCall does not add the conversation as
        /// a source again or replay the primary member change, since the first ObserveCall already
        /// did both.
        /// </summary>
        private bool m_attached;

        public XPDatevCallObserverHelper(XPConversation a_conversation, bool a_forceSubmition = false)
        {
            // Must run before ObserveCall, which uses m_observer to register sources.
            Initialize();

            m_forceSubmition = a_forceSubmition;
            m_conversation = a_conversation;
            ObserveCall(m_conversation);
        }

        /// <summary>
        /// Used when the call data is supplied from outside. CallInitiatedFromDatev is set before
        /// ObserveCall so that the supplied CallID, Adressatenname, AdressatenId and DataSource are
        /// kept rather than replaced from the phone contact; Direction, however, is recomputed from
        /// the call flags by SetActiveCallObject.
        /// </summary>
        public XPDatevCallObserverHelper(XPConversation a_conversation, XPCallData a_callData, bool a_forceSubmition = false)
        {
            Initialize();

            m_forceSubmition = a_forceSubmition;
            m_conversation = a_conversation;
            // Because ActiveCall is already non-null, SetActiveCallObject will not register the
            // call as a source; ObserveCall does that instead in its CallInitiatedFromDatev
            // branch.
            ActiveCall = a_callData;
            ActiveCall.Direction = CallDirection.eDirOutgoing;

            MasterViewModel.Instance.Logger.INFO(ActiveCall?.ToString());
            CallInitiatedFromDatev = true;
            ObserveCall(m_conversation);
        }

        /// <summary>
        /// Runs ObserveCall again on the same conversation with a new force flag. ObserveCall
        /// resets NewCallSentToDatev, so a NewCall can be sent once more, for example right away
        /// when a_forceSubmition is true.
        /// </summary>
        public void AttachToObservedCall(bool a_forceSubmition = false)
        {
            m_forceSubmition = a_forceSubmition;
            m_attached = true;
            MasterViewModel.Instance.Logger.INFO("Attach to call " + ActiveCall.CallGuid);
            ObserveCall(m_conversation);
        }

        /// <summary>
        /// Primary member captured by ObserveCall; the handlers treat null as not yet observing and
        /// skip their updates.
        /// </summary>
        private XPCMember ActiveCallPrimaryMember { get; set; }

        /// <summary>
        /// Gate shared by all senders: CallStateChanged and CallAdressatChanged go out only after
        /// NewCall set this. Reset by ObserveCall and by Dispose.
        /// </summary>
        private bool NewCallSentToDatev { get; set; }

        public XPCallData ActiveCall { get; private set; }

        /// <summary>
        /// Returns Guid.Empty before any call data exists and after Dispose has cleared ActiveCall.
        /// </summary>
        public Guid ActiveCallGuid
        {
            get
            {
                if (ActiveCall == null)
                    return Guid.Empty;

                return ActiveCall.CallGuid;
            }
        }

        /// <summary>
        /// True only through the constructor that takes call data; while true, contact-derived
        /// fields and CallID are left as they were supplied.
        /// </summary>
        public bool CallInitiatedFromDatev { get; private set; }

        public bool Disposed { get; private set; }

        /// <summary>
        /// The finalizer path passes false, so TerminateCall is skipped and nothing is sent to the
        /// integration from the finalizer thread.
        /// </summary>
        ~XPDatevCallObserverHelper()
        {
            Dispose(false);
        }

        /// <summary>
        ///     Release all resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        private void Initialize()
        {
            try
            {
                // SynchronizationContext.Current is captured when the helper is built, so the
                // observer is tied to the context of the constructing thread, or to none if that
                // thread has none.
                m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);

                // Use type-safe handlers to avoid manual type checks.
                m_observer.RegisterHandler<XPConversation>(XPConversation.PrimaryMemberProperty, PrimaryMemberChanged);
                m_observer.RegisterHandler<XPConversation>(XPConversation.StateProperty, ConversationStateChanged);
                // Fires for whichever member is currently a source, which PrimaryMemberChanged
                // keeps equal to the conversation's primary member.
                m_observer.RegisterHandler<XPCMember>(XPCMember.ContactProperty, XpcMemberContactChanged);
                // Fires for the call once it has been added as a source, either in
                // SetActiveCallObject or in ObserveCall.
                m_observer.RegisterHandler<XPCall>(XPCall.StateProperty, XpCallOnStateChanged);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Seeds the helper from the conversation's current state: registers sources, fills
        /// ActiveCall from the member's call and runs the NewCall gates. Every exception is logged
        /// and swallowed.
        /// </summary>
        private void ObserveCall(XPConversation a_conversation)
        {
            try
            {
                // Without a primary member nothing is observed and ActiveCall is left unchanged,
                // which is null for a helper created with the first constructor.
                var primaryMember = a_conversation.PrimaryMember;
                if (primaryMember == null)
                {
                    MasterViewModel.Instance.Logger.ERROR("PrimaryMember is null");
                    return;
                }

                // Reset so that a re-attach starts fresh and a NewCall can go out again.
                ActiveCallPrimaryMember = null;
                NewCallSentToDatev = false;

                if (m_attached == false)
                    m_observer.AddSource(a_conversation);

                // Replays a PrimaryMember change from null to the current member, so
                // PrimaryMemberChanged registers the member as a source just as if the event had
                // fired.
                if (m_attached == false)
                    PrimaryMemberChanged(a_conversation, new PropertyChangedEventArgs<XPCMember>(XPConversation.PrimaryMemberProperty, null, primaryMember));

                ActiveCallPrimaryMember = primaryMember;
                var call = ActiveCallPrimaryMember.FindMediaSource<XPCall>(null);
                if (call == null)
                {
                    MasterViewModel.Instance.Logger.ERROR("Call is null");
                    return;
                }

                m_callTemp = call;

                MasterViewModel.Instance.Logger.INFO($@"ConversationManagerOnOnConversationActivated: call.State = {call.State}");

                // With supplied call data SetActiveCallObject does not register the call, so it is
                // done here; removing first keeps the call from being added twice.
                if (CallInitiatedFromDatev)
                {
                    m_observer.RemoveSource(call);
                    m_observer.AddSource(call);
                }

                if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                {
                    SetActiveCallObject(call);
                }
                else
                {
                    MasterViewModel.Instance.Logger.ERROR("DatevIntegrationBuddy is null");
                }

                if (ActiveCallPrimaryMember?.Contact != null && CallInitiatedFromDatev == false)
                {
                    ActiveCall.Adressatenname = ActiveCallPrimaryMember.Contact.DisplayName;
                }

                // The gates run in order, and any one of them can defer NewCall to a later event.
                // Example: force off, automatic submission on, connected-only off,
                // TransferOnlyWhenAdressatenIdExists off, an external number and
                // TransferCallDataExternal on gives a NewCall here. With connected-only on, the
                // method returns at the third gate and NewCall waits for a call event.
                if (m_forceSubmition == false && string.IsNullOrEmpty(ActiveCall.AdressatenId) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists)
                    return;

                if (CheckContinueTransferCallDataInteralExternal(call) == false)
                    return;

                if (m_forceSubmition == false && XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected)
                    return;

                if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy == null)
                    return;

                // NewCallSentToDatev is still false here because it was reset above, so in
                // practice this sends when automatic submission is enabled or submission is
                // forced.
                if ((NewCallSentToDatev == false && XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled) || m_forceSubmition)
                {
                    if (string.IsNullOrEmpty(ActiveCall.CallID))
                    {
                        MasterViewModel.Instance.Logger.WARNING("CallId is empty");
                    }

                    var syncData = XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.NewCall(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                    // The SyncID returned by NewCall is stored on ActiveCall, so every later
                    // CallStateChanged or CallAdressatChanged carries it.
                    ActiveCall.SyncID = syncData.SyncID;
                    NewCallSentToDatev = true;

                    MasterViewModel.Instance.Logger.INFO($"NewCall = {ActiveCall}, TransferOnlyWhenAdressatenIdExists = {XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists}");
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Moves the observation from the old primary member to the new one, so contact changes are
        /// reported only for the current member.
        /// </summary>
        private void PrimaryMemberChanged(XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            try
            {
                var memberArgs = a_args.OfType<XPCMember>();
                if (memberArgs != null)
                {
                    m_observer.RemoveSource(memberArgs.OldValue);
                    // Removes every source of type XPCMediaParty before the new member is added.
                    m_observer.RemoveSource<XPCMediaParty>();
                    m_observer.TryAddSource(memberArgs.NewValue);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Creates ActiveCall on first use and registers the call at that moment, then copies the
        /// guid, CallID, state, direction and number. a_ignoreCallId lets the contact-change path
        /// keep the existing CallID.
        /// </summary>
        private void SetActiveCallObject(XPCall a_call, bool a_ignoreCallId = false)
        {
            try
            {
                if (ActiveCall == null)
                {
                    ActiveCall = new XPCallData();
                    m_observer.RemoveSource(a_call);
                    m_observer.AddSource(a_call);
                }

                if (a_call.Guid.HasValue)
                {
                    ActiveCall.CallGuid = a_call.Guid.Value.Guid;
                }
                else
                {
                    MasterViewModel.Instance.Logger.WARNING("Call has no CallGUID");
                }

                if (string.IsNullOrEmpty(a_call.CallID))
                {
                    MasterViewModel.Instance.Logger.WARNING("Call has no CallID");
                }

                if (CallInitiatedFromDatev == false && a_ignoreCallId == false)
                {
                    // a_call.Guid is nullable, and a nullable without a value turns into an empty
                    // string, so CallID is empty when the call has no guid.
                    ActiveCall.CallID = a_call.Guid.ToString();
                }

                // A TimeConnected of DateTime.MinValue means the call never connected and gives
                // eCSOffered; any later time gives eCSConnected.
                ActiveCall.CallState = a_call.TimeConnected > DateTime.MinValue ? CallState.eCSConnected : CallState.eCSOffered;
                // The CSA_INCALL flag yields incoming, its absence outgoing; this overrides the
                // outgoing direction set by the call-data constructor.
                ActiveCall.Direction = a_call.Flags.HasFlag(enumCallStateFlags.CSA_INCALL) ? CallDirection.eDirIncoming : CallDirection.eDirOutgoing;
                // The number is stored in canonical format, taken from the dialed number or the
                // partner number.
                ActiveCall.CalledNumber = a_call.GetDialedOrPartnerNumber(true).GetCallNumber(enumCallNumberFormat.CNFMT_CANONICAL);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Dispatches on the call state in four groups: connected or joined, on hold, ended
        /// (incoming or either idle state), and ACD barge-in. The checks are separate ifs, but the
        /// states are distinct, so at most one group runs per event.
        /// </summary>
        private void XpCallOnStateChanged(XPCall a_call, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            try
            {
                if (a_call == null)
                    return;

                // Kept so that TerminateCall can later read the connect time of the last observed
                // call.
                m_callTemp = a_call;

                MasterViewModel.Instance.Logger.INFO($@"XPCallOnStateChanged: call.State = {a_call.State}");

                // On connect the call fields and contact details are refreshed before any NewCall
                // is attempted, so the NewCall carries the addressee found for the contact.
                if (a_call.State == enumCallStates.CS_CONNECTED || a_call.State == enumCallStates.JOINED)
                {
                    VDCContact baseContactTemp = null;
                    if (ActiveCallPrimaryMember != null)
                        SetActiveCallObject(a_call);
                    else
                        MasterViewModel.Instance.Logger.INFO("ActiveCallPrimaryMember is null");

                    if (ActiveCallPrimaryMember?.Contact != null)
                    {
                        if (CallInitiatedFromDatev == false)
                        {
                            ActiveCall.Adressatenname = ActiveCallPrimaryMember.Contact.DisplayName;
                        }

                        if (ActiveCallPrimaryMember.Contact.BaseContact != null)
                            baseContactTemp = ActiveCallPrimaryMember.Contact.BaseContact;
                    }

                    SetActiveCallAdapterDetails(baseContactTemp);

                    // In connected-only mode NewCall is not sent from here; it is sent from the
                    // ACD_BARGEIN branch or from XpcMemberContactChanged once the call shows a
                    // connect time.
                    if (m_forceSubmition == false && XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected)
                        return;

                    if (NewCallSentToDatev == false && XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                    {
                        // Unless forced, this path sends only when automatic submission is on,
                        // AdressatenId is non-empty and TransferOnlyWhenAdressatenIdExists is
                        // true; the internal/external number check is not applied here.
                        if (m_forceSubmition || (XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled && !(string.IsNullOrEmpty(ActiveCall.AdressatenId)) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists))
                        {
                            if (string.IsNullOrEmpty(ActiveCall.CallID))
                            {
                                MasterViewModel.Instance.Logger.WARNING("CallId is empty");
                            }

                            var syncData = XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.NewCall(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                            ActiveCall.SyncID = syncData.SyncID;
                            NewCallSentToDatev = true;

                            MasterViewModel.Instance.Logger.INFO($"NewCall = {ActiveCall}, TransferOnlyWhenAdressatenIdExists = {XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists}");
                        }
                    }
                }
                // On hold the same fields are refreshed, then TriggerNewCall applies the full set
                // of gates, including the number check.
                if (a_call.State == enumCallStates.CS_ONHOLD)
                {
                    VDCContact baseContactTemp = null;
                    if (ActiveCallPrimaryMember != null)
                        SetActiveCallObject(a_call);
                    else
                        MasterViewModel.Instance.Logger.INFO("ActiveCallPrimaryMember is null");

                    if (ActiveCallPrimaryMember?.Contact != null)
                    {
                        if (CallInitiatedFromDatev == false)
                        {
                            ActiveCall.Adressatenname = ActiveCallPrimaryMember.Contact.DisplayName;
                        }

                        if (ActiveCallPrimaryMember.Contact.BaseContact != null)
                            baseContactTemp = ActiveCallPrimaryMember.Contact.BaseContact;
                    }

                    SetActiveCallAdapterDetails(baseContactTemp);


                    if (m_forceSubmition == false && XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected)
                        return;

                    TriggerNewCall(a_call);
                }
                // The final state follows the same rule as SetActiveCallObject. With a connect
                // time the call is eCSFinished, without one it is eCSAbsence. An update is sent
                // only if NewCall already went out, so DATEV never gets an end for a call it does
                // not know.
                if (a_call.State == enumCallStates.INCOMING || a_call.State == enumCallStates.CS_IDLED || a_call.State == enumCallStates.CS_IDLEC)
                {
                    // Both are needed: without ActiveCall no call data was ever built, and without
                    // the member there is no contact to read.
                    if (ActiveCallPrimaryMember != null && ActiveCall != null)
                    {
                        VDCContact baseContactTemp = null;
                        if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                        {
                            if (ActiveCallPrimaryMember.Contact != null && CallInitiatedFromDatev == false)
                            {
                                ActiveCall.Adressatenname = ActiveCallPrimaryMember.Contact.DisplayName;
                            }

                            if (ActiveCallPrimaryMember.Contact?.BaseContact != null)
                                baseContactTemp = ActiveCallPrimaryMember.Contact.BaseContact;

                            SetActiveCallAdapterDetails(baseContactTemp);

                            if (a_call.TimeConnected > DateTime.MinValue)
                                ActiveCall.CallState = CallState.eCSFinished;
                            else
                                ActiveCall.CallState = CallState.eCSAbsence;

                            // TimeFinished of the call becomes End, so TerminateCall later keeps
                            // it rather than stamping the current time.
                            ActiveCall.End = a_call.TimeFinished;

                            if (NewCallSentToDatev)
                            {
                                if (m_forceSubmition || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                                {
                                    MasterViewModel.Instance.Logger.INFO($"CallStateChanged = {ActiveCall}");

                                    XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.CallStateChanged(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                                }
                            }
                        }
                    }
                }
                // Unlike the other branches, this one returns early, and it also sets Begin from
                // the call's connect time.
                if (a_call.State == enumCallStates.ACD_BARGEIN)
                {
                    if (ActiveCallPrimaryMember == null || ActiveCall == null)
                        return;

                    if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy == null)
                        return;

                    VDCContact baseContactTemp = null;
                    if (ActiveCallPrimaryMember.Contact != null && CallInitiatedFromDatev == false)
                    {
                        ActiveCall.Adressatenname = ActiveCallPrimaryMember.Contact.DisplayName;
                    }

                    if (ActiveCallPrimaryMember.Contact?.BaseContact != null)
                        baseContactTemp = ActiveCallPrimaryMember.Contact.BaseContact;

                    SetActiveCallAdapterDetails(baseContactTemp);

                    ActiveCall.Begin = a_call.TimeConnected;
                    ActiveCall.CallState = CallState.eCSConnected;

                    ActiveCall.CalledNumber = a_call.GetDialedOrPartnerNumber(true).GetCallNumber(enumCallNumberFormat.CNFMT_CANONICAL);

                    // NewCall is attempted first so that NewCallSentToDatev can already be true
                    // when the state update below checks it; TriggerCallStateChanged sends nothing
                    // otherwise.
                    if (m_forceSubmition || XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected)
                        TriggerNewCall(a_call);

                    TriggerCallStateChanged(a_call);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Runs when the observed member's contact resolves or changes. It refreshes the call data
        /// without touching CallID, updates the addressee, may send NewCall, and then sends an
        /// addressee or state update that depends on the current call state.
        /// </summary>
        private void XpcMemberContactChanged(XPCMember a_member, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            try
            {
                if (ActiveCallPrimaryMember != null)
                {
                    var call = a_member.FindMediaSource<XPCall>(null);
                    if (call != null)
                    {
                        // ignoreCallId is true, so a CallID already set by ObserveCall or a
                        // connect event is kept.
                        SetActiveCallObject(call, true);
                        m_callTemp = call;
                    }

                    var contact = a_member.Contact;
                    if (contact == null)
                    {
                        if (CallInitiatedFromDatev == false)
                        {
                            // A removed contact clears the addressee name, unless the call data
                            // was supplied from outside.
                            ActiveCall.Adressatenname = "";
                        }
                    }
                    else
                    {
                        if (CallInitiatedFromDatev == false)
                        {
                            ActiveCall.Adressatenname = contact.DisplayName;
                        }

                        VDCContact baseContactTemp = null;
                        if (contact.BaseContact != null)
                            baseContactTemp = contact.BaseContact;

                        SetActiveCallAdapterDetails(baseContactTemp);

                        // Decides when NewCall may go out. Example: connected-only on and not
                        // forced; a barge-in call or a TimeConnected later than DateTime.MinValue
                        // sends it, otherwise it waits. A null call turns the nullable time into
                        // DateTime.MinValue and never qualifies.
                        if (m_forceSubmition || XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected == false)
                        {
                            TriggerNewCall(call);
                        }
                        else if (call?.State == enumCallStates.ACD_BARGEIN || ((call?.TimeConnected).GetValueOrDefault() > DateTime.MinValue))
                        {
                            TriggerNewCall(call);
                        }
                    }

                    // A connected call gets an addressee update. A finished call that had
                    // connected gets a full state update instead, which covers a contact that
                    // resolves only after the call has ended.
                    if (ActiveCall.CallState == CallState.eCSConnected)
                    {
                        MasterViewModel.Instance.Logger.INFO("XPCMemberContactChanged: CallState = CallState.eCSConnected");
                        TriggerAdressatChanged(call);
                    }
                    else if (ActiveCall.CallState == CallState.eCSFinished && call != null && call.TimeConnected > DateTime.MinValue)
                    {
                        if ((m_forceSubmition || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled))
                        {
                            MasterViewModel.Instance.Logger.INFO($"CallStateChanged = {ActiveCall}");
                            XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy?.CallStateChanged(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                        }
                    }
                }
                else
                {
                    MasterViewModel.Instance.Logger.INFO("ActiveCallPrimaryMember is null");
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Only the Terminated state matters; Dispose then reports the final state and tears the
        /// helper down.
        /// </summary>
        private void ConversationStateChanged(XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            if (a_conversation.State == XPCState.Terminated)
            {
                MasterViewModel.Instance.Logger.INFO("conversation.State == XPCState.Terminated");
                Dispose();
            }
        }

        /// <summary>
        /// Sends a final state when the conversation ends, using m_callTemp to decide the outcome,
        /// and always forgets the last call afterwards.
        /// </summary>
        private void TerminateCall()
        {
            try
            {
                // This covers conversations that end without a DROPPED or TERMINATED call event.
                // It is skipped once a final state was set, so the end is not reported twice. Only
                // a connect time seen on the last observed call decides between eCSFinished and
                // eCSAbsence.
                if (NewCallSentToDatev && ((ActiveCall.CallState != CallState.eCSFinished) && (ActiveCall.CallState != CallState.eCSAbsence)))
                {
                    if (m_callTemp != null)
                    {
                        if (m_callTemp.TimeConnected > DateTime.MinValue)
                        {
                            ActiveCall.CallState = CallState.eCSFinished;
                        }
                        else
                        {
                            ActiveCall.CallState = CallState.eCSAbsence;
                        }

                        // Runs only when no end time was recorded from TimeFinished.
                        if (ActiveCall.End == DateTime.MinValue || ActiveCall.End == null)
                        {
                            // The current time is taken in UTC and converted into the configured
                            // LocalTimeZone, so End uses that zone and not the machine's own.
                            ActiveCall.End = TimeZoneInfo.ConvertTimeFromUtc(DateTime.Now.ToUniversalTime(), XPDatevIntegrationSettingsHelper.LocalTimeZone);
                        }
                    }

                    if (m_forceSubmition || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                    {
                        MasterViewModel.Instance.Logger.INFO($"CallStateChanged = {ActiveCall} --> Conversation terminated");

                        XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.CallStateChanged(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                    }
                }

                m_callTemp = null;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Sends an addressee update only after NewCall, and only if the addressee-id, number and
        /// submission gates pass.
        /// </summary>
        private void TriggerAdressatChanged(XPCall a_call)
        {
            try
            {
                if (NewCallSentToDatev && XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                {
                    if (m_forceSubmition == false && string.IsNullOrEmpty(ActiveCall.AdressatenId) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists)
                        return;

                    if (CheckContinueTransferCallDataInteralExternal(a_call) == false)
                        return;

                    if (m_forceSubmition || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                    {
                        MasterViewModel.Instance.Logger.INFO($"CallAdressatChanged = {ActiveCall}");

                        XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy?.CallAdressatChanged(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Uses the same gate chain as TriggerAdressatChanged, but sends CallStateChanged instead.
        /// </summary>
        private void TriggerCallStateChanged(XPCall a_call)
        {
            try
            {
                if (NewCallSentToDatev && XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                {
                    if (m_forceSubmition == false && string.IsNullOrEmpty(ActiveCall.AdressatenId) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists)
                        return;

                    if (CheckContinueTransferCallDataInteralExternal(a_call) == false)
                        return;

                    if (m_forceSubmition || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                    {
                        MasterViewModel.Instance.Logger.INFO($"CallStateChanged = {ActiveCall}");

                        XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy?.CallStateChanged(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Central NewCall sender for the hold, barge-in and contact paths. The outer check allows
        /// it when forced or not yet sent, and the inner check then needs (not yet sent and forced)
        /// or automatic submission. Example: not forced, not sent, automatic on: sent. Forced,
        /// already sent, automatic off: nothing. Forced, already sent, automatic on: NewCall goes
        /// out again.
        /// </summary>
        private void TriggerNewCall(XPCall a_call)
        {
            // No try/catch here; exceptions propagate to the calling handler, which logs them.
            if (m_forceSubmition || NewCallSentToDatev == false)
            {
                if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                {
                    if (m_forceSubmition == false && string.IsNullOrEmpty(ActiveCall.AdressatenId) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists)
                    {
                        MasterViewModel.Instance.Logger.INFO("AdressatenId is empty, transferOnlyWhenAdressatenIdExists is true --> do not trigger new call");
                        return;
                    }

                    if (CheckContinueTransferCallDataInteralExternal(a_call) == false)
                    {
                        MasterViewModel.Instance.Logger.INFO("transferCallDataExternal or transferCallDataInternal was false --> do not trigger new call");
                        return;
                    }

                    if ((NewCallSentToDatev == false && m_forceSubmition) || XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                    {
                        if (string.IsNullOrEmpty(ActiveCall.CallID))
                        {
                            MasterViewModel.Instance.Logger.WARNING("CallId is empty");
                        }

                        var syncData = XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.NewCall(ActiveCall, XPDatevIntegrationSettingsHelper.UserGuid);
                        ActiveCall.SyncID = syncData.SyncID;
                        NewCallSentToDatev = true;

                        MasterViewModel.Instance.Logger.INFO("TriggerNewCall: " + ActiveCall?.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when forced, when the number is external and TransferCallDataExternal is
        /// on, or when it is internal and TransferCallDataInternal is on. A null call or null
        /// number returns false even when forced, because the force check sits inside the null
        /// test.
        /// </summary>
        private bool CheckContinueTransferCallDataInteralExternal(XPCall a_call)
        {
            var dialedOrPartnerNumber = a_call?.GetDialedOrPartnerNumber(true);
            if (dialedOrPartnerNumber != null)
            {
                MasterViewModel.Instance.Logger.INFO("dialedOrPartnerNumber.IsExternal = " + dialedOrPartnerNumber.IsExternal + "dialedOrPartnerNumber.IsInternal = " + dialedOrPartnerNumber.IsInternal);

                if (m_forceSubmition)
                {
                    return true;
                }

                if (m_forceSubmition == false && XPDatevIntegrationSettingsHelper.TransferCallDataExternal && dialedOrPartnerNumber.IsExternal)
                {
                    return true;
                }

                if (m_forceSubmition == false && XPDatevIntegrationSettingsHelper.TransferCallDataInternal && dialedOrPartnerNumber.IsInternal)
                {
                    return true;
                }
            }
            else
            {
                MasterViewModel.Instance.Logger.INFO("dialedOrPartnerNumber is null");
            }

            return false;
        }

        /// <summary>
        /// Fills AdressatenId and DataSource from the phone contact's backing data. It tries the
        /// alternative data sources first, then the adapter-type check, and leaves the fields as
        /// they are for supplied call data.
        /// </summary>
        private void SetActiveCallAdapterDetails(VDCContact a_baseContact)
        {
            if (a_baseContact == null)
            {
                MasterViewModel.Instance.Logger.INFO("BaseContact is null");
                return;
            }

            try
            {
                // Stays true unless the contact's adapter name is found among AltDataSourceNames;
                // when it turns false, the adapter-type branch below is skipped, so values from
                // the alternative source are not overwritten.
                bool contactNowInAlternativeDatasource = true;

                if (XPDatevIntegrationSettingsHelper.AltDataSourceAvailable && XPDatevIntegrationSettingsHelper.AltDataSourceNames != null)
                {
                    MasterViewModel.Instance.Logger.INFO("using alternative datasource");
                    // The adapter display name is lowercased before the lookup.
                    if (XPDatevIntegrationSettingsHelper.AltDataSourceNames.Contains(a_baseContact?.AdapterDisplayName?.Value.ToLower()))
                    {
                        contactNowInAlternativeDatasource = false;

                        MasterViewModel.Instance.Logger.INFO("Found contact in alternative datasource = " + a_baseContact?.AdapterDisplayName?.Value.ToLower());

                        if (CallInitiatedFromDatev == false)
                        {
                            ActiveCall.AdressatenId = GetDatevAdressatenId(a_baseContact);
                        }

                        MasterViewModel.Instance.Logger.INFO("AdressatenId = " + ActiveCall.AdressatenId);

                        if (CallInitiatedFromDatev == false)
                        {
                            ActiveCall.DataSource = GetDatevDatasource(a_baseContact);
                        }
                    }

                    if (a_baseContact?.AdapterDisplayName == null || string.IsNullOrEmpty(a_baseContact?.AdapterDisplayName.Value))
                    {
                        MasterViewModel.Instance.Logger.INFO("AdapterDisplayName is null");
                    }

                    MasterViewModel.Instance.Logger.INFO("using alternative datasource --> found no AdressatenId");
                }

                if (FoundContactInDatevAdapter(a_baseContact) && contactNowInAlternativeDatasource)
                {
                    MasterViewModel.Instance.Logger.INFO("Found contact in DATEV adapter");

                    if (CallInitiatedFromDatev == false)
                    {
                        ActiveCall.AdressatenId = GetDatevAdressatenId(a_baseContact);
                        ActiveCall.DataSource = GetDatevDatasource(a_baseContact);
                    }

                    return;
                }

                MasterViewModel.Instance.Logger.INFO("could not find contact in any adapter");
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// True only when the contact data "adapterType" reads as the exact string compared here; a
        /// missing entry gives false.
        /// </summary>
        private bool FoundContactInDatevAdapter(VDCContact a_baseContact)
        {
            if (a_baseContact?.GetData("adapterType") != null && a_baseContact.GetData("adapterType").TryGetValueOrDefault<string>((string)null).Equals("DATEV"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The contact data "dbNativeId" becomes AdressatenId; when it is missing, string.Empty is
        /// returned, which the addressee-id gates treat as no id.
        /// </summary>
        private string GetDatevAdressatenId(VDCContact a_baseContact)
        {
            if (a_baseContact?.GetData("dbNativeId") != null)
            {
                return a_baseContact.GetData("dbNativeId").TryGetValueOrDefault<string>((string)null);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the "dbEntityType" contact data to a data source name. Example: "0", "1" or "2"
        /// give the first name, "8" gives the second, and "5" or a missing entry gives
        /// string.Empty.
        /// </summary>
        private string GetDatevDatasource(VDCContact a_baseContact)
        {
            if (a_baseContact?.GetData("dbEntityType") == null)
            {
                return string.Empty;
            }

            switch (a_baseContact.GetData("dbEntityType").TryGetValueOrDefault<string>((string)null))
            {
                case "0":
                case "1":
                case "2":
                    return "DATEV_Adressaten";
                case "8":
                    return "DATEV_Institutionen";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        ///     Releases the observer and the call state
        /// </summary>
        /// <param name="disposing">True if called by Dispose routine, False if called by Finalizer.</param>
        private void Dispose(bool disposing)
        {
            // clear all property bindings
            if (Disposed)
            {
                // prevent double dispose
                return;
            }

            // Disposed is set only at the end, so if any step throws, a later Dispose call runs
            // the teardown again.
            try
            {
                if (disposing)
                {
                    // TerminateCall runs before the fields are cleared because it reads
                    // ActiveCall, m_callTemp and NewCallSentToDatev.
                    TerminateCall();
                }

                // Disposing the observer detaches every handler, so no event can reach the cleared
                // state afterwards.
                m_observer.SafeDispose();
                m_observer = null;

                m_conversation = null;
                m_callTemp = null;
                ActiveCallPrimaryMember = null;
                ActiveCall = null;
                NewCallSentToDatev = false;
                CallInitiatedFromDatev = false;

                Disposed = true;
            }
            catch (Exception ex)
            {
                if (disposing)
                {
                    // On the finalizer path errors are not logged, so the finalizer does not touch
                    // MasterViewModel.
                    MasterViewModel.Instance.Logger.ERROR(ex);
                }
            }
        }
    }
}
