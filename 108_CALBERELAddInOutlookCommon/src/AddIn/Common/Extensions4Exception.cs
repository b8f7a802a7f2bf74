using System;

namespace CALBEREL.AddIn.Common
{
    public static class Extensions4Exception
    {
        /// <summary>
        /// Type, message and stack trace of the exception and of all its inner exceptions, for the log.
        /// </summary>
        public static string ToFullString(this Exception a_exception)
        {
            return a_exception.ToString();
        }
    }
}
