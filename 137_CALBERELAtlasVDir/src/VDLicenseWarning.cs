using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Represents a license warning which informs the user about inconsistent mapping information.
    /// </summary>
    public class VDLicenseWarning
    {
        /// <summary>
        /// Returns or sets a warning name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Returns or sets an endpoint type.
        /// </summary>
        public string EndpointType { get; set; }

        /// <summary>
        /// Returns or sets a warning info text.
        /// </summary>
        public ATResourceString InfoText { get; set; }
    }
}
