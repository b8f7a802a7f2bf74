/*
 * Carries a raw client message to handlers, which may parse it, set Handled, and store a
 * serialized reply in Response.
 */
using System;

namespace CALBEREL.Dashboard.Client
{
    public class ClientMessageReceivedEventArgs : EventArgs
    {
        public ClientMessageReceivedEventArgs(string a_message)
        {
            Message = a_message;
        }

        public string Message { get; private set; }
        public bool Handled { get; set; }
        public string Response { get; set; }

        public bool TryParseMessage(out ClientMessage a_message)
        {
            return ClientMessage.TryParse(Message, out a_message);
        }

        /// <summary>
        /// A null response clears Response and succeeds; an invalid one sets Response to an empty
        /// string and returns false.
        /// </summary>
        public bool TrySerializeResponse(ClientMessage a_response)
        {
            if (a_response == null)
            {
                Response = null;
                return true;
            }

            bool result = a_response.TrySerialize(out string response);
            Response = response;
            return result;
        }
    }
}
