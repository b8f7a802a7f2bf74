using System;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddInOutlookApp.Common.Extensions
{
    internal static class Extensions4Inspector
    {
        /// <summary>
        /// Window handle of the inspector; if the cast or GetWindow throws, out_Hwnd is never called.
        /// </summary>
        public static void Get_WindowHandle(this Inspector a_olInspector, Action<IntPtr> out_Hwnd)
        {
            try
            {
                IntPtr olInspectorWinHandle = IntPtr.Zero;
                ((AddinExpress.MSO.IOLEWindow)a_olInspector).GetWindow(out olInspectorWinHandle);

                out_Hwnd(olInspectorWinHandle);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Late-bound controls of the first modified page of a custom form (ModifiedFormPages[1].Controls);
        /// without a custom form out_controls is never called.
        /// </summary>
        public static void GetFormControls(this Inspector a_olInspector, Action<object> out_controls)
        {
            object olPages = null;
            object olPage = null;
            try
            {
                olPages = a_olInspector.GetType().InvokeMember("ModifiedFormPages",
                       System.Reflection.BindingFlags.GetProperty, null, a_olInspector, new object[] { });
                olPage = olPages.GetType().InvokeMember("Item",
                       System.Reflection.BindingFlags.InvokeMethod, null, olPages, new object[] { 1 });
                out_controls(olPage.GetType().InvokeMember("Controls",
                       System.Reflection.BindingFlags.GetProperty, null, olPage, new object[] { }));
            }
            catch (Exception)
            {

            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olPages, olPage });
            }
        }
    }
}
