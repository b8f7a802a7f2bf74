using System;
using System.DirectoryServices;
using System.Security.Principal;

using CALBEREL.Atlas.Runtime.InteropServices;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4SecurityIdentifier.cs
    /// Beschreibung: Sammlung von Extension-Methods für SecurityIdentifier.
    /// </summary>
    public static class Extensions4SecurityIdentifier
    {
        /// <summary>
        /// Hole den NetBiosDomainName vom angegebenen Sidentifier
        /// </summary>
        /// <param name="a_sid">SIDentidier von dem der Name ermittelt werden soll</param>
        /// <returns>NetBiosDomainName des Domain Controllers</returns>
        public static string NetBiosDomainName(this SecurityIdentifier a_sid)
        {
            string[] _name = ATSID.Create(a_sid.Value).Name.Split('\\');
            // A name without a backslash (no domain part) gives null, and callers treat that as
            // "no domain known".
            if (_name.Length < 2) return null;

            return _name[0].Trim();
        }

        /// <summary>
        /// Hole den NetBIOSDomain und den DnsNamen vom angegebenen Sidentifier
        /// </summary>
        /// <param name="a_sid">SID</param>
        /// <param name="a_netbiosName">NetBIOSName des Domain Controllers</param>
        /// <param name="a_dnsName">DnsName des Domain Controllers</param>
        /// <returns>True wenn die Namen gefunden wurden sonst false</returns>
        public static bool TryGetDomainNames(this SecurityIdentifier a_sid, out string a_netbiosName, out string a_dnsName)
        {
            a_netbiosName = null;
            a_dnsName = null;

            string _netbios = a_sid.NetBiosDomainName();
            if (_netbios == null) return false;

            #region Search according to 'NetBIOSDomainName' in the 'RootDSE'

            try
            {
                // The NetBIOS name is used as the LDAP server name, so the bind goes to whatever
                // host that name resolves to.
                using (DirectoryEntry _root = new DirectoryEntry(String.Format("LDAP://{0}/rootDSE", _netbios)))
                {
                    // Throws when the attribute is missing; the outer catch then falls through to
                    // the NetBIOS-only result.
                    string _configurationnamecontext = _root.Properties["configurationNamingContext"].Value.ToString();
                    using (DirectoryEntry _entry = new DirectoryEntry(String.Format("LDAP://{0}/{1}", _netbios, _configurationnamecontext)))
                    using (DirectorySearcher _searcher = new DirectorySearcher(_entry))
                    {
                        // Partition crossRef objects in the configuration container map each
                        // NetBIOS domain name to its DNS root.
                        _searcher.Filter = "(&(objectClass=crossref)(nETBIOSName=*))";
                        // Referrals are not followed, so only the bound server's configuration
                        // partition is searched.
                        _searcher.ReferralChasing = ReferralChasingOption.None;
                        _searcher.PropertiesToLoad.Add("dnsRoot");
                        _searcher.PropertiesToLoad.Add("nETBIOSName");

                        using (SearchResultCollection _collection = _searcher.FindAll())
                        {
                            foreach (SearchResult _result in _collection)
                            {
                                // A result lacking either attribute throws on index 0 and is
                                // skipped, so the remaining entries are still checked.
                                try
                                {
                                    string _dnsname = _result.Properties["dnsroot"][0].ToString();
                                    string _netbiosname = _result.Properties["nETBIOSName"][0].ToString();

                                    // Case-insensitive match, so "corp" matches a stored "CORP";
                                    // the stored casing is what gets returned.
                                    if (String.Compare(_netbiosname, _netbios, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        a_netbiosName = _netbiosname;
                                        a_dnsName = _dnsname;
                                        return true;
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            #endregion

            // When the directory lookup fails or finds no match, the method still returns true
            // with only the NetBIOS name set and the DNS name null.
            a_netbiosName = _netbios;
            return true;
        }

        /// <summary>
        /// Prüft ob das angegebene SID ein Well-Known SID ist.
        /// </summary>
        /// <param name="a_sid">SID</param>
        /// <returns>true wenn die SID ein Well-Known Sid ist</returns>
        public static bool IsWellKnown(this SecurityIdentifier a_sid)
        {
            WellKnownSidType _wellknown;
            return a_sid.TryGetWellKnown(out _wellknown);
        }

        /// <summary>
        /// Prüft ob die SID ein Wellknown SID ist.
        /// </summary>
        /// <param name="a_sid">SID</param>
        /// <param name="a_wellknown">out param von WellKnownSid</param>
        /// <returns>true wenn die SID ein Wellknown SID ist sonst false</returns>
        public static bool TryGetWellKnown(this SecurityIdentifier a_sid, out WellKnownSidType a_wellknown)
        {
            // Linear scan over every enum value; the first matching type wins, and NullSid is
            // returned on failure.
            foreach (WellKnownSidType _type in Enum.GetValues(typeof(WellKnownSidType)))
            {
                if (a_sid.IsWellKnown(_type))
                {
                    a_wellknown = _type;
                    return true;
                }
            }
            a_wellknown = WellKnownSidType.NullSid;
            return false;
        }

        /// <summary>
        /// Prüft ob das angegebene SID ein LocalAccount des Client ist.
        /// Der Vergleich wird mit dem MachineSecurityIdentifier durchgeführt.
        /// </summary>
        /// <param name="a_sid">SID der Überprüft werden soll ob es ein lokaler Account ist</param>
        /// <returns>true wenn es ein lokales Konto ist sonst false</returns>
        public static bool IsLocalAccount(this SecurityIdentifier a_sid)
        {
            // Compares only the domain part, so every account whose domain SID equals the machine
            // SID counts as local.
            if (a_sid.IsEqualDomainSid(GetMachineSecurityIdentifier()))
            {
                return true;
            }
            return false;
        }

        #region SecurityIdentifier MachineSid
        /// <summary>
        /// Diese Objekte sind für die lade Methode "GetMachineSecurityIdentifier".
        /// </summary>
        private static int s_machineSidSet = 0;
        /// <summary>
        /// Guards the one-time computation of s_machineSid; s_machineSidSet is 1 once it has been
        /// set.
        /// </summary>
        private static Object s_machineSidLock = new Object();
        private static SecurityIdentifier s_machineSid = null;

        /// <summary>
        /// Ermittle die SecurityIdentifier für das aktuelle Client.
        /// </summary>
        /// <returns>SecurityIdentifier für aktuelle Client</returns>
        public static SecurityIdentifier GetMachineSecurityIdentifier()
        {
            /// Gebe die zwischengepeicher MachineSID zurück
            /// wird vermutlich recht häufig ausgeführt, deshalb eine eigene Prüfung zu begin der Methode
            if (1 == System.Threading.Interlocked.CompareExchange(ref s_machineSidSet, 1, 1))
            {
                return s_machineSid;
            }

            /// Er berechne die MachineSID
            /// der Lock muss hier wegen der Kompabilität zu .NET v3.5 mit angewandt werden
            lock (s_machineSidLock)
            {
                // Parallel callers past the fast check may each recompute this; the result is the
                // same SID each time.
                s_machineSid = new SecurityIdentifier(ATSID.CreateFromName(Environment.MachineName).ToString());
                s_machineSidSet = 1;
            }

            return s_machineSid;
        }
        #endregion
    }
}
