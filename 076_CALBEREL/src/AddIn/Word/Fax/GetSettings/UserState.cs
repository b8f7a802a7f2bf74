/*
 * Holds per-session user state for the Word fax add-in: the culture, the workplace capability
 * flags, the UM settings, locally found cover pages, and fax settings kept per document ID.
 * FaxClient is derived from the workplace flags each time it is read. The per-document settings
 * are reachable only through the Set and Get methods.
 */
using CALBEREL.Component.contracts.Fax;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALBEREL.AddIn.Word.Fax.GetSettings
{
  internal class UserState
  {
    public  enum eFaxClient
    {
      None,
      XPhone,
      Outlook,
      Notes
    }

    /// <summary>
    /// Keyed by a caller-supplied document ID; entries are only added or replaced, never removed.
    /// </summary>
    private Dictionary<long, WordFaxSettings> m_actualWordFaxSettings;

    public List<FaxCoverPage> FaxCoverPagesLocal { get; set; }

    public UMSettings UMSettings { get; set; }
    public CultureInfo Culture { get; set; }
    public HashSet<WorkplaceInfos> Workplace { get; set; }

    /// <summary>
    /// When several fax flags are present, the priority order is XPhone, then Outlook, then Notes.
    /// For example, a set holding both Outlook_Fax and XPhone_Fax yields XPhone. An empty set
    /// yields None.
    /// </summary>
    public eFaxClient FaxClient 
    {
      get
        {
          if (Workplace.Contains(WorkplaceInfos.XPhone_Fax))
          {
            return eFaxClient.XPhone;
          }
          else if (Workplace.Contains(WorkplaceInfos.Outlook_Fax))
          {
            return eFaxClient.Outlook;
          }
          else if (Workplace.Contains(WorkplaceInfos.Notes_Fax))
          {
            return eFaxClient.Notes;
          }
          return eFaxClient.None;
        }
    }

    /// <summary>
    /// Inserts or replaces, so the last settings stored for a document ID win.
    /// </summary>
    public void SetWordFaxSettings(long a_docID, WordFaxSettings a_settings)
    {
      if (m_actualWordFaxSettings.ContainsKey(a_docID))
      {
        m_actualWordFaxSettings[a_docID] = a_settings;
      }
      else
      {
        m_actualWordFaxSettings.Add(a_docID, a_settings);
      }
    }

    /// <summary>
    /// An unknown ID returns a new default instance that is not stored. Changes to that instance
    /// are lost unless the caller passes it back to SetWordFaxSettings.
    /// </summary>
    public WordFaxSettings GetWordFaxSettings(long a_docID)
    {
      if (m_actualWordFaxSettings.ContainsKey(a_docID))
      {
        return m_actualWordFaxSettings[a_docID];
      }
      else
      {
        return new WordFaxSettings();
      }
    }

    public UserState()
    {
      // The culture is captured once at construction from the current thread's culture.
      Culture = CultureInfo.CurrentCulture;
      Workplace = new HashSet<WorkplaceInfos>();
      UMSettings = null;
      m_actualWordFaxSettings = new Dictionary<long, WordFaxSettings>();
    }
  }
}
