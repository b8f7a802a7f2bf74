/*
 * Builds lookup tables that group communication states into communication types, journal filters
 * and chat filters, and answers questions from those tables: which states belong to a type or
 * filter, which type a state belongs to, and whether a state counts as conference, group chat or
 * voice success. The tables are filled once, in the static constructor. The type table is built
 * first, because InitComStatesByFilter builds the filter and chat tables from it. The lookup
 * methods hand out the HashSet instances stored in the tables, not copies. The class also turns
 * "|"-separated priority strings into ordered source arrays, which ContactChangeNecessary uses to
 * decide whether a new contact source should replace an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.Journal
{
    /// <summary>
    /// Convert Enums into each other, e.g. <see cref="ATComStateEnum"/> into <see cref="ATComType"/>
    /// </summary>
    public static class JournalEnumConverter
    {
        /// <summary>
        /// Runs before any member is used. The order matters: the filter and chat initialisers call
        /// InitComStatesByFilter, which indexes s_comTypeDictionary, so building the type table
        /// later would make every filter entry fail. s_journalFilterVoiceSuccess is already created
        /// by its field initializer when this body runs.
        /// </summary>
        static JournalEnumConverter()
        {
            InitComStateDictionary();
            InitFilterComStateDictionary();
            InitChatFilterComStateDictionary();

        }
        /// <summary>
        /// Always returns an array, empty for a null or empty string, and keeps the order of the
        /// string, which callers read as priority from first to last.
        /// </summary>
        public static JournalContactSourceEnum[] ConvertSourceStringToArray(string a_sourcePriorityListString)
        {
            List<JournalContactSourceEnum> retval = new List<JournalContactSourceEnum>();
            if (!string.IsNullOrEmpty(a_sourcePriorityListString))
            {
                // RemoveEmptyEntries drops gaps, so "3||1|" yields the two tokens "3" and "1".
                var indices = a_sourcePriorityListString.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                // Tokens that are not integers map to None and are filtered out here, together
                // with any token whose number equals None. For example, "2|x|5" gives the values 2
                // and 5, in that order.
                retval.AddRange(indices.Select(NumberStringToJournalContactSourceEnum).Where(a_source => a_source != JournalContactSourceEnum.None));
            }
            return retval.ToArray();
        }

        /// <summary>
        /// Rules are checked in a fixed order and the first one that applies decides. First, any
        /// source beats no source. Next, a definite non-fuzzy new match replaces a fuzzy existing
        /// one, and the reverse is refused. A null fuzzy flag on either side matches neither rule
        /// and falls through to the priority walk.
        /// </summary>
        public static bool ContactChangeNecessary(string a_currentSourcePriority, JournalContactSourceEnum a_journalContactSourceExistingEntry, JournalContactSourceEnum a_journalContactSourceNewEntry, bool? a_existingFuzzyMatch, bool? a_newFuzzyMatch)
        {
            if (a_journalContactSourceExistingEntry == JournalContactSourceEnum.None &&
                a_journalContactSourceNewEntry != JournalContactSourceEnum.None)
                return true;

            if ((a_existingFuzzyMatch == true) && a_newFuzzyMatch == false)
                return true;

            if (a_existingFuzzyMatch == false && a_newFuzzyMatch == true)
                return false;

            // The priority string is parsed again on every call; nothing is cached here.
            var currentSourcePriorityList = ConvertSourceStringToArray(a_currentSourcePriority);
            // Walks the list from highest priority down. Whichever source is met first wins. For
            // example, with priority "3|1", an existing source of 1 and a new source of 3, the
            // loop meets 3 first and returns true. If both sources are equal, the existing check
            // comes first and the result is false.
            foreach(var source in currentSourcePriorityList)
            {
                if(a_journalContactSourceExistingEntry == source)
                    return false;
                if(a_journalContactSourceNewEntry == source)
                    return true;
            }

            // Neither source appears in the priority list, so the existing contact is kept.
            return false;
        }

        /// <summary>
        /// Only the three unread filters report true; every other filter, None included, gives
        /// false.
        /// </summary>
        public static bool IsUnreadFilterRelevant(JournalFilterType a_journalFilter)
        {
            switch (a_journalFilter)
            {
                case JournalFilterType.VoiceUnread:
                case JournalFilterType.MessageUnread:
                case JournalFilterType.FaxUnread:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the set stored in the table, so a caller that changes it changes it for every
        /// later lookup. Null comes back for None, whose entry is stored as null, and for any
        /// filter that InitComStatesByFilter rejected during initialisation.
        /// </summary>
        public static HashSet<ATComStateEnum> GetComStatesByFilter(JournalFilterType a_journalFilter)
        {
            HashSet<ATComStateEnum> retval;
            if (s_journalFilterDictionary.TryGetValue(a_journalFilter, out retval))
            {
                return retval;
            }
            return null;
        }

        /// <summary>
        /// Same sharing rule as GetComStatesByFilter. Only All, Single, Group and Meeting have
        /// entries; any other ChatFilter value gives null.
        /// </summary>
        public static HashSet<ATComStateEnum> GetMessageComStatesByChatFilters(ChatFilter a_chatFilter)
        {
            HashSet<ATComStateEnum> retval;
            if (s_chatFilterDictionary.TryGetValue(a_chatFilter, out retval))
            {
                return retval;
            }
            return null;
        }

        /// <summary>
        /// Gets the com states by com type.
        /// </summary>
        /// <param name="a_comType">Type of the com.</param>
        /// <returns></returns>
        public static HashSet<ATComStateEnum> GetComStatesByComType(ATComType a_comType)
        {
            // Each of the six known types returns its shared set from the type table. Unknown
            // gives null, and any value outside these cases throws.
            switch (a_comType)
            {
                case ATComType.Phone:
                    return s_comTypeDictionary[ATComType.Phone];

                case ATComType.VoiceMail:
                    return s_comTypeDictionary[ATComType.VoiceMail];

                case ATComType.Fax:
                    return s_comTypeDictionary[ATComType.Fax];

                case ATComType.Sms:
                    return s_comTypeDictionary[ATComType.Sms];

                case ATComType.Conference:
                    return s_comTypeDictionary[ATComType.Conference];

                case ATComType.Chat:
                    return s_comTypeDictionary[ATComType.Chat];

                case ATComType.Unknown:
                    return null;

                default:
                    throw new ArgumentOutOfRangeException("a_comType");
            }
        }

        /// <summary>
        /// Gets the type of the com.
        /// </summary>
        /// <param name="a_state">The state.</param>
        /// <returns></returns>
        public static ATComType GetComType(ATComStateEnum a_state)
        {
            // Returns Unknown for Unknown without searching. Otherwise it scans the six type sets
            // and takes the first whose set contains the state; for example, Conference_Member is
            // found in the Conference set. A state in no set makes First throw, and the catch
            // turns that into Unknown.
            try
            {
                return a_state == ATComStateEnum.Unknown ? ATComType.Unknown : s_comTypeDictionary.First(a_x => a_x.Value.Contains(a_state)).Key;
            }
            catch { return ATComType.Unknown; }
        }

        /// <summary>
        /// Null gives Unknown. A contact whose UserGuid value converts to a non-empty Guid counts
        /// as a user contact. A missing value or an empty Guid falls back to EfJournalContact.
        /// </summary>
        public static JournalContactDbSourceEnum GetContactDbSource(JournalContact a_journalContact)
        {
            if (a_journalContact == null)
                return JournalContactDbSourceEnum.Unknown;

            var userGuid = a_journalContact.UserGuid?.Value;
            if (userGuid != null)
            {
                var guid = userGuid.ToUserGuid().Guid;
                if (guid != System.Guid.Empty)
                    return JournalContactDbSourceEnum.EfUserContact;
            }
            return JournalContactDbSourceEnum.EfJournalContact;
        }

        #region Private Fields

        /// <summary>
        /// Union of the VoiceIncommingSuccess and VoiceOutgoingSuccess state lists, filled while
        /// InitFilterComStateDictionary runs. IsVoiceSuccess reads it.
        /// </summary>
        private static readonly HashSet<ATComStateEnum>
            s_journalFilterVoiceSuccess = new HashSet<ATComStateEnum>();

        /// <summary>
        /// Maps each of the six communication types to its states. The filter and chat tables are
        /// derived from it.
        /// </summary>
        private static IReadOnlyDictionary<ATComType, HashSet<ATComStateEnum>> s_comTypeDictionary;

        /// <summary>
        /// One entry per JournalFilterType value that InitComStatesByFilter accepted. The entry for
        /// None holds null.
        /// </summary>
        private static IReadOnlyDictionary<JournalFilterType, HashSet<ATComStateEnum>> s_journalFilterDictionary;

        /// <summary>
        /// Built by InitChatFilterComStateDictionary with four entries.
        /// </summary>
        private static IReadOnlyDictionary<ChatFilter, HashSet<ATComStateEnum>> s_chatFilterDictionary;

        /// <summary>
        /// Covers three states only: the two member states, Conference_Member and
        /// CtiConference_Member, are in the Conference type set but give false here.
        /// </summary>
        public static bool IsConference(this ATComStateEnum a_state)
        {
            switch (a_state)
            {
                case ATComStateEnum.Conference_Success:
                case ATComStateEnum.Conference_NoConnect:
                case ATComStateEnum.CtiConference_Success:
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Matches the same three states that the Group and Meeting chat filters hold.
        /// </summary>
        public static bool IsGroupChat(this ATComStateEnum a_state)
        {
            if (a_state == ATComStateEnum.InChat_Group || 
                a_state == ATComStateEnum.OutChat_Group || 
                a_state == ATComStateEnum.OutChat_Group_Error)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depends on the static constructor having filled the set, so ten states answer true: the
        /// nine listed for VoiceIncommingSuccess and Outcall_Connect.
        /// </summary>
        public static bool IsVoiceSuccess(this ATComStateEnum a_state)
        {
            return s_journalFilterVoiceSuccess.Contains(a_state);
        }

        /// <summary>
        /// Builds a fresh list on every call, either from whole type sets or from explicit states,
        /// and some cases reuse other filters through recursion. Only None returns null, and an
        /// undefined value throws. Because it indexes s_comTypeDictionary, it only works once
        /// InitComStateDictionary has run.
        /// </summary>
        public static List<ATComStateEnum> InitComStatesByFilter(JournalFilterType a_journalFilter)
        {
            var retval = new List<ATComStateEnum>();

            switch (a_journalFilter)
            {
                // A null result is stored as a null table entry, which tells callers that no
                // states apply.
                case JournalFilterType.None:
                    return null;

                case JournalFilterType.GroupVoice:
                    retval.AddRange(s_comTypeDictionary[ATComType.Phone]);
                    retval.AddRange(s_comTypeDictionary[ATComType.VoiceMail]);
                    retval.AddRange(s_comTypeDictionary[ATComType.Conference]);
                    break;

                // All phone states plus CTI conferences only; the other conference states are
                // excluded.
                case JournalFilterType.VoiceCtiAndSoftphone:
                    retval.AddRange(s_comTypeDictionary[ATComType.Phone]);
                    retval.Add(ATComStateEnum.CtiConference_Success);
                    break;

                case JournalFilterType.VoiceIncommingSuccess:
                    retval.Add(ATComStateEnum.Incall_Connect);
                    retval.Add(ATComStateEnum.Incall_RedirectFrom_Connect);
                    retval.Add(ATComStateEnum.Incall_PickupFrom_Connect);
                    retval.Add(ATComStateEnum.Incall_TransferFrom_Connect);
                    retval.Add(ATComStateEnum.Incall_ForwardFrom_Connect);
                    retval.Add(ATComStateEnum.Incall_Connect_TransferTo);
                    retval.Add(ATComStateEnum.Incall_Connect_TransferTo_Missed);
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Self);
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Others);
                    break;

                case JournalFilterType.VoiceOutgoingSuccess:
                    retval.Add(ATComStateEnum.Outcall_Connect);
                    break;

                // Reuses the outgoing-success list, which gives three states in total:
                // Outcall_Connect, Conference_Success and CtiConference_Success.
                case JournalFilterType.VoiceOutgoingWithConference:
                    retval.AddRange(InitComStatesByFilter(JournalFilterType.VoiceOutgoingSuccess));
                    retval.Add(ATComStateEnum.Conference_Success);
                    retval.Add(ATComStateEnum.CtiConference_Success);
                    break;

                // Only incoming calls that were not connected, ten states in all. Outgoing
                // no-connect states are not counted as missed.
                case JournalFilterType.VoiceMissed:
                    retval.Add(ATComStateEnum.Incall_NoConnect);
                    retval.Add(ATComStateEnum.Incall_RedirectFrom_NoConnect);
                    retval.Add(ATComStateEnum.Incall_TransferFrom_NoConnect);
                    retval.Add(ATComStateEnum.Incall_ForwardFrom_NoConnect);
                    retval.Add(ATComStateEnum.Incall_NoConnect_RedirectTo);
                    retval.Add(ATComStateEnum.Incall_NoConnect_RedirectTo_Missed);
                    retval.Add(ATComStateEnum.Incall_NoConnect_PickupTo);
                    retval.Add(ATComStateEnum.Incall_NoConnect_ForwardTo);
                    retval.Add(ATComStateEnum.Incall_NoConnect_ForwardTo_Missed);
                    retval.Add(ATComStateEnum.Incall_CallCenter_NoConnect);
                    break;

                // Ten missed states plus the three voicemail states, thirteen in total. The lists
                // do not overlap, so the set built from it also has thirteen.
                case JournalFilterType.VoiceMissedWithVoiceMail:
                    retval.AddRange(InitComStatesByFilter(JournalFilterType.VoiceMissed));
                    retval.AddRange(InitComStatesByFilter(JournalFilterType.Voicemail));
                    break;

                case JournalFilterType.Voicemail:
                    retval.AddRange(s_comTypeDictionary[ATComType.VoiceMail]);
                    break;

                case JournalFilterType.Conference:
                    retval.Add(ATComStateEnum.Conference_Success);
                    retval.Add(ATComStateEnum.Conference_NoConnect);
                    retval.Add(ATComStateEnum.CtiConference_Success);
                    break;

                case JournalFilterType.XPhoneConference:
                    retval.Add(ATComStateEnum.Conference_Success);
                    retval.Add(ATComStateEnum.Conference_NoConnect);
                    break;

                // Same states as GroupVoice, only added in a different order; the HashSet built
                // from it ignores that order.
                case JournalFilterType.VoiceUnread:
                    retval.AddRange(InitComStatesByFilter(JournalFilterType.Voicemail));
                    retval.AddRange(s_comTypeDictionary[ATComType.Phone]);
                    retval.AddRange(s_comTypeDictionary[ATComType.Conference]);
                    break;

                case JournalFilterType.GroupMessage:
                    retval.AddRange(s_comTypeDictionary[ATComType.Chat]);
                    retval.AddRange(s_comTypeDictionary[ATComType.Sms]);
                    break;

                case JournalFilterType.Chat:
                    retval.AddRange(s_comTypeDictionary[ATComType.Chat]);
                    break;

                case JournalFilterType.Sms:
                    retval.AddRange(s_comTypeDictionary[ATComType.Sms]);
                    break;

                // Identical in content to GroupMessage: all chat and SMS states.
                case JournalFilterType.MessageUnread:
                    retval.AddRange(s_comTypeDictionary[ATComType.Chat]);
                    retval.AddRange(s_comTypeDictionary[ATComType.Sms]);
                    break;

                case JournalFilterType.GroupFax:
                    retval.AddRange(s_comTypeDictionary[ATComType.Fax]);
                    break;

                case JournalFilterType.FaxIncoming:
                    retval.Add(ATComStateEnum.InFax_Success);
                    break;

                case JournalFilterType.FaxOutgoing:
                    retval.Add(ATComStateEnum.OutFax_Sending);
                    retval.Add(ATComStateEnum.OutFax_Success);
                    break;

                case JournalFilterType.FaxError:
                    retval.Add(ATComStateEnum.OutFax_Error);
                    break;

                // Equal to GroupFax: all eight fax states.
                case JournalFilterType.FaxUnread:
                    retval.AddRange(InitComStatesByFilter(JournalFilterType.GroupFax));
                    break;

                case JournalFilterType.CallCenter:
                    retval.Add(ATComStateEnum.Incall_CallCenter_NoConnect);
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Self);
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Others);
                    break;

                // Both filters share one state; this table does not separate them.
                case JournalFilterType.CallCenterMissed:
                case JournalFilterType.CallCenterMissedWithoutCallback:
                    retval.Add(ATComStateEnum.Incall_CallCenter_NoConnect);
                    break;

                case JournalFilterType.CallCenterSuccess:
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Self);
                    retval.Add(ATComStateEnum.Incall_CallCenter_Connect_Others);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("a_journalFilter");
            }

            return retval;
        }

        /// <summary>
        /// Six types with 22 phone, 3 voicemail, 6 SMS, 8 fax, 5 conference and 6 chat states. No
        /// state appears in two sets, so GetComType maps each listed state to exactly one type.
        /// </summary>
        private static void InitComStateDictionary()
        {
            var stateDictionaryInit = new Dictionary<ATComType, HashSet<ATComStateEnum>>();

            var comTypePhone = new HashSet<ATComStateEnum>
                                                  {
                                                        ATComStateEnum.Incall_Connect,
                                                        ATComStateEnum.Incall_NoConnect,
                                                        ATComStateEnum.Incall_RedirectFrom_Connect,
                                                        ATComStateEnum.Incall_RedirectFrom_NoConnect,
                                                        ATComStateEnum.Incall_PickupFrom_Connect,
                                                        ATComStateEnum.Incall_TransferFrom_Connect,
                                                        ATComStateEnum.Incall_TransferFrom_NoConnect,
                                                        ATComStateEnum.Incall_ForwardFrom_Connect,
                                                        ATComStateEnum.Incall_ForwardFrom_NoConnect,
                                                        ATComStateEnum.Incall_NoConnect_RedirectTo,
                                                        ATComStateEnum.Incall_NoConnect_RedirectTo_Missed,
                                                        ATComStateEnum.Incall_NoConnect_PickupTo,
                                                        ATComStateEnum.Incall_Connect_TransferTo,
                                                        ATComStateEnum.Incall_Connect_TransferTo_Missed,
                                                        ATComStateEnum.Incall_NoConnect_ForwardTo,
                                                        ATComStateEnum.Incall_NoConnect_ForwardTo_Missed,
                                                        ATComStateEnum.Outcall_Connect,
                                                        ATComStateEnum.Outcall_NoConnect_Callback,
                                                        ATComStateEnum.Outcall_NoConnect,
                                                        ATComStateEnum.Incall_CallCenter_NoConnect,
                                                        ATComStateEnum.Incall_CallCenter_Connect_Self,
                                                        ATComStateEnum.Incall_CallCenter_Connect_Others,
                                                };
            stateDictionaryInit.Add(ATComType.Phone, comTypePhone);

            var comTypeVoicemail = new HashSet<ATComStateEnum>
                                                   {
                                                        ATComStateEnum.InVM_Success,
                                                        ATComStateEnum.InVM_RepresentativeConnected,
                                                        ATComStateEnum.VoiceMailOutgoing
                                                   };

            stateDictionaryInit.Add(ATComType.VoiceMail, comTypeVoicemail);

            var comTypeMessage = new HashSet<ATComStateEnum>
                                                   {
                                                       ATComStateEnum.OutSms_Sending,
                                                       ATComStateEnum.OutSms_Success,
                                                       ATComStateEnum.OutSms_Error,
                                                       ATComStateEnum.OutSms_Reply,
                                                       ATComStateEnum.InSms_Success,
                                                       ATComStateEnum.InSms_Report,
                                                   };

            stateDictionaryInit.Add(ATComType.Sms, comTypeMessage);

            var comTypeFax = new HashSet<ATComStateEnum>
                                                   {
                                                        ATComStateEnum.InFax_Success,
                                                        ATComStateEnum.InFax_Error,
                                                        ATComStateEnum.InFax_NotMyDevice,
                                                        ATComStateEnum.InFax_Ringing,
                                                        ATComStateEnum.FaxAttachment,
                                                        ATComStateEnum.OutFax_Sending,
                                                        ATComStateEnum.OutFax_Success,
                                                        ATComStateEnum.OutFax_Error                                                        
                                                   };
            stateDictionaryInit.Add(ATComType.Fax, comTypeFax);

            var comTypeConference = new HashSet<ATComStateEnum>
                                                   {
                                                        ATComStateEnum.Conference_Success,
                                                        ATComStateEnum.Conference_Member,
                                                        ATComStateEnum.Conference_NoConnect,
                                                        ATComStateEnum.CtiConference_Success,
                                                        ATComStateEnum.CtiConference_Member,
                                                   };
            stateDictionaryInit.Add(ATComType.Conference, comTypeConference);

            var comTypeChat = new HashSet<ATComStateEnum>
                                                   {
                                                       ATComStateEnum.InChat_Single,
                                                       ATComStateEnum.InChat_Group,
                                                       ATComStateEnum.OutChat_Single,
                                                       ATComStateEnum.OutChat_Group,
                                                       ATComStateEnum.OutChat_Group_Error,
                                                       ATComStateEnum.OutChat_Single_Error
                                                   };
            stateDictionaryInit.Add(ATComType.Chat, comTypeChat);

            // The field is set only after every type has been added.
            s_comTypeDictionary = stateDictionaryInit;
        }

        /// <summary>
        /// Tries every JournalFilterType value. A value that makes InitComStatesByFilter throw is
        /// skipped by the inner catch and gets no entry, so one bad filter does not stop the
        /// others.
        /// </summary>
        private static void InitFilterComStateDictionary()
        {
            try
            {
                var stateDictionaryInit = new Dictionary<JournalFilterType, HashSet<ATComStateEnum>>();

                foreach (JournalFilterType filter in Enum.GetValues(typeof(JournalFilterType)))
                {
                    try
                    {
                        var stateList = InitComStatesByFilter(filter);
                        stateDictionaryInit.Add(filter, stateList != null ? new HashSet<ATComStateEnum>(stateList) : null);

                        // While the tables are built, the states of both voice-success filters are
                        // also copied into s_journalFilterVoiceSuccess.
                        if (filter == JournalFilterType.VoiceIncommingSuccess ||
                            filter == JournalFilterType.VoiceOutgoingSuccess)
                        {
                            if (stateList != null)
                                stateList.ForEach(s => s_journalFilterVoiceSuccess.Add(s));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                s_journalFilterDictionary = stateDictionaryInit;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// All holds every chat state. Single holds the three single-chat states. Group and Meeting
        /// hold the same three group-chat states, each in its own set.
        /// </summary>
        private static void InitChatFilterComStateDictionary()
        {
            try
            {
                var chatFilterDictionaryInit = new Dictionary<ChatFilter, HashSet<ATComStateEnum>>();

                // The Chat filter always returns its list, so the null checks below take the
                // non-null branch.
                var messageComStates = InitComStatesByFilter(JournalFilterType.Chat);

                chatFilterDictionaryInit.Add(ChatFilter.All, messageComStates != null ? new HashSet<ATComStateEnum>(messageComStates) : null);
                chatFilterDictionaryInit.Add(ChatFilter.Single, messageComStates != null ?
                    new HashSet<ATComStateEnum>(new List<ATComStateEnum> {ATComStateEnum.InChat_Single, ATComStateEnum.OutChat_Single, ATComStateEnum.OutChat_Single_Error}) : null);
                chatFilterDictionaryInit.Add(ChatFilter.Group, messageComStates != null ?
                    new HashSet<ATComStateEnum>(new List<ATComStateEnum> {ATComStateEnum.InChat_Group, ATComStateEnum.OutChat_Group, ATComStateEnum.OutChat_Group_Error}) : null);
                chatFilterDictionaryInit.Add(ChatFilter.Meeting, messageComStates != null ?
                    new HashSet<ATComStateEnum>(new List<ATComStateEnum> {ATComStateEnum.InChat_Group, ATComStateEnum.OutChat_Group, ATComStateEnum.OutChat_Group_Error}) : null);

                s_chatFilterDictionary = chatFilterDictionaryInit;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any integer is cast to the enum, whether or not it names a defined member. A token that
        /// does not parse leaves the result at None.
        /// </summary>
        private static JournalContactSourceEnum NumberStringToJournalContactSourceEnum(string a_numberString)
        {
            var retval = JournalContactSourceEnum.None;
            try
            {
                int number;
                if (int.TryParse(a_numberString, out number))
                    retval = (JournalContactSourceEnum)number;
            }
            catch (Exception)
            {
                retval = JournalContactSourceEnum.None;
            }
            return retval;
        }


    }

    /// <summary>
    /// Lets callers write state.GetComType(). The JournalEnumConverter method of the same name is
    /// not an extension, so this is the one that call syntax reaches.
    /// </summary>
    public static class ATComStateEnumExtensions
    {
        /// <summary>
        /// Gets the type of the com.
        /// </summary>
        /// <param name="a_state">The state.</param>
        /// <returns></returns>
        public static ATComType GetComType(this ATComStateEnum a_state)
        {
            // Passes the state on unchanged, so Unknown and states in no type set both give
            // ATComType.Unknown.
            return JournalEnumConverter.GetComType(a_state);
        }

    }
}
