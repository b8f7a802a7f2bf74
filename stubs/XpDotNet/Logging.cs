// Stand-in for XpDotNet, the managed helper library of the native Office IM provider host (not in the
// tree): the log members XpMessenger calls. Entries go to System.Diagnostics trace listeners.
using System.Diagnostics;

namespace XpDotNet.Diagnostics
{
    public enum LogLevel
    {
        Debug = 0,
        Warning = 1,
        Error = 2,
        Critical = 3,
    }

    public class Logger
    {
        public bool AddEntry(string a_entry, LogLevel a_level)
        {
            Trace.WriteLine(a_entry, a_level.ToString());
            return true;
        }

        /// <summary>Writes out what is pending; a_wait: until it is written.</summary>
        public bool PushShutdown(bool a_wait)
        {
            Trace.Flush();
            return true;
        }
    }

    public static class LogHelper
    {
        public static bool AddEntry(string a_entry, LogLevel a_level)
        {
            return XpDotNet.Util.InitHelper.Instance.LogHelper.AddEntry(a_entry, a_level);
        }
    }
}

namespace XpDotNet.Util
{
    public class InitHelper
    {
        public static readonly InitHelper Instance = new InitHelper();

        public XpDotNet.Diagnostics.Logger LogHelper { get; } = new XpDotNet.Diagnostics.Logger();
    }
}
