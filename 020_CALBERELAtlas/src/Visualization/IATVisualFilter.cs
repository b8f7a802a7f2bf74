/*
 * A filter holds elements keyed by member name, each carrying a value, data type, comparison and
 * concatenation operator, validity check and clone, plus paging data, a page number and a
 * force-refresh switch.
 */
namespace CALBEREL.Atlas.Visualization
{
    public interface IATVisualFilter
    {
        IATVisualFilterElement AddFilterElement(string memberName);
        IATVisualFilterElement GetFilterElement(string memberName);
        IATVisualFilterElement[] GetFilterElements();
        IATVisualFilterElement GetValidFilterElement(string memberName);
        void RemoveFilterElement(int index);
        void RemoveAllFilterElements();

        bool ForceRefresh { get; set; }
        string Name { get; set; }
        int Page { get; set; }
        ATVisualPagingInformation PagingInformation { get; set; }
    }

    public interface IATVisualFilterElement
    {
        string ValidationError { get; }
        object FilterValue { get; set; }
        string ElementDataType { get; }
        string MemberName { get; }

        bool IsValid();

        ATVisualFilterService.Concat ConcatOperator { get; set; }
        /// <summary>
        /// CompareOperator is write-only; callers cannot read back the operator they set.
        /// </summary>
        ATVisualFilterService.Operators CompareOperator { set; }

        IATVisualFilterElement Clone();
    }
}
