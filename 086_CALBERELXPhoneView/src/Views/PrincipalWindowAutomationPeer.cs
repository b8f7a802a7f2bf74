/*
 * Supplies UI Automation data for a Principal window: a fixed class name, a title and help text
 * from resource strings, the Window control type, and a child list trimmed to elements that occupy
 * screen space. UI Automation clients read these values through the WindowAutomationPeer
 * overrides.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace CALBEREL.XPhone.View.Views
{
    public class PrincipalWindowAutomationPeer : WindowAutomationPeer
    {
        public PrincipalWindowAutomationPeer(Principal owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "PrincipalWindow";
        }

        protected override string GetNameCore()
        {
            return CALBEREL.XPhone.Properties.Resource.Application_Title;
        }

        protected override string GetHelpTextCore()
        {
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_PrincipalMainWindowHelp;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // The Window pattern, like every other pattern, is answered by the base class.
            return base.GetPattern(patternInterface);
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore();
            // A null list from the base is passed straight through, so the window still reports no
            // children.
            if (children == null)
            {
                return null;
            }

            List<AutomationPeer> filteredChildren = new List<AutomationPeer>();
            foreach (AutomationPeer child in children)
            {
                try
                {
                    Rect bounds = child.GetBoundingRectangle();
                    // Children with a zero or negative size are dropped, so a collapsed element
                    // with 0x0 bounds is hidden from automation clients.
                    if (bounds.Width > 0 && bounds.Height > 0)
                    {
                        filteredChildren.Add(child);
                    }
                }
                catch
                {
                    // If the bounds cannot be read, the child is kept rather than hidden.
                    filteredChildren.Add(child);
                }
            }
            return filteredChildren;
        }
    }
}
