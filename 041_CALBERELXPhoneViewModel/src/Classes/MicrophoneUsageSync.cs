/*
 * Keeps one presence appointment in step with microphone use: while any active, whitelisted
 * process holds an active session on an active capture endpoint, it creates or replaces an
 * appointment tagged with its own origin name, and otherwise deletes every appointment with that
 * tag. InitializeAsync reads the user's presence options, loads the whitelist, subscribes to
 * endpoint and session events and runs a first refresh; CleanupAsync undoes this. Device
 * notifications and settings changes while running lead to RefreshAppointmentStatusNoLock, and the
 * shared state is changed under one async lock. COM errors in event handlers trigger a full
 * resubscribe, or a shutdown if that fails.
 */
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using NAudioMMNotificationClient = NAudio.CoreAudioApi.Interfaces.IMMNotificationClient;
using NAudioAudioSessionControl = NAudio.CoreAudioApi.AudioSessionControl;
using NAudioAudioSessionManager = NAudio.CoreAudioApi.AudioSessionManager;
using NAudioSessionCollection = NAudio.CoreAudioApi.SessionCollection;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// This class detects when a microphone is in use and makes an appointment with a certain set pattern automatically.
    /// If the microphone is no longer in use, the appointment will get fully (not only partially) deleted.
    /// </summary>
    public class MicrophoneUsageSync : NAudioMMNotificationClient
    {
        /// <summary>
        /// Name of the presence pattern looked up first when the appointment is built;
        /// TryGetMicrophoneUsageSyncPattern compares it ignoring case.
        /// </summary>
        private const string PatternName = "MicSync";
        /// <summary>
        /// Tag written into every appointment this class creates. DeleteMicrophoneUsageAppointments
        /// and GetAppointmentsToDeleteBeforeUpdate find their targets only by a case-insensitive
        /// match on it, so appointments without this tag are never deleted or replaced here.
        /// </summary>
        private const string OriginName = "MicSync";

        /// <summary>
        /// Serializes initialization, settings changes, cleanup, device notifications and COM
        /// recovery, so the whitelist, the enumerator, the device list and m_initialized are never
        /// changed by two of them at once. Methods ending in NoLock expect the caller to already
        /// hold it.
        /// </summary>
        private readonly ATAsyncLock m_asyncLock = new ATAsyncLock();

        /// <summary>
        /// Settings observer for the two microphone sync properties of the presence component;
        /// CleanupAsync(true) keeps it, so switching the option on again can restart the sync
        /// through OnConfigChanged.
        /// </summary>
        private ATPropertyObserver m_clientObserver;

        /// <summary>
        /// Set only at the end of a successful initialization inside the lock, and cleared by
        /// cleanup; OnConfigChanged uses it to choose between refreshing, initializing and cleaning
        /// up.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Non-null exactly while event subscriptions are in place: SubscribeToEvents creates it,
        /// UnsubscribeFromEvents sets it back to null, and RefreshAppointmentStatusNoLock does
        /// nothing while it is null.
        /// </summary>
        private MMDeviceEnumerator m_MMDeviceEnumerator;
        /// <summary>
        /// Capture devices whose sessions are being watched, kept so they can be matched by ID when
        /// a device goes away and disposed on unsubscribe.
        /// </summary>
        private readonly List<MMDevice> m_captureDevices = new List<MMDevice>();

        /// <summary>
        /// Process name to whitelist entry, keyed case-insensitively, so a session from "Recorder"
        /// matches an entry named "recorder".
        /// </summary>
        private Dictionary<string, MicrophoneUsageSyncProcessEntry> m_ProcessWhitelist =
            new Dictionary<string, MicrophoneUsageSyncProcessEntry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Created lazily on first access; the constructor is private, so Instance is the only way
        /// to obtain an object.
        /// </summary>
        private static MicrophoneUsageSync m_instance;
        public static MicrophoneUsageSync Instance => m_instance ?? (m_instance = new MicrophoneUsageSync());

        private MicrophoneUsageSync() { }

        /// <summary>
        /// Should be called at start up, when the user is ready for presence status synchronization
        /// </summary>
        public async Task InitializeAsync()
        {
            // Every failure is caught and logged here, so callers such as OnConfigChanged never
            // get an exception from initialization.
            try
            {
                MasterViewModel.Instance.Logger.TRACE($"MicrophoneUsageSync InitializeAsync (m_initialized: {m_initialized})");

                // Quick exit before any awaits; the flag is checked again under the lock below,
                // because another caller may finish initializing in between.
                if (m_initialized) return;

                // Leftover tagged appointments are removed before the settings are read, so they
                // disappear even when the option turns out to be disabled or no configuration
                // exists.
                await DeleteMicrophoneUsageAppointments();

                // The settings observer is registered before the enabled check, so a user who
                // later switches the option on reaches OnConfigChanged and from there this method
                // again.
                TemplateObserverInitAndSubscribeToPresenceTemplate();

                // A null result covers both a missing presence configuration and a failure while
                // opening the config session; either way initialization stops without any audio
                // subscriptions.
                var userConfig = await GetUserConfig();
                if (userConfig == null)
                {
                    MasterViewModel.Instance.Logger
                        .TRACE("MicrophoneUsageSync InitializeAsync No Presence Config found. Aborting.");
                    return;
                }

                var sendingEnabled = userConfig.MicrophoneUsageSyncEnabled;
                var whitelistToSet = userConfig.MicrophoneUsageSyncWhitelist;

                if (!sendingEnabled)
                {
                    MasterViewModel.Instance.Logger
                        .TRACE($"MicrophoneUsageSync InitializeAsync Sync Sync disabled. Aborting." +
                               $"(Enabled Status: '{sendingEnabled}', Whitelist count: '{whitelistToSet?.List?.Count}'.)");
                    return;
                }

                // The subscription work runs on the thread pool while holding the async lock, the
                // same way every other state change in this class does.
                await Task.Run(async () =>
                {
                    using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                    {
                        // Second check of the flag, now under the lock, so two overlapping calls
                        // cannot both subscribe.
                        if (m_initialized)
                        {
                            MasterViewModel.Instance.Logger
                                .TRACE("MicrophoneUsageSync InitializeAsync Initialize Thread. Already initialized " +
                                       "This should not happen!");
                            return;
                        }

                        try
                        {
                            // Order matters: the whitelist must be filled before the first refresh
                            // filters sessions with it, and SubscribeToEvents must run before the
                            // refresh because RefreshAppointmentStatusNoLock returns early while
                            // the enumerator is null. If any step throws, m_initialized stays
                            // false and a later settings change can try again.
                            InitializeProcessWhitelist(whitelistToSet.List);
                            SubscribeToEvents();
                            await RefreshAppointmentStatusNoLock();
                            m_initialized = true;
                        }
                        catch (Exception e)
                        {
                            MasterViewModel.Instance.Logger.ERROR(e);
                        }
                    }
                });
                MasterViewModel.Instance.Logger.TRACE($"MicrophoneUsageSync initialized: {m_initialized}.");
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Opens a config session on the presence configuration and returns its options; it returns
        /// null when the configuration is missing, the session is null, or anything throws.
        /// </summary>
        private async Task<AUPUserConfig> GetUserConfig()
        {
            try
            {
                var presenceConfig = MasterViewModel.Instance.Configuration?.Presence;
                if (presenceConfig == null)
                {
                    MasterViewModel.Instance.Logger
                        .TRACE("Presence Configuration is null.");
                    return null;
                }

                var configSession = await presenceConfig.CreateConfigSessionAsync();
                return configSession?.Options;
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                return null;
            }
        }

        /// <summary> Add Observers to be informed of a change in the presence template </summary>
        public void TemplateObserverInitAndSubscribeToPresenceTemplate()
        {
            // Registration happens at most once; later calls, such as those from repeated
            // InitializeAsync runs, return while the observer field is set.
            if (m_clientObserver != null)
            {
                return;
            }

            // The observer is created with the calling thread's synchronization context, and both
            // registered handlers go to OnConfigChanged, so toggling the option and editing the
            // whitelist are handled by the same code.
            m_clientObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak,
                SynchronizationContext.Current, true, true);
            
            m_clientObserver.RegisterHandler<XPComponentPresence>(
                XPComponentPresence.MicrophoneUsageSyncEnabledProperty,
                async (XPComponentPresence componentPresence, PropertyChangedEventArgs args) =>
            {
                await OnConfigChanged(componentPresence, args);
            });
            m_clientObserver.RegisterHandler<XPComponentPresence>(
                XPComponentPresence.MicrophoneUsageSyncWhitelistProperty,
                async (XPComponentPresence componentPresence, PropertyChangedEventArgs args) =>
            {
                await OnConfigChanged(componentPresence, args);
            });

            // The presence source is attached only after both handlers are registered and
            // registration is completed.
            m_clientObserver.CompleteRegistration();
            m_clientObserver.TryAddSource(MasterViewModel.Instance.Presence);
            
            MasterViewModel.Instance.Logger
                .TRACE("MicrophoneUsageSync registered settings observers.");
        }

        /// <summary>
        /// Chooses one of three paths from the new enabled value and m_initialized: enabled and
        /// running reloads the whitelist and refreshes, enabled but not running calls
        /// InitializeAsync, and disabled and running cleans up while keeping this observer.
        /// Disabled and not running does nothing.
        /// </summary>
        private async Task OnConfigChanged(XPComponentPresence a_xpComponentPresence,
            PropertyChangedEventArgs a_args)
        {
            MasterViewModel.Instance.Logger
                .TRACE($"MicrophoneUsageSync OnConfigChanged (initialized: {m_initialized}).");
            if (a_xpComponentPresence.MicrophoneUsageSyncEnabled)
            {
                if (m_initialized)
                {
                    await Task.Run(async () =>
                    {
                        using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                        {
                            // Cleanup may have run between the check above and getting the lock;
                            // skipping here keeps a shut-down component from being given a
                            // whitelist and an appointment again.
                            if (!m_initialized)
                            {
                                return;
                            }

                            // The whitelist is taken from the changed component itself rather than
                            // by reading the user config again.
                            InitializeProcessWhitelist(a_xpComponentPresence.MicrophoneUsageSyncWhitelist.List);
                            await RefreshAppointmentStatusNoLock();
                        }
                    });
                }
                else
                {
                    await InitializeAsync();
                }
            }
            else if (m_initialized)
            {
                // Passing true keeps m_clientObserver alive, so switching the option back on can
                // reinitialize the sync.
                await CleanupAsync(true);
            }
        }

        /// <summary>
        /// Should be called when the user is no longer ready for presence status synchronization
        /// </summary>
        public async Task CleanupAsync(bool keepSettingsListener)
        {
            MasterViewModel.Instance.Logger
                .TRACE($"MicrophoneUsageSync CleanupAsync (initialized: {m_initialized} keepSettingsListener: {keepSettingsListener}).");

            try
            {
                // Under the lock on the thread pool, tagged appointments are deleted first, then
                // event subscriptions and the whitelist are dropped and m_initialized is cleared.
                // With keepSettingsListener false the settings observer is disposed as well, so
                // settings changes no longer restart the sync.
                var cleanupTask = Task.Run(async () =>
                {
                    using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                    {
                        try
                        {
                            await DeleteMicrophoneUsageAppointments();

                            UnsubscribeFromEvents();

                            if (!keepSettingsListener)
                            {
                                m_clientObserver?.SafeDispose();
                            }

                            DeInitializeProcessWhitelist();
                            m_initialized = false;

                            MasterViewModel.Instance.Logger
                                .TRACE($"MicrophoneUsageSync sync cleaned (initialized: {m_initialized}).");
                        }
                        catch (Exception e)
                        {
                            MasterViewModel.Instance.Logger.ERROR(e);
                        }
                    }
                });

                // Waits at most 4000 ms for the cleanup. If the cleanup finishes first, the delay
                // is cancelled and the cleanup task is awaited; otherwise a TimeoutException is
                // thrown and logged below, while the cleanup task keeps running because it has no
                // cancellation token.
                using (var timeoutCancellationTokenSource = new CancellationTokenSource())
                {
                    if (await Task.WhenAny(cleanupTask, Task.Delay(4000, timeoutCancellationTokenSource.Token)) ==
                        cleanupTask)
                    {
                        timeoutCancellationTokenSource.Cancel();
                        await cleanupTask;
                    }
                    else
                    {
                        throw new TimeoutException("Operation has timed out.");
                    }


                }
            }
            catch (TimeoutException e)
            {
                MasterViewModel.Instance.Logger.ERROR("MicrophoneUsageSync Cleanup operation has timed out. Exception: " + e);
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Replaces the whitelist contents in place. The dictionary is cleared before the null
        /// check, so a null list leaves it empty and no process counts as a microphone user; a
        /// later entry with the same process name in any casing overwrites an earlier one.
        /// </summary>
        private void InitializeProcessWhitelist(List<MicrophoneUsageSyncProcessEntry> newWhitelist)
        {
            m_ProcessWhitelist.Clear();

            try
            {
                if (newWhitelist == null)
                {
                    return;
                }

                foreach (var processEntry in newWhitelist)
                {
                    m_ProcessWhitelist[processEntry.ProcessName] = processEntry;
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        private void DeInitializeProcessWhitelist()
        {
            m_ProcessWhitelist.Clear();
        }

        /// <summary>
        /// Returns the first presence pattern whose name matches PatternName ignoring case; any
        /// exception while reading the patterns is logged and reported as not found.
        /// </summary>
        private bool TryGetMicrophoneUsageSyncPattern(out IAUPAppointmentPattern a_pattern)
        {
            try
            {
                a_pattern = MasterViewModel.Instance.Presence.Patterns
                    .FirstOrDefault(pattern => pattern.Name.Equals(PatternName, StringComparison.OrdinalIgnoreCase));
                return a_pattern != null;
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }

            a_pattern = null;
            return false;
        }

        /// <summary>
        /// Picks a pattern for the given status: the first pattern that is both active and default
        /// wins at once, otherwise the first active one, and inactive patterns are never chosen.
        /// For example, with A (matching status, active) followed by B (matching status, active,
        /// default), B is returned; without B, A is.
        /// </summary>
        private bool TryGetDefaultOrFirstActivePattern(out IAUPAppointmentPattern pattern, ATGuid statusGuid)
        {
            pattern = null;

            if (statusGuid.IsEmptyGuid)
            {
                // cannot create pattern if statusGuid is empty
                return false;
            }

            IAUPAppointmentPattern firstFoundActivePattern = null;

            foreach (var foundPattern in MasterViewModel.Instance.Presence.Patterns)
            {
                // only check status-guid as patterns are interchangeable
                if (!foundPattern.StatusGuid.Equals(statusGuid))
                {
                    continue;
                }

                if (foundPattern.Active && foundPattern.Default)
                {
                    pattern = foundPattern;
                    return true;
                }

                if (firstFoundActivePattern == null && foundPattern.Active)
                {
                    firstFoundActivePattern = foundPattern;
                }
            }

            if (firstFoundActivePattern != null)
            {
                pattern = firstFoundActivePattern;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wipes the Appointments, created by this component
        /// </summary>
        private async Task DeleteMicrophoneUsageAppointments()
        {
            MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync DeleteMicrophoneUsageAppointments");

            // The presence appointment list is refreshed before the snapshot below is taken from
            // it.
            await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();

            // Since we are not deleting one-by-one we want a snapshot, not a fast enumerable
            var appointmentsToDelete = MasterViewModel.Instance.Presence.Appointments.ToList().Where(appointment =>
                appointment.OriginName.Equals(OriginName, StringComparison.OrdinalIgnoreCase));

            // Deletions are awaited one after another; with no tagged appointment, nothing is
            // deleted.
            foreach (var appointment in appointmentsToDelete)
            {
                await MasterViewModel.Instance.Presence.DeleteAsync(appointment);
            }
        }

        /// <summary>
        /// Removes the given appointments and creates a new one, if initialized. Cleans up old Appointments created by
        /// this mirophone sync 'Component'
        /// </summary>
        /// <param name="a_appointmentStatusText"></param>
        /// <param name="a_appointmentsToDelete"></param>
        /// <returns></returns>
        private async Task UpdateMicrophoneUsageAppointment(string a_appointmentStatusText,
            IEnumerable<IAUPAppointment> a_appointmentsToDelete)
        {
            // If no appointment can be built, nothing is sent and any existing tagged appointments
            // are left as they are.
            if (TryCreateAppointment(a_appointmentStatusText, out var appointment))
            {
                // Turning the GUIDs into a list here also evaluates the deferred query from
                // GetAppointmentsToDeleteBeforeUpdate, against the appointment list as it is at
                // this moment.
                var oldAppointmentGuidList = a_appointmentsToDelete.Select(oldAppointment => oldAppointment.Guid).ToList();

                MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync UpdateMicrophoneUsageAppointment " +
                                                      $"Teamtext: {a_appointmentStatusText}");

                // When tagged appointments exist, one update call replaces them with the new
                // appointment; when there are none, the new appointment is set directly.
                if (oldAppointmentGuidList.Any())
                {
                    await MasterViewModel.Instance.Presence
                        .UpdateAppointmentsAsync(oldAppointmentGuidList, appointment);
                }
                else
                {
                    await MasterViewModel.Instance.Presence
                        .SetPresenceAsync(appointment, false);
                }
            }
        }

        /// <summary>
        /// Creates a new appointment for a microphone with a given display text
        /// </summary>
        /// <param name="a_teamText">the team text to display</param>
        /// <param name="a_appointment">output appointment if successful</param>
        /// <returns>true if success, otherwise false</returns>
        private bool TryCreateAppointment(string a_teamText, out AUPAppointment a_appointment)
        {
            // Fallback order: the pattern named by PatternName, then the default or first active
            // pattern for the standard booked status, then an appointment without a pattern that
            // carries only the booked status GUID. The method returns false only when all three
            // fail, which includes the case where no booked status GUID is known.
            a_appointment = null;

            // ATGuid.Empty is used when the system has no standard booked status; both
            // TryGetDefaultOrFirstActivePattern and the branch without a pattern below refuse that
            // value.
            var busyStatusGuid = MasterViewModel.Instance.UserPresence.SystemCaps.StdBookedStatus?.StatusGuid ??
                                 ATGuid.Empty;

            try
            {
                // The found pattern must also be of the concrete AUPAppointmentPattern type that
                // the constructor takes; a match of another type falls through to the next option.
                if (TryGetMicrophoneUsageSyncPattern(out var pattern)
                    && pattern is AUPAppointmentPattern microphoneUsageSyncPattern)
                {
                    // Each branch builds the validity period from the current time plus one
                    // minute.
                    a_appointment = new AUPAppointment(microphoneUsageSyncPattern,
                        AUPPeriod.NewPeriod(DateTime.Now.AddMinutes(1)));
                }
                else if (TryGetDefaultOrFirstActivePattern(out var busyPattern, busyStatusGuid)
                         && busyPattern is AUPAppointmentPattern busyAppointmentPattern)
                {
                    // the pattern will be created seperately for the appointment
                    a_appointment = new AUPAppointment(busyAppointmentPattern,
                        AUPPeriod.NewPeriod(DateTime.Now.AddMinutes(1)));
                }
                else
                {
                    MasterViewModel.Instance.Logger
                        .TRACE("MicrophoneUsageSync TryCreateAppointment Could not resolve 'MicSync'-Pattern or " +
                               "Any other existing 'Busy'-Pattern");
                    if (busyStatusGuid.IsEmptyGuid)
                    {
                        MasterViewModel.Instance.Logger.
                            TRACE("MicrophoneUsageSync TryCreateAppointment Could not resolve 'Busy' StatusGuid");
                    }
                    else
                    {
                        // no pattern found
                        a_appointment = new AUPAppointment
                        {
                            ValidityPeriod = AUPPeriod.NewPeriod(DateTime.Now.AddMinutes(1)),
                            StatusGuid = busyStatusGuid
                        };
                    }
                }

                // Setting OriginName is what lets the deletion and replacement lookups find this
                // appointment later; an appointment without the tag would never be removed by this
                // class.
                if (a_appointment != null)
                {
                    // we are the creator of that appointment
                    a_appointment.OriginName = OriginName;

                    a_appointment.Priority = AUPAppointmentPriority.CommCenter;

                    // A null or empty text leaves the appointment without team status text.
                    if (!string.IsNullOrEmpty(a_teamText))
                    {
                        a_appointment.SetData(new AUPTeamStatusText
                        {
                            Value = a_teamText,
                            Enabled = true
                        });
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged at trace level only and end in a false result with a null
                // appointment.
                MasterViewModel.Instance.Logger.TRACE(
                    $"MicrophoneUsageSync TryCreateAppointment Exception occured: {e}");
            }

            a_appointment = null;
            return false;
        }

        /// <summary>
        /// Entry point for callers outside the lock; code that already holds m_asyncLock calls
        /// RefreshAppointmentStatusNoLock directly instead of taking the lock a second time.
        /// </summary>
        internal async Task RefreshAppointmentStatus()
        {
            using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
            {
                await RefreshAppointmentStatusNoLock();
            }
        }

        /// <summary>
        /// Requires m_asyncLock to be held. It lists the active capture sessions, keeps those of
        /// active whitelisted processes, and then either deletes all tagged appointments or writes
        /// one appointment naming those processes. For example, active sessions from "recorder" and
        /// "dialer", both whitelisted without aliases, give a team text built from "Recorder,
        /// Dialer".
        /// </summary>
        private async Task RefreshAppointmentStatusNoLock()
        {
            MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync RefreshAppointmentStatus()");

            // After UnsubscribeFromEvents the enumerator is null, so a refresh that arrives late
            // from an event does nothing.
            if (m_MMDeviceEnumerator == null)
            {
                MasterViewModel.Instance.Logger
                    .TRACE("MicrophoneUsageSync RefreshAppointmentStatus(): m_MMDeviceEnumerator not initialized. Refresh cancelled.");
                return;
            }

            var currentAudioProcessesNames = GetCurrentAudioProcessesNames();
            var currentWhitelistedAudioProcessNames = FilterWhitelistedProcesses(currentAudioProcessesNames);

            // Zero matches deletes every tagged appointment, which is how the appointment goes
            // away once the last whitelisted session stops being active.
            if (currentWhitelistedAudioProcessNames.Count == 0)
            {
                MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync RefreshAppointmentStatus() - " +
                    "No running AudioSessions");
                await DeleteMicrophoneUsageAppointments();
            }
            else
            {
                MasterViewModel.Instance.Logger.TRACE($"MicrophoneUsageSync RefreshAppointmentStatus() - " +
                                                      $"{currentWhitelistedAudioProcessNames?.Count} running AudioSessions");

                // The resource string is used as a format string, with the comma-joined display
                // names as its only argument.
                var displayText = string.Format(XPhone.Properties.Resource.TeamStatusText_OnThePhoneWithDescription,
                    string.Join(", ", DisplayFormatProcessNames(currentWhitelistedAudioProcessNames)));

                var teamText = displayText;

                var appointmentsToDelete = await GetAppointmentsToDeleteBeforeUpdate();

                await UpdateMicrophoneUsageAppointment(teamText, appointmentsToDelete);
            }
        }

        /// <summary>
        /// Gets running audio sessions
        /// </summary>
        /// <returns></returns>
        private List<string> GetCurrentAudioProcessesNames()
        {
            // Collects one process name per active session across all active capture endpoints, so
            // the list can hold duplicates (one process recording on two microphones) and empty
            // strings for processes that could not be resolved; FilterWhitelistedProcesses
            // collapses the duplicates.
            List<string> currentAudioProcessNames = new List<string>();

            foreach (var MMDeviceToEnumerate in m_MMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture,
                DeviceState.Active))
            {
                if (MMDeviceToEnumerate == null)
                {
                    MasterViewModel.Instance.Logger.TRACE("MMDevice is null!");
                    continue;
                }

                NAudioSessionCollection audioSessions = MMDeviceToEnumerate.AudioSessionManager.Sessions;

                for (int j = 0; j < audioSessions.Count; j++)
                {
                    NAudioAudioSessionControl audioSession = audioSessions[j];

                    // Only sessions in the active state count; inactive and expired sessions are
                    // skipped.
                    if (audioSession.State == NAudio.CoreAudioApi.Interfaces.AudioSessionState.AudioSessionStateActive)
                    {
                        currentAudioProcessNames.Add(GetProcessName(audioSession));
                    }
                }
            }

            return currentAudioProcessNames;
        }

        /// <summary>
        /// Returns a case-insensitive set, so "Recorder" and "recorder" from two sessions give one
        /// entry; a name is kept only if its whitelist entry exists and is marked Active.
        /// </summary>
        private HashSet<string> FilterWhitelistedProcesses(List<string> audioSessionProcessNames)
        {
            var currentWhitelistedAudioProcessNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var currentProcessName in audioSessionProcessNames)
            {
                if (m_ProcessWhitelist.TryGetValue(currentProcessName, out var processEntry)
                    // NOTE: We need to actually check if the process is in the whitelist here,
                    // since session-entries may exist for "System Sounds".
                    && processEntry.Active)
                {
                    currentWhitelistedAudioProcessNames.Add(currentProcessName);
                }
            }

            return currentWhitelistedAudioProcessNames;
        }

        /// <summary>
        /// Maps each name to its whitelist alias when one is set and not blank, otherwise to the
        /// name with its first letter upper-cased, so "recorder" without an alias becomes
        /// "Recorder". Blank names pass through unchanged, and a null input gives an empty list.
        /// </summary>
        private IEnumerable<string> DisplayFormatProcessNames(
            IEnumerable<string> audioSessionProcessNames)
        {
            var displayList = new List<string>();
            if (audioSessionProcessNames == null)
            {
                return displayList;
            }

            foreach (var currentProcessName in audioSessionProcessNames)
            {
                if (m_ProcessWhitelist.TryGetValue(currentProcessName, out var processEntry)
                    && !string.IsNullOrWhiteSpace(processEntry.DisplayAlias))
                {
                    displayList.Add(processEntry.DisplayAlias);
                }
                else
                {
                    displayList.Add(string.IsNullOrWhiteSpace(currentProcessName)
                        ? currentProcessName
                        : char.ToUpperInvariant(currentProcessName[0]) + currentProcessName.Substring(1));
                }
            }

            return displayList;
        }

        /// <summary>
        /// Returns a deferred query rather than a list: the OriginName filter runs only when the
        /// result is enumerated, which UpdateMicrophoneUsageAppointment does right away.
        /// </summary>
        private async Task<IEnumerable<IAUPAppointment>> GetAppointmentsToDeleteBeforeUpdate()
        {
            // Get current appointments
            await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
            var appointmentsToDelete = MasterViewModel.Instance.Presence.Appointments.Where(appointment =>
                appointment.OriginName.Equals(OriginName, StringComparison.OrdinalIgnoreCase));
            return appointmentsToDelete;
        }

        /// <summary>
        /// Does nothing while an enumerator exists, so repeated calls never register the
        /// notification client twice; resubscribing needs UnsubscribeFromEvents first, as
        /// TryRecoverFromComError does.
        /// </summary>
        private void SubscribeToEvents()
        {
            MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync Subscribing to Events");

            if (m_MMDeviceEnumerator == null)
            {
                m_MMDeviceEnumerator = new MMDeviceEnumerator();
                MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync Subscribing DeviceEvents");
                // Registers this instance for endpoint notifications, which arrive through the
                // explicit interface methods at the end of the class.
                m_MMDeviceEnumerator.RegisterEndpointNotificationCallback(this);

                MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync Subscribing AudioSessionEvents");

                foreach (var MMDeviceToEnumurate in m_MMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture,
                    DeviceState.Active))
                {
                    try
                    {
                        MasterViewModel.Instance.Logger.TRACE($"MicrophoneUsageSync AudioEndpointDevice # " +
                                                              $"FriendlyName: \"{MMDeviceToEnumurate.FriendlyName}\" " +
                                                              $"DeviceFriendlyName: \"{MMDeviceToEnumurate.DeviceFriendlyName}\" " +
                                                              $"state:{MMDeviceToEnumurate.State}");
                        SubscribeToDevice(MMDeviceToEnumurate);
                    }
                    catch (Exception e)
                    {
                        MasterViewModel.Instance.Logger.ERROR(e);
                        // A failure on one device is logged, and the remaining devices are still
                        // subscribed.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes SubscribeToEvents: stops endpoint notifications, unsubscribes every capture
        /// device that is still active, then disposes whatever tracked devices remain (for example
        /// ones no longer active and therefore not enumerated) and clears the list.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync Unsubscribing to Events");

            if (m_MMDeviceEnumerator == null)
            {
                return;
            }

            m_MMDeviceEnumerator.UnregisterEndpointNotificationCallback(this);
            foreach (var MMDeviceToEnumurate in m_MMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture,
                DeviceState.Active))
            {
                try
                {
                    UnsubscribeFromDevice(MMDeviceToEnumurate);
                }
                catch (Exception e)
                {
                    MasterViewModel.Instance.Logger.ERROR(e);
                    continue;
                }
            }

            foreach (var captureDevice in m_captureDevices)
            {
                try
                {
                    captureDevice?.Dispose();
                }
                catch (Exception e)
                {
                    MasterViewModel.Instance.Logger.ERROR(e);
                }
            }

            m_captureDevices.Clear();

            // Setting the enumerator to null lets the next SubscribeToEvents create a new one, and
            // makes RefreshAppointmentStatusNoLock return early in the meantime.
            m_MMDeviceEnumerator = null;
        }

        /// <summary>
        /// Waits at most one second for the lock. If the lock cannot be taken or any step throws,
        /// the sync is shut down completely with CleanupAsync(false), which also drops the settings
        /// observer; otherwise tagged appointments are deleted, all subscriptions are rebuilt from
        /// a new enumerator, and the status is refreshed.
        /// </summary>
        private async Task TryRecoverFromComError()
        {
            MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync Trying to Recover From COM-Error. Will try to resubscribe to all events.");

            try
            {
                await Task.Run(async () =>
                {
                    var (lockHandle, lockAcquired) = await m_asyncLock.LockAsync(TimeSpan.FromSeconds(1))
                        .ContinueWithThreadPool(false);
                    try
                    {
                        if (!lockAcquired)
                        {
                            throw new TimeoutException("Operation has timed out.");
                        }

                        await DeleteMicrophoneUsageAppointments();

                        UnsubscribeFromEvents();
                        SubscribeToEvents();

                        await RefreshAppointmentStatusNoLock();
                    }
                    finally
                    {
                        // The finally block releases the handle on every path, including the
                        // timeout.
                        lockHandle.SafeDispose();
                    }
                });
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger
                    .ERROR("Failed to Recover From COM Exception. Shutting down sync. Message: " + e);
                await CleanupAsync(false);
            }
        }

        /// <summary>
        /// Registers a callback object on each existing session of the device, hooks new-session
        /// notifications, and only then adds the device to m_captureDevices; if any step throws,
        /// the device is not tracked.
        /// </summary>
        private void SubscribeToDevice(MMDevice a_device)
        {
            try
            {
                var audioSessions = a_device.AudioSessionManager.Sessions;

                for (int j = 0; j < audioSessions.Count; j++)
                {
                    var session = audioSessions[j];
                    var name = GetProcessName(session);

                    MasterViewModel.Instance.Logger.TRACE($@"MicrophoneUsageSync Session ProcessName: [{name
                    }] ProcessId: {session.GetProcessID} SessionName: ""{session.DisplayName}"" State: {session.State}");

                    session.RegisterEventClient(new MicrophoneUsageSyncAudioSessionCallbacks(session));
                }

                a_device.AudioSessionManager.OnSessionCreated += OnSessionCreated;

                m_captureDevices.Add(a_device);
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Resolves the ID through the enumerator and skips devices already tracked under that ID,
        /// so a repeated active-state notification does not hook the same device twice.
        /// </summary>
        private void SubscribeToDevice(string a_pwstrDeviceId)
        {
            try
            {
                var captureDeviceToAdd = m_MMDeviceEnumerator.GetDevice(a_pwstrDeviceId);
                if (captureDeviceToAdd == null)
                {
                    return;
                }

                if (!m_captureDevices.Exists(captureDevice => captureDevice.ID == captureDeviceToAdd.ID))
                {
                    SubscribeToDevice(captureDeviceToAdd);
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Unhooks the session callbacks and the new-session handler, then drops the tracked entry.
        /// The passed instance is disposed only when a tracked device with the same ID is found and
        /// removed.
        /// </summary>
        private void UnsubscribeFromDevice(MMDevice a_device)
        {
            try
            {
                NAudioAudioSessionManager sessionManager = a_device.AudioSessionManager;
                NAudioSessionCollection audioSessions = sessionManager.Sessions;

                for (int j = 0; j < audioSessions.Count; j++)
                {
                    audioSessions[j].UnRegisterEventClient(
                        new MicrophoneUsageSyncAudioSessionCallbacks(audioSessions[j]));
                }

                sessionManager.OnSessionCreated -= OnSessionCreated;

                // The listed device with the same ID is removed and disposed, together with the given instance.
                var storedDevice = m_captureDevices.Find(captureDevice => captureDevice.ID == a_device.ID);
                if (storedDevice != null && m_captureDevices.Remove(storedDevice))
                {
                    if (!ReferenceEquals(storedDevice, a_device))
                    {
                        storedDevice.Dispose();
                    }
                    a_device?.Dispose();
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        private void UnsubscribeFromDevice(string a_pwstrDeviceId)
        {
            try
            {
                // A device that is not tracked is left alone.
                var captureDeviceToRemove = m_MMDeviceEnumerator.GetDevice(a_pwstrDeviceId);
                if (captureDeviceToRemove == null)
                {
                    return;
                }

                // The lookup is by ID, and UnsubscribeFromDevice also removes the listed device by ID.
                if (m_captureDevices.Exists(captureDevice => captureDevice.ID == captureDeviceToRemove.ID))
                {
                    UnsubscribeFromDevice(captureDeviceToRemove);
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Runs for each new session on a watched device: the raw session interface is wrapped and,
        /// unless the session has already expired, given a callback object. As an async void
        /// handler it must catch everything itself; a COMException also starts
        /// TryRecoverFromComError.
        /// </summary>
        private async void OnSessionCreated(object a_sender, NAudio.CoreAudioApi.Interfaces.IAudioSessionControl a_newSession)
        {
            try
            {
                await Task.Run(() =>
                {
                    MicrophoneUsageSyncAudioSessionCallbacks sessionCallback = null;
                    NAudioAudioSessionControl audioSessionControlToSubscribe = null;

                    try
                    {
                        audioSessionControlToSubscribe = new NAudioAudioSessionControl(a_newSession);
                        MasterViewModel.Instance.Logger
                            .TRACE("MicrophoneUsageSync OnSessionCreated for Process: " +
                                   GetProcessName(audioSessionControlToSubscribe));

                        // It's possible that the session was closed before we subscribed, in which case we will now receive a
                        // session expired event that we would want to filter out. However, there is no need to subscribe
                        // to a session that is already closed. This is because whenever the expired event is received it
                        // contains enough information for the receiver to specify whether the closed session was one it
                        // was subscribed to (since all that's needed is the unique session ID).
                        if (audioSessionControlToSubscribe.State !=
                            NAudio.CoreAudioApi.Interfaces.AudioSessionState.AudioSessionStateExpired)
                        {
                            sessionCallback =
                                new MicrophoneUsageSyncAudioSessionCallbacks(audioSessionControlToSubscribe);
                            audioSessionControlToSubscribe.RegisterEventClient(sessionCallback);
                        }
                    }
                    catch (Exception)
                    {
                        // On failure the partly built objects are disposed before the exception is
                        // rethrown to the outer handlers.
                        sessionCallback?.SafeDispose();
                        sessionCallback = null;
                        audioSessionControlToSubscribe?.SafeDispose();
                        audioSessionControlToSubscribe = null;
                        throw;
                    }
                });
            }
            catch (COMException e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                await TryRecoverFromComError();
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Resolves the owning process from the session's process ID; if that fails, for example
        /// because the process has exited, the error is logged and an empty string is returned.
        /// </summary>
        private static string GetProcessName(NAudioAudioSessionControl a_sessionControl)
        {
            try
            {
                return Process.GetProcessById((int) a_sessionControl.GetProcessID).ProcessName;
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// The work is moved to the thread pool and done under the lock. A state containing Active
        /// subscribes the device, and disabled, unplugged or not present unsubscribes it; any other
        /// state changes no subscription. The refresh runs in every case.
        /// </summary>
        async void NAudioMMNotificationClient.OnDeviceStateChanged(string deviceId,
            DeviceState newState)
        {
            try
            {
                await Task.Run(async () =>
                {
                    using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                    {
                        MasterViewModel.Instance.Logger.TRACE(
                            $"MicrophoneUsageSync IMMNotificationClient.OnDeviceStateChanged deviceId: {deviceId} newState: {newState}");

                        if (newState.HasFlag(DeviceState.Active))
                        {
                            SubscribeToDevice(deviceId);
                        }
                        else if (newState.HasFlag(DeviceState.Disabled) ||
                                 newState.HasFlag(DeviceState.Unplugged) ||
                                 newState.HasFlag(DeviceState.NotPresent))
                        {
                            UnsubscribeFromDevice(deviceId);
                        }

                        await RefreshAppointmentStatusNoLock();
                    }
                });
            }
            catch (COMException e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                await TryRecoverFromComError();
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Subscribes the new device by ID (ignored if already tracked) and refreshes under the
        /// lock; a COMException leads to a resubscribe attempt, as in the other handlers.
        /// </summary>
        async void NAudioMMNotificationClient.OnDeviceAdded(string pwstrDeviceId)
        {
            try
            {
                await Task.Run(async () =>
                {
                    using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                    {
                        MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync IMMNotificationClient.OnDeviceAdded");

                        SubscribeToDevice(pwstrDeviceId);
                        await RefreshAppointmentStatusNoLock();
                    }
                });
            }
            catch (COMException e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                await TryRecoverFromComError();
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Unsubscribes and disposes the tracked device with this ID, then refreshes so that an
        /// appointment based on its sessions is updated or removed.
        /// </summary>
        async void NAudioMMNotificationClient.OnDeviceRemoved(string deviceId)
        {
            try
            {
                await Task.Run(async () =>
                {
                    using (await m_asyncLock.LockAsync().ContinueWithThreadPool(false))
                    {
                        MasterViewModel.Instance.Logger
                            .TRACE("MicrophoneUsageSync IMMNotificationClient.OnDeviceRemoved");

                        UnsubscribeFromDevice(deviceId);
                        await RefreshAppointmentStatusNoLock();
                    }
                });
            }
            catch (COMException e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                await TryRecoverFromComError();
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Required by the notification interface and left empty; sessions on every active capture
        /// endpoint are watched, not only on the default one.
        /// </summary>
        void NAudioMMNotificationClient.OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
        }

        /// <summary>
        /// Required by the interface and left empty, so changes to device properties do not trigger
        /// a refresh.
        /// </summary>
        void NAudioMMNotificationClient.OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
        }
    }
}
