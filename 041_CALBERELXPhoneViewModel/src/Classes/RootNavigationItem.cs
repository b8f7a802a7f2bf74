/*
 * Root entry of the navigation, built as a NavigationItem of root type with the help text passed
 * for both text arguments; its string form is Entry.
 */
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public sealed class RootNavigationItem : NavigationItem
    {
        public RootNavigationItem(string a_automationPropertiesHelpText, PrincipalViewModel a_principalViewModel)
            : base(NavigationItemType.RootNavigation, true, a_automationPropertiesHelpText, a_automationPropertiesHelpText, a_principalViewModel)
        {
        }

        public override string ToString()
        {
            return Entry;
        }
    }
}
