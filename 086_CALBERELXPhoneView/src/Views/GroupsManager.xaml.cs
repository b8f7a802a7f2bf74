/*
 * Code-behind for the group management window that gives each group entry in the Groups list a
 * screen-reader name. Once the list's item container generator reports that containers are
 * generated, each ListBoxItem whose item is a group management item is named after its localized
 * group name. Server groups get an extra server-side note. On load, the window's Tag goes to the
 * view model. On close, the generator subscription is removed and the view model is cleaned up
 * before the base close runs.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for GroupsManagerView.xaml
    /// </summary>
    public partial class GroupsManager
    {
        #region Constructors

        public GroupsManager()
        {
            // InitializeComponent must run first because it creates Groups, whose generator is
            // subscribed to below.
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            // Subscribe to ItemContainerGenerator.StatusChanged
            Groups.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
        }

        #endregion

        #region Event Handler

        private void OnLoaded(object a_sender, RoutedEventArgs a_args)
        {
            // at first i need to set the data context... afterwards i can call CanExecute
            if (DataContext is GroupsManagerViewModel tViewModel)
            {
                // Whatever the opener stored in Tag is passed as is, possibly null.
                tViewModel.SetCommand(Tag);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribe from ItemContainerGenerator.StatusChanged
            Groups.ItemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;

            this.CleanUpViewModel();
            base.OnClosed(e);
        }

        /// <summary>
        /// Handles the ItemContainerGenerator.StatusChanged event.
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // The generator also reports intermediate states. Names are applied only once
            // containers exist, and again on each later completed generation.
            if (Groups.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            // Iterate over all generated ListBoxItems
            foreach (var tItem in Groups.Items)
            {
                // Items without a realized container yield null and are skipped here.
                if (Groups.ItemContainerGenerator.ContainerFromItem(tItem) is ListBoxItem listBoxItem)
                {
                    if (tItem is XPContactGroupManagementItem tGroupItem)
                    {
                        var tAccessibleName = GetLocalizedGroupName(tGroupItem);
                        // Set AutomationProperties.Name for the ListBoxItem
                        if (tGroupItem.IsServerGroup)
                        {
                            AutomationProperties.SetName(listBoxItem, tAccessibleName + " " +
                                                                      Resource.ScreenReader_GroupsManagerServersideGroupText);
                        }
                        else
                        {
                            AutomationProperties.SetName(listBoxItem, tAccessibleName);
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Favourites and the default group use localized resource text instead of their stored
        /// Name. A null item, a null group or a null Name all give an empty string. The switch
        /// matches Features exactly, so any other value falls back to Name.
        /// </summary>
        private static string GetLocalizedGroupName(XPContactGroupManagementItem a_groupItem)
        {
            if (a_groupItem?.Group == null)
            {
                return string.Empty;
            }

            switch (a_groupItem.Group.Features)
            {
                case CLSGroup.Feature.IsFavourites: return Resource.Principal_Favorites;
                case CLSGroup.Feature.IsDefault: return Resource.Principal_OtherContacts;
                default: return a_groupItem.Group.Name ?? string.Empty;
            }
        }
    }
}
