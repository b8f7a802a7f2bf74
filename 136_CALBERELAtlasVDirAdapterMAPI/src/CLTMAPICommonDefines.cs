using CALBEREL.Atlas.VDir;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    // /////////////////////////////////////////////////////////////////////
    //
    // surrounding resource for messages in the assembly
    //
    internal static class CLTMAPICommonDefines
    {
        /// <summary/>
        public const string ResourceIdentifier = "VDirClientAdapterMAPICommon";

        /// <summary/>
        public const string SatelliteAssemblyBaseName = "VDirClientAdapterMAPICommon";

        /// <summary/>
        public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Adapter.MAPI." + SatelliteAssemblyBaseName;

        /// <summary/>
        public const string LogCategory = "CLTMAPI";

        /// <summary/>
        public const string ExternalProcessFile = "VDirClientAdapterMAPIProcess.exe";
    }
}
