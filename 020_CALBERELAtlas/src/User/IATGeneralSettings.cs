/*
 * WCF service contracts for global settings: a version number, an on/off flag with a SID and a
 * domain list for syncing AD proxy addresses, and the XMPP address format. A second contract joins
 * these operations with a shared base contract, names a callback contract and takes any message
 * whose action matches no operation.
 */
using System;
using System.Collections.Specialized;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.User
{
    [ATContractAttribute(typeof(IATGeneralSettings), VerifyTag = false)]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IATGeneralSettings
    {

        [OperationContract(Name = "IATGeneralSettings.GetVersion")]
        int GetVersion();

        /// <summary>
        /// The wire name drops the Flag suffix of the method name, so clients call this operation
        /// by the name given in the attribute.
        /// </summary>
        [OperationContract(Name = "IATGeneralSettings.GetSyncADProxyAddresses")]
        bool GetSyncADProxyAddressesFlag();

        [OperationContract(Name = "IATGeneralSettings.SetSyncADProxyAddresses")]
        void SetSyncADProxyAddressesFlag(bool bFlag);

        [OperationContract(Name = "IATGeneralSettings.GetSyncADProxyAddressesSID")]
        string GetSyncADProxyAddressesSID();

        [OperationContract(Name = "IATGeneralSettings.SetSyncADProxyAddressesSID")]
        void SetSyncADProxyAddressesSID(string sid);

        [OperationContract(Name = "IATGeneralSettings.GetSyncADProxyAddressesDomainList")]
        StringCollection GetSyncADProxyAddressesDomainList();

        [OperationContract(Name = "IATGeneralSettings.SetSyncADProxyAddressesDomainList")]
        void SetSyncADProxyAddressesDomainList(StringCollection domains);

        [OperationContract(Name = "IATGeneralSettings.GetUserXmppFormat")]
        ATUserXmppFormat GetUserXmppFormat();
    }

    [ATWcfShieldExceptions]
    [ServiceContract(Namespace ="http://CALBEREL.XPhone.AtlasUserContract", SessionMode =SessionMode.Required, CallbackContract = typeof(IATServiceBaseCallbackContract))]
    public interface IATGeneralSettingsService : IATServiceBaseContract, IATGeneralSettings
    {
        /// <summary>
        /// Action and ReplyAction of "*" make this the catch-all operation that WCF routes a
        /// request to when its action matches no other operation.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
