/*
 * Opens and closes one connector to the user presence service, kept in a single field so that each
 * new request first closes the previous connector. getConnection builds a connector that signs in
 * through UC single sign-on. With no form it opens the connector synchronously, and with a form it
 * opens it asynchronously using the form as the dialog parent. Disconnect closes whatever
 * connector is current.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CALBEREL.XpSyncOutlookDotNet
{
    class AUPConnection
    {
        private string _moduleName = "AUPConnection";
        /// <summary>
        /// Last connector created by getConnection; it stays set after Disconnect, so a later
        /// getConnection or Disconnect calls Close on it again.
        /// </summary>
        ATClientConnector _aupConnector;

        /*
         * Returns the instance of a connection to the XPhone UserPresence service or null in case of an error
         * @a_syncForm    Form was popupped during synchronization (none for first login)
         */
        public async Task<ATClientConnector> getConnection(System.Windows.Forms.Form a_syncForm)
        {            

            try
            {
                // Closes the earlier connector before replacing it, so this class keeps only one
                // open at a time.
                if (_aupConnector != null)
                {
                    _aupConnector.Close();
                }

                if (a_syncForm == null)
                {
                    _aupConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());

                    OpenConnectionResult result = _aupConnector.Open();

                    // A failed open is only logged; the unconnected connector is still returned,
                    // so callers must check its state themselves.
                    if (result.State == ATConnectionState.NotConnected)
                    {
                        Log.Write.INFO("UcSsoLogin: ConnectionResult = NotConnected,  " + result.ErrorMessage);
                    }
                }
                else
                {
                    _aupConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithParentForm(a_syncForm));

                    OpenConnectionResult result = await _aupConnector.OpenAsync().ContinueWithThreadPool();

                    if (result.State == ATConnectionState.NotConnected)
                    {
                        Log.Write.INFO("UcSsoLogin: ConnectionResult = NotConnected,  " + result.ErrorMessage);
                    }
                }

                return _aupConnector;
            }
            catch (Exception ex)
            {
                // Any exception from creating or opening the connector ends here, and the method
                // then returns null instead of a connector.
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} ERR {ex}");
            }
            return null;
         }

        /*
         * Terminates a connection which was initialized with "getConnection"
         */
        public void Disconnect()
        {
            try
            {
                if (_aupConnector!= null)
                {
                    _aupConnector.Close();
                    Log.Write.INFO("UcSsoLogin: Closed!");
                }

            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} ERR {ex}");
            }
        }


    }

}
