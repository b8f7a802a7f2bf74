/*
 * Constant column whose base constructor gets "adapterDisplayName" twice and false; GetColumnType
 * returns the ColumnType constant that hides the inherited one.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDConstColumnAdapterDisplayName : VDConstColumn
    {
        public new const string ColumnType = "VDConstColumnAdapterDisplayName";

        public VDConstColumnAdapterDisplayName() : base("adapterDisplayName", "adapterDisplayName", false) {}

        public override string GetColumnType => ColumnType;
    }
}
