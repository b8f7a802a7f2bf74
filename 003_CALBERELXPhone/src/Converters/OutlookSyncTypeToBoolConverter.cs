/*
 * Binds a groupware sync type to one of several radio buttons, each carrying its own sync type as
 * converter parameter. Convert compares text forms, so a button is checked when its parameter's
 * text equals the current value's text.
 */
using System;
using System.Windows.Data;

using CALBEREL.Atlas.UserPresence;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert den <see cref="AUPGroupWareLocalSyncType"/>-Status zu einem bool.
    /// </summary>
    public sealed class OutlookSyncTypeToBoolConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return a_value != null && a_parameter != null && a_value.ToString() == a_parameter.ToString();
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_value is bool)
            {
                bool boolValue = (bool)a_value;

                // Writes back only when the target property is the sync-type enum and the
                // parameter is an enum value rather than text.
                if (a_parameter != null && a_targetType == typeof(AUPGroupWareLocalSyncType) && a_parameter is AUPGroupWareLocalSyncType)
                {
                    switch ((AUPGroupWareLocalSyncType)a_parameter)
                    {
                        case AUPGroupWareLocalSyncType.NoSync:
                            // A checked button yields its own sync type; an unchecked one yields
                            // false, so only the selected button supplies the new value.
                            return boolValue ? (object)AUPGroupWareLocalSyncType.NoSync : false;
                        case AUPGroupWareLocalSyncType.SyncWithMapiOrNotes:
                            return boolValue ? (object)AUPGroupWareLocalSyncType.SyncWithMapiOrNotes : false;
                        case AUPGroupWareLocalSyncType.SyncWithOutlook365:
                            return boolValue ? (object)AUPGroupWareLocalSyncType.SyncWithOutlook365 : false;
                    }
                }
            }

            return false;
        }
    }
}
