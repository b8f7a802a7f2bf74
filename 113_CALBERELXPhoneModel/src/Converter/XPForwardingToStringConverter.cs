/*
 * Describes a forwarding for display: follow-me state comes first, otherwise the mode label
 * followed by the forwarding target. The bound value must be a tuple whose first item is the
 * forwarding; its second string item is not read here. A converter parameter of "short" cuts the
 * target down to its description.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPForwardingToStringConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         if (!XPServices.IsInDesignMode)
         {
            // Any value that is not exactly this tuple type becomes null and produces an empty
            // string.
            return ProcessForwardingMode(value as Tuple<XPForwarding , string> , parameter as string);
         }

         return "All internal calls to 257";
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }

      private static string ProcessForwardingMode(Tuple<XPForwarding , string> forwarding , string parameter)
      {
         if (forwarding != null)
         {
            // Item1 must not be null. A follow-me forwarding is reported only as on or off, with
            // no target.
            if (forwarding.Item1.IsFollowMe)
            {
               return forwarding.Item1.ForwardMode == ATTSimpleForwardMode.Off ? ResX.Ids_ForwardingConfiguration_FollowMeOff : ResX.Ids_ForwardingConfiguration_FollowMeOn;
            }

            switch (forwarding.Item1.ForwardMode)
            {
               // Unknown, and any mode without a case, fall through to the empty string.
               case ATTSimpleForwardMode.Unknown:
                  // no need to display anything
                  break;

               case ATTSimpleForwardMode.Off:
                  return ResX.Ids_ForwardingConfiguration_ForwardingOff;

               case ATTSimpleForwardMode.DoNotDisturb:
                  return ResX.Ids_ForwardingConfiguration_DoNotDisturb;

               case ATTSimpleForwardMode.Unconditional:
                  return string.Format("{0} {1}" , ResX.Ids_ForwardingConfiguration_AllCalls , GetForwardingNumber(forwarding.Item1.ForwardNumber , parameter));

               case ATTSimpleForwardMode.UnconditionalInternal:
                  return string.Format("{0} {1}" , ResX.Ids_ForwardingConfiguration_InternalCalls , GetForwardingNumber(forwarding.Item1.ForwardNumber , parameter));

               case ATTSimpleForwardMode.UnconditionalExternal:
                  return string.Format("{0} {1}" , ResX.Ids_ForwardingConfiguration_ExternalCalls , GetForwardingNumber(forwarding.Item1.ForwardNumber , parameter));
            }
         }

         return string.Empty;
      }

      private static string GetForwardingNumber(XPCallNumber number , string parameter)
      {
         if (number != null)
         {
            if (!string.IsNullOrWhiteSpace(number.Description))
            {
               // When a description exists, "short" gives just the description and any other
               // parameter gives description and number joined by " | "; without a description,
               // only the display number is shown.
               return parameter == "short" ? number.Description : string.Format("{0} | {1}" , number.Description , number.DisplayNumber);
            }

            return number.DisplayNumber;
         }

         return string.Empty;
      }
   }
}
