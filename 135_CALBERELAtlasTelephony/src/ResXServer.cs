/*
 * Resolves fixed keys in the "TelephonyCltExportServer" resource group to localized text for the
 * telephony code. Each key is exposed as a pair of static members. One returns the resolved text
 * at once through ATResourceServices. The other wraps the same group and key in a new
 * ATResourceString for callers that need an object instead of a string. Keys that take a value
 * become methods with one object argument, which is handed to ATResourceServices.Format or to the
 * ATResourceString constructor. The class holds no state, so its members can be called in any
 * order, and every read goes back to the resource services.
 */
namespace CALBEREL.Atlas.Telephony
{
    using CALBEREL.Atlas.Resource;

	/// <summary>
	/// Has only static members and no fields, so it works as a lookup table and is never used
	/// through an instance. Each member hard-codes both the group name and the key. If an entry is
	/// renamed or moved, the string member and its Obj twin must be changed together, or the two
	/// will point at different text.
	/// </summary>
	internal sealed class ResXServer 
    {
        /// <summary>
        /// Calls ATResourceServices.GetString on every read, with no caching in this class. The
        /// returned text is whatever the resource services resolve at that moment, not a value
        /// captured once and reused.
        /// </summary>
        public static string Ids_Config_vc_CAPUser
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_CAPUser"); }
        }

        /// <summary>
        /// Builds a new ATResourceString on every access from the same group and key as the string
        /// property above. Two reads give two separate instances, so callers must not compare them
        /// by reference.
        /// </summary>
        public static ATResourceString Ids_Config_vc_CAPUserObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_CAPUser"); }
        }

        /// <summary>
        /// Most property names here are the key with its first letter upper-cased, and adding an
        /// entry should follow that pattern. The lookup uses only the quoted key text, never the
        /// property name, so a mismatch between the two is not caught.
        /// </summary>
        public static string Ids_Config_vc_FollowMe_Virtual_User_Number
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_FollowMe_Virtual_User_Number"); }
        }

        public static ATResourceString Ids_Config_vc_FollowMe_Virtual_User_NumberObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_FollowMe_Virtual_User_Number"); }
        }

        /// <summary>
        /// The string and Obj members of a pair must carry the same key text. If only one is
        /// edited, the two forms of the same entry drift apart and nothing here reports it.
        /// </summary>
        public static string Ids_Config_vc_SIPLocal
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPLocal"); }
        }

        public static ATResourceString Ids_Config_vc_SIPLocalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPLocal"); }
        }

        /// <summary>
        /// Only the key string is looked up, so a typo in it compiles cleanly. What a missing key
        /// returns is up to ATResourceServices, not this class.
        /// </summary>
        public static string Ids_Config_vc_IntToExt
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_IntToExt"); }
        }

        public static ATResourceString Ids_Config_vc_IntToExtObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_IntToExt"); }
        }

        public static string Ids_Config_vc_DisplayToDisplay
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DisplayToDisplay"); }
        }

        public static ATResourceString Ids_Config_vc_DisplayToDisplayObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DisplayToDisplay"); }
        }

        /// <summary>
        /// Returns the result of ATResourceServices.GetString for this key. Nothing in this class
        /// reads, parses or stores the setting the key is named after; it deals only in resource
        /// text.
        /// </summary>
        public static string Ids_Config_vc_DialParamVersion
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DialParamVersion"); }
        }

        public static ATResourceString Ids_Config_vc_DialParamVersionObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DialParamVersion"); }
        }

        /// <summary>
        /// The string property and its Obj twin are independent. Callers can use either one without
        /// touching the other first, and neither call changes what the other returns.
        /// </summary>
        public static string Ids_Config_vc_EnableAgent
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_EnableAgent"); }
        }

        public static ATResourceString Ids_Config_vc_EnableAgentObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_EnableAgent"); }
        }

        /// <summary>
        /// This is the first of the keys prefixed "ids_vc_type_" rather than "ids_config_vc_". The
        /// prefix is part of the key, so these entries cannot be found under the config prefix and
        /// the reverse also holds.
        /// </summary>
        public static string Ids_Vc_type_Numeric
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_Numeric"); }
        }

        public static ATResourceString Ids_Vc_type_NumericObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_Numeric"); }
        }

        public static string Ids_Config_vc_SIPDomain
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPDomain"); }
        }

        public static ATResourceString Ids_Config_vc_SIPDomainObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPDomain"); }
        }

        /// <summary>
        /// The key keeps a lower-case "c" ("ids_callNotFound") while the property name upper-cases
        /// it. A key therefore cannot be worked out reliably from its property name; the quoted
        /// text is what counts.
        /// </summary>
        public static string Ids_CallNotFound
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_callNotFound"); }
        }

        public static ATResourceString Ids_CallNotFoundObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_callNotFound"); }
        }

        /// <summary>
        /// The "Fmt" in this key is only part of its name. Unlike the methods further down, this
        /// member takes no argument and uses GetString, not Format.
        /// </summary>
        public static string Ids_Config_vc_DefaultLineToDisplayFmt
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DefaultLineToDisplayFmt"); }
        }

        public static ATResourceString Ids_Config_vc_DefaultLineToDisplayFmtObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DefaultLineToDisplayFmt"); }
        }

        /// <summary>
        /// Returns text for the key "ids_config_vc_MulapPrefix" exactly as spelled. The name is
        /// used as it stands, and the key string must match the resource entry letter for letter.
        /// </summary>
        public static string Ids_Config_vc_MulapPrefix
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_MulapPrefix"); }
        }

        public static ATResourceString Ids_Config_vc_MulapPrefixObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_MulapPrefix"); }
        }

        public static string Ids_Config_vc_DefaultPhoneToDisplayFmt
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DefaultPhoneToDisplayFmt"); }
        }

        public static ATResourceString Ids_Config_vc_DefaultPhoneToDisplayFmtObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DefaultPhoneToDisplayFmt"); }
        }

        public static string Ids_Config_vc_SIP_GW_Dial_In_Prefix
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIP_GW_Dial_In_Prefix"); }
        }

        public static ATResourceString Ids_Config_vc_SIP_GW_Dial_In_PrefixObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIP_GW_Dial_In_Prefix"); }
        }

        /// <summary>
        /// This certificate entry is a plain property with no argument. The two certificate entries
        /// further down are methods that take arg0 and go through Format, so the three are not
        /// interchangeable.
        /// </summary>
        public static string Ids_Config_CertificateMissing
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_CertificateMissing"); }
        }

        public static ATResourceString Ids_Config_CertificateMissingObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_CertificateMissing"); }
        }

        public static string Ids_Config_vc_PhonemailPort
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_PhonemailPort"); }
        }

        public static ATResourceString Ids_Config_vc_PhonemailPortObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_PhonemailPort"); }
        }

        /// <summary>
        /// Follows the same two-member pattern as the entries around it. Moving a pair within the
        /// class does not change any lookup, because order plays no part in resolution.
        /// </summary>
        public static string Ids_Config_vc_DialParamFlags
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DialParamFlags"); }
        }

        public static ATResourceString Ids_Config_vc_DialParamFlagsObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DialParamFlags"); }
        }

        /// <summary>
        /// This is the first key with the "ids_vc_label_" prefix. It is a third key family
        /// alongside "ids_config_vc_" and "ids_vc_type_", and the same string-plus-Obj pattern
        /// applies.
        /// </summary>
        public static string Ids_Vc_label_Description
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_label_Description"); }
        }

        public static ATResourceString Ids_Vc_label_DescriptionObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_label_Description"); }
        }

        public static string Ids_Config_vc_ConsoleIdentification
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_ConsoleIdentification"); }
        }

        public static ATResourceString Ids_Config_vc_ConsoleIdentificationObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_ConsoleIdentification"); }
        }

        /// <summary>
        /// The key names a log file, but the property returns resource text from GetString. It
        /// opens no file and checks no path.
        /// </summary>
        public static string Ids_Config_vc_XccFsLogFile
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_XccFsLogFile"); }
        }

        public static ATResourceString Ids_Config_vc_XccFsLogFileObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_XccFsLogFile"); }
        }

        public static string Ids_Config_vc_PhoneToDisplay
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_PhoneToDisplay"); }
        }

        public static ATResourceString Ids_Config_vc_PhoneToDisplayObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_PhoneToDisplay"); }
        }

        /// <summary>
        /// One of the "ids_vc_type_" entries. Its text comes from the same group as every other
        /// member, so all type names resolve through the same ATResourceServices lookup.
        /// </summary>
        public static string Ids_Vc_type_Bool
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_Bool"); }
        }

        public static ATResourceString Ids_Vc_type_BoolObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_Bool"); }
        }

        public static string Ids_Config_vc_TieLineCodes
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_TieLineCodes"); }
        }

        public static ATResourceString Ids_Config_vc_TieLineCodesObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_TieLineCodes"); }
        }

        /// <summary>
        /// This key begins "ids_vline", which makes it a separate entry from
        /// "ids_lineForUserNotFound" further down. Swapping one for the other would show a
        /// different message without any error.
        /// </summary>
        public static string Ids_VlineForUserNotFound
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vlineForUserNotFound"); }
        }

        public static ATResourceString Ids_VlineForUserNotFoundObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vlineForUserNotFound"); }
        }

        /// <summary>
        /// The key mentions a port, but the getter returns only resource text. No number is parsed
        /// or validated here.
        /// </summary>
        public static string Ids_Config_vc_CAPMngPort
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_CAPMngPort"); }
        }

        public static ATResourceString Ids_Config_vc_CAPMngPortObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_CAPMngPort"); }
        }

        public static string Ids_Vc_type_String
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_String"); }
        }

        public static ATResourceString Ids_Vc_type_StringObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_String"); }
        }

        /// <summary>
        /// The key "ids_config_vc_TileLineMatch" is spelled exactly as the property name. It is a
        /// different entry from "ids_config_vc_TieLineCodes", and each resolves only to its own
        /// text.
        /// </summary>
        public static string Ids_Config_vc_TileLineMatch
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_TileLineMatch"); }
        }

        public static ATResourceString Ids_Config_vc_TileLineMatchObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_TileLineMatch"); }
        }

        public static string Ids_Vc_label_Type
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_label_Type"); }
        }

        public static ATResourceString Ids_Vc_label_TypeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_label_Type"); }
        }

        /// <summary>
        /// Like the other "ids_config_vc_SIP" entries, this is a single string lookup. Grouping by
        /// name prefix has no effect on how the text is resolved.
        /// </summary>
        public static string Ids_Config_vc_SIPFlags
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPFlags"); }
        }

        public static ATResourceString Ids_Config_vc_SIPFlagsObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPFlags"); }
        }

        public static string Ids_Config_vc_SIPFormatDestinationID
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPFormatDestinationID"); }
        }

        public static ATResourceString Ids_Config_vc_SIPFormatDestinationIDObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPFormatDestinationID"); }
        }

        public static string Ids_Config_vc_DisplayToDialable
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DisplayToDialable"); }
        }

        public static ATResourceString Ids_Config_vc_DisplayToDialableObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DisplayToDialable"); }
        }

        /// <summary>
        /// The "StringArray" type entry is a separate key from "ids_vc_type_String". Each returns
        /// its own resource text.
        /// </summary>
        public static string Ids_Vc_type_StringArray
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_StringArray"); }
        }

        public static ATResourceString Ids_Vc_type_StringArrayObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_StringArray"); }
        }

        public static string Ids_Config_vc_Support
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Support"); }
        }

        public static ATResourceString Ids_Config_vc_SupportObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Support"); }
        }

        public static string Ids_Config_vc_LineToDisplay
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_LineToDisplay"); }
        }

        public static ATResourceString Ids_Config_vc_LineToDisplayObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_LineToDisplay"); }
        }

        public static string Ids_Config_vc_Routing
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Routing"); }
        }

        public static ATResourceString Ids_Config_vc_RoutingObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Routing"); }
        }

        /// <summary>
        /// Returns text only. Nothing here splits, counts or otherwise handles the numbers the key
        /// names.
        /// </summary>
        public static string Ids_Config_vc_TrunkNumbers
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_TrunkNumbers"); }
        }

        public static ATResourceString Ids_Config_vc_TrunkNumbersObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_TrunkNumbers"); }
        }

        /// <summary>
        /// Passes arg0 straight to ATResourceServices.Format along with the group and key, and
        /// returns whatever Format produces. No check is made on arg0, so null or any other object
        /// reaches Format unchanged.
        /// </summary>
        public static string Ids_Config_CertificateNotFound(object arg0)
        {
            return ATResourceServices.Format("TelephonyCltExportServer", "ids_config_CertificateNotFound", arg0);
        }

        /// <summary>
        /// Passes arg0 to the ATResourceString constructor along with the group and key. The
        /// argument travels with the object instead of being formatted here. A new instance is
        /// created on every call, even for the same arg0.
        /// </summary>
        public static ATResourceString Ids_Config_CertificateNotFoundObj(object arg0)
        {
            return new ATResourceString("TelephonyCltExportServer", "ids_config_CertificateNotFound", arg0);
        }

        /// <summary>
        /// The key "ids_lineForUserNotFound" differs from the "ids_vlineForUserNotFound" key above
        /// only by its leading letters. Callers must pick the member that matches the message they
        /// mean.
        /// </summary>
        public static string Ids_LineForUserNotFound
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_lineForUserNotFound"); }
        }

        public static ATResourceString Ids_LineForUserNotFoundObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_lineForUserNotFound"); }
        }

        public static string Ids_Config_vc_SIPSessionTimer
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPSessionTimer"); }
        }

        public static ATResourceString Ids_Config_vc_SIPSessionTimerObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPSessionTimer"); }
        }

        /// <summary>
        /// This is a long key with several underscore-separated words. The quoted text must match
        /// the resource entry exactly, underscores and case included.
        /// </summary>
        public static string Ids_Config_vc_Use_Direct_Redirection_Via_Prefix
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Use_Direct_Redirection_Via_Prefix"); }
        }

        public static ATResourceString Ids_Config_vc_Use_Direct_Redirection_Via_PrefixObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Use_Direct_Redirection_Via_Prefix"); }
        }

        /// <summary>
        /// The key contains the number 180 as part of its name. This class returns only the text
        /// the key resolves to and does nothing with the number.
        /// </summary>
        public static string Ids_Config_vc_Xcc_Force_SIP_180_Ringing
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Xcc_Force_SIP_180_Ringing"); }
        }

        public static ATResourceString Ids_Config_vc_Xcc_Force_SIP_180_RingingObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Xcc_Force_SIP_180_Ringing"); }
        }

        public static string Ids_Config_vc_Xcc_Dtmf_Payload_Type
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Xcc_Dtmf_Payload_Type"); }
        }

        public static ATResourceString Ids_Config_vc_Xcc_Dtmf_Payload_TypeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Xcc_Dtmf_Payload_Type"); }
        }

        public static string Ids_Config_vc_Xcc_Line_CLIP
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIP"); }
        }

        public static ATResourceString Ids_Config_vc_Xcc_Line_CLIPObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIP"); }
        }

        /// <summary>
        /// The key here is "ids_config_vc_Xcc_Line_CLIPInternal", with no underscore before
        /// "Internal", although the property name has one. Rebuilding the key from the property
        /// name would miss the entry.
        /// </summary>
        public static string Ids_Config_vc_Xcc_Line_CLIP_Internal
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIPInternal"); }
        }

        public static ATResourceString Ids_Config_vc_Xcc_Line_CLIP_InternalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIPInternal"); }
        }

        /// <summary>
        /// Like the entry above, the key drops the underscore before "Mode"
        /// ("ids_config_vc_Xcc_Line_CLIPMode"). The quoted key, not the property name, is what the
        /// lookup uses.
        /// </summary>
        public static string Ids_Config_vc_Xcc_Line_CLIP_Mode
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIPMode"); }
        }

        public static ATResourceString Ids_Config_vc_Xcc_Line_CLIP_ModeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Xcc_Line_CLIPMode"); }
        }

        public static string Ids_Config_vc_Gw_Listed_Directory_Numbers
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_Gw_Listed_Directory_Numbers"); }
        }

        public static ATResourceString Ids_Config_vc_Gw_Listed_Directory_NumbersObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_Gw_Listed_Directory_Numbers"); }
        }

        /// <summary>
        /// One of the regular-expression type entries. It pairs with "ids_vc_type_RegExpReplace"
        /// further down, and each key resolves independently.
        /// </summary>
        public static string Ids_Vc_type_RegExpMatch
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_RegExpMatch"); }
        }

        public static ATResourceString Ids_Vc_type_RegExpMatchObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_RegExpMatch"); }
        }

        public static string Ids_Config_vc_TAPILineName
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_TAPILineName"); }
        }

        public static ATResourceString Ids_Config_vc_TAPILineNameObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_TAPILineName"); }
        }

        public static string Ids_Config_vc_SIPPort
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPPort"); }
        }

        public static ATResourceString Ids_Config_vc_SIPPortObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPPort"); }
        }

        public static string Ids_Config_vc_SIPFormatDeviceID
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIPFormatDeviceID"); }
        }

        public static ATResourceString Ids_Config_vc_SIPFormatDeviceIDObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIPFormatDeviceID"); }
        }

        public static string Ids_Config_vc_NodeIDs
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_NodeIDs"); }
        }

        public static ATResourceString Ids_Config_vc_NodeIDsObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_NodeIDs"); }
        }

        /// <summary>
        /// Returns what GetString yields for this key. No credential is read, stored or compared
        /// anywhere in this class.
        /// </summary>
        public static string Ids_Config_vc_CAPPwd
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_CAPPwd"); }
        }

        public static ATResourceString Ids_Config_vc_CAPPwdObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_CAPPwd"); }
        }

        public static string Ids_Config_vc_CAPAppID
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_CAPAppID"); }
        }

        public static ATResourceString Ids_Config_vc_CAPAppIDObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_CAPAppID"); }
        }

        /// <summary>
        /// A method rather than a property, because its text takes one argument. arg0 is passed
        /// through to ATResourceServices.Format untouched, so how it shows in the result depends on
        /// that text.
        /// </summary>
        public static string Ids_Config_CertificateNoPrivateKey(object arg0)
        {
            return ATResourceServices.Format("TelephonyCltExportServer", "ids_config_CertificateNoPrivateKey", arg0);
        }

        /// <summary>
        /// Builds an ATResourceString with arg0 for the same key as the method above. The string
        /// method and this one take the same argument, so they should be given the same value.
        /// </summary>
        public static ATResourceString Ids_Config_CertificateNoPrivateKeyObj(object arg0)
        {
            return new ATResourceString("TelephonyCltExportServer", "ids_config_CertificateNoPrivateKey", arg0);
        }

        public static string Ids_Vc_type_RegExpReplace
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_vc_type_RegExpReplace"); }
        }

        public static ATResourceString Ids_Vc_type_RegExpReplaceObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_vc_type_RegExpReplace"); }
        }

        public static string Ids_Config_vc_ExtToInt
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_ExtToInt"); }
        }

        public static ATResourceString Ids_Config_vc_ExtToIntObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_ExtToInt"); }
        }

        public static string Ids_Config_vc_TapiMode
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_TapiMode"); }
        }

        public static ATResourceString Ids_Config_vc_TapiModeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_TapiMode"); }
        }

        public static string Ids_Config_vc_SIP_GW_Caller_ID_Type
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_SIP_GW_Caller_ID_Type"); }
        }

        public static ATResourceString Ids_Config_vc_SIP_GW_Caller_ID_TypeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_SIP_GW_Caller_ID_Type"); }
        }

        /// <summary>
        /// Resolves "ids_config_vc_DisplayToHashCode" as a plain string lookup. No hash is computed
        /// here; the name is only the key.
        /// </summary>
        public static string Ids_Config_vc_DisplayToHashCode
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_DisplayToHashCode"); }
        }

        public static ATResourceString Ids_Config_vc_DisplayToHashCodeObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_DisplayToHashCode"); }
        }

        /// <summary>
        /// Returns resource text for the key, with no check or verification carried out by the
        /// getter itself.
        /// </summary>
        public static string Ids_Config_vc_CreateLineVerify
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_config_vc_CreateLineVerify"); }
        }

        public static ATResourceString Ids_Config_vc_CreateLineVerifyObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_config_vc_CreateLineVerify"); }
        }

        /// <summary>
        /// This starts the "ids_cno_" key family, which sits beside the config, type and label
        /// families. It follows the same pairing, with Format-based methods where one argument is
        /// taken.
        /// </summary>
        public static string Ids_Cno_Dial
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_Dial"); }
        }

        public static ATResourceString Ids_Cno_DialObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_Dial"); }
        }

        /// <summary>
        /// Takes one argument, which ATResourceServices.Format receives with the key
        /// "ids_cno_Display". Calls with different arg0 values can give different strings from the
        /// same key.
        /// </summary>
        public static string Ids_Cno_Display(object arg0)
        {
            return ATResourceServices.Format("TelephonyCltExportServer", "ids_cno_Display", arg0);
        }

        public static ATResourceString Ids_Cno_DisplayObj(object arg0)
        {
            return new ATResourceString("TelephonyCltExportServer", "ids_cno_Display", arg0);
        }

        /// <summary>
        /// This is a separate key from "ids_cno_Display". It also takes one argument, and both are
        /// resolved through Format in the same way.
        /// </summary>
        public static string Ids_Cno_DisplayDefault(object arg0)
        {
            return ATResourceServices.Format("TelephonyCltExportServer", "ids_cno_DisplayDefault", arg0);
        }

        public static ATResourceString Ids_Cno_DisplayDefaultObj(object arg0)
        {
            return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayDefault", arg0);
        }

        public static string Ids_Cno_External
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_External"); }
        }

        public static ATResourceString Ids_Cno_ExternalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_External"); }
        }

        public static string Ids_Cno_Hash
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_Hash"); }
        }

        public static ATResourceString Ids_Cno_HashObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_Hash"); }
        }

        /// <summary>
        /// Like the other one-argument "ids_cno_" entries, it hands arg0 to Format unchanged. The
        /// Obj twin below stores the argument in a new ATResourceString.
        /// </summary>
        public static string Ids_Cno_PBX(object arg0)
        {
            return ATResourceServices.Format("TelephonyCltExportServer", "ids_cno_PBX", arg0);
        }

        public static ATResourceString Ids_Cno_PBXObj(object arg0)
        {
            return new ATResourceString("TelephonyCltExportServer", "ids_cno_PBX", arg0);
        }

        public static string Ids_Cno_Search
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_Search"); }
        }

        public static ATResourceString Ids_Cno_SearchObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_Search"); }
        }

        public static string Ids_Cno_Tie
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_Tie"); }
        }

        public static ATResourceString Ids_Cno_TieObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_Tie"); }
        }

        /// <summary>
        /// The first of eight "ids_cno_DisplayFmt_" entries. Each is a plain argument-free property
        /// pair, so the text comes back as stored in the resource group.
        /// </summary>
        public static string Ids_Cno_DisplayFmt_CanonicalInternational
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CanonicalInternational"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_CanonicalInternationalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CanonicalInternational"); }
        }

        public static string Ids_Cno_DisplayFmt_CanonicalNational
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CanonicalNational"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_CanonicalNationalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CanonicalNational"); }
        }

        public static string Ids_Cno_DisplayFmt_CommonInternal
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CommonInternal"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_CommonInternalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CommonInternal"); }
        }

        /// <summary>
        /// A separate key within the DisplayFmt family. It takes no argument, whatever text its
        /// entry holds.
        /// </summary>
        public static string Ids_Cno_DisplayFmt_Custom
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_Custom"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_CustomObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_Custom"); }
        }

        /// <summary>
        /// The key ends in "E164", spelled as in the property name. It resolves through GetString
        /// like the other DisplayFmt entries.
        /// </summary>
        public static string Ids_Cno_DisplayFmt_E164
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_E164"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_E164Obj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_E164"); }
        }

        public static string Ids_Cno_DisplayFmt_International
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_International"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_InternationalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_International"); }
        }

        public static string Ids_Cno_DisplayFmt_National
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_National"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_NationalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_National"); }
        }

        /// <summary>
        /// The last entry in the class, and part of the DisplayFmt family although it is placed
        /// apart from "ids_cno_DisplayFmt_CommonInternal". Placement has no effect on lookup, so
        /// new entries can go anywhere in the class.
        /// </summary>
        public static string Ids_Cno_DisplayFmt_CommonCanonical
        {
            get { return ATResourceServices.GetString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CommonCanonical"); }
        }

        public static ATResourceString Ids_Cno_DisplayFmt_CommonCanonicalObj
        {
            get { return new ATResourceString("TelephonyCltExportServer", "ids_cno_DisplayFmt_CommonCanonical"); }
        }
    }
}
