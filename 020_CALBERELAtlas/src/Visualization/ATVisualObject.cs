/*
 * Serves as the abstract base for visualization objects. It holds identity and naming fields, an
 * action list fetched from an action manager, and a flag that decides whether GetObjectData writes
 * that list. GetObjectData uses reflection to walk the class hierarchy and writes each field under
 * a type-qualified key. Subclasses supply the object type, the action manager name, cloning and
 * the container test. AddActionInfos must run before GetActionInfo or GetActionInfoByMenuID,
 * because both read the list, which starts out null.
 */
using System.Runtime.Serialization;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace CALBEREL.Atlas.Visualization
{
	[DataContractAttribute()]
    public abstract class ATVisualObject : IATVisualObject, IExtensibleDataObject
    {
        [DataContractAttribute()]
        public enum ResourceType
        {
            [EnumMemberAttribute()]
            All = 0,
            [EnumMemberAttribute()]
            Resources = 1,
            [EnumMemberAttribute()]
            Container = 2
        }

        [DataMemberAttribute()]
        protected ATVisualActionInfoCollection  m_actionInfos;
        [DataMemberAttribute()]
        protected bool                          m_actionInfosVisible;
        [DataMemberAttribute()]
        protected string                        m_description;
        [DataMemberAttribute()]
        protected string                        m_id;
        [DataMemberAttribute()]
        protected string                        m_moduleID;
        [DataMemberAttribute()]
        protected string                        m_name;
        [DataMemberAttribute()]
        protected string                        m_parentid;

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject              ExtensionData { get; set; }

        [DataMemberAttribute()]
        public object                           ObjectData { get; set; }

        public IATVisualActionInfoCollection ActionInfos
        {
            get
            {
                return m_actionInfos;
            }
        }

        public string Description
        {
            get
            {
                return m_description;
            }
        }

        public string ID
        {
            get
            {
                return m_id;
            }
        }

        public string ModuleID
        {
            get
            {
                return m_moduleID;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public string ParentID
        {
            get
            {
                return m_parentid;
            }
        }

        public abstract string ActionManagerName { get; set; }
        
        public abstract string ObjectType { get; set; }

        /// <summary>
        /// Protected constructor, invalid guidValue
        /// </summary>
        protected ATVisualObject()
        {
            // The object starts with no action list and with actions visible; the name and
            // description are empty strings, and the parent and module IDs are null.
            m_actionInfos = null;
            m_actionInfosVisible = true;
            m_description = String.Empty;
            m_id = Guid.Empty.ToString();
            m_moduleID = null;
            m_name = String.Empty;
            m_parentid = null;

            this.ObjectData = null;
        }

        public ATVisualObject(string a_name, string a_description, string a_parentid, string a_id)
            : this()
        {
			// The name, description and ID must be non-null, but the parent ID may be null; the
			// module ID is not set here and stays null.
			if (a_name == null) throw new System.ArgumentNullException("a_name");
			if (a_description == null) throw new System.ArgumentNullException("a_description");
			if (a_id == null) throw new System.ArgumentNullException("a_id");

            m_parentid = a_parentid;
            m_name = a_name;
            m_description = a_description;
            m_id = a_id;
        }

        public abstract IATVisualObject Clone();
        public abstract bool IsContainer();

        protected void AddActionInfos(IATVisualActionManager a_actionManager, object a_objectInfo)
        {
            // Replaces any existing list with the manager's result for this object's ID and
            // ObjectType; the cast throws InvalidCastException unless the manager returns an
            // ATVisualActionInfoCollection.
            m_actionInfos = (ATVisualActionInfoCollection)a_actionManager.GetActionInfos(this.ID, this.ObjectType, a_objectInfo);
        }

        public ATVisualActionInfo GetActionInfo(string a_name)
        {
            // Looks up the action by ActionID, ignoring case, through the collection's string
            // indexer, and returns null when no action matches.
            return m_actionInfos[a_name];
        }

        public ATVisualActionInfo GetActionInfoByMenuID(int menuSystemID)
        {
            return m_actionInfos.GetByMenuID(menuSystemID);
        }

        /// <summary>
        /// At each level, from the runtime type up to System.Object, every instance field visible
        /// from that level is written under the level's full type name plus the field name.
        /// Inherited protected fields such as m_name are therefore written once per level, each
        /// under a different key.
        /// </summary>
        public void GetObjectData (SerializationInfo info, StreamingContext context)
        {
            Type t = this.GetType();
            do
            {
                FieldInfo[] fi = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);

                if ((fi != null) && (fi.Length > 0))
                {
                    foreach (FieldInfo fieldinfo in fi)
                    {
                        // Hiding only blanks the list in this output; the field keeps its value,
                        // so ShowActionInfos makes the list appear again.
                        if ((fieldinfo.Name == "m_actionInfos") && (m_actionInfosVisible == false))
                        {
                            info.AddValue(t.FullName + "." + fieldinfo.Name, null);
                        }
                        else
                        {
                            object value = fieldinfo.GetValue(this);
                            if (value == null)
                            {
                                info.AddValue(t.FullName + "." + fieldinfo.Name, null);                                
                            }
                            else
                            {
                                // Non-null values are recorded with their runtime type, not the
                                // field's declared type.
                                info.AddValue(t.FullName + "." + fieldinfo.Name, value, value.GetType());
                            }
                        }
                    }
                }
                t = t.BaseType;
            }
            while (t != null);
        }

        /// <summary>
        /// This affects only GetObjectData; the list stays reachable through ActionInfos and the
        /// lookup methods.
        /// </summary>
        public void HideActionInfos()
        {
            m_actionInfosVisible = false;
        }

        public void ShowActionInfos()
        {
            m_actionInfosVisible = true;
        }

        public object Visit(IATVisualVisitor a_visitor, object a_param)
        {
            // The visitor receives this object and the caller's parameter, and its return value is
            // passed back unchanged.
            return a_visitor.Visit(this, a_param);
        }
    }


}
