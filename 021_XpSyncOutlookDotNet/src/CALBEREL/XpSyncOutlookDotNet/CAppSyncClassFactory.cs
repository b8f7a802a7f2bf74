/*
 * Implements the COM class factory that hands out CAppSync objects. It rejects aggregation and any
 * interface request other than the sync interface, IDispatch or IUnknown.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookDotNet
{
    public class CAppSyncClassFactory : IClassFactory
    {
        private const int S_OK = 0;
        private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private const string IID_APP_SYNC = "E03B02F1-8835-49CC-1111-C21F2BF71111";
        private const string IID_IDISPATCH = "00020400-0000-0000-C000-000000000046";
        private const string IID_IUNKNOWN = "00000000-0000-0000-C000-000000000046";

        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;

            // ThrowExceptionForHR throws for these failure codes, so S_OK is returned only after
            // an object has been created.
            if (IntPtr.Zero != pUnkOuter)
            {
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(CLASS_E_NOAGGREGATION);
            }

            // create a CAppSync object

            if (riid == new Guid(IID_APP_SYNC) ||
                riid == new Guid(IID_IDISPATCH) ||
                riid == new Guid(IID_IUNKNOWN))
            {
                // Whichever of the three IIDs was asked for, the pointer returned is for
                // IC4BGroupWareSync on a new CAppSync.
                ppvObject = Marshal.GetComInterfaceForObject(new CAppSync(), typeof(IC4BGroupWareSync));
            }
            else
            {
                Marshal.ThrowExceptionForHR(E_NOINTERFACE);
            }
            return S_OK;
        }

        public int LockServer(bool fLock)
        {
            // The flag is ignored; each CAppSync instead locks the server through its base class
            // constructor.
            return S_OK;
        }

    }
}
