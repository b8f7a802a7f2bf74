namespace CALBEREL.Atlas.VDir.ExternalProcess.Server;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.Security;

using System.Security.Principal;

/// <summary>
/// Base class for server side that runs a virtual directory in one process per session.
/// </summary>
public abstract class VDServerSingleProcessSingleSessionEngineAdapterBase : VDServerSingleProcessSingleSessionEngineAdapterBase<IVDAdapterEngineProcess> {

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="a_vd">An IVDVirtualDirectory object.</param>
    /// <param name="a_logging">An IATLoggingEx object.</param>
    protected VDServerSingleProcessSingleSessionEngineAdapterBase(IVDVirtualDirectory a_vd, IATLoggingEx a_logging)
        : this(a_vd, a_logging, string.Empty) {

    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="a_vd">An IVDVirtualDirectory object.</param>
    /// <param name="a_logging">An IATLoggingEx object.</param>
    /// <param name="a_processName">An Optional name of the process. This is entered in logging to identify the external process.</param>
    protected VDServerSingleProcessSingleSessionEngineAdapterBase(IVDVirtualDirectory a_vd, IATLoggingEx a_logging, string a_processName)
        : base(a_vd, a_processName, new VDAdapterEngineUseProcessCallback(a_logging), a_logging) {
        // The same logging object is handed to the base, to the process callback and to
        // ProcessLogging here, so messages from the session and from the helper process it runs
        // all reach one sink. Callers of the two-argument constructor get an empty process name,
        // which leaves the helper process unnamed in those logs.
        this.ProcessLogging = a_logging;

    }

}
