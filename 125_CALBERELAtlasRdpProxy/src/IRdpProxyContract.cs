/*
 * Defines the WCF duplex contract of the RDP proxy: a session-bound service interface that the
 * client calls, and a callback interface through which the service pushes connection events,
 * errors, surface lock state and image chunks back on the same session. Every callback is one-way,
 * so the service never waits for the client while sending. The client answers chunk traffic with
 * its own one-way AckNewFrameOrDirtyRect, while setup and teardown calls are request-reply, so a
 * synchronous caller blocks until the service replies.
 */
using CALBEREL.Atlas.Connection;
using System.ServiceModel;
using System;

namespace CALBEREL.Atlas.RdpProxy
{
    /// <summary>
    /// The known-type list lets the serializer accept these derived chunk types wherever the
    /// declared parameter type RDPChunk appears, as in OnChunk. A derived type that is not listed
    /// here cannot be sent.
    /// </summary>
    [ServiceKnownType(typeof(RDPChunk))]
    [ServiceKnownType(typeof(RDPFrameHeaderChunk))]
    [ServiceKnownType(typeof(RDPDirtyRectHeaderChunk))]
    [ServiceKnownType(typeof(RDPPictureChunk))]
    [ServiceContract]
    [ATContract(typeof(IRDPProxyContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IRDPProxyCallbackContract
    {
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnError")]
        void OnError(String a_error);

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnChunk")]
        void OnChunk( ulong a_lfno, RDPChunk a_chunk);

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnLockSurface")]
        void OnLockSurface(Tuple<int, int, int, int,int> a_params);

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnUnlockSurface")]
        void OnUnlockSurface();

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnControlLevelChangeResponse")]
        void OnConnectionTerminated();

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnConnectionFailed")]
        void OnConnectionFailed();

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnConnectionEstablished")]
        void OnConnectionEstablished();

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnConnectionAuthenticated")]
        void OnSharedDesktopSettingsChanged(int a_width,  int a_height);

        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IRDPProxyCallbackContract")]
        [OperationContract(IsOneWay = true, Name = "IRDPProxyCallbackContract.OnReverseConnectionString")]
        void OnReverseConnectionString(String a_reverseConnectionsString);
    }

    /// <summary>
    /// SessionMode.Required binds each client to its own channel session, which lets the service
    /// reach that client's callback instance later.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IRDPProxyCallbackContract))]
    [ATContract(typeof(IRDPProxyContract), CallbackContract = typeof(IRDPProxyCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    public interface IRDPProxyContract
    {

        /// <summary>
        /// Besides the bool result, every out value comes back in the same reply message, so the
        /// caller receives the whole set of values in one round trip.
        /// </summary>
        [OperationContract(Name = "IRDPProxyContract.Create")]
        bool Create(
            String a_connectionString,
            String a_name,
            String a_password,
            out int a_samplingInterval,
            out int a_firstFrameDelay,
            out int a_finalQuality,
            out int a_lowestQuality,
            out int a_smoothBandwidth,
            out int a_mode,
            out Tuple<int, int, int, int, int, String, String> a_params);
        [OperationContract(Name = "IRDPProxyContract.Connect")]
        void Connect();

        [OperationContract(Name = "IRDPProxyContract.ReverseConnect")]
        void ReverseConnect();

        [OperationContract(Name = "IRDPProxyContract.Disconnect")]
        void Disconnect();   

        [OperationContract(Name = "IRDPProxyContract.Destroy")]
        void Destroy();

        /// <summary>
        /// This call is one-way: a whole array of numbers is acknowledged in one message, and the
        /// caller does not wait for the service to process it.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IRDPProxyContract.AckNewFrameOrDirtyRect")]
        void AckNewFrameOrDirtyRect(ulong[] a_lfnos);

        String LogId
        {
            // The contract attribute sits on the getter, which exposes reading LogId as its own
            // request-reply operation.
            [OperationContract(Name = "IRDPProxyContract.get_LogId")]
            get;
        }       
    }
}
