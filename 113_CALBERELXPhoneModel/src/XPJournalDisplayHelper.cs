/*
 * Builds the display text for journal entries: a two-part partner name, an extra state line under
 * it, and a description for each com state. The public methods switch on the com type of the
 * entry's com state and pass the work to private helpers. These helpers fall back from contact
 * data to call-party data, then to formatted call numbers, then to resource texts. Behaviour
 * switches are read once from the client template into a flags enum and turn off single party
 * substitutions. FixComStateForCallNotification overwrites the entry's ComState, so any later call
 * that reads the state sees the simulated value.
 */
namespace CALBEREL.XPhone.Model
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Atlas;
  using Atlas.Journal;
  using Atlas.Resource;
  using Atlas.Telephony;
  using Atlas.VDir.Contacts;
  using Converter;
  using Extensions;

  /// <summary>
  /// Each instance keeps one client root and its own cached display flags, and all instances share
  /// the static description map.
  /// </summary>
  internal class XPJournalDisplayHelper
  {
    /// <summary>
    /// Client root used to find the telephony and configuration components and the own user's
    /// display name; the constructor rejects null.
    /// </summary>
    private readonly XPhoneClient m_root;
    /// <summary>
    /// Flags read from the "Telephony.JournalDisplay" setting; they stay Empty until a
    /// configuration component is found.
    /// </summary>
    private JournalDisplay m_displayFlags;
    /// <summary>
    /// Stays false while no configuration component is available, so DisplayFlags tries the lookup
    /// again on every access until one appears.
    /// </summary>
    private bool m_displayFlagsInitialized;

    /// <summary>
    /// Filled once by the static constructor before any instance exists and only read afterwards.
    /// </summary>
    private static IReadOnlyDictionary<ATComStateEnum, ATResourceString> s_comStateToDescription;

    static XPJournalDisplayHelper()
    {
      InitComStateToDescriptionDictionary();
    }

    public XPJournalDisplayHelper(XPhoneClient a_root)
    {
      m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
    }

    /// <summary>
    /// Writes a primary line to a_part1 and a secondary line to a_part2. Any exception, including
    /// one from a null entry, is swallowed and leaves both parts empty instead of propagating.
    /// </summary>
    public void GetPartnerDisplayName(XPJournalEntry a_journalEntry, out string a_part1,
      out string a_part2)
    {
      try
      {
        switch (a_journalEntry.BaseEntry.ComState.GetComType())
        {
          // Among fax-type states only OutSms_Success uses the fax layout with the company first;
          // every other fax state uses the default layout.
          case ATComType.Fax:
            if (a_journalEntry.BaseEntry.ComState == ATComStateEnum.OutSms_Success)
            {
              GetPartnerDisplayNameFax(a_journalEntry, out a_part1, out a_part2);
            }
            else
            {
              GetPartnerDisplayNameDefault(a_journalEntry, out a_part1, out a_part2);
            }
            break;
          case ATComType.Chat:
            if (a_journalEntry.BaseEntry.ComState.IsGroupChat())
            {
              GetPartnerDisplayNameGroupChat(a_journalEntry, out a_part1, out a_part2);
            }
            else
            {
              GetPartnerDisplayNameDefault(a_journalEntry, out a_part1, out a_part2);
            }
            break;
          case ATComType.Conference:
            GetPartnerDisplayNameConference(a_journalEntry, out a_part1, out a_part2);
            break;
          // The default label shares this branch with Phone, so every com type not listed, such as
          // Sms or VoiceMail, uses the default layout.
          default:
          case ATComType.Phone:
            GetPartnerDisplayNameDefault(a_journalEntry, out a_part1, out a_part2);
            break;
        }

        // Normalises the pair: part1 "" with part2 "Sales" becomes "Sales" and ""; part1 "Acme"
        // with part2 "ACME" becomes "Acme" and "", because the comparison ignores case. If both
        // are null, only a_part2 is set to empty.
        if (string.IsNullOrEmpty(a_part1) && !string.IsNullOrEmpty(a_part2))
        {
          a_part1 = a_part2;
          a_part2 = string.Empty;
        }
        else if (string.Compare(a_part1, a_part2, StringComparison.OrdinalIgnoreCase) == 0)
        {
          a_part2 = string.Empty;
        }
      }
      catch
      {
        a_part1 = string.Empty;
        a_part2 = string.Empty;
      }
    }

    /// <summary>
    /// Returns the secondary text shown under the partner. Only the chat and conference branches
    /// can set a_isSystemMessage to true; every other branch leaves it false. Unlike
    /// GetPartnerDisplayName there is no catch here, so exceptions from the unguarded branches
    /// reach the caller.
    /// </summary>
    public string GetAdditionalCallStateDescription(XPJournalEntry a_journalEntry,
      out bool a_isSystemMessage)
    {
      a_isSystemMessage = false;

      switch (a_journalEntry.BaseEntry.ComState.GetComType())
      {
        case ATComType.Phone:
          return GetAdditionalCallStateDescriptionPhone(a_journalEntry);
        case ATComType.VoiceMail:
          // A voice mail with a non-empty short duration string needs no extra text; an empty
          // duration string is shown as having no message.
          if (!string.IsNullOrEmpty(XPDurationToDisplayStringConverter
            .GetDurationStringShort(a_journalEntry.BaseEntry.Duration)))
          {
            return string.Empty;
          }

          return ResX.Ids_Journal_NoMessageForVoiceMail;
        case ATComType.Chat:
          return GetAdditionalCallStateDescriptionChat(a_journalEntry, out a_isSystemMessage);
        case ATComType.Conference:
          return GetAdditionalCallStateDescriptionConference(a_journalEntry, out a_isSystemMessage);
        case ATComType.Sms:
          return a_journalEntry.BaseEntry.Message;
        case ATComType.Fax:
          var pages = a_journalEntry.BaseEntry.NumberOfPages;
          // Zero pages in the OutSms_Sending state shows the sending text. Otherwise the result is
          // the count plus the singular or plural resource: 1 gives "1 " plus the one-page text,
          // and 0 in any other state gives "0 " plus the plural text.
          if (pages == 0 && a_journalEntry.BaseEntry.ComState == ATComStateEnum.OutSms_Sending)
          {
            return ResX.Ids_Journal_FaxSending;
          }

          return pages + " " + (pages == 1 ? ResX.Ids_JournalOnePage : ResX.Ids_JournalPages);
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Hack: Simulate a com state in call notification
    /// </summary>
    public void FixComStateForCallNotification(XPJournalEntry a_journalEntry)
    {
      // Leaves the entry unchanged when the entry, its base entry or its call serial is null.
      if (a_journalEntry?.BaseEntry?.CallSerial == null)
      {
        return;
      }

      try
      {
        var call = a_journalEntry.BaseEntry.CallSerial;
        // Only calls whose reason bits, masked with CSA_REASON_MASK, equal CSA_REMINDER are
        // rewritten.
        if ((call.Flags & enumCallStateFlags.CSA_REASON_MASK) == enumCallStateFlags.CSA_REMINDER)
        {
          // The line-party rule is tried first. The redirecting-party rule runs only when the
          // first rule's flag bit is set or its number checks fail. Each rule needs its flag bit
          // clear, a non-empty party number and a party number that differs from the line address
          // number.
          if (((DisplayFlags & JournalDisplay.DisableHackSimulateComStateCalledForCallNotification)
               == 0) && !ATTCallNumber.IsNullOrEmpty(call.LineParty.Number) &&
              !call.LineAddressNumber.Equals(call.LineParty.Number))
          {
            // A connected state in the state history turns the simulated state into its connected
            // variant, e.g. Incall_RedirectFrom_Connect instead of Incall_RedirectFrom_NoConnect.
            a_journalEntry.BaseEntry.ComState = (call.StateHistory & enumCallStates.CS_CONNECTED) != 0
              ? ATComStateEnum.Incall_RedirectFrom_Connect
              : ATComStateEnum.Incall_RedirectFrom_NoConnect;
            XPLog.Journal.TRACE(
              "JournalDisplay(DisableHackSimulateComStateCalledForCallNotification): Simulate {0} with {1}",
              new[] {(object)call.LineParty, (object)a_journalEntry.BaseEntry.ComState});
          }
          else if ((DisplayFlags &
                    JournalDisplay.DisableHackSimulateComStateRedirectiongForCallNotification) == 0 &&
                   !ATTCallNumber.IsNullOrEmpty(call.RedirectingParty.Number) &&
                   !call.LineAddressNumber.Equals(call.RedirectingParty.Number))
          {
            // Uses the same connected test as the first rule, but chooses the forward-from pair of
            // states.
            a_journalEntry.BaseEntry.ComState = (call.StateHistory & enumCallStates.CS_CONNECTED) != 0
              ? ATComStateEnum.Incall_ForwardFrom_Connect
              : ATComStateEnum.Incall_ForwardFrom_NoConnect;
            XPLog.Journal.TRACE(
              "JournalDisplay(DisableHackSimulateComStateRedirectiongForCallNotification): Simulate {0} with {1}",
              new[] {(object)call.RedirectingParty, (object)a_journalEntry.BaseEntry.ComState});
          }
        }
      }
      catch (Exception e)
      {
        // Failures are only traced, so the caller never sees an exception from this method.
        XPLog.Journal.TRACE(e);
      }
    }

    /// <summary>
    /// Applies the same conditions as the line-party rule of FixComStateForCallNotification but
    /// without the reminder check, and returns the line party number as a URI. It returns
    /// ATUri.Empty for a null call, when the rule does not apply, or on an exception.
    /// </summary>
    public ATUri FindCalledPartyForCallNotification(ATTCallSerial a_call)
    {
      if (a_call == null)
      {
        return ATUri.Empty;
      }

      try
      {
        if (((DisplayFlags & JournalDisplay.DisableHackSimulateComStateCalledForCallNotification) == 0)
            && !ATTCallNumber.IsNullOrEmpty(a_call.LineParty.Number) &&
            !a_call.LineAddressNumber.Equals(a_call.LineParty.Number))
        {
          return ATTCallNumber.ToUri(a_call.LineParty.Number, true, true);
        }
      }
      catch (Exception e)
      {
        XPLog.Journal.TRACE(e);
      }

      return ATUri.Empty;
    }

    /// <summary>
    /// Puts the contact's name first and, second, the department for internal contacts or the
    /// company for others. Without a contact it uses the call data instead.
    /// </summary>
    private void GetPartnerDisplayNameDefault(XPJournalEntry a_journalEntry, out string a_part1,
      out string a_part2)
    {
      var xpContact = a_journalEntry.PartnerContact;

      if (xpContact is null)
      {
        GetPartnerDisplayNameWithoutContact(a_journalEntry, out a_part1, out a_part2);
        return;
      }

      a_part1 = xpContact.DisplayName;

      if (xpContact.IsInternal)
      {
        a_part2 = xpContact.BaseContact.Department.GetValueOrDefault();
      }
      else
      {
        a_part2 = xpContact.BaseContact.Company.GetValueOrDefault();
      }

      // An empty name lets the department or company move up into the first line.
      if (string.IsNullOrEmpty(a_part1))
      {
        a_part1 = a_part2;
        a_part2 = string.Empty;
      }

      // When both lines are empty it tries the company again, which internal contacts have not
      // tried yet because they used the department. If the company is still empty, the call-data
      // result is used with the no-name resource and a space put in front of its first part, and
      // its second part is kept.
      if (string.IsNullOrEmpty(a_part1) && string.IsNullOrEmpty(a_part2))
      {
        a_part1 = xpContact.BaseContact.Company.GetValueOrDefault();
        if (string.IsNullOrEmpty(a_part1))
        {
          GetPartnerDisplayNameWithoutContact(a_journalEntry, out a_part1, out a_part2);
          a_part1 = ResX.Ids_JournalContactWithoutName + " " + a_part1;
        }
      }
    }

    /// <summary>
    /// Shows the party display name from the call serial first and the formatted number second.
    /// Without a name, the number moves up into a_part1. If a_part1 is still empty, it falls back
    /// to the no-caller-id text.
    /// </summary>
    private void GetPartnerDisplayNameWithoutContact(XPJournalEntry a_journalEntry,
      out string a_part1, out string a_part2)
    {
      var partnerParty = GetPartnerPartyDisplayName(a_journalEntry);

      if (string.IsNullOrEmpty(partnerParty))
      {
        a_part2 = string.Empty;
        a_part1 = FormatPartnerCallNumber(a_journalEntry);
      }
      else
      {
        a_part1 = partnerParty;
        a_part2 = FormatPartnerCallNumber(a_journalEntry);
      }

      if (string.IsNullOrEmpty(a_part1))
      {
        a_part1 = ResX.Ids_Journal_NoCallerID;
      }
    }

    /// <summary>
    /// Returns null when the base entry, the call serial or the partner party is null; the entry
    /// itself is not checked.
    /// </summary>
    private string GetPartnerPartyDisplayName(XPJournalEntry a_journalEntry)
    {
      var callSerial = a_journalEntry.BaseEntry?.CallSerial;
      return callSerial?.PartnerParty?.DisplayName;
    }

    /// <summary>
    /// Uses the reverse order of the default layout, with the company first and the contact name
    /// second. When both are empty it falls back to the call data.
    /// </summary>
    private void GetPartnerDisplayNameFax(XPJournalEntry a_journalEntry, out string a_part1,
      out string a_part2)
    {
      var xpContact = a_journalEntry.PartnerContact;

      if (xpContact is null)
      {
        GetPartnerDisplayNameWithoutContact(a_journalEntry, out a_part1, out a_part2);
        return;
      }

      a_part1 = xpContact.BaseContact.Company.GetValueOrDefault();
      a_part2 = xpContact.DisplayName;

      if (string.IsNullOrEmpty(a_part1) && string.IsNullOrEmpty(a_part2))
      {
        GetPartnerDisplayNameWithoutContact(a_journalEntry, out a_part1, out a_part2);
      }
    }

    /// <summary>
    /// Group chats and conferences put the whole title in a_part1 and leave the second line empty.
    /// </summary>
    private void GetPartnerDisplayNameGroupChat(XPJournalEntry a_journalEntry, out string a_part1,
      out string a_part2)
    {
      a_part1 = GetConferenceDisplayName(a_journalEntry, ResX.Ids_Journal_GroupChat);
      a_part2 = string.Empty;
    }

    private void GetPartnerDisplayNameConference(XPJournalEntry a_journalEntry, out string a_part1,
      out string a_part2)
    {
      a_part1 = GetConferenceDisplayName(a_journalEntry, ResX.Ids_Journal_Conference);
      a_part2 = string.Empty;
    }

    /// <summary>
    /// Prefers the subject, then the group name with the member count, then the given fallback.
    /// Because GetGroupDisplayName returns the own user's name when there is no name and no
    /// participant, the fallback is reached only when that name is also null or empty.
    /// </summary>
    private string GetConferenceDisplayName(XPJournalEntry a_journalEntry, string a_fallBackValue)
    {
      if (!string.IsNullOrEmpty(a_journalEntry.BaseEntry.Subject))
      {
        return a_journalEntry.BaseEntry.Subject;
      }

      var groupDisplayName = GetGroupDisplayName(a_journalEntry);
      if (!string.IsNullOrEmpty(groupDisplayName))
      {
        return groupDisplayName;
      }

      return a_fallBackValue;
    }

    private string GetAdditionalCallStateDescriptionPhone(XPJournalEntry a_journalEntry)
    {
      string thirdPartyCallStateDescription;
      // For a call follow-up we should prefer the device display name.
      if (a_journalEntry.BaseEntry.CallSerial.IsCallFollowUp())
      {
        // Get the info from the original journal entry.
        var originalEntry = a_journalEntry.SubEntries?.FirstOrDefault();
        // A Guid.Empty sub-entry with a non-blank UsedDevice is the only case this block handles;
        // any other entry goes on to the state switch.
        if (originalEntry != null && originalEntry.BaseEntry.Guid == Guid.Empty &&
            !string.IsNullOrWhiteSpace(originalEntry.UsedDevice))
        {
          // This is a hack: Display the call partner name. We don't have any contact and use the
          // device name is the last replacement to distinguish the entries. The second entry is a
          // local entry which contains the used device name.
          return originalEntry.UsedDevice;
        }
      }

      // States whose third-party lookup finds nothing break out of the switch, and so do unlisted
      // states; both end in GetCallNumberSource.
      switch (a_journalEntry.BaseEntry.ComState)
      {
        case ATComStateEnum.Incall_RedirectFrom_Connect:
        case ATComStateEnum.Incall_RedirectFrom_NoConnect:
        case ATComStateEnum.Incall_ForwardFrom_Connect:
        case ATComStateEnum.Incall_ForwardFrom_NoConnect:
        case ATComStateEnum.Incall_TransferFrom_Connect:
        case ATComStateEnum.Incall_TransferFrom_NoConnect:
        case ATComStateEnum.Incall_Connect:
          // The result is the from-caption, a space, and the number, name or "number - name" text
          // built by TryGetThirdPartyName.
          if (TryGetThirdPartyName(a_journalEntry, out thirdPartyCallStateDescription))
          {
            return ResX.Ids_Journal_CallStateFrom + " " + thirdPartyCallStateDescription;
          }

          break;
        case ATComStateEnum.Incall_NoConnect_ForwardTo:
        case ATComStateEnum.Incall_NoConnect_ForwardTo_Missed:
        case ATComStateEnum.Incall_NoConnect_RedirectTo:
        case ATComStateEnum.Incall_NoConnect_RedirectTo_Missed:
        case ATComStateEnum.Incall_Connect_TransferTo:
        case ATComStateEnum.Incall_Connect_TransferTo_Missed:
        case ATComStateEnum.Incall_NoConnect_PickupTo:
          if (TryGetThirdPartyName(a_journalEntry, out thirdPartyCallStateDescription))
          {
            return ResX.Ids_Journal_CallStateForwardTo + " " + thirdPartyCallStateDescription;
          }

          break;
        case ATComStateEnum.Incall_PickupFrom_Connect:
          if (TryGetThirdPartyName(a_journalEntry, out thirdPartyCallStateDescription))
          {
            return ResX.Ids_Journal_CallStatePickupFrom + " " + thirdPartyCallStateDescription;
          }

          break;
        // Call-center states skip the third-party lookup and show the line name followed by the
        // queue type description.
        case ATComStateEnum.Incall_CallCenter_NoConnect:
        case ATComStateEnum.Incall_CallCenter_Connect_Self:
        case ATComStateEnum.Incall_CallCenter_Connect_Others:
          return ResX.Ids_Journal_CallStateFrom + " " + a_journalEntry.BaseEntry.CallSerial.LineName +
                 " - " + XPCallNumberType.CallCenterQueue.Description();
      }

      return GetCallNumberSource(a_journalEntry);
    }

    /// <summary>
    /// Group chats replace a blank message with the no-topic text and mark it as a system message.
    /// One-to-one chats return the message just as GetChatMessage gives it, with no fallback.
    /// </summary>
    private string GetAdditionalCallStateDescriptionChat(XPJournalEntry a_journalEntry,
      out bool a_isSystemMessage)
    {
      if (a_journalEntry.BaseEntry.ComState.IsGroupChat())
      {
        a_journalEntry.GetChatMessage(out var chatMessage, out a_isSystemMessage);
        if (!string.IsNullOrWhiteSpace(chatMessage))
        {
          return chatMessage;
        }

        a_isSystemMessage = true;
        return ResX.Ids_Journal_GroupChatNoTopic;
      }

      a_journalEntry.GetChatMessage(out var imMessage, out a_isSystemMessage);
      return imMessage;
    }

    /// <summary>
    /// A blank subject gives the no-topic text as a system message. When a subject is present, the
    /// group name with the member count is returned instead of the subject, or an empty string if
    /// that is empty.
    /// </summary>
    private string GetAdditionalCallStateDescriptionConference(XPJournalEntry a_journalEntry,
      out bool a_isSystemMessage)
    {
      a_isSystemMessage = false;

      if (string.IsNullOrWhiteSpace(a_journalEntry.BaseEntry.Subject))
      {
        a_isSystemMessage = true;
        return ResX.Ids_Journal_GroupChatNoTopic;
      }

      var groupDisplayName = GetGroupDisplayName(a_journalEntry);
      if (!string.IsNullOrEmpty(groupDisplayName))
      {
        return groupDisplayName;
      }

      return string.Empty;
    }

    /// <summary>
    /// Checks in this order: the unknown text when the entry has no partner number; the description
    /// of the first matching contact number; the contact's city; the formatted partner number when
    /// a contact exists; and otherwise the unknown text. Exceptions are traced and give an empty
    /// string.
    /// </summary>
    private string GetCallNumberSource(XPJournalEntry a_journalEntry)
    {
      var journalEntry = a_journalEntry.BaseEntry;

      if (journalEntry.GetPartnerCallNumber() == null)
      {
        return ResX.Ids_Unknown;
      }

      try
      {
        var numberToCompare = journalEntry.GetPartnerCallNumber();

        if ((a_journalEntry.PartnerContact != null) && !ATTCallNumber.IsNullOrEmpty(numberToCompare))
        {
          // The first contact number that CompareEnd accepts wins, and its Description is returned
          // even when it is empty.
          var findNumber = a_journalEntry.PartnerContact.CallNumbers.FirstOrDefault(a_number =>
            numberToCompare.CompareEnd(a_number.CallNumber, null));
          if (findNumber != null)
          {
            return findNumber.Description;
          }
        }

        var info = GetPhoneNumberLocalInfo(a_journalEntry);
        if (!string.IsNullOrEmpty(info))
        {
          return info;
        }

        // Without a contact the number is not formatted here, so this path ends in the unknown
        // text.
        var partnerCallNumber = string.Empty;
        if (a_journalEntry.PartnerContact != null)
        {
          partnerCallNumber = FormatPartnerCallNumber(a_journalEntry);
        }

        return string.IsNullOrEmpty(partnerCallNumber) ? ResX.Ids_Unknown : partnerCallNumber;
      }
      catch (Exception e)
      {
        XPLog.Journal.TRACE(e);
      }

      return string.Empty;
    }

    /// <summary>
    /// Example: display name "Team" with 3 participants gives "Team " plus the additional-members
    /// text for 3. No name with 2 participants gives a leading space before that text. No name and
    /// a count of 0 or null gives the own user's display name, or empty.
    /// </summary>
    private string GetGroupDisplayName(XPJournalEntry a_journalEntry)
    {
      var conference = a_journalEntry.BaseEntry;
      var count = conference.CountParticipants.GetValueOrDefault();
      var subject = string.IsNullOrEmpty(conference.DisplayName) ? string.Empty : conference.DisplayName;

      if ((subject == string.Empty) && (count == 0))
      {
        return m_root.Self?.DisplayName ?? string.Empty;
      }

      if (count > 0)
      {
        subject = subject + " " + ResX.Ids_JournalAdditionalMembersObj(count);
      }

      return subject;
    }

    /// <summary>
    /// Picks the call party to show for forwarded, redirected, transferred and picked-up calls and
    /// formats it. It returns false when the result is blank; states that are not listed pick no
    /// party.
    /// </summary>
    private bool TryGetThirdPartyName(XPJournalEntry a_journalEntry, out string a_thirdPartyName)
    {
      var thirdPartyName = string.Empty;
      var thirdPartyNumber = string.Empty;
      ATTCallParty thirdParty = null;

      switch (a_journalEntry.BaseEntry.ComState)
      {
        case ATComStateEnum.Incall_ForwardFrom_Connect:
        case ATComStateEnum.Incall_ForwardFrom_NoConnect:
        case ATComStateEnum.Incall_TransferFrom_Connect:
        case ATComStateEnum.Incall_TransferFrom_NoConnect:
        case ATComStateEnum.Incall_Connect:
          if (a_journalEntry.BaseEntry.CallSerial != null)
          {
            // The line party replaces the redirecting party only when the
            // DisableHackPrioritizeComStateCalled bit is clear and the line number is non-empty.
            // It must also differ from the redirecting number and from the line address number.
            if (((DisplayFlags & JournalDisplay.DisableHackPrioritizeComStateCalled) == 0) &&
                !ATTCallNumber.IsNullOrEmpty(a_journalEntry.BaseEntry.CallSerial.LineParty.Number) &&
                !Equals(a_journalEntry.BaseEntry.CallSerial.LineParty.Number,
                  a_journalEntry.BaseEntry.CallSerial.RedirectingParty.Number) &&
                !a_journalEntry.BaseEntry.CallSerial.LineAddressNumber.Equals(a_journalEntry.BaseEntry
                  .CallSerial.LineParty.Number))
            {
              thirdParty = a_journalEntry.BaseEntry.CallSerial.LineParty;
              XPLog.Journal.TRACE("JournalDisplay(HackPrioritizeComStateCalled): Overwrite {0} with {1}",
                new[] {(object)a_journalEntry.BaseEntry.CallSerial.RedirectingParty, (object)thirdParty});
            }
            else
            {
              thirdParty = a_journalEntry.BaseEntry.CallSerial.RedirectingParty;
            }
          }

          break;
        case ATComStateEnum.Incall_RedirectFrom_Connect:
        case ATComStateEnum.Incall_RedirectFrom_NoConnect:
          // Redirect-from states pick no party when this rule does not apply, so the phone
          // description falls back to GetCallNumberSource.
          if ((a_journalEntry.BaseEntry.CallSerial != null) &&
              ((DisplayFlags & JournalDisplay.DisableHackSimulateComStateCalled) == 0) &&
              !ATTCallNumber.IsNullOrEmpty(a_journalEntry.BaseEntry.CallSerial.LineParty.Number) &&
              !a_journalEntry.BaseEntry.CallSerial.LineAddressNumber.Equals(a_journalEntry.BaseEntry
                .CallSerial.LineParty.Number))
          {
            thirdParty = a_journalEntry.BaseEntry.CallSerial.LineParty;
            XPLog.Journal.TRACE("JournalDisplay(HackSimulateComStateCalled): Simulate {0}",
              new[] {(object)thirdParty});
          }

          break;
        case ATComStateEnum.Incall_NoConnect_ForwardTo:
        case ATComStateEnum.Incall_NoConnect_ForwardTo_Missed:
        case ATComStateEnum.Incall_NoConnect_RedirectTo:
        case ATComStateEnum.Incall_PickupFrom_Connect:
        case ATComStateEnum.Incall_NoConnect_RedirectTo_Missed:
        case ATComStateEnum.Incall_Connect_TransferTo:
        case ATComStateEnum.Incall_Connect_TransferTo_Missed:
        case ATComStateEnum.Incall_NoConnect_PickupTo:
        // Incall_CallCenter_Connect_Others is listed here, but GetAdditionalCallStateDescriptionPhone
        // handles that state with its own queue caption, so it never calls this method for it.
        case ATComStateEnum.Incall_CallCenter_Connect_Others:
          // These states read RedirectionParty instead of RedirectingParty.
          if (a_journalEntry.BaseEntry.CallSerial != null)
          {
            thirdParty = a_journalEntry.BaseEntry.CallSerial.RedirectionParty;
          }

          break;
      }

      if (thirdParty != null)
      {
        // A null or empty number leaves thirdPartyNumber empty; the name always comes from
        // ExternalName.
        if (thirdParty.Number != null && !thirdParty.Number.IsEmpty)
        {
          thirdPartyNumber = thirdParty.Number.DisplayNumber;
        }

        thirdPartyName = thirdParty.ExternalName;
      }

      var thirdPartyNameEmpty = string.IsNullOrEmpty(thirdPartyName);
      var thirdPartyNumberEmpty = string.IsNullOrEmpty(thirdPartyNumber);

      // Both present gives "number - name"; only one present gives that one alone; neither gives
      // an empty string.
      if (!thirdPartyNameEmpty & !thirdPartyNumberEmpty)
      {
        a_thirdPartyName = thirdPartyNumber + " - " + thirdPartyName;
      }
      else if (!thirdPartyNameEmpty)
      {
        a_thirdPartyName = thirdPartyName;
      }
      else if (!thirdPartyNumberEmpty)
      {
        a_thirdPartyName = thirdPartyNumber;
      }
      else
      {
        a_thirdPartyName = string.Empty;
      }

      // A result that is only whitespace counts as not found, even though a_thirdPartyName is
      // still set.
      return !string.IsNullOrWhiteSpace(a_thirdPartyName);
    }

    /// <summary>
    /// Without a telephony component it returns the raw URI value. Otherwise it formats the partner
    /// call number in journal style, or first turns the URI into a call number of unknown type. Any
    /// exception gives an empty string.
    /// </summary>
    private string FormatPartnerCallNumber(XPJournalEntry a_journalEntry)
    {
      try
      {
        var telephony = m_root.GetComponent<XPComponentTelephony>();
        var uri = a_journalEntry.BaseEntry.PartnerComIdUri;

        if (telephony is null)
        {
          return uri != null ? uri.Value : string.Empty;
        }

        var number = a_journalEntry.BaseEntry.GetPartnerCallNumber();

        if (number != null)
        {
          return telephony.FormatDisplayNumber(number, XPCallNumberDisplayFormat.Journal);
        }

        return telephony.FormatDisplayNumber(
          telephony.ToCallNumber(uri, enumCallNumbers.CN_UNKNOWN), XPCallNumberDisplayFormat.Journal);
      }
      catch
      {
        return string.Empty;
      }
    }

    private string GetPhoneNumberLocalInfo(XPJournalEntry a_journalEntry)
    {
      var xpContact = a_journalEntry.PartnerContact;

      // Gives the contact's city as local information, or empty when there is no contact.
      return xpContact != null ? xpContact.BaseContact.City.GetValueOrDefault() : string.Empty;
    }

    /// <summary>
    /// Reads the integer setting with a default of 0 and casts it to the flags. The value is cached
    /// only once a configuration component exists. Before that, or if reading throws, it returns
    /// the current field value and tries again next time. Example: a setting of 5 sets
    /// DisableHackSimulateComStateCalled and DisableHackSimulateComStateCalledForCallNotification.
    /// </summary>
    private JournalDisplay DisplayFlags
    {
      get
      {
        if (m_displayFlagsInitialized)
        {
          return m_displayFlags;
        }

        try
        {
          var configuration = m_root.GetComponent<XPComponentConfiguration>();
          if (configuration != null)
          {
            m_displayFlags = (JournalDisplay) configuration.ClientTemplate.GetInt(
              "Telephony.JournalDisplay", 0);
            m_displayFlagsInitialized = true;
          }
        }
        catch
        {
        }

        return m_displayFlags;
      }
    }

    /// <summary>
    /// States not in the map give an empty string; for mapped states the resource's Value is read
    /// on every call.
    /// </summary>
    internal static string GetComStateDescription(ATComStateEnum a_comState)
    {
      if (s_comStateToDescription.TryGetValue(a_comState, out var value))
      {
        return value.Value;
      }

      return string.Empty;
    }

    private static void InitComStateToDescriptionDictionary()
    {
      // When filters share states, later calls overwrite earlier ones, so the order of calls
      // decides which description wins. All fax states first take the received-fax text, the
      // sent and failed faxes then take their own, and the incoming fax filter comes after them.
      var dict = new Dictionary<ATComStateEnum, ATResourceString>();
      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.VoiceMissed),
        ResX.Ids_Journal_MissedCallDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.VoiceIncommingSuccess),
        ResX.Ids_Journal_IncomingCallDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.VoiceOutgoingSuccess),
        ResX.Ids_Journal_OutgoingCallDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.GroupFax),
        ResX.Ids_Journal_ReceivedFaxDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.FaxError),
        ResX.Ids_Journal_SendedFaxErrorDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.FaxOutgoing),
        ResX.Ids_Journal_SendedFaxDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.FaxIncoming),
        ResX.Ids_Journal_ReceivedFaxDescrObj);

      AddDescriptionToDict(dict,
        JournalEnumConverter.InitComStatesByFilter(JournalFilterType.Sms),
        ResX.Ids_Journal_SendedSmsDescrObj);

      // These direct assignments come after all the filters, so they win over any filter
      // description for these three states.
      dict[ATComStateEnum.Outcall_NoConnect] = ResX.Ids_Journal_OutgoingMissedCallObj;
      dict[ATComStateEnum.InVM_RepresentativeConnected] = ResX.Ids_Journal_VoiceMailDescrObj;
      dict[ATComStateEnum.InVM_Success] = ResX.Ids_Journal_VoiceMailDescrObj;

      s_comStateToDescription = dict;
    }

    /// <summary>
    /// Indexer assignment overwrites existing keys, so a state that appears in more than one list
    /// never throws.
    /// </summary>
    private static void AddDescriptionToDict(
      Dictionary<ATComStateEnum, ATResourceString> a_dict,
      List<ATComStateEnum> a_comStates,
      ATResourceString a_description)
    {
      foreach (var comState in a_comStates)
      {
        a_dict[comState] = a_description;
      }
    }

    /// <summary>
    /// Each bit turns off one party substitution; 0 keeps all of them on.
    /// </summary>
    [Flags]
    private enum JournalDisplay
    {
      Empty = 0,
      /// <summary>
      /// Checked by TryGetThirdPartyName for the redirect-from states.
      /// </summary>
      DisableHackSimulateComStateCalled = 1 << 0,
      /// <summary>
      /// Checked by TryGetThirdPartyName for the forward-from, transfer-from and Incall_Connect
      /// states.
      /// </summary>
      DisableHackPrioritizeComStateCalled = 1 << 1,
      /// <summary>
      /// Checked by FixComStateForCallNotification for its first rule and by
      /// FindCalledPartyForCallNotification.
      /// </summary>
      DisableHackSimulateComStateCalledForCallNotification = 1 << 2,
      /// <summary>
      /// Checked only by the second rule of FixComStateForCallNotification.
      /// </summary>
      DisableHackSimulateComStateRedirectiongForCallNotification = 1 << 3
    }
  }
}
