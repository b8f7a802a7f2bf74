/*
 * A dialog workflow parameter whose WrittenForm always reads as an empty string and discards
 * assignments, while staying marked for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowDialogParam : CFGUMSPAWorkflow
    {
        public CFGUMSPAWorkflowDialogParam()
        {
        }

        [DataMember]
        public String WrittenForm
        {
            get
            {
                return "";
            }
            set
            {
                // Attribute WrittenForm is a ReadOnly parameter!
            }
        }
    }
}
