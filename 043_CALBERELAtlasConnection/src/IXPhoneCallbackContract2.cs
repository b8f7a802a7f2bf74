using System;
using System.ServiceModel;
using CALBEREL.Atlas.UserService.Search;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.DirectorySearchService;

namespace CALBEREL.Atlas.Connection
{ 
    /// <summary>
    /// The callback interface 2 of the service.
    /// </summary>
    [GenerateProxy, ATWcfShieldExceptions]
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.XPhoneContract2")]
    public interface IXPhoneCallbackContract2 :
        IATServiceBaseCallbackContract,
        IVDSearchServiceCallbackContract
    {
        /// <summary>
        /// Handles messages that match no other operation.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }
}
