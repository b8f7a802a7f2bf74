/*
 * Exposes the status control to UI Automation as a focusable combo box whose name follows the
 * owner's agent provider. GetPattern hands out the peer itself for ExpandCollapse, so Expand,
 * Collapse and ExpandCollapseState all act on the owner's IsDropDownOpen. The child list leaves
 * out children that have no visible size.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;


namespace CALBEREL.XPhone.Controls
{
	public class AcdStatusControlAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
	{
		public AcdStatusControlAutomationPeer(AcdStatusControl owner) : base(owner) { }
		protected override string GetClassNameCore()
		{
			return "AcdStatusControl";
		}
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.ComboBox;
		}

		/// <summary>
		/// TD gets the team desk name. ACD and any other value, including a null provider or an
		/// owner that is not an AcdStatusControl, fall back to the ACD name.
		/// </summary>
		protected override string GetNameCore()
		{
			XPAgentProvider? agentProvider = (Owner as AcdStatusControl)?.AgentProvider;
			if (agentProvider == XPAgentProvider.ACD)
			{
				return Resource.ScreenReader_ACDStatusControl;
			}
			else if (agentProvider == XPAgentProvider.TD)
			{
				return Resource.ScreenReader_TeamDeskStatusControl;
			}
			else
			{
				return Resource.ScreenReader_ACDStatusControl;
			}
		}

		protected override string GetHelpTextCore()
		{
			return Resource.ScreenReader_ACDHelp1;
		}

		protected override bool IsKeyboardFocusableCore()
		{
			return true;
		}

		protected override bool HasKeyboardFocusCore()
		{
			return ((AcdStatusControl)Owner).IsKeyboardFocused;
		}

		protected override void SetFocusCore()
		{
			((AcdStatusControl)Owner).Focus();
		}

		/// <summary>
		/// Returning this makes the peer its own expand/collapse provider, so automation clients
		/// reach the Expand, Collapse and ExpandCollapseState members below.
		/// </summary>
		public override object GetPattern(PatternInterface patternInterface)
		{
			if (patternInterface == PatternInterface.ExpandCollapse)
			{
				return this;
			}
			return base.GetPattern(patternInterface);
		}
		/// <summary>
		/// Keeps only children with both width and height above zero, so a 0×20 child is dropped. A
		/// child whose bounds lookup throws is kept. A null list from the base is passed through.
		/// </summary>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			List<AutomationPeer> children = base.GetChildrenCore();
			if (children == null)
			{
				return null;
			}
			var nonEmptyElementList = new List<AutomationPeer>();
			foreach (var element in children)
			{
				try
				{
					var bounds = element.GetBoundingRectangle();
					if (bounds.Width > 0 && bounds.Height > 0)
					{
						nonEmptyElementList.Add(element);
					}
				}
				catch
				{
					nonEmptyElementList.Add(element);
				}
			}
			return nonEmptyElementList;
		}

		public void Expand()
		{
			((AcdStatusControl)Owner).IsDropDownOpen = true;
		}

		public void Collapse()
		{
			((AcdStatusControl)Owner).IsDropDownOpen = false;

		}

		/// <summary>
		/// Read from IsDropDownOpen on every query, so only Collapsed or Expanded is ever reported.
		/// </summary>
		public ExpandCollapseState ExpandCollapseState
		{
			get
			{
				if (!((AcdStatusControl)Owner).IsDropDownOpen)
				{
					return ExpandCollapseState.Collapsed;
				}
				return ExpandCollapseState.Expanded;
			}
		}
	}
}
