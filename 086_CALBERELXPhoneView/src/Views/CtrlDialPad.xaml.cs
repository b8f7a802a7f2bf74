/*
 * Hosts the dial pad and lets the user open a second copy of it in its own window. A left click on
 * the pop-out button is hooked up at initialization, hooked up again on Loaded and removed on
 * Unloaded, and each click queues PopOut on the dispatcher. PopOut asks the messenger to build a
 * window through a callback. When that window is a DialPadWindow, it shows the close button, hides
 * the pop-out button, shows the window on top and later moves focus to its number box. Any
 * exception raised in PopOut is logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.View.Views
{
  /// <summary>
  /// Interaction logic for CtrlDialPad.xaml
  /// </summary>
  public sealed partial class CtrlDialPad : UserControl
  {
    public CtrlDialPad()
    {
      InitializeComponent();
      // Read only once, when the control is built, because the property is get-only; later changes
      // to the setting do not reach this control.
      IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
      
      this.Unloaded += CtrlDialPad_Unloaded;
      this.Loaded += CtrlDialPad_Loaded;
    }

    public bool IsEnhancedAccessibility { get; }
    
    protected override void OnInitialized(EventArgs e)
    {
      PopOutDialPadButton.MouseLeftButtonDown += PopOutDialPadButtonOnClick;
      base.OnInitialized(e);
    }

    private void CtrlDialPad_Loaded(object sender, RoutedEventArgs e)
    {
      // Removing before adding keeps exactly one subscription. The Unloaded handler detaches
      // itself, so a control that is loaded again needs it back.
      this.Unloaded -= CtrlDialPad_Unloaded;
      this.Unloaded += CtrlDialPad_Unloaded;

      if (this.PopOutDialPadButton != null)
      {
        // The click handler was already attached in OnInitialized, so removing it first stops a
        // second Loaded from doubling it.
        this.PopOutDialPadButton.MouseLeftButtonDown -= PopOutDialPadButtonOnClick;
        this.PopOutDialPadButton.MouseLeftButtonDown += PopOutDialPadButtonOnClick;
      }
    }

    private void CtrlDialPad_Unloaded(object sender, RoutedEventArgs e)
    {
      this.Unloaded -= CtrlDialPad_Unloaded;
      
      if (this.PopOutDialPadButton != null)
      {
        this.PopOutDialPadButton.MouseLeftButtonDown -= PopOutDialPadButtonOnClick;
      }
    }

    private void PopOutDialPadButtonOnClick(object sender, MouseButtonEventArgs e)
    {
      // Deferring to the dispatcher at Send priority runs PopOut after the mouse-down handling
      // returns instead of inside it.
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        PopOut();
      }), DispatcherPriority.Send);
    }

    public void PopOut()
    {
      try
      {
        // The message carries a callback that writes the created window into this local. If no
        // receiver runs the callback while Send is executing, the local stays null and the method
        // returns early.
        Window dialpad = null;

        // create dialpad
        Messenger.Default.Send(ViewFactoryCallbackMessage.CreatePopOutDialPad(a_window => dialpad = a_window));

        if (dialpad == null) return;

        if (dialpad is DialPadWindow dialPadWindow)
        {
          // Sets up the copy in the new window. Its close button closes that window, and its
          // pop-out button is collapsed so it cannot open a further window.
          dialPadWindow.CtrlDialPad.CloseDialPadButton.Visibility = Visibility.Visible;
          dialPadWindow.CtrlDialPad.CloseDialPadButton.Click += (sender, args) =>
          {
            dialPadWindow.Close();
          };

          dialPadWindow.CtrlDialPad.PopOutDialPadButton.Visibility = Visibility.Collapsed;
          
          dialPadWindow.Topmost = true;
          dialPadWindow.ShowInTaskbar = true; 
          dialPadWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner; 
          dialPadWindow.Show();

          // Focus is queued from a worker task back onto the dispatcher, so it runs after Show has
          // returned.
          System.Threading.Tasks.Task.Factory.StartNew(() =>
          {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
              dialPadWindow.BringIntoView(); 
              dialPadWindow.CtrlDialPad.TxtPhoneNumber?.Focus();
            }));
          });
        }
      }
      catch (Exception e)
      {
        // The error is logged and swallowed, so a failed pop-out leaves the calling control
        // unaffected.
        MasterViewModel.Instance.Logger.ERROR(e);
      }
    }
  }
}
