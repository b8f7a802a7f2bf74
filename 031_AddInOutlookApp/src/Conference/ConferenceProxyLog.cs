/*
 * Forwards error and debug log messages to whatever handlers are subscribed to two static events.
 */
namespace AddinOutlookApp.Conference
{
    using System;

    internal static class ConferenceProxyLog
    {
        public static event Action<string> OutLogError;

        public static event Action<string> OutLogDebug;

        public static void Log_On_Error(string a_msg)
        {
            // With no subscriber, the null-conditional call quietly drops the message.
            OutLogError?.Invoke(a_msg);
        }

        public static void Log_On_Debug(string a_msg)
        {
            OutLogDebug?.Invoke(a_msg);
        }
    }
}
