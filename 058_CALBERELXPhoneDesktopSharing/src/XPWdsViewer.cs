/*
 * Runs the viewing side of desktop sharing for one conversation. AttachSession makes the session
 * forward its messages to HandleMessage. A sharer invitation found there is kept, while reverse
 * connect invitations and web member states go to the conversation's XPWdsSharer. OpenViewerAsync
 * creates the RDPViewer and a WdsViewerStateMachine, which reports back through ConfirmConnecting,
 * CancelConnecting and SendReverseConnectInvitationAsync. Every close path ends in the private
 * CloseViewer, which disconnects the viewer, clears it and the state machine, and tells the
 * session.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Messaging;
using RDPCOMAPILib;

namespace CALBEREL.XPhone.DesktopSharing
{
    /// <summary>
    /// Viewer side of desktop sharing in a conversation: takes the sharer's invitation from the conversation's
    /// desktop sharing session, shows the shared desktop in an RDPViewer (connect, else reverse connect through
    /// WdsViewerStateMachine) and hands reverse connect invitations and web member states on to the sharer.
    /// </summary>
    public class XPWdsViewer : IExtension<XPConversation>
    {
        public enum EnEventParam { StateChanged }

        /// <summary>
        /// Raised when the viewer is created, connected or closed.
        /// </summary>
        public event EventHandler<ATEventArg<EnEventParam>> EvtViewer;

        private readonly object m_sync = new object();
        private XPDesktopSharingSession m_session;
        /// <summary>
        /// Set by a SharerInvitation from another member; cleared by a matching SharerRevoke or by
        /// DetachSession. OpenViewerAsync requires it.
        /// </summary>
        private XPDesktopSharingInvitation m_sharerInvitation;
        /// <summary>
        /// Non-null from OpenViewerAsync until the private CloseViewer clears it; its OpenRunning
        /// and CloseRunning flags back IsOpenRunning and IsCloseRunning.
        /// </summary>
        private WdsViewerStateMachine m_stateMachine;

        public void Attach(XPConversation a_owner) { }
        public void Detach(XPConversation a_owner) { }

        internal static XPWdsViewer Lookup(XPConversation a_conversation)
        {
            // One viewer per conversation, created on first lookup.
            return a_conversation.Extensions.GetOrAddExtension<XPConversation, XPWdsViewer>(() => new XPWdsViewer(a_conversation));
        }

        internal XPWdsViewer(XPConversation a_conversation)
        {
            Conversation = a_conversation;
        }

        #region Properties

        public XPConversation Conversation { get; }

        public RDPViewer RdpViewer { get; private set; }

        /// <summary>
        /// Without a viewer, the getter gives false and the setter drops the value, so each new
        /// viewer starts without the earlier setting.
        /// </summary>
        public bool SmartSizing
        {
            get { return RdpViewer?.SmartSizing ?? false; }
            set { if (RdpViewer != null) RdpViewer.SmartSizing = value; }
        }

        /// <summary>
        /// The desktop size the sharer announced in its invitation.
        /// </summary>
        public Size SharerDesktopSize => m_sharerInvitation?.DesktopSize ?? Size.Empty;

        public bool IsRDPViewerCreated() => RdpViewer != null;

        public bool IsSharerInvitationArrived() => m_sharerInvitation != null;

        public bool IsOpenRunning() => m_stateMachine?.OpenRunning ?? false;

        public bool IsCloseRunning() => m_stateMachine?.CloseRunning ?? false;

        private ATUri OwnEndpointUri => Conversation.Manager.Root.GetComponent<XPComponentChat>().LocalEndpoint;

        #endregion Properties

        #region Session

        public void AttachSession(XPDesktopSharingSession a_session)
        {
            lock (m_sync)
            {
                // Attaching the same session again returns before SetForwardMessages, so
                // HandleMessage is not registered twice; a different session first loses its
                // forwarding.
                if (m_session == a_session)
                    return;
                m_session?.SetForwardMessages(null);
                m_session = a_session;
            }
            WdsLog.DesktopSharing.TRACE("XPWdsViewer.AttachSession for '{0}'", Conversation);
            a_session.SetForwardMessages(HandleMessage);
        }

        public void DetachSession()
        {
            WdsLog.DesktopSharing.TRACE("XPWdsViewer.DetachSession for '{0}'", Conversation);
            // CloseViewer runs while m_session is still set, so the session still gets
            // SetViewerOpened(false, false, null, false).
            CloseViewer(false, true);
            lock (m_sync)
            {
                m_session?.SetForwardMessages(null);
                m_session = null;
                m_sharerInvitation = null;
            }
        }

        /// <summary>
        /// Desktop sharing messages of the conversation: invitations travel inside the member states.
        /// </summary>
        private void HandleMessage(XPChatMessage a_message)
        {
            try
            {
                switch (a_message.BaseMessage.GetMessage())
                {
                    case XPDesktopSharingMemberStates states when states.Invitation != null:
                        HandleInvitation(states.Invitation);
                        break;
                    case XPDesktopSharingWebMemberState webMemberState:
                        // The sharer's task is handed to ATCSServices.Forget instead of being
                        // awaited, so HandleMessage returns without waiting for it.
                        ATCSServices.Forget(Conversation.Manager.GetWdsSharer().HandleArrivedWebMemberStateAsync(Conversation, webMemberState));
                        break;
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("XPWdsViewer.HandleMessage '{0}'. Exception: {1}", a_message, ex);
            }
        }

        private void HandleInvitation(XPDesktopSharingInvitation a_invitation)
        {
            WdsLog.DesktopSharing.TRACE("XPWdsViewer.HandleInvitation '{0}'", a_invitation);
            switch (a_invitation.InvitationType)
            {
                case XPDesktopSharingInvitation.EnInvitationType.ReverseConnectInvitation:
                    Conversation.Manager.GetWdsSharer().HandleArrivedInvitation(Conversation, a_invitation);
                    break;

                case XPDesktopSharingInvitation.EnInvitationType.SharerInvitation:
                    // Our own invitation comes back with the states sent to all members.
                    if (a_invitation.SenderUri == OwnEndpointUri)
                        return;
                    // A newer sharer invitation replaces the stored one; the session learns that
                    // the sender is the current sharer and has an invitation available.
                    m_sharerInvitation = a_invitation;
                    m_session?.SetCurrentSharerForDsStates(a_invitation.SenderUri, "Called by XPWdsViewer.HandleInvitation.SharerInvitation");
                    m_session?.SetInvitationAvailable(a_invitation.SenderUri);
                    RaiseStateChanged();
                    break;

                case XPDesktopSharingInvitation.EnInvitationType.SharerRevoke:
                    // Only a revoke whose connection string matches the stored invitation counts;
                    // a revoke of an older or unknown invitation is ignored.
                    if (m_sharerInvitation == null || m_sharerInvitation.ConnectionString != a_invitation.ConnectionString)
                        return;
                    m_sharerInvitation = null;
                    CloseViewer(true, true);
                    m_session?.SetInvitationAvailable();
                    break;
            }
        }

        #endregion Session

        #region Open, close

        public async Task OpenViewerAsync(ATCommandId a_commandId)
        {
            WdsLog.DesktopSharing.TRACE("XPWdsViewer.OpenViewerAsync({0}) for '{1}'", a_commandId, Conversation);

            // Copied to a local, so a revoke arriving during the open cannot change the invitation
            // between this check and StartConnectingAsync.
            var invitation = m_sharerInvitation;
            if (invitation == null)
                throw new InvalidOperationException("No invitation of a sharer arrived.");
            if (IsRDPViewerCreated() || IsOpenRunning())
                throw new InvalidOperationException("The viewer is already open.");

            RdpViewer = new RDPViewer();
            // These handlers forward to m_stateMachine, which is set next; until then they find
            // null and do nothing.
            RdpViewer.OnConnectionEstablished += RdpViewer_OnConnectionEstablished;
            RdpViewer.OnConnectionFailed += RdpViewer_OnConnectionFailed;
            RdpViewer.OnConnectionTerminated += RdpViewer_OnConnectionTerminated;

            // OpenRunning stays true until ConfirmConnecting clears it or CloseViewer drops the
            // state machine.
            m_stateMachine = new WdsViewerStateMachine(this, OwnEndpointUri) { OpenRunning = true };
            RaiseStateChanged();

            try
            {
                await m_stateMachine.StartConnectingAsync(invitation.ConnectionString).ContinueWithThreadPool(false);
            }
            catch (Exception)
            {
                CloseViewer(true, true);
                throw;
            }
        }

        /// <summary>
        /// Closes the viewer. a_bResetOnHold: the viewer was closed for good (not only hidden);
        /// a_bChangeDirection: it is closed because this side starts sharing.
        /// </summary>
        public void CloseViewer(bool a_bFirePropertyChanged, bool a_bResetOnHold, bool a_bChangeDirection = false)
        {
            // For example, CloseViewer(true, true) calls the private overload with (true, false,
            // null): a_bResetOnHold true becomes onHold false, and a false flag becomes null.
            CloseViewer(a_bFirePropertyChanged, a_bResetOnHold ? false : (bool?)null, a_bChangeDirection ? true : (bool?)null);
        }

        /// <summary>
        /// Closes the viewer but keeps the invitation, so the presentation can be opened again.
        /// </summary>
        public void HidePresentationArea()
        {
            // The nullable cast selects the private overload, so here onHold is true, a value the
            // public overload never passes.
            CloseViewer(true, true, (bool?)null);
        }

        private void CloseViewer(bool a_bFirePropertyChanged, bool? a_bIsViewerOnHold, bool? a_bIsChangeDirection)
        {
            // Both are read into locals because the finally block clears the fields while the old
            // instances are still needed.
            var stateMachine = m_stateMachine;
            var rdpViewer = RdpViewer;
            if (stateMachine != null)
            {
                // CloseRunning stays true for the whole close, so IsCloseRunning reports it and
                // RdpViewer_OnConnectionTerminated does not start a second close.
                stateMachine.CloseRunning = true;
                stateMachine.CancelConnecting();
            }

            try
            {
                if (rdpViewer != null)
                {
                    rdpViewer.OnConnectionEstablished -= RdpViewer_OnConnectionEstablished;
                    rdpViewer.OnConnectionFailed -= RdpViewer_OnConnectionFailed;
                    rdpViewer.OnConnectionTerminated -= RdpViewer_OnConnectionTerminated;
                    rdpViewer.Disconnect();
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("XPWdsViewer.CloseViewer for '{0}'. Exception: {1}", Conversation, ex);
            }
            finally
            {
                // The fields are cleared even when Disconnect throws, so the next OpenViewerAsync
                // passes its already-open check.
                RdpViewer = null;
                m_stateMachine = null;
                if (stateMachine != null)
                    stateMachine.CloseRunning = false;
            }

            // This runs after the fields are cleared, so IsRDPViewerCreated is already false when
            // the session and EvtViewer are told.
            m_session?.SetViewerOpened(false, a_bIsViewerOnHold, a_bIsChangeDirection, a_bFirePropertyChanged);
            RaiseStateChanged();
        }

        #endregion Open, close

        #region State machine callbacks

        internal void ConfirmConnecting()
        {
            // Clears OpenRunning but keeps the state machine, so a later termination by the sharer
            // still finds it and closes the viewer.
            if (m_stateMachine != null)
                m_stateMachine.OpenRunning = false;
            m_session?.SetViewerOpened(true, false, null);
            RaiseStateChanged();
        }

        internal void CancelConnecting(string a_message)
        {
            WdsLog.DesktopSharing.WARNING("XPWdsViewer.CancelConnecting for '{0}': {1}", Conversation, a_message);
            CloseViewer(true, true);
            // The error text goes to the MvvmLight messenger under MessengerToken.ShowError only
            // after the viewer is closed.
            Messenger.Default.Send(a_message, MessengerToken.ShowError);
        }

        /// <summary>
        /// Sends the viewer's reverse connect invitation to the sharer whose invitation is open.
        /// </summary>
        internal async Task SendReverseConnectInvitationAsync(XPDesktopSharingInvitation a_invitation, string a_sharerConnectionString)
        {
            var sharerInvitation = m_sharerInvitation;
            // Same match as for a revoke: if the state machine's connection string is no longer
            // the stored invitation's, the call throws and nothing is sent.
            if (sharerInvitation == null || sharerInvitation.ConnectionString != a_sharerConnectionString)
                throw new InvalidOperationException("The invitation of the sharer is no longer valid.");

            // The states carry the sharer's URI and the reverse connect invitation, the shape
            // HandleMessage takes apart on arrival.
            var memberStates = new XPDesktopSharingMemberStates(sharerInvitation.SenderUri) { Invitation = a_invitation };
            await Conversation.Manager.Root.GetComponentThrow<XPComponentChat>().SendDesktopSharingMessageAsync(Conversation, memberStates).ContinueWithThreadPool(false);
        }

        /// <summary>
        /// Events that arrive after CloseViewer cleared m_stateMachine are dropped by the null
        /// check.
        /// </summary>
        private void RdpViewer_OnConnectionEstablished() => m_stateMachine?.OnConnectionEstablished();

        private void RdpViewer_OnConnectionFailed() => m_stateMachine?.OnConnectionFailed();

        private void RdpViewer_OnConnectionTerminated(int a_discReason, int a_extendedInfo)
        {
            WdsLog.DesktopSharing.TRACE("XPWdsViewer: connection terminated for '{0}', reason={1}, info={2}", Conversation, a_discReason, a_extendedInfo);
            // Ending the connection this side started is done in CloseViewer; here the sharer ended it.
            if (m_stateMachine != null && !m_stateMachine.CloseRunning)
                CloseViewer(true, true);
        }

        private void RaiseStateChanged()
        {
            // ?.Invoke reads the event once, and the listeners run on the thread that changed the
            // state.
            EvtViewer?.Invoke(this, new ATEventArg<EnEventParam>(EnEventParam.StateChanged));
        }

        #endregion State machine callbacks
    }
}
