/*
 * Connects a dashboard control to the conversation shown in its data context: it sets up and
 * starts the dashboard search, answers requests the embedded page sends, and shifts the control's
 * margin while an error banner is visible. The constructor registers property-change handlers on a
 * shared observer and subscribes to call-state notifications. OnAttached hooks the control's
 * events, saves its margin and queues Initialize. Initialize decides whether a dashboard applies,
 * attaches the observer to the member, contact and call chain, and calls StartSearching.
 * Found/NotFound and OnDataChanged update m_found and m_searchInProgress, which decide whether
 * Initialize searches again. Detaching, directly or through the control's Disposing event, undoes
 * all of this and disposes the control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.Dashboard;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MessageBox = CALBEREL.XPhone.Controls.MessageBox;
using Microsoft.Xaml.Behaviors;
using static CALBEREL.Dashboard.Client.ClientMessage;
using static CALBEREL.Dashboard.Client.ClientMessage.Commands;

namespace CALBEREL.XPhone.View.Behaviors
{
  /// <summary>
  /// XPhone dashboard behavior.
  /// </summary>
  public sealed class DashboardBehavior : Behavior<DashboardExtendedCtrl>
  {
    #region Data

    /// <summary>
    /// The dashboard types.
    /// </summary>
    public static readonly DependencyProperty DashboardTypeProperty = DependencyProperty.RegisterAttached("DashboardType", typeof(DashboardType), typeof(DashboardBehavior), new PropertyMetadata(DashboardType.Conversation));

    /// <summary>
    /// Found flag false.
    /// </summary>
    private bool m_found;

    /// <summary>
    /// Backing field for SearchInProgress flag.
    /// </summary>
    private bool m_searchInProgress;
    /// <summary>
    /// Original margin.
    /// </summary>
    private Thickness m_originalMargin;
    /// <summary>
    /// The dashboard type.
    /// </summary>
    private DashboardType m_dashboardType;
    /// <summary>
    /// The registered conversation.
    /// </summary>
    private XPConversation m_conversation;
    /// <summary>
    /// Dashboard error message constant.
    /// </summary>
    private const string ErrorMessageString = "ErrorMessage";

    #endregion Data

    #region Public Methods

    /// <summary>
    /// Sets the dashboard type.
    /// </summary>
    /// <param name="a_element">DependencyObject.</param>
    /// <param name="a_value">Type value.</param>
    public static void SetDashboardType(DependencyObject a_element, DashboardType a_value)
    {
      // Sets the attached value on any DependencyObject; Initialize reads it from the behavior
      // instance itself, so it must be set on the behavior, otherwise the registered default
      // Conversation applies.
      a_element.SetValue(DashboardTypeProperty, a_value);
    }

    /// <summary>
    /// Gets the dashboard type.
    /// </summary>
    /// <param name="a_element">DependencyObject.</param>
    /// <returns>Configured dashboard type</returns>
    public static DashboardType GetDashboardType(DependencyObject a_element)
    {
      // Unboxes the stored value; the metadata default guarantees an object is returned even when
      // nothing was set.
      return (DashboardType)a_element.GetValue(DashboardTypeProperty);
    }

    #endregion Public Methods

    #region Implementation

    /// <summary>
    /// Gets the conversation concerned.
    /// </summary>
    private XPConversation Conversation
    {
      // Lazily resolves and caches the conversation from the control's data context; once found it
      // is reused until OnDetaching clears the cache.
      get
      {
        // When neither data context shape matches, nothing is cached and each later access tries
        // again, so a data context bound after attach is still picked up.
        if (m_conversation == null && AssociatedObject != null)
        {
          // Determines the conversation in case we are created by ConversationDetailView
          if (AssociatedObject.DataContext is CtrlConversationViewModel l_conversationView &&
              l_conversationView.NavigationItem != null)
          {
            // Used when the data context is the conversation detail view model with a navigation
            // item.
            m_conversation = l_conversationView.NavigationItem.Conversation;
          }
          // Determines the conversation in case we were created by ConversationToasterControl
          else if (AssociatedObject.DataContext is ConversationToasterViewModel l_toastView &&
                   l_toastView.Toaster != null)
          {
            // Used when the data context is the toaster view model with a toaster present.
            m_conversation = l_toastView.Toaster.Conversation;
          }
        }

        // Null when no conversation could be resolved; every caller checks for this and stops.
        return m_conversation;
      }
    }

    /// <summary>
    /// Shared observer that Initialize and OnDataChanged fill with weakly held sources and that the
    /// constructor's handlers watch; it captures the synchronization context current when the
    /// behavior is constructed, and is disposed in OnDetaching.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(
      ATPropertyObserver.SourceReference.Default,
      System.Threading.SynchronizationContext.Current,
      true, true);

    /// <summary>
    /// Initializes a new instance of the <see cref="DashboardBehavior" /> class.
    /// </summary>
    public DashboardBehavior()
    {
      // Register property changes handler
      m_observer.RegisterHandler<XPCMember>(
        XPCMember.ContactProperty,
        (a_member, a_args) =>
        {
          // A member whose contact is replaced reruns the search setup, since the contact
          // determines the search value.
          OnDataChanged();
        });
      // Registers a handler for base contact changes on any observed contact.
      m_observer.RegisterHandler<XPContact>(
        XPContact.BaseContactProperty,
        (a_contact, a_args) =>
        {
          // A new base contact may carry a different distinguished name, which is the search key.
          OnDataChanged();
        });
      // Registers a handler for changes to the base contact's distinguished name.
      m_observer.RegisterHandler<VDCContact>(
        VDCContact.VDirOriginalDistinguishedNameProperty,
        (a_contact, a_args) =>
        {
          // The distinguished name becoming non-blank is what lets OnDataChanged start a contact
          // search.
          OnDataChanged();
        });
      // Registers a handler for changes to the call's partner number.
      m_observer.RegisterHandler<XPCall>(
        XPCall.PartnerNumberProperty,
        (a_call, a_args) =>
        {
          // The partner number feeds both the call context and the forced number search.
          OnDataChanged();
        });

      // Register for call notifications.
      Messenger.Default.Register<NotificationMessage>(
        this,
        MessengerToken.DashboardCallStateChanged,
        this.OnCallStateChanged);
    }

    /// <summary>
    /// Runs on whichever thread the messenger delivers on; the work is marshalled to the behavior's
    /// dispatcher before the control is touched.
    /// </summary>
    private void OnCallStateChanged(NotificationMessage a_message)
    {
      // Queued rather than run inline, so the message is handled on the dispatcher thread.
      Dispatcher.BeginInvoke(
        new Action(() =>
        {
          // Builds a CallInfo request, the same command name the client-message handler answers
          // with call context data.
          var l_msg = new ClientMessage()
          {
            Command = "CallInfo",
            Data = null,
            State = ClientMessage.CommandState.Success,
            Type = ClientMessage.CommandType.Request
          };
          // Receives the serialized form of the request.
          string json;
          // If serialization fails, nothing is sent to the control.
          if (l_msg.TrySerialize(out json))
          {
              // The null-conditional skips the call once the behavior has been detached and
              // AssociatedObject is null.
              AssociatedObject?.HandleClientMessage(json);
          }
        }));
    }

    /// <summary>
    /// Called after the behavior is attached to an AssociatedObject.
    /// </summary>
    /// <remarks>
    /// Override this to hook up functionality to the AssociatedObject.
    /// </remarks>
    protected override void OnAttached()
    {
      // Lets the base class complete attachment before AssociatedObject is used.
      base.OnAttached();
      // Writes a trace entry marking attachment.
      Log.Write.TRACE("OnAttached...");

      // With no control there is nothing to hook, so no events, margin or view-model handlers are
      // registered.
      if (AssociatedObject == null)
      {
        // Leaves without queueing Initialize.
        return;
      }

      // Initialize is queued at Loaded priority rather than called here, so the event
      // subscriptions below are already in place when it may start a search.
      AssociatedObject.Dispatcher?.BeginInvoke(DispatcherPriority.Loaded, new Action(Initialize));

      // Found marks the search as complete and may activate the dashboard for conversations.
      AssociatedObject.Found += OnAssociatedObjectFound;
      // NotFound clears the in-progress flag so a later data change can search again.
      AssociatedObject.NotFound += OnAssociatedObjectNotFound;
      // Disposing of the control detaches this behavior.
      AssociatedObject.Disposing += AssociatedObject_Disposing;
      // Error is forwarded to the error and notification channels.
      AssociatedObject.Error += AssociatedObject_Error;
      // Must be saved before RegisterPropertyChanged, which can call UpdateMargin at once, and
      // UpdateMargin builds every margin from this value.
      m_originalMargin = AssociatedObject.Margin;

      // Subscribes to error-message changes and applies any error already showing.
      RegisterPropertyChanged();
    }

    /// <summary>
    /// Flatten the error message or logs and forward the exception.
    /// </summary>
    /// <param name="a_sender">Sender.</param>
    /// <param name="a_e">DashboardErrorEventArgs.</param>
    private void AssociatedObject_Error(object a_sender, DashboardErrorEventArgs a_e)
    {
      // A failure while forwarding is only logged, so the control's error event never throws back
      // into the control.
      try
      {
        // Only two error kinds are handled; any other value is silently ignored.
        switch (a_e.Error)
        {
          // Exceptions go to the application's error display channel.
          case DashboardErrorEventArgs.ErrorType.Exception:
            // Sends the exception on the ShowError channel.
            Messenger.Default.Send(a_e.Exception, MessengerToken.ShowError);
            // Stops after forwarding the exception.
            break;
          // A missing browser runtime is reported as a notification text instead of an exception.
          case DashboardErrorEventArgs.ErrorType.WebView2:
            // Sends the resource text on the notification channel.
            Messenger.Default.Send(Resource.Principal_NoWebViewDashboard, MessengerToken.NotificationMessage);
            // Stops after sending the notification.
            break;
        }
      }
      catch (Exception l_e)
      {
        // Logs a failure raised while forwarding the error.
        Log.Write.ERROR(l_e);
      }
    }

    /// <summary>
    /// Handles the Disposing event of the AssociatedObject control.
    /// </summary>
    /// <param name="a_sender">The source of the event.</param>
    /// <param name="a_e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void AssociatedObject_Disposing(object a_sender, EventArgs a_e)
    {
      // Unsubscribes first, so that disposing the control inside OnDetaching cannot route back
      // into this handler.
      AssociatedObject.Disposing -= AssociatedObject_Disposing;

      // Detach runs OnDetaching, which releases every subscription and disposes the control.
      Detach();
    }

    /// <summary>
    /// Called when behavior is being detached from its AssociatedObject, but before it has actually occurred.
    /// </summary>
    protected override void OnDetaching()
    {
      // Cleanup runs in a fixed order: messenger, control events and margin, view-model handlers,
      // cached conversation, control disposal, then the observer.
      Log.Write.TRACE("Dashboard clean up...");

      // Unregister for call notifications
      Messenger.Default.Unregister<NotificationMessage>(
        this,
        MessengerToken.DashboardCallStateChanged,
        this.OnCallStateChanged);

      // The control may already be gone, and UnregisterPropertyChanged dereferences
      // AssociatedObject, so both stay inside this check.
      if (AssociatedObject != null)
      {
        // Unsubscribes the search-success handler.
        AssociatedObject.Found -= OnAssociatedObjectFound;
        // Unsubscribes the search-failure handler.
        AssociatedObject.NotFound -= OnAssociatedObjectNotFound;

        // Restores the margin saved in OnAttached, removing any error-banner offset.
        AssociatedObject.Margin = m_originalMargin;
        // Removes the view-model handlers added by RegisterPropertyChanged.
        UnregisterPropertyChanged();
      }

      // Any exception here is only logged so that base.OnDetaching still runs.
      try
      {
        // Drops the cached conversation so the Conversation getter would resolve it again.
        m_conversation = null;
        // Checks again because AssociatedObject is used for the remaining cleanup steps.
        if (AssociatedObject != null)
        {
          // These two handlers were added only by Initialize; removing a handler that was never
          // added does nothing.
          AssociatedObject.PreventClose -= this.OnDashboardCtrlPreventClose;
          // Stops answering requests from the embedded page.
          AssociatedObject.ClientMessageReceived -= this.OnDashboardCtrlClientMessageReceived;
          // Clearing the data context releases the view model before the control is disposed.
          AssociatedObject.DataContext = null;
          // Disposes the control; its Disposing handler was already removed.
          AssociatedObject.Dispose();
        }
        // Releases the observer together with the sources it watches.
        m_observer.SmartDispose();
      }
      catch (Exception l_e)
      {
        // Logs any failure during cleanup.
        Log.Write.ERROR(l_e);
      }

      // Lets the base class finish detaching after all cleanup steps.
      base.OnDetaching();
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Initialize()
    {
      // Runs once, queued by OnAttached; each early return below leaves the dashboard without a
      // search.
      Log.Write.TRACE("Dashboard Initializing");

      // Any failure is passed to ProcessException, which shows it in the popped-out view or as a
      // notification.
      try
      {
        // Resolves and caches the conversation through the lazy getter.
        XPConversation l_conversation = Conversation;
        // With no resolvable conversation there is nothing to search for.
        if (l_conversation == null)
        {
          // Logs the missing conversation as a warning.
          Log.Write.WARNING("Null Conversation");
          // Leaves without subscribing to any control events.
          return;
        }

        // Conferences send the same -1 that NotFound sends and stop here.
        if (l_conversation.IsConference)
        {
          // Conference doesn't have specific dashboard. Calls inside the conference do have their own
          Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
          // Traces that conferences get no dashboard.
          Log.Write.TRACE("Conference doesn't support dashboard");
          // Leaves before any observer source is added.
          return;
        }

        // The primary member supplies the contact and the call used for every search.
        XPCMember l_member = l_conversation.PrimaryMember;
        // Without a member the same -1 is sent and no search is attempted.
        if (l_member == null)
        {
          // A unknown conversation doesn't have a dashboard either
          Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
          // Traces the unknown-member case.
          Log.Write.TRACE("Unknown member: no dashboard info to be displayed");
          // Leaves before any observer source is added.
          return;
        }

        // Do not show dashboard in callcenter if not enabled
        if (!MasterViewModel.Instance.IsDashboardAllowed)
        {
          // When dashboards are not allowed, the control events below are never subscribed, so
          // client messages are not answered.
          return;
        }

        // Subscribed before the guard below, so a dashboard that already searched still handles
        // close prevention.
        AssociatedObject.PreventClose += this.OnDashboardCtrlPreventClose;
        // Subscribed before the guard below, so a dashboard that already searched still answers
        // client messages.
        AssociatedObject.ClientMessageReceived += this.OnDashboardCtrlClientMessageReceived;

        // If we already connected a contact to the presenter we just had to leave
        if (m_found || m_searchInProgress)
        {
          // A search started earlier, for example by OnDataChanged, or one that already succeeded,
          // is not repeated.
          return;
        }

        // Cleared when the primary member needs no extra watching because the contact already
        // carries a distinguished name.
        bool l_observeMemberChanges = true;
        // Cleared once the contact is added as an observer source.
        bool l_observeContactChanges = true;
        // Cleared once the base contact is added as an observer source.
        bool l_observeBaseContactChanges = true;
        // Read from the behavior itself, with Conversation as the default; StartSearching and
        // OnAssociatedObjectFound depend on it.
        m_dashboardType = GetDashboardType(this);

        // A toast is hidden when the configuration does not show dashboards before pickup;
        // returning before the observer is attached also stops OnDataChanged from ever running for
        // it.
        if (m_dashboardType == DashboardType.Toast && !MasterViewModel.Instance.DashboardConfig.DashboardShowBeforePickup)
        {
          // In case we should show a toaster but the setting doesn't want it just
          // hide the dashboard toaster and don't go any further (avoid printing success/failure messages in this case).
          if (AssociatedObject != null)
          {
            // Collapses the toast control.
            AssociatedObject.Visibility = Visibility.Collapsed;
          }
          // Leaves without starting a search or logging a result.
          return;
        }

        // Attach to the partner call number
        XPCall PartnerNumberSource = l_member.FindMediaSource<XPCall>();
        // The call may be absent, in which case only member and contact changes are watched.
        if (PartnerNumberSource != null)
        {
          // Held weakly, so the observer does not keep the call alive.
          m_observer.AddSource(PartnerNumberSource, ATPropertyObserver.SourceReference.Weak);
        }

        // Attach to contact properties
        m_observer.AddSource(l_member, ATPropertyObserver.SourceReference.Weak);
        // When a contact exists it is watched, and so is its base contact if present.
        if (l_member.Contact != null)
        {
          // Watches the contact for base contact changes.
          m_observer.AddSource(l_member.Contact, ATPropertyObserver.SourceReference.Weak);
          // Records that the contact is already an observer source.
          l_observeContactChanges = false;
          // Only a base contact carries the distinguished name used as the search value.
          if (l_member.Contact.BaseContact != null)
          {
            // Watches the base contact for distinguished name changes.
            m_observer.AddSource(l_member.Contact.BaseContact, ATPropertyObserver.SourceReference.Weak);
            // Records that the base contact is already an observer source.
            l_observeBaseContactChanges = false;
            // Example: a non-blank name gives false and a search starts at once; a blank name
            // gives true and the code waits for changes.
            l_observeMemberChanges = string.IsNullOrWhiteSpace(l_member.Contact.BaseContact.VDirOriginalDistinguishedName);
          }
        }
        else
        {
          // Try start searching without contact
          this.StartSearching(null);
        }

        // A true value means no distinguished name is known yet, so -1 is sent and later changes
        // are left to OnDataChanged.
        if (l_observeMemberChanges)
        {
          // Sends the same -1 used when no dashboard is shown.
          Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
          // Traces that the contact is unknown and changes will be watched.
          Log.Write.TRACE("Unknown contact: register for contact changes");
          if (l_member.Contact?.BaseContact != null &&
              !String.IsNullOrWhiteSpace(l_member.Contact.BaseContact.VDirOriginalDistinguishedName))
          {
            StartSearching(l_member.Contact);
            if (l_observeContactChanges)
            {
              m_observer.AddSource(l_member.Contact, ATPropertyObserver.SourceReference.Weak);
            }
            if (l_observeBaseContactChanges)
            {
              m_observer.AddSource(l_member.Contact.BaseContact, ATPropertyObserver.SourceReference.Weak);
            }
          }
        }
        else
        {
          // Try start searching right away
          StartSearching(l_member.Contact);
        }
      }
      catch (Exception a_e)
      {
        // Reports the exception through the popped-out view or the notification channel, and logs
        // it.
        this.ProcessException(a_e);
      }
    }

    /// <summary>
    /// Only messages that parse are inspected; a command not handled below leaves Handled false so
    /// other handlers can process it.
    /// </summary>
    private void OnDashboardCtrlClientMessageReceived(object a_sender, ClientMessageReceivedEventArgs a_args)
    {
      // Unparseable messages are left unhandled.
      if (a_args.TryParseMessage(out ClientMessage l_msg))
      {
        // Dispatches on the command name.
        switch (l_msg.Command)
        {
          // The embedded page reports the name it found for the partner number.
          case "PartnerNumberSearch":
            {
              // Only well-formed data marks the message handled.
              if (l_msg.TryParseData<PartnerNumberSearch>(out var l_data))
              {
                // Marked handled even when no conversation exists, so no other handler receives
                // it.
                a_args.Handled = true;
                // Resolves the conversation through the cached getter.
                var l_conversation = this.Conversation;
                // Without a conversation the name is not applied.
                if (l_conversation != null)
                {
                  // Writes the page's display name onto the primary member as the call partner
                  // name.
                  l_conversation.PrimaryMember.TrySetCallPartnerName(l_data.DisplayName, true);
                }
              }
            }
            // Ends the partner-name case.
            break;
          // Returns client system information to the page.
          case "ClientSystemInfo":
            {
              // Only requests and events are answered; responses and other types pass through
              // unhandled.
              if (l_msg.Type == ClientMessage.CommandType.Request ||
                l_msg.Type == ClientMessage.CommandType.Event)
              {
                // The response starts as Failed and is switched to Success only after its data is
                // built.
                var l_resp = new ClientMessage()
                {
                  Command = l_msg.Command,
                  State = ClientMessage.CommandState.Failed,
                  Type = ClientMessage.CommandType.Response
                };
                // If building the data throws, the Failed response is still sent.
                try
                {
                  // Builds the system information payload.
                  l_resp.Data = new ClientMessage.Commands.ClientSystemInfo();
                  // Marks the response successful once the payload exists.
                  l_resp.State = CommandState.Success;
                }
                catch
                {
                  // ignored
                }
                // The response is always sent and the message marked handled, whatever its state.
                a_args.TrySerializeResponse(l_resp);
                // Stops other handlers from processing the request.
                a_args.Handled = true;
              }
            }
            // Ends the system-information case.
            break;
          // Returns audio quality statistics for the call and any conference it belongs to.
          case "SoftphoneCallAudioInfo":
            {
              // Only requests and events are answered.
              if (l_msg.Type == ClientMessage.CommandType.Request ||
                  l_msg.Type == ClientMessage.CommandType.Event)
              {
                // Starts as Failed; stays so when no level has samples.
                var l_resp = new ClientMessage()
                {
                  Command = l_msg.Command,
                  State = ClientMessage.CommandState.Failed,
                  Type = ClientMessage.CommandType.Response
                };
                // Any exception leaves the Failed response in place.
                try
                {
                  // Starts from the dashboard's own conversation.
                  var l_conversation = this.Conversation;
                  // Collects one entry per level that has quality samples.
                  var l_ret = new List<Commands.SoftphoneCallAudioInfo>();
                  // Walks up through conference masters until none is returned.
                  while (l_conversation != null)
                  {
                    // Levels without view state, samples or an analysis result are skipped but the
                    // walk continues.
                    var l_quality = ConversationViewState.GetOrAdd(l_conversation)?.QoSSamples?.AnalyseSamples();
                    // Only levels with an analysis result add an entry.
                    if (l_quality != null)
                    {
                      // Copies counts, codec, the MOS spread and the jitter, round-trip and loss
                      // figures from the analysis result.
                      l_ret.Add(new Commands.SoftphoneCallAudioInfo()
                      {
                        SampleCount = l_quality.Value.count,
                        Codec = l_quality.Value.codecName,
                        MOSAvg = l_quality.Value.averages.avgMOS,
                        MOSMin = l_quality.Value.lows.lowMOS,
                        MOSExcellent = l_quality.Value.percents.excellent,
                        MOSGood = l_quality.Value.percents.good,
                        MOSFair = l_quality.Value.percents.fair,
                        MOSPoor = l_quality.Value.percents.poor,
                        MOSBad = l_quality.Value.percents.bad,
                        JitterAvg = l_quality.Value.averages.avgJitter,
                        JitterMax = l_quality.Value.highs.highJitter,
                        RoundTripTimeAvg = l_quality.Value.averages.avgRTT,
                        RoundTripTimeMax = l_quality.Value.highs.highRTT,
                        PacketLossRateRXAvg = l_quality.Value.averages.avgLossRate,
                        PacketLossRateRXMax = l_quality.Value.highs.highLossRate
                      });
                    }

                    // Moves to the conference this conversation belongs to, if any.
                    l_conversation = l_conversation.FindConferenceMaster();
                  }

                  // With no entries the Failed response with no data is sent.
                  if (l_ret.Count > 0)
                  {
                    // Marks the response successful when at least one level had samples.
                    l_resp.State = CommandState.Success;
                    // Example: a single call with samples gives one object; the same call inside a
                    // sampled conference gives a two-element array, call first then conference.
                    if (l_ret.Count == 1)
                    {
                      // Sends the single entry as an object rather than an array.
                      l_resp.Data = l_ret[0];
                    }
                    else
                    {
                      // Several entries are sent as an array in the order collected.
                      l_resp.Data = l_ret.ToArray();
                    }
                  }
                }
                catch
                {
                  // ignored
                }

                // Always sent, whether Success or Failed.
                a_args.TrySerializeResponse(l_resp);
                // Stops other handlers from processing the request.
                a_args.Handled = true;
              }
            }
            // Ends the audio-quality case.
            break;
          // Returns the audio device and HID command traces kept for the conversation.
          case "SoftphoneAudioDeviceInfo":
            {
              // Only requests and events are answered.
              if (l_msg.Type == ClientMessage.CommandType.Request ||
                  l_msg.Type == ClientMessage.CommandType.Event)
              {
                // Starts as Failed; stays so without a conversation or view state.
                var l_resp = new ClientMessage()
                {
                  Command = l_msg.Command,
                  State = ClientMessage.CommandState.Failed,
                  Type = ClientMessage.CommandType.Response
                };
                // Any exception leaves the Failed response in place.
                try
                {
                  // Resolves the conversation through the cached getter.
                  var l_conversation = this.Conversation;
                  // No conversation leaves the response Failed.
                  if (l_conversation != null)
                  {
                    // Gets or creates the view state that keeps the traces.
                    var l_viewState = ConversationViewState.GetOrAdd(l_conversation);
                    // A null view state leaves the response Failed.
                    if (l_viewState != null)
                    {
                      // Packs both traces into the response payload.
                      l_resp.Data = new ClientMessage.Commands.SoftphoneAudioDeviceInfo()
                      {
                        DeviceTrace = l_viewState.GetAudioDeviceTrace(),
                        HIDCommandTrace = l_viewState.GetHICommandTrace()
                      };
                      // Marks the response successful once the traces are attached.
                      l_resp.State = CommandState.Success;
                    }
                  }
                }
                catch
                {
                  // ignored
                }

                // Always sent, whether Success or Failed.
                a_args.TrySerializeResponse(l_resp);
                // Stops other handlers from processing the request.
                a_args.Handled = true;
              }
            }
            // Ends the audio-device case.
            break;
          // Answers the request OnCallStateChanged builds with the same command name.
          case "CallInfo":
            {
              // Only requests and events are answered.
              if (l_msg.Type == ClientMessage.CommandType.Request ||
                  l_msg.Type == ClientMessage.CommandType.Event)
              {
                // Starts as Failed; stays so when no call context can be built.
                var l_resp = new ClientMessage()
                {
                  Command = l_msg.Command,
                  State = ClientMessage.CommandState.Failed,
                  Type = ClientMessage.CommandType.Response
                };
                // Any exception leaves the Failed response in place.
                try
                {
                  // Uses the same number format StartSearching uses for call context.
                  var l_callNoFmt = MasterViewModel.Instance.DashboardConfig.CallnoFmt;
                  // Null when there is no conversation, member, call, or the call is idle.
                  var l_ctxCall = SetCallContext(this.Conversation, l_callNoFmt);
                  // A null context leaves the response Failed.
                  if (l_ctxCall != null)
                  {
                    // Attaches the call context as the payload.
                    l_resp.Data = l_ctxCall;
                    // Marks the response successful once the context is attached.
                    l_resp.State = CommandState.Success;
                  }
                }
                catch
                {
                  //ignored
                }
                // Always sent, whether Success or Failed.
                a_args.TrySerializeResponse(l_resp);
                // Stops other handlers from processing the request.
                a_args.Handled = true;
              }
            }
            // Ends the call-info case.
            break;
          default:
            // Unknown client message. Don't eat it up
            break;
        }
      }
    }

    /// <summary>
    /// Prevents the dashboard control from closing.
    /// </summary>
    /// <param name="a_sender">Sender of the event handler.</param>
    /// <param name="a_args">EventArgs instance passed with the event.</param>
    private void OnDashboardCtrlPreventClose(object a_sender, EventArgs a_args)
    {
      // Reads the conversation through the cached getter.
      var l_conference = Conversation;
      // Acts only while automatic termination is on; otherwise the handler stays subscribed and
      // checks again on the next event.
      if (l_conference != null && l_conference.AutoTerminate)
      {
        // Turns automatic termination off for the conversation.
        l_conference.AutoTerminate = false;
        // The control may already be gone.
        if (AssociatedObject != null)
        {
          // Having done its job, the handler unsubscribes so it runs at most once per effective
          // prevention.
          AssociatedObject.PreventClose -= this.OnDashboardCtrlPreventClose;
        }
      }
    }

    /// <summary>
    /// Called when one of the data has changed that, we used to generated the dashboard search URL.
    /// </summary>
    private void OnDataChanged()
    {
      // Observer callbacks can arrive after detaching; without a control there is nothing to
      // update.
      if (AssociatedObject == null)
      {
        // Leaves before touching the observer.
        return;
      }

      // Failures go to ProcessException.
      try
      {
        // Drops all sources first, because the member's contact or base contact may have been
        // replaced and the old objects must no longer be watched.
        m_observer.ClearSource();

        // Reads the conversation through the cached getter.
        XPConversation l_conversation = Conversation;
        // Without a conversation there is nothing to rebuild.
        if (l_conversation == null)
        {
          // Logs the missing conversation.
          Log.Write.ERROR("Null Conversation");
          // Leaves with the observer cleared.
          return;
        }

        // Conferences send -1 and stop, as in Initialize.
        if (l_conversation.IsConference)
        {
          // Conference doesn't have specific dashboard. Calls inside the conference do have their own
          Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
          // Logs that conferences get no dashboard.
          Log.Write.ERROR("Conference doesn't support dashboard");
          // Leaves with the observer cleared.
          return;
        }

        // Every change first sends -1 for the conversation, before any new search result arrives.
        Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
        // The primary member supplies the contact and call to watch.
        XPCMember l_member = l_conversation.PrimaryMember;
        // Without a member the observer stays empty, so no further changes arrive.
        if (l_member == null)
        {
          // Logs the missing member.
          Log.Write.ERROR("Null Conversation.PrimaryMember");
          // Leaves with the observer cleared.
          return;
        }

        // Attach to the partner call number
        XPCall PartnerNumberSource = l_member.FindMediaSource<XPCall>();
        // The call may be absent.
        if (PartnerNumberSource != null)
        {
          // Re-adds the call so partner number changes keep arriving.
          m_observer.AddSource(PartnerNumberSource, ATPropertyObserver.SourceReference.Weak);
        }

        // Attach to contact properties
        m_observer.AddSource(l_member, ATPropertyObserver.SourceReference.Weak);
        // Rebuilds the same source chain as Initialize: call, member, contact, base contact.
        if (l_member.Contact != null)
        {
          // Watches the contact for base contact changes.
          m_observer.AddSource(l_member.Contact, ATPropertyObserver.SourceReference.Weak);
          // Only a base contact carries the distinguished name.
          if (l_member.Contact.BaseContact != null)
          {
            // Watches the base contact for distinguished name changes.
            m_observer.AddSource(l_member.Contact.BaseContact, ATPropertyObserver.SourceReference.Weak);

            // A search starts only once a non-blank distinguished name exists; this path sets no
            // observation flags.
            if (!String.IsNullOrWhiteSpace(l_member.Contact.BaseContact.VDirOriginalDistinguishedName))
            {
              // Searches with the contact; its base contact is known to be non-null here.
              StartSearching(l_member.Contact);
            }
          }
        }
      }
      catch (Exception l_e)
      {
        this.ProcessException(l_e);
      }
    }

    /// <summary>
    /// Starts the dashboard searching.
    /// </summary>
    /// <param name="a_contact">Dashboard contact to search for.</param>
    private void StartSearching(XPContact a_contact)
    {
      // Each search reconfigures the control before calling Search; m_searchInProgress is set only
      // when Search is actually called.
      string l_clientTag;
      // Overwritten below from the configuration for the current dashboard type.
      bool l_forceCallnoSearch = false;
      // Placeholder format that both branches below replace.
      DashboardConfig.DashboardFmtNumber l_forceCallnoSearchFmt = DashboardConfig.DashboardFmtNumber.FMT_DISPLAYNUMBERINTERNAL;
      // The number format used for call context in every branch.
      var l_dashboardCallnoFmt = MasterViewModel.Instance.DashboardConfig.CallnoFmt;
      // Overwritten below from the configuration for the current dashboard type.
      var l_forceEmptySearch = false;
      // Read once here and used by all three branches.
      var l_conversation = this.Conversation;

      // Toasts use a fixed client tag and their own force flags; other types use the configured
      // tag.
      if (m_dashboardType == DashboardType.Toast)
      {
        // Fixed client tag for toast dashboards.
        l_clientTag = "XPhoneConnectToast";
        // Toast-specific empty-search flag.
        l_forceEmptySearch = MasterViewModel.Instance.DashboardConfig.ForceEmptySearchToast;
        // Toast-specific forced number search flag.
        l_forceCallnoSearch = MasterViewModel.Instance.DashboardConfig.ForceCallnoSearchToast;
        // Both dashboard types read the same forced-search number format.
        l_forceCallnoSearchFmt = MasterViewModel.Instance.DashboardConfig.ForceCallnoSearchFmt;
      }
      else
      {
        // Configured client tag for non-toast dashboards.
        l_clientTag = MasterViewModel.Instance.DashboardConfig.ClientTag;
        // Empty-search flag for non-toast dashboards.
        l_forceEmptySearch = MasterViewModel.Instance.DashboardConfig.ForceEmptySearch;
        // Forced number search flag for non-toast dashboards.
        l_forceCallnoSearch = MasterViewModel.Instance.DashboardConfig.ForceCallnoSearch;
        // Same forced-search format as the toast branch.
        l_forceCallnoSearchFmt = MasterViewModel.Instance.DashboardConfig.ForceCallnoSearchFmt;
      }

      // Dashboard address taken from the configuration.
      string l_url = MasterViewModel.Instance.DashboardConfig.DashboardUrl;

      // Traces the client tag and address in use.
      Log.Write.TRACE("Dashboard.Client: {0} (URL: {1})", new[] { l_clientTag, l_url });

      // Passes the address, UI language code, client tag and an identity token provider; this runs
      // before every search.
      AssociatedObject.Config(
        l_url,
        CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
        l_clientTag,
        MasterViewModel.Instance.GetOrCreateIdentityToken);

      // Callers pass either null or a contact whose base contact is non-null, so this does not
      // dereference a missing base contact.
      string l_searchValue = a_contact?.BaseContact.VDirOriginalDistinguishedName;
      // Traces the search value, which may be null.
      Log.Write.TRACE("Start dashboard searching for {0}", new[] { l_searchValue });

      // A forced number search takes precedence over the distinguished name; if speech is not
      // active nothing is searched at all, and the name branch is not tried.
      if (l_forceCallnoSearch)
      {
        // Forced number search runs only during an active speech connection.
        if (l_conversation != null && l_conversation.MediaFlags.HasFlag(XPCMediaFlags.SpeechActive))
        {
          // Get the Context Contact
          var l_ctxContact = SetContactContextFromCallno(l_conversation, l_forceCallnoSearchFmt);

          // Get the Context User
          var l_ctxUser = SetUserContext();

          // And finally get the Context Call
          var l_ctxCall = SetCallContext(l_conversation, l_dashboardCallnoFmt);

          // Search
          AssociatedObject.Search(
            l_ctxContact,
            l_ctxUser,
            l_ctxCall,
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
            MasterViewModel.Instance.IsDashboardLoggingEnabled);
          m_searchInProgress = true;
        }
      }
      else if (String.IsNullOrWhiteSpace(l_searchValue) == true)
      {
        // Without a search value, a search runs only when empty search is enabled, speech is
        // active and a call context exists.
        if (l_forceEmptySearch && l_conversation != null && l_conversation.MediaFlags.HasFlag(XPCMediaFlags.SpeechActive))
        {
          // Get the Context Call
          var l_ctxCall = SetCallContext(l_conversation, l_dashboardCallnoFmt);
          // An idle or missing call gives no context, and no search is made.
          if (l_ctxCall == null)
          {
            // Leaves without setting m_searchInProgress.
            return;
          }

          // Get the Context User
          var l_ctxUser = SetUserContext();

          // Search
          AssociatedObject.Search(
            null,
            l_ctxUser,
            l_ctxCall,
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
            MasterViewModel.Instance.IsDashboardLoggingEnabled);
          // Marks the search as running until Found or NotFound clears it.
          m_searchInProgress = true;
        }
      }
      else
      {
        // With a distinguished name, the contact is identified by that name.
        var l_ctxContact = new DashboardExtendedCtrl.CtxContact
        {
          ID = l_searchValue
        };

        // May be null when no own e-mail address is known.
        var l_ctxUser = SetUserContext();
        // May be null, for example when the call is idle; the search is still made.
        var l_ctxCall = SetCallContext(l_conversation, l_dashboardCallnoFmt);

        // Sends contact, user and call context with the UI language and logging setting.
        AssociatedObject.Search(
          l_ctxContact,
          l_ctxUser,
          l_ctxCall,
          CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
          MasterViewModel.Instance.IsDashboardLoggingEnabled);
        // Marks the search as running until Found or NotFound clears it.
        m_searchInProgress = true;
      }
    }

    /// <summary>
    /// Sets the context of the current user.
    /// </summary>
    /// <returns>Mails the current user.</returns>
    private static DashboardExtendedCtrl.CtxUser SetUserContext()
    {
      // Stays null unless the own contact provides an e-mail address.
      ATUri l_mail = null;
      // The contact representing the current user.
      var l_selfContact = MasterViewModel.Instance.Contacts.Self;
      // No own contact means no user context.
      if (l_selfContact != null)
      {
        // First e-mail address of the own contact's base contact, or a default value.
        l_mail = l_selfContact.BaseContact.EMail1.GetValueOrDefault();
      }
      // A missing or blank address gives a null user context rather than one with an empty e-mail.
      if (l_mail == null || String.IsNullOrWhiteSpace(l_mail.Value))
      {
        // Callers accept the null and search without user context.
        return null;
      }

      // Carries only the e-mail address.
      return new DashboardExtendedCtrl.CtxUser
      {
        Email = l_mail.Value,
      };
    }

    /// <summary>
    /// Sets the context of the current call.
    /// </summary>
    /// <param name="a_conversation">Conversion to create context for.</param>
    /// <param name="a_dashboardCallnoFmt">Format of CalledNoFmt, CallNoFmt.</param>
    /// <returns>Call number format.</returns>
    private static DashboardExtendedCtrl.CtxCall SetCallContext(XPConversation a_conversation, DashboardConfig.DashboardFmtNumber a_dashboardCallnoFmt)
    {
      // Returns null unless there is a conversation whose primary member is another party with a
      // non-idle call.
      DashboardExtendedCtrl.CtxCall l_ctxCall = null;
      if (a_conversation != null)
      {
        // The primary member supplies the call and the call history.
        XPCMember l_member = a_conversation.PrimaryMember;
        // A member that is the current user gets no call context.
        if (l_member != null && !l_member.IsSelf)
        {
          // The call media of the member.
          XPCall l_call = l_member.FindMediaSource<XPCall>();
          // An idle call gives no context.
          if (l_call != null && l_call.State != enumCallStates.CS_IDLE)
          {
            // Both redirect fields stay null unless the call history provides them.
            string l_redirect = null;
            string l_redirectCallNo = null;
            // A tuple; only its first and fourth items are used here.
            var l_callHistory = l_member.CallHistory;
            if (l_callHistory != null)
            {
              // The first item is converted to a display string for the redirect name.
              if (l_callHistory.Item1 != null)
              {
                // Converted with the converter's default parameter.
                l_redirect = XPCMediaToStringConverter.Instance.Convert(l_callHistory.Item1, XPCMediaToStringConverter.Parameter.Default) as string;
              }
              // The fourth item's number is formatted like the other numbers.
              if (l_callHistory.Item4 != null && l_callHistory.Item4.Number != null)
              {
                // Formats the redirect number with the dashboard format.
                l_redirectCallNo = FormatNumber(l_callHistory.Item4.Number, a_dashboardCallnoFmt);
              }
            }

            // CallNo and CalledNo use the same format; Guid is null for a missing or empty call
            // guid.
            l_ctxCall = new DashboardExtendedCtrl.CtxCall
            {
              Guid = GetCallGuid(l_call.Guid),
              DisplayName = XPConversationToDisplayConverter.Instance.Convert(a_conversation, XPConversationToDisplayConverter.Parameter.Description) as string,
              CallNo = FormatNumber(l_call.GetDialedOrPartnerNumber(true), a_dashboardCallnoFmt),
              CalledNo = FormatNumber(l_call.Device.DisplayNumber.CallNumber, a_dashboardCallnoFmt),
              Time = l_call.TimeStarted,
              Duration = l_call.TimeSpanConnected.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
              RedirectDisplayName = l_redirect,
              RedirectCallNo = l_redirectCallNo,
              State = DashboardContextConverter.GetCallState(l_call, l_member)
            };
            // Traces the call context values sent to the dashboard.
            Log.Write.TRACE("Call data for {0} => call#: {1}, called#: {2}, redirect: {3}, redirect#: {4}",
              new[] { l_ctxCall.DisplayName, l_ctxCall.CallNo, l_ctxCall.CalledNo, l_ctxCall.RedirectDisplayName, l_ctxCall.RedirectCallNo });
          }
          else
          {
            // Logs that the member has no usable call.
            Log.Write.WARNING(() => "No call media");
          }
        }
        else
        {
          // Logs that no other-party member exists.
          Log.Write.WARNING(() => "No primary member");
        }
      }
      // Null in every case that was not filled above.
      return l_ctxCall;
    }

    /// <summary>
    /// Gets the partner number, preferably for display purpose formatted.
    /// </summary>
    /// <param name="a_cno">The call number.</param>
    /// <param name="a_nFormat">The search number preference.</param>
    /// <returns>The number string.</returns>
    private static string FormatNumber(ATTCallNumber a_cno, DashboardConfig.DashboardFmtNumber a_nFormat)
    {
      // Chooses the number representation sent to the dashboard.
      switch (a_nFormat)
      {
        // Plain display form.
        case DashboardConfig.DashboardFmtNumber.FMT_DISPLAYNUMBER:
          // Returns the display number.
          return a_cno.DisplayNumber;
        // International form.
        case DashboardConfig.DashboardFmtNumber.FMT_DISPLAYNUMBERINTERNATIONAL:
          // Returns the number in international format.
          return a_cno.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL);   // Planned trust number, planned or cleaned number. DTMFs are not removed by default
        // Search form.
        case DashboardConfig.DashboardFmtNumber.FMT_GETSEARCHNUMBER:
          // Returns the search number.
          return a_cno.GetSearchNumber();  // Planned trust number, search number or cleaned number. Unicode Control Chars ans PhoneWd are automatically removed
        // Hash form.
        case DashboardConfig.DashboardFmtNumber.FMT_HASHCODE:
          // Returns the number hash.
          return a_cno.GetCnoHash();  // Hash of search number, has to be used internally, no PII information, removes calleridpresentationinfo, which is incompatible with the dashboard.
        // This branch also covers FMT_DISPLAYNUMBERINTERNAL and any value not listed above.
        default:
          // Internal display form, the fallback for every other value.
          return a_cno.DisplayNumberInternal;   // Trusted number, original number, displayed number (which includes calleridpresentationinfo), no DTMFs
      }
    }

    /// <summary>
    /// Gets the call guid of a call.
    /// </summary>
    /// <param name="a_guid">A guid.</param>
    /// <returns>The call guid</returns>
    private static string GetCallGuid(ATGuid? a_guid)
    {
      // Both a missing guid and an empty guid give null, so the dashboard never receives an empty
      // guid string.
      if (a_guid.HasValue == false || a_guid.Value.IsEmptyGuid)
      {
        // Returns null for the missing or empty guid.
        return null;
      }

      // Non-empty guid in its string form.
      return a_guid.Value.ToString();
    }

    /// <summary>
    /// Sets the context contact from call no.
    /// </summary>
    /// <param name="a_conversation">Conversion to set the context contact from.</param>
    /// <param name="a_forceCallnoSearchFmt">Format of CallNoFmt.</param>
    /// <returns>Dashboard conatct no.</returns>
    private static DashboardExtendedCtrl.CtxContact SetContactContextFromCallno(XPConversation a_conversation, DashboardConfig.DashboardFmtNumber a_forceCallnoSearchFmt)
    {
      // Returns null unless there is another-party member with a call.
      DashboardExtendedCtrl.CtxContact l_ctxContact = null;
      if (a_conversation != null)
      {
        // The primary member supplies the call.
        XPCMember l_member = a_conversation.PrimaryMember;
        // A member that is the current user gives no contact context.
        if (l_member != null && !l_member.IsSelf)
        {
          // The call media of the member.
          XPCall l_call = l_member.FindMediaSource<XPCall>();
          // Only a call object is needed; the call state is not consulted here.
          if (l_call != null)
          {
            // The contact is described only by the partner number in the forced-search format,
            // with no ID.
            l_ctxContact = new DashboardExtendedCtrl.CtxContact
            {
              CallNo = FormatNumber(l_call.PartnerNumber, a_forceCallnoSearchFmt)
            };
            // Traces the number used for the contact search.
            Log.Write.TRACE("Contact search data for call#: {0}", new[] { l_ctxContact.CallNo });
          }
          else
          {
            // Logs that the member has no call.
            Log.Write.WARNING(() => "No call media");
          }
        }
        else
        {
          // Logs that no other-party member exists.
          Log.Write.WARNING(() => "No primary member");
        }
      }
      // Null in every case that was not filled above.
      return l_ctxContact;
    }

    #region Event Handling

    /// <summary>
    /// Called when the dashboard control searched successfully.
    /// </summary>
    /// <param name="a_sender">Event sender.</param>
    /// <param name="a_args">Argument instance.</param>
    private void OnAssociatedObjectFound(object a_sender, FoundEventArgs a_args)
    {
      // Writes a trace entry for the successful search.
      Log.Write.TRACE("Dashboard searching succeeded");

      // Failures go to ProcessException.
      try
      {
        // Clears the running flag even when the conversation turns out to be null below.
        m_searchInProgress = false;
        // After a match Initialize no longer searches; OnDataChanged still can.
        m_found = true;
        // Reads the conversation through the cached getter.
        XPConversation l_conversation = Conversation;
        // Without a conversation nothing is sent.
        if (l_conversation == null)
        {
          // Logs the missing conversation.
          Log.Write.ERROR("Null Conversation");
          // Leaves with the flags already updated.
          return;
        }

        // Only conversation dashboards report the match; a toast sends nothing.
        if (m_dashboardType == DashboardType.Conversation)
        {
          // Sends the configured auto-activate value instead of the -1 used in the other cases.
          Messenger.Default.Send(Tuple.Create(l_conversation, MasterViewModel.Instance.DashboardConfig.DashboardAutoActivateInConversations), MessengerToken.DashboardEnqueueDequeue);
        }
      }
      catch (Exception a_e)
      {
        this.ProcessException(a_e);
      }
    }

    /// <summary>
    /// Called when the dashboard control didn't search successful.
    /// </summary>
    /// <param name="a_sender">Event sender.</param>
    /// <param name="a_args">Argument instance.</param>
    private void OnAssociatedObjectNotFound(object a_sender, EventArgs a_args)
    {
      // Writes a trace entry for the failed search.
      Log.Write.TRACE("Dashboard searching failed");

      // Failures go to ProcessException.
      try
      {
        // m_found is left unchanged, so a previous match still stops Initialize from searching.
        m_searchInProgress = false;
        // Reads the conversation through the cached getter.
        XPConversation l_conversation = Conversation;
        // Without a conversation nothing is sent.
        if (l_conversation == null)
        {
          // Logs the missing conversation.
          Log.Write.ERROR("Null Conversation");
          // Leaves with the flag already cleared.
          return;
        }

        // Sends the same -1 used when no dashboard is shown.
        Messenger.Default.Send(Tuple.Create(l_conversation, -1), MessengerToken.DashboardEnqueueDequeue);
      }
      catch (Exception a_e)
      {
        this.ProcessException(a_e);
      }
    }

    #endregion Event Handling

    #region Set Error message check

    /// <summary>
    /// Registers handler for property changed event of conversation view model.
    /// </summary>
    private void RegisterPropertyChanged()
    {
      // Without a main window nothing is subscribed, not even the control's own view model.
      var l_mainWindow = Application.Current.MainWindow;

      // Stops when there is no main window.
      if (l_mainWindow == null)
        return;

      // The main window's view model, which may be null.
      var l_viewModel = l_mainWindow.DataContext as PrincipalViewModel;
      // Subscribes only when the main window's view model has the expected type.
      if (l_viewModel != null)
      {
        // Error banner changes in the main window.
        l_viewModel.PropertyChanged += OnConversationViewModelPropertyChanged;
      }
      // Only a conversation view model can report a popped-out state.
      if (AssociatedObject != null && AssociatedObject.DataContext is CtrlConversationViewModel l_ctrlConversationViewModel)
      {
        // Error banner changes in the popped-out conversation view.
        l_ctrlConversationViewModel.PropertyChanged += OnConversationViewModelPropertyChanged;
        // Applies the current state at once; the sender is the view whose banner applies. When not
        // popped out and no main view model exists, the sender is null and UpdateMargin does
        // nothing.
        OnConversationViewModelPropertyChanged(l_ctrlConversationViewModel.IsPoppedOut ? (object)l_ctrlConversationViewModel : l_viewModel, new System.ComponentModel.PropertyChangedEventArgs(ErrorMessageString));
      }
    }

    /// <summary>
    /// Unregister handler for property changed event of conversation view model.
    /// </summary>
    private void UnregisterPropertyChanged()
    {
      // Mirrors RegisterPropertyChanged; callers guarantee AssociatedObject is non-null.
      var l_mainWindow = Application.Current.MainWindow;

      // Stops when there is no main window.
      if (l_mainWindow == null)
        return;

      // Removes the handler from the main window's view model.
      if (l_mainWindow.DataContext is PrincipalViewModel l_viewModel)
      {
        // Unsubscribes from the main window's error changes.
        l_viewModel.PropertyChanged -= OnConversationViewModelPropertyChanged;
      }
      // Removes the handler from the conversation view model.
      if (AssociatedObject.DataContext is CtrlConversationViewModel l_ctrlConversationViewModel)
      {
        // Unsubscribes from the conversation view's error changes.
        l_ctrlConversationViewModel.PropertyChanged -= OnConversationViewModelPropertyChanged;
      }
    }

    /// <summary>
    /// PropertyChanged may be raised off the UI thread, so the margin update is marshalled to it.
    /// </summary>
    private void OnConversationViewModelPropertyChanged(object a_sender, System.ComponentModel.PropertyChangedEventArgs a_args)
    {
      // Failures are only logged.
      try
      {
        // Runs inline on the UI thread, otherwise queues the update.
        DispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
          // Forwards the sender and property name to UpdateMargin.
          UpdateMargin(a_sender, a_args.PropertyName);
        });
      }
      catch (Exception l_e)
      {
        // Logs any failure scheduling the update.
        Log.Write.ERROR(l_e);
      }
    }

    /// <summary>
    /// Updates the margin.
    /// </summary>
    /// <param name="a_sender">Sender.</param>
    /// <param name="a_propertyName">Name of the property.</param>
    private void UpdateMargin(object a_sender, string a_propertyName)
    {
      // Only ErrorMessage changes move the margin.
      if (a_propertyName != ErrorMessageString || AssociatedObject == null)
      {
        return;
      }

      // Failures are only logged.
      try
      {
        // The popped-out view's banner matters only while popped out.
        if (a_sender is CtrlConversationViewModel l_ctrlConversationViewModel)
        {
          // Clearing the error restores the saved margin.
          if (string.IsNullOrEmpty(l_ctrlConversationViewModel.ErrorMessage))
          {
            // Restores the margin saved in OnAttached.
            AssociatedObject.Margin = m_originalMargin;
          }
          else
          {
            // A docked view ignores its own banner; the main window's banner applies to it
            // instead.
            if (!l_ctrlConversationViewModel.IsPoppedOut)
            {
              return;
            }
            // The banner height comes from the first message box found in the main window.
            var l_messageBox = Application.Current.MainWindow.FindVisualChild<MessageBox>();
            // Built from the saved margin, so offsets never add up: original bottom 10 with a
            // 40-high box gives 50 on every update, not 90.
            if (l_messageBox != null)
              AssociatedObject.Margin = new Thickness(m_originalMargin.Left, m_originalMargin.Top, m_originalMargin.Right, m_originalMargin.Bottom + l_messageBox.Height);
          }
        }
        else if (a_sender is PrincipalViewModel l_principalViewModel)
        {
          // The main window's banner applies only while the conversation view is docked.
          if (string.IsNullOrEmpty(l_principalViewModel.ErrorMessage))
          {
            // Restores the saved margin when the main window's error is cleared.
            AssociatedObject.Margin = m_originalMargin;
          }
          else
          {
            // Reads the conversation view model to check the popped-out state.
            l_ctrlConversationViewModel = AssociatedObject.DataContext as CtrlConversationViewModel;
            // A popped-out view or a missing view model is not moved by the main window's banner.
            if (l_ctrlConversationViewModel == null || l_ctrlConversationViewModel.IsPoppedOut)
            {
              return;
            }
            // Looks up the message box in the main window.
            var l_messageBox = Application.Current.MainWindow.FindVisualChild<MessageBox>();
            // Same calculation from the saved margin as above.
            if (l_messageBox != null)
              AssociatedObject.Margin = new Thickness(m_originalMargin.Left, m_originalMargin.Top, m_originalMargin.Right, m_originalMargin.Bottom + l_messageBox.Height);
          }
        }
      }
      catch (Exception l_e)
      {
        // Logs any failure updating the margin.
        Log.Write.ERROR(l_e);
      }
    }
    #endregion Set Error message check

    /// <summary>
    /// Processes the exception.
    /// </summary>
    /// <param name="a_e">The exception.</param>
    /// <param name="a_memberName">Name of the calling member.</param>
    /// <param name="a_filePath">Path of the calling .cs file.</param>
    /// <param name="a_lineNumber">Line number in calling .cs file.</param>
    private void ProcessException(Exception a_e, [CallerMemberName]string a_memberName = "", [CallerFilePath]string a_filePath = "", [CallerLineNumber]int a_lineNumber = 0)
    {
      // The caller attributes fill the calling member and file so the log points at the method
      // that failed.
      var l_ctrlConversationViewModel = AssociatedObject.DataContext as CtrlConversationViewModel;

      // A popped-out view shows the message in its own banner.
      if (l_ctrlConversationViewModel != null && l_ctrlConversationViewModel.IsPoppedOut)
      {
        // Setting ErrorMessage can in turn move the margin through UpdateMargin.
        l_ctrlConversationViewModel.ErrorMessage = a_e.Message;
      }
      else
      {
        // Otherwise the detailed message goes to the notification channel.
        Messenger.Default.Send(a_e.GetDetailedMessage(), MessengerToken.NotificationMessage);
      }
      // The exception is always logged, whichever way it was shown.
      Log.Write.ERROR(a_e, a_memberName: a_memberName, a_filePath: a_filePath, a_lineNumber: a_lineNumber);
    }

    #endregion Implementation
  }
}
