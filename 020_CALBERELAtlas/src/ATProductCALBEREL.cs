namespace CALBEREL.Atlas
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Bit flags, so several products can be combined; None, with the value 0, means none or
    /// invalid. New members need a fresh power of two.
    /// </summary>
    [Flags]
    public enum ATProductCALBEREL
    {
        /// <summary>
        /// Not known or invalid
        /// </summary>
        None = 0,

        /// <summary>
        /// Previously known as XPhone UC Server
        /// </summary>
        [Description("XPhone Server")]
        UC = 1 << 0,

        /// <summary>
        /// VDir standalone
        /// </summary>
        [Description("VDir Standalone")]
        VD = 1 << 1,

        /// <summary>
        /// Previously known as XPhone UC Essentials
        /// </summary>
        [Description("XPhone Essentials")]
        ES = 1 << 2,

        /// <summary>
        /// Web-Service
        /// </summary>
        [Description("Web-Service")]
        WEB = 1 << 3,

        /// <summary>
        /// Contacts By XPhone
        /// </summary>
        [Description("Contacts By XPhone")]
        NORRODOR = 1 << 4
    }
}
