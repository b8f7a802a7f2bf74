/*
 * Turns contacts, the local user, journal entries and live call-change events into dashboard
 * contexts, either as CtxContact, CtxUser and CtxCall objects or as JSON fragments. Journal
 * entries go through GetCtxCallData, which extracts the call values and hands them to a callback
 * that either builds a CtxCall or writes JSON. Live call events go through
 * CreateJsonCtxCall(XPCallChangeEventArgs), which gathers parties, call and member, derives
 * numbers, redirect data and a bit-flag state from GetCallState, logs them and writes an "XP.Call"
 * fragment. Each JSON fragment is a bare property name plus object, built by UseJsonTextWriter,
 * and MergeJsonContexts joins up to three of them inside braces. Failures are logged and give null
 * or an empty string rather than an exception.
 */
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.VDir.Contacts;
using static CALBEREL.Dashboard.Client.DashboardExtendedCtrl;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CALBEREL.XPhone.ViewModel.Dashboard
{
  /// <summary>
  /// Converter for dashboard contexts, like users, contacts and calls.
  /// </summary>
  public static class DashboardContextConverter
  {

    #region Object Converter

    /// <summary>
    /// Creates the dashboard context for contacts <see cref="CtxContact"/> from the given contact.
    /// </summary>
    /// <param name="a_contact">Contact from which the data for the dashboard context should be parsed.</param>
    /// <returns>Instance of <see cref="CtxContact"/> based on the given contact.</returns>
    public static CtxContact CreateCtxContext(XPContact a_contact)
    {
      // A null contact still yields an empty CtxContact, not null, so callers always get an object
      // back.
      if (a_contact == null)
        return new CtxContact();

      // Only the base contact's distinguished name, the first call number in international form
      // and the first available e-mail address are copied.
      return new CtxContact
      {
        ID = a_contact.BaseContact.VDirOriginalDistinguishedName,
        CallNo = GetCallNo(a_contact),
        Displayname = a_contact.DisplayName,
        EMail = GetEMail(a_contact)
      };
    }

    /// <summary>
    /// Creates the dashboard context for users <see cref="CtxUser"/>.
    /// </summary>    
    public static CtxUser CreateCtxUser()
    {
      try
      {
        // The user context is built from the Self contact; if Self is null an empty CtxUser is
        // returned, and only an exception gives null.
        var selfContact = MasterViewModel.Instance.Contacts.Self;
        return DoCreateCtxUser(selfContact);
      }
      catch (Exception exc)
      {
        MasterViewModel.Instance.Logger.WARNING(exc, a_memberName: "CreateCtxUser");
        return null;
      }
    }

    /// <summary>
    /// Only the e-mail is filled in, using the same EMail1, EMail2, EMail3 fallback as contacts.
    /// </summary>
    private static CtxUser DoCreateCtxUser(XPContact a_selfContact)
    {
      if (a_selfContact == null)
        return new CtxUser();

      return new CtxUser
      {
        Email = GetEMail(a_selfContact)
      };
    }

    /// <summary>
    /// Creates the dashboard context for calls <see cref="CtxCall"/> from the given journal entry.
    /// </summary>
    /// <param name="a_journalEntry">Journal entry from which the data for the dashboard context should be parsed.</param>
    /// <returns>Instance of <see cref="CtxCall"/> based on the given journal entry.</returns>
    public static CtxCall CreateCtxCall(XPJournalEntry a_journalEntry)
    {
      try
      {
        CtxCall call = null;

        // The callback only runs if GetCtxCallData gets past all its checks, so call stays null
        // for non-phone entries, entries without a call serial, or when extraction throws.
        GetCtxCallData(a_journalEntry, (a_guid, a_displayName, a_callNo, a_calledNo, a_time, a_duration, a_redirectDisplayName, 
            a_redirectCallNo, a_state) =>
        {
          call = new CtxCall
          {
            Guid = a_guid,
            DisplayName = a_displayName,
            CallNo = a_callNo,
            CalledNo = a_calledNo,
            Time = a_time,
            Duration = a_duration,
            RedirectDisplayName = a_redirectDisplayName,
            RedirectCallNo = a_redirectCallNo,
            State = a_state
          };
        });

        return call;
      }
      catch (Exception e)
      {
        MasterViewModel.Instance.Logger.WARNING(e, a_memberName: "CreateCtxCall");
        return null;
      }
    }

    /// <summary>
    /// Reads the dashboard call values from a journal entry and passes them to a_setCallData in a
    /// fixed order: guid, display name, partner number, own number, start time, duration, redirect
    /// name, redirect number, state. On any early return or exception the callback is not invoked,
    /// which is how both callers detect failure.
    /// </summary>
    private static void GetCtxCallData(XPJournalEntry a_journalEntry, Action<string, string, string, string, DateTime, string, string, string, int> a_setCallData)
    {
      try
      {
        // The type pattern also rejects null, so a null entry simply returns; only phone-type
        // entries are converted.
        if (!(a_journalEntry is XPJournalEntry journalEntry) || journalEntry.BaseEntry.ComState.GetComType() != ATComType.Phone)
          return;

        var callSerial = journalEntry.BaseEntry.CallSerial;
        if (callSerial == null)
          return;

        // State starts at 0 and only becomes Disconnected when the entry's com state is one of
        // those the VoiceMissed journal filter selects.
        var state = 0;
        var comState = journalEntry.BaseEntry.ComState;
        if (JournalEnumConverter.GetComStatesByFilter(JournalFilterType.VoiceMissed).Contains(comState))
          state = (int)CtxCallState.Disconnected;

        var callNumber = journalEntry.BaseEntry.GetPartnerCallNumber();
        if (callNumber == null)
          MasterViewModel.Instance.Logger.WARNING("DashboardContextConverter: XPJournalEntry.BaseEntry.GetPartnerCallNumer is null");
        // A null partner number is only logged; GetInternationalNumber turns it into an empty
        // string so the call still gets converted.
        var callNo = GetInternationalNumber(callNumber);

        // For missed calls the own number is left empty, so WritePropertyIfExists drops CALLEDNO
        // from the JSON.
        var calledNo = string.Empty;
        if (state != (int)CtxCallState.Disconnected)
          calledNo = GetOwnNumber(journalEntry);

        // An internal partner number adds the UcExtern flag on top of any Disconnected bit, e.g. a
        // missed internal call gives Disconnected | UcExtern.
        if (callNumber != null && callNumber.IsInternal)
          state |= (int)CtxCallState.UcExtern;

        var redirectDisplayName = string.Empty;
        var redirectCallNo = string.Empty;
        // The redirection party is preferred; the redirecting party is only consulted when the
        // redirection party is missing or gave both a blank name and a blank number.
        var redirectParty = callSerial.RedirectionParty;
        if (redirectParty != null)
        {
          redirectDisplayName = redirectParty.ExternalName;
          redirectCallNo = GetInternationalNumber(redirectParty.Number);
        }
        if (string.IsNullOrWhiteSpace(redirectDisplayName) && string.IsNullOrWhiteSpace(redirectCallNo))
        {
          var redirectingParty = callSerial.RedirectingParty;
          if (redirectingParty != null)
          {
            redirectDisplayName = redirectingParty.ExternalName;
            redirectCallNo = GetInternationalNumber(redirectingParty.Number);
          }
        }

        // Duration is the connected time in total seconds with invariant culture, e.g. 90.5
        // seconds becomes "90.5" with a dot regardless of the UI culture.
        a_setCallData.Invoke(callSerial.Guid.ToString(), journalEntry.PartnerDisplayNameFirst, callNo, calledNo, callSerial.TimeStarted,
          callSerial.TimeSpanConnected.TotalSeconds.ToString(CultureInfo.InvariantCulture), redirectDisplayName, redirectCallNo, state);
      }
      catch (Exception e)
      {
        // Errors are logged at ERROR level and swallowed, so callers see the same result as for an
        // unsupported entry.
        MasterViewModel.Instance.Logger.ERROR(e, a_memberName: "GetCtxCallData");
      }
    }

    /// <summary>
    /// Prefers the line address number of the call serial for phone entries and otherwise falls
    /// back to the display number of the device the entry used. GetCtxCallData has already checked
    /// both of these conditions before calling.
    /// </summary>
    private static string GetOwnNumber(XPJournalEntry a_journalEntry)
    {
      if (a_journalEntry.BaseEntry.CallSerial != null)
      {
        var state = a_journalEntry.BaseEntry.ComState;
        if (state.GetComType() == ATComType.Phone)
          return GetInternationalNumber(a_journalEntry.BaseEntry.CallSerial.LineAddressNumber);
      }
      var usedDevice = a_journalEntry.FindUsedDevice();
      return GetInternationalNumber(usedDevice?.DisplayNumber?.CallNumber);
    }

    /// <summary>
    /// Uses only the first call number of the contact; a contact with no numbers or a null number
    /// list gives an empty string.
    /// </summary>
    private static string GetCallNo(XPContact a_contact)
    {
      return GetInternationalNumber(a_contact?.CallNumbers?.FirstOrDefault()?.CallNumber);
    }

    /// <summary>
    /// Returns the international-format number from the first item of the TryGetCallNumber tuple,
    /// and an empty string when the number or that item is null.
    /// </summary>
    private static string GetInternationalNumber(ATTCallNumber a_call)
    {
      return a_call?.TryGetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL).Item1 ?? string.Empty;
    }
  
    /// <summary>
    /// Returns the first non-null of EMail1, EMail2 and EMail3, and an empty string when the
    /// contact, its base contact or all three addresses are missing.
    /// </summary>
    private static string GetEMail(XPContact a_contact)
    {
      var baseContact = a_contact?.BaseContact;
      if (baseContact == null)
        return String.Empty;

      var atUri = baseContact.EMail1.GetValueOrDefault();
      if (atUri != null)
        return atUri.Value;

      atUri = baseContact.EMail2.GetValueOrDefault();
      if (atUri != null)
        return atUri.Value;

      atUri = baseContact.EMail3.GetValueOrDefault();
      
      return atUri == null ? String.Empty : atUri.Value;
    }

    #endregion

    #region With Json Text Writer
    /// <summary>
    /// Creates a json string for the dashboard call context from the event args for a call.
    /// </summary>
    /// <param name="a_xpCallArgs">Event args for a call that should be used to create the json string for the dashboard call context.</param>
    /// <returns>Json string for the dashboard call context.</returns>
    public static string CreateJsonCtxCall(XPCallChangeEventArgs a_xpCallArgs)
    {
      // Starts as empty so that an exception anywhere below still returns an empty string rather
      // than a partial result.
      var jsonCall = string.Empty;
      try
      {
        // A null argument is logged and returns empty before any member access, because the
        // helpers below read a_xpCallArgs.Member directly.
        if (a_xpCallArgs == null)
        {
          MasterViewModel.Instance.Logger.WARNING("The XPCallChangeEventArgs are null.", a_memberName: nameof(CreateJsonCtxCall));
          return string.Empty;
        }

        // Three of these five values come from the Member's media parties, so a null Member makes
        // all of them null except possibly the call.
        var partyRedirecting = GetPartyRedirecting(a_xpCallArgs);
        var partnerContact = GetContactPartner(a_xpCallArgs);
        var partyContactCalled = GetPartyContactCalled(a_xpCallArgs);
        var xpCall = GetCall(a_xpCallArgs);
        var member = GetMember(a_xpCallArgs);

        // Only when every source is null is there nothing to report; if any one is present the
        // JSON is still written with whatever fields can be filled.
        if (partyRedirecting is null
             && partnerContact is null
             && partyContactCalled is null
             && xpCall is null
             && member is null)
        {
          MasterViewModel.Instance.Logger.WARNING($"All required objects are empty (RedirectingParty, RedirectingContact, PartnerContact, ContactedCalledPart, Call" );
          return string.Empty;
        }

        var guid = GetGuid(xpCall);
        var duration = GetDuration(xpCall);
        // Without a call the called number comes straight from the called party; with a call,
        // GetCalledNo chooses the source from the call's failure and direction flags.
        var calledNo = xpCall == null ? GetInternationalNumber(partyContactCalled?.NumberParty?.Number) : GetCalledNo(partyContactCalled, xpCall);
        // The calling number is only known from the call, and GetCallNo fills it only for failed
        // calls.
        var callNo = xpCall == null ? string.Empty : GetCallNo(xpCall);
        // Redirect data is taken from the member's call history; when that history is unavailable
        // both values are empty and are left out of the JSON.
        var (redirectCallNo, redirectDisplayName) = GetRedirectData(a_xpCallArgs);
        var displayName = GetDisplayName(partnerContact);
        // All three objects are passed, but the contact only affects the state when the member is
        // null.
        var state = GetCallState(xpCall, member, partnerContact);
        var time = GetTime(xpCall);

        LogJsonCallData(partyRedirecting, partyContactCalled, xpCall, partnerContact, duration,
          calledNo, callNo, redirectCallNo, redirectDisplayName, displayName, state, time);

        // Any value that is null or empty is dropped from the JSON, while STATE is always written.
        jsonCall = WriteCallByJsonTextWriter(guid, displayName, callNo, calledNo, time, duration, redirectDisplayName, redirectCallNo, state);
      }
      catch (Exception e)
      {
        MasterViewModel.Instance.Logger.ERROR(e, a_memberName: nameof(CreateJsonCtxCall));
      }

      // Holds the written JSON, or an empty string after an early return or an exception.
      return jsonCall;
    }

    /// <summary>
    /// Returns the member's RedirectingMediaParty, or null when there is no member; it is only used
    /// for the null check and the log.
    /// </summary>
    private static XPCMediaParty GetPartyRedirecting(XPCallChangeEventArgs a_xpCallArgs)
    {
      return GetParty(a_xpCallArgs, a_xpcMember => a_xpcMember.RedirectingMediaParty);
    }

    private static XPContact GetContactRedirecting(XPCMediaParty a_partyRedirecting)
    {
      return a_partyRedirecting?.Contact;
    }

    /// <summary>
    /// Wraps TryGetRedirectData so callers always get a (number, display name) pair, with two empty
    /// strings on failure.
    /// </summary>
    private static (string, string) GetRedirectData(XPCallChangeEventArgs a_xpCallArgs)
    {
      if (TryGetRedirectData(a_xpCallArgs, out (string, string) data))
        return data;

      return (string.Empty, string.Empty);
    }

    /// <summary>
    /// Gets the redirect number from the fourth item of the member's CallHistory tuple and the
    /// redirect display name from its first item. Returns false, with both values empty, when there
    /// is no member, the member is the local user, or no history exists. The caller must pass
    /// non-null args because Member is read directly.
    /// </summary>
    private static bool TryGetRedirectData(XPCallChangeEventArgs a_xpCallArgs, out (string, string) data)
    {
      MasterViewModel.Instance.Logger.INFO("Tries to get the redirect data from XpcMember");
      data = (string.Empty, string.Empty);

      var xpcMember = a_xpCallArgs.Member;
      // A self member has no remote redirect to report, so it is treated the same as a missing
      // member.
      if (xpcMember == null || xpcMember.IsSelf)
      {
        MasterViewModel.Instance.Logger.INFO("Failed to get redirect data, because Member is null OR Member is self");
        return false;
      }

      var tupleHistory = xpcMember.CallHistory;
      if (tupleHistory == null)
      {
        MasterViewModel.Instance.Logger.INFO("Failed to get redirect data, because history is not available");
        return false;
      }

      // A successful result can still hold empty or null strings; true only means the history
      // tuple was present.
      var redirectCallNo = GetInternationalNumber(tupleHistory.Item4.Number);
      var redirectDisplayName = GetRedirectDisplayName(tupleHistory.Item1);
      data = (redirectCallNo, redirectDisplayName);
      MasterViewModel.Instance.Logger.INFO($"Succeeded to get redirect data #2. Number: '{redirectCallNo}' DisplayName: '{redirectDisplayName}'");

      return true;
    }

    /// <summary>
    /// The party's Description may be a three-item tuple, in which case only its first item is
    /// turned into the name; otherwise the description itself is used.
    /// </summary>
    private static string GetRedirectDisplayName(XPCMediaParty a_mediaParty)
    {
      object description = a_mediaParty.Description;

      // Only a Tuple<object, object, object> is unpacked; tuples of any other arity fall through
      // to GetDescription and usually yield null.
      if (description is Tuple<object, object, object> tuple)
      {
        return GetDescription(tuple.Item1);
      }
      else
      {
        return GetDescription(description);
      }
    }

    /// <summary>
    /// Returns the formatted text of an ATFormatString, the trimmed string for a non-empty string,
    /// and a_default for null, for empty strings and for any other type. A whitespace-only string
    /// is not empty, so it comes back trimmed to "" instead of a_default, e.g. "  Desk " gives
    /// "Desk" and "   " gives "".
    /// </summary>
    internal static string GetDescription(object a_description, string a_default = null)
    {
      if (a_description is null) return a_default;
      if (a_description is Atlas.Resource.ATFormatString) return a_description.ToString();
      // The format-string case is checked first because it is not a string and would otherwise
      // fall back to a_default.
      if (!(a_description is string desc) || string.IsNullOrEmpty(desc)) return a_default;

      return desc.Trim();
    }

    /// <summary>
    /// Returns the contact behind the member's partner media party, or null when the member or the
    /// party is missing.
    /// </summary>
    private static XPContact GetContactPartner(XPCallChangeEventArgs a_xpCallArgs)
    {
      return GetContact(a_xpCallArgs, a_xpcMember => a_xpcMember.PartnerMediaParty);
    }

    /// <summary>
    /// Shares the member null check with GetParty and goes one step further, to the party's
    /// contact.
    /// </summary>
    private static XPContact GetContact(XPCallChangeEventArgs a_xpCallArgs, Func<XPCMember, XPCMediaParty> a_getParty)
    {
      var xpcMember = a_xpCallArgs.Member;
      if (xpcMember == null)
        return null;

      var party = a_getParty.Invoke(xpcMember);
      return party?.Contact;
    }

    private static XPCMediaParty GetPartyContactCalled(XPCallChangeEventArgs a_xpCallArgs)
    {
      return GetParty(a_xpCallArgs, a_xpcMember => a_xpcMember.CalledMediaParty);
    }

    /// <summary>
    /// Applies the selector to the event's member and returns null when there is no member, so the
    /// selectors never see null.
    /// </summary>
    private static XPCMediaParty GetParty(XPCallChangeEventArgs a_xpCallArgs, Func<XPCMember, XPCMediaParty> a_getParty)
    {
      var xpcMember = a_xpCallArgs.Member;

      return xpcMember == null 
        ? null 
        : a_getParty.Invoke(xpcMember);
    }
    
    private static XPCall GetCall(XPCallChangeEventArgs a_xpCallChangeEventArgs)
    {
      return a_xpCallChangeEventArgs?.Call;
    }
    private static XPCMember GetMember(XPCallChangeEventArgs a_xpCallChangeEventArgs)
    {
      return a_xpCallChangeEventArgs?.Member;
    }

    /// <summary>
    /// Uses the same invariant-culture total-seconds format as the journal path, so both JSON
    /// sources report duration alike, e.g. 12 seconds gives "12".
    /// </summary>
    private static string GetDuration(XPCall a_call)
    {
      return a_call == null ? string.Empty : a_call.TimeSpanConnected.TotalSeconds.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Both a missing GUID and an empty GUID become an empty string, so GUID is left out of the
    /// JSON instead of being written as an all-zero value.
    /// </summary>
    private static string GetGuid(XPCall a_call)
    {
      return a_call?.Guid == null || a_call.Guid.Value.IsEmptyGuid ? string.Empty : a_call.Guid.ToString();
    }

    /// <summary>
    /// Picks the called number from the call's flags. HasFlag with two flags combined is true only
    /// when both bits are set, so the first test matches failed incoming calls only.
    /// </summary>
    private static string GetCalledNo(XPCMediaParty a_calledMediaParty, XPCall a_xpCall)
    {
      // For a failed incoming call on a CTI device that is not a softphone, the line address
      // number is used; on a softphone or any other device the device's display number is used.
      if (a_xpCall.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_INCALL))
        return !(a_xpCall?.Device?.IsSoftphoneDevice() ?? false) && (a_xpCall?.Device?.IsAnyDevice() ?? false)
        ? GetInternationalNumber(a_xpCall?.Device?.Line?.AddressNumber) //Misdialed incoming but Cti
        : GetInternationalNumber(a_xpCall?.Device?.DisplayNumber?.CallNumber); //Misdialed incoming

      // Because a failed outgoing call also has CSA_FAILED set, this condition is true for any
      // failed call not already handled above; those use the dialed or partner number, and calls
      // that did not fail use the called party's number.
      return (a_xpCall.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_OUTCALL)
            || a_xpCall.Flags.HasFlag(enumCallStateFlags.CSA_FAILED))
#pragma warning disable MA0003, CS0618 // Add parameter name to improve readability (or C# 7.0 feature discards and/or inbuilt nullable reference type support)
          ? GetInternationalNumber(a_xpCall.GetDialedOrPartnerNumber(true))
#pragma warning restore MA0003, CS0618 // Add parameter name to improve readability (or C# 7.0 feature discards and/or inbuilt nullable reference type support)
          : GetInternationalNumber(a_calledMediaParty?.NumberParty?.Number);
    }

    /// <summary>
    /// Fills the calling number only for failed calls: a failed incoming call uses the partner
    /// number, any other failed call uses the device's line address, e.g. a failed outgoing call
    /// reports the own line, and successful calls give an empty string.
    /// </summary>
    private static string GetCallNo(XPCall a_call)
    {
      // Device and Line are not null-checked in this selector, so an exception here is caught by
      // CreateJsonCtxCall and yields an empty JSON string.
      return a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_INCALL)
        ? GetNumber(a_call, a_getNumberCall => a_getNumberCall.PartnerNumber, GetInternationalNumber)
        : (a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_OUTCALL) || a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED))
        ? GetNumber(a_call, a_getNumberCall => a_getNumberCall.Device.Line.AddressNumber, GetInternationalNumber)
        : string.Empty;
    }

    /// <summary>
    /// The selector returns object because the number may be an ATTCallNumber or some other value.
    /// </summary>
    private static string GetNumber(XPCall a_call, Func<XPCall, object> a_getNumber, Func<ATTCallNumber, string> a_getNumberProperty)
    {
      if (a_call == null)
        return string.Empty;

      var number = a_getNumber.Invoke(a_call);

      // An ATTCallNumber is formatted through a_getNumberProperty; any other non-null value falls
      // back to its ToString, and null gives an empty string.
      return number == null ? string.Empty :
        number is ATTCallNumber callNumber ? a_getNumberProperty.Invoke(callNumber) : number.ToString();
    }

    /// <summary>
    /// Returns the base contact's display name value, or an empty string when the contact, base
    /// contact, display name or its value is missing.
    /// </summary>
    private static string GetDisplayName(XPContact a_contact)
    {
      var displayName = a_contact?.BaseContact?.DisplayName;
      if (displayName == null)
        return string.Empty;

      return string.IsNullOrEmpty(displayName.Value) ? string.Empty : displayName.Value;
    }

    /// <summary>
    /// Gets an int that represents the call state based on the given call, member, and contact parameters.
    /// Every call state is a flag, so this int could represent different states at the same time.
    /// </summary>
    /// <param name="a_call">Call param that should be used to determine the call state.</param>
    /// <param name="a_member">Member (or WaitMember) param that should be used to determine the call state.</param>
    /// <param name="a_contact">Contact param that should be used to determine the call state.</param>
    /// <returns>Int that represents the call state based on the given parameters.</returns>
    public static int GetCallState(XPCall a_call = null, XPCMember a_member = null, XPContact a_contact = null)
    {
      var state = 0;

     //check call-State
      if (a_call != null)
      {
        // A failed incoming call is always Disconnected. Otherwise the call is also marked
        // Disconnected when it is not a failed outgoing call and either it is assisted or, since
        // && binds tighter than ||, it is on a non-CTI device in one of the listed active states.
        if (a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_INCALL))
        {
          state |= (int)CtxCallState.Disconnected;
        }
        else if (!a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED | enumCallStateFlags.CSA_OUTCALL) && (a_call.IsAssisted || !a_call.Device.IsAnyDevice()
                 && (a_call.State == enumCallStates.CS_CONNECTED || a_call.State == enumCallStates.CS_DIALING
                     || a_call.State == enumCallStates.CS_SIGNALLING || a_call.State == enumCallStates.CS_DIALTONE
                     || a_call.State == enumCallStates.CS_ONHOLD)))
        {
          state |= (int)CtxCallState.Disconnected;
        }
        // Connected takes precedence over signalling, so only one of Call or Ringing is added,
        // e.g. a connected, non-assisted call on a CTI device gives Call | Cti.
        if (a_call.State.HasFlag(enumCallStates.CS_CONNECTED))
        {
          state |= (int)CtxCallState.Call;
        }
        else if (a_call.State.HasFlag(enumCallStates.CS_SIGNALLING))
        {
          state |= (int)CtxCallState.Ringing;
        }
        // The Cti and Softphone checks are independent, so a device that reports both conditions
        // carries both flags.
        if (a_call.Device.IsAnyDevice())
        {
          state |= (int)CtxCallState.Cti;
        }
        if (a_call.Device.IsSoftphoneDevice())
        {
          state |= (int)CtxCallState.Softphone;
        }
        // Wrongnr needs CSA_FAILED together with at least one direction bit; a failed call with
        // neither CSA_INCALL nor CSA_OUTCALL does not get it.
        if (a_call.Flags.HasFlag(enumCallStateFlags.CSA_FAILED) && (a_call.Flags & (enumCallStateFlags.CSA_OUTCALL | enumCallStateFlags.CSA_INCALL)) != enumCallStateFlags.CSF_EMPTY)
          state |= (int)CtxCallState.Wrongnr;
      }
      //check Member-State
      if (a_member != null)
      {
        // Internal members set the UcExtern flag, e.g. the connected CTI call above with an
        // internal member gives Call | Cti | UcExtern.
        if (a_member.IsInternal)
        {
          state |= (int)CtxCallState.UcExtern;
        }
        // Conversation may be null, and the null-conditional access then makes the comparison
        // false.
        if (a_member.Conversation?.Reason == XPCReason.WaitingForHubCall)
        {
          state |= (int)CtxCallState.WaitingForSecondCall;
        }
        // Being in a conference is detected by the member having a conference-member media source.
        if (a_member.FindMediaSource<ATTConferenceMember>() != null)
        {
          state |= (int)CtxCallState.InConference;
        }
      }
      //check contact-State
      else if (a_contact is not null && a_contact.IsInternal)
      { 
         // The contact is only a fallback for the internal check when no member was given; with a
         // member, the contact is ignored.
         state |= (int)CtxCallState.UcExtern; 
      }

      // Zero means no flag applied, e.g. all three arguments null.
      return state;
    }

    /// <summary>
    /// A missing call gives null, which leads WriteCallByJsonTextWriter to omit TIME.
    /// </summary>
    private static DateTime? GetTime(XPCall a_call)
    {
      return a_call?.TimeStarted;
    }

    /// <summary>
    /// Logs, at INFO level, which source objects were null and every derived value, so a missing
    /// JSON field can be traced back to its input. Time uses the round-trip "o" format, the same as
    /// in the JSON.
    /// </summary>
    private static void LogJsonCallData(XPCMediaParty a_partyRedirecting,
      XPCMediaParty a_partyContactCalled, XPCall a_call, XPContact a_partnerContact, string a_duration, string a_calledNo,
      string a_callNo, string a_redirectCallNo, string a_redirectDisplayName, string a_displayName, int a_state,
      DateTime? a_time)
    {
      var sb = new StringBuilder();
      sb.Append("Data to create JsonCallContext:");
      sb.AppendLine();
      sb.AppendFormat("PartyRedicting is null: '{0}'", a_partyRedirecting == null);
      sb.AppendLine();
      sb.AppendFormat("PartyContactCalled is null: '{0}'", a_partyContactCalled == null);
      sb.AppendLine();
      sb.AppendFormat("XPCall is null: '{0}'", a_call == null);
      sb.AppendLine();
      sb.AppendFormat("PartnerContact is null: '{0}'", a_partnerContact == null);
      sb.AppendLine();
      sb.AppendFormat("Duration: '{0}'", a_duration);
      sb.AppendLine();
      sb.AppendFormat("CalledNo: '{0}'", a_calledNo);
      sb.AppendLine();
      sb.AppendFormat("CallNo: '{0}'", a_callNo);
      sb.AppendLine();
      sb.AppendFormat("RedirectCallNo: '{0}'", a_redirectCallNo);
      sb.AppendLine();
      sb.AppendFormat("RedirectDisplayName: '{0}'", a_redirectDisplayName);
      sb.AppendLine();
      sb.AppendFormat("DisplayName: '{0}'", a_displayName);
      sb.AppendLine();
      sb.AppendFormat("State: '{0}'", a_state);
      sb.AppendLine();
      sb.AppendFormat("Time: '{0}'", a_time.HasValue ? a_time.Value.ToString("o") : string.Empty);

      MasterViewModel.Instance.Logger.INFO(sb.ToString);
    }

    /// <summary>
    /// Writes the call as a property named "XP.Call" whose value is an object, without enclosing
    /// braces, so the result is a fragment that MergeJsonContexts joins with the others.
    /// </summary>
    private static string WriteCallByJsonTextWriter(string a_guid, string a_displayName, string a_callNo,
      string a_calledNo, DateTime? a_time, string a_duration, string a_redirectDisplayName, string a_redirectCallNo,
      int a_state)
    {
      // The property order here fixes the order of keys in the output, and each property is only
      // written when it has a value.
      return UseJsonTextWriter(a_writer =>
      {
        a_writer.WritePropertyName("XP.Call");
        a_writer.WriteStartObject();
        WritePropertyIfExists(a_writer, "GUID", a_guid);
        WritePropertyIfExists(a_writer, "DISPLAYNAME", a_displayName);
        WritePropertyIfExists(a_writer, "CALLNO", a_callNo);
        WritePropertyIfExists(a_writer, "CALLEDNO", a_calledNo);
        // TIME is written in round-trip "o" format, including the time zone offset or Z where the
        // DateTime kind gives one.
        if (a_time.HasValue)
        {
          WritePropertyIfExists(a_writer, "TIME", a_time.Value.ToString("o"));
        }
        WritePropertyIfExists(a_writer, "DURATION", a_duration);
        WritePropertyIfExists(a_writer, "REDIRECTDISPLAYNAME", a_redirectDisplayName);
        WritePropertyIfExists(a_writer, "REDIRECTCALLNO", a_redirectCallNo);
        // The state is written as a string, and because an int always has a text form, STATE is
        // present even when it is 0, as '0'.
        WritePropertyIfExists(a_writer, "STATE", a_state.ToString());
        a_writer.WriteEndObject();
      });
    }

    /// <summary>
    /// Creates a json string for the dashboard call context from the journal entry for a call.
    /// </summary>
    /// <param name="a_journalEntry">Journal entry for a call that should be used to create the json string for the dashboard call context.</param>
    /// <returns>Json string for the dashboard call context.</returns>
    public static string CreateJsonCtxCall(XPJournalEntry a_journalEntry)
    {
      // A null entry returns empty before the try, as GetCtxCallData would also do.
      if (a_journalEntry == null)
        return string.Empty;

      var jsonCall = string.Empty;
      try
      {
        // jsonCall is only replaced when GetCtxCallData invokes the callback, so unsupported
        // entries and failures give an empty string.
        GetCtxCallData(a_journalEntry, (a_guid, a_displayName, a_callNo, a_calledNo, a_time, a_duration,
          a_redirectDisplayName, a_redirectCallNo, a_state) =>
          jsonCall = WriteCallByJsonTextWriter(a_guid, a_displayName, a_callNo, a_calledNo, a_time, a_duration,
            a_redirectDisplayName, a_redirectCallNo, a_state));
      }
      catch (Exception e)
      {
        MasterViewModel.Instance.Logger.ERROR(e, a_memberName: nameof(CreateJsonCtxCall));
      }

      return jsonCall;
    }

    /// <summary>
    /// Skips null and empty values so absent data leaves no key in the JSON; whitespace-only values
    /// are still written.
    /// </summary>
    private static void WritePropertyIfExists(JsonTextWriter a_writer, string a_propertyName, string a_value)
    {
      // This check is what keeps empty fields out of the dashboard JSON; callers rely on it
      // instead of checking each value themselves.
      if (string.IsNullOrEmpty(a_value))
        return;

      a_writer.WritePropertyName(a_propertyName);
      a_writer.WriteValue(a_value);
    }

    /// <summary>
    /// Creates a json string of the dashboard context for the current user.
    /// </summary>
    /// <returns>Json string of the dashboard context for the current user.</returns>
    public static string CreateJsonCtxUser()
    {
      // The current user is the Self contact, written under the "XP.User" name.
      var selfContact = MasterViewModel.Instance.Contacts.Self;
      return CreateJsonCtxUserOrContact(selfContact, "XP.User");
    }

    /// <summary>
    /// Creates a json string of the dashboard context for a contact.
    /// </summary>
    /// <param name="a_contact">XPContact that should be used for the dashboard context of the contact.</param>
    /// <returns>Json string of the dashboard context for a contact.</returns>
    public static string CreateJsonCtxContact(XPContact a_contact)
    {
      // Same shape as the user fragment but named "XP.Contact".
      return CreateJsonCtxUserOrContact(a_contact, "XP.Contact");
    }

    /// <summary>
    /// Creates a json string of the dashboard context for a contact.
    /// </summary>
    /// <param name="a_xpCallArgs">Event args for a call that should be used to create the json string for the dashboard context of a contact.</param>
    /// <returns>Json string of the dashboard context for a contact.</returns>
    public static string CreateJsonCtxContact(XPCallChangeEventArgs a_xpCallArgs)
    {
      // Uses the call's partner contact; a missing member or partner gives an empty string, which
      // MergeJsonContexts then leaves out.
      var partnerContact = GetContactPartner(a_xpCallArgs);
      return CreateJsonCtxUserOrContact(partnerContact, "XP.Contact");
    }

    /// <summary>
    /// A null contact or base contact gives an empty string rather than an empty object, so the
    /// merged JSON omits this context entirely.
    /// </summary>
    private static string CreateJsonCtxUserOrContact(XPContact a_contact, string a_userOrContact)
    {
      return a_contact?.BaseContact == null ? string.Empty : CreateJsonCtxUserOrContact(a_contact.BaseContact, a_userOrContact);
    }

    /// <summary>
    /// Creates a json string of the dashboard context for a contact.
    /// </summary>
    /// <param name="a_contact">VDCContact that should be used to create the json string for the dashboard context of a contact.</param>
    /// <param name="a_dashboardContext">The dashboard context that should be used.</param>
    /// <returns>Json string of the dashboard context for a contact.</returns>
    public static string CreateJsonCtxUserOrContact(VDCContact a_contact, string a_dashboardContext)
    {
      // Writes a_dashboardContext as the property name and the contact's mapped fields as its
      // object, in the order they appear in a_contact.Data.
      return UseJsonTextWriter(a_writer =>
      {
        a_writer.WritePropertyName(a_dashboardContext);
        a_writer.WriteStartObject();

        foreach (var field in a_contact.Data)
        {
          // Empty fields are skipped before the name lookup, so a mapped field with no raw value
          // produces no key.
          if (field.IsEmpty || string.IsNullOrEmpty(field.RawValue))
            continue;
          
          // The distinguished name is written twice, as ID and as DISTINGUISHEDNAME, and both take
          // VDirOriginalDistinguishedName instead of the field's raw value.
          if (field.Name == "distinguishedName")
          {
            a_writer.WritePropertyName("ID");
            a_writer.WriteValue(a_contact.VDirOriginalDistinguishedName);
            a_writer.WritePropertyName("DISTINGUISHEDNAME");
            a_writer.WriteValue(a_contact.VDirOriginalDistinguishedName);
          }
          else
          {
            // Field names not in the map are silently dropped; the lookup uses the dictionary's
            // default comparer, so names must match exactly, including case.
            if (s_vdcFieldToDashboardField.TryGetValue(field.Name, out string dashboardField))
            {
              a_writer.WritePropertyName(dashboardField);
              a_writer.WriteValue(field.RawValue);
            }
          }
        }
        a_writer.WriteEndObject();
      });
    }

    // This dictionary is needed because the names of the fields in the VDCContact does not match the names in the dashboard.
    // Therefore this dictionary is needed, in order to create the correct json string for the dashboard.
    private static readonly Dictionary<string, string> s_vdcFieldToDashboardField = new Dictionary<string, string>
    {
      { "dbApplication", "DBAPPLICATION" },
      { "dbNativeId", "DBNATIVEID" },
      { "dbParentId", "DBPARENTID" },
      { "dbServer", "DBSERVER" },
      { "dbDataBase", "DBDATABASE" },
      { "dbInstance", "DBINSTANCE" },
      { "dbAppVersion", "DBAPPVERSION" },
      { "dbEntityType", "DBENTITYTYPE" },
      { "sn", "NAME" },
      { "givenName", "FIRSTNAME" },
      { "title", "TITLE" },
      { "salutation", "SALUTATION" },
      { "telephoneNumber", "CNOCOMPANY" },
      { "homePhone", "CNOPRIVATE" },
      { "mobile", "CNOMOBILE" },
      { "telephoneNumber2", "CNOMAIN" },
      { "telephoneNumber3", "CNOOTHER" },
      { "facsimileTelephoneNumber", "CNOFAX" },
      { "facsimileTelephoneNumber2", "CNOFAX2" },
      { "mail", "EMAIL1" },
      { "mail2", "EMAIL2" },
      { "mail3", "EMAIL3" },
      { "url", "WEB" },
      { "company", "COMPANY" },
      { "company2", "COMPANY2" },
      { "department", "DEPARTMENT" },
      { "streetAddress", "STREET1" },
      { "postalCode", "ZIP1" },
      { "l", "CITY1" },
      { "co", "COUNTRY1" },
      { "privateAddressStreet", "STREET2" },
      { "privateAddressPostalCode", "ZIP2" },
      { "privateAddressCity", "CITY2" },
      { "privateAddressCountry", "COUNTRY2" },
      { "birthdate", "BIRTHDAY" },
      { "customerID", "CUSTOMERNO" },
      { "personalTitle", "POSITION" },
      { "notice", "NOTE" },
      { "businessCategory", "CATEGORY" },
      { "st", "STATE1" },
      { "privateAddressState", "STATE2" },
      { "custom1", "USERDEF_1" },
      { "custom2", "USERDEF_2" },
      { "custom3", "USERDEF_3" },
      { "custom4", "USERDEF_4" },
      { "custom5", "USERDEF_5" },
      { "custom6", "USERDEF_6" },
      { "custom7", "USERDEF_7" },
      { "custom8", "USERDEF_8" },
      { "custom9", "USERDEF_9" },
      { "custom10", "USERDEF_10" },
      { "custom11", "USERDEF_11" },
      { "custom12", "USERDEF_12" },
      { "custom13", "USERDEF_13" },
      { "custom14", "USERDEF_14" },
      { "custom15", "USERDEF_15" },
      { "custom16", "USERDEF_16" },
      { "custom17", "USERDEF_17" },
      { "custom18", "USERDEF_18" },
      { "custom19", "USERDEF_19" },
      { "custom20", "USERDEF_20" },
      { "adapter", "ADAPTER" },
      { "vdir", "VDIR" },
      { "adapterClassification", "ADAPTERCLASSIFICATION" },
      { "priority", "PRIORITY" },
      { "fuzzyMatch", "FUZZYMATCH" },
      { "hasPhoto", "HASPHOTO" },
      { "aggregatedMatch", "AGGREGATEDMATCH" },
      { "iconIndex", "ICONINDEX" },
    };

    /// <summary>
    /// Merges all json strings for the dashboard contexts into one json string.
    /// </summary>
    /// <param name="a_jsonUser">Json string of the dashboard context for the current user. If string is empty, it is not included in the merged json string.</param>
    /// <param name="a_jsonContact">Json string of the dashboard context for a contact. If string is empty, it is not included in the merged json string.</param>
    /// <param name="a_jsonCall">Json string of the dashboard context for a call. If string is empty, it is not included in the merged json string.</param>
    /// <returns></returns>
    public static string MergeJsonContexts(string a_jsonUser, string a_jsonContact, string a_jsonCall)
    {
      // The flags are computed before writing because a comma may only be written when an earlier
      // fragment was actually written.
      var existsUser = !string.IsNullOrEmpty(a_jsonUser);
      var existsContact = !string.IsNullOrEmpty(a_jsonContact);

      return UseJsonTextWriter(a_writer =>
      {
        // The braces and commas are written raw, around fragments that are already a property name
        // and value each, e.g. user and call only give {'XP.User':{...},'XP.Call':{...}}.
        a_writer.WriteRaw("{");
        
        if (!string.IsNullOrEmpty(a_jsonUser))
        {
          a_writer.WriteRaw(a_jsonUser);
        }

        if (!string.IsNullOrEmpty(a_jsonContact))
        {
          // The contact needs a leading comma only when the user was written.
          if (existsUser)
          {
            a_writer.WriteRaw(",");
          }
          a_writer.WriteRaw(a_jsonContact);
        }

        if (!string.IsNullOrEmpty(a_jsonCall))
        {
          // The call needs a leading comma when either earlier fragment was written; with all
          // three inputs empty the result is just {}.
          if (existsUser || existsContact)
          {
            a_writer.WriteRaw(",");
          }
          a_writer.WriteRaw(a_jsonCall);
        }

        // WriteRaw does not track JSON state, so this closing brace has to be written explicitly
        // to balance the opening one.
        a_writer.WriteRaw("}");
      });
    }

    /// <summary>
    /// Runs a_useWriter against a JsonTextWriter backed by a StringBuilder and returns the text
    /// produced, or an empty string if anything throws, which the other methods treat as no
    /// context.
    /// </summary>
    private static string UseJsonTextWriter(Action<JsonTextWriter> a_useWriter)
    {
      string jsonCall = string.Empty;
      var stringBuilder = new StringBuilder();
      try
      {
        // CloseOutput is false, so disposing the JSON writer does not close the StringWriter; the
        // outer using disposes it afterwards. QuoteChar makes property names and string values use
        // single quotes.
        using (var stringWriter = new StringWriter(stringBuilder))
        using (var jsonWriter = new JsonTextWriter(stringWriter)
        {
          CloseOutput = false,
          QuoteChar = '\''
        })
        {
          a_useWriter.Invoke(jsonWriter);
          // The text is read before the writers are disposed, so only what the callback explicitly
          // wrote is returned, without any closing tokens the JSON writer might add when closed.
          jsonCall = stringBuilder.ToString();
        }
      }
      catch (Exception e)
      {
        // Errors are logged and swallowed; the empty result makes MergeJsonContexts skip this
        // fragment.
        MasterViewModel.Instance.Logger.ERROR(e, a_memberName: nameof(UseJsonTextWriter));
      }

      return jsonCall;
    }

    #endregion With Json Text Writer
  }
}
