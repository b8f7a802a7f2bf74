/*
 * Runs the local sharing side of a desktop-sharing session on the Windows Desktop Sharing RDP API,
 * with one instance per conversation manager handed out by Lookup. OpenSharerAsync attaches a
 * conversation under m_syncAttach, hooks property handlers and RDP events, opens an RDP session on
 * a rectangle of one screen and sends a sharer invitation to the conversation. CloseSharerAsync
 * reverses these steps, sends a revoke and releases the session; media disconnects, session-closed
 * notifications and CloseSessionAsync all end in it. RDP attendee events, web meeting member
 * messages and chat member state changes update m_AttendeeCollection, and most of them then resend
 * the attendee states unless ClosedByChangeDirection is set. Interactive control is handed out
 * only by SetCtrlLevel, while attendee requests can only lower or keep their level.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.GUI.Windows.Screen;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Messaging;
using RDPCOMAPILib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Diagnostics;
using System.ServiceModel;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.Atlas.IM;

namespace CALBEREL.XPhone.DesktopSharing
{
    public partial class XPWdsSharer : IExtension<XPConversationManager>
    {
        // manager which has created the XPWdsSharer
        readonly XPConversationManager m_conversationManager;

        /// <summary>
        /// Waits for the web meeting RDP proxy attendee after a reverse-connect request:
        /// ObserveAttendee starts it with a timeout, RdpSharer_OnAttendeeConnected stops it when
        /// the proxy connects, and both OpenSharerAsync and CloseSharerAsync reset it.
        /// </summary>
        readonly WdsSharerConnectionObserver m_connectionObserver;

        /// <summary>
        /// Performance tracing helper; each open and close stops it, OpenSharerAsync restarts it
        /// only when the PerformanceObserverEnabled setting is 1 and DebugHigh logging is on, and
        /// RDP event handlers add trace points.
        /// </summary>
        readonly WdsPerformanceObserver m_performanceObserver;

        /// <summary>
        /// Attendee bookkeeping shared by all handlers: RDP attendees keyed by their RDP attendee
        /// Id, the sharer's own endpoint under key -1, and web attendees by URI. Keys of 0 or more
        /// index RdpSharer.Attendees, so every loop over CollectionRdp checks for a non-negative
        /// key before touching the COM collection.
        /// </summary>
        readonly WdsAttendeeCollection m_AttendeeCollection;

        /// <summary>
        /// Dispatches property changes to the handlers registered in the constructor; the
        /// conversation and its desktop-sharing members are added as strong sources while sharing,
        /// and CloseSharerAsync clears all sources.
        /// </summary>
        readonly ATPropertyObserver PropertyObserver;
        /// <summary>
        /// Guards attach and detach: Conversation, OwnerWindow, SharerInvitation,
        /// ClosedByChangeDirection and the release of RdpSharer change together under this lock in
        /// OpenSharerAsync and CloseSharerAsync. Awaited work runs outside the lock.
        /// </summary>
        readonly object m_syncAttach;

        /// <summary>
        /// Receives Enqueue(true) whenever a web attendee is removed; the queue passes what it
        /// collected to OnOnDequeueEvents as a list, and only the fact that a batch arrived is
        /// used, not the bool values.
        /// </summary>
        readonly ATEventQueue<bool> m_eventQueue;

        /// <summary>
        /// Carries the screen being shared to handlers of EvtOpenWindow, which OpenSharerAsync
        /// raises once the RDP session is open and the invitation exists.
        /// </summary>
        public class OpenSharerWindowEventArgs : EventArgs
        {
            public OpenSharerWindowEventArgs(ScreenInfo a_sharedScreenInfo)
            {
                SharedScreenInfo = a_sharedScreenInfo;
            }

            public ScreenInfo SharedScreenInfo { get; private set; }
        }

        /// <summary>
        /// Raised by OpenSharerAsync as its last setup step; a handler that throws sends
        /// OpenSharerAsync into its rollback.
        /// </summary>
        public event EventHandler<XPWdsSharer.OpenSharerWindowEventArgs> EvtOpenWindow;
        /// <summary>
        /// Raised by CloseSharerAsync in a finally block after RdpSharer.Close, so it fires even
        /// when closing the RDP session throws.
        /// </summary>
        public event EventHandler EvtCloseWindow;
        /// <summary>
        /// Raised by OpenSharerAsync before the sharer window opens; once it returns,
        /// bDesktopWallpaperRemoved is set so a later open failure raises
        /// EvtDesktopWallpaperRestore.
        /// </summary>
        public event EventHandler EvtDesktopWallpaperRemove;
        /// <summary>
        /// Raised on open failure after a removal, and by CloseSharerAsync once, with a second
        /// attempt in its finally block when the first raise did not complete.
        /// </summary>
        public event EventHandler EvtDesktopWallpaperRestore;

        public delegate bool CurrentColorChangedEventHandler(object sender, bool e);
        /// <summary>
        /// Invoked by UpdateColorSharerBars with true when an attendee has just connected, or
        /// otherwise with whether CountRdp exceeds 1; the bool the handler returns is not used.
        /// </summary>
        public event CurrentColorChangedEventHandler EvtCurrentColorConnected;

        public void Detach(XPConversationManager a_owner) { }
        public void Attach(XPConversationManager a_owner) { }

        /// <summary>
        /// Returns the sharer stored in the manager's extensions and creates it on first use, so
        /// every caller for one manager shares the same instance and its session state.
        /// </summary>
        internal static XPWdsSharer Lookup(XPConversationManager a_manager)
        {
            return a_manager.Extensions.GetOrAddExtension<XPConversationManager, XPWdsSharer>(
                () => new XPWdsSharer(a_manager));
        }

        #region Constructor, Destructor

        internal XPWdsSharer(XPConversationManager a_conversationManager)
        {
            m_syncAttach = new object();
            m_conversationManager = a_conversationManager;

            m_connectionObserver = new WdsSharerConnectionObserver();

            m_performanceObserver = new WdsPerformanceObserver();

            m_AttendeeCollection = new WdsAttendeeCollection();

            // A session starts detached; OpenSharerAsync treats a non-null Conversation as a
            // sharer that is already running.
            RdpSharer = null;
            SharerInvitation = null;
            Conversation = null;
            OwnerWindow = null;
            DetachAndCloseRunning = false;
            ClosedByChangeDirection = false;
            IsAppBarVisible = false;

            // The queue is set up and wired to OnOnDequeueEvents before any handler can call
            // Enqueue on it.
            m_eventQueue = new ATEventQueue<bool>();
            m_eventQueue.EventCollectionTime = 1000;
            m_eventQueue.Enabled = true;
            m_eventQueue.OnDequeueEvents += OnOnDequeueEvents;

            PropertyObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default);

            // A media-state change of an observed conversation closes the sharer when the attached
            // conversation disconnects.
            PropertyObserver.RegisterHandler<XPConversation>(
                XPConversation.MediaStateProperty, OnConversationMediaStateChanged);

            // When the conversation's DesktopSharing session object changes, MonitorMembers
            // attaches the session-closed and members-changed handlers to the new session.
            PropertyObserver.RegisterHandler<XPConversation>(
                XPConversation.DesktopSharingProperty, (s, c) => { MonitorMembers(s.DesktopSharing); });

            // Member state transitions drive invitations: a member turning Active gets the
            // invitation, a member turning Gone is removed and may close the sharer.
            PropertyObserver.RegisterHandler<IMDesktopSharingMember>(
                IMChatMemberBase.StateProperty, (s, c) => { OnDsChatMemberStateChanged(s, c); });

            // An endpoint change is replayed through the state handler with the current state as
            // both old and new value; OnDsChatMemberStateChanged acts only when the two differ, so
            // this path ends after its trace.
            PropertyObserver.RegisterHandler<IMDesktopSharingMember>(
                IMChatMemberBase.EndpointsProperty, (s, c) =>
                {
                    OnDsChatMemberStateChanged(s, new PropertyChangedEventArgs<IMChatState>(
                        IMChatMemberBase.StateProperty, s.State, s.State));
                });

            // All handlers are registered before CompleteRegistration; sources are added later in
            // OpenSharerAsync and HandleDsChatMembersChanged.
            PropertyObserver.CompleteRegistration();
        }

        /// <summary>
        /// Resends the attendee states to the whole conversation once per dequeued batch. It blocks
        /// on Wait, so a failed send arrives as an AggregateException and is only logged.
        /// </summary>
        private void OnOnDequeueEvents(List<bool> a_eventDatas)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE(
                    "XPWdsSharer.OnOnDequeueEvents: Conversation '{0}', ClosedByChangeDirection={1}, DetachAndCloseRunning={2}",
                    new object[] { Conversation, ClosedByChangeDirection, DetachAndCloseRunning });

                // During a close by change of direction no states are sent, the same rule the
                // attendee handlers follow.
                if (!ClosedByChangeDirection)
                {
                    var confirmer = SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null);
                    confirmer.Wait();
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "XPWdsSharer.OnOnDequeueEvents: Exception: {0}", new object[] { ex });
            }
        }


        #endregion Constructor, Destructor

        #region Properties

        /// <summary>
        /// The Windows Desktop Sharing session; non-null from its creation in OpenSharerAsync until
        /// ReleaseRdpSharerObject. CheckMemberForCtrlLevel and ResetCtrlLevel read null as no
        /// sharer running.
        /// </summary>
        private RDPSession RdpSharer { get; set; }
        private Window OwnerWindow { get; set; }
        /// <summary>
        /// Created after RdpSharer.Open; its ConnectionString goes into every sharer invitation.
        /// CloseSharerAsync sets it to null early, and the member handlers then stop sending
        /// invitations.
        /// </summary>
        private IRDPSRAPIInvitation SharerInvitation { get; set; }
        /// <summary>
        /// The attached conversation; non-null exactly while a session is open, and compared by
        /// reference to decide whether events and messages concern this sharer.
        /// </summary>
        internal XPConversation Conversation { get; set; }
        /// <summary>
        /// Re-entrancy flag for CloseSharerAsync; a call made while a close is running returns
        /// right after its tracing.
        /// </summary>
        private bool DetachAndCloseRunning { get; set; }
        /// <summary>
        /// True only while a close by change of direction runs; attendee handlers then skip
        /// resending states and CloseSharerAsync skips the revoke. Reset to false at the end of
        /// open and close.
        /// </summary>
        private bool ClosedByChangeDirection { get; set; }

        /// <summary>
        /// Screen chosen in OpenSharerAsync; the edge and size properties below derive the shared
        /// rectangle from its PhysicalMonitorArea and task bar.
        /// </summary>
        private ScreenInfo SharedScreenInfo { get; set; }

        /// <summary>
        /// On OS major version 10 or higher the left edge moves in by 4 pixels unless a
        /// non-auto-hide task bar sits on the left; older versions use the monitor edge. Example:
        /// monitor X=0 with a bottom task bar gives 4, with a visible left task bar gives 0.
        /// </summary>
        private int SharedScreenInfoLeft
        {
            get
            {
                if (Environment.OSVersion.Version.Major >= 10)
                {
                    if ((SharedScreenInfo.TaskBarInfo.AutoHide == false) &&
                        (SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Left))
                        return SharedScreenInfo.PhysicalMonitorArea.X;
                    else
                        return SharedScreenInfo.PhysicalMonitorArea.X + 4;
                }
                else
                {
                    return SharedScreenInfo.PhysicalMonitorArea.X;
                }
            }
        }

        /// <summary>
        /// Same rule for the top edge: Y=0 with a bottom task bar gives 4, with a visible top task
        /// bar gives 0, and before version 10 it is always Y.
        /// </summary>
        private int SharedScreenInfoTop
        {
            get {
                if (Environment.OSVersion.Version.Major >= 10)
                {
                    if ((SharedScreenInfo.TaskBarInfo.AutoHide == false) &&
                        (SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Top))
                        return SharedScreenInfo.PhysicalMonitorArea.Y;
                    else
                        return SharedScreenInfo.PhysicalMonitorArea.Y + 4;
                }
                else
                {
                    return SharedScreenInfo.PhysicalMonitorArea.Y;
                }
            }
        }

        /// <summary>
        /// Right and bottom are left or top plus width or height, so they inherit the insets. For a
        /// 1920x1080 monitor at 0,0 with a visible bottom task bar on version 10: left 4, top 4,
        /// width 1912, height 1076, right 1916, bottom 1080.
        /// </summary>
        private int SharedScreenInfoRight { get { return SharedScreenInfoLeft + SharedScreenInfoWidth; } }

        private int SharedScreenInfoBottom { get { return SharedScreenInfoTop + SharedScreenInfoHeight; } }

        /// <summary>
        /// On version 10 or higher the width loses 8 pixels, or only 4 when a non-auto-hide task
        /// bar is on the left or right. Example at X=0, 1920 wide: a left task bar gives left 0,
        /// width 1916, right 1916; a right task bar gives left 4, width 1916, right 1920.
        /// </summary>
        private int SharedScreenInfoWidth
        {
            get
            {
                if (Environment.OSVersion.Version.Major >= 10)
                {
                    if (SharedScreenInfo.TaskBarInfo.AutoHide == false)
                    {
                        if ((SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Left) ||
                            (SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Right))
                            return SharedScreenInfo.PhysicalMonitorArea.Width - 4;
                    }
                    return SharedScreenInfo.PhysicalMonitorArea.Width - 8;                    
                }
                else
                {
                    return SharedScreenInfo.PhysicalMonitorArea.Width;
                }
            }
        }

        /// <summary>
        /// Height follows the same rule for a top or bottom task bar. Width and height are also the
        /// size every sharer invitation reports, with a zero origin.
        /// </summary>
        private int SharedScreenInfoHeight
        {
            get
            {
                if (Environment.OSVersion.Version.Major >= 10)
                {
                    if (SharedScreenInfo.TaskBarInfo.AutoHide == false)
                    {
                        if ((SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Top) ||
                            (SharedScreenInfo.TaskBarInfo.Position == TaskBarPositions.Bottom))
                            return SharedScreenInfo.PhysicalMonitorArea.Height - 4;
                    }
                    return SharedScreenInfo.PhysicalMonitorArea.Height - 8;                    
                }
                else
                {
                    return SharedScreenInfo.PhysicalMonitorArea.Height;
                }
            }
        }

        #endregion Properties

        #region Helpers

        /// <summary>
        /// Drops the RDP session; only below OS major version 10 is the COM reference released with
        /// Marshal.ReleaseComObject. RdpSharer is null afterwards even when the release throws, so
        /// callers can treat the session as gone.
        /// </summary>
        private void ReleaseRdpSharerObject()
        {
            try
            {
                if (RdpSharer == null)
                    return;

                if (Environment.OSVersion.Version.Major < 10)
                {
                    Marshal.ReleaseComObject(RdpSharer);
                }

                RdpSharer = null;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "Cannot release RdpSharer object. Exception: {0}", new object[] { ex });
                RdpSharer = null;
            }
        }

        /// <summary>
        /// Sends one member-states message for the whole conversation through the chat component,
        /// with a_invitation attached when given: a sharer invitation, a revoke, or null for a
        /// plain state update. Returns without sending when no conversation is attached or the
        /// attendee collection is empty. a_sharerUri is only logged. Errors are logged and
        /// rethrown, so awaiting callers see them.
        /// </summary>
        private async Task SendAttendeeStatesToAllAsync(ATUri a_sharerUri, XPDesktopSharingInvitation a_invitation)
        {
            try
            {
                // Conversation is copied once so a close clearing it during the await still sends
                // through the conversation read here.
                var conversation = Conversation;
                if (conversation == null)
                    return;

                var attendees = m_AttendeeCollection;
                if ((attendees == null) || (attendees.Count == 0))
                {
                    WdsLog.DesktopSharing.TRACE(
                        "SendAttendeeStatesToAllAsync: Cannot send, m_AttendeeCollection is empty", null);
                    return;
                }

                var memberStates = attendees.GetMemberStates();
                memberStates.Invitation = a_invitation;

                WdsLog.DesktopSharing.TRACE(
                    () => string.Format("SendAttendeeStatesToAllAsync: Sharer '{0}'\n{1}", a_sharerUri, memberStates));

                // Only a SharerInvitation sets the flag passed to SendDesktopSharingMessageAsync;
                // revokes and plain updates pass false.
                bool isSharerInvitation = (a_invitation != null) &&
                    (a_invitation.InvitationType == XPDesktopSharingInvitation.EnInvitationType.SharerInvitation);

                await conversation.Manager.Root.GetComponentThrow<XPComponentChat>().SendDesktopSharingMessageAsync(
                    conversation, memberStates, isSharerInvitation).ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "SendAttendeeStatesToAllAsync: Exception: {0}", new object[] { ex });
                throw;
            }
        }

        /// <summary>
        /// Sends one states snapshot, built before the loop, with the invitation attached, to each
        /// member of a_members in turn. Per-member failures are swallowed in
        /// SendAttendeeStatesToMemberAsync, so one failing member does not stop the rest.
        /// </summary>
        private async Task SendAttendeeStatesAsync(ATUri a_sharerUri, XPDesktopSharingInvitation a_invitation, IEnumerable<IMDesktopSharingMember> a_members)
        {
            try
            {
                if (Conversation == null)
                    return;

                var attendees = m_AttendeeCollection;
                if ((attendees == null) || (attendees.Count == 0))
                {
                    WdsLog.DesktopSharing.TRACE(
                        "SendAttendeeStatesAsync: Cannot send, m_AttendeeCollection is empty", null);
                    return;
                }

                var memberStates = attendees.GetMemberStates();
                memberStates.Invitation = a_invitation;

                // a_members can be a lazy LINQ query, as HandleDsChatMembersChanged passes a
                // Where, so its filter is evaluated while this loop runs.
                foreach (var member in a_members)
                {
                    WdsLog.DesktopSharing.TRACE(
                        () => string.Format("SendAttendeeStatesAsync: Sharer '{0}' sends states and invitation to member '{1}'\n'{2}'",
                            a_sharerUri, member, a_invitation));

                    await SendAttendeeStatesToMemberAsync(memberStates, member).ContinueWithThreadPool(false);
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "SendAttendeeStatesAsync: Exception: '{0}'", new object[] { ex });
                throw;
            }
        }

        /// <summary>
        /// Sends the states as a system message only to a member whose state is Active at this
        /// moment; any other state ends with a trace, and a send error is logged instead of thrown.
        /// </summary>
        private async Task SendAttendeeStatesToMemberAsync(XPDesktopSharingMemberStates a_memberStates, IMDesktopSharingMember a_member)
        {
            try
            {
                if (a_member.State != IMChatState.Active)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "SendAttendeeStatesToMemberAsync: Send to member canceled '{0}'", new object[] { a_member });
                    return;
                }

                WdsLog.DesktopSharing.TRACE(
                    "SendAttendeeStatesToMemberAsync: Send to member '{0}'", new object[] { a_member });

                await a_member.SendMessageToAsync(a_memberStates, IMMessageFlags.SystemMessage).ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "SendAttendeeStatesToMemberAsync: Exception: '{0}'", new object[] { ex });
            }
        }

        private Task SendAliveAsync(ATUri a_sharerUri)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// For each desktop-sharing member with a valid endpoint, terminates every RDP attendee
        /// recorded under that endpoint and removes the web attendee with that URI; a successful
        /// web removal queues a batched states resend. Returns early without a conversation,
        /// attendees or RDP session, and logs instead of throwing.
        /// </summary>
        private void RemoveMembersFromRdpSession(ATUri a_sharerUri, IEnumerable<IMChatMemberBase> a_members)
        {
            try
            {
                if (Conversation == null)
                    return;

                var attendees = m_AttendeeCollection;
                if ((attendees == null) || (attendees.Count == 0))
                    return;

                if (RdpSharer == null)
                    return;

                WdsLog.DesktopSharing.TRACE(
                    "RemoveMembersFromRdpSession: Sharer '{0}'", new object[] { a_sharerUri });

                foreach (var chatMember in a_members)
                {
                    var dsMember = chatMember as IMDesktopSharingMember;
                    if (dsMember == null)
                        continue;

                    var endpointUri = dsMember.Endpoint;
                    if ((endpointUri == null) || !endpointUri.IsValid)
                        continue;

                    WdsLog.DesktopSharing.TRACE(
                        "RemoveMembersFromRdpSession: Member '{0}'", new object[] { dsMember });

                    // Termination errors are caught per member, so the web attendee is still
                    // removed and the next member still handled.
                    try
                    {
                        foreach (var attendeeEntry in attendees.CollectionRdp)
                        {
                            // Key -1 is the sharer's own entry and has no RdpSharer.Attendees
                            // item, hence the non-negative check; several entries with the same
                            // URI are all terminated.
                            if ((attendeeEntry.Value.AttendeeUri == endpointUri) && (attendeeEntry.Key >= 0))
                            {
                                RdpSharer.Attendees[attendeeEntry.Key].TerminateConnection();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WdsLog.DesktopSharing.ERROR(
                            "RemoveMembersFromRdpSession: RDP-Member exception: {0}", new object[] { ex });
                    }

                    if (m_AttendeeCollection.RemoveWebAttendee(endpointUri))
                    {
                        // start timer which resets the control levels of all attendees
                        m_eventQueue.Enqueue(true);
                    }
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "RemoveMembersFromRdpSession: Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Returns the chat component's local endpoint, or null when the lookup throws;
        /// OpenSharerAsync and the invitation and member handlers treat null as an error.
        /// </summary>
        private ATUri GetOwnEndpointUri()
        {
            try
            {
                return m_conversationManager.Root.GetComponent<XPComponentChat>().LocalEndpoint;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "Cannot get own endpoint Uri. Exception: {0}", new object[] { ex });
            }

            return null;
        }

        #endregion Helpers

        #region Events and Event handlers

        /// <summary>
        /// Monitors, if a member has been added or removed and reacts.
        /// </summary>
        private void MonitorMembers(XPDesktopSharingSession a_session)
        {
            // Hooks this sharer's closed and members-changed handlers onto the session; a null
            // session is only logged, and its members stay unmonitored until DesktopSharing
            // changes again.
            if (a_session != null)
            {
                WdsLog.DesktopSharing.TRACE(
                    "XPWdsSharer.MonitorMembers for session {0}",
                    new object[] { a_session });

                a_session.SetHandlerSessionClosed(HandleDsSessionClosed);

                a_session.SetHandlerMembersChanged(HandleDsChatMembersChanged);
            }
            else
            {
                WdsLog.DesktopSharing.WARNING(
                    "XPWdsSharer.MonitorMembers, session is null", null);
            }
        }

        /// <summary>
        /// Handles a state change of another desktop-sharing member: a transition to Gone removes
        /// it from the RDP session and may close the sharer, a transition to Active sends it the
        /// current invitation and states. Own member changes go to HandleSelfDsChatStateChanged. As
        /// an async void handler it catches and logs everything, its own argument checks included.
        /// </summary>
        private async void OnDsChatMemberStateChanged(IMDesktopSharingMember a_member, PropertyChangedEventArgs a_change)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE(
                    () => string.Format("OnDsChatMemberStateChanged:\n{0}", a_member));

                if ((a_member == null) || (a_change == null))
                    throw new ArgumentNullException("a_member");

                if (a_member.IsSelf)
                {
                    HandleSelfDsChatStateChanged(a_member, a_change);
                }
                else
                {
                    var evtArgs = a_change.OfType<IMChatState>();
                    if (evtArgs == null)
                        throw new ArgumentException("a_change");

                    var ownEndpointUri = GetOwnEndpointUri();
                    if (ownEndpointUri == null)
                        throw new Exception("Own endpoint Uri is empty.");

                    // Only real transitions count, the old value must differ from the new one;
                    // states other than Gone and Active are ignored.
                    switch (evtArgs.NewValue)
                    {
                        case IMChatState.Gone: // member removed

                            if (evtArgs.OldValue != IMChatState.Gone)
                            {
                                WdsLog.DesktopSharing.TRACE(
                                    "OnDsChatMemberStateChanged: DS member {0} has state IMChatState.Gone", new object[]{a_member});

                                await HandleDsChatMembersRemoved(ownEndpointUri, new IMDesktopSharingMember[] { a_member }).ContinueWithThreadPool(false);
                            }

                            break;


                        case IMChatState.Active: // member added

                            if (evtArgs.OldValue != IMChatState.Active)
                            {
                                WdsLog.DesktopSharing.TRACE(
                                    "OnDsChatMemberStateChanged: DS member {0} has state IMChatState.Active", new object[]{a_member});

                                // send invitation
                                var rdpSharer = SharerInvitation;
                                // Without an invitation the sharer is not open or is already
                                // closing, so the member is not invited.
                                if (rdpSharer == null)
                                {
                                    WdsLog.DesktopSharing.TRACE(
                                        "OnDsChatMemberStateChanged: No invitation available -> end",
                                        null);
                                    return;
                                }

                                // The invitation holds the own URI, the RDP connection string, the
                                // shared width and height and a zero origin.
                                var sharerInvitation = XPDesktopSharingInvitation.CreateSharerInvitation(
                                        ownEndpointUri, rdpSharer.ConnectionString,
                                        new Size(SharedScreenInfoWidth, SharedScreenInfoHeight),
                                        new Point(0.0f, 0.0f));

                                await SendAttendeeStatesAsync(
                                    ownEndpointUri, sharerInvitation, new IMDesktopSharingMember[] { a_member }.ToList()).ContinueWithThreadPool(false);
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "OnMemberStateChanged: Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Handles the sharer state of own conversation member and reacts.
        /// </summary>
        private void HandleSelfDsChatStateChanged(IMDesktopSharingMember a_member, PropertyChangedEventArgs a_change)
        {
            // Only traces the own member turning Gone; the sharer state is not changed here.
            try
            {
                var evtArgs = a_change.OfType<IMChatState>();
                if (evtArgs == null)
                    throw new ArgumentException("a_change");

                switch (evtArgs.NewValue)
                {
                    case IMChatState.Gone: // member removed
                        if (evtArgs.OldValue != IMChatState.Gone)
                        {
                            WdsLog.DesktopSharing.TRACE(
                                () => string.Format("Self member has state IMChatState.Gone\n{0}", a_member));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("HandleSelfDsChatStateChanged: Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Handles the adding or removing of a member of a DS conversation and reacts.
        /// Adds the attendee information notification manager to the new ds member so that
        /// notifications (endpoints and state properties) of the new ds member raise the event
        /// OnDsChatMemberStateChanged.
        /// </summary>
        private async void HandleDsChatMembersChanged(
            IReadOnlyList<IMDesktopSharingMember> a_members, 
            IReadOnlyList<IMDesktopSharingMember> a_membersAdded, 
            IReadOnlyList<IMDesktopSharingMember> a_membersRemoved)
        {
            try
            {
                // Missing lists throw into the local catch and are only logged, like every other
                // error here.
                if ((a_members == null) || (a_membersAdded == null) || (a_membersRemoved == null))
                    throw new ArgumentNullException("a_members");

                WdsLog.DesktopSharing.TRACE(
                    "HandleDsChatMembersChanged: count={0}, added={1}, removed={2}",
                    new object[] { a_members.Count, a_membersAdded.Count, a_membersRemoved.Count });

                var ownEndpointUri = GetOwnEndpointUri();
                if (ownEndpointUri == null)
                    throw new Exception("Own endpoint Uri is empty.");

                // monitor members added and removed
                if (a_membersAdded.Count > 0)
                {
                    // Without an invitation nothing is done; returning here also skips the
                    // removed-members branch, which only traces.
                    var rdpSharer = SharerInvitation;
                    if (rdpSharer == null)
                    {
                        WdsLog.DesktopSharing.TRACE(
                            "HandleDsChatMembersChanged: No invitation available -> end",
                            null);
                        return;
                    }

                    // Every current member, not only the added ones, becomes a strong property
                    // source, so later state changes of any of them reach
                    // OnDsChatMemberStateChanged.
                    a_members.ForEach(
                        m =>
                        {
                            WdsLog.DesktopSharing.TRACE(
                                () => string.Format("Member added\n{0}", m));

                            PropertyObserver.TryAddSource(m, ATPropertyObserver.SourceReference.Strong);
                        });

                    // send invitation
                    var sharerInvitation = XPDesktopSharingInvitation.CreateSharerInvitation(
                            ownEndpointUri, rdpSharer.ConnectionString,
                            new Size(SharedScreenInfoWidth, SharedScreenInfoHeight),
                            new Point(0.0f, 0.0f));
                    // Only added members that are Active and not self are invited now; added
                    // members that turn Active later are invited by OnDsChatMemberStateChanged.
                    await SendAttendeeStatesAsync(
                        ownEndpointUri, sharerInvitation, 
                        a_membersAdded.Where(m => (!m.IsSelf) && (m.State == IMChatState.Active))).ContinueWithThreadPool(false);
                }

                // monitor members removed
                if (a_membersRemoved.Count > 0)
                {
                    // Removal is handled when a member's state turns Gone; this branch only traces
                    // all members and whether the own member is Gone.
                    IMDesktopSharingMember selfMember = null;
                    a_members.ForEach(
                        m =>
                        {
                            if (m.IsSelf)
                                selfMember = m;
                            WdsLog.DesktopSharing.TRACE(
                                () => string.Format("Member removed\n{0}", m));
                        });

                    if ((selfMember != null) && (selfMember.State == IMChatState.Gone))
                    {
                        WdsLog.DesktopSharing.TRACE(
                            () => string.Format("Self member was removed\n{0}", selfMember));
                    }
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("HandleDsChatMembersChanged: Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Observes the attendee in a separate task and creates a message box if the attendee fails to connect.
        /// </summary>
        private async void ObserveAttendee(ATUri a_senderUri)
        {
            // Checks whether a reverse-connect request came from the web meeting service and, if
            // so, waits for the RDP proxy attendee to connect; on timeout the user is asked
            // whether to reconnect. Runs as async void from HandleArrivedInvitation, so the caller
            // continues at its first await.
            try
            {
                // check if web meeting message
                if (GetConnectionObserverEnabled(Conversation) == 0)
                {
                    return;
                }
                // The sender URI value must begin with a 36-character GUID, the length of its
                // hyphenated text form; shorter or non-GUID values are not observed.
                if (a_senderUri.Value.Length < 36)
                    return;

                // check if guid value
                CALBEREL.Atlas.ATGuid dummyGuid = default(CALBEREL.Atlas.ATGuid);
                if (!ATGuid.TryParse(a_senderUri.Value.Substring(0, 36), out dummyGuid))
                    return;

                // deal with web meeting message
                var observedAttendee = ATUri.FromUserGuid(CALBEREL.Atlas.Conference.ConferenceCltDefines.WebMeeting.RdpProxyAttendee);

                try
                {
                    WdsLog.DesktopSharing.TRACE(
                      () => string.Format("Start observing \nAttendee: {0}", observedAttendee));

                    // RdpSharer_OnAttendeeConnected calls StopObserving for this same proxy URI
                    // when it connects. The timeout comes from GetWebMeetingTimeoutSec, 20 seconds
                    // by default, and a TaskCanceledException is treated as that timeout.
                    var message = await m_connectionObserver.StartObservingAsync(
                        observedAttendee,
                        TimeSpan.FromSeconds(GetWebMeetingTimeoutSec(Conversation))).ContinueWithThreadPool(false);

                    WdsLog.DesktopSharing.TRACE(
                        () => string.Format("Observing finished\nAttendee: {0}\nMessage: {1}", observedAttendee, message));
                }
                catch (TaskCanceledException ex)
                {
                    WdsLog.DesktopSharing.WARNING(
                        () => string.Format("Observing canceled (timeout) -> show message box to the user\nAttendee: {0}\nException: {1}", observedAttendee, ex));

                    ShowReconnectMessageDialog(observedAttendee);
                }
                catch (Exception ex)
                {
                    WdsLog.DesktopSharing.WARNING(
                        () => string.Format("Observing failed\nAttendee: {0}\nException: {1}", observedAttendee, ex));
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(() => string.Format("Failed. Exception:\n{0}", ex));
            }
        }

        /// <summary>
        /// Shows the reconnect message dialog.
        /// </summary>
        /// <param name="a_observedAttendee">The observed attendee.</param>
        private async void ShowReconnectMessageDialog(ATUri a_observedAttendee)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE(
                    () => string.Format("Show message dialog\nAttendee: {0}\nOwnerWindow: {1}", a_observedAttendee, OwnerWindow));

                // Conversation, owner window and screen are captured before closing, because
                // CloseSharerAsync clears them, and are reused to reopen the sharer.
                var conv = this.Conversation;
                var ownwin = this.OwnerWindow;
                var scrinfo = this.SharedScreenInfo;

                MessageBoxResult messageBoxResult = MessageBoxResult.None;

                Messenger.Default.Send(
                    new MessageDialogMessage(
                        ResX.Ids_Wds_AskForReconnectWebMeeting, ResX.Ids_WdsSharer_StartPresentationCmdText,
                        MessageBoxButton.YesNo, OwnerWindow, ResX.Ids_Wds_ReconnectWebMeetingNo, ResX.Ids_Wds_ReconnectWebMeetingYes, null,
                        (s) =>
                        {
                            messageBoxResult = s;
                            return;

                        }));
                // messageBoxResult is read right after Send returns; unless the dialog callback
                // has set Yes by then, the sharer is left as it is.
                if (messageBoxResult != MessageBoxResult.Yes)
                    return;

                WdsLog.DesktopSharing.TRACE(() => string.Format("Close sharer"));
                // Reconnect is a full close and reopen: the revoke goes out, then OpenSharerAsync
                // builds a new RDP session and invitation on the same screen.
                await CloseSessionAsync().ContinueWithThreadPool(false);

                WdsLog.DesktopSharing.TRACE(() => string.Format("Reopen sharer\nScreen:{0}\n{1}", scrinfo, conv));
                await OpenSharerAsync(conv, scrinfo, ownwin).ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.WARNING(
                    () => string.Format("Show message dialog failed\nAttendee: {0}\nException: {1}", a_observedAttendee, ex));
            }
        }

        /// <summary>
        /// Handles the event of the session closing from the DS conversation.
        /// </summary>
        private async void HandleDsSessionClosed()
        {
            try
            {
                // Closes through CloseSessionAsync, which also refreshes the sharer/viewer and
                // control-level command states.
                WdsLog.DesktopSharing.TRACE("HandleDsSessionClosed for conversation {0}", new object[] { Conversation });

                await CloseSessionAsync().ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("HandleDsSessionClosed: Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Handles the change of the media state of a conversation and closes the sharer
        /// when the active conversation is disconnected.
        /// </summary>
        private async void OnConversationMediaStateChanged(XPConversation a_xpConversation, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            if (a_xpConversation == null)
                return;

            try
            {
                var evtArgs =
                    a_propertyChangedEventArgs.OfType<XPCMediaState>();

                // Only a disconnect of the attached conversation closes the sharer, as a normal
                // close so a revoke is sent; disconnects of other conversations and Connected are
                // only traced.
                if (evtArgs.NewValue == XPCMediaState.Disconnected)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "OnConversationMediaStateChanged: Disconnected for conversation '{0}' (active is '{1}')", new object[] { a_xpConversation, Conversation });

                    if ((Conversation == a_xpConversation))
                    {
                        await CloseSharerAsync(false).ContinueWithThreadPool(false);
                        XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedSharerViewer();
                        XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
                    }
                }
                else if (evtArgs.NewValue == XPCMediaState.Connected)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "OnConversationMediaStateChanged: Connected for conversation '{0}' (active is '{1}')", new object[] { a_xpConversation, Conversation });                                        
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "OnConversationMediaStateChanged: Exception: {0}", new object[] { ex });
            }
        }

        private async Task HandleDsChatMembersRemoved(ATUri a_sharerUri, IReadOnlyList<IMDesktopSharingMember> a_membersRemoved)
        {
            // Removes the members from the RDP session first, then closes the sharer when the
            // conversation has no member list, no desktop-sharing session, or no member left in
            // that session; otherwise sharing continues.
            RemoveMembersFromRdpSession(a_sharerUri, a_membersRemoved);

            // close sharer if no members remain
            ATReadOnlyObservableCollection<XPCMember> members = null;
            XPDesktopSharingSession dssession = null;
            if (Conversation != null)
            {
                members = Conversation.Members;
                dssession = Conversation.DesktopSharing;
            }

            if (members == null)
            {
                WdsLog.DesktopSharing.TRACE(
                    "HandleDsChatMembersRemoved: Conversation {0} has no members -> close sharer",
                    new object[] { Conversation });

                await CloseSessionAsync().ContinueWithThreadPool(false);
            }
            else if (dssession == null)
            {
                WdsLog.DesktopSharing.TRACE(
                    "HandleDsChatMembersRemoved: Conversation {0} has no ds session -> close sharer",
                    new object[] { Conversation });

                await CloseSessionAsync().ContinueWithThreadPool(false);
            }
            else if (!dssession.IsAnyMemberInDsSession())
            {
                WdsLog.DesktopSharing.TRACE(
                    "HandleDsChatMembersRemoved: No member in ds session (all members are disconnected) -> close sharer",
                    null);

                await CloseSessionAsync().ContinueWithThreadPool(false);
            }
            else
            {
                WdsLog.DesktopSharing.TRACE(
                    "HandleDsChatMembersRemoved: Sharer remains opened", null);
            }
        }

        /// <summary>
        /// Reports a fatal RDP session error: logs it, sends the critical-error text through the
        /// Messenger ShowError channel, and in the finally block traces memory and performance. The
        /// session is not closed here.
        /// </summary>
        private void RdpSharer_OnError(object a_ErrorInfo)
        {
            try
            {
                WdsLog.DesktopSharing.ERROR(
                    () => string.Format("RdpSharer_OnError critical error\n{0}",
                                        Conversation));

                // An integer error info is logged in decimal and hex, so 255 appears as '255, FF'.
                if (a_ErrorInfo is int)
                {
                    WdsLog.DesktopSharing.ERROR(
                        () =>
                        string.Format("Error info: {0}, {1:X}",
                                      (int)a_ErrorInfo, (int)a_ErrorInfo));
                }

                Messenger.Default.Send(ResX.Ids_WdsSharer_CriticalError, MessengerToken.ShowError);
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    string.Format("RdpSharer_OnError exception:\n{0}", ex));
            }
            finally
            {
                WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                m_performanceObserver.TracePerformance("RdpSharer_OnError");
            }
        }

        /// <summary>
        /// Connection events of the RDP session itself only produce traces; attendee bookkeeping
        /// happens in the attendee handlers.
        /// </summary>
        private void RdpSharer_OnConnectionTerminated(int a_discReason, int a_extendedInfo)
        {
            WdsLog.DesktopSharing.TRACE(
                () => string.Format("RdpSharer_OnConnectionTerminated\nReason={0}\nExtendedInfo={1}\n{2}",
                    a_discReason, a_extendedInfo, Conversation));

            m_performanceObserver.TracePerformance("RdpSharer_OnConnectionTerminated");
        }

        private void RdpSharer_OnConnectionFailed()
        {
            WdsLog.DesktopSharing.TRACE(
                () => string.Format("RdpSharer_OnConnectionFailed\n{0}", Conversation));

            m_performanceObserver.TracePerformance("RdpSharer_OnConnectionFailed");
        }

        private void RdpSharer_OnConnectionEstablished()
        {
            WdsLog.DesktopSharing.TRACE(
                () => string.Format("RdpSharer_OnConnectionEstablished\n{0}", Conversation));

            m_performanceObserver.TracePerformance("RdpSharer_OnConnectionEstablished");
        }

        /// <summary>
        /// Example: an attendee at View asking for Interactive is refused and stays at View; one
        /// already set Interactive by SetCtrlLevel may request Interactive again or drop to View or
        /// None.
        /// </summary>
        private void RdpSharer_OnControlLevelChangeRequest(object a_attendee, CTRL_LEVEL a_requestedLevel)
        {
            var att = a_attendee as IRDPSRAPIAttendee;
            // an attendee may lower its own level or keep the level granted by the sharer;
            // higher levels are only granted by the sharer (see SetCtrlLevel)
            bool bGranted = (a_requestedLevel == CTRL_LEVEL.CTRL_LEVEL_VIEW) ||
                            (a_requestedLevel == CTRL_LEVEL.CTRL_LEVEL_NONE) ||
                            (a_requestedLevel == att.ControlLevel);
            if (bGranted)
            {
                att.ControlLevel = a_requestedLevel;
            }
            var sAttLog = GetAttendeeLogText(att);
            WdsLog.DesktopSharing.TRACE(() =>
                    string.Format("RdpSharer_OnControlLevelChangeRequest for attendee '{0}', level '{1}', granted={2}\n{3}",
                        sAttLog, a_requestedLevel, bGranted, Conversation));
        }

        /// <summary>
        /// Removes the attendee by its RDP Id; when it is the web meeting proxy, all web attendees
        /// are cleared as well. Then the color bar is recomputed from the remaining count and,
        /// unless closing by change of direction, states are resent and control-level commands
        /// refreshed.
        /// </summary>
        private async void RdpSharer_OnAttendeeDisconnected(object a_disconnectInfo)
        {
            try
            {
                IRDPSRAPIAttendeeDisconnectInfo info = a_disconnectInfo as IRDPSRAPIAttendeeDisconnectInfo;
                var att = info.Attendee;
                var sAttLog = GetAttendeeLogText(att);
                m_AttendeeCollection.RemoveRdpAttendee(att.Id);

                // The detailed trace, memory and performance output are built only when DebugHigh
                // logging is on.
                if (WdsLog.DesktopSharing.IsLogEnabled(Atlas.Log.ATLogLevel.DebugHigh))
                {
                    WdsLog.DesktopSharing.TRACE(
                        () =>
                        string.Format("RdpSharer_OnAttendeeDisconnected for attendee '{0}' begin.\nReason={1}\nCode={2} ({3:X})\n{4}\nClosedByChangeDirection={5}\nDetachAndCloseRunning={6}",
                            sAttLog, info.Reason, info.Code, info.Code, Conversation, this.ClosedByChangeDirection, this.DetachAndCloseRunning));

                    WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                    m_performanceObserver.TracePerformance("RdpSharer_OnAttendeeDisconnected " + sAttLog);
                }

                // detect attendee WebMeetingRdpProxy disconnected
                ATUri attendeeUri;
                // A RemoteName that parses as the proxy's user-GUID URI marks the web meeting
                // proxy.
                if (ATUri.TryParse(att.RemoteName, ATUri.UriKind.UserGuid, out attendeeUri))
                {
                    if (attendeeUri == ATUri.FromUserGuid(CALBEREL.Atlas.Conference.ConferenceCltDefines.WebMeeting.RdpProxyAttendee))
                    {
                        WdsLog.DesktopSharing.TRACE(() =>
                            string.Format("RdpSharer_OnAttendeeDisconnected: Web-Meeting RDP-Proxy '{0}' disconnected, remove all Web-Attendees", attendeeUri));
                        m_AttendeeCollection.ClearWebAttendee();                        
                    }
                }

                // update color sharer bar
                UpdateColorSharerBars(false);

                if (!ClosedByChangeDirection)
                {
                    await SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null).ContinueWithThreadPool(false);
                    XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
                }

                WdsLog.DesktopSharing.TRACE(() => "RdpSharer_OnAttendeeDisconnected for attendee '" + sAttLog + "' end");
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }
        }

        /// <summary>
        /// Every new attendee starts at View. A RemoteName that parses as a user-GUID URI is
        /// recorded only when it is the web meeting proxy, which also stops the reconnect observer;
        /// a RemoteName that does not parse that way is parsed as a plain URI and recorded as a
        /// direct RDP viewer. If that parse throws, the error is logged and the attendee stays
        /// unrecorded at View.
        /// </summary>
        private async void RdpSharer_OnAttendeeConnected(object a_attendee)
        {
            try
            {
                var att = a_attendee as IRDPSRAPIAttendee;
                att.ControlLevel = CTRL_LEVEL.CTRL_LEVEL_VIEW;
                var sAttLog = GetAttendeeLogText(att);

                ATUri attendeeUri;
                if (ATUri.TryParse(att.RemoteName, ATUri.UriKind.UserGuid, out attendeeUri))
                {
                    // detect attendee WebMeetingRdpProxy connected
                    if (attendeeUri == ATUri.FromUserGuid(CALBEREL.Atlas.Conference.ConferenceCltDefines.WebMeeting.RdpProxyAttendee))
                    {
                        m_connectionObserver.StopObserving(ATUri.FromUserGuid(CALBEREL.Atlas.Conference.ConferenceCltDefines.WebMeeting.RdpProxyAttendee), "Attendee is connected", false);
                        m_AttendeeCollection.AddOrUpdateRdpAttendee(att.Id, attendeeUri, XPCMediaState.Connected);
                    }
                }
                else
                {
                    // pure rdp viewer
                    attendeeUri = ATUri.Parse(att.RemoteName);

                    m_AttendeeCollection.AddOrUpdateRdpAttendee(att.Id, attendeeUri, XPCMediaState.Connected);                    
                }

                if (WdsLog.DesktopSharing.IsLogEnabled(Atlas.Log.ATLogLevel.DebugHigh))
                {
                    WdsLog.DesktopSharing.TRACE(() =>
                        string.Format("RdpSharer_OnAttendeeConnected for attendee '{0}' / '{1}' begin.\n{2}\nClosedByChangeDirection={3}",
                            sAttLog, attendeeUri, Conversation, this.ClosedByChangeDirection));
                    WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                    m_performanceObserver.TracePerformance("RdpSharer_OnAttendeeConnected " + sAttLog);
                }

                // update color sharer bar
                UpdateColorSharerBars(true /* attendee connected */);

                if (!ClosedByChangeDirection)
                {
                    await SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null).ContinueWithThreadPool(false);
                    XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
                }

                WdsLog.DesktopSharing.TRACE(() =>
                    string.Format("RdpSharer_OnAttendeeConnected for attendee '{0}' / '{1}' end",
                        sAttLog, attendeeUri));
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }
        }

        /// <summary>
        /// Attendee updates are only traced, with the attendee formatted by GetAttendeeLogText.
        /// </summary>
        private void RdpSharer_OnAttendeeUpdate(object a_attendee)
        {
            try
            {
                var att = a_attendee as IRDPSRAPIAttendee;
                var sAttLog = GetAttendeeLogText(att);

                WdsLog.DesktopSharing.TRACE(() =>
                    string.Format("RdpSharer_OnAttendeeUpdate for attendee '{0}'\n{1}",
                        sAttLog, Conversation));
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }
        }

        #endregion Events and Event Handlers

        #region New Methods


        /// <summary>
        /// Set through SetAppBarVisible, which also refreshes the sharer/viewer commands; starts
        /// false.
        /// </summary>
        internal bool IsAppBarVisible { get; set; }

        #endregion

        #region Methods - interface to DesktopSharingModule

        /// <summary>
        /// Handles a reverse-connect request from a viewer: after the checks, marks the own
        /// endpoint as current sharer, starts the web meeting observer and has RdpSharer connect
        /// out to the viewer's connection string. Other invitation types, own invitations and
        /// invitations from another conversation are ignored; errors are only logged.
        /// </summary>
        internal void HandleArrivedInvitation(XPConversation a_fromConversation, XPDesktopSharingInvitation a_arrivedInvitation)
        {
            try
            {
                if (a_fromConversation == null)
                    throw new ArgumentNullException("a_fromConversation");
                if (a_arrivedInvitation == null)
                    throw new ArgumentNullException("a_arrivedInvitation");

                var ownEndpointUri = GetOwnEndpointUri();
                WdsLog.DesktopSharing.TRACE(
                    "HandleArrivedInvitation (Sharer): '{0}', invitation arrived='{1}'",
                    new object[] { ownEndpointUri, a_arrivedInvitation });

                if (a_arrivedInvitation.InvitationType != XPDesktopSharingInvitation.EnInvitationType.ReverseConnectInvitation)
                {
                    return;
                }

                if (ownEndpointUri == null)
                    throw new Exception("Empty own endpoint Uri.");

                if (a_arrivedInvitation.SenderUri == ownEndpointUri)
                {
                    // ignore
                    return;
                }

                if (a_fromConversation != Conversation)
                {
                    WdsLog.DesktopSharing.TRACE(
                       "HandleArrivedInvitation (Sharer): Sharer cannot reverse connect to viewer, because the conversation '{0}' != '{1}'",
                       new object[] { a_fromConversation, Conversation });
                    return;
                }

                // Only the attached conversation reaches this point, so Conversation is not null
                // here.
                Conversation.DesktopSharing.SetCurrentSharerForDsStates(ownEndpointUri, "Called by WdsSharer.HandleArrivedInvitation.ReverseConnectInvitation");
                
                // observe the reception of the remote dsrsp on another thread
                ObserveAttendee(a_arrivedInvitation.SenderUri);

                // ObserveAttendee runs synchronously up to its first await, so StartObservingAsync
                // has been called before ConnectToClient below.
                if (WdsLog.DesktopSharing.IsLogEnabled(Atlas.Log.ATLogLevel.DebugHigh))
                {
                    WdsLog.DesktopSharing.TRACE("HandleArrivedInvitation (Sharer): Start reverse connect to viewer '{0}' for conversation '{1}'",
                             new object[] { a_arrivedInvitation, Conversation });
                    WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                    m_performanceObserver.TracePerformance(string.Format("Reverse connect to viewer {0}", a_arrivedInvitation.SenderUri));
                }

                // reverse connect to viewer
                RdpSharer.ConnectToClient(a_arrivedInvitation.ConnectionString);

                WdsLog.DesktopSharing.TRACE(
                     "HandleArrivedInvitation (Sharer): Reverse connect to viewer succeeded '{0}'",
                     new object[] { a_arrivedInvitation });

            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("HandleArrivedInvitation (Sharer): Exception {0}",
                    new object[] { ex });
            }
        }

        /// <summary>
        /// Applies a web meeting member state addressed to this sharer in the attached
        /// conversation: Connected adds or updates the web attendee, colors the bar and resends
        /// states; any other state removes it, recomputes the color and, only if it was present,
        /// queues a batched resend. Errors are only logged.
        /// </summary>
        internal async Task HandleArrivedWebMemberStateAsync(XPConversation a_fromConversation, XPDesktopSharingWebMemberState a_message)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE(
                    "HandleArrivedWebMemberState (Sharer): Begin '{0}', ClosedByChangeDirection={1}",
                    new object[] { a_message, this.ClosedByChangeDirection });

                if (a_fromConversation == null)
                    throw new ArgumentNullException("a_fromConversation");
                if (a_message == null)
                    throw new ArgumentNullException("a_message");

                var ownEndpointUri = GetOwnEndpointUri();

                if (ownEndpointUri == null)
                    throw new Exception("Empty own endpoint Uri.");

                // Messages for another sharer URI are ignored, so only the sharer that owns the
                // web attendees tracks them.
                if (a_message.SharerUri != ownEndpointUri)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "HandleArrivedWebMemberState (Sharer): End. Sharer uri '{0}' != '{1}'",
                        new object[] { ownEndpointUri, a_message.SharerUri });
                    return;
                }

                if (a_fromConversation != Conversation)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "HandleArrivedWebMemberState (Sharer): End. Sharer conversation '{0}' != '{1}'",
                        new object[] { this.Conversation, a_fromConversation });
                    return;
                }

                // web attendee connected or disconnected?
                if (a_message.State == XPCMediaState.Connected)
                {
                    m_AttendeeCollection.AddOrUpdateWebAttendee(a_message.WebMemberUri, XPCMediaState.Connected);

                    // update color sharer bar
                    UpdateColorSharerBars(true);

                    if (!ClosedByChangeDirection)
                    {
                        await SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null).ContinueWithThreadPool(false);
                        XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
                    }
                }
                else
                {
                    var remowed = m_AttendeeCollection.RemoveWebAttendee(a_message.WebMemberUri);

                    // update color sharer bar
                    UpdateColorSharerBars(false);                    
                    
                    if (remowed)
                    {
                        // start timer which resets the control levels of all attendees
                        m_eventQueue.Enqueue(true);
                    }
                }

                WdsLog.DesktopSharing.TRACE(
                    "HandleArrivedWebMemberState (Sharer): End. '{0}'",
                    new object[] { a_message });

            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("HandleArrivedWebMemberState (Sharer): Exception {0}",
                    new object[] { ex });
            }
        }

        /// <summary>
        /// Formats an attendee as 'Id, RemoteName, ControlLevel, Flags'; returns '&lt;null&gt;' for
        /// null and '&lt;unknown&gt;' when a COM property read throws, so logging does not break a
        /// handler.
        /// </summary>
        internal static string GetAttendeeLogText(IRDPSRAPIAttendee a_att)
        {
            try
            {
                if (a_att == null)
                {
                    return "<null>";
                }
                return string.Format("{0}, {1}, {2}, {3}", a_att.Id, a_att.RemoteName, a_att.ControlLevel, a_att.Flags);
            }
            catch
            {
                return "<unknown>";
            }
        }

        /// <summary>
        /// Same format for a shared application: Id, Name, Shared, Flags, with the same null and
        /// failure texts.
        /// </summary>
        internal static string GetApplicationLogText(IRDPSRAPIApplication a_app)
        {
            try
            {
                if (a_app == null)
                {
                    return "<null>";
                }
                return string.Format("{0}, {1}, {2}, {3}", a_app.Id, a_app.Name, a_app.Shared, a_app.Flags);
            }
            catch
            {
                return "<unknown>";
            }
        }

        /// <summary>
        /// Reports process memory in whole megabytes by integer division by 1048576, so a
        /// 157286400-byte working set shows as 150 and 157286399 bytes as 149. On failure the
        /// exception message is returned instead.
        /// </summary>
        internal static string GetMemoryLogText()
        {
            try
            {
                var curProc = Process.GetCurrentProcess();
                return string.Format(
                    "Current process memory\nPhysical: {0} MB (peak {1})\nVirtual: {2} MB (peak {3})\nPrivate: {4} MB\nPaged: {5} MB",
                    curProc.WorkingSet64 / (1024 * 1024),
                    curProc.PeakWorkingSet64 / (1024 * 1024),
                    curProc.VirtualMemorySize64 / (1024 * 1024),
                    curProc.PeakVirtualMemorySize64 / (1024 * 1024),
                    curProc.PrivateMemorySize64 / (1024 * 1024),
                    curProc.PagedMemorySize64 / (1024 * 1024));
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Resends the current attendee states without an invitation when a_conversation is the
        /// attached one; other conversations are ignored and errors only logged.
        /// </summary>
        internal async Task RepeatSendAttendeeStatesAsync(XPConversation a_conversation)
        {
            try
            {
                if (a_conversation == null)
                    throw new ArgumentNullException("a_conversation");

                var ownEndpointUri = GetOwnEndpointUri();

                WdsLog.DesktopSharing.TRACE("RepeatSendAttendeeStatesAsync: '{0}' , conversation '{1}' (active is '{2}')",
                    new object[] { ownEndpointUri, a_conversation, Conversation });

                if (Conversation == a_conversation)
                {
                    await SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null).ContinueWithThreadPool(false);
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("RepeatSendAttendeeStatesAsync. Exception: {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Opens the sharer async.
        /// Is not supported by all features: This sharer takes the role of the color sharer.
        /// </summary>
        /// <param name="a_conversation"></param>
        /// <param name="a_screenInfo"></param>
        /// <param name="a_ownerWindow"></param>
        internal async Task OpenSharerAsync(XPConversation a_conversation, ScreenInfo a_screenInfo, Window a_ownerWindow)
        {
            // A null conversation throws before any state changes; later failures roll back and
            // throw with a resource text, SharerAlreadyActive, SharerCannotOpen or
            // SharerCannotSendInvitation.
            if (a_conversation == null)
                throw new ArgumentNullException("a_conversation");

            // we are the sharer, set own uri
            ATUri myUri = GetOwnEndpointUri();

            string connectionString = String.Empty;
            WdsLog.DesktopSharing.TRACE("OpenSharer {0} for conversation '{1}' -> begin",
                new object[] { myUri, a_conversation });

            WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
            // The performance observer is stopped on every open and started again only for the
            // setting 1 with DebugHigh logging enabled.
            m_performanceObserver.StopObserving("Sharer reset");
            if (GetPerformanceObserverEnabled(a_conversation) == 1)
            {
                if (WdsLog.DesktopSharing.IsLogEnabled(Atlas.Log.ATLogLevel.DebugHigh))
                {
                    m_performanceObserver.StartObservingAsync(string.Format("OpenSharer {0}", myUri));
                    m_performanceObserver.TracePerformance(string.Format("OpenSharer {0}", myUri));
                }
            }

            lock (m_syncAttach) // lock conversation and all variables
            {
                // check if sharer already started
                if (Conversation != null)
                {
                    WdsLog.DesktopSharing.TRACE(
                        "OpenSharer: Other conversation '{0}' is already attached to the sharer -> end",
                        new object[] { Conversation });
                    throw new Exception(ResX.Ids_Wds_SharerAlreadyActive);
                }

                // Conversation is set in the same lock as the check, so a second OpenSharerAsync
                // sees it and throws SharerAlreadyActive.
                Conversation = a_conversation;
                // store owner
                OwnerWindow = a_ownerWindow;

                SharerInvitation = null;
                ClosedByChangeDirection = false;
                m_connectionObserver.Reset("Reset because of opening the sharer");

                try
                {
                    // create the Wds Sharer
                    WdsLog.DesktopSharing.TRACE(
                        "OpenSharer: Create RdpSharer.", null);
                    // Creating the COM session is the first step that can fail; on failure every
                    // attach field is reset inside the same lock.
                    RdpSharer = new RDPSessionClass();
                }
                catch (Exception ex)
                {
                    WdsLog.DesktopSharing.ERROR(
                        "OpenSharer: Cannot create RdpSharer, exception: {0}", new object[] { ex });

                    Conversation = null;
                    OwnerWindow = null;
                    ClosedByChangeDirection = false;

                    WdsLog.DesktopSharing.TRACE(
                        "OpenSharer: Release RdpSharer object -> end",
                        null);
                    ReleaseRdpSharerObject();

                    throw new Exception(ResX.Ids_Wds_SharerCannotOpen);
                }
            }
            // Records whether EvtDesktopWallpaperRemove has been raised, so the rollback restores
            // the wallpaper only in that case.
            bool bDesktopWallpaperRemoved = false;
            try
            {
                var ds = Conversation.DesktopSharing;
                if (ds != null)
                {
                    // The sharer is marked opened before the own-URI check, so a null URI goes
                    // through the rollback that marks it closed again.
                    ds.SetSharerOpened(true, myUri, true);
                }

                m_AttendeeCollection.Clear();

                if (myUri == null)
                    throw new Exception("Own endpoint Uri is empty.");

                try
                {
                    // Runs only when the conversation has no desktop-sharing session, and any
                    // error of this step is swallowed.
                    if ((Conversation.DesktopSharing == null) ||
                        (Conversation.DesktopSharing.Session == null))
                    {
                        await SendAliveAsync(myUri).ContinueWithThreadPool(false);
                    }
                }
                catch 
                { 
                }

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Shared screen={0}", new object[] { a_screenInfo.ToString() });

                SharedScreenInfo = a_screenInfo;

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: register conversation events", null);

                // The conversation becomes a strong property source so its media-state and
                // DesktopSharing changes reach the constructor's handlers while sharing.
                PropertyObserver.TryAddSource(Conversation, ATPropertyObserver.SourceReference.Strong);

                MonitorMembers(Conversation.DesktopSharing);

                // Prepare the attendee dictionary; add own endpoint
                m_AttendeeCollection.SharerUri = myUri;

                // NOTE: Own endpoint ist zuerst ins Dictionary einzutragen, da beim Eintreten von 
                //       Ereignissen die Membervollständigkeit im Dictionary erforderlich ist!!!

                m_AttendeeCollection.AddOrUpdateRdpAttendee(-1, myUri, XPCMediaState.Disconnected);

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Register RdpSharer events", null);

                // Register callback fuer RdpSharer; must be before OPEN FUNCTION
                RegisterRdpSharerEvents();

                // set shared screen
                int left = SharedScreenInfoLeft;
                int top = SharedScreenInfoTop;
                int right = SharedScreenInfoRight;
                int bottom = SharedScreenInfoBottom;
                WdsLog.DesktopSharing.TRACE(
                        "OpenSharer: Set shared desktop rect: left={0}, top={1}, right={2}, bottom={3} for task bar position={4}",
                        new object[] { left, top, right, bottom, SharedScreenInfo.TaskBarInfo.Position });
                // The shared rectangle is passed as left, top, right, bottom from the
                // SharedScreenInfo properties traced above.
                RdpSharer.SetDesktopSharedRect(left, top, right, bottom);

                // set FrameCaptureInterval
                ApplyFrameCaptureInterval(Conversation);
                
                // set PortProtocol
                ApplySharerPortProtocol(Conversation);

                // Rectangle, frame interval and port protocol are applied before Open; both
                // property setters only log their failures.
                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Open RdpSharer", null);

                // open the rdpSharer
                RdpSharer.Open();

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Create RdpSharer invitation.", null);

                // The invitation uses the own URI as authorization string, the group 'GroupAll'
                // and the attendee limit from configuration, 100 by default.
                SharerInvitation = RdpSharer.Invitations.CreateInvitation(
                    myUri.ToString(), "GroupAll", "<invitation-password>", GetAttendeeLimit(Conversation));

                // store invitation connection string later used by the invitation xml data
                connectionString = SharerInvitation.ConnectionString;

                // The conversation viewer's presentation area is hidden before the wallpaper and
                // sharer window events are raised.
                Conversation.GetWdsViewer().HidePresentationArea();

                WdsLog.DesktopSharing.TRACE("OpenSharer: Remove wallpaper", null);
                ATCSServices.SaveInvoke(EvtDesktopWallpaperRemove, this, EventArgs.Empty);
                bDesktopWallpaperRemoved = true;

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Open AppBar Sharer Window, shared screen={0}", new object[] { SharedScreenInfo.ToString() });
                ATCSServices.SaveInvoke<XPWdsSharer.OpenSharerWindowEventArgs>(
                    this.EvtOpenWindow, this, new XPWdsSharer.OpenSharerWindowEventArgs(SharedScreenInfo));

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Successfully opened", new object[] { myUri, a_conversation });
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "OpenSharer: Cannot open RdpSharer. Exception: {0}", new object[] { ex });

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Deregister RdpSharer events.", null);
                // Rollback: RDP events are deregistered, the sharer marked closed, attach fields
                // reset and the session released under the lock, the wallpaper restored if it was
                // removed, and the caller gets SharerCannotOpen.
                DeregisterRdpSharerEvents();

                lock (m_syncAttach)
                {
                    var ds = Conversation.DesktopSharing;
                    if (ds != null)
                    {
                        ds.SetSharerOpened(false, null, true);
                    }

                    Conversation = null;
                    OwnerWindow = null;
                    SharerInvitation = null;
                    ClosedByChangeDirection = false;

                    WdsLog.DesktopSharing.TRACE(
                        "OpenSharer: Release RdpSharer object -> end",
                        null);
                    ReleaseRdpSharerObject();
                }

                if (bDesktopWallpaperRemoved)
                {
                    try
                    {
                        WdsLog.DesktopSharing.TRACE("OpenSharer: Restore wallpaper", null);
                        ATCSServices.SaveInvoke(EvtDesktopWallpaperRestore, this, EventArgs.Empty);
                    }
                    catch (Exception eex)
                    {
                        WdsLog.DesktopSharing.ERROR("OpenSharer: Cannot restore wallpaper. Exception: {0}", new object[] { eex });
                    }
                }

                throw new Exception(ResX.Ids_Wds_SharerCannotOpen);
            }

            // Mit allen Attendees in der Conversation den DesktopSharing-Softstate-Prozess starten
            bool bInvitationSend = false;
            // Second phase: the own entry turns Connected and the sharer invitation goes to the
            // whole conversation.
            try
            {

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Send invitation", null);


                // complete dictionary
                m_AttendeeCollection.AddOrUpdateRdpAttendee(-1, myUri, XPCMediaState.Connected);

                // create sharer invitation
                var sharerInvitation = XPDesktopSharingInvitation.CreateSharerInvitation(
                        myUri, connectionString,
                        new Size(SharedScreenInfoWidth, SharedScreenInfoHeight),
                        new Point(0.0f, 0.0f));

                // Send invitation to all participents of the conversation
                await SendAttendeeStatesToAllAsync(myUri, sharerInvitation).ContinueWithThreadPool(false);

                bInvitationSend = true;

                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Invitation successfully sent", null);

                // The send awaits on the thread pool, so a close may run meanwhile; a cleared
                // Conversation makes this phase fail.
                if (Conversation == null)
                    // was closed in between
                    throw new Exception("Conversation == null, sharer was closed in the meantime");

                // The sharer is marked opened again once the invitation has gone out.
                var ds = Conversation.DesktopSharing;
                if (ds != null)
                {
                    ds.SetSharerOpened(true, myUri, true);
                }
                WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                WdsLog.DesktopSharing.TRACE(
                    "OpenSharer: Sharer session successfully opened -> end",
                    new object[] { myUri, a_conversation });

            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                    "OpenSharer: Cannot send invitation or sharer was closed. Exception: {0}", new object[] { ex });

                // Close the session opened above, so the sharer does not stay attached.
                if (IsSessionOpened(a_conversation))
                    ATCSServices.Forget(CloseSessionAsync());

                // Errors after the invitation went out report SharerCannotOpen, errors while
                // sending report SharerCannotSendInvitation; either way a still attached session
                // is closed in the background first.
                if (bInvitationSend)
                {
                    throw new Exception(ResX.Ids_Wds_SharerCannotOpen);
                }

                throw new Exception(ResX.Ids_Wds_SharerCannotSendInvitation);
            }
        }

        /// <summary>
        /// Closes the sharer async. Is not supported by all features: This sharer takes the role of the color sharer
        /// </summary>
        internal async Task CloseSharerAsync(bool a_bClosedByChangeDirection)
        {
            // Tears down in a fixed order: guard against re-entry, detach property sources and RDP
            // events under the lock, close the RDP session and the window, restore the wallpaper,
            // revoke the invitation unless closing by change of direction, mark the sharer closed,
            // then release the RDP object and reset the attach fields under the lock. Errors are
            // logged, never thrown.
            ATUri ownEndpointUri = GetOwnEndpointUri();
            WdsLog.DesktopSharing.TRACE(
                "CloseSharer {0} for conversation '{1}', DetachAndCloseRunning={2}, a_bClosedByChangeDirection={3} -> begin, stack={4}",
                new object[] { ownEndpointUri, this.Conversation, this.DetachAndCloseRunning, a_bClosedByChangeDirection, Environment.StackTrace });

            m_performanceObserver.TracePerformance(string.Format("CloseSharer {0}", ownEndpointUri));
            m_performanceObserver.StopObserving(string.Format("CloseSharer {0}", ownEndpointUri));

            // The re-entry check follows the performance tracing, so repeated calls still trace
            // and stop the observer.
            if (DetachAndCloseRunning)
                return;

            string ownInvitationConnString = null;
            bool bDesktopWallpaperRestored = false;

            try
            {
                this.DetachAndCloseRunning = true;
                // Set before the teardown so attendee events raised while a close by change of
                // direction runs skip resending states.
                this.ClosedByChangeDirection = a_bClosedByChangeDirection;

                lock (m_syncAttach) // lock conversation and all variables
                {
                    m_connectionObserver.Reset("Reset because of closing the sharer");

                    if (RdpSharer != null)
                    {
                        SharerInvitation = null;

                        try
                        {
                            WdsLog.DesktopSharing.TRACE(
                                "CloseSharer: Clear property source",
                                null);
                            PropertyObserver.ClearSource();

                            // Only when exactly one invitation exists is its connection string
                            // kept for the revoke; otherwise no revoke invitation is built.
                            if (RdpSharer.Invitations != null)
                            {
                                if (RdpSharer.Invitations.Count == 1)
                                {
                                    ownInvitationConnString = RdpSharer.Invitations[0].ConnectionString;
                                }
                            }
                            
                            WdsLog.DesktopSharing.TRACE(
                                "CloseSharer: Deregister RdpSharer events",
                                null);
                            DeregisterRdpSharerEvents();
                        }
                        catch (Exception ex)
                        {
                            WdsLog.DesktopSharing.ERROR(
                                 "CloseSharer: Cannot deregister RdpSharer. Exception: {0}", new object[] { ex });
                        }
                    }
                    
                }

                try
                {
                    if (RdpSharer != null)
                    {
                        WdsLog.DesktopSharing.TRACE(
                            "CloseSharer: Close RdpSharer",
                            null);

                        // call with delay
                        if (a_bClosedByChangeDirection)
                        {
                            // A close by change of direction waits 300 ms before Close, blocking
                            // the current thread.
                            Thread.Sleep(300);
                        }
                        
                        RdpSharer.Close();
                    }
                }
                catch (Exception ex)
                {
                    WdsLog.DesktopSharing.ERROR(
                        "CloseSharer: Cannot close RdpSharer. Exception: {0}", new object[] { ex });
                }
                finally
                {
                    WdsLog.DesktopSharing.TRACE(
                        "CloseSharer: Close AppBar Sharer Window",
                        null);
                    ATCSServices.SaveInvoke(EvtCloseWindow, this, EventArgs.Empty);
                }


                try
                {
                    WdsLog.DesktopSharing.TRACE("CloseSharer: Restore wallpaper 1", null);
                    ATCSServices.SaveInvoke(EvtDesktopWallpaperRestore, this, EventArgs.Empty);
                    bDesktopWallpaperRestored = true;
                }
                catch (Exception eex)
                {
                    WdsLog.DesktopSharing.ERROR(
                        "CloseSharer: Cannot restore wallpaper 1. Exception: {0}", new object[] { eex });
                }

                // Mit allen Attendees in der Conversation den DesktopSharing-Softstate-Prozess starten
                if (Conversation != null)
                {
                    // The attendee collection is rebuilt to hold only the sharer's own entry as
                    // Disconnected before the last states message. revokeInv stays null when the
                    // own URI or the connection string is missing, and then only the states are
                    // sent.
                    if (!ClosedByChangeDirection)
                    {
                        m_AttendeeCollection.Clear();

                        // complete dictionary
                        m_AttendeeCollection.SharerUri = ownEndpointUri;
                        m_AttendeeCollection.AddOrUpdateRdpAttendee(-1, ownEndpointUri, XPCMediaState.Disconnected);

                        XPDesktopSharingInvitation revokeInv = null;

                        if (ownEndpointUri != null && ownInvitationConnString != null)
                        {
                            revokeInv = XPDesktopSharingInvitation.CreateSharerRevoke(
                                    ownEndpointUri, ownInvitationConnString);
                        }

                        try
                        {
                            WdsLog.DesktopSharing.TRACE(
                                "CloseSharer: Send revoke invitation '{0}'", new object[]{revokeInv});

                            await SendAttendeeStatesToAllAsync(ownEndpointUri, revokeInv).ContinueWithThreadPool(false);
                        }
                        catch (Exception ex)
                        {
                            WdsLog.DesktopSharing.ERROR(
                                "CloseSharer: Cannot send SharerRevoke invitation . Exception: {0}", new object[] { ex });
                        }
                    }
                    else
                    {
                        WdsLog.DesktopSharing.TRACE(
                            "CloseSharer: Revoke invitation not sent because ClosedByChangeDirection",
                            null);
                    }

                    
                    var ds = Conversation.DesktopSharing;
                    if (ds != null)
                    {
                        ds.SetSharerOpened(false, null, true);
                    }
                }
                
                lock (m_syncAttach)
                {
                    // release rdpSharer
                    WdsLog.DesktopSharing.TRACE(
                        "CloseSharer: Release RdpSharer object.",
                        null);
                    // The RDP object is released after the revoke has been sent; the attach fields
                    // are reset in the same lock, so IsAnySessionOpened turns false together with
                    // RdpSharer becoming null.
                    ReleaseRdpSharerObject();

                    m_AttendeeCollection.Clear();
                    Conversation = null;
                    OwnerWindow = null;
                    SharerInvitation = null;
                    ClosedByChangeDirection = false;
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                     "CloseSharer: Exception: {0}", new object[] { ex });
            }
            finally
            {
                // If the first wallpaper restore did not complete, it is tried again here; the
                // property sources are cleared a second time and DetachAndCloseRunning is reset on
                // every exit past the guard.
                if (!bDesktopWallpaperRestored)
                {
                    try
                    {
                        WdsLog.DesktopSharing.TRACE("CloseSharer: Restore wallpaper 2", null);
                        ATCSServices.SaveInvoke(EvtDesktopWallpaperRestore, this, EventArgs.Empty);
                    }
                    catch (Exception eex)
                    {
                        WdsLog.DesktopSharing.ERROR("CloseSharer: Cannot restore wallpaper 2. Exception: {0}", new object[] { eex });
                    }
                }

                try
                {
                    PropertyObserver.ClearSource();
                }
                catch 
                {
                }

                WdsLog.DesktopSharing.TRACE(() => GetMemoryLogText() ?? "");
                WdsLog.DesktopSharing.TRACE(
                      "CloseSharer: Successfully closed -> end", null);
                DetachAndCloseRunning = false;
            }
        }

        /// <summary>
        /// A session counts as open exactly while a conversation is attached.
        /// </summary>
        internal bool IsAnySessionOpened()
        {
            return (Conversation != null);
        }

        /// <summary>
        /// True only for the attached conversation; null on either side gives false.
        /// </summary>
        internal bool IsSessionOpened(XPConversation a_conversation)
        {
            return ((Conversation != null) && (a_conversation != null) && (Conversation == a_conversation));
        }

        /// <summary>
        /// Checks that a member can get a control level: not null, not self, sharer running, member
        /// of the attached conversation, and a desktop-sharing media source with a valid endpoint.
        /// On success the endpoint is returned for matching against attendee URIs; otherwise
        /// a_debugInfo names the failed check.
        /// </summary>
        internal bool CheckMemberForCtrlLevel(XPCMember a_member, out ATUri a_endpointUri, out string a_debugInfo)
        {
            a_endpointUri = null;
            a_debugInfo = string.Empty;

            try
            {
                if (a_member == null)
                {
                    a_debugInfo = "Member=null";
                    return false;
                }

                if (a_member.IsSelf)
                {
                    a_debugInfo = "Member=IsSelf";
                    return false;
                }

                if (RdpSharer == null)
                {
                    a_debugInfo = "RdpSharer=null";
                    return false;
                }

                XPConversation conversation = null;
                conversation = Conversation;

                if (a_member.Conversation != conversation)
                {
                    a_debugInfo = "Member.Conversation=<other conversation>";
                    return false;
                }

                IMDesktopSharingMember dsMember = a_member.FindMediaSource<IMDesktopSharingMember>();
                if (dsMember == null)
                {
                    a_debugInfo = "DSMember=null";
                    return false;
                }

                ATUri ep = dsMember.Endpoint;
                if ((ep == null) || (ep.IsValid == false))
                {
                    a_debugInfo = "EndpointURI=<null or invalid>";
                    return false;
                }

                a_endpointUri = ep;
                return true;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                  "CheckMemberForCtrlLevel: Exception: {0}", new object[] { ex });
                a_debugInfo = "Exception in CheckMemberForCtrlLevel";
                return false;
            }
        }

        /// <summary>
        /// Reads the live control level of the first RDP attendee whose URI equals the member's
        /// endpoint. A match on the sharer's own -1 entry, no match, a failed check or an exception
        /// all give CTRL_LEVEL_INVALID, and a_sDebugInfo tells which.
        /// </summary>
        internal CTRL_LEVEL GetCtrlLevel(XPCMember a_member, out string a_sDebugInfo)
        {
            a_sDebugInfo = "Start";

            try
            {
                ATUri endpUri;
                if (CheckMemberForCtrlLevel(a_member, out endpUri, out a_sDebugInfo) == false)
                {
                    return CTRL_LEVEL.CTRL_LEVEL_INVALID;
                }

                a_sDebugInfo = "Enumerate";
                // find corresponding attendee
                foreach (var attendeeEntry in m_AttendeeCollection.CollectionRdp)
                {
                    if (attendeeEntry.Value.AttendeeUri == endpUri)
                    {
                        if (attendeeEntry.Key >= 0)
                        {
                            a_sDebugInfo = "Entry '" + endpUri.ToString() + "' found in RdpSharer.Attendees: " + attendeeEntry.Key;
                            return RdpSharer.Attendees[attendeeEntry.Key].ControlLevel;
                        }
                        else
                        {
                            a_sDebugInfo = "Entry not found, entry.Key < 0";
                            return CTRL_LEVEL.CTRL_LEVEL_INVALID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.TRACE(
                   "GetCtrlLevel: Info: '{0}', Exception: {1}", new object[] { a_sDebugInfo, ex });
                a_sDebugInfo = "Exception in GetCtrlLevel";
            }

            return CTRL_LEVEL.CTRL_LEVEL_INVALID;
        }

        /// <summary>
        /// Interactive goes to one member at a time: matching attendees become Interactive with
        /// their entry Connecting, every other RDP attendee is lowered to View and marked
        /// Connected. Any other requested level lowers all RDP attendees to View; the value itself
        /// is not applied. States are then sent in the background unless closing by change of
        /// direction, and every failure, an unknown member included, surfaces as
        /// CannotSetCtrlLevel.
        /// </summary>
        internal void SetCtrlLevel(XPCMember a_member, CTRL_LEVEL a_ctrlLevel)
        {
            try
            {
                ATUri endpUri;
                string sDebugInfo;
                if (CheckMemberForCtrlLevel(a_member, out endpUri, out sDebugInfo) == false)
                {
                    throw new Exception("Invalid member or sharer not started. " + sDebugInfo);
                }

                if (a_ctrlLevel == CTRL_LEVEL.CTRL_LEVEL_INTERACTIVE)
                {
                    bool bSetSharing = false;
                    foreach (var attendeeEntry in m_AttendeeCollection.CollectionRdp)
                    {
                        if (attendeeEntry.Key >= 0)
                        {
                            if (attendeeEntry.Value.AttendeeUri == endpUri)
                            {
                                // das Member auf Remote-Control setzen
                                bSetSharing = true;
                                // Several entries can carry the same URI, and each of them is set
                                // Interactive.
                                RdpSharer.Attendees[attendeeEntry.Key].ControlLevel = CTRL_LEVEL.CTRL_LEVEL_INTERACTIVE; 

                                attendeeEntry.Value.State = XPCMediaState.Connecting;
                            }
                            else
                            {
                                // den Rest auf View, also auf Aus setzen
                                if (RdpSharer.Attendees[attendeeEntry.Key].ControlLevel != CTRL_LEVEL.CTRL_LEVEL_VIEW)
                                {
                                    RdpSharer.Attendees[attendeeEntry.Key].ControlLevel = CTRL_LEVEL.CTRL_LEVEL_VIEW;
                                }
                                attendeeEntry.Value.State = XPCMediaState.Connected;
                            }
                        }
                    }
                    if (bSetSharing == false)
                    {
                        throw new Exception("Member not found.");
                    }
                }
                else
                {
                    foreach (var attendeeEntry in m_AttendeeCollection.CollectionRdp)
                    {
                        if (attendeeEntry.Key >= 0)
                        {
                            if (RdpSharer.Attendees[attendeeEntry.Key].ControlLevel != CTRL_LEVEL.CTRL_LEVEL_VIEW)
                            {
                                RdpSharer.Attendees[attendeeEntry.Key].ControlLevel = CTRL_LEVEL.CTRL_LEVEL_VIEW;
                            }

                            attendeeEntry.Value.State = XPCMediaState.Connected;
                        }
                    }
                }

                if (!ClosedByChangeDirection)
                {
                    ATCSServices.Forget(SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null));
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                     "GetCtrlLevel: Exception: {0}", new object[] { ex });
                throw new Exception(ResX.Ids_Wds_CannotSetCtrlLevel);
            }
        }

        /// <summary>
        /// Closes only when a_conversation is the attached conversation; unlike CloseSessionAsync
        /// it does not refresh the command states.
        /// </summary>
        internal async Task CloseSessionForConversationAsync(XPConversation a_conversation, bool a_bClosedByChangeDirection)
        {
            WdsLog.DesktopSharing.TRACE(
                "CloseSessionForConversationAsync '{0}', a_bClosedByChangeDirection={1}", new object[] { a_conversation, a_bClosedByChangeDirection });
            if (a_conversation == null)
                return;

            if (Conversation == a_conversation)
            {
                await CloseSharerAsync(a_bClosedByChangeDirection).ContinueWithThreadPool(false);
            }
        }

        /// <summary>
        /// Pause and Resume call the RDP session directly; with no session the null access is
        /// caught and turned into the resource error like any other failure.
        /// </summary>
        internal void Pause()
        {
            try
            {
                RdpSharer.Pause();
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                     "Pause: Exception: {0}", new object[] { ex });
                throw new Exception(ResX.Ids_Wds_SharerCannotPause);
            }
        }

        internal void Resume()
        {
            try
            {
                RdpSharer.Resume();
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                     "Resume: Exception: {0}", new object[] { ex });
                throw new Exception(ResX.Ids_Wds_SharerCannotResume);
            }
        }

        /// <summary>
        /// Stores the flag and then refreshes the sharer/viewer command state, so commands read the
        /// new value.
        /// </summary>
        public void SetAppBarVisible(bool a_visible)
        {
            WdsLog.DesktopSharing.TRACE("SetAppBarVisible to {0}", new object[] { a_visible });
            IsAppBarVisible = a_visible;
            XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedSharerViewer();
        }

        /// <summary>
        /// A normal close, so the revoke is sent, followed by refreshing the sharer/viewer and
        /// control-level command states.
        /// </summary>
        public async Task CloseSessionAsync()
        {
            WdsLog.DesktopSharing.TRACE("CloseSessionAsync", null);
            await CloseSharerAsync(false).ContinueWithThreadPool(false);
            XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedSharerViewer();
            XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
        }

        /// <summary>
        /// Lowers every RDP attendee to View and marks its entry Connected; states are sent only
        /// when a level or state actually changed, while the control-level commands are refreshed
        /// every time. Without a session it returns at once.
        /// </summary>
        public void ResetCtrlLevel()
        {
            WdsLog.DesktopSharing.TRACE("ResetCtrlLevel", null);
            try
            {
                if (RdpSharer == null)
                {
                    return;
                }

                bool bNeedsSending = false;
                foreach (var attendeeEntry in m_AttendeeCollection.CollectionRdp)
                {
                    if (attendeeEntry.Key >= 0)
                    {
                        // alle auf View setzen
                        if (RdpSharer.Attendees[attendeeEntry.Key].ControlLevel != CTRL_LEVEL.CTRL_LEVEL_VIEW)
                        {
                            RdpSharer.Attendees[attendeeEntry.Key].ControlLevel = CTRL_LEVEL.CTRL_LEVEL_VIEW;
                            bNeedsSending = true;
                        }
                        if (attendeeEntry.Value.State != XPCMediaState.Connected)
                        {
                            attendeeEntry.Value.State = XPCMediaState.Connected;
                            bNeedsSending = true;
                        }
                    }
                }

                if (!ClosedByChangeDirection & bNeedsSending)
                {
                    ATCSServices.Forget(SendAttendeeStatesToAllAsync(GetOwnEndpointUri(), null)); // fire and forget
                }

                XPWdsCommandProvider.Instance.RaiseVisibleFeatureChangedCtrlLevel();
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(
                     "ResetCtrlLevel: Exception: {0}", new object[] { ex });
                throw new Exception(ResX.Ids_Wds_CannotSetCtrlLevel);
            }
        }

        /// <summary>
        /// Gets the attendee limit. In dependency of  the user right.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <returns>The attendee limit</returns>
        private int GetAttendeeLimit(XPConversation a_conversation)
        {
            // DesktopSharing.AttendeeLimit is used when above 0; a missing, zero or negative
            // value, a null conversation or a lookup error gives 100.
            try
            {
                if (a_conversation != null)
                {
                    var limit = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.AttendeeLimit", 0);
                    if (limit > 0)
                        return limit;
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 100;
        }

        /// <summary>
        /// Gets the time the client waits for reconnection with the web meeting service.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <returns>Seconds</returns>
        private int GetWebMeetingTimeoutSec(XPConversation a_conversation)
        {
            // DesktopSharing.WebMeetingTimeout, in seconds, is used when above 0; otherwise 20,
            // and a null conversation throws inside the try and also gives 20.
            try
            {
                var limit = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.WebMeetingTimeout", 0);
                if (limit > 0)
                    return limit;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 20;
        }

        /// <summary>
        /// Gets the frame capture iterval.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <returns>The frame capture iterval in milliseconds</returns>
        private int GetFrameCaptureInterval(XPConversation a_conversation)
        {
            // A missing setting reads as -1 and gives 250; 0 passes through as 0; positive values
            // are raised to at least 33, so 10 gives 33 and 100 stays 100; other negative values
            // give 250.
            try
            {
                var interval = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.FrameCaptureInterval", -1);
                if (interval == 0)
                {
                    // 0 = use default
                    return 0;
                }
                if (interval > 0)
                {
                    return Math.Max(interval, 33); // 30 fps = 33ms    
                }   
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 250; /* ca. 4fps */
        }

        /// <summary>
        /// set client setting FrameCapterInterval to sharer {xp,rdp}
        /// </summary>
        /// <param name="a_conversation"></param>
        private void ApplyFrameCaptureInterval(XPConversation a_conversation)
        {
            int intervalToSet = 0;

            try
            {
                intervalToSet = GetFrameCaptureInterval(a_conversation);

                // 0 and 33 leave the RDP default untouched, so a configured 10, raised to 33, is
                // not written either; every other value, the default 250 included, is written to
                // FrameCaptureIntervalInMs.
                if (intervalToSet == 0 || intervalToSet == 33)
                {
                    WdsLog.DesktopSharing.TRACE(
                        () =>
                        string.Format(
                            "Used default FrameCaptureInterval = 33 milliseconds"));
                    return;
                }

                RdpSharer.Properties["FrameCaptureIntervalInMs"] = intervalToSet; 

                WdsLog.DesktopSharing.TRACE(
                    () =>
                    string.Format(
                        "FrameCaptureInterval successfully set to {0} milliseconds", intervalToSet));
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.WARNING(
                    () =>
                    string.Format("Cannot set FrameCaptureIntervalInMs to {0}.\nException: {1}", intervalToSet, ex));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection oberserver is enabled.
        /// </summary>
        /// <param name="a_conversation">The a_conversation.</param>
        /// <returns>1 = yes / 0 = no</returns>
        private int GetConnectionObserverEnabled(XPConversation a_conversation)
        {
            // Any non-negative setting is returned as is; ObserveAttendee only tests for 0, so 2
            // acts like 1. A missing setting or an error gives 1.
            try
            {
                var limit = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.ConnectionObserverEnabled", -1);
                if (limit >= 0)
                    return limit;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 1;
        }

        /// <summary>
        /// Gets a value indicating whether the performance observer is enabled.
        /// </summary>
        /// <param name="a_conversation">The a_conversation.</param>
        /// <returns>1 = yes / 0 = no</returns>
        internal static int GetPerformanceObserverEnabled(XPConversation a_conversation)
        {
            // Defaults to 0; OpenSharerAsync starts the performance observer only for exactly 1.
            try
            {
                var limit = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.PerformanceObserverEnabled", -1);
                if (limit >= 0)
                    return limit;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 0;
        }

        /// <summary>
        /// port protcol the sharers listener listens on
        /// </summary>
        private int GetSharerPortProtocol(XPConversation a_conversation)
        {
            try
            {
                if (a_conversation != null)
                {
                    // Setting 1 maps to 2 and setting 2 to 23; any other value, a null
                    // conversation or an error gives 0.
                    var portprot = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("DesktopSharing.SharerPortProtocol", 0);
                 
                    switch (portprot)
                    {
                        case 1: // 1: /*provided by operating system*/
                            {
                                return 2;
                            }
                        case 2: // 2: /*provided by http.sys*/
                            {
                                return 23;
                            }
                    }                                      
                }
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR(ex);
            }

            return 0; /*automatic*/ 
        }

        /// <summary>
        /// set client setting SharerPortProtocol to sharer {xp,rdp}
        /// </summary>
        /// <param name="a_conversation"></param>
        private void ApplySharerPortProtocol(XPConversation a_conversation)
        {
            int portProtocolToSet = 0;

            try
            {              
                portProtocolToSet = GetSharerPortProtocol(a_conversation);

                // Only a non-zero result is written to the PortProtocol property; a failure to set
                // it is logged as a warning and opening continues.
                if (portProtocolToSet == 0 ) 
                {
                    WdsLog.DesktopSharing.TRACE(
                        () =>
                        string.Format(
                            "Used default PortProtocol = 0 for RdpSharer"));
                    return;
                }

                RdpSharer.Properties["PortProtocol"] = portProtocolToSet;

                WdsLog.DesktopSharing.TRACE(
                    () =>
                    string.Format(
                        "PortProtocol for RdpSharer successfully set to {0} (2:IPV4, 23:IPV6)", portProtocolToSet));
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.WARNING(
                    () =>
                    string.Format("Cannot set PortProtocol for RdpSharer to {0} (2:IPV4, 23:IPV6).\nException: {1}", portProtocolToSet, ex));
            }
        }

        #endregion


        #region Wds Color Sharers

        /// <summary>
        /// A connect reports true at once; otherwise the color follows whether CountRdp exceeds 1,
        /// where OpenSharerAsync adds the sharer's own entry under key -1 through the same
        /// AddOrUpdateRdpAttendee used for viewers. Nothing is raised without a handler, and errors
        /// are only logged.
        /// </summary>
        private void UpdateColorSharerBars(bool a_attendeeConnected)
        {
            try
            {
                var evtArgs = this.EvtCurrentColorConnected;
                if (a_attendeeConnected && (evtArgs != null))
                {
                    // sharer-bar as viewer
                    this.EvtCurrentColorConnected.Invoke(this, true);
                    return;
                }

                // set according to number of real viewers
                var atenddees = this.m_AttendeeCollection;
                if (atenddees == null)
                {
                    return;
                }

                if (evtArgs != null)
                {
                    this.EvtCurrentColorConnected.Invoke(this, atenddees.CountRdp > 1);
                }
                return;
            }
            catch (Exception ex)
            {
                WdsLog.DesktopSharing.ERROR("UpdateColorSharerBars: Exception: {0}", new object[] { ex });
            }

        }

        #endregion
    }
}
