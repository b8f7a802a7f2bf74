/*
 * Code-behind for the call-center assigning options window. The constructor copies the
 * enhanced-accessibility flag from MasterViewModel.Instance, and the loaded handler announces the
 * window to screen readers and then picks a focus target.
 */
using System.Windows;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CallCenterAssigningOptions.xaml
    /// </summary>
    public partial class CallCenterAssigningOptions
    {
        public CallCenterAssigningOptions()
        {
            InitializeComponent();
            IsEnhancedAccessibility = XPhone.ViewModel.MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }


        private void CallCenterAssigningOptions_Loaded(object sender, RoutedEventArgs e)
        {
            AccessibilityHelper.AnnounceToScreenReader(LiveRegion, Resource.ScreenReader_CallCenterAssigningOptionsOpened);

            // The choice is deferred to Background priority so it sees state settled by
            // higher-priority dispatcher work. If OptionsGrid is hidden or OptionsListBox is
            // disabled, focus goes to OkButton instead.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                if (OptionsGrid.Visibility == Visibility.Visible && OptionsListBox.IsEnabled)
                {
                    OptionsListBox.Focus();
                }
                else
                {
                    OkButton.Focus();
                }
            }));
        }
    }
}
