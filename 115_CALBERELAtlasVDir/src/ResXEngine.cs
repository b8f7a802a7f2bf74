/*
 * Gives typed access to the engine's localized texts. Each property or method passes a fixed
 * resource key and its arguments to the resource services under a single identifier, and the
 * assembly attribute on this line ties that identifier to a satellite assembly base name and a
 * resource base name. Members returning string produce the finished text on the call. Some keys
 * are reachable both ways, so the same message can be shown at once or handed to a log call.
 */
[assembly: CALBEREL.Atlas.Resource.ATResource(CALBEREL.Atlas.VDir.VDirEngineCommonDefines.ResourceIdentifierSrv, CALBEREL.Atlas.VDir.VDirEngineCommonDefines.SatelliteAssemblyBaseNameSrv, CALBEREL.Atlas.VDir.VDirEngineCommonDefines.ResourceBaseNameSrv)]

namespace CALBEREL.Atlas.VDir {
    /// <summary>
    /// Texts of the VDir engine (resource table VDirEngineCommon): state changes, tasks and index
    /// messages of directories, adapters and endpoints. Each key has a string form and, for log
    /// calls, an ATResourceString form (suffix Obj) that is turned into text when logged.
    /// </summary>
    public sealed class ResXEngine {
        /// <summary>
        /// Holds the same value as the identifier in the assembly attribute, so every lookup here
        /// reads the table that the attribute names.
        /// </summary>
        private const string ResourceIdentifier = VDirEngineCommonDefines.ResourceIdentifierSrv;

        /// <summary>
        /// It takes no arguments, so the text is read with GetString rather than Format.
        /// </summary>
        public static string Ids_ModuleDisplayName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString(ResourceIdentifier, "ids_ModuleDisplayName");
            }
        }

        /// <summary>
        /// The four arguments are passed in order as one array, and the resource text decides where
        /// each one appears.
        /// </summary>
        public static string Ids_VDValidStateChangeLog(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_VDValidStateChangeLog", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Shares its key with Ids_VDInvalidStateChangeExceptionObj, so both read the same resource
        /// entry, and renaming the key string in one place without the other would split them.
        /// </summary>
        public static string Ids_VDInvalidStateChangeException(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_VDInvalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Shares its key with Ids_VDInvalidActiveTaskExceptionObj. The string form suits exception
        /// messages that need text at once, and the Obj form suits log calls.
        /// </summary>
        public static string Ids_VDInvalidActiveTaskException(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_VDInvalidActiveTaskException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Keys use a lowercase ids_ prefix while member names start with Ids_. The key string, not
        /// the member name, must match the resource table.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDInvalidStateChangeExceptionObj(object arg0, object arg1, object arg2, object arg3) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDInvalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Has the same four-argument shape as the string form, so a caller can switch between the
        /// two without changing its arguments.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDInvalidActiveTaskExceptionObj(object arg0, object arg1, object arg2, object arg3) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDInvalidActiveTaskException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Formats at once with its single argument, wrapped in a one-element array, for places
        /// that need a finished string rather than a deferred one.
        /// </summary>
        public static string Ids_VDUnknownObjectType(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_VDUnknownObjectType", new object[] { arg0 });
        }

        /// <summary>
        /// From here to the end, each member returns only the Obj form and takes exactly one
        /// argument, which is passed as a one-element array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CancelDurationTimeLimitExceededObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_CancelDurationTimeLimitExceeded", new object[] { arg0 });
        }

        /// <summary>
        /// This and the next two cover indexing: a failed Lucene index, a failed full-text catalog,
        /// and a full-text engine that is not installed. Each has a single argument supplied by the
        /// caller.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CreateLuceneIndexFailedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_CreateLuceneIndexFailed", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FullTextCatalogCreateFailedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_FullTextCatalogCreateFailed", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FullTextEngineNotInstalledObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_FullTextEngineNotInstalled", new object[] { arg0 });
        }

        /// <summary>
        /// This and the next two wrap exception texts from search result transfer and data reader
        /// copying. Whatever object the caller passes becomes the single argument for the resource
        /// text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterSearchResultTransfererExceptionInEntryIDObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterSearchResultTransfererExceptionInEntryID", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDataReaderEnumeratorCopyValuesExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDataReaderEnumeratorCopyValuesException", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDataReaderEnumeratorSetDataRowSchemaExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDataReaderEnumeratorSetDataRowSchemaException", new object[] { arg0 });
        }

        /// <summary>
        /// Adapter operations come in Started and Finished pairs, with two keys per operation. A
        /// log then shows where an operation began and whether its end was reached.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterActivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterActivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterActivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterActivateFinished", new object[] { arg0 });
        }

        /// <summary>
        /// ConfigStop has its own pair, separate from Stop, so choosing the wrong member logs a
        /// different text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterConfigStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterConfigStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterConfigStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterConfigStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeactivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterDeactivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeactivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterDeactivateFinished", new object[] { arg0 });
        }

        /// <summary>
        /// The Delete pair hands the same kind of single argument to its start and finish texts.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterDeleteFinished", new object[] { arg0 });
        }

        /// <summary>
        /// GotoConfigErrorState is a pair of its own as well, and is distinct from the Stop and
        /// ConfigStop pairs.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterGotoConfigErrorStateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterGotoConfigErrorStateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterGotoConfigErrorStateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterGotoConfigErrorStateFinished", new object[] { arg0 });
        }

        /// <summary>
        /// Within the Modify pair, as in every pair, Started and Finished differ only in their key.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterModifyStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterModifyStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterModifyFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterModifyFinished", new object[] { arg0 });
        }

        /// <summary>
        /// The Start and Stop pairs follow the same pattern as the operations above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStartStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterStartStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStartFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterStartFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDAdapterStopFinished", new object[] { arg0 });
        }

        /// <summary>
        /// Endpoints repeat the adapter set key for key, with Endpoint in place of Adapter:
        /// Activate, ConfigStop, Deactivate, Delete, GotoConfigErrorState, Modify, Start and Stop.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointActivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointActivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointActivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointActivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointConfigStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointConfigStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointConfigStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointConfigStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeactivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointDeactivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeactivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointDeactivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointDeleteFinished", new object[] { arg0 });
        }

        /// <summary>
        /// Matches the adapter's GotoConfigErrorState pair, and uses keys of its own.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointGotoConfigErrorStateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointGotoConfigErrorStateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointGotoConfigErrorStateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointGotoConfigErrorStateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointModifyStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointModifyStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointModifyFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointModifyFinished", new object[] { arg0 });
        }

        /// <summary>
        /// The endpoint Start and Stop pairs close the endpoint set.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStartStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointStartStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStartFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointStartFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDEndpointStopFinished", new object[] { arg0 });
        }

        /// <summary>
        /// Directories have only Delete and Stop pairs among these texts.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDirectoryDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDirectoryDeleteFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDirectoryStopStarted", new object[] { arg0 });
        }

        /// <summary>
        /// This is the last pair. A new message needs both a member here and a matching key in the
        /// resource table, or the lookup finds no entry.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_VDDirectoryStopFinished", new object[] { arg0 });
        }

    }
}
