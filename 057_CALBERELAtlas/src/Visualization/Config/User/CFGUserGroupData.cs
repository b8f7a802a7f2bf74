using System.Runtime.Serialization;

using CALBEREL.Atlas.ExtensionMethods.String;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// Summary description for CFGUserGroupData.
	/// </summary>
	[DataContract]
	public class CFGUserGroupData : IATVisualResourceExtDatas, IExtensibleDataObject
	{
		#region <<Fields>>

		#region Constant Variables

		/// <summary>
		/// Column names matched by Compare against sortingInfos[0].ColumnName; a column not listed
		/// here makes Compare return 0, so rows keep no defined order for it.
		/// </summary>
		public const string COLUMN_ACCOUNTLOCKED = "AccountLocked";

        public const string COLUMN_CONFIGGROUP = "ConfigGroup";

        public const string COLUMN_DEPARTMENT = "Department";

		public const string COLUMN_NAME = "Name";

        #endregion

        #endregion

        #region <<Constructor>>

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGUserGroupData"/> class.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="name">The name.</param>
        /// <param name="configGroup">The config group.</param>
        /// <param name="department">The department.</param>
        /// <param name="accountLocked">Is the account locked.</param>
        public CFGUserGroupData(string objectType, string name, 
            string configGroup, string department, bool accountLocked)
		{
			// All data members have private setters, so the constructor and the data contract
			// serializer are the only ways to fill them.
			ObjectType = objectType;
			Name = name;
			ConfigGroup = configGroup;
			Department = department;
            AccountLocked = accountLocked;
        }

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Gets or sets if the account is locked.
        /// </summary>
        /// <value>If the account is locked.</value>
        [DataMember]
        public bool AccountLocked { get; private set; }

        /// <summary>
        /// Gets or sets the config group.
        /// </summary>
        /// <value>The config group.</value>
        [DataMember]
		public string ConfigGroup { get; private set; }

        /// <summary>
        /// Gets or sets the department.
        /// </summary>
        /// <value>The department.</value>
        [DataMember]
        public string Department { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the object type.
        /// </summary>
        /// <value>The object type.</value>
        [DataMember]
        public string ObjectType { get; private set; }

        #endregion

        #region <<IExtensibleDataObject Members>>

        /// <summary>
        /// Holds members sent by a newer contract version so they survive a round trip instead of
        /// being dropped.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region <<Clone>>

        /// <summary>
        /// Gets a copy of this object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
		{
            // Builds a new instance from the same references; ExtensionData is not carried over to
            // the copy.
            return new CFGUserGroupData(ObjectType, Name, 
                ConfigGroup, Department, AccountLocked);
        }

        #endregion

        #region <<IComparable Members>>

        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="x">An object to compare with this instance.</param>
        /// <param name="sortingInfos">Compare this column.</param>
        /// <param name="xUniqueStr">Unique data of the this object (folder:name).</param>
        /// <param name="yUniqueStr">Unique data of the y object (folder:name).</param>
        /// <returns>a 32-bit signed integer that indicates the relative order of the comparands.
        /// The return value has these meanings: 
        /// Value	Meaning 
        /// Less than zero	This instance is less than obj. 
        /// Zero	This instance is equal to obj. 
        /// Greater than zero	This instance is greater than obj. 
        /// </returns>
        public int Compare(object x, ATVisualPagingColumnSortingInfos sortingInfos, 
			string xUniqueStr, string yUniqueStr) 
		{
			// Only the first sorting column is used; any further entries in sortingInfos are
			// ignored.
			string xStr = string.Empty;
			string yStr = string.Empty;
			if (x != null) 
			{
				// An x that is not a CFGUserGroupData gives a null y, and the member access below
				// then throws NullReferenceException.
				CFGUserGroupData y = x as CFGUserGroupData;
				switch(sortingInfos[0].ColumnName) 
				{
                    case COLUMN_ACCOUNTLOCKED:
                        // Keys are concatenated strings, so bool prints as "True" or "False" and
                        // ObjectType sorts first; Name breaks ties, e.g. "UserFalseAnna" before
                        // "UserTrueAnna".
                        yStr = y.ObjectType + y.AccountLocked + y.Name;
                        xStr = ObjectType + AccountLocked + Name;
                        break;
                    case COLUMN_CONFIGGROUP:
                        // Without a separator, group "AB" with name "C" and group "A" with name
                        // "BC" produce the same key "ABC" and compare equal.
                        yStr = y.ConfigGroup + y.Name;
                        xStr = ConfigGroup + Name;
                        break;
                    case COLUMN_DEPARTMENT:
                        yStr = y.Department + y.Name;
                        xStr = Department + Name;
                        break;
                    case COLUMN_NAME:
						yStr = y.Name;
						xStr = Name;
						break;
                    default:
						// Unknown column: treated as equal rather than throwing.
						return 0;
				}
			}
			else 
			{
				// A null x is reported as equal to this instance.
				return 0;
			}
			if (sortingInfos[0].OrderDirection == ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending) 
			{
				// String.CompareTo is culture-sensitive, so the order depends on the current
				// culture.
				return xStr.CompareTo(yStr);
			}
			else
			{
				// Descending order swaps the operands rather than negating the result.
				return yStr.CompareTo(xStr);
			}
		}

		#endregion
    }
}
