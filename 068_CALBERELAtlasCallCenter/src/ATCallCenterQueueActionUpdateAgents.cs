using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Context command to update agent list of queue 
    /// </summary>
	[DataContract]
    public class ATCallCenterQueueActionUpdateAgents : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Agents which should be added to an existing queue or refreshed if not.
        /// </summary>
		[DataMember]
        public ATCallCenterQueueActionUpdateAgent[] AgentsAddOrUpdate {get; private set;}

        /// <summary>
        /// Agents which should be removed from an existing queue.
        /// </summary>
		[DataMember]
        public ATUri[] AgentsRemove {get; private set;}

        /// <summary>
        /// Workplaces in their sequence order
        /// </summary>
		[DataMember]
        public ATUri[] AgentsOrder {get; private set;}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_jobId">jobid of the existing cno-init job</param>
        /// <param name="a_containerID">global id of cno container</param>
        /// <param name="a_queueID">global id of cno queue</param>
        /// <param name="a_agentsAddOrUpdate">agents to add or update</param>
        /// <param name="a_agentsRemove">workplace uris of the agents to remove</param>
        /// <param name="a_agentsOrder">workplace uris in sequence order</param>
        public ATCallCenterQueueActionUpdateAgents(
            Guid a_jobId, Guid a_containerID, Guid a_queueID,
            IEnumerable<ATCallCenterQueueActionUpdateAgent> a_agentsAddOrUpdate=null,
            IEnumerable<ATUri> a_agentsRemove=null,
            IEnumerable<ATUri> a_agentsOrder=null)
            : base(a_jobId, ATCallCenterQueueChangeAction.UpdateAgents, a_containerID, a_queueID)
        {
            // ToArray takes a snapshot of the sequence, so later changes to the caller's
            // collection do not reach this command. A null argument stays null rather than
            // becoming an empty array, so receivers must treat null and empty alike.
            this.AgentsAddOrUpdate = a_agentsAddOrUpdate!=null ? a_agentsAddOrUpdate.ToArray() : null;
            // Same snapshot rule as above: null means no agents to remove, and the array is fixed
            // at construction time.
            this.AgentsRemove      = a_agentsRemove!=null ? a_agentsRemove.ToArray() : null;
            // Same snapshot rule as above. The array order is the sequence order, so it must be
            // kept as given and never sorted or deduplicated here.
            this.AgentsOrder       = a_agentsOrder!=null ? a_agentsOrder.ToArray() : null;
        }

        /// <summary>
        /// The data contract serializer does not run constructors, so this only exists to satisfy
        /// code that needs a parameterless constructor. Deserialized instances get their arrays
        /// straight from the wire and may hold null.
        /// </summary>
        private ATCallCenterQueueActionUpdateAgents():base()
        {}

        /// <summary>
        /// Override tostring
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every section is optional and followed by a space, so a command with no lists prints
            // just the prefix.
            var sb = new System.Text.StringBuilder("ATCallCenterQueueActionUpdateAgents: ");

            // The null-conditional Length test skips both null and empty arrays, so no empty
            // "AddOrUpdate=" section is printed.
            if(AgentsAddOrUpdate?.Length > 0)
            {
                // Null entries or null names become empty strings in string.Join, so two adjacent
                // commas mean a missing name rather than a thrown exception.
                sb.Append("AddOrUpdate=" + string.Join(",",AgentsAddOrUpdate.Select(x => x?.AgentName?.Value)) + " ");
            }

            if(AgentsRemove?.Length > 0)
            {
                // Null URIs print as empty slots here too, which keeps logging from failing on
                // partial data.
                sb.Append("Remove=" + string.Join(",",AgentsRemove.Select(x => x?.Value)) + " ");
            }

            if(AgentsOrder?.Length > 0)
            {
                // The URIs are printed in array order, so the log line shows the intended
                // sequence.
                sb.Append("Order=" + string.Join(",",AgentsOrder.Select(x => x?.Value)) + " ");
            }

            return sb.ToString();
        }
    }
}
