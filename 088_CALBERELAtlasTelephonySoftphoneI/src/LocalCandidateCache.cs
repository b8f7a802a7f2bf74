/*
 * Keeps the local ICE candidate that last carried a connection, saves it as JSON under the current
 * user's registry, and uses it to rewrite SDP so that candidate is offered first.
 * SetActiveLocalCandidate reads the active pair from the connection's stats and stores the local
 * side in memory and in the registry. ReorderLocalCandidates later takes that stored value and
 * rewrites the candidate attributes of the SDP's first media description. The rewrite groups
 * candidates by component, moves the matching one to the front of each group and gives it the
 * highest priority, then removes every original candidate attribute and adds the new order back.
 * Three shared instances, each tied to its own registry value, are created lazily and load their
 * saved candidate before first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Microsoft.Win32;

using VALMEBEX.IceLink;
using VALMEBEX.IceLink.Sdp;
using VALMEBEX.IceLink.Sdp.Ice;

using CALBEREL.Atlas.Log;

using Attribute = VALMEBEX.IceLink.Sdp.Attribute;
using Sdp = VALMEBEX.IceLink.Sdp;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  internal class LocalCandidateCache
  {
    /// <summary>
    /// Registry path opened under HKEY_CURRENT_USER; each cache keeps one string value below it,
    /// named by m_regValLocalCandidate, holding the candidate serialized as JSON.
    /// </summary>
    internal const String RegKeyCandidateCache = "Software\\CALBEREL\\Softphone\\Cache\\LocalCandidate";

    /// <summary>
    /// Value names for the three shared caches: Incoming and Outbound back the properties of those
    /// names, and LastConnect backs Instance.
    /// </summary>
    internal const String RegValLocalCandidateIncoming = "Incoming";
    internal const String RegValLocalCanditateOutbound = "Outbound";
    internal const String RegValLocalCandidateLastConnect = "LastConnect";

    /// <summary>
    /// One lock shared by all three static getters, so only one of them creates its instance at a
    /// time.
    /// </summary>
    private static readonly Object s_lock = new Object();

    private static LocalCandidateCache s_incoming;
    private static LocalCandidateCache s_outbound;

    private static LocalCandidateCache s_instance;
    /// <summary>
    /// Double-checked lazy creation: the unlocked read returns an existing instance cheaply, and
    /// the second check inside the lock stops two threads from both building one. Incoming and
    /// Outbound follow the same pattern with their own fields.
    /// </summary>
    public static LocalCandidateCache Instance
    {
      get
      {
        var inst = s_instance;
        if (inst != null)
        {
          return inst;
        }

        lock (s_lock)
        {
          if (s_instance != null)
          {
            return s_instance;
          }

          // The shared instances are built with IPv6 filtering off, so setLocalCandidates re-adds
          // IPv6 candidates for them.
          inst = new LocalCandidateCache(RegValLocalCandidateLastConnect, false);
          // The saved candidate is read before the instance is stored in the static field, so no
          // caller gets an instance that has not tried to load yet; a missing or unreadable
          // registry value just leaves the active candidate null.
          inst.load();

          s_instance = inst;

          return s_instance;
        }
      }
    }

    public static LocalCandidateCache Incoming
    {
      get
      {
        var inst = s_incoming;
        if (inst != null)
        {
          return inst;
        }

        lock (s_lock)
        {
          if (s_incoming != null)
          {
            return s_incoming;
          }

          inst = new LocalCandidateCache(RegValLocalCandidateIncoming, false);
          inst.load();

          s_incoming = inst;

          return s_incoming;
        }
      }
    }

    public static LocalCandidateCache Outbound
    {
      get
      {
        var inst = s_outbound;
        if (inst != null)
        {
          return inst;
        }

        lock (s_lock)
        {
          if (s_outbound != null)
          {
            return s_outbound;
          }

          inst = new LocalCandidateCache(RegValLocalCanditateOutbound, false);
          inst.load();

          s_outbound = inst;

          return s_outbound;
        }
      }
    }

    /// <summary>
    /// Registry value name this instance reads and writes; instances given the same name share one
    /// stored candidate.
    /// </summary>
    private readonly String m_regValLocalCandidate;

    /// <summary>
    /// Guards m_activeLocalCandidate; the registry writes in SetActiveLocalCandidate also happen
    /// while it is held.
    /// </summary>
    private readonly Object m_lock = new Object();
    public LocalCandidateCache(String a_regValLocalCandidate, Boolean a_disableIpV6)
    {
      m_regValLocalCandidate = a_regValLocalCandidate;
      m_disableIpV6 = a_disableIpV6;
    }

    private readonly Boolean m_disableIpV6;
    public Boolean DisableIpV6
    {
      get { return m_disableIpV6; }
    }

    private Boolean m_compareComponentId = true;
    public Boolean CompareComponentId
    {
      get { return m_compareComponentId; }
      set { m_compareComponentId = value; }
    }

    /// <summary>
    /// Defaults to false, which makes candidate matching compare IP addresses only; when true, both
    /// the cached comparison and the SDP search also require equal ports.
    /// </summary>
    private Boolean m_comparePorts;
    public Boolean ComparePorts
    {
      get { return m_comparePorts; }
      set { m_comparePorts = value; }
    }

    /// <summary>
    /// Reloads the stored candidate under the instance lock; returns false and keeps the current
    /// value when nothing valid is stored.
    /// </summary>
    public Boolean Load()
    {
      lock (m_lock)
      {
        return load();
      }
    }

    public CandidateStats GetActiveLocalCandidate()
    {
      lock (m_lock)
      {
        return m_activeLocalCandidate;
      }
    }

    private CandidateStats m_activeLocalCandidate;
    /// <summary>
    /// Reads the local side of the connection's active candidate pair and makes it the cached
    /// candidate. The registry is written only when nothing was cached yet or the new candidate
    /// differs under areEqual, so repeated calls on a stable connection cause no writes. Returns
    /// the candidate read, or null when none is found or anything throws.
    /// </summary>
    public CandidateStats SetActiveLocalCandidate(VALMEBEX.IceLink.Connection a_connection)
    {
      try
      {
        var candidateStats = getActiveLocalCandidate(a_connection);
        if (candidateStats == null)
        {
          return null;
        }

        lock (m_lock)
        {
          if (m_activeLocalCandidate == null)
          {
            writeRegistryLocalCandidate(candidateStats);
            m_activeLocalCandidate = candidateStats;
            return candidateStats;
          }

          if (areEqual(m_activeLocalCandidate, candidateStats))
          {
            return candidateStats;
          }

          // The registry is written before the field is updated; a failed write is not reported
          // and the field still changes.
          writeRegistryLocalCandidate(candidateStats);

          m_activeLocalCandidate = candidateStats;
          return candidateStats;
        }
      }
      catch
      {
        // Ignore
      }

      return null;
    }

    /// <summary>
    /// Copies the cached candidate under the lock and does the SDP rewrite outside it. Returns
    /// false when no candidate is cached or the rewrite does not happen.
    /// </summary>
    public Boolean ReorderLocalCandidates(SessionDescription a_sessionDescription, IATLog a_log = null)
    {
      CandidateStats l = null;
      lock (m_lock)
      {
        l = m_activeLocalCandidate;
      }

      if (l == null)
      {
        return false;
      }

      return reorderLocalCandidates(a_sessionDescription, l, m_disableIpV6, a_log);
    }

    /// <summary>
    /// Drops host candidates whose address text starts with 192 from the SDP's first media
    /// description.
    /// </summary>
    public Boolean RemoveLocalCandidates(Sdp.Message a_sdp)
    {
      return removeLocalCandidates(a_sdp, m_disableIpV6);
    }

    public static CandidateStats GetActiveLocalCandidate(VALMEBEX.IceLink.Connection a_connection)
    {
      try
      {
        return getActiveLocalCandidate(a_connection);
      }
      catch
      {
        // Ignore
      }

      return null;
    }

    /// <summary>
    /// Runs the static reorder with a fixed address and IPv6 filtering on, without touching any
    /// cached state.
    /// </summary>
    public static void DebugTestLocalCandidates(SessionDescription a_sessionDescription)
    {
      reorderLocalCandidatesTest(a_sessionDescription, "172.16.113.11", true /*a_disableIpV6*/);
    }

    /// <summary>
    /// Reorders the first media description's candidates around a_ipAddr as one flat list, ignoring
    /// ports and component ids. It rewrites them only when a candidate with that address exists,
    /// and every failure ends quietly.
    /// </summary>
    private static void reorderLocalCandidatesTest(SessionDescription a_session, String a_ipAddr, Boolean a_disableIpV6)
    {
      if (a_session == null)
      {
        return;
      }

      var sdp = a_session.SdpMessage;
      if (sdp == null)
      {
        return;
      }

      var mediaDescs = sdp.MediaDescriptions;
      if (mediaDescs == null)
      {
        return;
      }

      if (mediaDescs.Count() < 1)
      {
        return;
      }

      var mediaDesc = mediaDescs[0];
      if (mediaDesc == null)
      {
        return;
      }

      try
      {
        var candidateAttrs = mediaDesc.GetCandidateAttributes();
        if (candidateAttrs == null)
        {
          return;
        }

        var retVal = reorderCandidateAttributes(a_ipAddr, candidateAttrs);
        if (retVal.Item1 == true)
        {
          // All original candidate attributes are removed before the reordered list is added, so
          // the SDP does not end up with each candidate twice.
          removeCandidateAttributes(mediaDesc, candidateAttrs);
          setLocalCandidates(mediaDesc, retVal.Item2, a_disableIpV6);
        }
      }
      catch
      {
        // Ignore
      }
    }

    /// <summary>
    /// Only the first media description is rewritten. Returns false for missing SDP parts, when no
    /// candidate group could be built, or on any exception; otherwise returns the result of
    /// re-adding the groups.
    /// </summary>
    private Boolean reorderLocalCandidates(SessionDescription a_session, CandidateStats a_candidateStats, Boolean a_disableIpV6, IATLog a_log)
    {
      if (a_session == null)
      {
        return false;
      }

      var sdp = a_session.SdpMessage;
      if (sdp == null)
      {
        return false;
      }

      var mediaDescs = sdp.MediaDescriptions;
      if (mediaDescs == null)
      {
        return false;
      }

      if (mediaDescs.Count() < 1)
      {
        return false;
      }

      var mediaDesc = mediaDescs[0];
      if (mediaDesc == null)
      {
        return false;
      }

      try
      {
        var candidateAttrs = mediaDesc.GetCandidateAttributes();
        if (candidateAttrs == null)
        {
          return false;
        }

        var retVal = reorderCandidateAttributes(a_candidateStats, candidateAttrs, a_log);
        if (retVal.Item1 == true)
        {
          // The original attributes come out first and the groups go back in dictionary order, so
          // candidates end up ordered by group and, within each group, with the matching one
          // first.
          removeCandidateAttributes(mediaDesc, candidateAttrs);
          return setLocalCandidates(mediaDesc, retVal.Item2, a_disableIpV6);
        }
      }
      catch
      {
        // Ignore
      }

      return false;
    }

    /// <summary>
    /// Splits the attributes by component id, reorders each group with the list overload, and keeps
    /// a group in its original order when it has no candidate matching the cached address. The
    /// result is true whenever at least one group exists, even if no group contained a match, so
    /// the caller still rewrites the SDP in grouped order.
    /// </summary>
    private Tuple<Boolean, Dictionary<Int32, List<CandidateAttribute>>> reorderCandidateAttributes(CandidateStats a_candidateStats, Attribute[] a_attrs, IATLog a_log)
    {
      if (a_candidateStats == null)
      {
        return new Tuple<Boolean, Dictionary<Int32, List<CandidateAttribute>>>(false, null);
      }

      var retVal = new Dictionary<Int32, List<CandidateAttribute>>();

      try
      {
        Dictionary<Int32, List<CandidateAttribute>> candAttrMap;
        if (splitCandidateAttributes(a_candidateStats, a_attrs, out candAttrMap) == false)
        {
          return new Tuple<Boolean, Dictionary<Int32, List<CandidateAttribute>>>(false, null);
        }

        foreach (var candAttr in candAttrMap)
        {
          var candId = candAttr.Key;
          var candAttrs = candAttr.Value;
          if (candAttrs == null || candAttrs.Count < 1)
          {
            continue;
          }

          var retVal2 = reorderCandidateAttributes(a_candidateStats, candAttrs, a_log);
          if (retVal2.Item1 == true)
          {
            retVal.Add(candId, retVal2.Item2);
          }
          else
          {
            // A group without a match is kept as it was rather than dropped, so its candidates are
            // still re-added.
            retVal.Add(candId, candAttrs);
          }

        }
      }
      catch
      {
        // Ignore
      }

      // An empty map means there is nothing to re-add, so the caller leaves the SDP unchanged.
      if (retVal.Count < 1)
      {
        return new Tuple<Boolean, Dictionary<Int32, List<CandidateAttribute>>>(false, null);
      }

      return new Tuple<Boolean, Dictionary<Int32, List<CandidateAttribute>>>(true, retVal);
    }

    /// <summary>
    /// Returns true once the loop finishes, whether or not any attribute was removed; false only
    /// for missing SDP parts or an exception.
    /// </summary>
    private Boolean removeLocalCandidates(Sdp.Message a_sdp, Boolean a_disableIpV6)
    {
      if (a_sdp == null)
      {
        return false;
      }

      var mediaDescs = a_sdp.MediaDescriptions;
      if (mediaDescs == null)
      {
        return false;
      }

      if (mediaDescs.Count() < 1)
      {
        return false;
      }

      var mediaDesc = mediaDescs[0];
      if (mediaDesc == null)
      {
        return false;
      }

      try
      {
        var candidateAttrs = mediaDesc.GetCandidateAttributes();
        if (candidateAttrs == null)
        {
          return false;
        }

        var errorCount = 0;
        foreach (CandidateAttribute candidateAttr in candidateAttrs)
        {
          if (candidateAttr != null)
          {
            // The test is a plain text prefix on the connection address, so any host candidate
            // whose address string begins with those three characters is removed, while other
            // candidate types are kept.
            if (candidateAttr.CandidateType == "host" && candidateAttr.ConnectionAddress != null && candidateAttr.ConnectionAddress.StartsWith("192"))
            {
              mediaDesc.RemoveMediaAttribute(candidateAttr);
            }
            else
            {
              errorCount++;
            }
          }
        }

        return true;
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// Buckets CandidateAttribute entries by ComponentId; other attribute types in the array are
    /// skipped. Succeeds only if at least one candidate was bucketed.
    /// </summary>
    private Boolean splitCandidateAttributes(CandidateStats a_candidateStats, Attribute[] a_attrs, out Dictionary<Int32, List<CandidateAttribute>> a_reordered)
    {
      a_reordered = null;
      if (a_candidateStats == null)
      {
        return false;
      }

      if (a_attrs == null)
      {
        return false;
      }

      if (a_attrs.Count() < 1)
      {
        return false;
      }

      var retVal = new Dictionary<Int32, List<CandidateAttribute>>();

      try
      {
        foreach (var a in a_attrs)
        {
          var candidateAttribute = a as CandidateAttribute;
          if (candidateAttribute != null)
          {
            // Ids 1 and 2 keep their own bucket and anything else shares bucket 3; for example ids
            // 0, 1 and 5 go to buckets 3, 1 and 3.
            var id = candidateAttribute.ComponentId;
            if (id < 1)
            {
              id = 3; //both;
            }

            if (id > 2)
            {
              id = 3; //both;
            }

            List<CandidateAttribute> attrList;
            if (retVal.TryGetValue(id, out attrList))
            {
              attrList.Add(candidateAttribute);
            }
            else
            {
              attrList = new List<CandidateAttribute>();
              attrList.Add(candidateAttribute);
              retVal.Add(id, attrList);
            }
          }
        }
      }
      catch
      {
        // Ignore
      }

      if (retVal.Count > 0)
      {
        a_reordered = retVal;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Moves the candidate that matches the cached address, and its port when ComparePorts is set,
    /// to the front of the list and swaps its priority with the highest one in the list. Returns
    /// false with no list when nothing matches, and the caller then keeps the group as it was.
    /// </summary>
    private Tuple<Boolean, List<CandidateAttribute>> reorderCandidateAttributes(CandidateStats a_candidateStats, List<CandidateAttribute> a_attrs, IATLog a_log)
    {
      if (a_candidateStats == null)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      if (a_attrs == null)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      if (a_attrs.Count() < 1)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      var ipAddr = a_candidateStats.IPAddress;
      if (String.IsNullOrEmpty(ipAddr))
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      // A port of -1 tells areAddressesEqual to compare addresses only.
      Int32 port = a_candidateStats.Port;
      if (m_comparePorts == false)
      {
        port = -1;
      }

      // Starting at 0 means only candidates with a positive priority can become maxPrioAttr; if
      // all are 0, no priority changes.
      Int64 maxPrio = 0;
      CandidateAttribute maxPrioAttr = null;
      CandidateAttribute searchAttr = null;

      var retVal = new List<CandidateAttribute>();

      var firstAttr = a_attrs.FirstOrDefault();
      try
      {
        foreach (var a in a_attrs)
        {
          if (a != null)
          {
            var prio = a.Priority;
            if (prio > maxPrio)
            {
              maxPrio = prio;
              maxPrioAttr = a;
            }

            // Matching candidates are held aside instead of added; if several match, the last one
            // becomes searchAttr and the earlier ones are not in the returned list.
            if (areAddressesEqual(ipAddr, port, a))
            {
              searchAttr = a;
            }
            else
            {
              retVal.Add(a);
            }
          }
        }
      }
      catch
      {
        // Ignore
      }

      if (searchAttr == null)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      var v = ATLogVerifier.Verify(a_log);

      // Example: with candidates B (priority 200) then A (priority 100), where only A matches,
      // searchAttr is A, maxPrioAttr is B and the list becomes [A, B]; the swap below then sets A
      // to 200 and B to 100.
      retVal.Insert(0, searchAttr);

      // The trace is written only when the match was not already first in the group.
      if (searchAttr != firstAttr)
      {
        v.TRACE(
          () =>
          {
            return String.Format("Moved candidate {0} to front. Previous {1}",
              searchAttr, firstAttr);
          });
      }

      // The two priorities are swapped, so the group keeps the same set of priority values; when
      // the match already holds the top priority the swap changes nothing. These are the same
      // objects that are re-added to the SDP, so the new values are what gets sent.
      if (maxPrioAttr != null)
      {
        maxPrio = maxPrioAttr.Priority;
        var searchPrio = searchAttr.Priority;
        searchAttr.Priority = maxPrio;
        maxPrioAttr.Priority = searchPrio;
        v.TRACE(
          () =>
          {
            return String.Format("Changed priority of {0} from {1} to {2}",
              searchAttr, searchPrio, maxPrio);
          });
        v.TRACE(
          () =>
          {
            return String.Format("Changed priority of {0} from {1} to {2}",
              maxPrioAttr, maxPrio, searchPrio);
          });
      }

      return new Tuple<Boolean, List<CandidateAttribute>>(true, retVal);
    }

    /// <summary>
    /// Adds each group's list back to the media description in the dictionary's enumeration order.
    /// Returns true even when some lists add nothing.
    /// </summary>
    private static Boolean setLocalCandidates(MediaDescription a_desc, Dictionary<Int32, List<CandidateAttribute>> a_candidateAttrs, Boolean a_disableIpV6)
    {
      if (a_desc == null)
      {
        return false;
      }

      if (a_candidateAttrs == null)
      {
        return false;
      }

      if (a_candidateAttrs.Count < 1)
      {
        return false;
      }

      foreach (var ca in a_candidateAttrs)
      {
        var l = ca.Value;
        if (l != null)
        {
          setLocalCandidates(a_desc, l, a_disableIpV6);
        }
      }

      return true;
    }

    /// <summary>
    /// Appends each candidate that has a non-empty connection address; when a_disableIpV6 is set,
    /// an address containing a colon is taken as IPv6 and skipped. Returns true for any non-empty
    /// list, even if every candidate was skipped.
    /// </summary>
    private static Boolean setLocalCandidates(MediaDescription a_desc, List<CandidateAttribute> a_candidateAttrs, Boolean a_disableIpV6)
    {
      if (a_desc == null)
      {
        return false;
      }

      if (a_candidateAttrs == null)
      {
        return false;
      }

      var x = a_desc.ToString();

      if (a_candidateAttrs.Count < 1)
      {
        return false;
      }

      foreach (var a in a_candidateAttrs)
      {
        var ipAddr = a.ConnectionAddress;

        if (String.IsNullOrEmpty(ipAddr) == false)
        {
          if (a_disableIpV6 == true && ipAddr.Contains(':'))
          {
          }
          else
          {
            a_desc.AddMediaAttribute(a);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Removes each given attribute from the media description; returns true only if the loop
    /// completes without throwing.
    /// </summary>
    private static Boolean removeCandidateAttributes(MediaDescription a_desc, Attribute[] a_removeAttrs)
    {
      if (a_desc == null)
      {
        return false;
      }

      if (a_removeAttrs == null)
      {
        return false;
      }

      if (a_removeAttrs.Count() < 1)
      {
        return false;
      }

      try
      {
        foreach (var a in a_removeAttrs)
        {
          a_desc.RemoveMediaAttribute(a);
        }

        return true;
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// Decides whether a new active candidate counts as a change worth saving: by IP only by
    /// default, by IP and port when ComparePorts is true. A null on either side counts as
    /// different.
    /// </summary>
    private Boolean areEqual(CandidateStats a_canidateStats, CandidateStats a_canidateStats2)
    {
      if (a_canidateStats == null)
      {
        return false;
      }

      if (a_canidateStats2 == null)
      {
        return false;
      }

      if (m_comparePorts == true)
      {
        return areAddressesEqual(a_canidateStats.IPAddress, a_canidateStats.Port, a_canidateStats2.IPAddress, a_canidateStats2.Port);
      }

      return areIPAddressesEqual(a_canidateStats.IPAddress, a_canidateStats2.IPAddress);
    }

    /// <summary>
    /// Asks the connection for its stats and, in the Then callback, finds the local candidate whose
    /// Id equals the active pair's LocalCandidateId. The value returned is whatever the callback
    /// has assigned by the time Then returns, otherwise null.
    /// </summary>
    private static CandidateStats getActiveLocalCandidate(VALMEBEX.IceLink.Connection a_connection)
    {
      if (a_connection == null)
      {
        return null;
      }

      CandidateStats localStats = null;
      try
      {
        a_connection.GetStats().Then
        (
          stats =>
          {
            // Only the first media stream's transport is inspected.
            var transportStats = stats.MediaStreams[0].Transport;
            if (transportStats == null)
            {
              return;
            }

            var localCandidates = transportStats.LocalCandidates;
            if (localCandidates == null)
            {
              return;
            }

            var activeCandidatePair = transportStats.ActiveCandidatePair;
            if (activeCandidatePair == null)
            {
              return;
            }

            // The active pair carries only candidate ids, so the matching stats entry is looked up
            // in the local candidates array; the first match wins.
            var localCandidateId = activeCandidatePair.LocalCandidateId;

            for (Int32 i = 0; i < localCandidates.Length; i++)
            {
              var stats1 = localCandidates[i];
              if (stats1 != null)
              {
                if (stats1.Id == localCandidateId)
                {
                  localStats = stats1;
                  break;
                }
              }
            }
          }
        );
      }
      catch
      {
        // Ignore
      }

      return localStats;
    }

    private static Tuple<CandidateStats, CandidateStats> getActiveCandidates(VALMEBEX.IceLink.Connection a_connection)
    {
      if (a_connection == null)
      {
        return null;
      }

      CandidateStats localStats = null;
      CandidateStats remoteStats = null;
      try
      {
        a_connection.GetStats().Then
        (
          stats =>
          {
            var transportStats = stats.MediaStreams[0].Transport;
            if (transportStats == null)
            {
              return;
            }

            var localCandidates = transportStats.LocalCandidates;
            if (localCandidates == null)
            {
              return;
            }

            var remoteCandidates = transportStats.RemoteCandidates;
            if (remoteCandidates == null)
            {
              return;
            }

            var activeCandidatePair = transportStats.ActiveCandidatePair;
            if (activeCandidatePair == null)
            {
              return;
            }

            var localCandidateId = activeCandidatePair.LocalCandidateId;
            var remoteCandidateId = activeCandidatePair.RemoteCandidateId;

            for (Int32 i = 0; i < localCandidates.Length; i++)
            {
              var stats1 = localCandidates[i];
              if (stats1 != null)
              {
                if (stats1.Id == localCandidateId)
                {
                  localStats = stats1;
                  break;
                }
              }
            }

            for (Int32 i = 0; i < remoteCandidates.Length; i++)
            {
              var stats2 = remoteCandidates[i];
              if (stats2 != null)
              {
                if (stats2.Id == remoteCandidateId)
                {
                  remoteStats = stats2;
                  break;
                }
              }
            }
          }
        );
      }
      catch
      {
        // Ignore
      }

      return new Tuple<CandidateStats, CandidateStats>(localStats, remoteStats);
    }

    /// <summary>
    /// Callers either hold m_lock or run before the instance is published. The active candidate is
    /// replaced only when the registry yields one, so a failed load keeps any value already in
    /// memory.
    /// </summary>
    private Boolean load()
    {
      try
      {
        var localCandidate = readRegistryLocalCandidate();
        if (localCandidate != null)
        {
          m_activeLocalCandidate = localCandidate;
          return true;
        }
      }
      catch
      {
        // Ignore
      }

      return false;
    }

    /// <summary>
    /// Reads the configured value and parses it; a missing key, a missing or empty value, a
    /// non-string value or any exception, including one from FromJson, gives null.
    /// </summary>
    private CandidateStats readRegistryLocalCandidate()
    {
      String regValue = null;
      try
      {
        RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegKeyCandidateCache);
        if (regKey == null)
        {
          return null;
        }

        // The default "" makes a missing value look empty, and the as String cast turns a value of
        // another registry type into null; both end in the null return below.
        regValue = regKey.GetValue(m_regValLocalCandidate, "") as String;
        regKey.Close();

        if (String.IsNullOrEmpty(regValue))
        {
          return null;
        }

        return CandidateStats.FromJson(regValue);
      }
      catch
      {
      }

      return null;
    }

    /// <summary>
    /// Stores the candidate's JSON form under the configured value name, creating the key when it
    /// does not exist. Returns false for a null candidate, empty JSON or any registry error.
    /// </summary>
    private Boolean writeRegistryLocalCandidate(CandidateStats a_localCandidate)
    {
      if (a_localCandidate == null)
      {
        return false;
      }

      var jsonValue = a_localCandidate.ToJson();
      if (String.IsNullOrEmpty(jsonValue))
      {
        return false;
      }

      try
      {
        RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegKeyCandidateCache, RegistryKeyPermissionCheck.Default);
        if (regKey == null)
        {
          return false;
        }

        regKey.SetValue(m_regValLocalCandidate, jsonValue, RegistryValueKind.String);
        regKey.Close();

        return true;
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// Matches by address only, passing -1 as the port.
    /// </summary>
    static private Tuple<Boolean, List<CandidateAttribute>> reorderCandidateAttributes(String a_ipAddr, Attribute[] a_attrs)
    {
      return reorderCandidateAttributes(a_ipAddr, -1 /*ignore port*/, a_attrs);
    }

    /// <summary>
    /// Flat variant used by the debug path: it takes any attribute array, ignores entries that are
    /// not candidates, and moves the address match to the front. Instead of swapping priorities, it
    /// gives the match the top priority and sets the previous top holder one lower.
    /// </summary>
    static private Tuple<Boolean, List<CandidateAttribute>> reorderCandidateAttributes(String a_ipAddr, Int32 a_port, Attribute[] a_attrs)
    {
      if (String.IsNullOrEmpty(a_ipAddr))
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      if (a_attrs == null)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      if (a_attrs.Count() < 1)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      Int64 maxPrio = 0;

      CandidateAttribute maxPrioAttr = null;
      CandidateAttribute searchAttr = null;

      var retVal = new List<CandidateAttribute>();

      try
      {
        foreach (var a in a_attrs)
        {
          var candidateAttribute = a as CandidateAttribute;
          if (candidateAttribute != null)
          {
            var prio = candidateAttribute.Priority;
            if (prio > maxPrio)
            {
              maxPrio = prio;
              maxPrioAttr = candidateAttribute;
            }

            if (areAddressesEqual(a_ipAddr, a_port, candidateAttribute))
            {
              searchAttr = candidateAttribute;
            }
            else
            {
              retVal.Add(candidateAttribute);
            }
          }
        }
      }
      catch
      {
      }

      if (searchAttr == null)
      {
        return new Tuple<Boolean, List<CandidateAttribute>>(false, null);
      }

      retVal.Insert(0, searchAttr);

      // Example: a top priority of 200 on another candidate gives the match 200 and that candidate
      // 199.
      if (maxPrioAttr != null)
      {
        maxPrio = maxPrioAttr.Priority;
        searchAttr.Priority = maxPrio;
        maxPrioAttr.Priority = maxPrio - 1;
      }

      return new Tuple<Boolean, List<CandidateAttribute>>(true, retVal);
    }

    static private Boolean areAddressesEqual(String a_ipAddress, Int32 a_port, CandidateAttribute a_candidateAttr)
    {
      if (a_candidateAttr == null)
      {
        return false;
      }

      return areAddressesEqual(a_ipAddress, a_port, a_candidateAttr.ConnectionAddress, a_candidateAttr.Port);
    }

    /// <summary>
    /// Compares two endpoints. A negative port on either side means only the addresses are
    /// compared; otherwise the ports must be equal first, and then the addresses. Empty addresses
    /// and any exception count as not equal.
    /// </summary>
    static private Boolean areAddressesEqual(String a_ipAddress, Int32 a_port, String a_ipAddress2, Int32 a_port2)
    {
      if (String.IsNullOrEmpty(a_ipAddress))
      {
        return false;
      }

      if (String.IsNullOrEmpty(a_ipAddress2))
      {
        return false;
      }

      // For example, ports -1 and 5000 compare by address alone, while 5000 and 5001 are unequal
      // even for the same address.
      if (a_port < 0 || a_port2 < 0)
      {
        try
        {
          if (areIPAddressesEqual(a_ipAddress, a_ipAddress2))
          {
            return true;
          }
        }
        catch
        {
        }

        return false; //fall through is no IP's or different
      }

      try
      {
        var port = Int32.Parse(a_port.ToString());
        var port2 = Int32.Parse(a_port2.ToString());
        if (port != port2)
        {
          return false; //ports are different
        }

        if (areIPAddressesEqual(a_ipAddress, a_ipAddress2))
        {
          return true; //ok only if ports are the same
        }
      }
      catch
      {
      }

      return false; //fall through is no IP's
    }

    /// <summary>
    /// Null or empty strings never match, even each other. Identical text matches at once;
    /// otherwise both strings must parse as IP addresses and be equal as IPAddress values.
    /// </summary>
    static private Boolean areIPAddressesEqual(String a_ipAddress, String a_ipAddress2)
    {
      if (String.IsNullOrEmpty(a_ipAddress))
      {
        return false;
      }

      if (String.IsNullOrEmpty(a_ipAddress2))
      {
        return false;
      }

      if (a_ipAddress.CompareTo(a_ipAddress2) == 0)
      {
        return true; //exact matching IP's
      }

      //different notation for IP's
      try
      {
        // Parsing lets two notations of one address match, such as a compressed and a fully
        // written IPv6 address; text that does not parse matches only when it was identical.
        IPAddress ipAddr;
        if (IPAddress.TryParse(a_ipAddress, out ipAddr) == false)
        {
          return false;
        }

        IPAddress ipAddr2;
        if (IPAddress.TryParse(a_ipAddress2, out ipAddr2) == false)
        {
          return false;
        }

        if (ipAddr.Equals(ipAddr2))
        {
          return true;
        }
      }
      catch
      {
      }

      return false; //fall through is no IP's
    }
  }
}
