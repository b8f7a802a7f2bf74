/*
 * WCF session contract with two parameterless operations, one returning a user language string and
 * one an admin flag, each under an interface-prefixed wire name.
 */
namespace CALBEREL.Atlas.Visualization.Wcf.Contracts
{
    using System.ServiceModel;
    using CALBEREL.Atlas.Connection;

    [ATContractAttribute(typeof(IATVisualResourceExplorerUserContract))]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
    public interface IATVisualResourceExplorerUserContract
    {

        [OperationContract(Name = "IATVisualResourceExplorerUserContract.GetUserLanguage")]
        string GetUserLanguage();

        [OperationContract(Name = "IATVisualResourceExplorerUserContract.IsAdmin")]
        bool IsAdmin();

    }
}
