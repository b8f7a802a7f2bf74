/*
 * Keeps the local Lync client's own presence in step with a telephony presence model expressed as
 * TransitionState, in both directions. Outgoing, SetLyncPresenceAsync converts a TransitionState
 * to an availability/activity pair, filters it against the client's current presence and the
 * CurrentSkypeSyncSettings flags, and publishes it on the Self contact. Incoming,
 * ContactInformationChanged on the self contact drives UpdateXPhoneState. That method merges the
 * presence with call and screen-sharing states tracked from conversation modality events, then
 * enqueues the result on the TransitionStateQueue. LyncSyncCycleRecognition records the states
 * sent each way, and a state it reports as coming from the other direction is not passed back.
 * Neither direction acts until Start has succeeded; m_isStartedSync guards start, stop and
 * resubscription, and m_modalitiesSync guards the tracked conversation.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Dashboard.SkypeClientSync;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  using static CALBEREL.Dashboard.Log;
  // Synchronizes the XPhone State to the Lync Client by setting the Presence State in Lync. 
  public class LyncPresenceSynchronizer : ILyncPresenceSynchronizer
  {
    /// <summary>
    /// Raised by RaiseOnLyncPresenceReceived, after the carried state has been registered with the
    /// cycle recognition.
    /// </summary>
    public event EventHandler<LyncPresenceChangedEventArgs> OnLyncPresenceReceived;

    /// <summary>
    /// Raw values cast to ContactAvailability and compared by equality with presence read from the
    /// client, so a match does not depend on the value being a declared enum member.
    /// </summary>
    const ContactAvailability c_awayAvailability = (ContactAvailability)15500;
    const ContactAvailability c_temporarilyAwayAvailability = (ContactAvailability)12500;
    const ContactAvailability c_doNotDisturbAvailability = (ContactAvailability)9500;
    /// <summary>
    /// Used as a constant case label in TryGetCurrentPresenceInformation, where the activity value
    /// itself is read with ContactInformationType.ActivityId.
    /// </summary>
    const ContactInformationType c_activityInformationType = (ContactInformationType)7;

    /// <summary>
    /// Read and written only under m_isStartedSync, except where noted in the settings setter.
    /// </summary>
    bool m_isStarted = false;
    readonly object m_isStartedSync = new object();
    /// <summary>
    /// Guards m_conversation and the attaching and detaching of modality handlers, which run from
    /// client conversation events.
    /// </summary>
    readonly object m_modalitiesSync = new object();


    /// <summary>
    /// Call state of the local client, driven by the audio/video modality handler. QuitCall is a
    /// one-shot value that UpdateXPhoneState resets to None after the next presence change.
    /// </summary>
    PhoneTransitionState m_currentSkypeCallState = PhoneTransitionState.None;
    /// <summary>
    /// Driven by the application-sharing modality handler; SCREEN_SHARING_END is reset to None
    /// after the next presence change, like QuitCall above.
    /// </summary>
    PhoneTransitionState m_currentSkypeScreenSharingState = PhoneTransitionState.None;
    /// <summary>
    /// Holds only the conversation most recently passed to ListenToModalityChanges;
    /// StopListeningToModalityChanges acts on this one alone.
    /// </summary>
    Conversation m_conversation;
    /// <summary>
    /// Set by UpdateXPhoneState when presence changed during a client call. The audio/video
    /// disconnect handler consumes it, moving the call state to None instead of QuitCall.
    /// </summary>
    bool m_changedSkypeStateInSkypeCall = false;
    /// <summary>
    /// Last state built from a client presence change, whether or not it was forwarded; used for
    /// duplicate and idle checks.
    /// </summary>
    TransitionState m_lastReceivedSkypeState = new TransitionState();

    (ContactAvailability, string /*a_lyncActivity*/) m_lastReceivedSkypePresence = (ContactAvailability.None, "");

    (ContactAvailability, string /*a_lyncActivity*/) m_skypePresenceBeforeXPhoneCall = (ContactAvailability.None, "");

    /// <summary>
    /// The setter resubscribes to client events while started; Start also reads this to decide
    /// whether to subscribe.
    /// </summary>
    SkypeSyncSettings m_currentSkypeSyncSettings = SkypeSyncSettings.None;

    readonly LyncSyncCycleRecognition m_lyncSyncCycleRecognition;
    readonly TransitionStateQueue m_transitionStateQueue;
    readonly LyncClientHandler m_lyncClientHandler;

    /// <summary>
    /// The queue and the client handler get this instance. The queue is built before the cycle
    /// recognition because the recognition constructor takes it.
    /// </summary>
    public LyncPresenceSynchronizer()
    {
      m_transitionStateQueue = new TransitionStateQueue(this);
      m_lyncClientHandler = new LyncClientHandler(this);
      m_lyncSyncCycleRecognition = new LyncSyncCycleRecognition(m_transitionStateQueue);
    }

    #region ILyncPresenceSynchronizer

    // Start the synchonizer and sync the Presence State from Skype.
    // The first synchronization from Skype to XPhone will happen after the Presence State has changed. 
    public bool Start()
    {
      lock (m_isStartedSync)
      {
        if (m_isStarted)
        {
          Common.TRACE($"{nameof(LyncPresenceSynchronizer)} is already started. ");
          return false;
        }

        // Uses non-short-circuiting & so all three start steps run even when an earlier one fails.
        // With settings None, TrySubscribeToLyncPresenceEvents returns false, so Start fails until
        // a non-None setting is assigned.
        bool isStarted = TrySubscribeToLyncPresenceEvents() & m_lyncClientHandler.StartListening() & m_transitionStateQueue.StartConsumer();

        if (isStarted)
        {
          Common.TRACE($"{nameof(LyncPresenceSynchronizer)} was started. ");
          m_isStarted = true;
        }
        else
        {
          // Undoes whichever of the three steps did succeed; the lock is already held, and Monitor
          // locks are reentrant.
          Stop();
          Common.TRACE($"Failed to start {nameof(LyncPresenceSynchronizer)}. ");
        }
        return m_isStarted;
      }
    }

    // Stop Syncing the Presence State with Skype.
    public void Stop(bool a_waitForCommunicationResumed = false)
    {
      lock (m_isStartedSync)
      {
        // Always detaches presence, conversation and modality handlers, even when the client
        // handler keeps listening.
        UnsubscribeFromLyncPresenceEvents();

        // Only stop listening to Skype if we are not waiting for Skype to restart and wait for its event callbacks to finish.
        if (!a_waitForCommunicationResumed)
        {
          m_lyncClientHandler.StopListening();
        }

        // Stopping the consumer and clearing m_isStarted also makes SetLyncPresenceAsync and the
        // change handler return early from now on.
        m_transitionStateQueue.StopConsumer();

        m_isStarted = false;
        Common.TRACE($"{nameof(LyncPresenceSynchronizer)} was stopped. ");
      }
    }

    // Compares the skype presence state to the transition state.
    public bool IsTransitionStateDifferent(TransitionState a_transitionState)
    {
      bool isTransitionStateDifferent = false;
      // Without a client this reports "not different", so callers skip the update.
      if (m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
      {
        Self self = lyncClient.Self;
        (ContactAvailability skypeAvailabilityState, string skypeActivityState) = TransitionStateConverter.ConvertToLyncPresenceState(a_transitionState);
        isTransitionStateDifferent = IsSkypePresenceStateDifferent(skypeAvailabilityState, skypeActivityState, self.Contact);
      }
      return isTransitionStateDifferent;
    }

    // Sets the Lync presence status from a transition state.
    public async Task<bool> SetLyncPresenceAsync(TransitionState a_transitionState, bool a_isXPhoneTelephoneStateUpdate)
    {
      try
      {
        // Don't set Skype state if Synchronizer is not started
        lock (m_isStartedSync)
        {
          // The check only covers entry. A Stop that runs after it does not cancel the publish
          // already in progress.
          if (!m_isStarted)
          {
            return false;
          }
        }

        Common.TRACE($"SetLyncPresence: TransitionState = {a_transitionState} ");

        (ContactAvailability availability, string activity) = TransitionStateConverter.ConvertToLyncPresenceState(a_transitionState);

        return await SetSkypeClientPresenceAsync(a_transitionState, availability, activity, a_isXPhoneTelephoneStateUpdate);
      }
      catch (Exception e)
      {
        // Any exception from conversion or publishing is logged and reported as false, never
        // rethrown to the caller.
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
      return false;
    }

    public SkypeSyncSettings CurrentSkypeSyncSettings
    {
      get => m_currentSkypeSyncSettings;
      set
      {
        // The field is assigned after this block, outside the lock. While stopped, only the field
        // changes, and Start subscribes according to it later.
        lock (m_isStartedSync)
        {
          if (value != m_currentSkypeSyncSettings && m_isStarted)
          {   // Resubscribe when changing from non-sync to sync mode because we then need to listen to ModalityStateChanged events.
            // Unsubscribing first keeps handlers from being attached twice, because C# events
            // accept duplicate subscriptions and each copy would fire. Any setting without BothWay
            // leaves the client events detached.
            if (value.HasFlag(SkypeSyncSettings.BothWay))
            {
              UnsubscribeFromLyncPresenceEvents();
              SubscribeToLyncPresenceEvents();
            }
            else
            {
              UnsubscribeFromLyncPresenceEvents();
            }
          }
        }
        m_currentSkypeSyncSettings = value;
      }
    }

    public bool IsStarted
    {
      get
      {
        lock (m_isStartedSync)
        {
          return m_isStarted;
        }
      }
    }

    /// <summary>
    /// Set from outside; UpdateXPhoneState resets QuitCall to None after handling one client
    /// presence change.
    /// </summary>
    public PhoneTransitionState CurrentXPhoneCallState { get; set; } = PhoneTransitionState.None;

    /// <summary>
    /// Written by SetIsSkypeIdle on every non-empty client presence change.
    /// </summary>
    public bool IsSkypeIdle { get; set; } = false;

    public bool IsInSkypeCall
    {
      get
      {
        // True when any open conversation has an audio/video modality entry, whatever that
        // modality's state. It is false when no client is available.
        if (m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
        {
          foreach (Conversation conversation in lyncClient.ConversationManager.Conversations)
          {
            if (conversation.Modalities.ContainsKey(ModalityTypes.AudioVideo))
            {
              return true;
            }
          }
        }
        return false;
      }
    }

    public ILyncClientHandler LyncClientHandler => m_lyncClientHandler;

    public ILyncSyncCycleRecognition LyncSyncCycleRecognition => m_lyncSyncCycleRecognition;

    #endregion

    #region private methods 

    bool TrySubscribeToLyncPresenceEvents()
    {
      try
      {
        // With BothWay, events are subscribed. With any other non-None setting, they are detached
        // and the start step still counts as successful. With None, it falls through to false.
        SkypeSyncSettings settings = CurrentSkypeSyncSettings;
        if (settings.HasFlag(SkypeSyncSettings.BothWay))
        {
          return SubscribeToLyncPresenceEvents();
        }
        else if (settings != SkypeSyncSettings.None)
        {
          UnsubscribeFromLyncPresenceEvents();
          return true;
        }
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
        return false;
      }
      return false;
    }

    /// <summary>
    /// Returns false without a client; Start then fails through the &amp; chain.
    /// </summary>
    bool SubscribeToLyncPresenceEvents()
    {
      if (m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
      {
        lyncClient.Self.Contact.ContactInformationChanged += Contact_ContactInformationChanged;

        lyncClient.ConversationManager.ConversationAdded += ConversationManager_ConversationAdded;
        lyncClient.ConversationManager.ConversationRemoved += ConversationManager_ConversationRemoved;
        // Attaches modality handlers to conversations that were already open before subscription.
        ListenToOpenConversationChanges();

        return true;
      }
      return false;
    }

    void UnsubscribeFromLyncPresenceEvents()
    {
      if (m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
      {
        // Each null case is only traced and skipped, so unsubscribing never throws on a partly
        // initialised client.
        if (lyncClient.Self != null)
        {
          if (lyncClient.Self.Contact != null)
          {
            lyncClient.Self.Contact.ContactInformationChanged -= Contact_ContactInformationChanged;
          }
          else
          {
            Common.TRACE("Self Contact is null. ContactInformationChanged event was not unsubscribed. ");
          }
        }
        else
        {
          Common.TRACE("Self is null. ContactInformationChanged event was not unsubscribed. ");
        }

        if (lyncClient.ConversationManager != null)
        {
          lyncClient.ConversationManager.ConversationAdded -= ConversationManager_ConversationAdded;
          lyncClient.ConversationManager.ConversationRemoved -= ConversationManager_ConversationRemoved;
        }
        else
        {
          Common.TRACE($"{nameof(LyncClient.ConversationManager)} is null. Conversation events were not unsubscribed. ");
        }

        // Modality handlers are detached only for the tracked conversation and only if its
        // modalities are Disconnected; see StopListeningToModalityChanges.
        StopListeningToModalityChanges();
      }
    }

    async Task<bool> SetSkypeClientPresenceAsync(TransitionState a_transitionState, ContactAvailability a_availability, string a_activity, bool a_isXPhoneTelephoneStateUpdate)
    {
      if (!m_lyncClientHandler.TryGetLyncClient(out LyncClient lyncClient))
      {
        return false;
      }

      var lyncSelf = lyncClient.Self;
      // A state the cycle recognition reports as coming from the client is not published back to
      // it, and a_removeState removes that record as it is checked.
      if (!LyncSyncCycleRecognition.IsStateFromSkype(a_transitionState, a_removeState: true))
      {
        // Rejects the update when it is already the client's presence, when it is Offline, or when
        // the sync flags forbid it.
        if (!IsSkypeUpdateAllowed(a_transitionState, a_availability, a_activity, lyncSelf.Contact, a_isXPhoneTelephoneStateUpdate))
        {
          return false;
        }

        // Runs before publishing so that the presence from before the call is read before the call
        // state overwrites it.
        CacheSkypePresenceBeforeXPhoneCall(a_transitionState, lyncSelf);

        var settings = CurrentSkypeSyncSettings;
        if (a_transitionState.PhoneTS == PhoneTransitionState.QuitCall)
        {
          // Reset Skype presence to whatever it was before the XPhone call if that is currently configured.
          a_transitionState.PhoneTS = PhoneTransitionState.None;
          // The earlier presence is restored only with ClientToServer and without
          // TelephonyStateToXPhone. Otherwise the converted QuitCall presence is published as is,
          // with PhoneTS already cleared to None.
          if (settings.HasFlag(SkypeSyncSettings.ClientToServer) && !settings.HasFlag(SkypeSyncSettings.TelephonyStateToXPhone))
          {
            (a_availability, a_activity) = m_skypePresenceBeforeXPhoneCall;

            // Rebuilds the state from the restored presence, so the state registered with the
            // cycle recognition below matches what is published.
            a_transitionState = TransitionStateConverter.ConvertToTransitionStates(a_availability, a_activity, m_currentSkypeCallState, m_currentSkypeScreenSharingState);
            Common.TRACE($"Reset Skype Presence State with Availability = \"{a_availability}\" and Activity = \"{a_activity}\". ");

            // If no presence was cached before the call, clear the Skype presence.
            if (a_availability == ContactAvailability.None && a_activity == "")
            {
              // This early return skips ReceivedXPhoneState, so the resulting change event is not
              // recognised as one sent from this side.
              await lyncSelf.PublishContactInformationAsync(a_availability, a_activity);
              return true;
            }
          }
        }

        // Only in BothWay mode are client change events subscribed, so only then must the outgoing
        // state be registered to keep its echo from being forwarded back.
        if (settings.HasFlag(SkypeSyncSettings.BothWay))
        {
          m_lyncSyncCycleRecognition.ReceivedXPhoneState(a_transitionState);
        }

        await lyncSelf.PublishContactInformationAsync(a_availability, a_activity);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Synchronous despite its name. HasFlag with the combined mask is true only when both flags
    /// are set. Example: with only ClientToServer, a non-telephony update is allowed only while
    /// m_currentSkypeCallState is QuitCall. With only TelephonyStateToXPhone, a telephony update is
    /// allowed only while no client call is tracked.
    /// </summary>
    bool IsAllowedBasedOnSettingsAsync(bool a_isXPhoneTelephoneStateUpdate)
    {
      bool isAllowedBasedOnSettings;
      var currentSyncFlag = CurrentSkypeSyncSettings;
      if (currentSyncFlag.HasFlag(SkypeSyncSettings.ClientToServer | SkypeSyncSettings.TelephonyStateToXPhone))
      {
        isAllowedBasedOnSettings = true;
      }
      else if (currentSyncFlag.HasFlag(SkypeSyncSettings.ClientToServer))
      {
        isAllowedBasedOnSettings = a_isXPhoneTelephoneStateUpdate || m_currentSkypeCallState == PhoneTransitionState.QuitCall;
      }
      else if (currentSyncFlag.HasFlag(SkypeSyncSettings.TelephonyStateToXPhone))
      {
        isAllowedBasedOnSettings = !a_isXPhoneTelephoneStateUpdate || m_currentSkypeCallState == PhoneTransitionState.None;
      }
      else
      {
        isAllowedBasedOnSettings = false;
      }

      Common.TRACE($"IsLyncStateUpdateAllowed: {isAllowedBasedOnSettings}. Current sync flag = {currentSyncFlag}, Current Skype call state: {m_currentSkypeCallState}, IsXphoneTelephoneStateUpdate: {a_isXPhoneTelephoneStateUpdate}");
      return isAllowedBasedOnSettings;
    }
    void CacheSkypePresenceBeforeXPhoneCall(TransitionState a_transitionState, Self a_self)
    {
      // Only the start of an outside call caches presence, and each such state overwrites the
      // previous cache.
      if (a_transitionState.PhoneTS == PhoneTransitionState.IncomingOrOutgoingCall)
      {
        m_skypePresenceBeforeXPhoneCall = GetCurrentSkypePresence(a_self.Contact);
      }
    }

    bool IsSkypeUpdateAllowed(TransitionState a_newTransitionState, ContactAvailability a_newAvailability, string a_newActivity, Contact a_selfContact, bool a_isXPhoneTelephoneStateUpdate)
    {
      bool isSkypePresenceStateDifferent = IsSkypePresenceStateDifferent(a_newAvailability, a_newActivity, a_selfContact);
      bool isNewStateNotOffline = !(a_newTransitionState.PresenceTS == PresenceTransitionState.Offline);
      bool isAllowedBasedOnSettings = IsAllowedBasedOnSettingsAsync(a_isXPhoneTelephoneStateUpdate);

      // All three conditions must hold, so an Offline state is never published to the client, even
      // when it differs.
      bool allowed = isSkypePresenceStateDifferent && isNewStateNotOffline && isAllowedBasedOnSettings;
      Common.TRACE($"IsSkypeUpdateAllowed: allowed = {allowed}, isSkypePresenceStateDifferent = {isSkypePresenceStateDifferent},  isNewStateNotOffline = {isNewStateNotOffline} , isAllowedBasedOnSettings = {isAllowedBasedOnSettings}");
      return allowed;
    }

    bool IsSkypePresenceStateDifferent(ContactAvailability a_newAvailability, string a_newActivity, Contact a_selfContact)
    {
      (ContactAvailability currentAvailabilty, string currentActivity) = GetCurrentSkypePresence(a_selfContact);
      // The rule works in one direction only: a current c_awayAvailability with a new
      // c_temporarilyAwayAvailability still counts as different.
      if (currentAvailabilty.Equals(c_temporarilyAwayAvailability) && a_newAvailability.Equals(c_awayAvailability))
      {
        Common.TRACE($"IsSkypePresenceStateDifferent: Is not different. TemporarilyAway and Away are handled as the same availability. ");
        return false;
      }
      bool isDifferent = currentAvailabilty != a_newAvailability || currentActivity != a_newActivity;

      Common.TRACE($"IsSkypePresenceStateDifferent: currentAvailabilty = {currentAvailabilty}, currentActivity = {currentActivity}, newAvailability = {a_newAvailability}, newActivity = {a_newActivity}, isDifferent = {isDifferent} ");
      return isDifferent;
    }
    private (ContactAvailability availability, string activity) GetCurrentSkypePresence(Contact a_selfContact)
    {
      // Reads both values fresh from the contact, unlike TryGetCurrentPresenceInformation, which
      // reads only the changed types.
      ContactAvailability availability = (ContactAvailability)a_selfContact.GetContactInformation(ContactInformationType.Availability);
      string activity = a_selfContact.GetContactInformation(ContactInformationType.ActivityId).ToString();

      return (availability, activity);
    }

    void UpdateXPhoneState(ContactAvailability a_currentAvailabilty, string a_currentActivity)
    {
      var transitionState = TransitionStateConverter.ConvertToTransitionStates(a_currentAvailabilty, a_currentActivity, m_currentSkypeCallState, m_currentSkypeScreenSharingState);
      // Empty states, for example one built from a change that carried neither availability nor
      // activity, are dropped before any state bookkeeping. Because of that, the one-shot resets
      // below do not happen for them.
      if (transitionState.HasNoContent())
      {
        Common.TRACE($"Received TransitionState {transitionState} has no content and will not be synced with XPhone.");
        return;
      }

      SetIsSkypeIdle(a_currentAvailabilty);
      if (IsSkypeIdle)
      {
        transitionState.IsIdleState = true;
      }

      // This is an edge case where a Skype call was ended after the user changed presence during the Skype call. This call will not trigger a calledEnded event from lync.
      if (m_currentSkypeCallState == PhoneTransitionState.IncomingOrOutgoingCall && transitionState.PhoneTS != PhoneTransitionState.IncomingOrOutgoingCall && !transitionState.IsIdleState && !m_lastReceivedSkypeState.IsIdleState && !TransitionStateConverter.IsPresentationActivity(a_currentActivity))
      {
        m_changedSkypeStateInSkypeCall = true;
      }

      // States registered through ReceivedXPhoneState are not forwarded again, and the record is
      // removed as it is checked.
      if (!m_lyncSyncCycleRecognition.IsStateFromXPhone(transitionState, a_removeState: true))
      {
        // The comparison with m_lastReceivedSkypeState drops a repeat of the previous client
        // state, even when that previous state was itself filtered out.
        if (IsXPhoneStateUpdateAllowed(transitionState, a_currentAvailabilty) && !m_lastReceivedSkypeState.Equals(transitionState))
        {
          m_transitionStateQueue.EnqueuAndProcess(transitionState);
        }
      }

      // The one-shot end states are cleared once a presence change has been handled, so a QuitCall
      // or SCREEN_SHARING_END feeds into exactly one conversion.
      if (m_currentSkypeCallState == PhoneTransitionState.QuitCall)
      {
        m_currentSkypeCallState = PhoneTransitionState.None;
      }
      if (m_currentSkypeScreenSharingState == PhoneTransitionState.SCREEN_SHARING_END)
      {
        m_currentSkypeScreenSharingState = PhoneTransitionState.None;
      }
      if (CurrentXPhoneCallState == PhoneTransitionState.QuitCall)
      {
        CurrentXPhoneCallState = PhoneTransitionState.None;
      }
      // Updated even when nothing was forwarded, so later duplicate and idle checks compare
      // against the last state seen, not the last one sent.
      m_lastReceivedSkypeState = transitionState;
      m_lastReceivedSkypePresence = (a_currentAvailabilty, a_currentActivity);
    }


    bool IsXPhoneStateUpdateAllowed(TransitionState a_transitionState, ContactAvailability a_currentAvailabilty)
    {
      var ruleLogMessages = new List<string>();
      // The && chain short-circuits: after the first failing rule, later rules neither run nor add
      // log lines. Each rule returns true to block, except the sync-flag rule, which returns true
      // to allow.
      bool isXPhoneStateUpdateAllowed = IsUpdateAllowedBasedOnSyncFlag(a_transitionState, ruleLogMessages)
        && !IsPresenceTransitionStateNoneOrOff(a_transitionState, ruleLogMessages)
        && !IsDuplicateOnThePhoneState(a_transitionState.PhoneTS, ruleLogMessages)
        && !IsAwayOrIdleOnDroppedXPhoneCall(a_currentAvailabilty, ruleLogMessages);

      // Puts each collected rule message on its own line with a " -" prefix, so all rule results
      // appear in one trace entry.
      string logMessage = Environment.NewLine + " -" + string.Join(Environment.NewLine + " -", ruleLogMessages.ToArray());
      Common.TRACE($"IsXPhoneStateUpdateAllowed = {isXPhoneStateUpdateAllowed} {logMessage}");
      return isXPhoneStateUpdateAllowed;
    }

    bool IsUpdateAllowedBasedOnSyncFlag(TransitionState a_transitionState, List<string> a_ruleLogMessages)
    {
      SkypeSyncSettings currentSyncSettings = CurrentSkypeSyncSettings;

      // A presence-only state (PhoneTS None) needs ClientToServer, and any state with a phone part
      // needs TelephonyStateToXPhone. QuitCall satisfies either flag.
      bool hasSkypeToXPhoneFlag = (a_transitionState.PhoneTS == PhoneTransitionState.None || a_transitionState.PhoneTS == PhoneTransitionState.QuitCall)
                                  && currentSyncSettings.HasFlag(SkypeSyncSettings.ClientToServer);
      bool hasTelephonyXPhoneFlag = a_transitionState.PhoneTS != PhoneTransitionState.None
                                    && currentSyncSettings.HasFlag(SkypeSyncSettings.TelephonyStateToXPhone);

      bool isUpdateAllowedBasedOnSyncFlag = hasSkypeToXPhoneFlag || hasTelephonyXPhoneFlag;
      a_ruleLogMessages.Add($"IsUpdateAllowedBasedOnSyncFlag = {isUpdateAllowedBasedOnSyncFlag}: TransitionState = {a_transitionState}, CurrentSkypeSyncSettings = {currentSyncSettings}.");

      return isUpdateAllowedBasedOnSyncFlag;
    }

    bool IsPresenceTransitionStateNoneOrOff(TransitionState a_transitionState, List<string> a_ruleLogMessages)
    {
      bool isPresenceTransitionStateNoneOrOff = a_transitionState.PresenceTS == PresenceTransitionState.None
                                            || a_transitionState.PresenceTS == PresenceTransitionState.Offline;
      a_ruleLogMessages.Add($"IsPresenceTransitionStateNoneOrOff = {isPresenceTransitionStateNoneOrOff} ");

      return isPresenceTransitionStateNoneOrOff;
    }

    bool IsDuplicateOnThePhoneState(PhoneTransitionState a_phoneTransitionState, List<string> a_ruleLogMessages)
    {
      bool xPhoneCallInProgress = CurrentXPhoneCallState == PhoneTransitionState.IncomingOrOutgoingCall;

      // Applies only to a new IncomingOrOutgoingCall state. Example: a client call is tracked, the
      // last state's PhoneTS is None and no outside call is active. The inner term is !(true &&
      // true) = false, so this is not a duplicate and is forwarded. Once the last state's PhoneTS
      // is IncomingOrOutgoingCall, the same input gives true. While CurrentXPhoneCallState is
      // IncomingOrOutgoingCall, the state is always a duplicate.
      bool isDuplicateOnThePhoneState = (!(m_currentSkypeCallState == PhoneTransitionState.IncomingOrOutgoingCall
                                        && !(m_lastReceivedSkypeState.PhoneTS == PhoneTransitionState.IncomingOrOutgoingCall))
                                        || xPhoneCallInProgress)
                                        && a_phoneTransitionState == PhoneTransitionState.IncomingOrOutgoingCall; // needed if xphone dialed a number in a xphone conference call

      a_ruleLogMessages.Add($"IsDuplicateOnThePhoneState = {isDuplicateOnThePhoneState}: phoneTransitionState = {a_phoneTransitionState}, lastReceivedSkypePhoneTransitionState = {m_lastReceivedSkypeState.PhoneTS}, currentSkypeCallState = {m_currentSkypeCallState}, currentXPhoneCallState = {CurrentXPhoneCallState}");
      return isDuplicateOnThePhoneState;
    }

    bool IsAwayOrIdleOnDroppedXPhoneCall(ContactAvailability a_currentAvailabilty, List<string> a_ruleLogMessages)
    {
      bool xPhoneCallDroppped = CurrentXPhoneCallState == PhoneTransitionState.QuitCall;
      // While an outside call has just been dropped, an idle or c_awayAvailability reading from
      // the client is not forwarded.
      bool isAwayOrIdleOnDroppedXPhoneCall = xPhoneCallDroppped && (IsIdleAvailability(a_currentAvailabilty) || a_currentAvailabilty == c_awayAvailability);
      a_ruleLogMessages.Add($"IsIdleOnDroppedXPhoneCall = {isAwayOrIdleOnDroppedXPhoneCall}: currentAvailabilty = {a_currentAvailabilty}, droppedXPhoneCall {xPhoneCallDroppped}");
      return isAwayOrIdleOnDroppedXPhoneCall;
    }

    private bool IsIdleAvailability(ContactAvailability a_availabilty)
    {
      // Compares as int, so values cast from raw numbers are matched the same way as declared
      // members.
      return (int)a_availabilty == (int)ContactAvailability.BusyIdle
              || (int)a_availabilty == (int)ContactAvailability.FreeIdle;
    }

    void SetIsSkypeIdle(ContactAvailability a_currentAvailabilty)
    {
      // && binds tighter than ||, so the first clause is "previously idle and now away". Because a
      // plain away reading is also tested on its own, any away, temporarily away or idle reading
      // sets IsSkypeIdle, whatever the previous presence was.
      if (IsIdleAvailability(m_lastReceivedSkypePresence.Item1)
            && a_currentAvailabilty.Equals(c_awayAvailability)
          || IsIdleAvailability(a_currentAvailabilty)
            || a_currentAvailabilty.Equals(c_awayAvailability)
            || a_currentAvailabilty.Equals(c_temporarilyAwayAvailability)
          )
      {
        Common.TRACE($"Skype is Idle.");
        IsSkypeIdle = true;
      }
      else
      {
        IsSkypeIdle = false;
      }
    }

    bool TryGetCurrentPresenceInformation(Contact a_selfContact, IList<ContactInformationType> a_changedContactInformation, out ContactAvailability a_currentAvailabilty, out string a_currentActivity)
    {
      // Types absent from the changed list keep these defaults. An event that carries only an
      // activity change therefore yields availability None.
      a_currentAvailabilty = ContactAvailability.None;
      a_currentActivity = "";

      try
      {
        foreach (ContactInformationType affected in a_changedContactInformation)
        {
          switch (affected)
          {
            case ContactInformationType.Availability:
              a_currentAvailabilty = (ContactAvailability)a_selfContact.GetContactInformation(ContactInformationType.Availability);
              break;
            case c_activityInformationType:
              a_currentActivity = a_selfContact.GetContactInformation(ContactInformationType.ActivityId).ToString();
              break;
            default:
              break;
          };
        }
        // True even when the list held neither type. A false result comes only from an exception,
        // and the caller then skips the update.
        return true;
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
      return false;
    }

    void ListenToModalityChanges(Conversation a_conversation)
    {
      lock (m_modalitiesSync)
      {
        // The check is inside the lock, so a null conversation leaves the tracked one and its
        // handlers untouched.
        if (a_conversation == null)
        {
          return;
        }
        // Replaces any earlier tracked conversation without detaching the earlier one's handlers.
        m_conversation = a_conversation;
        // Only modalities present at this moment get handlers; a modality added to the
        // conversation later is not watched from here.
        if (m_conversation.Modalities.TryGetValue(ModalityTypes.AudioVideo, out Modality modality))
        {
          modality.ModalityStateChanged += Modality_AVModalityStateChanged;
        }

        if (m_conversation.Modalities.TryGetValue(ModalityTypes.ApplicationSharing, out modality))
        {
          modality.ModalityStateChanged += Modality_ASModalityStateChanged;
        }
      }
    }

    void StopListeningToModalityChanges()
    {
      lock (m_modalitiesSync)
      {
        if (m_conversation == null)
        {
          return;
        }
        // Handlers stay attached to a modality that is not yet Disconnected, so a live call keeps
        // updating the call state.
        if (m_conversation.Modalities.TryGetValue(ModalityTypes.AudioVideo, out Modality modality) && modality.State == ModalityState.Disconnected)
        {
          modality.ModalityStateChanged -= Modality_AVModalityStateChanged;
        }

        if (m_conversation.Modalities.TryGetValue(ModalityTypes.ApplicationSharing, out modality) && modality.State == ModalityState.Disconnected)
        {
          modality.ModalityStateChanged -= Modality_ASModalityStateChanged;
        }
      }
    }

    void ListenToOpenConversationChanges()
    {
      if (!m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
      {
        return;
      }

      if (lyncClient.ConversationManager == null)
      {
        Common.WARNING("Could not find current open conversations, since ConversationManager wasn't initialized.");
        return;
      }

      // Each conversation in turn replaces m_conversation, so afterwards only the last one
      // enumerated is tracked for detaching.
      foreach (Conversation conversation in lyncClient.ConversationManager.Conversations)
      {
        ListenToModalityChanges(conversation);
      }
    }

    #endregion

    #region private lync events

    private void ConversationManager_ConversationAdded(object a_sender, ConversationManagerEventArgs a_e)
    {
      try
      {
        // Exceptions are logged here because they would otherwise escape into the client's event
        // dispatch.
        ListenToModalityChanges(a_e.Conversation);
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
    }

    private void ConversationManager_ConversationRemoved(object a_sender, ConversationManagerEventArgs a_e)
    {
      try
      {
        // Ignores which conversation was removed and acts on the tracked one only.
        StopListeningToModalityChanges();
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
    }

    private void Modality_AVModalityStateChanged(object a_sender, ModalityStateChangedEventArgs a_e)
    {
      try
      {
        // Only a disconnect during a tracked client call changes state. QuitCall lets the next
        // presence change carry the end of the call. None is chosen when presence already changed
        // during the call, the edge case flagged in UpdateXPhoneState.
        if (a_e.NewState == ModalityState.Disconnected && m_currentSkypeCallState == PhoneTransitionState.IncomingOrOutgoingCall)
        {
          if (m_changedSkypeStateInSkypeCall)
          {
            m_changedSkypeStateInSkypeCall = false;
            m_currentSkypeCallState = PhoneTransitionState.None;
            Common.TRACE($"Dropped call after user changed presence while in skype call.");
          }
          else
          {
            m_currentSkypeCallState = PhoneTransitionState.QuitCall;
            Common.TRACE($"Dropped Skype Call.");
          }
        }
        else if (a_e.NewState == ModalityState.Connected)
        {
          (ContactAvailability currentSkpyeAvailability, string currentSkypeActivity) = m_lastReceivedSkypePresence;
          if (currentSkpyeAvailability != ContactAvailability.None || currentSkypeActivity != null)
          {
            // && binds tighter than ||, so the presentation-activity exception applies only to
            // c_doNotDisturbAvailability. Starting a call from away, temporarily away or
            // non-presentation do-not-disturb leaves the call state None.
            if (currentSkpyeAvailability == c_awayAvailability
              || currentSkpyeAvailability == c_temporarilyAwayAvailability
              || currentSkpyeAvailability == c_doNotDisturbAvailability && !TransitionStateConverter.IsPresentationActivity(currentSkypeActivity))
            {
              m_currentSkypeCallState = PhoneTransitionState.None;
              Common.TRACE($"Started Skype Call that will not trigger a presence event.");
              return;
            }
          }
          m_currentSkypeCallState = PhoneTransitionState.IncomingOrOutgoingCall;
          Common.TRACE($"Started Skype Call.");
        }
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
    }

    private void Modality_ASModalityStateChanged(object a_sender, ModalityStateChangedEventArgs a_e)
    {
      try
      {
        // An end is recorded only if sharing was tracked as started. The end value is then used
        // once and cleared by UpdateXPhoneState.
        if (a_e.NewState == ModalityState.Disconnected && m_currentSkypeScreenSharingState == PhoneTransitionState.ScreenSharing)
        {
          m_currentSkypeScreenSharingState = PhoneTransitionState.SCREEN_SHARING_END;
          Common.TRACE($"Stopped Screen Sharing.");
        }
        else if (a_e.NewState == ModalityState.Connected)
        {
          m_currentSkypeScreenSharingState = PhoneTransitionState.ScreenSharing;
          Common.TRACE($"Started Screen Sharing.");
        }
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
    }

    void Contact_ContactInformationChanged(object a_sender, ContactInformationChangedEventArgs a_e)
    {
      try
      {
        // Don't sync from Skype if Synchronizer is not started
        lock (m_isStartedSync)
        {
          if (!m_isStarted)
          {
            return;
          }
        }

        if (!m_lyncClientHandler.TryGetLyncClient(out var lyncClient))
        {
          return;
        }

        Contact selfContact = lyncClient.Self.Contact;
        // Only changes raised by the client's own contact are synchronised; events from any other
        // sender are ignored.
        if (a_sender is Contact contact && contact.Equals(selfContact))
        {
          if (TryGetCurrentPresenceInformation(selfContact, a_e.ChangedContactInformation, out ContactAvailability currentAvailabilty, out string currentActivity))
          {
            Common.TRACE($"Skype presence information change: Availability: {currentAvailabilty}, Activity: {currentActivity} ");
            UpdateXPhoneState(currentAvailabilty, currentActivity);
          }
        }
      }
      catch (Exception e)
      {
        Common.ERROR(e, a_level: ATLogLevel.Error);
      }
    }

    #endregion

    public void RaiseOnLyncPresenceReceived(LyncPresenceChangedEventArgs a_lyncPresenceChangedEventArgs)
    {
      // Registered before subscribers are notified. When this state later comes back to
      // SetLyncPresenceAsync, IsStateFromSkype recognises it and it is not published to the
      // client.
      m_lyncSyncCycleRecognition.ReceivedSkypeState(a_lyncPresenceChangedEventArgs.TransitionState);
      OnLyncPresenceReceived?.Invoke(this, a_lyncPresenceChangedEventArgs);
    }
  }
}
