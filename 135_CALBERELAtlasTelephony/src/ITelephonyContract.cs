#if !XPTEL3_ALLOW_OBSOLETE
#pragma warning disable CS0618 // Type or member is obsolete
#define XPTEL3_DISABLE_CS0618
#endif
namespace CALBEREL.Atlas.Telephony
{
  using System.ServiceModel;
  using CALBEREL.Atlas.Connection;

  using CALBEREL.Atlas.Telephony.Config;
  using CALBEREL.Atlas.Telephony.Debugging;

  using CALBEREL.Atlas.Telephony.WebRTC;
  using CALBEREL.Atlas.Telephony.ScreenSharing;

  /// <summary>
  /// the complete telephony contract
  /// </summary>
  [ServiceContract( SessionMode = SessionMode.Required, CallbackContract = typeof( ITelephonyCallbackContract ), Namespace = "http://CALBEREL.XPhone.TelephonyContract" )]
  [ATWcfShieldExceptions( true )]
  public interface ITelephonyContract :
      IATServiceBaseContract
    , ITelephonyAdmin
    , ITelephonyDebug
    , ITelephonyRemote
    , ITelephonySimple
    , ITelephonyClient
    , ITelephonyUserService
    , ITelephonyWebRTCService
    , ITelephonyScreenSharingService
  {
    [OperationContract( Action = "*", ReplyAction = "*" )]
    System.ServiceModel.Channels.Message ProcessUnknownMessage( System.ServiceModel.Channels.Message a_requestMessage );
  }
}///namespace
#if XPTEL3_DISABLE_CS0618
#pragma warning restore CS0618 // Type or member is obsolete
#endif
