using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Fifth call number service interface. ICnoService6 declares all inherited members again in vtable
    /// order, so none is repeated here.
    /// </summary>
    [ComImport, Guid("DDF0D834-06C1-4FDC-91DB-37CA6D2D0C01"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ICnoService5 : ICnoService4
    {
    }
}
