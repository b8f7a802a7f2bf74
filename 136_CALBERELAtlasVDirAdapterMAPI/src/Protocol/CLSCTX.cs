using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    // ////////////////////////////////////////////////////////////////////////
    //
    //
    // class context values used to create com server instances
    //
    /// <summary/>
    [Flags]
    public enum CLSCTX : uint
    {
        /// <summary/>
        CLSCTX_INPROC_SERVER = 0x1,
        /// <summary/>
        CLSCTX_INPROC_HANDLER = 0x2,
        /// <summary/>
        CLSCTX_LOCAL_SERVER = 0x4,
        /// <summary/>
        CLSCTX_INPROC_SERVER16 = 0x8,
        /// <summary/>
        CLSCTX_REMOTE_SERVER = 0x10,
        /// <summary/>
        CLSCTX_INPROC_HANDLER16 = 0x20,
        /// <summary/>
        CLSCTX_RESERVED1 = 0x40,
        /// <summary/>
        CLSCTX_RESERVED2 = 0x80,
        /// <summary/>
        CLSCTX_RESERVED3 = 0x100,
        /// <summary/>
        CLSCTX_RESERVED4 = 0x200,
        /// <summary/>
        CLSCTX_NO_CODE_DOWNLOAD = 0x400,
        /// <summary/>
        CLSCTX_RESERVED5 = 0x800,
        /// <summary/>
        CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
        /// <summary/>
        CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
        /// <summary/>
        CLSCTX_NO_FAILURE_LOG = 0x4000,
        /// <summary/>
        CLSCTX_DISABLE_AAA = 0x8000,
        /// <summary/>
        CLSCTX_ENABLE_AAA = 0x10000,
        /// <summary/>
        CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
        /// <summary/>
        CLSCTX_ACTIVATE_32_BIT_SERVER = 0x40000,
        /// <summary/>
        CLSCTX_ACTIVATE_64_BIT_SERVER = 0x80000,
        /// <summary/>
        CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
        /// <summary/>
        CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
        /// <summary/>
        CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
    }
}
