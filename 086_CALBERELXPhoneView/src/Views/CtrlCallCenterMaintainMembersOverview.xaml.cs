/*
 * Code-behind for the call-center member overview control, which only builds its XAML content and
 * copies the enhanced-accessibility flag from MasterViewModel.Instance once, at construction.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CtrlCallCenterMaintainMembersOverview.xaml
    /// </summary>
    public partial class CtrlCallCenterMaintainMembersOverview
    {
        public CtrlCallCenterMaintainMembersOverview()
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }
    }
}
