/*
 * Instant-messaging configuration panel that sets up its view model once, straight from the
 * constructor, so it sees only the Tag and DataContext present when InitializeComponent returns.
 * Design mode, a ConfigurationOption Tag without InstantMessaging, or a missing view model skip
 * setup; a failing Initialize is logged and sent on as an error message.
 */
using System;
using System.Windows.Controls;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Views
{
    internal partial class CtrlInstantMessaging : UserControl
    {
        public CtrlInstantMessaging()
        {
            InitializeComponent();

            InitializeViewModel();
        }

        private void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic) return;

            if (Tag is ConfigurationOption opt)
            {
                if (!opt.HasFlag(ConfigurationOption.InstantMessaging)) return;
            }

            if (DataContext is not CtrlInstantMessagingViewModel vm) return;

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
