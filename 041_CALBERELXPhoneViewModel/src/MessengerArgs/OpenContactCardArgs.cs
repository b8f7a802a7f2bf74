/*
 * Settable payload for opening a contact card: its model, team-panel origin and owning window.
 */
using CALBEREL.XPhone.Model;
using System.Windows;

namespace CALBEREL.XPhone.ViewModel.MessengerArgs
{
    public class OpenContactCardArgs
    {
        public XPContactCard Model { get; set; }
        public bool ExecutedFromTeamPanel { get; set; }
        public Window Owner { get; set; }
    }
}
