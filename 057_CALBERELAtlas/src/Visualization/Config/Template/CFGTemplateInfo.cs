/*
 * Holds a template's type and category as two strings fixed at construction and exposed read-only;
 * the serializer writes the private fields directly, and ExtensionData keeps unrecognised members
 * for round-tripping.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Template {
    [DataContract]
    public class CFGTemplateInfo : IExtensibleDataObject {
        [DataMember]
        private string m_category;

        [DataMember]
        private string m_templateType;

        public CFGTemplateInfo(string a_templateType, string a_category) {

            m_category = a_category;
            m_templateType = a_templateType;
        }

        public string Category {
            get { return m_category; }
        }

        public ExtensionDataObject ExtensionData { get; set; }

        public string TemplateType {
            get { return m_templateType; }
        }
    }
}
