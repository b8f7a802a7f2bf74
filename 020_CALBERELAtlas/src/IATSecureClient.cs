namespace CALBEREL.Atlas
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    #region Interfaces

    /// <summary>
    /// COM identity is fixed by the Guid and the DispIds; changing either breaks existing COM
    /// clients.
    /// </summary>
    [Guid("AC6FBA67-1AAE-43ad-92D9-3BD0917EE9C2")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IATSecureCltConfigure
    {
        /// <summary>
        /// Get server info
        /// </summary>
        [DispId(1)]
        IATSecureCltServerInfo ServerInfo { get; set; }

        /// <summary>
        /// Get server info
        /// </summary>
        [DispId(2)]
        IATSecureCltServerInfo GetServerInfoWithDialog();
    }

    /// <summary>
    /// The DispIds are part of the COM contract and must stay stable.
    /// </summary>
    [Guid("36758E01-D98F-4b47-9C98-B9F333127126")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IATSecureCltServerInfo
    {
        /// <summary>
        /// Host name of ATLAS-Server.
        /// </summary>
        [DispId(1)]
        String Name { get; set; }

        /// <summary>
        /// Port number of ATLAS-Server.
        /// </summary>
        [DispId(2)]
        Int32 Port { get; set; }

        /// <summary>
        /// Protocoll to be used when comminicating with ATLAS-Server ("ipc" or "http").
        /// </summary>
        [DispId(3)]
        String Protocoll { get; set; }

        /// <summary>
        /// Formatter to be used when comminicating with ATLAS-Server ("Binary" or "Soap").
        /// </summary>
        [DispId(4)]
        String Formatter { get; set; }
    }

    #endregion
}
