/*
 * Holds the settings of an announcement workflow: a default action, a transfer-error action, five
 * prompts, two delays and the DTMFKeyList DataSet. The constructor creates every action and prompt
 * object, inactive and with empty strings. The flat properties such as Prompt3Active or
 * DefaultActionId read and write through to those objects, so they depend on the objects being
 * non-null. WrittenForm assembles a text preview of the active prompts in order, using
 * FormatPromptWrittenForm for each one.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using System;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowAnnouncementParam : CFGUMSPAWorkflow
    {
        public const string ParamDefaultActionActive = "DefaultActionActive";
        public const string ParamDefaultActionCallNumberOrWorkflowGuid = "DefaultActionCallNumberOrWorkflowGuid";
        public const string ParamDefaultActionId = "DefaultActionId";
        public const string ParamDelayAfter = "DelayAfter";
        public const string ParamDelayBefore = "DelayBefore";
        public const string ParamDescription = "Description";
        public const string ParamPlayPromptBeforeTransfer = "PlayPromptBeforeTransfer";
        public const string ParamName = "Name";
        public const string ParamPrompt1Active = "Prompt1Active";
        public const string ParamPrompt2NameActive = "Prompt2NameActive";
        public const string ParamPrompt3Active = "Prompt3Active";
        public const string ParamPrompt4DateActive = "Prompt4DateActive";
        public const string ParamPrompt5Active = "Prompt5Active";
        public const string ParamSysPromptLanguage = "SysPromptLanguage";
        public const string ParamTransferErrorActionActive = "TransferErrorActionActive";
        public const string ParamTransferErrorActionCallNumberOrWorkflowGuid = "TransferErrorActionCallNumberOrWorkflowGuid";
        public const string ParamTransferErrorActionId = "TransferErrorActionId";

        public CFGUMSPAWorkflowAnnouncementParam()
        {
            // Both actions start with Unknown action and destination, inactive and with empty
            // strings, so the flattened properties always have an object to forward to.
            this.DefaultAction = new CFGUMSPAWorkflowAction(CFGUMSPAWorkflowAction.Actions.Unknown, false, String.Empty, CFGUMSPAWorkflowAction.Destinations.Unknown, String.Empty);
            // The defaults are 3 after and 0 before; both auto properties accept any Int32.
            this.DelayAfter = 3;
            this.DelayBefore = 0;
            // DTMFKeyList is an auto property, so it stays null until a DataSet is assigned.
            this.DTMFKeyList = null;
            this.PlayPromptBeforeTransfer = true;
            // Every prompt starts inactive with type OwnText, so WrittenForm is empty until a
            // prompt is activated.
            this.Prompt1 = new CFGUMSPAWorkflowPrompt(false, String.Empty, String.Empty, CFGUMSPAWorkflowPrompt.Types.OwnText, String.Empty);
            this.Prompt2Name = new CFGUMSPAWorkflowPrompt(false, String.Empty, String.Empty, CFGUMSPAWorkflowPrompt.Types.OwnText, String.Empty);
            this.Prompt3 = new CFGUMSPAWorkflowPrompt(false, String.Empty, String.Empty, CFGUMSPAWorkflowPrompt.Types.OwnText, String.Empty);
            this.Prompt4Date = new CFGUMSPAWorkflowPrompt(false, String.Empty, String.Empty, CFGUMSPAWorkflowPrompt.Types.OwnText, String.Empty);
            this.Prompt5 = new CFGUMSPAWorkflowPrompt(false, String.Empty, String.Empty, CFGUMSPAWorkflowPrompt.Types.OwnText, String.Empty);
            this.TransferErrorAction = new CFGUMSPAWorkflowAction(CFGUMSPAWorkflowAction.Actions.Unknown, false, String.Empty, CFGUMSPAWorkflowAction.Destinations.Unknown, String.Empty);
        }

        [DataMember]
        public CFGUMSPAWorkflowAction DefaultAction { get; set; }
        public Boolean DefaultActionActive
        {
            get { return this.DefaultAction.Active; }
            set { this.DefaultAction.Active = value; }
        }
        public String DefaultActionCallNumberOrWorkflowGuid
        {
            get { return this.DefaultAction.CallNumberOrWorkflowGuid; }
            set { this.DefaultAction.CallNumberOrWorkflowGuid = value; }
        }
        public String DefaultActionId
        {
            // CFGUMSPAWorkflowAction.GetActionId builds the id from the action's Action and
            // Destination. The setter splits an id back into both parts, Action first, so one
            // assignment changes two fields of DefaultAction.
            get { return CFGUMSPAWorkflowAction.GetActionId(this.DefaultAction.Action, this.DefaultAction.Destination); }
            set
            {
                this.DefaultAction.Action = CFGUMSPAWorkflowAction.GetActionFromActionId(value);
                this.DefaultAction.Destination = CFGUMSPAWorkflowAction.GetDestinationFromActionId(value);
            }
        }
        [DataMember]
        public Int32 DelayAfter { get; set; }
        [DataMember]
        public Int32 DelayBefore { get; set; }
        [DataMember]
        public DataSet DTMFKeyList { get; set; }
        [DataMember]
        public Boolean PlayPromptBeforeTransfer { get; set; }
        [DataMember]
        public CFGUMSPAWorkflowPrompt Prompt1 { get; set; }
        public Boolean Prompt1Active
        {
            get { return this.Prompt1.Active; }
            set { this.Prompt1.Active = value; }
        }
        [DataMember]
        public CFGUMSPAWorkflowPrompt Prompt2Name { get; set; }
        public Boolean Prompt2NameActive
        {
            get { return this.Prompt2Name.Active; }
            set { this.Prompt2Name.Active = value; }
        }
        [DataMember]
        public CFGUMSPAWorkflowPrompt Prompt3 { get; set; }
        public Boolean Prompt3Active
        {
            get { return this.Prompt3.Active; }
            set { this.Prompt3.Active = value; }
        }
        [DataMember]
        public CFGUMSPAWorkflowPrompt Prompt4Date { get; set; }
        public Boolean Prompt4DateActive
        {
            get { return this.Prompt4Date.Active; }
            set { this.Prompt4Date.Active = value; }
        }
        [DataMember]
        public CFGUMSPAWorkflowPrompt Prompt5 { get; set; }
        public Boolean Prompt5Active
        {
            get { return this.Prompt5.Active; }
            set { this.Prompt5.Active = value; }
        }
        [DataMember]
        public CFGUMSPAWorkflowAction TransferErrorAction { get; set; }
        public Boolean TransferErrorActionActive
        {
            get { return this.TransferErrorAction.Active; }
            set { this.TransferErrorAction.Active = value; }
        }
        public String TransferErrorActionCallNumberOrWorkflowGuid
        {
            get { return this.TransferErrorAction.CallNumberOrWorkflowGuid; }
            set { this.TransferErrorAction.CallNumberOrWorkflowGuid = value; }
        }
        public String TransferErrorActionId
        {
            // This is the same round trip as DefaultActionId, applied to TransferErrorAction.
            get { return CFGUMSPAWorkflowAction.GetActionId(this.TransferErrorAction.Action, this.TransferErrorAction.Destination); }
            set
            {
                this.TransferErrorAction.Action = CFGUMSPAWorkflowAction.GetActionFromActionId(value);
                this.TransferErrorAction.Destination = CFGUMSPAWorkflowAction.GetDestinationFromActionId(value);
            }
        }
        public String WrittenForm
        {
            get
            {
                // Each active prompt contributes its text plus "\n\n", and trimming '\n' removes
                // the final separator. Example: an active Prompt1 of type OwnText with " Hello "
                // and an active Prompt4Date of type UserDateBack give "Hello\n\n" followed by the
                // UserDateBack resource string, with no trailing newlines.
                return String.Format("{0}{1}{2}{3}{4}", FormatPromptWrittenForm(this.Prompt1), FormatPromptWrittenForm(this.Prompt2Name), FormatPromptWrittenForm(this.Prompt3), FormatPromptWrittenForm(this.Prompt4Date), FormatPromptWrittenForm(this.Prompt5)).Trim(new char[] { '\n' });
            }
            // Nothing stores the assigned value, so the getter always recomputes the text from the
            // prompts.
            set
            {
                // Attribute WrittenForm is a ReadOnly parameter!
            }
        }

        /// <summary>
        /// Returns "" for a null or inactive prompt. OwnText and SystemText use the prompt's own
        /// WrittenForm, trimmed, and UserDateBack maps to one resource string. UserName,
        /// UserNameOrNumber and UserNumber all map to one shared resource string. Any other type
        /// value, or text that trims to nothing, yields "", so that prompt adds no blank lines.
        /// </summary>
        private String FormatPromptWrittenForm(CFGUMSPAWorkflowPrompt prompt)
        {
            if ((prompt == null) || (!prompt.Active))
            {
                return "";
            }
            String writtenForm = "";
            switch (prompt.Type)
            {
                case CFGUMSPAWorkflowPrompt.Types.OwnText:
                case CFGUMSPAWorkflowPrompt.Types.SystemText:
                    // prompt.WrittenForm is dereferenced here, so an active text prompt needs a
                    // non-null WrittenForm; the constructor supplies String.Empty.
                    writtenForm = prompt.WrittenForm.Trim();
                    break;
                case CFGUMSPAWorkflowPrompt.Types.UserDateBack:
                    writtenForm = ResX.Ids_UMSPAWorkflowPromptType_UserDateBack;
                    break;
                case CFGUMSPAWorkflowPrompt.Types.UserName:
                case CFGUMSPAWorkflowPrompt.Types.UserNameOrNumber:
                case CFGUMSPAWorkflowPrompt.Types.UserNumber:
                    writtenForm = ResX.Ids_UMSPAWorkflowPromptType_UserNameOrNumber;
                    break;
            }
            if (writtenForm == "")
            {
                return "";
            }
            return String.Format("{0}\n\n", writtenForm);
        }
    }
}
