namespace CALBEREL.Dashboard.SkypeClientSync
{
    using System;

    /// <summary>
    /// Which way presence is synchronized between the Lync client and XPhone.
    /// </summary>
    [Flags]
    public enum SkypeSyncSettings
    {
        None = 0,
        ClientToServer = 1,
        ServerToClient = 2,
        BothWay = ClientToServer | ServerToClient,
        TelephonyStateToXPhone = 4,
        OnDoNotDisturb = 8,
    }
}
