/*
 * Presents PresenceStatusControl to UI Automation as a combo box that screen readers can expand
 * and collapse. The name comes from the control's display text, with a resource string as
 * fallback, and focus queries and requests go straight to the owner. Expand, Collapse and
 * ExpandCollapseState all read or write the owner's IsDropDownOpen, so the peer keeps no state of
 * its own. Children are reported only when they have a visible size.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;
using System.Windows;

namespace CALBEREL.XPhone.Controls
{
    public class PresenceStatusControlAutomationPeer : FrameworkElementAutomationPeer,
        IExpandCollapseProvider
    {
        public PresenceStatusControlAutomationPeer(PresenceStatusControl owner) : base(owner) { }

        protected override string GetClassNameCore()
        {
            return "PresenceStatusControl";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ComboBox;
        }

        protected override string GetNameCore()
        {
            // The resource string is used when Owner is not a PresenceStatusControl or its
            // DisplayText is null.
            return (Owner as PresenceStatusControl)?.DisplayText ?? XPhone.Properties.Resource.ScreenReader_PresenceStatusControl;
        }

        protected override string GetHelpTextCore()
        {
            return XPhone.Properties.Resource.ScreenReader_PresenceStatusControlHelp;
        }

        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        protected override bool HasKeyboardFocusCore()
        {
            return ((PresenceStatusControl)Owner).IsKeyboardFocused;
        }
        protected override void SetFocusCore()
        {
            ((PresenceStatusControl)Owner).Focus();
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returning this lets automation clients call the IExpandCollapseProvider members
            // below on the same peer.
            if (patternInterface == PatternInterface.ExpandCollapse)
                return this;
            return base.GetPattern(patternInterface);
        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> baseChildren = base.GetChildrenCore();
            // A null list from the base passes through unchanged rather than becoming an empty
            // list.
            if (baseChildren == null)
                return null;

            List<AutomationPeer> filtered = new List<AutomationPeer>();
            foreach (AutomationPeer child in baseChildren)
            {
                try
                {
                    Rect bounds = child.GetBoundingRectangle();
                    // A child that is, say, 0 wide and 20 high fails this test and is left out of
                    // the automation tree.
                    if (bounds.Width > 0 && bounds.Height > 0)
                    {
                        filtered.Add(child);
                    }
                }
                catch
                {
                    // A child whose bounds cannot be read is kept rather than hidden.
                    filtered.Add(child);
                }
            }
            return filtered;
        }
        #region IExpandCollapseProvider Members

        public void Expand()
        {
            ((PresenceStatusControl)Owner).IsDropDownOpen = true;
        }
        public void Collapse()
        {
            ((PresenceStatusControl)Owner).IsDropDownOpen = false;
        }

        public ExpandCollapseState ExpandCollapseState
        {
            get
            {
                // Only Expanded or Collapsed is ever reported, never PartiallyExpanded or
                // LeafNode.
                return ((PresenceStatusControl)Owner).IsDropDownOpen ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
            }
        }
        #endregion IExpandCollapseProvider Members
    }
}
