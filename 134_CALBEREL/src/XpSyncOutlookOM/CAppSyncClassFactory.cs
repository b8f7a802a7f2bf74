/*
 * Creates CAppSync objects for COM. CreateInstance refuses aggregation, accepts only three fixed
 * interface IDs and hands back the new object's IC4BGroupWareSync pointer.
 */
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookOM
{
    public class CAppSyncClassFactory : IClassFactory
    {
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;

            if (pUnkOuter != IntPtr.Zero)
            {
                Marshal.ThrowExceptionForHR(CONSTS.CLASS_E_NOAGGREGATION);
            }

            if (riid == new Guid("E03B02F1-8835-49CC-1111-C21F2BF71111") ||
                riid == new Guid("00020400-0000-0000-C000-000000000046") ||
                riid == new Guid("00000000-0000-0000-C000-000000000046"))
            {
                ppvObject = Marshal.GetComInterfaceForObject(new CAppSync(), typeof(IC4BGroupWareSync));
            }
            else
            {
                Marshal.ThrowExceptionForHR(CONSTS.E_NOINTERFACE);
            }

            // ThrowExceptionForHR throws in both failure branches, so S_OK is reached only after a
            // pointer was produced.
            return CONSTS.S_OK;
        }

        /// <summary>
        /// Returns S_OK without changing any lock count.
        /// </summary>
        public int LockServer(bool fLock)
        {
            return CONSTS.S_OK;
        }
    }
}
