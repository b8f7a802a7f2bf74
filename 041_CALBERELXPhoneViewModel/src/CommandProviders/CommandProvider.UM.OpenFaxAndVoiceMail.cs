/*
 * Provides the unified messaging commands: visibility checks for the send-SMS and send-fax
 * entries, and opening fax and voicemail journal entries. The toast variants unwrap the toast's
 * journal entry and delegate to the plain handlers. A fax opens in a waiting window, obtained
 * through a messenger callback, whose DataContext is a UMFaxViewer that closes the window when it
 * is done. A voicemail opens as a contact card sent through the ApplicationController.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Template;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;


namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    /// <summary>
    /// Implementing member commands
    /// </summary>
    public partial class CommandProvider
    {
        #region CORE: Chat: VoiceMail
        
        #region CORE: Comom MicroServices Commands
        
        /// <summary>
        /// Opens the drop down with Fax Windows on Click 
        /// </summary>
        /// <param name="a_contact"></param>
        /// <param name="a_atCommandData"></param>
        /// <returns></returns>
        private static Task ExecuteOpenFaxDropDown(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Does nothing and completes with true; the contact and command data are ignored.
            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Is Visible Um SMS?
        /// </summary>
        /// <param name="a_contact"></param>
        /// <param name="a_atCommandData"></param>
        /// <returns></returns>
        private static bool IsVisibleUmSendSms(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Four checks run in order: the external SMS tool is installed, the workplace SMS
            // integration includes the Commander flag, the workplace has the SMS feature, and the
            // license contains it. The first one that fails hides the entry.
            if (!XPhone.Classes.UmExternalTool.IsSmsInstalled())
            {
                return false;
            }

            // HasFlag is true whenever the Commander bit is set, even if other integration bits
            // are set too.
            if (!MasterViewModel.Instance.Configuration.Workplace.IntegrationTypeSms.HasFlag(ATTemplateIntegrationTypes.Commander))
            {
                return false;
            }

            if (!MasterViewModel.Instance.Configuration.Workplace.HasFeature(ATFeature.Sms))
            {
                return false;
            }

            if (!MasterViewModel.Instance.Configuration.License.Features.Contains(ATFeature.Sms))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Is Visible Um Fax?
        /// </summary>
        /// <param name="a_contact"></param>
        /// <param name="a_atCommandData"></param>
        /// <returns></returns>
        private static bool IsVisibleUmSendFax(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Fax visibility uses the same four checks in the same order as SMS.
            if (!XPhone.Classes.UmExternalTool.IsFaxInstalled())
            {
                return false;
            }

            if (!MasterViewModel.Instance.Configuration.Workplace.IntegrationTypeFax.HasFlag(ATTemplateIntegrationTypes.Commander))
            {
                return false;
            }

            if (!MasterViewModel.Instance.Configuration.Workplace.HasFeature(ATFeature.Fax))
            {
                return false;
            }

            if (!MasterViewModel.Instance.Configuration.License.Features.Contains(ATFeature.Fax))
            {
                return false;
            }

            return true;
        }

        #endregion


        #region Execute Fax
        
        /// <summary>
        /// On Open Fax by Toast
        /// </summary>
        /// <param name="a_journalToast"></param>
        /// <param name="a_atCommandData"></param>
        private static async Task ExecuteOpenFaxByToast(XPJournalToast a_journalToast, IATCommandData a_atCommandData)
        {
            // A null toast throws here, before ExecuteOpenFax's try block is reached.
            await ExecuteOpenFax(a_journalToast.JournalEntry, a_atCommandData);
        }
        
        /// <summary>
        /// On Open Fax
        /// </summary>
        /// <param name="a_journalEntry"> journal entry</param>
        /// <param name="a_atCommandData"></param>
        private static async Task ExecuteOpenFax(XPJournalEntry a_journalEntry, IATCommandData a_atCommandData)
        {
            try
            {
                Window CoreContact = null;
                // The window is returned through the callback. If no window is supplied,
                // CoreContact stays null, the Owner assignment below throws, and the exception is
                // logged.
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateWaitingInfo((_wnd) => { CoreContact = _wnd; }));
                
                // The close callback marshals Close onto the window's dispatcher, so the viewer
                // may invoke it from any thread; exceptions from Close are swallowed.
                var xvm = new Classes.UMFaxViewer(() =>
                {
                    CoreContact.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            CoreContact.Close();
                        }
                        catch (Exception)
                        {
                        }
                    });
                });

                // Owner and DataContext are set before Show, so the window opens already bound to
                // the viewer and owned by the main window.
                CoreContact.Owner = Application.Current.MainWindow;
                CoreContact.DataContext = xvm;

                // Show is non-modal, so the waiting window is visible while the fax loads.
                CoreContact.Show();

                // If OpenFax throws, the exception is logged and this method does not close the
                // window.
                await xvm.OpenFax(a_journalEntry);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }
        }

        #endregion


        #region Execute VoiceMail
        
        /// <summary>
        /// On Open Voicemail By Toast
        /// </summary>
        /// <param name="a_journalToast"></param>
        /// <param name="a_atCommandData"></param>
        private static Task ExecuteOpenVoiceMailByToast(XPJournalToast a_journalToast, IATCommandData a_atCommandData)
        {
            // The task is returned directly, so a null toast throws synchronously to the caller.
            return ExecuteOpenVoiceMail(a_journalToast.JournalEntry, a_atCommandData);
        }
        
        /// <summary>
        /// On open Voicemail
        /// </summary>
        /// <param name="a_journalEntry"> journal entry</param>
        /// <param name="a_atCommandData"></param>
        private static Task ExecuteOpenVoiceMail(XPJournalEntry a_journalEntry, IATCommandData a_atCommandData)
        {
            try
            {
                var cardModel = MasterViewModel.Instance.Journal.CreateContactCardModel(a_journalEntry, true, true);
                // Voicemail cards are always owned by the main window and never flagged as opened
                // from the team panel.
                var args = new MessengerArgs.OpenContactCardArgs
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    ExecutedFromTeamPanel = false,
                    Model = cardModel
                };

                MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            // Completes with true even when building or sending the card failed.
            return Task.FromResult(true);
        }

        #endregion
        
        #endregion
    }
}
