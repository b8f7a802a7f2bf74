using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    // ////////////////////////////////////////////////////////////////////
    //
    //
    // result codes of the worker threads
    //
    internal static class CLTMAPIThreadError
    {
        /// <summary/>
        public const int Success = 0;

        /// <summary/>
        public const int None = 0;

        /// <summary/>
        public const int Unknown = -1;

        /// <summary/>
        public const int Init = -2;

        /// <summary/>
        public const int InvalidArg = -3;

        /// <summary/>
        public const int InvalidConfig = -11;

        /// <summary/>
        public const int ThreadStartFailed = -16;

        /// <summary/>
        public const int ThreadClosePending = -17;

        /// <summary/>
        public const int MapiError = -30;

        /// <summary/>
        public const int MapiProfileCreationFailed = -31;

        /// <summary/>
        public const int MapiAdapterStartupFailed = -32;

        /// <summary/>
        public const int Disposed = -10001;

        /// <summary/>
        public const int Exception = -10002;
    }
}
