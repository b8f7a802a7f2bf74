/*
 * Queries the Commander API for the client's state flags over a short-lived channel, reports the
 * result through the state event and returns it. Log and state events go through wrappers that
 * swallow subscriber exceptions, so a failing handler cannot turn a successful query into an
 * error.
 */
using CALBEREL.Atlas.TPL;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace CALBEREL.ControlCTI.XPhone.CommunicateWithXPhone
{
    class ClientState
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<CALBEREL.XPhone.Commander.Api.CommanderApiClientStateFlags> Out_State;

        private const string LogPrefix = "ControlCTI.XPhone.ClientConnectionState";

        public async Task<CALBEREL.XPhone.Commander.Api.CommanderApiClientStateFlags> In_Execute()
        {
            // Stays at the enum's default (zero) value when the channel or the query throws before
            // a result is assigned, and that default is what the caller then receives.
            CALBEREL.XPhone.Commander.Api.CommanderApiClientStateFlags state = default;
            try
            {
                LogDebug($"{LogPrefix}.In_Execute called");
                using (CALBEREL.XPhone.Commander.Api.CommanderApiChannel api = new CALBEREL.XPhone.Commander.Api.CommanderApiChannel(TimeSpan.FromSeconds(10)))
                {
                    state = await api.GetClientStateAsync().ContinueWithThreadPool();
                    LogDebug($"{LogPrefix}.In_Execute Result: {state}");
                    // Raised inside the using block, so handlers run before the channel is
                    // disposed.
                    SetConnectionState(state);

                }
            }
            catch (Exception ex)
            {
                LogError($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return state;
        }

        private void LogDebug(string text)
        {
            try
            {
                Out_Log_Debug?.Invoke(text);
            }
            catch (Exception) { }
        }

        private void LogError(string text)
        {
            try
            {
                Out_Log_Error?.Invoke(text);
            }
            catch (Exception) { }
        }

        private void SetConnectionState(CALBEREL.XPhone.Commander.Api.CommanderApiClientStateFlags state)
        {
            try
            {
                this.Out_State?.Invoke(state);
            }
            catch (Exception) { }
        }

    }
}
