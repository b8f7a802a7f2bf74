/*
 * Combines the base, resource explorer and visual explorer contracts into one session-bound WCF
 * service that uses base callbacks.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Visualization.VDir;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.VDir
{
    [ServiceContract(CallbackContract = typeof(IATServiceBaseCallbackContract), SessionMode = SessionMode.Required)]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDContract : IATServiceBaseContract, IVDResourceExplorerContract, IATVisualResourceExplorerContract, IATVisualResourceExplorerServerContract, IATVisualResourceExplorerUserContract
    {
        /// <summary>
        /// Action "*" receives every message that no other operation matches, and the returned
        /// Message carries its own reply action.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message requestMessage);
    }
}
