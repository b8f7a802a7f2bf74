/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public class CalendarTaskFunctions
    {
        public CalendarTaskFunctions() { }
    }
}
