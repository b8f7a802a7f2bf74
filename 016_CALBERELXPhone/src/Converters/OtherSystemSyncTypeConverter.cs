/*
 * Converts a Teams sync type to its integer value for the view and converts integers back to the
 * enum.
 */
using CALBEREL.Atlas.UserPresence;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class OtherSystemSyncTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AUPMsTeamsSyncType syncType;
            // Parsing the ToString form accepts both member names and numeric strings. Null, or
            // anything that cannot be parsed, becomes 0.
            if (Enum.TryParse(value?.ToString(), out syncType))
                return (int)syncType;

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only an int headed for an AUPMsTeamsSyncType target is converted. Anything else,
                // and any exception, yields null.
                if (targetType == typeof(AUPMsTeamsSyncType) && value is int)
                {
                    var intValue = (int)value;
                    var syncTypeValues = Enum.GetValues(typeof(AUPMsTeamsSyncType)).Cast<AUPMsTeamsSyncType>();
                    // Values below the smallest defined member are rejected. Values at or above it
                    // are parsed as numbers without being checked against the defined members.
                    if (intValue >= (int)syncTypeValues.Min())
                    {
                        AUPMsTeamsSyncType syncType;
                        if (Enum.TryParse(value?.ToString(), out syncType))
                            return syncType;
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
    }
}
