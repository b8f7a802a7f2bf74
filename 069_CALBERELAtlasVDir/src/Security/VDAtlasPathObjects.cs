/*
 * Builds lists of access-path entries for users, administrators and groups, either from the
 * loader-provided user manager or from a directory query, plus M365 group entries through a
 * library loaded by reflection. The public GetEntries reads bit flags in the search range to
 * choose groups, users or both, then hands off to private overloads that either list everything or
 * filter by a lowercased substring. FindUsersByAttribute instead builds a substring query, runs it
 * over the organisation root's child objects and converts each result through getProp and
 * fillUser. Manager calls swallow exceptions, so a failing source adds no entries instead of
 * aborting the whole list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Container;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Loader;

namespace CALBEREL.Atlas.VDir.Security
{
    public class VDAtlasPathObjects
    {
        internal VDAtlasPathObjects()
        {
        }

        #region implementation

        /// <summary>
        /// Directory property names that findUsers requests and getProp reads back; PropIsAdmin is
        /// only read when skipAdmins is set.
        /// </summary>
        internal const string PropAccountName = "calberelAtlas_user_accountName";
        internal const string PropFirstName = "givenName";
        internal const string PropLastName = "sn";
        internal const string PropIsAdmin = "calberelAtlas_user_isAdmin";

        /// <summary>
        /// Passed by findUsers as the only valid category, so query results are limited to objects
        /// of this class.
        /// </summary>
        internal const string ClassUser = "person";

        /// <summary>
        /// Returns null for a null attribute or value and for any exception during the search.
        /// Otherwise it returns a list of VDAccessAtlasPath entries, which may be empty; findUsers
        /// returns without adding anything when the query cannot be built or the directory call
        /// fails.
        /// </summary>
        public static ArrayList FindUsersByAttribute(string a_attr, string a_value, bool skipAdmins = false)
        {
            if ((a_attr == null) || (a_value == null))
            {
                return null;
            }

            ArrayList rslt = new ArrayList();

            try
            {
                findUsers(rslt, a_attr, a_value, skipAdmins);
            }
            catch (Exception)
            {
                rslt = null;
            }

            return rslt;
        }

        /// <summary>
        /// With no search, everything is listed, groups first and then users. Otherwise Range is
        /// read as bit flags: a Range holding both the GROUPS and USERS bits appends group entries
        /// before user entries, each filtered by the same Prefix, and a Range holding neither adds
        /// nothing. Entries are appended to the caller's list, which is not cleared first.
        /// </summary>
        public static void GetEntries(ArrayList a_userList, AccessPathSearch a_search)
        {
            if (null == a_search)
            {
                GetEntries(VDACEType.GROUP, a_userList);
                GetEntries(VDACEType.USER, a_userList);
                return;
            }

            // Groups (= Mandants) ?
            if (((int)VDSecurityView.ViewType.GROUPS & a_search.Range) != 0)
            {
                GetEntries(VDACEType.GROUP, a_search.Prefix, a_userList);
            }

            // Users ?
            if (((int)VDSecurityView.ViewType.USERS & a_search.Range) != 0)
            {
                GetEntries(VDACEType.USER, a_search.Prefix, a_userList);
            }
        }

        /// <summary>
        /// Unfiltered listing. For users it appends every user from the user manager, then every
        /// administrator. Both get ACE type USER, Name is the account name or, when that is empty,
        /// the last name, and DisplayName is the last name. Administrator entries carry no DN. Each
        /// source has its own try block, so an exception from the user query still lets
        /// administrators be listed.
        /// </summary>
        private static void GetEntries(VDACEType a_entryType, ArrayList a_list)
        {
            if (a_entryType == VDACEType.USER)
            {
                ArrayList aletUsers = null;
                try
                {
                    aletUsers = UserManager.UserGetAll();
                }
                catch (Exception)
                {
                    aletUsers = null;
                }
                if (aletUsers != null)
                {
                    foreach (ATUserSerial userItem in aletUsers)
                    {
                        if (userItem != null)
                        {
                            VDAccessAtlasPath path = new VDAccessAtlasPath(userItem.ObjectGuid.ToString(), null);
                            path.DN = userItem.DN;
                            path.ACEType = VDACEType.USER;
                            path.Name = string.IsNullOrEmpty(userItem.AccountName) ? userItem.LastName : userItem.AccountName;
                            path.LastName = userItem.LastName;
                            path.DisplayName = userItem.LastName;
                            a_list.Add(path);
                        }
                    }
                }

                List<ATAdministrator> alatAdmins = null;
                try
                {
                    alatAdmins = AdminManager.AdminQueryAll();
                }
                catch (Exception)
                {
                    alatAdmins = null;
                }
                if (alatAdmins != null)
                {
                    foreach (ATAdministrator adminItem in alatAdmins)
                    {
                        if (adminItem != null)
                        {
                            VDAccessAtlasPath path = new VDAccessAtlasPath(adminItem.ObjectGuid.ToString(), null);
                            path.ACEType = VDACEType.USER;
                            path.Name = string.IsNullOrEmpty(adminItem.AccountName) ? adminItem.LastName : adminItem.AccountName;
                            path.LastName = adminItem.LastName;
                            path.DisplayName = adminItem.LastName;
                            a_list.Add(path);
                        }
                    }
                }
            }
            else
            {
                // Groups here are config groups linked to their branch through GuidBranch; a
                // config group whose branch cannot be found is skipped.
                List<ATBranch> allBranches = null;
                List<ATConfigGroup> allConfigGroups = null;

                try
                {
                    UserManager.QueryAll(out allBranches, out allConfigGroups);
                }
                catch (Exception)
                {
                    allBranches = null;
                    allConfigGroups = null;
                }

                if (allConfigGroups != null)
                {
                    foreach (var configGroup in allConfigGroups)
                    {
                        if (configGroup == null)
                        {
                            continue;
                        }

                        ATBranch branch = allBranches.FirstOrDefault(b => b != null && b.ObjectGuid == configGroup.GuidBranch);
                        if (branch == null)
                        {
                            continue;
                        }

                        VDAccessAtlasPath path = new VDAccessAtlasPath(configGroup.ObjectGuid.ToString(), null);
                        path.ACEType = VDACEType.GROUP;
                        path.DN = configGroup.ReadableDN;

                        // A config group of type "default" stands for the branch itself, so it is
                        // listed under the bare branch name, such as "Berlin"; a group "Support"
                        // in that branch would become "Berlin/Support".
                        if (configGroup.Type == "default")
                        {
                            path.DisplayName = branch.Name;
                            path.LastName = branch.Name;
                        }
                        else
                        {
                            // DisplayName should be [branch name] + "/" + [group name]
                            path.DisplayName = string.Format("{0}/{1}", branch.Name, configGroup.Name);
                            path.LastName = string.Format("{0}/{1}", branch.Name, configGroup.Name);
                        }

                        a_list.Add(path);
                    }
                }
            }
        }

        /// <summary>
        /// Filtered listing; a null or empty filter falls back to the unfiltered overload. Because
        /// the filter is lowercased once here, the local comparisons below only need to lowercase
        /// the candidate text.
        /// </summary>
        private static void GetEntries(VDACEType a_entryType, string a_filterValue, ArrayList a_list)
        {
            if (String.IsNullOrEmpty(a_filterValue))
            {
                GetEntries(a_entryType, a_list);
                return;
            }

            // NOTE: Make a_filterValue lower in order to do ignore case compare!!

            // Filterwert in Kleinbuchstaben umwandeln, damit der Compare IgnoreCase machen kann!!
            a_filterValue = a_filterValue.ToLower();

            if (a_entryType == VDACEType.USER)
            {
                // Users
                ArrayList aletUsers = null;
                try
                {
                    // The filter mode matches on account, first and last name, and the lowercased
                    // filter is passed as the search value.
                    aletUsers = UserManager.UserGetAll3(String.Empty, ATUserServices.User.Filter.FILTER_BY_ACCOUNTNAME_FIRSTNAME_LASTNAME, a_filterValue);
                }
                catch (Exception)
                {
                    aletUsers = null;
                }
                if (aletUsers != null)
                {
                    foreach (ATUserSerial userItem in aletUsers)
                    {
                        if (userItem != null)
                        {
                            VDAccessAtlasPath path = new VDAccessAtlasPath(userItem.ObjectGuid.ToString(), null);
                            path.DN = userItem.DN;
                            path.ACEType = VDACEType.USER;
                            path.Name = String.IsNullOrEmpty(userItem.AccountName) ? userItem.LastName : userItem.AccountName;
                            path.LastName = userItem.LastName;
                            path.DisplayName = userItem.LastName;
                            a_list.Add(path);
                        }
                    }
                }

                // Admins
                List<ATAdministrator> alatAdmins = null;
                try
                {
                    alatAdmins = AdminManager.AdminQueryAll();
                }
                catch (Exception)
                {
                    alatAdmins = null;
                }
                if (alatAdmins != null)
                {
                    // Administrators have no filtered query, so all of them are fetched and
                    // checked locally with ATSearchString against the same three fields the user
                    // query filters on.
                    ATSearchString searchStr = new ATSearchString(a_filterValue);
                    foreach (ATAdministrator adminItem in alatAdmins)
                    {
                        if ((adminItem != null)
                            && searchStr.Check(
                                new string[] { adminItem.AccountName, adminItem.FirstName, adminItem.LastName }))
                        {
                            VDAccessAtlasPath path = new VDAccessAtlasPath(adminItem.ObjectGuid.ToString(), null);
                            path.ACEType = VDACEType.USER;
                            path.Name = string.IsNullOrEmpty(adminItem.AccountName) ? adminItem.LastName : adminItem.AccountName;
                            path.LastName = adminItem.LastName;
                            path.DisplayName = adminItem.LastName;
                            a_list.Add(path);
                        }
                    }
                }
            }
            else
            {
                List<ATBranch> allBranches = null;
                List<ATConfigGroup> allConfigGroups = null;

                try
                {
                    UserManager.QueryAll(out allBranches, out allConfigGroups);
                }
                catch (Exception)
                {
                    allBranches = null;
                    allConfigGroups = null;
                }

                // Groups match in two ways. First, a branch whose name contains the filter
                // contributes its default config group, found through GuidConfigGroupDefault and
                // listed under the branch name; the inner loop stops at the first match.
                if (allBranches != null)
                {
                    foreach (var branch in allBranches)
                    {
                        if (branch == null)
                        {
                            continue;
                        }

                        if (branch.Name.ToLower().IndexOf(a_filterValue) < 0)
                        {
                            continue;
                        }

                        foreach (var configGroup in allConfigGroups)
                        {
                            if (configGroup == null)
                            {
                                continue;
                            }

                            if (branch.GuidConfigGroupDefault == configGroup.ObjectGuid)
                            {
                                VDAccessAtlasPath path = new VDAccessAtlasPath(configGroup.ObjectGuid.ToString(), null);
                                path.ACEType = VDACEType.GROUP;
                                path.DN = configGroup.ReadableDN;
                                path.DisplayName = branch.Name;
                                path.LastName = branch.Name;
                                a_list.Add(path);
                                break;
                            }
                        }
                    }
                }

                // Second, non-default config groups match on their own name and, unlike the
                // unfiltered listing, show only that name without the branch. Default groups are
                // skipped here and are reached only through their branch above. For example, the
                // filter "Sales" becomes "sales"; branch "North Sales" yields its default group as
                // "North Sales", and a group "SalesTeam" yields "SalesTeam".
                if (allConfigGroups != null)
                {
                    foreach (var configGroup in allConfigGroups)
                    {
                        if ((configGroup == null) || (configGroup.Type == "default"))
                        {
                            continue;
                        }

                        if (configGroup.Name.ToLower().IndexOf(a_filterValue) < 0)
                        {
                            continue;
                        }

                        VDAccessAtlasPath path = new VDAccessAtlasPath(configGroup.ObjectGuid.ToString(), null);
                        path.ACEType = VDACEType.GROUP;
                        path.DN = configGroup.ReadableDN;
                        path.DisplayName = configGroup.Name;
                        path.LastName = configGroup.Name;
                        a_list.Add(path);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the DN and the name fields from a directory object into the path and marks it as
        /// a user. When the account-name property is absent, the last name is used as Name: a
        /// person with no account name and sn "Meyer" gets "Meyer" for Name, LastName and
        /// DisplayName. Does nothing if either argument is null.
        /// </summary>
        private static void fillUser(VDAccessAtlasPath a_target, ATDirectoryObject a_source)
        {
            if ((a_target == null) || (a_source == null))
            {
                return;
            }

            a_target.DN = a_source.DN;
            a_target.ACEType = VDACEType.USER;

            string acctName = getProp(PropAccountName, a_source);
            string lastName = getProp(PropLastName, a_source);

            if (acctName == null)
            {
                acctName = lastName;
            }

            a_target.Name = acctName;
            a_target.LastName = lastName;
            a_target.DisplayName = lastName;
        }

        /// <summary>
        /// Returns the first value of the named property. It returns null when the name is null,
        /// the object has no property dictionary, the property is missing or has no values, or
        /// reading it throws.
        /// </summary>
        private static string getProp(string a_propName, ATDirectoryObject a_source)
        {
            if (null == a_propName)
            {
                return null;
            }

            ATDirectoryPropertyDictionary alatProps = a_source.Properties;
            if (null == alatProps)
            {
                return null;
            }

            string val = null;
            try
            {
                ATDirectoryProperty prop = alatProps[a_propName];

                if (null != prop)
                {

                    ATDirectoryValue propVal = prop.Values;
                    if (propVal.Count > 0)
                    {
                        val = propVal.ValueArray[0];
                    }
                }
            }
            catch
            {
                val = null;
            }

            return val;
        }

        /// <summary>
        /// Builds a query whose filter is a substring element on the given attribute and value; any
        /// exception while building it yields null, which findUsers treats as no results.
        /// </summary>
        private static ATQuery createAttrQuery(string a_attribute, string a_value)
        {
            ATQuery qry;
            try
            {
                ATQueryElementSubstring substr = new ATQueryElementSubstring(a_attribute, a_value);
                qry = new ATQuery();
                qry.Filter = substr;
            }
            catch (Exception)
            {
                qry = null;
            }

            return qry;
        }

        /// <summary>
        /// Searches the child objects of the organisation root, limited to the person category, and
        /// requests only the four properties that fillUser and the admin check read. A directory
        /// error is logged and ends the search with nothing added.
        /// </summary>
        private static void findUsers(ArrayList a_list, string a_attr, string a_value, bool skipAdmins)
        {
            ATGuid rootGuid = ATDirectoryServices.OrganisationRootGuid;

            ATQuery query;
            string classUser = VDAtlasPathObjects.ClassUser;

            query = createAttrQuery(a_attr, a_value);
            if (null == query)
            {
                return;
            }

            string[] validCategories = new string[] { classUser };
            string[] nameList = new string[] { VDAtlasPathObjects.PropAccountName, VDAtlasPathObjects.PropFirstName, VDAtlasPathObjects.PropLastName, VDAtlasPathObjects.PropIsAdmin };

            ATDirectoryObjectDictionary obj;
            try
            {
                obj = ATDirectoryServices.GetChildObjects(rootGuid, nameList, validCategories, query, true);
            }
            catch (Exception e)
            {
                CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("VDAtlasPathObjects.findUsers(ArrayList a_list, string a_namePrefix, bool a_isUser)", e);
                obj = null;
            }

            if (obj == null)
            {
                return;
            }

            foreach (object entry in obj)
            {
                if (null == entry)
                {
                    continue;
                }

                ATDirectoryObject aliaseEntry = entry as ATDirectoryObject;
                if (aliaseEntry == null)
                {
                    continue;
                }

                // With skipAdmins set, an entry whose isAdmin property reads "true" in any letter
                // case, such as "True", is left out; a missing property counts as not admin.
                if (skipAdmins)
                {
                    string isAdm = getProp(PropIsAdmin, aliaseEntry);
                    if (isAdm != null && isAdm.ToLower() == "true")
                    {
                        continue;
                    }
                }

                // The object GUID string becomes the path key; fillUser then adds the DN and the
                // names.
                VDAccessAtlasPath path = new VDAccessAtlasPath(aliaseEntry.ObjectGuid.ToString(), null);
                fillUser(path, aliaseEntry);
                a_list.Add(path);
            }
        }
        #endregion

        #region private properties

        /// <summary>
        /// Each read asks the loader again and overwrites the static field, so the field holds the
        /// result of the most recent lookup; the lock serializes these lookups across threads.
        /// </summary>
        private static User.IATUserManager UserManager
        {
            get
            {
                lock (typeof(VDAtlasPathObjects))
                {
                    m_sUserManager = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as User.IATUserManager;
                    return m_sUserManager;
                }
            }
        }

        /// <summary>
        /// Requests the same loader object name as UserManager and casts it to the administrator
        /// interface. The as-cast gives null if the object does not implement that interface; the
        /// callers then get an exception from AdminQueryAll, which they catch, and no
        /// administrators are listed.
        /// </summary>
        private static User.IATAdministratorManager AdminManager
        {
            get
            {
                lock (typeof(VDAtlasPathObjects))
                {
                    m_sAdminManager = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as User.IATAdministratorManager;
                    return m_sAdminManager;
                }
            }
        }

        private static IATUserManager m_sUserManager = null;
        private static IATAdministratorManager m_sAdminManager = null;

        #endregion
    }

    public class VDM365PathObjects
    {
        /// <summary>
        /// Throws unless running in the server process, and adds nothing for an invalid app
        /// configuration. The proxy is initialized with tenant, app ID and secret; on failure, its
        /// first message becomes the exception text. The string returned by Init is passed as the
        /// token to the group search. Groups are searched only when Range has the M365GROUPS bit,
        /// and each becomes a path keyed by group ID with its display name.
        /// </summary>
        public static void GetEntries(ArrayList a_userList, VDAccessM365Path a_search)
        {
            if (!CALBEREL.Atlas.ExternalProcess.ATProcessInfo.IsInServerProcess)
            {
                throw new InvalidOperationException("This method can only be called from the server process.");
            }

            var appConfig = a_search.AppConfig;
            if (!appConfig.IsValid)
            {
                return;
            }

            M365PatchObjectsProxy m365PatchObjectsProxy = new M365PatchObjectsProxy();

            var initResult = m365PatchObjectsProxy.Init(appConfig.TenantId, appConfig.AppId, appConfig.AppSecret);
            if (initResult.Failed)
            {
                throw new InvalidOperationException(initResult.Messages.FirstOrDefault());
            }

            if ((a_search.Search.Range & (int)VDSecurityView.ViewType.M365GROUPS) != 0)
            {
                foreach (var group in m365PatchObjectsProxy.SearchM365Groups(a_search.Search.Prefix, initResult.Data))
                {
                    a_userList.Add(new VDAccessM365Path(group.GroupID, group.DisplayName));
                }
            }
        }

        /// <summary>
        /// Reaches a class in M365Library.dll only through reflection. The Type is cached in a
        /// static field shared by all proxies, while each proxy holds its own instance; Init must
        /// succeed before SearchM365Groups, which needs both.
        /// </summary>
        class M365PatchObjectsProxy
        {
            private const string ClassTypeName = "CALBEREL.Atlas.VDir.M365.M365PathObjects";
            static readonly object s_sync = new object();
            object m_instance;
            static Type s_cachedType;

            /// <summary>
            /// Loads the type once under s_sync, creates an instance and calls its Init method by
            /// name with the three credentials. Any exception, including a missing library, type or
            /// method, becomes a failed result carrying the message instead of being thrown. An
            /// exception thrown inside Init arrives wrapped in TargetInvocationException, so the
            /// reported message is the wrapper's.
            /// </summary>
            public Atlas.ATOperationResult<string> Init(string a_tenantId, string a_appId, string a_appSecret)
            {
                try
                {
                    lock (s_sync)
                    {
                        if (!IsTypeCached())
                        {
                            LoadTypeToCacheByReflection();
                        }
                    }

                    m_instance = CreateM365PathObjectsInstance();

                    var methodInvokeResult = m_instance.GetType().GetMethod("Init").Invoke(m_instance, new object[] { a_tenantId, a_appId, a_appSecret });
                    return (ATOperationResult<string>)methodInvokeResult;
                }
                catch (Exception e)
                {
                    var errorMsg = "Failed to create DM365PathObject using reflection: " + e.Message;
                    return ATOperationResult<string>.CreateFailed(errorMsg);
                }
            }

            private bool IsTypeCached()
            {
                return s_cachedType != null;
            }

            /// <summary>
            /// The recheck makes a repeat call a no-op. The library is loaded from the application
            /// base directory. If it lacks the named class, GetType returns null, the cache stays
            /// empty, and the next Init tries again.
            /// </summary>
            private void LoadTypeToCacheByReflection()
            {
                if (s_cachedType != null)
                {
                    return;
                }

                var assemblyPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "M365Library.dll");
                var assembly = Assembly.LoadFrom(assemblyPath);
                s_cachedType = assembly.GetType(ClassTypeName);
            }

            private object CreateM365PathObjectsInstance()
            {
                return Activator.CreateInstance(s_cachedType);
            }

            /// <summary>
            /// Calls the library's SearchM365Groups by name on the instance created in Init and
            /// casts the result to a list of ID and name tuples. Unlike Init, errors here are not
            /// caught and reach the caller of GetEntries.
            /// </summary>
            public List<(string GroupID, string DisplayName)> SearchM365Groups(string a_prefix, string a_token)
            {                
                var methodInfo = s_cachedType.GetMethod("SearchM365Groups");
                object[] parameters = new object[] { a_prefix, a_token };

                object result = methodInfo.Invoke(m_instance, parameters);
                return (List<(string GroupID, string DisplayName)>)result;
            }
        }
    }
}
