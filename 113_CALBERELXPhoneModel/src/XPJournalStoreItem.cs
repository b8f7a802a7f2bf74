/*
 * Data contract holding the four journal lists that make up one offline-cache snapshot, serialized
 * as a whole by XPJournalStore.
 */
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Telephony.Conference;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.XPhone.Model
{
  [DataContract]
  public class XPJournalStoreItem : IExtensibleDataObject
  {
    public XPJournalStoreItem(List<JournalEntry> a_journalEntries, List<JournalContact> a_journalContacts,
      List<ATTSetupConference> a_conferenceEntries, List<XPMeetingGroup> a_meetingGroups)
    {
      JournalEntries = a_journalEntries;
      JournalContacts = a_journalContacts;
      ConferenceEntries = a_conferenceEntries;
      MeetingGroups = a_meetingGroups;
    }


    /// <summary>
    /// DataContractSerializer fills these through the private setters without calling the
    /// constructor, so a member missing from stored data stays null.
    /// </summary>
    [DataMember]
    public List<JournalEntry> JournalEntries { get; private set; }

    [DataMember]
    public List<JournalContact> JournalContacts { get; private set; }

    [DataMember]
    public List<ATTSetupConference> ConferenceEntries { get; private set; }

    [DataMember]
    public List<XPMeetingGroup> MeetingGroups { get; private set; }

    /// <summary>
    /// Holds data members this contract does not recognize when an item is deserialized, as
    /// IExtensibleDataObject requires.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
  }
}
