/*
 * Kinds of process service host; None is the zero default, followed by Engine and Admin.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public enum ProcessServiceHostType
    {
        None,
        Engine,
        Admin
    }
}
