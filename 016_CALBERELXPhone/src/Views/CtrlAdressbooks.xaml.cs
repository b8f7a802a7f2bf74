/*
 * Hosts the address-book configuration panel and sets up its view model on each Loaded event
 * rather than at construction, then calls the view model's Cleanup on Unloaded. A failing setup is
 * logged and reported through the messenger instead of propagating.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;

namespace CALBEREL.XPhone.Views
{
    internal partial class CtrlAdressbooks : UserControl
    {
        public CtrlAdressbooks()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitializeViewModel();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CtrlAdressbooksViewModel vm = DataContext as CtrlAdressbooksViewModel;
            if(vm != null)
            {
                vm.Cleanup();
            }

            // Detaching both handlers here means a later reload of the same instance runs neither
            // setup nor cleanup again.
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        private void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic) return;

            // A Tag that is not a ConfigurationOption skips this check; one lacking the
            // AdressBooks flag stops setup.
            if (Tag is ConfigurationOption opt)
            {
                if (!opt.HasFlag(ConfigurationOption.AdressBooks)) return;
            }

            if (DataContext is not CtrlAdressbooksViewModel vm) return;

            try
            {
                vm.Initialize();
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }
    }
}
