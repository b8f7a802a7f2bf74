// Stand-in for the IceLink core library (media engine, not served): delegates, log, errors and small helpers.
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace VALMEBEX.IceLink
{
    public delegate void Action0();
    public delegate void Action1<T>(T p);
    public delegate void Action2<T1, T2>(T1 p1, T2 p2);
    public delegate void Action3<T1, T2, T3>(T1 p1, T2 p2, T3 p3);
    public delegate R Function0<R>();
    public delegate R Function1<T, R>(T p);

    /// <summary>
    /// Base of the library's data objects.
    /// </summary>
    public class Dynamic
    {
    }

    public enum ErrorCode
    {
        Unknown,
        DatagramSocketClosed,
        DatagramSocketSendFailed,
        DatagramSocketAddressFamilyMismatch,
        DatagramSocketNetworkIsUnreachable,
        SdpNoCommonFormat
    }

    /// <summary>
    /// An error returned by a processing hook or an operation of the library.
    /// </summary>
    public class Error
    {
        public Error()
        {
        }

        public Error(ErrorCode code, string message)
        {
            Code = code;
            Message = message;
        }

        public Error(ErrorCode code, Exception exception)
            : this(code, exception?.Message)
        {
            Exception = exception;
        }

        public ErrorCode Code { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; private set; }

        public string GetDescription()
        {
            return Code + ": " + Message;
        }

        public override string ToString()
        {
            return GetDescription();
        }
    }

    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        None
    }

    public class LogEvent
    {
        public DateTime Timestamp { get; set; }

        public LogLevel LogLevel { get; set; }

        public int ThreadId { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        public string Scope { get; set; }

        public string Tag { get; set; }
    }

    /// <summary>
    /// Receives the library's log events at or above its level.
    /// </summary>
    public abstract class LogProvider
    {
        public LogLevel Level { get; set; } = LogLevel.Info;

        public void Log(LogEvent logEvent)
        {
            if (logEvent.LogLevel >= Level && Level != LogLevel.None)
            {
                DoLog(logEvent);
            }
        }

        protected abstract void DoLog(LogEvent logEvent);

        /// <summary>
        /// The level name padded to five characters.
        /// </summary>
        protected static string GetLogLevelString(LogLevel level)
        {
            return level.ToString().ToUpperInvariant().PadRight(5).Substring(0, 5);
        }
    }

    /// <summary>
    /// A logger that tags its events with a scope.
    /// </summary>
    public interface ILog
    {
        void Debug(string message, Exception ex = null);

        void Warn(string message, Exception ex = null);

        void Error(string message, Exception ex = null);
    }

    /// <summary>
    /// The library's log: events go to the provider when one is set, else to the trace listeners.
    /// </summary>
    public static class Log
    {
        private static bool _IsVerboseEnabled;

        public static LogProvider Provider { get; set; }

        public static bool IsVerboseEnabled
        {
            get { return _IsVerboseEnabled || (Provider != null && Provider.Level == LogLevel.Verbose); }
            set { _IsVerboseEnabled = value; }
        }

        public static ILog GetLogger(Type type)
        {
            return new ScopedLog(type.FullName);
        }

        public static void Verbose(string message)
        {
            if (IsVerboseEnabled)
            {
                Write(LogLevel.Verbose, null, message, null);
            }
        }

        public static void Debug(string message)
        {
            Write(LogLevel.Debug, null, message, null);
        }

        public static void Error(string message, Exception ex)
        {
            Write(LogLevel.Error, null, message, ex);
        }

        internal static void Write(LogLevel level, string scope, string message, Exception ex)
        {
            var provider = Provider;
            if (provider == null)
            {
                Trace.WriteLine(level.ToString().ToUpperInvariant() + " " + message + (ex == null ? string.Empty : " " + ex));
                return;
            }
            provider.Log(new LogEvent { Timestamp = DateTime.UtcNow, LogLevel = level, ThreadId = Thread.CurrentThread.ManagedThreadId, Message = message, Exception = ex, Scope = scope, Tag = "FM.IceLink" });
        }

        private class ScopedLog : ILog
        {
            private readonly string _Scope;

            public ScopedLog(string scope)
            {
                _Scope = scope;
            }

            public void Debug(string message, Exception ex = null)
            {
                Write(LogLevel.Debug, _Scope, message, ex);
            }

            public void Warn(string message, Exception ex = null)
            {
                Write(LogLevel.Warn, _Scope, message, ex);
            }

            public void Error(string message, Exception ex = null)
            {
                Write(LogLevel.Error, _Scope, message, ex);
            }
        }
    }

    public static class MathAssistant
    {
        public static double Abs(double value)
        {
            return Math.Abs(value);
        }

        public static double Ceil(double value)
        {
            return Math.Ceiling(value);
        }

        public static double Sqrt(double value)
        {
            return Math.Sqrt(value);
        }

        public static double Exp(double value)
        {
            return Math.Exp(value);
        }

        public static double Max(double value1, double value2)
        {
            return Math.Max(value1, value2);
        }
    }

    public static class Constants
    {
        public const long TicksPerMillisecond = TimeSpan.TicksPerMillisecond;
        public const long TicksPerSecond = TimeSpan.TicksPerSecond;
        public const int MillisecondsPerSecond = 1000;
    }

    /// <summary>
    /// A monotonic clock in ticks of 100 ns.
    /// </summary>
    public static class ManagedStopwatch
    {
        public static long GetTimestamp()
        {
            return Stopwatch.GetTimestamp() * TimeSpan.TicksPerSecond / Stopwatch.Frequency;
        }
    }

    /// <summary>
    /// Licence key registration of the library. The stand-in neither grants nor refuses anything: the key is
    /// not read and nothing in the stand-in depends on it.
    /// </summary>
    public static class License
    {
        public static void SetKey(string key)
        {
        }
    }

    public static class Base64
    {
        public static string Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }

    public static class Utf8
    {
        public static byte[] Encode(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }

    public static class SoundUtility
    {
        /// <summary>
        /// Duration in milliseconds of 16-bit PCM data of the given length.
        /// </summary>
        public static int CalculateDuration(int dataLength, AudioConfig config)
        {
            return (int)((long)dataLength / (2 * config.ChannelCount) * 1000 / config.ClockRate);
        }

        /// <summary>
        /// A float sample of -1..1 as a 16-bit sample, clipped.
        /// </summary>
        public static short ShortFromFloat(float value)
        {
            return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(value * 32768f)));
        }
    }
}
