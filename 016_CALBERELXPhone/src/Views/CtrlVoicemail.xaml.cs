/*
 * Code-behind for a voicemail user control whose DataContext is expected to be a
 * CtrlVoicemailViewModel. Loading initializes that view model unless it is design time, the Tag
 * options exclude Voicemail, or the DataContext is of another type. Initialization errors are
 * logged and then sent as Messenger error messages. Unloading cleans up the view model and
 * detaches both lifecycle handlers. Enabled text boxes get a commands context menu when it opens;
 * a visibility handler turns off its popup animation and detaches itself when the menu hides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlVoicemail.xaml
    /// </summary>
    internal partial class CtrlVoicemail : UserControl
    {
        #region Constructors

        public CtrlVoicemail()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Control loaded handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitializeViewModel();
            AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
        }

        /// <summary>
        /// Control unloaded handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CtrlVoicemailViewModel viewModel = DataContext as CtrlVoicemailViewModel;
            viewModel?.Cleanup();

            // Detaching here keeps a later reload from adding a second pair of handlers.
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// Initialize view model
        /// </summary>
        private void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return;
            // A Tag that is null or not a ConfigurationOption fails the pattern, so initialization
            // continues; only options lacking the Voicemail flag stop it.
            if (Tag is ConfigurationOption options && !options.HasFlag(ConfigurationOption.Voicemail))
                return;
            CtrlVoicemailViewModel viewModel = DataContext as CtrlVoicemailViewModel;
            if (viewModel == null)
                return;
            try
            {
                viewModel.Initialize();
            }
            catch (Exception a_initEx)
            {
                XPConfigLog.Main.ERROR(a_initEx);
                // The exception is rewrapped with its detailed message, and Source is set to the
                // Configuration token name so receivers of the ErrorMessage token can tell where
                // it came from.
                Messenger.Default.Send(new Exception(a_initEx.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Opening Contect Menu, when a textbox is focused
        /// </summary>
        /// <param name="a_sender">Event sender</param>
        /// <param name="a_e">Eventparameter</param>
        private void OnContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            // Disabled text boxes and other senders get no commands menu.
            if (a_sender is TextBox textBox && textBox.IsEnabled)
            {
                ControlHelper.CreateCommandsContextMenu(textBox, XPConfigModel.Instance.Main.CommandManager);
                if (textBox.ContextMenu != null)
                    textBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
            }
        }

        /// <summary>
        /// Popup closed event
        /// Disable popup animation
        /// </summary>
        /// <param name="a_sender">Event sender</param>
        /// <param name="a_args">Event parameter</param>
        private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            bool isVisible = (bool)a_args.NewValue;
            var contextMenu = a_sender as ContextMenu;
            // A context menu is hosted in a Popup; when no such parent is found, only the
            // unsubscribe step can run.
            var popup = contextMenu?.Parent as System.Windows.Controls.Primitives.Popup;
            if (popup != null)
                popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            // The handler is removed only on hiding, so it stays attached while the menu is
            // visible.
            if (!isVisible && contextMenu != null)
                contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
        }
        #endregion
    }
}
