using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Constant column with "dbEntityType" as constant value.
    /// </summary>
    [Serializable]
    public class VDConstColumnDbEntityType : VDConstColumn
    {
        /// <summary>
        /// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
        /// </summary>
        public new const string ColumnType = "VDConstColumnDbEntityType";

        /// <summary>
        /// GetColumnType reports the ColumnType constant, not the class name, so renaming this
        /// class does not change the value it returns.
        /// </summary>
        public VDConstColumnDbEntityType()
            : base("dbEntityType", "dbEntityType", false)
        {
        }

        //---10.0 --- Cloud Transition ---
        public override string GetColumnType => ColumnType;
    }
}
