/*
 * Exposes the resource table named "UserPresence" as typed members, one pair per key. In each
 * pair, the first member resolves text at once through ATResourceServices, and the second, with
 * the suffix Obj, builds an ATResourceString from the same table, key and arguments. Keys without
 * placeholders become properties calling GetString, while keys with placeholders become methods
 * calling Format with arg0, arg1 and so on, passed in that order. No value is kept between reads:
 * each property read or method call does a fresh lookup or constructs a fresh ATResourceString.
 * The key literal is written in the summary and in both members of a pair, so renaming a key means
 * editing all three together.
 */
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence
{
	/// <summary>
	/// All members are static, so callers write ResX.Name without an instance. Being internal, the
	/// class is reachable only inside its own assembly, and being sealed, it cannot be extended.
	/// New entries follow the pattern below: the member name mirrors the key with the leading ids
	/// and the next word capitalized, and the Obj twin adds the suffix Obj.
	/// </summary>
	internal sealed class ResX
	{
/// <summary>ID: <c>ids_rightAppointmentStatusCreate</c></summary>
    public static string Ids_RightAppointmentStatusCreate => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusCreate");

    /// <summary>
    /// Returns an ATResourceString carrying the table and key of Ids_RightAppointmentStatusCreate
    /// rather than resolved text. Because the body uses new, every read constructs a separate
    /// instance. The key literal must stay identical to the one in the string property above, or
    /// the pair would point at different entries.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusCreateObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusCreate");
	
/// <summary>ID: <c>ids_rightAppointmentStatusCreateDesc</c></summary>
    public static string Ids_RightAppointmentStatusCreateDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusCreateDesc");

    /// <summary>
    /// Pairs with Ids_RightAppointmentStatusCreateDesc and repeats its key. The Desc key is a
    /// separate resource entry from the name key two members up, so each key has its own pair.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusCreateDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusCreateDesc");
	
/// <summary>ID: <c>ids_rightAppointmentStatusModify</c></summary>
    public static string Ids_RightAppointmentStatusModify => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusModify");

    /// <summary>
    /// Mirrors Ids_RightAppointmentStatusModify. It takes no arguments because its string twin uses
    /// GetString rather than Format.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusModifyObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusModify");
	
/// <summary>ID: <c>ids_rightAppointmentStatusModifyDesc</c></summary>
    public static string Ids_RightAppointmentStatusModifyDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusModifyDesc");

    /// <summary>
    /// Builds a new ATResourceString for the Modify description key on each access. Nothing is
    /// stored in a field, so callers who need the same object twice should keep the reference
    /// themselves.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusModifyDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusModifyDesc");
	
/// <summary>ID: <c>ids_rightAppointmentStatusDelete</c></summary>
    public static string Ids_RightAppointmentStatusDelete => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusDelete");

    /// <summary>
    /// Mirrors Ids_RightAppointmentStatusDelete with the same table name and key. If the table name
    /// "UserPresence" ever changes, it must change here as well as in the string twin and in every
    /// other member.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusDeleteObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusDelete");
	
/// <summary>ID: <c>ids_rightAppointmentStatusDeleteDesc</c></summary>
    public static string Ids_RightAppointmentStatusDeleteDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusDeleteDesc");

    /// <summary>
    /// Holds the Delete description key as an object rather than as resolved text. The matching
    /// string property performs the lookup immediately when it is read.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusDeleteDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusDeleteDesc");
	
/// <summary>ID: <c>ids_rightAppointmentStatusRead</c></summary>
    public static string Ids_RightAppointmentStatusRead => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusRead");

    /// <summary>
    /// Mirrors Ids_RightAppointmentStatusRead. It completes the Create, Modify, Delete and Read set
    /// for the status keys, each with a name and a Desc pair.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusReadObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusRead");
	
/// <summary>ID: <c>ids_rightAppointmentStatusReadDesc</c></summary>
    public static string Ids_RightAppointmentStatusReadDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentStatusReadDesc");

    /// <summary>
    /// Object twin of the Read description key. Like the others in this group, it passes only table
    /// and key because the text has no placeholders.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentStatusReadDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentStatusReadDesc");
	
/// <summary>ID: <c>ids_rightAppointmentCreate</c></summary>
    public static string Ids_RightAppointmentCreate => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentCreate");

    /// <summary>
    /// The Appointment group repeats the Create, Modify, Delete and Read layout of the status group
    /// above. This member is the object form of the Create key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentCreateObj => new ATResourceString("UserPresence", "ids_rightAppointmentCreate");
	
/// <summary>ID: <c>ids_rightAppointmentCreateDesc</c></summary>
    public static string Ids_RightAppointmentCreateDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentCreateDesc");

    /// <summary>
    /// Object form of ids_rightAppointmentCreateDesc. Keep this key in step with the property on
    /// the line before it when renaming.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentCreateDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentCreateDesc");
	
/// <summary>ID: <c>ids_rightAppointmentModify</c></summary>
    public static string Ids_RightAppointmentModify => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentModify");

    /// <summary>
    /// Object form of ids_rightAppointmentModify, constructed fresh on every read.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentModifyObj => new ATResourceString("UserPresence", "ids_rightAppointmentModify");
	
/// <summary>ID: <c>ids_rightAppointmentModifyDesc</c></summary>
    public static string Ids_RightAppointmentModifyDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentModifyDesc");

    /// <summary>
    /// Object form of the Modify description key. It takes no arguments, matching the GetString
    /// call of its twin.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentModifyDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentModifyDesc");
	
/// <summary>ID: <c>ids_rightAppointmentDelete</c></summary>
    public static string Ids_RightAppointmentDelete => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentDelete");

    /// <summary>
    /// Object form of ids_rightAppointmentDelete. It uses the same two string literals as the
    /// property above.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentDeleteObj => new ATResourceString("UserPresence", "ids_rightAppointmentDelete");
	
/// <summary>ID: <c>ids_rightAppointmentDeleteDesc</c></summary>
    public static string Ids_RightAppointmentDeleteDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentDeleteDesc");

    /// <summary>
    /// Object form of the Delete description key for appointments.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentDeleteDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentDeleteDesc");
	
/// <summary>ID: <c>ids_rightAppointmentRead</c></summary>
    public static string Ids_RightAppointmentRead => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentRead");

    /// <summary>
    /// Object form of ids_rightAppointmentRead.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentReadObj => new ATResourceString("UserPresence", "ids_rightAppointmentRead");
	
/// <summary>ID: <c>ids_rightAppointmentReadDesc</c></summary>
    public static string Ids_RightAppointmentReadDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentReadDesc");

    /// <summary>
    /// Object form of the Read description key. It closes the appointment group before the pattern
    /// keys start.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentReadDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentReadDesc");
	
/// <summary>ID: <c>ids_rightAppointmentPatternCreate</c></summary>
    public static string Ids_RightAppointmentPatternCreate => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternCreate");

    /// <summary>
    /// The pattern group adds an Enumerate key on top of Create, Modify, Delete and Read, giving
    /// five name and Desc pairs. This member is the object form of the Create key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternCreateObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternCreate");
	
/// <summary>ID: <c>ids_rightAppointmentPatternCreateDesc</c></summary>
    public static string Ids_RightAppointmentPatternCreateDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternCreateDesc");

    /// <summary>
    /// Object form of ids_rightAppointmentPatternCreateDesc.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternCreateDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternCreateDesc");
	
/// <summary>ID: <c>ids_rightAppointmentPatternModify</c></summary>
    public static string Ids_RightAppointmentPatternModify => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternModify");

    /// <summary>
    /// Object form of ids_rightAppointmentPatternModify. It is rebuilt on every access.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternModifyObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternModify");
	
/// <summary>ID: <c>ids_rightAppointmentPatternModifyDesc</c></summary>
    public static string Ids_RightAppointmentPatternModifyDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternModifyDesc");

    /// <summary>
    /// Object form of the pattern Modify description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternModifyDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternModifyDesc");
	
/// <summary>ID: <c>ids_rightAppointmentPatternDelete</c></summary>
    public static string Ids_RightAppointmentPatternDelete => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternDelete");

    /// <summary>
    /// Object form of ids_rightAppointmentPatternDelete.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternDeleteObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternDelete");
	
/// <summary>ID: <c>ids_rightAppointmentPatternDeleteDesc</c></summary>
    public static string Ids_RightAppointmentPatternDeleteDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternDeleteDesc");

    /// <summary>
    /// Object form of the pattern Delete description key. Table and key match its string twin
    /// exactly.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternDeleteDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternDeleteDesc");
	
/// <summary>ID: <c>ids_rightAppointmentPatternRead</c></summary>
    public static string Ids_RightAppointmentPatternRead => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternRead");

    /// <summary>
    /// Object form of ids_rightAppointmentPatternRead.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternReadObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternRead");
	
/// <summary>ID: <c>ids_rightAppointmentPatternReadDesc</c></summary>
    public static string Ids_RightAppointmentPatternReadDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternReadDesc");

    /// <summary>
    /// Object form of the pattern Read description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternReadDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternReadDesc");
	
/// <summary>ID: <c>ids_rightAppointmentPatternEnumerate</c></summary>
    public static string Ids_RightAppointmentPatternEnumerate => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternEnumerate");

    /// <summary>
    /// Object form of ids_rightAppointmentPatternEnumerate. It is the key found only in the pattern
    /// group, not in the status or appointment groups.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternEnumerateObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternEnumerate");
	
/// <summary>ID: <c>ids_rightAppointmentPatternEnumerateDesc</c></summary>
    public static string Ids_RightAppointmentPatternEnumerateDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentPatternEnumerateDesc");

    /// <summary>
    /// Object form of the Enumerate description key. It closes the rights keys that have no
    /// arguments.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentPatternEnumerateDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentPatternEnumerateDesc");
	
/// <summary>ID: <c>ids_AUPAccessDeniedException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPAccessDeniedException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPAccessDeniedException", arg0);

    /// <summary>
    /// The first parameterized pair. The string twin calls Format, and this member hands arg0 to
    /// the ATResourceString constructor after the key. Per the param doc, arg0 fills {0}, and a
    /// value type such as an int 42 is boxed to object when passed.
    /// </summary>
    public static ATResourceString Ids_AUPAccessDeniedExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPAccessDeniedException", arg0);
	
/// <summary>ID: <c>ids_AUPAccessDeniedNoLicenseException</c></summary>
    public static string Ids_AUPAccessDeniedNoLicenseException => ATResourceServices.GetString("UserPresence", "ids_AUPAccessDeniedNoLicenseException");

    /// <summary>
    /// No parameter here, because the no-license text is read with GetString, unlike the
    /// access-denied key just above.
    /// </summary>
    public static ATResourceString Ids_AUPAccessDeniedNoLicenseExceptionObj => new ATResourceString("UserPresence", "ids_AUPAccessDeniedNoLicenseException");
	
/// <summary>ID: <c>ids_AUPAccessDeniedNoLicenseRightException</c></summary>
    public static string Ids_AUPAccessDeniedNoLicenseRightException => ATResourceServices.GetString("UserPresence", "ids_AUPAccessDeniedNoLicenseRightException");

    /// <summary>
    /// Object form of the no-license-right key. It is parameterless like its twin.
    /// </summary>
    public static ATResourceString Ids_AUPAccessDeniedNoLicenseRightExceptionObj => new ATResourceString("UserPresence", "ids_AUPAccessDeniedNoLicenseRightException");
	
/// <summary>ID: <c>ids_AUPNoStatusObjectForThisGuidException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPNoStatusObjectForThisGuidException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPNoStatusObjectForThisGuidException", arg0);

    /// <summary>
    /// Passes arg0 through unchanged as the single argument for {0}. The key name suggests a Guid
    /// argument, but the signature accepts any object.
    /// </summary>
    public static ATResourceString Ids_AUPNoStatusObjectForThisGuidExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPNoStatusObjectForThisGuidException", arg0);
	
/// <summary>ID: <c>ids_ModuleDisplayName</c></summary>
    public static string Ids_ModuleDisplayName => ATResourceServices.GetString("UserPresence", "ids_ModuleDisplayName");

    /// <summary>
    /// Object form of the module display name key, built from table and key only.
    /// </summary>
    public static ATResourceString Ids_ModuleDisplayNameObj => new ATResourceString("UserPresence", "ids_ModuleDisplayName");
	
/// <summary>ID: <c>ids_descrLogCategory</c></summary>
    public static string Ids_DescrLogCategory => ATResourceServices.GetString("UserPresence", "ids_descrLogCategory");

    /// <summary>
    /// Object form of ids_descrLogCategory. Further keys for other categories appear later in the
    /// class with longer names.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryObj => new ATResourceString("UserPresence", "ids_descrLogCategory");
	
/// <summary>ID: <c>ids_emptyResource</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_EmptyResource(object arg0) => ATResourceServices.Format("UserPresence", "ids_emptyResource", arg0);

    /// <summary>
    /// Takes one argument for {0} of ids_emptyResource. The string twin formats immediately, while
    /// this one keeps table, key and arg0 together in one object.
    /// </summary>
    public static ATResourceString Ids_EmptyResourceObj(object arg0) => new ATResourceString("UserPresence", "ids_emptyResource", arg0);
	
/// <summary>ID: <c>ids_UserPresenceTableProgrammVersionMismatch</c></summary>
    public static string Ids_UserPresenceTableProgrammVersionMismatch => ATResourceServices.GetString("UserPresence", "ids_UserPresenceTableProgrammVersionMismatch");

    /// <summary>
    /// Object form of ids_UserPresenceTableProgrammVersionMismatch. The key is spelled exactly as
    /// written, and any respelling would break the lookup.
    /// </summary>
    public static ATResourceString Ids_UserPresenceTableProgrammVersionMismatchObj => new ATResourceString("UserPresence", "ids_UserPresenceTableProgrammVersionMismatch");
	
/// <summary>ID: <c>ids_UserNameText</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_UserNameText(object arg0) => ATResourceServices.Format("UserPresence", "ids_UserNameText", arg0);

    /// <summary>
    /// Single-argument twin of Ids_UserNameText. Whatever object is passed as arg0 is what fills
    /// {0}.
    /// </summary>
    public static ATResourceString Ids_UserNameTextObj(object arg0) => new ATResourceString("UserPresence", "ids_UserNameText", arg0);
	
/// <summary>ID: <c>ids_currentAppointmentIsNull</c></summary>
    public static string Ids_CurrentAppointmentIsNull => ATResourceServices.GetString("UserPresence", "ids_currentAppointmentIsNull");

    /// <summary>
    /// Object form of ids_currentAppointmentIsNull. It takes no arguments.
    /// </summary>
    public static ATResourceString Ids_CurrentAppointmentIsNullObj => new ATResourceString("UserPresence", "ids_currentAppointmentIsNull");
	
/// <summary>ID: <c>ids_AppointmentText</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AppointmentText(object arg0) => ATResourceServices.Format("UserPresence", "ids_AppointmentText", arg0);

    /// <summary>
    /// Single-argument twin of Ids_AppointmentText. The argument order is trivial here, but it must
    /// still match the one placeholder {0}.
    /// </summary>
    public static ATResourceString Ids_AppointmentTextObj(object arg0) => new ATResourceString("UserPresence", "ids_AppointmentText", arg0);
	
/// <summary>ID: <c>ids_AUPDataObjectIsEnabled</c></summary>
    public static string Ids_AUPDataObjectIsEnabled => ATResourceServices.GetString("UserPresence", "ids_AUPDataObjectIsEnabled");

    /// <summary>
    /// Object form of the enabled-state key. It pairs with the disabled-state key that follows.
    /// </summary>
    public static ATResourceString Ids_AUPDataObjectIsEnabledObj => new ATResourceString("UserPresence", "ids_AUPDataObjectIsEnabled");
	
/// <summary>ID: <c>ids_AUPDataObjectIsDisabled</c></summary>
    public static string Ids_AUPDataObjectIsDisabled => ATResourceServices.GetString("UserPresence", "ids_AUPDataObjectIsDisabled");

    /// <summary>
    /// Object form of ids_AUPDataObjectIsDisabled. It is the counterpart to the enabled key above.
    /// </summary>
    public static ATResourceString Ids_AUPDataObjectIsDisabledObj => new ATResourceString("UserPresence", "ids_AUPDataObjectIsDisabled");
	
/// <summary>ID: <c>ids_CallForwardingText</c></summary>
    public static string Ids_CallForwardingText => ATResourceServices.GetString("UserPresence", "ids_CallForwardingText");

    /// <summary>
    /// Object form of ids_CallForwardingText. The next key is its IsEmpty variant.
    /// </summary>
    public static ATResourceString Ids_CallForwardingTextObj => new ATResourceString("UserPresence", "ids_CallForwardingText");
	
/// <summary>ID: <c>ids_CallForwardingIsEmpty</c></summary>
    public static string Ids_CallForwardingIsEmpty => ATResourceServices.GetString("UserPresence", "ids_CallForwardingIsEmpty");

    /// <summary>
    /// Object form of ids_CallForwardingIsEmpty. It is a separate entry from the text key, so both
    /// must exist in the table.
    /// </summary>
    public static ATResourceString Ids_CallForwardingIsEmptyObj => new ATResourceString("UserPresence", "ids_CallForwardingIsEmpty");
	
/// <summary>ID: <c>ids_CompanyStatusText</c></summary>
    public static string Ids_CompanyStatusText => ATResourceServices.GetString("UserPresence", "ids_CompanyStatusText");

    /// <summary>
    /// Object form of ids_CompanyStatusText. It uses the same text and IsEmpty pairing as call
    /// forwarding.
    /// </summary>
    public static ATResourceString Ids_CompanyStatusTextObj => new ATResourceString("UserPresence", "ids_CompanyStatusText");
	
/// <summary>ID: <c>ids_CompanyStatusTextIsEmpty</c></summary>
    public static string Ids_CompanyStatusTextIsEmpty => ATResourceServices.GetString("UserPresence", "ids_CompanyStatusTextIsEmpty");

    /// <summary>
    /// Object form of the company status IsEmpty key.
    /// </summary>
    public static ATResourceString Ids_CompanyStatusTextIsEmptyObj => new ATResourceString("UserPresence", "ids_CompanyStatusTextIsEmpty");
	
/// <summary>ID: <c>ids_TeamStatusText</c></summary>
    public static string Ids_TeamStatusText => ATResourceServices.GetString("UserPresence", "ids_TeamStatusText");

    /// <summary>
    /// Object form of ids_TeamStatusText.
    /// </summary>
    public static ATResourceString Ids_TeamStatusTextObj => new ATResourceString("UserPresence", "ids_TeamStatusText");
	
/// <summary>ID: <c>ids_TeamStatusTextIsEmpty</c></summary>
    public static string Ids_TeamStatusTextIsEmpty => ATResourceServices.GetString("UserPresence", "ids_TeamStatusTextIsEmpty");

    /// <summary>
    /// Object form of the team status IsEmpty key.
    /// </summary>
    public static ATResourceString Ids_TeamStatusTextIsEmptyObj => new ATResourceString("UserPresence", "ids_TeamStatusTextIsEmpty");
	
/// <summary>ID: <c>ids_AgentStateText</c></summary>
    public static string Ids_AgentStateText => ATResourceServices.GetString("UserPresence", "ids_AgentStateText");

    /// <summary>
    /// Object form of ids_AgentStateText. Note that its empty counterpart is named
    /// AgentStateIsEmpty, without the word Text.
    /// </summary>
    public static ATResourceString Ids_AgentStateTextObj => new ATResourceString("UserPresence", "ids_AgentStateText");
	
/// <summary>ID: <c>ids_AgentStateIsEmpty</c></summary>
    public static string Ids_AgentStateIsEmpty => ATResourceServices.GetString("UserPresence", "ids_AgentStateIsEmpty");

    /// <summary>
    /// Object form of ids_AgentStateIsEmpty.
    /// </summary>
    public static ATResourceString Ids_AgentStateIsEmptyObj => new ATResourceString("UserPresence", "ids_AgentStateIsEmpty");
	
/// <summary>ID: <c>ids_NewAppointmentText</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_NewAppointmentText(object arg0) => ATResourceServices.Format("UserPresence", "ids_NewAppointmentText", arg0);

    /// <summary>
    /// One-argument twin of Ids_NewAppointmentText. Format and the constructor both receive arg0 as
    /// the value for {0}.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentTextObj(object arg0) => new ATResourceString("UserPresence", "ids_NewAppointmentText", arg0);
	
/// <summary>ID: <c>ids_NewAppointmentTextOwner</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_NewAppointmentTextOwner(object arg0) => ATResourceServices.Format("UserPresence", "ids_NewAppointmentTextOwner", arg0);

    /// <summary>
    /// One-argument twin of the Owner variant. It takes the same single placeholder as the base key
    /// above.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentTextOwnerObj(object arg0) => new ATResourceString("UserPresence", "ids_NewAppointmentTextOwner", arg0);
	
/// <summary>ID: <c>ids_NewAppointmentTextCreator</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_NewAppointmentTextCreator(object arg0) => ATResourceServices.Format("UserPresence", "ids_NewAppointmentTextCreator", arg0);

    /// <summary>
    /// One-argument twin of the Creator variant.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentTextCreatorObj(object arg0) => new ATResourceString("UserPresence", "ids_NewAppointmentTextCreator", arg0);
	
/// <summary>ID: <c>ids_NewAppointmentTextData</c></summary>
    public static string Ids_NewAppointmentTextData => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentTextData");

    /// <summary>
    /// The Data variant takes no argument, unlike the three NewAppointmentText keys before it, so
    /// it uses the parameterless form.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentTextDataObj => new ATResourceString("UserPresence", "ids_NewAppointmentTextData");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMade</c></summary>
    public static string Ids_NewAppointmentChangesMade => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMade");

    /// <summary>
    /// Object form of ids_NewAppointmentChangesMade. Seven numbered Reason keys follow.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeObj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMade");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason1</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason1 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason1");

    /// <summary>
    /// Object form of Reason1. The numbered keys are separate entries, each with its own pair.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason1Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason1");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason2</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason2 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason2");

    /// <summary>
    /// Object form of Reason2.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason2Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason2");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason3</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason3 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason3");

    /// <summary>
    /// Object form of Reason3.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason3Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason3");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason4</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason4 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason4");

    /// <summary>
    /// Object form of Reason4.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason4Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason4");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason5</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason5 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason5");

    /// <summary>
    /// Object form of Reason5.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason5Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason5");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason6</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason6 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason6");

    /// <summary>
    /// Object form of Reason6.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason6Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason6");
	
/// <summary>ID: <c>ids_NewAppointmentChangesMadeReason7</c></summary>
    public static string Ids_NewAppointmentChangesMadeReason7 => ATResourceServices.GetString("UserPresence", "ids_NewAppointmentChangesMadeReason7");

    /// <summary>
    /// Object form of Reason7, the last numbered key in this series. Adding a Reason8 would need a
    /// new pair in this class.
    /// </summary>
    public static ATResourceString Ids_NewAppointmentChangesMadeReason7Obj => new ATResourceString("UserPresence", "ids_NewAppointmentChangesMadeReason7");
	
/// <summary>ID: <c>ids_FreeUserResourcesError</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_FreeUserResourcesError(object arg0) => ATResourceServices.Format("UserPresence", "ids_FreeUserResourcesError", arg0);

    /// <summary>
    /// One-argument twin of Ids_FreeUserResourcesError, with arg0 filling {0}.
    /// </summary>
    public static ATResourceString Ids_FreeUserResourcesErrorObj(object arg0) => new ATResourceString("UserPresence", "ids_FreeUserResourcesError", arg0);
	
/// <summary>ID: <c>ids_ReadAppointmentStatusListFromXMLError</c></summary>
    public static string Ids_ReadAppointmentStatusListFromXMLError => ATResourceServices.GetString("UserPresence", "ids_ReadAppointmentStatusListFromXMLError");

    /// <summary>
    /// Object form of the XML read-error key. It has no argument, so it uses GetString in its twin.
    /// </summary>
    public static ATResourceString Ids_ReadAppointmentStatusListFromXMLErrorObj => new ATResourceString("UserPresence", "ids_ReadAppointmentStatusListFromXMLError");
	
/// <summary>ID: <c>ids_ObjectGuidIsNotUnique</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_ObjectGuidIsNotUnique(object arg0) => ATResourceServices.Format("UserPresence", "ids_ObjectGuidIsNotUnique", arg0);

    /// <summary>
    /// One-argument twin of Ids_ObjectGuidIsNotUnique. The argument is typed object, so any value
    /// is accepted and value types are boxed.
    /// </summary>
    public static ATResourceString Ids_ObjectGuidIsNotUniqueObj(object arg0) => new ATResourceString("UserPresence", "ids_ObjectGuidIsNotUnique", arg0);
	
/// <summary>ID: <c>ids_ValueTypeIsNotValid</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_ValueTypeIsNotValid(object arg0) => ATResourceServices.Format("UserPresence", "ids_ValueTypeIsNotValid", arg0);

    /// <summary>
    /// One-argument twin of Ids_ValueTypeIsNotValid.
    /// </summary>
    public static ATResourceString Ids_ValueTypeIsNotValidObj(object arg0) => new ATResourceString("UserPresence", "ids_ValueTypeIsNotValid", arg0);
	
/// <summary>ID: <c>ids_UtcOffsetIsOutOfRange</c></summary>
    public static string Ids_UtcOffsetIsOutOfRange => ATResourceServices.GetString("UserPresence", "ids_UtcOffsetIsOutOfRange");

    /// <summary>
    /// Object form of ids_UtcOffsetIsOutOfRange. It takes no argument, so the text cannot carry the
    /// offending value.
    /// </summary>
    public static ATResourceString Ids_UtcOffsetIsOutOfRangeObj => new ATResourceString("UserPresence", "ids_UtcOffsetIsOutOfRange");
	
/// <summary>ID: <c>ids_DefaultTemplateDescription</c></summary>
    public static string Ids_DefaultTemplateDescription => ATResourceServices.GetString("UserPresence", "ids_DefaultTemplateDescription");

    /// <summary>
    /// Object form of the default template description key.
    /// </summary>
    public static ATResourceString Ids_DefaultTemplateDescriptionObj => new ATResourceString("UserPresence", "ids_DefaultTemplateDescription");
	
/// <summary>ID: <c>ids_DefaultTemplateName</c></summary>
    public static string Ids_DefaultTemplateName => ATResourceServices.GetString("UserPresence", "ids_DefaultTemplateName");

    /// <summary>
    /// Object form of the default template name key. It pairs with the description key above.
    /// </summary>
    public static ATResourceString Ids_DefaultTemplateNameObj => new ATResourceString("UserPresence", "ids_DefaultTemplateName");
	
/// <summary>ID: <c>ids_CF_busy</c></summary>
    public static string Ids_CF_busy => ATResourceServices.GetString("UserPresence", "ids_CF_busy");

    /// <summary>
    /// Object form of ids_CF_busy. The member name keeps the key's underscores and lower case after
    /// the CF prefix.
    /// </summary>
    public static ATResourceString Ids_CF_busyObj => new ATResourceString("UserPresence", "ids_CF_busy");
	
/// <summary>ID: <c>ids_CF_fwd_all</c></summary>
    public static string Ids_CF_fwd_all => ATResourceServices.GetString("UserPresence", "ids_CF_fwd_all");

    /// <summary>
    /// Object form of ids_CF_fwd_all.
    /// </summary>
    public static ATResourceString Ids_CF_fwd_allObj => new ATResourceString("UserPresence", "ids_CF_fwd_all");
	
/// <summary>ID: <c>ids_CF_fwd_external</c></summary>
    public static string Ids_CF_fwd_external => ATResourceServices.GetString("UserPresence", "ids_CF_fwd_external");

    /// <summary>
    /// Object form of ids_CF_fwd_external.
    /// </summary>
    public static ATResourceString Ids_CF_fwd_externalObj => new ATResourceString("UserPresence", "ids_CF_fwd_external");
	
/// <summary>ID: <c>ids_CF_fwd_internal</c></summary>
    public static string Ids_CF_fwd_internal => ATResourceServices.GetString("UserPresence", "ids_CF_fwd_internal");

    /// <summary>
    /// Object form of ids_CF_fwd_internal.
    /// </summary>
    public static ATResourceString Ids_CF_fwd_internalObj => new ATResourceString("UserPresence", "ids_CF_fwd_internal");
	
/// <summary>ID: <c>ids_CF_no_change</c></summary>
    public static string Ids_CF_no_change => ATResourceServices.GetString("UserPresence", "ids_CF_no_change");

    /// <summary>
    /// Object form of ids_CF_no_change.
    /// </summary>
    public static ATResourceString Ids_CF_no_changeObj => new ATResourceString("UserPresence", "ids_CF_no_change");
	
/// <summary>ID: <c>ids_CF_off</c></summary>
    public static string Ids_CF_off => ATResourceServices.GetString("UserPresence", "ids_CF_off");

    /// <summary>
    /// Object form of ids_CF_off. Two more CF keys, busyline and noanswer, appear further down
    /// rather than in this block.
    /// </summary>
    public static ATResourceString Ids_CF_offObj => new ATResourceString("UserPresence", "ids_CF_off");
	
/// <summary>ID: <c>ids_AUPAppointmentStatusModifyDeniedException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPAppointmentStatusModifyDeniedException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPAppointmentStatusModifyDeniedException", arg0);

    /// <summary>
    /// One-argument twin of the status-modify-denied key, with arg0 filling {0}.
    /// </summary>
    public static ATResourceString Ids_AUPAppointmentStatusModifyDeniedExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPAppointmentStatusModifyDeniedException", arg0);
	
/// <summary>ID: <c>ids_AUPUserConfigModifyDeniedException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPUserConfigModifyDeniedException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPUserConfigModifyDeniedException", arg0);

    /// <summary>
    /// One-argument twin of the user-config-modify-denied key.
    /// </summary>
    public static ATResourceString Ids_AUPUserConfigModifyDeniedExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPUserConfigModifyDeniedException", arg0);
	
/// <summary>ID: <c>ids_AUPAppointmentInfoDeniedException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPAppointmentInfoDeniedException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPAppointmentInfoDeniedException", arg0);

    /// <summary>
    /// One-argument twin of the appointment-info-denied key.
    /// </summary>
    public static ATResourceString Ids_AUPAppointmentInfoDeniedExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPAppointmentInfoDeniedException", arg0);
	
/// <summary>ID: <c>ids_AccessCheckFailed</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_AccessCheckFailed(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_AccessCheckFailed", arg0, arg1);

    /// <summary>
    /// The first two-argument pair. arg0 and arg1 are passed in that order, so per the param docs a
    /// call with "a" and "b" puts a at {0} and b at {1}. Swapping them at a call site swaps their
    /// places in the text.
    /// </summary>
    public static ATResourceString Ids_AccessCheckFailedObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_AccessCheckFailed", arg0, arg1);
	
/// <summary>ID: <c>ids_AUPAppointmentPatternNameExistException</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPAppointmentPatternNameExistException(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPAppointmentPatternNameExistException", arg0);

    /// <summary>
    /// One-argument twin of the pattern-name-exists key. The single argument fills {0}.
    /// </summary>
    public static ATResourceString Ids_AUPAppointmentPatternNameExistExceptionObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPAppointmentPatternNameExistException", arg0);
	
/// <summary>ID: <c>ids_AUPTemplateAction</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_AUPTemplateAction(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_AUPTemplateAction", arg0, arg1);

    /// <summary>
    /// Two-argument twin of Ids_AUPTemplateAction. Its order must match the string method: arg0 for
    /// {0}, then arg1 for {1}.
    /// </summary>
    public static ATResourceString Ids_AUPTemplateActionObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_AUPTemplateAction", arg0, arg1);
	
/// <summary>ID: <c>ids_AUPTemplateActionFailed</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
/// <param name="arg2">{2}</param>
    public static string Ids_AUPTemplateActionFailed(object arg0, object arg1, object arg2) => ATResourceServices.Format("UserPresence", "ids_AUPTemplateActionFailed", arg0, arg1, arg2);

    /// <summary>
    /// Three-argument twin of the template-action-failed key. For example, passing x, y and z gives
    /// {0}=x, {1}=y and {2}=z, following the param docs of the string method.
    /// </summary>
    public static ATResourceString Ids_AUPTemplateActionFailedObj(object arg0, object arg1, object arg2) => new ATResourceString("UserPresence", "ids_AUPTemplateActionFailed", arg0, arg1, arg2);
	
/// <summary>ID: <c>ids_AUPTemplateApplied</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPTemplateApplied(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPTemplateApplied", arg0);

    /// <summary>
    /// One-argument twin of Ids_AUPTemplateApplied.
    /// </summary>
    public static ATResourceString Ids_AUPTemplateAppliedObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPTemplateApplied", arg0);
	
/// <summary>ID: <c>ids_AUPTemplateApplyFailed</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_AUPTemplateApplyFailed(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_AUPTemplateApplyFailed", arg0, arg1);

    /// <summary>
    /// Two-argument twin of Ids_AUPTemplateApplyFailed. It takes one fewer argument than the
    /// action-failed key above, so the two are not interchangeable.
    /// </summary>
    public static ATResourceString Ids_AUPTemplateApplyFailedObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_AUPTemplateApplyFailed", arg0, arg1);
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCommonStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCommonStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCommonStatusDesc");

    /// <summary>
    /// Object form of the public common status description key. Its name key appears later, so a
    /// Desc entry does not always follow its name here.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCommonStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCommonStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateAllStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateAllStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateAllStatus");

    /// <summary>
    /// Object form of the private all-status key. The ShowInfo keys come in Private and Public
    /// sets, each with a Desc partner.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateAllStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateAllStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateAllStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateAllStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateAllStatusDesc");

    /// <summary>
    /// Object form of the private all-status description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateAllStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateAllStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCommonStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCommonStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCommonStatus");

    /// <summary>
    /// Object form of the private common status key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCommonStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCommonStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCommonStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCommonStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCommonStatusDesc");

    /// <summary>
    /// Object form of the private common status description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCommonStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCommonStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCompanyText</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCompanyText => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCompanyText");

    /// <summary>
    /// Object form of the private company text key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCompanyTextObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCompanyText");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCompanyTextDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCompanyTextDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCompanyTextDesc");

    /// <summary>
    /// Object form of the private company text description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCompanyTextDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCompanyTextDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCreator</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCreator => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCreator");

    /// <summary>
    /// Object form of the private creator key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCreatorObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCreator");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateCreatorDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateCreatorDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateCreatorDesc");

    /// <summary>
    /// Object form of the private creator description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateCreatorDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateCreatorDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivatePeriod</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivatePeriod => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivatePeriod");

    /// <summary>
    /// Object form of the private period key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivatePeriodObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivatePeriod");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivatePeriodDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivatePeriodDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivatePeriodDesc");

    /// <summary>
    /// Object form of the private period description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivatePeriodDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivatePeriodDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateTeamStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateTeamStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamStatus");

    /// <summary>
    /// Object form of the private team status key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateTeamStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateTeamStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateTeamStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamStatusDesc");

    /// <summary>
    /// Object form of the private team status description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateTeamStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateTeamText</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateTeamText => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamText");

    /// <summary>
    /// Object form of the private team text key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateTeamTextObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamText");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateTeamTextDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateTeamTextDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamTextDesc");

    /// <summary>
    /// Object form of the private team text description key. The Public counterparts follow.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateTeamTextDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateTeamTextDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicAllStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicAllStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicAllStatus");

    /// <summary>
    /// Object form of the public all-status key, the Public mirror of the private all-status key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicAllStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicAllStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicAllStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicAllStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicAllStatusDesc");

    /// <summary>
    /// Object form of the public all-status description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicAllStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicAllStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCommonStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCommonStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCommonStatus");

    /// <summary>
    /// Object form of the public common status key. Its Desc partner sits earlier in the class, at
    /// the start of the ShowInfo keys.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCommonStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCommonStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCompanyText</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCompanyText => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCompanyText");

    /// <summary>
    /// Object form of the public company text key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCompanyTextObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCompanyText");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCompanyTextDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCompanyTextDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCompanyTextDesc");

    /// <summary>
    /// Object form of the public company text description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCompanyTextDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCompanyTextDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCreator</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCreator => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCreator");

    /// <summary>
    /// Object form of the public creator key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCreatorObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCreator");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicCreatorDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicCreatorDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicCreatorDesc");

    /// <summary>
    /// Object form of the public creator description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicCreatorDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicCreatorDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicPeriod</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicPeriod => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicPeriod");

    /// <summary>
    /// Object form of the public period key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicPeriodObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicPeriod");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicPeriodDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicPeriodDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicPeriodDesc");

    /// <summary>
    /// Object form of the public period description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicPeriodDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicPeriodDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicTeamStatus</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicTeamStatus => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamStatus");

    /// <summary>
    /// Object form of the public team status key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicTeamStatusObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamStatus");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicTeamStatusDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicTeamStatusDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamStatusDesc");

    /// <summary>
    /// Object form of the public team status description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicTeamStatusDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamStatusDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicTeamText</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicTeamText => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamText");

    /// <summary>
    /// Object form of the public team text key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicTeamTextObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamText");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicTeamTextDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicTeamTextDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamTextDesc");

    /// <summary>
    /// Object form of the public team text description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicTeamTextDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicTeamTextDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicProfileName</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicProfileName => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicProfileName");

    /// <summary>
    /// Object form of the public profile name key. The profile name keys are given here as Public
    /// first, then Private.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicProfileNameObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicProfileName");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPublicProfileNameDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPublicProfileNameDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPublicProfileNameDesc");

    /// <summary>
    /// Object form of the public profile name description key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPublicProfileNameDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPublicProfileNameDesc");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateProfileName</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateProfileName => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateProfileName");

    /// <summary>
    /// Object form of the private profile name key.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateProfileNameObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateProfileName");
	
/// <summary>ID: <c>ids_rightAppointmentShowInfoPrivateProfileNameDesc</c></summary>
    public static string Ids_RightAppointmentShowInfoPrivateProfileNameDesc => ATResourceServices.GetString("UserPresence", "ids_rightAppointmentShowInfoPrivateProfileNameDesc");

    /// <summary>
    /// Object form of the private profile name description key, the last of the ShowInfo keys.
    /// </summary>
    public static ATResourceString Ids_RightAppointmentShowInfoPrivateProfileNameDescObj => new ATResourceString("UserPresence", "ids_rightAppointmentShowInfoPrivateProfileNameDesc");

	// helper
/// <summary>ID: <c>ids_AUPPeriodHelper_DisplayTime</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
/// <param name="arg2">{2}</param>
    public static string Ids_AUPPeriodHelper_DisplayTime(object arg0, object arg1, object arg2) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_DisplayTime", arg0, arg1, arg2);

    /// <summary>
    /// Three-argument twin of the display-time key. arg0, arg1 and arg2 are forwarded in order to
    /// {0}, {1} and {2}, so callers must supply all three even if the text skips one.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_DisplayTimeObj(object arg0, object arg1, object arg2) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_DisplayTime", arg0, arg1, arg2);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_DisplayTime_AllDayLong</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPPeriodHelper_DisplayTime_AllDayLong(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_DisplayTime_AllDayLong", arg0);

    /// <summary>
    /// One-argument twin of the all-day-long display key. It differs from the NoTime key that
    /// follows, which takes no argument.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_DisplayTime_AllDayLongObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_DisplayTime_AllDayLong", arg0);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_DisplayTime_AllDayLongNoTime</c></summary>
    public static string Ids_AUPPeriodHelper_DisplayTime_AllDayLongNoTime => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_DisplayTime_AllDayLongNoTime");

    /// <summary>
    /// Object form of the all-day-long key without a time. It has no placeholder, so it uses the
    /// parameterless form.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_DisplayTime_AllDayLongNoTimeObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_DisplayTime_AllDayLongNoTime");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_DisplayTime_Today</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_AUPPeriodHelper_DisplayTime_Today(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_DisplayTime_Today", arg0, arg1);

    /// <summary>
    /// Two-argument twin of the today display key. The arguments fill {0} and {1} in the order
    /// given.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_DisplayTime_TodayObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_DisplayTime_Today", arg0, arg1);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndTime_Month</c></summary>
    public static string Ids_AUPPeriodHelper_EndTime_Month => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_EndTime_Month");

    /// <summary>
    /// Object form of the month end-time key. It has no argument, like the Week and Year end-time
    /// keys below.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndTime_MonthObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndTime_Month");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndTime_NotToday</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_AUPPeriodHelper_EndTime_NotToday(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_EndTime_NotToday", arg0, arg1);

    /// <summary>
    /// Two-argument twin of the not-today end-time key, which takes one more argument than the
    /// today end-time key that follows.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndTime_NotTodayObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndTime_NotToday", arg0, arg1);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndTime_Today</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPPeriodHelper_EndTime_Today(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_EndTime_Today", arg0);

    /// <summary>
    /// One-argument twin of the today end-time key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndTime_TodayObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndTime_Today", arg0);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndTime_Week</c></summary>
    public static string Ids_AUPPeriodHelper_EndTime_Week => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_EndTime_Week");

    /// <summary>
    /// Object form of the week end-time key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndTime_WeekObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndTime_Week");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndTime_Year</c></summary>
    public static string Ids_AUPPeriodHelper_EndTime_Year => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_EndTime_Year");

    /// <summary>
    /// Object form of the year end-time key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndTime_YearObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndTime_Year");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_StartTime_NotToday</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
/// <param name="arg2">{2}</param>
    public static string Ids_AUPPeriodHelper_StartTime_NotToday(object arg0, object arg1, object arg2) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_StartTime_NotToday", arg0, arg1, arg2);

    /// <summary>
    /// Three-argument twin of the not-today start-time key. By contrast, its today counterpart
    /// takes only one argument.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_StartTime_NotTodayObj(object arg0, object arg1, object arg2) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_StartTime_NotToday", arg0, arg1, arg2);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_StartTime_Today</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPPeriodHelper_StartTime_Today(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_StartTime_Today", arg0);

    /// <summary>
    /// One-argument twin of the today start-time key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_StartTime_TodayObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_StartTime_Today", arg0);
	
/// <summary>ID: <c>ids_presenceDurationUnlimited</c></summary>
    public static string Ids_PresenceDurationUnlimited => ATResourceServices.GetString("UserPresence", "ids_presenceDurationUnlimited");

    /// <summary>
    /// Object form of ids_presenceDurationUnlimited. It is a separate key from the period helper's
    /// Unlimited key further down.
    /// </summary>
    public static ATResourceString Ids_PresenceDurationUnlimitedObj => new ATResourceString("UserPresence", "ids_presenceDurationUnlimited");
	
/// <summary>ID: <c>ids_CheckAndResetPresenceTemplate</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CheckAndResetPresenceTemplate(object arg0) => ATResourceServices.Format("UserPresence", "ids_CheckAndResetPresenceTemplate", arg0);

    /// <summary>
    /// One-argument twin of the check-and-reset-template key.
    /// </summary>
    public static ATResourceString Ids_CheckAndResetPresenceTemplateObj(object arg0) => new ATResourceString("UserPresence", "ids_CheckAndResetPresenceTemplate", arg0);
	
/// <summary>ID: <c>ids_NoDefaultPatternForUser</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_NoDefaultPatternForUser(object arg0) => ATResourceServices.Format("UserPresence", "ids_NoDefaultPatternForUser", arg0);

    /// <summary>
    /// One-argument twin of the no-default-pattern key, with arg0 filling {0}.
    /// </summary>
    public static ATResourceString Ids_NoDefaultPatternForUserObj(object arg0) => new ATResourceString("UserPresence", "ids_NoDefaultPatternForUser", arg0);
	
/// <summary>ID: <c>ids_UserHasNoPresenceTemplate</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_UserHasNoPresenceTemplate(object arg0) => ATResourceServices.Format("UserPresence", "ids_UserHasNoPresenceTemplate", arg0);

    /// <summary>
    /// One-argument twin of the user-has-no-template key.
    /// </summary>
    public static ATResourceString Ids_UserHasNoPresenceTemplateObj(object arg0) => new ATResourceString("UserPresence", "ids_UserHasNoPresenceTemplate", arg0);
	
/// <summary>ID: <c>ids_ModuleDescription</c></summary>
    public static string Ids_ModuleDescription => ATResourceServices.GetString("UserPresence", "ids_ModuleDescription");

    /// <summary>
    /// Object form of the module description key. It is the companion of the display name key
    /// earlier in the class.
    /// </summary>
    public static ATResourceString Ids_ModuleDescriptionObj => new ATResourceString("UserPresence", "ids_ModuleDescription");
	
// Calendar Sync
/// <summary>ID: <c>ids_CalendarSync_CacheMailbox</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_CacheMailbox(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_CacheMailbox", arg0);

    /// <summary>
    /// One-argument twin of the cache-mailbox key. The calendar sync keys from here on mostly take
    /// a single argument.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_CacheMailboxObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_CacheMailbox", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_CalendarChanged</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_CalendarChanged(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_CalendarChanged", arg0);

    /// <summary>
    /// One-argument twin of the calendar-changed key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_CalendarChangedObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_CalendarChanged", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_Finish</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_Finish(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_Finish", arg0);

    /// <summary>
    /// One-argument twin of the sync-finish key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_FinishObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_Finish", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_ProfileChanged</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_ProfileChanged(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_ProfileChanged", arg0);

    /// <summary>
    /// One-argument twin of the profile-changed key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_ProfileChangedObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_ProfileChanged", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_Start</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_Start(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_Start", arg0);

    /// <summary>
    /// One-argument twin of the sync-start key. The StartAll key that follows takes none.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_StartObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_Start", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_StartAll</c></summary>
    public static string Ids_CalendarSync_StartAll => ATResourceServices.GetString("UserPresence", "ids_CalendarSync_StartAll");

    /// <summary>
    /// Object form of ids_CalendarSync_StartAll, built from table and key only.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_StartAllObj => new ATResourceString("UserPresence", "ids_CalendarSync_StartAll");
	
/// <summary>ID: <c>ids_CalendarSync_StartObserve</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_StartObserve(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_StartObserve", arg0);

    /// <summary>
    /// One-argument twin of the start-observe key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_StartObserveObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_StartObserve", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_StartUnObserve</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_StartUnObserve(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_StartUnObserve", arg0);

    /// <summary>
    /// One-argument twin of the start-unobserve key. Its key spells the word with a capital O as
    /// UnObserve, and the literal must match exactly.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_StartUnObserveObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_StartUnObserve", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_UnCacheMailbox</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_UnCacheMailbox(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_UnCacheMailbox", arg0);

    /// <summary>
    /// One-argument twin of the uncache-mailbox key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_UnCacheMailboxObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_UnCacheMailbox", arg0);
	
/// <summary>ID: <c>ids_CalendarSync_WarningAdvise</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_CalendarSync_WarningAdvise(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_WarningAdvise", arg0, arg1);

    /// <summary>
    /// Two-argument twin of the warning-advise key. arg0 goes to {0} and arg1 to {1}.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_WarningAdviseObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_CalendarSync_WarningAdvise", arg0, arg1);
	
/// <summary>ID: <c>ids_CalendarSync_WarningUnadvise</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_CalendarSync_WarningUnadvise(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_WarningUnadvise", arg0, arg1);

    /// <summary>
    /// Two-argument twin of the warning-unadvise key, with the same argument order as its advise
    /// counterpart.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_WarningUnadviseObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_CalendarSync_WarningUnadvise", arg0, arg1);
	
/// <summary>ID: <c>ids_CalendarSync_WrongDefaultPattern</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
    public static string Ids_CalendarSync_WrongDefaultPattern(object arg0, object arg1) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_WrongDefaultPattern", arg0, arg1);

    /// <summary>
    /// Two-argument twin of the wrong-default-pattern key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_WrongDefaultPatternObj(object arg0, object arg1) => new ATResourceString("UserPresence", "ids_CalendarSync_WrongDefaultPattern", arg0, arg1);
	
/// <summary>ID: <c>ids_Calendar_SyncCouldNotParseCategoriesForUser</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_Calendar_SyncCouldNotParseCategoriesForUser(object arg0) => ATResourceServices.Format("UserPresence", "ids_Calendar_SyncCouldNotParseCategoriesForUser", arg0);

    /// <summary>
    /// One-argument twin of the parse-categories key. Note that its key uses the prefix
    /// ids_Calendar_Sync rather than ids_CalendarSync.
    /// </summary>
    public static ATResourceString Ids_Calendar_SyncCouldNotParseCategoriesForUserObj(object arg0) => new ATResourceString("UserPresence", "ids_Calendar_SyncCouldNotParseCategoriesForUser", arg0);
	
/// <summary>ID: <c>ids_Calendar_SyncFailedForUser</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_Calendar_SyncFailedForUser(object arg0) => ATResourceServices.Format("UserPresence", "ids_Calendar_SyncFailedForUser", arg0);

    /// <summary>
    /// One-argument twin of the sync-failed key.
    /// </summary>
    public static ATResourceString Ids_Calendar_SyncFailedForUserObj(object arg0) => new ATResourceString("UserPresence", "ids_Calendar_SyncFailedForUser", arg0);
	
/// <summary>ID: <c>ids_Calendar_SyncFailedForUserAndRetry</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_Calendar_SyncFailedForUserAndRetry(object arg0) => ATResourceServices.Format("UserPresence", "ids_Calendar_SyncFailedForUserAndRetry", arg0);

    /// <summary>
    /// One-argument twin of the sync-failed-and-retry key, a separate entry from the plain failure
    /// key above.
    /// </summary>
    public static ATResourceString Ids_Calendar_SyncFailedForUserAndRetryObj(object arg0) => new ATResourceString("UserPresence", "ids_Calendar_SyncFailedForUserAndRetry", arg0);
	
/// <summary>ID: <c>ids_Calendar_SyncFailedNoLicense</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_Calendar_SyncFailedNoLicense(object arg0) => ATResourceServices.Format("UserPresence", "ids_Calendar_SyncFailedNoLicense", arg0);

    /// <summary>
    /// One-argument twin of the no-license sync failure key.
    /// </summary>
    public static ATResourceString Ids_Calendar_SyncFailedNoLicenseObj(object arg0) => new ATResourceString("UserPresence", "ids_Calendar_SyncFailedNoLicense", arg0);
	
/// <summary>ID: <c>ids_descrLogCategoryCalendar</c></summary>
    public static string Ids_DescrLogCategoryCalendar => ATResourceServices.GetString("UserPresence", "ids_descrLogCategoryCalendar");

    /// <summary>
    /// Object form of the calendar log category description key.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryCalendarObj => new ATResourceString("UserPresence", "ids_descrLogCategoryCalendar");
	
/// <summary>ID: <c>ids_err_MAPIMethodFailed</c></summary>
/// <param name="arg0">{0}</param>
/// <param name="arg1">{1}</param>
/// <param name="arg2">{2}</param>
/// <param name="arg3">{3}</param>
    public static string Ids_Err_MAPIMethodFailed(object arg0, object arg1, object arg2, object arg3) => ATResourceServices.Format("UserPresence", "ids_err_MAPIMethodFailed", arg0, arg1, arg2, arg3);

    /// <summary>
    /// The only four-argument pair. arg0 through arg3 are passed in order, so a call with a, b, c
    /// and d fills {0} to {3} with a to d respectively. Adding a placeholder to the text would need
    /// a fifth parameter in both members.
    /// </summary>
    public static ATResourceString Ids_Err_MAPIMethodFailedObj(object arg0, object arg1, object arg2, object arg3) => new ATResourceString("UserPresence", "ids_err_MAPIMethodFailed", arg0, arg1, arg2, arg3);
	
/// <summary>ID: <c>ids_CalendarSync_FailedConnectToProcess</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_CalendarSync_FailedConnectToProcess(object arg0) => ATResourceServices.Format("UserPresence", "ids_CalendarSync_FailedConnectToProcess", arg0);

    /// <summary>
    /// One-argument twin of the failed-connect key.
    /// </summary>
    public static ATResourceString Ids_CalendarSync_FailedConnectToProcessObj(object arg0) => new ATResourceString("UserPresence", "ids_CalendarSync_FailedConnectToProcess", arg0);
	
/// <summary>ID: <c>ids_SetupConference</c></summary>
    public static string Ids_SetupConference => ATResourceServices.GetString("UserPresence", "ids_SetupConference");

    /// <summary>
    /// Object form of ids_SetupConference. Its IsEmpty partner follows, as with the other status
    /// texts.
    /// </summary>
    public static ATResourceString Ids_SetupConferenceObj => new ATResourceString("UserPresence", "ids_SetupConference");
	
/// <summary>ID: <c>ids_SetupConferenceIsEmpty</c></summary>
    public static string Ids_SetupConferenceIsEmpty => ATResourceServices.GetString("UserPresence", "ids_SetupConferenceIsEmpty");

    /// <summary>
    /// Object form of ids_SetupConferenceIsEmpty.
    /// </summary>
    public static ATResourceString Ids_SetupConferenceIsEmptyObj => new ATResourceString("UserPresence", "ids_SetupConferenceIsEmpty");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_1_Hour</c></summary>
    public static string Ids_AUPPeriodHelper_1_Hour => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_1_Hour");

    /// <summary>
    /// Object form of the one-hour period key. It is fixed text, while X_Hours below takes a count
    /// as its argument.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_1_HourObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_1_Hour");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_ThisMonth</c></summary>
    public static string Ids_AUPPeriodHelper_ThisMonth => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_ThisMonth");

    /// <summary>
    /// Object form of the this-month period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_ThisMonthObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_ThisMonth");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_ThisWeek</c></summary>
    public static string Ids_AUPPeriodHelper_ThisWeek => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_ThisWeek");

    /// <summary>
    /// Object form of the this-week period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_ThisWeekObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_ThisWeek");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_ThisYear</c></summary>
    public static string Ids_AUPPeriodHelper_ThisYear => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_ThisYear");

    /// <summary>
    /// Object form of the this-year period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_ThisYearObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_ThisYear");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_Today</c></summary>
    public static string Ids_AUPPeriodHelper_Today => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_Today");

    /// <summary>
    /// Object form of the today period key. It is a separate entry from the DisplayTime_Today and
    /// StartTime_Today keys above.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_TodayObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_Today");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_Unlimited</c></summary>
    public static string Ids_AUPPeriodHelper_Unlimited => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_Unlimited");

    /// <summary>
    /// Object form of the unlimited period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_UnlimitedObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_Unlimited");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_Unspecified</c></summary>
    public static string Ids_AUPPeriodHelper_Unspecified => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_Unspecified");

    /// <summary>
    /// Object form of the unspecified period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_UnspecifiedObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_Unspecified");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_X_Hours</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPPeriodHelper_X_Hours(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_X_Hours", arg0);

    /// <summary>
    /// One-argument twin of X_Hours. A count such as 3 passed as arg0 is boxed to object and fills
    /// {0}.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_X_HoursObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_X_Hours", arg0);
	
/// <summary>ID: <c>ids_AUPPeriodHelper_X_Minutes</c></summary>
/// <param name="arg0">{0}</param>
    public static string Ids_AUPPeriodHelper_X_Minutes(object arg0) => ATResourceServices.Format("UserPresence", "ids_AUPPeriodHelper_X_Minutes", arg0);

    /// <summary>
    /// One-argument twin of X_Minutes, which follows the same single-placeholder form as X_Hours.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_X_MinutesObj(object arg0) => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_X_Minutes", arg0);
	
/// <summary>ID: <c>ids_CF_busyline</c></summary>
    public static string Ids_CF_busyline => ATResourceServices.GetString("UserPresence", "ids_CF_busyline");

    /// <summary>
    /// Object form of ids_CF_busyline. It is distinct from the ids_CF_busy key earlier in the
    /// class.
    /// </summary>
    public static ATResourceString Ids_CF_busylineObj => new ATResourceString("UserPresence", "ids_CF_busyline");
	
/// <summary>ID: <c>ids_CF_noanswer</c></summary>
    public static string Ids_CF_noanswer => ATResourceServices.GetString("UserPresence", "ids_CF_noanswer");

    /// <summary>
    /// Object form of ids_CF_noanswer.
    /// </summary>
    public static ATResourceString Ids_CF_noanswerObj => new ATResourceString("UserPresence", "ids_CF_noanswer");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_From_Future</c></summary>
    public static string Ids_AUPPeriodHelper_From_Future => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_From_Future");

    /// <summary>
    /// Object form of the from-future period key. It pairs with the from-past key that follows.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_From_FutureObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_From_Future");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_From_Past</c></summary>
    public static string Ids_AUPPeriodHelper_From_Past => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_From_Past");

    /// <summary>
    /// Object form of the from-past period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_From_PastObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_From_Past");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_Yesterday</c></summary>
    public static string Ids_AUPPeriodHelper_Yesterday => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_Yesterday");

    /// <summary>
    /// Object form of the yesterday period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_YesterdayObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_Yesterday");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_Tomorrow</c></summary>
    public static string Ids_AUPPeriodHelper_Tomorrow => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_Tomorrow");

    /// <summary>
    /// Object form of the tomorrow period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_TomorrowObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_Tomorrow");
	
/// <summary>ID: <c>ids_AUPPeriodHelper_EndOfDay</c></summary>
    public static string Ids_AUPPeriodHelper_EndOfDay => ATResourceServices.GetString("UserPresence", "ids_AUPPeriodHelper_EndOfDay");

    /// <summary>
    /// Object form of the end-of-day period key.
    /// </summary>
    public static ATResourceString Ids_AUPPeriodHelper_EndOfDayObj => new ATResourceString("UserPresence", "ids_AUPPeriodHelper_EndOfDay");
	
/// <summary>ID: <c>ids_descrLogCategoryCalendarCategory</c></summary>
    public static string Ids_DescrLogCategoryCalendarCategory => ATResourceServices.GetString("UserPresence", "ids_descrLogCategoryCalendarCategory");

    /// <summary>
    /// Object form of the calendar category log description key.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryCalendarCategoryObj => new ATResourceString("UserPresence", "ids_descrLogCategoryCalendarCategory");
	
/// <summary>ID: <c>ids_descrLogCategoryCalendarSyncOffice365</c></summary>
    public static string Ids_DescrLogCategoryCalendarSyncOffice365 => ATResourceServices.GetString("UserPresence", "ids_descrLogCategoryCalendarSyncOffice365");

    /// <summary>
    /// Object form of the Office365 sync log description key.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryCalendarSyncOffice365Obj => new ATResourceString("UserPresence", "ids_descrLogCategoryCalendarSyncOffice365");
	
/// <summary>ID: <c>ids_descrLogCategoryCalendarSyncExchange</c></summary>
    public static string Ids_DescrLogCategoryCalendarSyncExchange => ATResourceServices.GetString("UserPresence", "ids_descrLogCategoryCalendarSyncExchange");

    /// <summary>
    /// Object form of the Exchange sync log description key.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryCalendarSyncExchangeObj => new ATResourceString("UserPresence", "ids_descrLogCategoryCalendarSyncExchange");
	
/// <summary>ID: <c>ids_BlockedText</c></summary>
    public static string Ids_BlockedText => ATResourceServices.GetString("UserPresence", "ids_BlockedText");

    /// <summary>
    /// Object form of ids_BlockedText. It takes no arguments.
    /// </summary>
    public static ATResourceString Ids_BlockedTextObj => new ATResourceString("UserPresence", "ids_BlockedText");
	
/// <summary>ID: <c>ids_descrLogCategoryCalendarDb</c></summary>
    public static string Ids_DescrLogCategoryCalendarDb => ATResourceServices.GetString("UserPresence", "ids_descrLogCategoryCalendarDb");

    /// <summary>
    /// Object form of the calendar database log description key.
    /// </summary>
    public static ATResourceString Ids_DescrLogCategoryCalendarDbObj => new ATResourceString("UserPresence", "ids_descrLogCategoryCalendarDb");

    /// <summary>ID: <c>ids_MsTeamsStatusText</c></summary>
    public static string Ids_MsTeamsStatusText => ATResourceServices.GetString("UserPresence", "ids_MsTeamsStatusText");

    /// <summary>
    /// Object form of ids_MsTeamsStatusText, the last pair in the class. Any new key is added after
    /// it using the same two-member pattern.
    /// </summary>
    public static ATResourceString Ids_MsTeamsStatusTextObj => new ATResourceString("UserPresence", "ids_MsTeamsStatusText");
	}
}
