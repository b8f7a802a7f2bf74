/*
 * Constant column passing "adapterId" twice and false to the base; GetColumnType reports this
 * class's own ColumnType constant.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDConstColumnAdapterId : VDConstColumn
    {
        public new const string ColumnType = "VDConstColumnAdapterId";

        public VDConstColumnAdapterId() : base("adapterId", "adapterId", false) {}

        public override string GetColumnType => ColumnType;
    }
}
