/*
 * Sends log output to Console.Out through the shared stream logger base, at the level given or at
 * DebugHigh by default. The second class puts a private lock around both Writeln overloads and
 * Flush, so threads sharing one instance write one call at a time.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// print to console (out stream)
    /// </summary>
    public class O365ConsoleLogger : O365StreamLogger
    {
        public O365ConsoleLogger(ATLogLevel a_level)
            : base(Console.Out, a_level)
        {
        }

        public O365ConsoleLogger()
            : base(Console.Out, ATLogLevel.DebugHigh)
        {
        }
    }

    /// <summary>
    /// print to console (out stream)
    /// </summary>
    public class O365TSConsoleLogger : O365StreamLogger
    {
        /// <summary>
        /// The lock belongs to the instance, so two of these loggers on the same console do not
        /// wait on each other.
        /// </summary>
        readonly object _lock = new object();

        public O365TSConsoleLogger(ATLogLevel a_level)
            : base(Console.Out, a_level)
        {
        }

        public O365TSConsoleLogger()
            : base(Console.Out, ATLogLevel.DebugHigh)
        {
        }

        protected override void Writeln(ATLogLevel a_level, Func<object> a_msgFunc)
        {
            lock(_lock)
            {
                base.Writeln(a_level, a_msgFunc);
            }
        }

        protected override void Writeln(ATLogLevel a_level, object a_msg)
        {
            lock (_lock)
            {
                base.Writeln(a_level, a_msg);
            }
        }

        protected override bool Flush(System.IO.TextWriter a_writer)
        {
            lock(_lock)
            {
                return base.Flush(a_writer);
            }
        }
    }
}
