/*
 * Window code-behind that only loads its XAML and copies the enhanced accessibility setting from
 * the shared master view model.
 */
using System.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for GroupCreator.xaml
    /// </summary>
    public sealed partial class GroupCreator
    {
        #region [public methods]
        /// <summary>
        /// Ctor of GroupCreator
        /// </summary>
        public GroupCreator()
        {
            InitializeComponent();
            // Set after InitializeComponent from the single shared MasterViewModel instance.
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }

        #endregion

    }
}
