/*
 * An edit step tied to a column id that turns a source string into a result string.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    public interface IVDEditOperation
    {
        string OperationType
        {
            get;
        }
        object ColumnID
        {
            get;
            set;
        }

        string Execute(string a_sourceValue);
    }
}
