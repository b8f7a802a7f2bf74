/*
 * Carries an object's parent ID, ID and type as a data contract. The values are fixed by the
 * constructor, whose parameter list puts the parent ID first.
 */
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace CALBEREL.Atlas.Visualization
{
    [DataContract]
    public class ATVisualObjectInfo : IExtensibleDataObject
    {
        [DataMember]
        public string ID { get; private set; }
        [DataMember]
        public string ObjectType { get; private set; }
        [DataMember]
        public string ParentID { get; private set; }
        public ExtensionDataObject ExtensionData { get; set; }

        public ATVisualObjectInfo(string a_parentID, string a_ID, string a_objectType)
        {
            this.ID = a_ID;
            this.ObjectType = a_objectType;
            this.ParentID = a_parentID;
        }
    }
}
