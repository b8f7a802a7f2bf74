/*
 * Constant column for "dbApplication", the same destination ID string that
 * VDMappingDashboardHelper matches when it reads or writes a mapping's application ID.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDConstColumnDbApplication : VDConstColumn
    {
        public new const string ColumnType = "VDConstColumnDbApplication";

        public VDConstColumnDbApplication() : base("dbApplication", "dbApplication", false) { }

        //---10.0 --- Cloud Transition ---
        public override string GetColumnType => ColumnType;
    }
}
