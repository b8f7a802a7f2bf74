/*
 * Declares the PBX enums: connection test outcomes, console identification sources and
 * line-creation option flags.
 */
using System;
using CALBEREL.Atlas.Telephony.Config.Serialization;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.Config
{
    #region ATTPBXConnectionTestResult
    public enum ATTPBXConnectionTestResult
    {
        Success,
        Failed,
        AuthenticationFailed,
        AuthenticationRetryLimitReached
    }
    #endregion ATTPBXConnectionTestResult

    #region ATTPBXConsoleIdentificationMode
    public enum ATTPBXConsoleIdentificationMode
    {
        UseLineConsoleIdentification,
        UseLineName,
        UseLineAddress,
        UseLineAddressDID
    }
    #endregion ATTPBXConsoleIdentificationMode

    #region ATTPBXCreateLineFlags
    /// <summary>
    /// Each mask covers one group of bits. For example, MaskDeleteMissingTAPILines 0xf00 covers
    /// 0x100, 0x200 and 0x400, so (flags &amp; MaskDeleteMissingTAPILines) != 0 tests whether any
    /// delete-missing option is set. MaskLineConfig 0xff000 and MaskConnector 0x0f000000 do the
    /// same for their groups.
    /// </summary>
    [Flags]
    public enum ATTPBXCreateLineFlags : int
    {
        Empty = 0x00000000,

        UseTAPILineName = 0x00000001,
        AllowEmptyTAPILineAddress = 0x00000002,
        AllowEqualTAPILinePermanentID = 0x00000004,

        VerifyCSTAWithExtension = 0x00000008,

        DeleteMissingUnusedTAPILines = 0x00000100,
        DeleteMissingUsedTAPILines = 0x00000200,
        DeleteMissingUsedTAPILinesTwoStep = 0x00000400,
        MaskDeleteMissingTAPILines = 0x00000f00,

        UseLineConfig = 0x00001000,
        LineConfigMultiLine = 0x00002000,
        LineConfigDeleteInvalidLines = 0x00004000,
        LineConfigDeleteTAPILines = 0x00008000,
        MaskLineConfig = 0x000ff000,

        ConnectorDeleteLineOnFirstCycle = 0x01000000,
        ConnectorDeleteInvalidLines = 0x02000000,
        MaskConnector = 0x0f000000,
    }
    #endregion ATTPBXCreateLineFlags
}
