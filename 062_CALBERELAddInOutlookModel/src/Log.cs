/*
 * Passes error and debug messages to whatever handlers are subscribed to two static events; a
 * handler must be attached before logging.
 */
using System;

namespace CALBEREL.AddIn.Outlook.Model
{
    public static class Log
    {
        public static event Action<String> Out_Log_Error;
        public static event Action<String> Out_Log_Debug;

        public static void Log_On_Error(string msg)
        {
            Out_Log_Error(msg);
        }

        public static void Log_On_Debug(string msg)
        {
            Out_Log_Debug(msg);
        }
    }
}
