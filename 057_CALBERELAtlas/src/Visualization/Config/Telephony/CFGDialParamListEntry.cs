/*
 * Pairs a dial parameter name with a line address as a serializable list entry whose text form is
 * the name.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGDialParamListEntry : IExtensibleDataObject
    {
        public CFGDialParamListEntry(string a_dialParmName, string a_lineAddressTrk)
        {
            m_lineAddressTrk = a_lineAddressTrk;
            m_dialParmName = a_dialParmName;
        }

        public ExtensionDataObject ExtensionData { get; set; }

        public string LineAddressTrk => m_lineAddressTrk;
        public string Name => m_dialParmName;

        public override string ToString()
        {
            return m_dialParmName;
        }

        /// <summary>
        /// These private fields, through their DataMember attributes, are what gets serialized; the
        /// properties above are read-only views of them.
        /// </summary>
        [DataMember] private string m_lineAddressTrk;
        [DataMember] private string m_dialParmName;
    }
}
