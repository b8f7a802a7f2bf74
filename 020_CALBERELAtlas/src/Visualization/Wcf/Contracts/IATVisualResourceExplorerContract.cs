/*
 * WCF session contract for browsing resources: three GetContextList overloads return a container
 * for a given container, without a filter, or without container and filter, alongside filter
 * creation per object type and single-resource lookup by parent, id and type.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
namespace CALBEREL.Atlas.Visualization.Wcf.Contracts
{
    [ATContractAttribute(typeof(IATVisualResourceExplorerContract), VerifyTag = false)]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
    public interface IATVisualResourceExplorerContract
    {
        [OperationContract(Name = "IATVisualResourceExplorerContract.GetContextList")]
        IATVisualResourceContainer GetContextList(string a_containerID, string a_containerObjectType, bool a_recursiv, ATVisualResourceTypes a_resType, bool a_withActionDatas, IATVisualFilter a_filter);

        /// <summary>
        /// WCF cannot tell overloads apart by signature, so each GetContextList overload needs its
        /// own Name; without them the contract is invalid.
        /// </summary>
        [OperationContract(Name = "IATVisualResourceExplorerContract.GetContextListWithoutFilter")]
        IATVisualResourceContainer GetContextList(string a_containerID, string a_containerObjectType, bool a_recursiv, ATVisualResourceTypes a_resType, bool a_withActionDatas);

        [OperationContract(Name = "IATVisualResourceExplorerContract.GetContextListWithoutContainerAndFilter")]
        IATVisualResourceContainer GetContextList(bool a_recursiv, ATVisualResourceTypes a_resType, bool a_withActionDatas);

        /// <summary>
        /// Returns the IATVisualFilter type that GetContextList accepts as a_filter.
        /// </summary>
        [OperationContract(Name = "IATVisualResourceExplorerContract.GetFilterObject")]
        IATVisualFilter GetFilterObject(string a_objectType);

        [OperationContract(Name = "IATVisualResourceExplorerContract.GetResource")]
        IATVisualObject GetResource(string a_parentID, string a_objectID, string a_objectType);
}
}
