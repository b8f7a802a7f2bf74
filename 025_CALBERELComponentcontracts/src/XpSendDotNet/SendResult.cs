/*
 * Reports the outcome of a send as a success flag and an error message, both fixed once
 * constructed.
 */
namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public class SendResult
    {
        public bool Success { get; private set; }
        public string ErrorMsg { get; private set; }

        public SendResult(bool a_success, string a_errorMsg)
        {
            Success = a_success;
            ErrorMsg = a_errorMsg;
        }
    }
}
