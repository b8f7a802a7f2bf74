using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony
{
  partial class IntVirtualLine : IATTVirtualLine
  {
    #region Events

    /// <summary>
    /// Occurs when the line is closing.
    /// </summary>
    public event ATTOnVirtualLineDeinitEventHandler OnVirtualLineDeinit;
    /// <summary>
    /// Occurs when the line has updated capabilities.
    /// </summary>
    public event ATTOnVirtualLineChangeEventHandler OnVirtualLineChange;
    /// <summary>
    /// Occurs when a line is removed.
    /// </summary>
    public event ATTOnLineRemoveEventHandler OnLineRemove;
    /// <summary>
    /// Occurs when a line is added.
    /// </summary>
    public event ATTOnLineAddEventHandler OnLineAdd;
    /// <summary>
    /// Handle the query for an configuration due to init
    /// </summary>
    public event ATTOnQueryConfigSelectEventHandler OnQueryConfigSelect;
    /// <summary>
    /// Handle the query for an configuration due to init
    /// </summary>
    public event ATTOnQueryConfigEventHandler OnQueryConfig;
    /// <summary>
    /// Occurs when a ATTLine is added.
    /// </summary>
    public event EventHandler<ATEventArg<IATTLineInfo>> OnLineAddEx;
    /// <summary>
    /// Occurs when a ATTLine is removed.
    /// </summary>
    public event EventHandler<ATEventArg<IATTLineInfo>> OnLineRemoveEx;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the guid of the virtual line.
    /// </summary>
    public ATGuid Guid { get { return m_guid; } }

    /// <summary>
    /// Gets the name of the virtual line.
    /// </summary>
    public string Name { get { return m_sName; } }

    /// <summary>
    /// Gets the type of the virtual line.
    /// </summary>
    public enumVirtualLineType Type { get { return m_nType; } }

    /// <summary>
    /// Gets an information about the virtual line. 
    /// </summary>
    public enumVirtualLineFlags Flags { get { return m_nFlags; } }

    /// <summary>
    /// Gets the guid of the parent object.
    /// </summary>
    public ATGuid Parent { get { return m_guidParent; } }

    /// <summary>
    /// Gets a value indicating whether the parent object represent a user.
    /// </summary>
    public bool ParentUser { get { return (m_nFlags & enumVirtualLineFlags.VLFLAGS_PARENT_IS_USER) != 0; } }

    /// <summary>
    /// Gets a value indicating whether the virtual line is public and the current <see cref="Atlas.User"/> is the owner of this virtual line.
    /// </summary>
    public bool RightInitOwner { get { return (m_nFlags & enumVirtualLineFlags.VLFLAGS_RIGHT_INIT_OWNER) != 0 && m_root.ACOwner(Guid, false); } }

    /// <summary>
    /// Gets a value indicating whether the current <see cref="Atlas.User"/> is the owner of this virtual line.
    /// </summary>
    public bool RightOwner { get { return m_root.ACOwner(Guid, false); } }

    /// <summary>
    /// Gets a value indicating whether the virtual line is initialized as owner and the current <see cref="Atlas.User"/> is the owner of this virtual line.
    /// </summary>
    public bool IsOwner { get { return IsInitialized && m_bOwner && m_root.ACOwner(Guid, false); } }

    /// <summary>
    /// Gets the index of the virtual line in the parent.
    /// </summary>
    /// <remarks>
    /// Only valid for Type == <see cref="enumVirtualLineType.Group"/>.
    /// </remarks>
    public int ChildIndex { get { return m_nChildIndex; } }

    /// <summary>
    /// Gets or sets a value indicating whether the current virtual line is the main virtual line of the <see cref="Atlas.User"/> or not.
    /// </summary>
    public bool UserMainLine { get { return (m_nFlags & enumVirtualLineFlags.VLFLAGS_MAINLINE) != 0; } set { if (!value) throw new InvalidOperationException("You can not switch UserMainLine off. Switch UserMainLine on for a other line."); SetUserMainLine(null); } }

    /// <summary>
    /// Make this line as a user primary line and defines the main line when the user is auto deinited.
    /// </summary>
    /// <param name="a_autoResetChildIndex">child index of a child offamily virtual line as new main line</param>
    /// <exception cref="ATTCltException">Is thrown if this virtual line is a child virtual line</exception>
    public void SetUserMainLine(int? a_autoResetChildIndex)
    {
      // Child virtual lines take their main-line state from their parent, so the call is refused
      // for them.
      ThrowValid();
      if ((Flags & enumVirtualLineFlags.ChildVLine) != 0)
        throw new ATTCltException(ResX.Ids_Ex_InvalidOperationObj("SetUserMainLine"));

      m_root.ACSetFeatureForward(Guid, enumFeatures.SetMainLine);

      // The template stays null when no auto-reset index is given, so the server gets no
      // AutoMainLine option.
      string sTemplate = null;
      if (a_autoResetChildIndex.HasValue)
        ATTCltRoot.AddOptionInt(ref sTemplate, "AutoMainLine", a_autoResetChildIndex.Value);

      string sGuidChildVline;
      m_root.TelephonyClient.SetUserMainLine(GuidStr, sTemplate, out sGuidChildVline);
      SetUserMainLineFlags(new ATGuid(sGuidChildVline));
    }

    /// <summary>
    /// Sets MainLine on the sibling whose guid matches and clears it on all other lines under the
    /// same parent. This is done locally, so the flags are right before the server's change event
    /// arrives. Errors are swallowed because the server event corrects the flags later.
    /// </summary>
    internal void SetUserMainLineFlags(ATGuid a_guidVirtualMainLine)
    {
      try
      {
        if (!m_root.IsCltConnection)
          return;

        // try to update the main line flags directly
        ArrayList listChildVlines = m_root.Query(Parent, enumVirtualLineType.VLTYPE_STATIC | enumVirtualLineType.VLTYPE_DYNAMIC | enumVirtualLineType.ChildLinesAggregate);
        foreach (var cvline in listChildVlines)
        {
          var vline = cvline as IntVirtualLine;

          if (vline.Guid == a_guidVirtualMainLine)
            vline.m_nFlags |= enumVirtualLineFlags.VLFLAGS_MAINLINE;
          else
            vline.m_nFlags &= ~enumVirtualLineFlags.VLFLAGS_MAINLINE;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Renames the virtual line.
    /// </summary>
    /// <param name="a_newName"></param>
    public void SetName(string a_newName)
    {
      ThrowValid();
      if ((Flags & enumVirtualLineFlags.ChildVLine) != 0)
        throw new ATTCltException(ResX.Ids_Ex_InvalidOperationObj("SetName"));

      m_root.ACOwner(m_guid, true);
      m_root.TelephonyClient.SetVirtualLineName(m_guidStr, a_newName);
    }

    /// <summary>
    /// Gets the primary line of the virtual line.
    /// </summary>
    public ATTLineInfo PrimaryLine
    {
      get
      {
        // Child virtual lines skip the monitor access check here, as they do in ActiveLines.
        if ((Flags & enumVirtualLineFlags.ChildVLine) == 0)
          m_root.ACMonitor(m_guid, true);

        if (Type == enumVirtualLineType.Group)
          return null;

        lock (m_lines)
        {
          // current primary line
          // => updated through the events OnLineAdd, OnLineRemove, OnPBXLineChange and after the basic P-line was fetched.
          if (m_activePrimaryLine != null)
            return m_activePrimaryLine;

          // Asked only when no primary line is cached. An empty guid from the server becomes
          // EmptyGuid, so the info still carries name, address and provider.
          m_root.TelephonyClient.GetPrimaryLine(GuidStr, out string sGuidLine, out string sName, out string sAddress, out string sProvider);
          if (string.IsNullOrEmpty(sGuidLine))
            m_activePrimaryLine = new ATTLineInfo(ATGuid.EmptyGuid(), sName, sAddress, sProvider);
          else
            m_activePrimaryLine = new ATTLineInfo(new ATGuid(sGuidLine), sName, sAddress, sProvider);

          return m_activePrimaryLine;
        }
      }
    }

    /// <summary>
    /// Gets or sets the Tag field.
    /// </summary>
    public object Tag { get { return m_tag; } set { m_tag = value; } }

    #endregion

    #region Buisness Methods

    /// <summary>
    /// Initializes the virtual line.
    /// </summary>
    /// <param name="a_bOwner">True if this instance is the master connection</param>
    /// <param name="a_bPrimaryLineOnly">True if the instance should initialize the primary line only</param>
    /// <param name="a_bQueryConfigSelect">True if the system should choose a primary line automatically</param>
    /// <param name="a_accessCode">Valid access code; must not be specified if a virtual line is already initialized.</param>
    /// <exception cref="ATTCltException">Is thrown if the primary isn't available (maybe a wrong configuration) or if the line is already initialized (call Deinit before)</exception>
    /// <exception cref="ATTSecurityException">Is hrown if the line should be initialized as master but does not contain the license 'public' resource</exception>
    public void Init(bool a_bOwner, bool a_bPrimaryLineOnly, bool a_bQueryConfigSelect, string a_accessCode = null)
    {
      // A failed access check returns without an exception, so the line stays uninitialized.
      if (!m_root.TryAccess(ATTIAccess.VirtualLine, a_accessCode))
        return;

      ThrowValid();
      if (m_bInitialized)
        throw new ATTCltException(ResX.Ids_Ex_AlreadyCalledFunctionObj("IntVirtualLine.Init"));

      // When a configuration query is requested, a machine-wide named mutex lets only one process
      // at a time run the interactive line selection. If the mutex cannot be made or waited on,
      // init goes on without it and without the query.
      var mutex = (Mutex)null;
      try
      {
        if (a_bQueryConfigSelect)
        {
          mutex = ATCreatePublicMutex.Create(false, "CALBERELAtlasVirtualLineInitMutex");
          mutex.WaitOne();
        }
      }
      catch
      {
        mutex = null;
      }

      try
      {
        m_root.ACMonitor(Guid, true);
        UpdateCaps();

        if (a_bOwner)
        {
          m_root.ACOwner(Guid, true);
          // The owner right is checked after UpdateCaps, because RightInitOwner reads the
          // PublicLine flag that UpdateCaps has just refreshed.
          if (!RightInitOwner)
            throw new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj);
        }

        enumVirtualLineType nValidTypes = enumVirtualLineType.VLTYPE_STATIC | enumVirtualLineType.Group | enumVirtualLineType.Family;
        enumVirtualLineType nUserFamily = enumVirtualLineType.VLTYPE_DYNAMIC | enumVirtualLineType.ChildLinesAggregate;
        // Types other than Basic, Group, Family, ChildLinesUser and ChildLinesAggregate are
        // rejected.
        if ((m_nType & ~(nValidTypes | nUserFamily)) != 0)
          throw new NotSupportedException();

        string[] lineGuids = null;
        string[] lineNames = null;
        string[] lineAdds = null;
        string[] lineProviderTypes = null;

        bool bQueryConfig = false;
        // The configuration query only runs when the mutex is held, and only for an owner of a
        // Basic user line or of a user or aggregate family line.
        if (mutex != null)
        {
          if (a_bOwner && m_nType == enumVirtualLineType.VLTYPE_STATIC && (m_nFlags & enumVirtualLineFlags.VLFLAGS_PARENT_IS_USER) != 0)
            bQueryConfig = true;

          if (a_bOwner && (m_nType & nUserFamily) != 0)
            bQueryConfig = true;
        }

        string sSelectedLine = null;
        string sConfigKey = null;
        enumConfigChangeMode nConfigChangeMode = enumConfigChangeMode.Ask;
        if (bQueryConfig)
        {
          // When the DefaultLine flag is set, no PBX lines are fetched and the user is not asked
          // to choose one.
          if (a_bQueryConfigSelect && (m_nFlags & enumVirtualLineFlags.VLFLAGS_CONFIG_NO_SELECT) == 0)
            m_root.TelephonyClient.GetPBXLines(GuidStr, out lineGuids, out lineNames, out lineAdds, out lineProviderTypes);

          if (lineGuids != null && lineGuids.Length > 0)
          {
            // When there is exactly one candidate line, it is taken without asking the user.
            if (lineGuids.Length == 1)
            {
              sSelectedLine = lineGuids[0];
            }
            else
            {
              ATTLineInfoList lines = new ATTLineInfoList(lineGuids, lineNames, lineAdds, lineProviderTypes);
              try
              {
                if (OnQueryConfigSelect != null)
                {
                  OnQueryConfigSelect(this, enumConfigChangeReason.InitLine, lines, out nConfigChangeMode, out ATGuid defaultLine);
                  // An empty guid from the handler means the user made no choice, so the code
                  // falls back to OnQueryConfig below.
                  if (!defaultLine.IsEmptyGuid)
                    sSelectedLine = defaultLine.ToString();
                }
              }
              catch (Exception e)
              {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.Init", "OnQueryConfigSelect failed: {0}", e);
              }
            }
          }

          if (sSelectedLine == null && (m_nFlags & enumVirtualLineFlags.VLFLAGS_CONFIG_NO_QUERY) == 0)
          {
            try
            {
              if (OnQueryConfig != null)
                OnQueryConfig(this, enumConfigChangeReason.InitLine, out nConfigChangeMode, out sConfigKey);
            }
            catch (Exception e)
            {
              ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntVirtualLine.Init", "OnQueryConfig failed: {0}", e);
            }
          }

          // A Basic line cannot start without a selected line or a configuration key. Other types
          // may go on with neither.
          if (sConfigKey == null && sSelectedLine == null && m_nType == enumVirtualLineType.VLTYPE_STATIC)
            throw new ATTCltException(ResX.Ids_Ex_QueryConfigObj);
        }

        // The arrays are reset so values from GetPBXLines are never mistaken for the result of
        // InitVirtualLine.
        lineGuids = null;
        lineNames = null;
        lineAdds = null;
        lineProviderTypes = null;
        m_root.TelephonyClient.InitVirtualLine(GuidStr, a_bOwner, a_bPrimaryLineOnly, (int)nConfigChangeMode, sSelectedLine, sConfigKey, out lineGuids, out lineNames, out lineAdds, out lineProviderTypes);

        if (lineGuids != null && lineGuids.Length > 0)
        {
          lock (m_lines)
          {
            for (int i = 0; i < lineGuids.Length; i++)
            {
              // The server returns parallel arrays. The entry at index 0 is marked as the primary
              // line.
              var line = CreateLine(new ATGuid(lineGuids[i]), lineNames[i], lineAdds[i], lineProviderTypes[i], i == 0);
              if (line != null)
                AddLine(line);
            }

            if (m_lines.Count > 0 && Type != enumVirtualLineType.Group && m_lines[0] as IATTLine != null)
            {
              // the current primary line
              // => only alive during the life of this instance
              m_activePrimaryLine = ((IATTLine)m_lines[0]).Info;
            }
            else
              m_activePrimaryLine = null;
          }
        }

        // Set last, so m_bInitialized is only true when all steps have succeeded. If any step
        // throws, the line stays uninitialized, but the lines already added stay in the list.
        m_bOwner = a_bOwner;
        m_bInitialized = true;
      }
      finally
      {
        // Released in finally, so a failed init never leaves other processes blocked on the mutex.
        if (mutex != null)
          mutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// When no name is given, a temporary IntLine asks the server for name, address and provider.
    /// If that lookup fails, null is returned and the caller skips the line. A provider of
    /// "fs;conference" gives a conference line, and the temporary IntLine is then dropped.
    /// </summary>
    private ILineConnection CreateLine(ATGuid a_guid, string a_sName, string a_sAddress, string a_sProvider, bool a_bPimaryLine)
    {
      ILineConnection line = null;
      if (string.IsNullOrEmpty(a_sName))
      {
        try
        {
          line = new IntLine(m_root, this, a_guid, "", "", "", a_bPimaryLine);
          line.UpdateCaps();
          a_sName = line.Name;
          a_sAddress = line.Address;
          a_sProvider = line.ProviderInfo;
        }
        catch
        {
          return null;
        }
      }

      if (a_sProvider == "fs;conference")
        line = new CALBEREL.Atlas.Telephony.Conference.ATTConferenceLine(m_root, this, a_guid, a_sName, a_sProvider);
      else if (line == null)
        line = new IntLine(m_root, this, a_guid, a_sName, a_sAddress, a_sProvider, a_bPimaryLine);

      return line;
    }

    /// <summary>
    /// Deinitializes the virtual line.
    /// </summary>
    /// <param name="a_accessCode">Valid access code.</param>
    public void Deinit(string a_accessCode = null)
    {
      if (!m_root.TryAccess(ATTIAccess.VirtualLine, a_accessCode))
        return;

      // The local deinit always runs, even when the server call throws or is skipped.
      try
      {
        if (m_bInitialized && m_root.Contains(this))
          m_root.TelephonyClient.DeinitVirtualLine(Guid.ToString());
      }
      finally
      {
        InternalDeinit();
      }
    }

    /// <summary>
    /// Gets the value indicating whether the virtual line is initialized or not
    /// </summary>
    public bool IsInitialized { get { return m_bInitialized; } }

    /// <summary>
    /// Gets a reference to a <see cref="ATTCltRoot"/> connection object.
    /// </summary>
    public IATTConnection Connection { get { return m_root; } }

    /// <summary>
    /// Gets a list of <see cref="ATTActiveClient"/> instances of connections that currently initialized the virtual line.
    /// </summary>
    public ATTActiveClientList ActiveClients
    {
      get
      {
        if ((Flags & enumVirtualLineFlags.ChildVLine) != 0)
          throw new ATTCltException(ResX.Ids_Ex_InvalidOperationObj("ActiveClients"));

        m_root.ACMonitor(m_guid, true);
        m_root.TelephonyClient.GetVirtualLineActiveClients(GuidStr, out string[] guidClientIds, out string[] sAliases, out string[] sUsers, out bool[] bMaster, out int[] timeout);
        return new ATTActiveClientList(guidClientIds, sAliases, sUsers, bMaster, timeout);
      }
    }

    /// <summary>
    /// Gets a list of <see cref="IATTLineInfo"/> instances of active lines.
    /// </summary>
    /// <remarks>
    /// When this function is called the local line monitor functionallity will be activated for the current <see cref="Atlas.User"/>.
    /// The line monitor state can be deactivated through the <see cref="ATTLine.ReleaseMonitor"/> function.
    /// </remarks>
    public ATTLineInfoList ActiveLines
    {
      get
      {
        if ((Flags & enumVirtualLineFlags.ChildVLine) == 0)
          m_root.ACMonitor(m_guid, true);

        m_root.TelephonyClient.GetActiveLines(GuidStr, out string[] lineGuids, out string[] lineNames, out string[] lineAdds, out string[] lineProviderTypes);
        return new ATTLineInfoList(lineGuids, lineNames, lineAdds, lineProviderTypes);
      }
    }
    #endregion

    #region Collection

    /// <summary>
    /// Gets the number of items in the virtual line.
    /// </summary>
    public int Count { get { lock (m_lines) return m_lines.Count; } }

    /// <summary>
    /// Get the nth item in the virtual line.
    /// </summary>
    public IATTLine this[int a_idx] { get { lock (m_lines) return m_lines[a_idx] as IATTLine; } }

    /// <summary>
    /// Finds a <see cref="IATTLine"/> which have the same Guid as the specified guid.
    /// </summary>
    /// <param name="a_guid">Line guid</param>
    /// <returns>Returns the <see cref="IATTLine"/> or null if no line exists with the specified guid.</returns>
    public IATTLine Find(ATGuid a_guid)
    {
      lock (m_lines)
      {
        if (m_linesByGuid.TryGetValue(a_guid, out ILineConnection line))
          return line as IATTLine;
      }

      return null;
    }
    /// <summary>
    /// Searches all lines in the specified range and returns the first line which have the same lineadress as the specified address.
    /// </summary>
    /// <param name="a_LineAddress">the Lineaddress to search for</param>
    /// <param name="a_idxStart">the inclusive zero based starting index of the search</param>
    /// <returns>Returns the first <see cref="IATTLine"/> which have the same lineaddress or null if no line exists with a matching lineaddress.</returns>
    public IATTLine Find(string a_LineAddress, int a_idxStart)
    {
      // A negative start index is treated as 0. Lines that do not implement IATTLine are skipped,
      // and the index refers to the full list including them.
      int nIdx;
      return Find(a_LineAddress, a_idxStart, out nIdx);
    }

    /// <summary>
    /// Searches all lines in the specified range and returns the first line which have the same lineadress as the specified address and the zero based index of the line.
    /// </summary>
    /// <param name="a_LineAddress">the lineaddress to search for</param>
    /// <param name="a_idxStart">the inclusive zero based starting index of the search</param>
    /// <param name="a_idxFound">returns the zero based index of the <see cref="IATTLine"/> or -1 if the line was not found</param>
    /// <returns>Returns the first <see cref="IATTLine"/> which have the same lineaddress or null if no line exists with the specified lineaddress.</returns>
    public IATTLine Find(string a_LineAddress, int a_idxStart, out int a_idxFound)
    {
      if (a_idxStart < 0)
        a_idxStart = 0;

      a_idxFound = -1;
      // Searches a snapshot, so the index it returns may be out of date if lines change at the
      // same time.
      List<ILineConnection> lines = Lines;
      for (int i = a_idxStart; i < lines.Count; i++)
      {
        if (string.Equals(lines[i].Address, a_LineAddress) && lines[i] as IATTLine != null)
        {
          a_idxFound = i;
          return lines[i] as IATTLine;
        }
      }

      return null;
    }

    /// <summary>
    /// Searches all lines in the specified range and returns the first line which have the same number as the specified number.
    /// </summary>
    /// <param name="a_number">the number to search for</param>
    /// <param name="a_bCompareEnd">Compares the end of the string or the value only.</param>
    /// <param name="a_idxStart">the inclusive zero based starting index of the search</param>
    /// <returns>Returns the first <see cref="IATTLine"/> which have the same number or null if no line exists with a matching number.</returns>
    public IATTLine Find(ATTCallNumber a_number, bool a_bCompareEnd, int a_idxStart)
    {
      int nIdx;
      return Find(a_number, a_bCompareEnd, a_idxStart, out nIdx);
    }

    /// <summary>
    /// Searches all lines in the specified range and returns the first line which have the same number as the specified number and the zero based index of the line.
    /// </summary>
    /// <param name="a_number">the number to search for</param>
    /// <param name="a_bCompareEnd">Compares the end of the string or the value only.</param>
    /// <param name="a_idxStart">the inclusive zero based starting index of the search</param>
    /// <param name="a_idxFound">returns the zero based index of the <see cref="IATTLine"/> or -1 if the line was not found</param>
    /// <returns>Returns the first <see cref="IATTLine"/> which have the same number or null if no line exists with the specified number.</returns>
    public IATTLine Find(ATTCallNumber a_number, bool a_bCompareEnd, int a_idxStart, out int a_idxFound)
    {
      if (a_idxStart < 0)
        a_idxStart = 0;

      a_idxFound = -1;
      List<ILineConnection> lines = Lines;
      for (int i = a_idxStart; i < lines.Count; i++)
      {
        // With a_bCompareEnd set, only the ends of the numbers are compared.
        ATTCallNumber num = lines[i].AddressNumber;
        if (num.Compare(a_number, a_bCompareEnd, null) && lines[i] as IATTLine != null)
        {
          a_idxFound = i;
          return lines[i] as IATTLine;
        }
      }

      return null;
    }
    #endregion

    #region Line helper

    /// <summary>
    /// Gets a value indicating whether the virtual line contains the specified line as an instance of T
    /// </summary>
    public bool Contains<T>(T a_line) where T : class
    {
      var line = a_line as ILineConnection;
      if (line == null)
        return false;

      lock (m_lines)
      {
        // Found by guid, then checked by reference, so an instance that only shares a guid with a
        // held line reports false.
        if (!m_linesByGuid.TryGetValue(line.Guid, out line))
          return false;

        return line is T && line == (ILineConnection)a_line;
      }
    }

    /// <summary>
    /// Returns the line at the indexed position as an instance of T
    /// </summary>
    /// <typeparam name="T">the wish object type</typeparam>
    /// <param name="a_idx">the line index</param>
    /// <returns>instance of T or null if the line is no instance of T</returns>
    public T GetAt<T>(int a_idx = 0) where T : class
    {
      lock (m_lines)
      {
        // An index past the end returns null instead of throwing. A negative index still throws.
        if (a_idx >= m_lines.Count)
          return null;

        var line = m_lines[a_idx];
        if (line is T)
          return line as T;

        return null;
      }
    }

    /// <summary>
    /// Returns the line with the specified guid as an instance of T
    /// </summary>
    /// <typeparam name="T">the wish object type</typeparam>
    /// <param name="a_guid">the line guid</param>
    /// <returns>instance of T or null if the line is no instance of a requested object or is no longer alive</returns>
    public T Find<T>(ATGuid a_guid) where T : class
    {
      lock (m_lines)
      {
        if (m_linesByGuid.TryGetValue(a_guid, out ILineConnection line))
          return line as T;
      }

      return null;
    }
    #endregion

    #region Fmc Config
    public Fmc.ATTFmcDeviceConfig FmcDeviceConfig
    {
      get
      {
        // Only user-owned ChildLinesUser lines have device and softphone configuration. All other
        // lines return null.
        if (Type != enumVirtualLineType.VLTYPE_DYNAMIC || !ParentUser)
          return null;

        if (m_fmcConfig == null)
        {
          // check service capacities
          if (m_root.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_2008_21)
            return null;

          // create config object
          Interlocked.CompareExchange(ref m_fmcConfig, new Fmc.ATTFmcDeviceConfig(m_root, this), null);
        }

        return m_fmcConfig;
      }
    }

    public Fmc.ATTFmcSipSoftphoneConfig FmcSipSoftphoneConfig
    {
      get
      {
        if (Type != enumVirtualLineType.VLTYPE_DYNAMIC || !ParentUser)
          return null;

        if (m_fmcSipSoftphoneConfig == null)
        {
          // check service capacities
          if (m_root.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_2209_36)
            return null;

          // create config object
          Interlocked.CompareExchange(ref m_fmcSipSoftphoneConfig, new Fmc.ATTFmcSipSoftphoneConfig(m_root, this), null);
        }

        return m_fmcSipSoftphoneConfig;
      }
    }
    #endregion
  }
}
