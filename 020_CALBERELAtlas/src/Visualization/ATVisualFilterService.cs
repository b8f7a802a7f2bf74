using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Static holder for the nested filter enums used by IATVisualFilterElement.
    /// </summary>
    public static class ATVisualFilterService
    {
        #region filter
        /// <summary>
        /// How a filter element is joined to the previous one. None is the last member with value
        /// 2, not 0, so a default-initialized Concat is And.
        /// </summary>
        [DataContract()]
        public enum Concat
        {
            [EnumMember]
            And,

            [EnumMember]
            Or,

            [EnumMember()]
            None
        }

        /// <summary>
        /// Some operators for search of items
        /// </summary>
        [DataContract()]
        public enum Operators
        {
            /// <summary>
            /// No idea what was done here. 
            /// </summary>
            [EnumMember()]
            undefined,

            /// <summary>
            ///  This operator equals just that   value1 == value2 where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            equal,

            /// <summary>
            ///  This operator equals just that   value1 != value2 where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            unEqual,

            /// <summary>
            ///  This operator equals just that   value1 > value where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            greater,

            /// <summary>
            ///  This operator equals just that   value2 < value where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            smaller,

            /// <summary>
            ///  This operator equals val1.Startswith(val2 ) where val1 and val2 are both string (use ' on Sql server)                       
            /// </summary>
            [EnumMember()]
            leftmatch,

            /// <summary>
            ///  This operator equals just that   value1 >= value2 where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            greaterEqual,

            /// <summary>
            ///  This operator equals just that   value1 =< value2 where val1 and val2 are both string (use ' on sql server)                         
            /// </summary>
            [EnumMember()]
            smallerEqual,

            /// <summary>
            ///  This operator equals val1.Startswith(val2 ) where val1 and val2 are both string (use ' on Sql server)                       
            /// </summary>
            [EnumMember()]
            match
        }


        #endregion
    }
}
