// Part of the STUN client whose other files (STUN_NetType, STUN_MessageType) 020 includes; written from its callers.
using System.Net;

namespace LumiSoft.Net.STUN.Client
{
    /// <summary>
    /// Result of a STUN query: the NAT type and the public end point that the server saw.
    /// </summary>
    public class STUN_Result
    {
        public STUN_Result(STUN_NetType netType, IPEndPoint publicEndPoint)
        {
            NetType = netType;
            PublicEndPoint = publicEndPoint;
        }

        public STUN_NetType NetType { get; private set; }

        public IPEndPoint PublicEndPoint { get; private set; }
    }
}
