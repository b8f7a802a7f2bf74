namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Pages of the documentation the help commands open (command data "HelpId"). The page
    /// numbers are not part of the sources: every page opens the page the help command uses
    /// without an id.
    /// </summary>
    internal enum HelpPage
    {
        ContactsOverview = 176,
        VIP = 176,
    }
}
