using System;
using System.Resources;
using System.Runtime.InteropServices;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;

namespace CALBEREL.XpSyncNotesDotNet.COM_Server
{
    /// <summary>
    /// Implements the IClassFactory
    /// which creates the proper CLIApp regarding the application.
    /// </summary>
    public class CAppSyncClassFactory : IClassFactory
    {
        /// <summary>
        /// HRESULTs have the high bit set, so e.g. 0x80040110 exceeds int.MaxValue. The cast needs
        /// unchecked and yields a negative int.
        /// </summary>
        private const int S_OK = 0;
        private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private static readonly Guid IID_IC4BGroupWareSyncNotes = new Guid("14e78078-711c-44ac-9ed1-c16d5c3fb99f");
        private static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
        private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

        /// <summary>
        /// Aggregation is refused, and only the library's interface, IDispatch or IUnknown are
        /// accepted. On any error the exception is logged and ppvObject stays IntPtr.Zero.
        /// </summary>
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            try
            {
                // A non-NULL punkOuter means we are being called as part of an Aggregate
                if (pUnkOuter != IntPtr.Zero)
                    Marshal.ThrowExceptionForHR(CLASS_E_NOAGGREGATION);

                if (riid == IID_IC4BGroupWareSyncNotes || riid == IID_IDispatch || riid == IID_IUnknown)
                { 
                    // Every accepted IID gets a new CAppSync exposed through
                    // IC4BGroupWareSyncNotes; no instance is shared between calls.
                    ppvObject = Marshal.GetComInterfaceForObject(new CAppSync(), typeof(IC4BGroupWareSyncNotes));
                }
                else Marshal.ThrowExceptionForHR(E_NOINTERFACE);
            }
            catch (Exception e)
            {
                Log.Write.ERROR($"Exception: {e}");
            }
            return S_OK;
        }

        public int LockServer(bool fLock)
        {
            return S_OK;
        }
    }
}
