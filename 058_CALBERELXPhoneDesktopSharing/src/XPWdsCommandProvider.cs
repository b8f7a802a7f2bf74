/*
 * Supplies the desktop sharing commands (start and stop presenting, open, unhold and close the
 * viewer, hide the area, toggle smart sizing, and set a member's control level) to toolbars for
 * conversations, conversation members and toasts. The constructor builds every ATCommand once,
 * binding each to its Execute, CanExecute and IsVisible methods. It then wires three weak property
 * observers whose handlers re-attach viewer sessions or call the RaiseVisibleFeatureChanged
 * helpers, so that toolbars ask the commands for visibility again. Starting a presentation takes
 * two steps: the command sends a screen selection message, and the chosen screen later runs the
 * private continuation overload. The two running flags are shared by the start and stop paths so
 * that neither can overlap the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.GUI.Windows;
using CALBEREL.GUI.Windows.Controls;
using CALBEREL.GUI.Windows.Screen;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;

namespace CALBEREL.XPhone.DesktopSharing
{
  /// <summary>
  /// Implements <see cref="IXPCommandProvider"/> for conversation
  /// </summary>
  public class XPWdsCommandProvider: IXPCommandProvider<XPConversation>, IXPCommandProvider<XPCMember>, IXPCommandProvider<XPCToast> {
    #region Public types
    /// <summary>
    /// Signature for a message box callback: a message, an optional caption, buttons that default
    /// to OK and an optional owner window, returning the button the user chose.
    /// </summary>
    public delegate MessageBoxResult ShowMessageAction(string a_message, string a_caption = "", MessageBoxButton a_button = MessageBoxButton.OK, Window a_owner = null);
    #endregion

    #region Ctors

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="a_main"></param>
    public XPWdsCommandProvider(XPComponentMain a_main) {
      // Everything below reads Main.ConversationManager, so a null main is rejected before any
      // command or observer is built.
      if (a_main == null) {
        throw new ArgumentNullException("a_main");
      }

      // Main has to be assigned before the observer wiring further down, which enumerates
      // Main.ConversationManager.Conversations.
      Main = a_main;

      // NOTE: Due to logical dependencies member PropertyObserver is created before methods are called.
      // The 'command' variables will be initialized before it:
      m_instance = this;

      // Both guard flags start cleared, so the first start or stop request is not rejected as
      // already running.
      WdsSharerStartPresentationRunning = false;
      WdsSharerStopPresentationRunning = false;

      // Desktop sharing commands for conversation
      m_cmdWdsSharerStartPresentation = new ATCommand<XPConversation>(ATCommandId.WdsSharerStartPresentation, WdsSharerStartPresentation_ExecuteAsync, WdsSharerStartPresentation_CanExecute, WdsSharerStartPresentation_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_StartPresentationCmdText, (a_conversation, a_data) => (a_conversation.IsConversationWithBlockedPerson()) ? ResX.Ids_WdsSharer_CantStartPresentationWithBlockedPersonTooltipText : ResX.Ids_WdsSharer_StartPresentationTooltipText);
      // Stop is enabled only while the sharer's app bar is visible, the exact inverse of the first
      // check in start's CanExecute.
      m_cmdWdsSharerStopPresentation = new ATCommand<XPConversation>(ATCommandId.WdsSharerStopPresentation, WdsSharerStopPresentation_ExecuteAsync, WdsSharerStopPresentation_CanExecute, WdsSharerStopPresentation_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_StopPresentationCmdText, (a_group, a_data) => ResX.Ids_WdsSharer_StopPresentationTooltipText);
      // The viewer commands use a CanExecute that always returns true, so only their IsVisible
      // methods decide whether they appear.
      m_cmdWdsViewerOpen = new ATCommand<XPConversation>(ATCommandId.WdsViewerOpen, WdsViewerOpen_Execute, (a_group, a_data) => true, WdsViewerOpen_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_OpenCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_OpenTooltipText);
      // Unhold reuses the Open command's text and tooltip, so both look the same on a toolbar.
      m_cmdWdsViewerUnhold = new ATCommand<XPConversation>(ATCommandId.WdsViewerUnhold, WdsViewerUnhold_Execute, (a_group, a_data) => true, WdsViewerUnhold_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_OpenCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_OpenTooltipText);
      m_cmdWdsViewerClose = new ATCommand<XPConversation>(ATCommandId.WdsViewerClose, WdsViewerClose_Execute, (a_group, a_data) => true, WdsViewerClose_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_CloseCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_CloseTooltipText);
      m_cmdWdsViewerHideArea = new ATCommand<XPConversation>(ATCommandId.WdsViewerHideArea, WdsViewerHideArea_Execute, (a_group, a_data) => true, WdsViewerHideArea_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_HideAreaCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_HideAreaTooltipText);
      m_cmdWdsViewerSmartSizingOn = new ATCommand<XPConversation>(ATCommandId.WdsViewerSmartSizingOn, WdsViewerSmartSizingOn_Execute, (a_group, a_data) => true, WdsViewerSmartSizingOn_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_SmartSizingOnCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_SmartSizingOnTooltipText);
      m_cmdWdsViewerSmartSizingOff = new ATCommand<XPConversation>(ATCommandId.WdsViewerSmartSizingOff, WdsViewerSmartSizingOff_Execute, (a_group, a_data) => true, WdsViewerSmartSizingOff_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsViewer_SmartSizingOffCmdText, (a_group, a_data) => ResX.Ids_WdsViewer_SmartSizingOffTooltipText);
      // The two member-typed commands act on the XPCMember passed by the toolbar; they are
      // refreshed together with the conversation variants in RaiseVisibleFeatureChangedCtrlLevel.
      m_cmdWdsSetCtrlLevelView = new ATCommand<XPCMember>(ATCommandId.ConversationMemberWdsSetCtrlLevelView, WdsSharerSetCtrlLevelView_Execute, (a_group, a_data) => true, WdsSharerSetCtrlLevelView_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelViewCmdText, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelViewTooltipText);
      m_cmdWdsSetCtrlLevelInteract = new ATCommand<XPCMember>(ATCommandId.ConversationMemberWdsSetCtrlLevelInteract, WdsSharerSetCtrlLevelInteract_Execute, (a_group, a_data) => true, WdsSharerSetCtrlLevelInteract_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelInteractCmdText, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelInteractTooltipText);

      // This is a conversation members command.
      // It is executed for the primary member.
      m_cmdWdsSetCtrlLevelViewConversation = new ATCommand<XPConversation>(ATCommandId.ConversationMemberWdsSetCtrlLevelView, WdsSharerSetCtrlLevelViewConversation_Execute, (a_group, a_data) => true, WdsSharerSetCtrlLevelViewConversation_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelViewCmdText, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelViewTooltipText);
      // These conversation-typed commands reuse the member command ids; the AddCommand overload
      // for XPConversation chooses them, while the XPCMember overload chooses the member variants.
      m_cmdWdsSetCtrlLevelInteractConversation = new ATCommand<XPConversation>(ATCommandId.ConversationMemberWdsSetCtrlLevelInteract, WdsSharerSetCtrlLevelInteractConversation_Execute, (a_group, a_data) => true, WdsSharerSetCtrlLevelInteractConversation_IsVisible, null, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelInteractCmdText, (a_group, a_data) => ResX.Ids_WdsSharer_SetCtrlLevelInteractTooltipText);

      // Sharer Property changes for command visibility
      PropertyObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
      // Any change to the conversation collection re-attaches every conversation. The per-item
      // observer handles a change of an individual conversation's desktop sharing session or
      // state.
      PropertyObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPConversation>, XPConversation>(null, (x, s, c) => {
                                                                    AttachConversations();
                                                                  },
                                                                  default(ATPropertyObserver.SourceReference),
                                                                  conversationObserver => {
                                   // A new DesktopSharing value is handed to the conversation's
                                   // viewer through AttachConversation; a null value is ignored
                                   // there.
                                   conversationObserver.RegisterHandler<XPConversation>(XPConversation.DesktopSharingProperty, (s, c) => {
                                                                          AttachConversation(s);
                                                                        });

                                   // Passes force = false, so a state change detaches the viewer
                                   // session only when the conversation has reached Terminated.
                                   conversationObserver.RegisterHandler<XPConversation>(XPConversation.StateProperty, (s, c) => {
                                                                          DetachConversation(s, false);
                                                                        });
                                 });
      // The collection source is added after the handlers are registered. The call right after
      // this attaches conversations that already have a session, because no collection change will
      // be reported for them.
      PropertyObserver.AddCollectionSource(Main.ConversationManager.Conversations, default(ATPropertyObserver.SourceReference));
      // Check if desktopsharing session already exists
      AttachConversations();

      // Sharer Property changes for command visibility for ctrl level
      PropertyObserverForCtrlLevel = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
      // This observer starts without sources; AddCommand adds each conversation and its primary
      // member when a control level command is placed on a toolbar.
      PropertyObserverForCtrlLevel.RegisterHandler<XPCMember>(XPCMember.ContactProperty, OnConversationContactChanged);
      PropertyObserverForCtrlLevel.RegisterHandler<XPConversation>(XPConversation.IsConferenceProperty, OnConversationConferenceChanged);
      // Registration is completed here because sources are only added later, in AddCommand.
      PropertyObserverForCtrlLevel.CompleteRegistration();

      // Conversation Property changes for command visibility for starting presentation
      PropertyObserverForStartPresentation = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
      // These properties match the inputs of WdsSharerStartPresentation_IsVisible (conference
      // flag, meeting and role flags, primary member and its URI), so any change to them triggers
      // a fresh visibility query.
      PropertyObserverForStartPresentation.RegisterHandler<XPConversation>(XPConversation.IsConferenceProperty, (conversation, args) => RaiseVisibleFeatureChangedSharerViewer());
      PropertyObserverForStartPresentation.RegisterHandler<XPConversation>(XPConversation.PrimaryMemberProperty, (conversation, args) => RaiseVisibleFeatureChangedSharerViewer());
      PropertyObserverForStartPresentation.RegisterHandler<XPConversation>(XPConversation.FlagsProperty, (conversation, args) => RaiseVisibleFeatureChangedSharerViewer());
      PropertyObserverForStartPresentation.RegisterHandler<XPCMember>(XPCMember.UriProperty, (conversation, args) => RaiseVisibleFeatureChangedSharerViewer());
      // A change of the contact's presence role and rights also re-queries CanExecute, because the
      // blocked-person check in CanExecute and in the tooltip can change with it.
      PropertyObserverForStartPresentation.RegisterHandler<XPContact>(XPContact.PresenceRoleAndRightsProperty, (conversation, args) => { RaiseVisibleFeatureChangedSharerViewer(); m_cmdWdsSharerStartPresentation.RaiseFeaturesChanged(ATCommand.Feature.CanExecute); });
      PropertyObserverForStartPresentation.CompleteRegistration();
      }

    #endregion

    #region Privates/internals

    /// <summary>
    /// Property observer for class members
    /// </summary>
    private ATPropertyObserver PropertyObserver { get; set; }

    /// <summary>
    /// Property observer for class members for analyzing ctrl level
    /// </summary>
    private ATPropertyObserver PropertyObserverForCtrlLevel { get; set; }

    /// <summary>
    /// Property observer for class members for analyzing starting presentation
    /// </summary>
    private ATPropertyObserver PropertyObserverForStartPresentation { get; set; }

    /// <summary>
    /// Attaches a conversation and establish connection to handlers.
    /// </summary>
    /// <param name="a_conversation"></param>
    private void AttachConversation(XPConversation a_conversation) {
      // Every exception, including the null argument thrown just below, is logged and swallowed,
      // so observer callbacks and the loop in AttachConversations never see a failure from here.
      try {
        if (a_conversation == null) {
          throw new ArgumentNullException("a_conversation");
        }

        var session = a_conversation.DesktopSharing;
        // A conversation without a desktop sharing session has nothing to attach; this is a normal
        // case and is not logged.
        if (session == null) {
          return;
        }

        // The session is bound to the viewer object that belongs to this conversation.
        a_conversation.GetWdsViewer().AttachSession(session);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("AttachConversation {0}, Exception '{1}'", new object[] { a_conversation, ex });
      }
    }

    /// <summary>
    /// Attaches all conversations to the manager.
    /// </summary>
    private void AttachConversations() {
      try {
        // Each conversation is attached on its own; AttachConversation catches its own failures,
        // so one bad conversation does not stop the rest. Only an exception from the enumeration
        // itself reaches the outer catch.
        foreach (XPConversation conversation in Main.ConversationManager.Conversations) {
          AttachConversation(conversation);
        }
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("AttachConversations: Exception '{0}'", new object[] { ex });
      }
    }

    /// <summary>
    /// Detaches conversation when
    ///   a_bForce is true
    /// or
    ///   state is Closed.
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_bForce"></param>
    private void DetachConversation(XPConversation a_conversation, bool a_bForce) {
      try {
        // Without force, only the Terminated state detaches; for example a change into any other
        // state returns here and leaves the session attached. A null conversation throws inside
        // the try and is only logged.
        if (a_bForce == false && a_conversation.State != XPCState.Terminated) {
          return;
        }

        // The viewer's session binding is released; a later DesktopSharing change can attach a
        // session again.
        a_conversation.GetWdsViewer().DetachSession();
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("DetachConversation {0}, Exception '{1}'", new object[] { a_conversation, ex});
      }
    }

    /// <summary>
    /// Updates the ctrl level commands when the contact of a member changes.
    /// </summary>
    /// <param name="a_member"></param>
    /// <param name="a_args"></param>
    private void OnConversationContactChanged(XPCMember a_member, PropertyChangedEventArgs a_args) {
      // Any contact change refreshes all four control level commands, not only those of this
      // member.
      RaiseVisibleFeatureChangedCtrlLevel();
    }

    /// <summary>
    /// Updates the ctrl level commands when the conference state of a conversation changes.
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_args"></param>
    private void OnConversationConferenceChanged(XPConversation a_conversation, PropertyChangedEventArgs a_args) {
      // A conference can only be toggled through the primary member's visibility checks, so all
      // control level commands are refreshed.
      RaiseVisibleFeatureChangedCtrlLevel();
    }

    /// <summary>
    /// Gets whether the sharer has established a starting session request.
    /// </summary>
    private bool WdsSharerStartPresentationRunning {
      // Set at the start of the screen-selected continuation and cleared in its finally block;
      // while it is set, both start and stop requests are refused.
      get;
      set;
    }

    /// <summary>
    /// Gets whether the sharer has established a closing session request.
    /// </summary>
    private bool WdsSharerStopPresentationRunning {
      // Set by WdsSharerStopPresentation_ExecuteAsync around CloseSharerAsync and cleared in its
      // finally block.
      get;
      set;
    }

    /// <summary>
    /// Check whether command can be executed
    /// (This is checked by the command manager)
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerStartPresentation_CanExecute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      // With the sharer's app bar visible, start is disabled; stop's CanExecute requires the
      // opposite, so at most one of the two is enabled at a time.
      if (a_conversation.Manager.GetWdsSharer().IsAppBarVisible == true) {
        return false;
      }

      // The same blocked-person test picks the alternative tooltip in the constructor, so a
      // disabled command also explains itself.
      if (a_conversation.IsConversationWithBlockedPerson()) {
        return false;
      }

      // Conversations whose flags report closed or scheduled cannot start a presentation.
      if (a_conversation.Flags.IsClosedOrScheduled()) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Check whether command can be executed
    /// (This is checked by the command manager)
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerStopPresentation_CanExecute(XPConversation a_conversation, IATCommandData a_atCommandData) {      
      // Stop is enabled exactly when the app bar is visible; nothing about the conversation itself
      // is checked here.
      var bIsAppBarVisible = a_conversation.Manager.GetWdsSharer().IsAppBarVisible;
      if (bIsAppBarVisible == false) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Check whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerStartPresentation_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        // Without command data, the command is never shown; the execute path needs that data to
        // find its owner element.
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // Precondition: Desktop sharing is opened in a meeting or a 1:1 call

        if (a_conversation.IsConference == true && a_conversation.Flags.IsMeeting() == false && a_conversation.Flags.AreMemberRolesDisabled() == false) {
          // A conference is hidden unless it is a meeting or has member roles disabled; for
          // example IsConference true, no meeting flag and roles enabled returns false, while a
          // 1:1 call skips this test.
          return false;
        }

        // Only the workplace feature decides visibility; the license is checked at execution,
        // where its absence raises the no-license message instead of hiding the command.
        XPWdsExtensionMethods.HasDesktopSharingFeature(a_conversation, out var bWorkplace, out var bLicense, out var bLimitScreenSharingResolution);
        if (bWorkplace == false) {
          return false;
        }

        // In a 1:1 call the primary member must exist and have a URI of kind UserGuid; any other
        // kind hides the command.
        if (a_conversation.IsConference == false) {
          var primaryMember = a_conversation.PrimaryMember;
          if (primaryMember == null || primaryMember.Uri == null) {
            return false;
          }

          if (primaryMember.Uri.Kind != ATUri.UriKind.UserGuid) {
            return false;
          }
        }

        // Once this conversation has an open sharer session, start is hidden and
        // WdsSharerStopPresentation_IsVisible returns true instead.
        if (a_conversation.Manager.GetWdsSharer().IsSessionOpened(a_conversation)) {
          return false;        
        }

        return true;
      } catch (Exception ex) {
        // Any failure during the checks is logged and hides the command rather than breaking the
        // toolbar.
        WdsLog.DesktopSharing.ERROR("WdsSharerStartPresentation_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation">The conversation</param>
    /// <param name="a_atCommandData">Additional command data</param>
    /// <returns>A task</returns>
    private Task WdsSharerStartPresentation_ExecuteAsync(XPConversation a_conversation, IATCommandData a_atCommandData) {
      // Before sending information to the process, we have to get the handle of the monitor.
      // This task is asynchron, hence we have to delay the main work until the answer is computed.

      // Get 'owner' from toolbar de via attribute 'ownerGetter' of the element that the command is assigned to.
      a_atCommandData.GetCommandData<UIElement>("Owner", out var owner);
      // Without an owner element there is no place to show the screen picker, so nothing happens
      // and no task is returned.
      if (owner == null) {
        return null;
      }

      // The menu is used as the messenger token below, so only a picker registered for this menu
      // reacts.
      Menu commandsMenu = null;

      // First try to get the menu from the toolbar, which is more reliable and robust
      if (owner is Menu menu) {
        // When the owner element is itself the menu, it is used directly; otherwise the visual
        // tree is searched upward for the nearest Menu.
        commandsMenu = menu;
      } else {
        // Oups not working, so find the menu
        commandsMenu = owner.FindVisualAncestor<Menu>();
      }

      // With no menu found, the failure is only logged and the command ends silently.
      if (commandsMenu == null) {
        WdsLog.DesktopSharing.ERROR("CommandsMenu is null - WdsSharerStartPresentation_ExecuteAsync for '{0}'", new object[] { a_conversation });
        return null;
      }

      // MVVM Light delivers the message only to recipients registered with commandsMenu as token.
      // When a screen is chosen, ActionSelected runs the continuation overload, and any exception
      // from it is turned into a message sent with the MessengerToken.ShowError token instead of
      // being propagated.
      GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ScreenSelectionMessageShow {
                                                                                           ActionSelected = async a_message => {
                                                                                                              try {
                                                                                                                await WdsSharerStartPresentation_ExecuteAsync(a_message).ContinueWithThreadPool(false);
                                                                                                              } catch (Exception e) {
                                                                                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(e.Message, MessengerToken.ShowError);
                                                                                                              }
                                                                                                            },
                                                                                           Options = new Dictionary<string, object> { { "Conversation", a_conversation }, { "CommandData", a_atCommandData } },
                                                                                           PlacementTarget = owner
                                                                                         },
                                                          commandsMenu);
      // Returns at once; the actual start happens later, inside ActionSelected, once the user has
      // picked a screen.
      return null;
    }

    /// <summary>
    /// Command execution - continuation task
    /// </summary>
    private async Task WdsSharerStartPresentation_ExecuteAsync(ScreenSelectionMessageSelected a_screenSelectionMessage) {
      // The option keys "Conversation" and "CommandData" must match the dictionary built by the
      // first overload; a null message yields nulls here, which the checks below turn into
      // exceptions.
      var conversation = a_screenSelectionMessage?.Options["Conversation"] as XPConversation;
      var atCommandData = a_screenSelectionMessage?.Options["CommandData"] as IATCommandData;

      WdsLog.DesktopSharing.TRACE("WdsSharerStartPresentation_ExecuteAsync for '{0}'", new object[] { conversation });
      if (conversation == null) {
        throw new ArgumentNullException("message.Options[\"Conversation\"]");
      }

      if (atCommandData == null) {
        throw new ArgumentNullException("message.Options[\"CommandData\"]");
      }

      // A start request that arrives while stop is still closing is refused with a message telling
      // the user to wait; visibility is refreshed first, so the toolbar shows the current state.
      if (WdsSharerStopPresentationRunning) {
        WdsLog.DesktopSharing.TRACE("Session is disconnecting.");
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
        throw new Exception(ResX.Ids_Wds_SharerClosingWait);
      }

      // A second start request while one is already running is refused in the same way, so two
      // sharer sessions are never opened in parallel.
      if (WdsSharerStartPresentationRunning) {
        WdsLog.DesktopSharing.TRACE("Session is connecting.");
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
        throw new Exception(ResX.Ids_Wds_SharerOpeningWait);
      }

      // This becomes true only once the viewer has been closed for this start; the finally block
      // then resets the session's change-direction state.
      var bLimitScreenSharingBlocked = false;
      try {
        // The flag is set inside the try, so the finally block clears it on every path, including
        // the early returns and thrown exceptions below.
        WdsSharerStartPresentationRunning = true;

        XPWdsExtensionMethods.HasDesktopSharingFeature(conversation, out var bWorkplace, out var bLicense, out var bLimitScreenSharingResolution);

        WdsLog.DesktopSharing.TRACE(() => string.Format("WdsSharerStartPresentation_ExecuteAsync: Desktopsharing features:\n"+
                                                        "Workplace: {0}\n"+
                                                        "License: {1}\n" +
                                                        "LimitScreenSharingResolution: {2}\n" +
                                                        "For sharer of conversation '{3}'", 
                                                        bWorkplace, 
                                                        bLicense, 
                                                        bLimitScreenSharingResolution, 
                                                        conversation));
                                      
        // Missing license ends the start with the no-license text, which reaches the user through
        // the ShowError message.
        if (bLicense == false) {
          throw new Exception(ResX.Ids_Wds_NoLicense);
        }

        // The command data holds a bool entry keyed by the selected screen's DeviceName, read here
        // as whether that screen's resolution is too high.
        atCommandData.GetCommandData<bool>(a_screenSelectionMessage.ScreenInfo.DeviceName, out var bResolutionTooHigh);

        // Both conditions are required: with the limit on and the entry true, the user is offered
        // the display settings and sharing does not start; with the limit off, a high resolution
        // is ignored.
        if (bLimitScreenSharingResolution && bResolutionTooHigh) {
          // Display resolution is too high, show dialog for changing the display resolution
          // Ask user for changing the resolution
          await ShowLimitScreenSharingResolution(atCommandData).ContinueWithThreadPool(false);
          // This return still runs the finally block, which clears the running flag and refreshes
          // the commands.
          return; 
        }  
        
        // Only one sharer session may be open at a time across all conversations of this manager.
        if (conversation.Manager.GetWdsSharer().IsAnySessionOpened()) {
          throw new Exception(ResX.Ids_Wds_SharerAlreadyActive);
        }

        // The viewer state is read before opening, because an active viewer in this conversation
        // must be closed before sharing can begin.
        var bViewerCreated = conversation.GetWdsViewer().IsRDPViewerCreated();
        var bSharerInvitationArrived = conversation.GetWdsViewer().IsSharerInvitationArrived();

        WdsLog.DesktopSharing.TRACE("WdsSharerStartPresentation_ExecuteAsync: ViewerCreated={0}, SharerInvitationArrived={1}", new object[] { bViewerCreated, bSharerInvitationArrived });

        Window owner = null;
        // The owner window, if the toolbar provides one, parents both the confirmation dialog and
        // the sharer.
        atCommandData.GetToolbarData<Window>("View.Owner", out owner, false);

        // If there is already someone sharing in viewer, viewer must be disconnected, before sharing can start
        if (bViewerCreated || bSharerInvitationArrived) {
          var messageBoxResult = MessageBoxResult.None;
          // The dialog result is written by the callback. If the callback has not set it by the
          // time Send returns, the value stays None and the start is abandoned like a cancel.
          GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new MessageDialogMessage(ResX.Ids_Wds_AskForChangeDirection, ResX.Ids_WdsSharer_StartPresentationCmdText, MessageBoxButton.OKCancel, owner, r => messageBoxResult = r));
          if (messageBoxResult != MessageBoxResult.OK) {
            return; // User abort
          }

          // For this sharing the viewer session must be terminated
          try {
            // Marked before closing, so the change-direction reset in finally runs even if
            // CloseViewer throws.
            bLimitScreenSharingBlocked = true; // Viewer was sharing
            // A failure to close the viewer is only traced; the start continues and opens the
            // sharer anyway.
            conversation.GetWdsViewer().CloseViewer(true, false, true);
          } catch (Exception ex) {
            WdsLog.DesktopSharing.TRACE("WdsSharerStartPresentation_ExecuteAsync: Cannot close viewer. Exception '{0}'", new object[] { ex });
          }
        }

          // Opens the sharer on the screen the user selected, with the owner window found above.
          await conversation.Manager.GetWdsSharer().OpenSharerAsync(conversation, a_screenSelectionMessage.ScreenInfo, owner).ContinueWithThreadPool(false);
        // After opening in a 1:1 call, a primary member whose desktop sharing media status is
        // Disabled produces an error: it names the member when a display name is found and uses a
        // generic text otherwise.
        if (conversation.IsConference == false && conversation.PrimaryMember != null) {
          WdsLog.DesktopSharing.TRACE("WdsSharerStartPresentation_ExecuteAsync: Check primary member for 'DS not possible': '{0}'", new object[] { conversation.PrimaryMember.ToString() });
          if (conversation.PrimaryMember.MediaStatusDesktopSharing.Item1 == XPCMediaStatus.Disabled) {
            string memberDisplayName = GetSingleConversationMemberDisplayName(conversation);
            if (string.IsNullOrEmpty(memberDisplayName)) {
              throw new Exception(ResX.Ids_Wds_MemberNotPossible_Unknown);
            }
            else {
              throw new Exception(ResX.Ids_Wds_MemberNotPossible(memberDisplayName));
            }
          }
        }
      } catch (Exception ex) {
        // The exception is logged and rethrown, so the ActionSelected lambda can show its message.
        WdsLog.DesktopSharing.ERROR("WdsSharerStartPresentation_ExecuteAsync: Exception '{0}'", new object[] { ex });
        throw;
      } finally {
        // The change-direction reset only applies when this start closed the viewer; its own
        // failures are traced, so they cannot hide the original exception.
        if (bLimitScreenSharingBlocked) {
          try {
            // The session is reached through the viewer's conversation; a missing session is
            // skipped by the null-conditional call.
            var session = conversation.GetWdsViewer().Conversation.DesktopSharing;
            session?.SetChangeDirection(false, false);
          } catch (Exception ex) {
            WdsLog.DesktopSharing.TRACE("WdsSharerStartPresentation_ExecuteAsync: Cannot SetChangeDirection to false. Exception '{0}'", new object[] { ex });
          }
        }
        // The flag is cleared before the refresh, so the visibility checks that follow already see
        // the idle state.
        WdsSharerStartPresentationRunning = false;
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerStopPresentation_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        // This mirrors the start command: stop is shown exactly when the conversation has an open
        // sharer session.
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        if (a_conversation.Manager.GetWdsSharer().IsSessionOpened(a_conversation)) {
          return true;
        }

        return false;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerStopPresentation_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private async Task WdsSharerStopPresentation_ExecuteAsync(XPConversation a_conversation, IATCommandData a_atCommandData) {
      // The trace is written before the null checks, so even invalid calls leave a record.
      WdsLog.DesktopSharing.TRACE("WdsSharerStopPresentation_ExecuteAsync for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      // Stop during a running start is refused with the please-wait message, so the session being
      // opened is not closed halfway.
      if (WdsSharerStartPresentationRunning) {
        WdsLog.DesktopSharing.TRACE("Session is connecting.");
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
        throw new Exception(ResX.Ids_Wds_SharerOpeningWait);
      }

      // A repeated stop while one is already closing only refreshes the commands and returns
      // without an error.
      if (WdsSharerStopPresentationRunning) {
        WdsLog.DesktopSharing.TRACE(ResX.Ids_Wds_SharerClosingWait);
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
        return;
      }

      try {
        // The flag is set inside the try, so the finally block clears it whether CloseSharerAsync
        // completes or throws.
        WdsSharerStopPresentationRunning = true;

        // Will blocked after the command has been processed
        await a_conversation.Manager.GetWdsSharer().CloseSharerAsync(false).ContinueWithThreadPool(false);        
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerStopPresentation_ExecuteAsync: Exception '{0}'", new object[] { ex });
        throw;
      } finally {
        // The flag is cleared and both command groups are refreshed after every stop attempt,
        // successful or not.
        WdsSharerStopPresentationRunning = false;
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedCtrlLevel();
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_member"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerSetCtrlLevelView_IsVisible(XPCMember a_member, IATCommandData a_atCommandData) {
      try {
        // Each hidden case writes a trace with its reason, which helps explain a missing menu
        // entry.
        if (a_member == null) {
          WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelView_IsVisible: NOT_VISIBLE, Member=null");
          return false;
        }

        if (a_member.Conversation == null) {
          WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelView_IsVisible: NOT_VISIBLE, Conversation=null");
          return false;
        }

        XPWdsExtensionMethods.HasDesktopSharingFeature(a_member.Conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);

        // Both the workplace and the license feature are required here, unlike the start command,
        // which needs only the workplace feature to be visible.
        if (bHasWorkplaceFeature == false) {
          WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelView_IsVisible: NOT_VISIBLE, Workplace=false");
          return false;
        }

        if (bHasLicenseFeature == false) {
          WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelView_IsVisible: NOT_VISIBLE, License=false");
          return false;
        }

        // View is offered only to a member who currently has interactive control; for example a
        // member at CTRL_LEVEL_VIEW does not see it. The assistance id that is returned is not
        // used.
        return a_member.Conversation.Manager.GetWdsSharer().GetCtrlLevel(a_member, out var sAssistanceId) == RDPCOMAPILib.CTRL_LEVEL.CTRL_LEVEL_INTERACTIVE;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelView_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_member">The member</param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsSharerSetCtrlLevelView_Execute(XPCMember a_member, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelView_Execute for '{0}'", new object[] { a_member });

      try {
        if (a_member == null) {
          throw new ArgumentNullException("a_member");
        }

        // The member's conversation is not checked here; a member without one fails at this call,
        // and the catch logs and rethrows.
        a_member.Conversation.Manager.GetWdsSharer().SetCtrlLevel(a_member, RDPCOMAPILib.CTRL_LEVEL.CTRL_LEVEL_VIEW);
        // After the change, this refresh lets View disappear and Interact appear for that member.
        RaiseVisibleFeatureChangedCtrlLevel();

        // The work is synchronous, so an already completed task is returned.
        return Task.FromResult(true);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelView_Execute: Exception '{0}'", new object[] { ex });
        // Commands are refreshed on failure too, so they reflect whatever level the member
        // actually has.
        RaiseVisibleFeatureChangedCtrlLevel();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_member"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerSetCtrlLevelInteract_IsVisible(XPCMember a_member, IATCommandData a_atCommandData) {
      try {
        if (a_member == null) {
          return false;
        }

        if (a_member.Conversation == null) {
          return false;
        }

        // Uses the same feature checks as the View command, so both control level commands appear
        // or disappear together on feature changes.
        XPWdsExtensionMethods.HasDesktopSharingFeature(a_member.Conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);
        if (bHasWorkplaceFeature == false) {
          return false;
        }

        if (bHasLicenseFeature == false) {
          return false;
        }

        var ctrlLevel = a_member.Conversation.Manager.GetWdsSharer().GetCtrlLevel(a_member, out var sAssistanceId);

        // Interact is offered for NONE or VIEW, and View only for INTERACTIVE, so at most one of
        // the two shows for a member; any other level shows neither.
        return ctrlLevel == RDPCOMAPILib.CTRL_LEVEL.CTRL_LEVEL_NONE || ctrlLevel == RDPCOMAPILib.CTRL_LEVEL.CTRL_LEVEL_VIEW;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelInteract_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_member">The member</param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsSharerSetCtrlLevelInteract_Execute(XPCMember a_member, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelInteract_Execute for '{0}'", new object[] { a_member });

      try {
        if (a_member == null) {
          throw new ArgumentNullException("a_member");
        }

        // Grants interactive control, the counterpart of the View command's SetCtrlLevel call.
        a_member.Conversation.Manager.GetWdsSharer().SetCtrlLevel(a_member, RDPCOMAPILib.CTRL_LEVEL.CTRL_LEVEL_INTERACTIVE);
        RaiseVisibleFeatureChangedCtrlLevel();
        return Task.FromResult(true);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelInteract_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedCtrlLevel();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerSetCtrlLevelInteractConversation_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null) {
          return false;
        }

        // The conversation variant acts on the primary member; a null primary member makes the
        // member check return false.
        return WdsSharerSetCtrlLevelInteract_IsVisible(a_conversation.PrimaryMember, a_atCommandData);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelInteractConversation_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation">The conversation</param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsSharerSetCtrlLevelInteractConversation_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelInteractConversation_Execute for '{0}'", new object[] { a_conversation });

      try {
        if (a_conversation == null) {
          throw new ArgumentNullException("a_conversation");
        }

        // Delegates to the member command; its failures are logged there and again here before
        // being rethrown.
        return WdsSharerSetCtrlLevelInteract_Execute(a_conversation.PrimaryMember, a_atCommandData);        
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelInteractConversation_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedCtrlLevel();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsSharerSetCtrlLevelViewConversation_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null) {
          return false;
        }

        // Same delegation to the primary member as the Interact variant.
        return WdsSharerSetCtrlLevelView_IsVisible(a_conversation.PrimaryMember, a_atCommandData);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelViewConversation_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation">The conversation</param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsSharerSetCtrlLevelViewConversation_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsSharerSetCtrlLevelViewConversation_Execute for '{0}'", new object[] { a_conversation });

      try {
        if (a_conversation == null) {
          throw new ArgumentNullException("a_conversation");
        }

        // Same delegation to the primary member's View command.
        return WdsSharerSetCtrlLevelView_Execute(a_conversation.PrimaryMember, a_atCommandData);        
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsSharerSetCtrlLevelViewConversation_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedCtrlLevel();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerOpen_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // As with start, the license is not part of visibility; opening without it fails with the
        // no-license message.
        XPWdsExtensionMethods.HasDesktopSharingFeature(a_conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);
        if (bHasWorkplaceFeature == false) {
          return false;
        }

        // Open is shown only while no viewer exists and a sharer invitation has arrived; once the
        // viewer is created, Close takes its place.
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated()) {
          return false;
        }

        if (a_conversation.GetWdsViewer().IsSharerInvitationArrived() == false) {
          return false;        
        }
        
        return true;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerOpen_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerUnhold_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // The session is cast to XPChatSessionBase<IMDesktopSharingMember> to reach its inner
        // Session; a session of another type throws, and the outer catch hides the command.
        var session = a_conversation.DesktopSharing;
        if (session == null || ((XPChatSessionBase<IMDesktopSharingMember>) session).Session == null) {
          return false;
        }

        // Unhold requires a session that is not on hold and has a sharer invite; either flag
        // failing hides the command.
        session.GetViewerState(out var bOnHold, out var bSharerInvite);
        if (bOnHold == true) {
          return false;
        }

        if (bSharerInvite == false) {
          return false;
        }

        // The remaining checks repeat those of the Open command, so Unhold shows only where Open's
        // conditions also hold.
        XPWdsExtensionMethods.HasDesktopSharingFeature(a_conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);
        if (bHasWorkplaceFeature == false) {
          return false;
        }

        if (a_conversation.GetWdsViewer().IsRDPViewerCreated()) {
          return false;
        }

        if (a_conversation.GetWdsViewer().IsSharerInvitationArrived() == false) {
          return false;
        }

        return true;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerUnhold_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation">The conversation</param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private async Task WdsViewerUnhold_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerUnhold_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      // The license check sits outside the try, so a no-license failure skips the command refresh
      // done in the catch.
      XPWdsExtensionMethods.HasDesktopSharingFeature(a_conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);
      if (bHasLicenseFeature == false) {
        throw new Exception(ResX.Ids_Wds_NoLicense);
      }

      try {
        // The triggering command id is passed to the viewer, so it can tell an unhold from an
        // ordinary open.
        await a_conversation.GetWdsViewer().OpenViewerAsync(ATCommandId.WdsViewerUnhold).ContinueWithThreadPool(false);
        // Opening changes which sharer/viewer and smart sizing commands apply, so both groups are
        // refreshed.
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerUnhold_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
        throw;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private async Task WdsViewerOpen_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerOpen_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      // Same license gate as Unhold, thrown before any viewer work starts.
      XPWdsExtensionMethods.HasDesktopSharingFeature(a_conversation, out var bHasWorkplaceFeature, out var bHasLicenseFeature, out var bLimitScreenSharingResolution);
      if (bHasLicenseFeature == false) {
        throw new Exception(ResX.Ids_Wds_NoLicense);
      }

      try {
        // Same open call as Unhold, differing only in the command id.
        await a_conversation.GetWdsViewer().OpenViewerAsync(ATCommandId.WdsViewerOpen).ContinueWithThreadPool(false);
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerOpen_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerClose_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // Close is shown exactly when a viewer exists, the opposite of Open and Hide Area.
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated() == false) {
          return false;
        }

        return true;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerClose_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsViewerClose_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerClose_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      try {
        // The viewer is closed synchronously, and both command groups are refreshed so Open, Hide
        // Area and smart sizing update.
        a_conversation.GetWdsViewer().CloseViewer(true, true);
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
        return Task.FromResult(true);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerClose_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSharerViewer();
        RaiseVisibleFeatureChangedSmartSizing();
        throw;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerSmartSizingOn_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // Smart sizing can only be toggled on a created viewer that is not still opening.
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated() == false) {
          return false;
        }

        if (a_conversation.GetWdsViewer().IsOpenRunning() == true) {
          return false;
        }

        // If reading SmartSizing throws, the inner catch swallows it and the method falls through
        // to return false. Otherwise On shows when smart sizing is off and Off shows when it is
        // on.
        try {
          if (a_conversation.GetWdsViewer().SmartSizing == false) {
            return true;
          }
        } catch (Exception) {
        }

        return false;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerSmartSizingOn_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerSmartSizingOff_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        if (a_conversation.GetWdsViewer().IsRDPViewerCreated() == false) {
          return false;
        }

        // Same preconditions as the On command, so during opening both toggles are hidden.
        if (a_conversation.GetWdsViewer().IsOpenRunning() == true) {
          return false;
        }

        // The condition is inverted relative to the On command, so for a readable viewer exactly
        // one of the two toggles is visible.
        try {
          if (a_conversation.GetWdsViewer().SmartSizing == true) {
            return true;
          }
        } catch (Exception) {
        }

        return false;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerSmartSizingOff_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }


    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsViewerSmartSizingOn_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerSmartSizingOn_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      try {
        // Execution checks more than visibility does: it also rejects a viewer that is closing.
        // Each failed precondition throws a short internal text.
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated() == false) {
          throw new Exception("!WdsViewer.IsRDPViewerCreated");
        }

        if (a_conversation.GetWdsViewer().IsOpenRunning()) {
          throw new Exception("WdsViewer.IsOpenRunning");
        }

        if (a_conversation.GetWdsViewer().IsCloseRunning()) {
          throw new Exception("WdsViewer.IsCloseRunning");
        }

        // Setting the property is expected to take effect at once; the refresh then swaps the
        // visible toggle from On to Off.
        a_conversation.GetWdsViewer().SmartSizing = true;
        RaiseVisibleFeatureChangedSmartSizing();
        return Task.FromResult(true);

      } catch (Exception ex) {
        WdsLog.DesktopSharing.WARNING("WdsViewerSmartSizingOn_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSmartSizing();
        // Any failure, including the precondition texts above, reaches the user as the single
        // CannotSetSmartSizing message; the original is only written to the warning log.
        throw new Exception(ResX.Ids_Wds_CannotSetSmartSizing);
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsViewerSmartSizingOff_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerSmartSizingOff_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      try {
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated() == false) {
          throw new Exception("!WdsViewer.IsRDPViewerCreated");
        }

        if (a_conversation.GetWdsViewer().IsOpenRunning()) {
          throw new Exception("WdsViewer.IsOpenRunning");
        }

        if (a_conversation.GetWdsViewer().IsCloseRunning()) {
          throw new Exception("WdsViewer.IsCloseRunning");
        }

        // Mirror of the On command with the value false.
        a_conversation.GetWdsViewer().SmartSizing = false;
        RaiseVisibleFeatureChangedSmartSizing();
        return Task.FromResult(true);

      } catch (Exception ex) {
        WdsLog.DesktopSharing.WARNING("WdsViewerSmartSizingOff_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSmartSizing();
        // Same conversion of any failure into the generic smart sizing message.
        throw new Exception(ResX.Ids_Wds_CannotSetSmartSizing);
      }
    }


    /// <summary>
    /// Gets whether command is visible
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private bool WdsViewerHideArea_IsVisible(XPConversation a_conversation, IATCommandData a_atCommandData) {
      try {
        if (a_conversation == null || a_atCommandData == null) {
          return false;
        }

        // Hide Area is shown only while no viewer is created, the inverse of the Close command.
        if (a_conversation.GetWdsViewer().IsRDPViewerCreated()) {
          return false;
        }

        return true;
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerHideArea_IsVisible: Exception '{0}'", new object[] { ex });
        return false;
      }
    }

    /// <summary>
    /// Command execution
    /// </summary>
    /// <param name="a_conversation"></param>
    /// <param name="a_atCommandData"></param>
    /// <returns></returns>
    private Task WdsViewerHideArea_Execute(XPConversation a_conversation, IATCommandData a_atCommandData) {
      WdsLog.DesktopSharing.TRACE("WdsViewerHideArea_Execute for '{0}'", new object[] { a_conversation });

      if (a_conversation == null) throw new ArgumentNullException("a_conversation");
      if (a_atCommandData == null) throw new ArgumentNullException("a_atCommandData");

      try {
        // Hiding the area changes which viewer commands apply, so the sharer/viewer group, which
        // also refreshes Hide Area, is raised.
        a_conversation.GetWdsViewer().HidePresentationArea();
        RaiseVisibleFeatureChangedSharerViewer();
        return Task.FromResult(true);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("WdsViewerHideArea_Execute: Exception '{0}'", new object[] { ex });
        RaiseVisibleFeatureChangedSharerViewer();
        // Failures are logged and replaced by the CannotHideArea text for the user.
        throw new Exception(ResX.Ids_Wds_CannotHideArea);
      }
    }

    /// <summary>
    /// Gets the the commandIds
    /// </summary>
    /// <param name="a_contextType"></param>
    /// <returns></returns>
    public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType) {
      // An unknown context type yields an empty array rather than null, so callers can always
      // enumerate the result.
      if (!m_allCommandIds.TryGetValue(a_contextType, out var ids)) {
        return new ATCommandId[0];
      }
      return ids;
    }

    /// <summary>
    /// Configure and add the desktop sharing commands to the toolbar
    /// </summary>
    /// <param name="a_commandId"></param>
    /// <param name="a_context"></param>
    /// <param name="a_toolbar"></param>
    public void AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar) {
      // Ids not handled below are ignored without error.
      switch (a_commandId) {
        case ATCommandId.WdsSharerStartPresentation:
          // Besides the command, the conversation, its current primary member and that member's
          // contact become sources of the start presentation observer, so their property changes
          // refresh the command.
          a_toolbar.AddCommand(m_cmdWdsSharerStartPresentation, a_context);

          // Monitor this conversation to update the di and cd of the command
          PropertyObserverForStartPresentation.TryAddSource(a_context);
          // Only the primary member present at this moment is added; a later PrimaryMember change
          // refreshes visibility but adds no new member source.
          PropertyObserverForStartPresentation.TryAddSource(a_context.PrimaryMember);
          PropertyObserverForStartPresentation.TryAddSource(a_context.PrimaryMember?.Contact);
          break;
        case ATCommandId.WdsSharerStopPresentation:
          a_toolbar.AddCommand(m_cmdWdsSharerStopPresentation, a_context);
          break;
        case ATCommandId.WdsViewerOpen:
          a_toolbar.AddCommand(m_cmdWdsViewerOpen, a_context);
          break;
        case ATCommandId.WdsViewerUnhold:
          a_toolbar.AddCommand(m_cmdWdsViewerUnhold, a_context);
          break;
        case ATCommandId.WdsViewerClose:
          a_toolbar.AddCommand(m_cmdWdsViewerClose, a_context);
          break;
        case ATCommandId.WdsViewerHideArea:
          a_toolbar.AddCommand(m_cmdWdsViewerHideArea, a_context);
          break;
        case ATCommandId.WdsViewerSmartSizingOn:
          // Both smart sizing commands are added in checkbox mode.
          a_toolbar.AddCommand(m_cmdWdsViewerSmartSizingOn, a_context, ATCommandMode.CheckBox);
          break;
        case ATCommandId.WdsViewerSmartSizingOff:
          a_toolbar.AddCommand(m_cmdWdsViewerSmartSizingOff, a_context, ATCommandMode.CheckBox);
          break;

        // Conversation members commands
        case ATCommandId.ConversationMemberWdsSetCtrlLevelView:
          // For a conversation context, the control level ids map to the conversation variants,
          // which act on the primary member.
          a_toolbar.AddCommand(m_cmdWdsSetCtrlLevelViewConversation, a_context);

          // Monitor this conversation to update the di and cd of the command
          PropertyObserverForCtrlLevel.TryAddSource(a_context);
          // The conversation and its primary member are watched for conference and contact
          // changes, which drive the control level refresh.
          PropertyObserverForCtrlLevel.TryAddSource(a_context.PrimaryMember);
          break;
        case ATCommandId.ConversationMemberWdsSetCtrlLevelInteract:
          a_toolbar.AddCommand(m_cmdWdsSetCtrlLevelInteractConversation, a_context);

          // Monitor this conversation to update the di and cd of the command
          PropertyObserverForCtrlLevel.TryAddSource(a_context);
          PropertyObserverForCtrlLevel.TryAddSource(a_context.PrimaryMember);
          break;
      }
    }

    /// <summary>
    /// Configure and add the desktop sharing commands to the toolbar
    /// </summary>
    /// <param name="a_commandId"></param>
    /// <param name="a_context"></param>
    /// <param name="a_toolbar"></param>
    public void AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar) {
      // Only the two control level ids are meaningful for a member; any other id is ignored.
      switch (a_commandId) {
        case ATCommandId.ConversationMemberWdsSetCtrlLevelView:
          a_toolbar.AddCommand(m_cmdWdsSetCtrlLevelView, a_context);
          break;
        case ATCommandId.ConversationMemberWdsSetCtrlLevelInteract:
          a_toolbar.AddCommand(m_cmdWdsSetCtrlLevelInteract, a_context);
          break;
      }
    }

    /// <summary>
    /// Configure and add the desktop sharing commands to the toolbar
    /// </summary>
    /// <param name="a_commandId"></param>
    /// <param name="a_context"></param>
    /// <param name="a_toolbar"></param>
    void IXPCommandProvider<XPCToast>.AddCommand(ATCommandId a_commandId, XPCToast a_context, IXPCommandToolbar a_toolbar) {
      // Implemented explicitly, so it can only be reached through the XPCToast interface; a null
      // toast adds nothing.
      if (a_context == null) {
        return;
      }

      switch (a_commandId) {
        case ATCommandId.WdsViewerOpen:
          // Only desktop sharing toasts get the Open command, and it is bound to the toast's
          // conversation rather than to the toast.
          if (a_context.Media.Type == XPCMediaType.DesktopSharing) {
            a_toolbar.AddCommand(m_cmdWdsViewerOpen, a_context.Conversation);
          }

          break;
      }
    }

    /// <summary>
    /// Raise the feature changed for the desktop sharing commands.
    /// This only affects the commands of the toolbar in the chat windows. The commands in the chat list are not modified.
    /// </summary>
    internal void RaiseVisibleFeatureChangedSharerViewer() {
      // One try covers all five commands, so an exception from one skips the rest; the Hide Area
      // refresh is outside the try and still runs.
      try {
        m_cmdWdsSharerStartPresentation.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        m_cmdWdsSharerStopPresentation.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        m_cmdWdsViewerOpen.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        m_cmdWdsViewerUnhold.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        m_cmdWdsViewerClose.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("RaiseVisibleFeatureChangedSharerViewer: Exception '{0}'", new object[] { ex });
      }

      RaiseVisibleFeatureChangedHideArea();
    }

    /// <summary>
    /// Raise the feature changed for the desktop sharing commands.
    /// This only affects the commands of the toolbar in the chat windows. The commands in the chat list are not modified.
    /// </summary>
    internal void RaiseVisibleFeatureChangedCtrlLevel() {
      // Refreshes both the member-typed and the conversation-typed control level commands.
      try {
        m_cmdWdsSetCtrlLevelInteract.RaiseFeaturesChanged(ATCommand.Feature.IsVisible); // by MEMBER
        m_cmdWdsSetCtrlLevelView.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);     // by MEMBER
        m_cmdWdsSetCtrlLevelInteractConversation.RaiseFeaturesChanged(ATCommand.Feature.IsVisible); // by CONVERSATION
        m_cmdWdsSetCtrlLevelViewConversation.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);     // by CONVERSATION
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("RaiseVisibleFeatureChangedCtrlLevel: Exception '{0}'", new object[] { ex });
      }
    }

    /// <summary>
    /// Raise the feature changed for the desktop sharing commands.
    /// This only affects the commands of the toolbar in the chat windows. The commands in the chat list are not modified.
    /// </summary>
    internal void RaiseVisibleFeatureChangedSmartSizing() {
      try {
        // Both toggles are refreshed together because their visibility is complementary.
        m_cmdWdsViewerSmartSizingOff.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        m_cmdWdsViewerSmartSizingOn.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("RaiseVisibleFeatureChangedSmartSizing: Exception '{0}'", new object[] { ex });
      }
    }

    /// <summary>
    /// Raise the feature changed for the desktop sharing commands.
    /// This only affects the commands of the toolbar in the chat windows. The commands in the chat list are not modified.
    /// </summary>
    internal void RaiseVisibleFeatureChangedHideArea() {
      try {
        // Kept separate so RaiseVisibleFeatureChangedSharerViewer can call it outside its own try
        // block.
        m_cmdWdsViewerHideArea.RaiseFeaturesChanged(ATCommand.Feature.IsVisible); // by CONVERSATION
      } catch (Exception ex) {
        WdsLog.DesktopSharing.ERROR("RaiseVisibleFeatureChangedHideArea: Exception '{0}'", new object[] { ex });
      }
    }

    /// <summary>
    /// Gets a string with member name, identified as only conversation member.
    /// </summary>
    /// <param name="a_conversation">conversation which has to be investigate</param>
    /// <returns></returns>
    internal static string GetSingleConversationMemberDisplayName(XPConversation a_conversation) {
      // Only a 1:1 conversation yields a name; a conference returns an empty string.
      try {
        if (!a_conversation.IsConference) {
          var displayName = string.Empty;
          // A string Description is used directly; otherwise the display converter derives the
          // text from the conversation.
          if (a_conversation.Description is string) {
            displayName = (string) a_conversation.Description;
          } else {
            displayName = XPConversationToDisplayConverter.Instance.Convert(a_conversation, XPConversationToDisplayConverter.Parameter.Description) as string;
          }
          // A blank result counts as no name; for example a Description of "  " falls through and
          // returns an empty string, which makes the caller use the generic error text.
          if (!string.IsNullOrWhiteSpace(displayName)) {
            return displayName;
          }
        }
      } catch (Exception e) {
        // Failures are logged and end in the empty-string result.
        WdsLog.DesktopSharing.ERROR("Cannot get member display name of 1:1 conversation. Exception: {0}", new object[] { e });
      }
      return string.Empty;
    }

    /// <summary>
    /// Shows a MessageBox asking for changing display resolution in the windows desktop system.
    /// </summary>
    /// <param name="a_atCommandData">command data</param>
    private async Task ShowLimitScreenSharingResolution(IATCommandData a_atCommandData) {
      Window owner = null;
      // The owner window is optional; the dialog is sent even when the toolbar provides none.
      a_atCommandData.GetToolbarData<Window>("View.Owner", out owner, false);
      // The screens are counted to choose between the texts: more than one screen uses the
      // all-resolutions message and caption, a single screen uses the single-display texts.
      var allScreens = await ScreenInfos.GetAllScreensAsync().ContinueWithThreadPool(false);
      var isMultipleScreens = allScreens.Count > 1;
      var textMessage = isMultipleScreens ? ResX.Ids_WdsSharer_DisplayAllResolutionsTooHighMessage : ResX.Ids_WdsSharer_DisplayResolutionTooHighMessage;
      var textCaption = isMultipleScreens ? ResX.Ids_WdsSharer_DisplayAllResolutionsTooHigh : ResX.Ids_WdsSharer_DisplayResolutionTooHigh;
      // The question is shown through the messenger. The sharing start has already returned by
      // then, so any answer only affects the display settings.
      GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new MessageDialogMessage(textMessage, textCaption, MessageBoxButton.YesNo, owner, null, a_result => {
                                                                                                                                                                   if (a_result == MessageBoxResult.Yes) {
                                                                                                                                                                     // changing display resolution requires changing the resolution in user settings
                                                                                                                                                                     // open the desktop control panel for changing the resolution
                                                                                                                                                                     Process.Start(new ProcessStartInfo("control", "desk.cpl")); // "control desk.cpl"
                                                                                                                                                                   }
                                                                                                                                                                 }));
    }

    #endregion

    #region Private statics

    /// <summary>
    /// Set once in the constructor; the conversation manager is read through it.
    /// </summary>
    private readonly XPComponentMain Main;

    /// <summary>
    /// All commands are created once in the constructor, before any observer handler can raise
    /// their features.
    /// </summary>
    private readonly ATCommand<XPConversation> m_cmdWdsSharerStartPresentation;
    private readonly ATCommand<XPConversation> m_cmdWdsSharerStopPresentation;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerOpen;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerUnhold;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerClose;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerHideArea;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerSmartSizingOn;
    private readonly ATCommand<XPConversation> m_cmdWdsViewerSmartSizingOff;
    private readonly ATCommand<XPConversation> m_cmdWdsSetCtrlLevelViewConversation;
    private readonly ATCommand<XPConversation> m_cmdWdsSetCtrlLevelInteractConversation;
    private readonly ATCommand<XPCMember> m_cmdWdsSetCtrlLevelView;
    private readonly ATCommand<XPCMember> m_cmdWdsSetCtrlLevelInteract;

    /// <summary>
    /// Maps each context type to the command ids it supports; GetSupportedCommands reads it, and
    /// its entries match the cases handled in the three AddCommand methods.
    /// </summary>
    private readonly static Dictionary<Type, ATCommandId[]> m_allCommandIds = new Dictionary<Type, ATCommandId[]> {
      {
        typeof(XPConversation), new[] {
                                        ATCommandId.WdsSharerStartPresentation,
                                        ATCommandId.WdsSharerStopPresentation,
                                        ATCommandId.WdsViewerHideArea,
                                        ATCommandId.WdsViewerOpen,
                                        ATCommandId.WdsViewerUnhold,
                                        ATCommandId.WdsViewerClose,
                                        ATCommandId.ConversationMemberWdsSetCtrlLevelInteract,
                                        ATCommandId.ConversationMemberWdsSetCtrlLevelView,
                                        ATCommandId.WdsViewerSmartSizingOn,
                                        ATCommandId.WdsViewerSmartSizingOff,
                                      }
      },
      { typeof(XPCMember), new[] {
                                    ATCommandId.ConversationMemberWdsSetCtrlLevelView,
                                    ATCommandId.ConversationMemberWdsSetCtrlLevelInteract,
                                  }
      },
      { typeof(XPCToast), new[] {
                                  ATCommandId.WdsViewerOpen,
                                }
      },
    };

    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed provider.
    /// </summary>
    private static XPWdsCommandProvider m_instance;
    #endregion

    #region Public statics

    internal static XPWdsCommandProvider Instance {
      get {
        // Accessing Instance before any provider has been constructed throws an ArgumentException
        // instead of returning null.
        if (m_instance == null) {
          throw new ArgumentException("XPWdsCommandProvider.m_instance");
        }

        return m_instance;
      }
    }
    #endregion
  }
}
