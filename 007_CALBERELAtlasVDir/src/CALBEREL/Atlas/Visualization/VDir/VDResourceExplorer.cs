/*
 * Serves the virtual-directory side of a resource explorer through one shared instance. Callers
 * ask GetContextList for a container by ID and object type. It answers either with small DataSets
 * (configured database application IDs, adapter infos, the documentation URL, the logged-on
 * admin's info) or with the records of a directory search. The search turns a filter from
 * GetFilterObject into an ATQuery, either composed here or deserialized through a restrictive
 * binder. It then stamps the query with the querying user, runs it synchronously against the named
 * endpoint, and maps the numeric result to a result code and page count. Besides that it inspects
 * Windows accounts, tells whether the caller is a dashboard admin, and writes dashboard changes to
 * the change log.
 */
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Serialisation;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Filter;
using static CALBEREL.Atlas.VDir.Log;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Wcf;
using CALBEREL.Atlas.Visualization.Wcf.Contracts;
using CALBEREL.Atlas.Visualization.Wcf.Contracts.VDir;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.Visualization.VDir
{
    #region VDresourceExplorer
    
    /// <summary>
    /// Singleton: the private constructor forces every caller through Instance. The class keeps no
    /// per-request state; the only shared field is the lazily loaded user manager.
    /// </summary>
    internal class VDResourceExplorer : IVDResourceExplorer
    {
        #region members
        public static readonly VDResourceExplorer Instance = new VDResourceExplorer();
        /// <summary>
        /// Filled on first use by UserManager; it stays null until the loader returns an object of
        /// the expected interface.
        /// </summary>
        private static IATUserManager s_userManager = null;
        private VDResourceExplorer() { }

        #endregion
        #region private helper

        /// <summary>
        /// True for the system user without any role lookup, and for users whose admin roles
        /// include SuperAdmin or VirtualDirAdmin. A missing client identity gives false, and so
        /// does any exception from the role lookup, instead of an error.
        /// </summary>
        public bool AmIDashboardAdmin
        {
            get
            {
                try
                {
                    ATClientIdentity identity = ATAuthenticationServices.ClientIdentity;
                    if (identity != null)
                    {
                        if (identity.UserGuid == ATServices.UserXSSystemGuid)
                            return true;

                        // The roles are a flags value, so either bit is enough whatever other
                        // roles are set.
                        ATAdminRoleEnum roles = UserManager.AdminGetRoles(identity.UserGuid);
                        if (roles.HasFlag(ATAdminRoleEnum.SuperAdmin) || roles.HasFlag(ATAdminRoleEnum.VirtualDirAdmin))
                            return true;
                    }
                }
                catch
                {
                }

                return false;
            }
        }
        /// <summary>
        /// Returns one entry per adapter known to VDServices, keyed by its name and in the key
        /// order of the SortedList. Each value is a VDAdapterInfo built from an empty GUID, the two
        /// tuple items and the key. A null endpoint name is passed on as an empty string, and the
        /// SID travels only inside a fresh ATQuery.
        /// </summary>
        public List<DictionaryEntry> GetAvailableAdapterInfos(string a_endpointName, string a_sid)
        {
            try
            {
                List<DictionaryEntry> entries = new List<DictionaryEntry>();

                SortedList<string, Tuple<string, string>> results = VDServices.GetAvailableAdapterInfos(a_endpointName ?? string.Empty, new ATQuery() { UserSID = a_sid });
                foreach (string key in results.Keys)
                {
                    entries.Add(new DictionaryEntry(key, new VDAdapterInfo(ATGuid.EmptyGuid(), results[key].Item1, results[key].Item2, key)));
                }

                return entries;
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as a plain Exception that holds just the original
                // message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reads the endpoint's configured web-client authentication type and parses it by enum
        /// name; Enum.Parse also accepts a numeric string. An unknown endpoint or an absent config
        /// value gives -1 cast to the enum, so callers must check for that value. A value that does
        /// not parse throws and is rethrown as a plain Exception.
        /// </summary>
        public VDWebClientAuthenticationType GetAuthenticationType(string a_endpointName)
        {
            try
            {
                VDEndpointInfo endpointInfo;

                if ((endpointInfo = VDServices.GetEndpointInfo(a_endpointName ?? String.Empty)) != null)
                {
                    string returnValue;
                    if ((returnValue = endpointInfo.GetConfigValue(VDirModeServices.GetEndpointServices().EndpointWebClientAuthenticationType)) != null)
                        return (VDWebClientAuthenticationType)Enum.Parse(typeof(VDWebClientAuthenticationType), returnValue);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return (VDWebClientAuthenticationType)(-1);
        }

        /// <summary>
        /// Shortcut for the search container with its fixed root ID and the VDir.VDirSearch type.
        /// Both shorter overloads end in the filter-taking one with a null filter.
        /// </summary>
        public IATVisualResourceContainer GetContextList(bool a_recursive, ATVisualResourceTypes a_type, bool a_withActiondatas)
        {
            return GetContextList("00000000-0000-0000-0000-000000000001", "VDir.VDirSearch", a_recursive, a_type, a_withActiondatas);
        }

        public IATVisualResourceContainer GetContextList(string a_containerID, string a_containerObjectType, bool a_recursive, ATVisualResourceTypes a_type, bool a_withActionDatas)
        {
            return GetContextList(a_containerID, a_containerObjectType, a_recursive, a_type, a_withActionDatas, null);
        }

        /// <summary>
        /// Only the fixed root container ID is answered; any other ID gets an empty container
        /// marked Successful with zero pages. The object type picks the payload, and every type not
        /// named explicitly falls through to the directory search, so an unknown type runs a
        /// search. Only the search branch changes AvailablePages and ResultCode.
        /// </summary>
        public IATVisualResourceContainer GetContextList(string a_containerID, string a_containerObjectType, bool a_recursive, ATVisualResourceTypes a_type, bool a_withActionDatas, IATVisualFilter a_filter)
        {
            ATVisualTransportContainer atvContainer = new ATVisualTransportContainer() { AvailablePages = 0, ResultCode = ATVisualServices.EnResourceContainerResultCodes.Successful };

            // Without a caller filter, a fresh search filter from GetFilterObject is used, forced
            // to refresh and set to page 1.
            if (a_filter == null)
            {
                a_filter = GetFilterObject("VDir.VDirSearch");
                a_filter.ForceRefresh = true;
                a_filter.Page = 1;
            }

            // The message is wrapped in lambdas so the string concatenation only happens when
            // debug logging is on.
            LogDebug(() => { return "GetContextList"; }, () => { return ("containerId: '" + a_containerID + "' - containerObjectType: '" + a_containerObjectType + "'"); });

            if ("00000000-0000-0000-0000-000000000001" == a_containerID)
            {
                if ("VDir.Adapter.DbApplication" == a_containerObjectType)
                {
                    atvContainer.ObjectData = GetConfiguredDbApplicationIds(a_filter.GetFilterElements());
                }
                else if ("VDir.Help" == a_containerObjectType)
                {
                    atvContainer.ObjectData = GetOnlineHelpUrl();
                }
                else if ("VDir.Adapterinfos" == a_containerObjectType)
                {
                    atvContainer.ObjectData = GetAdapterInfos(a_filter.GetFilterElements());
                }
                else if ("VDir.LoggedOnUserInfos" == a_containerObjectType)
                {
                    atvContainer.ObjectData = GetLoggedOnUserInfos();
                }
                else
                {
                    int availablePages = 0;
                    ATVisualServices.EnResourceContainerResultCodes resultCode = ATVisualServices.EnResourceContainerResultCodes.Successful;
                    // The ref arguments come back holding the page count (-1 when the search was
                    // skipped) and the mapped result code. The record list is copied into an array
                    // for the container.
                    atvContainer.ObjectData = RetrieveVDirSearch(a_filter.ForceRefresh, a_filter.GetFilterElements(), a_filter.Page, a_filter.PagingInformation, ref availablePages, ref resultCode).ToArray();
                    atvContainer.AvailablePages = availablePages;
                    atvContainer.ResultCode = resultCode;
                }
            }

            return atvContainer;
        }

        /// <summary>
        /// Both delegates are evaluated only after the debug-level check, so callers can pass
        /// costly message builders; the source is prefixed with the class name.
        /// </summary>
        private void LogDebug(Func<string> a_source, Func<string> a_message)
        {
            if (Log.Common.IsLogEnabled(ATLogLevel.Debug))
            {
                Log.Common.LOG_DEBUG("VDResourceExplorer." + a_source(), string.Format("{0} - {1}", GetCurrentTime(), a_message()));
            }
        }

        /// <summary>
        /// Uses local time, and the fields are not zero-padded: 9 h 5 min 3 s 7 ms prints as
        /// 9:5:3:7.
        /// </summary>
        private string GetCurrentTime()
        {
            DateTime dt = DateTime.Now;
            return string.Format("{0}:{1}:{2}:{3}", dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        /// <summary>
        /// For VDir.VDirSearch the filter holds eight elements, each allowing one operator:
        /// full-text search for NameCallNumber and equality for the rest, with TimeLimit typed as
        /// Integer. Their member names are exactly the ones RetrieveVDirSearch and GetEndpointName
        /// look for, so renaming one here silently drops that criterion. Any other object type
        /// yields a filter with no elements.
        /// </summary>
        public IATVisualFilter GetFilterObject(string a_objectType)
        {
            Dictionary<string, IATVisualFilterElement> filterElementDictionary = new Dictionary<string, IATVisualFilterElement>();

            List<ATVisualFilterService.Operators> adapterAvailableOperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> endpointNameAvailableOperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> idAvailableOperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> nameCallNumberAvailableOperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> sidAvailableOperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> timeLimitAvailableoperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> atQueryAvailableoperators = new List<ATVisualFilterService.Operators>();
            List<ATVisualFilterService.Operators> identityTokenAvailableoperators = new List<ATVisualFilterService.Operators>();

            if ("VDir.VDirSearch" == a_objectType)
            {
                adapterAvailableOperators.Add(ATVisualFilterService.Operators.EQUAL);
                endpointNameAvailableOperators.Add(ATVisualFilterService.Operators.EQUAL);
                idAvailableOperators.Add(ATVisualFilterService.Operators.EQUAL);
                nameCallNumberAvailableOperators.Add(ATVisualFilterService.Operators.FULLTEXTSEARCH);
                sidAvailableOperators.Add(ATVisualFilterService.Operators.EQUAL);
                timeLimitAvailableoperators.Add(ATVisualFilterService.Operators.EQUAL);
                atQueryAvailableoperators.Add(ATVisualFilterService.Operators.EQUAL);
                identityTokenAvailableoperators.Add(ATVisualFilterService.Operators.EQUAL);

                filterElementDictionary.Add("Adapter", ATVisualFilterFactory.CreateFilterElement("Adapter", "Adapter", adapterAvailableOperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("EndpointName", ATVisualFilterFactory.CreateFilterElement("EndpointName", "EndpointName", endpointNameAvailableOperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("Id", ATVisualFilterFactory.CreateFilterElement("Id", "Id", idAvailableOperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("NameCallNumber", ATVisualFilterFactory.CreateFilterElement("NameCallNumber", "NameCallNumber", nameCallNumberAvailableOperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("SID", ATVisualFilterFactory.CreateFilterElement("SID", "SID", sidAvailableOperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("TimeLimit", ATVisualFilterFactory.CreateFilterElement("TimeLimit", "TimeLimit", timeLimitAvailableoperators, ATVisualFilterFactory.FilterElementType.Integer));
                filterElementDictionary.Add("ATQuery", ATVisualFilterFactory.CreateFilterElement("ATQuery", "ATQuery", atQueryAvailableoperators, ATVisualFilterFactory.FilterElementType.Default));
                filterElementDictionary.Add("IdentityToken", ATVisualFilterFactory.CreateFilterElement("IdentityToken", "IdentityToken", identityTokenAvailableoperators, ATVisualFilterFactory.FilterElementType.Default));
            }
            return ATVisualFilterFactory.CreateFilter("VDirSearchVisualFilter", filterElementDictionary);
        }

        /// <summary>
        /// Only the search type has a resource: a VDirSearch entry whose IDs are empty GUIDs and
        /// whose actions come from ActionManagerVDirSearch. The parent and object IDs are not
        /// consulted, and any other type gives null.
        /// </summary>
        public IATVisualObject GetResource(string a_parentID, string a_objectID, string a_objectType)
        {
            if ("VDir.VDirSearch" == a_objectType)
            {
                return new ATVisualResource("VDirSearch", string.Empty, ATGuid.EmptyGuid().ToString(),
                    ATGuid.EmptyGuid().ToString(), "VDir.VDirSearch", ActionManagerVDirSearch.Instance, null);
            }
            return null;
        }

        /// <summary>
        /// Looks the account up and, when asked and the account is usable, checks the password. A
        /// password is required only when credentials are to be validated. Every exception is
        /// swallowed, so the caller gets an object in every case. When nothing is found only
        /// UserName is set, and CredentialCondition keeps its default whenever validation did not
        /// run or threw.
        /// </summary>
        public VDWindowsAccountDetails GetWindowsAccountDetails(string a_userName, string a_password, bool a_validateCredentials)
        {
            VDWindowsAccountDetails accountDetails = new VDWindowsAccountDetails();

            if (a_userName != null && (a_password != null || a_validateCredentials == false))
            {
                accountDetails.UserName = a_userName;
                // The name is split on slash, backslash and at-sign. Three or more parts, such as
                // a\b\c, skip the lookup entirely and leave only UserName filled.
                string[] userNameSplit = a_userName.Split('/', '\\', '@');
                if ((userNameSplit.Length == 1) || (userNameSplit.Length == 2))
                {
                    bool setComputerDomain = false;
                    UserPrincipal accountPrincipal = null;
                    PrincipalContext accountContext = null;

                    // get domain or computername
                    string computerOrDomain = null;
                    // A bare name is looked up in the domain the computer belongs to. If
                    // GetComputerDomain throws, as on a computer outside a domain,
                    // computerOrDomain stays null and the local machine context is used below.
                    if (userNameSplit.Length == 1)
                    {
                        // the computer must be part of a domain
                        try
                        {
                            Domain domain = Domain.GetComputerDomain();
                            if (domain.Name != null)
                            {
                                computerOrDomain = domain.Name;
                                setComputerDomain = true;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else if (a_userName.Contains("@"))
                    {
                        // For the user@domain form the domain follows the at-sign, so user@corp
                        // looks up user in corp.
                        computerOrDomain = userNameSplit[1];
                        a_userName = userNameSplit[0];
                    }
                    else
                    {
                        computerOrDomain = userNameSplit[0];
                        a_userName = userNameSplit[1];
                    }

                    try
                    {
                        // create context
                        if (computerOrDomain == null)
                        {
                            // No domain is known, so the lookup runs against the local machine's
                            // accounts.
                            accountContext = VDAccessPrincipalContext.Create(ContextType.Machine);

                            if (accountContext != null)
                            {
                                // query context
                                accountPrincipal = UserPrincipal.FindByIdentity(accountContext, a_userName);
                            }
                        }
                        else
                        {
                            accountContext = VDAccessPrincipalContext.Create(ContextType.Domain, computerOrDomain);

                            // The machine fallback below applies only to bare names resolved
                            // through the computer's domain. An explicit domain that does not know
                            // the user leaves accountPrincipal null and the details mostly empty.
                            if (accountContext != null)
                            {
                                // query context
                                accountPrincipal = UserPrincipal.FindByIdentity(accountContext, a_userName);

                                // nothing was found in the domain(ActiveDirectory), 
                                if (setComputerDomain && accountPrincipal == null)
                                {
                                    // maybe it is a local user
                                    accountContext.Dispose();

                                    // create context
                                    accountContext = VDAccessPrincipalContext.Create(ContextType.Machine);

                                    if (accountContext != null)
                                    {
                                        // query context
                                        accountPrincipal = UserPrincipal.FindByIdentity(accountContext, a_userName);
                                    }
                                }
                            }
                        }

                        // check account
                        if (accountPrincipal != null)
                        {
                            // The password is checked only for an enabled, not locked-out account,
                            // and only when validation was requested. Enabled is nullable, and
                            // null counts as disabled. An exception in the check leaves
                            // CredentialCondition at its default, but the remaining details are
                            // still filled.
                            if (accountPrincipal.Enabled.HasValue == true && accountPrincipal.Enabled.Value == true && accountPrincipal.IsAccountLockedOut() == false && a_validateCredentials == true)
                            {
                                try
                                {
                                    // Negotiate lets the context choose Kerberos or NTLM.
                                    // accountContext is the context the principal was found in, so
                                    // an account from the machine fallback is validated locally.
                                    if (accountContext.ValidateCredentials(a_userName, a_password, ContextOptions.Negotiate) == true)
                                        accountDetails.CredentialCondition = VDWindowsAccountDetails.CredentialConditions.valid;
                                    else
                                        accountDetails.CredentialCondition = VDWindowsAccountDetails.CredentialConditions.invalid;
                                }
                                catch
                                {
                                }
                            }

                            accountDetails.Enabled = accountPrincipal.Enabled.HasValue == true && accountPrincipal.Enabled.Value == true;
                            accountDetails.IsAccountLockedOut = accountPrincipal.IsAccountLockedOut();

                            // Formatted as a 14-digit string of year, month, day, hour, minute and
                            // second, which sorts chronologically as text.
                            if (accountPrincipal.LastPasswordSet.HasValue == true)
                                accountDetails.LastPasswordSet = accountPrincipal.LastPasswordSet.Value.ToString("yyyyMMddHHmmss");

                            if (accountPrincipal.Sid != null)
                                accountDetails.Sid = accountPrincipal.Sid.ToString();
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // unload context to force re-populate on next access
                        if (accountPrincipal != null)
                            accountPrincipal.Dispose();

                        // Disposes whichever context is current; a domain context replaced by the
                        // machine fallback was already disposed there.
                        if (accountContext != null)
                            accountContext.Dispose();
                    }
                }
            }

            return accountDetails;
        }



        public void Init()
        {
        }
        #endregion

        #region private

        /// <summary>
        /// Requires an EndpointName filter element and throws ArgumentOutOfRangeException when its
        /// value is null or empty. Each virtual directory of the endpoint is cast to
        /// VirtualDirectory, so another IVDVirtualDirectory implementation would throw
        /// InvalidCastException. The result is one table, ApplicationIds, with a single string
        /// column.
        /// </summary>
        private DataSet GetConfiguredDbApplicationIds(IATVisualFilterElement[] a_filterElements)
        {
            string endpointName = GetEndpointName(a_filterElements);
            if (IsMissing(endpointName))
                throw new System.ArgumentOutOfRangeException("Missing required EndpointName in IATVisualFilterElements");

            Dictionary<IVDVirtualDirectory, CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase> vdirs = VDEngine.Instance.GetVDirsByEndPoint(endpointName);
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("ApplicationIds");
            table.Columns.Add("DbApplication", typeof(string));

            List<DataRow> addedRows = new List<DataRow>();
            StringBuilder logMsg = new StringBuilder();
            vdirs.Keys.ForEach(vdir =>
            {
                ((VirtualDirectory)vdir).GetConfiguredDbApplicationIds().ForEach(id =>
                {
                    // IDs are deduplicated across all virtual directories by scanning the rows
                    // already added, so the first occurrence wins and order follows enumeration.
                    // Directories yielding [A, B] and [B, C] produce rows A, B, C.
                    if (addedRows.Exists(dataRow => dataRow[0].ToString() == id) == true) return;
                    logMsg.AppendFormat("-> '{0}'", id); logMsg.AppendLine();
                    addedRows.Add(table.Rows.Add(id));
                });
            });

            LogDebug(() => "GetConfiguredDbApplicationIds",
                () => logMsg.ToString());

            return ds;
        }

        /// <summary>
        /// The first element named EndpointName wins, and its value is cast to string, so a
        /// non-string value throws InvalidCastException. A null value comes back as null, which
        /// IsMissing treats like the empty string returned when no such element exists.
        /// </summary>
        private string GetEndpointName(IATVisualFilterElement[] a_filterElements)
        {
            foreach (IATVisualFilterElement element in a_filterElements)
            {
                if (element.MemberName == "EndpointName")
                {
                    return (string)element.FilterValue;
                }
            }
            return string.Empty;
        }

        private bool IsMissing(string endpointName)
        {
            return string.IsNullOrEmpty(endpointName);
        }

        
        /// <summary>
        /// Same endpoint requirement and cast as GetConfiguredDbApplicationIds, but builds an
        /// AdapterInfos table of six columns, with AdapterPriority typed int.
        /// </summary>
        private DataSet GetAdapterInfos(IATVisualFilterElement[] a_filterElements)
        {
            string endpointName = GetEndpointName(a_filterElements);
            if (IsMissing(endpointName))
                throw new System.ArgumentOutOfRangeException("Missing required EndpointName in IATVisualFilterElements");

            Dictionary<IVDVirtualDirectory, CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase> vdirs = VDEngine.Instance.GetVDirsByEndPoint(endpointName);
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("AdapterInfos");
            table.Columns.Add("UniqueName", typeof(string));
            table.Columns.Add("DbApplication", typeof(string));
            table.Columns.Add("DisplayName", typeof(string));
            table.Columns.Add("AdapterType", typeof(string));
            table.Columns.Add("CreateNewData", typeof(string));
            table.Columns.Add("AdapterPriority", typeof(int));

            List<DataRow> addedRows = new List<DataRow>();
            StringBuilder logMsg = new StringBuilder();
            vdirs.Keys.ForEach(vdir =>
            {
                ((VirtualDirectory)vdir).GetAdapterInfos().ForEach(info =>
                {
                    // Rows are deduplicated by UniqueName, the first column. A later adapter with
                    // the same unique name is skipped even if its other values differ.
                    if (addedRows.Exists(dataRow => dataRow[0].ToString() == info.UniqueName) == true) return;
                    addedRows.Add(table.Rows.Add(info.UniqueName, info.ApplicationId, info.DisplayName, info.AdapterType, info.CreateNewData, info.AdapterPriority));
                    logMsg.AppendFormat("-> UniqueName: '{0}' - ApplicationId: '{1}' - DisplayName: '{2}' - AdapterType: '{3}' - CreateNewData: '{4}' - AdapterPriority: '{5}'",
                        info.UniqueName, info.ApplicationId, info.DisplayName, info.AdapterType, info.CreateNewData, info.AdapterPriority); logMsg.AppendLine();
                });
            });

            LogDebug(() => "GetAdapterInfos",
                () => logMsg.ToString());

            return ds;
        }

        /// <summary>
        /// One table, OnlineHelp, holding a single row with the documentation URL from the general
        /// settings.
        /// </summary>
        private DataSet GetOnlineHelpUrl()
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("OnlineHelp");
            table.Columns.Add("Url", typeof(string));
            string url = ATGeneralSettingsManager.Instance.UrlDocumentation;

            LogDebug(() => "GetOnlineHelpUrl",
                () => url);

            table.Rows.Add(url);

            return ds;
        }

        /// <summary>
        /// One table holding a single row with the admin info string from ChangeLogServices, the
        /// same source the change-log writer uses.
        /// </summary>
        private DataSet GetLoggedOnUserInfos()
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("LoggedOnUserInfo");
            table.Columns.Add("Info", typeof(string));
            table.Rows.Add(ChangeLogServices.GetAdminInfo());

            return ds;
        }

        /// <summary>
        /// Collects the filter values, builds or deserializes an ATQuery, sets the querying user
        /// and runs the query synchronously. It reports a result code and page count through the
        /// ref parameters. The full record list is returned; the paging information only feeds the
        /// page count.
        /// </summary>
        private List<CALBEREL.Atlas.VDir.Mapping.VDRecord> RetrieveVDirSearch(bool a_forceRefresh, IATVisualFilterElement[] a_filterElements, int a_page, ATVisualPagingInformation a_pagingInfo, ref int a_availablePages, ref ATVisualServices.EnResourceContainerResultCodes a_resultCode)
        {
            try
            {
                ATVisualResourceCollection resultValues = new ATVisualResourceCollection();
                List<CALBEREL.Atlas.VDir.Mapping.VDRecord> resultEntries = new List<CALBEREL.Atlas.VDir.Mapping.VDRecord>();

                ATQuery serializedQuery = new ATQuery();

                string vdirAdapterName = string.Empty;
                string vdirEndpointName = string.Empty;
                string id = string.Empty;
                string sid = string.Empty;
                ATGuid userGuid = ATGuid.EmptyGuid();
                string filter = string.Empty;
                int timeLimit = 0;
                string serializedATQuery = string.Empty;
                string identityToken = string.Empty;

                // Elements whose value is null keep the defaults above, and a member name repeated
                // later in the array overrides the earlier value.
                foreach (IATVisualFilterElement element in a_filterElements)
                {
                    if (element.FilterValue == null)
                        continue;
                    if (element.MemberName == "Adapter")
                    {
                        vdirAdapterName = (string)element.FilterValue;
                    }
                    if (element.MemberName == "EndpointName")
                    {
                        vdirEndpointName = (string)element.FilterValue;
                    }
                    if (element.MemberName == "Id")
                    {
                        id = (string)element.FilterValue;
                    }
                    if (element.MemberName == "NameCallNumber")
                    {
                        filter = (string)element.FilterValue;
                    }
                    if (element.MemberName == "SID")
                    {
                        sid = (string)element.FilterValue;
                    }
                    if (element.MemberName == "TimeLimit")
                    {
                        // FilterValue must be a boxed int here, or the unboxing throws. Negative
                        // limits are clamped, so -5 becomes 0.
                        timeLimit = (int)element.FilterValue;
                        if (timeLimit < 0)
                            timeLimit = 0;
                    }
                    if (element.MemberName == "ATQuery")
                    {
                        serializedATQuery = (string)element.FilterValue;
                    }
                    if (element.MemberName == "IdentityToken")
                    {
                        identityToken = (string)element.FilterValue;
                    }
                }

                bool vdActive = false;
                // An empty endpoint name, or XPS in any casing, is logged as a wrong endpoint
                // configuration. The search is then skipped and ends with -1 pages, like an
                // inactive endpoint.
                if (string.IsNullOrEmpty(vdirEndpointName) || (string.Compare(vdirEndpointName, "XPS", StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    Log.Common.LOG_ERROR("VDResourceExplorer.RetrieveVDirSearch", ResXEngine.Ids_WrongEndpointConfigObj);
                }
                else
                {
                    // vdActive becomes true only when the endpoint reports itself active;
                    // otherwise the search below is skipped.
                    VDServices.TryIsActive(vdirEndpointName, ref vdActive);
                }


                if (vdActive == true)
                {
                    bool useCategories = false;
                    bool serializedQueryUsed = false;

                    #region query object
                    // A serialized query takes precedence over the Id and NameCallNumber values:
                    // its attributes, filter and base stay as sent, and its SID and GUID replace
                    // the SID filter value. Deserialization goes through ATQueryBinder, which
                    // refuses any type outside its short list.
                    if (string.IsNullOrEmpty(serializedATQuery) == false)
                    {
                        try
                        {
                            serializedQuery = ATSerialisationServices.FromBinaryString(serializedATQuery, default(StreamingContext), new ATQueryBinder()) as ATQuery;
                            // the user prevails, not the user of Dashboard
                            sid = serializedQuery.UserSID;
                            userGuid = serializedQuery.UserGuid;
                            serializedQueryUsed = true;
                        }
                        catch (Exception)
                        {
                            // On failure only a debug line is written and serializedQueryUsed
                            // stays false, so the setup block below still runs.
                            System.Diagnostics.Debug.WriteLine("<XpRes> Could not deserialize serialized ATQuery");
                        }
                    }
                    else
                    {
                        // Without an Id, the text becomes a full-text search over the common
                        // columns. A leading dot is stripped and switches on the public category:
                        // '.abc' searches for 'abc' and, with adapter Default, also covers public.
                        if (id.Equals(string.Empty) == true)
                        {
                            if (filter != null && filter.StartsWith(".") == true)
                            {
                                filter = filter.Substring(1);
                                useCategories = true;
                            }
                            serializedQuery.Attributes = VDirCltDefines.AppLinkColumns.GetArrayCommon();
                            serializedQuery.Filter = new ATQueryElementFullTextSearch(null, filter);
                        }
                        else
                        {
                            // With an Id the search is an exact match on the ID attribute and
                            // fetches all columns.
                            serializedQuery.Attributes = VDirCltDefines.AppLinkColumns.GetArrayAll();
                            serializedQuery.Filter = new ATQueryElementEqual("ID", id);
                        }
                    }
                    #endregion query object

                    #region setup query
                    // Modifiers, limits and search base are set only for queries composed here; a
                    // deserialized query keeps its own.
                    if (serializedQueryUsed == false)
                    {
                        serializedQuery.SearchModifiers = new string[] { VDSearchModifierFilterHelper.BestPrioModifier };
                        serializedQuery.SizeLimit = 0;
                        serializedQuery.TimeLimit = timeLimit;
                        // Empty or All searches from the root. Default searches common and
                        // private, plus public after a leading dot. A value starting with common,
                        // private or public is split on commas, so 'common,public' gives two
                        // categories. Anything else is taken as a single adapter name.
                        if (vdirAdapterName.Equals(string.Empty) || vdirAdapterName.Equals("All"))
                        {
                            serializedQuery.SetBaseDN2Root();
                        }
                        else if (vdirAdapterName.Equals("Default"))
                        {
                            StringCollection raCategories = new StringCollection();
                            raCategories.AddRange(new string[] { "common", "private" });
                            if (useCategories == true)
                                raCategories.Add("public");
                            serializedQuery.SetBaseDN2Category(raCategories);
                        }
                        else if (vdirAdapterName.StartsWith("common") || vdirAdapterName.StartsWith("private") || vdirAdapterName.StartsWith("public"))
                        {
                            StringCollection raCategories = new StringCollection();
                            raCategories.AddRange(vdirAdapterName.Split(','));
                            serializedQuery.SetBaseDN2Category(raCategories);
                        }
                        else
                        {
                            serializedQuery.SetBaseDN2Adapter(vdirAdapterName);
                        }
                    }
                    #endregion setup query

                    #region UserGuid and UserSID
                    // The caller's identity decides which user the query runs as. The filter's
                    // user values are overridden unless the caller is the external-system account.
                    ATClientIdentity identity = ATAuthenticationServices.ClientIdentity;
                    if (identity == null)
                    {
                        serializedQuery.UserGuid = ATGuid.EmptyGuid();
                        serializedQuery.UserSID = string.Empty;
                    }
                    else if (identity.UserGuid == ATServices.UserXSExternalSystemAccessGuid)
                    {
                        // For the external-system account without a token, the user comes from the
                        // serialized query. When none was sent, userGuid is the empty GUID and sid
                        // is the SID filter value.
                        if (string.IsNullOrEmpty(identityToken) == true)
                        {
                            // use serialized query object
                            serializedQuery.UserGuid = userGuid;
                            serializedQuery.UserSID = sid;
                        }
                        else
                        {
                            // We need the resoluation from an token to the guid
                            ATGuid queryUserGuid = ATAuthenticationServices.TryResolveIdentityToken(identityToken);
                            if (queryUserGuid.IsEmptyGuid == true)
                            {
                                // A token that resolves to no user ends the search with no records
                                // and leaves the ref arguments as the caller passed them.
                                return new List<CALBEREL.Atlas.VDir.Mapping.VDRecord>();
                            }

                            // Only the GUID is set from the token; UserSID keeps whatever the
                            // query already held.
                            serializedQuery.UserGuid = queryUserGuid;
                        }
                    }
                    else
                    {
                        // use logged on user
                        serializedQuery.UserGuid = identity.UserGuid;
                        // Any other caller searches as itself, identified by GUID with the SID
                        // cleared.
                        serializedQuery.UserSID = string.Empty;
                    }
                    #endregion UserGuid and UserSID

                    //start query
                    int result = VDServices.SyncQuery(vdirEndpointName, serializedQuery, ref resultEntries);
                    // Maps SyncQuery's numeric result to container codes; any value without its
                    // own case, 0 included, counts as Successful.
                    switch (result)
                    {
                        case 1:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.ResultsExceeded;
                            break;
                        case 3:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.Unrecoverable;
                            break;
                        case 4:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.Busy;
                            break;
                        case 88:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.NoActualEndpointConfiguration;
                            break;
                        case 200:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.TimeLimitExceeded;
                            break;
                        case 201:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.SizeLimitExceeded;
                            break;
                        default:
                            a_resultCode = ATVisualServices.EnResourceContainerResultCodes.Successful;
                            break;
                    }

                    if (resultEntries.Count > 0)
                    {
                        // Ceiling division with a default page size of 20: 45 records give
                        // (45-1)/20+1 = 3 pages, 40 give 2 and 1 gives 1. With no records the
                        // count is left as passed in.
                        a_availablePages = (resultEntries.Count - 1) / ((a_pagingInfo == null) ? 20 : a_pagingInfo.PageSize) + 1;
                    }
                }
                else
                {
                    // -1 pages marks a search that never ran because the endpoint is inactive,
                    // misnamed or missing. An active search without hits leaves the count as
                    // passed in.
                    a_availablePages = -1;
                }


                return resultEntries;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad cast of a filter value, reaches the caller as a
                // plain Exception with only the message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Binds only the types a serialized ATQuery is made of: those of its own assembly, the list
        /// behind its collections and the Guid inside its ATGuid.
        /// </summary>
        private sealed class ATQueryBinder : ATVersionSetterBinder
        {
            /// <summary>
            /// The base binder resolves the name first. An unresolved type, or any type outside
            /// ATQuery's assembly, ArrayList and Guid, throws SerializationException, which aborts
            /// deserialization and is caught in RetrieveVDirSearch.
            /// </summary>
            public override Type BindToType(string a_assemblyName, string a_typeName)
            {
                Type type = base.BindToType(a_assemblyName, a_typeName);
                if (type != null && (type.Assembly == typeof(ATQuery).Assembly || type == typeof(ArrayList) || type == typeof(Guid)))
                    return type;
                throw new SerializationException("Type not permitted: " + a_typeName);
            }
        }

        #endregion

        /// <summary>
        /// Loads the user manager through the loader on first access and caches it. A null result
        /// is not cached, so the next access tries again.
        /// </summary>
        internal static IATUserManager UserManager
        {
            get
            {
                IATUserManager mgr = s_userManager;
                if (mgr == null)
                    s_userManager = mgr = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as IATUserManager;

                return mgr;
            }
        }

        /// <summary>
        /// This and the next two members forward to the shared WCF explorers for server start
        /// state, the user's language and admin status.
        /// </summary>
        public bool IsServerStartComplete()
        {
            return ATVisualResourceExplorerServerWcf.Instance.IsServerStartComplete();
        }

        public string GetUserLanguage()
        {
            return ATVisualResourceExplorerUserWcf.Instance.GetUserLanguage();
        }

        public bool IsAdmin()
        {
            return ATVisualResourceExplorerUserWcf.Instance.IsAdmin();
        }

        /// <summary>
        /// Forwards to ATVisualActionLogging.Log with the container argument placed before the
        /// changed object.
        /// </summary>
        public void WriteToChangeLog(string a_actionId, string a_adminInfo, string a_changedObject, string a_changedObjectContainer, string a_description, bool a_isRoleSuperAdmin)
        {
            ATVisualActionLogging.Log(a_actionId, a_adminInfo, a_changedObjectContainer, a_changedObject, a_description, a_isRoleSuperAdmin);
        }

        /// <summary>
        /// Writes one DashboardChanged entry per item, fetching the admin info once for the whole
        /// list; an empty list writes nothing. The changed-object description goes in the container
        /// position of the overload above, and the fixed text Dashboard in its object position.
        /// </summary>
        public void WriteToChangeLog(List<DashboardConfigChangedData> a_configChangedData)
        {
            string adminInfo = ChangeLogServices.GetAdminInfo();

            foreach(DashboardConfigChangedData data in a_configChangedData)
            {
                string changedObject = GetChangedObject(data);

                // Recomputed for every item from the same adminInfo, so all entries of one call
                // carry the same flag.
                bool isRoleSuperAdmin = ChangeLogServices.IsRoleSuperAdmin(adminInfo);

                WriteToChangeLog("DashboardChanged", adminInfo, "Dashboard", changedObject, "", isRoleSuperAdmin);
            }
        }

        /// <summary>
        /// Checks the flags in a fixed order: changes before deletions, and within each app link,
        /// client, container, then dashboard. It describes the first flag that is set. An item with
        /// none of the eight flags is reported as an imported solution, using its FileName.
        /// </summary>
        private string GetChangedObject(DashboardConfigChangedData a_configChangedData)
        {
            if (a_configChangedData.IsChangedAppLink == true)
            {
                return ResXEngine.Ids_DashboardChangedAppLink(a_configChangedData.ApplicationId, a_configChangedData.AppLinkName);
            }

            if(a_configChangedData.IsChangedClient == true)
            {
                return ResXEngine.Ids_DashboardChangedClient(a_configChangedData.ClientName);
            }

            if (a_configChangedData.IsChangedContainer == true)
            {
                return ResXEngine.Ids_DashboardChangedContainer(a_configChangedData.ContainerName);
            }

            if (a_configChangedData.IsChangedDashboard == true)
            {
                return ResXEngine.Ids_DashboardChangedDashboard(a_configChangedData.DashboardName);
            }

            if (a_configChangedData.IsDeletedAppLink == true)
            {
                return ResXEngine.Ids_DashboardDeletedAppLink(a_configChangedData.ApplicationId, a_configChangedData.AppLinkName);
            }

            if (a_configChangedData.IsDeletedClient == true)
            {
                return ResXEngine.Ids_DashboardDeletedClient(a_configChangedData.ClientName);
            }

            if (a_configChangedData.IsDeletedContainer == true)
            {
                return ResXEngine.Ids_DashboardDeletedContainer(a_configChangedData.ContainerName);
            }

            if (a_configChangedData.IsDeletedDashboard == true)
            {
                return ResXEngine.Ids_DashboardDeletedDashboard(a_configChangedData.DashboardName);
            }

            return ResXEngine.Ids_DashboardSolutionImported(a_configChangedData.FileName);
        }
    }
    #endregion
}
