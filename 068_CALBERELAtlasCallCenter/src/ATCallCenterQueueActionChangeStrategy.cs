using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.TeamDesk;
namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Context command to change strategy (i.e. phone list pickup method) of an existing queue 
    /// </summary>
	[DataContract]
    public class ATCallCenterQueueActionChangeStrategy : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Designates strategy definition
        /// </summary>
		[DataMember]
        public ATCallCenterQueueStrategy Strategy {get; private set;}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_jobId">jobid of the existing cno-init job</param>
        /// <param name="a_containerID">global id of cno container</param>
        /// <param name="a_queueID">global id of cno queue</param>
        /// <param name="a_strategy">strategy</param>
        public ATCallCenterQueueActionChangeStrategy(
            Guid a_jobId, Guid a_containerID, Guid a_queueID,
            ATCallCenterQueueStrategy a_strategy)
            : base(a_jobId, ATCallCenterQueueChangeAction.ChangeStrategy, a_containerID, a_queueID)
        {
            // The strategy is stored as passed; this type does no null or range check on it.
            this.Strategy = a_strategy;
        }

        /// <summary>
        /// Present only for serialization; members are filled from the wire, not through this
        /// constructor.
        /// </summary>
        private ATCallCenterQueueActionChangeStrategy() : base()
        {}
    }
}
