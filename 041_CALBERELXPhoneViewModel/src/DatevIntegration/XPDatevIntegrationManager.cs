/*
 * Connects the phone client's telephony, conversations and call journal to an external integration
 * buddy COM object. Property observers watch server and telephony state. When telephony goes
 * online, Start reads configuration flags, checks a type library registry key, creates and
 * registers the buddy, hooks conversation activation and pushes recent voice journal entries. When
 * telephony goes offline, Stop tears all of this down. New non-conference speech conversations,
 * and calls dialed through Dial, are tracked as XPDatevCallObserverHelper instances. Journal
 * contacts are matched through directory searches whose outcome is cached per user in a JSON file,
 * and entries older than thirty days are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using XPDatevIntegrationInterface;

namespace CALBEREL.XPhone.ViewModel.DatevIntegration
{
	/// <summary>
	/// Serves as the CTI client the buddy calls back into: Dial, Drop and the call queries. The
	/// buddy gets this instance through Register. Dispose it to detach the observers and release
	/// the buddy.
	/// </summary>
	public class XPDatevIntegrationManager : IDatevIntegrationCTIClient, IDisposable
	{
		#region private members

        /// <summary>
        /// Set once from MasterViewModel in the constructor and cleared by Dispose. Most methods
        /// dereference it without a null check, so they assume the constructor found a model.
        /// </summary>
        XPhoneClient m_model;
        /// <summary>
        /// Folder under roaming application data that holds one JSON map file per user, named by
        /// the user GUID with no extension.
        /// </summary>
        private readonly string m_journalContactAdapterInfoMapFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                                                      @"CALBEREL\DatevIntegration\JournalAdapterInfoMap");

        /// <summary>
        /// DATEV Type Library GUID key in HKEY_CLASSES_ROOT/TypeLib
        /// </summary>
		private const string DatevTypeLibGuidInRegistry = "TypeLib\\{7B4140CC-B0A3-4766-A412-AC7BB5EE85B1}";

		/// <summary>
		/// Serialises Start, Stop, telephony refresh, buddy creation and release, and map file
		/// access. The lock is a Monitor, so it is re-entrant: RefreshTelephonyState holds it while
		/// Start or Stop take it again on the same thread.
		/// </summary>
		private readonly object m_sync = new object();
		/// <summary>
		/// Set only at the end of a Dispose pass that threw nothing, so a failed pass can be
		/// repeated.
		/// </summary>
		private bool m_disposed;
		/// <summary>
		/// Both observers capture SynchronizationContext.Current at construction time, so the
		/// thread that creates the manager decides which context is passed here.
		/// </summary>
		private readonly ATPropertyObserver m_connectionObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);
		private readonly ATPropertyObserver m_settingsObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak,SynchronizationContext.Current);

		/// <summary>
		/// Call serial GUID to contact adapter cache. GetLastJournalVoiceEntries reloads it from
		/// disk on each pass and AddEntryToJournalContactAdapterInfoMap replaces it with a rebuilt
		/// list. Stop sets it to null.
		/// </summary>
		private List<JournalEntryContactAdapterInfo> m_journalEntryContactAdapterInfoList;
		/// <summary>
		/// Created on the first-start path of Start and set to null by Stop, so it is null before
		/// the first start and after each stop. The two query methods use ?. to cope with that.
		/// </summary>
		private List<XPDatevCallObserverHelper> m_observedDatevCalls;
		private bool m_isServerConnected;
		private bool m_isTelephonyConnected;
		/// <summary>
		/// True only between a successful ConnectToDatevBuddy in Start and
		/// Release_DatevIntegrationBuddy. While it is true, Start skips setup and only re-runs the
		/// journal pass.
		/// </summary>
		private bool m_datevBuddyIsStarted;
	    /// <summary>
	    /// One-shot retry guard. It is set when an empty journal made GetLastJournalVoiceEntries
	    /// sleep and retry, and reset when a pass completes without throwing.
	    /// </summary>
	    private bool m_waitedForJournalEntries;

	    #endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public XPDatevIntegrationManager()
		{
			// Get XPhoneClient model
			m_model = MasterViewModel.Instance.Model;
			// Without a model no observer is registered and the instance stays inert. Dispose
			// still works because both observers are created by field initialisers.
			if (m_model == null)
				return;

			// Stored in the shared settings helper before any call data is built.
			XPDatevIntegrationSettingsHelper.LocalTimeZone = m_model.LocalTimeZone;

			// register change of settings
			m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (a_configuration, a_args) => UpdateDatevSettings());
			// Changes to the template section and to the per-user data section both go through
			// UpdateDatevSettings, which re-reads the flags and calls Start.
			m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientDataProperty, (a_configuration, a_args) => UpdateDatevSettings());
			// Adding the configuration component as a source is what makes the two handlers above
			// fire.
			m_settingsObserver.AddSource(m_model.GetComponent<XPComponentConfiguration>());

			// Server state is watched separately because reconnecting to the server triggers a
			// fresh telephony check.
			m_connectionObserver.RegisterHandler<XPComponentServer>(XPComponentServer.ConnectionStateProperty, OnServerConnectionStateChanged);

			// IsOnline and ActiveDeviceOnline both feed the same decision in
			// RefreshTelephonyState, which prefers the active device when one exists.
			m_connectionObserver.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlineProperty, (s, c) => RefreshTelephonyState());
			m_connectionObserver.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceOnlineProperty, OnTelephonyActiveDeviceOnlineChanged);
			// Handlers for both component types share one observer, so ClearSource in Dispose
			// detaches server and telephony together.
			m_connectionObserver.AddSource(MasterViewModel.Instance.Server);
			m_connectionObserver.AddSource(MasterViewModel.Instance.Telephony);
			// Initial evaluation: if telephony is already online at construction, integration
			// starts without waiting for a property change.
			RefreshTelephonyState();
		}

		/// <summary>
		/// Update flags through Settings
		/// </summary>
		private void UpdateDatevSettings()
		{
			// The settings are refreshed before Start. When the buddy is already running, Start
			// only re-runs the journal pass, so new flags affect submission without a reconnect.
			GetAltDataSourceNames();
			GetDatevFlags();
			Start();
        }

        /// <summary>
		/// Stop manager
		/// </summary>
		public void Stop()
		{
			// Teardown order: detach conversation events, dispose the call observers, drop the
			// adapter cache, then release the buddy. Releasing the buddy clears
			// m_datevBuddyIsStarted, so the next Start rebuilds everything.
			lock (m_sync)
			{
				try
				{
					if (m_model != null)
					{
                        // Exceptions while detaching are swallowed so that the observers and the
                        // buddy are still released.
                        try
                        {
                            m_model.Main.ConversationManager.OnConversationActivated -= ConversationManagerOnOnConversationActivated;
                            m_model.Main.ConversationManager.Conversations.CollectionChanged -= ConversationsOnCollectionChanged;
                        }
                        catch
                        {
                        }
					}

					// dispose ObservedCalls
					if (m_observedDatevCalls != null)
					{
						foreach (XPDatevCallObserverHelper observer in m_observedDatevCalls)
						{
							// Helpers already disposed elsewhere are skipped so that none is
							// disposed twice from here.
							if(!observer.Disposed)
								observer.Dispose();
						}
						m_observedDatevCalls.Clear();
						// Setting the list to null makes the two query methods answer "not found"
						// until Start creates a new list.
						m_observedDatevCalls = null;
					}

					// dispose journal entry adapter infos
					if (m_journalEntryContactAdapterInfoList != null)
						m_journalEntryContactAdapterInfoList.Clear();
					// The cache is only dropped from memory. The file on disk stays and is read
					// again on the next journal pass.
					m_journalEntryContactAdapterInfoList = null;
					

                    // Always runs last so that the buddy is not called back about calls whose
                    // observers are already gone.
                    Release_DatevIntegrationBuddy();
				}
				catch (Exception x)
				{
					MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Stop");
				}
			}
		}

		/// <summary>
		/// Returns true if datev buddy is connected
		/// </summary>
		/// <returns></returns>
		public bool ConnectedToDatev()
		{
			// Both conditions are needed: Release_DatevIntegrationBuddy's catch path and
			// ConnectToDatevBuddy can leave the static buddy and the flag out of step for a
			// moment.
			return m_datevBuddyIsStarted && XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null;
		}

        /// <inheritdoc />
		public bool IsCallInitiatedFromDatev(Guid a_callGuid)
		{
			try
			{
				// Matches on the helper's ActiveCallGuid. A null list or a missing match both give
				// false, and exceptions are logged and also give false.
				var observedCall = m_observedDatevCalls?.Find(a_x => a_x.ActiveCallGuid.Equals(a_callGuid));
				if (observedCall == null)
					return false;
				return observedCall.CallInitiatedFromDatev;
			}
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "IsCallInitiatedFromDatev");
			}
			return false;
		}

        /// <inheritdoc />
		public ValueTuple<string, string, string, string, string> GetDatevInitiatedCallData(Guid a_callGuid)
		{
			// Same lookup as IsCallInitiatedFromDatev but with no try block. A missing helper
			// gives a tuple of five nulls rather than an exception.
			var observedCall = m_observedDatevCalls?.Find(a_x => a_x.ActiveCallGuid.Equals(a_callGuid));
			if (observedCall == null)
				return new ValueTuple<string, string, string, string, string>(null, null, null, null, null);// NumberToDial, RJName, RJId, DataSource, SyncId
			// The values come from the XPCallData held by the helper, which is the data the buddy
			// passed to Dial for buddy-initiated calls, not data read back from the live call.
			return new ValueTuple<string, string, string, string, string>(observedCall.ActiveCall.CalledNumber, observedCall.ActiveCall.Adressatenname, observedCall.ActiveCall.AdressatenId,observedCall.ActiveCall.DataSource, observedCall.ActiveCall.SyncID);
		}

        /// <inheritdoc />
		public void SubmitJournalEntryToDatev(XPJournalEntry a_journalEntry)
		{
			try
			{
				var datevData = GetDatevDataFromJournalEntry(a_journalEntry); // { Item1 = m_datevAdressatenId, Item2 = m_datevDatasource }
				var datevAdressatenId = datevData.Item1;
				var datevDatasource = datevData.Item2;
				// The sync id is read here but not passed on. CreateCallDataFromJournalEntry
				// receives an empty sync id and therefore sets SyncID from the call serial GUID.
				var datevSyncId = datevData.Item3;

                XPCallData callData = CreateCallDataFromJournalEntry(a_journalEntry, datevAdressatenId, datevDatasource, string.Empty);
                // With no buddy the ?. makes this a no-op, and the notification on the next line
                // is sent either way.
                XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy?.NewJournalEntry(callData, XPDatevIntegrationSettingsHelper.UserGuid);
                Messenger.Default.Send(Properties.Resource.DatevSubmitionSuccessfull, MessengerToken.NotificationMessage);
            }
            catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "SubmitJournalEntryToDatev");
			}
		}

        /// <inheritdoc />
        public void SubmitConversationToDatev(XPConversation a_conversation)
        {
            try
            {
                // Reuses an existing observer when the conversation's call already has one.
                // Otherwise it starts a new observer, built with the flag argument set to true.
                XPCall call = a_conversation.PrimaryMember?.FindMediaSource<XPCall>();
	            if (call?.Guid != null)
	            {
                    // The log reads call.Guid.Value directly, which is safe here because the
                    // enclosing check ensures Guid has a value.
                    MasterViewModel.Instance.Logger.INFO("Call Guid = " + call.Guid.Value.Guid.ToString());
		            // An empty call GUID skips the lookup and always creates a new observer below.
		            if (call.Guid.Value.Guid != Guid.Empty)
		            {
                        // Matches on ActiveCall.CallGuid rather than ActiveCallGuid, so helpers
                        // without an ActiveCall never match here.
                        var existingObservedDatevCall = m_observedDatevCalls.Find(a_odc =>
                        {
                            if (a_odc.ActiveCall != null && a_odc.ActiveCall.CallGuid.Equals(call.Guid.Value.Guid))
                                return true;
                            return false;
                        });
			            if (existingObservedDatevCall != null)
			            {
                            MasterViewModel.Instance.Logger.INFO("ExistingObservedDatevCall = " + existingObservedDatevCall?.ActiveCallGuid);
                            // An existing helper is re-attached to its call instead of being
                            // duplicated, and the method returns early.
                            existingObservedDatevCall.AttachToObservedCall();
                            Messenger.Default.Send(Properties.Resource.DatevSubmitionSuccessfull, MessengerToken.NotificationMessage);
			                return;
			            }
		            }
	            }

                // Reached when the call has no GUID, the GUID is empty, or no helper matched. The
                // list must already exist, as created by Start.
                m_observedDatevCalls.Add(new XPDatevCallObserverHelper(a_conversation, true));
                Messenger.Default.Send(Properties.Resource.DatevSubmitionSuccessfull, MessengerToken.NotificationMessage);
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "SubmitConversationToDatev");
            }
        }

		/// <summary>
		/// Start Datev integration and buddy
		/// </summary>
		private void Start()
		{
			// Two paths. On the first start it does the full setup under the lock. Once started,
			// it only schedules a journal pass, and only when automatic submission is enabled.
			if (!m_datevBuddyIsStarted)
			{
				// get XPhoneClient again
				if (m_model == null || !m_model.IsStarted)
					return;

				// The started flag is checked before taking the lock, so two threads can both pass
				// the check. The lock only serialises their setup.
				lock (m_sync)
				{
					try
					{
						// creating helper lists
                        m_observedDatevCalls = new List<XPDatevCallObserverHelper>();

						// get flags and start if datev is enabled
						GetAltDataSourceNames();
						// Flags and alternative source names are loaded before the install check
						// so that the settings helper is current even when the buddy is not
						// started.
						GetDatevFlags();
						// When the type library key is missing the method returns with the call
						// list created but the buddy not started, so the next trigger repeats the
						// whole first-start path.
						if (!IsDatevInstalled())
						{
							MasterViewModel.Instance.Logger.INFO("Datev not installed, Datev-Buddy will not be started.");
							return;
						}

						// get UserGuid from component server
						XPDatevIntegrationSettingsHelper.UserGuid = Guid.Empty;
                        // UserGuid was reset to Empty just above, so a failed lookup leaves it
                        // Empty, and GetLastJournalVoiceEntries then skips all journal work.
                        var componentServer = m_model.GetComponentThrow<XPComponentServer>();
                        if (componentServer != null)
						    XPDatevIntegrationSettingsHelper.UserGuid = componentServer.UserUri.ToUserGuid().Guid;

						// Connect to Datev Buddy
						if (ConnectToDatevBuddy())
						{
							// The flag is set before the events are attached, so a re-entrant
							// Start on the same thread takes the already-started branch.
							m_datevBuddyIsStarted = true;
							
							// Attach to Conversations
							AttachToConversations();
							// Stop removes both handlers again, so this subscription and
							// AttachToConversations must stay paired with the code there.
							m_model.Main.ConversationManager.Conversations.CollectionChanged += ConversationsOnCollectionChanged;

                            // get last journal voice entries with delay
                            if (XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
                            {
                                // Started with an async lambda, so the returned outer task
                                // finishes at the first await and nothing waits for the delayed
                                // pass. Together with the immediate pass started next, automatic
                                // submission triggers two passes about three seconds apart.
                                Task.Factory.StartNew(async () =>
                                                      {
                                                          await Task.Delay(3000);
                                                          GetLastJournalVoiceEntries();
                                                      });
                            }

							// get last journal voice entries and submit to Datev
							Task.Factory.StartNew(GetLastJournalVoiceEntries).ContinueWithThreadPool();
						}
					}
					catch (Exception x)
					{
						MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Start");
					}
				}
			}
			else
			{
				// get last journal voice entries with delay
				if (XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled)
				{
					// Runs on a pool thread. GetLastJournalVoiceEntries itself returns early when
					// integration is disabled or automatic journal submission is turned off.
					Task.Factory.StartNew(GetLastJournalVoiceEntries).ContinueWithThreadPool();
				}
			}
		}

		private void OnServerConnectionStateChanged(XPComponentServer a_server, PropertyChangedEventArgs a_args)
		{
			try
			{
				// Only a change to the connected state triggers a refresh. A disconnect alone does
				// not stop integration, because only the telephony state drives Stop.
				m_isServerConnected = a_server.ConnectionState == ATConnectionState.Connected;
				if (m_isServerConnected)
				{
					RefreshTelephonyState();
				}
			}
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "OnServerConnectionStateChanged");
			}
		}

		private void RefreshTelephonyState()
		{
			lock (m_sync)
			{
                // A missing telephony component leaves the current state as it is: neither Start
                // nor Stop runs.
                var telephony= MasterViewModel.Instance.Telephony;
				if (telephony == null)
					return;

				// The active device wins when one exists. For example, with IsOnline true, an
				// active device present and ActiveDeviceOnline false, the result is offline and
				// Stop runs.
				m_isTelephonyConnected = telephony.ActiveDevice != null ? telephony.ActiveDeviceOnline : telephony.IsOnline;

				if (m_isTelephonyConnected)
				{
					// Start and Stop run inside this lock and take it again; the re-entrant
					// Monitor allows that on the same thread.
					Start();
				}
				else
				{
					Stop();
				}
			}
		}

        private void OnTelephonyActiveDeviceOnlineChanged(XPComponentTelephony a_telephony, PropertyChangedEventArgs a_args)
        {
            try
            {
                // Wrapped so that failures inside Start or Stop raised from a property
                // notification are logged instead of propagating into the observer.
                RefreshTelephonyState();
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "OnTelephonyActiveDeviceOnlineChanged");
            }
        }

        /// <summary>
        /// Check if Datev is installed and can be used
        /// </summary>
        /// <returns></returns>
        private bool IsDatevInstalled()
        {
            var datevInstalled = false;
            try
            {
				// The success callback writes the local flag and the error callback ignores the
				// error, so a missing key or a failed registry read both give false.
				RegistryAccess.Try_SubKey_Exists(Registry.ClassesRoot, DatevTypeLibGuidInRegistry, a_x => datevInstalled = a_x, a_err => { });
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.TRACE(x);
            }
            return datevInstalled;
        }
    
		/// <summary>
		/// Get flags and settings
		/// </summary>
		private void GetDatevFlags()
		{
			// All flags are reset to defaults first, so flags removed from the configuration are
			// cleared on the next read.
			XPDatevIntegrationSettingsHelper.DatevEnabled = true;
			XPDatevIntegrationSettingsHelper.TransferCallDataExternal = false;
			XPDatevIntegrationSettingsHelper.TransferCallDataInternal = false;
			XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists = false;
			XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected = false;
			
            var ccSectionClientTemplate = m_model.GetComponent<XPComponentConfiguration>().ClientTemplate;
            var ccSectionClientData = m_model.GetComponent<XPComponentConfiguration>().ClientData;
            // A missing key falls back to Disabled. Each bit is tested on its own, so a value
            // carrying TransferCallDataExternal and TransferOnlyWhenDialConnected sets exactly
            // those two flags to true.
            XPDatevFlags datevFlags = ccSectionClientTemplate.Get<XPDatevFlags>("Datev.Enable", XPDatevFlags.Disabled);

            if (datevFlags.HasFlag(XPDatevFlags.Disabled))
                XPDatevIntegrationSettingsHelper.DatevEnabled = false;
            if (datevFlags.HasFlag(XPDatevFlags.TransferCallDataExternal))
                XPDatevIntegrationSettingsHelper.TransferCallDataExternal = true;
            if (datevFlags.HasFlag(XPDatevFlags.TransferCallDataInternal))
                XPDatevIntegrationSettingsHelper.TransferCallDataInternal = true;
			if (datevFlags.HasFlag(XPDatevFlags.TransferOnlyWhenAdressatenIDExists))
				XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists = true;
			if (datevFlags.HasFlag(XPDatevFlags.TransferOnlyWhenDialConnected))
				XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected = true;

            // Automatic submission comes from the per-user client data section, while every other
            // flag here comes from the shared template section.
            XPDatevIntegrationSettingsHelper.AutomaticSubmitionEnabled = ccSectionClientData.DatevAutomaticSubmitionEnabled;
	        // Only the exact value 1 disables automatic journal submission; 0, 2 or a missing key
	        // all leave it enabled.
	        XPDatevIntegrationSettingsHelper.AutomaticJournalSubmitionDisabled = ccSectionClientTemplate.Get<int>("Datev.DisableAutomaticJournalSubmition", 0) == 1;

			MasterViewModel.Instance.Logger.INFO($"DatevFlags: TransferCallDataExternal = {XPDatevIntegrationSettingsHelper.TransferCallDataExternal}, " +
			                                     $"TransferCallDataInternal = {XPDatevIntegrationSettingsHelper.TransferCallDataInternal}, " +
			                                     $"TransferOnlyWhenAdressatenIDExists = {XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists}, " +
			                                     $"TransferOnlyWhenDialConnected = {XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected}, " +
			                                     $"AutomaticJournalSubmitionDisabled = {XPDatevIntegrationSettingsHelper.AutomaticJournalSubmitionDisabled}");
        }

        private void GetAltDataSourceNames()
        {
            // Both values are reset first, so clearing the setting turns off alternative source
            // matching on the next read.
            XPDatevIntegrationSettingsHelper.AltDataSourceAvailable = false;
	        XPDatevIntegrationSettingsHelper.AltDataSourceNames = null;

            // The key is lowercased before the lookup, and the default is an empty string, which
            // leaves both values reset.
            var altDataSourceString = m_model.GetComponent<XPComponentConfiguration>().ClientTemplate.Get<string>("DATEV.AltDataSourcenames".ToLower(), "");
            if (!string.IsNullOrEmpty(altDataSourceString))
            {
                XPDatevIntegrationSettingsHelper.AltDataSourceAvailable = true;
                // Split keeps empty parts: "Foo||Bar" gives three entries, "foo", "" and "bar",
                // after lowercasing. Lowercasing matters because callers compare lowercased
                // adapter display names against this array.
                XPDatevIntegrationSettingsHelper.AltDataSourceNames = altDataSourceString?.Split('|');
				for (var i = 0; i < XPDatevIntegrationSettingsHelper.AltDataSourceNames.Length; i++)
                {
                    XPDatevIntegrationSettingsHelper.AltDataSourceNames[i] = XPDatevIntegrationSettingsHelper.AltDataSourceNames[i].ToLower();
                }
            }

        }

		/// <summary>
		/// Export last journal entries
		/// </summary>
		/// <returns></returns>
		private void GetLastJournalVoiceEntries()
		{
            // return on Disabled
            if (!XPDatevIntegrationSettingsHelper.DatevEnabled || XPDatevIntegrationSettingsHelper.AutomaticJournalSubmitionDisabled)
                return;

            // Builds call data for up to the 100 newest voice journal entries from the last thirty
            // days. For each entry it takes contact ids from the cached adapter map or from a
            // directory search, and applies the transfer flags. It then saves the map and hands
            // the whole list to the buddy in one call.
            try
            {
                XPComponentJournal journal = m_model.GetComponentThrow<XPComponentJournal>();
				if (journal != null)
                {
					// get User
					if (!XPDatevIntegrationSettingsHelper.UserGuid.Equals(Guid.Empty))
					{
						// Only voice entries are requested. The pass runs only with a non-empty
						// user GUID, which Start sets from the server component.
						var journalEntries = journal.FindAllEntries(null, new[] { XPJournalMainFilterType.Voice }, false);

					    // Covers a journal that is not loaded yet. An empty first result sleeps
					    // five seconds on this thread, marks the wait, and recurses once. If the
					    // second result is still empty, the pass continues and submits an empty
					    // list.
					    if (!journalEntries.Any() && !m_waitedForJournalEntries)
					    {
					        Thread.Sleep(5000);
					        m_waitedForJournalEntries = true;
					        GetLastJournalVoiceEntries();
					        return;
					    }

                        // get last 100 journal call entries
                        var lastJournalEntries = journalEntries.OrderByDescending(a_i => a_i.BaseEntry.TimeStarted).Take(100);

                        // Get saved map
                        m_journalEntryContactAdapterInfoList = ReadPersistedJournalContactAdapterInfoList(XPDatevIntegrationSettingsHelper.UserGuid);
                        // Cache entries whose CreatedDateTime is thirty or more days old are
                        // pruned before use, and the pruned list is what gets written back to
                        // disk.
                        m_journalEntryContactAdapterInfoList.RemoveAll(a_x => a_x.CreatedDateTime <= DateTime.Now.AddDays(-30));
                        
						List<XPCallData> journalCallDataList = new List<XPCallData>();
						foreach (var journalEntry in lastJournalEntries)
						{
							try
							{
								// Entries started thirty or more days ago are skipped. The
								// 100-entry limit is applied before this filter, so fewer than 100
								// entries may be sent.
								if (journalEntry.BaseEntry.TimeStarted <= DateTime.Now.AddDays(-30))
									continue;

                                var baseEntry = journalEntry.BaseEntry;
								var partnerContact = journalEntry.PartnerContact;
								VDCContact baseContact = null;
                                ATTCallNumber partnerNumber = null;
								ATTCallSerial callSerial = null;
                                var datevAdressatenId = string.Empty;
                                var datevDatasource = string.Empty;

								if (partnerContact != null)
    								baseContact = partnerContact.BaseContact;
                                if (baseEntry != null)
								{
                                    partnerNumber = baseEntry.GetPartnerCallNumber();
									callSerial = baseEntry.CallSerial;
								} 

                                // if only transfer calls from internal or external then just push calls of the Type
							    if (XPDatevIntegrationSettingsHelper.TransferCallDataInternal || XPDatevIntegrationSettingsHelper.TransferCallDataExternal)
							    {
								    // Filtering applies only when at least one transfer flag is
								    // set and the entry has a partner number. Entries without a
								    // partner number are always kept.
								    if (baseEntry != null && partnerNumber != null)
								    {
                                        // For example, with only the external flag set, an
                                        // internal partner number leaves skipCall true and the
                                        // entry is skipped. A number that passes the external test
                                        // is not tested again as internal.
                                        var skipCall = true;
                                        if (partnerNumber.IsExternal && XPDatevIntegrationSettingsHelper.TransferCallDataExternal)
                                        {
											MasterViewModel.Instance.Logger.INFO($"_transferCallDataExternal = {XPDatevIntegrationSettingsHelper.TransferCallDataExternal},   Contact {partnerNumber} is external => Send to Datev " );
                                            skipCall = false;
                                        }
                                        if (partnerNumber.IsInternal && XPDatevIntegrationSettingsHelper.TransferCallDataInternal && skipCall)
                                        {
											MasterViewModel.Instance.Logger.INFO($"_transferCallDataInternal = {XPDatevIntegrationSettingsHelper.TransferCallDataInternal},   Contact {partnerNumber} is internal => Send to Datev ");
                                            skipCall = false;
                                        }
                                        if (skipCall)
									    {
										    continue;
									    }
								    }
							    }

                                // ******** Check Cache before making search ********
								JournalEntryContactAdapterInfo journalEntryContactAdapterInfo;
								// A cache hit by call serial GUID avoids a directory search for
								// entries already handled on an earlier pass.
								if ((journalEntryContactAdapterInfo = GetJournalContactAdapterInfoFromMap(baseEntry)) != null)
								{
									// check if entry is for alt datasource
									if (XPDatevIntegrationSettingsHelper.AltDataSourceAvailable && XPDatevIntegrationSettingsHelper.AltDataSourceNames != null)
									{
										if (journalEntryContactAdapterInfo.AdapterDisplayName != null &&
										    XPDatevIntegrationSettingsHelper.AltDataSourceNames.Contains(journalEntryContactAdapterInfo.AdapterDisplayName.ToLower()))
										{
											datevAdressatenId = journalEntryContactAdapterInfo.AdressatenId;
											datevDatasource = journalEntryContactAdapterInfo.DataSource;
										}
									}
									else
									{
										if (journalEntryContactAdapterInfo.AdapterType != null &&
										    journalEntryContactAdapterInfo.AdapterType.Equals("DATEV"))
										{
											datevAdressatenId = journalEntryContactAdapterInfo.AdressatenId;
											datevDatasource = journalEntryContactAdapterInfo.DataSource;
										}
									}
								}
                                else
                                {
                                    // ******** Else make search ********
									// search for original contact
									var foundContact = GetJournalContactThroughSearch(baseContact);
									// Only a found contact adds a map entry, so an entry whose
									// search fails is searched again on every later pass.
									if (foundContact != null)
									{
										var newJournalInfo = new JournalEntryContactAdapterInfo();
										// baseEntry and its CallSerial are used without null
										// checks. A failure here is caught per entry below, and
										// only that entry is lost.
										newJournalInfo.CallSerialGuid = baseEntry.CallSerial.Guid.Guid;
										newJournalInfo.CreatedDateTime = DateTime.Now;
										newJournalInfo.OriginalDistinguishedName = baseContact.OriginalDistinguishedName;

										// This flag stops the "DATEV" adapter branch from
										// overwriting ids already taken from an alternative
										// source. An alt-source match sets AdapterDisplayName,
										// AdressatenId and DataSource, and skips the branch below.
										var foundContactDataSourceFlag = true;
										if (XPDatevIntegrationSettingsHelper.AltDataSourceAvailable && XPDatevIntegrationSettingsHelper.AltDataSourceNames != null && foundContact.AdapterDisplayName != null)
										{
										    var dataSourceFound = foundContact.AdapterDisplayName != null &&
                                                XPDatevIntegrationSettingsHelper.AltDataSourceNames.Contains(foundContact.AdapterDisplayName?.Value.ToLower());
											if (dataSourceFound)
											{
												datevAdressatenId = GetDatevAdressatenId(foundContact);
												datevDatasource = GetDatevDatasource(foundContact);
												newJournalInfo.AdapterDisplayName = foundContact.AdapterDisplayName.Value;
												newJournalInfo.AdressatenId = datevAdressatenId;
												newJournalInfo.DataSource = datevDatasource;
												foundContactDataSourceFlag = false;
											}
										}
                                        
										// A contact from neither source is still cached, with its
										// adapter name and type but no ids. Later cache hits for
										// that call therefore give empty ids without searching
										// again.
										if (FoundContactInDatevAdapter(foundContact) && foundContactDataSourceFlag)
										{
											datevAdressatenId = GetDatevAdressatenId(foundContact);
											datevDatasource = GetDatevDatasource(foundContact);
											newJournalInfo.AdapterType = "DATEV";
											newJournalInfo.AdressatenId = datevAdressatenId;
											newJournalInfo.DataSource = datevDatasource;
										}
										else
										{
											newJournalInfo.AdapterDisplayName = foundContact.GetData("adapterDisplayName").TryGetValueOrDefault<string>();
											newJournalInfo.AdapterType = foundContact.GetData("adapterType").TryGetValueOrDefault<string>();
										}

										// Adds to the in-memory cache only; the file is written
										// once after the loop.
										AddEntryToJournalContactAdapterInfoMap(newJournalInfo);
									}
								}

                                // check if adressaten id is empty
                                if (string.IsNullOrEmpty(datevAdressatenId) && XPDatevIntegrationSettingsHelper.TransferOnlyWhenAdressatenIdExists)
                                    continue;

								// check if call was connected
								if (XPDatevIntegrationSettingsHelper.TransferOnlyWhenDialConnected && callSerial != null)
								{
									// With TransferOnlyWhenDialConnected set, an entry is kept
									// only if its state history ever included CS_CONNECTED. A null
									// call serial skips this check and keeps the entry.
									if (!callSerial.StateHistory.HasFlag(enumCallStates.CS_CONNECTED))
										continue;
								}
								
								// create journal call data from foung properties
								journalCallDataList.Add(CreateCallDataFromJournalEntry(journalEntry, datevAdressatenId, datevDatasource, string.Empty));
							}
							catch (Exception x)
							{
								// Per-entry failures are traced and the loop continues, so one bad
								// entry does not stop the submission.
								MasterViewModel.Instance.Logger.TRACE(x);
							}
						}

                        // save map as file
                        SaveJournalContactAdapterInfoListToFile(m_journalEntryContactAdapterInfoList, XPDatevIntegrationSettingsHelper.UserGuid);

						// Submit all journal entries to Datev
						XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy?.SetLatestJournalEntries(journalCallDataList, XPDatevIntegrationSettingsHelper.UserGuid);
					}
				}

                // Reached only when the pass did not throw, so the five-second retry is available
                // again on the next pass.
                m_waitedForJournalEntries = false;
			}
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "GetLastJournalVoiceEntries");
			}
		}

		/// <summary>
		/// Resolves addressee id, data source and sync id for one journal entry, always by a fresh
		/// directory search with no cache lookup. With a found contact it follows the same
		/// alternative-source and adapter-type rules as the journal pass, then falls back to
		/// dbNativeId and dataSource. Without a contact it reads the partner contact's own data
		/// fields.
		/// </summary>
		private Tuple<string, string, string> GetDatevDataFromJournalEntry(XPJournalEntry a_journalEntry)
		{
			var baseEntry = a_journalEntry.BaseEntry;
			var partnerContact = a_journalEntry.PartnerContact;
			VDCContact baseContact = null;
            var datevAdressatenId = string.Empty;
            var datevDatasource = string.Empty;
            var datevSyncId = string.Empty;

            if (partnerContact != null)
				baseContact = partnerContact.BaseContact;

			var foundContact = GetJournalContactThroughSearch(baseContact);
			if (foundContact != null)
			{
				var newJournalInfo = new JournalEntryContactAdapterInfo();
				// baseEntry and its CallSerial are dereferenced without checks. A failure here
				// propagates to SubmitJournalEntryToDatev, which logs it and skips the submission.
				newJournalInfo.CallSerialGuid = baseEntry.CallSerial.Guid.Guid;
				newJournalInfo.CreatedDateTime = DateTime.Now;
				newJournalInfo.OriginalDistinguishedName = baseContact?.OriginalDistinguishedName;

				var foundContactDataSourceFlag = true;
				if (XPDatevIntegrationSettingsHelper.AltDataSourceAvailable && XPDatevIntegrationSettingsHelper.AltDataSourceNames != null)
				{
					// Unlike the journal pass, this branch does not check AdapterDisplayName for
					// null before reading Value.
					var dataSourceFound = XPDatevIntegrationSettingsHelper.AltDataSourceNames.Contains(foundContact.AdapterDisplayName.Value.ToLower());
					if (dataSourceFound)
					{
						datevAdressatenId = GetDatevAdressatenId(foundContact);
						datevDatasource = GetDatevDatasource(foundContact);
						newJournalInfo.AdapterDisplayName = foundContact.AdapterDisplayName.Value;
						newJournalInfo.AdressatenId = datevAdressatenId;
						newJournalInfo.DataSource = datevDatasource;
						foundContactDataSourceFlag = false;
					}
				}
				
				if (FoundContactInDatevAdapter(foundContact) && foundContactDataSourceFlag)
				{
					datevAdressatenId = GetDatevAdressatenId(foundContact);
					datevDatasource = GetDatevDatasource(foundContact);
					newJournalInfo.AdapterType = "DATEV";
					newJournalInfo.AdressatenId = datevAdressatenId;
					newJournalInfo.DataSource = datevDatasource;
				}
				else
				{
					newJournalInfo.AdapterDisplayName = foundContact.GetData("adapterDisplayName".ToLower()).TryGetValueOrDefault<string>(); 
					newJournalInfo.AdapterType = foundContact.GetData("adapterType").TryGetValueOrDefault<string>();
				}

				// The fallbacks apply only when neither adapter branch produced an id or source.
				// For example, a contact from another adapter with dbNativeId "42" still yields
				// the id "42".
				if (string.IsNullOrEmpty(newJournalInfo.AdressatenId) && foundContact.GetData("dbNativeId") != null)
				{
					newJournalInfo.AdressatenId = foundContact.GetData("dbNativeId").TryGetValueOrDefault<string>();
					datevAdressatenId = newJournalInfo.AdressatenId;
				}

				if (string.IsNullOrEmpty(newJournalInfo.DataSource) && foundContact.GetData("dataSource") != null)
				{
					newJournalInfo.DataSource = foundContact.GetData("dataSource").TryGetValueOrDefault<string>();
					datevDatasource = newJournalInfo.DataSource;
				}
			}
			else
			{
				// Precedence for an unmatched contact is dbNativeId then custom1 for the id, and
				// dataSource then custom3 for the source. The sync id comes only from custom2.
				if (string.IsNullOrEmpty(datevAdressatenId))
				{
					if (baseContact?.GetData("dbNativeId") != null)
					{
						datevAdressatenId = baseContact.GetData("dbNativeId").TryGetValueOrDefault<string>();
					}
				}
				if (string.IsNullOrEmpty(datevDatasource))
				{
					if (baseContact?.GetData("dataSource") != null)
					{
						datevDatasource = baseContact.GetData("dataSource").TryGetValueOrDefault<string>();
					}
				}

				// For example, a partner contact with no dbNativeId but custom1 "123" yields the
				// id "123". With no partner contact at all, each ?. yields null.
				if (string.IsNullOrEmpty(datevAdressatenId))
					datevAdressatenId = baseContact?.GetData("custom1").TryGetValueOrDefault<string>();
				if (string.IsNullOrEmpty(datevSyncId))
					datevSyncId = baseContact?.GetData("custom2").TryGetValueOrDefault<string>();
				if (string.IsNullOrEmpty(datevDatasource))
					datevDatasource = baseContact?.GetData("custom3").TryGetValueOrDefault<string>();
			}
			
			// Order is id, data source, sync id, which callers read as Item1, Item2 and Item3.
			return Tuple.Create<string, string, string>(datevAdressatenId, datevDatasource, datevSyncId);
		}

        /// <summary>
        /// Always returns an object. A missing base entry or call serial returns it empty, and an
        /// exception returns it filled as far as the code had got, so callers cannot tell whether
        /// it is complete.
        /// </summary>
        private XPCallData CreateCallDataFromJournalEntry(XPJournalEntry a_journalEntry, string a_datevAdressatenId, string a_datevDatasource, string a_datevSyncId)
        {
            XPCallData journalCallData = new XPCallData();
            try
            {
                var baseEntry = a_journalEntry.BaseEntry == null ? null : a_journalEntry.BaseEntry;
                var callSerial = a_journalEntry.BaseEntry?.CallSerial == null ? null : baseEntry.CallSerial;
	            var partnerContact = a_journalEntry.PartnerContact == null ? null : a_journalEntry.PartnerContact;

				if (baseEntry == null || callSerial == null)
					return journalCallData;

                // CallGuid is set before the CallID fallback below, which depends on it.
                journalCallData.CallGuid = callSerial.Guid.Guid;

                // set CallSerial, if not set
                if (string.IsNullOrEmpty(a_datevSyncId))
                    journalCallData.SyncID = callSerial.Guid.ToString();
                else
                    journalCallData.SyncID = a_datevSyncId;
                
                // set CallID, if not set
                if (callSerial.CallID != null)
                {
                    // A missing CallID falls back to the call serial GUID string, so CallID is
                    // never left unset once this point is reached.
                    journalCallData.CallID = callSerial.CallID;
                }
                else
                {
                    journalCallData.CallID = journalCallData.CallGuid.ToString();
                }

                // States other than the five listed leave CallState at its default value.
                switch (callSerial.State)
				{
					// incoming/outgoing wenn soeben angeklungen
					case enumCallStates.CS_SIGNALLING:
                    case enumCallStates.CS_DIALING:
					case enumCallStates.CS_Talking:
						// For example, a serial now in CS_SIGNALLING whose history includes
						// CS_CONNECTED is reported as finished; without that history it is
						// reported as offered.
						if (callSerial.StateHistory.HasFlag(enumCallStates.CS_CONNECTED))
						{
							journalCallData.CallState = CallState.eCSFinished;
						}
						else
						{
							journalCallData.CallState = CallState.eCSOffered;
						}
						break;
					case enumCallStates.CS_Missed:
						journalCallData.CallState = CallState.eCSAbsence;
						break;
					case enumCallStates.CS_CONNECTED:
						journalCallData.CallState = CallState.eCSConnected;
						break;
				}

				// Outgoing exactly when the history ever included CS_DIALING; everything else
				// counts as incoming.
				journalCallData.Direction = callSerial.StateHistory.HasFlag(enumCallStates.CS_DIALING)
					? CallDirection.eDirOutgoing
					: CallDirection.eDirIncoming;

                // Year 1 marks an unset DateTime. For example, an unanswered call with a default
                // TimeConnected gets the journal start time as Begin, and an unfinished call gets
                // default(DateTime) as End.
                journalCallData.Begin = callSerial.TimeConnected.ToLocalTime().Date.Year==1? baseEntry.TimeStarted.ToLocalTime() : callSerial.TimeConnected.ToLocalTime();
                journalCallData.End = callSerial.TimeFinished.ToLocalTime().Date.Year == 1 ? default(DateTime) : callSerial.TimeFinished.ToLocalTime();

                // check if there is a contact
                if (partnerContact?.DisplayName != null)
                    journalCallData.Adressatenname = partnerContact.DisplayName;

                // A partner number that is null or renders as an empty string gives an empty
                // CalledNumber rather than null.
                if (baseEntry.GetPartnerCallNumber() != null && !string.IsNullOrEmpty(baseEntry.GetPartnerCallNumber().ToString()))
                {
                    journalCallData.CalledNumber = a_journalEntry.BaseEntry.GetPartnerCallNumber().GetCallNumber();
                }
                else
                {
                    journalCallData.CalledNumber = "";
                }

                // Ids are copied as given, so an empty string from the caller arrives at the buddy
                // as an empty string.
                journalCallData.AdressatenId = a_datevAdressatenId;
                journalCallData.DataSource = a_datevDatasource;
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "CreateCallDataFromJournalEntry");
            }
            return journalCallData;
        }
    

		private void AttachToConversations()
		{
			// Stop removes this handler, so the two must stay paired.
			m_model.Main.ConversationManager.OnConversationActivated += ConversationManagerOnOnConversationActivated;
		}

		private void ConversationManagerOnOnConversationActivated(object a_sender, XPConversationActivatedEventArgs a_xpConversationActivatedEventArgs)
		{
			try
			{
				// Only newly created conversations are observed. Re-activating an existing
				// conversation does nothing here.
				if (a_xpConversationActivatedEventArgs.NewConversation)
				{
					MasterViewModel.Instance.Logger.INFO("ConversationManagerOnOnConversationActivated: new Conversation");
					
					var conversation = a_xpConversationActivatedEventArgs.Conversation;

					// return if conversation is a conference or call is no audio call
					if (conversation.IsConference || !(conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech)))
						return;

                    var callInitiatedFromInterface = false;
                    var call = conversation.PrimaryMember?.FindMediaSource<XPCall>();
                    // This number is compared with the number the buddy asked to dial, in order to
                    // tell buddy-initiated calls from other calls.
                    var numberFromConversation = call?.GetDialedOrPartnerNumber(true).ToString();

					// check activecall
                    if (ActiveCall != null && CallInitiatedFromDatev)
					{
						MasterViewModel.Instance.Logger.INFO("Dial from Datev: number from conversation = " + numberFromConversation + ", activeCallNumber = " + ActiveCall.CalledNumber + " ");
						// Ordinal string equality, so any difference in number formatting between
						// the dialed string and the conversation number sends the call down the
						// generic path.
						if (!string.IsNullOrEmpty(numberFromConversation) && numberFromConversation == ActiveCall.CalledNumber)
						{
							// call was initiated from Datev => attach to call and submit call to Datev
							callInitiatedFromInterface = true;
							MasterViewModel.Instance.Logger.INFO(string.Format("Call initiated from Datev: {0}", ActiveCall));
							m_observedDatevCalls.Add(new XPDatevCallObserverHelper(conversation, ActiveCall));
							// Clearing the pending request makes it match at most one
							// conversation.
							ActiveCall = null;
							CallInitiatedFromDatev = false;
						}
					}

					// create observation for this new call
					if (!callInitiatedFromInterface)
					{
                        if (call == null)
                        {
							// Only the generic path needs a call object. The buddy path above
							// creates its helper even when no call was found.
							MasterViewModel.Instance.Logger.ERROR("Call is null!!");
							return;
						}
						// The one-argument constructor is used for calls not initiated by the
						// buddy.
						m_observedDatevCalls.Add(new XPDatevCallObserverHelper(conversation));
					}
				}
			}
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "ConversationManagerOnOnConversationActivated");
			}
		}

        /// <summary>
        /// Gets the mapped JournalEntryInfo by a call(serial) guid
        /// return null if not map is found or call was not found in map
        /// </summary>
        /// <param name="a_baseEntry"></param>
        /// <returns></returns>
        private JournalEntryContactAdapterInfo GetJournalContactAdapterInfoFromMap(JournalEntry a_baseEntry)
		{
			// Returns null for a null entry, an unloaded cache or an empty cache.
			if (a_baseEntry == null)
				return null;
			if (m_journalEntryContactAdapterInfoList == null)
				return null;
			if (m_journalEntryContactAdapterInfoList.Any())
				return m_journalEntryContactAdapterInfoList.FirstOrDefault(a_x => a_x.CallSerialGuid.ToString().Equals(a_baseEntry.CallSerial?.Guid.ToString()));
			return null;
		}

        private List<JournalEntryContactAdapterInfo> ReadPersistedJournalContactAdapterInfoList(Guid a_userGuid)
        {
            lock (m_sync)
            {
                List<JournalEntryContactAdapterInfo> adapterInfos = new List<JournalEntryContactAdapterInfo>();
                try
                {
                    // One file per user, named by the GUID with no extension.
                    var filePath = $"{m_journalContactAdapterInfoMapFilePath}\\{a_userGuid}";

                    if (System.IO.File.Exists(filePath))
                    {
                        using (Stream stream = File.Open(filePath, FileMode.Open))
                        using (var reader = new StreamReader(stream))
                        {
                            // A file containing JSON null gives an empty list. Read or parse
                            // errors are logged and also give an empty list, so the cache is then
                            // rebuilt by searching.
                            adapterInfos = JsonConvert.DeserializeObject<List<JournalEntryContactAdapterInfo>>(reader.ReadToEnd()) ?? new List<JournalEntryContactAdapterInfo>();
                        }
                    }
                }
                catch (Exception x)
                {
                    MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "ReadPersistedJournalContactAdapterInfoList");
                }
                return adapterInfos;
            }
        }

        private void SaveJournalContactAdapterInfoListToFile(List<JournalEntryContactAdapterInfo> a_journalContactAdapterInfoCollection, Guid a_userGuid)
        {
            lock (m_sync)
            {
                try
                {
                    var filePath = $"{m_journalContactAdapterInfoMapFilePath}\\{a_userGuid}";
                    // Creates the folder on first save; File.Open with Create does not create
                    // missing directories.
                    if (!Directory.Exists(m_journalContactAdapterInfoMapFilePath))
                    {
                        Directory.CreateDirectory(m_journalContactAdapterInfoMapFilePath);
                    }
                    // FileMode.Create truncates an existing file, so each save fully replaces the
                    // stored map.
                    using (Stream stream = File.Open(filePath, FileMode.Create))
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(JsonConvert.SerializeObject(a_journalContactAdapterInfoCollection));
                    }
                }
                catch (Exception x)
                {
                    MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "SaveJournalContactAdapterInfoListToFile");
                }
            }
        }

        /// <summary>
        /// Add entry to journalcontact map 
        /// </summary>
        /// <param name="a_journalContactAdapterInfo"></param>
        private void AddEntryToJournalContactAdapterInfoMap(JournalEntryContactAdapterInfo a_journalContactAdapterInfo)
		{
			lock (m_sync)
			{
				try
				{
                    // ToDictionary throws if two cached entries share a CallSerialGuid; the catch
                    // logs it and the new entry is not added. An existing key is replaced, so one
                    // entry is kept per call serial.
                    var dict = m_journalEntryContactAdapterInfoList.ToDictionary(a_p => a_p.CallSerialGuid);
                    dict[a_journalContactAdapterInfo.CallSerialGuid] = a_journalContactAdapterInfo;
					m_journalEntryContactAdapterInfoList = dict.Values.ToList();
                }
                catch (Exception x)
                {
                    MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "AddEntryToJournalContactAdapterInfoMap");
                }
            }
        }

        private VDCContact GetJournalContactThroughSearch(VDCContact a_baseContact)
        {
            try
            {
                // Returns null without searching when the model, the contact or its distinguished
                // name is missing.
                if (m_model == null || a_baseContact == null)
                    return null;
				if (a_baseContact.OriginalDistinguishedName == null)
					return null;
				var xpComponentContacts = m_model.GetComponent<XPComponentContacts>();
				if (xpComponentContacts != null)
                {
					// The distinguished name is parsed as a directory URI, and an empty result
					// means there is nothing to search for.
					var pureDnUri = new ATUri(a_baseContact.OriginalDistinguishedName, ATUri.UriKind.VDir);
					if (pureDnUri == ATUri.Empty)
						return null;

					// .Result blocks the calling thread until the search finishes. Both callers,
					// the journal pass and SubmitJournalEntryToDatev, wait here synchronously.
					var foundContact = xpComponentContacts.SearchFirstAsync(pureDnUri, null, default(XPContactExtensions), null, null, null, "XPDatevIntergrationManager", nameof(GetJournalContactThroughSearch)).Result;
					if (foundContact?.BaseContact != null)
					{
						return foundContact.BaseContact;
					}
                }
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "GetJournalContactThroughSearch");
            }


            return null;
        }

		private bool FoundContactInDatevAdapter(VDCContact a_baseContact)
		{
            // Case-sensitive, exact match on "DATEV"; any other spelling counts as another
            // adapter.
            if (a_baseContact?.GetData("adapterType") != null && a_baseContact.GetData("adapterType").TryGetValueOrDefault<string>().Equals("DATEV"))
			{
				return true;
			}
			return false;
		}

		private string GetDatevAdressatenId(VDCContact a_baseContact)
		{
			// Returns an empty string rather than null when the field is missing, but
			// TryGetValueOrDefault can still give null.
			if (a_baseContact?.GetData("dbNativeId") != null)
			{
				return a_baseContact.GetData("dbNativeId").TryGetValueOrDefault<string>();
			}
			return string.Empty;
		}

		private string GetDatevDatasource(VDCContact a_baseContact)
		{
			if (a_baseContact?.GetData("dbEntityType") == null)
				return string.Empty;

			// For example, dbEntityType "1" gives "DATEV_Adressaten", "8" gives
			// "DATEV_Institutionen", and "3" or a missing field gives an empty string.
			switch (a_baseContact.GetData("dbEntityType").TryGetValueOrDefault<string>())
			{
				case "0":
				case "1":
				case "2":
					return "DATEV_Adressaten";
				case "8":
					return "DATEV_Institutionen";
				default:
					return string.Empty;
			}
		}

        #region observe ObservableCollection
        private void ConversationsOnCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_notifyCollectionChangedEventArgs)
        {
        }

        #endregion

        #region Datev Buddy

        /// <summary>
        /// Creates the Datev Integration Buddy
        /// and registers this instance in the Datev Integration Buddy.
        /// </summary>
        /// <returns>Returns 'true' if the Datev Integration Buddy was successfully created and registered
        /// otherwise 'false'.</returns>
        private bool ConnectToDatevBuddy()
        {
            // if instance already exists
            if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy != null)
                return true;

            // Returns true at once if a buddy already exists. Otherwise it is true only after
            // creation and the interface cast both succeed.
            var result = false;

            try
            {
                MasterViewModel.Instance.Logger.TRACE("Trying to connect to Datev Buddy");
#pragma warning disable 0618
                // ProgID lookup through the registry. An unregistered ProgID gives null rather
                // than an exception.
                var buddyType = Type.GetTypeFromProgID("XPDatevIntegration.BuddyHoster");
                if (null == buddyType)
                {
                    MasterViewModel.Instance.Logger.WARNING("Could not get type from ProgID 'XPDatevIntegration.BuddyHoster'");
                }
                else
                {
                    lock (m_sync)
                    {
                        // The as cast gives null when the created object does not implement
                        // IDatevIntegrationBuddy, which the null check below handles.
                        XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy = Activator.CreateInstance(buddyType) as IDatevIntegrationBuddy;
                    }
                    if (null == XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy)
                    {
                        MasterViewModel.Instance.Logger.WARNING("Could not create instance of 'XPDatevIntegration.BuddyHoster'");
                    }
                    else
                    {
                        result = true;

                        // Registration runs on a pool task, so this method returns true before
                        // Register finishes, and failures inside Register do not reach the catch
                        // below.
                        Task.Factory.StartNew(() => XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.Register(this));
                        MasterViewModel.Instance.Logger.TRACE("Datev Buddy created and registered");
                    }
                }
#pragma warning restore 0618
            }
            catch (Exception x)
            {
                // Any failure during creation releases whatever was created, so the next Start
                // attempts a clean connect.
                Release_DatevIntegrationBuddy();
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "ConnectToDatevBuddy");
                result = false;
            }

            return result;
        }

        private void Release_DatevIntegrationBuddy()
        {
            try
            {
                lock (m_sync)
                {
                    if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy == null)
                        return;

                    // Unregister must come before ReleaseComObject, because the proxy cannot be
                    // called once it has been released.
                    XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.Unregister();
                    if (XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy.GetType().IsCOMObject)
                    {
                        Marshal.ReleaseComObject(XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy);
                    }
                    XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy = null;
                    m_datevBuddyIsStarted = false;
                }
            }
            catch (Exception x)
            {
                MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Release_DatevIntegrationBuddy");
                // Even when release fails, the references are cleared so that the next Start
                // creates a new buddy.
                XPDatevIntegrationSettingsHelper.DatevIntegrationBuddy = null;
                m_datevBuddyIsStarted = false;
            }
        }

        #endregion

        #region IDatevIntegrationCTIClient

		/// <summary>
		/// Pending dial request from the buddy. Dial sets it, and the activation handler consumes
		/// it and sets it to null once the matching conversation appears.
		/// </summary>
		private XPCallData ActiveCall { get; set; } // attribute, if call was initiatet from datev

		private bool CallInitiatedFromDatev { get; set; } // attribute, if call was initiated from datev

		/// <summary>
		/// Records the request before dialing so the activation handler can match the new
		/// conversation. It then waits synchronously for MakeCallAsync and copies the call GUID
		/// into the request.
		/// </summary>
		public void Dial(XPCallData a_callData)
		{
			try
			{
				// dial number from datev
				ActiveCall = a_callData;
				ActiveCall.Direction=CallDirection.eDirOutgoing;
				MasterViewModel.Instance.Logger.INFO(ActiveCall.ToString());
			    CallInitiatedFromDatev = true;

			    var dialTask = m_model.GetComponentThrow<XPComponentTelephony>().MakeCallAsync(a_callData.CalledNumber, null, true).ContinueWithThreadPool();
                // Passes the dial task to the application controller with the OpenPrincipal state
                // before this method waits on it.
                MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenPrincipal, dialTask);
				var call = dialTask.GetResult();
				// Selects the same kind of conversations that the activation handler observes:
				// non-conference and speech.
				var currentConversations = m_model.Main.ConversationManager.Conversations.Where(a_conversation => !a_conversation.IsConference && a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech));
				if (call.Guid != null)
				{
					ActiveCall.CallGuid = call.Guid.Value.Guid;
				}
				if (currentConversations.Any())
				{
				    var member = currentConversations.First().PrimaryMember;
				    if (member == null)
				        return;

					ATTCallNumber partnerNumber = null;
				    var mediaParty = member.PartnerMediaParty;
				    if (mediaParty != null)
				    {
				        partnerNumber = ATTCallParty.GetNumber(mediaParty.NumberParty);
				    }

				    // When the first such conversation's partner number equals the new call's, the
				    // contact's record info is written to the console.
				    if (partnerNumber == call.PartnerNumber)
				    {
				        var contact = member.Contact;
					    if (contact != null)
						    Console.WriteLine("RecordInfo: {0}", contact.BaseContact.RecordInfo.Value);
				    }
                }

                Console.WriteLine("Dialing {0}", a_callData.CalledNumber);
            }
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Dial");
			}
		}

		public void Drop(XPCallData a_callData)
		{
			try
			{
				// Drops the call through the DropCall hotkey on the UI thread. a_callData does not
				// select the call; it is only used in the console line.
				DispatcherHelper.CheckBeginInvokeOnUI(async () => await MasterViewModel.Instance.Telephony.ExecuteHotkeyAsync(XPHotkeyCommand.DropCall));
				
					Console.WriteLine("Dropping Call {0}", a_callData.CalledNumber);
			}
			catch (Exception x)
			{
				MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Drop");
			}
		}
		#endregion

		#region Dispose, Finalize
		~XPDatevIntegrationManager()
		{
			// The finalizer path passes false, so Stop is skipped and only the observers are
			// cleared.
			Dispose(false);
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool a_disposing)
		{
			// Repeated calls return at once after a pass that threw nothing.
			if (m_disposed) return;
			try
			{
				// Stop runs first so that the buddy and the call observers are released before the
				// observers that could restart them are cleared.
				if (a_disposing) Stop();

				m_connectionObserver?.ClearSource();
				m_connectionObserver.SafeDispose();
                m_settingsObserver?.ClearSource();
				m_settingsObserver.SafeDispose();
				// Clearing the model leaves later events with nothing to act on.
				m_model = null;

				m_disposed = true;
			}
			catch (Exception x)
			{
				// Errors are logged only when disposing explicitly, not from the finalizer.
				if (a_disposing)
					MasterViewModel.Instance.Logger.ERROR(x, a_memberName: "Dispose");
			}
		}
		#endregion        
	}
}
