using System;
using System.Runtime.InteropServices;

namespace XPDatevIntegration
{
    /// <summary>
    /// These imports keep the native signatures, so each returns an HRESULT, where zero means
    /// success, instead of throwing. The ID returned by RegisterActiveObject is the only handle
    /// RevokeActiveObject accepts, so it must be kept until the entry is revoked.
    /// </summary>
    public class ROT
    {
        // GetActiveObject
        // Returns a non-null object interface for a valid registered object, 
        // otherwise returns a null object interface.
        // An automation client calls GetActiveObject to check if Buddy is already running
        [DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern UInt32
        GetActiveObject(ref Guid ClsId, ref UInt32 reserved,
                        [MarshalAs(UnmanagedType.IUnknown)]
						out object pprot );

        // RegisterActiveObject Register the object in the Running Object Table (ROT).
        // To verify if an object is registered in the ROT, call GetActiveObject or use the ROT Viewer sample.
        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern uint
        RegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object pIUnknown,
                             ref   Guid refclsid, uint flags, out uint pdwRegister); 

        // RevokeActiveObject Revoke the registered ROT object.
        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern uint RevokeActiveObject(uint pdwRegister,
                                                     [MarshalAs(UnmanagedType.AsAny)]
                                                     object reserved);
    }
}
