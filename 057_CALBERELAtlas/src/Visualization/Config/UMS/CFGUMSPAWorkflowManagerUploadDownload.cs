/*
 * Describes one read or write request for one of three kinds of target. Name requests use a user
 * guid, personal greetings a user guid and greeting id, and workflow prompts a workflow guid,
 * category and prompt id. Each of the six constructors fixes ActionType and fills only the fields
 * that its request uses, leaving the rest null or at their default. Read requests start without a
 * buffer, while write requests carry the given bytes. The properties are read-only, and
 * SetDataBufferSize is the only member that changes state after construction.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowManagerUploadDownload : ATVisualParamObject
    {
        /// <summary>
        /// The fields are serialized directly, so the values survive data-contract round trips even
        /// though the properties have no setters.
        /// </summary>
        [DataMember]
        private ActionTypes actionType;
        [DataMember]
        private Byte[] dataBuffer;
        [DataMember]
        private String greetingId;
        [DataMember]
        private String promptId;
        [DataMember]
        private String userGuid;
        [DataMember]
        private CFGUMSPAWorkflow.Categories workflowCategory;
        [DataMember]
        private String workflowGuidWork;

        /// <summary>
        /// The overloads differ only by parameter types, so passing a literal null as the second
        /// argument is ambiguous between the String and Byte[] overloads and does not compile; a
        /// typed variable selects one of them.
        /// </summary>
        public CFGUMSPAWorkflowManagerUploadDownload(String userGuid)
        {
            // Name requests leave promptId and workflowGuidWork null and workflowCategory at the
            // enum's zero value.
            this.actionType = ActionTypes.ReadName;
            this.dataBuffer = null;
            this.greetingId = null;
            this.userGuid = userGuid;
        }
        public CFGUMSPAWorkflowManagerUploadDownload(String userGuid, String greetingId)
        {
            this.actionType = ActionTypes.ReadPersonalGreeting;
            this.dataBuffer = null;
            this.greetingId = greetingId;
            this.userGuid = userGuid;
        }
        /// <summary>
        /// Prompt-work requests leave userGuid and greetingId null.
        /// </summary>
        public CFGUMSPAWorkflowManagerUploadDownload(String workflowGuidWork, CFGUMSPAWorkflow.Categories workflowCategory, String promptId)
        {
            this.actionType = ActionTypes.ReadPromptWork;
            this.dataBuffer = null;
            this.promptId = promptId;
            this.workflowCategory = workflowCategory;
            this.workflowGuidWork = workflowGuidWork;
        }
        /// <summary>
        /// The caller's array reference is stored; the bytes are not copied.
        /// </summary>
        public CFGUMSPAWorkflowManagerUploadDownload(String userGuid, Byte[] dataBuffer)
        {
            this.actionType = ActionTypes.WriteName;
            this.dataBuffer = dataBuffer;
            this.greetingId = null;
            this.userGuid = userGuid;
        }
        public CFGUMSPAWorkflowManagerUploadDownload(String userGuid, String greetingId, Byte[] dataBuffer)
        {
            this.actionType = ActionTypes.WritePersonalGreeting;
            this.dataBuffer = dataBuffer;
            this.greetingId = greetingId;
            this.userGuid = userGuid;
        }
        public CFGUMSPAWorkflowManagerUploadDownload(String workflowGuidWork, CFGUMSPAWorkflow.Categories workflowCategory, String promptId, Byte[] dataBuffer)
        {
            this.actionType = ActionTypes.WritePromptWork;
            this.dataBuffer = dataBuffer;
            this.promptId = promptId;
            this.workflowCategory = workflowCategory;
            this.workflowGuidWork = workflowGuidWork;
        }

        public ActionTypes ActionType
        {
            get { return this.actionType; }
        }
        public Byte[] DataBuffer
        {
            get { return this.dataBuffer; }
        }
        public String GreetingId
        {
            get { return this.greetingId; }
        }
        public String PromptId
        {
            get { return this.promptId; }
        }
        public String UserGuid
        {
            get { return this.userGuid; }
        }
        public CFGUMSPAWorkflow.Categories WorkflowCategory
        {
            get { return this.workflowCategory; }
        }
        public String WorkflowGuidWork
        {
            get { return this.workflowGuidWork; }
        }

        /// <summary>
        /// Replaces the buffer with a new zero-filled array of exactly dataBufferSize bytes,
        /// discarding earlier contents, including bytes given to a write constructor. A negative
        /// size throws OverflowException.
        /// </summary>
        public void SetDataBufferSize(Int64 dataBufferSize)
        {
            this.dataBuffer = new Byte[dataBufferSize];
        }

        public override String ToString()
        {
            // A null part formats as empty, so a name request prints "-" and a greeting request
            // with id "g1" prints "g1-".
            return String.Format("{0}-{1}", this.GreetingId, this.PromptId);
        }

        /// <summary>
        /// Each member is serialized by name through EnumMember; declaration order gives the
        /// numeric values, with ReadName as zero.
        /// </summary>
        [DataContract]
        public enum ActionTypes
        {
            [EnumMember]ReadName, [EnumMember]ReadPersonalGreeting, [EnumMember]ReadPromptWork, [EnumMember]WriteName, [EnumMember]WritePersonalGreeting, [EnumMember]WritePromptWork
        }
    }
}
