/*
 * Code-behind for a presence options dialog with three combo boxes: program start, program end and
 * inactivity. It sets the initial focus on the program start checkbox and handles the same keys as
 * the calendar sync dialog: Escape and Alt+C cancel, Alt+O runs the OK command, F1 sets the help
 * text, and Ctrl+Home and Ctrl+End move focus. While any of the three lists is open, Escape is
 * left to the shared combo box handler. The context menu handler reads the view model from
 * DataContext at each opening instead of caching it.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Properties;


namespace CALBEREL.XPhone.Views
{
  /// <summary>
  /// Interaction logic for ConfigurationPresenceOptions.xaml
  /// </summary>
  internal partial class ConfigurationPresenceOptions : XWindow
  {
    #region Constructor
    public ConfigurationPresenceOptions()
    {
      InitializeComponent();

      this.IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

      this.Loaded += OnLoaded;
      this.PreviewKeyDown += OnPreviewKeyDown;

      // All three combo boxes share one handler that opens, toggles or closes whichever list sent
      // the key.
      if (ProgramStartComboBox != null)
      {
        ProgramStartComboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
      }
      if (ProgramEndComboBox != null)
      {
        ProgramEndComboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
      }
      if (InactivityComboBox != null)
      {
        InactivityComboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
      }
    }
    #endregion

    #region Event Handler
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // set the initial focus, so that we can use keyboard shortcuts for OK & CANCEL
      ProgramStartCheckBox?.Focus();
      // In enhanced accessibility mode the checkbox also gets explicit keyboard focus.
      if (this.IsEnhancedAccessibility
        && ProgramStartCheckBox != null)
      {
        Keyboard.Focus(ProgramStartCheckBox);
      }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // Returning without setting Handled lets Escape reach ComboBox_PreviewKeyDown, which
        // closes only the open list and keeps the window open.
        if (ProgramStartComboBox?.IsDropDownOpen == true
          || ProgramEndComboBox?.IsDropDownOpen == true
          || InactivityComboBox?.IsDropDownOpen == true)
        {
          return;
        }
        DialogResult = false;
        e.Handled = true;
      }
      else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        // The condition unwraps Alt combinations, which arrive as Key.System with the letter in
        // SystemKey; Alt+C cancels like Escape.
        DialogResult = false;
        e.Handled = true;
      }
      else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.O && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        // The OK command runs only when the button is enabled and CanExecute is true; the key is
        // handled in any case.
        if (this.OkButton?.IsEnabled == true)
        {
          if (this.OkButton.Command?.CanExecute(this.OkButton.CommandParameter) == true)
          {
            this.OkButton.Command.Execute(this.OkButton.CommandParameter);
          }
        }
        e.Handled = true;
      }
      else if (e.Key == Key.F1)
      {
        AnnounceAccessibilityHelp();
        e.Handled = true;
      }
      else if (e.Key == Key.Home && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        // Ctrl+Home goes to the first checkbox and Ctrl+End to the OK button.
        this.ProgramStartCheckBox?.Focus();
        e.Handled = true;
      }
      else if (e.Key == Key.End && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        this.OkButton?.Focus();
        e.Handled = true;
      }
    }

    // handle keyboard navigation inside combo boxes
    private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      XComboBox combobox = sender as XComboBox;

      if (combobox != null && combobox.IsEnabled)
      {
        // A closed list opens on Return, Space or an arrow key, even with Alt held, so the Alt
        // toggle below only closes an open list.
        if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Down || e.Key == Key.Up)
        {
          // open the item list for the active combobox
          if (!combobox.IsDropDownOpen)
          {
            combobox.IsDropDownOpen = true;
            e.Handled = true;
            return;
          }
        }

        if (e.Key == Key.Down || e.Key == Key.Up)
        {
          // ALT+UP/DOWN key toggles visibility of the combobox item list
          if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
          {
            combobox.IsDropDownOpen = !combobox.IsDropDownOpen;
            e.Handled = true;
            return;
          }
        }

        if (e.Key == Key.Escape && combobox.IsDropDownOpen)
        {
          // close the combobox item list, do not close the window
          combobox.IsDropDownOpen = false;
          e.Handled = true;
        }
      }
    }

    private void AnnounceAccessibilityHelp()
    {
      // The text is set as the window's UI Automation help text, not spoken directly.
      string helpText = Resource.ScreenReader_PresenceOptionsDialogHelpText;
      AutomationProperties.SetHelpText(this, helpText);
    }

    private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      // The view model is looked up at each opening; for any other DataContext type nothing is
      // built and the event stays unhandled.
      CtrlPresenceProfilesViewModel viewModel = DataContext as CtrlPresenceProfilesViewModel;
      if (viewModel != null)
      {
        TextBox textBox = sender as TextBox;
        if (textBox != null && textBox.IsEnabled)
        {
          ControlHelper.CreateCommandsContextMenu(textBox, viewModel.XPhoneCommandManager);
          // The handler removes itself when the menu hides, so subscribing on every opening does
          // not stack handlers.
          textBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
        }
      }
    }

    private void CommandsMenuOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      bool newValue = (bool)args.NewValue;

      ContextMenu contextMenu = sender as ContextMenu;
      if (contextMenu != null)
      {
        Popup popup = contextMenu.Parent as Popup;
        if (popup != null)
        {
          // Popup animation is turned off on every visibility change of the menu.
          popup.PopupAnimation = PopupAnimation.None;
        }
      }

      // Detaching only on hide keeps the handler active for the whole time the menu is shown.
      if (newValue == false
          && contextMenu != null)
      {
        contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
      }
    }

    #endregion
  }
}
