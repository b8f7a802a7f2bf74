using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Meeting.Network.Dtos.CallbackArgs;
using JetBrains.Annotations;
using AC = CALBEREL.Atlas.Connection;
using AL = CALBEREL.Atlas.Log;
using ASC = System.ServiceModel;

namespace CALBEREL.Atlas.Meeting.Network.Contracts
{
    /// <summary>
    /// WCF service callback contract to push state and diagnosis details to the respective client instances.
    /// </summary>
    [ASC.ServiceContract]
    [ASC.ServiceKnownType(typeof(ATGuid))]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(IMeetingContract), IsCallback = true)]
    public interface IMeetingCallbackContract
    {
        /// <summary>
        /// Triggered if Occurrence has been activated
        /// </summary>
        /// <param name="a_args">Event <see cref="OccurrenceActivatedArgs"/></param>
        [ASC.OperationContract(IsOneWay = true, Name = @"IMeetingCallbackContract.OnOccurrenceActivated")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void OnOccurrenceActivated(OccurrenceActivatedArgs a_args);
    }
}
