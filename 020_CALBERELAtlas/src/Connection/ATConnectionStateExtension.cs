/*
 * Turns a connection state into status text: the "connected as user" message when connected, and
 * the not-connected message for every other state.
 */
namespace CALBEREL.Atlas.Connection
{
    public static class ATConnectionStateExtension
    {
        public static string ToStringWithUsername(this ATConnectionState a_connectionState, string a_username, string a_servername)
        {
            var state = string.Empty;

            if (a_connectionState == ATConnectionState.Connected)
            {

                // While connected, a null username gives an empty string rather than a message.
                // Any other value, even an empty string, is formatted together with the server
                // name.
                switch (a_username)
                {
                    default:
                        state = ResX.Ids_ConnectionConnectedAsUser(a_username, a_servername);
                        break;
                    case null:
                        break;
                }
            }
            else
            {
                state = ResX.Ids_ConnectionNotConnected;
            }

            return state;
        }
    }
}
