/*
 * Exposes the entries of the "DirectoryConnectorCltExport" resource bundle as static members of
 * ResX, two for each key. The plain member asks ATResourceServices for text at the moment it is
 * called: it uses GetString when the entry takes no arguments and Format when it takes one, two or
 * three. The member ending in Obj instead builds an ATResourceString from the same bundle name,
 * key and arguments, and makes no call to ATResourceServices itself. The class holds no fields, so
 * every access repeats the lookup or allocates a new object, and no member depends on another
 * having run first.
 */
namespace CALBEREL.Atlas.DirectoryConnector {
    using CALBEREL.Atlas.Resource;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal sealed class ResX {
        
        /// <summary>
        /// Formats the entry under "DCInvalidHourException", one of the few keys here without the
        /// lower-case "ids_" prefix, so renaming it in the bundle means changing this literal and
        /// the one in the Obj twin below. arg0 travels as the only element of a fresh one-element
        /// array; a null arg0 still yields an array of length one whose single element is null.
        /// </summary>
        public static string DCInvalidHourException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "DCInvalidHourException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString carrying the same bundle name, key literal and argument
        /// array as the string accessor above. Unlike that accessor, this method makes no call to
        /// ATResourceServices, so it produces an object rather than formatted text.
        /// </summary>
        public static ATResourceString DCInvalidHourExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "DCInvalidHourException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// The member name begins with upper-case "Ids_" while the key begins with lower-case
        /// "ids_", a pattern most members here follow. When searching the bundle for an entry,
        /// match on the string literal rather than on the member name.
        /// </summary>
        public static string Ids_General(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_General", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Same key and one-argument array as Ids_General, wrapped in a new ATResourceString
        /// instead of being formatted now.
        /// </summary>
        public static ATResourceString Ids_GeneralObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_General", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats "ids_DCConfigChangedByOtherProcessException" with one argument. The text is
        /// produced when this method runs, so the caller gets a finished string rather than
        /// something that can be formatted again later.
        /// </summary>
        public static string Ids_DCConfigChangedByOtherProcessException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCConfigChangedByOtherProcessException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Object twin of the accessor above; each call allocates both a new argument array and a
        /// new ATResourceString.
        /// </summary>
        public static ATResourceString Ids_DCConfigChangedByOtherProcessExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConfigChangedByOtherProcessException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats "ids_DCDuplicateLineObject" with one argument, passed as element 0 of the array
        /// handed to Format.
        /// </summary>
        public static string Ids_DCDuplicateLineObject(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCDuplicateLineObject", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCDuplicateLineObjectObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCDuplicateLineObject", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Declared as a property rather than a method because the entry takes no arguments, which
        /// is also why it calls GetString instead of Format. The class caches nothing, so every
        /// read of the property performs the lookup again.
        /// </summary>
        public static string Ids_Lag_003_duration {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_003_duration");
            }
        }
        
        /// <summary>
        /// Uses the two-argument ATResourceString constructor because there is nothing to format.
        /// Two reads of this property return two distinct objects, so object.ReferenceEquals on
        /// them is false.
        /// </summary>
        public static ATResourceString Ids_Lag_003_durationObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_003_duration");
            }
        }
        
        /// <summary>
        /// Example: Ids_FoundObjectCount(42) boxes the int 42 into new object[] {42} before handing
        /// the array to Format. Any value type is boxed this way because the parameter is declared
        /// as object.
        /// </summary>
        public static string Ids_FoundObjectCount(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_FoundObjectCount", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Builds the object form of "ids_FoundObjectCount"; the argument is stored in the array
        /// exactly as passed, boxed if it is a value type.
        /// </summary>
        public static ATResourceString Ids_FoundObjectCountObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_FoundObjectCount", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_descrLogCategory_Data". Together with the Connector, Manager and unsuffixed
        /// keys further down, it forms a family sharing the "ids_descrLogCategory" stem, and each
        /// of these keys has its own property pair.
        /// </summary>
        public static string Ids_DescrLogCategory_Data {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_descrLogCategory_Data");
            }
        }
        
        public static ATResourceString Ids_DescrLogCategory_DataObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_descrLogCategory_Data");
            }
        }
        
        /// <summary>
        /// The Connector member of the "ids_descrLogCategory" key family, read through GetString
        /// with no arguments.
        /// </summary>
        public static string Ids_DescrLogCategory_Connector {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_descrLogCategory_Connector");
            }
        }
        
        public static ATResourceString Ids_DescrLogCategory_ConnectorObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_descrLogCategory_Connector");
            }
        }
        
        /// <summary>
        /// Formats "ids_UserInserted" with one argument; the argument list carries no type check,
        /// so any object, including null, is accepted here.
        /// </summary>
        public static string Ids_UserInserted(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_UserInserted", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_UserInsertedObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_UserInserted", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_rightDescrDCConfigWrite". The keys come in matched pairs,
        /// "ids_rightDCConfigX" and "ids_rightDescrDCConfigX", for X in Create, Read, Write and
        /// Delete, and each key of each pair has its own accessor pair.
        /// </summary>
        public static string Ids_RightDescrDCConfigWrite {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigWrite");
            }
        }
        
        public static ATResourceString Ids_RightDescrDCConfigWriteObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigWrite");
            }
        }
        
        /// <summary>
        /// Reads "ids_lag_001_duration". The lag keys here cover text for 000 through 003 and
        /// duration for 001 through 003; this class declares no accessor for an
        /// "ids_lag_000_duration" key.
        /// </summary>
        public static string Ids_Lag_001_duration {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_001_duration");
            }
        }
        
        public static ATResourceString Ids_Lag_001_durationObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_001_duration");
            }
        }
        
        /// <summary>
        /// The read member of the "ids_rightDescr" key set; its name counterpart is
        /// Ids_RightDCConfigRead further down.
        /// </summary>
        public static string Ids_RightDescrDCConfigRead {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigRead");
            }
        }
        
        public static ATResourceString Ids_RightDescrDCConfigReadObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigRead");
            }
        }
        
        /// <summary>
        /// Reads "ids_OtherProcessModifyConnector" with no arguments. Its key differs from the
        /// one-argument "ids_DCConfigChangedByOtherProcessException" entry, and each is looked up
        /// separately.
        /// </summary>
        public static string Ids_OtherProcessModifyConnector {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_OtherProcessModifyConnector");
            }
        }
        
        public static ATResourceString Ids_OtherProcessModifyConnectorObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_OtherProcessModifyConnector");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCNotRegisteredException" with one argument. Keep this separate from the
        /// no-argument "ids_DCConnectorNotRegistered" property: the two keys and their argument
        /// shapes differ.
        /// </summary>
        public static string Ids_DCNotRegisteredException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCNotRegisteredException", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCNotRegisteredExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCNotRegisteredException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_cycleAborted"; the key uses a lower-case c, while the member name capitalises
        /// it.
        /// </summary>
        public static string Ids_CycleAborted {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_cycleAborted");
            }
        }
        
        public static ATResourceString Ids_CycleAbortedObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_cycleAborted");
            }
        }
        
        /// <summary>
        /// The write member of the "ids_rightDCConfig" key set, paired with
        /// Ids_RightDescrDCConfigWrite above.
        /// </summary>
        public static string Ids_RightDCConfigWrite {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDCConfigWrite");
            }
        }
        
        public static ATResourceString Ids_RightDCConfigWriteObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDCConfigWrite");
            }
        }
        
        /// <summary>
        /// Formats "ids_InsertIdentifyObject" with one argument placed at index 0.
        /// </summary>
        public static string Ids_InsertIdentifyObject(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_InsertIdentifyObject", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_InsertIdentifyObjectObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_InsertIdentifyObject", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// The delete member of the "ids_rightDCConfig" key set.
        /// </summary>
        public static string Ids_RightDCConfigDelete {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDCConfigDelete");
            }
        }
        
        public static ATResourceString Ids_RightDCConfigDeleteObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDCConfigDelete");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCAccessDeniedException" with one argument; a new array is built per call,
        /// so concurrent callers never share argument storage.
        /// </summary>
        public static string Ids_DCAccessDeniedException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCAccessDeniedException", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCAccessDeniedExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCAccessDeniedException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_DCConnectorNotRegistered" with no arguments, unlike the one-argument
        /// "ids_DCNotRegisteredException" accessor.
        /// </summary>
        public static string Ids_DCConnectorNotRegistered {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCConnectorNotRegistered");
            }
        }
        
        public static ATResourceString Ids_DCConnectorNotRegisteredObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConnectorNotRegistered");
            }
        }
        
        /// <summary>
        /// Reads "ids_ConnectorConfigContainerDescr"; its sibling
        /// "ids_ConnectorConfigContainerName" is read by its own property further down.
        /// </summary>
        public static string Ids_ConnectorConfigContainerDescr {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_ConnectorConfigContainerDescr");
            }
        }
        
        public static ATResourceString Ids_ConnectorConfigContainerDescrObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_ConnectorConfigContainerDescr");
            }
        }
        
        /// <summary>
        /// The text member of lag 003, matched by Ids_Lag_003_duration near the top of the class.
        /// </summary>
        public static string Ids_Lag_003_text {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_003_text");
            }
        }
        
        public static ATResourceString Ids_Lag_003_textObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_003_text");
            }
        }
        
        /// <summary>
        /// One of seven weekday keys, ids_Monday through ids_Sunday, each with its own property
        /// pair. They are declared in no weekday order, so nothing here supplies them as a
        /// sequence.
        /// </summary>
        public static string Ids_Friday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Friday");
            }
        }
        
        public static ATResourceString Ids_FridayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Friday");
            }
        }
        
        /// <summary>
        /// Weekday key "ids_Monday", read through GetString with no arguments.
        /// </summary>
        public static string Ids_Monday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Monday");
            }
        }
        
        public static ATResourceString Ids_MondayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Monday");
            }
        }
        
        /// <summary>
        /// Two arguments go into the array in parameter order, arg0 at index 0 and arg1 at index 1.
        /// Example: Ids_DCInvalidDayException("x", 9) builds new object[] {"x", 9}, and swapping
        /// the arguments at a call site swaps their positions.
        /// </summary>
        public static string Ids_DCInvalidDayException(object arg0, object arg1) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCInvalidDayException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Object twin with the same two-element array; argument order is kept exactly as in the
        /// string accessor.
        /// </summary>
        public static ATResourceString Ids_DCInvalidDayExceptionObj(object arg0, object arg1) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCInvalidDayException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// The create member of the "ids_rightDCConfig" key set.
        /// </summary>
        public static string Ids_RightDCConfigCreate {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDCConfigCreate");
            }
        }
        
        public static ATResourceString Ids_RightDCConfigCreateObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDCConfigCreate");
            }
        }
        
        /// <summary>
        /// Weekday key "ids_Sunday".
        /// </summary>
        public static string Ids_Sunday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Sunday");
            }
        }
        
        public static ATResourceString Ids_SundayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Sunday");
            }
        }
        
        /// <summary>
        /// Formats "ids_UserDeleted" with one argument; its object twin below uses the same key.
        /// </summary>
        public static string Ids_UserDeleted(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_UserDeleted", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_UserDeletedObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_UserDeleted", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_descrLogModuleName"; it stands apart from the "ids_descrLogCategory" family
        /// despite the shared "ids_descr" start.
        /// </summary>
        public static string Ids_DescrLogModuleName {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_descrLogModuleName");
            }
        }
        
        public static ATResourceString Ids_DescrLogModuleNameObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_descrLogModuleName");
            }
        }
        
        /// <summary>
        /// The key literal is spelled "ids_ExceptionOccured", and the bundle lookup has to match
        /// that exact spelling. Two arguments are passed, arg0 first and arg1 second.
        /// </summary>
        public static string Ids_ExceptionOccured(object arg0, object arg1) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_ExceptionOccured", new object[] {
                        arg0,
                        arg1});
        }
        
        public static ATResourceString Ids_ExceptionOccuredObj(object arg0, object arg1) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_ExceptionOccured", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Reads "ids_DCConnectorNotActive" with no arguments.
        /// </summary>
        public static string Ids_DCConnectorNotActive {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCConnectorNotActive");
            }
        }
        
        public static ATResourceString Ids_DCConnectorNotActiveObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConnectorNotActive");
            }
        }
        
        /// <summary>
        /// The read member of the "ids_rightDCConfig" key set.
        /// </summary>
        public static string Ids_RightDCConfigRead {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDCConfigRead");
            }
        }
        
        public static ATResourceString Ids_RightDCConfigReadObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDCConfigRead");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCNoConfigFoundException" with one argument.
        /// </summary>
        public static string Ids_DCNoConfigFoundException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCNoConfigFoundException", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCNoConfigFoundExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCNoConfigFoundException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_DCConnectorConfigContainerGuid". It is a different key from
        /// "ids_DCConnectorConfigContainerGuid_II" near the end, and this class does not relate
        /// their values.
        /// </summary>
        public static string Ids_DCConnectorConfigContainerGuid {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCConnectorConfigContainerGuid");
            }
        }
        
        public static ATResourceString Ids_DCConnectorConfigContainerGuidObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConnectorConfigContainerGuid");
            }
        }
        
        /// <summary>
        /// The delete member of the "ids_rightDescrDCConfig" key set.
        /// </summary>
        public static string Ids_RightDescrDCConfigDelete {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigDelete");
            }
        }
        
        public static ATResourceString Ids_RightDescrDCConfigDeleteObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigDelete");
            }
        }
        
        /// <summary>
        /// Reads "ids_invalidMinutes" with no arguments; the one-argument
        /// "DCInvalidMinuteException" entry is a separate key.
        /// </summary>
        public static string Ids_InvalidMinutes {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_invalidMinutes");
            }
        }
        
        public static ATResourceString Ids_InvalidMinutesObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_invalidMinutes");
            }
        }
        
        /// <summary>
        /// Formats "ids_SearchScope" with one argument at index 0.
        /// </summary>
        public static string Ids_SearchScope(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_SearchScope", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_SearchScopeObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_SearchScope", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_invalidHours" with no arguments; this is a different key from the
        /// one-argument "DCInvalidHourException" at the top of the class.
        /// </summary>
        public static string Ids_InvalidHours {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_invalidHours");
            }
        }
        
        public static ATResourceString Ids_InvalidHoursObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_invalidHours");
            }
        }
        
        /// <summary>
        /// Weekday key "ids_Tuesday".
        /// </summary>
        public static string Ids_Tuesday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Tuesday");
            }
        }
        
        public static ATResourceString Ids_TuesdayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Tuesday");
            }
        }
        
        public static string Ids_WarningDeleteUserSubjectObj {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "Ids_WarningDeleteUserSubjectObj");
            }
        }
        
        /// <summary>
        /// Despite the doubled suffix, this follows the same pattern as every other twin: a new
        /// ATResourceString for the key above, with no arguments.
        /// </summary>
        public static ATResourceString Ids_WarningDeleteUserSubjectObjObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "Ids_WarningDeleteUserSubjectObj");
            }
        }
        
        /// <summary>
        /// Weekday key "ids_Thursday".
        /// </summary>
        public static string Ids_Thursday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Thursday");
            }
        }
        
        public static ATResourceString Ids_ThursdayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Thursday");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCInvalidParameterException" with one argument.
        /// </summary>
        public static string Ids_DCInvalidParameterException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCInvalidParameterException", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCInvalidParameterExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCInvalidParameterException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats "ids_ActiveFilter" with one argument; the argument is whatever object the caller
        /// passes, with no conversion here.
        /// </summary>
        public static string Ids_ActiveFilter(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_ActiveFilter", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_ActiveFilterObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_ActiveFilter", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Three arguments are packed in parameter order. Example: Ids_InsertUser("a", "b", "c")
        /// builds new object[] {"a", "b", "c"} before calling Format.
        /// </summary>
        public static string Ids_InsertUser(object arg0, object arg1, object arg2) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_InsertUser", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        /// <summary>
        /// Object twin holding the same three-element array in the same order.
        /// </summary>
        public static ATResourceString Ids_InsertUserObj(object arg0, object arg1, object arg2) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_InsertUser", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        /// <summary>
        /// Formats "ids_WarningDeleteUser" with three arguments at indices 0, 1 and 2. This is a
        /// separate key from the no-argument "Ids_WarningDeleteUserSubjectObj".
        /// </summary>
        public static string Ids_WarningDeleteUser(object arg0, object arg1, object arg2) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_WarningDeleteUser", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        public static ATResourceString Ids_WarningDeleteUserObj(object arg0, object arg1, object arg2) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_WarningDeleteUser", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        /// <summary>
        /// Reads "ids_DCModuleStarted" with no arguments.
        /// </summary>
        public static string Ids_DCModuleStarted {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCModuleStarted");
            }
        }
        
        public static ATResourceString Ids_DCModuleStartedObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCModuleStarted");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCLineNotFound" with one argument.
        /// </summary>
        public static string Ids_DCLineNotFound(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCLineNotFound", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCLineNotFoundObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCLineNotFound", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Like "DCInvalidHourException", this key "DCInvalidMinuteException" lacks the "ids_"
        /// prefix, so its literal cannot be derived from the member name by adding a prefix.
        /// </summary>
        public static string DCInvalidMinuteException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "DCInvalidMinuteException", new object[] {
                        arg0});
        }
        
        public static ATResourceString DCInvalidMinuteExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "DCInvalidMinuteException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// The create member of the "ids_rightDescrDCConfig" key set.
        /// </summary>
        public static string Ids_RightDescrDCConfigCreate {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigCreate");
            }
        }
        
        public static ATResourceString Ids_RightDescrDCConfigCreateObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_rightDescrDCConfigCreate");
            }
        }
        
        /// <summary>
        /// Formats "ids_DestBaseNotFound" with one argument.
        /// </summary>
        public static string Ids_DestBaseNotFound(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DestBaseNotFound", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DestBaseNotFoundObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DestBaseNotFound", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats "ids_DCErrorInConfigException" with two arguments, arg0 then arg1.
        /// </summary>
        public static string Ids_DCErrorInConfigException(object arg0, object arg1) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCErrorInConfigException", new object[] {
                        arg0,
                        arg1});
        }
        
        public static ATResourceString Ids_DCErrorInConfigExceptionObj(object arg0, object arg1) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCErrorInConfigException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Formats "ids_DCConfigFileNotFoundException" with two arguments in parameter order.
        /// </summary>
        public static string Ids_DCConfigFileNotFoundException(object arg0, object arg1) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCConfigFileNotFoundException", new object[] {
                        arg0,
                        arg1});
        }
        
        public static ATResourceString Ids_DCConfigFileNotFoundExceptionObj(object arg0, object arg1) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConfigFileNotFoundException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// The text member of lag 001, matched by Ids_Lag_001_duration.
        /// </summary>
        public static string Ids_Lag_001_text {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_001_text");
            }
        }
        
        public static ATResourceString Ids_Lag_001_textObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_001_text");
            }
        }
        
        /// <summary>
        /// Reads "ids_ConnectorConfigContainerName", the sibling of
        /// "ids_ConnectorConfigContainerDescr".
        /// </summary>
        public static string Ids_ConnectorConfigContainerName {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_ConnectorConfigContainerName");
            }
        }
        
        public static ATResourceString Ids_ConnectorConfigContainerNameObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_ConnectorConfigContainerName");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCConfigLockedException" with one argument.
        /// </summary>
        public static string Ids_DCConfigLockedException(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCConfigLockedException", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_DCConfigLockedExceptionObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConfigLockedException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Reads "ids_invalidDay" with no arguments; the two-argument "ids_DCInvalidDayException"
        /// is a different key.
        /// </summary>
        public static string Ids_InvalidDay {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_invalidDay");
            }
        }
        
        public static ATResourceString Ids_InvalidDayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_invalidDay");
            }
        }
        
        /// <summary>
        /// Reads "ids_DCConnectorConfigContainerGuid_II", a key separate from
        /// "ids_DCConnectorConfigContainerGuid"; each is looked up on its own.
        /// </summary>
        public static string Ids_DCConnectorConfigContainerGuid_II {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCConnectorConfigContainerGuid_II");
            }
        }
        
        public static ATResourceString Ids_DCConnectorConfigContainerGuid_IIObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCConnectorConfigContainerGuid_II");
            }
        }
        
        /// <summary>
        /// Reads "ids_DCAllowedDays" with no arguments.
        /// </summary>
        public static string Ids_DCAllowedDays {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_DCAllowedDays");
            }
        }
        
        public static ATResourceString Ids_DCAllowedDaysObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_DCAllowedDays");
            }
        }
        
        /// <summary>
        /// Formats "ids_emptyResource"; the key uses a lower-case e, while the member name
        /// capitalises it.
        /// </summary>
        public static string Ids_EmptyResource(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_emptyResource", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_EmptyResourceObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_emptyResource", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Weekday key "ids_Saturday".
        /// </summary>
        public static string Ids_Saturday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Saturday");
            }
        }
        
        public static ATResourceString Ids_SaturdayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Saturday");
            }
        }
        
        /// <summary>
        /// Reads "ids_deleteNotMirrored" with no arguments.
        /// </summary>
        public static string Ids_DeleteNotMirrored {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_deleteNotMirrored");
            }
        }
        
        public static ATResourceString Ids_DeleteNotMirroredObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_deleteNotMirrored");
            }
        }
        
        /// <summary>
        /// Weekday key "ids_Wednesday".
        /// </summary>
        public static string Ids_Wednesday {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_Wednesday");
            }
        }
        
        public static ATResourceString Ids_WednesdayObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_Wednesday");
            }
        }
        
        /// <summary>
        /// The Manager member of the "ids_descrLogCategory" key family.
        /// </summary>
        public static string Ids_DescrLogCategory_Manager {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_descrLogCategory_Manager");
            }
        }
        
        public static ATResourceString Ids_DescrLogCategory_ManagerObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_descrLogCategory_Manager");
            }
        }
        
        /// <summary>
        /// The duration member of lag 002, matched by Ids_Lag_002_text below.
        /// </summary>
        public static string Ids_Lag_002_duration {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_002_duration");
            }
        }
        
        public static ATResourceString Ids_Lag_002_durationObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_002_duration");
            }
        }
        
        /// <summary>
        /// Formats "ids_DCNotCastable" with two arguments, arg0 at index 0 and arg1 at index 1.
        /// </summary>
        public static string Ids_DCNotCastable(object arg0, object arg1) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_DCNotCastable", new object[] {
                        arg0,
                        arg1});
        }
        
        public static ATResourceString Ids_DCNotCastableObj(object arg0, object arg1) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_DCNotCastable", new object[] {
                        arg0,
                        arg1});
        }
        
        public static string Ids_Lag_002_text {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_002_text");
            }
        }
        
        public static ATResourceString Ids_Lag_002_textObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_002_text");
            }
        }
        
        /// <summary>
        /// Reads the unsuffixed "ids_descrLogCategory" key, which stands alongside its Data,
        /// Connector and Manager variants.
        /// </summary>
        public static string Ids_DescrLogCategory {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_descrLogCategory");
            }
        }
        
        public static ATResourceString Ids_DescrLogCategoryObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_descrLogCategory");
            }
        }
        
        /// <summary>
        /// Formats "ids_PathNameActiveDirectory" with one argument.
        /// </summary>
        public static string Ids_PathNameActiveDirectory(object arg0) {
            return ATResourceServices.Format("DirectoryConnectorCltExport", "ids_PathNameActiveDirectory", new object[] {
                        arg0});
        }
        
        public static ATResourceString Ids_PathNameActiveDirectoryObj(object arg0) {
            return new ATResourceString("DirectoryConnectorCltExport", "ids_PathNameActiveDirectory", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// The text member of lag 000, the only lag entry in this class with no matching duration
        /// accessor.
        /// </summary>
        public static string Ids_Lag_000_text {
            get {
                return ATResourceServices.GetString("DirectoryConnectorCltExport", "ids_lag_000_text");
            }
        }
        
        public static ATResourceString Ids_Lag_000_textObj {
            get {
                return new ATResourceString("DirectoryConnectorCltExport", "ids_lag_000_text");
            }
        }
    }
}
