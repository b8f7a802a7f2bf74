/*
 * Declares the sessionful WCF contract for web meeting sessions, with the result and log level
 * enums it uses. Most operations return a WcbResult, where zero means success and negative values
 * name a failure. Data comes back through out or ref parameters carried in the reply. The known
 * types let the serializer handle session, user and dial-in data.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace CALBEREL.Atlas.Conference.WebMeeting
{
  [ServiceContract(SessionMode = SessionMode.Required)]
  [ServiceKnownType(typeof(WcbApplicationInfo))]
  [ServiceKnownType(typeof(WcbSessionInfo))]
  [ServiceKnownType(typeof(WcbSessionInfo.AudioOption))]
  [ServiceKnownType(typeof(WcbUser))]
  [ServiceKnownType(typeof(WcbResult))]
  [ServiceKnownType(typeof(WcbLogLevel))]
  [ServiceKnownType(typeof(WcbOrganisator))]
  [ServiceKnownType(typeof(ATTConferenceDialInData))]
  [ATContract(typeof(IWcbSessionManagerContract))]
  [ATWcfShieldExceptions()]
  public interface IWcbSessionManagerContract
  {
    [OperationContract(Name = "IWcbSessionManagerContract.GetApplicationInfo")]
    WcbResult GetApplicationInfo(string a_language, string a_params, out WcbApplicationInfo a_applicationInfo);

    [OperationContract(Name = "IWcbSessionManagerContract.GetSessionInfo")]
    WcbResult GetSessionInfo(string a_sessionId, string a_params, out WcbSessionInfo a_session);

    [OperationContract(Name = "IWcbSessionManagerContract.CheckSessionPassword")]
    WcbResult CheckSessionPassword(string a_sessionId, string a_sessionPassword, string a_params);

    /// <summary>
    /// Because of ref, the WcbUser is sent to the service and the instance it returns replaces the
    /// caller's. Fields set by the service therefore become visible to the caller.
    /// </summary>
    [OperationContract(Name = "IWcbSessionManagerContract.CreateUser")]
    WcbResult CreateUser(ATGuid a_conferenceGuid, string a_params, ref WcbUser a_user);

    [OperationContract(Name = "IWcbSessionManagerContract.AddUserToConference")]
    WcbResult AddUserToConference(ATGuid a_conferenceGuid, ref WcbUser a_user, string a_params);

    [OperationContract(Name = "IWcbSessionManagerContract.UpdateUser")]
    WcbResult UpdateUser(WcbUser a_user);

    /// <summary>
    /// Unlike the other user operations this returns nothing, so its outcome is not reported as a
    /// WcbResult.
    /// </summary>
    [OperationContract(Name = "IWcbSessionManagerContract.DeleteUser")]
    void DeleteUser(ATGuid a_userGuid, Boolean a_bImmediately);

    [OperationContract(Name = "IWcbSessionManagerContract.UserExists")]
    WcbResult UserExists(ATGuid a_userGuid);

    [OperationContract(Name = "IWcbSessionManagerContract.ShowUserProfilePhoto")]
    Boolean ShowUserProfilePhoto();

    [OperationContract(Name = "IWcbSessionManagerContract.LogMessage")]
    void LogMessage(string a_message, WcbLogLevel a_level);

    [OperationContract(Name = "IWcbSessionManagerContract.GetWebClientApiUrl")]
    string GetWebClientApiUrl();
  }

  [DataContractAttribute]
  public enum WcbResult
  {
    [EnumMember]
    Success = 0,
    [EnumMember]
    InvalidClientIdentity = -1,
    [EnumMember]
    InvalidSessionId = -2,
    [EnumMember]
    SessionNotFound = -3,
    [EnumMember]
    InvalidSessionPassword = -5,
    [EnumMember]
    InvalidUserName = -6,
    [EnumMember]
    CannotCreateUser = -7,
    [EnumMember]
    CannotUpdateUser = -8,
    [EnumMember]
    UserNotFound = -9,
    [EnumMember]
    Critical = -10,
    [EnumMember]
    WebMeetingDisabled = -11,
    [EnumMember]
    InvalidUserEmail = -12,
    [EnumMember]
    WebMeetingDisabledForOrganisator = -13,
    [EnumMember]
    OrganisatorNotFound = -14,
    [EnumMember]
    UserExists = -15,
    [EnumMember]
    UserDeleted = -16,
    [EnumMember]
    InvalidGuid = -17,
    [EnumMember]
    ServerNotAvailable = -18
  }

  [DataContractAttribute]
  public enum WcbLogLevel
  {
    [EnumMember]
    Off = 0,
    [EnumMember]
    Error = 1,
    [EnumMember]
    Warning = 2,
    [EnumMember]
    Information = 3
  }
}
