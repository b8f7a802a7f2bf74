using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// The "format, args" form of the log calls and Verify() on a logger; they hand on to IATLog and ATLogVerifier.
    /// </summary>
    public static class ATLogExtensions
    {
        public static void ERROR(this IATLog a_log, string a_format, params object[] a_args) => a_log.ERROR(a_format, a_args);

        public static void WARNING(this IATLog a_log, string a_format, params object[] a_args) => a_log.WARNING(a_format, a_args);

        public static void INFO(this IATLog a_log, string a_format, params object[] a_args) => a_log.INFO(a_format, a_args);

        public static void TRACE(this IATLog a_log, string a_format, params object[] a_args) => a_log.TRACE(a_format, a_args);

        public static void ASSERT(this IATLog a_log, string a_format, params object[] a_args) => a_log.ASSERT(a_format, a_args);

        /// <summary>
        /// The logger itself, or the no-op logger for null.
        /// </summary>
        public static T Verify<T>(this T a_logger) where T : class => ATLogVerifier.Verify(a_logger);
    }
}
