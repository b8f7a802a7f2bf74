/*
 * Contract for objects that can render themselves as a display string.
 */
namespace CALBEREL.XpSync.Logging
{
    public interface IDisplayLogger
    {
        string ToDisplayString();
    }
}
