/*
 * Represents an M365 group as an access path with path type M365 and ACE type M365Group. The id
 * becomes Key, and the constructor's display name fills both Name and DisplayName. AppConfig and
 * Search are plain stored values.
 */
using System;

namespace CALBEREL.Atlas.VDir.Security
{
    [Serializable]
    public class VDAccessM365Path : IVDAccessPath
    {
        private AccessPathSearch m_search;
        private VDM365AppConfig m_appConfig;

        public AccessPathType PathType => AccessPathType.M365;

        public VDACEType ACEType => VDACEType.M365Group;

        public string Name { get; private set; }

        public string Key { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Leaves Key, Name and DisplayName null; their setters are private, so nothing outside can
        /// fill them later.
        /// </summary>
        public VDAccessM365Path()
        {

        }

        public VDAccessM365Path(string id, string displayName)
        {
            Key = id;
            Name = displayName;
            DisplayName = displayName;
        }

        /// <summary>
        /// Always false, because the entry is treated as a group.
        /// </summary>
        public bool IsUser()
        {
            return false;
        }

        /// <summary>
        /// Needed when the user wants to filter M365 users from a specific tenant
        /// </summary>
        public VDM365AppConfig AppConfig
        {
            get => m_appConfig;
            set => m_appConfig = value;
        }

        public AccessPathSearch Search
        {
            get => m_search;
            set => m_search = value;
        }
    }
}
