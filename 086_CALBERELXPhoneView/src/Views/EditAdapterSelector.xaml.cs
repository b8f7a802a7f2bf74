/*
 * Dialog window that lets the user pick one adapter from a list the caller passes in. The
 * constructor hands the list to the view model that the XAML creates, and on first load the window
 * focuses the list entry for the current selection. The chosen adapter is read back through
 * SelectedAdapter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;


namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for EditAdapterSelector.xaml
    /// </summary>
    public partial class EditAdapterSelector : XWindow, IEditAdapterSelector
    {
        #region [public methods]

        /// <summary>
        /// Ctor of EditAdapterSelector
        /// </summary>
        public EditAdapterSelector(IList<Atlas.VDir.Contacts.IVDCAdapter> a_adapters)
        {
            InitializeComponent();

            // If the XAML sets no view model of this type, the passed adapters are dropped and
            // SelectedAdapter returns null.
            var viewModel = DataContext as EditAdapterSelectorViewModel;
            if (viewModel != null)
            {
                viewModel.Adapters = a_adapters;
            }
            Loaded += OnLoaded;
        }

        /// <summary>
        /// focuses the selected adapter
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_e"></param>
        private void OnLoaded(object a_sender, RoutedEventArgs a_e)
        {
            // The handler unsubscribes itself first, so the focus logic runs on the first load
            // only.
            Loaded -= OnLoaded;

            if (MasterViewModel.Instance.IsEnhancedAccessibilityActivated)
            {
                AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
            }

            if (AdapterListbox.SelectedItem != null)
            {
                // The container may not be generated yet; then the cast gives null and no focus is
                // set.
                FrameworkElement selectedItemElement = AdapterListbox.ItemContainerGenerator.ContainerFromItem(AdapterListbox.SelectedItem) as ListBoxItem;
                selectedItemElement?.Focus();
            }
        }

        #endregion

        #region [public properties]

        /// <summary>
        /// Selected adapter
        /// </summary>
        public Atlas.VDir.Contacts.IVDCAdapter SelectedAdapter => (DataContext as EditAdapterSelectorViewModel)?.SelectedAdapter;

        #endregion
    }
}
