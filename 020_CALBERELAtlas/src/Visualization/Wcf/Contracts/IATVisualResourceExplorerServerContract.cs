/*
 * WCF session contract exposing one operation, a boolean report of whether the server's start has
 * completed, under an interface-prefixed wire name.
 */
namespace CALBEREL.Atlas.Visualization.Wcf.Contracts
{
    using System.ServiceModel;
    using CALBEREL.Atlas.Connection;

    [ATContractAttribute(typeof(IATVisualResourceExplorerServerContract))]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
    public interface IATVisualResourceExplorerServerContract
    {
        [OperationContract(Name = "IATVisualResourceExplorerServerContract.IsServerStartComplete")]
        bool IsServerStartComplete();
    }
}
