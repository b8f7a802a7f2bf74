/*
 * Meeting room state exchanged as a data contract, plus a merge routine that applies partial
 * updates and reports what changed. Update copies each non-null field of an incoming room that
 * differs from the current value into this instance. It also copies that field into a delta object
 * that starts with only the room's Id. A null field in an update means unchanged, so an update can
 * never clear a value. The caller receives true and the delta only when at least one field
 * differed.
 */
using CALBEREL.Atlas.ConferenceLib.Client;

namespace CALBEREL.Atlas.ConferenceLib.Connection;

using System;
using System.Linq;
using System.Runtime.Serialization;

[DataContract]
public sealed class ATCMeetingRoomDto : IExtensibleDataObject, ICloneable {

    [DataMember]
    public ATGuid Id { get; set; }

    /// <summary>
    /// A null id maps to ATGuid.Empty.
    /// </summary>
    public static ATCMeetingRoomDto FromId(ATGuid? id) => new () { Id = id ?? ATGuid.Empty };

    [DataMember]
    public ATCMeetingAppointment? Appointment { get; set; } = null;

    [DataMember]
    public ATCMeetingMediaType? ActiveMedia { get; set; } = null;

    [DataMember]
    public ATCMeetingMediaType? ServerUnavailableMedia { get; set; } = null;

    [DataMember]
    public DateTime? ClosedTime { get; set; } = null;

    [DataMember]
    public DateTime? StartedTime { get; set; } = null;

    [DataMember]
    public ATGuid? MediaIdAudioVideo { get; set; } = null;

    [DataMember]
    public ATGuid? MediaIdScreenSharing { get; set; } = null;

    [DataMember]
    public DateTime? MediaIdChat { get; set; } = null;

    [DataMember]
    public (ATGuid Id, string Name)? ScreenSharingPresenter { get; set; } = null;

    [DataMember]
    public ATCMeetingScreenSharingState? ScreenSharingState { get; set; } = null;

    /// <summary>
    /// Update compares against this empty list when SignalsSupported is null.
    /// </summary>
    internal static readonly (ATCMeetingMemberRole Role, ATCMeetingMemberSignal Signals)[] SignalSupportedEmpty = [];

    /// <summary>
    /// Grants every signal to each of the five roles listed.
    /// </summary>
    internal static readonly (ATCMeetingMemberRole Role, ATCMeetingMemberSignal Signals)[] SignalSupportedDefault = [ 
        (ATCMeetingMemberRole.Organizer, ATCMeetingMemberSignal.All), 
        (ATCMeetingMemberRole.Moderator, ATCMeetingMemberSignal.All), 
        (ATCMeetingMemberRole.Internal, ATCMeetingMemberSignal.All), 
        (ATCMeetingMemberRole.External, ATCMeetingMemberSignal.All),
        (ATCMeetingMemberRole.None, ATCMeetingMemberSignal.All) ];

    [DataMember]
    public (ATCMeetingMemberRole Role, ATCMeetingMemberSignal Signals) [] ? SignalsSupported {get;set;}

    /// <summary>
    /// Update compares against this empty list when ModeratorAudioMuteOnJoin is null.
    /// </summary>
    internal static readonly (ATCMeetingMemberRole Role, bool MuteOnJoin) [] ModeratorAudioMuteOnJoinEmpty = [ ];

    [DataMember]
    public (ATCMeetingMemberRole Role, bool MuteOnJoin)[]? ModeratorAudioMuteOnJoin { get; set; }

    /// <summary>
    /// Holds incoming members that the contract does not declare, so they survive a round trip.
    /// Clone clears it on the copy.
    /// </summary>
    public ExtensionDataObject? ExtensionData { get; set; }

    public ATCMeetingRoomDto Clone () {
        // This is a shallow copy. The signal and mute arrays are the same instances as in the
        // original, so changing an element through the clone also changes this room.
        var clone = (ATCMeetingRoomDto)MemberwiseClone();
        clone.ExtensionData = null;
        return clone;
    }
    object ICloneable.Clone () {
        return Clone ();
    }

    public bool Update( ATCMeetingRoomDto? update, out ATCMeetingRoomDto? change) {
        change = null;
        // An update for a different room is rejected and no change is reported.
        if ( update == null || Id != update.Id ) {
            return false;
        }
        // The delta is built only when the first differing field writes to it. IsValueCreated then
        // tells whether anything changed, without allocating a delta for no-op updates.
        var res = new Lazy<ATCMeetingRoomDto>(()=>FromId( Id ));

        if ( (update.Appointment != null && !update.Appointment.Equals ( Appointment ))){
            Appointment = update.Appointment;
            res.Value.Appointment = update.Appointment;
        }

        if ( update.ActiveMedia != null && update.ActiveMedia != ActiveMedia ) {
            ActiveMedia = update.ActiveMedia;
            res.Value.ActiveMedia = update.ActiveMedia;
        }

        if ( update.ServerUnavailableMedia != null && update.ServerUnavailableMedia != ServerUnavailableMedia ) {
            ServerUnavailableMedia = update.ServerUnavailableMedia;
            res.Value.ServerUnavailableMedia = update.ServerUnavailableMedia;
        }

        if ( update.ClosedTime != null && update.ClosedTime != ClosedTime ) {
            ClosedTime = update.ClosedTime;
            res.Value.ClosedTime = update.ClosedTime;
        }

        if ( update.StartedTime != null && update.StartedTime != StartedTime ) {
            StartedTime = update.StartedTime;
            res.Value.StartedTime = update.StartedTime;
        }

        if ( update.MediaIdAudioVideo != null && update.MediaIdAudioVideo != MediaIdAudioVideo ) {
            MediaIdAudioVideo = update.MediaIdAudioVideo;
            res.Value.MediaIdAudioVideo = update.MediaIdAudioVideo;
        }

        if ( update.MediaIdScreenSharing != null && update.MediaIdScreenSharing != MediaIdScreenSharing) {
            MediaIdScreenSharing = update.MediaIdScreenSharing;
            res.Value.MediaIdScreenSharing = update.MediaIdScreenSharing;
        }

        if ( update.MediaIdChat != null && update.MediaIdChat != MediaIdChat ) {
            MediaIdChat = update.MediaIdChat;
            res.Value.MediaIdChat = update.MediaIdChat;
        }

        // Comparing nullable tuples checks both Id and Name, so a new Name with the same Id counts
        // as a change.
        if ( update.ScreenSharingPresenter != null && update.ScreenSharingPresenter != ScreenSharingPresenter ) {
            ScreenSharingPresenter = update.ScreenSharingPresenter;
            res.Value.ScreenSharingPresenter = update.ScreenSharingPresenter;
        }

        if ( update.ScreenSharingState != null && update.ScreenSharingState != ScreenSharingState ) {
            ScreenSharingState = update.ScreenSharingState;
            res.Value.ScreenSharingState = update.ScreenSharingState;
        }

        if ( update.SignalsSupported != null ) {
            // The arrays are compared element by element, with a null current list treated as
            // empty. For example, an update of [] against a null current list compares equal, so
            // SignalsSupported stays null and no change is recorded.
            if ( !update.SignalsSupported.SequenceEqual(SignalsSupported??SignalSupportedEmpty) ){
                // The update's array is stored by reference in both this room and the delta, not
                // copied.
                SignalsSupported = update.SignalsSupported;
                res.Value.SignalsSupported = update.SignalsSupported;
            }
        }

        if ( update.ModeratorAudioMuteOnJoin != null ) {
            if ( !update.ModeratorAudioMuteOnJoin.SequenceEqual ( ModeratorAudioMuteOnJoin ?? ModeratorAudioMuteOnJoinEmpty ) ) {
                ModeratorAudioMuteOnJoin = update.ModeratorAudioMuteOnJoin;
                res.Value.ModeratorAudioMuteOnJoin = update.ModeratorAudioMuteOnJoin;
            }
        }

        // No field differed, so change stays null and the call reports no change.
        if ( !res.IsValueCreated ) {
            return false;
        }
        change = res.Value;
        return true;
    }
}
