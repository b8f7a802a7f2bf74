using System;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    /// Describes an endpoint type and whether it is licensed or not.
    /// </summary>
    [Serializable]
    public class VDEndpointLicenseInfo
    {
        /// <param name="a_type">type of the endpoint</param>
        public VDEndpointLicenseInfo( string a_type )
        {
            // An endpoint is unlicensed unless stated otherwise.
            Type = a_type;
            IsLicensed = false;
        }

        /// <param name="a_type">type of the endpoint</param>
        public VDEndpointLicenseInfo( string a_type, bool a_isLicensed )
        {
            Type = a_type;
            IsLicensed = a_isLicensed;
        }

        /// <summary>
        /// The type of endpoint
        /// </summary>
        public string Type { get; protected set; }

        /// <summary>
        /// Indicates if this endpoint is licensed
        /// </summary>
        public bool IsLicensed { get; set; }
    }
}
