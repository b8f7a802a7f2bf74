/*
 * Turns a journal item of unknown type into one screen-reader sentence by looking up its
 * properties by name through reflection. The list control calls Convert directly with each item
 * container's content and sets the result as the item's automation name when it is not empty. The
 * text is built from resource format strings in a fixed order: caller, then time or date, then
 * duration. Any exception during lookup or formatting gives a generic resource string instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Accessibility converter for missed call items to support screen readers
    /// </summary>
    public class MissedCallAccessibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input yields an empty string, which the control treats as nothing to set.
            if (value == null)
                return string.Empty;

            // GetProperty throws when several properties share one name, and GetValue rethrows a
            // getter's exception; the catch below turns both into the generic text.
            try
            {
                // Extract meaningful information from the missed call item for screen readers
                var itemType = value.GetType();
                
                // Try to get properties that might exist on the journal item
                var nameProperty = itemType.GetProperty("Name") ?? 
                                  itemType.GetProperty("DisplayName") ?? 
                                  itemType.GetProperty("ContactName");
                // Each lookup keeps the first name found in the listed order, so Number wins over
                // PhoneNumber when both exist.
                var numberProperty = itemType.GetProperty("Number") ?? 
                                    itemType.GetProperty("PhoneNumber") ?? 
                                    itemType.GetProperty("CallNumber");
                var timeProperty = itemType.GetProperty("Time") ?? 
                                  itemType.GetProperty("CallTime") ?? 
                                  itemType.GetProperty("DateTime");
                var dateProperty = itemType.GetProperty("Date") ?? 
                                  itemType.GetProperty("CallDate");
                var durationProperty = itemType.GetProperty("Duration") ?? 
                                      itemType.GetProperty("CallDuration");

                // Name and number become strings; time, date and duration stay objects so their
                // runtime types can be tested below.
                var name = nameProperty?.GetValue(value)?.ToString();
                var number = numberProperty?.GetValue(value)?.ToString();
                var time = timeProperty?.GetValue(value);
                var date = dateProperty?.GetValue(value);
                var duration = durationProperty?.GetValue(value);

                // Build accessibility-friendly announcement
                var accessibilityText = string.Empty;
                
                // Name wins over number: an item with an empty Name and Number "123" is announced
                // by "123".
                if (!string.IsNullOrEmpty(name))
                {
                    accessibilityText = string.Format(Properties.Resource.ScreenReader_MissedCallFrom, name);
                }
                else if (!string.IsNullOrEmpty(number))
                {
                    accessibilityText = string.Format(Properties.Resource.ScreenReader_MissedCallFrom, number);
                }
                else
                {
                    accessibilityText = Properties.Resource.ScreenReader_MissedCallFromUnknown;
                }

                // Add time information
                if (time is DateTime timeValue)
                {
                    // "t" and "d" are the culture's short time and short date patterns; a call
                    // yesterday at 14:05 gets both fragments, one today only the time.
                    accessibilityText += string.Format(Properties.Resource.ScreenReader_MissedCallAtTime, 
                        timeValue.ToString("t", culture));
                    
                    // Add date if it's not today
                    if (timeValue.Date != DateTime.Today)
                    {
                        accessibilityText += string.Format(Properties.Resource.ScreenReader_MissedCallOnDate, 
                            timeValue.ToString("d", culture));
                    }
                }
                else if (date != null && date is DateTime dateValue)
                {
                    // A separate date property is read only when no DateTime time value was found.
                    accessibilityText += string.Format(Properties.Resource.ScreenReader_MissedCallOnDate, 
                        dateValue.ToString("d", culture));
                }

                // Add call duration if available (for answered calls)
                if (duration != null)
                {
                    // A non-null duration of any type goes to the format string, which renders it
                    // with its own formatting.
                    accessibilityText += string.Format(Properties.Resource.ScreenReader_MissedCallDuration, duration);
                }

                return accessibilityText;
            }
            catch (Exception)
            {
                // Fallback for any errors
                return Properties.Resource.ScreenReader_MissedCallGeneric;
            }
        }

        /// <summary>
        /// The conversion is one-way; UnsetValue tells the binding that no value is written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
