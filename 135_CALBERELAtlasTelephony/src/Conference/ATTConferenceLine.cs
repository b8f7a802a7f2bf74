/*
 * Presents a conference line as an ILineConnection. It opens and closes the line through the
 * telephony client, rebuilds its rooms and their members from each phone snapshot the server
 * sends, and completes pending setup requests when the server reports success or error for them.
 * The snapshot, the room list and the open flag are shared between server callbacks and callers.
 * The room list is guarded by m_lock, and events are raised after the lock is released. Every
 * close path (a requested close, a close reported by the server, or a PBX line change) goes
 * through InternalClose. It empties the rooms, reports each one as idle, resets the snapshot and
 * raises OnLineClose only when the line was open.
 */
namespace CALBEREL.Atlas.Telephony.Conference
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using CALBEREL.Atlas.Log;
  using CALBEREL.Atlas.Telephony.Softphone;

  /// <summary>
  /// The conference line of a virtual line (provider "fs;conference"). Every call of its snapshot
  /// is a conference room, or a member of the room whose handle is the member's related call id.
  /// Rooms are set up and changed with setup requests (ITelephonyClient.SetupConference).
  /// </summary>
  public class ATTConferenceLine : ILineConnection
  {
    private readonly IntCltConnection m_root;
    private readonly IntVirtualLine m_virtualLine;
    private readonly List<ATTConferenceRoom> m_rooms = new List<ATTConferenceRoom>();
    private readonly object m_lock = new object();
    /// <summary>
    /// Replaced with an empty snapshot on close. The state properties read it without the lock.
    /// </summary>
    private PhoneSnapShotClass m_snapShot = new PhoneSnapShotClass();
    /// <summary>
    /// Volatile so IsOpen reads on any thread see the latest write.
    /// </summary>
    private volatile bool m_open;

    internal ATTConferenceLine(IntCltConnection a_root, IntVirtualLine a_virtualLine, ATGuid a_guid, string a_name, string a_provider)
    {
      m_root = a_root;
      m_virtualLine = a_virtualLine;
      Guid = a_guid;
      Name = a_name;
      ProviderInfo = a_provider;
      Address = string.Empty;
    }

    /// <summary>A room was added (set up by the server or found in a snapshot).</summary>
    public event EventHandler<ATEventArg<ATTConferenceRoom>> OnRoomAdd;
    public event EventHandler<ATEventArg<enumServiceChangeReason>> OnLineClose;
    public event EventHandler<ATTConferenceLineEventArgs> OnLineChange;

    internal IATLoggingEx Log => ATTCltRoot.Log;

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while snapshots change the
    /// list.
    /// </summary>
    public IReadOnlyList<ATTConferenceRoom> Rooms { get { lock (m_lock) return m_rooms.ToList(); } }

    #region IATTLineInfo / IATTLineBase
    public string Name { get; private set; }
    public ATGuid Guid { get; private set; }
    public string Address { get; private set; }
    public string ProviderInfo { get; private set; }
    public string GetProviderInfoItem(int a_item)
    {
      // Example: "fs;conference" gives "fs" for 0 and "conference" for 1. Item 2 or -1 gives an
      // empty string.
      var items = (ProviderInfo ?? string.Empty).Split(';');
      return a_item >= 0 && a_item < items.Length ? items[a_item] : string.Empty;
    }
    public ATTLineInfo Info => new ATTLineInfo(Guid, Name, Address, ProviderInfo);
    public string DisplayName => Name;
    public ATTCallNumber AddressNumber => new ATTCallNumber(Address, this);
    public bool IsOpen => m_open;
    /// <summary>
    /// The bits under LS_MASK form the state, and the remaining bits are returned by Flags.
    /// </summary>
    public enumLineStates State => m_snapShot.LineState & enumLineStates.LS_MASK;
    public enumLineStates Flags => m_snapShot.LineState & ~enumLineStates.LS_MASK;
    public bool IsInService => IsOpen && (m_snapShot.LineState & enumLineStates.LSA_INSERVICE) != 0;
    public bool HasServiceStatus => (m_snapShot.LineState & (enumLineStates.LSA_INSERVICE | enumLineStates.LSA_OUTOFSERVICE)) != 0;
    public enumLineFlags LineFlags => default(enumLineFlags);
    public object Tag { get; set; }
    public IATTVirtualLine VirtualLine => m_virtualLine;
    public CnoServiceClass CnoService => null;
    /// <summary>
    /// True as soon as any room exists, whatever state it is in.
    /// </summary>
    public bool HasActiveCalls { get { lock (m_lock) return m_rooms.Count > 0; } }
    #endregion

    #region Open / Close
    public Task OpenAsync(string a_accessCode = null)
    {
      return Task.Run(() =>
      {
        // A denied access or a line that is already open completes the task without an exception.
        if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode) || IsOpen)
          return;
        m_root.ACMonitor(m_virtualLine.Guid);
        // Setting m_open before OpenLine lets a snapshot that arrives during the call pass the
        // IsOpen check. If OpenLine throws, the flag is reset and the exception faults the task.
        m_open = true;
        try
        {
          var filter = enumEventFilter.EVTFLT_DEFAULT_MASK | enumEventFilter.EVTFLT_CHANGE_MASK;
          m_root.TelephonyClient.OpenLine(m_virtualLine.Guid.ToString(), Guid.ToString(), (int)filter, -1, -1, -1, -1, -1, -1, -1, ATTCltRoot.AsyncLineKey);
        }
        catch
        {
          m_open = false;
          throw;
        }
        // LS_UNKNOWN is passed as the old state of the first change event.
        FireLineChange(enumLineStates.LS_UNKNOWN);
      });
    }

    public Task CloseAsync(string a_accessCode = null)
    {
      return Task.Run(() =>
      {
        if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode))
          return;
        try
        {
          // CloseLine is sent only when connected and open, but the local close in finally runs
          // even if CloseLine throws.
          if (m_root.IsConnected && IsOpen)
            m_root.TelephonyClient.CloseLine(m_virtualLine.Guid.ToString(), Guid.ToString());
        }
        finally
        {
          ((ILineConnection)this).InternalClose();
        }
      });
    }

    void ILineConnection.InternalClose(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
    {
      // Captured before the flag is cleared, so a second close raises no OnLineClose.
      bool wasOpen = m_open;
      m_open = false;
      List<ATTConferenceRoom> rooms;
      lock (m_lock)
      {
        rooms = m_rooms.ToList();
        m_rooms.Clear();
      }
      // every room ends with the line
      rooms.ForEach(r => r.FireOnCallChange(enumCallStates.CS_IDLE, enumCallStates.CS_CONNECTED, 0, 0, enumCallChange.CC_STATE, 0, 0));
      // A fresh snapshot makes State, Flags and IsInService read as empty after the close.
      m_snapShot = new PhoneSnapShotClass();
      if (wasOpen)
        ATCSServices.SaveInvoke(OnLineClose, this, () => new ATEventArg<enumServiceChangeReason>(a_nReason));
    }
    #endregion

    #region Setup conference
    /// <summary>
    /// Sends a setup request for the room a_guid (a new room when null); completes with the room
    /// when the server answers the request.
    /// </summary>
    internal IAsyncResult BeginSetupConference(ATTSetupConference a_conference, ATGuid? a_guid, string a_options, AsyncCallback a_callback, object a_state)
    {
      // The null check runs before the operation is created, so it throws to the caller directly.
      if (a_conference == null)
        throw new ArgumentNullException(nameof(a_conference));
      var asyncOp = new AsyncSetupConferenceOperation("SetupConference", a_callback, a_state);
      // For an existing room or member the guid is known now; for a new room it is filled in by
      // FireOnLineSuccess.
      if (a_guid.HasValue)
        asyncOp.Guid = a_guid.Value;
      asyncOp.StartAsync(() => m_root.TelephonyClient.SetupConference(m_virtualLine.Guid.ToString(), Guid.ToString(), a_conference, a_options, asyncOp.AsyncKey));
      return asyncOp;
    }

    internal ATTConferenceRoom EndSetupConferenceRoom(IAsyncResult a_result)
    {
      var asyncOp = AsyncSetupConferenceOperation.ValidateEndFunction("SetupConference", a_result);
      asyncOp.EndInvoke();
      // The room set at success time can be null if no snapshot has brought it yet, so it is
      // looked up again by guid; the result can still be null.
      return asyncOp.Room ?? FindRoom(asyncOp.Guid);
    }

    internal ATTConferenceMember EndSetupConferenceMember(IAsyncResult a_result)
    {
      var asyncOp = AsyncSetupConferenceOperation.ValidateEndFunction("SetupConference", a_result);
      asyncOp.EndInvoke();
      // Searches the members of all rooms for the guid from the answer and returns null when none
      // matches.
      return Rooms.SelectMany(r => r.Members).FirstOrDefault(m => m.Guid == asyncOp.Guid);
    }

    private ATTConferenceRoom FindRoom(ATGuid a_guid)
    {
      lock (m_lock) return m_rooms.FirstOrDefault(r => r.Guid == a_guid);
    }
    #endregion

    #region ILineConnection events
    void ILineConnection.FireOnPhoneSnapshot(int a_nEventIdx, byte[] a_stream)
    {
      // Snapshots arriving while the line is closed are ignored.
      if (!IsOpen)
        return;
      try
      {
        var oldState = m_snapShot.LineState;
        // The snapshot is read in place, so oldState has to be taken first.
        m_snapShot.SerializeIn(Type.Missing, new ManagedIStream(new System.IO.MemoryStream(a_stream)));
        var handles = (int[])m_snapShot.get_Calls(enumSortMode.SORTEMODE_NONE, enumFilterCalls.FC_NONE, enumCallChange.CC_EMPTY);
        var added = new List<ATTConferenceRoom>();
        lock (m_lock)
        {
          // rooms first: calls without a related call
          foreach (int h in handles.Where(h => m_snapShot.GetCallInfo(h, enumCallInfo.CALLINFO_RELATEDCALLID, 0) == 0))
          {
            var room = m_rooms.FirstOrDefault(r => r.Handle == h);
            if (room == null)
            {
              // A room whose guid is missing or unreadable gets a new guid, which then matches no
              // setup request.
              var guid = ATGuid.TryParse(m_snapShot.GetCallInfo<string>(h, enumCallInfo.CALLINFO_GUID, null), out ATGuid g) ? g : ATGuid.NewGuid();
              room = new ATTConferenceRoom(m_root, this, m_snapShot, h, guid);
              m_rooms.Add(room);
              added.Add(room);
            }
            // Runs for existing rooms as well, so each room holds the current handle and snapshot.
            ATTConferenceRoom.SetHandle(room, m_snapShot, h);
          }
          // Second pass: every handle that is not a room is a member of the room whose handle
          // equals its related call id. A member of an unknown room is skipped.
          foreach (int h in handles.Except(m_rooms.Select(r => r.Handle)))
          {
            var room = m_rooms.FirstOrDefault(r => r.Handle == m_snapShot.GetCallInfo(h, enumCallInfo.CALLINFO_RELATEDCALLID, 0));
            var guid = ATGuid.TryParse(m_snapShot.GetCallInfo<string>(h, enumCallInfo.CALLINFO_GUID, null), out ATGuid g) ? g : ATGuid.NewGuid();
            room?.FindOrCreate(m_snapShot, h, guid);
          }
        }
        // Raised after the lock is released, and only for rooms new in this snapshot.
        added.ForEach(r => ATCSServices.SaveInvoke(OnRoomAdd, this, () => new ATEventArg<ATTConferenceRoom>(r)));
        // Every room gets a change event on every snapshot, even when nothing changed, carrying
        // its current state and history.
        foreach (var room in Rooms)
          room.FireOnCallChange(m_snapShot.get_CallState(room.Handle), m_snapShot.get_CallStateHistory(room.Handle),
            m_snapShot.get_CallFlags(room.Handle), m_snapShot.get_CallFlags(room.Handle), enumCallChange.CC_STATE, 0, enumCallInfo.CALLINFO_MASK);
        // OnLineChange is raised only when the line state differs from the one before this
        // snapshot.
        if (oldState != m_snapShot.LineState)
          FireLineChange(oldState);
      }
      catch (Exception ex)
      {
        // Any failure is logged and not passed on to the server callback.
        Log.Fail("CALBEREL.Atlas.Telephony.Conference.ATTConferenceLine.FireOnPhoneSnapshot", ex);
      }
    }

    void ILineConnection.FireOnLineError(enumTelErrors a_nError, string a_sText, string a_sAsyncData)
    {
      // Fails the pending operation named by a_sAsyncData with the error. Unknown async data is
      // ignored.
      ATTCltRoot.GetAsyncOperation(a_sAsyncData)?.SetAsCompleted(AsyncOperation.CreateException(a_nError, a_sText), false, false);
    }

    void ILineConnection.FireOnLineErrorNoKeys(enumTelErrors a_nError, string a_sText, string a_sKey, string a_sConfKey, string a_sAsyncData)
    {
      ((ILineConnection)this).FireOnLineError(a_nError, a_sText, a_sAsyncData);
    }

    /// <summary>
    /// The answer to a setup request: a_sKey is the guid of the room (or member).
    /// </summary>
    void ILineConnection.FireOnLineSuccess(string a_sKey, string a_sConfKey, string a_sAsyncData)
    {
      var asyncOp = ATTCltRoot.GetAsyncOperation(a_sAsyncData);
      // The room is looked up now but may not exist yet; EndSetupConferenceRoom looks again by
      // guid.
      if (asyncOp is AsyncSetupConferenceOperation setup && ATGuid.TryParse(a_sKey, out ATGuid guid))
      {
        setup.Guid = guid;
        setup.Room = FindRoom(guid);
      }
      // Any other operation, or a key that is not a guid, is still completed without a result.
      asyncOp?.SetAsCompleted(null, false, false);
    }

    void ILineConnection.FireOnLineClose(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
    {
      ((ILineConnection)this).InternalClose(a_nError, a_sText, IsOpen ? a_nReason : enumServiceChangeReason.SCR_NONE);
    }

    void ILineConnection.FireOnPBXLineChange(ATGuid a_guidLineNew, enumServiceChangeReason a_nReason)
    {
      ((ILineConnection)this).InternalClose(0, "", a_nReason);
    }

    /// <summary>
    /// Softphone data and capability updates have no effect on a conference line.
    /// </summary>
    void ILineConnection.FireOnSoftphoneData(long a_eventId, ATTSoftphoneData a_data)
    {
    }

    void ILineConnection.UpdateCaps()
    {
    }
    #endregion

    private void FireLineChange(enumLineStates a_oldState)
    {
      // The new state is taken from the current snapshot and the old state as passed in.
      ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTConferenceLineEventArgs(this, m_snapShot.LineState, a_oldState, enumLineChange.LC_STATE, enumFeatures.FEATURE_UNKNOWN));
    }

    public override string ToString()
    {
      return $"ConferenceLine[{Name}]";
    }
  }
}
