/*
 * Looks up Windows users, groups and domains in Active Directory and on the local machine, and
 * turns each directory entry into a VDAccessADPath. ADSearchSubtree's public methods pick where to
 * search: either one given path, or every domain from GetAllTrusts plus the local WinNT computer.
 * GetAllTrusts returns the trusted domains whose LDAP path resolves and caches them process-wide
 * for ten minutes under a lock. LDAP queries go through search with an escaped filter and a
 * handler delegate, while local accounts come from walking the computer's WinNT children. Every
 * found entry passes through fill, which dispatches on ObjectType and relies on fillCommon and
 * getVal to read key, SID, GUID and names and to build DisplayName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Runtime.InteropServices;
using CALBEREL.Atlas.VDir.Extensions;
using static CALBEREL.Atlas.VDir.Log;

namespace CALBEREL.Atlas.VDir.Security {
  /// <summary>
  /// Holds the shared trust cache, the native trust enumeration and the helpers that parse LDAP
  /// paths and fill VDAccessADPath objects; every member is static, so all state is process-wide.
  /// </summary>
  public class ADSearchBase : ADDefines {
    /// <summary>
    /// Last list returned by GetAllTrusts; it is read and replaced only under s_cachedTrustsLock,
    /// and an empty list is cached like any other.
    /// </summary>
    protected static List<TrustInfo> s_cachedTrusts = null;
    /// <summary>
    /// UTC moment after which the cached list counts as stale; it starts at MinValue, so nothing
    /// counts as fresh before the first query.
    /// </summary>
    protected static DateTime s_cachedTrustsTimeOut = DateTime.MinValue;
    protected static readonly TimeSpan s_cachedTrustsLiveTime = TimeSpan.FromMinutes(10);
    protected static readonly object s_cachedTrustsLock = new object();

    /// <summary>
    /// Managed copy of one native trust record, so it stays valid after the native buffer is freed;
    /// LdapPathDomain is filled by the background lookup in GetAllTrusts.
    /// </summary>
    protected sealed class TrustInfo {
      public string NetbiosDomainName;
      public string DnsDomainName;
      public string LdapPathDomain;
      public DS_DOMAIN_TRUST_FLAGS Flags;
      public DS_DOMAIN_TRUST_ATTRIBUTES TrustAttributes;
      public DS_DOMAIN_TRUST_TYPE TrustType;
      public SecurityIdentifier Sid;                // Sid of the trust = Sid of the Domain
    }

    protected enum DS_DOMAIN_TRUST_TYPE : uint {
      TRUST_TYPE_DOWNLEVEL = 0x00000001,
      TRUST_TYPE_UPLEVEL = 0x00000002,
      TRUST_TYPE_MIT = 0x00000003,
      TRUST_TYPE_DCE = 0x00000004,
    }

    /// <summary>
    /// Combined with | to choose which trusts DsEnumerateDomainTrustsW returns; each record's Flags
    /// field uses the same bits.
    /// </summary>
    [Flags]
    protected enum DS_DOMAIN_TRUST_FLAGS : uint {
      DS_DOMAIN_IN_FOREST = 0x00000001,
      DS_DOMAIN_DIRECT_OUTBOUND = 0x00000002,
      DS_DOMAIN_TREE_ROOT = 0x00000004,
      DS_DOMAIN_PRIMARY = 0x00000008,
      DS_DOMAIN_NATIVE_MODE = 0x00000010,
      DS_DOMAIN_DIRECT_INBOUND = 0x00000020,
    }

    protected enum DS_DOMAIN_TRUST_ATTRIBUTES : uint {
      TRUST_ATTRIBUTE_NON_TRANSITIVE = 0x00000001,
      TRUST_ATTRIBUTE_UPLEVEL_ONLY = 0x00000002,
      TRUST_ATTRIBUTE_FILTER_SIDS = 0x00000004,
      TRUST_ATTRIBUTE_FOREST_TRANSITIVE = 0x00000008,
      TRUST_ATTRIBUTE_CROSS_ORGANIZATION = 0x00000010,
      TRUST_ATTRIBUTE_TREAT_AS_EXTERNAL = 0x00000020,
      TRUST_ATTRIBUTE_WITHIN_FOREST = 0x00000040,
    }

    /// <summary>
    /// Sequential layout matching one element of the native array from DsEnumerateDomainTrustsW;
    /// GetAllTrusts reads elements at index times Marshal.SizeOf of this class, so field order and
    /// types must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    protected sealed class DS_DOMAIN_TRUSTS {
      public IntPtr NetbiosDomainName;
      public IntPtr DnsDomainName;
      public int Flags;
      public int ParentIndex;
      public int TrustType;
      public int TrustAttributes;
      public IntPtr DomainSid;
      public Guid DomainGuid;
    }

    /// <summary>
    /// Releases the buffer that DsEnumerateDomainTrustsW allocates; GetAllTrusts calls it in its
    /// finally block, after all strings and SIDs have been copied out.
    /// </summary>
    [DllImport("Netapi32.dll")]
    protected static extern int NetApiBufferFree(IntPtr buffer);

    /// <summary>
    /// Returns a Win32 status, 0 on success, and hands back a native array pointer and its element
    /// count through the out parameters.
    /// </summary>
    [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
    protected static extern int DsEnumerateDomainTrustsW(string serverName, int flags, out IntPtr domains, out int count);

    /// <summary>
    /// Splits a path at the first CatalogSeparator: the text before it is the catalog, and the rest
    /// is 'server/dn', a bare server or a bare DN. With no separator it returns false, leaving
    /// catalog null and server and dn empty. Example: a catalog, the separator, then
    /// 'dc1/DC=corp,DC=local' gives server 'dc1' and dn 'DC=corp,DC=local'. A null path throws.
    /// </summary>
    public static Boolean TryParseLdapPath(string a_ldapPath, out string a_catalog, out string a_server, out string a_dn) {
      a_catalog = null;
      a_server = "";
      a_dn = "";
      string path = a_ldapPath;

      int nIndex = path.IndexOf(CatalogSeparator);
      if (nIndex == -1) {
        return false;
      }

      a_catalog = path.Substring(0, nIndex);

      path = path.Substring(nIndex + CatalogSeparator.Length);

      // serverName/distinguishedName or just serverName

      nIndex = path.IndexOf("/");
      // Without a slash the remainder is one token that fills either server or dn, never both; the
      // other output stays empty.
      if (nIndex == -1) {

        // Distinguished names always contain at least one '=' assignment, so check for this
        //

        if (path.Contains('=')) {
          a_dn = path;
        }
        else {
          a_server = path;
        }
      }
      else {
        // Only the first slash splits, so any later slashes remain part of a_dn.
        a_server = path.Substring(0, nIndex);
        a_dn = path.Substring(nIndex + "/".Length);
      }

      return true;
    }

    /// <summary>
    /// Resolves the current domain through Domain.GetCurrentDomain and fills a Domain-type
    /// VDAccessADPath from its directory entry. Any exception, for example when no domain is
    /// reachable, gives null. If fill fails, the object is still returned, but with ObjectType
    /// Unknown.
    /// </summary>
    protected static VDAccessADPath getCurrentDomain() {
      VDAccessADPath result = null;

      try {
        Domain domain = Domain.GetCurrentDomain();
        if (domain == null) {
          return null;
        }

        DirectoryEntry de = domain.GetDirectoryEntry();
        if (de == null) {
          return null;
        }

        result = new VDAccessADPath();
        result.ObjectType = (int)VDAccessType.Domain;
        if (fill(result, de, null) == false) {
          result.ObjectType = (int)VDAccessType.Unknown;
        }

        de.Dispose();
      }
      catch (Exception e) {
        var e_msg = e.Message;
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Parses the binary SID from offset 0 and asks the NetBiosDomainName extension for the domain
    /// name; an invalid byte array throws from the SecurityIdentifier constructor.
    /// </summary>
    internal static String NetBiosDomainNameFromSid(byte[] a_sid) {
      SecurityIdentifier sidObject = new SecurityIdentifier(a_sid, 0);

      return sidObject.NetBiosDomainName();
    }

    /// <summary>
    /// Reads the configuration partition name from a_name's rootDSE, then searches that partition's
    /// crossRef objects that have a NetBIOS name. It returns the first one whose dnsRoot or NetBIOS
    /// name equals a_name, ignoring case. Both outputs come from the same crossRef, so 'corp.local'
    /// and 'CORP' yield the same pair. Any directory failure returns false and leaves both outputs
    /// null.
    /// </summary>
    internal static bool TryGetDomainNames(string a_name, out string a_netbiosName, out string a_dnsName) {
      a_netbiosName = null;
      a_dnsName = null;

      try {
        using (DirectoryEntry deRootDSE = new DirectoryEntry(String.Format("LDAP://{0}/rootDSE", a_name))) {
          string strConfigurationPartitionName = deRootDSE.Properties["configurationNamingContext"].Value.ToString();

          using (DirectoryEntry deConfiguration = new DirectoryEntry(String.Format("LDAP://{0}/{1}", a_name, strConfigurationPartitionName))) {
            using (DirectorySearcher ds = new DirectorySearcher(deConfiguration)) {
              ds.Filter = "(&(objectClass=crossref)(nETBIOSName=*))";
              // Referrals are not followed, so only crossRefs held on the bound server are seen.
              ds.ReferralChasing = ReferralChasingOption.None;
              ds.PropertiesToLoad.Add("dnsRoot");
              ds.PropertiesToLoad.Add("nETBIOSName");

              using (SearchResultCollection results = ds.FindAll()) {
                foreach (SearchResult result in results) {
                  // A result that lacks either attribute throws on [0]; this per-result catch
                  // skips that result and keeps scanning.
                  try {
                    string valueDnsRoot = result.Properties["dnsroot"][0].ToString();
                    string valueNetbiosName = result.Properties["nETBIOSName"][0].ToString();

                    //identifier can be short or long
                    if (String.Compare(valueDnsRoot, a_name, StringComparison.InvariantCultureIgnoreCase) == 0) {
                      a_netbiosName = valueNetbiosName;
                      a_dnsName = valueDnsRoot;
                      return true;
                    }
                    else if (String.Compare(valueNetbiosName, a_name, StringComparison.InvariantCultureIgnoreCase) == 0) {
                      a_netbiosName = valueNetbiosName;
                      a_dnsName = valueDnsRoot;
                      return true;
                    }
                  }
                  catch {
                  }
                }
              }
            }
          }
        }
      }
      catch {
      }

      return false;
    }

    /// <summary>
    /// Treats the server part of a parsed LDAP path as a domain name and looks it up with
    /// TryGetDomainNames. Returns false if the path has no separator or no crossRef matches the
    /// server; a_netbiosName is null in both cases.
    /// </summary>
    public static bool TryGetNetBiosNameFromLdapPath(string a_ldapPath, out string a_netbiosName) {
      a_netbiosName = null;

      string a_catalog;
      string a_server;
      string a_dn;

      if (TryParseLdapPath(a_ldapPath, out a_catalog, out a_server, out a_dn)) {
        string a_dnsName = null;
        if (TryGetDomainNames(a_server, out a_netbiosName, out a_dnsName)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Dispatches on a_path.ObjectType, which callers must set beforehand: Domain goes to
    /// fillDomain, while Group and User share the user/group fill. A null entry or any other type
    /// returns false and leaves a_path untouched.
    /// </summary>
    internal static bool fill(VDAccessADPath a_path, DirectoryEntry a_de, string a_netbiosDomainName) {
      bool result = false;

      if (a_de == null) {
        return result;
      }

      var props = a_de.Properties;

      switch (a_path.ObjectType) {
        case (int)VDAccessType.Domain:
          result = fillDomain(a_path, a_de.Path, props, a_netbiosDomainName);
          break;
        case (int)VDAccessType.Group:
          result = fill(a_path, a_de.Path, props, a_netbiosDomainName);
          break;
        case (int)VDAccessType.User:
          result = fill(a_path, a_de.Path, props, a_netbiosDomainName);
          break;
      }

      return result;
    }

    /// <summary>
    /// Fills key, SID and GUID through fillCommon, then the name fields. The NetBIOS domain name
    /// comes from the argument, else from the server part of the LDAP path, else from the object's
    /// SID. Returns false only when fillCommon fails.
    /// </summary>
    protected static bool fill(VDAccessADPath a_path, String a_ldapPath, IDictionary a_dict, string a_netbiosDomainName) {
      if (!fillCommon(a_path, a_ldapPath, a_dict)) {
        return false;
      }

      // Netbios name of Domain for local user accounts, for global AD used to construct DisplayName of user
      String lnetbiosDomainName = a_netbiosDomainName;
      if (lnetbiosDomainName == null) {
        // The fallback reads the SID that fillCommon has just stored in a_path.Sid, so fillCommon
        // must run first.
        if (!TryGetNetBiosNameFromLdapPath(a_ldapPath, out lnetbiosDomainName)) {
          // get it from Sid of the user object
          lnetbiosDomainName = NetBiosDomainNameFromSid(a_path.Sid);
        }
      }

      // DisplayName = displayName [NetBiosDomain] or displayName [CatalogMachine?] or fullName [NetBiosDomain] or fullName [CatalogMachine?]
      #region DisplayName
      String displayName = null;
      String name = null;
      String loginName = null;
      int accountType = 0;

      // If displayName has no value, the AD attribute mapping to "displayName" is "fullName"
      //  NT Object type -    WinNT   User => FullName
      //                      WinNT   group => no mapping
      //                      LDAP    User => DisplayName
      //                      LDAP    Group => no Mapping
      //                      Schema  User => DisplayName
      //                      Schema  Group => no Mapping
      //                      Mapin   User => DisplayName
      //                      Mapin   Group => no Mapping

      getVal<String>(a_dict, PropDisplayName, ref displayName);
      if (String.IsNullOrEmpty(displayName)) {
        getVal<String>(a_dict, PropFullName, ref displayName);
      }

      getVal<String>(a_dict, PropName, ref name);
      getVal<String>(a_dict, PropAccountName, ref loginName);

      // With a domain name the label gets a bracketed suffix: display name 'Sales Team' and domain
      // 'CORP' give 'Sales Team [CORP]'. With neither a display name nor a plain name, the label
      // becomes CORP\login instead.
      if (lnetbiosDomainName != null) {
        if (!String.IsNullOrEmpty(displayName)) {
          a_path.DisplayName = String.Format("{0} [{1}]", displayName, lnetbiosDomainName);
        }
        else {
          if (!String.IsNullOrEmpty(name)) {
            a_path.DisplayName = String.Format("{0} [{1}]", name, lnetbiosDomainName);
          }
          else {
            // Should not be the case
            a_path.DisplayName = String.Format("{0}\\{1}", lnetbiosDomainName, loginName);
          }
        }
      }
      else {
        // Without a domain name, the bare display name, plain name or login name is used, in that
        // order; the login name itself may be null.
        if (!String.IsNullOrEmpty(displayName)) {
          a_path.DisplayName = displayName;
        }
        else {
          if (!String.IsNullOrEmpty(name)) {
            a_path.DisplayName = name;
          }
          else {
            a_path.DisplayName = loginName;
          }
        }
      }
      #endregion

      // Name (normally not equal to AccountName)
      if (!String.IsNullOrEmpty(name)) {
        a_path.Name = name;
      }
      else if (!String.IsNullOrEmpty(loginName)) {
        a_path.Name = loginName;
      }

      // AccountName
      a_path.AccountName = loginName;

      // AccountType
      getVal<int>(a_dict, PropAccountType, ref accountType);
      a_path.AccountType = accountType;

      return true;
    }

    /// <summary>
    /// Builds a domain entry. Paths that start with CatalogMachine describe the local computer: Key
    /// is the path, DisplayName is like '[HOST1]' and Name is 'HOST1', and no SID is read. Any
    /// other path goes through fillCommon and is labelled with the host part of the path plus the
    /// NetBIOS domain name.
    /// </summary>
    protected static bool fillDomain(VDAccessADPath a_path, String a_ldapPath, IDictionary a_dict, string a_netbiosDomainName) {
      bool result = false;

      if (a_ldapPath.StartsWith(CatalogMachine)) {
        a_path.Key = a_ldapPath;
        a_path.DisplayName = String.Format("[{0}]", System.Environment.MachineName);
        a_path.Name = System.Environment.MachineName;
        result = true;
      }
      else {

        if (!fillCommon(a_path, a_ldapPath, a_dict)) {
          return result;
        }

        // trim leading catalog separator
        string fullName = a_ldapPath;
        // Keeps the text from two characters after the start of the separator up to the next
        // slash; that text becomes the visible domain label.
        int nIndex = fullName.IndexOf(CatalogSeparator);
        if (nIndex != -1) {
          fullName = fullName.Substring(nIndex + 2);
        }

        // find any additional slash
        nIndex = fullName.IndexOf("/");

        if (nIndex != -1) {
          fullName = fullName.Substring(0, nIndex);
        }

        String domainNBName;
        // A NetBIOS name from the caller wins; otherwise it is derived from the SID that
        // fillCommon has just stored.
        if (a_netbiosDomainName != null) {
          domainNBName = a_netbiosDomainName;
        }
        else {
          domainNBName = NetBiosDomainNameFromSid(a_path.Sid);
        }

        // Example: label 'corp.local' with NetBIOS name 'CORP' gives DisplayName 'corp.local
        // [CORP]' and Name 'CORP'. EnumerateUsers and EnumerateGroups compare Name against the
        // domain typed before a backslash.
        if (domainNBName != null) {
          a_path.DisplayName = String.Format("{0} [{1}]", fullName, domainNBName);
          a_path.Name = domainNBName;
        }
        else {
          a_path.DisplayName = fullName;
          a_path.Name = fullName;
        }

        result = true;
      }

      return result;
    }

    /// <summary>
    /// Sets Key to the LDAP path, then requires a byte array under PropSid; without one it returns
    /// false with Key already set. The GUID is optional and is converted with new Guid(byte[]),
    /// which needs exactly 16 bytes.
    /// </summary>
    protected static bool fillCommon(VDAccessADPath a_path, String a_ldapPath, IDictionary a_dict) {
      if (a_dict == null) {
        return false;
      }

      a_path.Key = a_ldapPath;

      Byte[] sid = null;
      getVal<Byte[]>(a_dict, PropSid, ref sid);
      if (sid == null) {
        return false;
      }

      a_path.Sid = sid;

      sid = null;
      getVal<Byte[]>(a_dict, PropGuid, ref sid);
      if (sid != null) {
        Guid guidObject = new Guid(sid);
        a_path.Guid = guidObject.ToString();
      }

      return true;
    }

    /// <summary>
    /// Reads the first value stored under key in a dictionary whose values are collections, such as
    /// DirectoryEntry.Properties. val is reset to default first, so the caller's starting value is
    /// always overwritten. Returns true only when a first element exists and casts to RESULT. A
    /// null dictionary or key, a missing key, an empty collection, a collection that is neither
    /// IDictionary nor IList, or a failed cast each return false with val at default.
    /// </summary>
    protected static bool getVal<RESULT>(IDictionary props, string key, ref RESULT val) {
      val = default(RESULT);
      if (props == null) {
        return false;
      }

      if (key == null) {
        return false;
      }

      bool result = false;

      if (props.Contains(key) == false) {
        return false;
      }

      // This cast sits outside the try, so a stored value that is not an ICollection throws to the
      // caller.
      ICollection values = (ICollection)props[key];
      if (values == null) {
        return false;
      }

      if (values.Count < 1) {
        return false;
      }

      try {
        var idict = values as IDictionary;
        if (idict != null) {
          // For a dictionary-shaped collection the lookup uses key 0, not the first position.
          val = (RESULT)idict[0];
          return true;
        }

        var ilist = values as IList;
        if (ilist != null) {
          val = (RESULT)ilist[0];
          return true;
        }
      }
      catch {
        val = default(RESULT);
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Local account search limited to users; a_name is a case-insensitive prefix.
    /// </summary>
    protected static ArrayList SearchMachineUserPrincipals(string a_name) {
      return SearchMachinePrincipals(a_name, true);
    }

    /// <summary>
    /// Local account search limited to groups; a_name is a case-insensitive prefix.
    /// </summary>
    protected static ArrayList SearchMachineGroupPrincipals(string a_name) {
      return SearchMachinePrincipals(a_name, false);
    }

    /// <summary>
    /// Case-insensitive prefix match on the entry's Name or its full name; an empty filter matches
    /// every entry. getVal sets the full name to null when the entry has none, which is why it is
    /// null-checked.
    /// </summary>
    protected static bool MatchFilter(DirectoryEntry a_entry, string a_filter) {
      var adssschema_name = a_entry.Name;
      var adssschema_fullname = "";
      getVal<string>(a_entry.Properties, PropFullName, ref adssschema_fullname);
      if ((adssschema_name != null && adssschema_name.StartsWith(a_filter, StringComparison.InvariantCultureIgnoreCase)) ||
        (adssschema_fullname != null && adssschema_fullname.StartsWith(a_filter, StringComparison.InvariantCultureIgnoreCase))) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Walks the direct children of the local WinNT computer entry and skips any without a SID. It
    /// keeps 'User' children when a_user is true and 'Group' children otherwise, provided their
    /// name or full name starts with a_name. Each match is filled with the machine name as its
    /// NetBIOS domain, so labels read like 'Administrators [HOST1]'. Other schema classes are
    /// ignored.
    /// </summary>
    protected static ArrayList SearchMachinePrincipals(string a_name, Boolean a_user) {
      String machineNamePrefix = a_name;

      ArrayList result = new ArrayList();

      String machinePath = String.Format("WinNT://{0},computer", System.Environment.MachineName);
      PrincipalContext context = new PrincipalContext(ContextType.Machine);

      using (DirectoryEntry mc = new DirectoryEntry(machinePath)) {

        foreach (DirectoryEntry child in mc.Children) {

          if (child.Properties.Contains(PropSid) == false) {
            continue;
          }

          var sidObj = ATSID.Create(child.Properties[PropSid][0] as byte[]);

          switch (child.SchemaClassName) {
            case "User": {
                // continue inside the switch moves on to the next child in the foreach.
                if (a_user == false || MatchFilter(child, machineNamePrefix) == false) {
                  continue;
                }
                var path = new VDAccessADPath();
                path.ObjectType = (int)VDAccessType.User;
                if (!fill(path, child, System.Environment.MachineName)) {
                  continue;
                }
                path.ACEType = VDACEType.AccessUserType;
                result.Add(path);
              }
              break;
            case "Group": {
                if (a_user == true || MatchFilter(child, machineNamePrefix) == false) {
                  continue;
                }
                var path = new VDAccessADPath();
                path.ObjectType = (int)VDAccessType.Group;
                if (!fill(path, child, System.Environment.MachineName)) {
                  continue;
                }
                path.ACEType = VDACEType.AccessGroupType;
                result.Add(path);
              }
              break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the trusted domains whose LDAP path resolves and caches the list for
    /// s_cachedTrustsLiveTime. Every caller gets the same List instance, so callers must not modify
    /// it. A non-zero status from DsEnumerateDomainTrustsW throws and leaves the cache unchanged.
    /// </summary>
    protected static List<TrustInfo> GetAllTrusts() {
      // Never run two or more queries at the same time, so use a global lock
      // Also, simple caching is implemented here (10min)

      lock (s_cachedTrustsLock) {
        // Comparing against UtcNow keeps the expiry independent of local time changes.
        if (s_cachedTrusts != null && s_cachedTrustsTimeOut >= DateTime.UtcNow) {
          return s_cachedTrusts;
        }

        List<TrustInfo> result = new List<TrustInfo>();

        IntPtr ptr = IntPtr.Zero;
        Int32 count = 0;
        Int32 lastError = 0;
        try {
          // https://msdn.microsoft.com/en-us/library/windows/desktop/ms675934%28v=vs.85%29.aspx
          lastError = DsEnumerateDomainTrustsW(
              null,   // This parameter is reserved for future use
              (int)(DS_DOMAIN_TRUST_FLAGS.DS_DOMAIN_IN_FOREST | DS_DOMAIN_TRUST_FLAGS.DS_DOMAIN_DIRECT_OUTBOUND | DS_DOMAIN_TRUST_FLAGS.DS_DOMAIN_TREE_ROOT | DS_DOMAIN_TRUST_FLAGS.DS_DOMAIN_PRIMARY | DS_DOMAIN_TRUST_FLAGS.DS_DOMAIN_DIRECT_INBOUND),
              out ptr,
              out count);
        }
        catch {
          throw;
        }

        if (lastError != 0) {
          throw new Exception(String.Format("Error in DsEnumerateDomainTrustsW: {0}", lastError));
        }

        try {
          // A zero pointer or count skips enumeration, and the empty list is still cached below.
          if (ptr != IntPtr.Zero && count != 0) {
            // Get all trusted domains
            List<DS_DOMAIN_TRUSTS> trustList = new List<DS_DOMAIN_TRUSTS>();
            for (int i = 0; i < count; i++) {
              DS_DOMAIN_TRUSTS trustObject = new DS_DOMAIN_TRUSTS();
              // Element i sits at ptr plus i times the record size, computed in 64 bits; with a
              // 56-byte record, element 2 is read at ptr + 112.
              Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + (i * Marshal.SizeOf(typeof(DS_DOMAIN_TRUSTS)))), trustObject);
              trustList.Add(trustObject);
            }

            // Lookup Ldap paths by using DnsDomainName of the trust, parallel for all domains to speed up
            CancellationTokenSource cancelLookup = new CancellationTokenSource();
            CancellationToken cancelLookupToken = cancelLookup.Token;

            var trustTasks = new List<Task>();

            for (int i = 0; i < trustList.Count; i++) {
              var trust = trustList[i];
              // Downlevel trusts are dropped before any lookup, so they never reach the result.
              if (trust.TrustType == (int)DS_DOMAIN_TRUST_TYPE.TRUST_TYPE_DOWNLEVEL) {
                continue;
              }

              var trustObject = new TrustInfo();

              // Strings and the SID are copied now because the native buffer is freed in the
              // finally block before this method returns.
              if (trust.DnsDomainName != IntPtr.Zero) {
                trustObject.DnsDomainName = Marshal.PtrToStringUni(trust.DnsDomainName);
              }

              if (trust.NetbiosDomainName != IntPtr.Zero) {
                trustObject.NetbiosDomainName = Marshal.PtrToStringUni(trust.NetbiosDomainName);
              }

              trustObject.Flags = (DS_DOMAIN_TRUST_FLAGS)trust.Flags;
              trustObject.TrustAttributes = (DS_DOMAIN_TRUST_ATTRIBUTES)trust.TrustAttributes;
              trustObject.TrustType = (DS_DOMAIN_TRUST_TYPE)trust.TrustType;

              if (trust.DomainSid != IntPtr.Zero) {
                trustObject.Sid = new SecurityIdentifier(trust.DomainSid);
              }

              // Each lookup runs on the thread pool with its own trustObject. Only trusts whose
              // LDAP path resolves are added, under a lock on result because several tasks add at
              // once. The final order follows completion, not the native array.
              trustTasks.Add(Task.Run(() => {
                if (TryGetDomainLdapPath(trustObject.DnsDomainName, out trustObject.LdapPathDomain)) {
                  if (cancelLookupToken.IsCancellationRequested) {
                    return;
                  }

                  lock (result) {
                    result.Add(trustObject);
                  }
                }
              }, cancelLookupToken));
            }

            // Waits at most 15 seconds for all lookups, then signals cancellation; a lookup that
            // succeeds after that point returns without adding its trust.
            Task.WaitAll(trustTasks.ToArray(), TimeSpan.FromSeconds(15));
            cancelLookup.Cancel();

          }

          // The cache and its expiry are updated only on this path, still inside the lock.
          s_cachedTrusts = result;
          s_cachedTrustsTimeOut = DateTime.UtcNow + s_cachedTrustsLiveTime;

          return result;
        }
        finally {
          // Runs for every outcome after the status check, including exceptions from marshalling
          // or from starting tasks.
          if (ptr != IntPtr.Zero) {
            NetApiBufferFree(ptr);
          }
        }
      }
    }

    /// <summary>
    /// Binds to a_dnsName's rootDSE with Secure and ServerBind authentication, reads
    /// defaultNamingContext, and binds to that naming context; the bound entry's Path is returned.
    /// The property reads contact the server, so an unreachable or inaccessible domain fails here.
    /// Any exception is logged as a warning naming the DNS name and turned into false, with
    /// a_ldapPath null.
    /// </summary>
    protected static bool TryGetDomainLdapPath(string a_dnsName, out string a_ldapPath) {
      a_ldapPath = null;

      try {
        using (DirectoryEntry deRootDSE = new DirectoryEntry(CatalogLDAP + CatalogSeparator + a_dnsName + "/" + "rootDSE", null, null, AuthenticationTypes.Secure | AuthenticationTypes.ServerBind)) {
          string strDefaultNamingContext = deRootDSE.Properties["defaultNamingContext"].Value.ToString();

          using (DirectoryEntry deDomain = new DirectoryEntry(CatalogLDAP + CatalogSeparator + a_dnsName + "/" + strDefaultNamingContext, null, null, AuthenticationTypes.Secure | AuthenticationTypes.ServerBind)) {
            string a_name = deDomain.Properties[PropName].Value.ToString();

            a_ldapPath = deDomain.Path;

            return true;
          }
        }
      }
      catch {
        Common.LOG_WARNING("VDADSearch:TryGetDomainLdapPath", ATFormatString.CreateForLogging("Can't get ldap path from domain server at '{0}'", a_dnsName));
      }

      return false;
    }
  }

  /// <summary>
  /// Public entry points that search users, groups and domains across the trusted AD domains and
  /// the local machine, returning ArrayLists of VDAccessADPath.
  /// </summary>
  public class ADSearchSubtree : ADSearchBase {
    /// <summary>
    /// Searches every LDAP domain from EnumerateDomains for users whose a_attr equals a_value. Null
    /// arguments return null rather than an empty list. The value is escaped and '*' becomes \2a,
    /// so it matches literally instead of as a wildcard; a_attr is inserted as given.
    /// </summary>
    public static ArrayList FindUsersByAttribute(string a_attr, string a_value) {
      if (a_attr == null) {
        return null;
      }

      if (a_value == null) {
        return null;
      }

      string val = String.Format(FindUserByAttrFilter, a_attr, escapeFilterValue(a_value).Replace("*", "\\2a"));

      ArrayList containersList = EnumerateDomains();
      ArrayList result = new ArrayList();

      foreach (VDAccessADPath domain in containersList) {
        // The local machine entry is skipped, so only LDAP domains are searched.
        if (domain.Key.StartsWith(CatalogMachine)) {
          continue;
        }

        ArrayList users = findUsers(domain.Key, val);
        result.AddRange(users);
      }

      return result;
    }

    /// <summary>
    /// Same filter as FindUsersByAttribute, but limited to the current domain. If that domain can't
    /// be resolved, findUsers gets a null path, search returns without calling the handler, and the
    /// result is an empty list.
    /// </summary>
    public static ArrayList FindCurrentDomainUsersByAttribute(string a_attr, string a_value) {
      if (a_attr == null) {
        return null;
      }

      if (a_value == null) {
        return null;
      }

      string val = String.Format(FindUserByAttrFilter, a_attr, escapeFilterValue(a_value).Replace("*", "\\2a"));
      VDAccessADPath domain = getCurrentDomain();
      return findUsers(domain == null ? null : domain.Key, val);
    }

    /// <summary>
    /// Lists users whose name starts with a prefix. 'CORP\jo' limits the search to domains whose
    /// Name is CORP and looks for 'jo'; '.\jo' means the local machine; without a backslash every
    /// domain is searched. A non-empty a_ldapPath takes precedence: a CatalogMachine path searches
    /// local accounts, any other path searches that LDAP path, and the domain part of the prefix is
    /// dropped. A null a_prefix throws.
    /// </summary>
    public static ArrayList EnumerateUsers(string a_ldapPath, string a_prefix) {

      string prefixStr = a_prefix;
      // If the prefix contains the NETBIOSDomainName followed by backslash
      // ⇒ Filter for the requested NETBIOSDomainName
      string requestedNetbiosDomain = null;

      int nIndex = a_prefix.IndexOf('\\');
      if (nIndex != -1) {
        // Both halves are trimmed, so 'CORP \ jo' behaves like 'CORP\jo'.
        prefixStr = a_prefix.Substring(nIndex + 1).Trim();
        requestedNetbiosDomain = a_prefix.Substring(0, nIndex).Trim();

        // '.' stands for the local computer and is replaced by its name for the Name comparison
        // below.
        if (requestedNetbiosDomain == ".") {
          requestedNetbiosDomain = System.Environment.MachineName;
        }
      }
      else {
        // No Netbiosdomain filter
        prefixStr = a_prefix;
      }

      // If the LdapPath is specified, show only users of the selected domain (WinNT, LDAP) or ldap members of a local group (WinNT)

      if (String.IsNullOrEmpty(a_ldapPath) == false) {
        if (a_ldapPath.StartsWith(CatalogMachine)) {
          return SearchMachineUserPrincipals(prefixStr);
        }
        else {
          String netbiosDomainNameTrust;
          // If the lookup fails, the name is null, and fill then derives it for each user from the
          // path or the SID.
          TryGetNetBiosNameFromLdapPath(a_ldapPath, out netbiosDomainNameTrust);
          return getUsers(a_ldapPath, prefixStr, netbiosDomainNameTrust);
        }
      }

      // If no specific LdapPath is given, show all users of all domain

      ArrayList containersList = EnumerateDomains();
      ArrayList result = new ArrayList();
      foreach (VDAccessADPath domain in containersList) {
        // Check NETBIOSDomainName filter to find out whether we should quit

        if (String.IsNullOrEmpty(requestedNetbiosDomain) == false && String.Compare(domain.Name, requestedNetbiosDomain, StringComparison.InvariantCultureIgnoreCase) != 0) {
          continue;
        }

        if (domain.Key.StartsWith(CatalogMachine)) {
          ArrayList users;

          // With a domain filter only the text after the backslash is searched. Otherwise the
          // whole prefix is passed on; for input like '\jo' the domain is empty, so the backslash
          // stays in the searched text.
          if (String.IsNullOrEmpty(requestedNetbiosDomain) == false) {
            users = SearchMachineUserPrincipals(prefixStr);
          }
          else {
            users = SearchMachineUserPrincipals(a_prefix);
          }

          result.AddRange(users);
        }
        else {
          ArrayList users;

          if (String.IsNullOrEmpty(requestedNetbiosDomain) == false) {
            users = getUsers(domain.Key, prefixStr, domain.Name);
          }
          else {
            users = getUsers(domain.Key, a_prefix, domain.Name);
          }

          result.AddRange(users);
        }
      }

      return result;
    }

    /// <summary>
    /// Group counterpart of EnumerateUsers with the same prefix and path rules, using
    /// SearchMachineGroupPrincipals and getGroups.
    /// </summary>
    public static ArrayList EnumerateGroups(string a_ldapPath, string a_prefix) {

      string prefixStr = a_prefix;
      // If the prefix contains the NETBIOSDomainName followed by backslash
      // ⇒ Filter for the requested NETBIOSDomainName
      string requestedNetbiosDomain = null;

      int nIndex = a_prefix.IndexOf('\\');
      if (nIndex != -1) {
        prefixStr = a_prefix.Substring(nIndex + 1).Trim();
        requestedNetbiosDomain = a_prefix.Substring(0, nIndex).Trim();

        if (requestedNetbiosDomain == ".") {
          requestedNetbiosDomain = System.Environment.MachineName;
        }
      }
      else
        // No Netbiosdomain filter
        prefixStr = a_prefix;

      // If the LdapPath is specified, show only groups of the selected domain

      if (String.IsNullOrEmpty(a_ldapPath) == false) {
        if (a_ldapPath.StartsWith(CatalogMachine)) {
          return SearchMachineGroupPrincipals(prefixStr);
        }
        else {
          String netbiosDomainNameTrust;
          TryGetNetBiosNameFromLdapPath(a_ldapPath, out netbiosDomainNameTrust);
          return getGroups(a_ldapPath, prefixStr, null);   // No need to pass netbios domain because user search uses property values to get this info
        }
      }

      // If no specific LdapPath is given, show all groups from all domains

      ArrayList containersList = EnumerateDomains();
      ArrayList result = new ArrayList();
      foreach (VDAccessADPath domain in containersList) {
        // Check NETBIOSDomainName filter to find out whether we should quit

        if (String.IsNullOrEmpty(requestedNetbiosDomain) == false && String.Compare(domain.Name, requestedNetbiosDomain, StringComparison.InvariantCultureIgnoreCase) != 0) {
          continue;
        }

        if (domain.Key.StartsWith(CatalogMachine)) {
          ArrayList groups;

          if (String.IsNullOrEmpty(requestedNetbiosDomain) == false) {
            groups = SearchMachineGroupPrincipals(prefixStr);
          }
          else {
            groups = SearchMachineGroupPrincipals(a_prefix);
          }

          result.AddRange(groups);
        }
        else {
          ArrayList groups;

          if (String.IsNullOrEmpty(requestedNetbiosDomain) == false) {
            groups = getGroups(domain.Key, prefixStr, domain.Name);
          }
          else {
            groups = getGroups(domain.Key, a_prefix, domain.Name);
          }

          result.AddRange(groups);
        }
      }

      return result;
    }

    /// <summary>
    /// Returns one Domain-type VDAccessADPath for each trusted domain from GetAllTrusts, followed
    /// by the local computer as a WinNT entry. A domain that fill rejects, for example one without
    /// a readable SID, is left out. Exceptions from GetAllTrusts reach the caller.
    /// </summary>
    public static ArrayList EnumerateDomains() {
      ArrayList result = new ArrayList();

      #region Add all AD-Domains available
      var allTrusts = GetAllTrusts();

      foreach (var trust in allTrusts) {
        using (DirectoryEntry domain = new DirectoryEntry(trust.LdapPathDomain)) {
          if (domain == null) {
            continue;
          }

          VDAccessADPath path = new VDAccessADPath();
          path.ObjectType = (int)VDAccessType.Domain;
          // Passing the trust's NetBIOS name spares fillDomain from deriving it from the SID.
          if (fill(path, domain, trust.NetbiosDomainName)) {
            result.Add(path);
          }
        }
      }
      #endregion

      #region Add local machine
      using (DirectoryEntry machine = new DirectoryEntry(String.Format("WinNT://{0},computer", System.Environment.MachineName))) {
        if (machine != null) {
          VDAccessADPath path = new VDAccessADPath();
          path.ObjectType = (int)VDAccessType.Domain;
          // If the machine path starts with CatalogMachine, fillDomain takes its machine branch
          // and never uses the null NetBIOS name.
          if (fill(path, machine, null)) {
            result.Add(path);
          }
        }
      }
      #endregion

      return result;
    }

    /// <summary>
    /// Returns the LDAP path stored as Key of the current domain, or null when the domain can't be
    /// resolved.
    /// </summary>
    public static string GetCurrentDomain() {
      VDAccessADPath domain = getCurrentDomain();
      if (domain == null) {
        return null;
      }

      return domain.Key;
    }

    /// <summary>
    /// Callback type for search; the returned ArrayList is ignored, so handlers collect their
    /// results in captured variables.
    /// </summary>
    private delegate ArrayList handleSearchResult(SearchResultCollection a_results);

    /// <summary>
    /// Escapes backslash, parentheses and NUL as LDAP filter hex escapes. Backslash goes first, so
    /// the escapes added afterwards are not escaped again: 'a(b)' becomes 'a\28b\29'. '*' is left
    /// as is, so an asterisk in a prefix given to getUsers or getGroups still acts as a wildcard.
    /// </summary>
    private static string escapeFilterValue(string a_value) {
      if (a_value == null) {
        return null;
      }

      return a_value.Replace("\\", "\\5c").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
    }

    /// <summary>
    /// Runs one search of a_ldapPath with a_filter and hands the results to a_handler. Returns -1
    /// for a null path without calling the handler, 0 on success, and ErrorException when the
    /// search or the handler throws. If FindAll fails, the handler still runs with null results;
    /// its loop throws, and the second catch reports ErrorException.
    /// </summary>
    private static int search(string a_ldapPath, string a_filter, string[] a_props2Load, handleSearchResult a_handler) {
      int result = -1;
      if (a_ldapPath == null) {
        return result;
      }

      string filter = a_filter;
      SearchResultCollection results = null;

      DirectoryEntry ldapTree = null;
      DirectorySearcher searcher = null;
      try {
        ldapTree = new DirectoryEntry(a_ldapPath);
        searcher = new DirectorySearcher(ldapTree, null, a_props2Load);
        searcher.Filter = filter;
        // Referrals are not chased, so each domain is searched only on the server its path names.
        searcher.ReferralChasing = ReferralChasingOption.None;

        results = searcher.FindAll();
        result = 0;
      }
      catch (Exception e) {
        var error_msg = e.Message;
        result = ErrorException;
      }

      try {
        a_handler(results);
      }
      catch (Exception e) {
        var error_msg = e.Message;
        result = ErrorException;
      }

      // Results, entry and searcher are disposed once the handler has run, since both failure
      // paths above are caught.
      if (results != null) {
        results.Dispose();
        results = null;
      }

      if (ldapTree != null) {
        ldapTree.Dispose();
        ldapTree = null;
      }

      if (searcher != null) {
        searcher.Dispose();
        searcher = null;
      }

      return result;
    }

    /// <summary>
    /// Runs a_filter against a_ldapPath and returns the users found; a null filter returns an empty
    /// list without searching. Each hit is re-read through its DirectoryEntry, so props only limits
    /// what the search result itself carries.
    /// </summary>
    private static ArrayList findUsers(string a_ldapPath, string a_filter) {

      string[] props = { PropKey, PropName, PropSid };

      ArrayList objectsFoundElements = new ArrayList();

      string filter = a_filter;
      if (filter == null) {
        return objectsFoundElements;
      }

      search(a_ldapPath, filter, props, delegate (SearchResultCollection results) {

        foreach (SearchResult r in results) {
          if (r == null) {
            continue;
          }

          using (DirectoryEntry de = r.GetDirectoryEntry()) {
            if (de == null) {
              continue;
            }

            ResultPropertyCollection resultPropColl = r.Properties;

            VDAccessADPath path = new VDAccessADPath();
            path.ObjectType = (int)VDAccessType.User;
            // No NetBIOS name is passed, so fill works it out from the path's server or the user's
            // SID.
            if (fill(path, de, null)) {
              path.ACEType = VDACEType.AccessUserType;
              addValidUser(path, objectsFoundElements);
            }
          }
        }

        return null;
      });

      return objectsFoundElements;
    }

    /// <summary>
    /// Prefix search for users under a_ldapPath: a null prefix uses UserFilter, otherwise the
    /// escaped prefix goes into SubstringUserFilter. a_netbiosNameDomain becomes the label suffix,
    /// and null lets fill derive it.
    /// </summary>
    private static ArrayList getUsers(string a_ldapPath, string a_prefix, string a_netbiosNameDomain) {

      string[] props = { PropKey, PropName, PropSid };

      ArrayList objectsFoundElements = new ArrayList();

      string filter = UserFilter;
      if (a_prefix != null) {
        filter = String.Format(SubstringUserFilter, escapeFilterValue(a_prefix));
      }

      search(a_ldapPath, filter, props, delegate (SearchResultCollection results) {

        foreach (SearchResult r in results) {
          if (r == null) {
            continue;
          }

          using (DirectoryEntry de = r.GetDirectoryEntry()) {
            if (de == null) {
              continue;
            }

            ResultPropertyCollection resultPropColl = r.Properties;

            VDAccessADPath path = new VDAccessADPath();
            path.ObjectType = (int)VDAccessType.User;
            if (fill(path, de, a_netbiosNameDomain)) {
              path.ACEType = VDACEType.AccessUserType;
              addValidUser(path, objectsFoundElements);
            }
          }
        }

        return null;
      });

      return objectsFoundElements;
    }

    /// <summary>
    /// Group counterpart of getUsers; props is null, so the searcher loads all attributes, and hits
    /// pass through the same addValidUser check.
    /// </summary>
    private static ArrayList getGroups(string a_ldapPath, string a_prefix, string a_netbiosNameDomain) {

      string[] props = null;

      ArrayList objectsFoundElements = new ArrayList();

      string filter = GroupFilter;
      if (a_prefix != null) {
        filter = String.Format(SubstringGroupFilter, escapeFilterValue(a_prefix));
      }

      search(a_ldapPath, filter, props, delegate (SearchResultCollection results) {

        foreach (SearchResult r in results) {
          if (r == null) {
            continue;
          }

          using (DirectoryEntry de = r.GetDirectoryEntry()) {
            if (de == null) {
              continue;
            }

            ResultPropertyCollection resultPropColl = r.Properties;

            VDAccessADPath path = new VDAccessADPath();
            path.ObjectType = (int)VDAccessType.Group;
            if (fill(path, de, a_netbiosNameDomain)) {
              path.ACEType = VDACEType.AccessGroupType;
              addValidUser(path, objectsFoundElements);
            }
          }
        }

        return null;
      });

      return objectsFoundElements;
    }

    /// <summary>
    /// Adds the path only when Key, Sid and Name are all set, and reports whether it was added; the
    /// callers here ignore that result.
    /// </summary>
    private static bool addValidUser(VDAccessADPath path, ArrayList al) {
      bool result = false;

      if (path.Key == null) {
        return result;
      }

      if (path.Sid == null) {
        return result;
      }

      if (path.Name == null) {
        return result;
      }

      al.Add(path);
      result = true;

      return result;
    }
  }
}
