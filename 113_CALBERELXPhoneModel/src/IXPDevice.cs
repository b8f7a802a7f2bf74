/*
 * Declares the read-only data the model exposes for a device: its id and line identifier, state
 * flags, symbol and type, display name and numbers, follow-me flag, the underlying line and a
 * description.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Softphone;

    public interface IXPDevice
    {
        int ID { get; }
        ATGuid LineGuid { get; }
        bool IsUsed { get; }
        bool IsVisible { get; }
        bool IsInService { get; }
        bool IsPrimaryDevice { get; }
        bool IsSoftphone { get; }
        ATTDeviceSymbol Symbol { get; }
        XPDeviceType Type { get; }
        string DisplayName { get; }
        XPCallNumber DisplayNumber { get; }
        XPCallNumber LineAddress { get; }
        bool FollowMe { get; }

        IATTLineBase Line { get; }
        object Description { get; }
    }
}
