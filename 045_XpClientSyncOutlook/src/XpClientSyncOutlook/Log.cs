/*
 * Mirrors messages to the console and to the shared ATLog. WriteLine logs at INFO and
 * WriteErrorLine at ERROR, while WriteConsole only prints, without a newline, so a later WriteLine
 * can finish the line.
 */
using System;

namespace XpClientSyncOutlook
{
    internal class Log
    {
        public static void WriteConsole(string a_text)
        {
            Console.Write(a_text);
        }

        public static void WriteLine(string a_text)
        {
            ATLog.Write.INFO(a_text);
            Console.WriteLine(a_text);
        }

        public static void WriteErrorLine(string a_text)
        {
            ATLog.Write.ERROR(a_text);
            Console.WriteLine(a_text);
        }

        public static void WriteLine()
        {
            ATLog.Write.INFO("");
            Console.WriteLine();
        }
    }
}
