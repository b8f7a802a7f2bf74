using System;

namespace CALBEREL.AddIn.Common
{
    /// <summary>
    /// An object that hands its log messages to whoever subscribes, e.g. the add-in module's logger.
    /// </summary>
    public interface IUseLogger
    {
        event EventHandler<UseLoggerArgs> LogDebug;
        event EventHandler<UseLoggerArgs> LogError;
    }

    public class UseLoggerArgs : EventArgs
    {
        public string Message { get; private set; }

        public UseLoggerArgs(string a_message)
        {
            Message = a_message;
        }
    }
}
