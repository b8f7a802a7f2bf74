/*
 * Code-behind for a modal dialog where a new password is typed twice and submitted through a Reset
 * button. The static OpenPasswordBox builds the window with a fresh CtrlPasswordManagementModel as
 * DataContext, shows it modally and reports any failure through logging and the Messenger. While
 * the dialog is open, PasswordChanged keeps the Reset button and the view model's validation flags
 * and messages in step with the typed text, and OnPreviewKeyDown maps Escape, Alt+C, Alt+R and F1
 * to cancel, reset and help actions.
 */
using CALBEREL.Atlas;
using System;
using System.ComponentModel;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CALBEREL.XPhone.ViewModels;
using System.Windows.Automation;

namespace CALBEREL.XPhone.Views
{
  public partial class PasswordManagement : XWindow
  {
    /// <summary>Identifies the Model dependency property.</summary>
    public static readonly DependencyProperty ModelProperty =
      DependencyProperty.Register(
      nameof(Model),
      typeof(XPhoneClient),
      typeof(PasswordManagement));

    /// <summary>Identifies the IATLog dependency property.</summary>
    public static readonly DependencyProperty LoggerProperty =
      DependencyProperty.Register(
      nameof(Logger),
      typeof(IATLog),
      typeof(PasswordManagement));

    /// <summary>Gets or sets the Model.</summary>
    /// <value>The Model.</value>
    [Category("CALBEREL Additional")]
    [Description("Gets or sets the Model.")]
    public XPhoneClient Model
    {
      // The cast yields null while the property has never been set.
      get => (XPhoneClient)GetValue(ModelProperty);
      set => SetValue(ModelProperty, value);
    }

    /// <summary>Gets or sets the IATLog.</summary>
    /// <value>The IATLog.</value>
    [Category("CALBEREL Additional")]
    [Description("Gets or sets the IATLog.")]
    public IATLog Logger
    {
      get => (IATLog)GetValue(LoggerProperty);
      set => SetValue(LoggerProperty, value);
    }

    public PasswordManagement()
    {
      InitializeComponent();
      IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
      // Reset starts disabled and is only re-enabled by PasswordChanged once both the complexity
      // and confirmation checks pass.
      BtnReset.IsEnabled = false;
      // PreviewKeyDown tunnels from the window first, so the shortcuts below are seen before the
      // focused child control can consume the key.
      Loaded += OnLoaded;
      PreviewKeyDown += OnPreviewKeyDown;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      Password?.Focus();
      // With enhanced accessibility on, keyboard focus is also set explicitly on the password box.
      if (IsEnhancedAccessibility && Password != null)
      {
        Keyboard.Focus(Password);
      }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // Setting DialogResult on a window shown with ShowDialog closes it; false marks it as
        // cancelled.
        DialogResult = false;
        e.Handled = true;
        return;
      }

      // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so this
      // picks the actual letter before comparing it.
      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        DialogResult = false;
        e.Handled = true;
        return;
      }

      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.R && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        // Alt+R runs the Reset command only when the button is enabled and the command accepts its
        // parameter; the key is marked handled either way.
        if (BtnReset?.IsEnabled == true && BtnReset.Command?.CanExecute(BtnReset.CommandParameter) == true)
        {
          BtnReset.Command.Execute(BtnReset.CommandParameter);
        }
        e.Handled = true;
        return;
      }

      if (e.Key == Key.F1)
      {
        AnnounceDialogHelp();
        e.Handled = true;
      }
    }

    private void AnnounceDialogHelp()
    {
      // F1 does not open any UI; it only sets the window's automation help text for screen readers
      // to read.
      string helpText = Resource.ScreenReader_PasswordManagementHelpText;
      AutomationProperties.SetHelpText(this, helpText);
    }

    /// <summary>
    /// Opens a Password dialog to change a contact user's password.
    /// </summary>
    /// <param name="a_model">The XPhone Client model.</param>
    /// <param name="a_logger">The logger.</param>
    /// <param name="a_owner"> the owner window.</param>
    /// <exception cref="ArgumentNullException">a_model parameter is null</exception>
    public static void OpenPasswordBox(XPhoneClient a_model, Window a_owner, IATLog a_logger = null)
    {
      // The null check sits outside the try block, so this exception reaches the caller instead of
      // being logged.
      if (a_model == null)
        throw new ArgumentNullException(nameof(a_model));

      a_logger = a_logger.Verify();

      try
      {
        // The logger and model are passed to the window only through Tag, as a tuple.
        PasswordManagement passwordWindow = new()
        {
          DataContext = new CtrlPasswordManagementModel(),
          Owner = a_owner,
          Tag = Tuple.Create(a_logger, a_model)
        };

        passwordWindow.ShowDialog();
      }
      catch (Exception a_ex)
      {
        // Any failure while building or showing the dialog is logged, then wrapped and sent on the
        // ErrorMessage token with a Configuration source; it is not rethrown.
        XPConfigLog.Main.ERROR(a_ex);
        Messenger.Default.Send<Exception>(
          new(a_ex.GetDetailedMessage(logger: a_logger))
          {
            Source = MessengerToken.Configuration.ToString()
          },
          token: MessengerToken.ErrorMessage);
      }
    }

    private void PasswordChanged(object sender, RoutedEventArgs e)
    {
      if (DataContext is CtrlPasswordManagementModel ctrlPasswordManagementModel)
      {
        // This exception is never thrown; it is created only to obtain its Message for the
        // required complexity level.
        ATUserExceptionPasswordComplexity atUserExceptionPasswordComplexity = new ATUserExceptionPasswordComplexity(ctrlPasswordManagementModel.PasswordComplexity);
        ATUserPasswordComplexity passwordComplexity = ATUserPasswordComplexityHelper.GetPasswordComplexity(Password.Password);

        // This uses the enum ordering: a required level ranked above the level computed from the
        // typed password disables Reset and shows the complexity message.
        if (ctrlPasswordManagementModel.PasswordComplexity > passwordComplexity)
        {
          BtnReset.IsEnabled = false;
          ctrlPasswordManagementModel.IsPasswordComplexityValid = false;
          ctrlPasswordManagementModel.PasswordComplexityMessage = atUserExceptionPasswordComplexity.Message;
          ctrlPasswordManagementModel.PasswortManagementStatus = "";
        }
        else
        {
          ctrlPasswordManagementModel.IsPasswordComplexityValid = true;

          // The match is checked only after complexity passes; the complexity message is cleared
          // so that only the mismatch status shows.
          if (Password.Password != PasswordConfirmation.Password)
          {
            BtnReset.IsEnabled = false;
            ctrlPasswordManagementModel.ArePasswordsEqual = false;
            ctrlPasswordManagementModel.PasswordComplexityMessage = "";
            ctrlPasswordManagementModel.PasswortManagementStatus = Resource.ConfigurationGeneral_PasswordsNotEqual;
          }
          else
          {
            // Both checks pass, so Reset is enabled; the existing message texts are left
            // unchanged.
            ctrlPasswordManagementModel.ArePasswordsEqual = true;
            BtnReset.IsEnabled = true;
          }
        }
      }
    }
  }
}
