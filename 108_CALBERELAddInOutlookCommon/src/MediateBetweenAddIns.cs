/*
 * Finds another COM add-in by ProgId in Outlook's COMAddIns collection and calls a method on the
 * object it exposes, using reflection. It returns the typed result through a callback. Debug and
 * error messages are raised through the two events. Exceptions are logged, not thrown.
 */
using CALBEREL.AddIn.Common;
using Microsoft.Office.Core;
using System;

namespace CALBEREL.AddIn.Outlook.Common
{
    public class MediateBetweenAddIns
    {
        private const string LogPrefix = "MediateBetweenAddIns - ";

        /// <summary>Log debug message.</summary>
        public event Action<string> Out_Log_Debug;
        /// <summary>Log error message.</summary>
        public event Action<string> Out_Log_Error;

        public void In_Execute(COMAddIns a_comAddIns, string a_progId, string a_methodName, Action<bool> out_AddInFound)
        {
            // Calls with no arguments and throws away any return value; only the found flag
            // reaches the caller.
            In_Execute<object>(a_comAddIns, a_progId, a_methodName, new object[] { }, out_AddInFound, _ => { });
        }

        public void In_Execute<T>(COMAddIns a_comAddIns, string a_progId, string a_methodName, object[] a_args, Action<bool> out_AddInFound, Action<T> out_retVal)
        {
            COMAddIn comAddin = null;
            var found = false;
            try
            {
                // The COMAddIns collection is 1-based, so the loop runs from 1 to Count inclusive.
                for (var i = 1; i <= a_comAddIns.Count; i++)
                {
                    // Frees the add-in from the previous pass before fetching the next one, so
                    // only one add-in reference is held; the finally block frees the last one.
                    ReleaseComObjectSafe.Execute(comAddin);
                    comAddin = a_comAddIns.Item(i);

                    if (comAddin.ProgId == a_progId)
                    {
                        found = true;
                        Out_Log_Debug($"{LogPrefix} Invoke '{a_methodName}' on COMAddIn '{a_progId}'");
                        // Late-bound call on the add-in's exposed object; the method name and
                        // argument count must match what that object publishes.
                        object retVal = comAddin.Object.GetType().InvokeMember(a_methodName, System.Reflection.BindingFlags.InvokeMethod, null, comAddin.Object, a_args);
                        // A null or differently typed result leaves out_retVal uncalled, and found
                        // stays true.
                        if (retVal == null || !(retVal is T)) break; // no error, just nothing given back
                        out_retVal((T)retVal);
                        break;
                    }
                }

                if (!found)
                {
                    Out_Log_Debug($"{LogPrefix} COMAddIn '{a_progId}' not found.");
                }
                // Not reached when an exception occurs, so the caller then gets neither a found
                // flag nor a return value.
                out_AddInFound(found);
            }
            catch (Exception e)
            {
                Out_Log_Error($"{LogPrefix} ProgId: '{a_progId}' MethodName: '{a_methodName}' Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(comAddin);
            }
        }
    }
}
