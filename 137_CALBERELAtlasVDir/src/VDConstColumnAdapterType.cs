/*
 * Constant column passing "adapterType" twice and false to the base; GetColumnType returns the
 * ColumnType that hides the inherited one.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDConstColumnAdapterType : VDConstColumn
    {
        public new const string ColumnType = "VDConstColumnAdapterType";

        public VDConstColumnAdapterType(): base("adapterType", "adapterType", false){}

        public override string GetColumnType => ColumnType;
    }
}
