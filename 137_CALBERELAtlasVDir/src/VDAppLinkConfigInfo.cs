using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Represents the configuration of the AppLink including the availability of the license and all available application-tags.
    /// </summary>
    [DataContract]
    public class VDAppLinkConfigInfo
    {
        /// <summary>
        /// True, if the V-Dir license is available for AppLink.
        /// </summary>
        [DataMember]
        public bool IsAppLinkLicenseAvailable { get; private set; }
        /// <summary>
        /// A list of available application-tags which can be associated to a V-Dir mapping.
        /// </summary>
        [DataMember]
        public List<string> AvailableApplicationTags { get; private set; }

        /// <summary>
        /// The list reference is stored as passed, not copied, so later changes by the caller show
        /// through AvailableApplicationTags. Null is accepted.
        /// </summary>
        public VDAppLinkConfigInfo(bool a_isAppLinkLicenseAvailable, List<string> a_availableApplicationTags)
        {
            IsAppLinkLicenseAvailable = a_isAppLinkLicenseAvailable;
            AvailableApplicationTags = a_availableApplicationTags;
        }

    }
}
