using System;
using System.Collections;

namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// The ATTAuxSrvEventsClient class allows a client to receive server side events
  /// regarding status, name and server resources.
  /// </summary>
  /// <remarks>
  /// <para>
  /// To create an instance of ATTAuxSrvEventsClient you can use the CreateEventsClient method of
  /// the ATTConnection therefore you must specify the id of a server for which you request informations.
  /// </para>
  /// </remarks>
  public class ATTAuxSrvEventsClient : IDisposable
  {
    #region ====== Private ==============================================

    private IntCltConnection   m_root;
    private int                m_nEventId;
    /// <summary>
    /// Keyed by registered key. The value is the last ATTAuxSrvEventsData received for that key, or
    /// null until the first change arrives. A registered empty-string key makes FireOnChange accept
    /// changes for any key.
    /// </summary>
    private Hashtable          m_keys = Hashtable.Synchronized(new Hashtable());
    private bool               m_bActive = false;
    private bool               m_bBatchMode = false;

    #endregion ====== Private ==============================================
    #region ====== Public events ========================================

    /// <summary>
    /// OnActive, triggerd when the state changes.
    /// </summary>
    public event ATTOnAuxSrvEventsActive    OnActive;

    /// <summary>
    /// OnChange, triggerd when an event has changed.
    /// </summary>
    public event ATTOnAuxSrvEventsChange    OnChange;

    #endregion
    #region ====== Constructor/Destructor ===============================

    /// <summary>
    /// This method should not be used directly, use the CreateEventsClient()
    /// method instead.
    /// </summary>
    /// <param name="a_root">The root connection object</param>
    internal ATTAuxSrvEventsClient(IntCltConnection a_root, int a_nEventId)
    {
      m_root     = a_root;
      m_nEventId = a_nEventId;
    }

    /// <summary>
    /// Standard dispose routine.
    /// </summary>
    ~ATTAuxSrvEventsClient()
    {
      Dispose(false);
    }

    /// <summary>
    /// Standard dispose routine.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Overload to the standard dispose routine.
    /// </summary>
    /// <param name="a_disposing">Overload to call the standard dispose routine.</param>
    private void        Dispose(bool a_disposing)
    {
      if (!m_disposed)
      {
        // Set before unregistering, so repeated Dispose calls, or the finalizer after a failed
        // Dispose, return at once.
        m_disposed = true;

        // Exceptions are swallowed because this also runs on the finalizer thread, where an
        // escaping exception ends the process.
        try
        {
          if (m_keys.Count > 0)
            UnregisterAll();
        }
        catch {}
      }
    }

    private bool        m_disposed = false;

    /// <summary>
    /// Creates a new instance of an ATTAuxSrvEventsClient object.
    /// </summary>
    /// <param name="a_connection">You must specify an open connection object.</param>
    /// <param name="a_nEventId">You must specify the event id of the events server you wish to monitor.</param>
    /// <returns>a new instance of an ATTAuxSrvEventsClient object</returns>
    public static ATTAuxSrvEventsClient Create(IATTConnection a_connection, int a_nEventId)
    {
      IntCltConnection con = a_connection as IntCltConnection;
      if (con == null)
        throw new System.ArgumentNullException("a_connection");

      return con.AuxSrv_CreateEventsClient(a_nEventId);
    }

    #endregion ====== Constructor/Destructor ===============================
    #region ====== Public ===============================================

    /// <summary>
    /// Returns the associated event id for the AuxSrv.
    /// </summary>
    public int      EventId
    {
      get { return m_nEventId; }
    }

    /// <summary>
    /// Puts the client in batch mode, where register and unregister events are
    /// send to the server in a combined way.
    /// </summary>
    /// <returns>true if the batch mode is started.</returns>
    public bool     StartBatch()
    {
      // A nested StartBatch returns false and does not open a second batch on the connection.
      if (!m_bBatchMode)
      {
        m_bBatchMode = true;
        m_root.AuxSrv_StartBatchClient();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Ends the batch mode.
    /// </summary>
    /// <returns>true if the batch is ended.</returns>
    public bool     EndBatch()
    {
      if (m_bBatchMode)
      {
        // Cleared before the connection call, so the client leaves batch mode even if that call
        // throws.
        m_bBatchMode = false;
        return m_root.AuxSrv_EndBatchClient();
      }
      return false;
    }


    /// <summary>
    /// Returns an ArrayList containing all registered keys.
    /// </summary>
    public ArrayList    Keys
    {
      get
      {
        lock (m_keys.SyncRoot)
          return new ArrayList(m_keys.Keys);
      }
    }

    /// <summary>
    /// Checks, if the specified key is registered.
    /// </summary>
    /// <param name="a_key">Key to check.</param>
    public bool     ContainsKey(string a_key)
    {
      lock (m_keys.SyncRoot)
        return m_keys.Contains(a_key);
    }

    /// <summary>
    /// Returns the change data set embodied in an ATTAuxSrvEventData object.
    /// </summary>
    /// <param name="a_key">Key to check.</param>
    /// <returns>null is returned, if the state is not active.</returns>
    public ATTAuxSrvEventsData KeyData(string a_key)
    {
      // Also returns null for an unregistered key, and for a registered key with no change yet.
      if (!Active)
        return null;
      
      return (ATTAuxSrvEventsData)m_keys[a_key];
    }

    /// <summary>
    /// All current changes are returned in an ATTAuxSrvEventDataList collection.
    /// </summary>
    public ATTAuxSrvEventsDataList Data
    {
      get
      {
        if (!Active)
          return null;

        ATTAuxSrvEventsDataList list = new ATTAuxSrvEventsDataList();
        lock (m_keys.SyncRoot)
        {
          foreach (ATTAuxSrvEventsData dat in m_keys.Values)
            list.Add(dat);
        }
        return list;
      }
    }
    
    /// <summary>
    /// Returns true if the client is active.
    /// </summary>
    /// <remarks>
    /// An ATTAuxSrvEventsClient is inactive, when the assigned ATTConnection
    /// is closded or when an ATTAuxSrvEventsServer connection is not presend.
    /// </remarks>
    public bool     Active
    {
      // Also requires the connection, so a dropped connection reads as inactive before Disconnect
      // has run.
      get { return m_bActive && m_root.IsConnected; }
    }

    /// <summary>
    /// Registers the client for the specified keys. Only the registerd keys
    /// are send from the server AuxSrv to the client AuxSrv.
    /// </summary>
    /// <param name="a_keys">List of keys to register.</param>
    public void     Register(string[] a_keys)
    {
      // In batch mode the update is only queued, so a disconnected connection is allowed.
      if (!m_bBatchMode && !m_root.IsConnected)
        throw new ATTException(ResX.Ids_Ex_DisconnectedObj);

      // Only keys not yet registered are sent. Registering ["a","b"] while "a" is known sends
      // ["b"], and an empty list is still sent.
      ArrayList logged = new ArrayList();

      lock (m_keys.SyncRoot)
      {
        foreach (string key in a_keys)
        {
          if (!m_keys.Contains(key))
          {
            m_keys.Add(key, null);
            logged.Add(key);
          }
        }
      }

      // send new keys to the server
      try
      {
        m_root.AuxSrv_UpdateEventsClient(m_nEventId, logged, true, m_bBatchMode, 0);
      }
      catch
      {
        // Undo the local additions so the key table matches what reached the server.
        lock (m_keys.SyncRoot)
        {
          foreach (string key in logged)
            m_keys.Remove(key);
        }
        throw;
      }
    }

    /// <summary>
    /// Unregisters the specified keys.
    /// </summary>
    /// <param name="a_keys">List of keys to unregister.</param>
    public void     Unregister(string[] a_keys)
    {
      ArrayList logged = new ArrayList();

      lock (m_keys.SyncRoot)
      {
        foreach (string key in a_keys)
        {
          if (m_keys.Contains(key))
          {
            m_keys.Remove(key);
            logged.Add(key);
          }
        }
        // When nothing remains registered, null is sent instead of the list, the same value
        // UnregisterAll sends.
        if (m_keys.Count == 0)
          logged = null;
      }

      // When disconnected and not batching, the keys are dropped only locally.
      if (m_bBatchMode || m_root.IsConnected)
        m_root.AuxSrv_UpdateEventsClient(m_nEventId, logged, false, m_bBatchMode, 0);
    }

    /// <summary>
    /// Unregistes all server keys.
    /// </summary>
    public void     UnregisterAll()
    {
      // The Hashtable.Synchronized wrapper locks Clear internally.
      m_keys.Clear();

      if (m_bBatchMode || m_root.IsConnected)
        m_root.AuxSrv_UpdateEventsClient(m_nEventId, null, false, m_bBatchMode, 0);
    }

#endregion ====== Public ===============================================
#region ====== Internal =========================================

    /// <summary>
    /// Fires the OnActive event. Only called from IntCltConnection.
    /// </summary>
    internal void FireOnActive (bool a_bActive)
    {
      // Repeated reports of the same state are dropped, so handlers see only transitions.
      if (a_bActive == m_bActive)
        return;

      m_bActive = a_bActive;

      // Handler exceptions are logged, not passed back to the connection that called in.
      try
      {
        if (OnActive != null)
          OnActive(this, m_bActive);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsClient.FireOnActive",
          "OnActive failed: {0}", e);
      }
    }

    /// <summary>
    /// Handles the disconnect event.
    /// </summary>
    internal void Disconnect ()
    {
      FireOnActive(false);
    }

    /// <summary>
    /// Handles the connect event, client now reregisters the interests.
    /// </summary>
    internal void Connect ()
    {
      try
      {
        // Re-sends every locally known key outside batch mode. Active is not set here; that
        // happens through FireOnActive.
        m_root.AuxSrv_UpdateEventsClient(m_nEventId, Keys, true, false, 0);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsClient.FireOnConnect", e);
      }
    }

    /// <summary>
    /// Fires the OnChange event. Only called from IntCltConnection.
    /// </summary>
    internal void FireOnChange(ATTAuxSrvEventsDataList a_listData)
    {
      try
      {
        lock (m_keys.SyncRoot)
        {
          // c advances only for kept items, because RemoveAt shifts the next item into slot c.
          for (int c=0;c<a_listData.Count;)
          {
            ATTAuxSrvEventsData data = a_listData[c];
            // An unknown key is stored only while "" is registered and the change is not a
            // removal. Otherwise it is taken out of the list and not reported.
            if (!m_keys.Contains(data.Key))
            {
              if ((data.Flags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) == 0 && m_keys.Contains(""))
              {
                m_keys[data.Key] = data;
              }
              else
              {
                a_listData.RemoveAt(c);
                continue;
              }
            }
            // A removal also drops the key from the table, so later changes for it are ignored
            // unless "" is registered.
            if ((data.Flags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) != 0)
            {
              m_keys.Remove(data.Key);
            }
            else if ((data.Flags & (enumAuxSrvFlags.AUXSRVFLAGS_KEYS_CHANGE | enumAuxSrvFlags.AUXSRVFLAGS_KEYS_EVENT)) != 0)
            {
              m_keys[data.Key] = data;
            }
            else
            {
              // Changes with none of RemoveKey, Actual or RefreshKey are neither stored nor
              // reported.
              a_listData.RemoveAt(c);
              continue;
            }
            c++;
          }
        }
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsClient.FireOnChanged", e);
      }

      // The table is updated even while inactive, but handlers run only when active and something
      // is left to report.
      if (!m_bActive || a_listData.Count == 0)
        return;

      try
      {
        if (OnChange != null)
          OnChange(this, a_listData);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsClient.FireOnChanged",
          "OnChanged failed: {0}", e);
      }
    }

#endregion ======= Internal ======================================
  } // ATTAuxSrvEventsClient
} // CALBEREL.Atlas.Telephony
