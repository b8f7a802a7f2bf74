/*
 * Maps a call forwarding action to its localized label and back for a WPF binding.
 * ProcessForwardingAction picks the label with a switch. ConvertBack compares the bound text with
 * the same resource strings in the same order.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class AUPCallForwardingActionToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (XPServices.IsInDesignMode)
				return "All calls to";
			// Any value that is not a forwarding action, including null, yields null.
			if (!(value is AUPCallForwardingAction))
				return null;
			return ProcessForwardingAction((AUPCallForwardingAction)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string tempReturnValue)
			{
				// Matching is exact against the current resource texts, so text from another
				// culture or with different casing falls through to Off.
				if (tempReturnValue == ResX.Ids_ForwardingConfiguration_ForwardingOff)
					return AUPCallForwardingAction.Off;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_AllCalls)
					return AUPCallForwardingAction.FwdAll;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_InternalCalls)
					return AUPCallForwardingAction.FwdInternal;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_ExternalCalls)
					return AUPCallForwardingAction.FwdExternal;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_DoNotDisturb)
					return AUPCallForwardingAction.DoNotDisturb;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_DoNotChange)
					return AUPCallForwardingAction.NoChange;
			}
			// Non-string input and unmatched text both become Off.
			return AUPCallForwardingAction.Off;
		}
		private static string ProcessForwardingAction(AUPCallForwardingAction forwardingAction)
		{
			switch (forwardingAction)
			{
				case AUPCallForwardingAction.Off:
					return ResX.Ids_ForwardingConfiguration_ForwardingOff;
				case AUPCallForwardingAction.FwdAll:
					return ResX.Ids_ForwardingConfiguration_AllCalls;
				case AUPCallForwardingAction.FwdInternal:
					return ResX.Ids_ForwardingConfiguration_InternalCalls;
				case AUPCallForwardingAction.FwdExternal:
					return ResX.Ids_ForwardingConfiguration_ExternalCalls;
				case AUPCallForwardingAction.DoNotDisturb:
					return ResX.Ids_ForwardingConfiguration_DoNotDisturb;
				case AUPCallForwardingAction.NoChange:
					return ResX.Ids_ForwardingConfiguration_DoNotChange;
			}
			// An enum value with no case here returns null.
			return null;
		}
	}
}
