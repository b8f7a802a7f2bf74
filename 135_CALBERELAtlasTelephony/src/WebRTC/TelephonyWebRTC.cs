using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.WebRTC
{
    #region public enum ATTWebRTCSessionType
    
    /// <summary>
    /// The webrtc session type.
    /// </summary>
    [DataContract]
    public enum ATTWebRTCSessionType
    {
        /// <summary>
        /// Wire values are positional because no explicit numbers are given; reordering members
        /// changes what peers decode.
        /// </summary>
        [EnumMember]
        AudioVideo,        // Connect the media local and remote device configuration to a room
        [EnumMember]
        DesktopSharing,    // Share the desktop with the participants of a room
    }

    #endregion

    #region public enum ATTWebRTCSessionState

    [DataContract]
    public enum ATTWebRTCSessionState
    {
        /// <summary>
        /// Members have implicit values in declaration order, and peers depend on that order, so
        /// new states go at the end.
        /// </summary>
        [EnumMember]
        New,
        [EnumMember]
        Connecting,
        [EnumMember]
        Connected,          // The session is connected and media is established.
        [EnumMember]
        Failed,
        [EnumMember]
        Disconnected,
    }

    #endregion

    #region public enum ATTWebRTCSessionStateReason
    
    [DataContract]
    public enum ATTWebRTCSessionStateReason
    {
        /// <summary>
        /// Reasons accompany state changes; None is used when a state has no cause to report.
        /// Append new values only, because the values are implicit.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        ConnectFailed,
        [EnumMember]
        ConnectTimeout,
        [EnumMember]
        ConnectCanceled,
        [EnumMember]
        TargetInvalid,
        [EnumMember]
        TargetClosed,
        [EnumMember]
        TargetDenied,
        [EnumMember]
        ServiceDisconnected,
        [EnumMember]
        ServiceFailed,
        [EnumMember]
        ServiceDisposed,
        [EnumMember]
        SessionDisposed,
        [EnumMember]
        SessionDisconnected,
        [EnumMember]
        MediaFailedOrDisconnected,
        [EnumMember]
        OwnerInvalid
	}

    #endregion

    #region public enum ATTWebRTCConfigFlags

    /// <summary>
    /// The web rtc session configuration flags.
    /// </summary>
    [DataContract]
    public enum ATTWebRTCConfigFlags
    {
        /// <summary>
        /// Not marked [Flags], although the values are bit values; any further feature should take
        /// the next free bit.
        /// </summary>
        [EnumMember]
        Empty        = 0,           // No additional feature set
        [EnumMember]
        TrickleIceEnabled = 0x0001
    }

    #endregion

    #region public interface ITelephonyWebRTCService

    /// <summary>
    /// SessionMode.Required ties the callback channel to the client session, so session events
    /// reach only connected clients.
    /// </summary>
    [ATDoNotModify]
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ITelephonyWebRTCServiceCallback))]
    [ATContract(typeof(ITelephonyWebRTCService), CallbackContract = typeof(ITelephonyWebRTCServiceCallback))]
    [ATWcfShieldExceptions(true, true)]
    [ServiceKnownType(typeof(ATGuid))]
    public interface ITelephonyWebRTCService
    {
        /// <summary>
        /// Starts the telephony webrtc service.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.Start")]
        void Start();

        /// <summary>
        /// Starts the telephony webrtc service and monitors the given session types.
        /// </summary>
        /// <param name="a_monitorAllSessions">List of session types to monitor.</param>
        [OperationContract(Name = "ITelephonyWebRTCService.StartEx")]
        void StartEx(ATTWebRTCSessionType[] a_monitorAllSessions);

        /// <summary>
        /// Stops the telephony webrtc service.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.Stop")]
        void Stop();
       
        /// <summary>
        /// Create a telephony web rtc session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.CreateSessionAsync")]
        Task<(ATGuid id, ATUri user)> CreateSessionAsync(ATUri a_owner, ATTWebRTCSessionType a_type, string a_target, (ATGuid sharingId, string sharingScreenId)? a_application = null);

        /// <summary>
        /// Release a session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.ReleaseSessionAsync")]
        Task ReleaseSessionAsync(ATGuid a_sessionId);

        #region internal Sessions... 
        /// <summary>
        /// Initialize a session connection from the local sdp.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.InitSessionAsync")]
        Task<ATGuid> InitSessionAsync(ATGuid a_sessionId, string a_sdp);

        /// <summary>
        /// Connect a connection of the session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.ConnectSessionAsync")]
        Task<string> ConnectSessionAsync(ATGuid a_sessionId, ATGuid a_connectionId);

        /// <summary>
        /// Disconnect the Connection from the Session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.DisconnectSessionAsync")]
        Task DisconnectSessionAsync(ATGuid a_sessionId, ATGuid a_connectionId);

        /// <summary>
        /// Add local candidates to a connection of the session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.AddLocalCandidatesAsync")]
        Task AddLocalCandidatesAsync(ATGuid a_sessionId, ATGuid a_connectionId, string a_sdp);

        /// <summary>
        /// Update a connection of the session with the given sdp.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.UpdateSessionAsync")]
        Task<string> UpdateSessionAsync(ATGuid a_sessionId, ATGuid a_connectionId, string a_sdp);

        /// <summary>
        /// Change the connection state.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.SetMediaStateAsync")]
        Task SetMediaStateAsync(ATGuid a_sessionId, ATGuid a_connectionId, ATTWebRTCSessionState a_state);

        /// <summary>
        /// Get the configuration of the session.
        /// </summary>
        [OperationContract(Name = "ITelephonyWebRTCService.GetConfigAsync")]
        Task<ATTWebRTCConfig> GetConfigAsync(ATGuid a_sessionId);
        #endregion
    }

    #region public interface ITelephonyWebRTCServiceCallback

    /// <summary>
    /// Callback for service and session changes.
    /// </summary>
    [ATDoNotModify]
    [ServiceContract]
    [ATContract(typeof(ITelephonyWebRTCService), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    [ServiceKnownType(typeof(ATGuid))]
    public interface ITelephonyWebRTCServiceCallback
    {
        #region Methods
        /// <summary>
        /// Changing the service state to connected or disconnected from server. 
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ITelephonyWebRTCServiceCallback.OnServiceChanged")]
        [ATDynamicCallbackInvokerOperationBehavior()]
        void OnServiceChanged(
            bool    a_inService,
            string  a_diagnostic);

        /// <summary>
        /// Called by the server when a session changes.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ITelephonyWebRTCServiceCallback.OnSessionChanged")]
        [ATDynamicCallbackInvokerOperationBehavior()]
        void OnSessionChanged(
            ATTWebRTCSessionDTO     a_data);
        #endregion
    }
    #endregion

    #endregion
}
