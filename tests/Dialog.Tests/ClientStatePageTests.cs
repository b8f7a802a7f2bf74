using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Dialog.Tests
{
    /// <summary>
    /// A page goes on with the dialog's save only in the client states it names; in any other state the dialog is
    /// told there is no server connection.
    /// </summary>
    [Collection("Settings pages")]
    public class ClientStatePageTests
    {
        [Theory]
        [InlineData(XPClientState.OnlineAndRunning, true)]
        [InlineData(XPClientState.PendingApproval, true)]
        [InlineData(XPClientState.OnlineWithErrors, false)]
        public void Info_page_answers_the_save_only_when_running_or_pending_approval(XPClientState a_state, bool a_answered)
        {
            // The client model as the program creates it, on a connector that is not connected.
            ATWeakEventManagerServices.UseWPFImplementation = false;
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            var client = new XPhoneClient(unity);
            typeof(XPhoneClient).GetProperty(nameof(XPhoneClient.State)).SetValue(client, a_state);
            XPConfigModel.Init(client);

            var page = new CtrlInfoViewModel();
            object answer = null;
            Exception error = null;
            Messenger.Default.Register<CtrlInfoViewModel>(this, MessengerToken.Configuration, a_page => answer = a_page);
            Messenger.Default.Register<Exception>(this, MessengerToken.ErrorMessage, a_error => error = a_error);
            try
            {
                Messenger.Default.Send(true, MessengerToken.Configuration);

                Assert.Equal(a_answered, answer == page);
                Assert.Equal(a_answered, error == null);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                page.Cleanup();
                XPConfigModel.Init(null);
            }
        }
    }
}
