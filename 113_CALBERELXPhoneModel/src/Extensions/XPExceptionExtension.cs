/*
 * Turns an exception into one display string, preferring the inner message. When a logger is
 * given, it first logs the exception at error level with the caller's member, file and line.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Runtime.CompilerServices;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPExceptionExtension
    {
        public static string GetDetailedMessage( this Exception e,
                                                 IATLog logger = null,
                                                 [CallerMemberName] string memberName = "",
                                                 [CallerFilePath] string filePath = "",
                                                 [CallerLineNumber] int lineNumber = 0 )
        {
            logger?.ERROR( e, null, ATLogLevel.Error, memberName, filePath, lineNumber );

            // With an inner exception the result reads "inner message (outer message)"; otherwise
            // it is only the outer message.
            return e.InnerException == null ? e.Message :
                string.Format( "{0} ({1})", e.InnerException.Message, e.Message );
        }
    }
}
