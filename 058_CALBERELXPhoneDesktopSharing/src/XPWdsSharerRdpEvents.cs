/*
 * Wires the eight RdpSharer events of XPWdsSharer to their handlers and removes them again. Each
 * handler added in RegisterRdpSharerEvents has its matching removal in DeregisterRdpSharerEvents,
 * so a new event needs a line in both.
 */
namespace CALBEREL.XPhone.DesktopSharing
{
    public partial class XPWdsSharer
    {
        /// <summary>
        /// Connects the RdpSharer callbacks to their handlers; must run before the session is opened.
        /// </summary>
        private void RegisterRdpSharerEvents()
        {
            // RdpSharer is used here without a null check, so it has to exist when this runs.
            RdpSharer.OnAttendeeConnected += RdpSharer_OnAttendeeConnected;
            RdpSharer.OnAttendeeDisconnected += RdpSharer_OnAttendeeDisconnected;
            RdpSharer.OnAttendeeUpdate += RdpSharer_OnAttendeeUpdate;
            RdpSharer.OnControlLevelChangeRequest += RdpSharer_OnControlLevelChangeRequest;
            RdpSharer.OnError += RdpSharer_OnError;
            RdpSharer.OnConnectionTerminated += RdpSharer_OnConnectionTerminated;
            RdpSharer.OnConnectionFailed += RdpSharer_OnConnectionFailed;
            RdpSharer.OnConnectionEstablished += RdpSharer_OnConnectionEstablished;
        }

        /// <summary>
        /// Removes the handlers again; does nothing without an RdpSharer.
        /// </summary>
        private void DeregisterRdpSharerEvents()
        {
            // The property is read once, so the null check and all eight removals act on the same
            // instance.
            var rdpSharer = RdpSharer;
            if (rdpSharer == null)
                return;

            rdpSharer.OnAttendeeConnected -= RdpSharer_OnAttendeeConnected;
            rdpSharer.OnAttendeeDisconnected -= RdpSharer_OnAttendeeDisconnected;
            rdpSharer.OnAttendeeUpdate -= RdpSharer_OnAttendeeUpdate;
            rdpSharer.OnControlLevelChangeRequest -= RdpSharer_OnControlLevelChangeRequest;
            rdpSharer.OnError -= RdpSharer_OnError;
            rdpSharer.OnConnectionTerminated -= RdpSharer_OnConnectionTerminated;
            rdpSharer.OnConnectionFailed -= RdpSharer_OnConnectionFailed;
            rdpSharer.OnConnectionEstablished -= RdpSharer_OnConnectionEstablished;
        }
    }
}
