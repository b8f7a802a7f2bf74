/*
 * View model behind a contact card window: it wraps an XPContactCard model and exposes its
 * contact, journal history, tabs, window size, media buttons, voicemail player, transcription data
 * and an embedded dashboard search to the view. The constructor registers property handlers on the
 * model, so a change of contact resyncs the selection, rebuilds the media buttons, resets the
 * lazily built open-original command and starts a new dashboard search. Tab visibility comes from
 * the journal entry's communication type plus whether the dashboard has found the contact.
 * Transcription state is read by parsing the journal entry's message as JSON, and that parse is
 * cached. Cleanup detaches the observer, the timer, the commands and the dashboard control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using CALBEREL.Atlas;
using CALBEREL.Atlas.AIStudio;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.Dashboard;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

using xphone = CALBEREL.XPhone;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
  public sealed class ContactCardViewModel : ViewModel
  {
    /// <summary>
    /// Fallback sizes used when the model holds no positive stored window size.
    /// </summary>
    private const int DefaultWindowHeight = 500;
    private const int DefaultWindowWidth = 400;

    private bool m_showTabSelection;
    private ContactEditor m_contactEditor;

    private DashboardExtendedCtrl m_dashboardCtrl;
    private bool m_dashboardHasFoundContact;

    private ATReadOnlyObservableCollectionVM<XPContact> m_alternativeContacts;

    private XPContact m_alternativeContactsSelection;

    private ATReadOnlyObservableCollectionVM<XPJournalEntry> m_journalEntriesHistory;

    /// <summary>
    /// Starts with every tab flag set; RefreshTabs in the constructor replaces it with the tabs
    /// that actually apply to the entry.
    /// </summary>
    private ContactCardTabs m_visibleTabs = ContactCardTabs.Contact | ContactCardTabs.CallDetails | ContactCardTabs.Voicemail | ContactCardTabs.MessageDetails | ContactCardTabs.FaxDetails | ContactCardTabs.Dashboard;

    /// <summary>
    /// One-shot delay for the dashboard search when the card has no contact yet: Timer_Tick stops
    /// the timer and unsubscribes itself after its first tick, 2 seconds after start.
    /// </summary>
    private readonly DispatcherTimer m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };

    /// <summary>
    /// Field initializers run during construction, so handlers are dispatched on the
    /// synchronization context that was current when the card was created.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);

    private IReadOnlyList<XPCommand> m_mediaButtons;

    private ICommand m_openOriginalContactCommand;
    private ICommand m_changeTabCommand;

    private ContactCardTabs m_selectedTab;

    public ContactCardViewModel(XPContactCard a_contactCard)
    {
      // The model is stored before anything else because every registered handler and derived
      // property reads it.
      Model = a_contactCard;
      Model.SetDashboardLoggingEnabled(MasterViewModel.Instance.IsDashboardLoggingEnabled);

      // On a contact change, the selection is written back (the equal-value guard in the setter
      // keeps SelectContact from being called again), the media buttons are rebuilt for the new
      // contact, and the open-original command is cleared so its getter builds it again for the
      // new contact.
      m_observer.RegisterHandler<XPContactCard>(XPContactCard.ContactProperty, (a_contactcard, a_args) =>
      {
        AlternativeContactsSelection = Model.Contact;
        RefreshMediaButtons();
        OpenOriginalContactCommand = null;
        StartDashboardSearch(Model.Contact);
      });

      m_observer.RegisterHandler<XPContactCard>(XPContactCard.ContactHeaderDisplayNameProperty, (a_value, a_args) => RaisePropertyChanged(() => Title));

      m_observer.RegisterHandler<XPContactCard>(XPContactCard.IsInEditModeProperty, (a_value, a_args) => RaisePropertyChanged(() => Title));

      // All handlers are registered and registration is completed before the model is attached as
      // the observed source.
      m_observer.CompleteRegistration();

      m_observer.AddSource(Model);

      LoadAlternativeContactsCommand = new ATCommandVM(Model.LoadAlternativeContactsCommand);
      StartEditContactCommand = new ATCommand(ATCommandId.None, ExecuteStartEditContact);
      SetContactPresenceCommand = new RelayCommand<XPContact>(SetContactPresence);
      TranscribeVoicemailCommand = new RelayCommand(ExecuteTranscribeVoicemail, () => CanTranscribe);

      // Sets the field directly, bypassing the setter, so construction neither calls
      // Model.SelectContact nor raises a change notification.
      m_alternativeContactsSelection = Model.Contact;

      if (a_contactCard.IsInEditMode)
      {
        ContactEditor = new ContactEditor(Model.ContactEditor);
      }

      // The player must exist before RefreshTabs, which adds the Voicemail tab only when
      // ShowVoiceMailPlayer is set.
      CreateVoiceMailPlayerIfRequired();
      SetReadStateIfRequired();
      RefreshTabs();

      // Check transcription availability if this is a voicemail
      if (ShowVoiceMailPlayer)
      {
        // Runs as async void, so the constructor returns before availability is known; the
        // transcribe button appears once the check completes.
        CheckTranscriptionAvailability();

        // Initialize TranscriptionError from stored error if exists
        InitializeStoredTranscriptionError();
      }
    }

    public ICommand OpenOriginalContactCommand
    {
      // Built on first read; assigning null through the private setter raises a notification, and
      // the next read builds a command for the current contact.
      get { return m_openOriginalContactCommand ?? (m_openOriginalContactCommand = CreateOpenOriginalContactCommand()); }
      private set
      {
        m_openOriginalContactCommand = value;
        RaisePropertyChanged(() => OpenOriginalContactCommand);
      }
    }

    public ICommand ChangeTabCommand => m_changeTabCommand ?? (m_changeTabCommand = new RelayCommand<object>(ExecuteChangeTabCommand));

    public XPContactCard Model { get; }

    public ATCommandVM LoadAlternativeContactsCommand { get; }

    public ATCommand StartEditContactCommand { get; }

    public ICommand SetContactPresenceCommand { get; }

    public ICommand TranscribeVoicemailCommand { get; }

    public ICommand CopyCallCenterTranscriptionCommand => m_copyCallCenterTranscriptionCommand ?? (m_copyCallCenterTranscriptionCommand = new RelayCommand(ExecuteCopyCallCenterTranscription));

    public ICommand CopyVoiceMailTranscriptionCommand => m_copyVoiceMailTranscriptionCommand ?? (m_copyVoiceMailTranscriptionCommand = new RelayCommand(ExecuteCopyVoiceMailTranscription));

    public ATReadOnlyObservableCollectionVM<XPContact> AlternativeContacts => m_alternativeContacts
                                                                              ?? (m_alternativeContacts = new ATReadOnlyObservableCollectionVM<XPContact>(Model.AlternativeContacts, SynchronizationContext.Current));

    public XPContact AlternativeContactsSelection
    {
      get { return m_alternativeContactsSelection; }
      set
      {
        // Reference equality stops redundant SelectContact calls, including the write-back from
        // the contact-change handler.
        if (m_alternativeContactsSelection == value)
        {
          return;
        }

        m_alternativeContactsSelection = value;
        RaisePropertyChanged(() => AlternativeContactsSelection);
        Model.SelectContact(value);
      }
    }

    public ATReadOnlyObservableCollectionVM<XPJournalEntry> JournalEntriesHistory
    {
      get
      {
        if (m_journalEntriesHistory != null)
        {
          return m_journalEntriesHistory;
        }

        // If the model has no history, a single-item list holding the current journal entry is
        // wrapped instead, so the view always has a collection.
        if (Model.JournalEntriesHistory != null)
        {
          m_journalEntriesHistory = new ATReadOnlyObservableCollectionVM<XPJournalEntry>(Model.JournalEntriesHistory, SynchronizationContext.Current);
        }
        else
        {
          m_journalEntriesHistory = new ATReadOnlyObservableCollectionVM<XPJournalEntry>(new List<XPJournalEntry> { Model.JournalEntry });
        }

        return m_journalEntriesHistory;
      }
    }

    public string Title
    {
      get
      {
        // In edit mode the title reflects whether a new contact is being created or an existing
        // one edited. Otherwise it shows the header name, with null turned into an empty string.
        if (Model.IsInEditMode && Model.ContactEditor != null)
        {
          return Model.ContactEditor.EditableContact.IsNewContact ? xphone.Properties.Resource.Principal_ContactEditorNewContactTitle : xphone.Properties.Resource.Principal_ContactEditorTitle;
        }
        return Model.ContactHeaderDisplayName ?? string.Empty;
      }
    }

    public double WindowWidth
    {
      // Values of 0 or below count as unset, e.g. a stored width of 0 yields 400.
      get { return Model.WindowWidth <= 0 ? DefaultWindowWidth : Model.WindowWidth; }
      set
      {
        // The model stores whole pixels, so a fractional width such as 412.7 is truncated to 412.
        Model.WindowWidth = (int)value;
        RaisePropertyChanged(() => WindowWidth);
      }
    }

    public double WindowHeight
    {
      get { return Model.WindowHeight <= 0 ? DefaultWindowHeight : Model.WindowHeight; }
      set
      {
        Model.WindowHeight = (int)value;
        RaisePropertyChanged(() => WindowHeight);
      }
    }

    public Window Window { get; set; }

    /// <summary>
    /// The voicemail player needs a wider window than the plain contact view.
    /// </summary>
    public int WindowMinWidth => ShowVoiceMailPlayer ? 410 : 350;

    public int WindowMinHeight
    {
      get
      {
        // Example: a voicemail with no transcription, the transcribe button shown and an error
        // present yields 420 + 60 + 60 = 540; once a transcription succeeds the value is a fixed
        // 520.
        if (ShowVoiceMailPlayer)
        {
          if (HasVoiceMailTranscription)
          {
            return 520; // Extra height for transcription section
          }

          // Account for transcription button or error when no transcription yet
          var baseHeight = 420;

          if (ShowTranscribeButton)
          {
            baseHeight += 60; // Extra height for transcribe button row
          }

          if (HasTranscriptionError)
          {
            baseHeight += 60; // Extra height for error display
          }

          return baseHeight;
        }

        // Call center calls have transcription
        if (HasCallCenterTranscription)
        {
          return 520;
        }

        return 350;
      }
    }

    /// <summary>
    /// VoiceMail Player, wenn das Journal einen VoiceMail-Inhalt besitzt und der Benutzer das
    /// Feature nutzen darf, ansonst <b>null</b>.
    /// </summary>
    public VoiceMailDownloadHelper VoiceMailPlayer { get; private set; }

    /// <summary>
    /// Reads the model's flag, whereas CreateVoiceMailPlayerIfRequired also checks
    /// Model.ShowVoiceMailPlayer.
    /// </summary>
    public bool ShowVoiceMailPlayer => Model.Flags.HasFlag(XPContactCardFlags.ShowVoiceMailPlayer);

    // Cached parsed transcription result for performance
    private TranscriptionResult m_cachedTranscriptionResult;
    private string m_cachedTranscriptionMessage;

    /// <summary>
    /// The journal message serves both as the stored transcription JSON and as the cache key; a
    /// null or blank message yields null without parsing.
    /// </summary>
    private TranscriptionResult ParsedTranscriptionResult
    {
      get
      {
        var message = Model.JournalEntry?.BaseEntry?.Message;
        if (string.IsNullOrWhiteSpace(message))
        {
          return null;
        }

        // Return cached result if message hasn't changed
        if (m_cachedTranscriptionResult == null || message != m_cachedTranscriptionMessage)
        {
          m_cachedTranscriptionMessage = message;
          m_cachedTranscriptionResult = TranscriptionResult.FromJson(message);
        }

        return m_cachedTranscriptionResult;
      }
    }

    public bool HasVoiceMailTranscription
    {
      get
      {
        if (!ShowVoiceMailPlayer)
        {
          return false;
        }

        // Only a parsed result flagged successful counts as a transcription; a stored failure
        // shows up as an error instead.
        var result = ParsedTranscriptionResult;
        return result != null && result.Success;
      }
    }

    public bool CanCopyVoiceMailTranscription
    {
      get
      {
        if (!HasVoiceMailTranscription)
        {
          return false;
        }

        var result = ParsedTranscriptionResult;
        // A successful result with blank text still counts as a transcription but disables
        // copying.
        return result != null && !string.IsNullOrWhiteSpace(result.TranscribedText);
      }
    }

    public string VoiceMailTranscriptionText
    {
      get
      {
        var result = ParsedTranscriptionResult;
        // Returns an empty string when there is nothing to parse, so bindings never receive null.
        return result != null ? result.GetFormattedText() : string.Empty;
      }
    }

    /// <summary>
    /// These three call center states mark the entries whose message may hold a call transcription.
    /// </summary>
    private bool IsCallCenterCall => Model.JournalEntry?.BaseEntry?.ComState == ATComStateEnum.Incall_CallCenter_Connect_Self ||
                                     Model.JournalEntry?.BaseEntry?.ComState == ATComStateEnum.Incall_CallCenter_Connect_Others ||
                                     Model.JournalEntry?.BaseEntry?.ComState == ATComStateEnum.Incall_CallCenter_NoConnect;

    /// <summary>
    /// True for any parsed result, successful or not, so a stored failure still shows the
    /// transcription area with its error.
    /// </summary>
    public bool HasCallCenterTranscription => IsCallCenterCall && ParsedTranscriptionResult != null;

    public bool ShowCallCenterTranscription => HasCallCenterTranscription && ShowTabCallDetails;

    public bool CanCopyCallCenterTranscription
    {
      get
      {
        if (!HasCallCenterTranscription)
        {
          return false;
        }
        
        // ParsedTranscriptionResult is non-null here because HasCallCenterTranscription just
        // checked it.
        return ParsedTranscriptionResult.Success;
      }
    }

    public bool HasCallCenterTranscriptionError => HasCallCenterTranscription && !CanCopyCallCenterTranscription;

    public string CallCenterTranscriptionError
    {
      get
      {
        if (!HasCallCenterTranscription)
        {
          return null;
        }

        var parsed = ParsedTranscriptionResult;
        if (parsed.Success)
        {
          return null;
        }

        return parsed.GetErrorMessage();
      }
    }

    public List<TranscriptionPhraseViewModel> TranscriptionPhrases
    {
      get
      {
        // Phrases are built once, from the raw message, with localized speaker labels for agent
        // and caller, and are then reused. They stay null while the result is a failure.
        if (m_transcriptionPhrases == null && HasCallCenterTranscription)
        {
          var parsed = ParsedTranscriptionResult;
          if (parsed.Success)
          {
            m_transcriptionPhrases = TranscriptionPhraseViewModel.FromTranscriptionResultJson(
              Model.JournalEntry.BaseEntry.Message,
              xphone.Properties.Resource.ContactCard_TranscriptionSpeaker_Agent,
              xphone.Properties.Resource.ContactCard_TranscriptionSpeaker_Caller);
          }
        }
        return m_transcriptionPhrases;
      }
    }

    // Transcription properties
    private bool m_isTranscribing;
    private string m_transcriptionError;
    private bool m_isTranscriptionAvailable;
    private List<TranscriptionPhraseViewModel> m_transcriptionPhrases;
    private ICommand m_copyCallCenterTranscriptionCommand;
    private ICommand m_copyVoiceMailTranscriptionCommand;

    public bool IsTranscribing
    {
      get { return m_isTranscribing; }
      set
      {
        // The guard keeps duplicate notifications from firing; CanTranscribe and
        // ShowTranscribeButton are raised too because both depend on this flag.
        if (m_isTranscribing != value)
        {
          m_isTranscribing = value;
          RaisePropertyChanged(() => IsTranscribing);
          RaisePropertyChanged(() => CanTranscribe);
          RaisePropertyChanged(() => ShowTranscribeButton);
        }
      }
    }

    /// <summary>
    /// Offered only for a shown voicemail without a successful transcription, once availability has
    /// been confirmed and the entry has an IMAP id.
    /// </summary>
    public bool ShowTranscribeButton => ShowVoiceMailPlayer && !HasVoiceMailTranscription && m_isTranscriptionAvailable &&
                                        Model.JournalEntry?.BaseEntry?.ImapId != null;

    public bool CanTranscribe => ShowTranscribeButton && !IsTranscribing;

    public string TranscriptionError
    {
      get { return m_transcriptionError; }
      set
      {
        // An error adds height to the voicemail layout, so WindowMinHeight is raised along with
        // the error flags.
        if (m_transcriptionError != value)
        {
          m_transcriptionError = value;
          RaisePropertyChanged(() => TranscriptionError);
          RaisePropertyChanged(() => HasTranscriptionError);
          RaisePropertyChanged(() => WindowMinHeight);
        }
      }
    }

    public bool HasTranscriptionError => !string.IsNullOrEmpty(TranscriptionError);

    /// <summary>
    /// Shows the subject for fax entries except fax attachments. BaseEntry is dereferenced without
    /// a null check.
    /// </summary>
    public bool ShowFaxSubject => Model.JournalEntry != null && Model.JournalEntry.BaseEntry.ComState.GetComType() == ATComType.Fax && Model.JournalEntry.BaseEntry.ComState != ATComStateEnum.FaxAttachment;

    public ContactEditor ContactEditor
    {
      get { return m_contactEditor; }
      private set
      {
        if (m_contactEditor == value)
        {
          return;
        }
        m_contactEditor = value;
        RaisePropertyChanged(() => ContactEditor);
      }
    }

    public ContactCardTabs SelectedTab
    {
      get { return m_selectedTab; }
      set
      {
        // No equality check: every assignment raises all the tab-dependent flags, including the
        // call center transcription, which shows only on the call details tab.
        m_selectedTab = value;
        RaisePropertyChanged(() => SelectedTab);
        RaisePropertyChanged(() => ShowTabCallDetails);
        RaisePropertyChanged(() => ShowTabFaxDetails);
        RaisePropertyChanged(() => ShowTabMissedCallDetails);
        RaisePropertyChanged(() => ShowTabContact);
        RaisePropertyChanged(() => ShowTabVoiceMailPlayer);
        RaisePropertyChanged(() => ShowTabMessageDetails);
        RaisePropertyChanged(() => ShowTabDashboard);
        RaisePropertyChanged(() => ShowCallCenterTranscription);
      }
    }

    public ContactCardTabs VisibleTabs
    {
      get { return m_visibleTabs; }
      private set
      {
        m_visibleTabs = value;
        RaisePropertyChanged(() => VisibleTabs);
      }
    }

    public bool ShowTabSelection
    {
      get { return m_showTabSelection; }
      private set
      {
        m_showTabSelection = value;
        RaisePropertyChanged(() => ShowTabSelection);
      }
    }

    public bool ShowTabCallDetails => Model.AreCallDetailsAvailable && SelectedTab == ContactCardTabs.CallDetails;

    public bool ShowTabFaxDetails => Model.AreCallDetailsAvailable && SelectedTab == ContactCardTabs.FaxDetails;

    public bool ShowTabMessageDetails => Model.AreCallDetailsAvailable && SelectedTab == ContactCardTabs.MessageDetails;

    public bool ShowTabMissedCallDetails => Model.AreMissedCallDetailsAvailable && SelectedTab == ContactCardTabs.CallDetails;

    /// <summary>
    /// With a single tab there is no selector, so the contact content is always shown.
    /// </summary>
    public bool ShowTabContact => (ShowTabSelection && SelectedTab == ContactCardTabs.Contact) || !ShowTabSelection;

    public bool ShowTabVoiceMailPlayer => ShowVoiceMailPlayer && SelectedTab == ContactCardTabs.Voicemail;

    public bool ShowTabDashboard => SelectedTab == ContactCardTabs.Dashboard;

    /// <summary>
    /// A null history count compares as false, so the singular title is used.
    /// </summary>
    public string TabCallDetailsTitle => Model.JournalEntriesHistory?.Count > 1 ? xphone.Properties.Resource.ContactCard_TabCallsDetails : xphone.Properties.Resource.ContactCard_TabCallDetails;

    public IReadOnlyList<XPCommand> MediaButtons
    {
      get { return m_mediaButtons; }
      private set
      {
        m_mediaButtons = value;
        RaisePropertyChanged(() => MediaButtons);
      }
    }

    public override void Cleanup()
    {
      // Resource cleanup runs before base cleanup, and a failure in either is logged rather than
      // thrown.
      try
      {
        ClearResources();
        base.Cleanup();
      }
      catch (Exception e)
      {
        Logger.ERROR(e);
      }
    }

    public bool CanClose()
    {
      // Cards showing a voicemail, pinned cards and cards in edit mode are kept open.
      return Model != null && !ShowVoiceMailPlayer && !Model.IsPinned && !Model.IsInEditMode;
    }

    public XPCommand CreateOpenOriginalContactCommand()
    {
      // The before-execute hook attaches the journal entry when the command is run.
      var commandToolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPContact>(XPCommandToolbarId.TestDashboardContact, null, OnBeforeExecuteOpenOriginalContact, null, null, SynchronizationContext.Current);

      commandToolbar.GetCommands(Model.Contact);

      // Only the first command the toolbar yields for the contact is used; with none, the result
      // is null.
      return commandToolbar.Collection?.Count > 0 ? commandToolbar.Collection.FirstOrDefault() : null;
    }

    public void OpenContactDetails(Window a_parentWindow)
    {
      var contactDetailsViewModel = new ContactDetailsViewModel(Model.Contact, Model.OfflineContact);

      // A pinned card parents the dialog to itself; otherwise the application main window is used.
      var parenWindowForViewFactory = Model.IsPinned ? a_parentWindow : Application.Current.MainWindow;
      Window contactDetails = null;
      // The view factory returns the created window through the callback, which assigns the local
      // before ShowDialog blocks until the dialog closes.
      Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactDetails((a_window) => contactDetails = a_window, contactDetailsViewModel, parenWindowForViewFactory));

      contactDetails.ShowDialog();
    }

    public void SetDashboardControl(DashboardExtendedCtrl a_dashboardCtrl)
    {
      // Detaches any previous control first, so events from an old control no longer reach this
      // card.
      ClearDashboardControl();

      if (a_dashboardCtrl != null)
      {
        m_dashboardCtrl = a_dashboardCtrl;
        a_dashboardCtrl.Found += DashboardCtrlOnFound;
        a_dashboardCtrl.NotFound += DashboardCtrlOnNotFound;

        // The events are always subscribed, but configuration and the first search happen only
        // when the dashboard is allowed.
        if (MasterViewModel.Instance.IsDashboardAllowed)
        {
          var dashboardUri = MasterViewModel.Instance.Configuration.ClientTemplate.DashboardUrl;
          var sourceKey = MasterViewModel.Instance.Configuration.ClientTemplate.Get<string>("Dashboard.Client", "XPhoneConnectClient");
          // The identity token method is passed as a delegate rather than a token, so the control
          // can ask for one when it needs it.
          a_dashboardCtrl.Config(dashboardUri, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, sourceKey, MasterViewModel.Instance.GetOrCreateIdentityToken);

          StartDashboardSearch();
        }
      }
      else
        m_dashboardCtrl = null;
    }

    private void RefreshTabs()
    {
      // List order decides the default tab: the entry-specific tab comes first, then Contact, then
      // Dashboard.
      var tabs = new List<ContactCardTabs>();

      if (Model.JournalEntry != null)
      {
        switch (Model.JournalEntry.BaseEntry.ComState.GetComType())
        {
          case ATComType.Phone:
          {
            tabs.Add(ContactCardTabs.CallDetails);
            break;
          }
          case ATComType.Fax:
          {
            tabs.Add(ContactCardTabs.FaxDetails);
            break;
          }
          case ATComType.Sms:
          {
            tabs.Add(ContactCardTabs.MessageDetails);
            break;
          }
          case ATComType.VoiceMail:
          {
            // A voicemail entry whose player is not shown gets no entry tab, leaving only Contact
            // and possibly Dashboard.
            if (!ShowVoiceMailPlayer)
            {
              break;
            }

            tabs.Add(ContactCardTabs.Voicemail);
            break;
          }
        }
      }

      tabs.Add(ContactCardTabs.Contact);
      if (m_dashboardHasFoundContact)
      {
        tabs.Add(ContactCardTabs.Dashboard);
      }

      // Example: a phone call with a found dashboard gives CallDetails | Contact | Dashboard,
      // shows the selector and selects CallDetails by default. A chat entry gives Contact alone,
      // and the selector is hidden.
      ShowTabSelection = tabs.Count > 1;
      VisibleTabs = tabs.Aggregate(ContactCardTabs.None, (a_current, a_tab) => a_current | a_tab);

      // The current selection is kept while it is still visible; otherwise it falls back to the
      // first tab, e.g. when the Dashboard tab disappears.
      if (SelectedTab == ContactCardTabs.None || !tabs.Contains(SelectedTab))
      {
        SelectedTab = tabs[0];
      }
    }

    private void CreateVoiceMailPlayerIfRequired()
    {
      if (Model.JournalEntry == null)
      {
        return;
      }

      if (!Model.ShowVoiceMailPlayer)
      {
        return;
      }

      Logger.TRACE("CreateVoiceMailPlayer: JournalEntry ComState: {0} ImapId: {1}", Model.JournalEntry.BaseEntry.ComState, Model.JournalEntry.BaseEntry.ImapId);

      // A player is created only for successful incoming or outgoing voicemail with an IMAP id,
      // and only when the card flag is also set.
      if ((Model.JournalEntry != null) && ((Model.JournalEntry.BaseEntry.ComState == ATComStateEnum.InVM_Success) || (Model.JournalEntry.BaseEntry.ComState == ATComStateEnum.VoiceMailOutgoing)))
      {
        if (Model.JournalEntry.BaseEntry.ImapId.HasValue && ShowVoiceMailPlayer)
        {
          VoiceMailPlayer = new VoiceMailDownloadHelper(Model.JournalEntry);
          // The download runs on the thread pool, so construction is not blocked.
          Task.Run(() => VoiceMailPlayer.StartDownload());
        }
      }
    }

    private void SetReadStateIfRequired()
    {
      // Voicemail cards and chat entries are not marked read here. Other entries are marked read
      // in the background when the card opens.
      if (Model.ShowVoiceMailPlayer == false && Model.JournalEntry != null && Model.JournalEntry.BaseEntry.ComState.GetComType() != ATComType.Chat)
      {
        Task.Run(() => MasterViewModel.Instance.Journal.SetEntriesReadStateAsync(Model.JournalEntry, true));
      }
    }

    /// <summary>
    /// Runs as async void, so any exception has to be caught here. On failure the flag is cleared
    /// and no notifications are raised.
    /// </summary>
    private async void CheckTranscriptionAvailability()
    {
      try
      {
        m_isTranscriptionAvailable = await MasterViewModel.Instance.Journal.CheckTranscriptionAvailabilityAsync();
        RaisePropertyChanged(() => ShowTranscribeButton);
        RaisePropertyChanged(() => CanTranscribe);
        RaisePropertyChanged(() => WindowMinHeight);
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
        m_isTranscriptionAvailable = false;
      }
    }

    private void InitializeStoredTranscriptionError()
    {
      // Check if we have a stored error message
      var parsedResult = ParsedTranscriptionResult;
      // A failure result that is already stored in the message is shown as an error as soon as the
      // card opens.
      if (parsedResult != null && !parsedResult.Success)
      {
        TranscriptionError = parsedResult.GetErrorMessage();
      }
    }

    private void ExecuteCopyCallCenterTranscription()
    {
      var phrases = TranscriptionPhrases;
      if (phrases == null || phrases.Count == 0)
      {
        return;
      }

      var sb = new System.Text.StringBuilder();
      // Each phrase becomes "Speaker: text" followed by a blank line, e.g. "Agent: Hello", blank,
      // "Caller: Hi". TrimEnd then removes the trailing blank lines.
      foreach (var phrase in phrases)
      {
        if (!string.IsNullOrEmpty(phrase.SpeakerLabel))
        {
          sb.AppendLine($"{phrase.SpeakerLabel}: {phrase.Text}");
        }
        else
        {
          sb.AppendLine(phrase.Text);
        }
        sb.AppendLine();
      }

      Clipboard.SetText(sb.ToString().TrimEnd());
    }

    private void ExecuteCopyVoiceMailTranscription()
    {
      var text = VoiceMailTranscriptionText;
      if (!string.IsNullOrEmpty(text))
      {
        Clipboard.SetText(text);
      }
    }

    private async void ExecuteTranscribeVoicemail()
    {
      // Checked again because the command may run while a transcription is already in progress.
      if (!CanTranscribe)
      {
        return;
      }

      IsTranscribing = true;
      // Clears any earlier error before a new attempt; IsTranscribing makes CanTranscribe false
      // for the duration of the call.
      TranscriptionError = null;

      try
      {
        var result = await MasterViewModel.Instance.Journal.TranscribeVoicemailAsync(Model.JournalEntry);
        if (result.Success)
        {
          // Update the journal entry message with the transcription JSON
          Model.JournalEntry.BaseEntry.Message = result.ToJson();
          RaisePropertyChanged(() => HasVoiceMailTranscription);
          RaisePropertyChanged(() => CanCopyVoiceMailTranscription);
          RaisePropertyChanged(() => VoiceMailTranscriptionText);
          RaisePropertyChanged(() => ShowTranscribeButton);
          RaisePropertyChanged(() => CanTranscribe);
          RaisePropertyChanged(() => WindowMinHeight);
        }
        else
        {
          TranscriptionError = result.GetErrorMessage();
        }
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
        // Exceptions become a user-facing error built from the localized prefix and the exception
        // message.
        TranscriptionError = xphone.Properties.Resource.ContactCard_TranscriptionError_Prefix + " - " + ex.Message;
      }
      finally
      {
        // Always reset, so the button becomes available again after either a success or a failure.
        IsTranscribing = false;
      }
    }

    private Task ExecuteStartEditContact(IATCommandData a_commandData)
    {
      // StartEdit must run first so that Model.ContactEditor exists when it is wrapped.
      Model.StartEdit();
      ContactEditor = new ContactEditor(Model.ContactEditor);
      return Task.FromResult(true);
    }

    private void SetContactPresence(XPContact a_contact)
    {
      if (a_contact == null)
      {
        return;
      }

      // Sends the contact, a new presence object for its URI and the card window, so the presence
      // info can open relative to this card.
      MasterViewModel.Instance.ApplicationController.Send(null,
        ApplicationControllerState.OpenContactPresenceInfo,
        Tuple.Create(a_contact, MasterViewModel.Instance.Presence.Create(a_contact.Uri, true), Window));
    }

    private void ExecuteChangeTabCommand(object a_obj)
    {
      try
      {
        // Any parameter that is not a ContactCardTabs value is ignored.
        if (a_obj is ContactCardTabs)
        {
          var tab = (ContactCardTabs)a_obj;
          SelectedTab = tab;
        }
      }
      catch (Exception e)
      {
        Logger.WARNING(e);
      }
    }

    private void RefreshMediaButtons()
    {
      MediaButtons = CreateMediaButtonsToolbar();
    }

    private IReadOnlyList<XPCommand> CreateMediaButtonsToolbar()
    {
      // The designer gets an empty list so that no command manager is touched.
      if (IsInDesignModeStatic)
      {
        return new List<XPCommand>().AsReadOnly();
      }

      var commandToolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPContactCard>(XPCommandToolbarId.ContactCardMediaButtons, null, null, null, null, SynchronizationContext.Current);

      commandToolbar.GetCommands(Model);

      // A copy of the toolbar commands is returned, or an empty collection when there are none.
      return commandToolbar.Collection?.Count > 0 ? new ObservableCollection<XPCommand>(commandToolbar.Collection) : new ObservableCollection<XPCommand>();
    }

    private void OnBeforeExecuteOpenOriginalContact(XPCommandToolbar a_toolbar, XPCommand a_command)
    {
      // Only the open-original command receives the journal entry as command data.
      if ((a_command.CommandId == ATCommandId.DashboardOpenOriginalContact) && (Model.JournalEntry != null))
      {
        a_command.SetCommandData("JournalEntry", Model.JournalEntry);
      }
    }

    private void ClearDashboardControl()
    {
      // The field is cleared before unsubscribing, so a nested call finds no control to detach a
      // second time.
      var dashboardCtrl = m_dashboardCtrl;
      if (dashboardCtrl != null)
      {
        m_dashboardCtrl = null;
        dashboardCtrl.Found -= DashboardCtrlOnFound;
        dashboardCtrl.NotFound -= DashboardCtrlOnNotFound;
      }
    }

    private void StartDashboardSearch()
    {
      try
      {
        if (Model != null)
        {
          if (Model.Contact != null)
          {

            Logger.TRACE("Invoke StartDashboardSearch with contact");
            StartDashboardSearch(Model.Contact);
          }
          else
          {
            m_timer.Tick += Timer_Tick;
            m_timer.Start();
          }
        }
      }
      catch (Exception e)
      {
        Logger.WARNING(e);
      }
    }

    private void Timer_Tick(object a_sender, EventArgs a_e)
    {
      try
      {
        // Once the dashboard has found the contact, nothing more is searched; either way the timer
        // is stopped and unsubscribed after this single tick.
        if (!m_dashboardHasFoundContact)
        {
          var contact = Model.Contact;
          if (contact != null)
          {
            Logger.TRACE("Invoke StartDashboardSearch with contact from the timer procedure");
            StartDashboardSearch(contact);
          }
          else
          {
            Logger.TRACE("Invoke StartDashboardSearch without contact");
            // No contact arrived in time, so the search runs on user and call context alone.
            StartDashboardSearch(null, true);
          }
        }

        m_timer.Stop();
        m_timer.Tick -= Timer_Tick;

      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
    }

    private void StartDashboardSearch(XPContact a_xpContact, bool a_ignoreContact = false)
    {
      try
      {
        // No searches run while the card is being edited.
        if (Model.IsInEditMode)
        {
          return;
        }

        // A null contact is searched only when the caller explicitly asks to ignore the contact,
        // as the timer does.
        if (a_xpContact == null && !a_ignoreContact)
        {
          return;
        }

        var ctxUser = DashboardContextConverter.CreateCtxUser();
        var ctxContact = a_xpContact != null ? DashboardContextConverter.CreateCtxContext(a_xpContact) : null;
        var ctxCall = DashboardContextConverter.CreateCtxCall(Model.JournalEntry);

        if (m_dashboardCtrl != null)
        {
          // If the control is not already showing data for this exact context, the found flag is
          // reset, which hides the Dashboard tab until Found fires again.
          if (!m_dashboardCtrl.IsDataCurrentlyLoaded(ctxContact, ctxUser, ctxCall, CultureInfo.CurrentCulture.TwoLetterISOLanguageName))
          {
            m_dashboardHasFoundContact = false;
          }

          Logger.TRACE("Start dashboard search for: {0} ContextUser: {1} ContextContact: {2} ContextCall: {3}.", ctxContact != null ? ctxContact.ID : ctxCall?.ToString(), ctxUser, ctxContact, ctxCall);

          m_dashboardCtrl.Search(ctxContact, ctxUser, ctxCall, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, MasterViewModel.Instance.IsDashboardLoggingEnabled);
        }
        else
        {
          m_dashboardHasFoundContact = false;
        }

        // Tabs are recomputed after every search start, so a reset flag removes the Dashboard tab
        // at once.
        RefreshTabs();
        RaisePropertyChanged(() => ShowTabDashboard);
      }
      catch (Exception e)
      {
        Logger.WARNING(e);
      }
    }

    private static void DashboardCtrlOnNotFound(object a_sender, EventArgs a_args)
    {
      Logger.TRACE("Dashboard search: Not found!");
    }

    private void DashboardCtrlOnFound(object a_sender, FoundEventArgs a_args)
    {
      Logger.TRACE("Dashboard search: Found!");
      // The flag is set before RefreshTabs so the Dashboard tab is added in that pass.
      m_dashboardHasFoundContact = true;

      RefreshTabs();
      // Auto-activation never takes focus away from a voicemail tab that is currently shown.
      if (MasterViewModel.Instance.Configuration.ClientTemplate.DashboardAutoActivateInContactCard && !ShowTabVoiceMailPlayer)
      {
        SelectedTab = ContactCardTabs.Dashboard;
      }
    }

    private void ClearResources()
    {
      try
      {
        // Releases the model first, then detaches the observer so no handler runs against the
        // released model.
        Model.SafeDispose();

        if (m_observer != null)
        {
          m_observer.ClearSource();
          m_observer.SmartDispose();
        }

        if (m_timer != null)
        {
          // The timer is stopped and unsubscribed in case the deferred search is still pending
          // when the card closes.
          m_timer.Stop();
          m_timer.Tick -= Timer_Tick;
        }

        m_openOriginalContactCommand.SafeDispose();

        if (MediaButtons != null)
        {
          // Disposes the media commands and clears the list, raising a notification so the view
          // drops its bindings.
          MediaButtons.SafeDisposeAll();
          MediaButtons = null;
        }

        m_alternativeContacts = null;

        // Detaching the dashboard events last stops late search results from reaching a card that
        // is closed.
        ClearDashboardControl();
      }
      catch (Exception e)
      {
        Logger.ERROR(e);
      }
    }
  }
}
