using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using Unity;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// Client for the telephony service that caches dial parameters per GUID and the well-known
  /// numbers, and refreshes both when the service connects or reports a change.
  /// </summary>
  public sealed class ATTService : IDisposable, ITelephonyServiceCallback
  {
    private readonly ATContractWrapper<ITelephonyService, ITelephonyServiceCallback> m_service;
    /// <summary>
    /// Static, so every ATTService instance in the process reuses the same dial parameter objects
    /// instead of building a new one for each instance.
    /// </summary>
    private static readonly ConcurrentDictionary<ATGuid, CnoServiceClass> m_cnoServiceShared = new ConcurrentDictionary<ATGuid, CnoServiceClass>();
    /// <summary>
    /// Per-instance view of the dial parameters this instance has asked for; a change event only
    /// refreshes the GUIDs held here.
    /// </summary>
    private readonly ConcurrentDictionary<ATGuid, CnoServiceClass> m_cnoService = new ConcurrentDictionary<ATGuid, CnoServiceClass>();
    private bool m_disposed = false;
    /// <summary>
    /// UMDialParm special GUID (flag parameter) with a similar name to the DialParm but specific separate parameters defined for the VoiceMail configuration
    /// </summary>
    public static readonly ATGuid UMDialParamGuid = new ATGuid("4F2DEB58-7B84-4C06-86EF-FB03DB503471");
    #region Wellknown service phone numbers
    /// <summary>
    /// Keyed by the number itself, so a lookup with a number that has a valid hash code is a single
    /// dictionary hit.
    /// </summary>
    private readonly ConcurrentDictionary<ATTCallNumber, System.Tuple<ATTCallNumber, ATTInternalNumberType>> m_wellknownNumbers = new ConcurrentDictionary<ATTCallNumber, System.Tuple<ATTCallNumber, ATTInternalNumberType>>();
    /// <summary>
    /// Holds the CNO hashes of the voicemail service entries; a number counts as voicemail when its
    /// own hash starts with one of them.
    /// </summary>
    private readonly ATThreadSafeList<string> m_voiceMailPrefix = new ATThreadSafeList<string>();
    private readonly ATThreadSafeList<ATTInternalNumberMatch> m_numberMatch = new ATThreadSafeList<ATTInternalNumberMatch>();
    private bool m_enableWellknownNumbers = false;
    #endregion

    public ATTService(IUnityContainer a_unity)
    {
      // The wrapper gets this instance as the callback target, so server events arrive through
      // ITelephonyServiceCallback.OnChanged.
      m_service = ATContractWrapper<ITelephonyService, ITelephonyServiceCallback>.Create(a_unity, this);
      m_service.OnConnected += m_service_OnConnected;
      m_service.OnDisconnected += m_service_OnDisconnected;
    }

    public void Dispose()
    {
      if (!m_disposed)
      {
        // Set before disposing so a second Dispose call does nothing.
        m_disposed = true;
        ATCSServices.SafeDispose(m_service);
      }
    }

    /// <summary>
    /// A connect or reconnect is handled like a server change event for both kinds of data, so the
    /// caches are reloaded after any outage.
    /// </summary>
    private void m_service_OnConnected(object sender, ATEventArg<bool> e)
    {
      (this as ITelephonyServiceCallback).OnChanged(ATTServiceEventFlags.WellknownNumbers | ATTServiceEventFlags.DialParam, null);
    }
    private void m_service_OnDisconnected(object sender, ATEventArg<string> e)
    {
    }

    #region ITelephonyServiceCallback implementation
    /// <summary>
    /// Random delay to reduce network load when multiple clients reconnects at the same time
    /// </summary>
    private Task RandomDelay()
    {
      // Waits somewhere between 0 and 20 seconds, so clients that reconnect together do not all
      // call the server at once.
      return Task.Delay(m_rand.Next(20000));
    }
    /// <summary>
    /// async void: any exception would have no caller to reach, so the body catches and drops
    /// everything.
    /// </summary>
    async void ITelephonyServiceCallback.OnChanged(ATTServiceEventFlags a_changed, object a_data)
    {
      try
      {
        if (!IsServiceConnected)
          return;
        // Compared with == and not HasFlag, so only a pure DialParam event that carries a GUID
        // refreshes that one entry; combined flags fall through to a full refresh.
        if (a_changed == ATTServiceEventFlags.DialParam && a_data is ATGuid)
        {
          // Update dial param if we have data for that guid
          var guid = (ATGuid)a_data;
          // GUIDs nobody has asked for are not fetched, which keeps the cache from growing because
          // of server events.
          if (m_cnoService.ContainsKey(guid))
          {
            // Random delay to reduce network load when multiple clients reconnects at the same time
            await RandomDelay().ContinueWith(t => GetCnoService(guid, true)).ContinueWithThreadPool(false);
          }
          return;
        }

        if (a_changed.HasFlag(ATTServiceEventFlags.DialParam))
        {
          // A copy of the keys is taken before the delay, so entries added meanwhile are not
          // refreshed this time.
          var guids = m_cnoService.Keys.ToList();
          if (guids.Count > 0)
          {
            // Random delay to reduce network load when multiple clients reconnects at the same time
            await RandomDelay().ContinueWith(t =>
            {
              guids.ForEach(g => GetCnoService(g, true));
            }).ContinueWithThreadPool(false);
          }
        }

        // Nothing is loaded while the feature is off; turning it on loads through
        // EnableWellknownNumbers.
        if (a_changed.HasFlag(ATTServiceEventFlags.WellknownNumbers) && EnableWellknownNumbers)
        {
          // Random delay to reduce network load when multiple clients reconnects at the same time
          await RandomDelay().ContinueWith(t =>
          {
            UpdateWellknownNumbers();
          }).ContinueWithThreadPool(false);
        }
      }
      catch { }
    }
    #endregion

    public bool IsServiceConnected
    {
      // Service versions below 10 count as not connected, so every fetch in this class is skipped
      // against them.
      get { return m_service.IsConnected && (int)m_service.ClientVersion >= 10; }
    }

    /// <summary>
    /// Gets whether the service has received Wellknown Numbers (VoiceMail, Conferences etc.) via service event. This information is important if a consumer of the ATPhoneLib
    /// needs this values before Wellknown Numbers have been received. Then EnableWellknownNumbers will synchronously wait until Wellknown Numbers has been received for the 
    /// first time (always true for this property).
    /// </summary>
    public bool HasWellknownNumbers { get; private set; }

    /// <summary>
    /// Enables Wellknown Numbers support via local property and callback via service events (notification only). If the host supports WellknownNumbers (host version >= 5.8.12) 
    /// additional functionality provided: 
    ///       - This call blocks until the WellknownNumbers has been received from the server (service).
    ///       - Wellknown numbers needs to be supported as per ObjectModel
    /// <para/>
    /// Depending on the client version, the numbers will be populated with the default XXXX/HTTP values or with the actual values as per CNO Model.
    /// </summary>
    public async Task EnableWellknownNumbersAsync()
    {
      // The field is set directly, not through the property, so this method alone runs the load
      // and the caller can await it.
      m_enableWellknownNumbers = true;
      await Task.Run(() =>
      {
        UpdateWellknownNumbers();
      }).ConfigureAwait(false);
    }
    public bool EnableWellknownNumbers
    {
      get { return m_enableWellknownNumbers; }
      set
      {
        if (value == m_enableWellknownNumbers)
          return;

        m_enableWellknownNumbers = value;
        // Turning the feature off empties every cache and resets HasWellknownNumbers, so lookups
        // return Unknown until it is on again.
        if (value == false)
        {
          HasWellknownNumbers = false;
          m_wellknownNumbers.Clear();
          m_voiceMailPrefix.Clear();
          m_numberMatch.Clear();
        }
        else
        {
          // Runs as fire and forget; the setter returns before the numbers have loaded.
          Task.Run(() =>
          {
            UpdateWellknownNumbers();
          });
        }
      }
    }

    private void UpdateWellknownNumbers()
    {
      try
      {
        if (!IsServiceConnected)
          return;
        bool notify = false;
        string config = null;
        ATTCltRoot.AddOptionBool(ref config, "EnableNumberMatch", true);
        var numbers = m_service.Interface.GetWellknownNumbers(config);
        // An empty server answer clears everything, but listeners are told only when something was
        // cached before.
        if (numbers == null || numbers.Count == 0)
        {
          notify = m_wellknownNumbers.Count > 0 || m_voiceMailPrefix.Count > 0;
          m_wellknownNumbers.Clear();
          m_voiceMailPrefix.Clear();
          m_numberMatch.Clear();
        }
        else
        {
          // These hashes are saved as voicemail prefixes before the removal below takes those
          // entries out of the exact-match list.
          var filterExtractHashCode = numbers.Where(n => n.Item1.CnoType == enumCallNumbers.CN_TRANSFER_LAST && n.Item2 == ATTInternalNumberType.VoiceMail).Select(n => n.Item1.GetCnoHash()).ToList();
          filterExtractHashCode.RemoveAll(n => string.IsNullOrEmpty(n));
          // Each multi-number entry keeps its own dial parameters from Item3, so the match uses
          // the settings for that number.
          var filterExtractMultiNumbers = numbers.Where(n => n.Item1.CnoType == enumCallNumbers.CN_ALL_MASK).Select(n => new ATTInternalNumberMatch(GetCnoService(n.Item3), n.Item1.GetCnoHash(), n.Item2)).ToList();
          //Filter all other wellknown numbers
          numbers.RemoveAll(n => n.Item1.CnoType >= enumCallNumbers.CN_TRANSFER_LAST);

          // Replaced only when the content differs, so an identical reload raises no OnChanged
          // event.
          if (!m_voiceMailPrefix.SequenceEqual(filterExtractHashCode))
          {
            m_voiceMailPrefix.Swap(filterExtractHashCode);
            notify = true;
          }

          if (!m_numberMatch.SequenceEqual(filterExtractMultiNumbers, ATTInternalNumberMatch.CompareEqualConfig))
          {
            m_numberMatch.Swap(filterExtractMultiNumbers);
            notify = true;
          }

          //Remove removed numbers
          foreach (var number in m_wellknownNumbers.Keys.ToList())
          {
            // Entries that are cached but missing from the new server list are dropped, which
            // raises a change.
            if (!numbers.Any(it => it.Item1 == number))
            {
              System.Tuple<ATTCallNumber, ATTInternalNumberType> tuple;
              if (m_wellknownNumbers.TryRemove(number, out tuple))
                notify = true;
            }
          }
          foreach (var it in numbers)
          {
            // Only an exact lookup is done here; prefix and pattern matches must not hide an entry
            // that is new.
            var cur = SearchWellknownNumber(it.Item1, false, true);
            // The entry is rebuilt when it is new, its type changed, or it moved to different dial
            // parameters.
            if (cur == null || cur.Item2 != it.Item2 || cur.Item1.CnoServiceGuid != it.Item3)
            {
              var number = it.Item1;
              var svcCno = GetCnoService(it.Item3);
              if (svcCno != null)
              {
                //Workaround .NET or COM behavior because this field appears to be copied by value and updates didn't work
                number = new ATTCallNumber(it.Item1.GetCallNumber(), svcCno);
              }
              if (cur != null)
              {
                //Workaround .NET or COM behavior because this field appears to be copied by value and updates didn't work
                //Remove entry so the old service can be collected
                System.Tuple<ATTCallNumber, ATTInternalNumberType> remove;
                // The old key is removed first because a number with new dial parameters may not
                // match the old key.
                m_wellknownNumbers.TryRemove(cur.Item1, out remove);
              }
              m_wellknownNumbers.AddOrUpdate(number, System.Tuple.Create(number, it.Item2), (k, v) => System.Tuple.Create(number, it.Item2));
              notify = true;
            }
          }
        }
        // Set even when the server returned nothing; it marks that one load finished, not that
        // numbers exist.
        HasWellknownNumbers = true;
        if (notify)
        {
          OnChanged.SaveInvoke(this, new ATEventArg<ATTServiceEventFlags>(ATTServiceEventFlags.WellknownNumbers));
        }
      }
      catch (Exception ex)
      {
        // Failures are logged and swallowed, so callers and the callback never see an exception
        // from here.
        ATTCltRoot.Log.Fail("ATTService.GetCnoService", ex);
      }
    }
    public ICollection<System.Tuple<ATTCallNumber, ATTInternalNumberType>> WellknownNumbers
    {
      get { return m_wellknownNumbers.Values; }
    }

    public Tuple<ATTCallNumber, ATTInternalNumberType> SearchWellknownNumber(ATTCallNumber a_number, bool a_useHashCode = true)
    {
      return SearchWellknownNumber(a_number, a_useHashCode, false);
    }
    private Tuple<ATTCallNumber, ATTInternalNumberType> SearchWellknownNumber(ATTCallNumber a_number, bool a_useHashCode, bool a_useNumbersOnly)
    {
      // An empty number is never looked up and comes back as Unknown.
      if (ATTCallNumber.IsNullOrEmpty(a_number))
        return Tuple.Create(a_number, ATTInternalNumberType.Unknown);

      // A number without a valid hash code cannot be found by key, so the loop below compares each
      // entry with Equals.
      if (a_useHashCode && a_number.HasValidHashCode)
      {
        Tuple<ATTCallNumber, ATTInternalNumberType> cached;
        if (m_wellknownNumbers.TryGetValue(a_number, out cached))
          return cached;
      }
      else
      {
        foreach (var it in m_wellknownNumbers)
        {
          if (it.Key.Equals(a_number))
            return it.Value;
        }
      }
      //Use numbers only
      if (!a_useNumbersOnly)
      {
        if (m_voiceMailPrefix.Count > 0)
        {
          var n = a_number;
          // A number without dial parameters is hashed with the UM dial parameters, so it can be
          // compared with the voicemail prefixes.
          if (!n.HasValidHashCode)
            n = new ATTCallNumber(n.GetCallNumber(), GetCnoService(UMDialParamGuid));
          var cno = n.GetCnoHash();
          if (!string.IsNullOrEmpty(cno) && m_voiceMailPrefix.Any(it => cno.StartsWith(it)))
            return new Tuple<ATTCallNumber, ATTInternalNumberType>(a_number, ATTInternalNumberType.VoiceMail);
        }
        foreach (var it in m_numberMatch)
        {
          if (it.IsMatch(a_number))
          {
            return new Tuple<ATTCallNumber, ATTInternalNumberType>(a_number, it.NumberType);
          }
        }
      }
      // Unknown is returned in a new tuple, never null, so callers can always read Item2.
      return new Tuple<ATTCallNumber, ATTInternalNumberType>(a_number, ATTInternalNumberType.Unknown);
    }

    public CnoServiceClass GetCnoService(ATGuid a_guid)
    {
      return GetCnoService(a_guid, false);
    }
    private CnoServiceClass GetCnoService(ATGuid a_guid, bool a_forceUpdate)
    {
      // An empty GUID never reaches the server or the caches.
      if (a_guid.IsEmptyGuid)
        return null;

      // Presumably prepares the COM apartment that CnoServiceClass needs before any of its methods
      // are called.
      Services.VerifyCoInit();
      CnoServiceClass svc = null;
      try
      {
        m_cnoService.TryGetValue(a_guid, out svc);
        // Fetched when not cached, when never filled (ModifyTime 0), or when forced.
        if ((svc == null || svc.ModifyTime == 0) || a_forceUpdate)
        {
          var valid = false;
          if (svc == null)
          {
            //Use the dialparams in a static collection instead of creating an instance for each call. Saves lot of RAM because the numbers are
            //rarely deleted or changed but the instances are disposed after each call.
            m_cnoServiceShared.TryGetValue(a_guid, out svc);
          }

          if (IsServiceConnected)
          {
            valid = true;
            string config = null;
            if (svc.CnoServiceCurrentStreamVersion() > 0)
            {
              ATTCltRoot.AddOptionInt(ref config, "DataVersion", svc.CnoServiceCurrentStreamVersion());
            }
            // Sends the known ModifyTime, so a null or empty answer means nothing new and the
            // cached instance is kept.
            var dialParamInfo = m_service.Interface.GetDialParam(a_guid, svc == null ? 0 : svc.ModifyTime, config);
            if (dialParamInfo != null && !string.IsNullOrEmpty(dialParamInfo.Item1))
            {
              bool isExists = svc != null;
              if (svc == null)
              {
                //The DotNetCno has a bug when the data stream is empty on start up so create a CnoService with empty data. 
                //This is a known bug in DotNetCno but only appears only if the first assignment was with an empty string. If this happens SpecificData 
                //remains null.
                svc = Services.InvokeOnMTA(() => new CnoServiceClass());
                svc.DisableRegistryStorage = true;
              }
              svc.set_StringStream(Type.Missing, dialParamInfo.Item1);
              if (!isExists)
              {
                //Try to insert into static collection if another process has changed the value in the meantime.
                svc = m_cnoServiceShared.AddOrUpdate(a_guid, svc, (g, x) => x);
              }
            }
          }
          if (valid && svc != null)
          {
            // Stored only when the server was reachable, so an offline call is not cached for this
            // instance and is retried on the next call.
            svc = m_cnoService.AddOrUpdate(a_guid, svc, (g, x) => x);
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure returns null, so callers must handle a null result.
        svc = null;
        ATTCltRoot.Log.Fail("ATTService.GetCnoService", ex);
      }
      return svc;
    }
    private static readonly Random m_rand = new Random();

    public event EventHandler<ATEventArg<ATTServiceEventFlags>> OnChanged;
  }
}
