/*
 * Releases COM references for any mix of nulls, COM objects and non-COM collections holding COM
 * objects. Each element gets its own try, so a failure on one entry does not stop the rest.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    public static class ReleaseComObjectSafe
    {
        public static void Execute(params object[] a_comObject)
        {
            if (a_comObject == null)
            {
                return;
            }

            foreach(var o in a_comObject)
            {
                try
                {
                    if (o == null)
                    {
                        continue;
                    }

                    // eine IEnumerable enthält ggf. viele COM-Objecte (z.B. 'model.MailItems' oder 'olItems')

                    if (!Marshal.IsComObject(o) && o is IEnumerable anyEnumerableOfCOMObj)
                    {
                        // A non-COM enumerable is opened only one level deep. A string, for
                        // example, enumerates to characters that are not COM objects, so nothing
                        // is released. A COM collection skips this branch and is released as a
                        // whole.
                        var enumerator = anyEnumerableOfCOMObj.GetEnumerator();

                        while (enumerator.MoveNext())
                        {
                            Release(a_comObj: enumerator.Current);
                        }
                    }
                    else
                    {
                        Release(a_comObj: o);
                    }
                }
                catch (Exception)
                {
                    // just invalid pointer. No action required.
                }
            }
        }

        private static void Release(object a_comObj)
        {
            if (!Marshal.IsComObject(o: a_comObj))
            {
                return;
            }

            try
            {
                // Decrements the reference count of the object's runtime callable wrapper once per
                // call.
                Marshal.ReleaseComObject(o: a_comObj);
            }
            catch (Exception)
            {
                // just invalid pointer. No action required.
            }
        }
    }
}
