/*
 * Creates COM objects by calling ole32's CoCreateInstance directly. This lets a caller pass
 * class-context flags and get the raw HRESULT back instead of an exception.
 */
using System;
using System.Runtime.InteropServices;

using VDirClientAdapterMAPIProcessLib;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    public class ComObjectCreator
    {
        /// <summary>
        /// This form returns the HRESULT as a uint. The object-returning overload below declares
        /// PreserveSig false, so it throws on a failing HRESULT instead.
        /// </summary>
        [DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall)]
        static extern uint CoCreateInstance
        (
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            IntPtr pUnkOuter,
            uint dwClsContext,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] out object rReturnedComObject
        );

        [DllImport("ole32.dll", ExactSpelling = true, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object CoCreateInstance
        (
            ref Guid clsid,
            [MarshalAs(UnmanagedType.Interface)]object punkOuter,
            int context,
            ref Guid iid
        );

        public static uint CreateInstance(Guid rclsid, CLSCTX clsContext, Guid riid, out object  comObject)
        {
            // There is no aggregation, because the outer unknown is null. The CLSCTX flags go
            // through as their numeric value, for example a local server combined with a 64-bit
            // activation flag.
            return CoCreateInstance(rclsid, IntPtr.Zero, (uint) clsContext, riid, out comObject);
        }
    }
}
