/*
 * Names eight network classifications a STUN client can report, each pinned to an explicit integer
 * from 0 to 7, so reordering members changes no value.
 */
using System.Net.Sockets;
using LumiSoft.Net.STUN.Message;

namespace LumiSoft.Net.STUN.Client
{
    /// <summary>
    /// Stun_NetType.
    /// </summary>
    public enum STUN_NetType
    {
        UdpBlocked = 0,
        OpenInternet = 1,
        SymmetricUdpFirewall = 2,
        FullCone = 3,
        RestrictedCone = 4,
        PortRestrictedCone = 5,
        Symmetric = 6,
        NATDetectionWithErrorsReturned = 7
    }
}
