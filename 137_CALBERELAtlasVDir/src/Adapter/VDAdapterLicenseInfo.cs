using System;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Describes an adapter type and whether it is licensed or not.
    /// </summary>
    [Serializable]
    public class VDAdapterLicenseInfo
    {
        /// <param name="a_type">type of the adapter</param>
        public VDAdapterLicenseInfo( string a_type )
        {
            // An adapter is unlicensed unless stated otherwise.
            Type = a_type;
            IsLicensed = false;
        }

        /// <param name="a_type">type of the adapter</param>
        public VDAdapterLicenseInfo( string a_type, bool a_isLicensed )
        {
            Type = a_type;
            IsLicensed = a_isLicensed;
        }

        /// <summary>
        /// The type of adapter
        /// </summary>
        public string Type { get; protected set; }

        /// <summary>
        /// Indicates if this adapter is licensed
        /// </summary>
        public bool IsLicensed { get; set; }
    }
}
