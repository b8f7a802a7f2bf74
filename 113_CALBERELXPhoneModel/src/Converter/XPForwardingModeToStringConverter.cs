/*
 * Maps simple forwarding modes to localized labels and back, so a list of these labels can be
 * bound to a forwarding mode. Convert accepts either a forwarding object or the bare mode.
 * ConvertBack compares a string with the same resources and also unwraps a forwarding object. In
 * the designer a fixed English sample is shown instead of resource text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPForwardingModeToStringConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         if (!XPServices.IsInDesignMode)
         {
            return ProcessForwardingMode(value);
         }

         // Design-time sample only; at run time the text comes from resources.
         return "Call forwarding/protection off";
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         var st = value as string;
         // String equality here is exact and ordinal against the current resource strings, so a
         // label in another language does not match.
         if (st != null)
         {
            if (st == ResX.Ids_ForwardingConfiguration_ForwardingOff)
            {
               return ATTSimpleForwardMode.Off;

            }

            if (st == ResX.Ids_ForwardingConfiguration_AllCalls)
            {
               return ATTSimpleForwardMode.Unconditional;

            }

            if (st == ResX.Ids_ForwardingConfiguration_InternalCalls)
            {
               return ATTSimpleForwardMode.UnconditionalInternal;

            }

            if (st == ResX.Ids_ForwardingConfiguration_ExternalCalls)
            {
               return ATTSimpleForwardMode.UnconditionalExternal;

            }

            if (st == ResX.Ids_ForwardingConfiguration_DoNotDisturb)
            {
               return ATTSimpleForwardMode.DoNotDisturb;

            }

            // The do-not-change label maps back to Unknown, mirroring the forward mapping below,
            // so the pair round-trips.
            if (st == ResX.Ids_ForwardingConfiguration_DoNotChange)
            {
               return ATTSimpleForwardMode.Unknown;
            }

            // Any other string, including an empty one, is read as forwarding off.
            return ATTSimpleForwardMode.Off;
         }

         var forwarding = value as XPForwarding;

         if (forwarding != null)
         {
            return forwarding.ForwardMode;
         }

         // Values that are neither strings nor forwarding objects pass through unchanged.
         return value;
      }

      private static string ProcessForwardingMode(object mode)
      {
         ATTSimpleForwardMode forwardMode;

         var forwarding = mode as XPForwarding;

         if (forwarding != null)
         {
            forwardMode = forwarding.ForwardMode;
         }
         else if (mode is ATTSimpleForwardMode)
         {
            forwardMode = (ATTSimpleForwardMode) mode;
         }
         else
         {
            // Inputs of other types, and modes with no case below, yield null.
            return null;
         }

         switch (forwardMode)
         {
            case ATTSimpleForwardMode.Off:
               return ResX.Ids_ForwardingConfiguration_ForwardingOff;

            case ATTSimpleForwardMode.Unconditional:
               return ResX.Ids_ForwardingConfiguration_AllCalls;

            case ATTSimpleForwardMode.UnconditionalInternal:
               return ResX.Ids_ForwardingConfiguration_InternalCalls;

            case ATTSimpleForwardMode.UnconditionalExternal:
               return ResX.Ids_ForwardingConfiguration_ExternalCalls;

            case ATTSimpleForwardMode.DoNotDisturb:
               return ResX.Ids_ForwardingConfiguration_DoNotDisturb;

            case ATTSimpleForwardMode.Unknown:
               return ResX.Ids_ForwardingConfiguration_DoNotChange;

            default:
               return null;
         }
      }
   }
}
