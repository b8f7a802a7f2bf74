/*
 * Carries one endpoint type's identifier, its resource-backed name and description, and its
 * category. Instances compare alphabetically by name, so lists built by VDEndpointTypes can be
 * sorted.
 */
using System;

using CALBEREL.Atlas.Resource;


namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    /// Describes an endpoint that is available. The client can use this
    /// information to display a useful list of endpoint types, which are 
    /// not hard-coded.
    /// </summary>
    [Serializable]
    public class VDEndpointDescription : System.IComparable
	{
        public VDEndpointDescription(string a_type, ATResourceString a_name, ATResourceString  a_description)
        {
            Type = a_type;
            m_name = a_name;
            m_description = a_description;
            Category = VDEndpointCategory.None;
        }
        
        public VDEndpointDescription(string a_type, ATResourceString a_name, ATResourceString a_description, VDEndpointCategory a_category)
        {
            Type = a_type;
            m_name = a_name;
            m_description = a_description;
            Category = a_category;
        }

		///--------------------------------------------------------
		// members
		public string Type { get; private set; }

        /// <summary>
        /// Name and Description read the resource string's Value on every access rather than
        /// keeping a copy of the text.
        /// </summary>
        public string Name
        {
            get { return m_name.Value; }
        }
        public string Description
        {
            get { return m_description.Value; }
        }
        public VDEndpointCategory Category { get; private set; }

        ///--------------------------------------------------------
        #region IComparable Members
        public override string ToString()
        {
            // Returning Name lets list controls show the endpoint by its name.
            return Name;
        }

        /// <summary>
        /// Orders by Name using string.CompareTo, which is culture-sensitive. obj must be a
        /// non-null VDEndpointDescription, or the cast or the member access throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Name.CompareTo(((VDEndpointDescription)obj).Name);
        }

        #endregion

        #region Privates
        ATResourceString m_description;
        ATResourceString m_name;
        #endregion
    }
}
