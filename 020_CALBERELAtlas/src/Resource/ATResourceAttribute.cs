using System;

namespace CALBEREL.Atlas.Resource
{
    /// <summary>
    /// Declares additional DLL for searching resource data.
    /// Each assembly declaration allows for setting a user-defined resource id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ATResourceAttribute : System.Attribute
    {
        /// <summary>
        /// Applied at assembly level and allowed several times, so one assembly can declare several
        /// resource sources, each under its own identifier.
        /// </summary>
        public ATResourceAttribute(string a_resourceIdentifier, string a_satelliteAssemblyBaseName, string a_resourceBaseName)
        {
            // Values are stored as given; none is checked for null or empty.
            m_resourceIdentifier = a_resourceIdentifier;
            m_satelliteAssemblyBaseName = a_satelliteAssemblyBaseName;
            m_resourceBaseName = a_resourceBaseName;
        }

        #region properties

        /// <summary>
        /// The user given resource id.
        /// </summary>
        public string ResourceIdentifier
        {
            get => m_resourceIdentifier;
        }

        /// <summary>
        /// The name of the satellite assembly.
        /// </summary>
        public string SatelliteAssemblyBaseName
        {
            get => m_satelliteAssemblyBaseName;
        }

        /// <summary>
        /// The base name of the resource file.
        /// </summary>
        public string ResourceBaseName
        {
            get => m_resourceBaseName;
        }
        #endregion

        #region private fields

        private string m_satelliteAssemblyBaseName;

        private string m_resourceBaseName;

        private string m_resourceIdentifier;

        #endregion
    }
}
