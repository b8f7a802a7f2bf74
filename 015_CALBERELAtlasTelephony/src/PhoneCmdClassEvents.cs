/*
 * Declares the COM source events of the three telephony driver classes as virtual extern events,
 * giving each class the members its event interfaces require. All three carry the same 28 events
 * of _IPhoneCmdEvents_Event in the same order as that interface declares them. The CSTA class adds
 * three events from _IPhonePBXSrvEvents, the Atlas class adds two from _IPhoneAuxSrvEvents, and
 * the TAPI2 class has no events beyond the shared 28. A subscriber holding any of these classes
 * can therefore rely on the shared set, but must check the concrete class before using the extra
 * ones.
 */
namespace CALBEREL.Atlas.Telephony {

    // The source events of the three telephony drivers. As with their methods, the runtime
    // supplies the bodies: each add/remove goes to the event provider named on the _Event interface.

    public partial class PhoneCmdCstaTelClass {
        /// <summary>
        /// From here through OnSuccess these are the 28 events shared by all three driver classes;
        /// each uses the delegate type named after its event.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnDisplayEventHandler OnDisplay;
        public virtual extern event _IPhoneCmdEvents_OnErrorEventHandler OnError;
        public virtual extern event _IPhoneCmdEvents_OnLineStateEventHandler OnLineState;
        public virtual extern event _IPhoneCmdEvents_OnPhoneStateEventHandler OnPhoneState;
        public virtual extern event _IPhoneCmdEvents_OnCallStateEventHandler OnCallState;
        public virtual extern event _IPhoneCmdEvents_OnCallChargeEventHandler OnCallCharge;
        public virtual extern event _IPhoneCmdEvents_OnCentralChargeEventHandler OnCentralCharge;
        public virtual extern event _IPhoneCmdEvents_OnCallNumberEventHandler OnCallNumber;
        /// <summary>
        /// Being virtual, each event can satisfy the matching member of an implemented event
        /// interface without an explicit implementation.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnFeatureEventHandler OnFeature;
        public virtual extern event _IPhoneCmdEvents_OnCallNewEventHandler OnCallNew;
        public virtual extern event _IPhoneCmdEvents_OnCallTransferEventHandler OnCallTransfer;
        public virtual extern event _IPhoneCmdEvents_OnCallIdleEventHandler OnCallIdle;
        public virtual extern event _IPhoneCmdEvents_OnCallCompletedEventHandler OnCallCompleted;
        public virtual extern event _IPhoneCmdEvents_OnCallInfoEventHandler OnCallInfo;
        public virtual extern event _IPhoneCmdEvents_OnAgentStateEventHandler OnAgentState;
        public virtual extern event _IPhoneCmdEvents_OnAgentActivityEventHandler OnAgentActivity;
        public virtual extern event _IPhoneCmdEvents_OnAgentGroupsEventHandler OnAgentGroups;
        public virtual extern event _IPhoneCmdEvents_OnQueueInfoEventHandler OnQueueInfo;
        /// <summary>
        /// A separate event from OnError with its own delegate type, so a handler added to one
        /// never receives the other's notifications.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnError2EventHandler OnError2;
        public virtual extern event _IPhoneCmdEvents_OnLineChangeEventHandler OnLineChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneChangeEventHandler OnPhoneChange;
        public virtual extern event _IPhoneCmdEvents_OnAgentChangeEventHandler OnAgentChange;
        public virtual extern event _IPhoneCmdEvents_OnCallChangeEventHandler OnCallChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler OnPhoneSnapShot;
        public virtual extern event _IPhoneCmdEvents_OnLogEventEventHandler OnLogEvent;
        /// <summary>
        /// Another event distinct from OnError; subscribing to all error events means adding a
        /// handler to OnError, OnError2 and this one.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnErrorNoKeysEventHandler OnErrorNoKeys;
        public virtual extern event _IPhoneCmdEvents_OnTelChangeEventHandler OnTelChange;
        /// <summary>
        /// OnSuccess closes the shared set; only the CSTA class continues with further events
        /// below.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnSuccessEventHandler OnSuccess;
        /// <summary>
        /// The three events from here on belong to the _IPhonePBXSrvEvents source interface, not to
        /// _IPhoneCmdEvents, so their delegates carry that interface's prefix.
        /// </summary>
        public virtual extern event _IPhonePBXSrvEvents_OnStartDataPathEventHandler OnStartDataPath;
        public virtual extern event _IPhonePBXSrvEvents_OnStopDataPathEventHandler OnStopDataPath;
        /// <summary>
        /// Last event of the CSTA class, 31 in all.
        /// </summary>
        public virtual extern event _IPhonePBXSrvEvents_OnSendDataEventHandler OnSendData;
    }

    public partial class PhoneCmdAtlasTelClass {
        /// <summary>
        /// Same 28 shared events as the CSTA class, in the same order.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnDisplayEventHandler OnDisplay;
        public virtual extern event _IPhoneCmdEvents_OnErrorEventHandler OnError;
        public virtual extern event _IPhoneCmdEvents_OnLineStateEventHandler OnLineState;
        public virtual extern event _IPhoneCmdEvents_OnPhoneStateEventHandler OnPhoneState;
        public virtual extern event _IPhoneCmdEvents_OnCallStateEventHandler OnCallState;
        public virtual extern event _IPhoneCmdEvents_OnCallChargeEventHandler OnCallCharge;
        public virtual extern event _IPhoneCmdEvents_OnCentralChargeEventHandler OnCentralCharge;
        public virtual extern event _IPhoneCmdEvents_OnCallNumberEventHandler OnCallNumber;
        public virtual extern event _IPhoneCmdEvents_OnFeatureEventHandler OnFeature;
        public virtual extern event _IPhoneCmdEvents_OnCallNewEventHandler OnCallNew;
        public virtual extern event _IPhoneCmdEvents_OnCallTransferEventHandler OnCallTransfer;
        public virtual extern event _IPhoneCmdEvents_OnCallIdleEventHandler OnCallIdle;
        public virtual extern event _IPhoneCmdEvents_OnCallCompletedEventHandler OnCallCompleted;
        public virtual extern event _IPhoneCmdEvents_OnCallInfoEventHandler OnCallInfo;
        public virtual extern event _IPhoneCmdEvents_OnAgentStateEventHandler OnAgentState;
        /// <summary>
        /// No extra logic is attached to any event here; adding and removing handlers is all these
        /// members offer.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnAgentActivityEventHandler OnAgentActivity;
        public virtual extern event _IPhoneCmdEvents_OnAgentGroupsEventHandler OnAgentGroups;
        public virtual extern event _IPhoneCmdEvents_OnQueueInfoEventHandler OnQueueInfo;
        public virtual extern event _IPhoneCmdEvents_OnError2EventHandler OnError2;
        public virtual extern event _IPhoneCmdEvents_OnLineChangeEventHandler OnLineChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneChangeEventHandler OnPhoneChange;
        public virtual extern event _IPhoneCmdEvents_OnAgentChangeEventHandler OnAgentChange;
        public virtual extern event _IPhoneCmdEvents_OnCallChangeEventHandler OnCallChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler OnPhoneSnapShot;
        public virtual extern event _IPhoneCmdEvents_OnLogEventEventHandler OnLogEvent;
        public virtual extern event _IPhoneCmdEvents_OnErrorNoKeysEventHandler OnErrorNoKeys;
        public virtual extern event _IPhoneCmdEvents_OnTelChangeEventHandler OnTelChange;
        /// <summary>
        /// OnSuccess again ends the shared set; what follows differs from the CSTA class.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnSuccessEventHandler OnSuccess;
        /// <summary>
        /// These two come from _IPhoneAuxSrvEvents, the same pair that _IPhoneAuxSrvEvents_Event
        /// declares, in place of the CSTA class's data-path events.
        /// </summary>
        public virtual extern event _IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler OnAuxSrvEventsActive;
        /// <summary>
        /// Last event of the Atlas class, 30 in all.
        /// </summary>
        public virtual extern event _IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler OnAuxSrvEventsChange;
    }

    public partial class PhoneCmdTapi2TelClass {
        /// <summary>
        /// The TAPI2 class carries only the shared 28 events, so it offers neither the data-path
        /// nor the AuxSrv events.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnDisplayEventHandler OnDisplay;
        public virtual extern event _IPhoneCmdEvents_OnErrorEventHandler OnError;
        public virtual extern event _IPhoneCmdEvents_OnLineStateEventHandler OnLineState;
        public virtual extern event _IPhoneCmdEvents_OnPhoneStateEventHandler OnPhoneState;
        public virtual extern event _IPhoneCmdEvents_OnCallStateEventHandler OnCallState;
        public virtual extern event _IPhoneCmdEvents_OnCallChargeEventHandler OnCallCharge;
        public virtual extern event _IPhoneCmdEvents_OnCentralChargeEventHandler OnCentralCharge;
        public virtual extern event _IPhoneCmdEvents_OnCallNumberEventHandler OnCallNumber;
        public virtual extern event _IPhoneCmdEvents_OnFeatureEventHandler OnFeature;
        public virtual extern event _IPhoneCmdEvents_OnCallNewEventHandler OnCallNew;
        public virtual extern event _IPhoneCmdEvents_OnCallTransferEventHandler OnCallTransfer;
        public virtual extern event _IPhoneCmdEvents_OnCallIdleEventHandler OnCallIdle;
        public virtual extern event _IPhoneCmdEvents_OnCallCompletedEventHandler OnCallCompleted;
        /// <summary>
        /// Same delegate types as the other two classes, so a single handler method can be attached
        /// to the same event on any driver.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnCallInfoEventHandler OnCallInfo;
        public virtual extern event _IPhoneCmdEvents_OnAgentStateEventHandler OnAgentState;
        public virtual extern event _IPhoneCmdEvents_OnAgentActivityEventHandler OnAgentActivity;
        public virtual extern event _IPhoneCmdEvents_OnAgentGroupsEventHandler OnAgentGroups;
        public virtual extern event _IPhoneCmdEvents_OnQueueInfoEventHandler OnQueueInfo;
        public virtual extern event _IPhoneCmdEvents_OnError2EventHandler OnError2;
        public virtual extern event _IPhoneCmdEvents_OnLineChangeEventHandler OnLineChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneChangeEventHandler OnPhoneChange;
        public virtual extern event _IPhoneCmdEvents_OnAgentChangeEventHandler OnAgentChange;
        public virtual extern event _IPhoneCmdEvents_OnCallChangeEventHandler OnCallChange;
        public virtual extern event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler OnPhoneSnapShot;
        public virtual extern event _IPhoneCmdEvents_OnLogEventEventHandler OnLogEvent;
        public virtual extern event _IPhoneCmdEvents_OnErrorNoKeysEventHandler OnErrorNoKeys;
        public virtual extern event _IPhoneCmdEvents_OnTelChangeEventHandler OnTelChange;
        /// <summary>
        /// Last event of the TAPI2 class; no other source interface's events follow.
        /// </summary>
        public virtual extern event _IPhoneCmdEvents_OnSuccessEventHandler OnSuccess;
    }
}
