using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// AutomationPeer for CtrlJournal to provide accessibility information to screen readers.
    /// </summary>
    public class CtrlJournalAutomationPeer : UserControlAutomationPeer
    {
        public CtrlJournalAutomationPeer(CtrlJournal owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            // The class name is the control's type name, so UI Automation tools can tell this
            // journal apart from other user controls.
            return nameof(CtrlJournal);
        }

        protected override string GetNameCore()
        {
            return Properties.Resource.ScreenReader_JournalControl;
        }

        protected override string GetHelpTextCore()
        {
            return Properties.Resource.ScreenReader_JournalControlHelp;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Pane ensures that both name and helpText are announced by screen readers.
            return AutomationControlType.Pane;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer does not implement ItemContainer itself, so that pattern and all
            // other patterns come from the base peer.
            return base.GetPattern(patternInterface);
        }
    }
}
