/*
 * Settable payload for opening a federation contact request: the request, its federation component
 * model, team-panel origin and owning window.
 */
using System.Windows;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.MessengerArgs
{
    public class OpenFederationContactRequestArgs
    {
        public XPFederationContactRequest Request { get; set; }
        public bool ExecutedFromTeamPanel { get; set; }
        public Window Owner { get; set; }
        public XPComponentFederation Model { get; set; }
    }
}
