using System.Net;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Hilfsklasse für die Arbeit mit einer IP-Adresse
    /// </summary>
    public static class IPAddressHelper
    {
        /// <summary>
        /// Wandelt die übergebene IP-Adresse in einen UInt32-Wert
        /// </summary>
        public static uint GetIPAddressAsUint(IPAddress a_ipAddress)
        {
            // Only the first four bytes are read, so the address must be IPv4; a 16-byte IPv6
            // address would have its later bytes ignored.
            byte[] adresseInBytes = a_ipAddress.GetAddressBytes();

            return ((uint)adresseInBytes[0] << 24) +
                    ((uint)adresseInBytes[1] << 16) +
                    ((uint)adresseInBytes[2] << 8) +
                    ((uint)adresseInBytes[3]);
        }
    }
}
