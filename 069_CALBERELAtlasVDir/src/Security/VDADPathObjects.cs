using System.Collections;
using System.DirectoryServices;

namespace CALBEREL.Atlas.VDir.Security
{
    ///////////////////////////////////
    ///<summary>
    /// Methods for searching the directory
    ///</summary>
    ///////////////////////////////////
    public class VDADPathObjects : ADDefines
    {
        /////////////////////////////////////////////////////////////////////////
        /// <summary>VDADPathObjects</summary>
        /////////////////////////////////////////////////////////////////////////
        internal VDADPathObjects()
        {
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all users
        ///</summary>
        ///////////////////////////////////
        public static void GetUsers(ArrayList a_userList)
        {
            // A null list makes every lookup a no-op instead of an error.
            if (a_userList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            // A null Key means no scope restriction, so all domains are searched.
            path.Key = null;
            path.Search = new AccessPathSearch();
            // Range values here: 1 users, 2 groups, 4 domains.
            path.Search.Range = 1; // Users
            path.Search.Prefix = null;
            GetEntries(a_userList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all users, starting with a_prefix
        ///</summary>
        ///////////////////////////////////
        public static void GetUsers(ArrayList a_userList, string a_prefix)
        {
            if (a_userList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            path.Key = null;
            path.Search = new AccessPathSearch();
            path.Search.Range = 1; // Users
            path.Search.Prefix = a_prefix;
            GetEntries(a_userList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all users of a_path's group
        ///</summary>
        ///////////////////////////////////
        public static void GetUsers(ArrayList a_userList, VDAccessADPath a_path)
        {
            if (a_userList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            // a_path is dereferenced without a null check; only its Key is kept, and any search
            // settings it carries are replaced.
            path.Key = a_path.Key;
            path.Search = new AccessPathSearch();
            path.Search.Range = 1; // Users
            path.Search.Prefix = null;
            GetEntries(a_userList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all groups in all domains
        ///</summary>
        ///////////////////////////////////
        public static void GetGroups(ArrayList a_groupList)
        {
            if (a_groupList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            path.Key = null;
            path.Search = new AccessPathSearch();
            path.Search.Range = 2; // Groups
            path.Search.Prefix = null;
            GetEntries(a_groupList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all groups in all domains starting with a_prefix
        ///</summary>
        ///////////////////////////////////
        public static void GetGroups(ArrayList a_groupList, string a_prefix)
        {
            if (a_groupList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            path.Key = null;
            path.Search = new AccessPathSearch();
            path.Search.Range = 2; // Groups
            path.Search.Prefix = a_prefix;
            GetEntries(a_groupList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns all groups & domains of a_path
        ///</summary>
        ///////////////////////////////////
        public static void GetGroups(ArrayList a_groupList, VDAccessADPath a_path)
        {
            if (a_groupList == null)
            {
                return;
            }

            VDAccessADPath path = new VDAccessADPath();
            path.Key = a_path.Key;
            path.Search = new AccessPathSearch();
            path.Search.Range = 2; // Groups
            path.Search.Prefix = null;
            GetEntries(a_groupList, path);
        }

        ///////////////////////////////////
        ///<summary>
        /// Returns the type & name of all AD-Objects of path a_path
        ///</summary>
        ///////////////////////////////////
        public static void GetEntries(ArrayList a_objectList, VDAccessADPath a_path)
        {
            if (a_objectList == null)
            {
                return;
            }

            if (a_path == null)
            {
                return;
            }

            ArrayList result;
            AccessPathSearch search = a_path.Search;
            if (search == null)
            {
                // no search, just get me all domains
                GetDomains(a_objectList);
                return;
            }

            // Domain range takes precedence: users and groups in the same search are ignored.
            if (search.IncludesRange(4)) // Domains
            {
                GetDomains(a_objectList);
                return;
            }

            // else, search!
            string scope = null;
            if (a_path.Key != null)
            {
                scope = a_path.Key;
            }

            // User and group ranges are not exclusive; both result sets are appended when both
            // bits are set.
            if (search.IncludesRange(1)) // Users
            {
                result = ADSearchSubtree.EnumerateUsers(scope, a_path.Search.Prefix);
                addRange(a_objectList, result);
            }

            if (search.IncludesRange(2)) // Groups
            {
                result = ADSearchSubtree.EnumerateGroups(scope, a_path.Search.Prefix);
                addRange(a_objectList, result);
            }

            // see if we can locate a single user using windows ADAPI-calls
            if (a_objectList.Count < 1 && a_path != null && a_path.Search != null && !string.IsNullOrEmpty(a_path.Search.Prefix))
            {
                VDAccessADPath selected = ADSearchWin.Lookup(a_path.Search.Prefix);
                if (selected != null)
                {
                    // ObjectType 2 is accepted for group searches and 3 for user searches; other
                    // types are dropped.
                    if ((search.IncludesRange(2) && selected.ObjectType == 2) ||
                        (search.IncludesRange(1) && selected.ObjectType == 3))
                    {
                        a_objectList.Add(selected);
                    }
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>Returns all domains</summary>
        /////////////////////////////////////////////////////////////////////////
        public static void GetDomains(ArrayList a_domainList)
        {
            if (a_domainList == null)
            {
                return;
            }

            // A null result from the enumeration is ignored by addRange.
            ArrayList result = ADSearchSubtree.EnumerateDomains();
            addRange(a_domainList, result);
        }

        ///////////////////////////////////
        /// <summary>
        /// addRange
        /// </summary>
        ///////////////////////////////////
        private static void addRange(ArrayList a_target, ArrayList a_source)
        {
            if (a_target == null)
            {
                return;
            }

            if (a_source == null)
            {
                return;
            }

            foreach (object obj in a_source)
            {
                // Null entries are skipped so callers never see null items.
                if (obj != null)
                {
                    a_target.Add(obj);
                }
            }
        }
    }

    ///////////////////////////////////
    /// <summary>
    /// ADDefines
    /// </summary>
    ///////////////////////////////////
    public class ADDefines
    {
        #region All Error Codes
        /// <summary>
        /// Everything is valid ... techno-dump
        /// </summary>
        public const int ErrorSuccess = 0;

        /// <summary>
        /// Unknown error ... techno-dump
        /// </summary>
        public const int ErrorUnknown = -1;

        /// <summary>
        /// An error occured accessing the directory service. Techno-dump
        /// </summary>
        public const int ErrorException = -10001;

        #endregion

        #region SAM Defines

        /// <summary>
        /// Eine User-Folder-Instanz
        /// </summary>
        public const int SAM_NORMAL_USER_ACCOUNT = 805306368;

        /// <summary>
        /// Ein Computer in der NT-Domaine
        /// </summary>
        public const int SAM_MACHINE_ACCOUNT = 805306369;

        /// <summary>
        /// Eine Trustee-Beziehung zu einer anderen Domaine
        /// </summary>
        public const int SAM_TRUST_ACCOUNT = 805306370;

        #endregion

        /// <summary>
        /// "GC:"
        /// </summary>
        public const string CatalogGC = "GC:";

        /// <summary>
        /// "LDAP:"
        /// </summary>
        public const string CatalogLDAP = "LDAP:";

        /// <summary>
        /// "WinNT:"
        /// </summary>
        public const string CatalogMachine = "WinNT:";

        /// <summary>
        /// "//"
        /// </summary>
        public const string CatalogSeparator = "//";

        /// <summary>
        /// "/"
        /// </summary>
        public const string DSESeparator = "/";

        /// <summary>
        /// How to search for a specific SID
        /// </summary>
        public const string SidSearch = "LDAP://<SID={0}>";

        /// <summary>
        /// How to search for a specific GUID
        /// </summary>
        public const string GuidSearch = "LDAP://<{0}>";

        /// <summary>
        /// "distinguishedName"
        /// </summary>
        public const string PropKey = "distinguishedName";

        /// <summary>
        /// "name"
        /// </summary>
        public const string PropName = "name";

        /// <summary>
        /// "displayName"
        /// </summary>
        public const string PropDisplayName = "displayName";

        /// <summary>
        /// "fullName"
        /// </summary>
        public const string PropFullName = "fullName";

        /// <summary>
        /// "objectGUID"
        /// </summary>
        public const string PropGuid = "objectGUID";

        /// <summary>
        /// "objectSid"
        /// </summary>
        public const string PropSid = "objectSid";

        /// <summary>
        /// "sAMAccountType"
        /// </summary>
        public const string PropAccountType = "sAMAccountType";

        /// <summary>
        /// "sAMAccountName"
        /// </summary>
        public const string PropAccountName = "sAMAccountName";

        /// <summary>
        /// "objectClass=group" - Filter for groups
        /// </summary>
        public const string GroupFilter = "objectClass=group";

        /// <summary>
        /// "(&amp;(objectClass=group)(anr={0}))" - "{0}" is prefix of group name
        /// </summary>
        public const string SubstringGroupFilter = "(&(objectClass=group)(anr={0}))";

        /// <summary>
        /// "(sAMAccountType=SAM_NORMAL_USER_ACCOUNT)" - Filter for Users
        /// </summary>
        public const string UserFilter = "(sAMAccountType=805306368)";

        /// <summary>
        /// "(&amp;(sAMAccountType=SAM_NORMAL_USER_ACCOUNT)(anr={0}))" - "{0}" is prefix of user name
        /// </summary>
        public const string SubstringUserFilter = "(&(sAMAccountType=805306368)(anr={0}))";

        /// <summary>
        /// Multi-Purpose filter for finding users 
        /// </summary>
        public const string FindUserByAttrFilter = "(&(sAMAccountType=805306368)({0}={1}))";
    }

    ///////////////////////////////////
    /// <summary>
    /// Convenience class to encapsulate some commonly used object/variable declarations within Active Directory
    /// </summary>
    ///////////////////////////////////
    public class ADSearch : ADDefines
    {
        ///////////////////////////////////
        ///<summary>
        /// Object search of entire sub-tree 
        ///</summary>
        ///////////////////////////////////
        public class Subtree : ADSearchSubtree
        {
        }

        ///////////////////////////////////
        /// <summary>
        /// Search one level deep of the directory service 
        /// </summary>
        ///////////////////////////////////
        public class Onelevel : ADSearchOnelevel
        {
        }

        ///////////////////////////////////
        ///<summary>
        /// Search a directory service using WinNT
        ///</summary>
        ///////////////////////////////////
        public class Win : ADSearchWin
        {
        }
    }
}
