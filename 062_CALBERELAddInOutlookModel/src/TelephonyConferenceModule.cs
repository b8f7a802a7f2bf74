/*
 * Connects to a conference service over one of two client connections, then forwards conference
 * setup, lookup and deletion calls to it. Create must succeed first, because it stores the
 * contract wrapper in m_conferenceModule and the other methods use that field without a null
 * check. Failures come back as text rather than exceptions. Create returns an empty string or an
 * error message. The setup and lookup methods log the exception and put its message in the
 * result's ErrorMessage.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.AddIn.Outlook.Model
{
    /// <summary>
    /// Pairs a conference with an error text; ErrorMessage is only filled when the service call
    /// threw, so callers test it to detect failure.
    /// </summary>
    public class ATTSetupConferenceResult
    {
        public ATTSetupConference ATTSetupConference;
        public string ErrorMessage;

        public ATTSetupConferenceResult()
        {
            this.ATTSetupConference = null;
            this.ErrorMessage = string.Empty;
        }
    }

    public class TelephonyConferenceModule
    {
        private ATContractWrapper<IConferenceContract> m_conferenceModule;
        private static String _moduleName = "CALBEREL.AddIn.Outlook.Model.ConferenceModule";

        public String Create()
        {
            try
            {
                // Client version 10 or lower goes through the telephony connector, and higher
                // versions go through the general client connector. Both branches make the same
                // two checks: the connection state must be Connected, and the created wrapper must
                // exist and report IsConnected.
                if ((int)CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientVersion <= 10)
                {
                    if (TelephonyConnection.TelephonyConnector.State != ATConnectionState.Connected)
                        return String.Format("{0} {1}", ResX.Err_User_NoServerConnection, ResX.Err_Technical_NoServerConnection3);

                    m_conferenceModule =
                        ATContractWrapper<IConferenceContract>.Create(TelephonyConnection.TelephonyConnector.Unity);
                    if (m_conferenceModule == null || !m_conferenceModule.IsConnected)
                        return String.Format("{0} {1}", ResX.Err_User_NoServerConnection, ResX.Err_Technical_NoServerConnection3);
                }
                else
                {
                    if (CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.State != ATConnectionState.Connected)
                        return String.Format("{0} {1}", ResX.Err_User_NoServerConnection, ResX.Err_Technical_NoServerConnection3);

                    m_conferenceModule =
                        ATContractWrapper<IConferenceContract>.Create(
                            CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.Unity);
                    if (m_conferenceModule == null || !m_conferenceModule.IsConnected)
                        return String.Format("{0} {1}", ResX.Err_User_NoServerConnection, ResX.Err_Technical_NoServerConnection3);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one raised while reading the settings, is logged with
                // the module and method name and turned into a general error message.
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, e));
                return String.Format("{0} {1}", ResX.Err_User_GeneralError, e.Message);
            }

            // Empty string signals success.
            return String.Empty;
        }

        public async Task<ATTSetupConferenceResult> SetConferenceAsync(ATTSetupConference a_conference)
        {
            ATTSetupConferenceResult setupConferenceResult = new ATTSetupConferenceResult();
            try
            {
                ATTSetupConference setupConference =
                    await m_conferenceModule.Interface.SetConferenceAsync(a_conference).ContinueWithThreadPool(false);
                setupConferenceResult.ATTSetupConference = setupConference;
            }
            catch (Exception e)
            {
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, e));
                setupConferenceResult.ErrorMessage = e.Message;
            }
            return setupConferenceResult;
        }

        public async Task<ATTSetupConferenceResult> GetConferenceAsync(ATGuid a_guid)
        {
            ATTSetupConferenceResult setupConferenceResult = new ATTSetupConferenceResult();
            try
            {
                ATTSetupConference setupConference =
                    await m_conferenceModule.Interface.GetConferenceAsync(a_guid).ContinueWithThreadPool(false);
                setupConferenceResult.ATTSetupConference = setupConference;
            }
            catch (Exception e)
            {
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, e));
                setupConferenceResult.ErrorMessage = e.Message;
            }
            return setupConferenceResult;
        }

        /// <summary>
        /// Only exceptions thrown while starting the call are caught here, because the call is not
        /// awaited. A later failure of the deletion is not observed by this method.
        /// </summary>
        public void DeleteConferenceAsync(ATGuid a_guid)
        {
            try
            {
                m_conferenceModule.Interface.DeleteConferenceAsync(a_guid);
            }
            catch (Exception e)
            {
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, e));
            }
        }
    }
}
