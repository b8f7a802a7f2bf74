/*
 * Holds one server address, its discovery access type and a flag for automatic server discovery.
 * ServerAddressWithAccessType is the combined string form. Reading it builds the string from
 * ServerAddress and AccessType through ATServerBindingInfoBuilder. Assigning it splits a string
 * back into those two properties, which is how the string and Uri constructors fill the object.
 * CreateUri, Clone, AreUrisEqual and ToString work from the split properties.
 */
using CALBEREL.Atlas.Connection.Discovery;
using System;

namespace CALBEREL.Atlas.Connection
{
    public class ATServerAddressData
    {
        public bool AutoServerDiscovery { get; set; }
        public string ServerAddress { get; set; }
        public ATServerDiscoveryAccessType AccessType { get; set; }
        /// <summary>
        /// Computed, not stored: each read rebuilds the string, so it follows the current
        /// ServerAddress and AccessType.
        /// </summary>
        public string ServerAddressWithAccessType
        {
            get
            {
                return ATServerBindingInfoBuilder.CreateBindingInformation(ServerAddress, AccessType);
            }
            set
            {
                ATServerDiscoveryAccessType accessType;
                string serverAddress;
                // Parses once and assigns both parts; AutoServerDiscovery is left unchanged.
                ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(value, out serverAddress, out accessType);
                ServerAddress = serverAddress;
                AccessType = accessType;
            }
        }

        public Uri CreateUri()
        {
            ATServerDiscoveryAccessType accessType;
            string serverAddress;
            // Runs ServerAddress, not the combined string, through the parser and passes on only
            // the address part; the parsed access type is not used.
            ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(ServerAddress, out serverAddress, out accessType);

            return ATServerAddressHelper.CreateUri(serverAddress);
        }

        public ATServerAddressData(Uri a_serveraddress)
        {
            // A null a_serveraddress throws before any parsing.
            ServerAddressWithAccessType = a_serveraddress.ToString();
        }

        public ATServerAddressData(string a_serveraddress)
        {
            ServerAddressWithAccessType = a_serveraddress;
        }
        public ATServerAddressData() { }

        /// <summary>
        /// Copies the three backing properties; the combined string is derived from them and needs
        /// no copy.
        /// </summary>
        public ATServerAddressData Clone()
        {
            return new ATServerAddressData()
            {
                AccessType = AccessType,
                ServerAddress = ServerAddress,
                AutoServerDiscovery = AutoServerDiscovery

            };
        }

        /// <summary>
        /// AccessType is not compared, so two addresses differing only in access type count as
        /// equal. The address comparison is ordinal and case-sensitive, and a null a_other throws.
        /// </summary>
        public bool AreUrisEqual(ATServerAddressData a_other)
        {
            return String.Equals(this.ServerAddress, a_other.ServerAddress) &&
                    (this.AutoServerDiscovery == a_other.AutoServerDiscovery);
        }
        
        /// <summary>
        /// Reading ServerAddressWithAccessType here goes through ATServerBindingInfoBuilder as
        /// well.
        /// </summary>
        public override string ToString()
        {
            return ("ServerAddress: " + this.ServerAddress + Environment.NewLine +
                    "AccessType: " + this.AccessType.ToString() + Environment.NewLine +
                    "AutoServerDiscovery: " + this.AutoServerDiscovery.ToString() + Environment.NewLine +
                    "ServerAddress: " + this.ServerAddress + Environment.NewLine +
                    "ServerAddressWithAccessType: " + this.ServerAddressWithAccessType);
        }
    }
}
