namespace LumiSoft.Net.STUN.Message
{
    /// <summary>
    /// STUN(RFC 5389 + RF3489) messages.
    /// </summary>
    public enum STUN_MessageType
    {
        /// <summary>
        /// STUN RFC 5389 + RF3489 binding request.
        /// </summary>
        BindingRequest = 0x0001,

        /// <summary>
        /// STUN RFC 5389 + RF3489 binding response.
        /// </summary>
        BindingResponse = 0x0101,

        /// <summary>
        /// STUN RFC 5389 + RF3489 binding error response.
        /// </summary>
        BindingErrorResponse = 0x0111,

        /// <summary>
        /// STUN RFC 3489 shared secret request.
        /// </summary>
        SharedSecretRequest = 0x0002,

        /// <summary>
        /// STUN RFC 3489 shared secret response.
        /// </summary>
        SharedSecretResponse = 0x0102,

        /// <summary>
        /// STUN RFC 3489 shared secret error response.
        /// </summary>
        SharedSecretErrorResponse = 0x0112,
    }
}
