/*
 * Shows a call-forwarding action as its entry in the AUPCallForwarding description table, or as
 * the enum's own name when the table has none; any other value passes through unchanged, and
 * conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPCallForwardingActionToStringConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         if (value is AUPCallForwardingAction)
         {
            return AUPCallForwarding.ForwardingDescriptionsEx.TryGetValue((AUPCallForwardingAction) value , out var rv) ? rv.ToString() : value.ToString();
         }

         return value;
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }
   }
}
