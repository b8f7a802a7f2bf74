/*
 * UI Automation peer for CtrlAppointments. It reports a fixed class name, a name and help text
 * from resources, and the Pane control type. It answers the ItemContainer pattern with itself, and
 * its FindItemByProperty scans the peer's child peers in order.
 */
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.View.Views;

public class CtrlAppointmentsAutomationPeer : UserControlAutomationPeer, IItemContainerProvider
{
	public CtrlAppointmentsAutomationPeer(CtrlAppointments owner)
		: base(owner)
	{
	}

	protected override string GetClassNameCore()
	{
		return "CtrlAppointments";
	}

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

	public override object GetPattern(PatternInterface patternInterface)
	{
		if (patternInterface == PatternInterface.ItemContainer)
		{
			return this;
		}
		return base.GetPattern(patternInterface);
	}

	/// <summary>
	/// Matching starts after startAfter, and that peer itself is skipped; if startAfter is not
	/// among the children, null is returned. A propertyId of 0 matches the first candidate, and
	/// only Name and AutomationId are compared, so other property ids never match. For example,
	/// with children A, B and C, startAfter A and Name "C", it skips A, rejects B and returns C.
	/// </summary>
	IRawElementProviderSimple IItemContainerProvider.FindItemByProperty(IRawElementProviderSimple startAfter, int propertyId, object value)
	{
		var children = GetChildren();
		if (children == null)
		{
			return null;
		}
		AutomationPeer startPeer = startAfter != null ? PeerFromProvider(startAfter) : null;
		bool started = startPeer == null;
		foreach (AutomationPeer child in children)
		{
			if (!started)
			{
				started = child == startPeer;
				continue;
			}
			if (propertyId == 0
				|| (propertyId == AutomationElementIdentifiers.NameProperty.Id && Equals(child.GetName(), value))
				|| (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id && Equals(child.GetAutomationId(), value)))
			{
				return ProviderFromPeer(child);
			}
		}
		return null;
	}
}
