/*
 * Code-behind for a PIN entry dialog that enables its Reset button only when the PIN and its
 * confirmation match and meet the minimum length from a CtrlVoicemailViewModel DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModels;

namespace CALBEREL.XPhone.Views
{
  public partial class PinManagement : XWindow
  {
    public PinManagement()
    {
      InitializeComponent();
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if (IsVisible)
      {
        // Reset starts disabled only if the view model requires a minimum length greater than
        // zero.
        if (DataContext is CtrlVoicemailViewModel vm && vm.PinMinLength > 0)
        {
          BtnReset.IsEnabled = false;
        }
      }

      IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
      if (IsEnhancedAccessibility)
      {
        AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
      }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Both handlers are unhooked, so if the window is loaded again OnLoaded will not run.
      Loaded -= OnLoaded;
      Unloaded -= OnUnloaded;
    }

    private void PinChanged(object sender, RoutedEventArgs e)
    {
      CtrlVoicemailViewModel vm = DataContext as CtrlVoicemailViewModel;
      // Without a view model the minimum is 4; with PinMinLength 6, a matching "12345" keeps Reset
      // disabled.
      BtnReset.IsEnabled = Pin.Password == PinConfirmation.Password && Pin.Password.Length >= (vm?.PinMinLength ?? 4);
    }
  }
}
