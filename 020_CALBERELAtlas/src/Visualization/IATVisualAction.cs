/*
 * Contracts for actions on visualized objects: an action executes against a container id and
 * object id with a parameter object, returns a result and describes itself through action info. A
 * manager registers actions under a module id and name and forwards info, parameter and execute
 * calls by action id; an execution handler runs an action id on an object of its type; info
 * collections look entries up by menu id, as default or in display order.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    public interface IATVisualAction
    {
        string ActionID { get; }
        string DisplayName { get; }
        int DisplayOrder { get; set; }
        bool UpdateActionInfoBeforeDisplay { get; set; }

        IATVisualActionResult Execute(string containerID, string objectID, IATVisualParamObject param);
        ATVisualActionInfo GetActionInfo(string objectID, string objectType, object objectInfo);
        ATVisualParamGeneric GetGenericParameter(string containerID, string objectID);
        IATVisualParamObject GetParameter(string containerID, string objectID);
    }

    public interface IATVisualActionExecutionHandler
    {
        string ObjectType { get; }

        /// <summary>
        /// Returns only a bool, whereas the manager's execution returns an IATVisualActionResult.
        /// </summary>
        bool ExecuteAction(IATVisualObject a_avObject, string a_actionID);
    }

    public interface IATVisualActionInfo
    {
        string ActionID { get; }
        string DisplayName { get; set; }
        int DisplayOrder { get; set; }
        int MenuSystemID { get; set; }
        ATVisualActionInfoPropertyCollection Properties { get; }
        string ToolTip { get; set; }
        bool UpdateActionInfoBeforeDisplay { get; set; }

        void AddProperty(string key, object value);
        void ClearProperties();
        object GetProperty(string key);
        bool HasProperty(string key);
    }

    public interface IATVisualActionInfoCollection : IList<ATVisualActionInfo>
    {
        ATVisualActionInfo GetByMenuID(int menuSystemID);
        ATVisualActionInfo GetDefault();
        ATVisualActionInfo[] GetInDisplayOrder();
    }

    public interface IATVisualActionManager
    {
        string ModuleId { get; }
        string Name { get; }

        void AddNewAction(IATVisualAction action);
        IATVisualActionInfo GetActionInfo(string objectID, string objectType, object objectInfo, string actionID);
        IATVisualActionInfoCollection GetActionInfos(string objectID, string objectType, object objectInfo);
        ATVisualParamGeneric GetActionGenericParameter(string containerID, string objectID, string actionID);
        IATVisualParamObject GetActionParameter(string containerID, string objectID, string actionID);
        /// <summary>
        /// Unlike IATVisualAction.Execute, the manager's call also takes an object type and an
        /// action id to pick which action runs.
        /// </summary>
        IATVisualActionResult ExecuteAction(string containerID, string objectID, string objectType, string actionID, IATVisualParamObject param);
        void RemoveAllActions();
    }

    public interface IATVisualActionResult
    {
        ATVisualServices.EnActionResult Result { get; }
        IATVisualParamObject Param { get; }
        /// <summary>
        /// ModifyTimeStamp is the only settable member of the result; Result and Param are
        /// read-only.
        /// </summary>
        DateTime ModifyTimeStamp { get; set; }
    }
}
