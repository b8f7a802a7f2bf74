using System;

namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// ATTAuxSrvEventsData contains the current server data set for a key.
  /// </summary>
  /// <seealso cref="ATTAuxSrvEventsServer"/>
  /// <seealso cref="ATTAuxSrvEventsClient"/>
  public class ATTAuxSrvEventsData : IComparable, ICloneable
  {
    #region ====== Private ========================================

    string            m_key;
    object            m_data;
    enumAuxSrvFlags   m_flags;

    #endregion ====== Private ========================================

    #region ====== Constructor =====================================

    /// <summary>
    /// The key must not be null. It is the identity used by ATTAuxSrvEventsDataList and by the key
    /// tables.
    /// </summary>
    internal ATTAuxSrvEventsData (string a_key, enumAuxSrvFlags a_flags, object a_data)
    {
      if (a_key == null)
        throw new ArgumentNullException("a_key");

      m_key    = a_key;
      m_flags  = a_flags;
      m_data   = a_data;
    }

    /// <summary>
    /// Create a new ATTAuxSrvEventsData object which has no data in it.
    /// </summary>
    /// <param name="a_key"></param>
    internal ATTAuxSrvEventsData (string a_key)
    {
      // Placeholder for a key that is registered but has had no change: flags 0, data null.
      if (a_key == null)
        throw new ArgumentNullException("a_key");

      m_key    = a_key;
      m_data   = null;
      m_flags  = 0;
    }

    /// <summary>
    /// Updates the existing data object.
    /// </summary>
    /// <param name="a_flags"></param>
    /// <param name="a_data"></param>
    internal void Update (enumAuxSrvFlags a_flags, object a_data)
    {
      m_flags   = a_flags;
      m_data    = a_data;
    }

    /// <summary>
    /// Clones the current instance and resets the data.
    /// </summary>
    /// <remarks>
    /// The reset is done only when the instance has the RefreshKey flag.
    /// </remarks>
    /// <returns>Returns the clone.</returns>
    internal ATTAuxSrvEventsData CloneAndReset ()
    {
      // The clone is taken first, so it keeps the data. Only this instance is reset. With
      // RefreshKey and data "x", the clone holds "x" and this instance holds null.
      ATTAuxSrvEventsData clone = Clone();

      if ((m_flags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_EVENT) != 0)
        m_data = null;

      return clone;
    }

    #endregion ====== Constructor =====================================

    #region ====== Properties =====================================

    /// <summary>
    /// Returns the key (object alias) for this data change.
    /// </summary>
    public string     Key
    {
      get { return m_key; }
    }
    
    /// <summary>
    /// Returns the raw change data.
    /// </summary>
    public object     Data
    {
      get { return m_data; }
    }

    /// <summary>
    /// Returns the change types for this data set.
    /// </summary>
    public enumAuxSrvFlags  Flags
    {
      get { return m_flags; }
    }

    #endregion ====== Properties =====================================

    #region ====== IComparable, ICloneable ==============================

    /// <summary>
    /// IComparable interface.
    /// </summary>
    /// <param name="a_other">Other object to compare.</param>
    /// <returns>returns sign (-1,0,1)</returns>
    public int CompareTo(object a_other)
    {
      if (a_other == null)
        return 1;

      ATTAuxSrvEventsData dat = a_other as ATTAuxSrvEventsData;
      if (dat == null) throw new ArgumentNullException("a_other", "ATTAuxSrvEventsData.CompareTo");

      // Orders by key alone, using a culture-sensitive string comparison; flags and data are
      // ignored.
      return m_key.CompareTo(dat.m_key);
    }

    /// <summary>
    /// Clones the object. This interface methos is implemented as "private" to
    /// force other objects to call the typed alternative. 
    /// </summary>
    /// <returns>The cloned object.</returns>
    object ICloneable.Clone()
    {
      // Shallow copy: the clone shares the same Data object.
      return this.MemberwiseClone();
    }

    /// <summary>
    /// Strong typed clone operator.
    /// </summary>
    /// <returns>Returns a cloned object.</returns>
    public ATTAuxSrvEventsData  Clone()
    {
      return ((ICloneable)this).Clone() as ATTAuxSrvEventsData;
    }

    #endregion ====== IComparable, ICloneable ==============================
  } // ATTAuxSrvEventsData
} // CALBEREL.Atlas.Telephony
