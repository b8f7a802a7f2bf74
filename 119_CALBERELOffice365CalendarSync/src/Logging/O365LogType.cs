/*
 * Log destinations: none, console, text or file output.
 */
namespace CALBEREL.Office365.CalendarSync.Logging
{
    public enum O365LogType
    {
        None,
        Console,
        Text,
        File
    }
}
