/*
 * Settings control for the general configuration area. The constructor builds the XAML content,
 * initializes the view model when allowed, and wires keyboard handlers. Initialization errors are
 * logged and sent through the default messenger rather than thrown. When the control loads, focus
 * goes to the picture button. A control-wide preview handler serves F1, Ctrl+Home and Ctrl+End,
 * and a separate handler lets the keyboard open, toggle and close the language combo box dropdown.
 */
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaktionslogik für CtrlGeneral.xaml
    /// </summary>
    internal partial class CtrlGeneral : UserControl
    {
        public CtrlGeneral()
        {
            // This must run first, so named elements and any Tag or DataContext set in XAML exist
            // before the checks below read them.
            InitializeComponent();

            InitializeViewModel();
            
            // Add event handlers for accessibility
            this.Loaded += OnLoaded;
            this.PreviewKeyDown += OnPreviewKeyDown;
            
            // Fix for language ComboBox accessibility issues
            if (LanguageComboBox != null)
            {
                // The handler is attached only when the named combo box exists after
                // InitializeComponent.
                LanguageComboBox.PreviewKeyDown += LanguageComboBox_PreviewKeyDown;
            }
        }

        private void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return;

            // Initialization is skipped only when Tag is a ConfigurationOption lacking the General
            // flag; a null Tag or a Tag of another type does not stop it.
            if (Tag is ConfigurationOption conf && !conf.HasFlag(ConfigurationOption.General))
                return;

            // DataContext is read during construction, so only a view model already assigned by
            // then is initialized.
            if (DataContext is not CtrlGeneralViewModel viewModel)
                return;

            try
            {
                viewModel.Initialize();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // The exception is wrapped with a detailed message and tagged with the
                // Configuration source so a listener on the ErrorMessage channel can report it;
                // construction carries on.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main, "InitializeViewModel")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set focus to first focusable element in General tab
            ChangePictureButton?.Focus();
        }
        
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle F1 for help announcements
            if (e.Key == Key.F1)
            {
                AnnounceAccessibilityHelp();
                // Marking the preview event handled keeps F1 from reaching child controls.
                e.Handled = true;
                return;
            }
            
            // Handle Ctrl+Home to jump to first field
            if (e.Key == Key.Home && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                ChangePictureButton?.Focus();
                e.Handled = true;
                return;
            }
            
            // Handle Ctrl+End to jump to last field
            if (e.Key == Key.End && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Ctrl+End picks the first visible checkbox in this order, falling back to
                // HideOnStartupCheckBox when none of the three is visible.
                if (DatevAutoSubmitCheckBox?.IsVisible == true)
                    DatevAutoSubmitCheckBox.Focus();
                else if (TeamDeskAutoBreakCheckBox?.IsVisible == true)
                    TeamDeskAutoBreakCheckBox.Focus();
                else if (DashboardShowBeforePickupCheckBox?.IsVisible == true)
                    DashboardShowBeforePickupCheckBox.Focus();
                else
                    HideOnStartupCheckBox?.Focus();
                e.Handled = true;
                return;
            }
        }
        
        private void AnnounceAccessibilityHelp()
        {
            // Set accessible description for the configuration
            string helpText = string.Format(Resource.ScreenReader_ConfigGeneralHelpText);
            // The text is only stored as the control's automation HelpText for assistive tools to
            // read.
            AutomationProperties.SetHelpText(this, helpText);
        }
        
        /// <summary>
        /// Fixes keyboard accessibility issues with the LanguageComboBox
        /// </summary>
        private void LanguageComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // Handle Down Arrow to navigate to items
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    // If dropdown is closed, open it for navigation
                    if (!comboBox.IsDropDownOpen)
                    {
                        // A closed dropdown opens on Up or Down with or without Alt, because this
                        // branch returns before the Alt check.
                        comboBox.IsDropDownOpen = true;
                        e.Handled = true;
                        return;
                    }
                }
                
                // Handle Alt+Down to toggle dropdown
                if ((e.Key == Key.Down || e.Key == Key.Up) && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    // This toggle is reached only while the dropdown is open, so Alt+Down there
                    // closes it; plain Up or Down on an open dropdown is left unhandled for normal
                    // item navigation.
                    comboBox.IsDropDownOpen = !comboBox.IsDropDownOpen;
                    e.Handled = true;
                    return;
                }
                
                // Handle Space to open dropdown when focused
                if (e.Key == Key.Space && !comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = true;
                    e.Handled = true;
                    return;
                }
                
                // Handle Escape to close dropdown
                if (e.Key == Key.Escape && comboBox.IsDropDownOpen)
                {
                    // Escape on a closed dropdown is not handled, so it still reaches outer
                    // handlers.
                    comboBox.IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }
    }
}
