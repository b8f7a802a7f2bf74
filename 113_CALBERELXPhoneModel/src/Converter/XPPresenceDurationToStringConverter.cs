/*
 * Formats presence durations for display. Status durations go through AUPPeriodHelper, DateTime
 * values become 24-hour "HH:mm" text, strings stay as they are and any other value passes through
 * unchanged; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPPresenceDurationToStringConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         if (value is AUPStatusDurations)
         {
            return AUPPeriodHelper.GetDurationFormat((AUPStatusDurations) value , true);
         }

         if (value is DateTime)
         {
            // Hours and minutes only, each with a leading zero, so nine in the evening shows as
            // 21:00.
            return ((DateTime) value).ToString("HH:mm");
         }

         if (value is string)
         {
            return value.ToString();
         }

         return value;
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }
   }
}
