/*
 * Delegate for a parameterless factory that returns an IATLoggingEx logger.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public delegate IATLoggingEx CreateProcessLogger();
}
