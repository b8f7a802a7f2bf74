/*
 * Late-bound access to a controls collection's Item member, by name or by numeric ID. On success
 * the control goes to the callback. On failure the error is logged and the callback never runs, so
 * the caller's variable keeps its earlier value.
 */
using System;
using AddinOutlookApp;
using static CALBEREL.Atlas.Log.ATLogLevel;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4Object
    {
        public static void GetControlItem(this object a_controls, string a_controlName, Action<object> out_control)
        {
            try
            {
                out_control(a_controls.GetType().InvokeMember("Item",
                       System.Reflection.BindingFlags.InvokeMethod, null, a_controls, new object[] { a_controlName }));
            }
            catch (Exception exc)
            {
                GetDependency.Logger.ERROR(exc, null, Error);
            }
        }

        /// <summary>
        /// Same as the name overload, but passes an integer to Item.
        /// </summary>
        public static void GetControlItem(this object a_controls, int a_controlID, Action<object> out_control)
        {
            try
            {
                out_control(a_controls.GetType().InvokeMember("Item",
                       System.Reflection.BindingFlags.InvokeMethod, null, a_controls, new object[] { a_controlID }));
            }
            catch (Exception exc)
            {
                GetDependency.Logger.ERROR(exc, null, Error);
            }
        }
    }
}
