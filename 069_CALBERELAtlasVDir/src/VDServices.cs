/*
 * Routes directory queries from callers to an endpoint object fetched by name from the loader on
 * every call, and turns any failure into a logged exception plus an empty result and a failure
 * code, so callers never see the exception. The Start methods wrap those same synchronous calls in
 * lambdas and hand them to one shared static QueryJobQueue keyed by an ATGuid. Cancel, CancelAll
 * and Deinit work on that same queue. GetEndpointInfo instead reads loader configuration to
 * describe one named endpoint of the "VDir" virtual directory. A subclass of VDEndpointInfo adds
 * IP binding details and a primary flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices.AccountManagement;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;
using CALBEREL.Atlas.VDir.Mapping;
using static CALBEREL.Atlas.VDir.VDirCltDefines;

namespace CALBEREL.Atlas.VDir
{
    ///////////////////////////////////
    /// <summary>
    ///VDir-Services
    ///</summary>
    ///////////////////////////////////
    public static class VDServices
    {
        ///////////////////////////////////
        /// <summary>
        ///SyncQuery
        ///</summary>
        ///////////////////////////////////
        public static int SyncQuery(string a_endpointName, ATQuery a_query, out DataTable a_table)
        {
            // The try covers both the proxy lookup and the query, so a loader failure, a missing
            // proxy and a failing query all end in the same catch.
            try
            {
                IVDEndpointXPS mediatorProxy = GetEndpointXPSMediatorProxy();
                // A null proxy is turned into an exception on purpose, so it takes the same
                // logging and failure path as any other error.
                if (mediatorProxy == null)
                {
                    throw new OperationCanceledException();
                }
                // On success the return code and table come straight from the proxy, unchanged.
                return mediatorProxy.SyncQuery(a_endpointName, a_query, out a_table);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices.SyncQuery", "Exception: " + ex);
                // The out table must be set on every path, so the caller gets a fresh table from
                // AppLinkColumns.CreateTable instead of null and can read its columns without a
                // null check.
                a_table = AppLinkColumns.CreateTable();
                // 1 is this facade's failure code; the same value is used by the list overload and
                // by QueryForAsynchronousSearch.
                return 1;
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///SyncQuery
        ///</summary>
        ///////////////////////////////////
        public static int SyncQuery(string a_endpointName, ATQuery a_query, out List<VDRecord> a_results)
        {
            try
            {
                // Same pattern as the DataTable overload: a null proxy is raised as an exception
                // so it reaches the catch below.
                IVDEndpointXPS mediatorProxy = GetEndpointXPSMediatorProxy();
                if (mediatorProxy == null)
                {
                    throw new OperationCanceledException();
                }
                return mediatorProxy.SyncQuery(a_endpointName, a_query, out a_results);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices.SyncQuery", "Exception: " + ex);
                // The caller always gets a non-null list, so it can iterate without checking, even
                // after a failure.
                a_results = new List<VDRecord>();
                return 1;
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///QueryCallNumber
        ///</summary>
        ///////////////////////////////////
        public static int QueryCallNumber(VDQueryCallNumber a_query, out List<VDRecord> a_result)
        {
            // The null-conditional chain means a null query, a null Number or a null call number
            // reaches the check as null instead of throwing here; only a number that passes the
            // check is sent to the "XPS" endpoint.
            if (ATUri.IsValidTelephoneNumber(a_query?.Number?.GetCallNumber()))
            {
                return SyncQuery("XPS", a_query.GetQuery(), out a_result);
            }

            // An invalid number is not reported as a failure: the code is 0 with an empty list,
            // the same as a valid query that found nothing.
            a_result = new List<VDRecord>();
            return 0;
        }

        ///////////////////////////////////
        /// <summary>
        ///StartQueryCallNumber
        ///</summary>
        ///////////////////////////////////
        public static bool StartQueryCallNumber(ATGuid a_queryKey, VDQueryCallNumber a_query, VDQueryFinishedDelegate a_queryFinishedAction)
        {
            // The key is how the job is found later in s_queryJobQueue, for example by Cancel, so
            // the empty GUID is refused before anything is queued.
            if (a_queryKey.IsEmptyGuid)
            {
                throw new ArgumentException();
            }

            // The lambda ignores its parameter q and captures a_query, so the queued job reruns
            // the full number check later and packs the return code and list into one Tuple.
            // a_query.GetQuery() runs now, at enqueue time, so a null a_query throws here and not
            // on the queue.
            return s_queryJobQueue.Enqueue(a_queryKey, (ATQuery q) => new Tuple<int, List<VDRecord>>(QueryCallNumber(a_query, out var result), result), a_query.GetQuery(), a_queryFinishedAction);
        }

        public static int Query(ATQuery a_query, out List<VDRecord> a_result)
        {
            // Always targets the endpoint named "XPS" and keeps SyncQuery's behaviour: code 1 and
            // an empty list on any failure.
            return SyncQuery("XPS", a_query, out a_result);
        }

        ///////////////////////////////////
        /// <summary>
        ///StartQuery
        ///</summary>
        ///////////////////////////////////
        public static bool StartQuery(ATGuid a_queryKey, ATQuery a_query, VDQueryFinishedDelegate a_callback)
        {
            if (a_queryKey.IsEmptyGuid)
            {
                throw new ArgumentException();
            }

            // Same queuing pattern as StartQueryCallNumber, except that a_query is passed as is
            // and no number check runs before the job executes.
            return s_queryJobQueue.Enqueue(a_queryKey, (ATQuery q) => new Tuple<int, List<VDRecord>>(Query(a_query, out var result), result), a_query, a_callback);
        }

        ///////////////////////////////////
        /// <summary>
        ///Cancel
        ///</summary>
        ///////////////////////////////////
        public static void Cancel(ATGuid a_queryKey)
        {
            // Stops the job queued under this key; the keys are the ones given to StartQuery,
            // StartQueryCallNumber or StartSearch.
            s_queryJobQueue.Cancel(a_queryKey);
        }

        ///////////////////////////////////
        /// <summary>
        ///CancelAll
        ///</summary>
        ///////////////////////////////////
        public static void CancelAll()
        {
            s_queryJobQueue.CancelAll();
        }

        ///////////////////////////////////
        /// <summary>
        ///Deinit
        ///</summary>
        ///////////////////////////////////
        public static void Deinit()
        {
            // Disposes the one shared queue behind every Start and Cancel method; the static
            // readonly field is not recreated afterwards.
            s_queryJobQueue?.Dispose();
        }

        ///////////////////////////////////
        /// <summary>
        ///GetAvailableAdapterNames
        ///</summary>
        ///////////////////////////////////
        public static ArrayList GetAvailableAdapterNames(string a_endpointName, ATQuery a_query)
        {
            try
            {
                // There is no explicit null check here: a missing proxy surfaces as a
                // NullReferenceException, which the catch turns into an empty list.
                return GetEndpointXPSMediatorProxy().GetAvailableAdapterNames(a_endpointName, a_query);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices", "Exception in GetAvailableAdapterNames: " + ex);
                return new ArrayList();
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///GetAvailableAdapterInfos
        ///</summary>
        ///////////////////////////////////
        public static SortedList<string, Tuple<string, string>> GetAvailableAdapterInfos(string a_endpointName, ATQuery a_query)
        {
            try
            {
                // An empty SortedList is the failure result, so callers can't tell an error apart
                // from there being no adapters.
                return GetEndpointXPSMediatorProxy().GetAvailableAdapterInfos(a_endpointName, a_query);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices", "Exception in GetAvailableAdapterInfos: " + ex);
                return new SortedList<string, Tuple<string, string>>();
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///TryIsActive
        ///</summary>
        ///////////////////////////////////
        public static bool TryIsActive(string a_epName, out bool a_isActive)
        {
            try
            {
                // On any exception both the out value and the return value become false, so false
                // from this method means "could not tell", not "inactive".
                return GetEndpointXPSMediatorProxy().TryIsActive(a_epName, out a_isActive);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices", "Exception in TryIsActive: " + ex);
                a_isActive = false;
                return false;
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///GetEndpointXPSMediatorProxy
        ///</summary>
        ///////////////////////////////////
        private static IVDEndpointXPS GetEndpointXPSMediatorProxy()
        {
            // The object is looked up again on every call and not cached; an object of a different
            // type becomes null through the as cast. This method does not catch exceptions, so its
            // callers do.
            return ATLoaderServices.GetObject("VDir", "VDEndpointXPSMediatorProxy") as IVDEndpointXPS;
        }

        ///////////////////////////////////
        /// <summary>
        ///GetConfig
        ///</summary>
        ///////////////////////////////////
        private static IVDConfig GetConfig()
        {
            try
            {
                // Any loader exception is swallowed and becomes null; GetEndpointInfo then treats
                // null as "no information".
                return ATLoaderServices.GetObject("VDir", "VDConfig") as IVDConfig;
            }
            catch (Exception)
            {
                return null;
            }
        }

        ///////////////////////////////////
        /// <summary>
        ///GetEndpointInfo
        ///</summary>
        ///////////////////////////////////
        public static VDEndpointInfo GetEndpointInfo(string a_endpointName)
        {
            // Returns null for an empty name, a missing config, an empty GUID for the "VDir"
            // directory, or when no endpoint has this name.
            if (string.IsNullOrEmpty(a_endpointName))
            {
                return null;
            }

            IVDConfig config = GetConfig();
            if (config == null)
            {
                return null;
            }

            // The same name is used both to look up the directory GUID and to fill the vdirName of
            // the result.
            string vdirName = "VDir";
            ATGuid vDirGuid = config.GetVDirGuid(vdirName);
            if (vDirGuid.IsEmptyGuid)
            {
                return null;
            }

            VDEndpointInfo result = null;
            // The enumerator is walked by hand, and the finally below disposes it if it is
            // disposable, as a foreach loop would.
            ATGuidCollection.IATGuidEnumerator enumerator = config.GetEndpointGuids(vDirGuid).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ATGuid current = enumerator.Current;
                    Endpoint.IVDEndpointAdmin endpoint = config.GetEndpoint(vDirGuid, current);
                    // The name comparison is ordinal and case-sensitive. The loop never breaks, so
                    // if two endpoints share the name, the last one found wins.
                    if (endpoint.Name != a_endpointName)
                    {
                        continue;
                    }

                    string endpointType = endpoint.GetEndpointType();
                    string name = endpoint.Name;
                    // Only WEBCLIENT endpoints get their configuration parameters copied; every
                    // other type gets an info object with GUID, name, type and directory name
                    // only.
                    if (endpointType == "WEBCLIENT")
                    {
                        result = new VDEndpointInfo(current, name, endpointType, vdirName);
                        // If the config is not an IVDEndpointAdminConfigXPS, the WEBCLIENT result
                        // is returned without any config values.
                        if (endpoint.GetEndpointConfig() is IVDEndpointAdminConfigXPS xpsConfig)
                        {
                            IDictionaryEnumerator parameterEnumerator = xpsConfig.ConfigParameters.GetEnumerator();
                            try
                            {
                                while (parameterEnumerator.MoveNext())
                                {
                                    DictionaryEntry dictionaryEntry = (DictionaryEntry)parameterEnumerator.Current;
                                    // Keys and values are stored as strings through ToString, so a
                                    // non-string parameter value arrives in its string form.
                                    result.SetConfigValue(dictionaryEntry.Key.ToString(), dictionaryEntry.Value.ToString());
                                }
                            }
                            finally
                            {
                                (parameterEnumerator as IDisposable)?.Dispose();
                            }
                        }
                    }
                    else
                    {
                        result = new VDEndpointInfo(current, name, endpointType, vdirName);
                    }
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }

            return result;
        }

        ///////////////////////////////////
        /// <summary>
        /// A delegate for reporting found contacts
        /// </summary>
        /// 
        /// <param name="a_queryKey">
        /// key used to find corresponding search action in VKM to complete search action start by request
        /// </param>
        /// <param name="a_contactsFound">
        /// found contacts information
        /// </param>
        /// 
        /// <returns>n/a</returns>
        ///////////////////////////////////
        public delegate void VDContactsFoundDelegate(ATGuid a_queryKey, List<VDRecord> a_contactsFound);

        ///////////////////////////////////
        /// <summary>
        /// Possible reasons for ending search action
        /// </summary>
        /// 
        /// <returns>search finished reason</returns>
        ///////////////////////////////////
        public enum VDCSearchFinishedReason
        {
            /// <summary>
            ///Unknown
            /// </summary>
            Unknown,
            /// <summary>
            ///Succeeded
            /// </summary>
            Succeeded,
            /// <summary>
            /// failed
            /// </summary>
            Failed,
            /// <summary>
            ///ContactLimitExceeded
            /// </summary>
            ContactLimitExceeded,
            /// <summary>
            ///TimeLimitExceeded
            /// </summary>
            TimeLimitExceeded,
            /// <summary>
            ///Canceled
            /// </summary>
            Canceled,
            /// <summary>
            /// The directory's administrative limit ended the search, not the size limit the
            /// search asked for.
            /// </summary>
            AsyncSearchAdminLimitExceeded
        }

        ///////////////////////////////////
        /// <summary>
        /// A delegate for reporting search ended
        /// 
        /// </summary>
        /// <param name="a_queryKey">
        /// key used to find corresponding search action in VKM to complete search action start by request.
        /// </param>
        /// <param name="a_searchFnishedReason">
        /// reason why the search has ended
        /// </param>
        /// <param name="a_totalContactsFoundCount">
        /// how many contacts have been found since the search has started
        /// </param>
        ///////////////////////////////////
        public delegate void VDSearchFinishedDelegate(ATGuid a_queryKey, VDCSearchFinishedReason a_searchFnishedReason, int a_totalContactsFoundCount);

        ///////////////////////////////////
        /// <summary>
        /// s_queryJobQueue
        /// </summary>
        ///////////////////////////////////
        private static readonly QueryJobQueue s_queryJobQueue = new QueryJobQueue(1);

        ///////////////////////////////////
        /// <summary>
        /// QueryForAsynchronousSearch
        /// </summary>
        ///////////////////////////////////
        private static int QueryForAsynchronousSearch(ATGuid a_queryKey, ATQuery a_query, VDContactsFoundDelegate a_callbackContactsFound, VDSearchFinishedDelegate a_callbackSearchFinished)
        {
            // Found contacts and the end of the search are reported through the two callbacks; the
            // int returned is only the start result, or 1 on failure.
            try
            {
                IVDEndpointXPS mediatorProxy = GetEndpointXPSMediatorProxy();
                if (mediatorProxy == null)
                {
                    throw new OperationCanceledException();
                }
                return mediatorProxy.QueryForAsynchronousSearch("XPS", a_queryKey, a_query, a_callbackContactsFound, a_callbackSearchFinished);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices.QueryForAsynchronousSearch", "Exception: " + ex);
                return 1;
            }
        }

        ///////////////////////////////////
        /// <summary>
        /// StartSearch
        /// </summary>
        ///////////////////////////////////
        public static bool StartSearch(ATGuid a_queryKey, ATQuery a_query, VDContactsFoundDelegate a_callbackContactsFound, VDSearchFinishedDelegate a_callbackSearchFinished)
        {
            if (a_queryKey.IsEmptyGuid)
            {
                throw new ArgumentException();
            }

            // The Tuple's list is always empty, because contacts reach the caller through
            // a_callbackContactsFound. The same a_queryKey goes to both the queue and the proxy,
            // so the callbacks carry the key the caller can also pass to Cancel.
            return s_queryJobQueue.Enqueue(a_queryKey, (ATQuery q) => new Tuple<int, List<VDRecord>>(QueryForAsynchronousSearch(a_queryKey, a_query, a_callbackContactsFound, a_callbackSearchFinished), new List<VDRecord>()), a_query, a_callbackContactsFound, a_callbackSearchFinished);
        }

        ///////////////////////////////////
        /// <summary>
        /// GetAvailableAdapters
        /// </summary>
        ///////////////////////////////////
        public static List<IVDCAdapter> GetAvailableAdapters(ATGuid a_userGuid)
        {
            try
            {
                // The query passed on holds only the user GUID; any failure, including a missing
                // proxy, gives an empty list.
                return GetEndpointXPSMediatorProxy().GetAvailableAdapters("XPS", new ATQuery
                {
                    UserGuid = a_userGuid
                });
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices", $"Exception in GetAvailableAdapters for user {a_userGuid}: " + ex);
                return new List<IVDCAdapter>();
            }
        }

        ///////////////////////////////////
        /// <summary>
        /// GetAdapter
        /// </summary>
        ///////////////////////////////////
        public static IVDCAdapter GetAdapter(ATGuid a_userGuid, string a_adapterDN)
        {
            try
            {
                // Failure returns null, the same value a proxy would return for an unknown adapter
                // DN, so null alone does not mean an error happened.
                return GetEndpointXPSMediatorProxy().GetAdapter("XPS", new ATQuery
                {
                    UserGuid = a_userGuid
                }, a_adapterDN);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH("VDServices", $"Exception in GetAdapter for user {a_userGuid}: " + ex);
                return null;
            }
        }
    }

    ///////////////////////////////////
    /// <summary>
    /// VDXPhoneAddressbookEndpointInfo
    /// </summary>
    ///////////////////////////////////
    public class VDXPhoneAddressbookEndpointInfo : VDEndpointInfo
    {
        /// <summary>
        /// Set only by the constructors; the parameterless one leaves it null, so readers must
        /// allow for null.
        /// </summary>
        public List<VDIPBindingInfo> BindingInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// Left false by the parameterless constructor.
        /// </summary>
        public bool PrimaryEndpoint
        {
            get;
            private set;
        }

        ///////////////////////////////////
        /// <summary>
        /// VDXPhoneAddressbookEndpointInfo
        /// </summary>
        ///////////////////////////////////
        public VDXPhoneAddressbookEndpointInfo()
        {
            BindingInfos = null;
        }

        ///////////////////////////////////
        /// <summary>
        /// VDXPhoneAddressbookEndpointInfo
        /// </summary>
        ///////////////////////////////////
        public VDXPhoneAddressbookEndpointInfo(ATGuid a_guid, string a_name, string a_endpointType, string a_vdirName, List<VDIPBindingInfo> a_bindingInfos, bool a_primaryEndpoint)
            : base(a_guid, a_name, a_endpointType, a_vdirName)
        {
            // The caller's list reference is stored as given, so later changes the caller makes to
            // that list show up here.
            BindingInfos = a_bindingInfos;
            PrimaryEndpoint = a_primaryEndpoint;
        }
    }
}
