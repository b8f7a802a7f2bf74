/*
 * One SmartDispose method; the weak delegate wrappers implement it by clearing references.
 */
namespace CALBEREL.Atlas
{
    public interface IATSmartDisposable
    {
        void SmartDispose();
    }
}
