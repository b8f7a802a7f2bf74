using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.License
{
    #region Features

    /// <summary>
    /// Values travel by DataContract, so existing numbers must never be reused or renumbered; 19 is
    /// absent and values above 99 form a separate block.
    /// </summary>
    [DataContract]
    public enum ATFeature
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Fax = 1,

        [EnumMember]
        VoiceMail = 2,

        [EnumMember]
        Sms = 3,

        // CTI for PBX
        [EnumMember]
        CtiAndTeamPanel = 4,

        [EnumMember]
        Chat = 5,

        [EnumMember]
        OutlookPresenceIntegration = 6,

        [EnumMember]
        UcClientContactIntegration = 7,

        [EnumMember]
        Conference = 8,

        [EnumMember]
        AnyDevice = 9,

        [EnumMember]
        Screensharing = 10,

        [EnumMember]
        Presence = 11,

        [EnumMember]
        LoginByDesktopClients = 12,

        [EnumMember]
        LoginByMobileClients = 13,

        /// <summary>
        /// Dashboard/Websocket
        /// </summary>
        [EnumMember]
        Dashboard = 14,

        /// <summary>
        /// Dashboard clients which are runnig from outside (e.g. behind a firewall)
        /// </summary>
        [EnumMember]
        DashboardExternalClients = 15,

        [EnumMember]
        AppLinkVDirClients = 16,

        [EnumMember]
        TeamPanelWindow = 17,

        [EnumMember]
        TeamDesk = 18,

        /// <summary>
        /// Numbering skips 19 here; a new feature must not take an existing value.
        /// </summary>
        [EnumMember]
        Softphone = 20,

        [EnumMember]
        WebMeetings = 21,

        [EnumMember]
        WebApiMcp = 22,

        /// <summary>
        /// A licensed extension of a plug-in; the client's license list leaves it out.
        /// </summary>
        [EnumMember]
        PluginExtension = 23,

        /// <summary>
        /// Starts a separate range at 100; values in between are unassigned.
        /// </summary>
        [EnumMember]
        VDirBasic = 100,

        [EnumMember]
        VDirAdvanced = 101,

        [EnumMember]
        DashboardDesigner = 102,

        [EnumMember]
        Federation = 103,

        // Busylight features the client checks; no server feature list known here carries them,
        // so negative values keep them from matching any granted feature.
        [EnumMember]
        BusyLight = -1,

        [EnumMember]
        UseBusylight = -2,
    }

    #endregion


    /// <summary>
    /// Marked Flags, but Ok is 0, so a state is a problem only when a bit such as NotEnoughLicenses
    /// is set.
    /// </summary>
    [DataContract, Flags]
    public enum ATLicenseContingentInfoProductState
    {
        [EnumMember]
        Ok = 0,

        [EnumMember]
        NotEnoughLicenses = 1,
    }
}
