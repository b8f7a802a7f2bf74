using System.ServiceModel;
using CALBEREL.Atlas.Connection;
namespace CALBEREL.Atlas.Visualization.Wcf.Contracts
{
    /// <summary>
    /// Remote front end to an action manager. Every call names the manager by module id and name
    /// before passing the action arguments, and the known-types provider supplies the serializable
    /// implementations of the interfaces.
    /// </summary>
    [ATContractAttribute(typeof(IATVisualActionManagerContract))]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
    public interface IATVisualActionManagerContract
    {
		/// <summary>
        /// Executes the action with the given actionID
        /// </summary>
        /// <param name="actionManagerModuleID">The moduleID of the actionManager for the desired action.</param>
        /// <param name="actionManagerName">The name of the actionManager for the desired action.</param>
        /// <param name="containerID">The container id</param>
        /// <param name="objectID">The ID of the object the action should be executed with.</param>
        /// <param name="actionID">The action to execute</param>
        /// <param name="param">The parameters of the action</param>
        /// <returns>A IATVisualActionResult with result code and possible updated parameter</returns>
        [OperationContract(Name = "IATVisualActionManagerContract.ExecuteAction")]
        IATVisualActionResult ExecuteAction(string actionManagerModuleID, string actionManagerName, string containerID, string objectID, string objectType, string actionID, IATVisualParamObject param);

        /// <summary>
        /// Retrieves the generic parameter for an action
        /// </summary>
        /// <param name="actionManagerModuleID">The moduleID of the actionManager for the desired action.</param>
        /// <param name="actionManagerName">The name of the actionManager for the desired action.</param>
        /// <param name="containerID">The container id</param>
        /// <param name="objectID">The ID of the object</param>
        /// <param name="actionID">The action to execute</param>
        /// <returns>A ATVisualParamGeneric containing the parameters for the specified action and object</returns>
        [OperationContract(Name = "IATVisualActionManagerContract.GetActionGenericParameter")]
        ATVisualParamGeneric GetActionGenericParameter(string actionManagerModuleID, string actionManagerName, string containerID, string objectID, string actionID);

        /// <summary>
        /// Retrieves the action info for an action manager
        /// </summary>
        /// <param name="actionManagerModuleID">The moduleID of the actionManager for the desired action.</param>
        /// <param name="actionManagerName">The name of the actionManager for the desired action.</param>
        /// <param name="objectID">Filter by object id.</param>
        /// <param name="objectType">Filter by object type.</param>
        /// <param name="objectInfo">Filter by object info e.g. hold mode.</param>
        /// <param name="actionID">Filter by action id.</param>
        /// <returns>An IATVisualActionInfo</returns>
        [OperationContract(Name = "IATVisualActionManagerContract.GetActionInfo")]
        IATVisualActionInfo GetActionInfo(string actionManagerModuleID, string actionManagerName, string objectID, string objectType, object objectInfo, string actionID);

        /// <summary>
        ///  Retrieves the IATVisualParamObject for an action
        /// </summary>
        /// <param name="actionManagerModuleID">The moduleID of the actionManager for the desired action.</param>
        /// <param name="actionManagerName">The name of the actionManager for the desired action.</param>
        /// <param name="containerID">The container id</param>
        /// <param name="objectID">The ID of the object</param>
        /// <param name="actionID">The action to execute</param>
        /// <returns>A IATVisualParamObject containing the parameters for the specified action and object</returns>
        [OperationContract(Name = "IATVisualActionManagerContract.GetActionParameter")]
        IATVisualParamObject GetActionParameter(string actionManagerModuleID, string actionManagerName, string containerID, string objectID, string actionID);
    }
}
