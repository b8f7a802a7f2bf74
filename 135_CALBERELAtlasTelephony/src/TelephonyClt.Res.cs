/*
 * Exposes localized texts from the TelephonyCltExport resource table as static members, each bound
 * to one fixed key. Every key appears twice: a string member calls ATResourceServices.GetString,
 * or ATResourceServices.Format when it takes arguments, and returns text at once. An Obj member
 * instead constructs an ATResourceString from the same table name, key and arguments. Nothing is
 * cached or shared, and no member calls another, so members can be read in any order. Each read or
 * call does its own lookup or builds a new object.
 */
namespace CALBEREL.Atlas.Telephony {
    using CALBEREL.Atlas.Resource;
    
    
    /// <summary>
    /// Has no fields and no state, and every member is static. Members differ only in their key
    /// literal and argument count. Adding a key therefore means adding a matching pair, a string
    /// member and an Obj member, both with the identical key text, so callers of either form see
    /// the same entry.
    /// </summary>
    internal sealed class ResX {
        
        /// <summary>
        /// Takes no arguments, so it uses GetString rather than Format. The getter looks the key up
        /// again on every read. A caller that stores the returned string keeps the text as it was
        /// at that moment.
        /// </summary>
        public static string Ids_Ex_QueryConfig {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_QueryConfig");
            }
        }
        
        /// <summary>
        /// Constructs a new ATResourceString on every read from the same table name and key as the
        /// string property above. Two reads therefore return two distinct instances, and comparing
        /// them by reference is always false.
        /// </summary>
        public static ATResourceString Ids_Ex_QueryConfigObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_QueryConfig");
            }
        }
        
        /// <summary>
        /// Forwards arg0 unchanged as the only argument to Format. Because the parameter is object,
        /// passing a value type such as an int boxes it before the call.
        /// </summary>
        public static string Ids_Ex_InternalErrorFunction(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_InternalErrorFunction", arg0);
        }
        
        /// <summary>
        /// Hands arg0 to the ATResourceString constructor at this call, so the object carries
        /// whatever was passed here. Nothing in this class can replace that argument afterwards.
        /// </summary>
        public static ATResourceString Ids_Ex_InternalErrorFunctionObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_InternalErrorFunction", arg0);
        }
        
        /// <summary>
        /// The key literal keeps the upper-case tail of the property name, ids_err_OUTOFSERVICE.
        /// Lookups use this literal exactly as written, and renaming the property does not affect
        /// the lookup.
        /// </summary>
        public static string Ids_Err_OUTOFSERVICE {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_OUTOFSERVICE");
            }
        }
        
        /// <summary>
        /// Twin of the string property above and built from the identical key. If one literal is
        /// edited, the other must be edited too, or the two forms will resolve different entries.
        /// </summary>
        public static ATResourceString Ids_Err_OUTOFSERVICEObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_OUTOFSERVICE");
            }
        }
        
        /// <summary>
        /// Plain command label. The TT-suffixed member with a similar name further down uses the
        /// separate key ids_cmd_SwapHoldTT, so each needs its own resource entry.
        /// </summary>
        public static string Ids_Cmd_SwapHold {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHold");
            }
        }
        
        /// <summary>
        /// Returns a new object per read that wraps the ids_cmd_SwapHold key without resolving it
        /// here.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHold");
            }
        }
        
        /// <summary>
        /// Forwards four arguments to Format in the order arg0, arg1, arg2, arg3. Their position,
        /// not their name, decides which slot each fills. For example, a call with (a, b, c, d)
        /// reaches Format as a, b, c, d. Swapping two values at a call site swaps them in the
        /// result without any error.
        /// </summary>
        public static string Ids_Ex_config_DialParamConfigDataFailed(object arg0, object arg1, object arg2, object arg3) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamConfigDataFailed", arg0, arg1, arg2, arg3);
        }
        
        /// <summary>
        /// Must keep the same four parameters in the same order as the string form above. Otherwise
        /// one call site would produce different argument sequences depending on which form it
        /// used.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamConfigDataFailedObj(object arg0, object arg1, object arg2, object arg3) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamConfigDataFailed", arg0, arg1, arg2, arg3);
        }
        
        /// <summary>
        /// Single-argument Format call. The key carries the config_ segment, which distinguishes it
        /// from ids_ex_VirtualLineDynConfig below.
        /// </summary>
        public static string Ids_Ex_config_VirtualLineAutoConfigEmpty(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_VirtualLineAutoConfigEmpty", arg0);
        }
        
        /// <summary>
        /// Wraps the same key and arg0 in a new ATResourceString instead of formatting it now.
        /// </summary>
        public static ATResourceString Ids_Ex_config_VirtualLineAutoConfigEmptyObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_VirtualLineAutoConfigEmpty", arg0);
        }
        
        /// <summary>
        /// Argument-free label, read afresh from the table on each access.
        /// </summary>
        public static string Ids_Cmd_AgentBusy {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentBusy");
            }
        }
        
        /// <summary>
        /// Each read yields a new instance, so holding one reference does not track later reads.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentBusyObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentBusy");
            }
        }
        
        /// <summary>
        /// Label for the conference member unhide command. Its TT twin further down uses the key
        /// ids_cmd_ConferenceMemberUnhideTT.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberUnhide {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnhide");
            }
        }
        
        /// <summary>
        /// Object form of the unhide label, built from the same key.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberUnhideObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnhide");
            }
        }
        
        /// <summary>
        /// Resolves the TT variant of the drop signalling label. The plain variant,
        /// ids_cmd_DropSignalling, is a separate entry further down.
        /// </summary>
        public static string Ids_Cmd_DropSignallingTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DropSignallingTT");
            }
        }
        
        /// <summary>
        /// Object twin bound to ids_cmd_DropSignallingTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DropSignallingTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DropSignallingTT");
            }
        }
        
        /// <summary>
        /// Passes exactly one value, arg0, to Format. The caller decides what that value is, and
        /// any object, including a boxed number, is accepted.
        /// </summary>
        public static string Ids_Ex_TapiLineNotFound(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_TapiLineNotFound", arg0);
        }
        
        /// <summary>
        /// Carries the same key and the single argument in an ATResourceString.
        /// </summary>
        public static ATResourceString Ids_Ex_TapiLineNotFoundObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_TapiLineNotFound", arg0);
        }
        
        /// <summary>
        /// Takes no arguments, so the resolved text cannot include a particular dial-in number. Any
        /// detail has to be added by the caller.
        /// </summary>
        public static string Ids_Ex_config_ValidationCallcenterNotUniqueDialInNo {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationCallcenterNotUniqueDialInNo");
            }
        }
        
        /// <summary>
        /// Object twin of the validation message above, again without arguments.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationCallcenterNotUniqueDialInNoObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationCallcenterNotUniqueDialInNo");
            }
        }
        
        /// <summary>
        /// One-argument formatted message under the config_ segment of keys.
        /// </summary>
        public static string Ids_Ex_config_AutoConfig(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_AutoConfig", arg0);
        }
        
        /// <summary>
        /// Builds an ATResourceString around ids_ex_config_AutoConfig and arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_AutoConfigObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_AutoConfig", arg0);
        }
        
        /// <summary>
        /// TT-suffixed agent logoff label. The plain label, ids_cmd_AgentLogoff, sits near the end
        /// of the class.
        /// </summary>
        public static string Ids_Cmd_AgentLogoffTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentLogoffTT");
            }
        }
        
        /// <summary>
        /// Object twin with the identical TT key.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentLogoffTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentLogoffTT");
            }
        }
        
        /// <summary>
        /// The property name starts with a capital E, but the key literal is ids_emptyDatas with a
        /// lower-case e. The lookup uses only the literal, so its spelling and case must stay as
        /// they are.
        /// </summary>
        public static string Ids_EmptyDatas {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_emptyDatas");
            }
        }
        
        /// <summary>
        /// Uses the same lower-case ids_emptyDatas literal as the string property. The two literals
        /// must stay identical.
        /// </summary>
        public static ATResourceString Ids_EmptyDatasObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_emptyDatas");
            }
        }
        
        /// <summary>
        /// Blind transfer command label, resolved on each read.
        /// </summary>
        public static string Ids_Cmd_BlindTransfer {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_BlindTransfer");
            }
        }
        
        /// <summary>
        /// Object twin of the blind transfer label.
        /// </summary>
        public static ATResourceString Ids_Cmd_BlindTransferObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_BlindTransfer");
            }
        }
        
        /// <summary>
        /// Key in the upper-case ids_err_ASSISTED_ family, one of several members with that prefix
        /// in this class.
        /// </summary>
        public static string Ids_Err_ASSISTED_FAILED {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_FAILED");
            }
        }
        
        /// <summary>
        /// Object twin; the literal repeats the upper-case spelling exactly.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_FAILEDObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_FAILED");
            }
        }
        
        /// <summary>
        /// Argument-free exception text looked up under ids_ex_Disconnected.
        /// </summary>
        public static string Ids_Ex_Disconnected {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_Disconnected");
            }
        }
        
        /// <summary>
        /// New ATResourceString per read for the same key.
        /// </summary>
        public static ATResourceString Ids_Ex_DisconnectedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_Disconnected");
            }
        }
        
        /// <summary>
        /// Validation message without arguments, so it names no particular line or GUID value.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineNoPBXGuid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineNoPBXGuid");
            }
        }
        
        /// <summary>
        /// Object twin of the validation message above.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineNoPBXGuidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineNoPBXGuid");
            }
        }
        
        /// <summary>
        /// TT-suffixed hold label. The plain hold label uses the separate key ids_cmd_Hold.
        /// </summary>
        public static string Ids_Cmd_HoldTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_HoldTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_HoldTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_HoldTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_HoldTT");
            }
        }
        
        /// <summary>
        /// One of several PBX state labels: Started, Started_WithWarnings, Started_WithLineErrors,
        /// Stopped, Stopped_Error, Disabled and Unknown. Each uses its own key, and none takes
        /// arguments.
        /// </summary>
        public static string Ids_PBXState_Started_WithWarnings {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Started_WithWarnings");
            }
        }
        
        /// <summary>
        /// Object form of the started-with-warnings state label.
        /// </summary>
        public static ATResourceString Ids_PBXState_Started_WithWarningsObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Started_WithWarnings");
            }
        }
        
        /// <summary>
        /// Another upper-case ids_err_ASSISTED_ key. Its text is fixed because no arguments are
        /// passed.
        /// </summary>
        public static string Ids_Err_ASSISTED_CONNECT_FAILED {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_CONNECT_FAILED");
            }
        }
        
        /// <summary>
        /// Object twin with the identical literal.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_CONNECT_FAILEDObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_CONNECT_FAILED");
            }
        }
        
        /// <summary>
        /// Argument-free validation message, fetched from the table on every read.
        /// </summary>
        public static string Ids_Ex_config_ValidationDefaultPBXLineVarConfigMissing {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationDefaultPBXLineVarConfigMissing");
            }
        }
        
        /// <summary>
        /// Builds a new object from the same validation key on every access.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationDefaultPBXLineVarConfigMissingObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationDefaultPBXLineVarConfigMissing");
            }
        }
        
        /// <summary>
        /// Label keyed ids_cmd_ConsultationReleaseDrop, distinct from both
        /// ids_cmd_ConsultationRelease and ids_cmd_ConsultationReleaseTT.
        /// </summary>
        public static string Ids_Cmd_ConsultationReleaseDrop {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationReleaseDrop");
            }
        }
        
        /// <summary>
        /// Object twin for the release-drop label.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationReleaseDropObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationReleaseDrop");
            }
        }
        
        /// <summary>
        /// Plain exception text with no arguments.
        /// </summary>
        public static string Ids_Ex_LineInvalid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_LineInvalid");
            }
        }
        
        /// <summary>
        /// Object form of ids_ex_LineInvalid.
        /// </summary>
        public static ATResourceString Ids_Ex_LineInvalidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_LineInvalid");
            }
        }
        
        /// <summary>
        /// Conference room unmute-all label. Its TT variant, ids_cmd_ConferenceRoomUnmuteAllTT,
        /// appears further down.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomUnmuteAll {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnmuteAll");
            }
        }
        
        /// <summary>
        /// Object twin of the unmute-all label.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomUnmuteAllObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnmuteAll");
            }
        }
        
        /// <summary>
        /// Formats ids_ex_AsyncTimeout with one argument. For example, passing 30 boxes the int and
        /// reaches Format as the single value 30.
        /// </summary>
        public static string Ids_Ex_AsyncTimeout(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_AsyncTimeout", arg0);
        }
        
        /// <summary>
        /// Holds the timeout key and arg0 in a new ATResourceString.
        /// </summary>
        public static ATResourceString Ids_Ex_AsyncTimeoutObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_AsyncTimeout", arg0);
        }
        
        /// <summary>
        /// Label for dialing digits; the TT form uses the separate key ids_cmd_DialDigitsTT.
        /// </summary>
        public static string Ids_Cmd_DialDigits {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DialDigits");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DialDigits.
        /// </summary>
        public static ATResourceString Ids_Cmd_DialDigitsObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DialDigits");
            }
        }
        
        /// <summary>
        /// Two-argument Format call with arg0 before arg1. Calling it with (x, y) forwards exactly
        /// x then y, so the order at the call site matters. The key literal is spelled
        /// ids_ex_config_ConsoleIdentifiactionNotUnique and must stay character for character as
        /// written.
        /// </summary>
        public static string Ids_Ex_config_ConsoleIdentifiactionNotUnique(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ConsoleIdentifiactionNotUnique", arg0, arg1);
        }
        
        /// <summary>
        /// Uses the same literal spelling as the string form and forwards arg0 and arg1 in the same
        /// order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ConsoleIdentifiactionNotUniqueObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ConsoleIdentifiactionNotUnique", arg0, arg1);
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key with no arguments.
        /// </summary>
        public static string Ids_Err_ASSISTED_VERIFY {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_VERIFY");
            }
        }
        
        /// <summary>
        /// Object twin of the key above.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_VERIFYObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_VERIFY");
            }
        }
        
        /// <summary>
        /// Validation text in the PBXLine family; it takes no arguments, so it cannot name the line
        /// involved.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineMXPMove {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineMXPMove");
            }
        }
        
        /// <summary>
        /// Object twin of the validation text above.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineMXPMoveObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineMXPMove");
            }
        }
        
        /// <summary>
        /// Plain consultation label; its TT form is ids_cmd_ConsultationTT.
        /// </summary>
        public static string Ids_Cmd_Consultation {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Consultation");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Consultation.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Consultation");
            }
        }
        
        /// <summary>
        /// Unhold label, resolved on each read.
        /// </summary>
        public static string Ids_Cmd_Unhold {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Unhold");
            }
        }
        
        /// <summary>
        /// New ATResourceString each access for ids_cmd_Unhold.
        /// </summary>
        public static ATResourceString Ids_Cmd_UnholdObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Unhold");
            }
        }
        
        /// <summary>
        /// One-argument message. It has no config_ segment, unlike the config_ keys in this class,
        /// so the two families cannot be swapped by changing only the prefix.
        /// </summary>
        public static string Ids_Ex_VirtualLineDynConfig(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_VirtualLineDynConfig", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_VirtualLineDynConfigObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_VirtualLineDynConfig", arg0);
        }
        
        /// <summary>
        /// Argument-free call-state exception text under the call_ segment of keys.
        /// </summary>
        public static string Ids_Ex_call_InvalidState {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_InvalidState");
            }
        }
        
        /// <summary>
        /// Object form of ids_ex_call_InvalidState.
        /// </summary>
        public static ATResourceString Ids_Ex_call_InvalidStateObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_InvalidState");
            }
        }
        
        /// <summary>
        /// PBX validation message without arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXChangeType {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXChangeType");
            }
        }
        
        /// <summary>
        /// Object twin for the PBX type-change validation key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXChangeTypeObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXChangeType");
            }
        }
        
        /// <summary>
        /// TT variant of the room lock label. The plain label is ids_cmd_ConferenceRoomLock, near
        /// the end of the class.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomLockTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomLockTT");
            }
        }
        
        /// <summary>
        /// Object twin of ids_cmd_ConferenceRoomLockTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomLockTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomLockTT");
            }
        }
        
        /// <summary>
        /// TT variant of the member remove label. The plain label, ids_cmd_ConferenceMemberRemove,
        /// is a separate key.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberRemoveTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberRemoveTT");
            }
        }
        
        /// <summary>
        /// Object twin for the remove TT key.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberRemoveTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberRemoveTT");
            }
        }
        
        /// <summary>
        /// Plain member add label. Two other keys, ids_cmd_ConferenceMemberAddTT and
        /// ids_cmd_SetupConferenceMemberAdd, also start with a member-add wording but are separate
        /// entries.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberAdd {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberAdd");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberAdd.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberAddObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberAdd");
            }
        }
        
        /// <summary>
        /// TT variant of the member mute label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberMuteTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberMuteTT");
            }
        }
        
        /// <summary>
        /// Object twin for the mute TT key.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberMuteTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberMuteTT");
            }
        }
        
        /// <summary>
        /// TT variant of the redirect label; the plain label is ids_cmd_Redirect.
        /// </summary>
        public static string Ids_Cmd_RedirectTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_RedirectTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_RedirectTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_RedirectTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_RedirectTT");
            }
        }
        
        /// <summary>
        /// One of several audio device labels: DefaultCommunication, DefaultConsole,
        /// DefaultDisabled and Custom. Each is a separate argument-free key.
        /// </summary>
        public static string Ids_AudioDeviceDefaultCommunication {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioDeviceDefaultCommunication");
            }
        }
        
        /// <summary>
        /// Object form of the default communication device label.
        /// </summary>
        public static ATResourceString Ids_AudioDeviceDefaultCommunicationObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioDeviceDefaultCommunication");
            }
        }
        
        /// <summary>
        /// Audio configuration label under ids_AudioConfigRingToneOff. Note the capitalised segment
        /// after ids_, unlike the lower-case ids_cmd_ and ids_ex_ keys.
        /// </summary>
        public static string Ids_AudioConfigRingToneOff {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioConfigRingToneOff");
            }
        }
        
        /// <summary>
        /// Object twin with the identical mixed-case literal.
        /// </summary>
        public static ATResourceString Ids_AudioConfigRingToneOffObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioConfigRingToneOff");
            }
        }
        
        /// <summary>
        /// Exception text without arguments for the virtual line key.
        /// </summary>
        public static string Ids_Ex_VirtualLineDeinitialized {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_VirtualLineDeinitialized");
            }
        }
        
        /// <summary>
        /// New ATResourceString per read for ids_ex_VirtualLineDeinitialized.
        /// </summary>
        public static ATResourceString Ids_Ex_VirtualLineDeinitializedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_VirtualLineDeinitialized");
            }
        }
        
        /// <summary>
        /// TT variant of the swap-hold-unknown label. There are three swap-hold keys, plain,
        /// Unknown and Held, each with its own TT form.
        /// </summary>
        public static string Ids_Cmd_SwapHoldUnknownTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHoldUnknownTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SwapHoldUnknownTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldUnknownTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHoldUnknownTT");
            }
        }
        
        /// <summary>
        /// Setup conference label; its TT form is ids_cmd_SetupConferenceTT.
        /// </summary>
        public static string Ids_Cmd_SetupConference {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SetupConference");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SetupConference.
        /// </summary>
        public static ATResourceString Ids_Cmd_SetupConferenceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SetupConference");
            }
        }
        
        /// <summary>
        /// Dial-or-make-call label, looked up on every read.
        /// </summary>
        public static string Ids_Cmd_DialOrMakeCall {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DialOrMakeCall");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DialOrMakeCall.
        /// </summary>
        public static ATResourceString Ids_Cmd_DialOrMakeCallObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DialOrMakeCall");
            }
        }
        
        /// <summary>
        /// Consultation release label, separate from the Drop and TT variants.
        /// </summary>
        public static string Ids_Cmd_ConsultationRelease {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationRelease");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationRelease.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationReleaseObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationRelease");
            }
        }
        
        /// <summary>
        /// PBX state label for the disabled state. It differs from ids_PBXLineState_Disabled, which
        /// belongs to the line-state family.
        /// </summary>
        public static string Ids_PBXState_Disabled {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Disabled");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Disabled.
        /// </summary>
        public static ATResourceString Ids_PBXState_DisabledObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Disabled");
            }
        }
        
        /// <summary>
        /// Argument-free config message for the virtual line child index.
        /// </summary>
        public static string Ids_Ex_config_VirtualLineChildIndex {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_VirtualLineChildIndex");
            }
        }
        
        /// <summary>
        /// Object twin of the child-index message.
        /// </summary>
        public static ATResourceString Ids_Ex_config_VirtualLineChildIndexObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_VirtualLineChildIndex");
            }
        }
        
        /// <summary>
        /// Line state label. Like the other ids_PBXLineState_ keys, it takes no arguments.
        /// </summary>
        public static string Ids_PBXLineState_Disabled {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Disabled");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Disabled.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_DisabledObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Disabled");
            }
        }
        
        /// <summary>
        /// Line state label for the open-pending state.
        /// </summary>
        public static string Ids_PBXLineState_OpenPending {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_OpenPending");
            }
        }
        
        /// <summary>
        /// Object twin for the open-pending state key.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_OpenPendingObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_OpenPending");
            }
        }
        
        /// <summary>
        /// TT variant of the mute label; the plain form is ids_cmd_Mute.
        /// </summary>
        public static string Ids_Cmd_MuteTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_MuteTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_MuteTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_MuteTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_MuteTT");
            }
        }
        
        /// <summary>
        /// Log message formatted with one argument under the log_clt_ segment. It returns the
        /// finished string, so it can be passed to a logger directly.
        /// </summary>
        public static string Ids_Log_clt_EventHandler(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_log_clt_EventHandler", arg0);
        }
        
        /// <summary>
        /// Object twin that keeps arg0 with the log key instead of formatting it.
        /// </summary>
        public static ATResourceString Ids_Log_clt_EventHandlerObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_log_clt_EventHandler", arg0);
        }
        
        /// <summary>
        /// TT form of the member add label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberAddTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberAddTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberAddTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberAddTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberAddTT");
            }
        }
        
        /// <summary>
        /// TT form of the room unlock label.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomUnlockTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnlockTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomUnlockTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomUnlockTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnlockTT");
            }
        }
        
        /// <summary>
        /// PBX state label for the started state, without warnings or line errors, which have their
        /// own keys.
        /// </summary>
        public static string Ids_PBXState_Started {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Started");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Started.
        /// </summary>
        public static ATResourceString Ids_PBXState_StartedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Started");
            }
        }
        
        /// <summary>
        /// Validation message with one argument. For example, passing a field label as arg0
        /// forwards that label to Format as the only value.
        /// </summary>
        public static string Ids_Ex_config_ValidationNotNumeric(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationNotNumeric", arg0);
        }
        
        /// <summary>
        /// Object twin carrying the same single argument.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationNotNumericObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationNotNumeric", arg0);
        }
        
        /// <summary>
        /// Plain drop label; ids_cmd_DropTT, ids_cmd_DropHoldTT and the DropSignalling pair are
        /// separate keys.
        /// </summary>
        public static string Ids_Cmd_Drop {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Drop");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Drop.
        /// </summary>
        public static ATResourceString Ids_Cmd_DropObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Drop");
            }
        }
        
        /// <summary>
        /// Exception text for an invalid virtual line, distinct from ids_ex_LineInvalid.
        /// </summary>
        public static string Ids_Ex_VirtualLineInvalid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_VirtualLineInvalid");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_VirtualLineInvalid.
        /// </summary>
        public static ATResourceString Ids_Ex_VirtualLineInvalidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_VirtualLineInvalid");
            }
        }
        
        /// <summary>
        /// PBX validation message with no arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXNoLogPath {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXNoLogPath");
            }
        }
        
        /// <summary>
        /// Object twin of the log-path validation key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXNoLogPathObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXNoLogPath");
            }
        }
        
        /// <summary>
        /// Virtual line validation message without arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationVirtualLineWrongPrimaryLine {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationVirtualLineWrongPrimaryLine");
            }
        }
        
        /// <summary>
        /// Object twin of the primary-line validation key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationVirtualLineWrongPrimaryLineObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationVirtualLineWrongPrimaryLine");
            }
        }
        
        /// <summary>
        /// Plain stopped state label; the error variant is ids_PBXState_Stopped_Error.
        /// </summary>
        public static string Ids_PBXState_Stopped {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Stopped");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Stopped.
        /// </summary>
        public static ATResourceString Ids_PBXState_StoppedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Stopped");
            }
        }
        
        /// <summary>
        /// Plain room mute-all label; its TT form appears further down.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomMuteAll {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomMuteAll");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomMuteAll.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomMuteAllObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomMuteAll");
            }
        }
        
        /// <summary>
        /// TT form of the unmute label; the plain key is ids_cmd_Unmute.
        /// </summary>
        public static string Ids_Cmd_UnmuteTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_UnmuteTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_UnmuteTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_UnmuteTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_UnmuteTT");
            }
        }
        
        /// <summary>
        /// Agent ready label, one of the agent state commands: Ready, NotReady, Busy, Working,
        /// Login and Logoff, each with a TT form.
        /// </summary>
        public static string Ids_Cmd_AgentReady {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentReady");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentReady.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentReadyObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentReady");
            }
        }
        
        /// <summary>
        /// TT form of the drop label.
        /// </summary>
        public static string Ids_Cmd_DropTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DropTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DropTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DropTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DropTT");
            }
        }
        
        /// <summary>
        /// Two-argument message with arg0 first and arg1 second. It sits beside the four-argument
        /// ids_ex_config_DialParamConfigDataFailed; the two keys differ in both name and argument
        /// count.
        /// </summary>
        public static string Ids_Ex_config_DialParamConfigDataInvalid(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamConfigDataInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin; both arguments are passed to the constructor in the same order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamConfigDataInvalidObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamConfigDataInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Exception text under the sec_ segment, with no arguments.
        /// </summary>
        public static string Ids_Ex_sec_Failed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_sec_Failed");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_sec_Failed.
        /// </summary>
        public static ATResourceString Ids_Ex_sec_FailedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_sec_Failed");
            }
        }
        
        /// <summary>
        /// TT form of the member hide label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberHideTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberHideTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberHideTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberHideTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberHideTT");
            }
        }
        
        /// <summary>
        /// Device name label. The AnyDevice_Name_ family holds Softphone, SoftphoneMobile,
        /// SoftphoneDesktop, HomeOffice, Office and Mobile, all without arguments.
        /// </summary>
        public static string Ids_AnyDevice_Name_Softphone {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_Softphone");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_Softphone.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_SoftphoneObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_Softphone");
            }
        }
        
        /// <summary>
        /// Call exception text without arguments.
        /// </summary>
        public static string Ids_Ex_call_LineNotOnhook {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_LineNotOnhook");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_call_LineNotOnhook.
        /// </summary>
        public static ATResourceString Ids_Ex_call_LineNotOnhookObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_LineNotOnhook");
            }
        }
        
        /// <summary>
        /// TT form of the consultation transfer label.
        /// </summary>
        public static string Ids_Cmd_ConsultationTransferTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationTransferTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationTransferTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationTransferTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationTransferTT");
            }
        }
        
        /// <summary>
        /// Client exception text without arguments; the related TCP connect message,
        /// ids_ex_clt_TcpConnectFailed, takes one argument.
        /// </summary>
        public static string Ids_Ex_clt_TcpReadFailed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_clt_TcpReadFailed");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_clt_TcpReadFailed.
        /// </summary>
        public static ATResourceString Ids_Ex_clt_TcpReadFailedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_clt_TcpReadFailed");
            }
        }
        
        /// <summary>
        /// Argument-free call exception. The address variant, ids_ex_call_NoLineForAddress, takes
        /// one argument instead.
        /// </summary>
        public static string Ids_Ex_call_NoLineForUser {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_NoLineForUser");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_call_NoLineForUser.
        /// </summary>
        public static ATResourceString Ids_Ex_call_NoLineForUserObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_NoLineForUser");
            }
        }
        
        /// <summary>
        /// Line state label, separate from ids_PBXLineState_ErrorOutOfService and from
        /// ids_err_OUTOFSERVICE.
        /// </summary>
        public static string Ids_PBXLineState_OutOfService {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_OutOfService");
            }
        }
        
        /// <summary>
        /// Object twin for the out-of-service line state.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_OutOfServiceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_OutOfService");
            }
        }
        
        /// <summary>
        /// Custom audio device label.
        /// </summary>
        public static string Ids_AudioDeviceCustom {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioDeviceCustom");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AudioDeviceCustom.
        /// </summary>
        public static ATResourceString Ids_AudioDeviceCustomObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioDeviceCustom");
            }
        }
        
        /// <summary>
        /// PBX line validation text, separate from the NoPBXGuid key earlier.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineWrongPBXGuid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineWrongPBXGuid");
            }
        }
        
        /// <summary>
        /// Object twin of the wrong-PBX-GUID key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineWrongPBXGuidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineWrongPBXGuid");
            }
        }
        
        /// <summary>
        /// Argument-free exception text looked up under ids_ex_ThreadAbort.
        /// </summary>
        public static string Ids_Ex_ThreadAbort {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_ThreadAbort");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_ThreadAbort.
        /// </summary>
        public static ATResourceString Ids_Ex_ThreadAbortObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_ThreadAbort");
            }
        }
        
        /// <summary>
        /// Line state label for the unknown state. The PBX-level unknown label is the separate key
        /// ids_PBXState_Unknown.
        /// </summary>
        public static string Ids_PBXLineState_Unknown {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Unknown");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Unknown.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_UnknownObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Unknown");
            }
        }
        
        /// <summary>
        /// TT form of the plain swap-hold label.
        /// </summary>
        public static string Ids_Cmd_SwapHoldTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHoldTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SwapHoldTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHoldTT");
            }
        }
        
        /// <summary>
        /// Device name label in the AnyDevice_Name_ family.
        /// </summary>
        public static string Ids_AnyDevice_Name_SoftphoneMobile {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_SoftphoneMobile");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_SoftphoneMobile.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_SoftphoneMobileObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_SoftphoneMobile");
            }
        }
        
        /// <summary>
        /// Two-argument message under the line_ segment. Calling it with (line, reason) forwards
        /// exactly those two values in that order. It is a different key from the one-argument
        /// ids_ex_call_LineOutOfService.
        /// </summary>
        public static string Ids_Ex_line_OutOfService(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_line_OutOfService", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin; arg0 and arg1 keep their order.
        /// </summary>
        public static ATResourceString Ids_Ex_line_OutOfServiceObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_line_OutOfService", arg0, arg1);
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key without arguments.
        /// </summary>
        public static string Ids_Err_ASSISTED_PICKUP {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_PICKUP");
            }
        }
        
        /// <summary>
        /// Object twin with the same literal.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_PICKUPObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_PICKUP");
            }
        }
        
        /// <summary>
        /// TT form of the agent not-ready label.
        /// </summary>
        public static string Ids_Cmd_AgentNotReadyTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentNotReadyTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentNotReadyTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentNotReadyTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentNotReadyTT");
            }
        }
        
        /// <summary>
        /// Plain consultation transfer label.
        /// </summary>
        public static string Ids_Cmd_ConsultationTransfer {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationTransfer");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationTransfer.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationTransferObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationTransfer");
            }
        }
        
        /// <summary>
        /// One-argument message. Related one-argument messages are ids_ex_InvalidStateFunction and
        /// ids_ex_AlreadyCalledFunction.
        /// </summary>
        public static string Ids_Ex_InvalidOperation(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_InvalidOperation", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0 with the same key.
        /// </summary>
        public static ATResourceString Ids_Ex_InvalidOperationObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_InvalidOperation", arg0);
        }
        
        /// <summary>
        /// Argument-free call exception text.
        /// </summary>
        public static string Ids_Ex_call_Idle {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_Idle");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_call_Idle.
        /// </summary>
        public static ATResourceString Ids_Ex_call_IdleObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_Idle");
            }
        }
        
        /// <summary>
        /// Config message with no arguments, keyed ids_ex_config_TrkAccessCodeMissing; the literal
        /// must be kept exactly as written.
        /// </summary>
        public static string Ids_Ex_config_TrkAccessCodeMissing {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_TrkAccessCodeMissing");
            }
        }
        
        /// <summary>
        /// Object twin with the same literal.
        /// </summary>
        public static ATResourceString Ids_Ex_config_TrkAccessCodeMissingObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_TrkAccessCodeMissing");
            }
        }
        
        /// <summary>
        /// Audio configuration label, paired in style with ids_AudioConfigRingToneOff.
        /// </summary>
        public static string Ids_AudioConfigRingDeviceOff {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioConfigRingDeviceOff");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AudioConfigRingDeviceOff.
        /// </summary>
        public static ATResourceString Ids_AudioConfigRingDeviceOffObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioConfigRingDeviceOff");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key; it is separate from ids_err_ASSISTED_BUSY and
        /// ids_err_ASSISTED_DEST_FAILED.
        /// </summary>
        public static string Ids_Err_ASSISTED_DEST_BUSY {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_DEST_BUSY");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_ASSISTED_DEST_BUSY.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_DEST_BUSYObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_DEST_BUSY");
            }
        }
        
        /// <summary>
        /// Argument-free PBX exception text.
        /// </summary>
        public static string Ids_Ex_PBXUnknown {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_PBXUnknown");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_PBXUnknown.
        /// </summary>
        public static ATResourceString Ids_Ex_PBXUnknownObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_PBXUnknown");
            }
        }
        
        /// <summary>
        /// Log text without arguments. The failure variant, ids_log_clt_AutoReconnectFailed, takes
        /// one argument.
        /// </summary>
        public static string Ids_Log_clt_AutoReconnect {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_log_clt_AutoReconnect");
            }
        }
        
        /// <summary>
        /// Object twin of ids_log_clt_AutoReconnect.
        /// </summary>
        public static ATResourceString Ids_Log_clt_AutoReconnectObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_log_clt_AutoReconnect");
            }
        }
        
        /// <summary>
        /// Argument-free licence exception. The line-specific licence messages, ids_ex_LineNoLic
        /// and ids_ex_LineInvalidLic, each take one argument.
        /// </summary>
        public static string Ids_Ex_NoLicense {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_NoLicense");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_NoLicense.
        /// </summary>
        public static ATResourceString Ids_Ex_NoLicenseObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_NoLicense");
            }
        }
        
        /// <summary>
        /// Plain hold label.
        /// </summary>
        public static string Ids_Cmd_Hold {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Hold");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Hold.
        /// </summary>
        public static ATResourceString Ids_Cmd_HoldObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Hold");
            }
        }
        
        /// <summary>
        /// Call exception without arguments.
        /// </summary>
        public static string Ids_Ex_call_CancelPredictiveCallNotFound {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_CancelPredictiveCallNotFound");
            }
        }
        
        /// <summary>
        /// Object twin of the cancel-predictive key.
        /// </summary>
        public static ATResourceString Ids_Ex_call_CancelPredictiveCallNotFoundObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_CancelPredictiveCallNotFound");
            }
        }
        
        /// <summary>
        /// Plain consultation conference label.
        /// </summary>
        public static string Ids_Cmd_ConsultationConference {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationConference");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationConference.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationConferenceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationConference");
            }
        }
        
        /// <summary>
        /// Line state label combining the error and out-of-service states; it is separate from both
        /// ids_PBXLineState_Error and ids_PBXLineState_OutOfService.
        /// </summary>
        public static string Ids_PBXLineState_ErrorOutOfService {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_ErrorOutOfService");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_ErrorOutOfService.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_ErrorOutOfServiceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_ErrorOutOfService");
            }
        }
        
        /// <summary>
        /// Device name label in the AnyDevice_Name_ family.
        /// </summary>
        public static string Ids_AnyDevice_Name_HomeOffice {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_HomeOffice");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_HomeOffice.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_HomeOfficeObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_HomeOffice");
            }
        }
        
        /// <summary>
        /// TT form of the phone handover label.
        /// </summary>
        public static string Ids_Cmd_PhoneHandoverTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_PhoneHandoverTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_PhoneHandoverTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_PhoneHandoverTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_PhoneHandoverTT");
            }
        }
        
        /// <summary>
        /// One-argument Format call for an invalid-state message.
        /// </summary>
        public static string Ids_Ex_InvalidStateFunction(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_InvalidStateFunction", arg0);
        }
        
        /// <summary>
        /// Object twin carrying arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_InvalidStateFunctionObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_InvalidStateFunction", arg0);
        }
        
        /// <summary>
        /// One-argument licence message. The key literal is the short ids_ex_LineNoLic, which
        /// differs from ids_ex_NoLicense both in spelling and in taking an argument.
        /// </summary>
        public static string Ids_Ex_LineNoLic(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_LineNoLic", arg0);
        }
        
        /// <summary>
        /// Object twin of ids_ex_LineNoLic.
        /// </summary>
        public static ATResourceString Ids_Ex_LineNoLicObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_LineNoLic", arg0);
        }
        
        /// <summary>
        /// Argument-free exception text, separate from ids_ex_LineFeature further down.
        /// </summary>
        public static string Ids_Ex_LineFeatureType {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_LineFeatureType");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_LineFeatureType.
        /// </summary>
        public static ATResourceString Ids_Ex_LineFeatureTypeObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_LineFeatureType");
            }
        }
        
        /// <summary>
        /// TT form of the room mute-all label.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomMuteAllTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomMuteAllTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomMuteAllTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomMuteAllTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomMuteAllTT");
            }
        }
        
        /// <summary>
        /// Two-argument PBX start message. A call with (p, e) reaches Format as p then e.
        /// </summary>
        public static string Ids_Ex_PBXStart(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_PBXStart", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping the same two-argument order.
        /// </summary>
        public static ATResourceString Ids_Ex_PBXStartObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_PBXStart", arg0, arg1);
        }
        
        /// <summary>
        /// Default console audio device label.
        /// </summary>
        public static string Ids_AudioDeviceDefaultConsole {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioDeviceDefaultConsole");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AudioDeviceDefaultConsole.
        /// </summary>
        public static ATResourceString Ids_AudioDeviceDefaultConsoleObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioDeviceDefaultConsole");
            }
        }
        
        /// <summary>
        /// Plain error line state label.
        /// </summary>
        public static string Ids_PBXLineState_Error {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Error");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Error.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_ErrorObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Error");
            }
        }
        
        /// <summary>
        /// One-argument log text for a failed auto reconnect. The argument-free
        /// ids_log_clt_AutoReconnect is a separate key.
        /// </summary>
        public static string Ids_Log_clt_AutoReconnectFailed(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_log_clt_AutoReconnectFailed", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Log_clt_AutoReconnectFailedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_log_clt_AutoReconnectFailed", arg0);
        }
        
        /// <summary>
        /// One-argument licence message, separate from ids_ex_LineNoLic.
        /// </summary>
        public static string Ids_Ex_LineInvalidLic(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_LineInvalidLic", arg0);
        }
        
        /// <summary>
        /// Object twin of ids_ex_LineInvalidLic.
        /// </summary>
        public static ATResourceString Ids_Ex_LineInvalidLicObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_LineInvalidLic", arg0);
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key without arguments.
        /// </summary>
        public static string Ids_Err_ASSISTED_BUSY {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_BUSY");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_ASSISTED_BUSY.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_BUSYObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_BUSY");
            }
        }
        
        /// <summary>
        /// Line state label keyed with a trailing _PBX, distinct from plain
        /// ids_PBXLineState_Disabled.
        /// </summary>
        public static string Ids_PBXLineState_Disabled_PBX {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Disabled_PBX");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Disabled_PBX.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_Disabled_PBXObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Disabled_PBX");
            }
        }
        
        /// <summary>
        /// Virtual line validation message without arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationVirtualLineNoParentGuid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationVirtualLineNoParentGuid");
            }
        }
        
        /// <summary>
        /// Object twin of the no-parent-GUID key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationVirtualLineNoParentGuidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationVirtualLineNoParentGuid");
            }
        }
        
        /// <summary>
        /// Three-argument validation message, forwarded as arg0, arg1, arg2. For example, a call
        /// with (field, 1, 10) boxes both ints and reaches Format as field, 1, 10 in that order.
        /// Swapping the bounds at the call site would swap them in the output.
        /// </summary>
        public static string Ids_Ex_config_ValidationNotInRange(object arg0, object arg1, object arg2) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationNotInRange", arg0, arg1, arg2);
        }
        
        /// <summary>
        /// Object twin; its three parameters must stay in the same order as the string form.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationNotInRangeObj(object arg0, object arg1, object arg2) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationNotInRange", arg0, arg1, arg2);
        }
        
        /// <summary>
        /// Plain mute label.
        /// </summary>
        public static string Ids_Cmd_Mute {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Mute");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Mute.
        /// </summary>
        public static ATResourceString Ids_Cmd_MuteObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Mute");
            }
        }
        
        /// <summary>
        /// TT form of the member unmute label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberUnmuteTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnmuteTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberUnmuteTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberUnmuteTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnmuteTT");
            }
        }
        
        /// <summary>
        /// One-argument client message under the clt_ segment, separate from
        /// ids_ex_clt_TelephonyRemotingFailed.
        /// </summary>
        public static string Ids_Ex_clt_TelephonyRemotingObjectFailed(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_clt_TelephonyRemotingObjectFailed", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_clt_TelephonyRemotingObjectFailedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_clt_TelephonyRemotingObjectFailed", arg0);
        }
        
        /// <summary>
        /// One-argument config message; ids_ex_config_ObjectNotFound is its separate counterpart.
        /// </summary>
        public static string Ids_Ex_config_ObjectExists(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ObjectExists", arg0);
        }
        
        /// <summary>
        /// Object twin of ids_ex_config_ObjectExists.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ObjectExistsObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ObjectExists", arg0);
        }
        
        /// <summary>
        /// One-argument call message, distinct from the two-argument ids_ex_line_OutOfService.
        /// </summary>
        public static string Ids_Ex_call_LineOutOfService(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_call_LineOutOfService", arg0);
        }
        
        /// <summary>
        /// Object twin carrying the single argument.
        /// </summary>
        public static ATResourceString Ids_Ex_call_LineOutOfServiceObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_call_LineOutOfService", arg0);
        }
        
        /// <summary>
        /// Plain answer label.
        /// </summary>
        public static string Ids_Cmd_Answer {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Answer");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Answer.
        /// </summary>
        public static ATResourceString Ids_Cmd_AnswerObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Answer");
            }
        }
        
        /// <summary>
        /// Two-argument client message. Callers must pass the two values in the order the resource
        /// entry expects, because Format receives them only by position.
        /// </summary>
        public static string Ids_Ex_clt_TelephonyVersionInvalid(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_clt_TelephonyVersionInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping arg0 and arg1 in order.
        /// </summary>
        public static ATResourceString Ids_Ex_clt_TelephonyVersionInvalidObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_clt_TelephonyVersionInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Plain member remove label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberRemove {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberRemove");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberRemove.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberRemoveObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberRemove");
            }
        }
        
        /// <summary>
        /// One-argument config message for a line. The virtual line version,
        /// ids_ex_config_VirtualLineAutoConfigAmbiguous, is a separate key.
        /// </summary>
        public static string Ids_Ex_config_LineAutoConfigAmbiguous(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_LineAutoConfigAmbiguous", arg0);
        }
        
        /// <summary>
        /// Object twin of the line auto-config key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_LineAutoConfigAmbiguousObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_LineAutoConfigAmbiguous", arg0);
        }
        
        /// <summary>
        /// TT form of the member drop label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberDropTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberDropTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberDropTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberDropTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberDropTT");
            }
        }
        
        /// <summary>
        /// One-argument dial parameter message; the two-argument ids_ex_config_DialParamFailed is a
        /// separate key.
        /// </summary>
        public static string Ids_Ex_config_DialParamInvalid(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamInvalid", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamInvalidObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamInvalid", arg0);
        }
        
        /// <summary>
        /// Argument-free general exception text. The Softphone and AudioDevice variants further
        /// down are separate keys.
        /// </summary>
        public static string Ids_Ex_Common {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_Common");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_Common.
        /// </summary>
        public static ATResourceString Ids_Ex_CommonObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_Common");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ key without arguments.
        /// </summary>
        public static string Ids_Err_LINECLOSE {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_LINECLOSE");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_LINECLOSE.
        /// </summary>
        public static ATResourceString Ids_Err_LINECLOSEObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_LINECLOSE");
            }
        }
        
        /// <summary>
        /// Plain open line state label. The pending and restricted variants are separate keys.
        /// </summary>
        public static string Ids_PBXLineState_Open {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Open");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Open.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_OpenObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Open");
            }
        }
        
        /// <summary>
        /// Plain closed line state label; the dynamic variant is ids_PBXLineState_ClosedDynamic.
        /// </summary>
        public static string Ids_PBXLineState_Closed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_Closed");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_Closed.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_ClosedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_Closed");
            }
        }
        
        /// <summary>
        /// PBX line validation message, separate from ids_ex_config_ValidationPBXLineOnce.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineMXPOnce {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineMXPOnce");
            }
        }
        
        /// <summary>
        /// Object twin of the MXP-once key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineMXPOnceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineMXPOnce");
            }
        }
        
        /// <summary>
        /// TT form of the room unmute-all label.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomUnmuteAllTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnmuteAllTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomUnmuteAllTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomUnmuteAllTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnmuteAllTT");
            }
        }
        
        /// <summary>
        /// Plain member mute label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberMute {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberMute");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberMute.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberMuteObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberMute");
            }
        }
        
        /// <summary>
        /// TT form of the consultation conference label.
        /// </summary>
        public static string Ids_Cmd_ConsultationConferenceTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationConferenceTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationConferenceTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationConferenceTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationConferenceTT");
            }
        }
        
        /// <summary>
        /// TT form of the answer label.
        /// </summary>
        public static string Ids_Cmd_AnswerTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AnswerTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AnswerTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AnswerTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AnswerTT");
            }
        }
        
        /// <summary>
        /// PBX state label for started with line errors, distinct from the warnings variant.
        /// </summary>
        public static string Ids_PBXState_Started_WithLineErrors {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Started_WithLineErrors");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Started_WithLineErrors.
        /// </summary>
        public static ATResourceString Ids_PBXState_Started_WithLineErrorsObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Started_WithLineErrors");
            }
        }
        
        /// <summary>
        /// One-argument validation message, passing arg0 alone to Format.
        /// </summary>
        public static string Ids_Ex_config_ValidationNotEmpty(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationNotEmpty", arg0);
        }
        
        /// <summary>
        /// Object twin of ids_ex_config_ValidationNotEmpty.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationNotEmptyObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationNotEmpty", arg0);
        }
        
        /// <summary>
        /// One-argument call message. It differs from the argument-free ids_ex_call_NoLineForUser
        /// in that arg0 is passed along.
        /// </summary>
        public static string Ids_Ex_call_NoLineForAddress(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_call_NoLineForAddress", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_call_NoLineForAddressObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_call_NoLineForAddress", arg0);
        }
        
        /// <summary>
        /// Device name label in the AnyDevice_Name_ family.
        /// </summary>
        public static string Ids_AnyDevice_Name_Office {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_Office");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_Office.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_OfficeObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_Office");
            }
        }
        
        /// <summary>
        /// Argument-free validation message; the one-argument ids_ex_config_ValidationNameNotUnique
        /// is a separate key.
        /// </summary>
        public static string Ids_Ex_config_ValidationNoName {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationNoName");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_config_ValidationNoName.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationNoNameObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationNoName");
            }
        }
        
        /// <summary>
        /// Plain swap-hold-unknown label.
        /// </summary>
        public static string Ids_Cmd_SwapHoldUnknown {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHoldUnknown");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SwapHoldUnknown.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldUnknownObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHoldUnknown");
            }
        }
        
        /// <summary>
        /// PBX validation message without arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXNoDialParamGuid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXNoDialParamGuid");
            }
        }
        
        /// <summary>
        /// Object twin of the no-dial-param-GUID key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXNoDialParamGuidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXNoDialParamGuid");
            }
        }
        
        /// <summary>
        /// Two-argument message. It has a line-level sibling,
        /// ids_ex_config_DialParamDeleteDeniedPBXLine, which takes the same two arguments under a
        /// different key.
        /// </summary>
        public static string Ids_Ex_config_DialParamDeleteDeniedPBX(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamDeleteDeniedPBX", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping the two-argument order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamDeleteDeniedPBXObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamDeleteDeniedPBX", arg0, arg1);
        }
        
        /// <summary>
        /// Argument-free config message.
        /// </summary>
        public static string Ids_Ex_config_UserVirtualLineGuidConflict {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_UserVirtualLineGuidConflict");
            }
        }
        
        /// <summary>
        /// Object twin for the GUID conflict key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_UserVirtualLineGuidConflictObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_UserVirtualLineGuidConflict");
            }
        }
        
        /// <summary>
        /// One-argument validation message.
        /// </summary>
        public static string Ids_Ex_config_ValidationNameNotUnique(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationNameNotUnique", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationNameNotUniqueObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationNameNotUnique", arg0);
        }
        
        /// <summary>
        /// TT form of the setup conference label.
        /// </summary>
        public static string Ids_Cmd_SetupConferenceTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SetupConferenceTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SetupConferenceTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_SetupConferenceTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SetupConferenceTT");
            }
        }
        
        /// <summary>
        /// Two-argument message under the line_ segment. For example, a call with (line, code)
        /// reaches Format as line then code.
        /// </summary>
        public static string Ids_Ex_line_Close(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_line_Close", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin of ids_ex_line_Close.
        /// </summary>
        public static ATResourceString Ids_Ex_line_CloseObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_line_Close", arg0, arg1);
        }
        
        /// <summary>
        /// One-argument client remoting message. It is separate from the Object variant above and
        /// from the log_clt_ remoting entry further down.
        /// </summary>
        public static string Ids_Ex_clt_TelephonyRemotingFailed(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_clt_TelephonyRemotingFailed", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_clt_TelephonyRemotingFailedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_clt_TelephonyRemotingFailed", arg0);
        }
        
        /// <summary>
        /// TT form of the consultation release label.
        /// </summary>
        public static string Ids_Cmd_ConsultationReleaseTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationReleaseTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationReleaseTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationReleaseTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationReleaseTT");
            }
        }
        
        /// <summary>
        /// Argument-free validation message.
        /// </summary>
        public static string Ids_Ex_config_ValidationConferenceDialInDataNotSet {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationConferenceDialInDataNotSet");
            }
        }
        
        /// <summary>
        /// Object twin of the conference dial-in key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationConferenceDialInDataNotSetObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationConferenceDialInDataNotSet");
            }
        }
        
        /// <summary>
        /// TT form of the consultation label.
        /// </summary>
        public static string Ids_Cmd_ConsultationTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConsultationTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConsultationTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConsultationTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConsultationTT");
            }
        }
        
        /// <summary>
        /// Plain drop signalling label.
        /// </summary>
        public static string Ids_Cmd_DropSignalling {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DropSignalling");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DropSignalling.
        /// </summary>
        public static ATResourceString Ids_Cmd_DropSignallingObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DropSignalling");
            }
        }
        
        /// <summary>
        /// Argument-free exception text. ids_ex_sec_LineClosed and ids_err_LINECLOSE are different
        /// keys.
        /// </summary>
        public static string Ids_Ex_LineClosed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_LineClosed");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_LineClosed.
        /// </summary>
        public static ATResourceString Ids_Ex_LineClosedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_LineClosed");
            }
        }
        
        /// <summary>
        /// Two-argument validation message; arg0 and arg1 go to Format in that order.
        /// </summary>
        public static string Ids_Ex_config_ValidationRegExpInvalid(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationRegExpInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping both arguments in order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationRegExpInvalidObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationRegExpInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Line state label, separate from the licence exception keys.
        /// </summary>
        public static string Ids_PBXLineState_NoLicense {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_NoLicense");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_NoLicense.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_NoLicenseObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_NoLicense");
            }
        }
        
        /// <summary>
        /// Stopped-with-error PBX state label.
        /// </summary>
        public static string Ids_PBXState_Stopped_Error {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Stopped_Error");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Stopped_Error.
        /// </summary>
        public static ATResourceString Ids_PBXState_Stopped_ErrorObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Stopped_Error");
            }
        }
        
        /// <summary>
        /// One-argument config message. The key literal ends in Faild and must be kept exactly so
        /// for the lookup.
        /// </summary>
        public static string Ids_Ex_config_WriteForSomeDataFaild(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_WriteForSomeDataFaild", arg0);
        }
        
        /// <summary>
        /// Object twin with the identical literal.
        /// </summary>
        public static ATResourceString Ids_Ex_config_WriteForSomeDataFaildObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_WriteForSomeDataFaild", arg0);
        }
        
        /// <summary>
        /// One-argument virtual line config message.
        /// </summary>
        public static string Ids_Ex_config_VirtualLineAutoConfigAmbiguous(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_VirtualLineAutoConfigAmbiguous", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_VirtualLineAutoConfigAmbiguousObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_VirtualLineAutoConfigAmbiguous", arg0);
        }
        
        /// <summary>
        /// PBX validation message without arguments.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXInvalidPBXType {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXInvalidPBXType");
            }
        }
        
        /// <summary>
        /// Object twin of the invalid-PBX-type key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXInvalidPBXTypeObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXInvalidPBXType");
            }
        }
        
        /// <summary>
        /// Plain phone handover label.
        /// </summary>
        public static string Ids_Cmd_PhoneHandover {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_PhoneHandover");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_PhoneHandover.
        /// </summary>
        public static ATResourceString Ids_Cmd_PhoneHandoverObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_PhoneHandover");
            }
        }
        
        /// <summary>
        /// Argument-free exception text.
        /// </summary>
        public static string Ids_Ex_LineTest {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_LineTest");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_LineTest.
        /// </summary>
        public static ATResourceString Ids_Ex_LineTestObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_LineTest");
            }
        }
        
        /// <summary>
        /// Argument-free config message.
        /// </summary>
        public static string Ids_Ex_config_MultipleConferenceLines {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_MultipleConferenceLines");
            }
        }
        
        /// <summary>
        /// Object twin of the multiple-conference-lines key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_MultipleConferenceLinesObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_MultipleConferenceLines");
            }
        }
        
        /// <summary>
        /// Plain swap-hold-held label.
        /// </summary>
        public static string Ids_Cmd_SwapHoldHeld {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHoldHeld");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SwapHoldHeld.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldHeldObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHoldHeld");
            }
        }
        
        /// <summary>
        /// Agent working label.
        /// </summary>
        public static string Ids_Cmd_AgentWorking {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentWorking");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentWorking.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentWorkingObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentWorking");
            }
        }
        
        /// <summary>
        /// TT form of the agent busy label.
        /// </summary>
        public static string Ids_Cmd_AgentBusyTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentBusyTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentBusyTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentBusyTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentBusyTT");
            }
        }
        
        /// <summary>
        /// TT form of the blind transfer label.
        /// </summary>
        public static string Ids_Cmd_BlindTransferTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_BlindTransferTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_BlindTransferTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_BlindTransferTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_BlindTransferTT");
            }
        }
        
        /// <summary>
        /// Argument-free call exception.
        /// </summary>
        public static string Ids_Ex_call_InvalidHandle {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_InvalidHandle");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_call_InvalidHandle.
        /// </summary>
        public static ATResourceString Ids_Ex_call_InvalidHandleObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_InvalidHandle");
            }
        }
        
        /// <summary>
        /// Open-with-restrictions line state label.
        /// </summary>
        public static string Ids_PBXLineState_OpenWithRestrictions {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_OpenWithRestrictions");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_OpenWithRestrictions.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_OpenWithRestrictionsObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_OpenWithRestrictions");
            }
        }
        
        /// <summary>
        /// TT form of the unhold label.
        /// </summary>
        public static string Ids_Cmd_UnholdTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_UnholdTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_UnholdTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_UnholdTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_UnholdTT");
            }
        }
        
        /// <summary>
        /// One-argument message. The argument-free ids_err_INVALIDARG is a separate key in the
        /// ids_err_ family.
        /// </summary>
        public static string Ids_Ex_InvalidArg(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_InvalidArg", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_InvalidArgObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_InvalidArg", arg0);
        }
        
        /// <summary>
        /// Plain room unlock label.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomUnlock {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnlock");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomUnlock.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomUnlockObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomUnlock");
            }
        }
        
        /// <summary>
        /// One-argument client message, while the read-failure key ids_ex_clt_TcpReadFailed takes
        /// none.
        /// </summary>
        public static string Ids_Ex_clt_TcpConnectFailed(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_clt_TcpConnectFailed", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_clt_TcpConnectFailedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_clt_TcpConnectFailed", arg0);
        }
        
        /// <summary>
        /// Dynamic closed line state label.
        /// </summary>
        public static string Ids_PBXLineState_ClosedDynamic {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXLineState_ClosedDynamic");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXLineState_ClosedDynamic.
        /// </summary>
        public static ATResourceString Ids_PBXLineState_ClosedDynamicObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXLineState_ClosedDynamic");
            }
        }
        
        /// <summary>
        /// Plain agent not-ready label.
        /// </summary>
        public static string Ids_Cmd_AgentNotReady {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentNotReady");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentNotReady.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentNotReadyObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentNotReady");
            }
        }
        
        /// <summary>
        /// Two-argument message, beside the one-argument ids_ex_LineNotOpen directly below.
        /// </summary>
        public static string Ids_Ex_LineOpen(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_LineOpen", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping the order of arg0 and arg1.
        /// </summary>
        public static ATResourceString Ids_Ex_LineOpenObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_LineOpen", arg0, arg1);
        }
        
        /// <summary>
        /// One-argument message.
        /// </summary>
        public static string Ids_Ex_LineNotOpen(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_LineNotOpen", arg0);
        }
        
        /// <summary>
        /// Object twin of ids_ex_LineNotOpen.
        /// </summary>
        public static ATResourceString Ids_Ex_LineNotOpenObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_LineNotOpen", arg0);
        }
        
        /// <summary>
        /// Argument-free message under the sec_ segment.
        /// </summary>
        public static string Ids_Ex_sec_LineClosed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_sec_LineClosed");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_sec_LineClosed.
        /// </summary>
        public static ATResourceString Ids_Ex_sec_LineClosedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_sec_LineClosed");
            }
        }
        
        /// <summary>
        /// Plain redirect label.
        /// </summary>
        public static string Ids_Cmd_Redirect {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Redirect");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Redirect.
        /// </summary>
        public static ATResourceString Ids_Cmd_RedirectObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Redirect");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key.
        /// </summary>
        public static string Ids_Err_ASSISTED_FORWARD {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_FORWARD");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_ASSISTED_FORWARD.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_FORWARDObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_FORWARD");
            }
        }
        
        /// <summary>
        /// Agent login label.
        /// </summary>
        public static string Ids_Cmd_AgentLogin {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentLogin");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentLogin.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentLoginObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentLogin");
            }
        }
        
        /// <summary>
        /// Argument-free call exception.
        /// </summary>
        public static string Ids_Ex_call_NoCallFound {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_NoCallFound");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_call_NoCallFound.
        /// </summary>
        public static ATResourceString Ids_Ex_call_NoCallFoundObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_NoCallFound");
            }
        }
        
        /// <summary>
        /// TT form of the dial digits label.
        /// </summary>
        public static string Ids_Cmd_DialDigitsTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DialDigitsTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DialDigitsTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DialDigitsTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DialDigitsTT");
            }
        }
        
        /// <summary>
        /// One-argument config message, the counterpart of ids_ex_config_ObjectExists.
        /// </summary>
        public static string Ids_Ex_config_ObjectNotFound(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ObjectNotFound", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ObjectNotFoundObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ObjectNotFound", arg0);
        }
        
        /// <summary>
        /// Default-disabled audio device label.
        /// </summary>
        public static string Ids_AudioDeviceDefaultDisabled {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AudioDeviceDefaultDisabled");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AudioDeviceDefaultDisabled.
        /// </summary>
        public static ATResourceString Ids_AudioDeviceDefaultDisabledObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AudioDeviceDefaultDisabled");
            }
        }
        
        /// <summary>
        /// Plain member unmute label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberUnmute {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnmute");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberUnmute.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberUnmuteObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnmute");
            }
        }
        
        /// <summary>
        /// TT form of the setup member add label, separate from ids_cmd_ConferenceMemberAddTT.
        /// </summary>
        public static string Ids_Cmd_SetupConferenceMemberAddTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SetupConferenceMemberAddTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SetupConferenceMemberAddTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_SetupConferenceMemberAddTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SetupConferenceMemberAddTT");
            }
        }
        
        /// <summary>
        /// Argument-free exception text, a variant of ids_ex_Common with its own key.
        /// </summary>
        public static string Ids_Ex_CommonSoftphone {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_CommonSoftphone");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_CommonSoftphone.
        /// </summary>
        public static ATResourceString Ids_Ex_CommonSoftphoneObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_CommonSoftphone");
            }
        }
        
        /// <summary>
        /// Plain agent logoff label.
        /// </summary>
        public static string Ids_Cmd_AgentLogoff {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentLogoff");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentLogoff.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentLogoffObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentLogoff");
            }
        }
        
        /// <summary>
        /// Unknown PBX state label.
        /// </summary>
        public static string Ids_PBXState_Unknown {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_PBXState_Unknown");
            }
        }
        
        /// <summary>
        /// Object twin for ids_PBXState_Unknown.
        /// </summary>
        public static ATResourceString Ids_PBXState_UnknownObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_PBXState_Unknown");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ key with no arguments, unlike the one-argument ids_ex_InvalidArg.
        /// </summary>
        public static string Ids_Err_INVALIDARG {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_INVALIDARG");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_INVALIDARG.
        /// </summary>
        public static ATResourceString Ids_Err_INVALIDARGObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_INVALIDARG");
            }
        }
        
        /// <summary>
        /// Argument-free PBX state exception.
        /// </summary>
        public static string Ids_Ex_PBXStateInvalid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_PBXStateInvalid");
            }
        }
        
        /// <summary>
        /// Object twin of ids_ex_PBXStateInvalid.
        /// </summary>
        public static ATResourceString Ids_Ex_PBXStateInvalidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_PBXStateInvalid");
            }
        }
        
        /// <summary>
        /// One-argument message.
        /// </summary>
        public static string Ids_Ex_AlreadyCalledFunction(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_AlreadyCalledFunction", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_AlreadyCalledFunctionObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_AlreadyCalledFunction", arg0);
        }
        
        /// <summary>
        /// Three-argument validation message. For example, a call with (name, 80, 120) reaches
        /// Format as name, 80, 120 in that order. The key literal reads ValidationToLong and must
        /// be kept exactly as written.
        /// </summary>
        public static string Ids_Ex_config_ValidationToLong(object arg0, object arg1, object arg2) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationToLong", arg0, arg1, arg2);
        }
        
        /// <summary>
        /// Object twin; its three arguments must match the string form in order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationToLongObj(object arg0, object arg1, object arg2) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationToLong", arg0, arg1, arg2);
        }
        
        /// <summary>
        /// TT form of the dial-or-make-call label.
        /// </summary>
        public static string Ids_Cmd_DialOrMakeCallTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DialOrMakeCallTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DialOrMakeCallTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DialOrMakeCallTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DialOrMakeCallTT");
            }
        }
        
        /// <summary>
        /// One-argument agent message.
        /// </summary>
        public static string Ids_Ex_AgentInService(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_AgentInService", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_AgentInServiceObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_AgentInService", arg0);
        }
        
        /// <summary>
        /// Device name label in the AnyDevice_Name_ family.
        /// </summary>
        public static string Ids_AnyDevice_Name_Mobile {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_Mobile");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_Mobile.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_MobileObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_Mobile");
            }
        }
        
        /// <summary>
        /// Two-argument message; arg0 precedes arg1 in the Format call.
        /// </summary>
        public static string Ids_Ex_ParseStreamCfg(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_ParseStreamCfg", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping both arguments in order.
        /// </summary>
        public static ATResourceString Ids_Ex_ParseStreamCfgObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_ParseStreamCfg", arg0, arg1);
        }
        
        /// <summary>
        /// Plain room lock label.
        /// </summary>
        public static string Ids_Cmd_ConferenceRoomLock {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceRoomLock");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceRoomLock.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceRoomLockObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceRoomLock");
            }
        }
        
        /// <summary>
        /// One-argument config message.
        /// </summary>
        public static string Ids_Ex_config_UpdateObjectHasChanged(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_UpdateObjectHasChanged", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Ex_config_UpdateObjectHasChangedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_UpdateObjectHasChanged", arg0);
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key without arguments.
        /// </summary>
        public static string Ids_Err_ASSISTED_DROP {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_DROP");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_ASSISTED_DROP.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_DROPObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_DROP");
            }
        }
        
        /// <summary>
        /// Plain unmute label.
        /// </summary>
        public static string Ids_Cmd_Unmute {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_Unmute");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_Unmute.
        /// </summary>
        public static ATResourceString Ids_Cmd_UnmuteObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_Unmute");
            }
        }
        
        /// <summary>
        /// TT form of the swap-hold-held label.
        /// </summary>
        public static string Ids_Cmd_SwapHoldHeldTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SwapHoldHeldTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SwapHoldHeldTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_SwapHoldHeldTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SwapHoldHeldTT");
            }
        }
        
        /// <summary>
        /// Argument-free exception text, separate from ids_ex_LineFeatureType.
        /// </summary>
        public static string Ids_Ex_LineFeature {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_LineFeature");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_LineFeature.
        /// </summary>
        public static ATResourceString Ids_Ex_LineFeatureObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_LineFeature");
            }
        }
        
        /// <summary>
        /// TT form of the agent login label.
        /// </summary>
        public static string Ids_Cmd_AgentLoginTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentLoginTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentLoginTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentLoginTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentLoginTT");
            }
        }
        
        /// <summary>
        /// TT form of the member unhide label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberUnhideTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnhideTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberUnhideTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberUnhideTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberUnhideTT");
            }
        }
        
        /// <summary>
        /// Two-argument dial parameter message, separate from the one-argument
        /// ids_ex_config_DialParamInvalid.
        /// </summary>
        public static string Ids_Ex_config_DialParamFailed(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamFailed", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping arg0 before arg1.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamFailedObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamFailed", arg0, arg1);
        }
        
        /// <summary>
        /// Two-argument validation message. A call with (field, value) reaches Format in exactly
        /// that order.
        /// </summary>
        public static string Ids_Ex_config_ValidationValueInvalid(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationValueInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin of ids_ex_config_ValidationValueInvalid.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationValueInvalidObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationValueInvalid", arg0, arg1);
        }
        
        /// <summary>
        /// Argument-free log text, returned as a finished string on every read.
        /// </summary>
        public static string Ids_Log_clt_KeepAliveFailed {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_log_clt_KeepAliveFailed");
            }
        }
        
        /// <summary>
        /// Object twin for ids_log_clt_KeepAliveFailed.
        /// </summary>
        public static ATResourceString Ids_Log_clt_KeepAliveFailedObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_log_clt_KeepAliveFailed");
            }
        }
        
        /// <summary>
        /// Argument-free validation message, separate from
        /// ids_ex_config_ValidationPBXNoDialParamGuid.
        /// </summary>
        public static string Ids_Ex_config_ValidationWrongDialParamGuid {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationWrongDialParamGuid");
            }
        }
        
        /// <summary>
        /// Object twin of the wrong-dial-param-GUID key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationWrongDialParamGuidObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationWrongDialParamGuid");
            }
        }
        
        /// <summary>
        /// Plain setup member add label.
        /// </summary>
        public static string Ids_Cmd_SetupConferenceMemberAdd {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_SetupConferenceMemberAdd");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_SetupConferenceMemberAdd.
        /// </summary>
        public static ATResourceString Ids_Cmd_SetupConferenceMemberAddObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_SetupConferenceMemberAdd");
            }
        }
        
        /// <summary>
        /// Device name label in the AnyDevice_Name_ family.
        /// </summary>
        public static string Ids_AnyDevice_Name_SoftphoneDesktop {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_AnyDevice_Name_SoftphoneDesktop");
            }
        }
        
        /// <summary>
        /// Object twin for ids_AnyDevice_Name_SoftphoneDesktop.
        /// </summary>
        public static ATResourceString Ids_AnyDevice_Name_SoftphoneDesktopObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_AnyDevice_Name_SoftphoneDesktop");
            }
        }
        
        /// <summary>
        /// TT-only label; no plain ids_cmd_DropHold member exists in this class.
        /// </summary>
        public static string Ids_Cmd_DropHoldTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_DropHoldTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_DropHoldTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DropHoldTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_DropHoldTT");
            }
        }
        
        /// <summary>
        /// One-argument log text. The ex_clt_ remoting messages earlier are separate keys.
        /// </summary>
        public static string Ids_Log_clt_RemotingFailed(object arg0) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_log_clt_RemotingFailed", arg0);
        }
        
        /// <summary>
        /// Object twin forwarding arg0.
        /// </summary>
        public static ATResourceString Ids_Log_clt_RemotingFailedObj(object arg0) {
            return new ATResourceString("TelephonyCltExport", "ids_log_clt_RemotingFailed", arg0);
        }
        
        /// <summary>
        /// Argument-free sec_ exception text.
        /// </summary>
        public static string Ids_Ex_sec_Authentication {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_sec_Authentication");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_sec_Authentication.
        /// </summary>
        public static ATResourceString Ids_Ex_sec_AuthenticationObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_sec_Authentication");
            }
        }
        
        /// <summary>
        /// Two-argument message for the line-level delete case, the sibling of
        /// ids_ex_config_DialParamDeleteDeniedPBX.
        /// </summary>
        public static string Ids_Ex_config_DialParamDeleteDeniedPBXLine(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_DialParamDeleteDeniedPBXLine", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin keeping both arguments in order.
        /// </summary>
        public static ATResourceString Ids_Ex_config_DialParamDeleteDeniedPBXLineObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_DialParamDeleteDeniedPBXLine", arg0, arg1);
        }
        
        /// <summary>
        /// Argument-free audio device variant of the common exception text.
        /// </summary>
        public static string Ids_Ex_CommonAudioDevice {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_CommonAudioDevice");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_CommonAudioDevice.
        /// </summary>
        public static ATResourceString Ids_Ex_CommonAudioDeviceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_CommonAudioDevice");
            }
        }
        
        /// <summary>
        /// Two-argument validation message. A call with (low, high) passes low then high, so
        /// reversing them at the call site reverses them in the text.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineCreateRange(object arg0, object arg1) {
            return ATResourceServices.Format("TelephonyCltExport", "ids_ex_config_ValidationPBXLineCreateRange", arg0, arg1);
        }
        
        /// <summary>
        /// Object twin of the create-range key.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineCreateRangeObj(object arg0, object arg1) {
            return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineCreateRange", arg0, arg1);
        }
        
        /// <summary>
        /// Plain member hide label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberHide {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberHide");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberHide.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberHideObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberHide");
            }
        }
        
        /// <summary>
        /// Argument-free call text.
        /// </summary>
        public static string Ids_Ex_call_CallInfo {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_CallInfo");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_call_CallInfo.
        /// </summary>
        public static ATResourceString Ids_Ex_call_CallInfoObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_CallInfo");
            }
        }
        
        /// <summary>
        /// The property name has a capital I, but the key literal is ids_invalidWatch with a
        /// lower-case i. Only the literal is used for the lookup.
        /// </summary>
        public static string Ids_InvalidWatch {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_invalidWatch");
            }
        }
        
        /// <summary>
        /// Object twin; it repeats the lower-case ids_invalidWatch literal.
        /// </summary>
        public static ATResourceString Ids_InvalidWatchObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_invalidWatch");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key whose literal reads TIMOUT. It must be kept exactly as
        /// written.
        /// </summary>
        public static string Ids_Err_ASSISTED_TIMOUT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_TIMOUT");
            }
        }
        
        /// <summary>
        /// Object twin with the identical TIMOUT literal.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_TIMOUTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_TIMOUT");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ASSISTED_ key, separate from ids_err_ASSISTED_DEST_BUSY.
        /// </summary>
        public static string Ids_Err_ASSISTED_DEST_FAILED {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_ASSISTED_DEST_FAILED");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_ASSISTED_DEST_FAILED.
        /// </summary>
        public static ATResourceString Ids_Err_ASSISTED_DEST_FAILEDObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_ASSISTED_DEST_FAILED");
            }
        }
        
        /// <summary>
        /// TT form of the agent ready label.
        /// </summary>
        public static string Ids_Cmd_AgentReadyTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentReadyTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentReadyTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentReadyTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentReadyTT");
            }
        }
        
        /// <summary>
        /// Argument-free PBX exception text.
        /// </summary>
        public static string Ids_Ex_PBXCrash {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_PBXCrash");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_PBXCrash.
        /// </summary>
        public static ATResourceString Ids_Ex_PBXCrashObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_PBXCrash");
            }
        }
        
        /// <summary>
        /// Argument-free call exception. The key literal contains Predicitve and must keep that
        /// spelling to match the resource entry.
        /// </summary>
        public static string Ids_Ex_call_MakePredicitveCallToOwnAddress {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_call_MakePredicitveCallToOwnAddress");
            }
        }
        
        /// <summary>
        /// Object twin with the identical literal.
        /// </summary>
        public static ATResourceString Ids_Ex_call_MakePredicitveCallToOwnAddressObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_call_MakePredicitveCallToOwnAddress");
            }
        }
        
        /// <summary>
        /// Plain member drop label.
        /// </summary>
        public static string Ids_Cmd_ConferenceMemberDrop {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_ConferenceMemberDrop");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_ConferenceMemberDrop.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceMemberDropObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_ConferenceMemberDrop");
            }
        }
        
        /// <summary>
        /// TT form of the agent working label.
        /// </summary>
        public static string Ids_Cmd_AgentWorkingTT {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_cmd_AgentWorkingTT");
            }
        }
        
        /// <summary>
        /// Object twin for ids_cmd_AgentWorkingTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_AgentWorkingTTObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_cmd_AgentWorkingTT");
            }
        }
        
        /// <summary>
        /// Upper-case ids_err_ key without arguments.
        /// </summary>
        public static string Ids_Err_NOTRUNK {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_err_NOTRUNK");
            }
        }
        
        /// <summary>
        /// Object twin for ids_err_NOTRUNK.
        /// </summary>
        public static ATResourceString Ids_Err_NOTRUNKObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_err_NOTRUNK");
            }
        }
        
        /// <summary>
        /// PBX line validation message, separate from the MXP-once key.
        /// </summary>
        public static string Ids_Ex_config_ValidationPBXLineOnce {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineOnce");
            }
        }
        
        /// <summary>
        /// Object twin for ids_ex_config_ValidationPBXLineOnce.
        /// </summary>
        public static ATResourceString Ids_Ex_config_ValidationPBXLineOnceObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_ex_config_ValidationPBXLineOnce");
            }
        }
        
        /// <summary>
        /// The key literal starts ids_anonymous in lower case, while the property is capitalised.
        /// It pairs with the caller-name key below.
        /// </summary>
        public static string Ids_AnonymousCallerId {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_anonymousCallerId");
            }
        }
        
        /// <summary>
        /// Object twin repeating the lower-case literal ids_anonymousCallerId.
        /// </summary>
        public static ATResourceString Ids_AnonymousCallerIdObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_anonymousCallerId");
            }
        }
        
        /// <summary>
        /// Companion of the caller-ID key, also using a lower-case literal after ids_.
        /// </summary>
        public static string Ids_AnonymousCallerName {
            get {
                return ATResourceServices.GetString("TelephonyCltExport", "ids_anonymousCallerName");
            }
        }
        
        /// <summary>
        /// Object twin for ids_anonymousCallerName; it is the last pair in the class.
        /// </summary>
        public static ATResourceString Ids_AnonymousCallerNameObj {
            get {
                return new ATResourceString("TelephonyCltExport", "ids_anonymousCallerName");
            }
        }
    }
}
