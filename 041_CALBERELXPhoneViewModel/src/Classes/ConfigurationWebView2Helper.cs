/*
 * Decides whether the web meeting and dashboard features can be offered by combining configuration
 * switches, licensed features and whether WebView2 is available. Each check reads configuration
 * fresh from the master view model's singleton, so nothing is cached between calls. The public and
 * internal checks build on two private predicates: one for meeting enablement and one for
 * dashboard licensing.
 */
using CALBEREL.Dashboard.Client;
using System;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class ConfigurationWebView2Helper
    {
        /// <summary>
        /// Both properties go through the master view model's singleton on each access, so the
        /// helpers always see whatever configuration and logger it currently holds.
        /// </summary>
        private static CALBEREL.XPhone.Model.XPComponentConfiguration Configuration => MasterViewModel.Instance.Configuration;
        private static CALBEREL.Atlas.Log.IATLog Logger => MasterViewModel.Instance.Logger;

        public static bool IsMeetingAvailable()
        {
            // Requires the meeting enablement checks plus a web meeting URL that is neither null
            // nor empty.
            return IsMeetingEnabled() && !string.IsNullOrEmpty(Configuration.CommonServer.UrlWebMeeting);
        }

        internal static bool IsMeetingEnabledButNotAvailable()
        {
            return IsMeetingEnabled() && !WebView2Extensions.IsWebView2Available();
        }

        internal static bool IsDashboardAllowed()
        {
            return IsDashboardEnabled() && WebView2Extensions.IsWebView2Available();
        }

        internal static bool IsDashboardEnabledButNotAvailable()
        {
            return IsDashboardEnabled() && !WebView2Extensions.IsWebView2Available();
        }

        private static bool IsMeetingEnabled()
        {
            var CommonServer = Configuration.CommonServer;
            var workplace = Configuration.Workplace;
            var CollaborationTemplate = Configuration.CollaborationTemplate;
            // All three must hold: the common server switch, the workplace's screensharing feature
            // and the collaboration template switch.
            bool enableWebMeeting = CommonServer.EnableWebMeeting && workplace.HasFeature(CALBEREL.Atlas.License.ATFeature.Screensharing) && CollaborationTemplate.EnableWebMeeting;
            return enableWebMeeting;
        }

        private static bool IsDashboardEnabled()
        {
            try
            {
                // The license is checked before the workplace, and the first missing feature is
                // traced and ends the check.
                if (!Configuration.License.HasFeature(Atlas.License.ATFeature.Dashboard))
                {
                    Logger.TRACE($"No license for dashboard.");
                    return false;
                }

                if (!Configuration.Workplace.HasFeature(Atlas.License.ATFeature.Dashboard))
                {
                    Logger.TRACE($"No workplace for dashboard.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the configuration counts as not enabled, so both
                // dashboard checks return false instead of throwing.
                Logger.WARNING(ex);
                return false;
            }

            return true;
        }
    }
}
