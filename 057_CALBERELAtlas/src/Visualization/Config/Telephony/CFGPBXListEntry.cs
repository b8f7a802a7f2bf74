/*
 * Holds one row of the visual PBX list: name, type and line address, set once in the constructor
 * and read-only after that. The three private fields are the serialized data members, and ToString
 * shows only the name.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Entry of the visual pbx list
    /// </summary>
    [DataContract]
    public class CFGPBXListEntry : IExtensibleDataObject
    {
        #region Public member

        public CFGPBXListEntry(string a_pbxName, ATTPBXType a_pbxType, string a_lineAddressTrk)
        {
            m_lineAddressTrk = a_lineAddressTrk;
            m_pbxName = a_pbxName;
            m_pbxType = a_pbxType;
        }
        /// <summary>
        /// Keeps data members that this class does not know, so they survive reading and writing
        /// the entry back.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }


        public String LineAddressTrk { get { return m_lineAddressTrk; } }
        public String Name { get { return m_pbxName; } }
        public ATTPBXType Type { get { return m_pbxType; } }

        public override string ToString()
        {
            return m_pbxName;
        }
        #endregion
        #region Private member
        [DataMember]
        private String m_lineAddressTrk;

        [DataMember]
        private String m_pbxName;

        [DataMember]
        private ATTPBXType m_pbxType;
        #endregion
    }
}
