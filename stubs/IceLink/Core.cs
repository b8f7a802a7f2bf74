// Stand-in for the IceLink core library (media engine, not served): delegates and small helpers.
using System;
using System.Diagnostics;
using System.Text;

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

    /// <summary>
    /// An error returned by a processing hook.
    /// </summary>
    public class Error
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The library's log: lines go to the trace listeners.
    /// </summary>
    public static class Log
    {
        public static bool IsVerboseEnabled { get; set; }

        public static void Verbose(string message)
        {
            if (IsVerboseEnabled)
            {
                Trace.WriteLine("VERBOSE " + message);
            }
        }

        public static void Debug(string message)
        {
            Trace.WriteLine("DEBUG " + message);
        }

        public static void Error(string message, Exception ex)
        {
            Trace.WriteLine("ERROR " + message + " " + ex);
        }
    }

    public static class MathAssistant
    {
        public static double Abs(double value)
        {
            return Math.Abs(value);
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
    }
}
