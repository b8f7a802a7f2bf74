/*
 * Extension methods that translate between XPhone call-number types, FMC device types, dial and
 * redirect command ids, and agent states, and that read or adjust calls, devices and conference
 * members. Most are stateless switches or null-guarded reads that return a neutral default
 * (Custom, Any, empty string, Empty number, false or null) instead of throwing.
 * SetupConferenceMemberAsync builds a conference member from an XPCMember. It prefers an internal
 * user found by user GUID and falls back to the contact's e-mail addresses and CTI numbers. The
 * partner-name setters write to the underlying call only when its line advertises partner-name
 * support, and they log any exception and report false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model.Extensions
{
    /// <summary>
    /// Contains extension methods for telephony of XPhone Model (T9.1).
    /// </summary>
    public static class XPTelephonyExtensions
    {
        /// <summary>
        /// Maps only Office, Mobile and HomeOffice to a device symbol; every other number type
        /// yields the generic ATTDeviceSymbol.Custom.
        /// </summary>
        public static ATTDeviceSymbol DeviceSymbol( this XPCallNumberType a_this )
        {
            switch ( a_this )
            {
            case XPCallNumberType.Office:
                return ATTDeviceSymbol.Office;

            case XPCallNumberType.Mobile:
                return ATTDeviceSymbol.Mobile;

            case XPCallNumberType.HomeOffice:
                return ATTDeviceSymbol.HomeOffice;
            }

            return ATTDeviceSymbol.Custom;
        }

        /// <summary>
        /// Folds both softphone types and the plain office device into Office, and maps the two
        /// custom FMC types to Additional1 and Additional2. EMPTY and any unlisted type give Any.
        /// The mapping cannot be reversed: SOFTPHONE_MOBILE and OFFICE both give Office.
        /// </summary>
        public static XPCallNumberType NumberType( this ATTFmcDeviceTypes a_this )
        {
            switch ( a_this )
            {
            case ATTFmcDeviceTypes.SOFTPHONE_MOBILE:
                return XPCallNumberType.Office;

            case ATTFmcDeviceTypes.MOBILE:
                return XPCallNumberType.Mobile;

            case ATTFmcDeviceTypes.HOMEOFFICE:
                return XPCallNumberType.HomeOffice;

            case ATTFmcDeviceTypes.OFFICE:
            case ATTFmcDeviceTypes.SOFTPHONE:
                return XPCallNumberType.Office;

            case ATTFmcDeviceTypes.CUSTOM_1:
                return XPCallNumberType.Additional1;

            case ATTFmcDeviceTypes.CUSTOM_2:
                return XPCallNumberType.Additional2;
            }

            return XPCallNumberType.Any;
        }

        /// <summary>
        /// Returns a localized label from the resource strings. Fax and Fax2 share one label. Types
        /// without a case, among them Any, Additional1 and Additional2, return an empty string, so
        /// callers should check for empty before displaying.
        /// </summary>
        public static string Description( this XPCallNumberType a_this )
        {
            switch ( a_this )
            {
            case XPCallNumberType.Office:
                return ResX.Ids_Number_Office;

            case XPCallNumberType.Mobile:
                return ResX.Ids_Number_Mobile;

            case XPCallNumberType.HomeOffice:
                return ResX.Ids_Number_HomeOffice;

            case XPCallNumberType.Private:
                return ResX.Ids_Number_Private;

            case XPCallNumberType.Fax:
            case XPCallNumberType.Fax2:
                return ResX.Ids_Number_Fax;

            case XPCallNumberType.Voicemail:
                return ResX.Ids_Number_VoiceMail;

            case XPCallNumberType.AnyDevice:
                return ResX.Ids_Number_AnyDevice;

            case XPCallNumberType.CallCenterQueue:
                return ResX.Ids_Number_Hotline;
            }

            return string.Empty;
        }

        /// <summary>
        /// Any, Additional1, Additional2 and every unlisted type fall back to DialCTIDefault. Only
        /// Office, Mobile, HomeOffice, Private, Fax/Fax2 and Voicemail select a dedicated dial
        /// command.
        /// </summary>
        public static ATCommandId ToDialCommand( this XPCallNumberType a_this )
        {
            switch ( a_this )
            {
            case XPCallNumberType.Any:
                return ATCommandId.DialCTIDefault;

            case XPCallNumberType.Office:
                return ATCommandId.DialOffice;

            case XPCallNumberType.Mobile:
                return ATCommandId.DialMobile;

            case XPCallNumberType.HomeOffice:
                return ATCommandId.DialHomeOffice;

            case XPCallNumberType.Private:
                return ATCommandId.DialPrivate;

            case XPCallNumberType.Fax:
            case XPCallNumberType.Fax2:
                return ATCommandId.DialFax;

            case XPCallNumberType.Additional1:
            case XPCallNumberType.Additional2:
                return ATCommandId.DialCTIDefault;

            case XPCallNumberType.Voicemail:
                return ATCommandId.DialVoicemail;
            }

            return ATCommandId.DialCTIDefault;
        }

        /// <summary>
        /// Only Mobile, Voicemail and HomeOffice have their own redirect command; every other type,
        /// Office, Private, Fax and Any included, yields Redirect_Office.
        /// </summary>
        public static ATCommandId ToRedirectCommand( this XPCallNumberType a_this )
        {
            switch ( a_this )
            {
            case XPCallNumberType.Mobile:
                return ATCommandId.RedirectMobile;

            case XPCallNumberType.Voicemail:
                return ATCommandId.RedirectVoicemail;

            case XPCallNumberType.HomeOffice:
                return ATCommandId.RedirectHomeOffice;
            }

            return ATCommandId.Redirect_Office;
        }

        /// <summary>
        /// Indiates whether the mode needs a forward number (forward, forward bz, forward followme).
        /// </summary>
        public static bool ForwardNumberRequired( this ATTSimpleForwardMode a_this )
        {
            // True when any bit of a mode that forwards to a number (all, internal or external
            // calls) is set, so a combined mode needs a number as soon as one such bit is present.
            // Off and do-not-disturb need none.
            return (a_this & (ATTSimpleForwardMode.Unconditional | ATTSimpleForwardMode.UnconditionalInternal |
                              ATTSimpleForwardMode.UnconditionalExternal)) != ATTSimpleForwardMode.Unknown;
        }

        /// <summary>
        /// Lets callers chain on a possibly missing telephony component: a null component gives
        /// null instead of throwing, otherwise whatever ActiveDevice holds.
        /// </summary>
        public static IXPDevice GetActiveDevice( this XPComponentTelephony a_this )
        {
            if ( a_this == null )
                return null;

            return a_this.ActiveDevice;
        }

        /// <summary>
        /// Creates a member for conference creation based on this XPCMember instance.
        /// </summary>
        public static async Task<ATTSetupConferenceMember> SetupConferenceMemberAsync( this XPCMember a_this, bool a_activate,
                        ATTCallNumber a_dialParam = null, XPCMember a_organizer = null,
                        IReadOnlyDictionary<ATUri, ATTSetupConferenceMember> a_existing = null )
        {
            // Any exception from the URI lookup or member construction is logged and turns into a
            // null result, so callers must treat null as "no member".
            try
            {
                // 1. just user

                var uri = await a_this.TryGetUriAsync( ATUri.UriKind.UserGuid ).ContinueWithThreadPool( false );

                // ret doubles as the out target of the lookup. A member already built for this URI
                // is returned as it is, so a_activate does not set ConferenceMemberPending again
                // for it.
                ATTSetupConferenceMember ret = null;
                if ( ( a_existing != null ) && a_existing.TryGetValue( uri, out ret ) )
                    return ret;

                // Internal path: the URI resolved to a user GUID and the contact is not a
                // temporary XMPP user. Only when this member is the organizer does it get an
                // organizer id; otherwise null is passed.
                if ( ( uri.Kind == ATUri.UriKind.UserGuid ) && ( !a_this.Contact.IsTemporaryUserXmpp() ) )
                {
                    var organizerId = a_this == a_organizer ? a_this.OrganizerId : (ATGuid?)null;
                    ret = new ATTSetupConferenceMember( organizerId, null, ATTSetupConferenceUser.External );
                    // Only an activating call stores the new member's Guid as pending on the
                    // XPCMember; otherwise that property is left untouched.
                    if ( a_activate ) a_this.ConferenceMemberPending = ret.Guid;
                    ret.UserId = uri;
                    // Overrides the External role given to the constructor. The organizer check
                    // comes first, so an organizer who is also a moderator stays XPhoneOwner; with
                    // a_organizer left null, nobody becomes owner.
                    ret.User = a_this == a_organizer ? ATTSetupConferenceUser.XPhoneOwner : a_this.Flags.IsModerator()
                                    ? ATTSetupConferenceUser.XPhoneModerator : ATTSetupConferenceUser.XPhone;
                    XPLog.Telephony.TRACE( () => $"Internal member created: {ret}, {a_this}" );
                    return ret;
                }

                // 2. other provider

                var contact = a_this.Contact;
                // External path, reached when the URI is not a user GUID or the user is a
                // temporary XMPP user. Without a contact, nothing is offered and null is returned
                // with a warning.
                if ( contact != null )
                {
                    // Collects every valid, non-empty e-mail value in the order of
                    // VDCFields.EMailFields; fields the contact lacks are skipped.
                    var uris = VDCFields.EMailFields
                                            .Select( f => contact.BaseContact.GetData<VDCFieldEMail>( f.Name ) )
                                            .Where( f => f != null && ATUri.IsUriValidAndNotEmpty( f.Value ) )
                                            .Select( x => x.Value ).ToList();
                    var uri_s = uris;
                    // Only non-empty, CTI-capable numbers are offered, each converted to canonical
                    // format and paired with a_dialParam. Unlike the e-mail list, this query is
                    // deferred, not materialized here.
                    IEnumerable<ATTCallNumber> numbers = contact.CallNumbers
                                            .Where( n => !XPCallNumber.IsNullOrEmpty( n ) && n.IsCTI )
                                            .Select( n => new ATTCallNumber( n.CallNumber.TryGetCallNumber( enumCallNumberFormat.CNFMT_CANONICAL, false ).Item1, a_dialParam ) );
                    ret = new ATTSetupConferenceMember( null, null, ATTSetupConferenceUser.External, numbers, null, uri_s );
                    if ( a_activate ) a_this.ConferenceMemberPending = ret.Guid;
                    ret.User = ATTSetupConferenceUser.External;
                    // A missing IM address falls back to the value of ATUri.Empty, and a missing
                    // company to an empty string.
                    ret.XpXmppAddress = contact.BaseContact.IMAddress.GetValueOrDefault( ATUri.Empty ).Value;
                    ret.Company = contact.BaseContact.Company.GetValueOrDefault( "" );
                    ret.DisplayName = contact.DisplayName;
                    ret.DnReference = contact.BaseContact.VDirOriginalDistinguishedName;
                    XPLog.Telephony.TRACE( () => $"External member created: dialparam={a_dialParam != null}, {ret}, {a_this}" );
                    return ret;
                }
                else
                {
                    XPLog.Telephony.WARNING( () => $"Contact=null, no member created: {a_this}" );
                    return null;
                }
            }
            catch ( Exception ex )
            {
                XPLog.Conversation.ERROR( () => $"Exception, no member created: {a_this}, {ex}" );
            }
            return null;
        }

        /// <summary>
        /// Every FMC device counts, whether primary or not; null and all other device types give
        /// false.
        /// </summary>
        public static bool IsAnyDevice( this IXPDevice a_this )
        {
            if ( ( a_this == null ) || ( a_this.Type != XPDeviceType.FMC ) )
                return false;
            return true;
        }

        /// <summary>
        /// Narrower than IsAnyDevice: the FMC device must also be the primary device.
        /// </summary>
        public static bool IsAnyDeviceStandalone( this IXPDevice a_this )
        {
            if ( ( a_this == null ) || ( a_this.Type != XPDeviceType.FMC ) )
                return false;
            return a_this.IsPrimaryDevice;
        }

        /// <summary>
        /// Requires a CTI device with ID exactly 1001; IsPrimaryDevice is not consulted here.
        /// </summary>
        public static bool IsPrimaryCTIDevice( this IXPDevice a_this )
        {
            if ( ( a_this == null ) || ( a_this.Type != XPDeviceType.CTI ) )
                return false;

            return ( a_this.ID == 1001 );
        }

        /// <summary>
        /// Only FMC devices with ID 2004 or 2064 qualify. GetSoftphoneType derives the FMC type
        /// from these same ids.
        /// </summary>
        public static bool IsSoftphoneDevice( this IXPDevice a_this )
        {
            if ( ( a_this == null ) || ( a_this.Type != XPDeviceType.FMC ) )
                return false;

            return ( a_this.ID == 2004 || a_this.ID == 2064 );
        }

        /// <summary>
        /// The FMC type is the device ID minus 2000, e.g. ID 2064 gives enum value 64 and 2004
        /// gives 4; a non-softphone device or null gives EMPTY.
        /// </summary>
        public static ATTFmcDeviceTypes GetSoftphoneType( this IXPDevice a_this )
        {
            if ( IsSoftphoneDevice( a_this ) )
                return (ATTFmcDeviceTypes)( a_this.ID - 2000 );
            else
                return ATTFmcDeviceTypes.EMPTY;
        }

        /// <summary>
        /// Returns true if the device supports CTI forwarding
        /// </summary>
        public static bool EnableCTIForwarding( this IXPDevice a_this )
        {
            if ( a_this == null )
                return false;

            // A CTI device qualifies by type alone; any other type, FMC included, qualifies only
            // when it is the primary device.
            if ( a_this.Type == XPDeviceType.CTI || a_this.IsPrimaryDevice )
                return true;

            return false;
        }

        public static bool DeviceNumberEquals( this IXPDevice a_this, object a_other )
        {
            if ( a_this == null || a_other == null )
                return false;

            var deviceLine = a_this.Line;

            // First compares the display number with a_other in the context of the device's line;
            // a match ends the check.
            if ( a_this.DisplayNumber.NumberEquals( a_other, deviceLine ) )
                return true;

            // Only an FMC device with a line gets a second check against the line's address
            // number; other devices are unequal at this point.
            if ( a_this.Type == XPDeviceType.FMC && deviceLine != null )
            {
                // An XPCallNumber is unwrapped to its CallNumber so that the address number is
                // compared number to number.
                if ( a_other is XPCallNumber otherCN )
                    return deviceLine.AddressNumber.Equals( otherCN.CallNumber );

                return deviceLine.AddressNumber.Equals( a_other );
            }

            return false;
        }

        /// <summary>
        /// Only the device types (Item1) are compared; the bool in each tuple is ignored. A null
        /// a_other counts as EMPTY, so two null tuples are equal through the overload below.
        /// </summary>
        public static bool FmcDeviceEquals( this Tuple<ATTFmcDeviceTypes, bool> a_this,
                                            Tuple<ATTFmcDeviceTypes, bool> a_other )
        {
            if ( a_other == null )
                return FmcDeviceEquals( a_this, ATTFmcDeviceTypes.EMPTY );

            return FmcDeviceEquals( a_this, a_other.Item1 );
        }

        public static bool FmcDeviceEquals( this Tuple<ATTFmcDeviceTypes, bool> a_this, ATTFmcDeviceTypes a_other )
        {
            // A null tuple stands for EMPTY: it equals EMPTY and nothing else.
            if ( a_this == null )
                return a_other == ATTFmcDeviceTypes.EMPTY;

            return a_this.Item1 == a_other;
        }

        /// <summary>
        /// A null call or a call without BaseCall yields ATTCallNumber.Empty, never null, so
        /// callers can use the result directly. Otherwise the result is the base call's partner
        /// number.
        /// </summary>
        public static ATTCallNumber GetCalledNumber( this XPCall a_this )
        {
            if ( a_this == null )
                return ATTCallNumber.Empty;

            var call = a_this.BaseCall;

            if ( call == null )
                return ATTCallNumber.Empty;

            return call.CallNumber( enumCallNumbers.CN_PARTNER );
        }

        /// <summary>
        /// Same null handling as GetCalledNumber, but reads the base call's redirecting number.
        /// </summary>
        public static ATTCallNumber GetRedirectingNumber( this XPCall a_this )
        {
            if ( a_this == null )
                return ATTCallNumber.Empty;

            var call = a_this.BaseCall;

            if ( call == null )
                return ATTCallNumber.Empty;

            return call.CallNumber( enumCallNumbers.CN_REDIRECTING );
        }

        /// <summary>
        /// Same null handling again, reading the redirection number, which is a separate slot from
        /// the redirecting number.
        /// </summary>
        public static ATTCallNumber GetRedirectionNumber( this XPCall a_this )
        {
            if ( a_this == null )
                return ATTCallNumber.Empty;

            var call = a_this.BaseCall;

            if ( call == null )
                return ATTCallNumber.Empty;

            return call.CallNumber( enumCallNumbers.CN_REDIRECTION );
        }

        /// <summary>
        /// True for the three XPhone roles (owner, moderator, plain); External and any other value
        /// give false.
        /// </summary>
        public static bool IsXPhoneUser( this ATTSetupConferenceUser a_user )
        {
            switch ( a_user )
            {
            case ATTSetupConferenceUser.XPhoneOwner:
            case ATTSetupConferenceUser.XPhoneModerator:
            case ATTSetupConferenceUser.XPhone:
                return true;
            }
            return false;
        }

        /// <summary>
        /// CallCenter agent's simple state to WebRTC Telephony.AgentState
        /// </summary>
        public static enumAgentStates ToAgentState( this ATCallCenterAgentSimpleState a_state )
        {
            // Ready (Available or Receiving), NotReady and Working (WrapUp) all count as
            // Available; Break (OnBreak) is reported as WrapUp (working after call), and any
            // unlisted state becomes Other.
            switch ( a_state )
            {
            case ATCallCenterAgentSimpleState.Available:
            case ATCallCenterAgentSimpleState.Receiving:
            case ATCallCenterAgentSimpleState.NotReady:
            case ATCallCenterAgentSimpleState.WrapUp:
                return enumAgentStates.AGENTSTATE_READY;

            // LoggedOut is the only state reported as logged off; Meeting and DoNotDisturb map to
            // states of the same name.
            case ATCallCenterAgentSimpleState.LoggedOut:
                return enumAgentStates.AGENTSTATE_LOGGEDOFF;

            case ATCallCenterAgentSimpleState.OnBreak:
                return enumAgentStates.AGENTSTATE_WORKINGAFTERCALL;

            case ATCallCenterAgentSimpleState.Meeting:
                return enumAgentStates.Meeting;

            case ATCallCenterAgentSimpleState.DoNotDisturb:
                return enumAgentStates.DoNotDisturb;

            default:
                return enumAgentStates.Other;
            }
        }

        public static bool TrySetCallPartnerName( this XPCall a_call, string a_name )
        {
            // A null call gives false without logging.
            if ( a_call == null )
                return false;
            try
            {
                // A null BaseCall or Line throws here; the catch below logs that and returns
                // false.
                var dataCaps = a_call.BaseCall.Line.CallInfos;
                const enumCallInfo haveName = enumCallInfo.CALLINFO_PARTNER_NAME;
                // Bit test against the line's call-info mask: without the partner-name bit, the
                // call is left unchanged and false is returned.
                if ( ( dataCaps & haveName ) == 0 )
                {
                    XPLog.Telephony.TRACE( () =>
                        $"Setting '{a_name}' in call without {nameof( enumCallInfo )}.{nameof( enumCallInfo.CALLINFO_PARTNER_NAME )} skipped: {a_call}" );
                    return false;
                }

                // A null name is written as an empty string.
                a_call.BaseCall.SetInfo( haveName, a_name ?? "" );
                XPLog.Telephony.TRACE( () => $"Setting '{a_name}' in call succeeded: {a_call}" );
                return true;
            }
            catch ( Exception ex )
            {
                XPLog.Telephony.ERROR( () => $"Setting '{a_name}' in call {a_call} failed: {ex}" );
            }
            return false;
        }

        public static bool TrySetCallPartnerName( this XPCMember a_member, string a_name, bool a_onlyWhenContactMissing = true )
        {
            if ( a_member == null )
                return false;
            try
            {
                // With the default a_onlyWhenContactMissing, a contact from any provider other
                // than VDirClient or VDir blocks the write. Members without a contact, or with a
                // directory contact, go on.
                if ( a_onlyWhenContactMissing )
                {
                    var contact = a_member.Contact;
                    if ( contact != null )
                    {
                        switch ( contact.BaseContact.AdapterRef.Provider )
                        {
                        case VDCProvider.VDirClient:
                        case VDCProvider.VDir:
                            break;
                        default:
                            XPLog.Telephony.TRACE( () => $"Setting '{a_name}' in member with contact skipped: {a_member}" );
                            return false;
                        }
                    }
                }
                // Writes through the member's XPCall media source. If none is found, the call
                // overload's null check returns false.
                return a_member.FindMediaSource<XPCall>().TrySetCallPartnerName( a_name );
            }
            catch ( Exception ex )
            {
                XPLog.Telephony.ERROR( () => $"Setting '{a_name}' in member {a_member} failed: {ex}" );
            }
            return false;
        }

        /// <summary>
        /// A null call or one without extensions gives XPCallNumber.Empty; otherwise the result is
        /// the partner number of the XPCallCenterCall extension.
        /// </summary>
        public static XPCallNumber GetPartnerNumber( this ATCallCenterCall a_call )
        {
            if ( a_call?.HasExtensions != true )
                return XPCallNumber.Empty;
            return a_call.Extensions.Find<XPCallCenterCall>().PartnerNumber;
        }

        public static XPCallCenterCall GetCall( this ATCallCenterCall a_call )
        {
            // Same guard as GetPartnerNumber, but returns null instead of an empty number.
            if ( a_call?.HasExtensions != true )
                return null;
            return a_call.Extensions.Find<XPCallCenterCall>();
        }

        public static bool IsCallFollowUp( this ATTCallSerial a_call )
        {
            if ( a_call == null )
                return false;
            // True as soon as the serial has at least one follow-up entry.
            return a_call.FollowUp.Any();
        }

        public static bool IsCallFollowUpOutgoing( this ATTCallSerial a_call )
        {
            if ( a_call == null )
                return false;
            // Only the first follow-up decides. If its flags lack CSA_INCALL, the serial counts as
            // outgoing, so for a serial with a follow-up exactly one of outgoing and incoming is
            // true.
            var followUp = a_call.FollowUp.FirstOrDefault();
            if ( followUp == null )
                return false;
            return ( followUp.Flags & enumCallStateFlags.CSA_INCALL ) == 0;
        }

        public static bool IsCallFollowUpIncoming( this ATTCallSerial a_call )
        {
            if ( a_call == null )
                return false;
            // Mirror of IsCallFollowUpOutgoing: the first follow-up carrying CSA_INCALL makes the
            // serial incoming; a null serial or one without follow-up gives false.
            var followUp = a_call.FollowUp.FirstOrDefault();
            if ( followUp == null )
                return false;
            return ( followUp.Flags & enumCallStateFlags.CSA_INCALL ) != 0;
        }

        public static bool IsConferenceCTI( this ATTConferenceRoom a_confRoom )
        {
            // Decided purely by the room's group name.
            return a_confRoom?.GroupName == ATTSetupConference.GroupName_ConferenceCTI;
        }

        /// <summary>
        /// The checks run in order: a null room gives false, the MeetingV10 group name gives true
        /// and a CTI conference gives false. Only for any other room is a_root required, and it
        /// must not be null. The server major version then decides: 10 or 11 give true, 9 gives
        /// false.
        /// </summary>
        public static bool IsConferenceMeetingV10( this ATTConferenceRoom a_confRoom, XPhoneClient a_root )
        {
            if ( a_confRoom == null )
                return false;
            if ( a_confRoom.GroupName == ATTSetupConference.GroupName_MeetingV10 )
                return true;
            if ( a_confRoom.IsConferenceCTI() )
                return false;
            if ( a_root == null )
                throw new ArgumentNullException( nameof( a_root ) );
            return a_root.ServerMajorVersion >= 10;
        }
    }
}
