namespace CALBEREL.Atlas.VDir {
    /// <summary>
    /// Texts of the VDir engine (resource identifier "VDirEngine"): state changes, tasks and index
    /// messages of directories, adapters and endpoints. Each key has a string form and, for log
    /// calls, an ATResourceString form (suffix Obj) that is turned into text when logged.
    /// </summary>
    public sealed class ResXEngine {
        private const string ResourceIdentifier = "VDirEngine";

        public static string Ids_ModuleDisplayName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString(ResourceIdentifier, "ids_moduleDisplayName");
            }
        }

        public static string Ids_VDValidStateChangeLog(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_vDValidStateChangeLog", new object[] { arg0, arg1, arg2, arg3 });
        }

        public static string Ids_VDInvalidStateChangeException(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_vDInvalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        public static string Ids_VDInvalidActiveTaskException(object arg0, object arg1, object arg2, object arg3) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_vDInvalidActiveTaskException", new object[] { arg0, arg1, arg2, arg3 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDInvalidStateChangeExceptionObj(object arg0, object arg1, object arg2, object arg3) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDInvalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDInvalidActiveTaskExceptionObj(object arg0, object arg1, object arg2, object arg3) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDInvalidActiveTaskException", new object[] { arg0, arg1, arg2, arg3 });
        }

        public static string Ids_VDUnknownObjectType(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format(ResourceIdentifier, "ids_vDUnknownObjectType", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CancelDurationTimeLimitExceededObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_cancelDurationTimeLimitExceeded", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CreateLuceneIndexFailedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_createLuceneIndexFailed", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FullTextCatalogCreateFailedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_fullTextCatalogCreateFailed", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FullTextEngineNotInstalledObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_fullTextEngineNotInstalled", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterSearchResultTransfererExceptionInEntryIDObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterSearchResultTransfererExceptionInEntryID", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDataReaderEnumeratorCopyValuesExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDataReaderEnumeratorCopyValuesException", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDataReaderEnumeratorSetDataRowSchemaExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDataReaderEnumeratorSetDataRowSchemaException", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterActivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterActivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterActivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterActivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterConfigStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterConfigStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterConfigStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterConfigStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeactivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterDeactivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeactivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterDeactivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterDeleteFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterGotoConfigErrorStateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterGotoConfigErrorStateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterGotoConfigErrorStateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterGotoConfigErrorStateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterModifyStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterModifyStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterModifyFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterModifyFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStartStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterStartStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStartFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterStartFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDAdapterStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointActivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointActivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointActivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointActivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointConfigStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointConfigStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointConfigStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointConfigStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeactivateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointDeactivateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeactivateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointDeactivateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointDeleteFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointGotoConfigErrorStateStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointGotoConfigErrorStateStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointGotoConfigErrorStateFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointGotoConfigErrorStateFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointModifyStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointModifyStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointModifyFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointModifyFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStartStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointStartStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStartFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointStartFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDEndpointStopFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryDeleteStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDirectoryDeleteStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryDeleteFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDirectoryDeleteFinished", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryStopStartedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDirectoryStopStarted", new object[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDDirectoryStopFinishedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString(ResourceIdentifier, "ids_vDDirectoryStopFinished", new object[] { arg0 });
        }

    }
}
