/*
 * Translates presence between the program's TransitionState and Lync's ContactAvailability plus
 * activity id string, in both directions. Going out to Lync, phone state outranks presence, so a
 * call or presentation overrides the availability. Coming in, the availability sets PresenceTS,
 * while the activity id together with the caller's current phone and screen-sharing states sets
 * PhoneTS.
 */
using System;
using CALBEREL.Dashboard.SkypeClientSync;
using Microsoft.Lync.Model;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  using ActivityId = String;

  internal static class TransitionStateConverter
  {
    /// <summary>
    /// Null input yields (None, ""). Example: Available with OnThePhone gives (Busy,
    /// "on-the-phone"), while Away with no phone activity gives (Away, "Away"), because the
    /// activity falls back to the enum name.
    /// </summary>
    public static (ContactAvailability availability, ActivityId activityId) ConvertToLyncPresenceState( TransitionState a_transitionState ) {
      var contactAvailability = ContactAvailability.None;
      var activityId = "";

      if( a_transitionState == null )
        return (contactAvailability, activityId);

      switch( a_transitionState.PresenceTS ) {
        case PresenceTransitionState.Offline:
          contactAvailability = ContactAvailability.Offline;
          break;
        case PresenceTransitionState.Away:
          contactAvailability = ContactAvailability.Away;
          break;
        case PresenceTransitionState.Busy:
          contactAvailability = ContactAvailability.Busy;
          break;
        case PresenceTransitionState.DND:
          contactAvailability = ContactAvailability.DoNotDisturb;
          break;
        case PresenceTransitionState.Available:
          contactAvailability = ContactAvailability.Free;
          break;
        case PresenceTransitionState.Idle:
          contactAvailability = ContactAvailability.None;
          break;
        default:
          contactAvailability = ContactAvailability.None;
          break;
      }

      // Runs after the presence switch, so a call forces Busy and a presentation forces
      // DoNotDisturb regardless of PresenceTS; other phone states leave both values alone.
      switch( a_transitionState.PhoneTS ) {
        case PhoneTransitionState.OnThePhone:
          contactAvailability = ContactAvailability.Busy;
          activityId = SkypeClientDefines.OnThePhoneActivityId;
          break;
        case PhoneTransitionState.InPresentation:
          contactAvailability = ContactAvailability.DoNotDisturb;
          activityId = SkypeClientDefines.InPresentationActivityId;
          break;
      }

      if( string.IsNullOrEmpty( activityId ) )
        activityId = contactAvailability.ToString();

      return (contactAvailability, activityId);
    }

    /// <summary>
    /// Lync's idle variants fold into coarser states: FreeIdle becomes Away and BusyIdle becomes
    /// Busy, while None and unknown values become Idle.
    /// </summary>
    public static TransitionState ConvertToTransitionStates( ContactAvailability a_contactAvailability, string a_activityId, PhoneTransitionState a_currentPhoneState, PhoneTransitionState a_currentScreenSharingState ) {
      var ts = new TransitionState();

      switch( a_contactAvailability ) {
        case ContactAvailability.Free:
          ts.PresenceTS = PresenceTransitionState.Available;
          break;
        case ContactAvailability.FreeIdle:
          ts.PresenceTS = PresenceTransitionState.Away;
          break;
        case ContactAvailability.Busy:
        case ContactAvailability.BusyIdle:
          ts.PresenceTS = PresenceTransitionState.Busy;
          break;
        case ContactAvailability.DoNotDisturb:
          ts.PresenceTS = PresenceTransitionState.DND;
          break;
        case ContactAvailability.TemporarilyAway:
        case ContactAvailability.Away:
          ts.PresenceTS = PresenceTransitionState.Away;
          break;
        case ContactAvailability.Offline:
          ts.PresenceTS = PresenceTransitionState.Offline;
          break;
        case ContactAvailability.None:
        default:
          ts.PresenceTS = PresenceTransitionState.Idle;
          break;
      }

      // The phone checks run in order and each later hit overwrites PhoneTS, so precedence is
      // presentation, then screen sharing, then call activity, then an ongoing incoming or
      // outgoing call. Screen sharing tests the caller's current phone state rather than the call
      // activity, so activity "on-the-phone" with screen sharing active and a current phone state
      // other than OnThePhone ends as ScreenSharing. If nothing matches, PhoneTS keeps the value a
      // new TransitionState starts with.
      if( a_currentPhoneState == PhoneTransitionState.IncomingOrOutgoingCall )
        ts.PhoneTS = PhoneTransitionState.IncomingOrOutgoingCall;

      if( IsCallActivity( a_activityId ) )
        ts.PhoneTS = PhoneTransitionState.OnThePhone;

      if( (a_currentScreenSharingState == PhoneTransitionState.ScreenSharing) && a_currentPhoneState != PhoneTransitionState.OnThePhone )
        ts.PhoneTS = PhoneTransitionState.ScreenSharing;

      if( IsPresentationActivity( a_activityId ) )
        ts.PhoneTS = PhoneTransitionState.InPresentation;

      return ts;
    }

    /// <summary>
    /// Treats a conference as a call. a_activityId must not be null, since Equals is called on it.
    /// </summary>
    public static bool IsCallActivity( ActivityId a_activityId ) {
      return a_activityId.Equals( SkypeClientDefines.OnThePhoneActivityId ) || a_activityId.Equals( SkypeClientDefines.InAConferenceActivityId );
    }

    public static bool IsPresentationActivity( ActivityId a_activityId ) {
      return a_activityId.Equals( SkypeClientDefines.InPresentationActivityId );
    }
  }
}
