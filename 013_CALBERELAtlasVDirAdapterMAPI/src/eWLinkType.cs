/*
 * Bit flags for folder link kinds, plus masks and a sentinel value.
 */
using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    [Flags]
    public enum eWLinkType
    {
        /// <summary>
        /// Normaler Ordner
        /// </summary>
        wblNormalFolder = 0b_0000,
        /// <summary>
        /// Suchordner
        /// </summary>
        wblSearchFolder = 0b_0001,
        /// <summary>
        /// Freigabeordner
        /// </summary>
        wblSharedFolder = 0b_0010,
        wblHeader = 0b_0100,

        Max = wblSearchFolder | wblSharedFolder | wblHeader,

        FilterNormalFolder = 0xF000,

        /// <summary>
        /// None is 0xFFFF (ushort ~0 widened to int), so it contains every defined bit, including
        /// Max's 7 and FilterNormalFolder.
        /// </summary>
        None = unchecked((ushort)~0),
    }
}
