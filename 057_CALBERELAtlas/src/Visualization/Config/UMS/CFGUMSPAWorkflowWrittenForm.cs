/*
 * Carries a workflow guid and a written-form text as a parameter object. A null guid becomes the
 * empty-guid string from ATGuid and a null text becomes an empty string, while other values are
 * trimmed. After either constructor, neither property returns null. The fields are serialized
 * directly, so deserialization bypasses this normalization.
 */
using CALBEREL.Atlas;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowWrittenForm : ATVisualParamObject
    {
        [DataMember]
        private String guidOriginal;
        [DataMember]
        private String writtenForm;

        public CFGUMSPAWorkflowWrittenForm()
        {
            this.GuidOriginal = null;
            this.WrittenForm = null;
        }
        public CFGUMSPAWorkflowWrittenForm(String guidOriginal)
        {
            this.GuidOriginal = guidOriginal;
            this.WrittenForm = null;
        }

        public String GuidOriginal
        {
            get { return this.guidOriginal; }
            set
            {
                if (value == null)
                {
                    this.guidOriginal = ATGuid.EmptyGuid().ToString();
                }
                else
                {
                    this.guidOriginal = value.Trim();
                }
            }
        }
        public String WrittenForm
        {
            get { return this.writtenForm; }
            set
            {
                if (value == null)
                {
                    this.writtenForm = "";
                }
                else
                {
                    this.writtenForm = value.Trim();
                }
            }
        }

        /// <summary>
        /// Returns the type name as a fixed string, whatever the field values are.
        /// </summary>
        public override string ToString()
        {
            return "CFGUMSPAWorkflowWrittenForm";
        }
    }
}
