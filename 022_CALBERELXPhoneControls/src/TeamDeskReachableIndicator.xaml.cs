/*
 * Shows whether a contact, as a member of a call-center group, can take queue calls, by setting
 * the tooltip and raising change notification for an Icon taken from application resources. On
 * Loaded it asks for the client model through a messenger callback, finds the call-center user for
 * the Contact and Group pair and that user's queue, and then subscribes to queue membership
 * collections, queue container changes, agent and queue state, server connection state and
 * telephony online state. Most of these handlers queue CheckReachability on the application
 * dispatcher at ContextIdle priority, and it turns queue object state, queue state and agent state
 * into a tooltip and brush. Unloaded clears the observer sources, detaches the collection handlers
 * and resets every field, so the next Loaded builds everything again.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Controls {
  /// <summary>
  /// Contact and Group are dependency properties so they can be bound, while Icon is a plain
  /// property that notifies through INotifyPropertyChanged.
  /// </summary>
  public sealed class TeamDeskReachableIndicator : ContentControl, INotifyPropertyChanged {
    /// <summary>
    /// No change callback is registered, so Contact or Group must already hold their values when
    /// Loaded fires; a later change is only picked up after an unload and reload.
    /// </summary>
    public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof (XPContact), typeof (TeamDeskReachableIndicator), new PropertyMetadata (null));
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof (CLSGroup), typeof (TeamDeskReachableIndicator), new PropertyMetadata (null));

    static TeamDeskReachableIndicator() {
      // Points the default style key at this type, so the control's template comes from a style
      // keyed on TeamDeskReachableIndicator.
      DefaultStyleKeyProperty.OverrideMetadata (typeof (TeamDeskReachableIndicator), new FrameworkPropertyMetadata (typeof (TeamDeskReachableIndicator)));
    }

    /// <summary>
    /// Setup and teardown follow the visual tree's Loaded and Unloaded events, which can each fire
    /// more than once over the control's life.
    /// </summary>
    public TeamDeskReachableIndicator() {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Watches agent and queue state, and captures the SynchronizationContext that is current on
    /// the thread constructing the control.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, System.Threading.SynchronizationContext.Current);

    /// <summary>
    /// A separate observer for the server and telephony components of the client model, as opposed
    /// to the call-center objects above.
    /// </summary>
    private readonly ATPropertyObserver m_connectionObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, System.Threading.SynchronizationContext.Current);

    /// <summary>
    /// Set to true only at the end of a complete setup, so any early return or exception leaves it
    /// false and the next Loaded tries again.
    /// </summary>
    private bool m_initialized;

    private object m_icon;

    private ATCallCenterQueue m_queue;

    private ATCallCenterUser m_observeduser;

    private XPhoneClient m_model;

    /// <summary>
    /// Written when the server connection state changes and reset to false on unload.
    /// </summary>
    private bool m_isServerConnected;

    private void OnLoaded(object a_sender, RoutedEventArgs a_args) {
      if (m_initialized) {
        return;
      }

      if (m_observer == null) {
        return;
      }
      try {
        XPContact contact = Contact;
        CLSGroup group = Group;
        // Cleared first because the callback passed to Send is the only thing that assigns it; if
        // no recipient calls it back before Send returns, m_model stays null and setup stops at
        // the check below.
        m_model = null;
        Messenger.Default.Send<GetModelCallbackMessage>(GetModelCallbackMessage.GetModel(a_res => m_model = a_res));
        var contactList = m_model?.GetComponent<XPComponentContacts>()?.ContactList;
        // Each missing piece is logged on its own before the early return, so a single log entry
        // can show several causes.
        if (group == null || contact == null || contactList == null || m_model == null) {
          if (group == null) {
            Log.Control.ERROR("group is null");
          }
          if (contact == null) {
            Log.Control.ERROR("contact is null");
          }
          if (contactList == null) {
            Log.Control.ERROR("contactList is null");
          }
          if (m_model == null) {
            Log.Control.ERROR("m_model is null");
          }
          return;
        }

        // Handlers are registered only once for this observer's lifetime; unloading clears only
        // its sources, so each later load just adds the sources again.
        if (!m_connectionObserver.IsRegistrationCompleted) {
          m_connectionObserver.RegisterHandler<XPComponentServer>(XPComponentServer.ConnectionStateProperty, OnServerConnectionStateChanged);
          // Telephony online changes call CheckReachability directly rather than through the
          // dispatcher, always passing the user and never the agent.
          m_connectionObserver.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlineProperty, (a_s, a_c) => CheckReachability(m_observeduser));
          m_connectionObserver.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceOnlineProperty, (a_s, a_c) => CheckReachability(m_observeduser));
          m_connectionObserver.CompleteRegistration();
        }
        
        m_connectionObserver.AddSource(m_model.GetComponent<XPComponentServer>(), ATPropertyObserver.SourceReference.Default);
        m_connectionObserver.AddSource(m_model.GetComponent<XPComponentTelephony>(), ATPropertyObserver.SourceReference.Default);

        m_observeduser = contact?.CallCenterInfo?.FindContainerUser(group);

        if (m_observeduser == null) {
          Log.Control.ERROR("m_observeduser is null");
          return;
        }

        // Attaches a contact-list observer for the user's XMPP address only if the user does not
        // already carry one.
        m_observeduser.Extensions.GetOrAddExtension(() => new XPContactListObserver(contactList, m_observeduser.XmppAddress));

        // Takes the first queue whose container ID equals the second item of the group's provider
        // info; when ProviderInfo is null the comparison is against null.
        m_queue = m_observeduser.Container.Queues.FirstOrDefault(a_x => a_x.Container.ID == group.ProviderInfo?.Item2);

        // Returning here leaves the server and telephony sources attached until Unloaded clears
        // them.
        if (m_queue == null) {
          Log.Control.ERROR("m_queue is null");
          return;
        }

        // The same handler watches agents, supervisors and prospective agents, because a change in
        // any of these lists can change what the observed user's state means.
        m_queue.Agents.CollectionChanged += OnUserCollectionChanged;
        m_queue.Container.SuperVisors.CollectionChanged += OnUserCollectionChanged;
        m_queue.Container.ProspectiveAgents.CollectionChanged += OnUserCollectionChanged;
        m_queue.Container.PropertyChanged += ContainerOnPropertyChanged;
        
        // Sets the first tooltip and icon synchronously, before the state observer gets its
        // sources.
        CheckReachability(m_observeduser);

        if (!m_observer.IsRegistrationCompleted) {
          m_observer.RegisterHandler<ATCallCenterAgent>(ATCallCenterAgent.StateProperty, OnAgentStateChanged);
          m_observer.RegisterHandler<ATCallCenterQueue>(ATCallCenterQueue.StateProperty, OnQueueStateChanged);
          m_observer.CompleteRegistration();
        }

        // The agent object is watched only when the user is an agent; otherwise only queue state
        // changes reach the observer.
        if (m_observeduser.IsAgent) {
          m_observer.TryAddSource(m_observeduser.Agent);
        }

        m_observer.AddSource(m_queue, ATPropertyObserver.SourceReference.Default);
        
        m_initialized = true;
      } catch (Exception ex) {
        Log.Control.ERROR(ex);
      }
    }

    /// <summary>
    /// Detaches in the reverse direction of OnLoaded, checking each collection for null, and then
    /// resets all fields so callbacks still queued on the dispatcher find m_queue null and return.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e) {
      try {
        m_observer?.ClearSource();
        m_connectionObserver?.ClearSource();

        if (m_queue != null) {
          if (m_queue.Agents != null) {
            m_queue.Agents.CollectionChanged -= OnUserCollectionChanged;
          }

          if (m_queue.Container != null) {
            m_queue.Container.PropertyChanged -= ContainerOnPropertyChanged;

            if (m_queue.Container.SuperVisors != null) {
              m_queue.Container.SuperVisors.CollectionChanged -= OnUserCollectionChanged;
            }

            if (m_queue.Container.ProspectiveAgents != null) {
              m_queue.Container.ProspectiveAgents.CollectionChanged -= OnUserCollectionChanged;
            }
          }
        }

        m_queue = null;
        m_observeduser = null;
        m_model = null;
        m_icon = null;
        m_initialized = false;
        m_isServerConnected = false;

      } catch (Exception ex) {
        Log.Control.ERROR(ex);
      }
    }

    private void OnServerConnectionStateChanged(XPComponentServer a_server, PropertyChangedEventArgs a_args) {
      try {
        Log.Control.INFO("ConnectionState changed to " + a_server.ConnectionState);
        m_isServerConnected = a_server.ConnectionState == ATConnectionState.Connected;
        // Only a transition into Connected triggers a re-evaluation; losing the connection leaves
        // the current tooltip and icon unchanged.
        if (m_isServerConnected) {
          Application.Current
            .Dispatcher?.BeginInvoke(
              DispatcherPriority.ContextIdle,
              new Action(() => CheckReachability(m_observeduser)));
        }
      } catch (Exception ex) {
        Log.Control.ERROR(ex);
      }
    }

    private void ContainerOnPropertyChanged(object a_sender, PropertyChangedEventArgs a_e) {
      // Any property change on the queue container schedules a re-evaluation for the observed user
      // at ContextIdle priority, after higher-priority dispatcher work.
      Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => CheckReachability(m_observeduser)));
    }

    private void OnQueueStateChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2) {
      Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => CheckReachability(m_observeduser)));
    }

    private void OnAgentStateChanged(ATCallCenterAgent a_arg1, PropertyChangedEventArgs a_arg2) {
      // Passes the agent whose state changed, so CheckReachability takes the agent branch, which
      // never produces the supervisor-specific tooltips.
      Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => CheckReachability(a_arg1)));
    }

    /// <summary>
    /// The argument is either the observed ATCallCenterUser or its ATCallCenterAgent. Checks run in
    /// a fixed order: first whether the queue object is offline, then the queue state, and only
    /// then the user or agent state.
    /// </summary>
    private void CheckReachability(object a_callCenterUserOrAgent) {
      if (Contact == null) {
        Log.Control.WARNING($"CheckReachability(): Contact is null");
        return;
      }
      
      if (m_queue == null) {
        Log.Control.WARNING($"CheckReachability(): queue is null");
        return;
      }

      try {
        // An offline queue object wins over every other state and is shown as deleted, whatever
        // the user's state is.
        if (m_queue.ObjectState == ATCallCenterObjectState.Offline) {
          ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueDeleted);
          Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
        } else  {
          var queueState = m_queue.State;
       
          if (queueState == ATCallCenterQueueState.Unavailable) {
            ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueInactive);
            Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
          } else if (queueState == ATCallCenterQueueState.NoAgentsAvailable) {
            // Only a user argument flagged as supervisor gets the supervisor variant; an agent
            // argument always gets QueueNoAgents.
            if (a_callCenterUserOrAgent is ATCallCenterUser { IsSuperVisor: true }) {
              ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueNoAgentsAndSuperVisor); 
            } else {
              ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueNoAgents); 
            }
            Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
          } else {
            // Every queue state other than Unavailable and NoAgentsAvailable lands here, but only
            // Available together with an Online object counts as able to take calls.
            bool queueAvailable = queueState == ATCallCenterQueueState.Available
                               && m_queue.ObjectState == ATCallCenterObjectState.Online;

            switch (a_callCenterUserOrAgent) {
              case ATCallCenterUser callCenterUser: {
                // A user who is not an agent, or whose Agent is null, can never show the
                // can-receive icon.
                if (!callCenterUser.IsAgent || callCenterUser.Agent == null) {
                  if (callCenterUser.IsSuperVisor) {
                    ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueUnreachableSuperVisor);
                  } else {
                    ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.QueueUnreachableNonAgent);
                  }
                  Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
                  break;
                }

                var callCenterAgent = callCenterUser.Agent;
                var userState = callCenterUser?.Agent.State;
                // For example, agent Available and Online in a queue that is Available and Online
                // gives Present with the can-receive brush; the same agent OnBreak gives the
                // Melody tooltip with the cannot-receive brush.
                if (userState == ATCallCenterAgentSimpleState.Available
                    && callCenterUser?.Agent?.ObjectState == ATCallCenterObjectState.Online
                    && queueAvailable) {
                  ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.Present);
                  Icon = Application.Current.Resources["TeamDeskCanReceiveCallKpiDrawingBrush"];
                } else {
                  // Agent was checked non-null above, so userState has a value here.
                  ToolTip = ProcessState(userState!.Value);
                  Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
                  Log.Control.INFO($"CallCenterUser: callcenterUser.Agent = {callCenterAgent}, " +
                                   $"callCenterUser.Agent.ObjectState = {callCenterUser?.Agent?.ObjectState}, " +
                                   $"userState  = {userState} , queueAvailable = {queueAvailable}");
                }
                break;
              }
              case ATCallCenterAgent callCenterAgent: {
                // Applies the same three-part test as the user branch, but to the agent that
                // raised the state change.
                var state = callCenterAgent?.State;
                if (state == ATCallCenterAgentSimpleState.Available
                    && callCenterAgent?.ObjectState == ATCallCenterObjectState.Online
                    && queueAvailable) {
                  ToolTip = ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.Present);
                  Icon = Application.Current.Resources["TeamDeskCanReceiveCallKpiDrawingBrush"];
                } else {
                  ToolTip = ProcessState(state!.Value);
                  Icon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
                  Log.Control.INFO($"CallCenterAgent: callcenterUser.Agent = {callCenterAgent}, " +
                                   $"callCenterAgent.ObjectState = {callCenterAgent?.ObjectState}, " +
                                   $"userState  = {state} , queueAvailable = {queueAvailable}");
                }
                break;
              }
              // Reached when the argument is null, for example when telephony notifications arrive
              // while no user is observed; tooltip and icon keep their previous values.
              default: {
                Log.Control.WARNING($"Observed user is null, Icon is null, a_callCenterUserOrAgent = {a_callCenterUserOrAgent},  queueAvailable = {queueAvailable}");
                break;
              }
            }
          }
        }
      } catch (Exception ex) {
        Log.Control.ERROR(ex);
      }
    }

    /// <summary>
    /// Available reaches this mapping when the agent is available but the queue or an object state is not,
    /// so the tooltip reads Present beside the cannot-receive icon. Unmapped states yield the
    /// string "-1" as the tooltip.
    /// </summary>
    private object ProcessState(ATCallCenterAgentSimpleState a_state) {
      // Each agent state maps to exactly one consolidated TeamDesk state, which the helper turns
      // into the tooltip content.
      switch (a_state) {
        case ATCallCenterAgentSimpleState.WrapUp:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.AfterCallWork);
        case ATCallCenterAgentSimpleState.Receiving:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.Announcement);
        case ATCallCenterAgentSimpleState.InAQueueCall:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.InCall);
        case ATCallCenterAgentSimpleState.LoggedOut:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.ExtensionNotReachable);
        case ATCallCenterAgentSimpleState.OnBreak:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.Melody);
        case ATCallCenterAgentSimpleState.Available:
          return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(ConsolidatedTeamDeskState.Present);
        default:
          Log.Control.ERROR($"TeamDeskReachableIndicator returns -1:  ProcessState = {a_state}");
          return "-1";
      }
    }


    /// <summary>
    /// Both added and removed items are checked, because the observed user joining or leaving a
    /// list can change its displayed state; a Replace event supplies both.
    /// </summary>
    private void OnUserCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_e) {
      if (a_e.NewItems != null) {
        foreach (var newItem in a_e.NewItems) {
          CheckForObservedUser(newItem);
        }
      }

      if (a_e.OldItems != null) {
        foreach (var oldItem in a_e.OldItems) {
          CheckForObservedUser(oldItem);
        }
      }
    }

    /// <summary>
    /// Re-evaluation is queued only when the changed item is the observed user itself or that
    /// user's agent object.
    /// </summary>
    private void CheckForObservedUser(object a_user) {
      var dispatcher = Application.Current.Dispatcher;
      if (dispatcher == null) {
        return;
      }

      var callCenterUser = a_user as ATCallCenterUser;
      if (callCenterUser != null && callCenterUser == m_observeduser) {
        dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => CheckReachability(m_observeduser)));
      }

      var callCenterAgent = a_user as ATCallCenterAgent;
      if (callCenterAgent != null && callCenterAgent == m_observeduser.Agent) {
        dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => CheckReachability(m_observeduser)));
      }
    }

    private void NotifyPropertyChanged(string a_info) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_info));
    }

    public XPContact Contact {
      get => (XPContact)GetValue(ContactProperty);
      set => SetValue(ContactProperty, value);
    }

    public CLSGroup Group {
      get => (CLSGroup)GetValue(GroupProperty);
      set => SetValue(GroupProperty, value);
    }

    /// <summary>
    /// Holds a resource looked up from application resources by key; a reference comparison stops
    /// PropertyChanged when the same resource is assigned again.
    /// </summary>
    public object Icon {
      get => m_icon;

      set {
        if (m_icon == value) {
          return;
        }

        m_icon = value;
        NotifyPropertyChanged(nameof(Icon));
      }
    }
  }
}
