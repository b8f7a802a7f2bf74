using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CALBEREL.AddIn.Common
{
    public static class ReleaseComObjectSafe
    {
        /// <summary>
        /// Releases single COM objects and the COM objects of a non-COM enumerable (e.g. a list of items).
        /// Nulls and non-COM values are skipped; a failure on one object never stops the rest.
        /// </summary>
        public static void Execute(params object[] a_comObject)
        {
            if (a_comObject == null) return;

            foreach (var o in a_comObject)
            {
                try
                {
                    if (o == null) continue;

                    if (!Marshal.IsComObject(o) && o is IEnumerable comObjects)
                    {
                        foreach (var comObj in comObjects)
                        {
                            Release(comObj);
                        }
                    }
                    else
                    {
                        Release(o);
                    }
                }
                catch (Exception)
                {
                    // invalid pointer, nothing to do
                }
            }
        }

        private static void Release(object a_comObj)
        {
            if (a_comObj == null || !Marshal.IsComObject(a_comObj)) return;
            try
            {
                Marshal.ReleaseComObject(a_comObj);
            }
            catch (Exception)
            {
                // invalid pointer, nothing to do
            }
        }
    }
}
