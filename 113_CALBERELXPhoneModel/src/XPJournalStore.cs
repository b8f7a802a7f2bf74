/*
 * Stores the journal's offline cache (entries, contacts, conferences and meeting groups) in the
 * configuration component's local app-data section, and reads it back from there. Save takes a
 * snapshot of the journal data as a store item, serializes it to XML bytes, compresses them to a
 * string and writes that string if it differs from the stored one. LoadOfflineData does the
 * reverse. After its flag and component-state checks and a wait for telephony, it reads,
 * decompresses and deserializes the cache under a lock, then replaces the journal data.
 * m_wasLoaded allows at most one successful load.
 */
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Serialization;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
  internal class XPJournalStore
  {
    public XPJournalStore(XPhoneClient a_root, XPJournalData a_xpJournalData)
    {
      m_xpJournalData = a_xpJournalData;
      m_root = a_root;
    }

    /// <summary>
    /// Returns at once when local storage is off. Any exception from the snapshot, serialization or
    /// store step is traced and swallowed, so a failed save never reaches the caller.
    /// </summary>
    public void Save()
    {
      if (!IsLocalStoreAllowed())
        return;

      try
      {
        XPLog.Journal.TRACE("Saving journal offline cache to store...");
        XPJournalStoreItem item = CreateStoreItem();
        String data = Serialize(item);
        
        XPComponentConfiguration componentConfig = GetConfiguration();
        if (componentConfig != null)
        {
          SaveToStore(componentConfig, data);          
          XPLog.Journal.TRACE("Journal offline cache successfull saved to store.");
        }
        else
        {
          XPLog.Journal.TRACE("Journal offline cache could not saved to store: Configuration Component not loaded.");
        }
      }
      catch (Exception e)
      {
        XPLog.Journal.TRACE(e);
      }
    }

    /// <summary>
    /// Each precondition returns silently. Only a call that gets past all of them and succeeds
    /// marks the cache as loaded, so a later call can retry.
    /// </summary>
    public void LoadOfflineData()
    {
      try
      {
        XPLog.Journal.TRACE("Check if loading offline cache is possible...");

        if (!IsLocalStoreAllowed())
          return;

        if (m_wasLoaded)
          return;

        // No load starts while the main component is stopping or finished.
        XPComponentState mainState = m_root.GetComponentThrow<XPComponentMain>().State;
        if (mainState == XPComponentState.Stopping || mainState == XPComponentState.Finished)
          return;

        if (m_root.GetComponentThrow<XPComponentJournal>().State != XPComponentState.Running)
          return;

        {
          XPComponentTelephony deviceService = m_root.GetComponent<XPComponentTelephony>();
          // Blocks the calling thread until the telephony component reports running.
          deviceService.WaitRunning().Wait();
        }

        lock (m_sync)
        {
          // Checked again inside the lock, because a concurrent caller may have finished loading
          // after the first unlocked check.
          if (m_wasLoaded)
          {
            XPLog.Journal.TRACE("Loading journal offline cache from store: got lock. already loaded.");
            return;
          }

          XPLog.Journal.TRACE("Try loading journal offline cache from store...");
          // False here means configuration is not running yet. m_wasLoaded stays false, so a later
          // call can load.
          if (DoLoadOfflineData())
            m_wasLoaded = true;
        }
      }
      catch (Exception e)
      {        
        XPLog.Journal.TRACE(e);
      }
    }
    
    private bool DoLoadOfflineData()
    {
      XPComponentConfiguration componentConfig = GetConfiguration();
      if (componentConfig == null || componentConfig.State != XPComponentState.Running)
      {
        XPLog.Journal.TRACE("Journal offline cache could not loaded from store: Configuration Component currently not loaded - try again later.");
        return false;
      }

      string data = LoadFromStore(componentConfig);
      // A null item from empty or undecodable data still counts as a successful load, because
      // PutDataToJournalData ignores null.
      XPJournalStoreItem item = Deserialize(data);
      PutDataToJournalData(item);

      XPLog.Journal.TRACE("Journal offline cache successfull loaded from store.");
      return true;
    }

    private bool IsLocalStoreAllowed()
    {
      bool enabled = m_root.ComponentFlags.HasFlag(XPComponentFlags.UseLocalStorage);

      if (enabled == false)
        XPLog.Journal.TRACE("Journal offline cache to store: disabled");

      return enabled;
    }

    private void SaveToStore(XPComponentConfiguration a_configuration, String a_offlineCache)
    {
      XPComponentConfiguration componentConfig = a_configuration;

      // The ordinal comparison skips the commit when the compressed text is unchanged. Otherwise a
      // snapshot of the section gets the new value and is committed on the thread pool without
      // being awaited. Save therefore returns before the write ends, and commit errors escape
      // Save's handler.
      if (String.CompareOrdinal(componentConfig.JournalAppDataLocal.OfflineCache, a_offlineCache) != 0)
      {
        CCSectionJournalAppDataLocal journalConfig = componentConfig.JournalAppDataLocal.GetSnapshot();
        journalConfig.OfflineCache = a_offlineCache;

        _ = Task.Run(async () =>
        {
          await journalConfig.CommitChangesAsync().ContinueWithThreadPool();
        });
      }
    }
    private String LoadFromStore(XPComponentConfiguration a_configuration)
    {
      XPComponentConfiguration componentConfig = a_configuration;
      return componentConfig.JournalAppDataLocal.OfflineCache;
    }


    private String Serialize(XPJournalStoreItem a_offlineCache)
    {
      String str;

      DataContractSerializer serializer = CreateSerializer();
      using (var ms = new MemoryStream())
      {
        serializer.WriteObject(ms, a_offlineCache);
        ms.Position = 0;

        // ToArray copies the whole buffer whatever Position is set to.
        str = ATCompressionService.CompressString(ms.ToArray());
      }

      return str;
    }

    private XPJournalStoreItem Deserialize(string a_serializedData)
    {
      XPJournalStoreItem item = null;
      // Null or empty stored text, or decompression that yields no bytes, gives null rather than
      // an exception.
      if (String.IsNullOrEmpty(a_serializedData))
        return null;

      byte[] data = ATCompressionService.DecompressStringAsBytes(a_serializedData);
      if (data == null || data.Length == 0)
        return null;

      DataContractSerializer serializer = CreateSerializer();
      using (MemoryStream ms = new MemoryStream(data))
      {
        ms.Position = 0;

        // The as cast gives null if the root object is not an XPJournalStoreItem.
        item = serializer.ReadObject(ms) as XPJournalStoreItem;
      }

      return item;
    }

    private XPJournalStoreItem CreateStoreItem()
    {
      m_xpJournalData.GetDataForSerialization(out List<JournalEntry> journalEntries, out List<JournalContact> journalContacts, out List<ATTSetupConference> conferenceEntries, out List<XPMeetingGroup> meetingGroups);

      return new XPJournalStoreItem(journalEntries, journalContacts, conferenceEntries, meetingGroups);
    }

    private void PutDataToJournalData(XPJournalStoreItem a_storeItem)
    {
      if (a_storeItem == null)
        return;

      m_xpJournalData.ReplaceJournalData(a_storeItem.JournalEntries, a_storeItem.JournalContacts, 
        a_storeItem.ConferenceEntries, a_storeItem.MeetingGroups, true);
    }

    private XPComponentConfiguration GetConfiguration()
    {
      return m_root.GetComponent<XPComponentConfiguration>();
    }
    
    /// <summary>
    /// Serialize and Deserialize both build their serializer here, so reading uses the same known
    /// types as writing. With PreserveObjectReferences false, an object referenced twice is written
    /// twice and read back as two copies.
    /// </summary>
    private DataContractSerializer CreateSerializer()
    {
      DataContractSerializerSettings settings = new DataContractSerializerSettings()
      {
        PreserveObjectReferences = false,
        KnownTypes = VDCContact.GetKnownTypes()
      };

      return new DataContractSerializer(typeof(XPJournalStoreItem), settings);
    }

    private readonly XPJournalData m_xpJournalData;
    private readonly XPhoneClient m_root;

    private readonly Object m_sync = new Object();
    /// <summary>
    /// Set only after DoLoadOfflineData succeeds, and only while m_sync is held.
    /// </summary>
    private bool m_wasLoaded;
  }
}
