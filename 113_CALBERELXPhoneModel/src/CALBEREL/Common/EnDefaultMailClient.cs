/*
 * Names the kinds of default mail client, plus none and unknown.
 */
namespace CALBEREL.Common
{
    public enum EnDefaultMailClient
    {
        None,
        Outlook,
        Notes,
        Unknown,
        Office365,
    }
}
