/*
 * Wraps a Hashtable of appointment details keyed by the string constants below, together with a
 * display language and a UTC modification time. Typed properties each read one key and fall back
 * to empty or default values when the key is missing or holds another type. The display members
 * combine text and period into one string. The copy constructor builds a new instance with
 * selected keys overwritten, and DataEquals compares the typed views rather than the raw table. An
 * extension collection is created lazily and is not serialized.
 */
using CALBEREL.Atlas.Model;
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
  [Serializable]
  [DataContract]
  public class AUPAppointmentInfo : IATExtensibleObject<AUPAppointmentInfo>, IExtensibleObject<AUPAppointmentInfo>, IExtensibleDataObject
  {
    #region member vars

    /// <summary>
    /// These are the keys into m_infos, and each typed property below reads one of them.
    /// </summary>
    public const string STATUS_GUID = "STATUS_GUID";
    public const string STATUS_NAME = "STATUS_NAME";
    public const string STATUS_ICONID = "STATUS_ICONID";
    public const string STATUS_FLAGS = "STATUS_FLAGS";
    public const string APPOINTMENT_TEXT_COMPANY = "APPOINTMENT_TEXT_COMPANY";
    public const string APPOINTMENT_TEXT_TEAM = "APPOINTMENT_TEXT_TEAM";
    public const string APPOINTMENT_PERIOD = "APPOINTMENT_PERIOD";
    public const string APPOINTMENT_CREATOR_GUID = "APPOINTMENT_CREATOR_GUID";

    #endregion

    #region Serializable Fields

    [DataMember]
    private Hashtable m_infos;
    [DataMember]
    private string m_language = "EN";

    #endregion  

    #region ctor/dtor

    public AUPAppointmentInfo(Hashtable a_infos, DateTime a_modificationDateUTC)
    {            
      // The caller's table is stored, not copied, so later changes to it show through this
      // instance.
      this.m_infos = a_infos;

      this.ModificationDateUTC = a_modificationDateUTC;
    }

    public AUPAppointmentInfo(Hashtable a_infos, DateTime a_modificationDateUTC, string a_language)
    {
      this.m_infos = a_infos;
      this.ModificationDateUTC = a_modificationDateUTC;
      // A null or empty language keeps the "EN" default.
      if (!string.IsNullOrEmpty(a_language))
      {
        this.m_language = a_language;
      }        
    }

    public AUPAppointmentInfo(AUPAppointmentInfo a_other, Hashtable a_updateInfos ,DateTime a_modificationDateUTC)
    {
      // Shallow copy, so the values are shared with a_other. The language is copied from a_other.
      this.m_infos = (Hashtable)a_other.m_infos.Clone();
      this.m_language = a_other.m_language;
      // copy a_updateInfos in the m_infos
      if(a_updateInfos != null)
      {
        // Update entries add or overwrite keys on the copy only. If a_other holds STATUS_NAME = A
        // and the update holds STATUS_NAME = B, the new instance reads B while a_other still reads
        // A.
        IDictionaryEnumerator enumerator = a_updateInfos.GetEnumerator();
        while (enumerator.MoveNext())
        {
          this.m_infos[enumerator.Key] = enumerator.Value;
        }
      }      
      this.ModificationDateUTC = a_modificationDateUTC;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Get a appointment info by its specified key.
    /// </summary>
    public object GetInfo(string a_key)
    {
      // A missing key returns null, as Hashtable does.
      return m_infos[a_key];
    }

    public AUPAppointmentStatus Status
    {
      get { return AUPClientExtension.FindStatus(this); }
    }
    public AUPStatusFlags StatusFlags 
    {
      get
      {
        object o = m_infos[STATUS_FLAGS];
        if (o == null)
        {
          return AUPStatusFlags.Empty;
        }
        else
        {
          // Convert.ToInt32 accepts the stored value whether it was put in as an int, another
          // numeric type or a numeric string.
          return (AUPStatusFlags)Convert.ToInt32(o);
        }
      }
    }

    public ATGuid StatusGuid 
    {
      get
      {
        object o = m_infos[STATUS_GUID];
        if (o == null)
        {
          return ATGuid.EmptyGuid();
        }
        else if (o is string)
        {
          return ATGuid.Parse((string)o);
        }
        else
        {
          return (ATGuid)o;
        }
      }
    }

    public int StatuIcon
    {
      get
      {
        object o = m_infos[STATUS_ICONID];
        if (o == null)
        {
          return 0;
        }
        else
        {
          return Convert.ToInt32(o);
        }
      }
    }

    public string TeamStatusText
    {
      get
      {
        // A missing key and a non-string value both give an empty string.
        string teamText = m_infos[APPOINTMENT_TEXT_TEAM] as string;
        if(teamText == null)
        {
          return string.Empty;
        }
        return teamText;
      }
    }

    [DataMember]
    public DateTime ModificationDateUTC { get; private set; }

    public string CompanyStatusText
    {
      get
      {
        string companyText = m_infos[APPOINTMENT_TEXT_COMPANY] as string;
        if (companyText == null)
        {
          return string.Empty;
        }
        return companyText;
      }
    }

    /// <summary>
    /// the start- and endtime of an appointment
    /// </summary>
    public IAUPPeriod Period
    {
      get 
      {
        // Any value that is not an AUPPeriod is treated as no period.
        AUPPeriod o = m_infos[APPOINTMENT_PERIOD] as AUPPeriod;
        if (o == null)
        {
          return AUPPeriod.NewPeriodEmpty;
        }
        return o;
      }
    }

    /// <summary>
    /// a string with the start- and endtime of the apoointment 
    /// </summary>
    public string PeriodDisplay
    {
      get
      {
        AUPPeriod o = m_infos[APPOINTMENT_PERIOD] as AUPPeriod;
        if (o == null)
        {
          return string.Empty;
        }
        // This uses the instance's language, whereas InfoDisplay passes null.
        return AUPPeriodHelper.GetValidityPeriodDisplayTime(o, m_language);
      }
    }

    /// <summary>
    /// get a string with the info about the appointment
    /// the start- and endtime of the appointment
    /// </summary>
    public string InfoDisplay
    {
      get
      {
        string infoString = string.Empty;
        string text = GetInfo(APPOINTMENT_TEXT_TEAM) as string;
        AUPPeriod appointmentPeriod;
        // Team text wins over the status name. If neither is set the text stays empty, so a period
        // alone yields a string that starts with " (". For example, empty team text, status name
        // Meeting and a period give "Meeting (period text)".
        if (!string.IsNullOrEmpty(text))
        {
          infoString = text;
        }
        else
        {
          text = GetInfo(STATUS_NAME) as string;
          if (!string.IsNullOrEmpty(text))
          {
            infoString = text;
          }
        }

        appointmentPeriod = GetInfo(APPOINTMENT_PERIOD) as AUPPeriod;
        if (appointmentPeriod != null)
        {
          infoString = infoString + " (" + AUPPeriodHelper.GetValidityPeriodDisplayTime(appointmentPeriod, null) + ")";
        }
        return infoString;
      }
    }

    /// <summary>
    /// get the appointment info text with the period
    /// </summary>
    public string GetAppointmentInfoText()
    {
      string infoString = string.Empty;
      if (m_infos != null)
      {
        // Unlike InfoDisplay, only the status name is used here, and the period is formatted in
        // m_language; a null table gives an empty string.
        string text = m_infos[STATUS_NAME] as string;
        if (!string.IsNullOrEmpty(text))
        {
          infoString = text;
        }

        AUPPeriod appointmentPeriod = m_infos[APPOINTMENT_PERIOD] as AUPPeriod;
        if (appointmentPeriod != null)
        {
          infoString = infoString + " (" + AUPPeriodHelper.GetValidityPeriodDisplayTime(appointmentPeriod, m_language) + ")";
        }
      }
      return infoString;
    }

    public string GetInfoDisplayWithClientOffset(int? a_clientLocalUtcOffsetInMinutes)
    {
      string infoString = string.Empty;
      string text = GetInfo(APPOINTMENT_TEXT_TEAM) as string;
      AUPPeriod appointmentPeriod;
      if (!string.IsNullOrEmpty(text))
      {
        infoString = text;
      }
      else
      {
        text = GetInfo(STATUS_NAME) as string;
        if (!string.IsNullOrEmpty(text))
        {
          infoString = text;
        }
      }

      appointmentPeriod = GetInfo(APPOINTMENT_PERIOD) as AUPPeriod;
      if (appointmentPeriod != null)
      {
        // This builds the same string as InfoDisplay, but the period is formatted against the
        // caller's UTC offset in minutes.
        infoString = infoString + " (" +
                     AUPPeriodHelper.GetValidityPeriodDisplayTimeWithExplicitClientUtcOffset(appointmentPeriod, null, a_clientLocalUtcOffsetInMinutes) + ")";
      }
      return infoString;
    }

    #endregion

    #region IExtensibleObject<AUPAppointmentInfo> Members

    /// <summary>
    /// The field is not serialized, so after deserialization it is null and is recreated on first
    /// access.
    /// </summary>
    [NonSerialized]
    private IExtensionCollection<AUPAppointmentInfo> m_extensions;

    public IExtensionCollection<AUPAppointmentInfo> Extensions
    {
      get 
      {
        if(m_extensions == null)
        {
          // If two threads race, CompareExchange installs only the first collection, so all
          // callers share one instance.
          Interlocked.CompareExchange(ref m_extensions,new ExtensionCollection<AUPAppointmentInfo>(this),null);
        }
        return m_extensions; 
      }
    }

    public bool HasExtensions
    {
      get 
      {
        // This checks for extensions without creating the collection.
        return m_extensions != null && m_extensions.Count > 0; 
      }
    }

    public void ClearExtensions()
    {
      if(m_extensions != null)
      {
        m_extensions.Clear();
      }
    }

    #endregion

    #region on deserialized callback

    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {     
        // The stored ticks are kept and only the Kind is set to Utc, matching the UTC meaning of
        // the property.
        this.ModificationDateUTC = DateTime.SpecifyKind(this.ModificationDateUTC, DateTimeKind.Utc);
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
      return string.Format("AUPAppointmentInfo({0}, {1})", this.GetAppointmentInfoText(), this.TeamStatusText);
    }
    #endregion

    #region IExtensibleDataObject Members

    public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

    #endregion

    #region Compare and Equality

    public bool DataEquals(AUPAppointmentInfo a_other)
    {
      if (a_other == null)
      {
        return false;
      }
      // The same reference counts as equal without comparing any fields.
      if (a_other == this)
      {
        return true;
      }
      // The comparison goes through the typed getters, so a missing key equals its default; for
      // example, no STATUS_FLAGS entry equals Empty. The modification time, status name and
      // creator key are not compared.
      return
        StatusGuid == a_other.StatusGuid
        && StatuIcon == a_other.StatuIcon
        && StatusFlags == a_other.StatusFlags
        //   The following checks are needed since appointments can be created by different users while
        //   the status flag value of both is the same.
        && string.Equals(m_language, a_other.m_language)
        && string.Equals(this.TeamStatusText, a_other.TeamStatusText)
        && string.Equals(this.CompanyStatusText, a_other.CompanyStatusText)
        && Period.StartTime == a_other.Period.StartTime
        && Period.EndTime == a_other.Period.EndTime;
    }

    public static bool DataEquals(AUPAppointmentInfo a_obj1, AUPAppointmentInfo a_obj2)
    {
      // Two nulls are equal, and a null and a non-null are not.
      if (a_obj1 == null)
      {
        return a_obj2 == null;
      }
      return a_obj1.DataEquals(a_obj2);
    }

    #endregion
  }
}
