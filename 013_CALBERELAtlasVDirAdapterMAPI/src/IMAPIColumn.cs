/*
 * Declares a MAPI column contract: a column type, a readable and settable numeric tag, description
 * and value text, and two clone overloads.
 */
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public interface IMAPIColumn : IVDColumn
    {
        MAPIColumnType ColumnType { get; }

        uint GetTag();
        void SetTag(uint a_tag);
        uint GetPid();
        uint GetName();
        IMAPIColumn Clone();


        string Description { get; set; }
        string Value { get; set; }

        IMAPIColumn Clone(uint NewTagType);
    }
}
