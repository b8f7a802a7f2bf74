/*
 * Drives a small end-call control that appears while a speech conversation is running but its
 * conversation window cannot be seen by the user. The constructor hooks a property observer onto
 * the conversation manager's collection and onto each conversation's flags, primary member, media
 * flags, state and member contact. Nearly every handler funnels into GetConversationInformation,
 * which adopts the latest qualifying speech conversation and refreshes the host window, call
 * number, contact and HasSpeechFlag. For conferences, a second observer watches the user's own
 * conference member state to set or clear HasSpeechFlag. A 500 ms dispatcher timer combines
 * HasSpeechFlag with a screen hit test of the host window's corners to set GuiVisible, and
 * Dispose, reached through Cleanup, stops the timer, detaches the activation event and disposes
 * both observers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Messaging;
using Point = System.Drawing.Point;


namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel for EndCallControl
    /// </summary>
    public sealed class EndCallControlViewModel : ViewModel
    {
        /// <summary>
        /// Contact
        /// </summary>
        private XPContact m_contact;

        /// <summary>
        /// Property observer
        /// </summary>
        private readonly ATPropertyObserver m_observer;

        /// <summary>
        /// Observes the conference member state
        /// </summary>
        private ATPropertyObserver m_conferenceMemberStateObserver;

        /// <summary>
        /// XPhone Model
        /// </summary>
        private XPhoneClient m_model;

        /// <summary>
        /// Hands over the navigation object
        /// </summary>
        /// <value>NavigationItem</value>
        private ConversationNavigationItem m_navigationItem;

        /// <summary>
        /// CallNumber
        /// </summary>
        private string m_callNumber;

        /// <summary>
        /// CallControlToolbar commands
        /// </summary>
        private IReadOnlyList<XPCommand> m_callControlToolbarCommands;

        /// <summary>
        /// Conversation
        /// </summary>
        private XPConversation m_conversation;

        /// <summary>
        /// Switch for visibility
        /// </summary>
        private bool m_hasSpeechFlag;

        /// <summary>
        /// Conversation Window
        /// </summary>
        private Window m_conversationHostWindow;

        /// <summary>
        /// GUI visibility
        /// </summary>
        private Visibility m_guiVisible;

        /// <summary>
        /// Dispatcher timer
        /// </summary>
        private readonly DispatcherTimer m_timer;

        /// <summary>
        /// Flag for name of contact
        /// </summary>
        private string m_contactDisplayName;

        /// <summary>
        /// Creates property observers
        /// </summary>
        private bool m_conferenceMemberObserverCreated;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndCallControlViewModel"/> class.
        /// </summary>
        /// <param name="a_navigationItem">The navigation item.</param>
        public EndCallControlViewModel(ConversationNavigationItem a_navigationItem, Window a_conversationHostWindow)
        {
            // Start hidden; the first timer tick, 500 ms after construction, decides whether the
            // control is shown.
            GuiVisible = Visibility.Hidden;
            // set navigation object to member
            NavigationItem = a_navigationItem;
            // The host window may later be replaced by GetConversationInformation with the
            // conversation's own window or the application's main window.
            ConversationHostWindow = a_conversationHostWindow;

            // Binding model to viewmodel
            m_model = MasterViewModel.Instance.Model;

            // Register observer for Property Changed
            m_observer = ATPropertyObserver.CreateWeak( ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current );
            m_observer = ATPropertyObserver.Create( ATPropertyObserver.SourceReference.Strong );
            // The handlers in the lambda are registered on every conversation in the manager's
            // collection, so a change in any conversation, not only the tracked one, reaches these
            // methods; changes to the collection itself go to HandleConversationsChanged.
            m_observer.RegisterAutoObservableCollectionHandler<XPConversationManager, XPConversation>( XPConversationManager.ConversationsProperty, null, HandleConversationsChanged, default( ATPropertyObserver.SourceReference ), default( ATPropertyObserver.SourceReference ), a_observerConversation =>
            {
                a_observerConversation.RegisterHandler<XPConversation>( XPConversation.FlagsProperty, Conversation_FlagsChanged );
                a_observerConversation.RegisterHandler<XPConversation>( XPConversation.PrimaryMemberProperty, PrimaryMemberChanged );
                a_observerConversation.RegisterHandler<XPConversation>( XPConversation.MediaFlagsProperty, ConversationMediaFlagsChanged );
                a_observerConversation.RegisterHandler<XPConversation>( XPConversation.StateProperty, ConversationStateChanged );
                // Registered with XPCMember as the source type, so XpcMemberContactChanged
                // receives the member rather than the conversation.
                a_observerConversation.RegisterHandler<XPCMember>( XPCMember.ContactProperty, XpcMemberContactChanged);
            } );
            // Handlers can only fire once the manager is added as a source.
            m_observer.AddSource( MasterViewModel.Instance.Model.Main.ConversationManager );

            // Activation is subscribed as well, so a newly activated speech conversation is handed
            // in directly; Dispose removes this handler, since otherwise the manager's event keeps
            // a reference to this view model.
            m_model.Main.ConversationManager.OnConversationActivated += ConversationManagerOnOnConversationActivated;

            // callcontrolcommands
            foreach (var xpConversation in m_model.Main.ConversationManager.Conversations)
            {
                // Picks up calls already running when the view model is created; each qualifying
                // conversation overwrites the previous one, so the last speech conversation in the
                // enumeration ends up tracked.
                GetConversationInformation(xpConversation);
            }
            // Toolbar change callbacks go to CallControlToolbar_Command through the current
            // synchronization context.
            var toolbar = m_model.Main.CommandManager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.ConversationCallControl, 
                                                                                            null, 
                                                                                            null, 
                                                                                            null, 
                                                                                            CallControlToolbar_Command,
                                                                                            SynchronizationContext.Current);
            // Requested before Collection is read; if Collection is still null afterwards,
            // CallControlToolbarCommands keeps its null value.
            toolbar.GetCommands( XPEmptyContext.Instance );
            if( toolbar.Collection != null )
            {
                CallControlToolbarCommands = toolbar.Collection;
            }

            // Create new dispatcher to evaluate if GUI should be closed, if there are no more speech members
            m_timer = new DispatcherTimer( TimeSpan.FromMilliseconds( 500 ), DispatcherPriority.Normal, MustShowGui, Dispatcher.CurrentDispatcher );
            // The timer is bound to the dispatcher of the constructing thread, so MustShowGui runs
            // on that thread and can read WPF window properties.
            m_timer.Start();
        }

        /// <summary>
        /// Checks if the window should be visible or not 
        /// </summary>
        /// <param name="a_sender">sender</param>
        /// <param name="a_e">EventArgs</param>
        private void MustShowGui( object a_sender, EventArgs a_e )
        {
            try
            {
                // Stopped during the check and restarted at its end, so the next check runs 500 ms
                // after this one finishes; if anything throws, Start is skipped, the error is
                // logged and no further ticks occur.
                m_timer.Stop();

                // Shown only when speech is active and none of the host window's corner probes
                // hits that window, for instance when another window fully covers those corners;
                // the getter still forces Hidden when there is no conversation or it lacks the
                // Speech media flag.
                if( HasSpeechFlag && !IsConversationWindowVisibleToUser() )
                {
                    GuiVisible = Visibility.Visible;
                }
                else
                {
                    GuiVisible = Visibility.Hidden;
                }

                m_timer.Start();
            }
            catch ( Exception wpfE_Exception )
            {
                MasterViewModel.Instance.Logger.ERROR( wpfE_Exception );
            }
        }

        /// <summary>
        /// Defines which window shows the endCallControl (relatively)
        /// </summary>
        /// <value>HostWindow</value>
        public Window ConversationHostWindow
        {
            get { return m_conversationHostWindow; }
            set
            {
                m_conversationHostWindow = value;
                RaisePropertyChanged( () => ConversationHostWindow );
            }
        }

        /// <summary>
        /// The conversation object
        /// </summary>
        /// <value>Conversation</value>
        public XPConversation Conversation
        {
            // Read-only; assigned only inside GetConversationInformation and null until a speech
            // conversation that is neither terminated nor terminating has been seen.
            get { return m_conversation; } 
        }

        /// <summary>
        /// The call number of the call party
        /// </summary>
        /// <value>CallNumber</value>
        public string CallNumber
        {
            get { return m_callNumber; }
            set
            {
                m_callNumber = value;
                RaisePropertyChanged( () => CallNumber );
            }
        }

        /// <summary>
        /// The contact of the call party
        /// </summary>
        /// <value>Contact</value>
        public XPContact Contact
        {
            get { return m_contact; }
            set
            {
                m_contact = value;
                RaisePropertyChanged( () => Contact );
            }
        }

        /// <summary>
        /// The displayed name of the contact
        /// </summary>
        /// <value>Contact display name</value>
        public string ContactDisplayName
        {
            get { return m_contactDisplayName; }
            set
            {
                m_contactDisplayName = value;
                RaisePropertyChanged( () => ContactDisplayName );
            }
        }

        /// <summary>
        /// Hands over the navigation object
        /// </summary>
        /// <value>NavigationItem</value>
        public ConversationNavigationItem NavigationItem
        {
            get { return m_navigationItem; }
            set
            {
                // Null is ignored, so once set the navigation item cannot be cleared through this
                // setter.
                if(m_navigationItem == value || value == null)
                    return;
                m_navigationItem = value;
                RaisePropertyChanged( () => NavigationItem );
            }
        }

        /// <summary>
        /// Gets the call control toolbar commands
        /// </summary>
        /// <value>Toolbar commands</value>
        public IReadOnlyList<XPCommand> CallControlToolbarCommands
        {
            get { return m_callControlToolbarCommands; }
            private set
            {
                // object.Equals compares references unless the list type overrides Equals, so
                // passing the same collection instance again raises nothing.
                if(Equals(m_callControlToolbarCommands, value))
                    return;
                m_callControlToolbarCommands = value;
                RaisePropertyChanged(() => CallControlToolbarCommands);
            }
        }

        /// <summary>
        /// Switch for visibility
        /// </summary>
        /// <value>Flag for visibility</value>
        public bool HasSpeechFlag
        {
            get { return m_hasSpeechFlag; }
            set
            {
                if( m_hasSpeechFlag == value )
                {
                    return;
                }
                m_hasSpeechFlag = value;
                RaisePropertyChanged( () => HasSpeechFlag );
                // GuiVisible is raised too so bindings re-read its getter, which combines the
                // stored value with the current conversation's media flags.
                RaisePropertyChanged( () => GuiVisible );
            }
        }

        /// <summary>
        /// Visibility of the gui
        /// </summary>
        /// <value>GUI visibility</value>
        public Visibility GuiVisible
        {
            get
            {
                // No tracked conversation, or one that has lost the Speech media flag, hides the
                // control whatever MustShowGui last stored.
                if( m_conversation == null )
                {
                    return Visibility.Hidden;
                }
                if( !m_conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech ))
                {
                    return Visibility.Hidden;
                }

                return m_guiVisible;
            }
            set
            {
                if( m_guiVisible == value )
                {
                    return;
                }
                // The stored value is compared, not the getter result, so a change notification
                // happens only when MustShowGui or the constructor changes it.
                m_guiVisible = value;
                RaisePropertyChanged(() => GuiVisible );
            }
        }

        /// <summary>
        /// Gets all conversation information
        /// </summary>
        /// <param name="a_conversation">The conversation</param>
        private void GetConversationInformation( XPConversation a_conversation )
        {
            if( a_conversation == null )
            {
                return;
            }
            // Are there speech members?
            if( a_conversation.MediaFlags.HasFlag( XPCMediaFlags.Speech ) && a_conversation.State != XPCState.Terminated )
            {
                // Is conversation terminating?
                if( a_conversation.Reason.HasFlag( XPCReason.Terminating ) )
                {
                    // A conversation flagged as terminating is ignored entirely, leaving the
                    // previously tracked conversation and its data in place.
                    return;
                }
                // The latest qualifying conversation replaces the tracked one, whichever
                // conversation raised the event.
                m_conversation = a_conversation;
                var conversationViewState = ConversationViewState.GetOrAdd( a_conversation );
                // Falls back to the application's main window when there is no view state or
                // window, so the visibility probe then tests the main window.
                ConversationHostWindow = conversationViewState?.ConversationWindow ?? Application.Current.MainWindow;

                // Calls conferenceRoom or Conversation.HasSpeech property
                if( a_conversation.MediaFlags.HasFlag( XPCMediaFlags.Speech ) && a_conversation.IsConference )
                {
                    // Only the member marked IsSelf matters; a null room or member list yields
                    // null and skips the conference handling.
                    var member = a_conversation.ConferenceRoom?.Members?.FirstOrDefault( a_x => a_x.IsSelf );
                    if( member != null )
                    {
                        // Stumble upon corner case, when member enters the conference letting it enter speech mode
                        AttachToConferenceMemberStateObserver( member );
                        // Here HasSpeechFlag is only ever set to true; clearing it for a
                        // conference is left to OnConferenceMemberStateChanged.
                        if( member.State == enumConferenceMemberStates.CFMS_CONNECTED )
                        {
                            HasSpeechFlag = true;
                        }
                    }
                }
                else
                {
                    // The enclosing test already required the Speech flag, so this assigns true;
                    // the only place that sets false is OnConferenceMemberStateChanged.
                    HasSpeechFlag = a_conversation.MediaFlags.HasFlag( XPCMediaFlags.Speech );
                }

                var call = a_conversation.PrimaryMember?.FindMediaSource<XPCall>();
                if( call != null )
                {
                    // Display-formatted dialed or partner number of the primary member's call;
                    // left unchanged when the member has no call.
                    CallNumber = call.GetDialedOrPartnerNumber().GetCallNumber( enumCallNumberFormat.CNFMT_DISPLAY );
                }

                if( a_conversation.PrimaryMember?.Contact == null )
                {
                    // Without a contact, the member description supplies the display name.
                    if( a_conversation.PrimaryMember?.Description != null )
                    {
                        ContactDisplayName = a_conversation.PrimaryMember.Description?.ToString();
                    }
                    // Returning here leaves Contact holding whatever value it had before.
                    return;
                }

                Contact = a_conversation.PrimaryMember.Contact;
                // Contact is assigned first because the display name is read back through that
                // property.
                ContactDisplayName = Contact.DisplayName;
            }
        }

        /// <summary>
        /// Attaches to property observer for conference member
        /// </summary>
        /// <param name="a_conferenceMember">The conference member</param>
        private void AttachToConferenceMemberStateObserver( ATTConferenceMember a_conferenceMember )
        {
            // The observer is created lazily on the first conference and then reused; the flag
            // keeps it from being created again.
            if( !m_conferenceMemberObserverCreated )
            {
                m_conferenceMemberObserverCreated = true;
                m_conferenceMemberStateObserver = ATPropertyObserver.CreateWeak( ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current );
                m_conferenceMemberStateObserver.RegisterHandler<ATTConferenceMember>( ATTConferenceMember.StateProperty, OnConferenceMemberStateChanged );
            }
            // The member is handed to the shared observer on every call, including repeat calls
            // for the same member.
            m_conferenceMemberStateObserver.AddOrReplaceSource( a_conferenceMember );
        }

        /// <summary>
        /// Conference member state changed 
        /// </summary>
        /// <param name="a_arg1">Sender</param>
        /// <param name="a_arg2">The event args</param>
        private void OnConferenceMemberStateChanged( ATTConferenceMember a_arg1, System.ComponentModel.PropertyChangedEventArgs a_arg2 )
        {
            // Corner case: User enters speech/conferenceroom, while we will have no update on HasSpeech, since we removed our original attachment
            if( a_arg1 != null && a_arg1.IsSelf )
            {
                // Reads the tracked Conversation, not the member's own conversation; e.g. the self
                // member turning CFMS_CONNECTED while that conversation has Speech gives true, any
                // other state gives false, and the next timer tick then hides the control.
                if( a_arg1.State == enumConferenceMemberStates.CFMS_CONNECTED && Conversation.MediaFlags.HasFlag( XPCMediaFlags.Speech ) )
                {
                    HasSpeechFlag = true;
                }
                else
                {
                    HasSpeechFlag = false;
                }
            }
        }

        /// <summary>
        /// Conversation Activated event action
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="a_xpConversationActivatedEventArgs">The conversation event args</param>
        private void ConversationManagerOnOnConversationActivated( object sender, XPConversationActivatedEventArgs a_xpConversationActivatedEventArgs )
        {
            try
            {
                // Only newly created conversations are handled; activating an existing one changes
                // nothing here.
                if( a_xpConversationActivatedEventArgs.NewConversation )
                {
                    MasterViewModel.Instance.Logger.INFO( "ConversationManagerOnOnConversationActivated: new Conversation");

                    var conversation = a_xpConversationActivatedEventArgs.Conversation;
                    // Non-speech conversations are skipped up front; GetConversationInformation
                    // would ignore them as well.
                    if( !conversation.MediaFlags.HasFlag( XPCMediaFlags.Speech ) )
                    {
                        return;
                    }
                    GetConversationInformation( conversation );
                }
            }
            catch ( Exception wpfE_Exception )
            {
                MasterViewModel.Instance.Logger.ERROR( wpfE_Exception );
            }
        }

        /// <summary>
        /// Primary member changed handling 
        /// </summary>
        /// <param name="a_conversation">conversation</param>
        /// <param name="a_args">event args</param>
        private void PrimaryMemberChanged( XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args )
        {
            try
            {
                var xpMemberArgs = a_args.OfType<XPCMember>();
                if( xpMemberArgs != null )
                {
                    // A primary member change triggers a full refresh of the tracked data from
                    // this conversation.
                    GetConversationInformation( a_conversation );
                }
            }
            catch ( Exception wpfE_Exception )
            {
                MasterViewModel.Instance.Logger.ERROR( wpfE_Exception );
            }
        }

        /// <summary>
        /// Member contact changed 
        /// </summary>
        /// <param name="a_member">The member</param>
        /// <param name="a_args">The events args</param>
        private void XpcMemberContactChanged( XPCMember a_member, System.ComponentModel.PropertyChangedEventArgs a_args )
        {
            try
            {
                // Updates call number and Contact from the member but not ContactDisplayName, and
                // the member may belong to any observed conversation.
                if( a_member != null )
                {
                    var call = a_member.FindMediaSource<XPCall>();
                    if( call != null )
                    {
                        CallNumber = call.GetDialedOrPartnerNumber().GetCallNumber( enumCallNumberFormat.CNFMT_DISPLAY );
                    }
                    var contact = a_member.Contact;
                    if( contact != null )
                    {
                        // A null contact leaves the previous Contact in place.
                        Contact = contact;
                    }
                }
            }
            catch ( Exception wpfE_Exception )
            {
                MasterViewModel.Instance.Logger.ERROR( wpfE_Exception );
            }
        }

        /// <summary>
        /// Conversation state changed
        /// </summary>
        /// <param name="a_conversation">The conversation object</param>
        /// <param name="a_args">The events args</param>
        private void ConversationStateChanged( XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args )
        {
            // The contact is copied even when the conversation does not qualify in
            // GetConversationInformation, such as a terminated one.
            if( a_conversation.PrimaryMember?.Contact != null )
            {
                Contact = a_conversation.PrimaryMember.Contact;
            }

            GetConversationInformation( a_conversation );

            // On termination the end-call window is fetched through the messenger and asked to
            // close for this conversation.
            if( a_conversation.State == XPCState.Terminated )
            {
                Window endCallControlWindow = null;
                // MVVM Light's messenger delivers synchronously, so the callback has assigned the
                // window before the next line runs; if no recipient answers, the variable stays
                // null and nothing is closed.
                Messenger.Default.Send( ViewFactoryCallbackMessage.GetEndCallControlWindow( a_wnd => endCallControlWindow = a_wnd ) );
                (endCallControlWindow as IEndCallWindow)?.TryCloseWindow(a_conversation);
            }
        }
        
        /// <summary>
        /// ConversationManager items changed
        /// </summary>
        /// <param name="a_manager">conversation</param>
        /// <param name="a_source">source</param>
        /// <param name="a_change">events args</param>
        private void HandleConversationsChanged( XPConversationManager a_manager, object a_source, NotifyCollectionChangedEventArgs a_change )
        {
            var items = a_change.NewItems;
            // Only additions are handled; removals and resets carry no NewItems and return here.
            if( a_change.NewItems == null )
            {
                return;
            }
            foreach( var item in items )
            {
                var model = item as XPConversation;
                // Items that are not conversations or lack the Speech media flag are skipped.
                if( model != null && model.MediaFlags.HasFlag( XPCMediaFlags.Speech ) )
                {
                    GetConversationInformation( model );
                }
            }
        }

        /// <summary>
        /// Flags changed
        /// </summary>
        /// <param name="a_conversation">Conversation</param>
        /// <param name="a_e">events args</param>
        private void Conversation_FlagsChanged( XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_e )
        {
            if( a_conversation == null )
            {
                return;
            }
            // Flag changes, such as a terminating reason, are re-evaluated through the same path,
            // where a terminating conversation returns early.
            GetConversationInformation( a_conversation );
        }

        /// <summary>
        /// MediaFlags changed
        /// </summary>
        /// <param name="a_conversation">Conversation</param>
        /// <param name="a_args">events args</param>
        private void ConversationMediaFlagsChanged(XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            if( a_conversation == null )
            {
                return;
            }
            // Gaining the Speech media flag makes a conversation qualify; losing it changes no
            // tracked data here, while the GuiVisible getter hides the control if it is the
            // tracked conversation.
            GetConversationInformation( a_conversation );
        }

        /// <summary>
        /// Change buttons of toolbar
        /// </summary>
        /// <param name="a_toolBar">The toolbar</param>
        private void CallControlToolbar_Command(XPCommandToolbar a_toolBar)
        {
            try
            {
                // The collection instance is kept; raising the property makes bindings re-read the
                // commands after the toolbar reports a change.
                RaisePropertyChanged( () => CallControlToolbarCommands );
            }
            catch ( Exception wpfE_Exception )
            {
                ViewModel.Logger.ERROR( wpfE_Exception );
            }
        }

        /// <summary>
        /// Checks, if window is visible
        /// </summary>
        /// <returns>true - window visible / false - window not visible</returns>
        private bool IsConversationWindowVisibleToUser()
        {
            if( ConversationHostWindow == null )
            {
                return false;
            }
            // Supplies the native handle compared with the window found under each probe point.
            var windowHelper = new WindowInteropHelper( ConversationHostWindow );
            var visiblePoints = new List<Point>();
            var left = (int)ConversationHostWindow.Left;
            var top = (int)ConversationHostWindow.Top;
            var right = (int)ConversationHostWindow.Left + (int)ConversationHostWindow.Width;
            var bottom = (int)ConversationHostWindow.Top + (int)ConversationHostWindow.Height;
            // Four probes sit one unit inside each corner; e.g. Left 100, Top 50, Width 400,
            // Height 300 gives (101,51), (499,51), (499,349) and (101,349).
            visiblePoints.Add( new Point( left + 1, top + 1 ) );
            visiblePoints.Add( new Point( right - 1, top + 1 ) );
            visiblePoints.Add( new Point( right - 1, bottom - 1 ) );
            visiblePoints.Add( new Point( left + 1, bottom - 1 ) );
            foreach( var point in visiblePoints )
            {
                // WindowFromPoint returns the window at that screen point, so one uncovered corner
                // of the host window is enough to count as visible.
                if( NativeMethods.WindowFromPoint( point ).Equals( windowHelper.Handle ) )
                {
                    return true;
                }
            }
            // All four corners belonging to other windows counts as not visible, even if the
            // middle of the host window shows.
            return false;
        }

        /// <summary>
        /// Dispose and clean up the ViewModel
        /// </summary>
        public void Dispose()
        {
            try
            {
                m_timer?.Stop();
                ATCSServices.SafeDispose( m_timer );
                if( m_model != null )
                {
                    // Unsubscribing and then nulling m_model makes a second Dispose skip this
                    // block.
                    m_model.Main.ConversationManager.OnConversationActivated -= ConversationManagerOnOnConversationActivated;
                    m_model = null;
                }
                // The conference observer is still null if no conference was ever seen; it is
                // passed to SafeDispose as it is.
                ATCSServices.SafeDispose( m_conferenceMemberStateObserver );
                ATCSServices.SafeDispose( m_observer );
            }
            catch ( Exception wpfE_Exception )
            {
                Logger.ERROR( wpfE_Exception );
            }
        }

        ///<summary>
        /// Cleans up the MVVM ViewModel
        ///</summary>
        public override void Cleanup()
        {
            // Releases this view model's timer, event subscription and observers before the base
            // MVVM cleanup runs.
            Dispose();
            base.Cleanup();
        }
    }
}
