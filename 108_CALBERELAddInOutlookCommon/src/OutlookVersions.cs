/*
 * Holds the Outlook version strings as constants, and a check for whether a given string is one of
 * them.
 */
namespace CALBEREL.AddIn.Outlook.Common
{
    public static class OutlookVersions
    {
        public const string V2010 = "14.0";
        public const string V2013 = "15.0";
        public const string V2016 = "16.0";
        public const string V17 = "17.0";
        public const string V18 = "18.0";
        public const string V19 = "19.0";
        public const string V20 = "20.0";

        /// <summary>
        /// Needs an exact match, so "16.0" is supported while "16" or "16.0.1" is not; null gives
        /// false.
        /// </summary>
        public static bool IsSupportedVersion(string a_version)
        {
            switch (a_version)
            {
                case V2010:
                    return true;
                case V2013:
                    return true;
                case V2016:
                    return true;
                case V17:
                    return true;
                case V18:
                    return true;
                case V19:
                    return true;
                case V20:
                    return true;
            }
            return false;
        }
    }

}
