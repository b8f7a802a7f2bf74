using System.Reflection;

namespace TestSupport
{
    /// <summary>
    /// The log level category a client log writes its entries under (the first category of each entry; its switch is
    /// the one of that category). Read from the log itself, as a log keeps the switch of the log manager that made it.
    /// </summary>
    public static class LogCategory
    {
        public static string Of(object a_clientLog) =>
            ((string[])a_clientLog.GetType().GetField("m_categories", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_clientLog))[0];
    }
}
