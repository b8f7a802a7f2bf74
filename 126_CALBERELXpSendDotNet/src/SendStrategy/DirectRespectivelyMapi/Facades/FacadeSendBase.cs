/*
 * Base for the send facades: lets child components' log messages be re-raised through one set of
 * events, and rejects the Retain send option. The Fire methods call the events directly, so each
 * event needs a subscriber before it fires.
 */
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Facades
{
    internal abstract class FacadeSendBase
    {
        public event Action<string> Out_Log_Debug;
        public event Action<string> Out_Log_Error;
        public event Action Out_GetDartMsg;

        protected void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug(a_msg); }
        protected void Fire_Out_Log_Error(string a_msg) { Out_Log_Error(a_msg); }
        protected void Fire_Out_GetDartMsg() { Out_GetDartMsg(); }

        protected bool IsNotSupportedSendOption(string a_sendOption)
        {
            return (a_sendOption == "Retain");
        }
    }
}
