using CALBEREL.AddIn.Common;

namespace AddinOutlookApp.CTI.Extensions
{
    internal static class Extensions4ComObject
    {
        /// <summary>
        /// Releases a COM object, or each COM object of a list; nulls and failures are skipped.
        /// </summary>
        public static void ReleaseComObject(this object a_comObj)
        {
            ReleaseComObjectSafe.Execute(a_comObj);
        }
    }
}
