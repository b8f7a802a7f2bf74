namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    // ////////////////////////////////////////////////////////////////////
    //
    //
    // notifications passed to the worker threads
    //
    internal enum CLTMAPINotificationEvent
    {
        /// <summary/>
        None = 0,

        /// <summary/>
        MaxQueueEntriesExceeded,

        /// <summary/>
        ThreadpoolReductionRequest,

        /// <summary/>
        CancelIndexQueries,

        /// <summary/>
        WorkerThreadClosing
    }
}
