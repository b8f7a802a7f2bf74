/*
 * Contracts for the object tree of the visualization layer: each object has ids, a parent id, a
 * type, a module and action infos and accepts a visitor; a container is itself an object holding a
 * resource collection with paging state and a result code; the collection is a list of objects
 * that can be searched by type, moved and sorted.
 */
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    public interface IATVisualObject
    {
        IATVisualActionInfoCollection ActionInfos { get; }
        string ActionManagerName { get; }
        string Description { get; }
        string Name { get; }
        string ID { get; }
        string ModuleID { get; }
        object ObjectData { get; }
        string ObjectType { get; }
        string ParentID { get; }

        IATVisualObject Clone();
        ATVisualActionInfo GetActionInfo(string a_name);
        ATVisualActionInfo GetActionInfoByMenuID(int a_menuID);
        void HideActionInfos();
        bool IsContainer();
        void ShowActionInfos();
        object Visit(IATVisualVisitor a_visitor, object a_param);
    }

    public interface IATVisualResourceCollection : IList<IATVisualObject>
    {
        IATVisualObject GetFirstResourcesOfType(string objectType);
        void MoveTo(IATVisualObject visualObject, int pos);
        void SortByAttributes(ATVisualPagingColumnSortingInfos sortingInfos);
        void SortByDisplayName();
    }

    /// <summary>
    /// Because the container extends IATVisualObject, a container can itself sit inside another
    /// container's resource collection.
    /// </summary>
    public interface IATVisualResourceContainer : IATVisualObject
    {
        IATVisualResourceCollection GetResources();
        int Move(IATVisualObject a_resource);
        bool IsValidResource(IATVisualObject a_resource);
        IEnumerator GetEnumerator();
        IATVisualObject CloneWithoutResources();

        int Count { get; }
        int SelectedPage { get; set; }
        ATVisualServices.EnResourceContainerResultCodes ResultCode { get; set; }
    }

    public interface IATVisualResourceExtDatas
    {
        object Clone();
        int Compare(object x, ATVisualPagingColumnSortingInfos a_compareFields, string a_xUniqueStr, string a_yUniqueStr);
    }

    public interface IATVisualVisitor
    {
        object Visit(IATVisualObject node, object param);
    }
}
