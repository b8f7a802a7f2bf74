/*
 * Code-behind for an owned password-management window. The constructor sets the owner, keeps the
 * device authentication and creates the view model with a back-reference to this window. On load,
 * focus visuals are applied only when enhanced accessibility is active. On closing, the view model
 * is cleaned up and the device authentication is marked as noticed.
 */
using System.ComponentModel;
using System.Windows;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Controls;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CpbxPasswordManagement.xaml
    /// </summary>
    public partial class CpbxPasswordManagement : XWindow
    {
        XPDeviceAuthentication m_deviceAuthentication;

        public CpbxPasswordManagement(XPhoneClient a_model, IATLog a_logger, XPDeviceAuthentication a_deviceAuthentication, Window a_owner)
        {
            Owner = a_owner;

            m_deviceAuthentication = a_deviceAuthentication;
            // The DataContext is assigned before InitializeComponent, so bindings in the markup
            // resolve against the view model from the start.
            DataContext = new CpbxPasswordManagementViewModel(a_model, a_logger, a_deviceAuthentication) {TargetWindow = this};
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
            if (IsEnhancedAccessibility)
            {
                AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        private void CpbxPasswordManagement_OnClosing(object a_sender, CancelEventArgs a_e)
        {
            var viewmodel = DataContext as CpbxPasswordManagementViewModel;
            viewmodel?.Cleanup();

            if (m_deviceAuthentication == null)
                return;
            // The IsNoticed guard means TakeNotice is not called again when the notice is already
            // taken.
            if (!m_deviceAuthentication.IsNoticed)
                m_deviceAuthentication.TakeNotice();
        }
    }
}
