/*
 * Maps license features to fixed labels that are not localized. Features without a case and values
 * that are not features fall back to their ToString, and null stays null. ConvertBack hands the
 * value back unchanged.
 */
using CALBEREL.Atlas.License;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class LicenseFeatureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ATFeature)
            {
                // The switch has no default, so an unmatched feature drops out of it to the
                // ToString fallback below.
                switch ((ATFeature)value)
                {
                    case ATFeature.CtiAndTeamPanel:
                        return "CTI";
                    case ATFeature.VDirBasic:
                        return "Contacts";
                    case ATFeature.Conference:
                        return "Meetings";
                    case ATFeature.Presence:
                        return "Presence/Presence-Synchronization";
                    case ATFeature.LoginByMobileClients:
                        return "MobileApp";
                    case ATFeature.WebMeetings:
                        return "Web-Meetings";
                    case ATFeature.TeamPanelWindow:
                        return "Team-Panel";
                    case ATFeature.TeamDesk:
                        // The embedded newline splits this label over two lines wherever the text
                        // element honours line breaks.
                        return "TeamDesk \nAnalytics";

                }
            }
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
