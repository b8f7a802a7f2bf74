using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Filters MAPI Profiles which are created by te SPI
    /// </summary>
    public class CLTMAPIProfileFilter
    {
        //vdmapitoolprof is the profile used by the VDMAPITOOL
        public const string FilterVDirProfileNamePrefix = "vd";
        public const string FilterVDirMapiToolProfilePrefix = "vdmapitool";
        public const string FilterVDirStartupProfilePrefix = "vdstartupprofile";
        public const string FilterVDirStartupProfileMarker = "mapistartupprofile";

        public const string FilterCalendarSync = "xphonecalendarsync";

        /// <summary>
        /// Filter out all VDir related profiles so that they will not be shown in the ProfileSelection page
        /// </summary>
        public static List<MAPIProfile> Filter(List<MAPIProfile> a_src)
        {
            // A null list gives an empty list, never null, so callers can iterate directly.
            if (null == a_src) return new List<MAPIProfile>();

            return filter(a_src);
        }


        // The MAPI Name of the profile used by the SPI, filter these profiles from the user profile selection
        private static List<MAPIProfile> filter(List<MAPIProfile> srcList)
        {
            if (null == srcList) return null;

            List<MAPIProfile> returnList = new List<MAPIProfile>();

            if (srcList.Count < 1) return returnList;

            foreach (MAPIProfile profile in srcList)
            {
                MAPIProfile newProfile = filter(profile);
                if (null != newProfile)
                    returnList.Add(newProfile);
            }

            return returnList;
        }

        /// <summary>
        /// Returns null for profiles that must be hidden: no name, names starting with vdprof,
        /// vdmapitool or vdstartupprofile, names starting with vd that contain mapistartupprofile,
        /// and names starting with xphonecalendarsync.
        /// </summary>
        private static MAPIProfile filter(MAPIProfile src)
        {
            if (null == src) return null;

            if (String.IsNullOrEmpty(src.ProfileName)) return null;

            // Compared in lower case, so a name like VDProf1 is hidden as well as vdprof1.
            string name = src.ProfileName.ToLower();

            // The vd-specific checks only run when the name starts with vd; the startup marker is
            // ignored in names without that prefix.
            if (name.StartsWith(FilterVDirProfileNamePrefix))
            {
                if (name.StartsWith("vdprof")) return null;

                if (name.StartsWith(FilterVDirMapiToolProfilePrefix)) return null;

                if (name.StartsWith(FilterVDirStartupProfilePrefix)) return null;

                if (name.Contains(FilterVDirStartupProfileMarker)) return null;
            }

            if (name.StartsWith(FilterCalendarSync)) return null;

            return src;
        }
    }
}
