 /*
  * Exposes localized text entries from the "ConfigCltExport" resource table as static members of
  * one sealed class, so calling code names an entry by member instead of by a raw key string. Each
  * entry comes as a pair. The member returning string resolves the key at once through
  * ATResourceServices: GetString for plain entries, or Format for the five entries that take one
  * argument. Its twin with the Obj suffix builds an ATResourceString from the same table and key.
  * The class holds no fields, so members share no state and may be called in any order, and each
  * access calls into ATResourceServices or the ATResourceString constructor again.
  */
 namespace CALBEREL.Atlas.Config {
	 using CALBEREL.Atlas;
	 
	 
	 /// <summary>
	 ///  Provides access to resources. 
	 /// </summary>
	 public sealed class ResX {
		 /// <summary>
		 /// For most members, the key passed on is the member name with its first letter lowered,
		 /// so Ids_CFGCTISettings_LineIndex reads key "ids_CFGCTISettings_LineIndex". Adding an
		 /// entry means adding a string member and an Obj twin that spell the key identically and
		 /// use the same table name.
		 /// </summary>
		 public static string Ids_CFGCTISettings_LineIndex {
			 get {
				 // GetString runs on every read of the property. The text returned is whatever
				 // ATResourceServices resolves at that moment, not a value captured once when the
				 // class is first touched.
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCTISettings_LineIndex");
				 }
			 }
		 
		 /// <summary>
		 /// The Obj twin returns an ATResourceString built from the table name and key instead of
		 /// resolved text. A new instance is constructed on every read, so callers that want the
		 /// object form take this member rather than wrapping the string member's result.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCTISettings_LineIndexObj {
			 // The getter body is only the constructor call, so reading the property has no other
			 // effect than creating the instance.
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCTISettings_LineIndex");
				 }
			 }
		 
		 /// <summary>
		 /// Same table and shape as the LineIndex pair above; only the key differs. The string
		 /// member and its Obj twin must carry identical key text, or the two forms would name
		 /// different entries.
		 /// </summary>
		 public static string Ids_CFGCTISettings_LineType {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCTISettings_LineType");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCTISettings_LineTypeObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCTISettings_LineType");
				 }
			 }
		 
		 /// <summary>
		 /// Entries that need a value are methods, not properties. The single argument is packed
		 /// into a one-element object array and handed to Format along with the table and key.
		 /// Example: Ids_CFGPBXLineCreation_AddModifyCallNumberRegion(3) boxes 3 and passes new
		 /// object[] { 3 }. A null arg0 still yields a one-element array holding null, never a null
		 /// array.
		 /// </summary>
		 public static string Ids_CFGPBXLineCreation_AddModifyCallNumberRegion(object arg0) {
			 return CALBEREL.Atlas.Resource.ATResourceServices.Format("ConfigCltExport", "ids_CFGPBXLineCreation_AddModifyCallNumberRegion", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// The Obj form passes the same one-element argument array to the ATResourceString
		 /// constructor together with the table and key. No formatting happens inside this method
		 /// itself.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGPBXLineCreation_AddModifyCallNumberRegionObj(object arg0) {
			 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGPBXLineCreation_AddModifyCallNumberRegion", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Trace: Ids_CFGPBXLineCreation_CreateLines("Main") calls Format("ConfigCltExport",
		 /// "ids_CFGPBXLineCreation_CreateLines", new object[] { "Main" }). How the value appears
		 /// in the result is left to Format and the stored entry, not decided here.
		 /// </summary>
		 public static string Ids_CFGPBXLineCreation_CreateLines(object arg0) {
			 return CALBEREL.Atlas.Resource.ATResourceServices.Format("ConfigCltExport", "ids_CFGPBXLineCreation_CreateLines", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Callers who need both forms for one value must pass the same arg0 to this method and to
		 /// the string method above. The two calls are independent and share nothing.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGPBXLineCreation_CreateLinesObj(object arg0) {
			 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGPBXLineCreation_CreateLines", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// The parameter is typed object, so value types are boxed on the way in. Because the
		 /// parameter is not params, passing an array as arg0 places that whole array as the single
		 /// element instead of spreading it into several arguments.
		 /// </summary>
		 public static string Ids_CFGPBXLineCreation_CreateLinesTerminate(object arg0) {
			 return CALBEREL.Atlas.Resource.ATResourceServices.Format("ConfigCltExport", "ids_CFGPBXLineCreation_CreateLinesTerminate", new object[] {
									 arg0});
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGPBXLineCreation_CreateLinesTerminateObj(object arg0) {
			 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGPBXLineCreation_CreateLinesTerminate", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Same one-argument shape as the three line-creation members before it. A second argument
		 /// would need a new signature and a two-element array, and the string and Obj forms would
		 /// have to change together.
		 /// </summary>
		 public static string Ids_CFGPBXLineCreation_RemoveCallNumberRegions(object arg0) {
			 return CALBEREL.Atlas.Resource.ATResourceServices.Format("ConfigCltExport", "ids_CFGPBXLineCreation_RemoveCallNumberRegions", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Like every Obj method here, it takes exactly one argument and builds a fresh
		 /// ATResourceString per call, with the argument array created inline on each call.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGPBXLineCreation_RemoveCallNumberRegionsObj(object arg0) {
			 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGPBXLineCreation_RemoveCallNumberRegions", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Plain entry with no argument, so it is a property over GetString and callers read it
		 /// without parentheses, unlike the method-shaped members just above.
		 /// </summary>
		 public static string Ids_CFGTemplateClient_ExtendedSettingDATEVEnableDescription {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateClient_ExtendedSettingDATEVEnableDescription");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateClient_ExtendedSettingDATEVEnableDescriptionObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateClient_ExtendedSettingDATEVEnableDescription");
				 }
			 }
		 
		 /// <summary>
		 /// Single-key entry that follows the plain pattern. The key string and the table name are
		 /// literals repeated in both members of the pair rather than shared constants, so each
		 /// copy must be edited separately.
		 /// </summary>
		 public static string Ids_CFGUserMoveTo {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGUserMoveTo");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGUserMoveToObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGUserMoveTo");
				 }
			 }
		 
		 /// <summary>
		 /// Plain lookup like its neighbours. Its place in the class has no bearing on lookup,
		 /// since no member refers to another.
		 /// </summary>
		 public static string Ids_CFGWizardSetupSession_BranchSettings_BranchName {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGWizardSetupSession_BranchSettings_BranchName");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGWizardSetupSession_BranchSettings_BranchNameObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGWizardSetupSession_BranchSettings_BranchName");
				 }
			 }
		 
		 /// <summary>
		 /// Ids_Config_AnyDevice and Ids_Config_AnyDeviceSoftphone are separate keys. Each property
		 /// passes its own complete key string, and nothing resolves one name as a prefix of the
		 /// other.
		 /// </summary>
		 public static string Ids_Config_AnyDevice {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Config_AnyDevice");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Config_AnyDeviceObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Config_AnyDevice");
				 }
			 }
		 
		 public static string Ids_Config_AnyDeviceSoftphone {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Config_AnyDeviceSoftphone");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Config_AnyDeviceSoftphoneObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Config_AnyDeviceSoftphone");
				 }
			 }
		 
		 /// <summary>
		 /// Shortest key in the table. The Settings_* members that follow are independent entries,
		 /// and nothing here composes their text from this one.
		 /// </summary>
		 public static string Ids_Settings {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_SettingsObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings");
				 }
			 }
		 
		 /// <summary>
		 /// Plain entry. Reading it only fetches text; no setting is read or changed by this
		 /// property.
		 /// </summary>
		 public static string Ids_Settings_CTILogsGeneralSettings {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_CTILogsGeneralSettings");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_CTILogsGeneralSettingsObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_CTILogsGeneralSettings");
				 }
			 }
		 
		 /// <summary>
		 /// The Settings_Template* properties from here through the UMSVoicemail pair all follow
		 /// the plain GetString pattern and differ only in key text.
		 /// </summary>
		 public static string Ids_Settings_TemplateAnnouncementRule {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateAnnouncementRule");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateAnnouncementRuleObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateAnnouncementRule");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateClient {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateClient");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateClientObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateClient");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateContactList {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateContactList");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateContactListObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateContactList");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateInstantMessaging {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateInstantMessaging");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateInstantMessagingObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateInstantMessaging");
				 }
			 }
		 
		 /// <summary>
		 /// Returns the localized text for this entry from the table. Which language is used is
		 /// decided inside ATResourceServices, not by anything in this class.
		 /// </summary>
		 public static string Ids_Settings_TemplateLanguage {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateLanguage");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateLanguageObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateLanguage");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateMobileControl {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateMobileControl");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateMobileControlObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateMobileControl");
				 }
			 }
		 
		 /// <summary>
		 /// Text lookup only; the body contains no rule checking, just the GetString call with
		 /// table and key.
		 /// </summary>
		 public static string Ids_Settings_TemplatePasswordComplexity {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplatePasswordComplexity");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplatePasswordComplexityObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplatePasswordComplexity");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateFederation {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateFederation");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateFederationObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateFederation");
				 }
			 }
		 
		 public static string Ids_Settings_TemplatePresence {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplatePresence");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplatePresenceObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplatePresence");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateTelephony {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateTelephony");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateTelephonyObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateTelephony");
				 }
			 }
		 
		 /// <summary>
		 /// The UMS-prefixed template entries from here to the Voicemail pair are ordinary plain
		 /// entries. Renaming any of their keys means editing both members of its pair.
		 /// </summary>
		 public static string Ids_Settings_TemplateUMSCollaboration {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateUMSCollaboration");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateUMSCollaborationObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateUMSCollaboration");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateUMSFax {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateUMSFax");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateUMSFaxObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateUMSFax");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateUMSSMS {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateUMSSMS");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateUMSSMSObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateUMSSMS");
				 }
			 }
		 
		 public static string Ids_Settings_TemplateUMSVoicemail {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_TemplateUMSVoicemail");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_TemplateUMSVoicemailObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_TemplateUMSVoicemail");
				 }
			 }
		 
		 /// <summary>
		 /// Reading this property only fetches text and performs no action, since its body is a
		 /// single GetString call.
		 /// </summary>
		 public static string Ids_Settings_UMSAutoRestartServices {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_UMSAutoRestartServices");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_UMSAutoRestartServicesObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_UMSAutoRestartServices");
				 }
			 }
		 
		 /// <summary>
		 /// The PARuleList members come in Add and Edit counterparts for AppointmentStatus, Date,
		 /// Filter and Time, plus PleaseSelect. Each counterpart has its own key, so changing one
		 /// text leaves its partner unchanged.
		 /// </summary>
		 public static string Ids_UMSPARuleListAddAppointmentStatus {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListAddAppointmentStatus");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListAddAppointmentStatusObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListAddAppointmentStatus");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListAddDate {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListAddDate");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListAddDateObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListAddDate");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListAddFilter {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListAddFilter");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListAddFilterObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListAddFilter");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListAddTime {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListAddTime");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListAddTimeObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListAddTime");
				 }
			 }
		 
		 /// <summary>
		 /// The Edit counterparts mirror the Add entries above key for key, with Edit in place of
		 /// Add. Each still needs its own Obj twin.
		 /// </summary>
		 public static string Ids_UMSPARuleListEditAppointmentStatus {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListEditAppointmentStatus");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListEditAppointmentStatusObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListEditAppointmentStatus");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListEditDate {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListEditDate");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListEditDateObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListEditDate");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListEditFilter {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListEditFilter");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListEditFilterObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListEditFilter");
				 }
			 }
		 
		 public static string Ids_UMSPARuleListEditTime {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListEditTime");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListEditTimeObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListEditTime");
				 }
			 }
		 
		 /// <summary>
		 /// Standalone entry alongside the Add and Edit counterparts, with no pairing of its own
		 /// beyond the usual Obj twin.
		 /// </summary>
		 public static string Ids_UMSPARuleListPleaseSelect {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPARuleListPleaseSelect");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPARuleListPleaseSelectObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPARuleListPleaseSelect");
				 }
			 }
		 
		 /// <summary>
		 /// The two PAWorkflowPromptType entries are plain properties. Neither takes an argument,
		 /// so any value shown next to them must be joined by the caller.
		 /// </summary>
		 public static string Ids_UMSPAWorkflowPromptType_UserDateBack {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPAWorkflowPromptType_UserDateBack");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPAWorkflowPromptType_UserDateBackObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPAWorkflowPromptType_UserDateBack");
				 }
			 }
		 
		 public static string Ids_UMSPAWorkflowPromptType_UserNameOrNumber {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_UMSPAWorkflowPromptType_UserNameOrNumber");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_UMSPAWorkflowPromptType_UserNameOrNumberObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_UMSPAWorkflowPromptType_UserNameOrNumber");
				 }
			 }
		 
		 /// <summary>
		 /// The WebMeetingMaxBandwidth members return only display text and carry no numeric rate.
		 /// Code that needs the actual limit cannot obtain it from these members short of parsing
		 /// localized text.
		 /// </summary>
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_1MBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_1MBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_1MBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_1MBit");
				 }
			 }
		 
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_2MBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_2MBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_2MBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_2MBit");
				 }
			 }
		 
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_3MBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_3MBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_3MBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_3MBit");
				 }
			 }
		 
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_4MBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_4MBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_4MBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_4MBit");
				 }
			 }
		 
		 /// <summary>
		 /// Declaration order of the bandwidth entries (1, 2, 3, 4, 512K, 8, Unlimited) is not
		 /// sorted by rate, and nothing in this class depends on that order.
		 /// </summary>
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_512KBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_512KBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_512KBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_512KBit");
				 }
			 }
		 
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_8MBit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_8MBit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_8MBitObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_8MBit");
				 }
			 }
		 
		 /// <summary>
		 /// Same shape as the rated entries. In code it is just another key, with no special value
		 /// that marks it apart.
		 /// </summary>
		 public static string Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_Unlimited {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_Unlimited");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_UnlimitedObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_Unlimited");
				 }
			 }
		 
		 /// <summary>
		 /// The CallCenterGroup sound entries come in Add and Edit forms for SoundJingle,
		 /// SoundWaiting and Sound, plus Sound_Default. All seven are plain properties with Obj
		 /// twins.
		 /// </summary>
		 public static string Ids_CFGCallCenterGroup_SoundJingle_Add {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundJingle_Add");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_SoundJingle_AddObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundJingle_Add");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_SoundJingle_Edit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundJingle_Edit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_SoundJingle_EditObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundJingle_Edit");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_SoundWaiting_Add {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundWaiting_Add");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_SoundWaiting_AddObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundWaiting_Add");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_SoundWaiting_Edit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundWaiting_Edit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_SoundWaiting_EditObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_SoundWaiting_Edit");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_Sound_Add {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Add");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_Sound_AddObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Add");
				 }
			 }
		 
		 /// <summary>
		 /// Plain text entry. Returning it selects no sound; the body only performs the lookup.
		 /// </summary>
		 public static string Ids_CFGCallCenterGroup_Sound_Default {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Default");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_Sound_DefaultObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Default");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_Sound_Edit {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Edit");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_Sound_EditObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_Sound_Edit");
				 }
			 }
		 
		 /// <summary>
		 /// Unlike the neighbouring keys, this one starts with an uppercase letter. Both members of
		 /// the pair pass it exactly as written, so any edit to its case changes the text handed to
		 /// the lookup.
		 /// </summary>
		 public static string Ids_CFGCallCenterGroup_NewGlobalExclusion {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "Ids_CFGCallCenterGroup_NewGlobalExclusion");
				 }
			 }
		 
		 /// <summary>
		 /// Carries the same uppercase-initial key as the string member above. Keeping the two
		 /// identical keeps both forms pointed at one entry.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_NewGlobalExclusionObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "Ids_CFGCallCenterGroup_NewGlobalExclusion");
				 }
			 }
		 
		 /// <summary>
		 /// The three Forwarding entries are separate plain keys. Choosing among them is left to
		 /// callers, and no member here maps a forwarding target to its text.
		 /// </summary>
		 public static string Ids_CFGCallCenterGroup_ForwardingToPhoneNumber {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToPhoneNumber");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_ForwardingToPhoneNumberObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToPhoneNumber");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_ForwardingToVoiceMail {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToVoiceMail");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_ForwardingToVoiceMailObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToVoiceMail");
				 }
			 }
		 
		 public static string Ids_CFGCallCenterGroup_ForwardingToHotLine {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToHotLine");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGCallCenterGroup_ForwardingToHotLineObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGCallCenterGroup_ForwardingToHotLine");
				 }
			 }
		 
		 /// <summary>
		 /// Returns localized text from the table like the rest. Despite the name, no server
		 /// setting is read or written here.
		 /// </summary>
		 public static string Ids_StunTurnServersDefaultValue {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_StunTurnServersDefaultValue");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_StunTurnServersDefaultValueObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_StunTurnServersDefaultValue");
				 }
			 }
		 
		 /// <summary>
		 /// Plain entry fetched on every read. Callers that show it repeatedly get a fresh lookup
		 /// each time.
		 /// </summary>
		 public static string Ids_StunServerFromTurnServerRemark {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_StunServerFromTurnServerRemark");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_StunServerFromTurnServerRemarkObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_StunServerFromTurnServerRemark");
				 }
			 }
		 
		 /// <summary>
		 /// Only fetches message text. The body performs no check of its own.
		 /// </summary>
		 public static string Ids_PBX_FreeSwitchMissingSatellite {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_PBX_FreeSwitchMissingSatellite");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_PBX_FreeSwitchMissingSatelliteObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_PBX_FreeSwitchMissingSatellite");
				 }
			 }
		 
		 /// <summary>
		 /// Plain entry following the same GetString pattern. The logging settings themselves are
		 /// not touched by this property.
		 /// </summary>
		 public static string Ids_Settings_EnforcedClientLoggingGlobalSettings {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_Settings_EnforcedClientLoggingGlobalSettings");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_Settings_EnforcedClientLoggingGlobalSettingsObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_Settings_EnforcedClientLoggingGlobalSettings");
				 }
			 }
		 
		 /// <summary>
		 /// Among the GraphAppPurpose entries only Unknown takes an argument, so it is a method
		 /// while the others are properties. Example: Ids_CFGGraphAppPurpose_Unknown(7) sends new
		 /// object[] { 7 } to Format, and a caller choosing a label per purpose must supply that
		 /// value for this case.
		 /// </summary>
		 public static string Ids_CFGGraphAppPurpose_Unknown(object arg0) {
			 return CALBEREL.Atlas.Resource.ATResourceServices.Format("ConfigCltExport", "ids_CFGGraphAppPurpose_Unknown", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Object form of the Unknown entry. The argument is handed to the ATResourceString
		 /// constructor with the table and key rather than being formatted here.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGGraphAppPurpose_UnknownObj(object arg0) {
			 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGGraphAppPurpose_Unknown", new object[] {
									 arg0});
			 }
		 
		 /// <summary>
		 /// Fixed text with no argument, separate from Unknown, which is formatted with a value.
		 /// The two keys are looked up independently.
		 /// </summary>
		 public static string Ids_CFGGraphAppPurpose_Other {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGGraphAppPurpose_Other");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGGraphAppPurpose_OtherObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGGraphAppPurpose_Other");
				 }
			 }
		 
		 /// <summary>
		 /// The ClientCalendarSync, ServerCalendarSync and ServerContactSync entries are plain
		 /// properties differing only in key text.
		 /// </summary>
		 public static string Ids_CFGGraphAppPurpose_ClientCalendarSync {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGGraphAppPurpose_ClientCalendarSync");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGGraphAppPurpose_ClientCalendarSyncObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGGraphAppPurpose_ClientCalendarSync");
				 }
			 }
		 
		 public static string Ids_CFGGraphAppPurpose_ServerCalendarSync {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGGraphAppPurpose_ServerCalendarSync");
				 }
			 }
		 
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGGraphAppPurpose_ServerCalendarSyncObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGGraphAppPurpose_ServerCalendarSync");
				 }
			 }
		 
		 public static string Ids_CFGGraphAppPurpose_ServerContactSync {
			 get {
				 return CALBEREL.Atlas.Resource.ATResourceServices.GetString("ConfigCltExport", "ids_CFGGraphAppPurpose_ServerContactSync");
				 }
			 }
		 
		 /// <summary>
		 /// As with every Obj twin, the table name and key here must match the string member above
		 /// exactly, or the two forms would resolve to different entries.
		 /// </summary>
		 public static CALBEREL.Atlas.Resource.ATResourceString Ids_CFGGraphAppPurpose_ServerContactSyncObj {
			 get {
				 return new CALBEREL.Atlas.Resource.ATResourceString("ConfigCltExport", "ids_CFGGraphAppPurpose_ServerContactSync");
				 }
			 }
	 }
 }
