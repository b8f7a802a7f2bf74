// Part of the STUN client whose other files (STUN_NetType, STUN_MessageType) 020 includes; written from its callers.
namespace LumiSoft.Net.STUN.Message
{
    /// <summary>
    /// STUN ERROR-CODE attribute: error class * 100 + number, and the reason phrase.
    /// </summary>
    public class STUN_t_ErrorCode
    {
        public STUN_t_ErrorCode(int code, string reasonText)
        {
            Code = code;
            ReasonText = reasonText;
        }

        public int Code { get; set; }

        public string ReasonText { get; set; }
    }
}
