using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.Atlas.AIStudio;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.Common;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Journal component registered under XPComponentType.Journal; the XPhoneClient root passed in
	/// is kept both as Root (via the base) and as m_model.
	/// </summary>
	public class XPComponentJournal : XPComponent
	{
		/// <summary>
		/// Supplies the journal commands; it is registered with the command manager in
		/// OnComponentsCreated, and its connection-enabled state is switched by
		/// RefreshCommandEnableState.
		/// </summary>
		private readonly XPJournalCommandProvider m_commandProvider;
		private readonly XPJournalToastManager m_toastManager;
		/// <summary>
		/// Server access for the journal; its five events are the only way remote changes reach
		/// m_journalData here.
		/// </summary>
		private readonly JournalClient m_journalClient;
		/// <summary>
		/// Holds all entries, the display collection, the new-entries counter and meeting data;
		/// every event handler and load step below writes into this one instance.
		/// </summary>
		private readonly XPJournalData m_journalData;
		private readonly XPDayChangeTracker m_dayChangeTracker;
		private readonly XPJournalStore m_journalStore;
		private readonly XPJournalSearch m_journalSearch;
		private readonly XPJournalConfig m_journalConfig;
		/// <summary>
		/// Backing field of FilterType; it is changed only through that setter, which also rebuilds
		/// the sub-filter list.
		/// </summary>
		private XPJournalMainFilterType m_filterType;
		/// <summary>
		/// Set under m_sync when an initial load is started, so
		/// StartLoadFirstDataInBackgroundIfPossible skips later requests; cleared when the
		/// connection is lost and when the first background task starts.
		/// </summary>
		private bool m_firstDataHasLoaded;
		private bool m_isloaded;
		private readonly XPhoneClient m_model;
		/// <summary>
		/// Hash of filter text plus filter type used by the previous load-more run; starts at 0,
		/// and a differing hash makes the next run discard earlier load-more data before adding its
		/// page.
		/// </summary>
		private int m_loadMoreLastFilterHashCode;
		/// <summary>
		/// Makes Dispose release the owned helpers only on its first call.
		/// </summary>
		private bool m_disposed;

		/// <summary>
		/// Builds every helper before hooking its events; m_journalData must exist before
		/// XPJournalStore and XPJournalSearch, which take it as a constructor argument.
		/// </summary>
		internal XPComponentJournal(XPhoneClient a_root) : base(XPComponentType.Journal, a_root)
		{
			m_commandProvider = new XPJournalCommandProvider(this);
			m_model = a_root;
			DisplayHelper = new XPJournalDisplayHelper(a_root);
			m_journalClient = new JournalClient(a_root.Unity, XPLog.Journal);
			// Each JournalClient handler below only logs and moves the real work onto a Task.Run,
			// so the thread raising the event does not wait for data updates.
			m_journalClient.NewJournalEntryReceived += JournalClient_NewJournalEntryEvent;
			m_journalClient.ModifiedJournalEntriesReceived += JournalClient_ModifiedJournalEntriesReceived;
			m_journalClient.EntriesRemoved += JournalClient_EntriesRemoved;
			m_journalClient.EntriesNew += JournalClient_EntriesNew;
			m_journalClient.EntriesRead += JournalClient_EntriesRead;

			// The same config instance goes into XPJournalData and is later filled by SetConfig in
			// LoadFirstDataAsync, so the data object sees the server config without being handed
			// it again.
			m_journalConfig = new XPJournalConfig();
			m_journalData = new XPJournalData(this, m_journalConfig, a_root.Main.ConversationManager);
			m_journalData.MoreDataAvailableChanged += JournalData_MoreDataAvailableChanged;
			m_journalData.JournalEntriesCreatedOrUpdated += JournalData_JournalEntriesCreatedOrUpdated;
			m_journalData.DisplayEntriesChanged += JournalData_DisplayEntriesChanged;

			m_dayChangeTracker = new XPDayChangeTracker();
			m_dayChangeTracker.DayChanged += DayChangeTracker_DayChanged;

			m_journalStore = new XPJournalStore(a_root, m_journalData);
			m_journalSearch = new XPJournalSearch(a_root, m_journalClient, m_journalData);
			m_toastManager = new XPJournalToastManager(a_root);

			// Reloads offline data whenever the configuration's JournalAppDataLocalProperty
			// changes; the configuration component itself is attached as a source only in
			// OnComponentsCreated.
			m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.JournalAppDataLocalProperty, JournalOfflineDataChanged);
			// For each conversation in the manager's collection, IsCollapsed and ConversationId
			// changes both go to HandleConversationCollapsedChanged, which tells them apart by the
			// value type of the change arguments.
			m_observer.RegisterAutoObservableCollectionHandler<XPConversationManager, XPConversation>(XPConversationManager.ConversationsProperty, null, HandleConversationsChanged, default(ATPropertyObserver.SourceReference), default(ATPropertyObserver.SourceReference), a_observerConversation =>
				{
					a_observerConversation.RegisterHandler<XPConversation>(XPConversation.IsCollapsedProperty, HandleConversationCollapsedChanged);
					a_observerConversation.RegisterHandler<XPConversation>(XPConversation.ConversationIdProperty, HandleConversationCollapsedChanged);
				});
			// A change of the scheduled meetings rebuilds the conference entries in the meeting
			// data.
			m_observer.RegisterHandler<XPComponentMeeting>(XPComponentMeeting.ScheduledMeetingsChangedProperty, HandleScheduledMeetingsChanged);
			// This collection handler has no property and is fed by the collection source added
			// two lines below, keeping ActiveMeetingsCount in step with the meeting entries.
			m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>>, Tuple<XPMeetingGroup, XPMeetingEntry>>(null, MeetingEntries_CollectionChanged);
			// Registration is completed before any source is added; the meeting collection is
			// attached right away, the component sources later in OnComponentsCreated.
			m_observer.CompleteRegistration();
			m_observer.AddCollectionSource(m_journalData.MeetingData.MeetingEntries);
			
			InitCommands();
			// Assigned through the setter, which, when the value differs from the current one,
			// fills SubFilterList and selects its first entry.
			FilterType = XPJournalMainFilterType.Voice;
		}
		
		/// <summary>
		/// Raised with a localized text when a call notification cannot be created because no
		/// default mail client exists.
		/// </summary>
		public event EventHandler<ATEventArg<string>> OnJournalMessage;

		/// <summary>
		/// Raised with recipient, subject and body when a call notification is routed to the
		/// Office365 path, so a listener can send it.
		/// </summary>
		public event EventHandler<ATEventArg<Office365CallNotificationData>> OnJournalCallNotificationToOffice365;
		
		/// <summary>
		/// Free-text filter; null is stored as an empty string and an unchanged value returns at
		/// once. A value starting with the test-mode prefix is stored, but it neither clears
		/// load-more data nor raises a property change.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public string Filter
		{
			get => m_filter;

			set
			{
				if(value == null)
					value = string.Empty;
				if(value == m_filter)
					return;

				// The record for the old text is cleared before the field changes, because
				// ClearFilterState is keyed by the filter text; for a test-mode value only this
				// step and the command refresh run.
				m_moreDataAvailable.ClearFilterState(m_filter);
				var oldValue = m_filter;
				m_filter = value;
				if(!IsJournalTestModeCommand(value))
				{
					m_journalData.ClearLoadMoreData();
					m_moreDataAvailable.ClearFilterState(value);
					RaisePropertyChanged(FilterProperty, oldValue, value);
				}
				// Makes the command re-evaluate CanLoadMoreData, so the load-more action reflects
				// the new filter text.
				LoadMoreEntriesCommand.RaiseFeaturesChanged();
			}
		}

		/// <summary>
		/// Main filter; changing it replaces SubFilterList with the factory's list for the new main
		/// filter and selects its first item, so that list must not be empty or SubFilterList[0]
		/// throws.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPJournalMainFilterType FilterType
		{
			get => m_filterType;

			set
			{
				if(m_filterType == value)
					return;

				var oldValue = m_filterType;
				m_filterType = value;
				RefreshSubFilterList();
				SubFilterType = SubFilterList[0];
				m_journalData.ClearLoadMoreData();
				// Restores, for the newly selected sub filter type and current text, the
				// first-entries state that LoadFirstDataAsync records per filter type.
				m_moreDataAvailable.ResetMoreDataAvailableStateToFirstEntriesState(SubFilterType.FilterType, Filter);
				RaisePropertyChanged(FilterTypeProperty, oldValue, value);
				LoadMoreEntriesCommand.RaiseFeaturesChanged();
			}
		}

		/// <summary>
		/// Null is ignored; load-more data is cleared only when AutoSet reports a change, while the
		/// command refresh runs on every non-null assignment.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPJournalSubFilter SubFilterType
		{
			get => AutoGet<XPJournalSubFilter>();
			set
			{
				if(value == null)
					return;

				if(AutoSet(value))
				{
					m_journalData.ClearLoadMoreData();
					m_moreDataAvailable.ClearFilterTypeIfNotDefaultMainFilterType(value.FilterType);
				}
				LoadMoreEntriesCommand.RaiseFeaturesChanged();
			}
		}
		
		/// <summary>
		/// True while DoLoadMoreDataWithFilterAsync runs; its finally block sets it back to false
		/// even when loading fails.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsLoadingMoreEntries
		{
			get => AutoGet<bool>();
			private set => AutoSet(value);
		}

		/// <summary>
		/// Raises a change on every set, even with an unchanged value; it is only ever set to true,
		/// from RaiseIsLoadedEvent.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsLoaded
		{
			get => m_isloaded;
			private set
			{
				var oldValue = m_isloaded;
				m_isloaded = value;
				RaisePropertyChanged(oldValue, m_isloaded);
			}
		}

		/// <summary>
		/// Filled by RefreshSubFilterList from the current FilterType; FilterType and
		/// SetFilterToDefault read its first element.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public IReadOnlyList<XPJournalSubFilter> SubFilterList
		{
			get => AutoGet<IReadOnlyList<XPJournalSubFilter>>();
			private set => AutoSet(value);
		}

		/// <summary>
		/// These collections are passed straight through from the data object and the toast
		/// manager.
		/// </summary>
		public ATReadOnlyObservableCollection<XPJournalEntry> DisplayJournalEntries => m_journalData.DisplayEntries;

		public XPJournalNewEntriesCounter NewEntriesCounter => m_journalData.NewEntriesCounter;

		public ATReadOnlyObservableCollection<XPJournalToast> Toasts => m_toastManager.Toasts;

		/// <summary>
		/// The value lives in XPJournalSearch; this property only forwards to it.
		/// </summary>
		internal int LoadMaxJournalEntriesCount
		{
			get => m_journalSearch.LoadMaxJournalEntriesCount;
			private set => m_journalSearch.LoadMaxJournalEntriesCount = value;
		}

		public ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> MeetingEntries => m_journalData.MeetingData.MeetingEntries;

		/// <summary>
		/// Recomputed by MeetingEntries_CollectionChanged as the number of meeting entries whose
		/// IsActive is true.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public int ActiveMeetingsCount
		{
			get => AutoGet<int>();
			private set => AutoSet(value);
		}

		/// <summary>
		/// Used by CreateCallNotificationAsync to find the called party of a call.
		/// </summary>
		internal XPJournalDisplayHelper DisplayHelper { get; }


		/// <summary>
		/// Field initializers run before the constructor body, so m_observer, the task queue and
		/// the more-data record already exist when the constructor registers handlers on them.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
		/// <summary>
		/// Load-more requests are enqueued here; each captures its filter when enqueued and
		/// compares it again with the live filter when it runs.
		/// </summary>
		private readonly ATTaskQueue m_loadMoreTaskQueue = new ATTaskQueue();
		/// <summary>
		/// Per filter type and filter text, whether the server reported more entries; written by
		/// the load steps and by JournalData_MoreDataAvailableChanged, read by CanLoadMoreData.
		/// </summary>
		private readonly XPJournalMoreDataAvailableInfo m_moreDataAvailable = new XPJournalMoreDataAvailableInfo();

		private string m_filter = string.Empty;
		/// <summary>
		/// Guards the check-and-set of m_firstDataHasLoaded in
		/// StartLoadFirstDataInBackgroundIfPossible.
		/// </summary>
		private readonly object m_sync = new object();
		/// <summary>
		/// True until the first JournalEntriesCreatedOrUpdated event, whose handler passes it to
		/// the search and then clears it.
		/// </summary>
		private bool m_firstCallAfterStart = true;
		/// <summary>
		/// The command enqueues LoadMoreDataWithFilterAsync when executed, asks CanLoadMoreData for
		/// its enable state and takes its label from the resources.
		/// </summary>
		private void InitCommands()
		{
			LoadMoreEntriesCommand = new ATCommand(default(ATCommandId), a_cd => LoadMoreDataWithFilterAsync(), CanLoadMoreData, null, null, a_data => ResX.Ids_Journal_LoadMoreEntries);
		}

		public ATCommand LoadMoreEntriesCommand { get; private set; }

		/// <summary>
		/// Builds a contact card for the entry's partner; merged entries also hand over their sub
		/// entries as call history, and a changed contact selection is written back to the server.
		/// </summary>
		public XPContactCard CreateContactCardModel(XPJournalEntry a_journalEntry, bool a_showVoiceMailPlayer = false, bool a_loadData = true)
		{
			var searchAlternativeContactsBaseUri = a_journalEntry.BaseEntry.CreatePartnerSearchUri();
			List<XPJournalEntry> journalEntriesHistory = null;
			// History is set only for an XPJournalMergedEntry with at least one sub entry; any
			// other entry leaves it null.
			if(a_journalEntry.SubEntries != null && a_journalEntry.SubEntries.Count > 0)
			{
				var journalMergedEntry = a_journalEntry as XPJournalMergedEntry;
				if(journalMergedEntry != null)
				{
					journalEntriesHistory = new List<XPJournalEntry>(journalMergedEntry.SubEntries);
				}
			}

			// Runs when the user picks another contact on the card: the guids of all base entries
			// behind the journal entry are mapped to that contact on the server, on the thread
			// pool, and failures are only logged.
			Action<XPContactCardInitData, XPContact> selectedContactChanged = (a_contactCardInitData, a_contact) =>
			{
				Task.Run(() =>
				{
					try
					{
						var contact = JournalContact.Create(a_contact.BaseContact);
						var guids = a_journalEntry.GetBaseEntryGuids();
						m_journalClient.ModifyJournalContactMapping(guids.ToList(), contact);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
			};

			var contactCardInitData = new XPContactCardInitData(null)
			{
				Flags = XPContactCardFlags.None,
				OfflineContact = a_journalEntry.PartnerContact,
				SearchAlternativeContactsBaseUri = searchAlternativeContactsBaseUri,
				JournalEntry = a_journalEntry,
				JournalEntriesHistory = journalEntriesHistory,
				SelectedContactChanged = selectedContactChanged
			};
			if(a_showVoiceMailPlayer)
				contactCardInitData.Flags |= XPContactCardFlags.ShowVoiceMailPlayer;

			return new XPContactCard(Root.GetComponentThrow<XPComponentContacts>(), contactCardInitData, a_loadData);
		}

		/// <summary>
		/// Requires an ImapId on the base entry and throws ArgumentException without one; an error
		/// text from the message store is logged, and the stream is returned whatever that text
		/// says.
		/// </summary>
		public Stream GetUmMessageStream(XPJournalEntry a_journalEntry)
		{
			if(!a_journalEntry.BaseEntry.ImapId.HasValue)
				throw new ArgumentException("a_journalEntry.BaseEntry.ImapId");

			string error;

			var stream = CALBEREL.Atlas.UMS.UMSMailMessage.GetMessageAsync(Root.Unity, a_journalEntry.BaseEntry.ImapId.Value, out error);
			if(!string.IsNullOrEmpty(error))
			{
				XPLog.Journal.TRACE(error);
			}
			return stream;
		}

		/// <summary>
		/// Clears the text filter and selects the first sub filter of the current main filter; any
		/// exception, such as from an empty sub-filter list, is logged instead of thrown.
		/// </summary>
		public void SetFilterToDefault()
		{
			try
			{
				Filter = string.Empty;
				SubFilterType = SubFilterList[0];
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}
		/// <summary>
		/// Fire-and-forget: it returns before the server call, which runs on the thread pool with
		/// the entries NewEntriesCounter holds for the main filter and is skipped when that list is
		/// empty.
		/// </summary>
		public void SetAllEntriesToNotNew(XPJournalMainFilterType a_mainFilterType)
		{
			try
			{
				XPLog.Journal.TRACE("SetAllEntriesToNotNew: " + a_mainFilterType);
				Task.Run(() =>
				{
					try
					{
						var journalEntries = NewEntriesCounter.GetEntries(a_mainFilterType);

						if(journalEntries.Count > 0)
							m_journalClient.SetJournalEntriesToNew(journalEntries, false);

					}
					catch(Exception ex)
					{

						XPLog.Journal.TRACE(ex);
					}

				});
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}

		}

		/// <summary>
		/// Collects every entry of the given main filters with no predicate and hands them to the
		/// list overload, which sends only entries not already in the requested state.
		/// </summary>
		public async Task SetAllEntriesReadStateAsync(XPJournalMainFilterType[] a_mainFilterTypes, bool a_readState)
		{
			try
			{
				XPLog.Journal.TRACE("SetAllEntriesReadState: " + string.Join(", ", a_mainFilterTypes));
				var journalEntries = FindAllEntries(null, a_mainFilterTypes).ToList();
				await SetEntriesReadStateAsync(journalEntries, a_readState).ContinueWithThreadPool();
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}

		/// <summary>
		/// For an entry with a SubEntries list only the sub entries are checked, otherwise the base
		/// entry; e.g. three sub entries of which two are new give two guids in one server call.
		/// Empty guids are never sent, and errors are logged.
		/// </summary>
		public async Task SetEntryToNotNew(XPJournalEntry a_journalEntry)
		{
			try
			{
				if(a_journalEntry != null)
				{
					List<Guid> journalEntriesToSetNotNew = null;

					if(a_journalEntry.SubEntries != null)
					{
						journalEntriesToSetNotNew = a_journalEntry.SubEntries
							.Where(a_subEntry => a_subEntry.IsNew && !a_subEntry.BaseEntry.Guid.Equals(Guid.Empty))
							.Select(a_subEntry => a_subEntry.BaseEntry.Guid).ToList();
					}
					else
					{
						var baseEntry = a_journalEntry.BaseEntry;
						if(baseEntry != null && baseEntry.IsNew && !baseEntry.Guid.Equals(Guid.Empty))
							journalEntriesToSetNotNew = new List<Guid> { baseEntry.Guid };
					}

					if(journalEntriesToSetNotNew != null && journalEntriesToSetNotNew.Count > 0)
					{
						XPLog.Journal.TRACE("SetEntryToNotNew: " + string.Join(", ", journalEntriesToSetNotNew));
						await m_journalClient.SetJournalEntriesToNew(journalEntriesToSetNotNew, false).ContinueWithThreadPool();
					}
					else
						XPLog.Journal.TRACE("SetEntryToNotNew: No journal entries given!");
				}
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}
		/// <summary>
		/// Forwards the client id to the journal search unchanged.
		/// </summary>
		public void SetCustomClientIdForSearch(string a_customClientId)
		{
			m_journalSearch.SetCustomClientIdForSearch(a_customClientId);
		}


		/// <summary>
		/// Without merging, the data object's result is returned as is; with merging, each entry is
		/// inserted in order into a fresh list by XPJournalMerge, so the caller gets a new list.
		/// </summary>
		public IEnumerable<XPJournalEntry> FindAllEntries(Func<XPJournalEntry, bool> a_getJournalFunction = null, XPJournalMainFilterType[] a_mainFilterTypes = null,
			bool a_shouldMergeEntries = false)
		{
			var journalEntries = m_journalData.FindAllEntries(a_getJournalFunction, a_mainFilterTypes);
			if(a_shouldMergeEntries)
			{
				var mergedEntries = new List<XPJournalEntry>();

				foreach(var journalEntry in journalEntries)
				{
					XPJournalMerge.AddJournalEntryInOrderWithMerge(mergedEntries, journalEntry);
				}

				return mergedEntries;
			}

			return journalEntries;
		}

		public XPJournalEntry FindFirstEntry(Func<XPJournalEntry, bool> a_getJournalFunction, XPJournalMainFilterType[] a_mainFilterTypes = null)
		{
			return m_journalData.FindFirstEntry(a_getJournalFunction, a_mainFilterTypes);
		}

		/// <summary>
		/// Looks only in DisplayJournalEntries, so an entry with that session id that is not
		/// currently displayed is left unchanged; a null session id returns at once.
		/// </summary>
		public async Task SetChatRead(DateTime? a_sessionId)
		{
			if(!a_sessionId.HasValue)
				return;
			var entryToSetRead = DisplayJournalEntries.FirstOrDefault(a_j => a_j.BaseEntry.SessionId != null && a_j.BaseEntry.SessionId.Value == a_sessionId.Value);
			if(entryToSetRead != null)
			{
				await SetEntriesReadStateAsync(entryToSetRead, true).ContinueWithThreadPool();
			}
		}
		
		/// <summary>
		/// Single-entry form that logs the guid and wraps the entry in an array for the list
		/// overload.
		/// </summary>
		public async Task SetEntriesReadStateAsync(XPJournalEntry a_journalEntry, bool a_readState)
		{
			XPLog.Journal.TRACE("SetEntriesReadState: EntryGuid: {0} Read-State: {1}", a_journalEntry.BaseEntry.Guid, a_readState);
			await SetEntriesReadStateAsync(new XPJournalEntry[] { a_journalEntry }, a_readState).ContinueWithThreadPool();
		}
		
		/// <summary>
		/// Any failure is logged and reported as false, so callers never see an exception here.
		/// </summary>
		public async Task<bool> CheckTranscriptionAvailabilityAsync()
		{
			try
			{
				return await m_journalClient.CheckTranscriptionAvailabilityAsync().ContinueWithThreadPool();
			}
			catch(Exception ex)
			{
				XPLog.Journal.ERROR(ex);
				return false;
			}
		}

		/// <summary>
		/// Problems are returned as result codes rather than thrown: missing entry or base entry
		/// gives InvalidAudioData, a missing ImapId gives NoImapId, and an exception gives
		/// TranscriptionFailed with its message.
		/// </summary>
		public async Task<TranscriptionResult> TranscribeVoicemailAsync(XPJournalEntry a_journalEntry)
		{
			try
			{
				if(a_journalEntry?.BaseEntry == null)
				{
					return new TranscriptionResult
					{
						Success = false,
						ErrorCode = TranscriptionErrorCode.InvalidAudioData
					};
				}

				if(!a_journalEntry.BaseEntry.ImapId.HasValue)
				{
					return new TranscriptionResult
					{
						Success = false,
						ErrorCode = TranscriptionErrorCode.NoImapId
					};
				}

				XPLog.Journal.TRACE("TranscribeVoicemailAsync: JournalEntryGuid: {0}, ImapId: {1}", 
					a_journalEntry.BaseEntry.Guid, a_journalEntry.BaseEntry.ImapId);
				
				var result = await m_journalClient.TranscribeVoicemailAsync(a_journalEntry.BaseEntry).ContinueWithThreadPool();
				
				return result;
			}
			catch(Exception ex)
			{
				XPLog.Journal.ERROR(ex);
				return new TranscriptionResult
				{
					Success = false,
					ErrorCode = TranscriptionErrorCode.TranscriptionFailed,
					ErrorMessage = ex.Message
				};
			}
		}

		#region XPComponent

		/// <summary>
		/// Registers the command provider for every entry type it serves and attaches the
		/// configuration, conversation manager and meeting component as observer sources, after the
		/// constructor completed registration.
		/// </summary>
		internal override void OnComponentsCreated()
		{
			base.OnComponentsCreated();

			Root.Main.CommandManager.RegisterCommandProvider<XPJournalEntry>(m_commandProvider);
			Root.Main.CommandManager.RegisterCommandProvider<List<XPJournalEntry>>(m_commandProvider);
			Root.Main.CommandManager.RegisterCommandProvider<XPMeetingEntry>(m_commandProvider);
			Root.Main.CommandManager.RegisterCommandProvider<XPAppointmentEntry>(m_commandProvider);
			Root.Main.CommandManager.RegisterCommandProvider<XPMeetingGroup>(m_commandProvider);
			
			m_observer.AddSource(Root.GetComponent<XPComponentConfiguration>());
			m_observer.AddSource(Root.Main.ConversationManager);
			m_observer.AddSource(Root.GetComponent<XPComponentMeeting>());
		}

		/// <summary>
		/// Hooks the chat listener and starts the day tracker before the base start; offline data
		/// is queued once before and once after it, each call returning immediately.
		/// </summary>
		internal override async Task StartAsync()
		{
			InitChatListener();
			m_dayChangeTracker.Start();
			JournalOfflineDataChanged(null, null);
			await base.StartAsync().ContinueWithThreadPool();
			JournalOfflineDataChanged();
			// Command enable state is taken from the server's connection state as it is at the end
			// of the start.
			RefreshCommandEnableStateIfConnected();
		}

		/// <summary>
		/// Search is stopped before the store is saved, both before the base stop logic runs.
		/// </summary>
		internal override void OnStopping()
		{
			m_journalSearch.StopSearch();
			m_journalStore.Save();
			base.OnStopping();
		}

		/// <summary>
		/// Disables commands, unhooks the chat listener, stops the day tracker and empties the
		/// journal data before the base stop.
		/// </summary>
		internal override Task StopAsync()
		{
			RefreshCommandEnableState(false);
			DeinitChatListener();
			m_dayChangeTracker.Stop();
			m_journalData.Clear();
			return base.StopAsync();
		}

		/// <summary>
		/// On the first background task the load flag is cleared so a fresh initial load may start;
		/// exceptions are logged as warnings and rethrown.
		/// </summary>
		internal override void OnStartBackgroundTasks(bool a_firstBackgroundTask)
		{
			try
			{
				XPLog.Journal.TRACE("Start journal background tasks.");
				base.OnStartBackgroundTasks(a_firstBackgroundTask);

				if(a_firstBackgroundTask)
					m_firstDataHasLoaded = false;

				StartLoadFirstDataInBackgroundIfPossible();
				m_journalSearch.StartAllowSearchAndResetInitialSearchFlag();

			}
			catch(Exception ex)
			{
				XPLog.Journal.WARNING(ex);
				throw;
			}
		}

		/// <summary>
		/// Connected starts the initial load when it has not run and allows searching; any other
		/// state clears the load flag so the next Connected change loads again. Commands follow the
		/// connection in both cases.
		/// </summary>
		protected override void OnConnectionStateChanged(XPComponentServer a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
		{
			XPLog.Journal.TRACE("Journal: OnConnectionStateChanged detected: " + a_source.ConnectionState);

			base.OnConnectionStateChanged(a_source, a_change);

			bool isConnected;
			if(a_source.ConnectionState == ATConnectionState.Connected)
			{
				XPLog.Journal.TRACE("Journal: OnConnectionStateChanged: Connected - Load Data ");
				StartLoadFirstDataInBackgroundIfPossible();
				m_journalSearch.StartAllowSearchAndResetInitialSearchFlag();
				isConnected = true;
			}
			else
			{
				m_firstDataHasLoaded = false;
				isConnected = false;
			}
			RefreshCommandEnableState(isConnected);
		}

		#endregion

		/// <summary>
		/// Finds the setup-conference entry whose conference DBGuid matches; entries without a
		/// conference and an unmatched guid both yield null.
		/// </summary>
		internal ATTSetupConference FindSetupConference(ATGuid a_meetingGuid)
		{
			var meetingEntry = m_journalData.MeetingData.SetupConferenceEntries.FirstOrDefault(a_x => a_x.SetupConference?.DBGuid == a_meetingGuid);
			return meetingEntry?.SetupConference;
		}

		internal Task<XPContact> SearchAgain(XPJournalEntry a_journalEntry)
		{
			return m_journalSearch.SearchAgain(a_journalEntry);
		}

		/// <summary>
		/// Removes locally first, using all base entries behind the item, then on the server; a
		/// server failure is only logged and the local removal is not undone. Null input does
		/// nothing.
		/// </summary>
		internal async Task RemoveEntryAsync(XPJournalEntry a_xpEntry)
		{
			if(a_xpEntry == null)
			{
				return;
			}

			var journalEntries = a_xpEntry.GetBaseEntries();

			XPLog.Journal.TRACE("Remove journal entry {0}.", journalEntries.Select(a_entry => a_entry.Guid).FirstOrDefault());
			try
			{
				m_journalData.RemoveJournalEntries(journalEntries.Select(a_entry => a_entry.Guid), true);

				await m_journalClient.RemoveAsync(journalEntries).ContinueWithThreadPool();
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}

		/// <summary>
		/// Gathers the base entries of every item into one local removal and one server call; the
		/// log line shows only the first guid.
		/// </summary>
		internal async Task RemoveEntryAsync(List<XPJournalEntry> a_xpJournalEntries)
		{
			var journalEntries = new List<JournalEntry>();
			if(a_xpJournalEntries == null)
			{
				return;
			}
			foreach(var entry in a_xpJournalEntries)
			{
				var entries = entry.GetBaseEntries();
				journalEntries.AddRange(entries);
			}

			XPLog.Journal.TRACE("Remove journal entry {0}.", journalEntries.Select(a_entry => a_entry.Guid).FirstOrDefault());
			try
			{
				m_journalData.RemoveJournalEntries(journalEntries.Select(a_entry => a_entry.Guid), true);

				await m_journalClient.RemoveAsync(journalEntries).ContinueWithThreadPool();
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}

		internal void RemoveToast(XPJournalToast a_toast)
		{
			m_toastManager.RemoveEntry(a_toast);
		}

		/// <summary>
		/// Only base entries whose IsRead differs from the wanted state are sent, e.g. a merged
		/// entry with sub entries read, unread, unread and a_readState true sends two; with none
		/// left no server call is made.
		/// </summary>
		internal async Task SetEntriesReadStateAsync(IList<XPJournalEntry> a_journalEntries, bool a_readState)
		{
			try
			{
				var entriesToSetRead = new List<JournalEntry>();

				foreach(var journalEntry in a_journalEntries)
				{
					var subEntriesToSetRead = journalEntry.GetBaseEntries().Where(a_entry => a_entry.IsRead != a_readState).ToList();

					entriesToSetRead.AddRange(subEntriesToSetRead);
				}
				if(entriesToSetRead.Any())
					await m_journalClient.SetJournalEntriesToRead(entriesToSetRead, a_readState).ContinueWithThreadPool();
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
		}

		/// <summary>
		/// Picks the mail client, loads the language template, fills its placeholders from the
		/// entry and partner contact, chooses a recipient and hands the mail to that client; it
		/// returns false only when no default mail client exists.
		/// </summary>
		internal async Task<bool> CreateCallNotificationAsync(XPJournalEntry a_xpJournalEntry, string a_recipientMailaddress = null)
		{
			try
			{
				// Office365 is used when the presence options enable groupware sync; otherwise the
				// system's default mail client decides, with Unknown later leading to the mailto
				// path.
				EnDefaultMailClient defaultMailClient = EnDefaultMailClient.Unknown;
				if(await IsOffice365SyncActivated())
				{
					defaultMailClient = EnDefaultMailClient.Office365;
				}
				else
				{
					defaultMailClient = GetDefaultMailClient.Execute();
				}
				XPLog.Journal.INFO("CreateCallNotificationAsync: defaultMailClient = " + defaultMailClient.ToString());

				if(defaultMailClient == EnDefaultMailClient.None)
				{
					ATCSServices.SaveInvoke(OnJournalMessage, this, new ATEventArg<string>(ResX.Ids_Journal_NoDefaultMailclient));
					return false;
				}

				// Without a configuration component nothing is created and the method still
				// returns true.
				var configComponent = m_model.GetComponent<XPComponentConfiguration>();
				if(configComponent != null)
				{

					CALBEREL.Atlas.MessageStore.MailTemplates.MailTemplateLoader t;
					string sCallerEmail = string.Empty;
					// Outlook, Notes and Office365 get the HTML template; every other client,
					// including Unknown, gets the plain-text template.
					if(defaultMailClient == EnDefaultMailClient.Outlook || defaultMailClient == EnDefaultMailClient.Notes || defaultMailClient == EnDefaultMailClient.Office365)
					{
						XPLog.Journal.INFO("CreateCallNotificationAsync: Loading HTML Mail Template");
						t = new CALBEREL.Atlas.MessageStore.MailTemplates.MailTemplateLoader("CallNotificationMailConfig");
					}
					else
					{
						XPLog.Journal.INFO("CreateCallNotificationAsync: Loading Text Mail Template");
						t = new CALBEREL.Atlas.MessageStore.MailTemplates.MailTemplateLoader("CallNotificationTextMailConfig"); //Fallback if all other mail programs could not be found
					}

					t.Reload();
					// The template is chosen by the configured master-data language; a null
					// template only logs a warning.
					var template = t.GetTemplate(configComponent.MasterData.Language);

					if(template != null)
					{
						// AddInfoToDict uses Dictionary.Add, so each placeholder key may be filled
						// only once on any path; a second fill throws and ends the method in the
						// outer catch.
						var templateValues = new Dictionary<string, string>();

						#region BaseEntry

						//<TimeStamp>
						if(a_xpJournalEntry.BaseEntry != null)
						{
							// TimeStarted is treated as UTC and shown in the root's local time
							// zone.
							var callDate = TimeZoneInfo.ConvertTimeFromUtc(a_xpJournalEntry.BaseEntry.TimeStarted, Root.LocalTimeZone);
							AddInfoToDict(callDate.ToShortTimeString(), templateValues, "{Time}", "[XPCALL_Time]", "[XPANRUF_Zeit]");
							AddInfoToDict(callDate.ToShortDateString(), templateValues, "{Date}", "[XPCALL_Date]", "[XPANRUF_Datum]");

							// Duration text by size: 3725 seconds gives Hours 1 and the full
							// TimeSpan text 01:02:05; 125 gives "02:05"; 42 gives "42 s"; 0 gives
							// an empty value. Each shown text starts with ", " and the localized
							// duration label.
							TimeSpan ts = TimeSpan.FromSeconds(a_xpJournalEntry.BaseEntry.SecondsConnected);
							if(ts.Hours > 0)
							{
								AddInfoToDict(string.Format(", {0} {1}", ResX.Ids_Journal_CallNotificationDuration, ts.ToString()), templateValues, "[XPCALL_Duration]", "[XPANRUF_Dauer]");
							}
							if(ts.Hours == 0 && ts.Minutes > 0)
							{
								AddInfoToDict(string.Format(", {0} {1:D2}:{2:D2}", ResX.Ids_Journal_CallNotificationDuration, ts.Minutes, ts.Seconds), templateValues, "[XPCALL_Duration]", "[XPANRUF_Dauer]");
							}
							if(ts.Hours == 0 && ts.Minutes == 0 && ts.Seconds > 0)
							{
								AddInfoToDict(string.Format(", {0} {1} s", ResX.Ids_Journal_CallNotificationDuration, a_xpJournalEntry.BaseEntry.SecondsConnected), templateValues, "[XPCALL_Duration]", "[XPANRUF_Dauer]");
							}
							if(a_xpJournalEntry.BaseEntry.SecondsConnected == 0)
							{
								AddInfoToDict("", templateValues, "[XPCALL_Duration]", "[XPANRUF_Dauer]");
							}

							#region Subject
							//<Subject>
							string subject = a_xpJournalEntry.ShortHistory;
							// The entry's short history becomes the subject value, with null
							// turned into an empty string.
							if(string.IsNullOrEmpty(subject))
							{
								subject = string.Empty;
							}
							AddInfoToDict(subject, templateValues, "{Subject}", "[XPCALL_Forwarding]", "[XPANRUF_Weiterleitung]");
							#endregion Subject

							#region Partner Number
							//<Partner Number>
							if(a_xpJournalEntry.BaseEntry.PartnerCallNumber != null && !string.IsNullOrEmpty(a_xpJournalEntry.BaseEntry.PartnerCallNumber.ToString()))
							{
								// Spaces, dashes, slashes, backslashes, asterisks and parentheses
								// are stripped, e.g. "+1 (555) 123-4567" becomes "+15551234567".
								AddInfoToDict(a_xpJournalEntry.BaseEntry.PartnerCallNumber.ToString().Replace(" ", "").Replace("-", "").Replace("/", "").Replace("\\", "").Replace("*", "").Replace("(", "").Replace(")", ""), templateValues, "{PartnerNumber}", "[XPANRUF_Rufnummer]", "[XPCALL_Callno]");
							}
							else if(a_xpJournalEntry.BaseEntry.GetPartnerCallNumber() != null)
							{
								// Used when the stored partner number is missing or empty; if no
								// number can be found the placeholder gets an empty value.
								AddInfoToDict(a_xpJournalEntry.BaseEntry.GetPartnerCallNumber().GetCallNumber().Replace(" ", "").Replace("-", "").Replace("/", "").Replace("\\", "").Replace("*", "").Replace("(", "").Replace(")", ""), templateValues, "{PartnerNumber}", "[XPANRUF_Rufnummer]", "[XPCALL_Callno]");
							}
							else
							{
								AddInfoToDict("", templateValues, "{PartnerNumber}", "[XPANRUF_Rufnummer]", "[XPCALL_Callno]");
							}
							#endregion Partner Number
						}
						else
						{
							XPLog.Journal.INFO("CreateCallNotificationAsync: BaseEntry = null");
						}

						#endregion BaseEntry
						#region PartnerContact
						//<PartnerContact>
						if(a_xpJournalEntry.PartnerContact != null && a_xpJournalEntry.PartnerContact.BaseContact != null)
						{
							#region Firstname

							// Each contact field falls back to an empty value so every placeholder
							// of the template still gets replaced.
							if(a_xpJournalEntry.PartnerContact.BaseContact.FirstName != null && !string.IsNullOrEmpty(a_xpJournalEntry.PartnerContact.BaseContact.FirstName.Value))
							{
								AddInfoToDict(a_xpJournalEntry.PartnerContact.BaseContact.FirstName.Value, templateValues, "[XPCALL_Firstname]", "[XPANRUF_Vorname]", "[XPDB_Firstname]");
							}
							else
							{
								AddInfoToDict("", templateValues, "[XPCALL_Firstname]", "[XPANRUF_Vorname]", "[XPDB_Firstname]");
							}
							#endregion Firstname

							#region Name
							if(a_xpJournalEntry.PartnerContact.BaseContact.Name != null && !string.IsNullOrEmpty(a_xpJournalEntry.PartnerContact.BaseContact.Name.Value))
							{
								AddInfoToDict(a_xpJournalEntry.PartnerContact.BaseContact.Name.Value, templateValues, "[XPCALL_Name]", "[XPANRUF_Name]", "[XPDB_Name]");
							}
							else
							{
								AddInfoToDict("", templateValues, "[XPCALL_Name]", "[XPANRUF_Name]", "[XPDB_Name]");
							}
							#endregion Name

							#region Company
							if(a_xpJournalEntry.PartnerContact.BaseContact.Company != null && !string.IsNullOrEmpty(a_xpJournalEntry.PartnerContact.BaseContact.Company.Value))
							{
								AddInfoToDict(a_xpJournalEntry.PartnerContact.BaseContact.Company.Value, templateValues, "[XPDB_Company]", "[XPCALL_Company]", "[XPANRUF_Firma]", "[XPCALL_Company_Subject]");
							}
							else
							{
								// Outlook gets an empty company everywhere; other clients get a
								// non-breaking-space entity in the three body keys and an empty
								// subject key.
								if(defaultMailClient == EnDefaultMailClient.Outlook)
								{
									AddInfoToDict("", templateValues, "[XPDB_Company]", "[XPCALL_Company]", "[XPANRUF_Firma]", "[XPCALL_Company_Subject]");
								}
								else
								{
									AddInfoToDict("&nbsp;", templateValues, "[XPDB_Company]", "[XPCALL_Company]", "[XPANRUF_Firma]");
									AddInfoToDict("", templateValues, "[XPCALL_Company_Subject]");
								}
							}
							#endregion Company

							#region Department
							if(a_xpJournalEntry.PartnerContact.BaseContact.Department != null && !string.IsNullOrEmpty(a_xpJournalEntry.PartnerContact.BaseContact.Department.Value))
							{
								AddInfoToDict(a_xpJournalEntry.PartnerContact.BaseContact.Department.Value, templateValues, "[XPDB_Department]", "[XPCALL_Department]", "[XPANRUF_Abteilung]");
							}
							else
							{
								AddInfoToDict("", templateValues, "[XPDB_Department]", "[XPCALL_Department]", "[XPANRUF_Abteilung]");
							}
							#endregion Department

							#region EMail
							// The first non-null of EMail1 to EMail3 is used with "mailto:"
							// removed; it is also kept in sCallerEmail for the Notes document
							// field.
							if(a_xpJournalEntry.PartnerContact.BaseContact.EMail1 != null)
							{
								sCallerEmail = a_xpJournalEntry.PartnerContact.BaseContact.EMail1.Value.ToString().Replace("mailto:", "");
								AddInfoToDict(sCallerEmail, templateValues, "[XPDB_E-Mail]");
							}
							else if(a_xpJournalEntry.PartnerContact.BaseContact.EMail2 != null)
							{
								sCallerEmail = a_xpJournalEntry.PartnerContact.BaseContact.EMail2.Value.ToString().Replace("mailto:", "");
								AddInfoToDict(sCallerEmail, templateValues, "[XPDB_E-Mail]");
							}
							else if(a_xpJournalEntry.PartnerContact.BaseContact.EMail3 != null)
							{
								sCallerEmail = a_xpJournalEntry.PartnerContact.BaseContact.EMail3.Value.ToString().Replace("mailto:", "");
								AddInfoToDict(sCallerEmail, templateValues, "[XPDB_E-Mail]");
							}
							else
							{
								AddInfoToDict("", templateValues, "[XPDB_E-Mail]");
							}
							#endregion EMail
						}
						else
						{
							// Without a partner contact the same placeholders are filled with the
							// same empty or non-breaking-space values as in the missing-field
							// cases above.
							XPLog.Journal.INFO("CreateCallNotificationAsync: PartnerContact = null, BaseContact = null");
							//<PartnerFirstname> -> no information
							AddInfoToDict("", templateValues, "[XPCALL_Firstname]", "[XPANRUF_Vorname]", "[XPDB_Firstname]");
							//<PartnerName> -> no information
							AddInfoToDict("", templateValues, "[XPCALL_Name]", "[XPANRUF_Name]", "[XPDB_Name]");
							//<PartnerCompany> -> no information
							if(defaultMailClient == EnDefaultMailClient.Outlook)
							{
								AddInfoToDict("", templateValues, "[XPDB_Company]", "[XPCALL_Company]", "[XPANRUF_Firma]", "[XPCALL_Company_Subject]");
							}
							else
							{
								AddInfoToDict("&nbsp;", templateValues, "[XPDB_Company]", "[XPCALL_Company]", "[XPANRUF_Firma]");
								AddInfoToDict("", templateValues, "[XPCALL_Company_Subject]");
							}
							//<PartnerDepartment> -> no information
							AddInfoToDict("", templateValues, "[XPDB_Department]", "[XPCALL_Department]", "[XPANRUF_Abteilung]");
							//<PartnerEMail> -> no information
							AddInfoToDict("", templateValues, "[XPDB_E-Mail]");
						}
						#endregion PartnerContact

						// From here mailItem holds the filled subject and body; only its recipient
						// is still set below.
						var mailItem = template.CreateMailItem(templateValues);

						#region Recipient
						//Recipient: beide Anrufer -> an Sich selber, erst wenn es zwischen den Telefonaten einen Wechsel gibt auf den anderen
						//Bei mehreren Telefonaten, nimmt nur das letzte Telefonat
						if(a_xpJournalEntry.BaseEntry != null)
						{
							ATUri uri = null;
							// The recipient depends on the call direction and is looked up only
							// when the entry carries a call serial.
							if(a_xpJournalEntry.BaseEntry.CallSerial != null)
							{
								switch(a_xpJournalEntry.BaseEntry.ComState)
								{
									//the remote entity initiated the phone call
									case ATComStateEnum.Incall_Connect:
									case ATComStateEnum.Incall_CallCenter_Connect_Self:
									//this entity initiated the phone call
									case ATComStateEnum.Outcall_Connect:
									case ATComStateEnum.Outcall_NoConnect:
										// Connected calls and outgoing calls take the called party
										// that the display helper finds for the call serial.
										uri = DisplayHelper.FindCalledPartyForCallNotification(a_xpJournalEntry.BaseEntry.CallSerial);
										break;
									//the remote entity initiated the phone call
									case ATComStateEnum.Incall_RedirectFrom_Connect:
									case ATComStateEnum.Incall_ForwardFrom_Connect:
									case ATComStateEnum.Outcall_NoConnect_Callback:
										// Redirected or forwarded incoming calls and callbacks
										// take the redirecting party's number.
										uri = ATTCallNumber.ToUri(a_xpJournalEntry.BaseEntry.CallSerial.RedirectingParty.Number, true);
										break;
									default:
										break;
								}
							}
							else
							{
								XPLog.Journal.INFO("CreateCallNotificationAsync: BaseEntry.CallSerial = null");
							}

							// With a uri, the first valid e-mail of the first matching contact
							// becomes the recipient; a_recipientMailaddress is used only when no
							// uri was found.
							if(!ATUri.IsUriNullOrEmpty(uri))
							{
								try
								{
									var searchCounterpart = await m_model.GetComponentThrow<XPComponentContacts>().SearchFirstAsync(uri, null, XPContactExtensions.Disabled, null, null, null, "CreateCallNotification").ContinueWithThreadPool();
									if(searchCounterpart?.BaseContact != null)
									{
										if(ATUri.IsUriValidAndNotEmpty(searchCounterpart.BaseContact.EMail1.Value))
										{
											mailItem.To = searchCounterpart.BaseContact.EMail1.Value.Value.ToString();
										}
										else if(ATUri.IsUriValidAndNotEmpty(searchCounterpart.BaseContact.EMail2.Value))
										{
											mailItem.To = searchCounterpart.BaseContact.EMail2.Value.Value.ToString();
										}
										else if(ATUri.IsUriValidAndNotEmpty(searchCounterpart.BaseContact.EMail3.Value))
										{
											mailItem.To = searchCounterpart.BaseContact.EMail3.Value.Value.ToString();
										}
									}

								}
								catch(Exception ex)
								{
									XPLog.Journal.TRACE(ex);
								}
							}
							else
							{
								if(!string.IsNullOrEmpty(a_recipientMailaddress))
								{
									mailItem.To = a_recipientMailaddress;
								}
							}
						}
						else
						{
							XPLog.Journal.INFO("CreateCallNotificationAsync: BaseEntry = null");
						}
						#endregion Recipient

						#region Mailclients
						#region Mailto
						// Unknown client: the shell opens a mailto URI built as recipient, then
						// "?subject=" and "&body=" with both values escaped by
						// Uri.EscapeDataString.
						if(defaultMailClient == EnDefaultMailClient.Unknown) //Standard: //Mailto
						{
							var sb = new StringBuilder();
							if(mailItem.To != null && !string.IsNullOrEmpty(mailItem.To))
							{
								sb.Append(mailItem.To);
							}
							sb.Append("?subject=");
							sb.Append(Uri.EscapeDataString(mailItem.Subject));
							sb.Append("&");
							sb.Append("body=");
							sb.Append(Uri.EscapeDataString(mailItem.Body));

							System.Diagnostics.Process.Start(string.Format("mailto:{0}", sb));
						}
						#endregion Mailto
						#region Office365 -> Blazor
						// Office365 sending is left to the listener of
						// OnJournalCallNotificationToOffice365, which gets a copy of the three
						// mail fields.
						if(defaultMailClient == EnDefaultMailClient.Office365)
						{
							var v = new Office365CallNotificationData();
							v.To = mailItem.To;
							v.Subject = mailItem.Subject;
							v.Body = mailItem.Body;
							ATCSServices.SaveInvoke(OnJournalCallNotificationToOffice365, this, new ATEventArg<Office365CallNotificationData>(v));
						}
						#endregion Office365 -> Blazor
						#region Outlook
						// Outlook is driven by late-bound COM calls through its ProgID: create a
						// mail item, set recipient, subject, body format and HTML body, then
						// display it. Both COM objects are released in the finally block.
						if(defaultMailClient == EnDefaultMailClient.Outlook)
						{
							object olApp = null;
							object olItem = null;

							try
							{
								olApp = Activator.CreateInstance(System.Type.GetTypeFromProgID("Outlook.Application"));
								olItem = olApp.GetType().InvokeMember("CreateItem", System.Reflection.BindingFlags.InvokeMethod, null, olApp, new object[] { 0 });

								olItem.GetType().InvokeMember("To", System.Reflection.BindingFlags.SetProperty, null, olItem, new object[] { mailItem.To });
								olItem.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.SetProperty, null, olItem, new object[] { mailItem.Subject });
								olItem.GetType().InvokeMember("BodyFormat", System.Reflection.BindingFlags.SetProperty, null, olItem, new object[] { 2 });
								olItem.GetType().InvokeMember("HTMLBody", System.Reflection.BindingFlags.SetProperty, null, olItem, new object[] { mailItem.Body });

								olItem.GetType().InvokeMember("Display", System.Reflection.BindingFlags.InvokeMethod, null, olItem, null);
							}
							catch(Exception ex)
							{
								XPLog.Journal.TRACE(ex);
							}

							finally
							{
								if(olItem != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(olItem);
								if(olApp != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(olApp);
							}



						}
						#endregion Outlook
						#region Notes
						if(defaultMailClient == EnDefaultMailClient.Notes)
						{
							// Notes is used only when a process named nlnotes is running;
							// otherwise the method returns true without creating anything.
							bool startedFlag = System.Diagnostics.Process.GetProcesses().Any(a_process => a_process.ProcessName.ToLower().Equals("nlnotes") || a_process.ProcessName.ToLower().Equals("nlnotes.exe"));
							XPLog.Journal.TRACE("Create call notification in Notes, started={0}", startedFlag);

							if(startedFlag == false)
								return Task.FromResult(true).Result;

							object notesAppSession = null;
							object notesApp = null;
							object notesDatabase = null;
							object mailDb = null;
							object doc = null;
							object docObject1 = null;

							// The HTML body is written as UTF-16 bytes from Encoding.Unicode, and
							// that file is what Notes imports.
							var htmlBody = Encoding.Unicode.GetBytes(mailItem.Body);

							try
							{
								// Note: R11 attachment handling & quality issues by HTML import.
								//       Do not use MIME content as long as HTML still creates broken results
								NotesHelper.StartNotes("Notes:///0000000000000E00/Memo");
								// The HTML body goes to a fixed file name in a Temp folder under
								// local application data, creating the folder when it is missing.
								var notesAppSzMailHtmlBodyTempPathFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CALBEREL\Temp");
								var notesAppSzMailHtmlBodyTempPathFileName = "NotesCallnotification.html";
								var notesAppSzMailHtmlBodyTempPath = $@"{notesAppSzMailHtmlBodyTempPathFolder}\{notesAppSzMailHtmlBodyTempPathFileName}";
								if(Directory.Exists(notesAppSzMailHtmlBodyTempPathFolder))
								{
									File.WriteAllBytes(notesAppSzMailHtmlBodyTempPath, htmlBody);
								}
								else
								{
									Directory.CreateDirectory(notesAppSzMailHtmlBodyTempPathFolder);
								}
								if(Directory.Exists(notesAppSzMailHtmlBodyTempPathFolder))
								{
									File.WriteAllBytes(notesAppSzMailHtmlBodyTempPath, htmlBody);
								}

								XPLog.Journal.TRACE("Create NotesSession");
								var typeNotesAppSession = System.Type.GetTypeFromProgID("Notes.NotesSession");
								var typeNotesApp = System.Type.GetTypeFromProgID("Notes.NotesUIWorkspace");

								notesAppSession = Activator.CreateInstance(typeNotesAppSession);
								notesApp = Activator.CreateInstance(typeNotesApp);

								// Mail server and mail file come from the Notes environment and
								// are used to open the user's mail database.
								var tmpMailServer = (string)typeNotesAppSession.InvokeMember("GetEnvironmentString", System.Reflection.BindingFlags.InvokeMethod, null,
									notesAppSession, new object[] { "MailServer", true });

								var tmpMailFile = (string)typeNotesAppSession.InvokeMember("GetEnvironmentString", System.Reflection.BindingFlags.InvokeMethod, null,
									notesAppSession, new object[] { "MailFile", true });

								typeNotesApp.InvokeMember("OpenDatabase", System.Reflection.BindingFlags.InvokeMethod, null, notesApp, new object[] { tmpMailServer, tmpMailFile });

								notesDatabase = typeNotesApp.InvokeMember("GetCurrentDatabase", System.Reflection.BindingFlags.InvokeMethod, null, notesApp, null);
								mailDb = typeNotesApp.InvokeMember("Database", System.Reflection.BindingFlags.GetProperty, null, notesDatabase, null);

								XPLog.Journal.TRACE("NOTES Invoke uiWorkspace.ComposeDocument");
								// Composes a memo in the UI workspace; a null document throws, and
								// the catch below logs it.
								doc = notesApp.GetType().InvokeMember("ComposeDocument", System.Reflection.BindingFlags.InvokeMethod, null, notesApp, new object[] { "", "", "Memo" });

								if(doc == null)
								{
									throw new Exception("Invocation of NotesUiWorkspace.ComposeDocument has not returned an object");
								}

								if(mailItem.To != null && !string.IsNullOrEmpty(mailItem.To))
								{
									doc.GetType().InvokeMember("FieldSetText", System.Reflection.BindingFlags.InvokeMethod, null, doc, new object[] { "EnterSendTo", mailItem.To });
								}

								// The caller's e-mail is stored as an item value on the backend
								// document when one was found.
								if(!string.IsNullOrEmpty(sCallerEmail))
								{
									XPLog.Journal.TRACE("ReplaceItemValue {0}={1}", "XPhoneCallerEmail", sCallerEmail);
									docObject1 = doc.GetType().InvokeMember("Document", System.Reflection.BindingFlags.GetProperty, null, doc, null);
									docObject1?.GetType().InvokeMember("ReplaceItemValue", System.Reflection.BindingFlags.InvokeMethod, null, docObject1, new object[] { "XPhoneCallerEmail", sCallerEmail });
								}

								XPLog.Journal.TRACE("Set fields");
								doc.GetType().InvokeMember("FieldSetText", System.Reflection.BindingFlags.InvokeMethod, null, doc, new object[] { "Subject", mailItem.Subject });
								// The cursor goes to the Body field before the HTML file is
								// imported there; the temp file is then deleted.
								doc.GetType().InvokeMember("GOTOFIELD", System.Reflection.BindingFlags.InvokeMethod, null, doc, new object[] { "Body" });
								doc.GetType().InvokeMember("IMPORT", System.Reflection.BindingFlags.InvokeMethod, null, doc, new object[] { "HTML File", notesAppSzMailHtmlBodyTempPath });
								if(File.Exists(notesAppSzMailHtmlBodyTempPath))
								{
									File.Delete(notesAppSzMailHtmlBodyTempPath);
								}
							}
							catch(Exception ex)
							{
								XPLog.Journal.TRACE(ex);
							}

							finally
							{
								// Every COM object that was obtained is released, whether
								// composing succeeded or not.
								if(notesAppSession != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(notesAppSession);
								if(notesApp != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(notesApp);
								if(notesDatabase != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(notesDatabase);
								if(mailDb != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(mailDb);
								if(doc != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
								if(docObject1 != null)
									System.Runtime.InteropServices.Marshal.ReleaseComObject(docObject1);
							}
						}
						#endregion Notes
						#endregion Mailclients
					}
					else
					{
						XPLog.Journal.WARNING("CreateCallNotificationAsync: Mail Template is null");
					}
				}
			}
			catch(Exception ex)
			{
				XPLog.Journal.ERROR(ex);
				XPLog.Journal.ERROR(ex.StackTrace);
			}


			// Every path that gets past the mail-client check ends here with true, including after
			// caught errors.
			return Task.FromResult(true).Result;
		}

		/// <summary>
		/// True only when the presence options say groupware local sync is SyncWithMapiOrNotes and
		/// groupware is auto-enabled; any missing object or exception gives false.
		/// </summary>
		private async Task<bool> IsOffice365SyncActivated()
		{
			try
			{
				var configComponent = Root.GetComponent<XPComponentConfiguration>();
				if(configComponent == null)
				{
					return false;
				}
				var presenceStore = configComponent.Presence;
				if(presenceStore == null)
				{
					return false;
				}
				var session = await presenceStore.CreateConfigSessionAsync();
				if(session == null)
				{
					return false;
				}
				var userOption = session.Options;
				if(userOption == null)
				{
					return false;
				}
				if(userOption.GroupWareLocalSyncType == CALBEREL.Atlas.UserPresence.AUPGroupWareLocalSyncType.SyncWithMapiOrNotes && userOption.GroupWareAutoEnabled)
				{
					return true;
				}
			}
			catch(Exception ex)
			{
				XPLog.Journal.ERROR(ex);
				XPLog.Journal.ERROR(ex.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Requires the server component and derives the command enable state from whether it is
		/// connected.
		/// </summary>
		private void RefreshCommandEnableStateIfConnected()
		{
			var serverComponent = Root.GetComponentThrow<XPComponentServer>();
			var isConnected = serverComponent.ConnectionState == ATConnectionState.Connected;
			RefreshCommandEnableState(isConnected);
		}

		/// <summary>
		/// Switches the command provider's connection state and refreshes the load-more command,
		/// whose CanLoadMoreData also checks the connection.
		/// </summary>
		private void RefreshCommandEnableState(bool a_isEnabled)
		{
			XPLog.Journal.INFO("Set Command Enable State to: " + a_isEnabled);
			m_commandProvider.SetConnectionEnabledState(a_isEnabled);
			LoadMoreEntriesCommand.RaiseFeaturesChanged();
		}

		/// <summary>
		/// Observer-shaped overload; the arguments are ignored.
		/// </summary>
		private void JournalOfflineDataChanged(XPComponentConfiguration a_xpComponentConfiguration, System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
		{
			JournalOfflineDataChanged();
		}

		/// <summary>
		/// Offline data loading runs on the thread pool, so callers return before it finishes.
		/// </summary>
		private void JournalOfflineDataChanged()
		{
			System.Threading.ThreadPool.QueueUserWorkItem(
				a_state =>
				{
					m_journalStore.LoadOfflineData();
				});
		}

		private void RefreshSubFilterList()
		{
			SubFilterList = XPJournalSubfilterFactory.GetSubFilterTypes(FilterType);
		}

		/// <summary>
		/// Starts the initial load only when background tasks are enabled, the server is connected
		/// and no load was started since the flag was last cleared.
		/// </summary>
		private void StartLoadFirstDataInBackgroundIfPossible()
		{
			var serverComponent = Root.GetComponent<XPComponentServer>();

			bool isHandled;
			// The inputs are read before the lock; the decision and the setting of
			// m_firstDataHasLoaded happen under m_sync, and the task starts after the lock is
			// released.
			var enableBackgroundTasks = EnableBackgroundTasks;
			var serverConnectionState = serverComponent.ConnectionState;
			var firstDataHasLoaded = m_firstDataHasLoaded;
			lock(m_sync)
			{
				isHandled = enableBackgroundTasks && serverConnectionState == ATConnectionState.Connected && !firstDataHasLoaded;
				if(isHandled)
				{
					XPLog.Journal.TRACE("StartLoadFirstDataInBackgroundIfPossible: Ok -> RunTask");
					m_firstDataHasLoaded = true;
				}
				else
				{
					XPLog.Journal.TRACE("StartLoadFirstDataInBackgroundIfPossible: Not Start: EnableBackgroundTasks {0} m_firstDataHasLoaded = {1} ConnectionState = {2}",
						enableBackgroundTasks,
						firstDataHasLoaded,
						serverConnectionState);
				}
			}
			if(isHandled)
			{
				Task.Run(LoadFirstDataAsync);
			}
		}

		/// <summary>
		/// Loads config and the latest entries, replaces all journal data with them and the
		/// scheduled meetings, then records per group whether more entries exist.
		/// </summary>
		private async Task LoadFirstDataAsync()
		{
			XPLog.Journal.TRACE("Loading initial data from server...");

			try
			{
				// Cleared first so no more-data state from an earlier load remains.
				m_moreDataAvailable.Clear();
				XPLog.Journal.TRACE("Loading journal config & journal entries...");
				// Config is loaded before the entries and written into the m_journalConfig
				// instance shared with XPJournalData.
				m_journalConfig.SetConfig(await m_journalClient.GetJournalConfigAsync().ContinueWithThreadPool());
				var sw = Stopwatch.StartNew();
				var journalEntriesResults = await m_journalClient.GetLatestJournalEntriesAsync().ContinueWithThreadPool();
				sw.Stop();

				// A null result only logs; the current data stays as it is.
				if(journalEntriesResults == null)
				{
					XPLog.Journal.TRACE("Loaded latest journal entries in time: {0} ms. Result is empty !!!!", sw.ElapsedMilliseconds);
				}
				else
				{
					XPLog.Journal.TRACE("Loaded latest journal entries in time: {0} ms. Entries: {1}. Contacts: {2}", sw.ElapsedMilliseconds, journalEntriesResults.JournalEntries.Count,
						journalEntriesResults.JournalContacts.Count);

					LogJournalEntriesCreatedOrUpdated("LoadFirstDataAsync", journalEntriesResults.JournalEntries, journalEntriesResults.JournalContacts);

					// Scheduled meetings are converted to conferences so they replace the meeting
					// data together with the entries.
					var setupConferences = Root.GetComponentThrow<XPComponentMeeting>().GetScheduledMeetings().ConvertToConference();

					m_journalData.ReplaceJournalData(journalEntriesResults.JournalEntries, journalEntriesResults.JournalContacts, setupConferences);

					// The first-entries state is recorded for three filter types, each with an
					// empty filter text.
					m_moreDataAvailable.SetMoreDataAvailableStateOnlyFirstEntries(JournalFilterType.None, string.Empty, journalEntriesResults.MorePhoneEntriesExist);
					m_moreDataAvailable.SetMoreDataAvailableStateOnlyFirstEntries(JournalFilterType.GroupMessage, string.Empty, journalEntriesResults.MoreMessageEntriesExist);
					m_moreDataAvailable.SetMoreDataAvailableStateOnlyFirstEntries(JournalFilterType.GroupFax, string.Empty, journalEntriesResults.MoreFaxEntriesExist);

					LoadMoreEntriesCommand.RaiseFeaturesChanged();
				}
			}
			catch(Exception ex)
			{
				// On failure the data is replaced with empty lists, so the display is emptied.
				XPLog.Journal.TRACE(ex);

				m_journalData.ReplaceJournalData(new List<JournalEntry>(), new List<JournalContact>(), new List<ATTSetupConference>());
			}
		}
		
		/// <summary>
		/// Captures filter text and sub filter type now, so a queued run can later see whether the
		/// user changed them meanwhile.
		/// </summary>
		private Task LoadMoreDataWithFilterAsync()
		{
			var filter = Filter;
			var filterType = SubFilterType.FilterType;

			return m_loadMoreTaskQueue.EnqueueFunc(() => DoLoadMoreDataWithFilterAsync(filter, filterType));
		}

		/// <summary>
		/// Hashes the filter text joined with the enum name, e.g. "" with GroupFax hashes
		/// "GroupFax" and "abc" with None hashes "abcNone".
		/// </summary>
		private int GetFilterHashCode(string a_filter, JournalFilterType a_filterType)
		{
			return (a_filter + a_filterType.ToString()).GetHashCode();
		}

		/// <summary>
		/// Fetches the next page for the captured filter, records whether more exists and adds the
		/// page only when the filter is still current.
		/// </summary>
		private async Task DoLoadMoreDataWithFilterAsync(string a_filter, JournalFilterType a_filterType)
		{
			XPLog.Journal.TRACE("Loading more journal entries from server and include filter in search...");

			IsLoadingMoreEntries = true;

			try
			{
				// A run whose filter no longer matches the live one returns at once; the finally
				// block still clears IsLoadingMoreEntries.
				if(SubFilterType.FilterType != a_filterType || Filter != a_filter)
					return;

				// Guids of the displayed entries go to the server as exclusions, so the next range
				// does not repeat them.
				var excludedGuids = m_journalData.GetDisplayJournalEntries();
				var loadResult = await m_journalClient.GetNextRangeJournalEntriesAsync(a_filter, a_filterType, excludedGuids).ContinueWithThreadPool();
				var countJournalEntries = (loadResult?.Item1 == null || loadResult.Item1.Count == 0) ? 0 : loadResult.Item1.Count;
				if(loadResult != null)
				{
					// Item3 of the result tells whether the server has still more entries for this
					// filter.
					m_moreDataAvailable.SetMoreDataAvailableStateOnlyCurrent(a_filterType, a_filter, loadResult.Item3);
				}
				XPLog.Journal.TRACE("Received {0} journal entries for load more.", countJournalEntries);

				var filterHashCode = GetFilterHashCode(a_filter, a_filterType);
				// A new filter combination discards earlier load-more data before this page is
				// added.
				if(filterHashCode != m_loadMoreLastFilterHashCode)
				{
					m_journalData.ClearLoadMoreData();
					m_loadMoreLastFilterHashCode = filterHashCode;
				}

				// Checked again because Filter or SubFilterType may have changed while awaiting
				// the server.
				if(a_filter == Filter && a_filterType == SubFilterType.FilterType)
				{
					if(loadResult?.Item1 != null && loadResult.Item1.Count != 0)
					{
						// refresh display entries
						m_journalData.AddLoadMoreData(loadResult.Item1, loadResult.Item2);
					}

				}
				LoadMoreEntriesCommand.RaiseFeaturesChanged();
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
			finally
			{
				IsLoadingMoreEntries = false;
			}
		}

		/// <summary>
		/// Test-mode filters always enable the command; otherwise it needs the connection check and
		/// a more-data flag for the current filter type and text. An exception leaves it enabled.
		/// </summary>
		private bool CanLoadMoreData(IATCommandData a_commandData)
		{
			try
			{
				if(IsJournalTestModeCommand(Filter))
				{
					return true;
				}

				if(!m_commandProvider.CanExecuteDependsOnConnectionState(null, a_commandData))
				{
					return false;
				}
				return m_moreDataAvailable.IsMoreDataAvailable(SubFilterType.FilterType, Filter);
			}
			catch(Exception ex)
			{
				XPLog.Journal.TRACE(ex);
			}
			return true;
		}

		/// <summary>
		/// Handles a pushed new entry on the thread pool: it may be auto-deleted, otherwise it is
		/// added to the data, its chat message filled in and a toast considered.
		/// </summary>
		private void JournalClient_NewJournalEntryEvent(object a_sender, Tuple<JournalEntry, JournalContact> a_entry)
		{
			XPLog.Journal.TRACE("Received new journal entry.");

			Task.Run(
				async () =>
				{
					try
					{
						// Note: remove specific computypes by Option in XPhone-Management
						var deleteAutoCall = Root.GetComponent<XPComponentTelephony>()?.AutoDeleteJournalEntry(a_entry.Item1) ?? false;
						// When the telephony component asks to auto-delete the entry, it is
						// removed on the server and never added locally.
						if(deleteAutoCall)
						{
							LogJournalEntriesCreatedOrUpdated("NewJournalEntryEvent-AutoDelete:", new JournalEntry[] { a_entry.Item1 }, new JournalContact[] { a_entry.Item2 });
							await m_journalClient.RemoveAsync(a_entry.Item1).ContinueWithThreadPool();
							return;
						}

						LogJournalEntriesCreatedOrUpdated("NewJournalEntryEvent:", new JournalEntry[] { a_entry.Item1 }, new JournalContact[] { a_entry.Item2 });
						// Adding may drop the oldest entry; the returned journal entry is the one
						// used for the chat message and toast.
						var newJournalEntry = m_journalData.AddNewJournaEntryAndRemoveOldest(a_entry);
						UpdateChatMessage(newJournalEntry);

						m_toastManager.CheckAndAddEntry(newJournalEntry);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
		}
		
		/// <summary>
		/// Modified entries and their contacts are applied in one call on the thread pool.
		/// </summary>
		private void JournalClient_ModifiedJournalEntriesReceived(object a_sender, Tuple<List<JournalEntry>, List<JournalContact>> a_entries)
		{

			XPLog.Journal.TRACE("Received modified journal entries.");

			Task.Run(() =>
				{
					try
					{
						LogJournalEntriesCreatedOrUpdated("ModifiedJournalEntriesReceived:", a_entries.Item1, a_entries.Item2);
						m_journalData.ModifyJournalEntries(a_entries);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
		}

		/// <summary>
		/// Builds the logs only when debug logging is on; any exception while formatting is
		/// swallowed so logging never breaks the caller.
		/// </summary>
		private void LogJournalEntriesCreatedOrUpdated(string a_source, IList<JournalEntry> a_journalEntries, IList<JournalContact> a_journalContacts)
		{
			if(XPLog.Journal.IsLogEnabled(ATLogLevel.Debug))
			{
				var sb = new StringBuilder();
				try
				{
					sb.Append(a_source + " Contacts:");
					sb.AppendLine();
					foreach(var entry in a_journalContacts)
					{
						if(entry == null)
						{
							sb.AppendLine("JournalEntry is NULL !");
							continue;
						}

						sb.AppendFormat("contact.JournalGuid: {0} FirstName: '{1}' LastName: '{2}' DN: '{3} 'OrigDN: '{4}' UserGuid: '{5}'",
							entry.JournalGuid,
							entry.FirstName.GetValueOrDefault(""),
							entry.Name.GetValueOrDefault(""),
							entry.DistinguishedName.GetValueOrDefault(""),
							entry.OriginalDistinguishedName,
							entry.UserGuid.GetValueOrDefault<ATUri>((ATUri)null));
						sb.AppendLine();
					}
					XPLog.Journal.TRACE(sb.ToString());

					// The builder is reset and reused for the entries part.
					sb.Length = 0;
					sb.Append(a_source + " Entries:");
					sb.AppendLine();
					foreach(var entry in a_journalEntries)
					{
						if(entry == null)
						{
							continue;
						}

						sb.Append("   "); //Nur damit man den Unterschied sieht, welche ein Journalcontact sind
						sb.AppendFormat("ComState: '{0}' Guid: '{1}': Partner: '{2}' SessionIed: '{3}' PartnerContactGuid: '{4}'",
							entry.ComState,
							entry.Guid,
							entry.PartnerComIdDisplayValue,
							entry.SessionId.HasValue ? entry.SessionId.Value.ToString(CultureInfo.InvariantCulture) : "<none>",
							entry.PartnerContactGuid
						);
						sb.AppendLine();
					}
					XPLog.Journal.TRACE(sb.ToString());

				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The guid sequence is turned into a list on the raising thread before the work moves to
		/// the thread pool.
		/// </summary>
		private void JournalClient_EntriesRemoved(object a_sender, IEnumerable<Guid> a_removedEntries)
		{
			var removedEntries = a_removedEntries as IList<Guid> ?? a_removedEntries.ToList();
			XPLog.Journal.TRACE("{0} journal entries should be removed.", removedEntries.Count);

			Task.Run(() =>
				{
					try
					{
						m_journalData.RemoveJournalEntries(removedEntries, true);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
		}

		/// <summary>
		/// Read and new state are set as opposites: e.g. (guids, true) marks the entries read and
		/// not new.
		/// </summary>
		private void JournalClient_EntriesRead(object a_sender, Tuple<IEnumerable<Guid>, bool> a_readEntriesAndReadState)
		{
			var readEntries = a_readEntriesAndReadState.Item1 as IList<Guid> ?? a_readEntriesAndReadState.Item1.ToList();
			XPLog.Journal.TRACE("{0} journal entries. Read state: {1}.", readEntries.Count, a_readEntriesAndReadState.Item2);

			Task.Run(() =>
				{
					try
					{
						m_journalData.SetEntriesReadState(readEntries, a_readEntriesAndReadState.Item2);
						m_journalData.SetEntriesNewState(readEntries, !a_readEntriesAndReadState.Item2);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
		}

		/// <summary>
		/// Only the new state is changed here; read state stays as it is.
		/// </summary>
		private void JournalClient_EntriesNew(object a_sender, Tuple<IEnumerable<Guid>, bool> a_newEntriesState)
		{
			var readEntries = a_newEntriesState.Item1 as IList<Guid> ?? a_newEntriesState.Item1.ToList();
			XPLog.Journal.TRACE("{0} journal entries. New state: {1} Guids: {2}.", readEntries.Count, a_newEntriesState.Item2, string.Join(", ", new[] { string.Join(", ", readEntries) }));

			Task.Run(() =>
				{
					try
					{

						m_journalData.SetEntriesNewState(readEntries, a_newEntriesState.Item2);
					}
					catch(Exception ex)
					{
						XPLog.Journal.TRACE(ex);
					}
				});
		}

		/// <summary>
		/// Maps the main filter to its first sub filter and marks more data available for it with
		/// an empty filter text; unknown main filters are ignored.
		/// </summary>
		private void JournalData_MoreDataAvailableChanged(object a_sender, XPJournalMainFilterType a_mainFilter)
		{
			XPJournalSubFilter subFilter;
			if(XPJournalSubfilterFactory.TryGetFirstSubFilterOfMainFilter(a_mainFilter, out subFilter))
			{
				m_moreDataAvailable.SetMoreDataAvailableStateCurrentAndFirstEntries(subFilter.FilterType, string.Empty, true);
				LoadMoreEntriesCommand.RaiseFeaturesChanged();
			}
		}

		/// <summary>
		/// The search returns entries it handled, which get their chat message refreshed; the
		/// first-call flag is passed once and then cleared.
		/// </summary>
		private void JournalData_JournalEntriesCreatedOrUpdated(object a_sender, IEnumerable<XPJournalEntry> a_journalEntries)
		{
			var entriesToRemove = m_journalSearch.AddToSearchIfRequired(a_journalEntries, m_firstCallAfterStart);
			m_firstCallAfterStart = false;

			UpdateChatMessage(entriesToRemove);
		}

		/// <summary>
		/// Any display change may mark the journal as loaded, subject to RaiseIsLoadedEvent's
		/// check.
		/// </summary>
		private void JournalData_DisplayEntriesChanged(object a_sender, EventArgs a_e)
		{
			RaiseIsLoadedEvent();
		}

		private void MeetingEntries_CollectionChanged(ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> a_collection, object a_o, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
		{
			ActiveMeetingsCount = a_collection.Count(m => m.Item2?.IsActive ?? false);
		}

		/// <summary>
		/// Runs when the day changes: every entry re-raises its start-time display text and every
		/// meeting refreshes its start and end time.
		/// </summary>
		private void DayChangeTracker_DayChanged(object a_sender, EventArgs a_e)
		{
			XPLog.Journal.TRACE("Refresh journal entries at midnight: {0}", m_journalData);
			if(m_journalData == null)
			{
				XPLog.Journal.WARNING("Refresh journal entries at midnight not possible: journalData is null!");
				return;
			}
			foreach(var entry in m_journalData.GetAllEntries())
			{
				entry.RaiseTimeStartedDisplayStringChanged();
			}
			foreach(var entry in m_journalData.MeetingData.MeetingEntries)
			{
				entry.Item2?.RefreshStartEndTime();
			}
		}

		/// <summary>
		/// Removing before adding keeps one subscription even when StartAsync runs more than once;
		/// a missing chat component only logs a warning.
		/// </summary>
		private void InitChatListener()
		{
			try
			{
				var componentChat = Root.GetComponentThrow<XPComponentChat>();
				componentChat.OnChatMessageStatusChanged -= ComponentChatOn_OnChatMessageStatusChanged;
				componentChat.OnChatMessageStatusChanged += ComponentChatOn_OnChatMessageStatusChanged;
			}
			catch(Exception ex)
			{
				XPLog.Journal.WARNING(ex);
			}
		}

		/// <summary>
		/// Uses GetComponent rather than the throwing variant so stopping works without a chat
		/// component.
		/// </summary>
		private void DeinitChatListener()
		{
			try
			{
				var componentChat = Root.GetComponent<XPComponentChat>();
				if(componentChat != null)
				{
					componentChat.OnChatMessageStatusChanged -= ComponentChatOn_OnChatMessageStatusChanged;
				}
			}
			catch(Exception ex)
			{
				XPLog.Journal.WARNING(ex);
			}
		}

		/// <summary>
		/// The event data holds the chat session id, the message and whether the chat runs on
		/// another client; only chat entries with that session id are touched.
		/// </summary>
		private void ComponentChatOn_OnChatMessageStatusChanged(object a_sender, ATEventArg<Tuple<DateTime, CALBEREL.Atlas.IM.IMMessage, bool>> a_atEventArg)
		{
			try
			{
				var sessionId = a_atEventArg.Data.Item1;
				var entry = SearchJournalEntryBySessionId(sessionId);
				if(entry == null)
				{
					return;
				}

				var message = a_atEventArg.Data.Item2?.AttachmentsSummaryAndMessage;
				var isRunningOnOtherClient = a_atEventArg.Data.Item3;

				// The entry is updated when a message exists or the chat is not running on another
				// client.
				if(message != null || !isRunningOnOtherClient)
				{
					var conversation = m_model.Main.ConversationManager.Conversations.FirstOrDefault(a_c => a_c.ConversationId?.ChatId == sessionId);
					// A collapsed conversation marks the entry new and unread through
					// SetReadState.
					if(conversation != null && conversation.IsCollapsed)
					{
						SetReadState(entry, true);
					}
					DoUpdateChatMessage(entry, message, isRunningOnOtherClient);
				}

				// Without a message, the chat component's status is read again after one second
				// and applied to the entry.
				if(message == null)
				{
					Task.Run(async () =>
					{
						try
						{
							await Task.Delay(1000).ContinueWithThreadPool();
							DoUpdateChatMessage(entry);
						}
						catch(Exception ex)
						{
							XPLog.Journal.WARNING(ex);
						}
					});


				}
			}
			catch(Exception ex)
			{
				XPLog.Journal.WARNING(ex);
			}
		}

		/// <summary>
		/// Searches chat entries only, matching on the base entry's session id; null when none
		/// matches.
		/// </summary>
		private XPJournalEntry SearchJournalEntryBySessionId(DateTime? a_sessionId)
		{
			return FindFirstEntry(a_journalEntry => (a_journalEntry.BaseEntry.SessionId.HasValue && a_journalEntry.BaseEntry.SessionId == a_sessionId), new[] { XPJournalMainFilterType.Chat });
		}

		/// <summary>
		/// The flag decides both states at once: true makes the entry new and unread, false not new
		/// and read; the new-entries counter is then updated with the entry.
		/// </summary>
		private void SetReadState(XPJournalEntry a_entry, bool a_isCollapsed)
		{
			if(a_entry == null)
				return;

			a_entry.BaseEntry.IsNew = a_isCollapsed;
			a_entry.BaseEntry.IsRead = !a_isCollapsed;

			NewEntriesCounter.AddOrUpdateJournalEntries(new[] { a_entry });
		}

		/// <summary>
		/// A filter beginning with the fixed prefix counts as a test-mode command: it is not
		/// announced as a filter change and always enables load-more.
		/// </summary>
		private bool IsJournalTestModeCommand(string a_stringToCheck)
		{
			return !string.IsNullOrEmpty(a_stringToCheck) && a_stringToCheck.StartsWith("#+#*");
		}

		/// <summary>
		/// IsLoaded becomes true only when background tasks are enabled.
		/// </summary>
		private void RaiseIsLoadedEvent()
		{
			if(EnableBackgroundTasks)
			{
				IsLoaded = true;
			}
		}

		internal Task<List<JournalConversationParticipant>> GetMemberDetailsAsync(XPJournalEntry a_journalEntry)
		{
			return m_journalClient.GetParticipantListAsync(a_journalEntry.BaseEntry);
		}

		/// <summary>
		/// Stores one value under each given key, e.g. a time under "{Time}" and two bracketed
		/// keys; a key already present throws.
		/// </summary>
		private static void AddInfoToDict(string a_info, Dictionary<string, string> a_dict, params string[] a_templateKeys)
		{
			foreach(var templateKey in a_templateKeys)
				a_dict.Add(templateKey, a_info);
		}

		/// <summary>
		/// Both checks need a connected server interface whose client version reaches the given
		/// threshold.
		/// </summary>
		internal bool CanExecuteRemove => m_journalClient.ServerInterface.IsConnected && (int)m_journalClient.ServerInterface.ClientVersion >= 13;
		internal bool CanSelectPartnerContact => m_journalClient.ServerInterface.IsConnected && (int)m_journalClient.ServerInterface.ClientVersion >= 62;

		/// <summary>
		/// Writes or clears the partner contact chosen for a call member's phone call on the server
		/// and sets the member's ActiveContactSelection flag to match; false when not possible or
		/// on error.
		/// </summary>
		internal bool SelectPartnerContact(XPCMember a_member, XPContact a_contact = null, bool a_reset = false)
		{
			if(a_member == null)
				return false;

			try
			{
				if(!CanSelectPartnerContact)
					return false;
				var xpCall = a_member.FindMediaSource<XPCall>();
				if(xpCall == null)
					return false;

				VDCContact contact = null;
				// A reset without an active selection has nothing to clear and counts as success;
				// a reset otherwise sends a null contact.
				if(a_reset)
				{
					if(!a_member.Flags.HasActiveContactSelection())
						return true;
				}
				else
				{
					// The explicit contact wins over the member's own; with neither and no active
					// selection there is nothing to send.
					contact = (a_contact ?? a_member.Contact)?.BaseContact;
					if(contact == null && !a_member.Flags.HasActiveContactSelection())
						return false;
				}

				m_journalClient.ServerInterface.Interface.AddOrUpdateJournalContactSelection(
					new List<JournalContactSelection>
					{
						new JournalContactSelection
						{
							// The media key identifies the call by its base call guid; the other
							// tuple parts are fixed values.
							MediaKey = Tuple.Create(ATComType.Phone, DateTime.MinValue, ATUri.Empty, xpCall.BaseCall.Guid.Guid, 2),
							Contact = contact == null ? null : JournalContact.Create(contact)
						}
					});
				// The flag is set when a contact was selected and cleared after a reset.
				a_member.SetFlags(XPCMemberFlags.ActiveContactSelection, contact != null);
				if(contact != null)
				{
					XPLog.Journal.INFO(() => $"Selected journal-contact for member {a_member}: {contact}");
				}
				else
				{
					XPLog.Journal.INFO(() => $"Reseted selected journal-contact for member {a_member}");
				}

				return true;
			}
			catch(Exception ex)
			{
				XPLog.Journal.ERROR(ex);
			}
			return false;
		}

		private void UpdateChatMessage(IEnumerable<XPJournalEntry> a_journalEntries)
		{
			foreach(var journalEntry in a_journalEntries)
			{
				UpdateChatMessage(journalEntry);
			}
		}

		/// <summary>
		/// Null entries are skipped and any error is logged, so one bad entry does not stop a loop
		/// over many.
		/// </summary>
		private void UpdateChatMessage(XPJournalEntry a_journalEntry)
		{
			try
			{
				if(a_journalEntry == null)
				{
					return;
				}

				DoUpdateChatMessage(a_journalEntry);
			}
			catch(Exception ex)
			{
				XPLog.Journal.WARNING(ex);
			}
		}

		/// <summary>
		/// For chat entries with a session id, pulls the current message and other-client flag from
		/// the chat component; with no status it clears the message and flag.
		/// </summary>
		private void DoUpdateChatMessage(XPJournalEntry a_journalEntry)
		{
			if(a_journalEntry.BaseEntry.ComState.GetComType() == ATComType.Chat)
			{
				if(a_journalEntry.BaseEntry.SessionId == null)
				{
					XPLog.Journal.WARNING("Could not update: JournalEntry {0} has no SessionId!", a_journalEntry.BaseEntry.Guid);
					return;
				}

				var chatComponent = Root.GetComponent<XPComponentChat>();
				if(chatComponent != null)
				{
					var sessionId = (DateTime)a_journalEntry.BaseEntry.SessionId;
					var chatStatus = chatComponent.GetChatMessageStatus(sessionId);
					if(chatStatus != null)
					{
						var message = chatStatus.Item1?.AttachmentsSummaryAndMessage;
						var isRunningOnOtherClient = chatStatus.Item2;

						DoUpdateChatMessage(a_journalEntry, message, isRunningOnOtherClient);
					}
					else
					{
						DoUpdateChatMessage(a_journalEntry, null, false);
					}
				}
			}
		}

		/// <summary>
		/// Applies message and flag only to chat entries that have a session id; others are left
		/// unchanged.
		/// </summary>
		private void DoUpdateChatMessage(XPJournalEntry a_journalEntry, string a_message, bool a_isRunningOnOtherClient)
		{
			if(a_journalEntry.BaseEntry.ComState.GetComType() == ATComType.Chat)
			{
				if(a_journalEntry.BaseEntry.SessionId == null)
				{
					XPLog.Journal.WARNING("Could not update: JournalEntry {0} has no SessionId!", a_journalEntry.BaseEntry.Guid);
					return;
				}
				a_journalEntry.SetChatMessageAndStatus(a_message, a_isRunningOnOtherClient);
			}
		}

		/// <summary>
		/// Added or removed collapsed chat conversations are passed to the collapse handler as if
		/// their IsCollapsed had just changed.
		/// </summary>
		private void HandleConversationsChanged(XPConversationManager a_manager, object a_source, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_change)
		{
			switch(a_change.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					foreach(XPConversation conv in a_change.NewItems)
					{
						if(conv.IsCollapsed && conv.ConversationId.ChatId != null)
						{
							// The synthesized change goes from false to true, and the handler acts
							// only on a change to false, so an added collapsed conversation leaves
							// read state as it is.
							HandleConversationCollapsedChanged(conv, new PropertyChangedEventArgs<bool>(XPConversation.IsCollapsedProperty, false, true));
						}
					}
					// Both jumps land on the shared case group, which only breaks.
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					foreach(XPConversation conv in a_change.OldItems)
					{
						if(conv.IsCollapsed && conv.ConversationId.ChatId != null)
						{
							// A removed collapsed conversation is treated as uncollapsed, which
							// marks its journal entry read.
							HandleConversationCollapsedChanged(conv, new PropertyChangedEventArgs<bool>(XPConversation.IsCollapsedProperty, true, false));
						}
					}
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
				default:
					break;
			}
		}

		/// <summary>
		/// A bool change is an IsCollapsed change, and uncollapsing marks the chat's entry read;
		/// otherwise, for a collapsed conversation, a ConversationId change marks the old chat's
		/// entry read.
		/// </summary>
		private void HandleConversationCollapsedChanged(XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_change)
		{
			var isCollapsedChange = a_change.OfType<bool>();
			if(isCollapsedChange != null)
			{
				if(a_conversation.ConversationId.ChatId == null)
				{
					return;
				}
				if(!isCollapsedChange.NewValue) // uncollapsed
				{
					SetUncollapsedentryRead(a_conversation.Chat?.Id);
				}
			}
			else
			{
				if(a_conversation.IsCollapsed)
				{
					var conversationIdChange = a_change.OfType<ATCConversationId>();
					if(conversationIdChange != null)
					{
						if(conversationIdChange.OldValue?.ChatId != null)
						{
							SetUncollapsedentryRead(conversationIdChange.OldValue?.ChatId);
						}

						if(conversationIdChange.NewValue?.ChatId != null)
						{
							// Only inactive chat conferences are collapsed
							// Inactive chats are marked as 'read' by updates from the journal
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the chat entry of the session read and not new; an unknown session does nothing,
		/// since SetReadState ignores null.
		/// </summary>
		private void SetUncollapsedentryRead(DateTime? a_sessionId)
		{
			var entry = SearchJournalEntryBySessionId(a_sessionId);
			SetReadState(entry, false);
		}

		/// <summary>
		/// Null-conditional access keeps a late notification harmless when the data or meeting data
		/// is missing.
		/// </summary>
		private void HandleScheduledMeetingsChanged(XPComponentMeeting a_component, System.ComponentModel.PropertyChangedEventArgs a_change)
		{
			m_journalData?.MeetingData?.UpdateConferenceEntries();
		}

		/// <summary>
		/// Disposes the observer first so no handler runs while the search, data, client and day
		/// tracker are released.
		/// </summary>
		protected override void Dispose(bool a_disposing)
		{
			if(!m_disposed)
			{
				m_disposed = true;
				ATCSServices.SafeDispose(m_observer, a_disposing);
				ATCSServices.SafeDispose(m_journalSearch, a_disposing);
				ATCSServices.SafeDispose(m_journalData, a_disposing);
				ATCSServices.SafeDispose(m_journalClient, a_disposing);
				ATCSServices.SafeDispose(m_dayChangeTracker, a_disposing);
			}

			base.Dispose(a_disposing);
		}
		
		/// <summary>
		/// Property descriptors used when raising change notifications for the matching properties.
		/// </summary>
		public readonly static ATPropertyInfo FilterProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.Filter);

		public readonly static ATPropertyInfo FilterTypeProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.FilterType);

		public readonly static ATPropertyInfo SubFilterTypeProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.SubFilterType);

		public readonly static ATPropertyInfo IsLoadingMoreEntriesProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.IsLoadingMoreEntries);

		public readonly static ATPropertyInfo IsLoadedProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.IsLoaded);

		public readonly static ATPropertyInfo ActiveMeetingsCountProperty = ATPropertyInfo.Create<XPComponentJournal>(a_prop => a_prop.ActiveMeetingsCount);
	}
}
