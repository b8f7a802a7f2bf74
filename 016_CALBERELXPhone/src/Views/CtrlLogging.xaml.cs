using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// View that contains the logging config controls.
    /// </summary>
    public partial class CtrlLogging : UserControl
    {
        #region Construction

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CtrlLogging()
        {
            // Initialization depends on DataContext being available during construction; with no
            // view model, nothing is initialized and no error is reported.
            InitializeComponent();
            InitializeViewModel();
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Initializes the viemwodel for this view
        /// </summary>
        private void InitializeViewModel()
        {
            // Execute only if we're not in design mode
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }

            // Check if the logging is to be shown
            object o = Tag;
            if (o is ConfigurationOption)
            {
                // Only a ConfigurationOption Tag lacking the Logging flag stops initialization; a
                // null or differently typed Tag does not.
                if (!((ConfigurationOption)o).HasFlag(ConfigurationOption.Logging))
                {
                    return;
                }
            }

            // Get the view model
            CtrlLoggingViewModel vm = DataContext as CtrlLoggingViewModel;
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
                // Failures go to the log and to the shared error dialog, so the control still
                // constructs.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Processes the Unloaded event of the control.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means cleanup runs at most once per instance, even if the
            // control is unloaded again.
            Unloaded -= OnUnloaded;
            CtrlLoggingViewModel vm = DataContext as CtrlLoggingViewModel;
            if (vm != null)
            {
                vm.Cleanup();
            }
        }
        #endregion
    }
}
