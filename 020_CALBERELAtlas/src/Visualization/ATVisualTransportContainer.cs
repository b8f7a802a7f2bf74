/*
 * Carries visual resources as a data-contract container, built empty, around a single child
 * object, or around a whole resource collection. Every constructor passes the same fixed type name
 * to the base, and SetObjectType can overwrite it afterwards. Cloning runs in two steps:
 * CloneWithoutResources copies the base fields and gives the copy an empty collection, then Clone
 * puts the original's collection in and copies the page counters.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A container for transport
    /// </summary>
	[DataContract]
	public class ATVisualTransportContainer : ATVisualResourceContainer
	{
        /// <summary>
        /// count of available pages
        /// </summary>
        [DataMember]
        private int m_availablePages = 1;

        /// <summary>
        /// count of available pages
        /// </summary>
        public int AvailablePages
        {
            get { return this.m_availablePages; }
            // No range check: the field starts at 1, and any value, including zero or a negative
            // one, is stored as given.
            set { this.m_availablePages = value; }
        }

        /// <summary>
        /// Create empty ATVisualTransportContainer
        /// </summary>
        public ATVisualTransportContainer() : base("", "", "", "", "ATVisualTransportContainer") 
        {
        }

        public void SetObjectType(string a_objectType)
        {
            m_objectType = a_objectType;
        }

        public ATVisualTransportContainer(ATVisualObject a_object) : base("", "", "", "", "ATVisualTransportContainer")
		{
			this.AddChildResource(a_object);
        }

        public ATVisualTransportContainer(ATVisualResourceCollection a_collection) : base("", "", "", "", "ATVisualTransportContainer")
        {
            // Assigns the given collection directly instead of adding its entries one at a time as
            // children.
            this.m_resources = a_collection;
        }

        public override IATVisualObject Clone()
        {
            ATVisualTransportContainer clone = this.CloneWithoutResources() as ATVisualTransportContainer;
            // Replaces the empty collection from CloneWithoutResources with the original's own
            // collection.
            clone.m_resources = this.m_resources;
            clone.AvailablePages = this.AvailablePages;
            clone.SelectedPage = this.SelectedPage;
            return clone;
        }

        public override IATVisualObject CloneWithoutResources()
        {
            ATVisualTransportContainer clone = new ATVisualTransportContainer();
            clone.m_name = this.m_name;
            clone.m_objectType = this.m_objectType;
            clone.m_description = this.m_description;
            clone.m_actionInfos = this.m_actionInfos;
            clone.m_id = this.m_id;
            clone.m_parentid = this.m_parentid;
            clone.m_actionManagerName = this.m_actionManagerName;
            clone.m_moduleID = this.m_moduleID;
            clone.m_resources = new ATVisualResourceCollection();

            // Object data that implements the extended interface is cloned through its own Clone;
            // any other object data is assigned to the copy as the same value.
            IATVisualResourceExtDatas extData = this.ObjectData as IATVisualResourceExtDatas;
            if (extData != null)
            {
                clone.ObjectData = extData.Clone();
            }
            else
            {
                clone.ObjectData = this.ObjectData;
            }
            return clone;
        }
    }
}
