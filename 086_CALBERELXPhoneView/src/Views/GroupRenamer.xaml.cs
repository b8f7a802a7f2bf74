/*
 * Code-behind for the group rename window. After the XAML loads, it copies the accessibility
 * setting from the shared master view model and gives the view model the group's current name.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for GroupRenamer.xaml
    /// </summary>
    public partial class GroupRenamer
    {
        #region Constructors

        public GroupRenamer(string a_groupOldName)
        {
            InitializeComponent();

            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            // The view model comes from the DataContext set in XAML, so it exists only after
            // InitializeComponent. If it is another type, the old name is not applied.
            if (DataContext is GroupRenamerViewModel tViewModel)
            {
                tViewModel.GroupName = a_groupOldName;
            }
        }

        #endregion
    }
}
