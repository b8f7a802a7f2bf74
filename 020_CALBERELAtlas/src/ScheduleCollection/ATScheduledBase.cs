using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// This class represents a base model for a scheduled data structure
    /// </summary>
    [DataContract]
    public class ATScheduledBase : IExtensibleDataObject
    {
        #region Interface Methods

        /// <summary>
        /// IExtensibleDataObject (Used by DataContractSerializer)
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
