using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Data object containing information about the count of all V-Dir relevant licenses.
	/// </summary>
	public class VDLicenseInfo
	{
		/// <summary>
		/// Returns the number of available V-Dir Cards [X-Card] licenses.
		/// </summary>
		public int OfficeLicenseCount { get; set; }

		/// <summary>
		/// Number of V-Dir Cards Plus [X-Card+] licenses.
		/// </summary>
		public int OfficePlusLicenseCount { get; set; }

		/// <summary>
		/// Number of V-Dir AppLink [X-AppLink] licenses.
		/// </summary>
		public int AppLinkLicenseCount { get; set; }

		public VDLicenseInfo(int a_officeLicenseCount, int a_officePlusLicenseCount, int a_appLinkLicenseCount)
		{
            OfficeLicenseCount = a_officeLicenseCount;
            OfficePlusLicenseCount = a_officePlusLicenseCount;
            AppLinkLicenseCount = a_appLinkLicenseCount;
		}

        public int GetAppLinkLicenseCount()
        {
            // AppLink capacity includes Cards Plus licenses, e.g. 3 Plus and 2 AppLink give 5.
            // Plain Cards licenses are not counted.
            return (OfficePlusLicenseCount + AppLinkLicenseCount);
        }

        /// <summary>
        /// Checks the number of all available V-Dir licenses.
        /// </summary>
        /// <returns>True if any V-Dir license is available.</returns>
        public bool HasAnyLicense()
        {
            // Only positive counts qualify, so negative values are treated like zero.
            return OfficeLicenseCount > 0 || OfficePlusLicenseCount > 0 || AppLinkLicenseCount > 0;
        }

		/// <summary>
		/// Compares all available V-Dir licenses with the license count of another VDLicenseInfo.
		/// </summary>
        /// <param name="a_otherInfo">VDLicenseInfo</param>
		/// <returns>True if all license counts are equal.</returns>
		public bool Equals(VDLicenseInfo a_otherInfo)
		{
			// This overload does not override object.Equals or GetHashCode, so == and hash-based
			// collections still compare references.
			if (a_otherInfo == null)
			{
				return false;
			}

            return  OfficeLicenseCount      == a_otherInfo.OfficeLicenseCount &&
                    OfficePlusLicenseCount  == a_otherInfo.OfficePlusLicenseCount &&
                    AppLinkLicenseCount     == a_otherInfo.AppLinkLicenseCount;
		}
	}
}
