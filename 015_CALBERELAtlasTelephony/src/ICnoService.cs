using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// First call number service interface. ICnoService2 declares all its members again in vtable
    /// order, and callers use the later versions, so none is repeated here.
    /// </summary>
    [ComImport, Guid("F5B6F328-0E76-4FDD-9785-D49E164915EA"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ICnoService
    {
    }
}
