/*
 * Names the MAPI address book setup steps: choosing a profile or folder, and adding or editing
 * settings.
 */
namespace CALBEREL.XPhone.Enums
{
    public enum LocalAddressbookConfigurationOption
    {
        MapiAddressbookSelectProfile,
        MapiAddressbookSelectFolder,
        MapiAddressbookSettingsAddNew,
        MapiAddressbookSettingsEditExisting
    }
}
