/*
 * Gives every text of the client resource table "AtlasClt" its own static member, so callers read
 * a text or pass its arguments by member name rather than by key string. Each member hands the
 * fixed table name and its key to ATResourceServices: GetString when the text takes no arguments,
 * Format when it does, or the ATResourceString constructor for the "Obj" members. Parameters are
 * packed into a new object array in their declared order. ResX keeps no state and caches nothing,
 * so every read repeats the lookup or builds a new object. Apart from the "Obj" suffix, a member
 * name matches its key except for the first letter ("Ids_" against "ids_"), and LICENSE_ members
 * match their keys exactly.
 */
namespace CALBEREL.Atlas {
	using CALBEREL.Atlas.Resource;

	/// <summary>
	/// Access to the strings of the client resource table "AtlasClt" (AtlasClt.resx). A plain member
	/// fetches the text now; its "Obj" twin builds an ATResourceString with the same table and key for
	/// later resolution in the reader's language.
	/// </summary>
	internal sealed class ResX {
		/// <summary>
		/// An expression-bodied property runs its body on every read, so each access calls
		/// GetString again; a caller that needs the text several times in one message can keep it
		/// in a local.
		/// </summary>
		public static string Ids_ATIPServices_Exception_Argument => ATResourceServices.GetString("AtlasClt", "ids_ATIPServices_Exception_Argument");

		/// <summary>
		/// A member with parameters becomes a method calling Format; for example
		/// Ids_ATIPServices_Exception_NoIPV4Address(host) passes new object[] { host }, and filling
		/// the text with that value is left to ATResourceServices.Format.
		/// </summary>
		public static string Ids_ATIPServices_Exception_NoIPV4Address(object arg0) => ATResourceServices.Format("AtlasClt", "ids_ATIPServices_Exception_NoIPV4Address", new object[] { arg0 });

		/// <summary>
		/// The singular key here and the plural key below ("...Addresses") are separate entries
		/// with one argument each; nothing in this class chooses between them, so the caller picks
		/// the one that fits.
		/// </summary>
		public static string Ids_ATIPServices_Exception_NoLocalIPV4Address(object arg0) => ATResourceServices.Format("AtlasClt", "ids_ATIPServices_Exception_NoLocalIPV4Address", new object[] { arg0 });

		public static string Ids_ATIPServices_Exception_NoLocalIPV4Addresses(object arg0) => ATResourceServices.Format("AtlasClt", "ids_ATIPServices_Exception_NoLocalIPV4Addresses", new object[] { arg0 });

		/// <summary>
		/// Four parameters become array elements 0 to 3 in declared order, so swapping two
		/// arguments at a call site changes the message without any compile error, since all are
		/// typed object.
		/// </summary>
		public static ATResourceString Ids_ATResourceException1Obj(object arg0, object arg1, object arg2, object arg3) => new ATResourceString("AtlasClt", "ids_ATResourceException1", new object[] { arg0, arg1, arg2, arg3 });

		/// <summary>
		/// This member makes no ATResourceServices call itself; it only constructs an
		/// ATResourceString holding the table, the key and a one-element argument array.
		/// </summary>
		public static ATResourceString Ids_ATResourceException2Obj(object arg0) => new ATResourceString("AtlasClt", "ids_ATResourceException2", new object[] { arg0 });

		/// <summary>
		/// Two arguments, passed as elements 0 and 1; a value type such as an int is boxed into the
		/// object array.
		/// </summary>
		public static string Ids_ATResourceLoader(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_ATResourceLoader", new object[] { arg0, arg1 });

		public static string Ids_And => ATResourceServices.GetString("AtlasClt", "ids_And");

		/// <summary>
		/// An "Obj" member without parameters uses the table-and-key constructor; because the body
		/// runs per read, two reads return two distinct instances, so reference comparison between
		/// them is false.
		/// </summary>
		public static ATResourceString Ids_ConnectionAlreadyConnectedObj => new ATResourceString("AtlasClt", "ids_ConnectionAlreadyConnected");

		/// <summary>
		/// Both arguments are handed to Format in declared order, element 0 first and element 1
		/// second.
		/// </summary>
		public static string Ids_ConnectionConnectedAsUser(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_ConnectionConnectedAsUser", new object[] { arg0, arg1 });

		public static ATResourceString Ids_ConnectionCouldNotOpenDataTransferChannelObj => new ATResourceString("AtlasClt", "ids_ConnectionCouldNotOpenDataTransferChannel");

		public static ATResourceString Ids_ConnectionCouldNotStartUcSsoObj => new ATResourceString("AtlasClt", "ids_ConnectionCouldNotStartUcSso");

		public static ATResourceString Ids_ConnectionInvalidConfigurationFileSectionMissingObj(object arg0) => new ATResourceString("AtlasClt", "ids_ConnectionInvalidConfigurationFileSectionMissing", new object[] { arg0 });

		public static ATResourceString Ids_ConnectionInvalidWindowsCredentialsObj => new ATResourceString("AtlasClt", "ids_ConnectionInvalidWindowsCredentials");

		public static ATResourceString Ids_ConnectionKeepAliveFailsObj => new ATResourceString("AtlasClt", "ids_ConnectionKeepAliveFails");

		/// <summary>
		/// Shares the key "ids_ConnectionLoginFailed" with the "Obj" member below; renaming that
		/// key in the table means changing both members.
		/// </summary>
		public static string Ids_ConnectionLoginFailed => ATResourceServices.GetString("AtlasClt", "ids_ConnectionLoginFailed");

		/// <summary>
		/// Same key as the plain member above, built as an ATResourceString instead of a string.
		/// </summary>
		public static ATResourceString Ids_ConnectionLoginFailedObj => new ATResourceString("AtlasClt", "ids_ConnectionLoginFailed");

		public static ATResourceString Ids_ConnectionNoAccessToUcSsoObj => new ATResourceString("AtlasClt", "ids_ConnectionNoAccessToUcSso");

		public static string Ids_ConnectionNotConnected => ATResourceServices.GetString("AtlasClt", "ids_ConnectionNotConnected");

		/// <summary>
		/// Plain and "Obj" forms of "ids_ConnectionServerEndpointNotAvailable" both live here; any
		/// change to the key has to reach both.
		/// </summary>
		public static string Ids_ConnectionServerEndpointNotAvailable => ATResourceServices.GetString("AtlasClt", "ids_ConnectionServerEndpointNotAvailable");

		public static ATResourceString Ids_ConnectionServerEndpointNotAvailableObj => new ATResourceString("AtlasClt", "ids_ConnectionServerEndpointNotAvailable");

		/// <summary>
		/// Another key served by a plain and an "Obj" member; both must be kept in step with the
		/// table.
		/// </summary>
		public static string Ids_ConnectionServerNotAvailable => ATResourceServices.GetString("AtlasClt", "ids_ConnectionServerNotAvailable");

		public static ATResourceString Ids_ConnectionServerNotAvailableObj => new ATResourceString("AtlasClt", "ids_ConnectionServerNotAvailable");

		public static string Ids_ConnectionStateConnecting => ATResourceServices.GetString("AtlasClt", "ids_ConnectionStateConnecting");

		/// <summary>
		/// One argument is passed to Format as element 0 of a new array.
		/// </summary>
		public static string Ids_ConnectionStateDescription(object arg0) => ATResourceServices.Format("AtlasClt", "ids_ConnectionStateDescription", new object[] { arg0 });

		public static string Ids_ConnectionStateDisconnecting => ATResourceServices.GetString("AtlasClt", "ids_ConnectionStateDisconnecting");

		/// <summary>
		/// One-argument "Obj" member: the array { arg0 } goes into the ATResourceString constructor
		/// together with table and key.
		/// </summary>
		public static ATResourceString Ids_ConnectionUnknownErrorObj(object arg0) => new ATResourceString("AtlasClt", "ids_ConnectionUnknownError", new object[] { arg0 });

		public static ATResourceString Ids_ConnectionUnknownTransmittedExceptionObj(object arg0) => new ATResourceString("AtlasClt", "ids_ConnectionUnknownTransmittedException", new object[] { arg0 });

		public static ATResourceString Ids_ConnectionUserCanceledConnectionObj => new ATResourceString("AtlasClt", "ids_ConnectionUserCanceledConnection");

		public static ATResourceString Ids_ConnectionUserChangedToOfflineModeObj => new ATResourceString("AtlasClt", "ids_ConnectionUserChangedToOfflineMode");

		public static ATResourceString Ids_ConnectionUserLockedObj => new ATResourceString("AtlasClt", "ids_ConnectionUserLocked");

		/// <summary>
		/// Key with underscores inside ("Connection_DataTransfer_"); only the first letter differs
		/// between member and key, the rest is copied as written.
		/// </summary>
		public static ATResourceString Ids_Connection_DataTransfer_ErrorObj(object arg0) => new ATResourceString("AtlasClt", "ids_Connection_DataTransfer_Error", new object[] { arg0 });

		public static ATResourceString Ids_Connection_DataTransfer_InvalidTicketObj => new ATResourceString("AtlasClt", "ids_Connection_DataTransfer_InvalidTicket");

		public static ATResourceString Ids_Connection_DataTransfer_NoAccessRightObj => new ATResourceString("AtlasClt", "ids_Connection_DataTransfer_NoAccessRight");

		public static ATResourceString Ids_Connection_DataTransfer_UnknownDownloadTypeObj => new ATResourceString("AtlasClt", "ids_Connection_DataTransfer_UnknownDownloadType");

		public static ATResourceString Ids_Connection_DataTransfer_UnknownUploadTypeObj => new ATResourceString("AtlasClt", "ids_Connection_DataTransfer_UnknownUploadType");

		public static ATResourceString Ids_Connection_InvalidSASLicenseDateObj => new ATResourceString("AtlasClt", "ids_Connection_InvalidSASLicenseDate");

		/// <summary>
		/// Members without parameters, such as this one, always go through GetString, never through
		/// Format.
		/// </summary>
		public static string Ids_Connection_NoAutoLogin => ATResourceServices.GetString("AtlasClt", "ids_Connection_NoAutoLogin");

		public static string Ids_Connection_NoServerWithAutoConnection => ATResourceServices.GetString("AtlasClt", "ids_Connection_NoServerWithAutoConnection");

		/// <summary>
		/// Key shared with the "Obj" member that follows; the two forms differ only in when and how
		/// the text is produced.
		/// </summary>
		public static string Ids_Connection_OnlyLocalClientsAllowed => ATResourceServices.GetString("AtlasClt", "ids_Connection_OnlyLocalClientsAllowed");

		public static ATResourceString Ids_Connection_OnlyLocalClientsAllowedObj => new ATResourceString("AtlasClt", "ids_Connection_OnlyLocalClientsAllowed");

		public static string Ids_ConnectivityPositiveSummary => ATResourceServices.GetString("AtlasClt", "ids_ConnectivityPositiveSummary");

		/// <summary>
		/// Two parameters, packed in declared order into the array for Format.
		/// </summary>
		public static string Ids_Connectivity_AllTestsFailed(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_AllTestsFailed", new object[] { arg0, arg1 });

		public static string Ids_Connectivity_AllTestsPassed(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_AllTestsPassed", new object[] { arg0 });

		public static string Ids_Connectivity_CertificateFailure => ATResourceServices.GetString("AtlasClt", "ids_Connectivity_CertificateFailure");

		public static string Ids_Connectivity_ConnectivityFailureHeader => ATResourceServices.GetString("AtlasClt", "ids_Connectivity_ConnectivityFailureHeader");

		/// <summary>
		/// The request-failed and request-successful members below each take one argument.
		/// </summary>
		public static string Ids_Connectivity_GET_RequestFailed(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_GET_RequestFailed", new object[] { arg0 });

		public static string Ids_Connectivity_GET_RequestSuccessful(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_GET_RequestSuccessful", new object[] { arg0 });

		/// <summary>
		/// Format receives one argument in a new single-element array.
		/// </summary>
		public static string Ids_Connectivity_InvalidIp(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_InvalidIp", new object[] { arg0 });

		/// <summary>
		/// Two arguments, kept in their declared order.
		/// </summary>
		public static string Ids_Connectivity_PingFailed(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_PingFailed", new object[] { arg0, arg1 });

		public static string Ids_Connectivity_PingSuccessful(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_PingSuccessful", new object[] { arg0 });

		public static string Ids_Connectivity_ProxyConfigFailure => ATResourceServices.GetString("AtlasClt", "ids_Connectivity_ProxyConfigFailure");

		public static string Ids_Connectivity_ProxyRequired => ATResourceServices.GetString("AtlasClt", "ids_Connectivity_ProxyRequired");

		public static string Ids_Connectivity_TestPassed(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Connectivity_TestPassed", new object[] { arg0 });

		/// <summary>
		/// Returned exactly as GetString delivers it; this class does not parse or check it as a
		/// format pattern.
		/// </summary>
		public static string Ids_DateFormat => ATResourceServices.GetString("AtlasClt", "ids_DateFormat");

		/// <summary>
		/// The seven day members stand in alphabetical order (Friday, Monday, Saturday, Sunday,
		/// Thursday, Tuesday, Wednesday), not in weekday order; a list in weekday order has to be
		/// built by the caller.
		/// </summary>
		public static string Ids_DayFriday => ATResourceServices.GetString("AtlasClt", "ids_DayFriday");

		public static string Ids_DayMonday => ATResourceServices.GetString("AtlasClt", "ids_DayMonday");

		public static string Ids_DaySaturday => ATResourceServices.GetString("AtlasClt", "ids_DaySaturday");

		public static string Ids_DaySunday => ATResourceServices.GetString("AtlasClt", "ids_DaySunday");

		public static string Ids_DayThursday => ATResourceServices.GetString("AtlasClt", "ids_DayThursday");

		public static string Ids_DayTuesday => ATResourceServices.GetString("AtlasClt", "ids_DayTuesday");

		public static string Ids_DayWednesday => ATResourceServices.GetString("AtlasClt", "ids_DayWednesday");

		/// <summary>
		/// Despite its name, this key takes one argument, wrapped as { arg0 } in the new
		/// ATResourceString.
		/// </summary>
		public static ATResourceString Ids_EmptyObj(object arg0) => new ATResourceString("AtlasClt", "ids_Empty", new object[] { arg0 });

		/// <summary>
		/// Built as an "Obj" member with one argument, like the other exception texts that end in
		/// Obj.
		/// </summary>
		public static ATResourceString Ids_Ex_SSPIErrorExceptionObj(object arg0) => new ATResourceString("AtlasClt", "ids_Ex_SSPIErrorException", new object[] { arg0 });

		public static string Ids_Ex_WrongGuidInFilterElement(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_WrongGuidInFilterElement", new object[] { arg0 });

		public static string Ids_Ex_WrongIntegerInFilterElement(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_WrongIntegerInFilterElement", new object[] { arg0 });

		/// <summary>
		/// Keys keep their inner casing ("cantFindParameter", "genericParmNullNotAllowed"); only
		/// the leading "i" of "ids" is upper-cased in the member name.
		/// </summary>
		public static string Ids_Ex_cantFindParameter(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_cantFindParameter", new object[] { arg0 });

		public static string Ids_Ex_genericParmNullNotAllowed(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_genericParmNullNotAllowed", new object[] { arg0 });

		/// <summary>
		/// Two arguments in declared order, handed to Format.
		/// </summary>
		public static string Ids_Ex_genericParmWrongType(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_Ex_genericParmWrongType", new object[] { arg0, arg1 });

		public static string Ids_Ex_invalidCompareOperator(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_Ex_invalidCompareOperator", new object[] { arg0, arg1 });

		public static string Ids_Ex_invalidParameter(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_invalidParameter", new object[] { arg0 });

		public static string Ids_Ex_invalidParameterOrParamNull(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_invalidParameterOrParamNull", new object[] { arg0 });

		public static string Ids_Ex_noChangeListenerInstalled => ATResourceServices.GetString("AtlasClt", "ids_Ex_noChangeListenerInstalled");

		public static string Ids_Ex_notImplementedFilterClass(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_notImplementedFilterClass", new object[] { arg0 });

		public static string Ids_Ex_unknownedFilterElement(object arg0) => ATResourceServices.Format("AtlasClt", "ids_Ex_unknownedFilterElement", new object[] { arg0 });

		/// <summary>
		/// Two arguments again; with object parameters the compiler cannot catch mixed-up order.
		/// </summary>
		public static string Ids_Ex_wrongCollectionType(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_Ex_wrongCollectionType", new object[] { arg0, arg1 });

		/// <summary>
		/// The query texts below take no arguments and are read through GetString.
		/// </summary>
		public static string Ids_ExceptionATQueryAttributeNameMissing => ATResourceServices.GetString("AtlasClt", "ids_ExceptionATQueryAttributeNameMissing");

		public static string Ids_ExceptionATQueryOperantMissing => ATResourceServices.GetString("AtlasClt", "ids_ExceptionATQueryOperantMissing");

		public static string Ids_ExceptionATQueryStringMissing => ATResourceServices.GetString("AtlasClt", "ids_ExceptionATQueryStringMissing");

		public static string Ids_ExceptionATQueryWrongOperantCount => ATResourceServices.GetString("AtlasClt", "ids_ExceptionATQueryWrongOperantCount");

		/// <summary>
		/// One-argument "Obj" member; the argument array is created when this member is called.
		/// </summary>
		public static ATResourceString Ids_ExceptionGetHardwareIdObj(object arg0) => new ATResourceString("AtlasClt", "ids_ExceptionGetHardwareId", new object[] { arg0 });

		public static ATResourceString Ids_ExceptionWrongPasswordComplexityObj(object arg0) => new ATResourceString("AtlasClt", "ids_ExceptionWrongPasswordComplexity", new object[] { arg0 });

		/// <summary>
		/// Two parameters packed in order into the array for Format.
		/// </summary>
		public static string Ids_ExceptionWrongValueTypeForCollection(object arg0, object arg1) => ATResourceServices.Format("AtlasClt", "ids_ExceptionWrongValueTypeForCollection", new object[] { arg0, arg1 });

		public static string Ids_ExtendedSettingsName => ATResourceServices.GetString("AtlasClt", "ids_ExtendedSettingsName");

		public static string Ids_ExtendedSettingsValue => ATResourceServices.GetString("AtlasClt", "ids_ExtendedSettingsValue");

		/// <summary>
		/// "Obj" member without arguments, so a new ATResourceString with table and key only.
		/// </summary>
		public static ATResourceString Ids_ExternalProcess_CouldNotConnectObj => new ATResourceString("AtlasClt", "ids_ExternalProcess_CouldNotConnect");

		public static string Ids_JournalAllMissedCalls => ATResourceServices.GetString("AtlasClt", "ids_JournalAllMissedCalls");

		public static string Ids_JournalNoMissedCalls => ATResourceServices.GetString("AtlasClt", "ids_JournalNoMissedCalls");

		/// <summary>
		/// The three complexity descriptions are sorted by name (High, Low, Middle), not by level.
		/// </summary>
		public static string Ids_PasswordComplexityLevelHighDescription => ATResourceServices.GetString("AtlasClt", "ids_PasswordComplexityLevelHighDescription");

		public static string Ids_PasswordComplexityLevelLowDescription => ATResourceServices.GetString("AtlasClt", "ids_PasswordComplexityLevelLowDescription");

		public static string Ids_PasswordComplexityLevelMiddleDescription => ATResourceServices.GetString("AtlasClt", "ids_PasswordComplexityLevelMiddleDescription");

		/// <summary>
		/// The thirteen post-processing members follow ordinal name order, so "Minutes10" comes
		/// before "Minutes2" because '1' sorts before '2'; their order here says nothing about
		/// duration.
		/// </summary>
		public static string Ids_PostProcessingTime_Hours1 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Hours1");

		public static string Ids_PostProcessingTime_Manual => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Manual");

		public static string Ids_PostProcessingTime_Minutes10 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes10");

		public static string Ids_PostProcessingTime_Minutes15 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes15");

		public static string Ids_PostProcessingTime_Minutes2 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes2");

		public static string Ids_PostProcessingTime_Minutes3 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes3");

		public static string Ids_PostProcessingTime_Minutes30 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes30");

		public static string Ids_PostProcessingTime_Minutes4 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes4");

		public static string Ids_PostProcessingTime_Minutes5 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Minutes5");

		/// <summary>
		/// Each post-processing entry, "None" and "Manual" included, is its own key, read through
		/// GetString.
		/// </summary>
		public static string Ids_PostProcessingTime_None => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_None");

		public static string Ids_PostProcessingTime_Seconds30 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Seconds30");

		public static string Ids_PostProcessingTime_Seconds60 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Seconds60");

		public static string Ids_PostProcessingTime_Seconds90 => ATResourceServices.GetString("AtlasClt", "ids_PostProcessingTime_Seconds90");

		/// <summary>
		/// The three scheduled-converter texts take no arguments.
		/// </summary>
		public static string Ids_ScheduledConverterClosed => ATResourceServices.GetString("AtlasClt", "ids_ScheduledConverterClosed");

		public static string Ids_ScheduledConverterUntil => ATResourceServices.GetString("AtlasClt", "ids_ScheduledConverterUntil");

		public static string Ids_ScheduledConverterYearly => ATResourceServices.GetString("AtlasClt", "ids_ScheduledConverterYearly");

		/// <summary>
		/// Eight sound members follow, each a plain GetString with its own key.
		/// </summary>
		public static string Ids_SoundExclusions => ATResourceServices.GetString("AtlasClt", "ids_SoundExclusions");

		public static string Ids_SoundExit => ATResourceServices.GetString("AtlasClt", "ids_SoundExit");

		public static string Ids_SoundFallback => ATResourceServices.GetString("AtlasClt", "ids_SoundFallback");

		public static string Ids_SoundForwarding => ATResourceServices.GetString("AtlasClt", "ids_SoundForwarding");

		public static string Ids_SoundGreeting => ATResourceServices.GetString("AtlasClt", "ids_SoundGreeting");

		public static string Ids_SoundJingle => ATResourceServices.GetString("AtlasClt", "ids_SoundJingle");

		public static string Ids_SoundRecording => ATResourceServices.GetString("AtlasClt", "ids_SoundRecording");

		public static string Ids_SoundWaiting => ATResourceServices.GetString("AtlasClt", "ids_SoundWaiting");

		/// <summary>
		/// Nine strategy members follow in alphabetical order; each maps to one key and takes no
		/// arguments.
		/// </summary>
		public static string Ids_StrategyAgentWithFewestCalls => ATResourceServices.GetString("AtlasClt", "ids_StrategyAgentWithFewestCalls");

		public static string Ids_StrategyAgentWithLeastTalkTime => ATResourceServices.GetString("AtlasClt", "ids_StrategyAgentWithLeastTalkTime");

		public static string Ids_StrategyLongestIdleAgent => ATResourceServices.GetString("AtlasClt", "ids_StrategyLongestIdleAgent");

		public static string Ids_StrategyRandom => ATResourceServices.GetString("AtlasClt", "ids_StrategyRandom");

		public static string Ids_StrategyRingAll => ATResourceServices.GetString("AtlasClt", "ids_StrategyRingAll");

		public static string Ids_StrategyRingProgressively => ATResourceServices.GetString("AtlasClt", "ids_StrategyRingProgressively");

		public static string Ids_StrategyRoundRobin => ATResourceServices.GetString("AtlasClt", "ids_StrategyRoundRobin");

		public static string Ids_StrategySequentiallyByAgentOrder => ATResourceServices.GetString("AtlasClt", "ids_StrategySequentiallyByAgentOrder");

		public static string Ids_StrategyTopDown => ATResourceServices.GetString("AtlasClt", "ids_StrategyTopDown");

		/// <summary>
		/// Returned as stored in the table; nothing here turns it into a culture or checks it.
		/// </summary>
		public static string Ids_TimeCultureInfoStr => ATResourceServices.GetString("AtlasClt", "ids_TimeCultureInfoStr");

		public static string Ids_TimeFormat => ATResourceServices.GetString("AtlasClt", "ids_TimeFormat");

		public static string Ids_TimeFormatEnding => ATResourceServices.GetString("AtlasClt", "ids_TimeFormatEnding");

		/// <summary>
		/// The member name repeats its key's spelling "TwentyforHours" as written.
		/// </summary>
		public static string Ids_TwentyforHours => ATResourceServices.GetString("AtlasClt", "ids_TwentyforHours");

		/// <summary>
		/// Every LICENSE_ entry comes as a pair, a plain text and a "_FORMAT" key taking one
		/// argument; the two are separate keys, so each must exist in the table.
		/// </summary>
		public static string LICENSE_0_FOUNDATION => ATResourceServices.GetString("AtlasClt", "LICENSE_0_FOUNDATION");

		/// <summary>
		/// The "_FORMAT" variant passes { arg0 } to Format under its own key, not under the key of
		/// the plain member above.
		/// </summary>
		public static string LICENSE_0_FOUNDATION_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_0_FOUNDATION_FORMAT", new object[] { arg0 });

		public static string LICENSE_21_OFFICE_TAPI => ATResourceServices.GetString("AtlasClt", "LICENSE_21_OFFICE_TAPI");

		public static string LICENSE_21_OFFICE_TAPI_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_21_OFFICE_TAPI_FORMAT", new object[] { arg0 });

		public static string LICENSE_26_UC_FAX => ATResourceServices.GetString("AtlasClt", "LICENSE_26_UC_FAX");

		public static string LICENSE_26_UC_FAX_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_26_UC_FAX_FORMAT", new object[] { arg0 });

		public static string LICENSE_27_UC_VOICEMAIL => ATResourceServices.GetString("AtlasClt", "LICENSE_27_UC_VOICEMAIL");

		public static string LICENSE_27_UC_VOICEMAIL_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_27_UC_VOICEMAIL_FORMAT", new object[] { arg0 });

		public static string LICENSE_36_UC_AUTOATTENDANT => ATResourceServices.GetString("AtlasClt", "LICENSE_36_UC_AUTOATTENDANT");

		public static string LICENSE_36_UC_AUTOATTENDANT_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_36_UC_AUTOATTENDANT_FORMAT", new object[] { arg0 });

		/// <summary>
		/// Same pair pattern: one plain GetString, then a one-argument Format under the "_FORMAT"
		/// key.
		/// </summary>
		public static string LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB => ATResourceServices.GetString("AtlasClt", "LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB");

		public static string LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB_FORMAT", new object[] { arg0 });

		public static string LICENSE_42_ANALYTICS => ATResourceServices.GetString("AtlasClt", "LICENSE_42_ANALYTICS");

		public static string LICENSE_42_ANALYTICS_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_42_ANALYTICS_FORMAT", new object[] { arg0 });

		public static string LICENSE_44_FOUNDATION_FEATURE_PACK => ATResourceServices.GetString("AtlasClt", "LICENSE_44_FOUNDATION_FEATURE_PACK");

		public static string LICENSE_44_FOUNDATION_FEATURE_PACK_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_44_FOUNDATION_FEATURE_PACK_FORMAT", new object[] { arg0 });

		/// <summary>
		/// Pair of plain text and one-argument "_FORMAT" key, like every other LICENSE_ entry.
		/// </summary>
		public static string LICENSE_45_APPLINK => ATResourceServices.GetString("AtlasClt", "LICENSE_45_APPLINK");

		public static string LICENSE_45_APPLINK_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_45_APPLINK_FORMAT", new object[] { arg0 });

		public static string LICENSE_46_IP_CHANNEL => ATResourceServices.GetString("AtlasClt", "LICENSE_46_IP_CHANNEL");

		public static string LICENSE_46_IP_CHANNEL_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_46_IP_CHANNEL_FORMAT", new object[] { arg0 });

		public static string LICENSE_47_APPLINK_PLUS_PACK => ATResourceServices.GetString("AtlasClt", "LICENSE_47_APPLINK_PLUS_PACK");

		public static string LICENSE_47_APPLINK_PLUS_PACK_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_47_APPLINK_PLUS_PACK_FORMAT", new object[] { arg0 });

		public static string LICENSE_49_PBX_LINK => ATResourceServices.GetString("AtlasClt", "LICENSE_49_PBX_LINK");

		public static string LICENSE_49_PBX_LINK_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_49_PBX_LINK_FORMAT", new object[] { arg0 });

		/// <summary>
		/// The member name equals the key, all upper case, with no "ids_" prefix to adjust.
		/// </summary>
		public static string LICENSE_51_WEBAPIMCP => ATResourceServices.GetString("AtlasClt", "LICENSE_51_WEBAPIMCP");

		public static string LICENSE_51_WEBAPIMCP_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_51_WEBAPIMCP_FORMAT", new object[] { arg0 });

		public static string LICENSE_53_TTSSERVICE => ATResourceServices.GetString("AtlasClt", "LICENSE_53_TTSSERVICE");

		public static string LICENSE_53_TTSSERVICE_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_53_TTSSERVICE_FORMAT", new object[] { arg0 });

		/// <summary>
		/// Stands after LICENSE_53 because members are in ordinal name order, where "9" sorts after
		/// "5"; the order is by name, not by the number in it.
		/// </summary>
		public static string LICENSE_9_SERVER => ATResourceServices.GetString("AtlasClt", "LICENSE_9_SERVER");

		/// <summary>
		/// The last "_FORMAT" member follows the same rule: one argument, wrapped in a new array
		/// and passed to Format.
		/// </summary>
		public static string LICENSE_9_SERVER_FORMAT(object arg0) => ATResourceServices.Format("AtlasClt", "LICENSE_9_SERVER_FORMAT", new object[] { arg0 });
	}
}
