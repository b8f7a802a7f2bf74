/*
 * Provides thin logging helpers that forward a message to the shared Dashboard log, picking the
 * log call by a short type tag. The public Info, Warn and Error wrappers let the compiler fill in
 * the caller's member name, file and line. They pass these on explicitly, so each entry points at
 * the real caller rather than at the wrapper.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Runtime.CompilerServices;

namespace CALBEREL.Dashboard
{
    public static class TraceExtension
    {
        static void Trace(string txt, string type, bool writeCallstack = false, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            // Tags map as follows: null or empty to ASSERT, INF to INFO, WARN to WARNING, ERR to
            // ERROR. Each branch returns, so only one entry is written.
            if (string.IsNullOrEmpty(type)) { Log.Common.ASSERT(txt, null, null, a_memberName, a_filePath, a_lineNumber); return; }

            if (type == "INF") { Log.Common.INFO(txt, null, ATLogLevel.Information, a_memberName, a_filePath, a_lineNumber); return; }
            if (type == "WARN") { Log.Common.WARNING(txt, null, ATLogLevel.Warning, a_memberName, a_filePath, a_lineNumber); return; }
            if (type == "ERR") { Log.Common.ERROR(txt, null, ATLogLevel.Error, a_memberName, a_filePath, a_lineNumber); return; }
            // Any other tag string reaches this final call with ATLogLevel.Debug.
            Log.Common.ERROR(txt, null, ATLogLevel.Debug, a_memberName, a_filePath, a_lineNumber);
        }

        public static void Info(string txt, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0) { Trace(txt, "INF", false, a_memberName, a_filePath, a_lineNumber); }
        public static void Warn(string txt, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0) { Trace(txt, "WARN", false, a_memberName, a_filePath, a_lineNumber); }
        public static void Error(string txt, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0) { Trace(txt, "ERR", true, a_memberName, a_filePath, a_lineNumber); }
        public static void Error(string txt, Exception ex, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0) { Trace(txt, "ERR", false, a_memberName, a_filePath, a_lineNumber); }
    }
}
