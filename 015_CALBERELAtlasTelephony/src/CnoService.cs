using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// CoClass interface of the call number service: its default interface, no source events.
    /// </summary>
    [ComImport, Guid("7B34E8A7-0309-4FFC-92CE-A7735A920589"), CoClass(typeof(CnoServiceClass))]
    public interface CnoService : ICnoService7
    {
    }
}
