using System;

namespace CALBEREL.Office365.CalendarSync.Config
{
    /// <summary>
    /// CalendarSyncOutputType stores the output type.
    /// </summary>
    [Flags]
    public enum CalendarSyncOutputType
    {
        Udef = 0,

        UserPresence = 1,

        XmlFile = 1 << 1,

        /// <summary>
        /// ~0 &lt;&lt; 2 clears the two low bits, and negating that leaves 0b11 = 3, which is
        /// UserPresence | XmlFile.
        /// </summary>
        Both = ~(~0 << 2),

        /// <summary>
        /// 0xFFFF sets all low 16 bits, so it also contains both output flags when tested with
        /// HasFlag.
        /// </summary>
        Disabled = 0xFFFF
    }
}
