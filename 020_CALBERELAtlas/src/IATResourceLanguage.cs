/*
 * Returns the CultureInfo its implementer reports as its resource language.
 */
namespace CALBEREL.Atlas
{
    using System.Globalization;

    public interface IATResourceLanguage
    {
        CultureInfo GetResourceLanguage();
    }
}
