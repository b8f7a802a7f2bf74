/*
 * Declares a contract that returns ICE server data for a URL and credentials, plus two NAT
 * classifications: a plain enum whose leading Unknown shifts each STUN net type up by one
 * (FullCone is 4 here, 3 in STUN_NetType), and a flag result.
 */
using System;

namespace CALBEREL.Atlas.StunTurn
{
    public interface IATTurnProvider
    {
        string GetTestString();

        ATStunTurnMessage GetIceServers(string a_url, string a_username, string a_password);
    }

    public enum ATStunNetType
    {
        Unknown,
        UdpBlocked,
        OpenInternet,
        SymmetricUdpFirewall,
        FullCone,
        RestrictedCone,
        PortRestrictedCone,
        Symmetric,
        NATDetectionWithErrorsReturned
    }

    /// <summary>
    /// Each member is one bit, so results combine, e.g. TestsExecuted | NoRestrictions is 512 + 8 =
    /// 520.
    /// </summary>
    [Flags]
    public enum NatTypeTestResult
    {
        Failed = 1 << 0,
        UdpBlocked = 1 << 1,
        NotSupported = 1 << 2,
        NoRestrictions = 1 << 3,
        ActionNeeded = 1 << 4,
        AddressDependentMapping = 1 << 5,
        AddressAndPortDependentMapping = 1 << 6,
        AddressDependentFiltering = 1 << 7,
        AddressAndPortDependentFiltering = 1 << 8,
        TestsExecuted = 1 << 9
    }
}
