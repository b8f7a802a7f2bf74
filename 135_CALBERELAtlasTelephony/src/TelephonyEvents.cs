/*
 * Declares the event messages of the telephony layer as data-contract classes, all derived from
 * one serializable base. A sender builds an event with its constructor, and a
 * DataContractSerializer writes it out through a TelephonyEventBase reference. The KnownType list
 * on the base lets the receiver rebuild the concrete type. The constructors store their arguments
 * as given, with no checks or copies. Only EventIdx on the snapshot event has a public setter, so
 * every other property keeps its constructor value in code outside its class. No state is shared
 * between events, and no call order is needed.
 */
using System.IO;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// A DataContractSerializer can only resolve the derived types listed here when it reads or
    /// writes a TelephonyEventBase reference. A new event class must be added to this list, or
    /// serializing it through the base type fails.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TelephonyEventOnDisconnect))]
    [KnownType(typeof(TelephonyEventOnVirtualLineAdd))]
    [KnownType(typeof(TelephonyEventOnVirtualLineRemove))]
    [KnownType(typeof(TelephonyEventOnVirtualLineDeinit))]
    [KnownType(typeof(TelephonyEventOnVirtualLineChange))]
    [KnownType(typeof(TelephonyEventOnVirtualLineChangeEx))]
    [KnownType(typeof(TelephonyEventOnLineAdd))]
    [KnownType(typeof(TelephonyEventOnLineRemove))]
    [KnownType(typeof(TelephonyEventOnLineClose))]
    [KnownType(typeof(TelephonyEventOnLineError))]
    [KnownType(typeof(TelephonyEventOnPBXLineChange))]
    [KnownType(typeof(TelephonyEventOnLineErrorNoKeys))]
    [KnownType(typeof(TelephonyEventOnSuccess))]
    [KnownType(typeof(TelephonyEventOnPhoneSnapShot))]
    [KnownType(typeof(TelephonyEventOnDialParamChange))]
    [KnownType(typeof(TelephonyEventOnAuxSrvEventsInfo))]
    [KnownType(typeof(TelephonyEventOnAuxSrvEventsData))]
    public class TelephonyEventBase : IExtensibleDataObject
    {
        /// <summary>
        /// Each derived constructor chains to this one implicitly. DataContractSerializer does not
        /// run constructors when it deserializes data-contract types, so put no set-up logic here
        /// or in the derived constructors that received events depend on.
        /// </summary>
        public TelephonyEventBase() { }
        /// <summary>
        /// Through IExtensibleDataObject, the serializer puts data members it does not recognise
        /// here on read and writes them back on write. A payload from a newer contract therefore
        /// keeps its extra fields when it passes through this code.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract]
    public class TelephonyEventOnDisconnect : TelephonyEventBase
    {
        /// <summary>
        /// Only members marked [DataMember] go on the wire. The private setter is still filled in
        /// on deserialization, because the serializer sets data members directly rather than
        /// through this constructor.
        /// </summary>
        public TelephonyEventOnDisconnect(enumServiceChangeReason a_nServiceChangeReason) { ServiceChangeReason = a_nServiceChangeReason; }

        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }
    
    [DataContract]
    public class TelephonyEventOnVirtualLineAdd : TelephonyEventBase
    {
        /// <summary>
        /// The add, remove and deinit events for virtual lines share this same shape of one line id
        /// plus a reason. The class type is the only thing that tells them apart after
        /// deserialization.
        /// </summary>
        public TelephonyEventOnVirtualLineAdd(ATGuid a_guid, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guid; ServiceChangeReason = a_nServiceChangeReason; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnVirtualLineRemove : TelephonyEventBase
    {
        public TelephonyEventOnVirtualLineRemove(ATGuid a_guid, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guid; ServiceChangeReason = a_nServiceChangeReason; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnVirtualLineDeinit : TelephonyEventBase
    {
        public TelephonyEventOnVirtualLineDeinit(ATGuid a_guid, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guid; ServiceChangeReason = a_nServiceChangeReason; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnVirtualLineChange : TelephonyEventBase
    {
        /// <summary>
        /// Carries a single change kind for one virtual line, while the Ex variant below carries
        /// arrays of them.
        /// </summary>
        public TelephonyEventOnVirtualLineChange(ATGuid a_guid, enumVirtualLineChange a_nVirtualLineChange) { VirtualLine = a_guid; VirtualLineChange = a_nVirtualLineChange; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public enumVirtualLineChange VirtualLineChange { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnVirtualLineChangeEx : TelephonyEventBase
    {
        /// <summary>
        /// The arrays are stored by reference as passed. Nothing checks that VirtualLine,
        /// VirtualLineChange, VirtualLineFlags and Data are non-null or the same length, so readers
        /// must not assume a matching index across them. Format is an int whose values are not
        /// interpreted anywhere in this code.
        /// </summary>
        public TelephonyEventOnVirtualLineChangeEx(int a_format, ATGuid[] a_guid, enumVirtualLineChange[] a_nVirtualLineChange, enumVirtualLineFlags[] a_nVirtualLineFlags, string[] a_data) { Format = a_format; VirtualLine = a_guid; VirtualLineChange = a_nVirtualLineChange; VirtualLineFlags = a_nVirtualLineFlags; Data = a_data; }

        [DataMember]
        public int Format { get; private set; }
        [DataMember]
        public ATGuid[] VirtualLine { get; private set; }
        [DataMember]
        public enumVirtualLineChange[] VirtualLineChange { get; private set; }
        [DataMember]
        public enumVirtualLineFlags[] VirtualLineFlags { get; private set; }
        [DataMember]
        public string[] Data { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnLineAdd : TelephonyEventBase
    {
        /// <summary>
        /// The parameters come in the order virtual line, line, reason, though the body assigns
        /// them in a different order. Only the parameter order matters to callers.
        /// </summary>
        public TelephonyEventOnLineAdd(ATGuid a_guidVirtualLine, ATGuid a_guidLine, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guidVirtualLine; ServiceChangeReason = a_nServiceChangeReason; Line = a_guidLine; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnLineRemove : TelephonyEventBase
    {
        public TelephonyEventOnLineRemove(ATGuid a_guidVirtualLine, ATGuid a_guidLine, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guidVirtualLine; ServiceChangeReason = a_nServiceChangeReason; Line = a_guidLine; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnLineClose : TelephonyEventBase
    {
        /// <summary>
        /// The a_sText argument is exposed and serialized as Message. It ends up next to the error
        /// code and the reason for the close.
        /// </summary>
        public TelephonyEventOnLineClose(ATGuid a_guidVirtualLine, ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guidVirtualLine; ServiceChangeReason = a_nServiceChangeReason; Line = a_guidLine; Error = a_nError; Message = a_sText; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public enumTelErrors Error { get; private set; }
        [DataMember]
        public string Message { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnLineError : TelephonyEventBase
    {
        /// <summary>
        /// Unlike the close event, this one carries no service-change reason. It carries the
        /// AsyncData string instead, which is passed through unchanged.
        /// </summary>
        public TelephonyEventOnLineError(ATGuid a_guidVirtualLine, ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, string a_sAsyncData) { VirtualLine = a_guidVirtualLine; AsyncData = a_sAsyncData; Line = a_guidLine; Error = a_nError; Message = a_sText; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public enumTelErrors Error { get; private set; }
        [DataMember]
        public string Message { get; private set; }
        [DataMember]
        public string AsyncData { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnPBXLineChange : TelephonyEventBase
    {
        /// <summary>
        /// Line holds the id before the change and LineNew the id after it. Both are reported under
        /// the same virtual line.
        /// </summary>
        public TelephonyEventOnPBXLineChange(ATGuid a_guidVirtualLine, ATGuid a_guidLine, ATGuid a_guidLineNew, enumServiceChangeReason a_nServiceChangeReason) { VirtualLine = a_guidVirtualLine; Line = a_guidLine; LineNew = a_guidLineNew; ServiceChangeReason = a_nServiceChangeReason; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public ATGuid LineNew { get; private set; }
        [DataMember]
        public enumServiceChangeReason ServiceChangeReason { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnLineErrorNoKeys : TelephonyEventBase
    {
        /// <summary>
        /// This is the error event with the two extra strings, Key and ConfKey, alongside the error
        /// code, message and AsyncData. The strings are stored as given, and a null value stays
        /// null on the wire.
        /// </summary>
        public TelephonyEventOnLineErrorNoKeys(ATGuid a_guidVirtualLine, ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, string a_sKey, string a_sConfKey, string a_sAsyncData) { VirtualLine = a_guidVirtualLine; AsyncData = a_sAsyncData; Line = a_guidLine; Error = a_nError; Message = a_sText; Key = a_sKey; ConfKey = a_sConfKey; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public enumTelErrors Error { get; private set; }
        [DataMember]
        public string Message { get; private set; }
        [DataMember]
        public string Key { get; private set; }
        [DataMember]
        public string ConfKey { get; private set; }
        [DataMember]
        public string AsyncData { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnSuccess : TelephonyEventBase
    {
        /// <summary>
        /// This has the same key fields as the no-keys error event but no error code or message.
        /// AsyncData is passed through unchanged.
        /// </summary>
        public TelephonyEventOnSuccess(ATGuid a_guidVirtualLine, ATGuid a_guidLine, string a_sKey, string a_sConfKey, string a_sAsyncData) { VirtualLine = a_guidVirtualLine; AsyncData = a_sAsyncData; Line = a_guidLine; Key = a_sKey; ConfKey = a_sConfKey; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        [DataMember]
        public string Key { get; private set; }
        [DataMember]
        public string ConfKey { get; private set; }
        [DataMember]
        public string AsyncData { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnPhoneSnapShot : TelephonyEventBase
    {
        /// <summary>
        /// The snapshot is kept as a raw byte array and is not parsed here. The array is stored by
        /// reference, so if the caller changes it before serialization, the event sends the changed
        /// bytes.
        /// </summary>
        public TelephonyEventOnPhoneSnapShot(ATGuid a_guidVirtualLine, ATGuid a_guidLine, int a_nEventIdx, byte[] a_newPhoneSnapShotStream) { VirtualLine = a_guidVirtualLine; Line = a_guidLine; EventIdx = a_nEventIdx; Stream = a_newPhoneSnapShotStream; }

        [DataMember]
        public ATGuid VirtualLine { get; private set; }
        [DataMember]
        public ATGuid Line { get; private set; }
        /// <summary>
        /// This is the only property in these events with a public setter, so code holding the
        /// event can renumber it after construction. Its data member is serialized like the rest.
        /// </summary>
        [DataMember]
        public int EventIdx { get; set; }
        [DataMember]
        public byte[] Stream { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnDialParamChange : TelephonyEventBase
    {
        /// <summary>
        /// a_tModify is stored as ModifyTime exactly as given, with no conversion of units or
        /// epoch.
        /// </summary>
        public TelephonyEventOnDialParamChange(ATGuid a_guid, string a_sKey, int a_tModify) { Guid = a_guid; Key = a_sKey; ModifyTime = a_tModify; }

        [DataMember]
        public ATGuid Guid { get; private set; }
        [DataMember]
        public string Key { get; private set; }
        [DataMember]
        public int ModifyTime { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnAuxSrvEventsInfo : TelephonyEventBase
    {
        /// <summary>
        /// A single Flags value covers the whole EventIds and Keys pair here. The data variant
        /// below instead holds one flags entry in an array.
        /// </summary>
        public TelephonyEventOnAuxSrvEventsInfo(int[] a_arrEventIds, string[] a_arrKeys, enumAuxSrvFlags a_nFlags) { EventIds = a_arrEventIds; Keys = a_arrKeys; Flags = a_nFlags; }

        [DataMember]
        public int[] EventIds { get; private set; }
        [DataMember]
        public string[] Keys { get; private set; }
        [DataMember]
        public enumAuxSrvFlags Flags { get; private set; }
    }

    [DataContract]
    public class TelephonyEventOnAuxSrvEventsData : TelephonyEventBase
    {
        /// <summary>
        /// All four arrays are stored by reference without length or null checks. A consumer
        /// indexing them together must check their lengths itself; for example, EventIds of length
        /// 3 with Data of length 2 is accepted as it stands.
        /// </summary>
        public TelephonyEventOnAuxSrvEventsData(int[] a_arrEventIds, string[] a_arrKeys, enumAuxSrvFlags[] a_arrFlags, string[] a_arrData) { EventIds = a_arrEventIds; Keys = a_arrKeys; Flags = a_arrFlags; Data = a_arrData; }

        [DataMember]
        public int[] EventIds { get; private set; }
        [DataMember]
        public string[] Keys { get; private set; }
        [DataMember]
        public enumAuxSrvFlags[] Flags { get; private set; }
        [DataMember]
        public string[] Data { get; private set; }
    }
}
