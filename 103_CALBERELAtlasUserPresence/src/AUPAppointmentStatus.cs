/*
 * Models a configurable appointment status, identified by its StatusGuid, that carries localized
 * names, an icon id, flags, durations, a sort index, team and common status guids and a list of
 * profile dictionaries, together with a collection type for such statuses. Each instance is filled
 * through the long constructor, which Clone also uses; among the scalar settings only Active has a
 * setter, and it works only on instances created as not read-only. Equality and hashing use
 * StatusGuid alone, while CompareActiveContent and CompareNames compare the remaining data. The
 * collection keeps StatusGuids unique on Add, can be frozen with SetReadonly so that its mutating
 * members throw, and can be sorted by Index.
 */
namespace CALBEREL.Atlas.UserPresence {

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Globalization;
  using System.Runtime.Serialization;
  using System.Threading;

  using CALBEREL.Atlas;
  using CALBEREL.Atlas.Model;

  using ServiceModel = System.ServiceModel;


  /// <summary>
  /// Supports both data-contract serialization (the DataMember fields) and binary serialization;
  /// members outside the data contract round-trip through ExtensionData, as IExtensibleDataObject
  /// provides.
  /// </summary>
  [DataContract]
  [Serializable]
  public class AUPAppointmentStatus : ICloneable, IATExtensibleObject<AUPAppointmentStatus>, ServiceModel.IExtensibleObject<AUPAppointmentStatus>, IExtensibleDataObject, INotifyPropertyChanged {

    #region ---Public (Constructors)---

    /// <summary>
    /// Delegates to the full constructor with empty team and common status guids and a new, empty
    /// profile list.
    /// </summary>
    public AUPAppointmentStatus(ATGuid a_statusGuid, bool a_deletable, bool a_active, byte a_iconID, AUPStatusFlags a_flags,
      Hashtable a_names, AUPStatusDurations a_durations, int a_index, bool a_readonly)
      : this(a_statusGuid, a_deletable, a_active, a_iconID, a_flags, a_names, a_durations, a_index, a_readonly,
        ATGuid.EmptyGuid(), ATGuid.EmptyGuid(), new List<StringDictionary>()) {
    }

    [DataMember]
    private bool m_active = true;

    [DataMember]
    private int m_index = -1;

    /// <summary>
    /// This field is neither a DataMember nor binary-serialized, and neither serializer runs field
    /// initializers, so after deserialization it starts out null.
    /// </summary>
    [NonSerialized]
    private List<StringDictionary> m_profiles = new List<StringDictionary>();

    /// <summary>
    /// Runs after either serializer has filled the object and replaces the null profile list with
    /// an empty one; without it, Profiles would return null and Clone would throw while enumerating
    /// it.
    /// </summary>
    [OnDeserialized]
    private void OnDeserializedProfiles(StreamingContext a_context) {
      if (m_profiles == null) {
        m_profiles = new List<StringDictionary>();
      }
    }


    [DataMember]
    private bool m_readonly = true;

    [DataMember]
    private ATGuid m_teamStatusGuid = ATGuid.EmptyGuid();

    [DataMember]
    private ATGuid m_commonStatusGuid = ATGuid.EmptyGuid();

    /// <summary>
    /// The names table is copied (shallowly), so later edits to the caller's table do not reach
    /// this status, but the profile list is stored by reference and stays shared with the caller. A
    /// null a_names throws NullReferenceException at the Clone call.
    /// </summary>
    public AUPAppointmentStatus(ATGuid a_statusGuid, bool a_deletable, bool a_active, byte a_iconID, AUPStatusFlags a_flags,
                 Hashtable a_names, AUPStatusDurations a_durations, int a_index, bool a_readonly, ATGuid a_teamStatus,
      ATGuid a_commonStatus, List<StringDictionary> a_profiles) {
      m_statusGuid = a_statusGuid;
      m_deletable = a_deletable;
      m_active = a_active;
      m_iconID = a_iconID;
      m_flags = a_flags;
      m_names = (Hashtable)a_names.Clone();
      m_durations = a_durations;
      m_index = a_index;
      m_readonly = a_readonly;
      m_teamStatusGuid = a_teamStatus;
      m_commonStatusGuid = a_commonStatus;
      m_profiles = a_profiles;
    }

    #endregion


    #region ---Public (Properties)---

    [DataMember]
    private ATGuid m_statusGuid;

    [DataMember]
    private bool m_deletable;

    public ATGuid StatusGuid {
      get { return m_statusGuid; }
    }

    /// <summary>
    /// Looks the name up in three steps: the exact key, then the language part before the first
    /// hyphen, then the "default" key. For example, "de-CH" with only "de" and "default" present
    /// misses the exact key, splits into "de" and "CH", and returns the "de" entry; a null language
    /// becomes the empty-string key.
    /// </summary>
    public string GetName(string a_language = null) {
      if (a_language == null) {
        a_language = string.Empty;
      }

      //Try to get name for given a_language.
      if (m_names.ContainsKey(a_language)) {
        return m_names[a_language].ToString();
      }

      //Try to get name for a_language without regional info.
      string[] langElems = a_language.Split(new char[] { '-' });
      if (langElems.Length > 1) {
        if (m_names.ContainsKey(langElems[0])) {
          return m_names[langElems[0]].ToString();
        }
      }

      //Fallback: get default.
      if (m_names.ContainsKey("default")) {
        return m_names["default"].ToString();
      }

      // Returned when no key matched, including when the table is empty.
      return "?";
    }

    /// <summary>
    /// Passes only the two-letter language code, so from this overload a region-specific key such
    /// as "de-CH" is never matched exactly; a null culture ends at the empty-string key and then
    /// "default".
    /// </summary>
    public string GetName(CultureInfo a_language) {
      if (a_language != null) {
        return GetName(a_language.TwoLetterISOLanguageName);
      } else {
        return GetName((string)null);
      }
    }

    /// <summary>
    /// Resolved against the calling thread's UI culture, so two threads can read different names
    /// from the same status.
    /// </summary>
    public string Name {
      get { return GetName(Thread.CurrentThread.CurrentUICulture); }
    }

    [DataMember]
    private Hashtable m_names;

    /// <summary>
    /// Returns a shallow copy, so adding or removing entries in the result does not change this
    /// status.
    /// </summary>
    public Hashtable Names {
      get { return m_names.Clone() as Hashtable; }
    }


    [DataMember]
    private AUPStatusFlags m_flags;

    public AUPStatusFlags Flags {
      get { return m_flags; }
    }

    [DataMember]
    private byte m_iconID;
    public byte IconId {
      get { return m_iconID; }
    }

    /// <summary>
    /// Cache for Icon; it is null until the first read and is not serialized, so it is recomputed
    /// after deserialization.
    /// </summary>
    [NonSerialized]
    private System.Nullable<AUPStatusIcon> m_icon;

    /// <summary>
    /// Maps the icon ids 2, 6, 5 and 7 to the four icons listed; every other byte, including 0,
    /// yields Offline.
    /// </summary>
    private AUPStatusIcon ConvertIcon(byte a_id) {
      switch (a_id) {
        case 2:
          return AUPStatusIcon.Online;
        case 6:
          return AUPStatusIcon.Away;
        case 5:
          return AUPStatusIcon.DoNotDisturb;
        case 7:
          return AUPStatusIcon.Busy;
        default:
          return AUPStatusIcon.Offline;
      }
    }

    /// <summary>
    /// Computed once and cached; m_iconID is assigned only in the constructor, so the cached value
    /// does not go stale.
    /// </summary>
    public AUPStatusIcon Icon {
      get {
        if (!m_icon.HasValue) {
          m_icon = ConvertIcon(IconId);
        }
        return m_icon.Value;
      }
    }

    public bool Active {
      get { return m_active; }
      // A read-only status refuses any change, and a status flagged DefaultSignedOff or
      // DefaultSignedOn can never be deactivated; activating a writable status is always allowed.
      // PropertyChanged is not raised here.
      set {
        if (m_readonly) {
          throw new AUPAccessDeniedException(m_statusGuid.ToString());
        }

        if (value == false) {
          if (((m_flags & AUPStatusFlags.DefaultSignedOff) != 0) || ((m_flags & AUPStatusFlags.DefaultSignedOn) != 0)) {
            throw new AUPAccessDeniedException(ResX.Ids_AUPAppointmentStatusModifyDeniedExceptionObj(m_statusGuid));
          }
        }
        m_active = value;
      }
    }


    public bool Deletable {
      get { return m_deletable; }
    }

    [DataMember]
    private AUPStatusDurations m_durations;

    public AUPStatusDurations Durations {
      get { return m_durations; }
    }

    public int Index {
      get { return m_index; }
    }

    public ATGuid TeamStatusGuid {
      get { return m_teamStatusGuid; }
    }

    public ATGuid CommonStatusGuid {
      get { return m_commonStatusGuid; }
    }

    /// <summary>
    /// Returns the live list, so changes through it affect this status and whatever list was passed
    /// to the constructor.
    /// </summary>
    public List<StringDictionary> Profiles {
      get { return m_profiles; }
    }

    /// <summary>
    /// Compares every setting except names and profiles; CompareNames covers the names. Unlike
    /// Equals, two statuses with the same guid but different flags or index compare as different
    /// here.
    /// </summary>
    public bool CompareActiveContent(object a_other) {
      AUPAppointmentStatus x = a_other as AUPAppointmentStatus;
      if (x == null) {
        return false;
      }

      if (!(m_statusGuid == x.StatusGuid)) {
        return false;
      }

      if (m_deletable != x.Deletable) {
        return false;
      }

      if (m_active != x.Active) {
        return false;
      }

      if (m_iconID != x.IconId) {
        return false;
      }

      if (m_flags != x.Flags) {
        return false;
      }

      if (m_durations != x.Durations) {
        return false;
      }

      if (m_index != x.Index) {
        return false;
      }

      if (!(m_teamStatusGuid == x.TeamStatusGuid)) {
        return false;
      }

      if (!(m_commonStatusGuid == x.CommonStatusGuid)) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Equal counts plus the one-way key check are enough because Hashtable keys are unique. Texts
    /// are compared with string.Compare, which is culture-sensitive and case-sensitive, and the
    /// foreach cast throws InvalidCastException if a key is not a string.
    /// </summary>
    public bool CompareNames(object a_other) {
      AUPAppointmentStatus x = a_other as AUPAppointmentStatus;
      if (x == null) {
        return false;
      }

      if (m_names.Count != x.m_names.Count) {
        return false;
      }

      foreach (string key in m_names.Keys) {
        if (!x.m_names.ContainsKey(key)) {
          return false;
        }
        if (string.Compare(m_names[key].ToString(), x.m_names[key].ToString()) != 0) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Safe to call with null, which yields a placeholder instead of throwing.
    /// </summary>
    public static string GetName(AUPAppointmentStatus a_status) {
      if (a_status == null) {
        return "Unknown<null>";
      }
      return a_status.Name;
    }

    /// <summary>
    /// Uses the name for language key "de", falling back as GetName does.
    /// </summary>
    public override string ToString() {
      return string.Format("AUPAppointmentStatus({0}, {1}, Id:{2}, idx:{3}, {4}, active:{5}, {6})",
        StatusGuid, GetName("de"), IconId, Index, Flags, Active, Durations);
    }

    /// <summary>
    /// Identity is the StatusGuid alone, matching GetHashCode; the collection's IndexOf, Contains
    /// and Remove rely on this, so another instance with the same guid counts as the same entry.
    /// </summary>
    public override bool Equals(object obj) {
      AUPAppointmentStatus x = obj as AUPAppointmentStatus;
      if (x == null) {
        return false;
      }

      return x.StatusGuid == StatusGuid;
    }

    public override int GetHashCode() {
      return StatusGuid.GetHashCode();
    }

    object ICloneable.Clone() {
      return Clone();
    }

    /// <summary>
    /// Keeps this instance's read-only state.
    /// </summary>
    public AUPAppointmentStatus Clone() {
      return Clone(m_readonly);
    }

    /// <summary>
    /// Each profile dictionary is copied into a new StringDictionary, so the clone's profiles are
    /// independent. Extensions, PropertyChanged subscribers, ExtensionData and the icon cache are
    /// not carried over.
    /// </summary>
    public AUPAppointmentStatus Clone(bool a_readonly) {
      List<StringDictionary> _profiles = new List<StringDictionary>();
      foreach (StringDictionary a_profile in Profiles) {
        StringDictionary _prof = new StringDictionary();
        foreach (string _key in a_profile.Keys) {
          _prof.Add(_key, a_profile[_key]);
        }
        _profiles.Add(_prof);
      }
      AUPAppointmentStatus _status = new AUPAppointmentStatus(m_statusGuid, m_deletable, m_active, m_iconID,
        m_flags, (Hashtable)m_names.Clone(), m_durations, m_index, a_readonly, m_teamStatusGuid, m_commonStatusGuid, _profiles
      );
      return _status;
    }

    #endregion --- Public (Properties) ---


    #region ---Public (Extensions)---

    [NonSerialized]
    private ServiceModel.IExtensionCollection<AUPAppointmentStatus> m_extensions;

    /// <summary>
    /// Lazily creates the collection; if two threads race, each may build one, but CompareExchange
    /// keeps only the first stored, and both return that instance.
    /// </summary>
    public ServiceModel.IExtensionCollection<AUPAppointmentStatus> Extensions {
      get {
        if (m_extensions == null) {
          Interlocked.CompareExchange<ServiceModel.IExtensionCollection<AUPAppointmentStatus>>(ref m_extensions,
            new ServiceModel.ExtensionCollection<AUPAppointmentStatus>(this), null);
        }
        return m_extensions;
      }
    }

    /// <summary>
    /// Checks the field directly so that asking does not create the collection.
    /// </summary>
    public bool HasExtensions {
      get { return m_extensions != null && m_extensions.Count > 0; }
    }

    public void ClearExtensions() {
      if (m_extensions != null) {
        m_extensions.Clear();
      }
    }

    public ExtensionDataObject ExtensionData {
      get;
      set;
    }

    /// <summary>
    /// Any exception thrown while raising the event is discarded, so callers never see a failing
    /// handler.
    /// </summary>
    internal void OnPropertyChanged(string a_name) {
      try {
        ATCSServices.SaveInvoke(PropertyChanged, this, new PropertyChangedEventArgs(a_name));
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Keeps event subscribers out of binary serialization.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }


  /// <summary>
  /// A typed list of statuses built on CollectionBase, with an optional frozen state enforced by
  /// its own mutating members.
  /// </summary>
  [CollectionDataContract]
  [Serializable]
  public class AUPAppointmentStatusCollection : CollectionBase, ICloneable, IExtensibleDataObject {
    #region ---Public (Constructors)---
    /// <summary>
    /// Constructor
    /// </summary>
    public AUPAppointmentStatusCollection() {
      IsReadonly = false;
    }

    /// <summary>
    /// Set to true only by SetReadonly and never reset; both Clone overloads return new, writable
    /// collections.
    /// </summary>
    public bool IsReadonly {
      get;
      private set;
    }

    static public void SetReadonly(AUPAppointmentStatusCollection a_this) {
      a_this.IsReadonly = true;
    }

    /// <summary>
    /// Copy Constructor
    /// </summary>
    public AUPAppointmentStatusCollection(ICollection a_other, bool a_clone, bool a_filterActive) {
      // Items that are not statuses are skipped, and inactive ones are skipped when a_filterActive
      // is set; cloned items keep their own read-only flag. Items go through Add, so a source
      // holding two entries with the same StatusGuid throws ArgumentException.
      IsReadonly = false;
      IEnumerator _enum = a_other.GetEnumerator();

      while (_enum.MoveNext()) {
        AUPAppointmentStatus _status = _enum.Current as AUPAppointmentStatus;
        if (_status != null) {
          if (!a_filterActive || _status.Active) {
            if (a_clone)
              this.Add(_status.Clone());
            else
              this.Add(_status);
          }
        }
      }
    }
    #endregion


    #region ---Public (Properties)---
    /// <summary>
    /// Indexer
    /// </summary>
    public AUPAppointmentStatus this[int a_index] {
      get {
        // An index outside the list throws ArgumentOutOfRangeException.
        return this.List[a_index] as AUPAppointmentStatus;
      }
      set {
        if (value == null) {
          throw new System.ArgumentNullException();
        } else if (IsReadonly) {
          throw new System.InvalidOperationException("readonly");
        } else {
          // Unlike Add, no duplicate-StatusGuid check is made when replacing an entry.
          this.List[a_index] = value;
        }
      }
    }

    /// <summary>
    /// Get AUPAppointmentStatus by its StatusGuid
    /// </summary>
    public AUPAppointmentStatus this[ATGuid a_guidStatus] {
      get {
        // Linear scan that returns the first match, or null when no status has that guid.
        for (int i = 0; i < this.List.Count; i++) {
          AUPAppointmentStatus _retVal = this.List[i] as AUPAppointmentStatus;
          if (_retVal != null) {
            if (_retVal.StatusGuid == a_guidStatus) {
              return _retVal;
            }
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Number of aupappointmentstatus configurations in the collection
    /// </summary>
    public new int Count {
      get { return this.List.Count; }
    }

    /// <summary>
    /// Max. number of aupappointmentstatus configurations
    /// </summary>
    public new int Capacity {
      get {
        return base.Capacity;
      }
      set {
        if (IsReadonly) {
          throw new System.InvalidOperationException("readonly");
        } else {
          base.Capacity = value;
        }
      }
    }

    /// <summary>
    /// Removes the specified aupappointmentstatus
    /// </summary>
    /// <param name="index">Index of the aupappointmentstatus.</param>
    public new void RemoveAt(int index) {
      // These `new` members hide the base ones only when called through this type; a call through
      // a CollectionBase or IList reference runs the base member without the read-only check.
      if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      } else {
        base.RemoveAt(index);
      }
    }

    /// <summary>
    /// Appends a specific aupappointmentstatus to the end of the list.
    /// </summary>
    /// <param name="value">The aupappointmentstatus to be added.</param>
    /// <returns>The index of the added aupappointmentstatus.</returns>
    public int Add(AUPAppointmentStatus value) {
      if (value == null) {
        throw new System.ArgumentNullException();
      } else if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      } else {
        // Each Add scans the whole list for a duplicate guid, so adding n statuses costs on the
        // order of n squared comparisons.
        for (int i = 0; i < this.List.Count; i++) {
          AUPAppointmentStatus _appointmentStatus = this.List[i] as AUPAppointmentStatus;
          if (_appointmentStatus != null) {
            if (_appointmentStatus.StatusGuid == value.StatusGuid) {
              throw new ArgumentException(ResX.Ids_ObjectGuidIsNotUnique(value.StatusGuid), "value");
            }
          }
        }
        return this.List.Add(value);
      }
    }

    /// <summary>
    /// Removes all aupappointmentstatuses from the list.
    /// </summary>
    public new void Clear() {
      if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      } else {
        this.List.Clear();
      }
    }

    /// <summary>
    /// Returns the index of a specified aupappointmentstatus in the list.
    /// </summary>
    public int IndexOf(AUPAppointmentStatus value) {
      // Matches by Equals, that is by StatusGuid; Contains and Remove behave the same way.
      return this.List.IndexOf(value);
    }

    /// <summary>
    /// Inserts a specified aupappointmentstatus into the list at a specified index.
    /// </summary>
    /// <param name="index">Index of the aupappointmentstatus.</param>
    /// <param name="value">The aupappointmentstatus to be inserted.</param>
    public void Insert(int index, AUPAppointmentStatus value) {
      if (value == null) {
        throw new System.ArgumentNullException();
      } else if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      } else {
        // Like the setter, Insert does not check for a duplicate StatusGuid.
        this.List.Insert(index, value);
      }
    }

    /// <summary>
    /// Removes a specified aupappointmentstatus from the list.
    /// </summary>
    /// <param name="value">The aupappointmentstatus to be removed.</param>
    public void Remove(AUPAppointmentStatus value) {
      if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      } else {
        this.List.Remove(value);
      }
    }

    /// <summary>
    /// Returns <c>true</c> if the list contains a specified aupappointmentstatus.
    /// </summary>
    /// <param name="value">The aupappointmentstatus.</param>
    public bool Contains(AUPAppointmentStatus value) {
      return this.List.Contains(value);
    }

    /// <summary>
    /// Gets an object that can be used to synchronize access to the AUPAppointmentStatusCollection.
    /// </summary>
    public object SyncRoot {
      get { return this.InnerList.SyncRoot; }
    }

    public ExtensionDataObject ExtensionData {
      get;
      set;
    }
    #endregion


    #region ---Public (Methods)---

    /// <summary>
    /// Orders statuses by Index; nulls sort before any status in both directions, since the null
    /// checks come before the direction test.
    /// </summary>
    private class AUPAppointmentStatusComparer : IComparer {
      private bool m_ascending;

      public AUPAppointmentStatusComparer(bool a_ascending) {
        m_ascending = a_ascending;
      }

      public int Compare(object x, object y) {
        AUPAppointmentStatus a = x as AUPAppointmentStatus;
        AUPAppointmentStatus b = y as AUPAppointmentStatus;
        if (a == null && b == null) {
          return 0;
        } else if (a == null && b != null) {
          return -1;
        } else if (a != null && b == null) {
          return 1;
        } else {
          if (m_ascending) {
            return a.Index.CompareTo(b.Index);
          } else {
            return b.Index.CompareTo(a.Index);
          }
        }
      }
    }

    public void SortIndex(bool a_ascending) {
      if (IsReadonly) {
        throw new System.InvalidOperationException("readonly");
      }

      // ArrayList.Sort is not stable, so statuses with equal Index values may change their
      // relative order.
      this.InnerList.Sort(new AUPAppointmentStatusComparer(a_ascending));
    }

    /// <summary>
    /// Ensures that only AUPAppointmentStatus objects are stored.
    /// </summary>
    /// <param name="value"></param>
    protected override void OnValidate(object value) {
      // CollectionBase calls this before every insert or replacement made through List; null fails
      // the type test too, so nulls are rejected as well.
      if (!(value is AUPAppointmentStatus)) {
        throw new ArgumentException(ResX.Ids_ValueTypeIsNotValid("AUPAppointmentStatus"), "value");
      }
    }

    /// <summary>
    /// The guids come back in list order; with a_filterActive only the active statuses are
    /// included.
    /// </summary>
    public ATGuidCollection GetGuids(bool a_filterActive) {
      ATGuidCollection _guids = new ATGuidCollection();
      foreach (AUPAppointmentStatus _status in this) {
        if (!a_filterActive || _status.Active) {
          _guids.Add(_status.StatusGuid);
        }
      }
      return _guids;
    }

    /// <summary>
    /// Clone
    /// </summary>
    public AUPAppointmentStatusCollection Clone() {
      // Each status keeps its own read-only flag, and the new collection is writable whatever the
      // source was.
      AUPAppointmentStatusCollection coll = new AUPAppointmentStatusCollection();
      foreach (AUPAppointmentStatus _status in this) {
        coll.Add(_status.Clone());
      }
      return coll;
    }

    /// <summary>
    /// Clone
    /// </summary>
    public AUPAppointmentStatusCollection Clone(bool a_readonly) {
      // a_readonly applies to each cloned status, not to the returned collection.
      AUPAppointmentStatusCollection coll = new AUPAppointmentStatusCollection();
      foreach (AUPAppointmentStatus _status in this) {
        coll.Add(_status.Clone(a_readonly));
      }
      return coll;
    }

    object ICloneable.Clone() {
      return Clone();
    }

    #endregion
  }
}
