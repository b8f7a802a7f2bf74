namespace CALBEREL.XPhone.Model;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Atlas;
using Atlas.IM;

using static System.Linq.Enumerable;

// ========== Desktop-Sharing ping object ==========

/// <summary>
///   Lets a receiver know that the member is still online.
/// </summary>
[DataContract, ServiceKnownType(typeof(ATUri))]
public class XPDesktopSharingAlive : IExtensibleDataObject
{
    // Public ctor

    /// <summary>
    ///   Initializes a XPDesktopSharingAlive instance.
    /// </summary>
    /// <param name="a_senderUri">
    ///   The Atlas-URI of the sender.
    /// </param>
    public XPDesktopSharingAlive(ATUri a_senderUri)
    {
        // A URI object whose Value is null is rejected as well, so SenderUri always holds a usable
        // value when built through this constructor.
        if(a_senderUri is null || a_senderUri.Value is null)
        {
            throw new ArgumentNullException(nameof(a_senderUri));
        }

        this.SenderUri = a_senderUri;
    }


    // Public properties

    /// <summary>
    ///   Atlas-URI of the sender.
    /// </summary>
    [DataMember]
    public ATUri SenderUri { get; private set; }


    // Public methods

    /// <inheritdoc cref="Object"/>
    public override string ToString()
    {
        // SenderUri is formatted through the ATUri's own ToString.
        return string.Format("XPDesktopSharingAlive(SenderUri='{0}')", this.SenderUri);
    }


    // IExtensibleDataObject implementation

    /// <!-- inherited -->
    public ExtensionDataObject ExtensionData { get; set; }

}


// ========== Desktop-Sharing member ==========

/// <summary>
///   Extension for an <see cref="IMDesktopSharingMember"/>, that stores
///   the state of a Desktop-Sharing member.
/// </summary>
internal sealed class DesktopSharingMemberState : IExtension<IMDesktopSharingMember>
{
        // Public Properties

        /// <summary>
        ///   The current desktop media state
        /// </summary>
        internal XPCMediaState DesktopSharingState { get; set; }

        /// <summary>
        ///   Whether or not an invitation is available from our peer.
        /// </summary>
        internal bool InvitationAvailable { get; set; }


        // Public methods

        /// <inheritdoc cref="IExtension{T}.Attach"/>
        public void Attach(IMDesktopSharingMember a_member)
        {
            // Every member starts as Inactive1 rather than Unknown, and no invitation is assumed
            // until the peer sends one.
            this.DesktopSharingState = XPCMediaState.Inactive1;
            this.InvitationAvailable = false;
        }

        /// <inheritdoc cref="IExtension{T}.Detach"/>
        public void Detach(IMDesktopSharingMember a_member)
        {
        }

        /// <summary>
        ///   Returns the associated state of the supplied member.
        /// </summary>
        internal static DesktopSharingMemberState Lookup(IMDesktopSharingMember a_member)
        {
            // Lazily attaches a state object on first lookup, so callers always get a non-null
            // state and the same instance on later calls for that member.
            var lState = a_member.Extensions.Find<DesktopSharingMemberState>();
            if(lState is null)
            {
                lState = new DesktopSharingMemberState();
                // Adding the extension calls Attach, which resets the state to Inactive1 with no
                // invitation available.
                a_member.Extensions.Add(lState);
            }

            return lState;
        }

        /// <summary>
        ///   Converts the instance to a string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DesktopSharingMemberState({0}, InvitationAvailable={1})",
                                 this.DesktopSharingState, this.InvitationAvailable);
        }
}


// ========== Desktop-Sharing invitation ==========

/// <summary>
///   Provides the information relevant for a Desktop-Sharing session.
/// </summary>
[DataContract, ServiceKnownType(typeof(XPDesktopSharingInvitation.EnInvitationType))]
public class XPDesktopSharingInvitation : IExtensibleDataObject
{
        // Public Enumentations

        /// <summary>
        ///   Represents the invitation’s type.
        /// </summary>
        public enum EnInvitationType
        {
            /// <summary>
            ///   An unknown invitation type.
            /// </summary>
            Unknown,

            /// <summary>
            ///   A sharer has sent an invitation to a viewer.
            /// </summary>
            SharerInvitation,

            /// <summary>
            ///   A sharer has revoked an earlier sent invitation.
            /// </summary>
            SharerRevoke,

            /// <summary>
            ///   A viewer has sent a reverse-connect invitation to the sharer.
            /// </summary>
            ReverseConnectInvitation,
        }


        // Public Static Methods

        /// <summary>
        ///   Creates a desktop-sharing invitation that will convey a connection string
        ///   from the sharer to the viewer able to be displayed in the remote-viewer.
        /// </summary>
        /// <param name="a_senderUri">
        ///   The sharer’s URI (<see cref="CALBEREL.Atlas.ATUri"/>) that identifies
        ///   the sharer member.
        /// </param>
        /// <param name="a_connectionString">
        ///   The connection string of the remote-desktop-connection. This may only
        ///   be a signed connection-string.
        /// </param>
        /// <param name="a_desktopSize">
        ///   The screen size of the sharer’s desktop.
        /// </param>
        /// <param name="a_desktopDpi">
        ///   The screen DPI settings of the sharer’s desktop.
        /// </param>
        public static XPDesktopSharingInvitation CreateSharerInvitation(ATUri a_senderUri, string a_connectionString, System.Windows.Size a_desktopSize, System.Windows.Point a_desktopDpi)
        {
            // Unlike the other constructors in this file, only null is checked here; an ATUri
            // whose Value is null is accepted.
            if(a_senderUri is null)
            {
                throw new ArgumentNullException(nameof(a_senderUri));
            }

            // An empty connection string is rejected like a null one, so every invitation created
            // here always carries a non-empty connection string.
            if(string.IsNullOrEmpty(a_connectionString))
            {
                throw new ArgumentNullException(nameof(a_connectionString));
            }

            return new XPDesktopSharingInvitation(XPDesktopSharingInvitation.EnInvitationType.SharerInvitation, a_senderUri, a_connectionString, a_desktopSize, a_desktopDpi);
        }

        /// <summary>
        ///   Creates a desktop-sharing invitation that will ask the peer
        ///   to revoke an earlier sent and signed invitation. The invitation SHOULD
        ///   contain the sharer’s URI, the session’s connection string as
        ///   well as a signature.
        /// </summary>
        /// <param name="a_senderUri">
        ///   The sharer’s URI (<see cref="CALBEREL.Atlas.ATUri"/>) that identifies
        ///   the sharer member.
        /// </param>
        /// <param name="a_connectionString">
        ///   The connection string of the remote-desktop-connection. This may only
        ///   be a signed connection string.
        /// </param>
        public static XPDesktopSharingInvitation CreateSharerRevoke(ATUri a_senderUri, string a_connectionString)
        {
            if(a_senderUri is null)
            {
                throw new ArgumentNullException(nameof(a_senderUri));
            }

            if(string.IsNullOrEmpty(a_connectionString))
            {
                throw new ArgumentNullException(nameof(a_connectionString));
            }

            // Revokes and reverse-connect invitations carry no desktop geometry, so size and DPI
            // are sent as default (zero) values.
            return new XPDesktopSharingInvitation(XPDesktopSharingInvitation.EnInvitationType.SharerRevoke, a_senderUri, a_connectionString, default, default);
        }

        /// <summary>
        ///   Due to network issues the remote-desktop-connection connected with
        ///   the aid of this reverse-connect invitation might not work flow. Thus,
        ///   an alternative connection mechanism needs to be employed. This is
        ///   accomplished by letting the remote-viewer create a reverse invitation
        ///   to be sent back to the sharer MAY be signed as well.
        /// </summary>
        /// <param name="a_viewerUri">
        ///   The viewer’s URI (<see cref="CALBEREL.Atlas.ATUri"/>) that identifies
        ///   the viewer member.
        /// </param>
        /// <param name="a_reverseConnectionString">
        ///   The connection string of the remote-desktop-connection. This MAY only
        ///   be a signed connection-string.
        /// </param>
        public static XPDesktopSharingInvitation CreateReverseConnectInvitation(ATUri a_viewerUri, string a_reverseConnectionString)
        {
            if(a_viewerUri is null)
            {
                throw new ArgumentNullException(nameof(a_viewerUri));
            }

            if(string.IsNullOrEmpty(a_reverseConnectionString))
            {
                throw new ArgumentNullException(nameof(a_reverseConnectionString));
            }

            // The viewer's URI is stored as SenderUri, so for this type SenderUri names the
            // viewer, not the sharer.
            return new XPDesktopSharingInvitation(XPDesktopSharingInvitation.EnInvitationType.ReverseConnectInvitation, a_viewerUri, a_reverseConnectionString, default, default);
        }


        // Internal ctor

        /// <summary>
        ///   base ctor.
        /// </summary>
        /// <param name="a_type">
        ///   The type of this invitation.
        /// </param>
        /// <param name="a_senderUri">
        ///   The Atlas-URI of the sender this invitation is sent from.
        /// </param>
        /// <param name="a_connectionString">
        ///   The connection string of the remote-desktop-connection. This may only
        ///   contain a signature if this is a signed connection string.
        /// </param>
        /// <param name="a_desktopSize">
        ///   The size of the sharer’s desktop.
        /// </param>
        /// <param name="a_desktopDpi">
        ///   The desktop DPI settings of the sharer’s desktop.
        /// </param>
        private XPDesktopSharingInvitation(EnInvitationType a_type, ATUri a_senderUri, string a_connectionString, System.Windows.Size a_desktopSize, System.Windows.Point a_desktopDpi)
        {
            // Timestamp is the sender's UTC clock and is serialized; TimestampServer has no
            // DataMember, starts at DateTime.MinValue and is only set locally, so it never crosses
            // the wire.
            this.Timestamp = DateTime.UtcNow;
            // DateTime.MinValue marks "not yet stamped by the server"; ToString prints "<empty>"
            // for it.
            this.TimestampServer = DateTime.MinValue;

            this.InvitationType = a_type;
            this.SenderUri = a_senderUri;
            this.ConnectionString = a_connectionString;
            this.DesktopSize = a_desktopSize;
            this.DesktopDpi = a_desktopDpi;
        }


        // Public Properties

        /// <summary>
        ///   The type of the invitation.
        /// </summary>
        [DataMember]
        public EnInvitationType InvitationType { get; private set; }

        /// <summary>
        ///   Timestamp of the invitation.
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; private set; }

        /// <summary>
        ///   Timestamp of the invitation on the XPhone Server (UTC).
        /// </summary>
        public DateTime TimestampServer { get; set; }

        /// <summary>
        ///   Atlas-URI of the member sending this invitation.
        /// </summary>
        [DataMember]
        public ATUri SenderUri { get; private set; }

        /// <summary>
        ///   The connection string blob which is opaque to the XPhone.
        /// </summary>
        [DataMember]
        public string ConnectionString { get; private set; }

        /// <summary>
        ///   The size of the installed screen.
        /// </summary>
        [DataMember]
        public System.Windows.Size DesktopSize { get; private set; }

        /// <summary>
        ///   The DPI setting are specified in dots per inch.
        /// </summary>
        [DataMember]
        public System.Windows.Point DesktopDpi { get; private set; }


        // Public methods

        /// <inheritdoc cref="Object"/>
        public override string ToString()
        {
            return string.Format("XPDesktopSharingInvitation(" +
                                 "InvitationType={0}" +
                                 "\nUri={1}" +
                                 "\nTimestamp={2}" +
                                 "\nServerTimestamp={3}" +
                                 "\nConnectionString={4}" +
                                 "\nDesktopSize={5}" +
                                 "\nDesktopDpi='{6})",
                                 this.InvitationType,
                                 this.SenderUri,
                                 this.Timestamp.ToString("O"),
                                 this.TimestampServer == DateTime.MinValue ? "<empty>" : this.TimestampServer.ToString("O"),
                                 this.ConnectionString,
                                 this.DesktopSize,
                                 this.DesktopDpi);
        }


        // IExtensibleDataObject implementation

        /// <!-- inherited -->
        public ExtensionDataObject ExtensionData { get; set; }
}

// ========== Desktop-Sharing member states ==========

/// <summary>
///   Lists the individual desktop-sharing states of all members.
/// </summary>
[DataContract]
[ServiceKnownType(typeof(XPCMediaState))]
[ServiceKnownType(typeof(ATUri))]
[ServiceKnownType(typeof(XPDesktopSharingInvitation))]
public class XPDesktopSharingMemberStates : IExtensibleDataObject
{
    // Private Data Members

    /// <summary>
    ///   Wire format of the member states, serialized as "Collection".
    /// </summary>
    [DataMember(Name = "Collection")]
    private ConcurrentDictionary<ATUri, DSMediaState> CollectionSerialized = null;


    // Public Ctor

    /// <summary>
    ///   Initializes a new XPDesktopSharingMemberStates instance.
    /// </summary>
    /// <param name="a_sharerUri">
    ///   The URI of the sharer of this desktop-shargin session.
    /// </param>
    public XPDesktopSharingMemberStates(ATUri a_sharerUri)
    {
        // Both the URI and its Value must be non-null; deserialization skips this check, so a
        // received SharerUri is not guaranteed to hold a value.
        if(a_sharerUri is null || a_sharerUri.Value is null)
        {
            throw new ArgumentNullException(nameof(a_sharerUri));
        }

        // Collection is populated later by callers; the sharer is not added here, so a new
        // instance has zero members.
        this.Collection = new ConcurrentDictionary<ATUri, XPCMediaState>();
        this.SharerUri = a_sharerUri;
        // No invitation is pending until a caller assigns one; ToString then prints an empty slot
        // for it.
        this.Invitation = null;
    }


    // Public enumerations

    /// <summary>
    ///   Wire representation of <see cref="XPCMediaState"/>.
    /// </summary>
    [DataContract(Name = "XPCMediaState")]
    public enum DSMediaState
    {
        /// <summary>
        /// The wire contract is named "XPCMediaState" so peers see the same contract name while the
        /// internal enum can change independently; members are matched by name, not by numeric
        /// value.
        /// </summary>
        [EnumMember]
        Unknown,

        [EnumMember]
        Offering,

        [EnumMember]
        Connected,

        [EnumMember]
        OnHold,

        [EnumMember]
        Inactive1,

        [EnumMember]
        Inactive2,

        [EnumMember]
        Active1,

        [EnumMember]
        Active2,

        [EnumMember]
        Connected1,

        [EnumMember]
        Connected2
    }


    // Public Members

    /// <summary>
    ///   lists the URIs and members of all states.
    /// </summary>
    public ConcurrentDictionary<ATUri, XPCMediaState> Collection { get; private set; }


    // Private Methods

    /// <summary>
    ///   Rebuilds the member states from the wire format after deserialization has finished.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        // The data contract serializer does not run constructors, so Collection is null on a
        // freshly deserialized instance and has to be created here.
        if(this.Collection is null)
        {
            this.Collection = new ConcurrentDictionary<ATUri, XPCMediaState>();
        }
        else
        {
            // Clearing covers a Collection that already holds entries, so stale states are dropped
            // and the result matches only what came over the wire.
            this.Collection.Clear();
        }

        // A message without a "Collection" element yields an empty Collection, not a null one.
        if(this.CollectionSerialized is null)
        {
            return;
        }

        foreach(var lEntry in this.CollectionSerialized)
        {
            // Wire values with no entry in the table, such as an enum number a newer peer sends,
            // become XPCMediaState.Unknown instead of failing the whole message.
            if(!m_convertToXP.TryGetValue(lEntry.Value, out var lCastResult))
            {
                lCastResult = XPCMediaState.Unknown;
            }

            // Keys come from a dictionary, so duplicates cannot occur and the TryAdd result can be
            // discarded.
            _ = this.Collection.TryAdd(lEntry.Key, lCastResult);
        }
    }

    /// <summary>
    ///   Builds the wire-format dictionary before serialization.
    /// </summary>
    [OnSerializing]
    private void OnSerializing(StreamingContext context)
    {
        // A fresh dictionary is built on each serialization, so the wire copy always mirrors the
        // current Collection and never keeps entries removed since the last send.
        this.CollectionSerialized = new ConcurrentDictionary<ATUri, DSMediaState>();
        foreach(var lEntry in this.Collection)
        {
            // A local state missing from the table is sent as DSMediaState.Unknown, so adding a
            // value to XPCMediaState without extending both tables silently degrades it on the
            // wire.
            if(!m_convertToDS.TryGetValue(lEntry.Value, out var lM))
            {
                lM = DSMediaState.Unknown;
            }

            _ = this.CollectionSerialized.TryAdd(lEntry.Key, lM);
        }
    }


    // Public Properties

    /// <summary>
    ///   URI of the desktop-sharing session’s sharer (i.e. poster).
    /// </summary>
    [DataMember]
    public ATUri SharerUri { get; private set; }

    /// <summary>
    ///   The current desktop-sharing invitation payload.
    /// </summary>
    [DataMember]
    public XPDesktopSharingInvitation Invitation { get; set; }


    // Public methods

    /// <inheritdoc cref="Object"/>
    public override string ToString()
    {
        // Each member is listed as "uri/state" on its own line; an empty Collection leaves this
        // part blank.
        var lStates = string.Join("\n", from e in Collection
                                        select (e.Key + "/" + e.Value));

        return string.Format("XPDesktopSharingMemberStates(" +
                             "Invitation={0}" +
                             "\nSharerUri={1}" +
                             "\nMemberCount={2}" +
                             "\n{3})",
                             this.Invitation,
                             this.SharerUri,
                             this.Collection.Count,
                             lStates);
    }


    // IExtensibleDataObject implementation

    /// <!-- inherited -->
    public ExtensionDataObject ExtensionData { get; set; }


    // Private static fields

    private static readonly IReadOnlyDictionary<XPCMediaState, DSMediaState> m_convertToDS = new Dictionary<XPCMediaState, DSMediaState>
    {
        { XPCMediaState.Unknown, DSMediaState.Unknown },
        { XPCMediaState.Offering, DSMediaState.Offering },
        { XPCMediaState.Connected, DSMediaState.Connected },
        { XPCMediaState.OnHold, DSMediaState.OnHold },
        { XPCMediaState.Inactive1, DSMediaState.Inactive1 },
        { XPCMediaState.Inactive2, DSMediaState.Inactive2 },
        { XPCMediaState.Active1, DSMediaState.Active1 },
        { XPCMediaState.Active2, DSMediaState.Active2 },
        { XPCMediaState.Connected1, DSMediaState.Connected1 },
        { XPCMediaState.Connected2, DSMediaState.Connected2 }
    };

    /// <summary>
    /// This table must stay the exact inverse of m_convertToDS; each DSMediaState name is part of
    /// the wire contract, so renaming or removing one breaks older peers.
    /// </summary>
    private static readonly IReadOnlyDictionary<DSMediaState, XPCMediaState> m_convertToXP = new Dictionary<DSMediaState, XPCMediaState>
    {
        { DSMediaState.Unknown, XPCMediaState.Unknown },
        { DSMediaState.Offering, XPCMediaState.Offering },
        { DSMediaState.Connected, XPCMediaState.Connected },
        { DSMediaState.OnHold, XPCMediaState.OnHold },
        { DSMediaState.Inactive1, XPCMediaState.Inactive1 },
        { DSMediaState.Inactive2, XPCMediaState.Inactive2 },
        { DSMediaState.Active1, XPCMediaState.Active1 },
        { DSMediaState.Active2, XPCMediaState.Active2 },
        { DSMediaState.Connected1, XPCMediaState.Connected1 },
        { DSMediaState.Connected2, XPCMediaState.Connected2 }
    };
}
