using System;
using System.Collections.Generic;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config.MXP;

//----------------------------------------------------------------------------
// IATTMXPSettingsManager
//
// MXP client settings manager interface
//----------------------------------------------------------------------------
public interface IATTMXPSettingsManager
{
	//----------------------------------------------------------------------
	// log data management
	//----------------------------------------------------------------------
	// query MXP log data
	List<TMXPLogItem> QueryLogDataByOwner(ATGuid? a_user, ATGuid? a_pbxLine, TimeSpan? a_history);
	/// <summary>
	/// This is the per-certificate counterpart of QueryLogDataByOwner. The certificate guid is
	/// required (not nullable), unlike the optional owner filters. a_history stays optional, as in
	/// the owner query.
	/// </summary>
	List<TMXPLogItem> QueryLogDataByCert(ATGuid a_cert, TimeSpan? a_history);

	// get the last starte log item
	TMXPLogItem GetLogDataLastStarted(ATGuid a_pbxLine);

	// get the last finsihed log item
	TMXPLogItem GetLogDataLastFinished(ATGuid a_pbxLine);

	// clear MXP log data, either for a certain user or for all users
	void ClearLogData(ATGuid? a_user, ATGuid? a_pbxLine);

	//----------------------------------------------------------------------
	// certitifcate management
	//----------------------------------------------------------------------
	// query certificate data based on the owner of the certificate
	List<TMXPCertItem> QueryCertInfoByOwner(ATGuid? a_user, ATGuid? a_pbx, ATTMXPCertState? a_stateMask);

	// query certificate data based on the possession by the MXP client (pbxline)
	// This call is similar to QueryCertInfoByOwner(), but works for all ownership states
	// (inlcuding Unknown). Use this call, if you want to get a consistent info about
	// all certificates of a pbxline / MXP client, regardles whether the cert has been
	// claimed by the user yet.
	List<TMXPCertItem> QueryCertInfoByUsage(ATGuid? a_user, ATGuid? a_pbxLine);

	// retrieve certificate or tan info from the MXP server. This may take quite some time
	// as this function does a ATTelephonyFireAndForgetTasks.ImpersonateInfo internally (which may take a while).
	void UpdateCertStatus(ATGuid? a_user, ATGuid? a_pbx);

	// update the status supplied certificates
	// This call can be used to bulk update a larger set of user certificates. It will update all certificate
	// items passed as parameter taking into account update interval and avoiding updates for certificates
	// that may not exist anymore (but keeping the database synchronous)
	// This call has the the same side-effect as UpdateCertStatus() (i.e. this call may acquire impersonation
	// in the server context)
	void UpdateCertStatus(List<TMXPCertItem> a_certItems);

	// get the certificate info based on cert-guid
	TMXPCertItem GetCertInfo(ATGuid a_cert);

	// Vefrify that a specific certificate is deleted in the MXPClient -> MXP server
	// Returns false, if a certificate is still lock (in-use). In this case no action
	//		was taken at all.
	// 
	// WARNING:  Running this in cluster-setup is NOT safe, as the check might
	//		be fired on the wrong server, thus getting wrong information (see
	//		internal implementation for details).
	// 
	// This call may acquire impersonation in the server context.
	//
	bool ClearCert(ATGuid a_cert);

	// Force deletion of a certiificate in MXPClient -> MXP server, even if it
	// is still locked. This function should only be used if this fact is made explicit
	// to the user. The return value indicates a restart is required (same as non-forced version).
	//
	// WARNING:  Running this in cluster-setup is NOT safe, as the check might
	//		be fired on the wrong server, thus getting wrong information (see
	//		internal implementation for details).
	// 
	// This call may acquire impersonation in the server context.
	bool ClearCert(ATGuid a_cert, bool a_force);

	// Multi-certificate version of ClearCert()
	// Returns true of any of the certificates is in locked state. Non-locked certificates are being deleted as regular
	//
	// WARNING:  Running this in cluster-setup is NOT safe, as the check might
	//		be fired on the wrong server, thus getting wrong information (see
	//		internal implementation for details).
	// 
	// This call may acquire impersonation in the server context.
	bool ClearCert(ATGuidCollection a_cert);

	// Force deletion version of ClearCert(certguidlist), even if certificate is still locked.
	// 
	// WARNING:  Running this in cluster-setup is NOT safe, as the check might
	//		be fired on the wrong server, thus getting wrong information (see
	//		internal implementation for details).
	// 
	// This call may acquire impersonation in the server context.
	bool ClearCert(ATGuidCollection a_cert, bool a_force);

	// Marks a certificate as locked or unlocked. Locked indicates that the certificate
	// is in use (and may not easily be deleted without e.g. restarting the MXP client)
	// If you unlock a cert, it will also remove any pending certificates that may still be
	// referenced in the MXP status.
	// return true (if state has been changed - MXP Client must be restarted), false otherwise
	bool SetCertLock(ATGuid a_cert, bool a_locked);

	// This call lock/unlocks all assocated certificates as per certguid list
	// return true (if state has been changed - MXP Client must be restarted), false otherwise
	bool SetCertLock(ATGuidCollection a_cert, bool a_locked);

	// Various flags that should be applied when queried about certificates in general
	// This member indicates that user certificates are not show in MXPSettings (as with UpdateOnly)
	// This property affects all QueryCert* functions, as well as GetCertServerVersion()
	MXPCertData.MXPCertFilterFlags FilterFlags { get; set; }

	// retrieve cert properties on the certificate server, with version
	// a_throw: if set to true, method throws if version could not be detected
	//			Function never throws if a_throw is false and returns -1 on error
	// Function may throw also with a_throw == false, if authentication failed
	// Returns -1 if version could not be detected and a_throw is false
	int GetCertServerVersion(bool a_throw);

	// retrieve cert properties on the certificate server, with version using given proxy settings
	// a_throw: if set to true, method throws if version could not be detected
	//			Function never throws if a_throw is false and returns -1 on error
	// Function may throw also with a_throw == false, if authentication failed
	// Returns -1 if version could not be detected and a_throw is false
	int GetCertServerVersion(bool a_throw, string a_host, int a_port, bool a_authenticationEnabled, ATCltDefines.ProxyAuthenticationModes a_authenticationMode, string a_authenticationUsername, string a_authenticationPassword);

	//----------------------------------------------------------------------
	// user management
	//----------------------------------------------------------------------
	
	// get the user state for a user and corresponding pbx
	ATTMXPUserState GetUserState(ATUserSerial a_user, ATGuid? a_pbx);

	/// <summary>
	/// This overload takes the user's guid instead of an ATUserSerial, for callers that only hold
	/// the guid. a_pbx stays optional, as in the overload above.
	/// </summary>
	ATTMXPUserState GetUserState(ATGuid a_user, ATGuid? a_pbx);

	// Activate MXP user for client if not already activated
	// a_adminPassword       : MXP admin password if renewal of MXP TAN/certificate is required by MXP server
	// a_adminEMail          : E-Mail of MXP admin to which the MXP server sends a notification if the MXP user certificate/TAN is renewed
	// forceRenewTAN         : if true, a new TAN will be generated on the MXP server in any case, otherwise only if not already created or date has expired
	// a_expirationDaysTAN   : number of days until next regeneration of a new TAN on the MXP server
	// a_sendSoftwareLinkSMS : true if a SMS with a software download link should be sent
	// out TMXPCertItem      : Cert item (updated). May be null (if no cert/TAN was generated).
	// Function will throw to indicate a problem, returns the resulting MXP state otherwise
	// WARNING: May always set or modify the user state of the underlying PBX line
	//
	//
	// This function is part of the MXP client provisioning. As such it changes the state of the
	// underlying PBX line which may lead to state changes in the telephonie client causing temorary
	// registration or state change events in CSTA.
	ATTMXPUserState ActivateUser(ATUserSerial a_user, ATGuid? a_pbx, string a_adminPwd, string a_adminEMail, bool a_forceRenewTAN, int a_expirationDaysTAN, bool a_sendSoftwareLinkSMS, out TMXPCertItem a_cert);

	/// <summary>
	/// This overload takes the user's guid instead of an ATUserSerial. Its parameters, the
	/// throw-on-problem behavior and the PBX line state changes are the same as in the overload
	/// above. a_cert may come back null when no certificate or TAN was generated, so it must be
	/// checked before use. Unlike ActivateUserV2, which takes a nullable a_renewTAN, this overload
	/// only accepts a plain force flag.
	/// </summary>
	ATTMXPUserState ActivateUser(ATGuid a_user, ATGuid? a_pbx, string a_adminPwd, string a_adminEMail, bool a_forceRenewTAN, int a_expirationDaysTAN, bool a_sendSoftwareLinkSMS, out TMXPCertItem a_cert);

	// A newer version (V2) of the MXP activation function. This call is used when the
	// MXP client is configured using the new Redcortex settings. This is mainly a wrapper
	// to the MXP server call createUser/3 which works slightly different as compared to the
	// previously used createUser/4 (2021-11-02)
	// a_adminPwd            : MXP admin password if renewal of MXP TAN/certificate is required by MXP server
	// a_adminEMail          : E-Mail of MXP admin to which the MXP server sends a notification if the MXP user certificate/TAN is renewed
	// forceRenewTAN         : if true, a new TAN will be generated on the MXP server in any case, otherwise only if not already created or date has expired
	// a_expirationDaysTAN   : number of days until next regeneration of a new TAN on the MXP server
	// a_sendSoftwareLinkSMS : true if a SMS with a software download link should be sent
	// out TMXPCertItem      : Cert item (updated). May be null (if no cert/TAN was generated).
	// Function will throw to indicate a problem, returns the resulting MXP state otherwise
	// WARNING: May always set or modify the user state of the underlying PBX line
	//
	// This function is part of the MXP client provisioning. As such it changes the state of the
	// underlying PBX line which may lead to state changes in the telephonie client causing temorary
	// registration or state change events in CSTA.
	ATTMXPUserState ActivateUserV2(
		ATUserSerial a_user,
		ATGuid? a_pbx,
		string a_adminPwd,
		string a_adminEMail,
		bool? a_renewTAN,
		int a_expirationDaysTAN,
		bool a_sendSoftwareLinkSMS,
		out TMXPCertItem a_cert);

	// clear MXP client data for a user, will log out the client if logged in
	// think twice before using this function, potentialy destroying important (perhaps even server-side) information
	void ClearUser(ATGuid a_user);

	// Allows to reset MXP client to rebuild JAR file (e.g. if user has been move around on software-pool)
	// pass null as user for resetting across whole client
	void ResetMXPClient(ATGuid? a_user, ATGuid? a_pbxLine);
};
