using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Query;
using CALBEREL.Atlas.VDir.Schema;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// None is 0, so a default-initialised value means no error.
    /// </summary>
    internal enum CLTMAPIAdapterErrorType
    {
        /// <summary/>
        None = 0,

        /// <summary/>
        Warning,

        /// <summary/>
        Internal,

        /// <summary/>
        Mapi
    }
}
