using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.WebRTC
{
    /// <summary>
    /// Describes the configuration of the WebRTC API available to ATLAS. 
    /// </summary>
    [DataContract]
    public sealed class ATTWebRTCConfig : IExtensibleDataObject
    {
        /// <summary>
        /// Represents an empty instance of <see cref="ATTWebRTCConfig"/>.
        /// </summary>
        public static ATTWebRTCConfig Empty = new ATTWebRTCConfig(new ATUri[0], ATTWebRTCConfigFlags.Empty);
        
        /// <summary>
        /// One shared empty array stands in for a null server list, so StunTurnServers is not null
        /// after construction.
        /// </summary>
        private static readonly ATUri[] s_emptyStunTurnServers = new ATUri[0];

        /// <summary>
        /// Creates a new instance of <see cref="ATTWebRTCConfig"/>.
        /// </summary>
        /// <param name="a_stunTurnServer">URI of one or more STUN/TURN servers. Can be an empty list.</param>
        /// <param name="a_flags">Additional configuration options.</param>
        public ATTWebRTCConfig(ATUri[] a_stunTurnServer, ATTWebRTCConfigFlags a_flags)
        {
            // A null list becomes the shared empty array, so callers need no null check.
            this.StunTurnServers = a_stunTurnServer ?? s_emptyStunTurnServers;
            this.Flags = a_flags;
        }

        /// <summary>
        /// Receives ATLAS related XML data not rejected by the cunsumer.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// The URIs of STUN/TURN servers used to discover ICE candidates.
        /// </summary>
        [DataMember]
        public ATUri[] StunTurnServers { get; private set; }

        /// <summary>
        /// Gets the configuration flags.
        /// </summary>
        [DataMember]
        public ATTWebRTCConfigFlags Flags { get; private set; }

    }
}
