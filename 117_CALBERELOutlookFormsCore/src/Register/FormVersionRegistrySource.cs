/*
 * Tells whether a set of form versions was read from HKLM or HKCU.
 */
namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal enum FormVersionRegistrySource
    {
        HKLM,
        HKCU
    }
}
