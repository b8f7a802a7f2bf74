using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlAccessibility.xaml
    /// </summary>
    internal partial class CtrlAccessibility : UserControl
    {
        private bool _viewModelCleanedUp;

        public CtrlAccessibility()
        {
            InitializeComponent();
            InitializeViewModel();
            
            // Subscribe to Loaded event to set focus when the control is loaded
            Loaded += OnLoaded;
            // Subscribe to Unloaded event to unsubscribe from PropertyChanged
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Called when the control is loaded.
        /// Applies the enhanced focus visual style if enhanced accessibility is activated and sets focus on the checkbox using Dispatcher.BeginInvoke.
        /// Also subscribes to ViewModel PropertyChanged to observe live region property changes.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Apply the enhanced focus visual style to children if enhanced accessibility is activated
                if (AccessibilityHelper.IsEnhancedAccessibilityActivated())
                {
                    AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
                }

                // The view model was cleaned up on the previous unload, so a new one is initialized
                if (_viewModelCleanedUp)
                {
                    _viewModelCleanedUp = false;
                    DataContext = new CtrlAccessibilityViewModel();
                    InitializeViewModel();
                }

                // Subscribe to ViewModel PropertyChanged to observe when IsApplicationRestartMessageVisible changes to true
                if (DataContext is CtrlAccessibilityViewModel viewModel)
                {
                    // Removing before adding keeps a single subscription when the control is
                    // loaded more than once.
                    viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    viewModel.PropertyChanged += ViewModel_PropertyChanged;
                }

                // Use Dispatcher.BeginInvoke with Input priority to ensure focus is set after UI is ready
                if (FocusIndicatorCheckBox != null && FocusIndicatorCheckBox.IsVisible)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FocusIndicatorCheckBox.Focus();
                        // Both calls are made so the checkbox gets logical focus and keyboard
                        // focus.
                        Keyboard.Focus(FocusIndicatorCheckBox);
                    }), DispatcherPriority.Input);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main?.ERROR(ex);
            }
        }

        /// <summary>
        /// Called when the control is unloaded.
        /// Unsubscribes from ViewModel PropertyChanged.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is CtrlAccessibilityViewModel viewModel)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                // The view model is cleaned up on every unload and replaced on the next load.
                viewModel.Cleanup();
                _viewModelCleanedUp = true;
            }
        }

        /// <summary>
        /// Called when a ViewModel property changes.
        /// Specifically handles IsApplicationRestartMessageVisible to raise the LiveRegionChanged event.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(CtrlAccessibilityViewModel.IsApplicationRestartMessageVisible))
                {
                    // Only the change to visible is announced; hiding the message raises nothing.
                    if (DataContext is CtrlAccessibilityViewModel viewModel && 
                        viewModel.IsApplicationRestartMessageVisible)
                    {
                        // When the message becomes visible, raise the LiveRegionChanged event
                        // once pending UI updates have been processed
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Queued at Background priority so the binding has already made the
                            // text visible before the screen reader is told.
                            OnAnimationCompleted();
                        }), DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main?.ERROR(ex);
            }
        }

        /// <summary>
        /// Called after the restart message has become visible.
        /// Raises LiveRegionChanged event to notify screen readers.
        /// </summary>
        private void OnAnimationCompleted()
        {
            try
            {
                // The visibility check is repeated because the message may have been hidden again
                // between queueing and running.
                if (RestartMessageText == null || RestartMessageText.Visibility != Visibility.Visible)
                {
                    return;
                }

                // Try to get existing AutomationPeer first
                var automationPeer = UIElementAutomationPeer.FromElement(RestartMessageText) ??
                                    UIElementAutomationPeer.CreatePeerForElement(RestartMessageText);
                if (automationPeer == null)
                {
                    return;
                }

                // Raise LiveRegionChanged event to notify screen readers that the live region content has changed
                automationPeer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main?.ERROR(ex);
            }
        }

        private void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic) return;
            // As on the audio page, only a ConfigurationOption Tag without the Accessibility flag
            // skips initialization.
            if (Tag is ConfigurationOption option && !option.HasFlag(ConfigurationOption.Accessibility)) return;
            if (!(DataContext is CtrlAccessibilityViewModel ctrlViewModel)) return;

            try
            {
                ctrlViewModel.Initialize();
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = nameof(MessengerToken.Configuration) }, MessengerToken.ShowError);
            }
        }
    }
}
