/*
 * Holds one virtual line's state and the lines it contains, and routes service notifications to
 * those lines. Init and CreateLine fill the line list, and Deinit or a service deinit empties it
 * through InternalDeinit. The Fire* methods find a line by guid and hand the event on, or add,
 * remove and re-key lines and raise the virtual line's own events. UpdateCaps refreshes name,
 * type, flags and parent from the service and recomputes the cached primary line. The list, the
 * guid index and the primary-line cache are all guarded by locking m_lines.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Softphone;


namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// Class to hold virtual line information.
  /// </summary>
  public partial class IntVirtualLine
  {
    /// <summary>
    /// Connection used for every service call and access check; ThrowValid treats the virtual line
    /// as invalid once this connection no longer contains it.
    /// </summary>
    readonly IntCltConnection m_root;
    readonly ATGuid           m_guid;
    readonly string           m_guidStr;
    string                    m_sName;
    enumVirtualLineType       m_nType;
    enumVirtualLineFlags      m_nFlags;
    ATGuid                    m_guidParent;
    int                       m_nChildIndex;
    bool                      m_bInitialized;
    bool                      m_bOwner;

    /// <summary>
    /// Ordered list of lines; index 0 is the source for the cached primary line. It must stay in
    /// step with m_linesByGuid, and both are changed only under lock(m_lines).
    /// </summary>
    readonly List<ILineConnection> m_lines = new List<ILineConnection>();
    readonly Dictionary<ATGuid, ILineConnection> m_linesByGuid = new Dictionary<ATGuid, ILineConnection>();
    /// <summary>
    /// Cached primary line; null makes the PrimaryLine getter fetch it from the service.
    /// </summary>
    ATTLineInfo m_activePrimaryLine;
    Fmc.ATTFmcDeviceConfig m_fmcConfig;
    Fmc.ATTFmcSipSoftphoneConfig m_fmcSipSoftphoneConfig;
    object m_tag;

    internal IntVirtualLine(IntCltConnection a_root, ATGuid a_guid, string a_sName, enumVirtualLineType a_nType, enumVirtualLineFlags a_nFlags, ATGuid a_guidParent, int a_nChildIndex)
    {
      m_root = a_root;
      m_guid = a_guid; m_guidStr = a_guid.ToString();
      m_sName = a_sName;
      m_nType = a_nType;
      m_nFlags = a_nFlags;
      m_guidParent = a_guidParent;
      m_nChildIndex = a_nChildIndex;
    }

    #region lines

    /// <summary>
    /// Returns a copy, so callers such as InternalDeinit and Find can iterate and call into lines
    /// without holding the lock while events change the list.
    /// </summary>
    List<ILineConnection> Lines
    {
      get
      {
        lock (m_lines)
        {
          return new List<ILineConnection>(m_lines);
        }
      }
    }

    void ClearLines()
    {
      lock (m_lines)
      {
        m_lines.Clear();
        m_linesByGuid.Clear();
      }
    }

    /// <summary>
    /// Re-keys the guid index when a line's guid changes, but only if the old guid still maps to
    /// this same instance; the line keeps its position in m_lines.
    /// </summary>
    internal void ChangeLine(ILineConnection a_line, ATGuid a_oldGuid)
    {
      if (a_line == null)
        return;

      lock (m_lines)
      {
        if (!m_linesByGuid.TryGetValue(a_oldGuid, out ILineConnection x) || x != a_line)
          return;

        m_linesByGuid.Remove(a_oldGuid);
        m_linesByGuid[a_line.Guid] = a_line;
      }
    }

    /// <summary>
    /// A line with an existing guid replaces the old one: the old instance leaves both collections
    /// and the new one is appended at the end, so it loses the old position. The nested lock in
    /// RemoveLine is allowed because Monitor locks are reentrant.
    /// </summary>
    void AddLine(ILineConnection a_line)
    {
      if (a_line == null)
        return;

      lock (m_lines)
      {
        if (m_linesByGuid.TryGetValue(a_line.Guid, out ILineConnection x))
          RemoveLine(x);

        m_lines.Add(a_line);
        m_linesByGuid[a_line.Guid] = a_line;
      }
    }

    void RemoveLine(ILineConnection a_line)
    {
      if (a_line == null)
        return;

      lock (m_lines)
      {
        // Contains checks that the guid maps to this exact instance, so a different object with
        // the same guid is not removed.
        if (!Contains(a_line))
          return;

        m_lines.Remove(a_line);
        m_linesByGuid.Remove(a_line.Guid);
      }
    }

    #endregion

    internal string GuidStr
    {
      get { return m_guidStr; }
    }

    internal void InternalDeinit()
    {
      InternalDeinit(enumTelErrors.TEL_ERROR_NONE, "", enumServiceChangeReason.SCR_CLT_UNKNOWN);
    }

    /// <summary>
    /// The initialized flag is cleared first, so Fire* calls arriving while lines close are
    /// ignored. Each line is closed separately and its failure only logged, so one failing line
    /// does not stop the others. The parameterless overload passes SCR_CLT_UNKNOWN, so a local
    /// Deinit does not raise OnVirtualLineDeinit.
    /// </summary>
    internal void InternalDeinit(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
    {
      m_bInitialized = false;

      foreach (var l in Lines)
      {
        try
        {
          l.InternalClose(a_nError, a_sText, a_nReason);
        }
        catch (Exception e)
        {
          ATTCltRoot.Log.WriteLine("CALBEREL.Atlas.Telephony.IntVirtualLine.InternalDeinit", e);
        }
      }
      ClearLines();

      if (a_nReason != enumServiceChangeReason.SCR_CLT_UNKNOWN)
      {
        try
        {
          OnVirtualLineDeinit?.Invoke(this, a_nReason);
        }
        catch (Exception e)
        {
          ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.InternalDeinit", "OnVirtualLineDeinit failed: {0}", e);
        }
      }
    }

    /// <summary>
    /// Checks only the init state; ThrowValid checks instead that the connection still holds this
    /// virtual line.
    /// </summary>
    internal void ThrowInitialized()
    {
      if (!m_bInitialized)
        throw new ATTCltException(ResX.Ids_Ex_VirtualLineDeinitializedObj);
    }

    internal void ThrowValid()
    {
      if (!m_root.Contains(this))
        throw new ATTCltException(ResX.Ids_Ex_VirtualLineInvalidObj);
    }

    /// <summary>
    /// Like the other per-line Fire* methods, this drops the event while uninitialized or when no
    /// line has the guid.
    /// </summary>
    internal void FireOnPhoneSnapshot(ATGuid a_guidLine, int a_nEventIdx, byte[] a_stream)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnPhoneSnapshot(a_nEventIdx, a_stream);
    }

    internal void FireOnLineError(ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, string a_sAsyncData)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnLineError(a_nError, a_sText, a_sAsyncData);
    }

    internal void FireOnLineErrorNoKeys(ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, string a_sKey, string a_sConfKey, string a_sAsyncData)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnLineErrorNoKeys(a_nError, a_sText, a_sKey, a_sConfKey, a_sAsyncData);
    }

    /// <summary>
    /// When the virtual line is uninitialized or no line has the guid, the async data is popped
    /// here, so the pending entry does not stay behind.
    /// </summary>
    internal void FireOnLineSuccess(ATGuid a_guidLine, string a_sKey, string a_sConfKey, string a_sAsyncData)
    {
      if (!m_bInitialized)
      {
        ATTCltRoot.PopAsyncOperation(a_sAsyncData);
        return;
      }

      var x = Find<ILineConnection>(a_guidLine);
      if (x != null)
      {
        x.FireOnLineSuccess(a_sKey, a_sConfKey, a_sAsyncData);
        return;
      }

      ATTCltRoot.PopAsyncOperation(a_sAsyncData);
    }

    internal void FireOnLineClose(ATGuid a_guidLine, enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnLineClose(a_nError, a_sText, a_nReason);
    }

    /// <summary>
    /// The line leaves both collections before its close and the remove events run, so handlers
    /// already see it gone. OnLineRemove fires only for lines that are IATTLine.
    /// </summary>
    internal void FireOnLineRemove(ATGuid a_guidLine, enumServiceChangeReason a_nReason)
    {
      if (!m_bInitialized)
        return;

      var line = Find<ILineConnection>(a_guidLine);
      if (line == null)
        return;

      RemoveLine(line);
      line.FireOnLineClose(enumTelErrors.TEL_ERROR_NONE, "", a_nReason);

      ATCSServices.SaveInvoke(OnLineRemoveEx, this, () => new ATEventArg<IATTLineInfo>(line));

      try
      {
        if (line as IATTLine != null)
          OnLineRemove?.Invoke(this, line as IATTLine, a_nReason);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnLineRemove", "OnLineRemove failed: {0}", e);
      }
    }

    /// <summary>
    /// A guid already present only refreshes that line's caps and raises no events. A new line is
    /// created with no name, so CreateLine asks the service for its details; it is marked primary
    /// only when the list is empty. If creation fails, nothing is added or raised.
    /// </summary>
    internal void FireOnLineAdd(ATGuid a_guidLine, enumServiceChangeReason a_nReason)
    {
      if (!m_bInitialized)
        return;

      if (Find<ILineConnection>(a_guidLine) is ILineConnection line)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnLineAdd", "line exists");
        line.UpdateCaps();
        return;
      }

      lock (m_lines)
      {
        line = CreateLine(a_guidLine, null, null, null, m_lines.Count == 0);
        if (line == null)
          return;

        AddLine(line);
      }

      ATCSServices.SaveInvoke(OnLineAddEx, this, () => new ATEventArg<IATTLineInfo>(line));

      try
      {
        if (line as IATTLine != null)
          OnLineAdd?.Invoke(this, line as IATTLine, a_nReason);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnLineAdd", "OnLineAdd failed: {0}", e);
      }
    }

    internal void FireOnPBXLineChange(ATGuid a_guidLine, ATGuid a_guidLineNew, enumServiceChangeReason a_nReason)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnPBXLineChange(a_guidLineNew, a_nReason);
    }

    /// <summary>
    /// Passes the service's reason, so OnVirtualLineDeinit is raised unless that reason is
    /// SCR_CLT_UNKNOWN.
    /// </summary>
    internal void FireOnVirtualLineDeinit(enumServiceChangeReason a_nReason)
    {
      if (!m_bInitialized)
        return;

      InternalDeinit(enumTelErrors.TEL_ERROR_NONE, "", a_nReason);
    }

    /// <summary>
    /// Caps are refreshed even when uninitialized. A failed refresh is only logged, and the event
    /// still fires if initialized.
    /// </summary>
    internal void FireOnVirtualLineChange(enumVirtualLineChange a_nVirtualLineChange)
    {
      try
      {
        UpdateCaps();
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnVirtualLineChange", "OnVirtualLineChange failed: {0}", e);
      }

      if (!m_bInitialized)
        return;

      try
      {
        OnVirtualLineChange?.Invoke(this, a_nVirtualLineChange);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnVirtualLineChange", "OnVirtualLineChange failed: {0}", e);
      }
    }

    /// <summary>
    /// VLC_FLAGS replaces all flags. VLC_MAINLINE touches only the main-line bit, so a_flags
    /// without that bit clears it and keeps the rest. Any other change returns with no update and
    /// no event.
    /// </summary>
    internal void FireOnVirtualLineChangeEx(enumVirtualLineChange a_nVirtualLineChange, enumVirtualLineFlags a_flags)
    {
      if ((a_nVirtualLineChange & enumVirtualLineChange.VLC_FLAGS) != 0)
      {
        m_nFlags = a_flags;
      }
      else if ((a_nVirtualLineChange & enumVirtualLineChange.VLC_MAINLINE) != 0)
      {
        if ((a_flags & enumVirtualLineFlags.VLFLAGS_MAINLINE) != 0)
          m_nFlags |= enumVirtualLineFlags.VLFLAGS_MAINLINE;
        else
          m_nFlags &= ~enumVirtualLineFlags.VLFLAGS_MAINLINE;
      }
      else
        return;

      if (!m_bInitialized)
        return;

      try
      {
        OnVirtualLineChange?.Invoke(this, a_nVirtualLineChange);
      }
      catch (Exception e)
      {
        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.FireOnVirtualLineChangeEx", "OnVirtualLineChange failed: {0}", e);
      }
    }

    internal void FireOnSoftphoneData(ATGuid a_guidLine, long a_eventId, ATTSoftphoneData a_data)
    {
      if (!m_bInitialized)
        return;

      ILineConnection x = Find<ILineConnection>(a_guidLine);
      x?.FireOnSoftphoneData(a_eventId, a_data);
    }

    internal void UpdateCaps()
    {
      int nType, nFlags;
      string sGuidParent;
      // Name and child index are written straight into the fields through the out parameters.
      m_root.TelephonyClient.GetVirtualLineInfo(GuidStr, out m_sName, out nType, out nFlags, out sGuidParent, out m_nChildIndex);

      m_nType = (enumVirtualLineType)nType;
      m_nFlags = (enumVirtualLineFlags)nFlags;
      m_guidParent = new ATGuid(sGuidParent);

      lock (m_lines)
      {
        // The cache is taken from the first line only when the virtual line is initialized, not a
        // group, and that line is an IATTLine. Otherwise it is cleared, so PrimaryLine fetches it
        // again.
        if (Type != enumVirtualLineType.Group && IsInitialized && m_lines.Count > 0 && m_lines[0] as IATTLine != null)
        {
          m_activePrimaryLine = ((IATTLine)m_lines[0]).Info;
          return;
        }

        m_activePrimaryLine = null;
      }
    }

    /// <summary>
    /// Returns the cache without asking the service, unlike the public PrimaryLine getter, so it
    /// can be null.
    /// </summary>
    internal ATTLineInfo GetPrimaryLine
    {
      get
      {
        lock (m_lines)
          return m_activePrimaryLine;
      }
    }

    internal void SetPrimaryLine(ATTLineInfo a_info)
    {
      lock (m_lines)
      {
        m_activePrimaryLine = a_info;
      }
    }

    /// <summary>
    /// Returns a string that represents the virtual line.
    /// </summary>
    public override string ToString()
    {
      // Placeholder {5} puts the guid string right after the name, e.g. "ATTVirtualLine(name/guid,
      // Type, idx=0, ...)".
      return string.Format(
        "ATTVirtualLine({0}/{5}, {1}, idx={2}, MainLine={3}, Initialized={4}, License={6})",
        Name, Type, ChildIndex, UserMainLine, IsInitialized, GuidStr, m_root.License);
    }
  }
}
