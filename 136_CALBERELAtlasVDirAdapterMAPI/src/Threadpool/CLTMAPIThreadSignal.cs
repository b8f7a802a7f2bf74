namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    // ////////////////////////////////////////////////////////////////////
    //
    //
    // signals sent to the worker threads
    //
    internal enum CLTMAPIThreadSignal
    {
        /// <summary/>
        None = 0,

        /// <summary/>
        Close
    }
}
