/*
 * Defines adapter result codes as consecutive integers, from Success at 0 through Error at 4.
 */
using CALBEREL.Atlas.VDir;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    internal static class CLTMAPIAdapterResult
    {
        /// <summary/>
        public const int Success = 0;

        /// <summary/>
        public const int Completed = Success + 1;

        /// <summary/>
        public const int Cancel = Completed + 1;

        /// <summary/>
        public const int Stop = Cancel + 1;

        /// <summary/>
        public const int Error = Stop + 1;

        /// <summary/>
        public const int Max = Error;
    }
}
