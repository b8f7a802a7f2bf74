using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Second service interface. IService3 declares all inherited members again in vtable order, so
    /// none is repeated here.
    /// </summary>
    [ComImport, Guid("A5ABDBDD-EAE1-4BBF-A856-2A4B1CD40084"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IService2 : IService
    {
    }
}
