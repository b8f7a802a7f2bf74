using System;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model.Converter
{
	/// <summary>
	/// Maps call-forwarding choices to their localized option texts and back for a selection list.
	/// </summary>
	public sealed class AUPCallForwardingActionToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (XPServices.IsInDesignMode)
				return "All calls to";
			// A value of any other type gives null, which displays as nothing.
			if (!(value is AUPCallForwardingAction))
				return null;
			return ProcessForwardingAction((AUPCallForwardingAction)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string tempReturnValue)
			{
				// Comparison is against the current localized text, so a string from another
				// language matches nothing.
				if (tempReturnValue == ResX.Ids_ForwardingConfiguration_ForwardingOff)
					return AUPCallForwardingAction.SetForwarding_Reject;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_AllCalls)
					return AUPCallForwardingAction.SetForwarding_AlwaysForward;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_InternalCalls)
					return AUPCallForwardingAction.SetForwarding_BusyInternalForward;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_ExternalCalls)
					return AUPCallForwardingAction.SetForwarding_BusyExternalForward;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_DoNotDisturb)
					return AUPCallForwardingAction.SetForwarding_DoNotDisturb;
				else if (tempReturnValue == ResX.Ids_ForwardingConfiguration_DoNotChange)
					return AUPCallForwardingAction.DoNotChange;
			}
			// Any string that is not recognized, or any value that is not a string, means
			// forwarding off.
			return AUPCallForwardingAction.SetForwarding_Reject;
		}
		private static string ProcessForwardingAction(AUPCallForwardingAction forwardingAction)
		{
			switch (forwardingAction)
			{
				case AUPCallForwardingAction.SetForwarding_Reject:
					return ResX.Ids_ForwardingConfiguration_ForwardingOff;
				case AUPCallForwardingAction.SetForwarding_AlwaysForward:
					return ResX.Ids_ForwardingConfiguration_AllCalls;
				case AUPCallForwardingAction.SetForwarding_BusyInternalForward:
					return ResX.Ids_ForwardingConfiguration_InternalCalls;
				case AUPCallForwardingAction.SetForwarding_BusyExternalForward:
					return ResX.Ids_ForwardingConfiguration_ExternalCalls;
				case AUPCallForwardingAction.SetForwarding_DoNotDisturb:
					return ResX.Ids_ForwardingConfiguration_DoNotDisturb;
				case AUPCallForwardingAction.DoNotChange:
					return ResX.Ids_ForwardingConfiguration_DoNotChange;
			}
			// Reached only for enum values without a case, which display as nothing.
			return null;
		}
	}
}
