using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.View.Views;

/// <summary>
/// Reports the appointments control as a Pane with a fixed class name, name and help text.
/// </summary>
public class CtrlAppointmentsAutomationPeer : UserControlAutomationPeer
{
	public CtrlAppointmentsAutomationPeer(CtrlAppointments owner)
		: base(owner)
	{
	}

	protected override string GetClassNameCore()
	{
		return "CtrlAppointments";
	}

	/// <summary>
	/// Returns the resource name, not the AutomationProperties.Name that AnnounceToScreenReader
	/// sets temporarily.
	/// </summary>
	protected override string GetNameCore()
	{
		return Resource.ScreenReader_AppointmentsControl;
	}

	protected override string GetHelpTextCore()
	{
		return Resource.ScreenReader_AppointmentsControlHelp;
	}

	protected override AutomationControlType GetAutomationControlTypeCore()
	{
		return AutomationControlType.Pane;
	}

	/// <summary>
	/// ItemContainer is answered with this peer itself, and every other pattern is left to the base
	/// peer.
	/// </summary>
	public override object GetPattern(PatternInterface patternInterface)
	{
		if (patternInterface == PatternInterface.ItemContainer)
		{
			return this;
		}
		return base.GetPattern(patternInterface);
	}
}
