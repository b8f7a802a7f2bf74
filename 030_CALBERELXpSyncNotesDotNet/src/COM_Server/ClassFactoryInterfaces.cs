using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet.COM_Server
{
    /// <summary>
    /// The IClassFactory interface implements two methods. 
    /// 
    /// The CreateInstance method 
    /// creates an instance of the object class that is associated with class factory.
    /// 
    /// The LockServer method either locks the server in memory or unlocks it. A DLL server cannot be unloaded automatically;
    /// the ClassFactory uses LockServer to keep track of all unreleased class objects in a server. The LockServer method 
    /// is used to increment or decrement the server object count.
    /// </summary>
    [ComImport, Guid("00000001-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    interface IClassFactory
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as int instead of throwing, so the implementation
        /// reports failures itself.
        /// </summary>
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        /// <summary>
        /// Each call with true must be matched by one with false, or the server is never unloaded.
        /// </summary>
        [PreserveSig]
        int LockServer(bool fLock);
    }

    /// <summary>
    /// For dynamic registration of class factories, we can use the values defined in the 
    /// REGCLS enumeration.
    /// </summary>
    [Flags]
    enum REGCLS : uint
    {
        /// <summary>
        /// A single process cannot connect more than once to the same instance of the ClassFactory. 
        /// This value must be specified for non-executable servers.
        /// </summary>
        SINGLEUSE = 0x00,
        /// <summary>
        /// The ClassFactory can be connected to more than once, and that more than one process can 
        /// connect to the same instance of the ClassFactory, either directly or indirectly.
        /// </summary>
        MULTIPLEUSE = 0x01,
        /// <summary>
        /// If locks have been placed on the ClassFactory as a result of servicing membership in a 
        /// multiple-use ClassFactory, the releasing of those locks causes the ClassFactory to be revoked. 
        /// This flag requires that REGCLS_MULTIPLEUSE also be specified.
        /// </summary>
        MULTI_SEPARATE = 0x02,
        /// <summary>
        /// The ClassFactory will not serve any client requests, just holding registration.
        /// </summary>
        SUSPENDED = 0x04,
        /// <summary>
        /// Indicates whether or not to use the surrogate process, which shows up as rundll32.exe in Task Manager
        /// </summary>
        SURROGATE = 0x08
    }
}
