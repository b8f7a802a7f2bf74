using System;
using System.Collections;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony
{
/// <summary>
/// The operation Name strings below are the wire identity of each call. Renaming a C# method is
/// harmless, but changing a Name breaks every client built against the old one.
/// SessionMode.Required needs a binding that supports sessions, because SetLicenseKey state is held
/// per session. The ServiceKnownType list must hold every type that crosses the wire through a
/// base-typed or object slot. Leaving out ATTForwardDataList, ATTForwardData or ATTCallNumber
/// causes a serialization failure at run time, not at compile time.
/// </summary>
[ServiceContract(SessionMode=SessionMode.Required)]
[ATContract(typeof(ITelephonyRemote), (string)null)]
[ATWcfShieldExceptions(true, true)]
[ServiceKnownType(typeof(ATGuid))]
[ServiceKnownType(typeof(ATTForwardDataList))]
[ServiceKnownType(typeof(ATTForwardData))]
[ServiceKnownType(typeof(ATTCallNumber))]
public interface ITelephonyRemote
{
    /// <summary>
    /// Sets the session license key.
    /// Must be set at the first call from every client.
    /// If the key doesn't match, an exception will be thrown.
    /// Additionally, any information services (i.e., services
    /// that are not associated with any user) will cease to work.
    /// This is a security measure since sessions using any wrong key
    /// must be prevented from gaining  knowledge about call states of
    /// other sessions.
    ///
    /// If not set, a client will be able to connect to  the server (if
    /// the serverKey server parameter is also empty) but will be  denied
    /// to use any services of this class (throwing a
    /// FaultExceptionFault).
    /// </summary>
    /// <param name="a_key">client licence key</param>
    /// <param name="a_interface">interface currently used  from client (CLTCSTA, TAPI, XPhoneMXPClient or
    	/// XPhoneATCClient)</param>
    /// <param name="a_internal">Flag  that indicates an internal service call</param>
    /// <returns>0 or XP_SESSION_NO_LICENSEID</returns>
    [OperationContract(Name="ITelephonyRemote.SetLicenseKey")]
    int SetLicenseKey(string a_key, string a_interface, bool a_internal);
    /// <summary>
    /// Gets detailed error information from callcontrol implementations.
    /// It is used when a CLT_ERROR_HRESULT or CLT_ERROR_LINE error code was
    /// returned from a function in order to determine  what part of system
    /// signaled the error e.q. TAPI driver  or WasatchSDK. For obtaining detailed
    /// information about error from  one of above components the function must
    /// be called in a loop  until it returns False.
    /// </summary>
    /// <param name="a_nID">ID given from the last function call</param>
    /// <param name="a_nTelErrorCode">Actual telephony error code</param>
    /// <param name="a_sDescription">Short text describing the error.</param>
    [OperationContract(Name="ITelephonyRemote.GetError")]
    bool GetError(int a_nID, out int a_nTelErrorCode, out string a_sDescription);
    /// <summary>
    /// Initiate a new Voice-Call.
    /// </summary>
    /// <param name="a_sLineAddress">Internal line address or a prefixed number with a PBX line as source for the call</param>
    /// <param name="a_number">Number to call</param>
    /// <param name="a_bIncognito">Call that suppress all number information at the destination device</param>
    /// <param name="a_guidNewCall">GUID of the new generated call (out parameter)</param>
    /// <param name="a_keyNewCall">Key of the new generated call (out parameter)</param>
    /// <returns>Returns 0 If OK, but there is additional information in the
    /// (a_guidNewCall, a_keyNewCall) couple.
    /// If not OK returns Telephony errorcode with detailed information
    /// available from GetError.</returns>
    [OperationContract(Name="ITelephonyRemote.MakeCall")]
    int MakeCall(ATGuid? a_guidUser, string a_sLineAddress, string a_number, bool a_bIncognito, string a_sUserUserInfo, out ATGuid a_guidNewCall, out string a_keyNewCall, bool a_bEnableException);
    /// <summary>
    /// Drop of a call.
    /// Dropping a call means to terminate the connection between a user
    /// (device) and the system for voice message exchange.
    /// (In case of master-slave connections, the master could remain
    /// connected to the PBX).
    /// </summary>
    /// <param name="a_keyCall">Call key of the call, to be dropped.</param>
    [OperationContract(Name="ITelephonyRemote.DropCall")]
    int DropCall(ATGuid? a_guidUser, string a_keyCall, bool a_bEnableException);
    /// <summary>
    /// Initiates a predictive call. A predictive call takes two numbers, a (which may
    /// be a normal line when the user has handling of multiple lines) and b (a
    /// telephone number, from which incoming calls will be routed to the call). Two
    /// calls are actually initiated: call a and call b. The lines a and b are bound
    /// to a when b answers.
    /// When line a is not a normal line, an internal implicit conference is used to
    /// realize the predictive call.  In order to not break this call, messages (Dial,
    /// Drop, LineInUse) become more strict processing rules with respect to the
    /// predictive call:
    /// - Changes to line a are refused unless a.Drop is called. A dial to a is
    ///   refused until the call (to b) is accepted and you are connected to the
    ///   originally selected line a. To interrupt the call (to b) and select another
    ///   line, call Drop to a.
    /// - Changes to line b are accepted except Dial; when you dial to line b (selecting
    ///   a new target), the call to a will get lost. When the call (to b) is accepted
    ///   and you are connected to the originally selected line a, you have to use the
    ///   predictive calls message set in order to go on operate the call to b. You
    ///   cannot add additional calls to b with Dial. To interrupt the initial call (to
    ///   b) and select another line call Drop to b. It may be necessary to use a
    ///   predictive call to go on operate the call to b; use LineInUse to check b's
    ///   speech connection state.
    /// </summary>
    /// <param name="a_sLineAddress">Line for call A. If empty, a phone is called</param>
    /// <param name="a_numberA">Number for call A</param>
    /// <param name="a_numberB">Number for call B</param>
    /// <param name="a_bIncognito">Hides the caller's phone number</param>
    /// <param name="a_sUserUserInfo">Text that shows up in the computer's
    /// telephony settings, header information for the computer telephony.
    /// For XPhone the text is shown in 'Manage Devices'</param>
    /// <param name="a_guidNewCall">(out)GUID of call with number B</param>
    /// <param name="a_keyNewCall">(out)CallKey of call with number B</param>
    [OperationContract(Name="ITelephonyRemote.MakePredicitveCall")]
    int MakePredicitveCall(ATGuid? a_guidUser, string a_sLineAddress, string a_numberA, string a_numberB, bool a_bIncognito, string a_sUserUserInfo, out ATGuid a_guidNewCall, out string a_keyNewCall, bool a_bEnableException);
    /// <summary>
    /// a_keyCall is the call key returned through a_keyNewCall by MakePredicitveCall. The int
    /// result follows the same 0-on-success and GetError pattern as the other calls on this
    /// contract.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.CancelPredictiveCall")]
    int CancelPredictiveCall(ATGuid? a_guidUser, string a_keyCall, bool a_bEnableException);
    /// <summary>
    /// Initiates an assisted call. An assisted call takes three numbers, a (the post
    /// bridging call associated with the calling phone), b (which is dialed by the
    /// calling phone, initiating an assited transfer), and n (the final, transfered
    /// call number). Call b is held while the user addresses the transfered party
    /// (call n). Once the user decides to complete the transfer, only call n remains
    /// and is bridged to the post bridging call of the calling phone, a.
    /// When line a is not a normal line, an internal implicit conference is used to
    /// realize the assisted call.  In order to not break this call, messages (Dial,
    /// Drop, LineInUse) become more strict processing rules with respect to the
    /// assisted call:
    /// - Changes to line a are refused unless a.Drop is called. A dial to a is
    ///   refused until the call (to b) is accepted and you are connected to the
    ///   originally selected line a. To interrupt the call (to b) and select another
    ///   line, call Drop to a.
    /// - Changes to line b are accepted except Dial; when you dial to line b (selecting
    ///   a new target), the call to a will get lost. When the call (to b) is accepted
    ///   and you are connected to the originally selected line a, you have to use the
    ///   assisted calls message set in order to go on operate the call to b. You
    ///   cannot add additional calls to b with Dial. To interrupt the initial call (to
    ///   b) and select another line call Drop to b. It may be necessary to use an
    ///   assisted call to go on operate the call to b; use LineInUse to check b's
    ///   speech connection state.
    /// </summary>
    /// <param name="a_sLineAddress">Line for call A. If empty, a phone is called</param>
    /// <param name="a_numberA">Number for call A</param>
    /// <param name="a_numberB">Number for call B</param>
    /// <param name="a_sNumberCLIP">CLIP number (must be empty if line address is a phone)</param>
    /// <param name="a_secondsAssistedDialTimeout">Timeout to automatically continue the call after establishment of B and detection of CONNECTED(0) or INFO_TONE_EMPTY (1 to 2,147 seconds), Must be 0 if FLAG_ASSISTED_DIAL_AUTOALERT or FLAG_ASSISTED_DIAL_AUTOTRANSFER are not set (set CnoFlags_AssistedDialFlags.)</param>
    /// <param name="a_guidNewCall">(out)GUID of call with number B</param>
    /// <param name="a_keyNewCall">(out)CallKey of call with number B</param>
    [OperationContract(Name="ITelephonyRemote.MakeAssistedCall")]
    int MakeAssistedCall(ATGuid? a_guidUser, string a_sLineAddress, string a_numberA, string a_numberB, string a_sNumberCLIP, int a_nAssistedDialFlags, int a_secondsAssistedDialTimeout, string a_sUserUserInfo, out ATGuid a_guidNewCall, out string a_keyNewCall, bool a_bEnableException);
    /// <summary>
    /// Sets a features state (i.e. the requested feature should be turned on or off).
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.SetLineFeature")]
    int SetLineFeature(ATGuid? a_guidUser, string a_sLineAddress, int a_nFeature, int a_nState, bool a_bEnableException);
    /// <summary>
    /// Get current status of a line. The status is composed of a state and a set
    /// of feature informations.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatures")]
    int GetLineFeatures(ATGuid? a_guidUser, string a_sLineAddress, int[] a_nFeatures, out int[] a_arrFeature, out int[] a_arrState, out bool[] a_arrReadonly, out string[] a_arrData, bool a_bEnableException);
    /// <summary>
    /// Set feature forwarding.
    /// </summary>
    /// <param name="a_arrType">Array of feature forwarding types. The Flag array
    /// has to be ordered in the same way as the type array.</param>
    /// <param name="a_arrState">Array of feature forwarding states. The Flag array
    /// has to be ordered in the same way as the type array.</param>
    [OperationContract(Name="ITelephonyRemote.SetLineFeatureForward")]
    int SetLineFeatureForward(ATGuid? a_guidUser, string a_sLineAddress, int[] a_arrType, int[] a_arrState, int[] a_arrFlags, string[] a_arrForwardNumber, string[] a_arrCallerNumber, bool a_bEnableException);
    /// <summary>
    /// Get feature forwarding.
    /// </summary>
    /// <param name="a_arrType">(out)Array of feature forwarding types. The Flag array
    /// has to be ordered in the same way as the type array.</param>
    /// <param name="a_arrState">(out)Array of feature forwarding states. The Flag array
    /// has to be ordered in the same way as the type array.</param>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureForward")]
    int GetLineFeatureForward(ATGuid? a_guidUser, string a_sLineAddress, out int a_nFlags, out bool a_bReadonly, out int[] a_arrType, out int[] a_arrState, out int[] a_arrFlags, out string[] a_arrForwardNumber, out string[] a_arrCallerNumber, bool a_bEnableException);
    /// <summary>
    /// Gets the forwarding capabilities.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureForwardCaps")]
    int GetLineFeatureForwardCaps(ATGuid? a_guidUser, string a_sLineAddress, out int a_nFeatures, out int a_nFlags, out bool a_bReadonly, bool a_bEnableException);
    /// <summary>
    /// Gets the valid internal line address.
    /// Returns the valid internal line address for any type of parameter:
    /// Lineaddress, deviceID, DialParam, license, extension number with multi prefix...
    /// If possible, the result contains a unified address (in case of mutiple devices).
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineAddress")]
    int GetLineAddress(ATGuid? a_guidUser, string a_sLineAddress, out string a_sValidLineAddress, bool a_bEnableException);
    /// <summary>
    /// Translates a number given by any informational service into another number.
    /// It is useful in conjunction with GetCallInfoStatusState - in order to
    /// translate numbers given by the DP_INFO_NUMB_xxx into their according CNO_FORMAT_xxx.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.TranslateNumber")]
    int TranslateNumber(ATGuid? a_guidUser, string a_sLineAddress, string a_sDisplayNumberIn, int a_nFormatOut, out string a_sNumberOut, bool a_bEnableException);
    /// <summary>
    /// The conference setup runs as a Task. The int result carries the same code convention as the
    /// synchronous calls, and a_bEnableException controls whether failures are raised instead.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.StartConference")]
    System.Threading.Tasks.Task<int> StartConference(ATGuid? a_guidUser, ATTSetupConference a_conference, bool a_bEnableException);
    /// <summary>
    /// a_conferenceRoomGuid is nullable, so null is how "no active room for this database GUID"
    /// comes back. Callers must check for null before using it.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.FindActiveConferenceByDBGuid")]
    int FindActiveConferenceByDBGuid(ATGuid? a_guidUser, ATGuid a_conferenceDBGuid, out ATGuid? a_conferenceRoomGuid, bool a_bEnableException);
    /// <summary>
    /// Initiates a login or logout of the line's device in the PBX's ACD.
    /// Before you can log in, you must Dial a call to an ACD number; add a
    /// conference party to call ACDs. If you are logged in, you can post a call to
    /// an ACD number via Dial in "step into a call" mode. PBXs may handle calls to
    /// ACDs without login as unauthorized calls.
    /// <remarks>the agent login information are not stored by the function i.e.
    /// after drop and/or reconnection the login must be performed again.
    /// </remarks>
    /// </summary>
    /// <param name="a_sAgentID">a valid agent ID</param>
    /// <param name="a_sAgentPIN">password for authentication</param>
    /// <param name="a_bLogin">true=login,false=Logot</param>
    [OperationContract(Name="ITelephonyRemote.AgentLogin")]
    int AgentLogin(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, string a_sAgentPIN, bool a_bLogin, bool a_bEnableException);
    /// <summary>
    /// Gets current agent state. Gets the current agent state in the PBX's ACD.
    /// There is a difference between device state and line state. Device state is
    /// controlled directly within any dialog (e.q. the user can select his state within
    /// the ACD login dialog, or the user and/or an client application can select state
    /// individually).
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetAgentState")]
    int GetAgentState(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, out int a_nState, out bool a_bReadonly, bool a_bEnableException);
    /// <summary>
    /// This returns the same state as GetAgentState, plus the agent ID and PIN currently in effect.
    /// The PIN therefore travels in the reply, and the contract sends it back to any caller allowed
    /// to call this.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetAgentStateEx")]
    int GetAgentStateEx(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, out int a_nState, out bool a_bReadonly, out string a_sCurrentAgentID, out string a_sCurrentAgentPIN, bool a_bEnableException);
    /// <summary>
    /// Sets current agent state. Sets of the current agent state in the PBX's ACD.
    /// Device state is controlled directly within any dialog (e.q. the user can
    /// select his state within the ACD login dialog, or the user and/or an client
    /// application can select state individually).
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.SetAgentState")]
    int SetAgentState(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, int a_nState, bool a_bEnableException);
    /// <summary>
    /// Gets current agent state capabilities. Gets the agent state capabilities
    /// (i.e. bit mask of supported by the PBX's ACD states).
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetAgentCaps")]
    int GetAgentCaps(ATGuid? a_guidUser, string a_sLineAddress, out int a_nStates, out bool a_bReadonly, bool a_bEnableException);
    /// <summary>
    /// Checks access rights. Check access rights (i.e. spy, supervise or configure) on a given station.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.AccessCheck")]
    int AccessCheck(ATGuid? a_guidUser, string a_sLineAddress, string[] a_arrRights, out bool[] a_arrAccess, bool a_bEnableException);
    /// <summary>
    /// retreives property values for a given line.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineProperties")]
    int GetLineProperties(ATGuid? a_guidUser, string a_sLineAddress, string[] a_propNames, out string[] a_arrPropNames, out object[] a_arrPropValues, bool a_bEnableException);
    /// <summary>
    /// This has no return value. Completion or failure shows up only through the Task, so callers
    /// must await it or watch for faults, or errors are lost.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.TeamPickupCallAsync")]
    System.Threading.Tasks.Task TeamPickupCallAsync(ATGuid? a_guidUser, string a_sTargetAddress, ATGuid a_virtualLine, ATGuid a_line, ATGuid a_call);
    /// <summary>
    /// Both line identifiers are nullable. The string a_sLineAddress and the GUID pair are separate
    /// ways to name the target line. The ATTForwardDataList type reaches the wire through the
    /// ServiceKnownType list on this contract.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.SetLineFeatureForwardAsync")]
    System.Threading.Tasks.Task SetLineFeatureForwardAsync(ATGuid? a_guidUser, string a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line, ATTForwardDataList a_fwd);
    /// <summary>
    /// This returns the same forwarding data type that SetLineFeatureForwardAsync accepts, so a
    /// read, change and write round trip needs no conversion.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureForwardAsync")]
    System.Threading.Tasks.Task<ATTForwardDataList> GetLineFeatureForwardAsync(ATGuid? a_guidUser, string a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line);
    /// <summary>
    /// This is the same as GetLineFeatureForwardAsync, with an extra free-form a_options string.
    /// Its content is read only by the server.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureForwardExAsync")]
    System.Threading.Tasks.Task<ATTForwardDataList> GetLineFeatureForwardExAsync(ATGuid? a_guidUser, string a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line, string a_options);
    /// <summary>
    /// The Tuple items, in order, are supported features, forward flags and a read-only flag. This
    /// is the same set that GetLineFeatureForwardCaps returns through out parameters.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureForwardCapsAsync")]
    System.Threading.Tasks.Task<Tuple<enumFeatures, enumFeatureForwardFlags, bool>> GetLineFeatureForwardCapsAsync(ATGuid? a_guidUser, string a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line);
    /// <summary>
    /// This maps a number to ATTInternalNumberType. Unknown (0) is the value for any number that
    /// matches no internal kind.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetNumberTypeAsync")]
    System.Threading.Tasks.Task<ATTInternalNumberType> GetNumberTypeAsync(ATGuid? a_guidUser, ATTCallNumber a_number);
    /// <summary>
    /// Unlike the other async calls, there is no a_guidUser here. The call is found only by its
    /// virtual line, line and call GUIDs, and a_cnoFormat chooses the number format in the result.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.SnapShotCallAsync")]
    System.Threading.Tasks.Task<ATTCallSerial> SnapShotCallAsync(ATGuid a_virtualLine, ATGuid a_line, ATGuid a_call, enumCallNumberFormat a_cnoFormat);
    /// <summary>
    /// a_nState and a_nFeatures come back as raw ints. Read them with the enum set that the other
    /// line calls use.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineState")]
    int GetLineState(ATGuid? a_guidUser, string a_sLineAddress, out int a_nState, out int a_nFeatures, bool a_bEnableException);
    /// <summary>
    /// This is the typed form of SetLineFeature. enumFeatures and enumFeatureStates take the place
    /// of the raw ints, and a_data carries the feature's extra string.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.SetLineFeatureAsync")]
    System.Threading.Tasks.Task SetLineFeatureAsync(ATGuid? a_guidUser, string a_sLineAddress, enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data, ATGuid? a_virtualLine, ATGuid? a_line);
    /// <summary>
    /// The Tuple items, in order, are feature, state, data and read-only. They match one row of the
    /// parallel arrays that GetLineFeatures returns.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetLineFeatureAsync")]
    System.Threading.Tasks.Task<Tuple<enumFeatures, enumFeatureStates, string, bool>> GetLineFeatureAsync(ATGuid? a_guidUser, string a_sLineAddress, enumFeatures a_nFeature, ATGuid? a_virtualLine, ATGuid? a_line);
    /// <summary>
    /// The Tuple holds the bit mask of supported agent states and a read-only flag. It matches the
    /// out parameters of GetAgentCaps.
    /// </summary>
    [OperationContract(Name="ITelephonyRemote.GetAgentCapsAsync")]
    System.Threading.Tasks.Task<Tuple<enumAgentStates, bool>> GetAgentCapsAsync(ATGuid? a_guidUser, string a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line);
}

/// <summary>
/// This is a duplex contract. Events reach the client only over the ITelephonyUserServiceCallback
/// channel of this session, so the binding must support callbacks. The session must also stay open
/// for as long as events are wanted.
/// </summary>
[ServiceContract(SessionMode=SessionMode.Required,
                 CallbackContract=typeof(ITelephonyUserServiceCallback))]
[ATContract(typeof(ITelephonyUserService), (string)null, CallbackContract=typeof(ITelephonyUserServiceCallback))]
[ServiceKnownType(typeof(ATGuid))]
[ServiceKnownType(typeof(ATTAuthentication))]
[ATWcfShieldExceptions(true, true)]
public interface ITelephonyUserService
{
    /// <summary>
    /// This turns on or off the pushing of OnAuthenticationsChanged to this session's callback. It
    /// has no effect on other sessions, and no events arrive until it is called with true.
    /// </summary>
    [OperationContract(Name="ITelephonyUserService.EnableAuthenticationEvents")]
    void EnableAuthenticationEvents(bool a_enable, string a_options);
    /// <summary>
    /// Gets the list of failed authentications
    /// </summary>
    /// <param name="a_filterUnused">Return unused unauthenticated accounts or not</param>
    [OperationContract(Name="ITelephonyUserService.GetAuthenticationsAsync")]
    Task<List<ATTAuthentication>> GetAuthenticationsAsync(bool a_filterUnused, string a_options);

    /// <summary>
    /// Change a failed authentication entry
    /// </summary>
    /// <param name="a_account">ADid for which to change authentication information</param>
    /// <param name="a_password">Password to change</param>
    /// <param name="a_skip">Set skip flag or not</param>
    [OperationContract(Name="ITelephonyUserService.ChangeAuthentication")]
    Task<(ATTChangeAuthenticationResult, ATTAuthentication authentication)> ChangeAuthentication(string a_account, string a_password, bool? a_skip, string a_options);
}

/// <summary>
/// Every operation here is one-way. The server gets no reply and no fault from the client, so a
/// client handler that throws cannot signal back. A new operation on this contract must also return
/// void to remain one-way.
/// </summary>
[ServiceContract]
[ATContract(typeof(ITelephonyUserService), (string)null, IsCallback=true)]
[ServiceKnownType(typeof(ATGuid))]
[ATWcfShieldExceptions(true, true)]
public interface ITelephonyUserServiceCallback
{
    /// <summary>
    /// Fires when the authentication table changes (entry added, deleted or modified)
    /// </summary>
    [OperationContract(IsOneWay=true,
                       Name="ITelephonyUserServiceCallback.OnAuthenticationsChanged")]
    [ATDynamicCallbackInvokerOperationBehavior(SyncContextName="ITelephonyUserServiceCallback.OnAuthenticationEvent")]
    void OnAuthenticationsChanged(List<ATTAuthentication> a_authentications);
}

/// <summary>
/// This is a session-bound contract using strings and ArrayLists. Each ArrayList result is read by
/// fixed index as set out in the summaries below, so adding or reordering positions breaks every
/// client that reads them.
/// </summary>
[ServiceContract(SessionMode=SessionMode.Required)]
[ATContract(typeof(ITelephonySimple), (string)null)]
[ATWcfShieldExceptions(true, true)]
public interface ITelephonySimple
{
    /// <summary>
    /// Sets the session license key.
    /// Must be set at the first call from every client.
    /// If the key doesn't match, an exception will be thrown.
    /// Additionally, any information services (i.e., services
    /// that are not associated with any user) will cease to work.
    /// This is a security measure since sessions using any wrong key
    /// must be prevented from gaining  knowledge about call states of
    /// other sessions.
    ///
    /// If not set, a client will be able to connect to  the server (if
    /// the serverKey server parameter is also empty) but will be  denied
    /// to use any services of this class (throwing a
    /// FaultExceptionFault).
    ///
    /// </summary>
    /// <param name="a_key">client licence key</param>
    /// <param name="a_interface">interface currently used  from client (CLTCSTA, TAPI, XPhoneMXPClient or
    /// XPhoneATCClient)</param>
    /// <param name="a_internal">Flag  that indicates an internal service call</param>
    [OperationContract(Name="ITelephonySimple.SetLicenseKey")]
    void SetLicenseKey(string a_key, string a_interface, bool a_internal);
    /// <summary>
    /// Gets a list of available lines according to mask.
    /// </summary>
    /// <param name="a_mask">Defines a filter</param>
    /// <returns> Returns list of available at all  virtual  and normal
    /// lines each represented by an internal unique  ID  and a name.
    /// Additionally list contains resellers which contains sub entries
    /// for each line at the resellers PBX.
    ///      [0] = "number [string]"
    ///      [1] = "name [string]"
    ///      [2] = "type [int]" (enumLineType)
    ///      [3] = "protocol [int]" (enumLineProtocol)
    ///      [4] = "isparent [bool]"
    ///      [5] = "parent [string]"
    ///      [6] = "site [string]" ( enumSiteData)
    ///      [7] = "sitedata [string]]" (json)
    /// </returns>
    [OperationContract(Name="ITelephonySimple.GetLines")]
    ArrayList GetLines(int a_mask);
    /// <summary>
    /// Gets open/close status of a line.
    /// </summary>
    /// <param name="a_lineID">Line address</param>
    [OperationContract(Name="ITelephonySimple.IsOpen")]
    bool IsOpen(string a_lineID);
    /// <summary>
    /// Initiate a new Voice-Call.
    /// </summary>
    /// <param name="a_lineID">Internal line address or a prefixed number
    /// with a PBX line as source for the call</param>
    /// <param name="a_dialNumber">Number to call</param>
    /// <param name="a_options">Options for call</param>
    /// <returns>Call ID</returns>
    [OperationContract(Name="ITelephonySimple.Dial")]
    string Dial(string a_lineID, string a_dialNumber, string a_options);
    /// <summary>
    /// Initiate a new predictive Voice-Call.
    /// </summary>
    /// <remarks>
    /// Initiates a predictive call. A predictive call takes two numbers, a (which may
    /// be a normal line when the user has handling of multiple lines) and b (a
    /// telephone number, from which incoming calls will be routed to the call). Two
    /// calls are actually initiated: call a and call b. The lines A and B are bound
    /// to a when B answers.
    /// When line a is not a normal line, an internal implicit conference is used to
    /// realize the predictive call.  In order to not break this call, messages (Dial,
    /// Drop, LineInUse) become more strict processing rules with respect to the
    /// predictive call:
    /// - Changes to line a are refused unless a.Drop is called. A dial to a is
    ///   refused until the call (to b) is accepted and you are connected to the
    ///   originally selected line a. To interrupt the call (to b) and select another
    ///   line, call Drop to a.
    /// - Changes to line b are accepted except Dial; when you dial to line b (selecting
    ///   a new target), the call to a will get lost. When the call (to b) is accepted
    ///   and you are connected to the originally selected line a, you have to use the
    ///   predictive calls message set in order to go on operate the call to b. You
    ///   cannot add additional calls to b with Dial. To interrupt the initial call (to
    ///   b) and select another line call Drop to b. It may be necessary to use a
    ///   predictive call to go on operate the call to b; use LineInUse to check bs
    ///   speech connection state.
    /// </remarks>
    [OperationContract(Name="ITelephonySimple.PredictiveDial")]
    string PredictiveDial(string a_lineID, string a_dialNumberA, string a_dialNumberB, string a_options);
    /// <summary>
    /// Initiates an assisted call. An assisted call takes three numbers, a (the post
    /// bridging call associated with the calling phone), b (which is dialed by the
    /// calling phone, initiating an assited transfer), and n (the final, transfered
    /// call number). Call b is held while the user addresses the transfered party
    /// (call n). Once the user decides to complete the transfer, only call n remains
    /// and is bridged to the post bridging call of the calling phone, a.
    ///
    /// When line a is not a normal line, an internal implicit conference is used to
    /// realize the assisted call.  In order to not break this call, messages (Dial,
    /// Drop, LineInUse) become more strict processing rules with respect to the
    /// assisted call:
    /// - Changes to line a are refused unless a.Drop is called. A dial to a is
    ///   refused until the call (to b) is accepted and you are connected to the
    ///   originally selected line a. To interrupt the call (to b) and select another
    ///   line, call Drop to a.
    /// - Changes to line b are accepted except Dial; when you dial to line b (selecting
    ///   a new target), the call to a will get lost. When the call (to b) is accepted
    ///   and you are connected to the originally selected line a, you have to use the
    ///   assisted calls message set in order to go on operate the call to b. You
    ///   cannot add additional calls to b with Dial. To interrupt the initial call (to
    ///   b) and select another line call Drop to b. It may be necessary to use an
    ///   assisted call to go on operate the call to b; use LineInUse to check b's
    ///   speech connection state.
    /// </summary>
    /// <param name="a_lineID">Line for call A. If empty, a phone is called</param>
    /// <param name="a_dialNumberA">Number for call A</param>
    /// <param name="a_dialNumberB">Number for call B</param>
    /// <param name="a_options">Options for assited call</param>
    [OperationContract(Name="ITelephonySimple.AssistedDial")]
    string AssistedDial(string a_lineID, string a_dialNumberA, string a_dialNumberB, string a_options);
    /// <summary>
    /// Drop of a call.
    /// </summary>
    /// <param name="a_lineID">Line to be dropped or </param>
    /// <param name="a_callID">Call ID given when invoking Dial</param>
    /// <param name="a_options">Options for drop call</param>
    [OperationContract(Name="ITelephonySimple.Drop")]
    string Drop(string a_lineID, string a_callID, string a_options);
    /// <summary>
    /// Hold the active call.
    /// </summary>
    /// <param name="a_lineID">Line Address</param>
    /// <param name="a_options">Options</param>
    [OperationContract(Name="ITelephonySimple.Hold")]
    string Hold(string a_lineID, string a_options);
    /// <summary>
    /// Reject of a call - drop incoming call.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.Reject")]
    string Reject(string a_lineID, string a_options);
    /// <summary>
    /// Requests a callback if the called line is busy. Useful for
    /// placing a call on a PBX extension, verifying that the called
    /// extension is not busy, and asking the PBX to initiate a call to the
    /// user at the moment that the called extension becomes idle or does
    /// not answer.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.RequestCallbackOnBusy")]
    string RequestCallbackOnBusy(string a_lineID, string a_options);
    /// <summary>
    /// Generalized telephony conferencing function. It has several call
    /// flows, depending on a_flags and whether the line supports the CSTA
    /// Conference or CSTA TransferCall operations:
    /// (all the following operations are executed on line a_line, and are only
    /// supported when tel_LineInUse(CON_HELD) is True, unless otherwise noted.)
    /// - When no flags are set: Conference - Joins all calls by merging, using the
    ///   CSTA Conference operation, If supported by the CTI server, otherwise
    ///   using the generalized gatekeeper for routing. This is the same
    ///   functionality as performed in XPhone.
    /// - When FlagConference flag is set - Same as when no flags are set.
    /// - When FlagClearConnection flag is set - Disengages  the user from the
    ///   call(s); the user may - follow-up with CSTA Conference or CSTA Transfer
    ///   requests independently.
    /// - When FlagNormal flag is set: Normal - The user is connected between two other
    ///   calls as introduced by a XPhone call session. Using the CSTA Conference
    ///   operation, If supported by the CTI server, otherwise using the generalized
    ///   gatekeeper for routing.
    /// - When FlagTransfer flag is set: Transfer - The user is connected between two
    ///   other calls; the user wants to leave the call and connect the two
    ///   calls held outside of the application (i.e. , as is possible with a
    ///   key/lamp phone). Thus, this operation will use the CSTST Transfer
    ///   call operation to connect the two unattended calls and leave the
    ///   user.
    /// Parameters:
    /// - Line ID of the source line,
    /// - a_callIDHeld: Up to 3 CIDs of calls to merge (the highest permissible
    ///   number of calls for the same request must be returned in a_chan_voice_avail_amount).
    /// - a_callIDPassive: ID of a call to be monitored (e.g., play back a message). When
    ///   NULL, no call can be monitored. The call is played on the same
    ///   channel as a_callIDHeld.
    /// - a_callIDActive: Either of the above modes will use the remaining call for
    ///   conference or transfer. In the generalized mode, the active call is
    ///   held. In either of the CSTA modes, the active call is subject to the
    ///   merge operation. When NULL, the generalized mode does nothing, and
    ///   the CSTA operation will not expect a call.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.Conference")]
    string Conference(string a_lineID, string a_callIDHeld, string a_options);
    /// <summary>
    /// Activates a caller ringing on the given line.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.Pickup")]
    string Pickup(string a_lineID, string a_callID, string a_options);

    /// <summary>
    /// Requests a transfer with one be call. One call leg will be held
    /// at the server until initiateTransfer is called, at which the
    /// other call with be subject to the transfer operation (Holds
    /// the active call and waits for the held call to be shut down.)
    /// Hint: Tested with Elderix SX Server. Active and held call are
    /// return. Transfer operation has be performed by calling
    /// initiateTransfer or invoking tel_PBXDrop(bool)
    /// </summary>
    [OperationContract(Name="ITelephonySimple.Transfer")]
    string[] Transfer(string a_lineID, string a_options);
    /// <summary>
    /// Transfers the line's held call immediately to a given number and holds the
    /// line. Uniform interface for Atlas servers. Uses PBX-supported CSTA Transfer
    /// request to initiate a call (dropping the held call and releasing the line).
    /// Hint: the number placed in the held call will also be dropped. One will
    /// experience some unkown number being called (the string following the the second colon),
    /// but the held call is immediately dropped also.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.BlindTransfer")]
    string BlindTransfer(string a_lineID, string a_dialNumber, string a_options);
    /// <summary>
    /// Gives the line permission to receive the transferint message. This
    /// function is used either when activating a blind transfer (in coordination
    /// with dst_LineInUse("" xp_CNO_LINE_INUSE_OUTGOING_TRANSFER_UNSOLIC"")
    /// or when someone else is about to transfer our held call to us (in
    /// coordination with xp_CNO_LINE_INUSE_INCOMING_TRANSFER").
    /// - If the held active call is unsolicited, the current active call will
    ///   be dropped immediately (if the server or PBX does not already
    ///   shut down the active call when the transfer is released).
    /// - When our incoming call is unsolicited, the line will be blocked
    ///   until we accept the call, or -- preferably -- we shut it down.
    /// Hint: 1) This method blocks, don't sent it directly to the UI thread - use async/task.
    /// To debug this method which can only executed using the UI thread, use a button
    /// to capsule the blocking execution into a new thread.
    /// Hint: 2) if you get two different calls in this method, something wrong
    /// in your call flow; if there are any errors in the connection, drop it.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.Redirect")]
    string Redirect(string a_lineID, string a_dialNumber, string a_options);
    /// <summary>
    /// Sets forwarding information for a line. The data format is a
    /// list of data arrays:
    ///              [line]      " [string]"
    ///              [type]      " [int]"  (static_Features)
    ///              [state]     " [int]"  (xp_CNO_FEATURE_STATE_XXX)
    ///              [flags]   "   [int] (xp_CNO_FORWARD_FLAG_XXX)
    ///              [number]  "   [string] (internal number or address)
    ///              [caller number]"  [string]
    /// </summary>
    [OperationContract(Name="ITelephonySimple.SetForwardStatus")]
    void SetForwardStatus(string a_lineID, ArrayList a_data, string a_options);
    /// <summary>
    /// Retrieves forwarding information for a line. The data format is a
    /// list of the data arrays used in SetForwardStatus. If the line
    /// does not support forwarding, the returned array list will be empty, else
    /// the arry contains three sub entries
    /// [0] = ArrayList (entries), see below
    /// [1] = int (bitmask of client-edit/dirty entries)
    /// [2] = bool (if the entrie a can be changed at the PBX)
    /// Each at least one feature is contained as defined with the include file
    /// cno.h:
    ///      [0] = " [long] (XP_FEATURE_xxx)
    ///      [1] = " [long]"  (xp_CNO_FEATURE_STATE_xxx)
    ///      [2] = " [int]" (xp_CNO_FORWARD_FLAG_xxx)
    ///      [3] = " [string]" (internal number or address)
    ///      [4] = " [string]"  (override caller number)
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetForwardStatus")]
    ArrayList GetForwardStatus(string a_lineID);
    /// <summary>
    /// Gets a line status information of a given line defined by the
    /// virtual line address. If the passed line address is invalid, a
    /// empty array list is returned; however, there is a status, that
    /// may be queried even if the line address is correct and exists.
    /// In this case the ArrayList contians two sub containers:
    /// The first container contains a list of important messages:
    /// [0] Line-Address the notification belongs to
    /// [1] free text information (not localized)
    /// The second container contains a list of status information about a
    /// line:
    /// [0]       Line-Address
    /// [1]       enumLineStatus.status [int]
    /// [2]       enumLineStatus.features [int]
    /// [3]       enumLineStatus.com_mode [int]
    /// [4]       enumLineStatus.tasks [int]
    /// [5]       free text (not localized)
    /// [6]       Line-Address of called station (if assistedcall)
    /// [7]       Line-Address of second (by assisted call) called station (if assitedcall)
    /// [8]       Locked state of the line (bool);
    ///               available if com_mode (Line.com_mode) ==  xp_LINE_COM_MODE_SRV_ASSIST
    /// For details about exact structure  see the standard implementation file (cs).
    ///
    /// A special interest rules for tasks . Tasks are not "active notification calls" or
    /// "call numbers", but these are to modes of available control features with respect
    /// to an active call:
    /// - xp_LINE_TASK_ASSIST_NEXT_CALLS - indicates that the Assisted dial feature is
    ///   "half-modal", see the feature above.
    /// - xp_LINE_TASK_ASSISTED_CALL - indicates an assited call is in progress but
    ///   not active a fully modal state. The same is true with dedicated client
    ///   servers, see description to SetClientServer above for more information.
    /// The XP_PROPERTY_EXT_CONFERENCE_PARTIES XPhone2.1 feature is fully obsolete and use of
    /// it is strongly not recommended - Take this properties value always as 1, because
    /// there is no way to "add" parties where be can't be in XPhone3 anymore. The free text
    /// may be used in situation in which information about a conference is requested
    /// and this participant is part of such a conference, but there can't be more infos
    /// - if an conference is new to TelephonyServices the free text will be also empty.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetLineStatus")]
    ArrayList GetLineStatus(string a_lineID);
    /// <summary>
    /// This returns an ArrayList with no layout set out here. Clients must rely on the server's
    /// index order, as with GetLineStatus.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetLineInfo")]
    ArrayList GetLineInfo(string a_lineID);
    /// <summary>
    /// Retrieves a number of useful status bits for a given line and
    /// call.. The returned ArrayList has to be interpreted as a structured
    /// array list:
    ///     [0] = Line-Address/Lineid (string)
    ///     [1]  enumCallStatus.status_call [int]
    ///     [2]  enumCallStatus.login_code  [int]
    ///     [3]  enumCallStatus.connection  [int]
    ///     [4]  enumCallStatus.speech_path [int]
    ///     [5]  enumCallStatus.data_path   [int]
    ///     [6]  enumCallStatus.buddy_mode  [int]
    ///     [7]  enumCallStatus.talk_state  [int]
    ///     [8]  enumCallStatus.tone_info   [int]
    ///     [9]  Local remote connection as defined in enum
    ///                 DpDefine.Cnoremote_connection (int)
    ///     [10] OutgoingCallInfoString (string)
    ///     [11] CallInfoString (string)
    ///     [12] For description see CallInfo.GenericInfo1 (string)
    ///     [13] For description see CallInfo.GenericInfo2 (string)
    ///     [14] For description see CallInfo.GenericInfo3 (string)
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetCallStatus")]
    ArrayList GetCallStatus(string a_lineID, string a_callID);
    /// <summary>
    /// Get list of calls for TSV capable line type. Should be only performed for
    /// lines that claims to have access to at least multiple calls because otherwise
    /// the user may not really be able to control (to operate call information, to
    /// release or answer) all calls in the list. Client applications which detect
    /// this situation are encouraged to use GetCallStatus instead.
    /// The method returns the ArrayList with call status infos in each element:
    ///     [0] = CallID [string]
    ///     [1]  enumCallStatus.status_call [int]
    ///     [2]  enumCallStatus.login_code  [int]
    ///     [3]  enumCallStatus.connection  [int]
    ///     [4]  enumCallStatus.speech_path [int]
    ///     [5]  enumCallStatus.data_path   [int]
    ///     [6]  enumCallStatus.buddy_mode  [int]
    ///     [7]  enumCallStatus.talk_state  [int]
    ///     [8]  enumCallStatus.tone_info   [int]
    ///     [9]  Local remote connection as defined in enum
    ///              DpDefine.Cnoremote_connection (int)
    ///     [10] OutgoingCallInfoString (string)
    ///     [11] CallInfoString (string)
    ///     [12] For description see CallInfo.GenericInfo1 (string)
    ///     [13] For description see CallInfo.GenericInfo2 (string)
    ///     [14] For description see CallInfo.GenericInfo3 (string)
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetCallStatusList")]
    ArrayList GetCallStatusList(string a_lineID);
    /// <summary>
    /// Gets the dial parameter of a line.
    /// </summary>
    [OperationContract(Name="ITelephonySimple.GetDialParam")]
    string GetDialParam(string a_lineID);
}

/// <summary>
/// This is a duplex contract for server-wide events. ITelephonyServiceCallback.OnChanged is
/// delivered on this session's callback channel. The operation Names here start with
/// "ITelephonyServices.", and both ends must use that exact string.
/// </summary>
[ServiceContract(SessionMode=SessionMode.Required,
                 CallbackContract=typeof(ITelephonyServiceCallback))]
[ATContract(typeof(ITelephonyService), (string)null, CallbackContract=typeof(ITelephonyServiceCallback))]
[ServiceKnownType(typeof(ATGuid))]
[ServiceKnownType(typeof(ATTCallNumber))]
[ATWcfShieldExceptions(true, true)]
public interface ITelephonyService
{
    /// <summary>
    /// Gets all well known numbers with its internal type, description or
    /// call number should not included by a caller and finally the ATGuid
    /// of the called user entity (user or device).
    /// </summary>
    [OperationContract(Name="ITelephonyServices.GetWellknownNumbers")]
    List<Tuple<ATTCallNumber, ATTInternalNumberType, ATGuid>> GetWellknownNumbers(object a_options);




    /// <summary>
    /// Gets a dial param that belongs to the user GUID with the given parameters.
    /// </summary>
    /// <returns>(dial param string, dial param node type</returns>
    [OperationContract(Name="ITelephonyServices.GetDialParam")]
    Tuple<string, int> GetDialParam(ATGuid a_guid, int a_modifyTime, object a_options);
}

/// <summary>
/// This is one-way, so the server does not wait for the client while handling OnChanged. a_data is
/// typed as object, so any concrete type sent through it must be known to the serializer on both
/// ends.
/// </summary>
[ServiceContract]
[ATContract(typeof(ITelephonyService), (string)null, IsCallback=true)]
[ServiceKnownType(typeof(ATGuid))]
[ATWcfShieldExceptions(true, true)]
public interface ITelephonyServiceCallback
{
    /// <summary>
    /// Triggered when a service event occures.
    /// </summary>
    /// <param name="a_changed">
    ///        1st element:
    /// - int value = mask of changed entries
    /// - devices = Current device state changed , i.e. devices are opened/closed
    /// - lines = Current line state changed , i.e. a new line from or to a link
    ///   was added/dropped/changed, the bitmask of (static_Telephone_Error) or
    ///   MD_XP_MODULE_UPDATE_STATE_PBXLINE change, the bitmask of
    ///   (static_Telephone_Error) or MD_XP_MODULE_UPDATE_STATE_XPHONE_ACTIVIT change.
    /// - calls = Current call state changed , i.e. a call in progress or a line  is used for other things, see above this list.
    ///               calls[In Dial Param] = CallInfo [int] . If not set (i.e. 0) the array contains only on sub element.
    ///               calls[Call Array] = string[8], see xp_CNO_XCH_XXX [for Details see below]
    /// - networkerror = Client has been disconnected from the telephone server (without session loss)
    /// </param>
    /// <param name="a_data">1st sub container contains the id of a device entry [string]</param>
    [OperationContract(IsOneWay=true,
                       Name="ITelephonyServiceCallback.OnChanged")]
    [ATDynamicCallbackInvokerOperationBehavior]
    void OnChanged(ATTServiceEventFlags a_changed, object a_data);
}

/// <summary>
/// The values follow the storage-mode bit layout and groups within it are exclusive. Combine only
/// one member from each group: access, share, create or convert, and transacted. Values have been
/// fixed, so changing any number changes the mode the receiver reads.
/// </summary>
[Flags]
internal enum StgmConstants : int
{
    /// <summary>
    /// STGM_READ, STGM_FAILIFTHERE and STGM_DIRECT are all 0. Testing a mode for any of them with a
    /// mask always gives false, and a value of 0 cannot be told apart by name. Treat 0 as "read,
    /// direct, fail if there" together.
    /// </summary>
    STGM_READ = 0,
    STGM_WRITE = 1,
    /// <summary>
    /// STGM_READWRITE (2) is its own access value, not STGM_READ | STGM_WRITE, which is 1. Access
    /// values are picked one at a time from the low bits, not built up from one another.
    /// </summary>
    STGM_READWRITE = 2,
    /// <summary>
    /// The share modes use their own values: 16, 32, 48 and 64. STGM_SHARE_DENY_READ (48) equals
    /// DENY_WRITE | EXCLUSIVE (32 | 16) in bits, so a HasFlag test for DENY_WRITE is also true for
    /// DENY_READ. Compare the share part as a whole value. A mode is formed by OR-ing one access
    /// value with one share value, for example STGM_READWRITE | STGM_SHARE_EXCLUSIVE = 2 | 16 = 18.
    /// </summary>
    STGM_SHARE_DENY_NONE = 64,
    STGM_SHARE_DENY_READ = 48,
    STGM_SHARE_DENY_WRITE = 32,
    STGM_SHARE_EXCLUSIVE = 16,
    /// <summary>
    /// STGM_PRIORITY is 262144, a single bit well above the access and share ranges. It can be
    /// OR-ed into any mode without changing them.
    /// </summary>
    STGM_PRIORITY = 262144,
    /// <summary>
    /// STGM_CREATE (4096) and STGM_CONVERT (131072) are separate bits. Setting both gives 135168,
    /// and whether that pair means anything is left to the code that reads the mode.
    /// </summary>
    STGM_CREATE = 4096,
    STGM_CONVERT = 131072,
    /// <summary>
    /// <para>
    /// 'STGM_FAILIFTHERE' is defined as '0x00000000' in the Windows SDK and Windows Developer
    /// Center documentation; however, because 'STGM_FAILIFTHERE' is the default value for the
    /// 'dwMode' parameter in 'StgOpenStorage', it is not necessary to specify it.
    /// </para>
    /// </summary>
    STGM_FAILIFTHERE = 0,
    /// <summary>
    /// STGM_DIRECT is the zero default, opposite to STGM_TRANSACTED (65536). Leaving out TRANSACTED
    /// is what selects direct mode.
    /// </summary>
    STGM_DIRECT = 0,
    /// <summary>
    /// STGM_TRANSACTED is bit 16. STGM_READWRITE | STGM_TRANSACTED = 2 | 65536 = 65538.
    /// </summary>
    STGM_TRANSACTED = 65536,
    /// <summary>
    /// STGM_NOSCRATCH (1048576) and STGM_NOSNAPSHOT (2097152) are bits 20 and 21, clear of all the
    /// lower groups.
    /// </summary>
    STGM_NOSCRATCH = 1048576,
    STGM_NOSNAPSHOT = 2097152,
    /// <summary>
    /// STGM_SIMPLE is 134217728, bit 27, the highest bit used in this enum.
    /// </summary>
    STGM_SIMPLE = 134217728,
    /// <summary>
    /// STGM_DIRECT_SWMR is 4194304, bit 22.
    /// </summary>
    STGM_DIRECT_SWMR = 4194304,
    /// <summary>
    /// STGM_DELETEONRELEASE is 67108864, bit 26.
    /// </summary>
    STGM_DELETEONRELEASE = 67108864,
}


/// <summary>
/// Values 0 to 2 are positional codes, not bits. Flags here affects only ToString output.
/// </summary>
[Flags]
internal enum StreamConsts : int
{
    /// <summary>
    /// These are seek origins, and only one of them applies to a seek. Even though the enum is
    /// marked Flags, OR-ing them gives no new meaning: STREAM_SEEK_SET | STREAM_SEEK_CUR = 1, which
    /// is just STREAM_SEEK_CUR.
    /// </summary>
    STREAM_SEEK_SET = 0,
    /// <summary>
    /// Offset is counted from the current position.
    /// </summary>
    STREAM_SEEK_CUR = 1,
    /// <summary>
    /// Offset is counted from the end of the stream.
    /// </summary>
    STREAM_SEEK_END = 2,
}
}


namespace CALBEREL.Atlas.Telephony.Authentication
{
/// <summary>
/// This has no DataContract and its values after Unknown are implicit: Changed = 1, Timeout = 2,
/// Skipped = 3. Putting a new member anywhere but the end shifts these numbers.
/// </summary>
public enum ATTChangeAuthenticationResult
{
    /// <summary>
    /// Unknown (0) is also the default of a freshly created result, so it can mean "not set" as
    /// well as "unknown".
    /// </summary>
    Unknown = 0,
    Changed,
    Timeout,
    Skipped,
}


/// <summary>
/// The values are explicit because this enum travels as a data contract. Keep existing numbers and
/// EnumMember names unchanged, and add new states only with new numbers.
/// </summary>
[DataContract]
public enum ATTAuthenticationStatus
{
    /// <summary>
    /// The account is unused and may or may not be authenticated
    /// </summary>
    [EnumMember]
    Unused = 0,
    /// <summary>
    /// The account has been authenticated
    /// </summary>
    [EnumMember]
    Authenticated = 1,
    /// <summary>
    /// The account has NOT been authenticated and logging in successfully is once more
    /// possible
    /// </summary>
    [EnumMember]
    Unauthenticated = 2,
    /// <summary>
    /// The account cannot login successfully due to too many failed login attempts
    /// </summary>
    [EnumMember]
    Locked = 3,
    /// <summary>
    /// The account has successfully logged in using another account.
    /// </summary>
    [EnumMember]
    Skipped = 4,
}
}


namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// The values are implicit: Unknown = 0, Conference = 1, AnyDevice = 2, VoiceMail = 3,
    /// CallCenter = 4. The data contract serializes by name, but any cast to or from int uses these
    /// positions, so add members only at the end.
    /// </summary>
    [DataContract]
    public enum ATTInternalNumberType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Conference,
        [EnumMember]
        AnyDevice,
        [EnumMember]
        VoiceMail,
        [EnumMember]
        CallCenter,
    }


    /// <summary>
    /// The implicit values do not match the node types in the comments. DialParam = 0 but old node
    /// type 2, Template = 1 but old type 1, Group = 2 but old type 0, and ReplaceTable = 3 but old
    /// type 3. Converting between them needs a mapping, not a cast.
    /// </summary>
    [DataContract]
    public enum ATTDialParamObjectType
    {
        /// <summary>
        /// normal dial param - notify all changes for this type (old node type 2)
        /// </summary>
        [EnumMember]
        DialParam,
        /// <summary>
        /// dial param of type template - don't notify for changes of this type (old node type 1)
        /// </summary>
        [EnumMember]
        Template,
        /// <summary>
        /// dial param of type group - don't notify for changes of this type (old node type 0)
        /// </summary>
        [EnumMember]
        Group,
        /// <summary>
        /// Dial param of type replace table (nond type 3, region prefix transformation
        /// optimization table
        /// </summary>
        [EnumMember]
        ReplaceTable,
    }


    /// <summary>
    /// This is a bit set. A full desktop setup is DesktopOn | DesktopExternal | DesktopInternal = 1
    /// | 2 | 4 = 7. Without DesktopOn (1), the External and Internal bits have no effect, as the
    /// member comments describe. The mobile bits start at 256, clear of the desktop bits 1 to 8.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATTMXPPopupMode
    {
        /// <summary>
        /// mxp popups are turned off (called party popup resolver remains on to save
        /// bandwith, all popups resulted by manual user actions always remain enabled)
        /// </summary>
        [EnumMember]
        Off = 0,
        /// <summary>
        /// General on switch of MXP desktop flavour, if not set no popups are fired at all,
        /// even user actions
        /// </summary>
        [EnumMember]
        DesktopOn = 1,
        /// <summary>
        /// Allow popup for [in-]coming external calls i.e. without internal extension or
        /// internal extension but with access number
        /// </summary>
        [EnumMember]
        DesktopExternal = 2,
        /// <summary>
        /// Allow popup for [in-]coming internal calls i.e. with internal extension but
        /// without access number
        /// </summary>
        [EnumMember]
        DesktopInternal = 4,
        /// <summary>
        /// Show popup only, if the call can be resolved; if not ignore it (if set only
        /// ATTMXPPopupMode_DesktopExternal and ATTMXPPopupMode_DesktopInternal are relevant)
        /// </summary>
        [EnumMember]
        DesktopResolvedOnly = 8,
        /// <summary>
        /// Mobile general popup flag
        /// </summary>
        [EnumMember]
        MobileOn = 256,
        /// <summary>
        /// Show popup only, if the call can't be resolved; if call is resolved, ignore it (if
        /// set only ATTMXPPopupMode_DesktopExternal and ATTMXPPopupMode_DesktopInternal are
        /// relevant)
        /// </summary>
        [EnumMember]
        MobileUnresolvedOnly = 512,
        /// <summary>
        /// Default is an alias for MobileOn (256), not a bit of its own. (mode &amp; Default) != 0
        /// is the same test as for MobileOn, and changing Default alone changes the setting new
        /// users get.
        /// </summary>
        [EnumMember]Default = MobileOn
    }


    /// <summary>
    /// This is a bit set with one bit defined so far. Off (0) means no synchronisation.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATTMXPJournalSync
    {
        /// <summary>
        /// mxp journal synchronisation is turned off
        /// </summary>
        [EnumMember]
        Off = 0,
        /// <summary>
        /// AutoSyncAfterConnect is bit 0 (1).
        /// </summary>
        [EnumMember]
        AutoSyncAfterConnect = 1,
        /// <summary>
        /// Default is an alias for AutoSyncAfterConnect (1), so the default is automatic sync after
        /// connect.
        /// </summary>
        [EnumMember]Default = AutoSyncAfterConnect

    }


    /// <summary>
    /// Run, State and Cancel are exclusive commands, not flags, so exactly one is sent per request.
    /// </summary>
    public enum ATTAdminAction
    {
        /// <summary>
        /// Run (0) is also the default of an uninitialised value.
        /// </summary>
        Run = 0,
        State = 1,
        Cancel = 2,
    }


    /// <summary>
    /// Null (0) is the state before anything has run. FinishedSuccess and FinishedError are the two
    /// end states; Running is the only in-between state.
    /// </summary>
    public enum ATTAdminActionState
    {
        Null = 0,
        Running = 1,
        FinishedSuccess = 2,
        FinishedError = 3,
    }


    /// <summary>
    /// This is a bit set of administrable object kinds. MaskConfig is 240 = 16 | 32 | 64 | 128,
    /// which is PBX, PBXLine, DialParam and VirtualLine. It leaves out ModuleObject (1) and
    /// XccObject (256). MaskAll is 65535, the low sixteen bits, which covers every member and
    /// leaves room up to bit 15.
    /// </summary>
    [Flags]
    public enum ATTAdminObject
    {
        /// <summary>
        /// Null (0) selects nothing.
        /// </summary>
        Null = 0,
        ModuleObject = 1,
        /// <summary>
        /// There is a gap between ModuleObject (1) and PBXObject (16), and bits 2 and 4 have no
        /// member.
        /// </summary>
        PBXObject = 16,
        PBXLineObject = 32,
        DialParamObject = 64,
        VirtualLineObject = 128,
        /// <summary>
        /// XccObject (256) sits above MaskConfig (240), so a MaskConfig request never includes it.
        /// </summary>
        XccObject = 256,
        /// <summary>
        /// MaskAll (65535) also sets the bits that have no member, so code that lists set bits must
        /// skip the ones it does not know.
        /// </summary>
        MaskAll = 65535,
        /// <summary>
        /// 240 is 0xF0: bits 4 to 7.
        /// </summary>
        MaskConfig = 240,
    }


    /// <summary>
    /// This is a bit set of what to watch on an admin object. MaskState is 6 = State | StateDetails
    /// (2 | 4). MaskTrace is 48 = PBXLineStateTrace | PBXLineDebugTrace (16 | 32). MaskAll is 255,
    /// bits 0 to 7.
    /// </summary>
    [Flags]
    public enum ATTAdminObjectWatch
    {
        /// <summary>
        /// Null (0) watches nothing.
        /// </summary>
        Null = 0,
        Config = 1,
        State = 2,
        StateDetails = 4,
        /// <summary>
        /// PBXLineUsage (8) sits between the state and trace groups and belongs to neither mask.
        /// </summary>
        PBXLineUsage = 8,
        PBXLineStateTrace = 16,
        PBXLineDebugTrace = 32,
        /// <summary>
        /// 48 = 16 + 32.
        /// </summary>
        MaskTrace = 48,
        /// <summary>
        /// 6 = 2 + 4.
        /// </summary>
        MaskState = 6,
        /// <summary>
        /// 255 covers all six defined bits (1 to 32) and bits 64 and 128, which have no member.
        /// </summary>
        MaskAll = 255,
    }


    /// <summary>
    /// These values are sequential codes from 0 to 6, not bits, so only one object kind is named at
    /// a time. The numbers are explicit, so inserting a member does not shift the existing ones.
    /// </summary>
    public enum ATTConfigObject
    {
        /// <summary>
        /// general pbx structure
        /// </summary>
        PBXObject = 0,
        /// <summary>
        /// logical pbx line / slot (artificial)
        /// </summary>
        PBXLineObject = 1,
        /// <summary>
        /// logical dial parameter (artificial)
        /// </summary>
        DialParamObject = 2,
        /// <summary>
        /// general virtual line structure
        /// </summary>
        VirtualLineObject = 3,
        /// <summary>
        /// general global settings
        /// </summary>
        GeneralSettingsObject = 4,
        /// <summary>
        /// per user variable config
        /// </summary>
        VarConfigObject = 5,
        /// <summary>
        /// general xcc sub object (provisioned externally)
        /// </summary>
        UserDataObject = 6,
    }

    /// <summary>
    /// This is a bit set. A single change event can carry several of these, for example
    /// UserDataMainLine | UserDataMXP = 1 | 16 = 17. Unknown (0) means no specific change bit is
    /// set.
    /// </summary>
    [Flags]
    public enum ATTConfigObjectChange
    {
        /// <summary>
        /// Unknown (0) is the empty set.
        /// </summary>
        Unknown = 0,
        UserDataMainLine = 1,
        UserDataActiveFmcDevice = 2,
        UserDataFmcDeviceList = 4,
        UserDataFollowMe = 8,
        UserDataMXP = 16,
        UserDataFmcForwarding = 32,
        UserDataFmcSipSoftphoneData = 64,
        /// <summary>
        /// UserDataAuthentications (128) is the highest user-data bit.
        /// </summary>
        UserDataAuthentications = 128,
        /// <summary>
        /// This object only used by ATTXCObjectTraceUpdate
        /// </summary>
        DialParamAddressTrk = 256,
    }


    /// <summary>
    /// These are exclusive choices for a line that is already in use, not flags, so exactly one
    /// policy applies.
    /// </summary>
    public enum ATTConflictUsedLines
    {
        /// <summary>
        /// Leave (0) is also the default when nothing is set.
        /// </summary>
        Leave = 0,
        Steal_Always = 1,
        Steal_Unused = 2,
        Share = 3,
    }

    /// <summary>
    /// This is a bit set, so answers may be combined. For example, Use | Ask = 1 | 16 = 17. Leave
    /// (0) is the empty set.
    /// </summary>
    [Flags]
    public enum ATTConflictVirtualLineOpen
    {
        Leave = 0,
        Use = 1,
        Change = 2,
        Add = 4,
        AddPrimary = 8,
        Ask = 16,
    }

    /// <summary>
    /// This is a bit set with three fields. Bits 0 to 11 hold validity, bits 12 to 15 hold the user
    /// type, and bits 20 to 30 hold errors. Unknown (0) means nothing has been set yet.
    /// </summary>
    [Flags]
    public enum ATTFMCUserState
    {
        /// <summary>
        /// Result not determined yet
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// FMC user is valid in general
        /// </summary>
        Valid = 1,
        /// <summary>
        /// Additionally it's Ok to activate
        /// </summary>
        ValidForActivate = 2,
        /// <summary>
        /// Bitmask for all valid results
        /// </summary>
        MaskValid = 4095,
        /// <summary>
        /// Found FMC user is of type any device
        /// </summary>
        TypeAnyDevice = 4096,
        /// <summary>
        /// Any device user is of type standalone
        /// </summary>
        TypeAnyDeviceStandalone = 8192,
        /// <summary>
        /// Found FMC user is of type SIP softphone
        /// </summary>
        TypeSipSoftphone = 12288,
        /// <summary>
        /// Bitmask for all valid result types
        /// </summary>
        MaskType = 61440,
        /// <summary>
        /// Any unknown other error result
        /// </summary>
        UnknownError = 268435456,
        /// <summary>
        /// The given FMC user could not be found at all
        /// </summary>
        UnknownUser = 536870912,
        /// <summary>
        /// Bitmask for all error results
        /// </summary>
        MaskError = 2146435072,
    }


    /// <summary>
    /// These are sequential states, not bits. The numbers are explicit, so keep them fixed.
    /// </summary>
    public enum ATTMXPCertState
    {
        /// <summary>
        /// certificate state not detected yet
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// certificate was requested, no response yet
        /// </summary>
        Requested = 1,
        /// <summary>
        /// new certificate is available for downloading and installation
        /// </summary>
        Available = 2,
        /// <summary>
        /// Certificate valid, installed and already activated
        /// </summary>
        Installed = 3,
        /// <summary>
        /// certificate expired, no functional change to installed
        /// </summary>
        Expired = 4,
        /// <summary>
        /// certificate invalid (sitting specific error)
        /// </summary>
        Invalid = 5,
    }


    /// <summary>
    /// This Enum is scheduled to be obsolete - please use MXPUserState as replacement
    /// </summary>
    [Flags]
    public enum ATTMXPUserState
    {
        /// <summary>
        /// Result not determined yet
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// MXP user is valid in general
        /// </summary>
        Valid = 1,
        /// <summary>
        /// Additionaly it's Ok to activate
        /// </summary>
        ValidForActivate = 2,
        /// <summary>
        /// The main line according set in the user data is found and valid
        /// </summary>
        ValidLine = 4,
        /// <summary>
        /// A certificate without errors retrieved
        /// </summary>
        ValidCert = 8,
        /// <summary>
        /// ValidLineUsage is bit 4 (16) and lies inside MaskValid (4095). A value such as Valid |
        /// ValidLine | ValidCert | ValidLineUsage = 1 + 4 + 8 + 16 = 29 still passes a MaskValid
        /// test.
        /// </summary>
        ValidLineUsage = 16,
        /// <summary>
        /// Bitmask for all valid results
        /// </summary>
        MaskValid = 4095,
        /// <summary>
        /// The found mxp user is assigned at another atlas PBX - should only happen in
        /// multi-sites, on atlas level user data is unique for all PBXes
        /// </summary>
        WrnLineOtherPBX = 4096,
        /// <summary>
        /// The main line has more than one (mxp) user assigned, causes trouble in presence
        /// update
        /// </summary>
        WrnMultiUse = 8192,
        /// <summary>
        /// The main line has more than one (mxp) user assigned, not referenced usage
        /// </summary>
        WrnMultiline = 16384,
        /// <summary>
        /// Bitmask for all warning results
        /// </summary>
        MaskWrn = 1044480,
        /// <summary>
        /// Create and check functions only - The number given doesn't match common rule to
        /// detect a mobile phone number for PBX
        /// </summary>
        MobileNumberInvalid = 1048576,
        /// <summary>
        /// Create and check functions only - The number given is already used for another
        /// mxp user entry in this PBX
        /// </summary>
        MobileNumberUsed = 2097152,
        /// <summary>
        /// Create and check functions only - The number difference between internal and
        /// mobile number (japanese PBX only) is too high (see xp_MAX_NUMBER_DIFF)
        /// </summary>
        MobileNumberDifferent = 4194304,
        /// <summary>
        /// No mxp license available (additionally WrnWarning is set in this case)
        /// </summary>
        NoLicense = 16777216,
        /// <summary>
        /// Module doesn't know if user exists or login allowed, can be at AD or native Atlas
        /// config
        /// </summary>
        NoAtlasLogin = 33554432,
        /// <summary>
        /// User found but has no email address assigned
        /// </summary>
        NoEMail = 67108864,
        /// <summary>
        /// Any unknown other error result
        /// </summary>
        UnknownError = 268435456,
        /// <summary>
        /// The given MXP user couldn't be found at all
        /// </summary>
        UnknownUser = 536870912,
        /// <summary>
        /// Bitmask for all error results
        /// </summary>
        MaskError = 2146435072,
    }
}

namespace CALBEREL.Atlas.Telephony.Conference
{
    /// <summary>
    /// This is a bit set. A recurring ad-hoc conference is Recurring | AdHoc = 1 | 2 = 3, and Empty
    /// (0) is no flags.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATTSetupConferenceFlags
    {
        /// <summary>
        /// Empty (0) is the default.
        /// </summary>
        [EnumMember]Empty = 0,
        [EnumMember]Recurring = 1,
        [EnumMember]AdHoc = 2,
        /// <summary>
        /// Deleted (4) and PreDeleted (16) are separate bits, so a value can carry either one or
        /// both.
        /// </summary>
        [EnumMember]Deleted = 4,
        /// <summary>
        /// Hidden (8) is independent of the deletion bits.
        /// </summary>
        [EnumMember]Hidden = 8,
        /// <summary>
        /// PreDeleted (16) is the highest of the bits above; the flags below are the ones that
        /// other client versions set, in the next free bits.
        /// </summary>
        [EnumMember]PreDeleted = 16,
        /// <summary>
        /// Set up from a plain meeting appointment.
        /// </summary>
        [EnumMember]ConfInitiated_1 = 32,
        /// <summary>
        /// Set up from a webinar appointment.
        /// </summary>
        [EnumMember]Webinar_2 = 64,
        /// <summary>
        /// Updates an existing conference without setting it up again.
        /// </summary>
        [EnumMember]DontSetup = 128,
        /// <summary>
        /// The conference template is in service.
        /// </summary>
        [EnumMember]InService = 256,
        /// <summary>
        /// The setup comes from the creator of the conference.
        /// </summary>
        [EnumMember]Creator = 512,
        /// <summary>
        /// The conference is set up without its audio part, for a chat or screen-sharing meeting
        /// (named by other client versions; the next free bit).
        /// </summary>
        [EnumMember]HideAudio = 1024,
        /// <summary>
        /// The meeting is stored in the server's database, so it is not a scheduled one still to
        /// be observed (named by other client versions; the next free bit).
        /// </summary>
        [EnumMember]Meeting_Flag_ExistsInDB = 2048
    }


    /// <summary>
    /// This is a bit set of mail recipients. All (15) = Intern | InternOptimized | Extern | Owner
    /// (1 | 2 | 4 | 8). Any new recipient bit must also be added to All, or All stops covering
    /// every recipient.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATTSetupConferenceSendMail
    {
        /// <summary>
        /// Neither (0) sends no mail. ATTSetupConferenceSendMailResult.NothingToDo is the result
        /// for this case.
        /// </summary>
        [EnumMember]
        Neither = 0,
        /// <summary>
        /// Intern (1) and InternOptimized (2) are separate bits, and All sets both.
        /// </summary>
        [EnumMember]
        Intern = 1,
        [EnumMember]
        InternOptimized = 2,
        /// <summary>
        /// Extern is bit 2 (4).
        /// </summary>
        [EnumMember]
        Extern = 4,
        /// <summary>
        /// Owner is bit 3 (8).
        /// </summary>
        [EnumMember]
        Owner = 8,
        /// <summary>
        /// 15 = 1 + 2 + 4 + 8.
        /// </summary>
        [EnumMember]
        All = 15,
        /// <summary>
        /// No delayed email to the members who have not noticed the conference (named by other
        /// client versions; the bit after All).
        /// </summary>
        [EnumMember]
        NoSendEmail = 16,
    }


    /// <summary>
    /// These are exclusive results, not flags. NotSend covers several causes together, so the
    /// result cannot tell them apart.
    /// </summary>
    [DataContract]
    public enum ATTSetupConferenceSendMailResult
    {
        /// <summary>
        /// Send conference mail flag Neither was set
        /// </summary>
        [EnumMember]
        NothingToDo = 0,
        /// <summary>
        /// Mails sent (or at least given to mail agent and afaik there's no error possible from
        /// that on)
        /// </summary>
        [EnumMember]
        Success = 1,
        /// <summary>
        /// Mail action canceled due to non-existent setup package, at least one recipient or
        /// not set from e-mail, or empty mail message passed
        /// </summary>
        [EnumMember]
        NotSend = 2,
    }


    /// <summary>
    /// The values are implicit: Other = 0, XPhoneClient = 1, XPhoneServer = 2, EmailClient = 3. Add
    /// members only at the end so that int casts keep their meaning.
    /// </summary>
    [DataContract]
    public enum ATTSetupConferenceSender
    {
        /// <summary>
        /// Generic value for unsupported senders
        /// </summary>
        [EnumMember]
        Other = 0,
        /// <summary>
        /// The XPhone client front end (CTI runtime or ACD client)
        /// </summary>
        [EnumMember]
        XPhoneClient,
        /// <summary>
        /// The PBX server itself (xpSrv)
        /// </summary>
        [EnumMember]
        XPhoneServer,
        /// <summary>
        /// Any other software which can setup a modify conference via e-mail invitation
        /// </summary>
        [EnumMember]
        EmailClient,
    }


    /// <summary>
    /// This is a bit set. One server message may hold several actions, for example AddMember |
    /// UpdateRoom = 1 | 8 = 9. Unknown (0) means no action was found.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATTSetupConferenceServerMsg
    {
        /// <summary>
        /// Server command not identified
        /// </summary>
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// Server: Member to add
        /// </summary>
        [EnumMember]
        AddMember = 1,
        /// <summary>
        /// Server: Member to update
        /// </summary>
        [EnumMember]
        UpdateMember = 2,
        /// <summary>
        /// Server: Member to remove
        /// </summary>
        [EnumMember]
        DeleteMember = 4,
        /// <summary>
        /// Server: Room data to update
        /// </summary>
        [EnumMember]
        UpdateRoom = 8,
        /// <summary>
        /// Server: Conference to set up as a whole (named by other client versions; the next bit)
        /// </summary>
        [EnumMember]
        Setup = 16,
        /// <summary>
        /// Server: The message reports a fault (named by other client versions; the next bit)
        /// </summary>
        [EnumMember]
        Fault = 32,
    }


    /// <summary>
    /// The values are implicit: External = 0, XPhoneOwner = 1, XPhone = 2, XPhoneModerator = 3,
    /// Secretary = 4.
    /// These are exclusive roles, not flags. Inserting a member shifts every int value after it.
    /// </summary>
    [DataContract]
    public enum ATTSetupConferenceUser
    {
        /// <summary>
        /// Conference member, can only be called by externals (can't be in a setup package)
        /// </summary>
        [EnumMember]
        External,
        /// <summary>
        /// XPhoneOwner (1) comes between External and the regular member, so the int order does not
        /// follow privilege rank.
        /// </summary>
        [EnumMember]
        XPhoneOwner,
        /// <summary>
        /// Regular XPhone member, can be called by externals
        /// </summary>
        [EnumMember]
        XPhone,
        /// <summary>
        /// Like regular member, but with moderator privileges
        /// </summary>
        [EnumMember]
        XPhoneModerator,
        /// <summary>
        /// XPhone member who manages the conference for others (named by other client versions;
        /// added at the end).
        /// </summary>
        [EnumMember]
        Secretary,
    }


    /// <summary>
    /// Only Extension is explicit (0). The rest follow as Local = 1, National = 2 and International
    /// = 3. These are exclusive access scopes, not a bit set.
    /// </summary>
    [DataContract]
    public enum ATTSetupConferenceDialInType
    {
        /// <summary>
        /// Room shall be reachable internally
        /// </summary>
        [EnumMember]
        Extension = 0,
        /// <summary>
        /// Local access to the room's number shall be supported
        /// </summary>
        [EnumMember]
        Local,
        /// <summary>
        /// National access
        /// </summary>
        [EnumMember]
        National,
        /// <summary>
        /// International access
        /// </summary>
        [EnumMember]
        International
    }
}
