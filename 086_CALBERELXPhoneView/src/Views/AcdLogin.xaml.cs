/*
 * Code-behind for the ACD login window: the constructor builds the XAML content and copies the
 * enhanced-accessibility flag from MasterViewModel.Instance once, and AcdLogin_Loaded announces
 * the window to screen readers through LiveRegion and puts focus on UserNameCombo.
 */
using System.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for AcdLogin.xaml
    /// </summary>
    public partial class AcdLogin 
    {
        public AcdLogin()
        {
            InitializeComponent();
            IsEnhancedAccessibility = XPhone.ViewModel.MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }

        private void AcdLogin_Loaded(object sender, RoutedEventArgs e)
        {
            AccessibilityHelper.AnnounceToScreenReader(LiveRegion, Resource.ScreenReader_AcdLoginOpened);
            UserNameCombo.Focus();
        }
    }
}
