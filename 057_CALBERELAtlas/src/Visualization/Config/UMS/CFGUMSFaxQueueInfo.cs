/*
 * Carries the counts of active and of all jobs in a fax queue together with a UMSFaxQueueResult.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.Atlas.Visualization.Config.UMS {
    /// <summary>
	/// Class extends <see cref="ATVisualParamObject"/> to transfer a fax queue information object.
	/// </summary>
    [DataContract]
    public class CFGUMSFaxQueueInfo : ATVisualParamObject {

        /// <summary>
        /// A new object reports zero jobs and a Success result until a caller fills it.
        /// </summary>
        public CFGUMSFaxQueueInfo() {
            NumberOfActiveJobs = 0;
            NumberOfAllJobs = 0;
            Result = UMSFaxQueueResult.Success;
        }

        [DataMember]
        public int NumberOfActiveJobs { get; set; }

        [DataMember]
        public int NumberOfAllJobs { get; set; }

        [DataMember]
        public UMSFaxQueueResult Result { get; set; }

        public override String ToString() {
            return "CFGUMSFaxQueueInfo";
        }
    }
}
