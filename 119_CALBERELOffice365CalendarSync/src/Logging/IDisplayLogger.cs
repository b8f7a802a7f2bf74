/*
 * Contract for objects that render themselves as a display string.
 */
namespace CALBEREL.Office365.CalendarSync.Logging
{
    public interface IDisplayLogger
    {
        string ToDisplayString();
    }
}
