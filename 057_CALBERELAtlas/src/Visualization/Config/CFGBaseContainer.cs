/*
 * Adds a modification timestamp to the directory object base. After deserialization, a callback
 * marks that timestamp as UTC.
 */
namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// Base class for all directory objects
    /// </summary>
    [DataContract]
    public class CFGBaseContainer : CFGBaseDirectoryObject
    {
        #region Constructors
        public CFGBaseContainer(string a_parentGuid, string a_objectGuid)
            : base(a_parentGuid, a_objectGuid)
        {
            // The base constructor leaves the name null; here it is replaced with an empty string,
            // so container names start as "" rather than null.
            Name = string.Empty;
        }
        #endregion

        #region Properties (public)

        /// <summary>
        /// The modify timestamp.
        /// </summary>
        [DataMember]
        public DateTime ModifyTimeStamp { get; set; }

        #endregion

        #region Methods

        #region Serialization Helper

        /// <summary>
        /// SpecifyKind only relabels the value as UTC and keeps its ticks, so no time-zone
        /// conversion happens; a value read back as Unspecified is then treated as UTC.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            ModifyTimeStamp = DateTime.SpecifyKind(ModifyTimeStamp, DateTimeKind.Utc);
        }
        #endregion

        #endregion
    }
}
