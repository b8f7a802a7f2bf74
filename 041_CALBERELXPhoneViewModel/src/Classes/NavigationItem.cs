/*
 * Holds the bindable state of one navigation entry. Type and the automation texts are fixed by the
 * constructor of a derived type. Text, view, icons, count and selection can change later and
 * notify bindings through the base class's AutoGet and AutoSet.
 */
using System.Windows;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Entry of the main window's navigation list: a root category (contacts, appointments,
    /// journal) or a conversation, with the view shown when it is selected.
    /// </summary>
    public abstract class NavigationItem : ATPropertyChangedBase
    {
        /// <summary>
        /// Only the type and the two automation texts are stored. Entry, View, icons and the other
        /// properties have to be set after construction.
        /// </summary>
        protected NavigationItem(NavigationItemType a_type, bool a_isRoot, string a_automationPropertiesName, string a_automationPropertiesHelpText, PrincipalViewModel a_principalViewModel)
        {
            Type = a_type;
            AutomationPropertiesName = a_automationPropertiesName;
            AutomationPropertiesHelpText = a_automationPropertiesHelpText;
        }

        public NavigationItemType Type { get; }

        /// <summary>
        /// Name and help text for UI Automation, for example for screen readers. They cannot change
        /// after construction.
        /// </summary>
        public string AutomationPropertiesName { get; }

        public string AutomationPropertiesHelpText { get; }

        [ATSupportPropertyChanged]
        public string Entry { get => AutoGet<string>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public FrameworkElement View { get => AutoGet<FrameworkElement>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public string Icon { get => AutoGet<string>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public string IconChecked { get => AutoGet<string>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public int Count { get => AutoGet(0); set => AutoSet(value); }

        /// <summary>
        /// This is set on its own and is not derived from Count, so a caller that changes Count has
        /// to keep it in step.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool HasCount { get => AutoGet(false); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public bool IsSelected { get => AutoGet(false); set => AutoSet(value); }
    }
}
