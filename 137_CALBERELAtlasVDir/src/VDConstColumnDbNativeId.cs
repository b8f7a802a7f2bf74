/*
 * Constant column passing "dbNativeId" twice and false to the base; GetColumnType returns this
 * class's own ColumnType constant.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDConstColumnDbNativeId : VDConstColumn
    {
        public new const string ColumnType = "VDConstColumnDbNativeId";

        public VDConstColumnDbNativeId()
            : base("dbNativeId", "dbNativeId", false)
        {
        }

        public override string GetColumnType => ColumnType;
    }
}
