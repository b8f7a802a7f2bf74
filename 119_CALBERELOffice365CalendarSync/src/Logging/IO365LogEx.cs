/*
 * Log contract that extends IATLog with cloning and explicit closing.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    public interface IO365LogEx: IATLog
    {
        IO365LogEx Clone();

        void Close();
    }
}
