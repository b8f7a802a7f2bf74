/*
 * Holds one prompt of a workflow: whether it is active, its id, a system value, its type and its
 * text. The constructor sets all five values, and each stays settable afterwards. ExtensionData,
 * from IExtensibleDataObject, keeps data members the contract does not declare during a
 * data-contract round trip.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowPrompt : IExtensibleDataObject
    {
        public CFGUMSPAWorkflowPrompt(Boolean active, String id, String systemValue, Types type, String writtenForm)
        {
            this.Active = active;
            this.Id = id;
            this.SystemValue = systemValue;
            this.Type = type;
            this.WrittenForm = writtenForm;
        }

        [DataMember]
        public Boolean Active { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String SystemValue { get; set; }
        [DataMember]
        public Types Type { get; set; }
        [DataMember]
        public String WrittenForm { get; set; }

        /// <summary>
        /// FormatPromptWrittenForm in the announcement workflow shows OwnText and SystemText as
        /// written and maps the other four values to resource strings.
        /// </summary>
        [DataContract]
        public enum Types
        {
            [EnumMember]OwnText, [EnumMember]SystemText, [EnumMember]UserDateBack, [EnumMember]UserName, [EnumMember]UserNameOrNumber, [EnumMember]UserNumber
        }
    }
}
