/*
 * Opens the federation contact request editor. ExecuteOpenFederationRequest builds an
 * OpenFederationContactRequestArgs through CreateFederationRequestEditorArgs and hands it to the
 * shared ApplicationController with the FederationOpenContactRequest state. The owner window and
 * the execution source are read from the command data, and the model is the federation model held
 * by the MasterViewModel singleton.
 */
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    /// <summary>
    /// Implementing Federation commands
    /// </summary>
    public partial class CommandProvider
    {
        #region Federation

        /// <summary>
        /// Open Federation Request
        /// </summary>
        /// <param name="a_contactRequest">contact request</param>
        /// <param name="a_atCommandData"></param>
        /// <returns></returns>
        private static Task ExecuteOpenFederationRequest(XPFederationContactRequest a_contactRequest, IATCommandData a_atCommandData)
        {
            // A null request sends nothing and completes with false.
            if (a_contactRequest == null)
            {
                return Task.FromResult(false);
            }
        
            var args = CreateFederationRequestEditorArgs(a_contactRequest, a_atCommandData);
        
            // The first argument is null; the args object carries everything the editor needs.
            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.FederationOpenContactRequest, args);

            // True only means the request was sent to the controller, not that the editor actually
            // opened.
            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Create Request Editor Args
        /// </summary>
        /// <param name="a_request">request</param>
        /// <param name="a_atCommandData"></param>
        /// <returns></returns>
        private static OpenFederationContactRequestArgs CreateFederationRequestEditorArgs(XPFederationContactRequest a_request,
            IATCommandData a_atCommandData)
        {

            // The main window is passed as the default value for the owner window.
            var owner = a_atCommandData.GetCommandData("CommandOwnerWindow", Application.Current.MainWindow);
            // Only TeamPanel sets ExecutedFromTeamPanel; MainWindow, the default here, and any
            // other source leave it false.
            var executionSource = a_atCommandData.GetCommandData("CommandExecutionSource", CommandExecutionSource.MainWindow);
            var args = new OpenFederationContactRequestArgs
            {
                Request = a_request,
                Model = MasterViewModel.Instance.Federation,
                ExecutedFromTeamPanel = executionSource == CommandExecutionSource.TeamPanel,
                Owner = owner
            };

            return args;
        }
        #endregion
    }
}
