using System;

using CALBEREL.Atlas.Resource;


namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Describes an adapter type that is available. The client can use this
    /// information to display a list of adapter types, which are not hard-coded.
    /// </summary>
    [Serializable]
    public class VDAdapterDescription : System.IComparable
    {
        public VDAdapterDescription(string a_type, ATResourceString a_name, ATResourceString a_description)
        {
            Type = a_type;
            m_name = a_name;
            m_description = a_description;
        }

        public string Type { get; private set; }

        public string Name
        {
            get { return m_name.Value; }
        }

        public string Description
        {
            get { return m_description.Value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public int CompareTo(object obj)
        {
            return Name.CompareTo(((VDAdapterDescription)obj).Name);
        }

        ATResourceString m_description;
        ATResourceString m_name;
    }
}
