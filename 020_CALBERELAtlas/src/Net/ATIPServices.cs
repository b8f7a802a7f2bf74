using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CALBEREL.Atlas.Net
	{
    /// <summary>
    /// Class ATIPServices
    /// <para>
    /// Diverse Hilfsfunktionen im Zusammenhang mit IP- bzw. Hostnamen.
    /// </para>
    /// </summary>
    public class ATIPServices
		{
        /// <summary>
        /// This is filled once per AppDomain from the DNS entry of the host name. It is null when
        /// that lookup failed, and it is never refreshed, so address changes after start-up are not
        /// seen.
        /// </summary>
        protected	static	IPAddress[] m_localIPs;

        static ATIPServices()
				{
				try
					{
					// If this lookup throws, the static constructor does not fail. Callers instead
					// see LocalIPsAvailable as false.
					IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
					m_localIPs = hostEntry.AddressList;
					}
				catch
					{
					m_localIPs = null;
					}
				}

        private ATIPServices()
            {
            }

        /// <summary>
        /// own domain name of pc
        /// </summary>
        public static string DomainName
            {
            get
                {
                string retval = null;
                IPGlobalProperties ipproperties;
                // DomainName never returns null. An empty string means no domain is set or it
                // could not be read.
                if((ipproperties = IPGlobalProperties.GetIPGlobalProperties()) != null)
                    {
                    retval = ipproperties.DomainName;
                    }
                if(retval == null)
                    return string.Empty;
                return retval;
                }
            }

        /// <summary>
        /// Prüfung, ob Endpunkt gültig sein kann. (Host bzw. IP-Adresse und Portnummer)
        /// </summary>
        public static bool IsValidIPEndpoint(string hostNameOrAddress, int port)
            {
            try
                {
                // Ports 0 through 65535 are accepted, so 0 counts as valid. For example, port
                // 65536 returns false without any DNS query.
                if(0 <= port && 65536 > port)
                    {
                    return IsValidIPHost(hostNameOrAddress);
                    }
                }
            catch
                {
                }

            return false; ///< dann ist es wohl nichts
            }

        /// <summary>
        /// Prüfung, ob angegebener Host eine gültige Adresse hat.
        /// </summary>
        public static bool IsValidIPHost(string hostNameOrAddress)
            {
            try
                {
                if(!string.IsNullOrWhiteSpace(hostNameOrAddress))
                    {
                    // ---------- Host prüfung
                    IPAddress address = null;
                    // Any text that parses as an address is accepted without a lookup, including
                    // IPv6 and forms such as "1" that TryParse reads as IPv4.
                    if(IPAddress.TryParse(hostNameOrAddress, out address))
                        {
                        return true;
                        }

                    // ---------- Hostnamen prüfen...
                    IPHostEntry hostEntry = Dns.GetHostEntry(hostNameOrAddress); ///< ACHTUNG dieser Aufruf dauert eine gewisse Zeit!
                    // A DNS failure throws and ends up as false, so an unreachable DNS server
                    // makes every host name invalid.
                    return hostEntry.AddressList.Length != 0;
                    }
                }
            catch
                {
                }
            return false;
            }

        /// <summary>
        /// Liste der lokalen IP-Adressen dieses Programmlaufs.
        /// ACHTUNG => KEINE IP-AdressenListe bekommen => null
        /// </summary>
        public			static		IPAddress[]				LocalIPs
            {
            get 
                {
                if(m_localIPs == null) 
                    {
                    return null;
                    }
                // A copy is returned, so callers cannot change the cached array.
                return (IPAddress[])m_localIPs.Clone(); 
                }
            }

        public			static		bool					LocalIPsAvailable
            {
            get 
                {
                return m_localIPs != null;
                }
            }

        /// <summary>
        /// Liefert die erste (V4)-IP-Adresse dieses Hosts, ansonsten LoopBack
        /// </summary>
        public static IPAddress FirstLocalIP_v4
            {
            get
                {
                if(m_localIPs != null)
                    {
                    foreach(IPAddress ip in m_localIPs)
                        {
                        if(ip.AddressFamily == AddressFamily.InterNetwork) 
                            {
                            return ip;
                            }
                        }
                    }
                return IPAddress.Loopback;
                }
            }
        
        /// <summary>
        /// Gibt es die IP-Adresse lokal?
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsLocalIP(IPAddress a_ip)
            {
            if(m_localIPs == null || a_ip == null)
                {
                return false;
                }

            if(IPAddress.IsLoopback(a_ip))
                {
                return true;
                }

            foreach(IPAddress ip in m_localIPs)
                {
                if(ip.Equals(a_ip))
                    {
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Prüft, ob die Angabe eine lokale IP-Adresse ist (egal, ob V4 oder V6).
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsLocalIPOrHost(string hostNameOrAddress, bool a_acceptIPV6Address) {
            return IsLocalIPOrHost(hostNameOrAddress, true, a_acceptIPV6Address);
        }

        /// <summary>
        /// Prüft, ob die Angabe eine lokale IP-Adresse ist (egal, ob V4 oder V6).
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsLocalIPOrHost(string hostNameOrAddress, bool throwException, bool a_acceptIPV6Address) {
            return IsLocalIPOrHost(hostNameOrAddress, throwException, false, a_acceptIPV6Address);
        }

        /// <summary>
        /// Prüft, ob die Angabe eine lokale IP-Adresse ist (egal, ob V4 oder V6).
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsLocalIPOrHost(string hostNameOrAddress, bool throwException, bool useCachedLocalIPs, bool a_acceptIPV6Address) {
            bool isLoopback = false;
            return IsLocalIPOrHost(hostNameOrAddress, throwException, useCachedLocalIPs, ref isLoopback, a_acceptIPV6Address);
        }

        /// <summary>
        /// Prüft, ob die Angabe eine lokale IP-Adresse ist (egal, ob V4 oder V6).
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsLocalIPOrHost(string hostNameOrAddress, bool throwException, bool useCachedLocalIPs, ref bool isLoopback, bool a_acceptIPV6Address) {
            try {

                if(string.IsNullOrWhiteSpace(hostNameOrAddress)) {
                    if(throwException) {
                        throw new System.ArgumentException(ResX.Ids_ATIPServices_Exception_Argument);
                    }
                    return false;
                }

                IPAddress ipAddress = null;
                // A literal IPv6 address is used only when a_acceptIPV6Address is set. Otherwise
                // the address is discarded and the not-found path follows.
                if(IPAddress.TryParse(hostNameOrAddress, out ipAddress)) {
                    // ---------------- Host prüfen
                    // ACHTUNG, die IP-Adresse darf nur zu "IPV4" bzw "V6" ausgewertet werden
                    bool isIP = ((ipAddress.AddressFamily == AddressFamily.InterNetwork) || (ipAddress.AddressFamily == AddressFamily.InterNetworkV6 && a_acceptIPV6Address));
                    if(!isIP) {
                        ipAddress = null;
                    }
                }
                else {
                    // ---------------- Hostnamen prüfen
                    ipAddress = null;
                    IPHostEntry hostEntry = Dns.GetHostEntry(hostNameOrAddress); ///< ACHTUNG dieser Aufruf dauert eine gewisse Zeit!
                    // wir brauchen nur die IP-V4-Adresse...
                    foreach(IPAddress address in hostEntry.AddressList) {
                        if(address.AddressFamily == AddressFamily.InterNetwork) {
                            ipAddress = address;
                        }
                    }
                }
                // ---------------- 
                if(ipAddress == null) {
                    if(throwException) {
                        throw new System.Exception(ResX.Ids_ATIPServices_Exception_NoIPV4Address(hostNameOrAddress));
                    }
                    return false;
                }

                bool retVal = false;
                {
                    // ---------------- Erfüllt die ipAddress einen der LoopBack-Fälle
                    if(ipAddress.Equals(IPAddress.Any) || (isLoopback = ipAddress.Equals(IPAddress.Loopback)) || (ipAddress.Equals(IPAddress.IPv6Any) && a_acceptIPV6Address) || ((isLoopback = ipAddress.Equals(IPAddress.IPv6Loopback)) && a_acceptIPV6Address)) {
                        retVal = true;
                    }
                    else /// ---------------- nein => sind die IP-Adressen dann vom lokalen PC verwaltet?
                    {
                        IPAddress[] localIPs = null;
                        // The cached list can be out of date. A fresh lookup is slower but sees
                        // addresses added since start-up.
                        if(useCachedLocalIPs) {
                            localIPs = m_localIPs;
                        }
                        else {
                            IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                            localIPs = hostEntry.AddressList;
                        }

                        if(localIPs == null || localIPs.Length.Equals(0)) {
                            if(throwException) {
                                throw new System.Exception(ResX.Ids_ATIPServices_Exception_NoLocalIPV4Addresses(ipAddress.ToString()));
                            }
                            return false;
                        }

                        foreach(IPAddress ip in localIPs) {
                            // IPv4 local addresses are always compared, IPv6 local addresses only
                            // when IPv6 is accepted.
                            if(ip.AddressFamily == AddressFamily.InterNetwork || (ip.AddressFamily == AddressFamily.InterNetworkV6 && a_acceptIPV6Address)) {
                                if(ip.Equals(ipAddress)) {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }

                    if(retVal) {
                        return true;
                    }
                    if(throwException) {
                        throw new System.Exception(ResX.Ids_ATIPServices_Exception_NoLocalIPV4Address(ipAddress.ToString()));
                    }
                    return false;
                }
            }
            catch(System.Exception ex) {
                if(throwException) {
                    // Rethrowing this way resets the stack trace to this line. With throwException
                    // false, every failure returns false.
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// Ist die IP-Adresse entfernt (nicht lokal)?
        /// ACHTUNG: wenn die Test-IP-Adresse null ist oder die lokalen IP-Adressen nicht zugreifbar sind, dass ist hier immer "FALSCH"
        /// </summary>
        public static bool IsRemoteIP(IPAddress a_ip) {
            if(m_localIPs == null || a_ip == null) {
                return false;
            }

            // This is not the inverse of IsLocalIP. Both return false for null input or when no
            // local addresses are cached.
            if(IPAddress.IsLoopback(a_ip)) {
                return false;
            }

            foreach(IPAddress ip in m_localIPs) {
                if(ip.Equals(a_ip)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prüft, ob eine Adresse eine IP-Adresse ist.
        /// </summary>
        /// <param name="a_Server">die für den Server angegebene Adresse</param>
        /// <returns>
        /// IP-V4-Adresse als "a.b.c.d-Format".
        /// </returns>
        public static string GetIPAddress(string a_Server) {
            IPAddress ipA = null;
            // IPv6 literals throw. Host names resolve through DNS, and the first IPv4 result is
            // returned. A DNS failure propagates to the caller.
            if(IPAddress.TryParse(a_Server, out ipA)) {
                if(ipA.AddressFamily == AddressFamily.InterNetwork) {
                    return ipA.ToString();
                }
                throw new System.ArgumentException(string.Format("CALBEREL.Atlas.Net.ATIPServices.GetIPAddress: andere Adressen als IP-V4-Adressen ({0}) werden nicht unterstützt.", a_Server));
            }
            IPHostEntry hostEntry = Dns.GetHostEntry(a_Server);
            foreach(var adr in hostEntry.AddressList) {
                if(adr.AddressFamily == AddressFamily.InterNetwork) {
                    return adr.ToString();
                }
            }

            throw new System.ArgumentException(string.Format("CALBEREL.Atlas.Net.ATIPServices.GetIPAddress: keine IP-V4-Adresse für \"{0}\" gefunden.", a_Server));
        }

    }
    }
