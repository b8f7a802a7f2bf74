using System;
using System.Collections;

namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// This class allows a application to provide information to one or many
  /// connected ATTAuxSrvEventsClient objects.
  /// </summary>
  /// <remarks>
  /// <para>
  /// To create an instance of ATTAuxSrvEventsServer you can use the CreateEventsServer method of
  /// the ATTConnection.
  /// </para>
  /// If you wish to batch multiple
  /// server status and data changes for faster updates, you can use the method StartBatch and EndBatch.
  /// </remarks>
  public class ATTAuxSrvEventsServer : IDisposable
  {
    #region ====== Private ========================================
    #region ====== Data ====

    IntCltConnection        m_root;
    int                     m_nEventId;
    /// <summary>
    /// Keys registered by clients. The value is the last data for the key, or the placeholder from
    /// FireOnRegister. A registered "" lets FireChange accept any key.
    /// </summary>
    Hashtable               m_keys = Hashtable.Synchronized(new Hashtable());
    bool                    m_bActive = false;
    bool                    m_bBatchMode = false;

    #endregion ====== Data ====
    #region ====== autoBatch ====

    /// <summary>
    /// Also the lock object returned by SyncBatch. With AutoReset false it fires once per Start.
    /// </summary>
    private readonly System.Timers.Timer m_autoTimer = new System.Timers.Timer();

    #endregion ====== autoBatch ====
    #region ====== localBatch ====

    /// <summary>
    /// Non-null only in local batch mode. Changes are then buffered here per key and sent as one
    /// list by EndBatch, instead of batching on the connection.
    /// </summary>
    private ATTAuxSrvEventsDataList      m_localBatchData = null;
    private IATTAuxSrvEventsBatchDataMerge m_localBatchDataMerge = null;

    #endregion ====== localBatch ====

#endregion ====== Private ========================================
    #region ====== Public events ==================================

    /// <summary>
    /// OnRegister, triggerd when that state changes.
    /// </summary>
    public event ATTOnAuxSrvEventsRegister   OnRegister;

    #endregion
    #region ====== Constructor/Destructor ===============================

    /// <summary>
    /// This method should not be used directly, use the CreateEventsServer()
    /// method instead.
    /// </summary>
    /// <param name="a_root">The root connection object</param>
    /// <param name="a_nEventId">The server event id</param>
    /// <param name="a_bLocalBatchMode">If true, all batch events are sent to the
    /// server one by one.</param>
    internal ATTAuxSrvEventsServer(IntCltConnection a_root, int a_nEventId
                                  , bool a_bLocalBatchMode)
    {
      m_root     = a_root;
      m_nEventId = a_nEventId;
      m_autoTimer.Elapsed += new System.Timers.ElapsedEventHandler (EvtOnAutoTimer);
      m_autoTimer.AutoReset = false;

      if (a_bLocalBatchMode)
        m_localBatchData = new ATTAuxSrvEventsDataList();
    }

    /// <summary>
    /// Standard dispose routine.
    /// </summary>
    ~ATTAuxSrvEventsServer()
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
        m_disposed = true;

        try
        {
          // Deactivating tells the connection that this server is gone. Errors are swallowed
          // because this may run on the finalizer thread.
          if (m_bActive)
            Active = false;

          if (m_autoTimer != null)
            m_autoTimer.Dispose();
        }
        catch {}
      }
    }

    private bool        m_disposed = false;

    /// <summary>
    /// Creates a new instance of an ATTAuxSrvEventsServer object.
    /// </summary>
    /// <param name="a_connection">You must specify an open connection object.</param>
    /// <param name="a_nEventId">You must specify the event id of your events server.</param>
    /// <returns>a new instance of an ATTAuxSrvEventsServer object</returns>
    public static ATTAuxSrvEventsServer Create(IATTConnection a_connection, int a_nEventId)
    {
      IntCltConnection con = a_connection as IntCltConnection;
      if (con == null)
        throw new System.ArgumentNullException("a_connection");

      return con.AuxSrv_CreateEventsServer(a_nEventId, false);
    }
    
    /// <summary>
    /// Creates a new instance of an ATTAuxSrvEventsServer object.
    /// </summary>
    /// <param name="a_connection">You must specify an open connection object.</param>
    /// <param name="a_nEventId">You must specify the event id of your events server.</param>
    /// <param name="a_bLocalBatchMode">If true, all batched events are sent 
    /// for a client one by one.</param>
    /// <returns>a new instance of an ATTAuxSrvEventsServer object</returns>
    public static ATTAuxSrvEventsServer Create(IATTConnection a_connection, int a_nEventId, bool a_bLocalBatchMode)
    {
      IntCltConnection con = a_connection as IntCltConnection;
      if (con == null)
        throw new System.ArgumentNullException("a_connection");

      return con.AuxSrv_CreateEventsServer(a_nEventId, a_bLocalBatchMode);
    }
    
    /// <summary>
    /// Creates a new instance of an ATTAuxSrvEventsServer object.
    /// </summary>
    /// <param name="a_connection">You must specify an open connection object.</param>
    /// <param name="a_nEventId">You must specify the event id of your events server.</param>
    /// <param name="a_bLocalBatchMode">If true, all batched events are sent 
    /// for a client one by one.</param>
    /// <param name="a_batchDataMerge">Allows batch data for key to merge the values</param>
    /// <returns>a new instance of an ATTAuxSrvEventsServer object</returns>
    public static ATTAuxSrvEventsServer Create(IATTConnection a_connection, int a_nEventId, bool a_bLocalBatchMode, IATTAuxSrvEventsBatchDataMerge a_batchDataMerge)
    {
      IntCltConnection con = a_connection as IntCltConnection;
      if (con == null)
        throw new System.ArgumentNullException("a_connection");

      // The merge object is only consulted when changes are buffered locally.
      if (a_batchDataMerge !=null && !a_bLocalBatchMode)
        throw new System.ArgumentException ("a_batchDataMerge only if a_bLocalBatchMode=true");

      ATTAuxSrvEventsServer obj = con.AuxSrv_CreateEventsServer(a_nEventId, a_bLocalBatchMode);
      obj.m_localBatchDataMerge = a_batchDataMerge;
      return obj;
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
    /// Is the local batch mode active, i.e. the StartBatch method was called.
    /// </summary>
    public bool     BatchActive
    {
      get
      {
        lock (SyncBatch) // lock required for stable call of FireChange
          return m_bBatchMode;
      }
    }

    /// <summary>
    /// Returns true if the batch mode is active, either locally or on the connection.
    /// </summary>
    public bool     GlobalBatchActive
    {
      get
      {
        // In local mode the connection's batch state is not consulted.
        if (m_localBatchData != null)
          return BatchActive;
        return m_root.AuxSrv_BatchServer;
      }
    }

    /// <summary>
    /// Starts the batch mode for the given server. If you use this method you
    /// have to call EndBatch() to send the data to the client.
    /// </summary>
    /// <remarks>
    /// Multiple threads which call StartBatch() and EndBatch() results in undefined
    /// behaviour. If you use batch mode, you have to use a sync object to use
    /// the batch mode from a single thread only at a time.
    /// </remarks>
    public void     StartBatch()
    {
      lock (SyncBatch)
      {
        // Stops a pending timed EndBatch so it cannot close this explicitly started batch.
        m_autoTimer.Stop();
      
        if (!m_bBatchMode)
        {
          m_bBatchMode = true;
          if (m_localBatchData == null)
            m_root.AuxSrv_StartBatchServer();
        }
      }
    }

    /// <summary>
    /// Used to provide thread safe access during batch mode.
    /// </summary>
    public object     SyncBatch
    {
      // The timer doubles as the lock for batch and active state. The timer callback takes it too,
      // through EndBatch.
      get { return m_autoTimer; }
    }

    /// <summary>
    /// Same a normal start batch, but data is buffered for a_autoEndBatch milliseconds
    /// and are sent automatically.
    /// </summary>
    /// <param name="a_autoEndBatch"></param>
    /// <param name="a_bRestart">If true, the timer is restarted with a_autoEndBatch, otherwise, the timer is not changed.</param>
    public void     StartBatch(TimeSpan a_autoEndBatch, bool a_bRestart)
    {
      lock (SyncBatch)
      {
        // Without restart, a running timer keeps its deadline. Calls at t=0 and t=50 ms with 100
        // ms still send at t=100.
        if (a_bRestart)
          m_autoTimer.Stop();
        
        if (!m_bBatchMode)
        {
          m_bBatchMode = true;
          if (m_localBatchData == null)
            m_root.AuxSrv_StartBatchServer();
        }

        if (a_bRestart || !m_autoTimer.Enabled)
        {
          // System.Timers.Timer rejects a zero or negative interval.
          m_autoTimer.Interval= a_autoEndBatch.TotalMilliseconds;
          m_autoTimer.Start();
        }
      }
    }


    /// <summary>
    /// Ends the batch mode and send the changes to the client.
    /// </summary>
    public bool     EndBatch()
    {
      lock (SyncBatch)
      {
        if (m_bBatchMode)
        {
          if (m_localBatchData != null)
          {
            // While inactive, batch mode and the buffered data are kept and false is returned, so
            // a later EndBatch can still send them.
            if (Active) // all events are sent and batched locally, no need to send an empty batch 
            {
              m_bBatchMode = false;
              ATTAuxSrvEventsDataList list = null;
              // Taken under the key lock because FireChange fills m_localBatchData under the same
              // lock.
              lock (m_keys.SyncRoot)
              {
                list = m_localBatchData.CloneAndReset();
                m_localBatchData.Clear();
              }
              // The whole buffer goes out as a single unbatched call, outside the key lock.
              m_root.AuxSrv_FireEvents(m_nEventId, list, false);
              return true;
            }
          }
          else
          {
            // Cleared before the connection call, so the server leaves batch mode even if that
            // call throws.
            m_bBatchMode = false;
            return m_root.AuxSrv_EndBatchServer();
          }
        }
        return false;
      }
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
    /// Returns the number of registered keys.
    /// </summary>
    public int          CountKeys
    {
      get
      {
        lock (m_keys.SyncRoot)
          return m_keys.Count;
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
    /// <returns>null is returned, if the key is not registered or removed.</returns>
    public ATTAuxSrvEventsData KeyData(string a_key)
    {
      // Reads need no lock on the synchronized table; an unknown key yields null.
      ATTAuxSrvEventsData dat = (ATTAuxSrvEventsData)m_keys[a_key];
      if (dat != null && (dat.Flags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) != 0)
        return null;
      return dat;
    }

    /// <summary>
    /// All current changes are returned in an ATTAuxSrvEventDataList collection.
    /// </summary>
    public ATTAuxSrvEventsDataList Data
    {
      get
      {

        ATTAuxSrvEventsDataList list = new ATTAuxSrvEventsDataList();
        lock (m_keys.SyncRoot)
        {
          foreach (ATTAuxSrvEventsData dat in m_keys.Values)
            if ((dat.Flags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) == 0)
              list.Add(dat);
        }
        return list;
      }
    }

    /// <summary>
    /// Enables or disables the handling for events.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This value is used by the client to decide when registration tasks
    /// are done on the server.
    /// </para>
    /// </remarks>
    public bool     Active
    {
      get
      {
        lock (SyncBatch) // lock required for stable call of FireChange
          return m_bActive && m_root.IsConnected;
      }

      set
      {
        if (value)
        {
          // Activation first discards all client registrations; they are rebuilt from later
          // FireOnRegister calls.
          bool bBatch = false;
          lock (SyncBatch) // lock required for stable call of FireChange
          {
            m_bActive = false;
            lock (m_keys.SyncRoot)
              m_keys.Clear();
            bBatch = m_bBatchMode;
            if (m_localBatchData != null)
              bBatch = false;
            // Outside connection batch mode a disconnected connection is an error. With connection
            // batching the update is only queued.
            if (!bBatch && !m_root.IsConnected)
              throw new ATTException(ResX.Ids_Ex_DisconnectedObj);
            if (bBatch)
              m_root.AuxSrv_UpdateEventsServer(m_nEventId, true, true);
            
            // Set before the unbatched update below is sent, so FireOnRegister calls arriving
            // after it see an active server.
            m_bActive = true;
          }
          if (!bBatch)
            m_root.AuxSrv_UpdateEventsServer(m_nEventId, true, false);
        }
        else
        {
          bool bBatch = false;
          lock (SyncBatch) // lock required for stable call of FireChange
          {
            m_bActive = false;
            lock (m_keys.SyncRoot)
              m_keys.Clear();
            bBatch = m_bBatchMode;
            if (m_localBatchData != null)
              bBatch = false;
            if (bBatch)
              m_root.AuxSrv_UpdateEventsServer(m_nEventId, false, true);
          }
          // When disconnected, deactivation is local only.
          if (!bBatch && m_root.IsConnected)
            m_root.AuxSrv_UpdateEventsServer(m_nEventId, false, false);
        }
      }
    }

    /// <summary>
    /// Must be called each time, when a state or data is changed.
    /// </summary>
    public void     FireChange(string a_key, enumAuxSrvFlags a_nFlags, object a_data)
    {
      ATTAuxSrvEventsData dat = null;
      bool bBatch = false;
      
      lock (SyncBatch) // lock required for stable call of FireChange
      {
        lock (m_keys.SyncRoot)
        {
          dat = (ATTAuxSrvEventsData)m_keys[a_key];
          // An unknown key is created only while "" is registered, and never for a removal.
          // Otherwise the change is dropped without sending.
          if (dat == null && m_keys.Contains(""))
          {
            if ((a_nFlags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) != 0) 
              return;
            dat = new ATTAuxSrvEventsData(a_key, a_nFlags, a_data);
            m_keys[a_key] = dat;
          }
          else if (dat != null)
          {
            // The key leaves the table, but the change still goes out with RemoveKey set.
            if ((a_nFlags & enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER) != 0)
              m_keys.Remove(a_key);
            dat.Update(a_nFlags, a_data);
          }
          // While inactive the table is updated but nothing is sent or buffered.
          if (dat == null || !Active)
            return;
          // The stored entry loses RefreshKey data here, so that data is sent once. After
          // FireChange("k", RefreshKey, "x") is sent, KeyData("k").Data is null.
          dat = dat.CloneAndReset();
          bBatch = m_bBatchMode;
          if (bBatch)
          {
            if (m_localBatchData != null)
            {
              if (m_localBatchDataMerge !=null)
              {
                try
                {
                  // Merges with the value already buffered for the key; the new flags replace the
                  // old. If the merge throws, the unmerged new value is used.
                  ATTAuxSrvEventsData existing = m_localBatchData.FindData (a_key);
                  if (existing != null)
                  {
                    dat.Update (a_nFlags
                               , m_localBatchDataMerge.MergeKeyData (a_key, existing.Data, a_data));
                  }
                }
                catch {}
              }
              // Replaces any earlier buffered entry for the key, so at most one entry per key is
              // sent.
              m_localBatchData.Add(dat);
            }
            else
              m_root.AuxSrv_FireEvents(m_nEventId, dat, true);
          }
        }
      }
      
      // Unbatched changes are sent after both locks are released.
      if (!bBatch)
      {
        m_root.AuxSrv_FireEvents(m_nEventId, dat, false);
      }
    }

  #endregion ====== Public ===============================================
  #region ====== Internal =========================================

    /// <summary>
    /// Handles the disconnect event.
    /// </summary>
    internal void Disconnect ()
    {
      // Null reports every known key as unregistered and empties the table before the server is
      // marked inactive.
      FireOnRegister (null, false);
      lock (SyncBatch)
      { // Will raise exception on next access
        m_bActive = false;
      }
    }

    /// <summary>
    /// Handles the connect event.
    /// </summary>
    internal void Connect ()
    {
      try
      {
        // Re-announces the server after a reconnect. This also clears the registrations.
        Active = true;
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsServer.FireOnConnect", e);
      }
    }

    /// <summary>
    /// Fires the OnRegister event. Only called from IntCltConnection.
    /// </summary>
    internal void FireOnRegister (ArrayList a_keys, bool a_bRegister)
    {
      try
      {
        lock (m_keys.SyncRoot)
        {
          // Null means unregister everything currently known.
          if (a_keys == null)
          {
            a_keys = new ArrayList(m_keys.Keys);
            m_keys.Clear();
            a_bRegister = false;
          }
          else
          {
            // The caller's list is edited in place so that only keys whose state actually changed
            // remain. Registering [a, b] while a is known leaves [b].
            for (int c=0;c<a_keys.Count;)
            {
              string key = (string)a_keys[c];
              if (a_bRegister)
              {
                if (!m_keys.Contains(key))
                  m_keys[key] = new ATTAuxSrvEventsData(key);
                else
                {
                  a_keys.RemoveAt(c);
                  continue;
                }
              }
              else
              {
                if (m_keys.Contains(key))
                  m_keys.Remove(key);
                else
                {
                  a_keys.RemoveAt(c);
                  continue;
                }
              }
              c++;
            }
          }
        }
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsServer.FireOnRegister", e);
      }
      
      // A client is allways kept registered, the server can use its event to check registered events

      lock (SyncBatch)
      {
        // The table is updated even while inactive, but the handler runs only when active and
        // something changed.
        if (a_keys.Count == 0 || !m_bActive)
          return;
      }

      try
      {
        if (OnRegister != null)
          OnRegister (this, ArrayList.ReadOnly(a_keys), a_bRegister);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsServer.FireOnRegister",
          "OnRegister failed: {0}", e);
      }
    }

    /// <summary>
    /// Called when the autotimer expires.
    /// </summary>
    private void EvtOnAutoTimer(object sender, System.Timers.ElapsedEventArgs e)
    {
      try
      {
        // EndBatch takes SyncBatch, so a concurrent StartBatch or FireChange waits for it.
        m_autoTimer.Enabled = false;
        EndBatch ();
      }
      catch (Exception ex)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.ATTAuxSrvEventsServer.EvtOnAutoTimer", ex);
      }
    }
#endregion ======= Internal ======================================
  } // ATTAuxSrvEventsServer
} // CALBEREL.Atlas.Telephony
