/*
 * Loads a user's unified messaging settings through UserSettings and switches the message waiting
 * indicator through SetMWI. The constructor forwards the log events of both helpers and of
 * ClientConnection to this class's own log events, and forwards SetMWI results to
 * Out_SetMWI_Result. In_LoadFromServer resets the retry counter and starts the asynchronous
 * connect in UserSettings. When a snapshot arrives without an XMPP address, the handler polls
 * again every ten seconds while the counter is below five, then passes on whatever it has through
 * Out_UMSettings.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Component.contracts;
using CALBEREL.Component.contracts.GetUMSettings;

#pragma warning disable 67
namespace CALBEREL.GetUMSettings.Atlas
{
    /// <summary>
    /// With this class user settings for the specified user can be loaded from the server.
    /// </summary>
    public class UMSettingsAtlas : IGetUMSettings, IControlMWI
    {
        private readonly UserSettings _userSettings;
        /// <summary>
        /// Receives the requested indicator state; its result comes back through Out_Result.
        /// </summary>
        private readonly SetMWI _setMwi;

        /// <summary>
        /// Shared by In_LoadFromServer, which sets it to 0, and the settings handler, which
        /// increments it once per retry.
        /// </summary>
        private int _loadSettingsRetryCounter;

        public ATGuid UserGuid
        {
            // Reads the static GUID that UserSettings.Connect stores, so every instance sees the
            // same value.
            get { return UserSettings.UserGuid != ATGuid.Empty ? UserSettings.UserGuid : ATGuid.Empty; }
        }

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<UMSettings, bool> Out_UMSettings;

        /// <summary>
        /// Creates new instance of UMSettingsAtlas class.
        /// </summary>
        public UMSettingsAtlas()
        {
            _userSettings = new UserSettings();
            _setMwi = new SetMWI();
            _setMwi.Out_Log_Debug += x => Fire_Out_Log_Debug(x);
            _setMwi.Out_Log_Error += x => Fire_Out_Log_Error(x);
            _setMwi.Out_Result += x => Fire_Out_SetMWI_Result(x);
            _userSettings.Out_Log_Debug += x => Fire_Out_Log_Debug(x);
            _userSettings.Out_Log_Error += x => Fire_Out_Log_Error(x);
            // ClientConnection messages also arrive through _userSettings, which subscribes to the
            // same static events.
            ClientConnection.Out_Log_Debug += x => Fire_Out_Log_Debug(x);
            ClientConnection.Out_Log_Error += x => Fire_Out_Log_Error(x);
            // Runs on whatever thread UserSettings raises the event on, and the ten-second sleeps
            // below block that thread.
            _userSettings.Out_UmSettings += (a_umSettings, a_success) =>
            {
                if (string.IsNullOrWhiteSpace(a_umSettings.PersonalSettings.XmppAddress))
                {
                    // As a do-while, the body runs at least once, even when the counter already
                    // reached five on an earlier load.
                    do
                    {
                        Fire_Out_Log_Debug(string.Format("Only default settings available. Retry again in '{0}' to get valid settings. RetryCounter: '{1}'", 10, _loadSettingsRetryCounter));
                        _loadSettingsRetryCounter++;
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10)); //Wait 10 seconds for server to get smth from directory. if we were to quickly try to get update, we*d get empty string for xmpp again
                        // Passing false rebuilds the static snapshot without raising
                        // Out_UmSettings again, which would re-enter this handler.
                        _userSettings.UpdateSettings(false);
                        a_umSettings = UserSettings.UmSettings;
                    }
                    while (string.IsNullOrWhiteSpace(a_umSettings.PersonalSettings.XmppAddress) && _loadSettingsRetryCounter < 5);
                }
                Fire_Out_Log_Debug(string.Format("Send UMSettings. Are default settings: '{0}'. RetryCounter: '{1}'", string.IsNullOrWhiteSpace(a_umSettings.PersonalSettings.XmppAddress), _loadSettingsRetryCounter));
                Out_UMSettings?.Invoke(a_umSettings, a_success);
            };
        }

        //for test-purposes
        public UserSettings UserSettings
        {
            get { return _userSettings; }
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        public void In_LoadFromServer()
        {
            _loadSettingsRetryCounter = 0;
            _userSettings.CreateUserSettings();
        }

        /// <summary>
        /// Any state other than On turns the indicator off.
        /// </summary>
        public void In_SetMWI(MWIStates a_state)
        {
            if (a_state == MWIStates.On)
            {
                _setMwi.In_Execute(true);
            }
            else
            {
                Fire_Out_Log_Debug("Turning off message waiting indicator");
                _setMwi.In_Execute(false);
            }
        }

        public event Action<bool> Out_SetMWI_Result;

        private void Fire_Out_SetMWI_Result(bool a_success)
        {
            Out_SetMWI_Result?.Invoke(a_success);
        }
    }
}
#pragma warning restore 67
