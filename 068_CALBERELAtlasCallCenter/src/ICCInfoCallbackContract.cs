/*
 * Declares the callbacks through which the service pushes call center events to the client: agent,
 * queue, queue call and configuration changes, each one-way with one event argument. ATContract
 * ties this interface to ICCInfoContract as that contract's callback side. The ServiceKnownType
 * list names the derived event argument and DTO types the serializer must accept wherever a
 * declared base type is sent.
 */
using System;
using System.ServiceModel;
using CALBEREL.Atlas.CallCenter.Info;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.CallCenter
{
  #region Service contract definition

  // A new event argument or DTO subclass sent through these operations must be added to this list,
  // or WCF cannot deserialize it.
  [ServiceContract]
  [ATContract(typeof(ICCInfoContract), IsCallback = true)]
  [ATWcfShieldExceptions]
  [ServiceKnownType(typeof(ATUri))]
  [ServiceKnownType(typeof(ATGuid))]
  [ServiceKnownType(typeof(Guid))]
  [ServiceKnownType(typeof(EventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentChangedBaseEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentInfoAddedEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentInfoRemovedEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentInfoStateChangedEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentInfoCallStateEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterAgentOriginateInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterQueueCallInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterQueueCallToAgentInfoData))]
  [ServiceKnownType(typeof(ATCallCenterQueueInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterQueueInfoStateChangedEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigChangedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigContainerChangedBaseInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigUserRemovedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigUserAddedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigUserChangedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigContainerRemovedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigContainerAddedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigContainerChangedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigQueueRemovedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigQueueAddedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigQueueChangedInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterConfigSnapshotInfoEventArgs))]
  [ServiceKnownType(typeof(ATCallCenterUserDTO))]
  [ServiceKnownType(typeof(ATCallCenterAgentDTO))]
  [ServiceKnownType(typeof(ATCallCenterQueueDTO))]
  [ServiceKnownType(typeof(ATCallCenterCallDTO))]
  [ServiceKnownType(typeof(ATCallCenterContainerDTO))]
  [ServiceKnownType(typeof(ATCallCenterSuperVisorDTO))]
  public interface ICCInfoCallbackContract
  {
    #region Methods

    // One-way: the service does not wait for a reply, so client errors are not returned to it. The
    // explicit Name keeps the wire operation name fixed if the method is renamed, and all four
    // operations use the same synchronization context name.
    [OperationContract(IsOneWay = true, Name = "ICCInfoCallbackContract.OnAgentInfo")]
    [ATDynamicCallbackInvokerOperationBehavior(SyncContextName="ICCInfoCallbackContract.Event")]
    void OnAgentInfo(ATCallCenterAgentInfoEventArgs a_evtArgs);

    [OperationContract(IsOneWay = true, Name = "ICCInfoCallbackContract.OnQueueInfo")]
    [ATDynamicCallbackInvokerOperationBehavior(SyncContextName="ICCInfoCallbackContract.Event")]
    void OnQueueInfo(ATCallCenterQueueInfoEventArgs  a_evtArgs);

    // Carries per-call queue data; the derived types, such as the call-to-agent data, are listed
    // above.
    [OperationContract(IsOneWay = true, Name = "ICCInfoCallbackContract.OnQueueCallInfo")]
    [ATDynamicCallbackInvokerOperationBehavior(SyncContextName="ICCInfoCallbackContract.Event")]
    void OnQueueCallInfo(ATCallCenterQueueCallInfoEventArgs a_evtArgs);

    // Receives configuration changes for users, containers and queues, as well as snapshots, as
    // the known types above show.
    [OperationContract(IsOneWay = true, Name = "ICCInfoCallbackContract.OnConfigChangedInfo")]
    [ATDynamicCallbackInvokerOperationBehavior(SyncContextName="ICCInfoCallbackContract.Event")]
    void OnConfigChangedInfo(ATCallCenterConfigChangedInfoEventArgs a_evtArgs);
    #endregion Methods
  }

  #endregion Service contract definition
}
