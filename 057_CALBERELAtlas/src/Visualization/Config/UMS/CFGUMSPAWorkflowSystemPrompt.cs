/*
 * Holds one system prompt: its id, display name and text. The data-contract serializer includes
 * DisplayName, but ScriptIgnore leaves it out of JavaScriptSerializer output.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowSystemPrompt : IExtensibleDataObject
    {

        public CFGUMSPAWorkflowSystemPrompt(String id, String displayName, String writtenForm)
        {
            this.Id = id;
            this.DisplayName = displayName;
            this.WrittenForm = writtenForm;
        }

        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        [ScriptIgnore]
        public String DisplayName { get; set; }
        [DataMember]
        public String WrittenForm { get; set; }
    }
}
