namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Collections;
    using System.Runtime.Serialization;
    /// <summary>
    /// CFGPasswordComplexityLockUserList
    /// </summary>
    [DataContract]
    public class CFGPasswordComplexityLockUserList : ATVisualParamObject
    {
        /// <summary>
        /// The user guids.
        /// </summary>
        [DataMember]
        public ArrayList UserGuids { get; set; }

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGPasswordComplexityLockUserList(ArrayList a_userGuids)
        {
            // The list is stored by reference and may be null.
            UserGuids = a_userGuids;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return "CFGPasswordComplexityLockUserList";
        }

        #endregion
    }
}
