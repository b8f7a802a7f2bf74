/*
 * Describes a mapping column: a display name, an object id compared through EqualsID, an index
 * flag and a type name.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
	public interface IVDColumn 
	{
        string DisplayName
        {
            get;
        }
        object ID
        {
            get;
        }

        bool EqualsID(object a_colID);

        bool IsIndexed
        {
            get;
        }

        string GetColumnType
        {
            get;
        }
	}
}
