/*
 * Exposes dashboard settings read from the client template of the MasterViewModel singleton's
 * configuration, plus two feature checks against the license and the workplace. Each getter reads
 * the configuration again on every access, so nothing is cached and changes show up on the next
 * read. Setting keys are lowercased before lookup, and each lookup passes its own default value.
 */
using System;

using CALBEREL.Atlas.License;

namespace CALBEREL.XPhone.ViewModel.Dashboard
{
    public class DashboardConfig
    {
        public string DashboardUrl
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.DashboardUrl;
            }
        }

        public bool DashboardShowBeforePickup
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.DashboardShowBeforePickup;
            }
        }

        public String ClientTag
        {
            get
            {
                // The lowercased key "dashboard.client" is looked up with "XPhoneConnectClient" as
                // the default.
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<String>("Dashboard.Client".ToLower(), "XPhoneConnectClient");
            }
        }

        public bool ForceEmptySearch
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<bool>("Dashboard.ForceEmptySearch".ToLower(), false);
            }
        }

        public bool ForceEmptySearchToast
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<bool>("Dashboard.ForceEmptySearchToast".ToLower(), false);
            }
        }

        public bool ForceCallnoSearch
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<bool>("Dashboard.ForceCallNoSearch".ToLower(), false);
            }
        }

        public bool ForceCallnoSearchToast
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<bool>("Dashboard.ForceCallNoSearchToast".ToLower(), false);
            }
        }

        /// <summary>
        /// Number formats that can be chosen for the call-number settings below, both of which
        /// default to FMT_DISPLAYNUMBERINTERNAL.
        /// </summary>
        public enum DashboardFmtNumber { FMT_DISPLAYNUMBER, FMT_DISPLAYNUMBERINTERNAL, FMT_DISPLAYNUMBERINTERNATIONAL, FMT_GETSEARCHNUMBER, FMT_HASHCODE }

        public DashboardFmtNumber ForceCallnoSearchFmt
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<DashboardFmtNumber>("Dashboard.ForceCallNoSearchFmt".ToLower(), DashboardFmtNumber.FMT_DISPLAYNUMBERINTERNAL);
            }
        }

        public DashboardFmtNumber CallnoFmt
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate.Get<DashboardFmtNumber>("Dashboard.CallnoFmt".ToLower(), DashboardFmtNumber.FMT_DISPLAYNUMBERINTERNAL);
            }
        }

        /// <summary>
        /// Returns 0 or 1 rather than a bool; see GetDashboardAutoActivateInConversations for how
        /// the value is decided.
        /// </summary>
        public int DashboardAutoActivateInConversations
        {
            get
            {
                return GetDashboardAutoActivateInConversations();
            }
        }

        public bool HasDashboardFeature
        {
            get
            {
                return (MasterViewModel.Instance.Configuration.License.HasFeature(ATFeature.Dashboard));
            }
        }

        public bool HasWorkplaceFeature
        {
            get
            {
                // Checks the same Dashboard feature as HasDashboardFeature, but against the
                // workplace instead of the license.
                return (MasterViewModel.Instance.Configuration.Workplace.HasFeature(ATFeature.Dashboard));
            }
        }

        /// <summary>
        /// Uses "Dashboard.ShowPrio" when it is set and falls back to the template's
        /// DashboardAutoActivateInConversations flag otherwise. For example, "3" gives 1, "0" or
        /// "-5" gives 0, and "abc" uses the flag.
        /// </summary>
        private int GetDashboardAutoActivateInConversations()
        {
            int res;
            int iresult;

            // The default is -1000 written as a string and parsed with the same current culture.
            // An unset key therefore parses back to the -1000 sentinel.
            if (int.TryParse(MasterViewModel.Instance.Configuration.ClientTemplate.Get<string>("Dashboard.ShowPrio", ((int)-1000).ToString()), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out iresult))
            {
                // Any value equal to -1000, including one configured explicitly, is treated as
                // unset and uses the flag.
                if (iresult == -1000)
                {
                    res = ((MasterViewModel.Instance.Configuration.ClientTemplate.DashboardAutoActivateInConversations != false) ? 1 : 0);
                }
                else
                {
                    res = (iresult >= 1) ? 1 : 0;
                }
            }
            else
            {
                res = ((MasterViewModel.Instance.Configuration.ClientTemplate.DashboardAutoActivateInConversations != false) ? 1 : 0);
            }

            return res;
        }
    }


}
