namespace CALBEREL.Atlas.UserPresence
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.TPL;
    using Unity;

    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.UserPresence.CalendarSync;

    /// <summary>
    /// Works in one of two modes. The first constructor talks to the server through m_service with
    /// callbacks; the second goes through m_wrapper over the user service. Each constructor sets
    /// only one of the two, and the members below branch on which one is set.
    /// </summary>
    public sealed class AUPClient : IDisposable, IAUPClientCallbackContract
    {
        /// <summary>
        /// The service we are calling at AUPServer.
        /// </summary>
        private readonly ATContractWrapper<IAUPClientContract> m_service;

        /// <summary>
        /// The service we are calling at UserService.
        /// </summary>
        private readonly UserServiceToClientWrapper m_wrapper;

        /// <summary>
        /// The user we are authenticating.
        /// </summary>
        private readonly ATGuid? m_user;

        /// <summary>
        /// If true - on status changed event is enabled.
        /// </summary>
        private readonly bool m_enableStatusEvent;

        /// <summary>
        /// If true - on config changed event is enabled.
        /// </summary>
        private readonly bool m_enableConfigEvent;

        /// <summary>
        /// If true - IDisposable has been called.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// The system caps.
        /// </summary>
        private Task<AUPSystemCaps> m_systemCaps;

        /// <summary>
        /// The user caps.
        /// </summary>
        private Task<AUPUserCaps> m_userCaps;

        /// <summary>
        /// Reference counter: The auto-signed off. If the value is greater than 0: we are signed off and won't update the presence at the server.
        /// </summary>
        private int m_autoSingedOff = 0;

        #region AUPClient
        /// <summary>
        /// Initializes a new instance of the AUPClient class.
        /// This class is not threadsafe!
        /// </summary>
        /// <param name="a_unity">The unity container with IServerConnectionManager instance registered.</param>
        /// <param name="a_user">The user to use for authentication at AUPServer.</param>
        /// <param name="a_enableStatusEvent">If true: AUPServer can callback on the status changed event.</param>
        /// <param name="a_enableConfigEvent">If true: AUPServer can callback on the config changed event.</param>
        public AUPClient(IUnityContainer a_unity, ATGuid? a_user = null, bool a_enableStatusEvent = false, bool a_enableConfigEvent = false)
        {
            this.m_user = a_user;
            this.m_enableStatusEvent = a_enableStatusEvent;
            this.m_enableConfigEvent = a_enableConfigEvent;

            // Becomes true only once AutoAttach has attached against a connected service.
            this.IsAttached = false;
            this.IsUserServiceClient = false;

            // This instance is passed as the callback target. The handlers below re-attach after a
            // reconnect and reset state after a disconnect.
            this.m_service = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(a_unity, this);
            this.m_service.AutoThrowInterfaceError = true;
            this.m_service.OnDisconnected += this.m_service_OnDisconnected;
            this.m_service.OnConnected += this.m_service_OnConnected;
        }

        /// <summary>
        /// Initializes a new instance of the AUPClient class.
        /// This class is not threadsafe!
        /// </summary>
        /// <param name="a_service">The UserService instance to wrap to call the IAUPClientContract.</param>
        /// <param name="a_user">The user to use for authentication at AUPServer.</param>
        public AUPClient(ATContractWrapper<IAUPUserServiceContract> a_service, ATGuid? a_user = null)
        {
            this.IsUserServiceClient = true;

            this.m_user = a_user;
            // m_service stays null in this mode, so AutoAttach and Detach do nothing, and
            // Interface and UserLanguage use the wrapper.
            this.m_wrapper = new UserServiceToClientWrapper(a_service, a_user);

            // Events are always off in this mode. HasStatusChangedEvent and HasConfigChangedEvent
            // report false, and callbacks are ignored.
            this.m_enableStatusEvent = false;
            this.m_enableConfigEvent = false;

            // No attach step exists in this mode, so it counts as attached from the start.
            // IsConnected then depends only on the wrapper.
            this.IsAttached = true;
        }

        #endregion

        #region OnStatusChanged
        /// <summary>
        /// Occurs when the status has changed.
        /// Only valid if the client was build with a_enableStatusEvent=true.
        /// This event is useful if the configuration was changed on this or any other client or the status of this
        /// user has changed remotely. When this property changes, make sure to accept the user configuration changes.
        /// </summary>
        public event EventHandler OnStatusChanged;

        #endregion

        #region OnConfigChanged
        /// <summary>
        /// Occurs when the config has changed.
        /// Only valid if the client was build with a_enableConfigEvent=true.
        /// </summary>
        public event EventHandler OnConfigChanged;
        #endregion

        #region m_service_OnConnected
        void m_service_OnConnected(object sender, ATEventArg<bool> e)
        {
            // Re-attach the service
            if (this.m_enableStatusEvent)
            {
                // Re-attaching runs on the thread pool and exceptions are swallowed, because there
                // is no caller to report to. Without status events, attaching is left to the next
                // public call through AutoAttach.
                Task.Run(() =>
                {
                    try
                    {
                        // AutoAttach may already raise both events when it attaches. The explicit
                        // call below still delivers a status notification when AutoAttach did
                        // nothing (already attached or not connected), so subscribers can get it
                        // more than once.
                        this.AutoAttach();
                        ((IAUPClientCallbackContract)this).OnStatusChanged();
                    }
                    catch
                    {
                        // empty
                    }
                });
            }
        }
        #endregion

        #region m_service_OnDisconnected
        void m_service_OnDisconnected(object sender, ATEventArg<string> e)
        {
            // No server Detach here, because the connection is already gone. Only local state is
            // reset so the next AutoAttach attaches again.
            this.Detach(false);

            if (this.m_enableStatusEvent)
            {
                // Raised on the thread pool so subscribers learn the client went offline without
                // running inside the disconnect handler.
                Task.Run(() =>
                {
                    ((IAUPClientCallbackContract)this).OnStatusChanged();
                });
            }
        }
        #endregion

        #region IAUPClientCallbackContract.OnStatusChanged
        void IAUPClientCallbackContract.OnStatusChanged()
        {
            // Server callbacks also arrive here, so without the flag set at construction,
            // subscribers are never called.
            if (!this.m_enableStatusEvent)
            {
                return;
            }

            // From IAUPClientCallbackContract
            ATCSServices.SaveInvoke(this.OnStatusChanged, this, EventArgs.Empty);
        }
        #endregion

        #region IAUPClientCallbackContract.OnConfigChanged
        void IAUPClientCallbackContract.OnConfigChanged()
        {
            if (!this.m_enableConfigEvent)
            {
                return;
            }

            // From IAUPClientCallbackContract
            ATCSServices.SaveInvoke(this.OnConfigChanged, this, EventArgs.Empty);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Finalizes an instance of the AUPClient class.
        /// </summary>
        ~AUPClient()
        {
            // Finalizer path: no Detach, only SafeDispose with a_disposing false.
            this.Dispose(false);
        }

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/b1yfkh5e(VS.80).aspx for information on implementing Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        private void Dispose(bool a_disposing)
        {
            // Set first so AutoAttach returns early from now on and nothing re-attaches while
            // disposing.
            if (!this.m_disposed)
            {
                // Immediately set to disposed: Don't call Detach while the object is disposed.
                this.m_disposed = true;

                if (a_disposing)
                {
                    // Detach runs only from Dispose(), never from the finalizer, because it may
                    // make a remote call. Its failures are swallowed so that SafeDispose is always
                    // reached.
                    this.Detach(true);
                }

                ATCSServices.SafeDispose(this.m_service, a_disposing);
            }
        }
        #endregion

        #region Interface properties/methods
        #region IsAttached
        /// <summary>
        /// Gets A value indicating whether true if this instance is attached to the AUPServer.
        /// </summary>
        private bool IsAttached { get; set; }

        #endregion

        #region AutoAttach
        /// <summary>
        /// Called before we step into a public interface function to be sure the user (if 
        /// specified during construction) is logged-in.
        /// </summary>
        private void AutoAttach()
        {
            // A client built on the user service has no m_service and is treated as always
            // attached. After Dispose no re-attach happens, even from a callback arriving on
            // another thread.
            if (this.m_service == null || this.m_disposed)
            {
                return;
            }

            // While disconnected nothing is attached and IsAttached stays false, so the first call
            // after reconnecting attaches.
            if (!this.IsAttached && this.m_service.IsConnected)
            {
                // Direct call - avoid auto-login-logic!
                this.m_service.Interface.Attach(this.User, this.m_enableStatusEvent, this.m_enableConfigEvent);
                // Set only after Attach returns. If Attach throws, IsAttached stays false, the
                // exception reaches the caller, and the next call tries again.
                this.IsAttached = true;

                // IsConnected calls AutoAttach again, which returns at once because IsAttached is
                // already true. Config is raised before status, so listeners can reload the
                // configuration first.
                if (this.IsConnected)
                {
                    ((IAUPClientCallbackContract)this).OnConfigChanged();
                    ((IAUPClientCallbackContract)this).OnStatusChanged();
                }
            }
        }
        #endregion

        #region Detach
        void Detach(bool a_serverDetach)
        {
            // Nothing to detach for a client built on the user service, and IsAttached stays true.
            if (this.m_service == null)
            {
                return;
            }

            // Local state is reset whether or not the server call below is made or succeeds.
            // Clearing m_userCaps forces a reload after re-attach. System caps are kept across
            // reconnects. Resetting the auto-signed-off flag makes AutoSignedOff read false, and a
            // later true sends AddAutoSignedOff again.
            this.IsAttached = false;
            this.m_userCaps = null;
            this.m_autoSingedOff = 0;

            try
            {
                if (a_serverDetach &&
                    this.m_service != null && this.m_service.IsConnected)
                {
                    // Direct call - avoid auto-login-logic!
                    this.m_service.Interface.Detach();
                }
            }
            catch
            {
                // empty
            }
        }
        #endregion

        #region Interface
        private IAUPClientContract Interface
        {
            get
            {
                if (this.m_service != null)
                {
                    return this.m_service.Interface;
                }

                if (this.m_wrapper != null)
                {
                    return this.m_wrapper;
                }

                // Reached only when neither a service nor a wrapper is set.
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region UserLanguage
        private CultureInfo UserLanguage
        {
            get
            {
                if (this.m_service != null)
                {
                    return this.m_service.UserLanguage;
                }

                if (this.m_wrapper != null)
                {
                    return this.m_wrapper.UserLanguage;
                }

                // Falls back to the current resource culture when neither source is set.
                return ATResourceServices.CurrentResourceCultureInfo;
            }
        }
        #endregion

        #region IsUserServiceClient
        /// <summary>
        /// Gets a value indicating whether if this is an instance to simulate AUPClient for a different user.
        /// </summary>
        public bool IsUserServiceClient { get; private set; }
        #endregion

        #region IsConnected
        /// <summary>
        /// Gets a value indicating whether true if the client is currently connected to AUPServer and authenticated.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    this.AutoAttach();
                    // Reading this property can make a remote Attach call and raise both events.
                    // Any exception makes it return false.
                    return this.IsAttached && (                                     // attached?
                        (this.m_service != null && this.m_service.IsConnected) ||   // server connection OR
                        (this.m_wrapper != null && this.m_wrapper.IsConnected));    // user service
                }
                catch
                {
                    // empty
                }

                return false;
            }
        }
        #endregion

        #region HasStatusChangedEvent
        /// <summary>
        /// Gets a value indicating whether true if the OnStatusChanged event is available (the
        /// AUPClient() was build with a_enableStatusEvent = true).
        /// </summary>
        public bool HasStatusChangedEvent
        {
            get { return this.m_enableStatusEvent; }
        }
        #endregion

        #region HasConfigChangedEvent
        /// <summary>
        /// Gets a value indicating whether true if the OnConfigChanged event is available (the
        /// AUPClient() was build with a_enableConfigEvent = true).
        /// </summary>
        public bool HasConfigChangedEvent
        {
            get { return this.m_enableConfigEvent; }
        }
        #endregion

        #region User
        /// <summary>
        /// Gets the user the presence is used for - might not be valid if the client was initialized as anonymous client.
        /// </summary>
        public ATGuid User
        {
            get
            {
                try
                {
                    // An explicit user always wins. An anonymous client takes the identity of the
                    // live connection, and ATGuid.Empty is returned when it is not connected or
                    // the lookup throws.
                    if (this.m_user != null)
                    {
                        return this.m_user.Value;
                    }

                    if (this.m_service != null && this.m_service.IsConnected)
                    {
                        return this.m_service.UserInfo.Guid;
                    }
                }
                catch
                {
                    // empty
                }

                return ATGuid.Empty;
            }
        }
        #endregion

        #region SystemCaps
        /// <summary>
        /// Gets the system caps (non-modifiable).
        /// </summary>
        public AUPSystemCaps SystemCaps
        {
            get
            {
                // Shares its cache with InitCapsAsync. If that method left a pending task here,
                // reading Result blocks until it finishes, and a faulted task throws an
                // AggregateException.
                Task<AUPSystemCaps> task = this.m_systemCaps;

                if (task == null)
                {
                    // Fetched synchronously on the calling thread. Task.FromResult only wraps the
                    // value so it fits the field used by the async path.
                    task = Task.FromResult(this.Interface.GetSystemCaps());

                    // A null result is not cached, so the next read asks the server again.
                    if (task.Result == null)
                    {
                        // Connection lost.
                        return null;
                    }

                    // Make it readonly!
                    AUPAppointmentStatusCollection.SetReadonly(task.Result.StatusList);

                    this.m_systemCaps = task;
                }

                return task.Result;
            }
        }
        #endregion

        #region UserCaps
        /// <summary>
        /// Gets the user caps (non-modifiable).
        /// </summary>
        public AUPUserCaps UserCaps
        {
            get
            {
                // Server connection might have been lost, so let's ensure we got the infos.
                this.AutoAttach();

                Task<AUPUserCaps> task = this.m_userCaps;

                if (task == null)
                {
                    task = Task.FromResult(this.Interface.GetUserCaps());

                    if (task.Result == null)
                    {
                        // Connection lost.
                        return null;
                    }

                    // Make it readonly!
                    AUPAppointmentStatusCollection.SetReadonly(task.Result.StatusList);

                    this.m_userCaps = task;
                }

                return task.Result;
            }
        }
        #endregion

        #region UserConfig
        /// <summary>
        /// Gets or sets the user config.
        /// </summary>
        public AUPUserConfig UserConfig
        {
            get
            {
                this.AutoAttach();
                return this.Interface.GetUserConfig();
            }

            set 
            {
                this.AutoAttach();
                this.Interface.SetUserConfig(value);
            }
        }
        #endregion

        #region InitCapsAsync
        /// <summary>
        /// Loads caps as async task.
        /// </summary>
        /// <param name="a_reset">If true: Enforce reloading UserCaps.</param>
        /// <returns>The awaitable task.</returns>
        public async Task InitCapsAsync(bool a_reset = false)
        {
            // Only user caps are reset. System caps, once loaded, are kept.
            if (a_reset)
            {
                this.m_userCaps = null;
            }

            Task<AUPSystemCaps> systemCaps = this.m_systemCaps;

            if (systemCaps == null)
            {
                // GetSystemCaps is synchronous, so it is run on the thread pool to make it
                // awaitable alongside the user caps.
                systemCaps = Task.Run<AUPSystemCaps>(delegate()
                {
                    AUPSystemCaps result = this.Interface.GetSystemCaps();

                    if (result != null)
                    {
                        // Make it readonly!
                        AUPAppointmentStatusCollection.SetReadonly(result.StatusList);
                    }

                    return result;
                });

                this.m_systemCaps = systemCaps;
            }

            Task<AUPUserCaps> userCaps = this.m_userCaps;

            if (userCaps == null)
            {
                // OnlyOnRanToCompletion cancels this continuation when the fetch faults or is
                // canceled. Task.WhenAll then reports cancellation, so the server's exception is
                // not what the caller sees unless the system caps fetch also faulted.
                userCaps = this.Interface.GetUserCapsAsync().ContinueWith(task =>
                {
                    // Make it readonly!
                    AUPAppointmentStatusCollection.SetReadonly(task.Result.StatusList);

                    return task.Result;
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                this.m_userCaps = userCaps;
            }

            try
            {
                await Task.WhenAll(systemCaps, userCaps).ContinueWithThreadPool(false);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Cached tasks that did not finish successfully are dropped so the next call
                // fetches again. The check against the field leaves alone a task that was replaced
                // in the meantime, for example by a later call with a_reset or by Detach clearing
                // m_userCaps.
                if(systemCaps == this.m_systemCaps && systemCaps.Status != TaskStatus.RanToCompletion)
                {
                    this.m_systemCaps = null;
                }

                if (userCaps == this.m_userCaps && userCaps.Status != TaskStatus.RanToCompletion)
                {
                    this.m_userCaps = null;
                }
            }
        }
        #endregion

        #region AppointmentPatterns
        /// <summary>
        /// Gets or sets all appointment patterns.
        /// This collection should not be too large.
        /// If this contract is too slow use GetAppointmentPattern(ATGuid) to get a single pattern.
        /// </summary>
        public AUPAppointmentPatternCollection AppointmentPatterns 
        {
            get
            {
                this.AutoAttach();
                return this.Interface.AppointmentPatterns;
            }

            set
            {
                this.AutoAttach();
                this.Interface.AppointmentPatterns = value;
            }
        }
        #endregion

        #region SetAppointmentPatterns
        /// <summary>
        /// Replaces all appointment patterns.
        /// </summary>
        /// <param name="a_orderedPatternCollection">The ordered pattern collection: make sure there is at least one pattern for each status.</param>
        /// <param name="a_optimzed">If false: No optimization (just calls)SetAppointmentPatterns.</param>
        public void SetAppointmentPatterns(IReadOnlyList<AUPAppointmentPattern> a_orderedPatternCollection, bool a_optimzed = true)
        {
            if (a_orderedPatternCollection == null)
            {
                throw new ArgumentNullException(nameof(a_orderedPatternCollection));
            }

            this.AutoAttach();

            if (!a_optimzed)
            {
                // The unoptimized call sends no order list and every pattern in full.
                this.Interface.SetAppointmentPatterns(null, a_orderedPatternCollection.ToList());
                return;
            }

            // Every pattern's guid is sent in list order, dirty or not, so the server gets the
            // complete order. Only dirty patterns are sent in full. Example: 5 patterns with 2
            // dirty send 5 guids and 2 patterns. A change on a pattern whose IsDirty is false is
            // not sent.
            List<ATGuid> listTotalOrder = a_orderedPatternCollection.Select(x => x.AppointmentPatternGuid).ToList();
            List<AUPAppointmentPattern> listChanges = a_orderedPatternCollection.Where(x => x.IsDirty).ToList();
            this.Interface.SetAppointmentPatterns(listTotalOrder, listChanges);
        }
        #endregion

        #region AddAppointmentPattern
        /// <summary>
        /// Adds a appointment pattern.
        /// </summary>
        /// <param name="a_pattern">The pattern to add.</param>
        public void AddAppointmentPattern(AUPAppointmentPattern a_pattern)
        {
            if (a_pattern == null)
            {
                throw new ArgumentNullException(nameof(a_pattern));
            }

            this.AutoAttach();
            this.Interface.AddAppointmentPattern(a_pattern);
        }
        #endregion

        #region UpdateAppointmentPattern
        /// <summary>
        /// Updates a appointment pattern.
        /// </summary>
        /// <param name="a_pattern">The pattern to update.</param>
        public void UpdateAppointmentPattern(AUPAppointmentPattern a_pattern)
        {
            if (a_pattern == null)
            {
                throw new ArgumentNullException(nameof(a_pattern));
            }

            this.AutoAttach();
            this.Interface.UpdateAppointmentPattern(a_pattern);
        }
        #endregion

        #region DeleteAppointmentPattern
        /// <summary>
        /// Deletes a appointment pattern.
        /// Ensure there is no default pattern referencing this if you delete patterns.
        /// </summary>
        /// <param name="a_pattern">The pattern to delete.</param>
        public void DeleteAppointmentPattern(IAUPAppointmentPattern a_pattern)
        {
            if (a_pattern == null)
            {
                throw new ArgumentNullException(nameof(a_pattern));
            }

            this.AutoAttach();
            this.Interface.DeleteAppointmentPattern(a_pattern.Guid);
        }
        #endregion

        #region GetDefaultAppointmentPattern
        /// <summary>
        /// Returns the default appointment pattern or null.
        /// </summary>
        /// <param name="a_status">The default appointment pattern status.</param>
        /// <param name="a_patterns">May be null: The collection to search.</param>
        /// <returns>The default pattern or null.</returns>
        public AUPAppointmentPattern GetDefaultAppointmentPattern(AUPAppointmentStatus a_status, AUPAppointmentPatternCollection a_patterns = null)
        {
            if (a_status == null)
            {
                throw new ArgumentNullException(nameof(a_status));
            }

            this.AutoAttach();
            ATGuid patternGuid = this.Interface.GetDefaultAppointmentPattern(a_status.StatusGuid);
            AUPAppointmentPattern pattern = null;

            if(a_patterns != null)
            {
                // The caller's collection is searched first to save a round trip. A pattern
                // fetched from the server is added to it, so the passed collection is changed.
                pattern = a_patterns[patternGuid];
            }

            if(pattern == null)
            {
                pattern = this.Interface.GetAppointmentPattern(patternGuid);

                if(pattern != null && a_patterns != null)
                {
                    a_patterns.Add(pattern);
                }
            }

            return pattern;
        }
        #endregion

        #region SetDefaultAppointmentPattern
        /// <summary>
        /// Sets the default appointment pattern.
        /// This function may change the appointment if the new default appointment is updated!
        /// </summary>
        /// <param name="a_status">The default appointment pattern status.</param>
        /// <param name="a_pattern">The pattern refering to the status.</param>
        public void SetDefaultAppointmentPattern(AUPAppointmentStatus a_status, AUPAppointmentPattern a_pattern)
        {
            if (a_status == null)
            {
                throw new ArgumentNullException(nameof(a_status));
            }

            if (a_pattern == null)
            {
                throw new ArgumentNullException(nameof(a_pattern));
            }

            this.AutoAttach();
            this.Interface.SetDefaultAppointmentPattern(a_status.StatusGuid, a_pattern.AppointmentPatternGuid);
        }
        #endregion

        #region CurrentAppointment
        /// <summary>
        /// Gets the current appointment.
        /// </summary>
        public AUPAppointment CurrentAppointment
        {
            get
            {
                this.AutoAttach();
                return this.Interface.GetCurrentAppointment();
            }
        }
        #endregion

        #region Appointments
        /// <summary>
        /// Gets all appointments.
        /// </summary>
        public AUPAppointmentCollection Appointments
        {
            get
            {
                this.AutoAttach();
                return this.Interface.GetAppointments();
            }
        }
        #endregion

        #region RequestVerifiedReturn
        /// <summary>
        /// An empty guid from the server means nothing was created, so null is returned. If the
        /// server kept the caller's guid, the caller's own object is returned without a round trip,
        /// holding what was sent rather than any server-side change. Otherwise the appointment is
        /// fetched and may be null if it was deleted in the meantime.
        /// </summary>
        private AUPAppointment RequestVerifiedReturn(AUPAppointment a_appointment, ATGuid a_guidNewAppointment)
        {
            if(a_guidNewAppointment == ATGuid.EmptyGuid())
            {
                return null;
            }

            if (a_appointment != null && a_guidNewAppointment == a_appointment.AppointmentGuid)
            {
                return a_appointment;
            }

            return this.Interface.GetAppointment(a_guidNewAppointment);
        }
        #endregion

        #region AddAppointment
        /// <summary>
        /// Adds a complete appointment.
        /// </summary>
        /// <param name="a_appointment">The appointment to add.</param>
        /// <param name="a_flags">The appointment add flags.</param>
        /// <param name="a_autoDelete">If true the appointment is deleted on disconnect.</param>
        /// <param name="a_requestVerifiedReturn">
        /// Pass true if you want to call VerifyAppointment() as a service function put only
        /// one Add/Update request to the server. Result is the created appointment - or null if the 
        /// connection was lost (no server acknowledge!). Remote script may execute, but the appointment 
        /// may have beed deleted again in the mean-time.
        /// </param>
        /// <returns>The added appointment if a_requestVerifiedReturn is true.</returns>
        public AUPAppointment AddAppointment(AUPAppointment a_appointment, AUPAddAppointmentFlags a_flags = AUPAddAppointmentFlags.Default, bool a_autoDelete = false, bool a_requestVerifiedReturn = false)
        {
            if (a_appointment == null)
            {
                throw new ArgumentNullException(nameof(a_appointment));
            }

            this.AutoAttach();
            ATGuid guid = this.Interface.AddAppointment(a_appointment, a_flags, a_autoDelete);

            if (a_requestVerifiedReturn)
            {
                return this.RequestVerifiedReturn(a_appointment, guid);
            }

            return null;
        }
        #endregion

        #region AddAppointment(Pattern)
        /// <summary>
        /// Adds a appointment to set the presence based on a pattern.
        /// </summary>
        /// <param name="a_pattern">The pattern to use.</param>
        /// <param name="a_period">The time to use for this appointment.</param>
        /// <param name="a_flags">The appointment add flags.</param>
        /// <param name="a_autoDelete">If true the appointment is deleted on disconnect.</param>
        /// <param name="a_requestVerifiedReturn">
        /// Pass true if you want to call VerifyAppointment() as a service function put only
        /// one Add/Update request to the server. Result is the created appointment - or null if the 
        /// connection was lost (no server acknowledge!). Remote script may execute, but the appointment 
        /// may have beed deleted again in the mean-time.
        /// </param>
        /// <returns>The added appointment if a_requestVerifiedReturn is true.</returns>
        public AUPAppointment AddAppointment(AUPAppointmentPattern a_pattern, AUPPeriod a_period = null, AUPAddAppointmentFlags a_flags = AUPAddAppointmentFlags.Default, bool a_autoDelete = false, bool a_requestVerifiedReturn = false)
        {
            if (a_pattern == null)
            {
                throw new ArgumentNullException(nameof(a_pattern));
            }

            if (a_period == null)
            {
                // A null period becomes an unlimited one.
                a_period = AUPPeriod.NewPeriodUnlimited;
            }

            this.AutoAttach();
            ATGuid guid = this.Interface.AddAppointment(a_pattern.AppointmentPatternGuid, a_period, a_flags, a_autoDelete);

            if(a_requestVerifiedReturn)
            {
                // No local appointment exists for the pattern and status overloads, so the result
                // always comes from the server.
                return this.RequestVerifiedReturn(null, guid);
            }

            return null;
        }
        #endregion

        #region AddAppointment(Status)
        /// <summary>
        /// Adds a appointment to set the presence for a status.
        /// </summary>
        /// <param name="a_status">The status.</param>
        /// <param name="a_period">The time to use for this appointment.</param>
        /// <param name="a_flags">The appointment add flags.</param>
        /// <param name="a_autoDelete">If true the appointment is deleted on disconnect.</param>
        /// <param name="a_requestVerifiedReturn">
        /// Pass true if you want to call VerifyAppointment() as a service function put only
        /// one Add/Update request to the server. Result is the created appointment - or null if the 
        /// connection was lost (no server acknowledge!). Remote script may execute, but the appointment 
        /// may have beed deleted again in the mean-time.
        /// </param>
        /// <returns>The added appointment if a_requestVerifiedReturn is true.</returns>
        public AUPAppointment AddAppointment(AUPAppointmentStatus a_status, AUPPeriod a_period = null, AUPAddAppointmentFlags a_flags = AUPAddAppointmentFlags.Default, bool a_autoDelete = false, bool a_requestVerifiedReturn = false)
        {
            if(a_status == null)
            {
                throw new ArgumentNullException(nameof(a_status));
            }

            if (a_period == null)
            {
                a_period = AUPPeriod.NewPeriodUnlimited;
            }

            this.AutoAttach();
            // A status is added through AddWellknownAppointment, not through a pattern.
            ATGuid guid = this.Interface.AddWellknownAppointment(a_status.StatusGuid, a_period, a_flags, a_autoDelete);

            if (a_requestVerifiedReturn)
            {
                return this.RequestVerifiedReturn(null, guid);
            }

            return null;
        }
        #endregion

        #region UpdateAppointment
        /// <summary>
        /// Updates the appointment.
        /// </summary>
        /// <param name="a_appointment">The appointment request.</param>
        public void UpdateAppointment(AUPAppointment a_appointment)
        {
            if (a_appointment == null)
            {
                throw new ArgumentNullException(nameof(a_appointment));
            }

            this.AutoAttach();
            this.Interface.UpdateAppointment(a_appointment);
        }
        #endregion

        #region UpdateAppointments
        /// <summary>
        /// Updates multiple appointment.
        /// </summary>
        /// <param name="a_delete">The appointments to delete.</param>
        /// <param name="a_addOrUpdate">The appointments to add or update.</param>
        public void UpdateAppointments(List<ATGuid> a_delete, List<AUPAppointment> a_addOrUpdate)
        {
            if(a_delete == null)
            {
                // Null lists become empty ones, so the server always receives two lists. With both
                // null, the call is still made with two empty lists.
                a_delete = new List<ATGuid>();
            }

            if(a_addOrUpdate == null)
            {
                a_addOrUpdate = new List<AUPAppointment>();
            }

            this.AutoAttach();
            this.Interface.UpdateAppointments(a_delete, a_addOrUpdate);
        }
        #endregion
        
        #region UpdateAppointments
        /// <summary>
        /// Updates multiple appointment.
        /// </summary>
        public void UpdateAppointments2(CalendarAppointmentListData a_calendarAppointmentListData)
        {
            this.AutoAttach();
            this.Interface.UpdateAppointments2(a_calendarAppointmentListData);
        }
        #endregion

        #region DeleteAppointment
        /// <summary>
        /// Deletes a appointment.
        /// </summary>
        /// <param name="a_appointment">The appointment to delete.</param>
        public void DeleteAppointment(IAUPAppointment a_appointment)
        {
            if (a_appointment == null)
            {
                throw new ArgumentNullException(nameof(a_appointment));
            }

            this.AutoAttach();
            this.Interface.DeleteAppointment(a_appointment.Guid);
        }
        #endregion
        
        #region DeleteAllAppointments
        /// <summary>
        /// Deletes all appointments.
        /// </summary>
        public void DeleteAllAppointments()
        {
            this.AutoAttach();
            this.Interface.DeleteAllAppointments();
        }
        #endregion

        #region DeleteCurrentAppointments
        /// <summary>
        /// Deletes the current appointment.
        /// </summary>
        /// <param name="a_flags">The flags for deletion.</param>
        public void DeleteCurrentAppointments(AUPAddAppointmentFlags a_flags = AUPAddAppointmentFlags.Default)
        {
            this.AutoAttach();
            this.Interface.DeleteCurrentAppointments(a_flags);
        }
        #endregion

        #region GetCurrentAppointmentData
        /// <summary>
        /// Gets the current appointment data.
        /// </summary>
        /// <param name="a_identifier">The identifier for the appointment data to fetch.</param>
        /// <returns>The appointment data.</returns>
        public AUPAppointmentData GetCurrentAppointmentData(string a_identifier)
        {
            if (a_identifier == null)
            {
                throw new ArgumentNullException(nameof(a_identifier));
            }
            this.AutoAttach();
            return this.Interface.GetCurrentAppointmentData(a_identifier);
        }
        #endregion

        #region SetCurrentAppointmentData
        /// <summary>
        /// Sets the appointment data.
        /// </summary>
        /// <param name="a_data">The appointment data.</param>
        public void SetCurrentAppointmentData(AUPAppointmentData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            this.AutoAttach();
            this.Interface.SetCurrentAppointmentData(a_data);
        }
        #endregion

        #region GetCurrentAppointmentInfo
        /// <summary>
        /// Gets the current appointment info.
        /// </summary>
        /// <param name="a_language">
        /// The language to use. Sended to the server for translation As the server does not know this
        /// translation, it is sended as received, so the client must present an AUPAppointmentInfo
        /// for the current presence at all time, even if no appointment was set.
        /// </param>
        /// <returns>The appointment info.</returns>
        public AUPAppointmentInfo GetCurrentAppointmentInfo(CultureInfo a_language = null)
        {
            if(a_language == null)
            {
                a_language = this.UserLanguage;
            }

            this.AutoAttach();
            // Only the two-letter language code is sent. For example, a de-DE culture sends "de".
            return this.Interface.GetCurrentAppointmentInfo(a_language.TwoLetterISOLanguageName);
        }
        #endregion

        #region GetNextAppointmentInfo
        /// <summary>
        /// Gets the next appointment info.
        /// </summary>
        /// <param name="a_language">
        /// The language to use. Sended to the server for translation As the server does not know this
        /// translation, it is sended as received, so the client must present an AUPAppointmentInfo
        /// for the current presence at all time, even if no appointment was set.
        /// </param>
        /// <returns>The appointment info.</returns>
        public AUPAppointmentInfo GetNextAppointmentInfo(CultureInfo a_language = null)
        {
            if (a_language == null)
            {
                a_language = this.UserLanguage;
            }

            this.AutoAttach();
            return this.Interface.GetNextAppointmentInfo(a_language.TwoLetterISOLanguageName);
        }
        #endregion

        #region GetAppointmentInfo
        /// <summary>
        /// Gets the appointment info for a time.
        /// </summary>
        /// <param name="a_dateTime">The time to check (UTC).</param>
        /// <param name="a_language">
        /// The language to use. Sended to the server for translation As the server does not know this
        /// translation, it is sended as received, so the client must present an AUPAppointmentInfo
        /// for the current presence at all time, even if no appointment was set.
        /// </param>
        /// <returns>The appointment info.</returns>
        public AUPAppointmentInfo GetAppointmentInfo(DateTime a_dateTime, CultureInfo a_language = null)
        {
            if (a_language == null)
            {
                a_language = this.UserLanguage;
            }

            this.AutoAttach();
            return this.Interface.GetAppointmentInfo(a_dateTime, a_language.TwoLetterISOLanguageName);
        }
        #endregion

        #region GetEmptyAppointmentInfo
        /// <summary>
        /// Returns the empty AUPAppointmentInfo.
        /// This is used if no current appointment was set and no default pattern was set.
        /// </summary>
        /// <param name="a_language">The target language.</param>
        /// <returns>The form.</returns>
        public AUPAppointmentInfo GetEmptyAppointmentInfo(CultureInfo a_language = null)
        {
            if (a_language == null)
            {
                a_language = this.UserLanguage;
            }

            // Built locally from the standard signed-off status. No AutoAttach is done here, but
            // SystemCaps may load from the server on first use and is cached afterwards. The team
            // text reuses the status name, and the timestamp is the current UTC time.
            return new AUPAppointmentInfo(new Hashtable
            {
                { "STATUS_GUID", this.SystemCaps.StdSignedOffStatus.StatusGuid },
                { "STATUS_ICONID", (int)this.SystemCaps.StdSignedOffStatus.IconId },
                { "STATUS_NAME", this.SystemCaps.StdSignedOffStatus.Name },
                { "APPOINTMENT_TEXT_TEAM", this.SystemCaps.StdSignedOffStatus.Name },
                { "APPOINTMENT_PERIOD", AUPPeriod.NewPeriodUnlimited },
                { "STATUS_FLAGS", AUPStatusFlags.DefaultSignedOff },
            }, DateTime.UtcNow, a_language.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Returns the offline AUPAppointmentInfo.
        /// </summary>
        /// <param name="a_offlineStatusMessage">The translated presence message (may be null = "Offline").</param>
        /// <param name="a_language">The target language.</param>
        /// <returns>The form.</returns>
        public static AUPAppointmentInfo GetOfflineAppointmentInfo(string a_offlineStatusMessage, CultureInfo a_language = null)
        {
            // Static, so no client language exists and the current resource culture is used.
            if (a_language == null)
            {
                a_language = ATResourceServices.CurrentResourceCultureInfo;
            }

            if(a_offlineStatusMessage == null)
            {
                // Used as given, without translation.
                a_offlineStatusMessage = "Offline";
            }

            // An empty status guid, icon 0 and empty flags mark this as not belonging to any
            // status of the system caps.
            return new AUPAppointmentInfo(new Hashtable
            {
                { "STATUS_GUID", ATGuid.Empty },
                { "STATUS_ICONID", 0 },
                { "STATUS_NAME", a_offlineStatusMessage },
                { "APPOINTMENT_TEXT_TEAM", a_offlineStatusMessage },
                { "APPOINTMENT_PERIOD", AUPPeriod.NewPeriodUnlimited },
                { "STATUS_FLAGS", AUPStatusFlags.Empty },
            }, DateTime.UtcNow, a_language.TwoLetterISOLanguageName);
        }
        #endregion

        #region AutoSignedOff
        /// <summary>
        /// Gets or sets a value indicating whether if true: Server changes will be ignored and this client will delete
        /// own appointments on dispose/detach.
        /// This only works if there are currently no appointments created by this client.
        /// </summary>
        public bool AutoSignedOff
        { 
            get
            {
                // True only while the flag is exactly 1. Detach resets it to 0.
                return this.m_autoSingedOff == 1;
            }

            set
            {
                // Holds the value to restore on failure. It is set only after enabling has
                // switched the flag from 0 to 1, so a failing AddAutoSignedOff puts it back to 0.
                // On the disable path it stays null, so after a failing RemoveAutoSignedOff the
                // flag stays 0.
                int? ready = null;

                // Every exception is swallowed here, including one from AutoAttach, so setting
                // this property never throws.
                try
                {
                    this.AutoAttach();

                    if (value == true)
                    {
                        // Enable:
                        // 1. Only if not already enabled!
                        // 2. Remember to reset!
                        if(Interlocked.CompareExchange(ref this.m_autoSingedOff, 1, 0) != 0)
                        {
                            return;
                        }

                        // From here a failure restores 0.
                        ready = 0;
                        this.Interface.AddAutoSignedOff();
                    }
                    else
                    {
                        // Disable:
                        if (Interlocked.CompareExchange(ref this.m_autoSingedOff, 0, 1) != 1)
                        {
                            return;
                        }

                        // The setter always passes false, so it never signs off. Only
                        // ResetAutoSignedOff(true) asks the server to sign off.
                        this.Interface.RemoveAutoSignedOff(false);
                    }
                }
                catch
                {
                    if(ready != null)
                    {
                        this.m_autoSingedOff = ready.Value;
                    }
                }
            }
        }
        #endregion

        #region ResetAutoSignedOff
        /// <summary>
        /// Resets a previous True call to AutoSignedOff.
        /// Only required if you want to disable the sign off behavior.
        /// </summary>
        /// <param name="a_doSignOff">If true: We do not restore settings prior this client, but do sign off.</param>
        /// <param name="a_throw">If true: Exceptions are thrown.</param>
        public void ResetAutoSignedOff(bool a_doSignOff, bool a_throw = true)
        {
            try
            {
                this.AutoAttach();

                // The flag is cleared before the server call and is not restored if
                // RemoveAutoSignedOff throws. With a_throw false, AutoAttach failures are
                // swallowed as well.
                if (Interlocked.CompareExchange(ref this.m_autoSingedOff, 0, 1) == 1)
                {
                    this.Interface.RemoveAutoSignedOff(a_doSignOff);
                }
            }
            catch
            {
                if(a_throw)
                {
                    throw;
                }
            }
        }
        #endregion

        #region ValidateAppointment
        /// <summary>
        /// Returns true if the provided AUPAppointment refers to a valid appointment for the user (e.g. it was not deleted on the server).
        /// </summary>
        /// <param name="a_appointment">The appointment to check.</param>
        /// <returns>True on success.</returns>
        public bool ValidateAppointment(AUPAppointment a_appointment)
        {
            if (a_appointment == null)
            {
                return false;
            }

            try
            {
                this.AutoAttach();
                // A null server result makes the comparison false. Any exception also gives false,
                // so a lost connection looks the same as a deleted appointment.
                return this.Interface.GetAppointment(a_appointment.Guid)?.Guid == a_appointment.Guid;
            }
            catch
            {
                // empty
            }

            return false;
        }
        #endregion
        
        #region ExchangePresenceInfo
        /// <summary>
        /// This is a generic function to e.g. exchange meeting states.
        /// The user will receive the call on IUserPresenceClient2.OnPresenceInfoExchange or a MessageEvent.
        /// </summary>
        /// <param name="a_key">An user specific key (e.g. meetingroom guid hidden behind a GUID_HASH).</param>
        /// <param name="a_defaultValue">The value to accept af valid.</param>
        /// <param name="a_newValue">The new value if a_defaultValue matches.</param>
        /// <param name="a_forceModify">If true a_defaultValue can be null and a_appointment is
        /// deleted if a_newValue is null. Can be used e.g. to cleanup AUPAppointment to remove
        /// dead resources.</param>
        /// <returns>
        /// Null if the action failed (a_defaultValue did not match or no appointment was set).
        /// New value if the modification was applied.
        /// </returns>
        public string ExchangePresenceInfo(string a_key, string a_defaultValue, string a_newValue, bool a_forceModify)
        {
            this.AutoAttach();
            return this.Interface.ExchangePresenceInfo(a_key, a_defaultValue, a_newValue, a_forceModify);
        }
        #endregion

        #region FindStatus(Modified)
        /// <summary>
        /// Returns the status for a appointment pattern (which may have been modified by an user).
        /// </summary>
        /// <param name="a_pattern">The appointment pattern.</param>
        /// <returns>The status or null.</returns>
        public AUPAppointmentStatus FindStatus(AUPAppointmentPattern a_pattern)
        {
            if(a_pattern == null)
            {
                return null;
            }

            // Looked up in the system caps, not the user caps. A null pattern gives null, and
            // FindStatusName turns that into an empty string.
            return this.SystemCaps.StatusList[a_pattern.StatusGuid];
        }

        /// <summary>
        /// Returns the status for a appointment (which may have been modified by an user).
        /// </summary>
        /// <param name="a_appointment">The appointment.</param>
        /// <returns>The status or null.</returns>
        public AUPAppointmentStatus FindStatus(AUPAppointment a_appointment)
        {
            if (a_appointment == null)
            {
                return null;
            }

            return this.SystemCaps.StatusList[a_appointment.StatusGuid];
        }

        /// <summary>
        /// Returns the status for info.
        /// </summary>
        /// <param name="a_info">The appointment info.</param>
        /// <returns>The status or null.</returns>
        public AUPAppointmentStatus FindStatus(AUPAppointmentInfo a_info)
        {
            if (a_info == null)
            {
                return null;
            }

            return this.SystemCaps.StatusList[a_info.StatusGuid];
        }

        /// <summary>
        /// Returns the translated name for a status.
        /// </summary>
        /// <param name="a_status">The status or null.</param>
        /// <param name="a_language">The language for the status name (use CurrentUserCulture if null).</param>
        /// <returns>The name or empty string.</returns>
        public string FindStatusName(AUPAppointmentStatus a_status, CultureInfo a_language = null)
        {
            if (a_status == null)
            {
                return string.Empty;
            }
            
            if(a_language == null)
            {
                a_language = this.UserLanguage;
            }

            // Only the two-letter code of the language is passed to GetName.
            return a_status.GetName(a_language.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Returns the translated name for a appointment pattern.
        /// </summary>
        /// <param name="a_pattern">The appointment pattern.</param>
        /// <returns>The name or empty string if a_pattern is null.</returns>
        public string FindStatusName(AUPAppointmentPattern a_pattern)
        {
            // Uses the user language, because no language is passed on.
            return this.FindStatusName(this.FindStatus(a_pattern));
        }

        /// <summary>
        /// Returns the translated name for a appointment.
        /// </summary>
        /// <param name="a_appointment">The appointment.</param>
        /// <returns>The name or empty string if a_appointment is null.</returns>
        public string FindStatusName(AUPAppointment a_appointment)
        {
            return this.FindStatusName(this.FindStatus(a_appointment));
        }

        /// <summary>
        /// Returns the translated name for a info.
        /// </summary>
        /// <param name="a_info">The appointment info.</param>
        /// <returns>The name or empty string if a_info is null.</returns>
        public string FindStatusName(AUPAppointmentInfo a_info)
        {
            return this.FindStatusName(this.FindStatus(a_info));
        }
        #endregion
        #endregion
    }
}
