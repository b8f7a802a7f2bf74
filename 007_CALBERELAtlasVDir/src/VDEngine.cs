/*
 * Keeps the process-wide set of virtual directories keyed by GUID and forwards adapter, endpoint
 * and configuration calls to the matching directory; it also relays tenant registration, licensing
 * and connection queries to a local service reached over loopback. One ReaderWriterLockSlim guards
 * both the directory dictionary and the engine state: lookups take the read lock, calls that add,
 * remove or change things take the write lock, and State_NoLock and CheckShutdownDone assume the
 * caller already holds it. The engine moves from Shut_Down to Configured (BeginConfiguration),
 * then to Activated (Activate), then to Shutting_Down (BeginShutdown), and back to Shut_Down, with
 * State_NoLock checking each step. Shutdown ends when directories report their shutdown or remove
 * tasks done through events that drop them from the dictionary, or when a one-shot sixty-second
 * timer clears whatever is left. The service methods block on asynchronous calls and turn service
 * errors into VDResult failures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Implements IVDEngine, and callers reach the single instance through Instance because the
    /// constructor is private.
    /// </summary>
    public class VDEngine : IVDEngine
    {
        /// <summary>
        /// Created once, when the type is first used; all state below belongs to this one engine.
        /// </summary>
        public static readonly VDEngine Instance = new VDEngine();

        /// <summary>
        /// The current lifecycle state. Outside State_NoLock it is only changed through State or
        /// State_NoLock, so every change is checked and logged.
        /// </summary>
        private VDEngineState m_state;
        /// <summary>
        /// The license info last given to SetLicenseInfo. It stays null until then, and in that
        /// case the LicenseInfo getter builds a replacement.
        /// </summary>
        private VDLicenseInfo m_licenseInfo;
        /// <summary>
        /// The one-shot shutdown fallback timer. It is non-null only from InitShutdownTimer until
        /// its Elapsed handler drops it, which stops repeated BeginShutdown calls from arming a
        /// second timer.
        /// </summary>
        private System.Timers.Timer m_timer;

        /// <summary>
        /// Client for the local service on the loopback address. ConnectService and the
        /// service-backed methods share it, and it is also given to the registration helper.
        /// </summary>
        private readonly VDServiceConnection _service;
        private readonly VDTenantRegistration _registration;

        /// <summary>
        /// The directories the engine owns, keyed by their Guid. An entry stays here until its
        /// shutdown or remove task reports done, or until the shutdown timer clears the dictionary.
        /// </summary>
        private Dictionary<ATGuid, VirtualDirectory> m_vdirs = new Dictionary<ATGuid, VirtualDirectory>();
        /// <summary>
        /// Guards m_vdirs and m_state. It is built with the default no-recursion policy, so code
        /// already inside a locked block uses State_NoLock and CheckShutdownDone rather than the
        /// locking State, IsShutdown or LicenseInfo setter.
        /// </summary>
        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();

        private VDEngine()
        {
            // Goes through the checked setter even at construction, before the engine can be
            // reached by anyone else.
            State_NoLock = VDEngineState.Shut_Down;

            // Removes leftover MAPI adapter profiles before the service client and registration
            // helper are built.
            DeleteMapiAdapterProfiles();

            _service = new VDServiceConnection(Log.Common);
            _registration = new VDTenantRegistration(_service);
        }

        public void AddVDir(VDDirectorySerial a_vdSerial)
        {
            var vdir = new VirtualDirectory(a_vdSerial);
            // The handlers are hooked before the directory is published, so a task that finishes
            // later always reaches the code that removes it from m_vdirs.
            vdir.ShutdownTaskDone += VirtualDirectory_ShutdownTaskDone;
            vdir.RemoveTaskDone += VirtualDirectory_RemoveTaskDone;

            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                // Dictionary.Add throws ArgumentException if a directory with the same Guid is
                // already registered.
                m_vdirs.Add(vdir.Guid, vdir);
                // Uses the mode and adapter count stored by BeginConfiguration, so that call
                // should come first. Values passed later to SetLicenseMode or SetMaxAdapterCount
                // only reach directories that were already in the dictionary.
                vdir.BeginConfiguration(LicensedMode, MaxAdapterCount);

                // Activate only walks the directories present when it runs, so a directory added
                // after it has to be activated here or it would stay inactive.
                if (State_NoLock == VDEngineState.Activated)
                {
                    vdir.Activate();
                }
            }
        }

        public void RenameVDir(ATGuid a_vdGuid, string a_newName)
        {
            // The write lock keeps the lookup and the rename together. The old name is read first
            // only so the debug log can show both names.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                string oldName = m_vdirs[a_vdGuid].Name;
                m_vdirs[a_vdGuid].Name = a_newName;

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VDEngine.RenameVDir", "XPhone Connect Directory '{0}' renamed to '{1}'.",
                    oldName, a_newName);
            }
        }

        public void RemoveVDir(ATGuid a_vdGuid)
        {
            // Only hands the directory a Remove task. The entry stays in m_vdirs until the
            // directory raises RemoveTaskDone, so a lookup right after this call still finds it.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].ActiveTask = VDTask.Remove;
            }
        }

        public VDConfigSchema GetVDirSchema(ATGuid a_vdGuid)
        {
            // The read lock is enough because this only fetches the schema; an unknown GUID throws
            // as in the other lookups.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].Schema;
            }
        }

        public VDResult<string, VDResultError> TryRegisterTenant(string accessToken, string companyName,
            string companyAddress, string adminName, string adminEmail)
        {
            // Each service call first checks that the local service is reachable. If it is not,
            // the call returns a failure with the localized not-running text and never touches the
            // registration helper.
            if (!ConnectService())
            {
                return VDResult.Failure<string, VDResultError>(new VDResultError { Details = VDirCltResX.Ids_ServiceIsNotRunning }, "error");
            }

            // .Result blocks this thread until the asynchronous registration finishes. A fault
            // inside the task comes out as an AggregateException, and nothing here catches it.
            var result = _registration
                .TryRegisterAsync(accessToken, companyName, companyAddress, adminName, adminEmail).Result;

            if (!result.IsSuccess)
            {
                // Service-side errors are converted with FromErrorResponse. Success carries an
                // empty string, because only the outcome matters.
                return VDResult.Failure<string, VDResultError>(result.Error.FromErrorResponse(), "error");
            }

            return VDResult.Ok<string, VDResultError>(string.Empty);
        }

        public VDResult<string, VDResultError> TryUnregisterTenant(string accessToken)
        {
            if (!ConnectService())
            {
                return VDResult.Failure<string, VDResultError>(new VDResultError { Details = VDirCltResX.Ids_ServiceIsNotRunning }, "error");
            }

            // Uses the same blocking pattern as registration: .Result waits, and any fault goes on
            // to the caller.
            var result = _registration.TryUnregisterAsync(accessToken).Result;

            if (!result.IsSuccess)
            {
                return VDResult.Failure<string, VDResultError>(result.Error.FromErrorResponse(), "error");
            }

            return VDResult.Ok<string, VDResultError>(string.Empty);
        }

        public VDResult<VDTenantRegistrationState> GetRegistrationState()
        {
            if (!ConnectService())
            {
                return VDResult.Failure<VDTenantRegistrationState>(VDirCltResX.Ids_ServiceIsNotRunning);
            }

            // The helper's result, whether success or failure, is returned unchanged.
            var result = _registration.RegistrationStateAsync().Result;

            return result;
        }

        public VDResult<VDCloudLicenseInfo> GetCloudLicenseInfo(bool forceRefresh)
        {
            if (!ConnectService())
            {
                return VDResult.Failure<VDCloudLicenseInfo>(VDirCltResX.Ids_ServiceIsNotRunning);
            }

            // Unlike the other service methods, this one catches any exception raised during the
            // call or the mapping and returns it as a failure with its message.
            try
            {
                // Through .Result a failed task surfaces as an AggregateException, and its Message
                // is what the catch returns.
                var response = _service.GetCloudLicenseInfo(forceRefresh).Result;

                // The three timestamps are converted with ToDateTime; the adapter count is copied
                // as it is.
                VDCloudLicenseInfo response2 = new VDCloudLicenseInfo
                {
                    AdapterCount = response.AdapterCount,
                    LicenseValidUntil = response.LicenseValidUntil.ToDateTime(),
                    CacheValidUntil = response.CacheValidUntil.ToDateTime(),
                    RefreshedAt = response.RefreshedAt.ToDateTime()
                };

                // Each known mode maps to the matching engine value; any other value ends in Basic
                // through the default branch.
                switch (response.LicenseMode)
                {
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseMode.Basic:
                        response2.LicensedMode = VDLicensedMode.Basic;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseMode.Standard:
                        response2.LicensedMode = VDLicensedMode.Standard;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseMode.Unlimited:
                        response2.LicensedMode = VDLicensedMode.Unlimited;
                        break;
                    default:
                        // should never happen, but anyway
                        response2.LicensedMode = VDLicensedMode.Basic;
                        break;
                }

                // Subscription becomes Regular, and Undefined or any unknown kind becomes Unknown.
                switch (response.LicenseKind)
                {
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseKind.Trial:
                        response2.LicenseKind = VDLicenseKind.Trial;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseKind.Subscription:
                        response2.LicenseKind = VDLicenseKind.Regular;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseKind.Undefined:
                    default:
                        response2.LicenseKind = VDLicenseKind.Unknown;
                        break;
                }

                // This switch has no default branch, so a state outside the four listed cases
                // leaves LicenseState as VDCloudLicenseInfo's construction set it.
                switch (response.State)
                {
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseState.Valid:
                        response2.LicenseState = VDLicenseState.Active;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseState.Expired:
                        response2.LicenseState = VDLicenseState.Expired;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseState.InactiveTenant:
                        response2.LicenseState = VDLicenseState.InactiveTenant;
                        break;
                    case CALBEREL.Nephele.ContactsByXPhone.Proto.VDirLicenseState.Undefined:
                        response2.LicenseState = VDLicenseState.Unknown;
                        break;
                }

                return VDResult.Ok<VDCloudLicenseInfo>(response2);
            }
            catch (System.Exception ex)
            {
                return VDResult.Failure<VDCloudLicenseInfo>(ex.Message);
            }
        }

        public VDResult<string, VDResultError> GetCloudConnectionState()
        {
            if (!ConnectService())
            {
                return VDResult.Failure<string, VDResultError>(new VDResultError { Details = VDirCltResX.Ids_ServiceIsNotRunning }, "error");
            }

            var response = _service.GetCloudConnectionStateAsync().Result;

            // Any response case other than Error counts as connected, including a reply where no
            // case is set. No details are returned on success.
            if (response.ResponseCase != CALBEREL.Nephele.ContactsByXPhone.Proto.GetCloudConnectionStateResponse.ResponseOneofCase.Error)
            {
                return VDResult.Ok<string, VDResultError>(string.Empty);
            }
            else
            {
                return VDResult.Failure<string, VDResultError>(response.Error.FromErrorResponse(), "error");
            }
        }

        public VDResult<VDTenantAuthUrls> GetTenantAuthUrls(string language)
        {
            if (!ConnectService())
            {
                return VDResult.Failure<VDTenantAuthUrls>(VDirCltResX.Ids_ServiceIsNotRunning);
            }

            var response = _service.GetTenantAuthUrls(language).Result;

            // Unlike the methods around it, this one does not check for an error case: whatever
            // the service returns, its two URLs are copied into a success result.
            return VDResult.Ok<VDTenantAuthUrls>(new VDTenantAuthUrls
            {
                UrlSuccess = response.UrlSuccess,
                UrlFailure = response.UrlFailure
            });
        }

        public ATOperationResult<VDM365AppPermissions> GetM365AppPermissions(VDM365AppConfig a_appConfig)
        {
            try
            {
                // Does not need the local service. The permissions come from the mode-specific
                // service provider, and any exception becomes a failed ATOperationResult carrying
                // its message.
                return VDirModeServices.GetM365PermissionServices().GetM365AppPermissions(a_appConfig);
            }
            catch (System.Exception ex)
            {
                return ATOperationResult<VDM365AppPermissions>.CreateFailed(ex.Message);
            }
        }

        public VDResult<string, VDResultError> GetVDirLicenseUrl()
        {
            if (!ConnectService())
            {
                return VDResult.Failure<string, VDResultError>(new VDResultError { Details = VDirCltResX.Ids_ServiceIsNotRunning }, "error");
            }

            var response = _service.GetVDirLicenseUrlAsync().Result;

            if (response.ResponseCase != CALBEREL.Nephele.ContactsByXPhone.Proto.GetVDirLicenseUrlResponse.ResponseOneofCase.Error)
            {
                // On success, the license URL from the reply becomes the result value.
                return VDResult.Ok<string, VDResultError>(response.LicenseUrl);
            }
            else
            {
                return VDResult.Failure<string, VDResultError>(response.Error.FromErrorResponse(), "error");
            }
        }

        public VDResult<string, VDResultError> ReportVDirInfo(string version, ATProductCALBEREL productInfo)
        {
            if (!ConnectService())
            {
                return VDResult.Failure<string, VDResultError>(new VDResultError { Details = VDirCltResX.Ids_ServiceIsNotRunning }, "error");
            }

            // UC and ES map to the same installation kind, so the service cannot tell them apart
            // from this field. A product not listed is reported as Unspecified instead of failing.
            var installationKind = productInfo switch
            {
                ATProductCALBEREL.VD => CALBEREL.Nephele.ContactsByXPhone.Proto.VDirInstallationKind.Xpsync,
                ATProductCALBEREL.NORRODOR => CALBEREL.Nephele.ContactsByXPhone.Proto.VDirInstallationKind.Cby,
                ATProductCALBEREL.UC => CALBEREL.Nephele.ContactsByXPhone.Proto.VDirInstallationKind.Puid,
                ATProductCALBEREL.ES => CALBEREL.Nephele.ContactsByXPhone.Proto.VDirInstallationKind.Puid,
                _ => CALBEREL.Nephele.ContactsByXPhone.Proto.VDirInstallationKind.Unspecified,
            };

            var response = _service.ReportVDirInfo(new CALBEREL.Nephele.ContactsByXPhone.Proto.ReportVDirInfoRequest
            {
                Version = version,
                InstallationKind = installationKind
            }).Result;

            if (response.ResponseCase != CALBEREL.Nephele.ContactsByXPhone.Proto.ReportVDirInfoResponse.ResponseOneofCase.Error)
            {
                return VDResult.Ok<string, VDResultError>(string.Empty);
            }
            else
            {
                return VDResult.Failure<string, VDResultError>(response.Error.FromErrorResponse(), "error");
            }
        }

        public void SetLicenseMode(VDLicensedMode newLicenseMode)
        {
            // The read lock is enough because the dictionary itself is not changed. The engine's
            // own LicensedMode is not updated, so directories added later still get the value from
            // BeginConfiguration.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                m_vdirs.ForEach(guidToVDir => guidToVDir.Value.SetLicenseMode(newLicenseMode));
            }
        }

        public void SetMaxAdapterCount(int maxAdapterCount)
        {
            // Same pattern as SetLicenseMode: only directories registered right now receive the
            // new limit, and MaxAdapterCount keeps its configured value for AddVDir.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                m_vdirs.ForEach(guidToVDir => guidToVDir.Value.SetMaxAdapterCount(maxAdapterCount));
            }
        }

        public IReadOnlyList<string> GetConfiguredDbApplicationIds(ATGuid a_vdGuid)
        {
            // Throws VDObjectNotFoundException for an unknown GUID; otherwise the directory
            // supplies the list.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetConfiguredDbApplicationIds();
            }
        }

        public IReadOnlyList<string> GetDefaultDbApplicationIds(ATGuid a_vdGuid)
        {
            // Follows the same lookup rule as GetConfiguredDbApplicationIds, but asks the
            // directory for its default IDs.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetDefaultDbApplicationIds();
            }
        }

        // IVDEngine Configuration

        public void BeginConfiguration(ATProductCALBEREL a_product, VDLicensedMode a_runningMode, int a_maxAdapterCount)
        {
            // The state change comes first and is only allowed from Shut_Down, so a second call
            // without a shutdown in between throws before Product, the mode or the count are
            // overwritten. The three values are then stored outside the lock, and AddVDir,
            // GetAdapterTypes and GetEndpointTypes read them later.
            State = VDEngineState.Configured;

            Product = a_product;
            LicensedMode = a_runningMode;
            MaxAdapterCount = a_maxAdapterCount;
        }

        public void Activate()
        {
            // Activating every directory and switching to Activated under one write lock means
            // AddVDir cannot slip in a directory that both steps would miss.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                foreach (VirtualDirectory vdir in m_vdirs.Values)
                {
                    vdir.Activate();
                }

                State_NoLock = VDEngineState.Activated;
            }
        }

        public void BeginShutdown()
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                // Only allowed from Activated; an invalid call throws here before any directory is
                // touched.
                State_NoLock = VDEngineState.Shutting_Down;

                // With no directories registered, this goes straight to Shut_Down and returns
                // without arming the timer.
                if (CheckShutdownDone())
                {
                    return;
                }

                // The keys are copied into an array so the loop walks a fixed snapshot of GUIDs
                // rather than the live dictionary.
                var vdGuids = new ATGuid[m_vdirs.Count];
                m_vdirs.Keys.CopyTo(vdGuids, 0);

                foreach (var guid in vdGuids)
                {
                    // Each directory gets its own try block, so a failing assignment is logged and
                    // the remaining directories still receive the Shutdown task.
                    try
                    {
                        var vdir = m_vdirs[guid];
                        if (vdir != null)
                        {
                            vdir.ActiveTask = VDTask.Shutdown;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDEngine.BeginShutdown", e);
                    }
                }

                // As long as the engine is in the middle of shutting its services down, we cannot rely on the
                // shutdown task of a virtual directory to activate the corresponding task, because the
                // virtual directory might already be in the middle of shutting down, in which case the new task
                // just stays ignored. Therefore, we start a one minute timer to try the arrival in a finite state
                // as robust as possible.

                InitShutdownTimer();
            }
        }

        public bool IsShutdown
        {
            get
            {
                // Goes through State and therefore takes the read lock, so it must not be called
                // by code that already holds m_rwLock.
                return State == VDEngineState.Shut_Down;
            }
        }

        // State Management

        public VDEngineState State
        {
            get
            {
                // Locking wrapper around State_NoLock for outside callers. The setter holds the
                // write lock so that checking and assigning happen as one step.
                using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
                {
                    return State_NoLock;
                }
            }
            set
            {
                using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
                {
                    State_NoLock = value;
                }
            }
        }

        /// <summary>
        /// Checks and performs a state change without taking m_rwLock. Allowed moves are Shut_Down
        /// to Configured, Configured to Activated or Shut_Down, Activated to Shutting_Down, and
        /// Shutting_Down to Shut_Down. For example, BeginShutdown on an engine that is only
        /// Configured is rejected, because Shutting_Down requires Activated.
        /// </summary>
        VDEngineState State_NoLock
        {
            get
            {
                return m_state;
            }
            set
            {
                try
                {
                    switch (value)
                    {
                        case VDEngineState.Shut_Down:
                        {
                            // Setting Shut_Down again is a silent no-op with no log entry. Any
                            // other request for the current state fails the checks, e.g.
                            // Configured to Configured throws because Configured requires
                            // Shut_Down.
                            if (value == m_state) return;
                            if ((m_state != VDEngineState.Shutting_Down) &&
                                (m_state != VDEngineState.Configured)) throw new System.InvalidOperationException();

                            break;
                        }
                        case VDEngineState.Configured:
                        {
                            if (m_state != VDEngineState.Shut_Down) throw new System.InvalidOperationException();
                            break;
                        }
                        case VDEngineState.Activated:
                        {
                            if (m_state != VDEngineState.Configured) throw new System.InvalidOperationException();
                            break;
                        }
                        case VDEngineState.Shutting_Down:
                        {
                            if (m_state != VDEngineState.Activated) throw new System.InvalidOperationException();
                            break;
                        }
                    }

                    // Reached only after the checks pass; the old value is kept only for the debug
                    // log.
                    VDEngineState oldState = m_state;
                    m_state = value;

                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VDEngine.State",
                        ResXEngine.Ids_VDValidStateChangeLog("Engine", string.Empty, System.Enum.GetName(typeof(VDEngineState), oldState),
                            System.Enum.GetName(typeof(VDEngineState), m_state)));
                }
                catch (System.InvalidOperationException)
                {
                    // A rejected change leaves m_state as it was, logs the attempted move and
                    // throws a new InvalidOperationException whose localized message names both
                    // states.
                    Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDEngine.State",
                        ResXEngine.Ids_VDInvalidStateChangeExceptionObj("Engine", string.Empty, System.Enum.GetName(typeof(VDEngineState), m_state),
                            System.Enum.GetName(typeof(VDEngineState), value)));
                    throw new System.InvalidOperationException(ResXEngine.Ids_VDInvalidStateChangeException("Engine", string.Empty,
                        System.Enum.GetName(typeof(VDEngineState), m_state), System.Enum.GetName(typeof(VDEngineState), value)));
                }
            }
        }

        // IVDEngine Adapter Functions

        public IVDAdapter CreateAdapter(ATGuid a_vdGuid, VDAdapterSerial a_adapterSerial)
        {
            // Adapter calls all follow one pattern: find the directory under the lock, throw
            // VDObjectNotFoundException for an unknown GUID, and delegate. Create, remove,
            // activate, deactivate, import and reindex calls take the write lock; plain getters
            // take the read lock.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].CreateAdapter(a_adapterSerial);
            }
        }

        public IVDAdapterConfig CreateAdapterConfig(ATGuid a_vdGuid, string a_type)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].CreateAdapterConfig(a_type);
            }
        }

        public IVDAdapter GetAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetAdapter(a_adapterGuid);
            }
        }

        public List<string> GetAdapterNames(ATGuid a_vdGuid, string a_adapterType)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetAdapterNames(a_adapterType);
            }
        }

        public ATGuidCollection GetAdapterGuids(ATGuid a_vdGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetAdapterGuids();
            }
        }

        public ArrayList GetAdapterTypes()
        {
            // Depends only on Product from BeginConfiguration and on no directory, so no lock is
            // taken.
            return AdapterFactory.GetAdapterTypes(Product);
        }

        public ArrayList GetAdapterTypesEx(IATLog a_logger)
        {
            return AdapterFactory.GetAdapterTypesEx(Product, a_logger);
        }

        public void RemoveAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                // Only the adapter is removed; the directory itself stays registered.
                m_vdirs[a_vdGuid].RemoveAdapter(a_adapterGuid);
            }
        }

        public void ActivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].ActivateAdapter(a_adapterGuid);
            }
        }

        public void DeactivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].DeactivateAdapter(a_adapterGuid);
            }
        }

        public IVDAdapterConfig ImportAdapterConfig(ATGuid a_vdGuid, string a_configXml)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].ImportAdapterConfig(a_configXml);
            }
        }

        public void UpdateAdapterIndex(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                // Delegated under the write lock, like the other adapter calls that change state.
                m_vdirs[a_vdGuid].UpdateAdapterIndex(a_adapterGuid);
            }
        }


        // IVDEngine Endpoint Functions

        public IVDEndpoint CreateEndpoint(ATGuid a_vdGuid, VDEndpointSerial a_endpointSerial)
        {
            // Endpoint operations mirror the adapter ones, with the same lookup rule and the same
            // choice of read or write lock.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].CreateEndpoint(a_endpointSerial);
            }
        }

        public IVDEndpointConfig CreateEndpointConfig(ATGuid a_vdGuid, string a_type)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].CreateEndpointConfig(a_type);
            }
        }

        public IVDEndpoint GetEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetEndpoint(a_endpointGuid);
            }
        }

        public ATGuidCollection GetEndpointGuids(ATGuid a_vdGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].GetEndpointGuids();
            }
        }

        public ArrayList GetEndpointTypes()
        {
            // Like GetAdapterTypes, this depends only on Product and takes no lock.
            return EndpointFactory.GetEndpointTypes(Product);
        }

        public void RemoveEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].RemoveEndpoint(a_endpointGuid);
            }
        }

        public void ActivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].ActivateEndpoint(a_endpointGuid);
            }
        }

        public void DeactivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                m_vdirs[a_vdGuid].DeactivateEndpoint(a_endpointGuid);
            }
        }

        public IVDEndpointConfig ImportEndpointConfig(ATGuid a_vdGuid, string a_configXml)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (!m_vdirs.ContainsKey(a_vdGuid))
                {
                    throw new VDObjectNotFoundException("Virtual Directory", a_vdGuid);
                }

                return m_vdirs[a_vdGuid].ImportEndpointConfig(a_configXml);
            }
        }

        // Type safe enum properties

        private VDLicensedMode LicensedMode { get; set; }

        private VDLicenseInfo LicenseInfo
        {
            get
            {
                // When nothing has been set, each read returns a fresh VDLicenseInfo built from
                // three zeros instead of null.
                return m_licenseInfo == null ? new VDLicenseInfo(0, 0, 0) : m_licenseInfo;
            }

            set
            {
                // The field is stored before the lock is taken, and then every directory
                // registered at this moment gets the info under the write lock. AddVDir does not
                // pass license info to directories added later.
                m_licenseInfo = value;
                using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
                {
                    foreach (var keyValue in m_vdirs)
                    {
                        keyValue.Value.SetLicenseInfo(value);
                    }
                }
            }
        }

        /// <summary>
        /// Set by BeginConfiguration; until then it holds the enum's default value, which the
        /// adapter and endpoint type lookups then use.
        /// </summary>
        private ATProductCALBEREL Product { get; set; }

        /// <summary>
        /// Set by BeginConfiguration and given to each new directory by AddVDir.
        /// </summary>
        private int MaxAdapterCount { get; set; }

        // Event Handler

        private void VirtualDirectory_ShutdownTaskDone(ATGuid a_sender)
        {
            // Dictionary.Remove returns false rather than throwing for a GUID that is already
            // gone, for example after the timer has cleared the dictionary.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                // if the shutdown task of a virtual directory is completed, we can remove it finally
                // from the dictionary of managed virtual directries

                m_vdirs.Remove(a_sender);

                // During shutdown, removing the last directory is what moves the engine to
                // Shut_Down; in any other state this call changes nothing.
                CheckShutdownDone();
            }
        }

        private void VirtualDirectory_RemoveTaskDone(ATGuid a_sender)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                // The name is read through the indexer before removal, so the sender must still be
                // registered here; a GUID that has already been dropped makes the indexer throw
                // KeyNotFoundException.
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VDEngine.VirtualDirectory_RemoveTaskDone",
                    "XPhone Connect Directory '{0}' removed.", m_vdirs[a_sender].Name);
                m_vdirs.Remove(a_sender);

                // A Remove task that finishes during shutdown can complete the shutdown as well.
                CheckShutdownDone();
            }
        }

        private bool CheckShutdownDone()
        {
            // Callers must hold the write lock, because this changes state through State_NoLock.
            // Returns true only when it made the move to Shut_Down, that is when the engine was
            // shutting down and no directories remain.
            if ((State_NoLock == VDEngineState.Shutting_Down) && (m_vdirs.Count == 0))
            {
                State_NoLock = VDEngineState.Shut_Down;
                return true;
            }

            return false;
        }

        // LogManager Related Methods

        internal System.Collections.Generic.Dictionary<IVDVirtualDirectory, VDEndpointBase> GetVDirsByEndPoint(string a_epName)
        {
            // Returns null rather than an empty dictionary when no directories are registered or
            // when anything throws during the scan, so callers must check for null. Otherwise each
            // directory with an endpoint of the given name maps to that endpoint, and the result
            // may be empty.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                var vdirs = new System.Collections.Generic.Dictionary<IVDVirtualDirectory, VDEndpointBase>();

                try
                {
                    if ((m_vdirs == null) || (m_vdirs.Count == 0)) return null;

                    foreach (var vdirAux in m_vdirs.Values)
                    {
                        // check if the virtual directory has an endpoint with the specified name.
                        VDEndpointBase endpoint = null;
                        // HasEndpoint hands back the match through its out parameter, which
                        // becomes the dictionary value.
                        if (vdirAux.HasEndpoint(a_epName, out endpoint))
                        {
                            vdirs.Add(vdirAux, endpoint);
                        }
                    }

                    return vdirs;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }

        internal List<IVDVirtualDirectory> GetActiveVDirs()
        {
            // Never returns null: with no directories the list is empty, and an exception during
            // the scan is swallowed, leaving whatever had been collected so far. Only directories
            // in the Started state are included.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                var vdirs = new List<IVDVirtualDirectory>();

                try
                {
                    if ((m_vdirs == null) || (m_vdirs.Count == 0))
                    {
                        return vdirs;
                    }

                    m_vdirs.Values.ToList().ForEach((vdir) =>
                    {
                        if (vdir.State == VDDirectoryState.Started)
                        {
                            vdirs.Add(vdir);
                        }
                    });
                }
                catch (System.Exception)
                {
                }

                return vdirs;
            }
        }

        /// <summary>
        /// Unlike the public lookups, an unknown directory GUID gives an empty list instead of
        /// VDObjectNotFoundException. An exception raised while the directory filters its endpoints
        /// is swallowed and leaves the list as far as it had been filled.
        /// </summary>
        internal List<VDEndpointBase> GetEndpoints(ATGuid a_vdirGuid, System.Predicate<VDEndpointBase> a_predicate)
        {
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
            {
                var endpoints = new List<VDEndpointBase>();

                try
                {
                    if ((m_vdirs == null) || (m_vdirs.Count == 0))
                    {
                        return endpoints;
                    }

                    if (!m_vdirs.ContainsKey(a_vdirGuid))
                    {
                        return endpoints;
                    }

                    endpoints.AddRange(m_vdirs[a_vdirGuid].GetEndpoints(a_predicate));
                }
                catch (System.Exception)
                {
                }

                return endpoints;
            }
        }

        // Misc

        private void DeleteMapiAdapterProfiles()
        {
            // Any failure while getting the adapter services or deleting the profiles is ignored,
            // so building the singleton does not fail here; a null service is skipped.
            try
            {
                var adapterServices = VDirModeServices.GetAdapterServices();
                if (adapterServices != null)
                {
                    adapterServices.DeleteMapiAdapterProfiles();
                }
            }
            catch
            {
            }
        }

        private void InitShutdownTimer()
        {
            // Arms one timer of 60000 ms, that is one minute. AutoReset false makes Elapsed fire
            // only once, and an existing timer means nothing new is created.
            if (m_timer == null)
            {
                m_timer = new System.Timers.Timer();
                m_timer.AutoReset = false;
                m_timer.Elapsed += m_timer_Elapsed;
                m_timer.Interval = 60000;
                m_timer.Enabled = true;
            }
        }

        private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so this handler takes m_rwLock itself rather
            // than relying on any caller.
            AuthenticationCallContext.DeleteContext();

            // After the grace period, directories still pending shutdown are dropped, so the
            // engine can reach Shut_Down without waiting for their events. This happens under
            // the write lock of m_rwLock.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                if (State_NoLock == VDEngineState.Shutting_Down)
                {
                    m_vdirs.Clear();
                }
            }

            // The timer is dropped outside the lock, so a later BeginShutdown can arm a fresh one.
            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer = null;
            }

            // A separate lock round moves the engine to Shut_Down only if it is still
            // Shutting_Down and no directory remains; if the state changed in the meantime,
            // nothing happens.
            using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.WriteLock))
            {
                CheckShutdownDone();
            }
        }

        public void SetLicenseInfo(VDLicenseInfo a_licenseInfo)
        {
            // Goes through the LicenseInfo setter, which takes the write lock, so this must not be
            // called while m_rwLock is held.
            LicenseInfo = a_licenseInfo;
        }

        public Dictionary<ATGuid, Dictionary<string, VDLicenseWarning>> GetLicenseWarning()
        {
            // Warnings are collected per directory GUID, and directories reporting null are left
            // out; with no directories the result is an empty dictionary.
            var vdLicenseWarnings = new Dictionary<ATGuid, Dictionary<string, VDLicenseWarning>>();

            foreach (var vd in m_vdirs)
            {
                var licenseWarning = vd.Value.GetLicenseWarnings();

                if (licenseWarning != null)
                {
                    vdLicenseWarnings.Add(vd.Key, licenseWarning);
                }
            }

            return vdLicenseWarnings;
        }

        private bool ConnectService()
        {
            try
            {
                // Reuses an existing connection or connects to the loopback address on the port
                // from ATConfigFile. Either way the service counts as usable only if GetInfo
                // returns something non-null.
                if (_service.Connected || _service.Connect(IPAddress.Loopback.ToString(), ATConfigFile.VDirNorroDorServicePort))
                {
                    return _service.GetInfo() != null;
                }

                return false;
            }
            catch
            {
                // If anything above throws, one more Connect is tried, and its result alone
                // decides, with no GetInfo check.
                return _service.Connect(IPAddress.Loopback.ToString(), ATConfigFile.VDirNorroDorServicePort);
            }
        }

    }
}
