/*
 * Keeps one shared telephony connector for the add-in and opens it on demand. CreateAsync asks
 * TelephonyConnected first, so repeat calls return the existing connector, and only a null or
 * NotConnected connector is replaced by a new single sign-on connector that is then opened.
 * Failures go to Log rather than being thrown, so callers may receive an unopened or null
 * connector.
 */
using System;
using System.Threading;
using System.Reflection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.AddIn.Outlook.Model
{
    public static class TelephonyConnection
    {
        private static readonly String _moduleName = "CALBEREL.AddIn.Outlook.Model.TelephonyConnection";

        private static ATClientConnector _telephonyConnector;
        public static ATClientConnector TelephonyConnector
        {
            get { return _telephonyConnector; }
            set { _telephonyConnector = value; }
        }

        private static ManualResetEvent _telephonyStateConnected = new ManualResetEvent(false);


        /// <summary>
        /// Reuses the shared connector unless it is null or NotConnected, so a connector in any
        /// other state is returned without being reopened.
        /// </summary>
        public static async System.Threading.Tasks.Task<ATClientConnector> CreateAsync()
        {
            try
            {
                if (TelephonyConnected())
                    return _telephonyConnector;

                // The shared field is replaced before opening, so other callers see the new
                // connector while OpenAsync is still pending.
                _telephonyConnector = ATClientConnector.CreateWithUcSingleSignOn<IConferenceServiceContract>(ConnectionDialogHandler.CreateWithNoParent(), true);
   
                await _telephonyConnector.OpenAsync().ContinueWithThreadPool(false);

                Log.Log_On_Debug(String.Format("{0}.{1} Telephony ConnectionState: {2}", _moduleName, MethodInfo.GetCurrentMethod().Name, _telephonyConnector.State));
            }
            catch (Exception ex)
            {
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodInfo.GetCurrentMethod().Name, ex));
            }
            // Reached after success or a caught exception; if creation threw on the first call,
            // this is null.
            return _telephonyConnector;
        }

        public static void CloseConnection()
        {
            // CreateAsync must have set the connector first, since the field is used without a
            // null check.
            _telephonyConnector.Close("");
            System.Console.WriteLine("Connection Closed.");
        }

        /// <summary>
        /// Only a null connector or the NotConnected state counts as not connected.
        /// </summary>
        private static Boolean TelephonyConnected()
        {
            try
            {
                if (_telephonyConnector == null)
                    return false;

                if (_telephonyConnector.State == ATConnectionState.NotConnected)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Log_On_Error(String.Format("{0}.{1} {2}", _moduleName, MethodInfo.GetCurrentMethod().Name, ex));
            }
            // Reached only when reading the state threw; this counts as not connected, so
            // CreateAsync builds a new connector.
            return false;
        }
    }
}
