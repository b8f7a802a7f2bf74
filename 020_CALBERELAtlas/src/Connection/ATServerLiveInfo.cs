/*
 * Data contract for a server's live state, a wait time in seconds and the server's current UTC
 * time. ExtensionData keeps unknown members across round trips.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
    [DataContract]
    public class ATServerLiveInfo : IExtensibleDataObject
    {
        [DataMember]
        public ATServerLiveState LiveState { get; set; }

        [DataMember]
        public int WaitTimeInSeconds { get; set; }

        [DataMember]
        public DateTime CurrentServerUtcTime { get; set; }

        /// <summary>
        /// Leaves out CurrentServerUtcTime.
        /// </summary>
        public override string ToString()
        {
            return "LiveState: " + LiveState.ToString() + " WaitTimeInSeconds: " + WaitTimeInSeconds.ToString();
        }

        #region Implement 'IExtensibleDataObject'

        public ExtensionDataObject ExtensionData { get; set; }

        #endregion Implement 'IExtensibleDataObject'
    }
}
