/*
 * Initializes the info view model once, at construction, and releases it when the control unloads.
 * Initialization is skipped in design mode, when a ConfigurationOption tag lacks the Info flag, or
 * when the data context is not a CtrlInfoViewModel. A failure in Initialize is logged and sent
 * through the messenger as an error message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlInfo.xaml
    /// </summary>
    internal partial class CtrlInfo : UserControl
    {
        #region Construction

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CtrlInfo()
        {
            InitializeComponent();
            // Runs right after InitializeComponent, so it reads whatever Tag and DataContext that
            // call has set.
            InitializeViewModel();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Initializes he viemwodel for this view
        /// </summary>
        private void InitializeViewModel()
        {
            // Execute only if we're not in design mode
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }

            // Check if the info is to be shown
            object o = Tag;
            // A null or non-ConfigurationOption Tag does not block initialization; only a
            // ConfigurationOption without Info does.
            if (o is ConfigurationOption)
            {
                if (!((ConfigurationOption)o).HasFlag(ConfigurationOption.Info))
                {
                    return;
                }
            }

            // Get the view model
            CtrlInfoViewModel vm = DataContext as CtrlInfoViewModel;
            if (vm == null)
            {
                return;
            }
            try
            {
                // Initialize
                vm.Initialize();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // Source carries the Configuration token name, so receivers of ErrorMessage can
                // tell where the error came from.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (AccessibilityHelper.IsEnhancedAccessibilityActivated())
            {
                AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CtrlInfoViewModel vm = DataContext as CtrlInfoViewModel;
            if (vm != null)
            {
                vm.Cleanup();
            }
            // Once both handlers are detached, a later reload applies no focus styling and calls
            // no further Cleanup.
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }
        #endregion
    }
}
