/*
 * Lists the kinds of error the MAPI adapter tells apart, with None as the zero value.
 */
using CALBEREL.Atlas.VDir;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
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
