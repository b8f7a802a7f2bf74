/*
 * Exposes a per-user validity check, a key, a user-required flag and a lease time.
 */
using System;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.Telephony
{
    public interface IATTLicProxy
    {
        bool IsValid(ATGuid a_user);
        string Key { get; }
        bool NeedsUser { get; }
        TimeSpan LeaseTime { get; }
    }
}
