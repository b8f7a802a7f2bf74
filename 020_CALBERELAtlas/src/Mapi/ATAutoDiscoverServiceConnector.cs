/*
 * Declares a sessionful WCF contract whose one operation reports MAPI support as a plain int, plus
 * enums for the support type, support error codes and the RPC over HTTP flag.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Discovery;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Mapi;


namespace CALBEREL.Atlas.Mapi
{
    #region Definitions

    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IATMapiSupportConnector), VerifyTag = false)]
    [ATWcfShieldExceptions(true, true)]
    public interface IATMapiSupportConnector
    {
        /// <summary>
        /// Returns int, not ATMapiSupportType, so a cast can yield values outside Undefined to
        /// OutlookX64.
        /// </summary>
        [OperationContract(Name = "IATMapiSupportConnector.GetMapiSupport")]
        int GetMapiSupport();
    }

    /// <summary>
    /// Mapi definition
    /// </summary>
    [Serializable]
    public enum ATMapiSupportType
    {
        Undefined = 0,

        NotSupported = 1,

        Exchange = 2,

        Outlook = 3,

        OutlookX64 = 4
    }

    public enum MapiSupportError
    {
        Undefined = -1,
        Ok = 0,
        Fail = 0x4005,
        NotSupported = 0x70032,
        InvalidArg = 0x70057,
    }

    /// <summary>
    /// RPC over HTTP configuration flag
    /// </summary>
    public enum RpcRohConfigFlag
    {
        /// <summary>
        /// Zero, so an unset field of this type reads as Uninitialized.
        /// </summary>
        Uninitialized = 0,
        Auto = 1,
        On = 2,
        Off = 3,
    }

    #endregion
}
