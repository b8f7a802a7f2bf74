/*
 * Plays call-progress tones and ringtones for the softphone and keeps its audio device lists
 * current. FindRingbackState reduces call states to one tone state. RefreshRingback uses it under
 * m_ringbackLock to start, replace or stop a looping NAPlaySound kept in m_ringback, and
 * SignalOnHook does the same for an on-hook tone in m_onHook. DoPlayRingTone resolves a ringtone
 * file and a set of render devices and returns one disposable that plays on all of them.
 * RefreshDevices enumerates active audio devices, swaps the cached lists, updates the default
 * device names and reselects devices, optionally after a debounce delay.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.Resources;
using NAudio.CoreAudioApi;
using NAudio.Wave;
namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	using CallState = ATTSoftphoneCallBase.CallState;

	public sealed partial class SoftphoneIceLink : ATTSoftphoneBase<FMCall>, IATTSoftphoneClient, IATTSoftphoneBase, INotifyPropertyChanged
	{
	  /// <summary>
	  /// Reduces the signalling, dialling and busy entries to one tone state; the highest CallState seen
	  /// wins, so a later, lower entry never downgrades it. Returns null on null or when no entry
	  /// maps to a tone.
	  /// </summary>
	  private static CallState? FindRingbackState(IEnumerable<Tuple<enumCallStates, enumCallStateFlags>> a_states)
	  {
	    if (a_states == null)
	    {
	      return null;
	    }

	    CallState? ring = null;
	    foreach (var t in a_states)
	    {
	      var stcs = t.Item1;
	      var flags = t.Item2;
	      switch (stcs)
	      {
	      case enumCallStates.CS_SIGNALLING:
	      case enumCallStates.CS_DIALING:
	        // Masking both direction bits means only an entry with the incall bit set and the
	        // outcall bit clear counts as incoming.
	        var dir = flags & (enumCallStateFlags.CSA_INCALL | enumCallStateFlags.CSA_OUTCALL); // incoming vs. outgoing
	        if (dir == enumCallStateFlags.CSA_INCALL)
	        {
	          if (ring.GetValueOrDefault() < CallState.Connecting)
	            ring = CallState.Connecting;   // at least ringtone
	        }
	        // ringback has priority
	        if ((flags & enumCallStateFlags.CSA_RINGBACK) != 0)
	        {
	          // A ringback entry maps to ConnectingRingback; since the checks only ever raise the
	          // value, it lifts an incoming Connecting state up to ConnectingRingback.
	          if (ring.GetValueOrDefault() < CallState.ConnectingRingback)
	            ring = CallState.ConnectingRingback;
	        }
	        else if (ring.GetValueOrDefault() < CallState.Connecting)
	        {
	          ring = CallState.Connecting;
	        }
	        break;
	      case enumCallStates.CS_BUSY:
	        // Busy is applied with the same "only raise" rule, so its rank in CallState decides
	        // whether it beats ringback.
	        if (ring.GetValueOrDefault() < CallState.Busy)
	          ring = CallState.Busy;
	        break;
	      }
	    }
	    return ring;
	  }

	  // Overload for arrays
	  private static CallState? FindRingbackState(params CallState[] a_states)
	  {
	    // The cast picks the IEnumerable<CallState> overload instead of calling this one again; a
	    // null array stays null and yields null.
	    return FindRingbackState(a_states as IEnumerable<CallState>);
	  }

	  // Additional overload for already extracted CallState (if the caller already mapped)

	  private static CallState? FindRingbackState(IEnumerable<CallState> a_states)
	  {
	    if (a_states == null)
	      return null;

	    CallState? ring = null;
	    foreach (var state in a_states)
	    {
	      // Only Ringing, ConnectingRingback and Busy take part; every other state is ignored,
	      // and the highest of these by enum order wins.
	      switch (state)
	      {
	      case CallState.Ringing:
	      case CallState.ConnectingRingback:
		        case CallState.Busy:
	        if (ring.GetValueOrDefault() < state)
	          ring = state;
	        break;
	      }
	    }
	    return ring;
	  }

	  /// <summary>
	  /// True while m_ringback holds a player; it is read without taking m_ringbackLock.
	  /// </summary>
	  internal bool IsRingback
	  {
	    get
	    {
	      return m_ringback != null;
	    }
	  }
	  /// <summary>
	  /// A true a_stop forces the stop path; null or false lets the current call list decide which
	  /// tone, if any, should play.
	  /// </summary>
	  internal void RefreshRingback(bool? a_stop = null)
	  {
	    if (m_disposed)
	      return;
	    if (!ConfigInternal.EnableAudioSignals)
	      return;
	    IDisposable oldRingback = null;
	    try
	    {
	      IATTSoftphone connected = Connection;
	      if (connected != null && IsInService)
	      {
	        // Lifted negation: a null or false a_stop gives true here, and only a true a_stop
	        // skips straight to the stop path.
	        if (!a_stop ?? true)
	        {
	          IReadOnlyList<IATTCall> calls = connected.Line.CallList;
	          // skip test calls
	          if (calls.All(c => FindTestCall(c.Guid) == null))
	          {
	            CallState? ringback = FindRingbackState(calls.Select(c => Tuple.Create(c.State, c.Flags)));
	            if (ringback != null)
	            {
	              // Time spent waiting for the lock is measured, and a wait over 250 ms is traced.
	              var sw1 = Stopwatch.StartNew();
	              lock (m_ringbackLock)
	              {
	                sw1.Stop();
	                NAHelpers.TraceSlow(Log, sw1, 250, () => "acquired m_ringbackLock");
	                // If the same tone state is already playing, nothing is replaced, so the loop
	                // is not restarted on every refresh.
	                if (m_ringback == null || m_ringbackState != ringback)
	                {
	                  // don't ring, if there is no device
	                  string deviceName = SelectedAudioRenderDevice ?? DefaultAudioRenderCommunicationDevice;
	                  // These early returns leave the method without reaching the stop path, so
	                  // any tone already playing keeps running.
	                  if (string.IsNullOrWhiteSpace(deviceName))
	                    return;
	                  // don't ring, if there is no unheld, needing an answer call
	                  if (!HasActiveCalls(ringback == CallState.Busy))
	                    return;
	                  // The previous player is disposed before the new state is stored, so two
	                  // ringback loops never overlap.
	                  m_ringback.SafeDispose();
	                  m_ringbackState = ringback.Value;
	                  Stream ringbackSource = null;

	                  switch (ringback)
	                  {

	                  case CallState.Ringing:
	                    // Bits of AudioSignalFlags suppress single tones: 8 for Ringing, 2 for
	                    // ConnectingRingback and 4 for Busy. A set bit leaves ringbackSource null,
	                    // so nothing plays, but m_ringbackState is still updated.
	                    if (((int)ConfigInternal.AudioSignalFlags & 8) == 0)
	                      ringbackSource = TelephonySoftphoneIceLinkV3.ringback_clean_1;
	                    // Ringing uses the ringback sound and is stored as ConnectingRingback, so a
	                    // later switch between the two does not restart the tone.
	                    m_ringbackState = CallState.ConnectingRingback;
	                    break;
	                  case CallState.ConnectingRingback:
	                    if (((int)ConfigInternal.AudioSignalFlags & 2) == 0)
	                      ringbackSource = TelephonySoftphoneIceLinkV3.ringback_clean_1;
	                    break;
	                  case CallState.Busy:
	                    if (((int)ConfigInternal.AudioSignalFlags & 4) == 0)
	                      ringbackSource = TelephonySoftphoneIceLinkV3.busy_clean_1;
	                    break;
	                  }

	                  if (ringbackSource != null)
	                  {
	                    var sw2 = Stopwatch.StartNew();

	                    // The volume is read through a callback rather than fixed once, and the
	                    // sound loops until disposed.
	                    m_ringback = new NAPlaySound(ringbackSource, a_device: deviceName, a_getVolume: () => { return ActiveSignalVolume(); }, a_loop: true, a_audioMixerHelpers: AudioMixerHelpers, a_log: Log);
	                    sw2.Stop();
	                    NAHelpers.TraceSlow(Log, sw2, 250, () => "new NAPlaySound (ringback total)");
	                    Log.TRACE("Ringback ON: state={0}", ringback);
	                  }
	                }
	              }
	              // Returning here skips the stop block whenever a tone state was found, even if
	              // the suppression flags left nothing playing.
	              return;
	            }
	          }
	        }
	      }
	    }
	    catch (Exception e)
	    {
	      // After an error, control falls through to the stop path, so a failed refresh silences
	      // the ringback.
	      Log.ERROR(e);
	    }

	    // The player is taken out under the lock but disposed outside it, which keeps the lock
	    // hold short.
	    lock (m_ringbackLock)
	    {
	      oldRingback = m_ringback; 
	      m_ringback = null;
	    }
	    if (oldRingback != null)
	    {
	      oldRingback.SafeDispose();
	      Log.TRACE("Ringback OFF");
	    }
	  }

	  /// <summary>
	  /// Plays a looping on-hook tone after SignalOnHookDelay when the softphone is out of service
	  /// or the line state is unknown and active calls remain. Bit 32 of AudioSignalFlags turns it
	  /// off.
	  /// </summary>
	  internal void SignalOnHook()
	  {
	    if (m_disposed)
	      return;

	    if (!ActiveEnableOnHookSignal)
	      return;

	    if (((int)ConfigInternal.AudioSignalFlags & 32) != 0)
	      return;

	    try
	    {
	      var phone = Connection;
	      if (phone != null)
	      {
	        if (!IsInService || phone.Line.State == enumLineStates.LS_UNKNOWN)
	        {
	          lock (m_onHookLock)
	          {
	            // don't signal, if there is no device
	            string deviceName = SelectedAudioRenderDevice ?? DefaultAudioRenderCommunicationDevice;
	            if (string.IsNullOrWhiteSpace(deviceName))
	              return;
	            // don't signal if there is no active calls
	            if (!HasActiveCalls(true))
	              return;
	            // Any earlier on-hook tone is disposed first, so at most one stays referenced by
	            // m_onHook.
	            m_onHook.SafeDispose();
	            m_onHook = new NAPlaySound(TelephonySoftphoneIceLinkV3.onhook_clean_1, a_device: deviceName, a_getVolume: () => { return ActiveSignalVolume(); }, a_loop: true,
	              a_audioMixerHelpers: AudioMixerHelpers, a_delay: SignalOnHookDelay, a_log: Log);
	            Log.TRACE("SignalOnHook started");

	          }
	        }
	      }
	    }
	    catch (Exception e)
	    {
	      Log.ERROR(e);
	    }
	  }
	  /// <summary>
	  /// Returns a disposable that stops the ringtone, an empty ATMultiDispose when there is
	  /// nothing to play, or null after a logged error unless a_throw rethrows it.
	  /// </summary>
	  private IDisposable DoPlayRingTone(string a_ringtone = null, string a_device = null, Func<float> a_getVolume = null, bool a_throw = false)
	  {
	    if (m_disposed)
	      return null;
	    try
	    {

	      bool autoDevice = false;
	      // Ringtone fallback order: argument, then external selection, then internal selection,
	      // then the first known internal ringtone; with an empty m_ringtones the result is null
	      // and the empty-ringtone branch below returns.
	      if (a_ringtone == null)
	      {
	        a_ringtone = SelectedRingToneExternal;
	        if (string.IsNullOrEmpty(a_ringtone))
	          a_ringtone = SelectedRingToneInternal;
	        if (string.IsNullOrEmpty(a_ringtone))
	          a_ringtone = m_ringtones.FirstOrDefault(); // we always add the first one
	      }
	      // autoDevice is set whenever no device was passed, even if a_device stays null here; it
	      // adds the selected ring devices below.
	      if (a_device == null)
	      {
	        if (ActiveEnableRingSignal)
	          a_device = ActiveRenderDeviceName;
	        if (a_device == null && AutoSelectRingDeviceFlags.HasFlag(ATTAutoSelectRingDeviceFlags.DefaultCommunicationDevice))
	          a_device = DefaultAudioRenderCommunicationDevice;
	        autoDevice = true;
	      }
	      // A caller-supplied volume function wins; otherwise the active render device uses the
	      // ring signal volume and every other device uses RingVolume.
	      Func<string, Func<float>> getVolume = deviceName =>
	        {
	          return a_getVolume ?? (string.Equals(deviceName, ActiveRenderDeviceName) ? (Func<float>)(() => ActiveSignalVolume(a_ring: true)) : (() => RingVolume));
	        };

	      // Names found in m_ringtones are resolved inside RingtoneFolder; any other non-empty
	      // value must be an existing file path.
	      if (m_ringtones.Contains(a_ringtone))
	      {
	        // internal ringtone
	        a_ringtone = Path.Combine(RingtoneFolder, a_ringtone);
	      }
	      else if (string.IsNullOrEmpty(a_ringtone))
	      {
	        // no ringtone
	        return new ATMultiDispose();
	      }
	      else if (!File.Exists(a_ringtone))
	      {
	        // no valid ringtone file
	        throw new ATTSoftphoneException(new ArgumentException("a_ringtone"));
	      }



	      // With automatic selection, the previously selected ring devices come first, then the
	      // default console device only if that list is empty and the flag allows it; the resolved
	      // a_device is appended unless already present.
	      var renderDevices = new List<string>();
	      if (autoDevice)
	      {
	        // render devices requested before
	        renderDevices.AddRange(SelectedRingDevices);
	        if (renderDevices.Count == 0 && AutoSelectRingDeviceFlags.HasFlag(ATTAutoSelectRingDeviceFlags.DefaultConsoleDevice) && !string.IsNullOrEmpty(DefaultAudioRenderConsoleDevice))
	          renderDevices.Add(DefaultAudioRenderConsoleDevice);
	      }
	      if (!string.IsNullOrEmpty(a_device) && !renderDevices.Contains(a_device))
	        renderDevices.Add(a_device);

	      // m_delayNextRinging holds a start time and a delay and is consumed by this call. For
	      // example, with a delay of 5 s checked 7 s after its start time it is dropped; checked 3
	      // s after, the full 5 s delay is still passed on.
	      var deviceDelay = m_delayNextRinging;
	      m_delayNextRinging = null; // use once
	      if (deviceDelay != null && (deviceDelay.Value.Item1 + deviceDelay.Value.Item2 < DateTime.Now))
	        deviceDelay = null; // deviceDelay timeout reached

	      // A single device plays directly, and its exception reaches the outer catch; zero
	      // devices take the other branch and return an empty ATMultiDispose.
	      if (renderDevices.Count == 1)
	      {
	        // just one render device
	        return new NAPlaySound(a_ringtone, renderDevices[0], getVolume(renderDevices[0]), true, null, AudioMixerHelpers, deviceDelay?.Item2, null, Log);

	      }
	      else
	      {
	        Exception e = null;
	        // play ring tones on specified render devices
	        var ret = new ATMultiDispose();

	        foreach (var deviceName in renderDevices)
	        {
	          try
	          {
	            ret.Add(new NAPlaySound(a_ringtone, deviceName, getVolume(deviceName), true, null, AudioMixerHelpers, deviceDelay?.Item2, null, Log));
	          }
	          catch (Exception e2)
	          {
	            if (e == null)
	              e = e2;
	            Log.ERROR(e2);
	          }
	        }

	        // Failures on some devices are only logged so the rest still ring; the first exception
	        // is thrown only when every device failed.
	        if (e != null && ret.Count == 0)
	          throw e; // all render devices failed

	        return ret;
	      }
	    }
	    catch (Exception e)
	    {
	      Log.ERROR(e);
	      if (a_throw)
	        throw;
	    }
	    return null;
	  }
	  protected override async Task ConnectSignalling()
	  {
	    // On an STA thread the base connect is started on a thread-pool thread, which runs in the
	    // MTA.
	    if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
	      await Task.Run(() => base.ConnectSignalling()).ContinueWithThreadPool(); // start in MTA thread
	    else
	      await base.ConnectSignalling().ContinueWithThreadPool();
	  }
	  /// <summary>
	  /// With a_delay, each call stores its own Delay task in m_refreshDevicePending, and the
	  /// continuation refreshes only if its task is still the latest. Calls at 0 s and 0.2 s with a
	  /// 1 s delay give a single refresh at about 1.2 s.
	  /// </summary>
	  private void RefreshDevices(bool a_delay = false)
	  {
	    if (a_delay)
	    {
	      var refreshDevicePending = Task.Delay(m_refreshDeviceDelay); 
	      m_refreshDevicePending = refreshDevicePending;
	      refreshDevicePending.ContinueWith(task =>
	      {
	        // avoid queing refreshes
	        lock (m_refreshDeviceLock)
	        {
	          // The refresh below runs while this lock is held; Monitor is reentrant, so its
	          // TryEnter succeeds, and other continuations wait here.
	          if (
	            // no new refresh was scheduled during the delay
	            ReferenceEquals(task, m_refreshDevicePending))
	            RefreshDevices();
	        }
	      });
	      return;
	    }

	    // If the lock cannot be taken within m_refreshDeviceLockTimeout, this refresh is skipped
	    // rather than queued.
	    if (!Monitor.TryEnter(m_refreshDeviceLock, m_refreshDeviceLockTimeout))
	      return;
	    bool needUpdate = false;
	    try
	    {
	      var devices = NAHelpers.EnumerateAudioDevices(d => d.IsActive);
	      NAHelpers.UpdateRenderDeviceIdCache(devices); // always refresh device ID cache

	      // detect changes
	      if (!devices.SequenceEqual(m_devicesAudio))
	      {
	        // Swap returns the previous list, which is discarded here but compared for capture
	        // devices below.
	        _ = m_devicesAudio.Swap(devices);
	        Log.TRACE(() => NAHelpers.TraceDevices(devices));
	      }
	      else
	      {
	        Log.TRACE(() => $"{devices.Count} devices. Nothing has changed.");
	      }

	      // This query is lazy and is evaluated again by each SequenceEqual and Swap that uses it.
	      var renderDevices = devices.Where(d => d.IsActive && (d.IsComposite || d.IsRender)).Select(d => d.RenderName);
	      if (!renderDevices.SequenceEqual(m_devicesRender))
	      {
	        _ = m_devicesRender.Swap(renderDevices);
	      }

	      // detect TelephonyUI specific render devices
	      var dev = devices.FirstOrDefault(d => d.RenderCaps.HasFlag(ATTAudioDeviceInfo.DeviceCaps.DefaultConsole));
	      // A default console device is kept only if it also appears in the render list; otherwise
	      // the property is cleared.
	      if (dev != null && m_devicesRender.Contains(dev.RenderName))
	        DefaultAudioRenderConsoleDevice = dev.RenderName;
	      else
	        DefaultAudioRenderConsoleDevice = null;

	      if (!renderDevices.SequenceEqual(m_devicesAudioRender))
	      {
	        _ = m_devicesAudioRender.Swap(renderDevices);
	      }

	      // detect render communications device
	      dev = devices.FirstOrDefault(d => d.RenderCaps.HasFlag(ATTAudioDeviceInfo.DeviceCaps.DefaultCommunication));
	      if (dev != null && m_devicesAudioRender.Contains(dev.RenderName))
	        DefaultAudioRenderCommunicationDevice = dev.RenderName;
	      else
	        DefaultAudioRenderCommunicationDevice = null;

	      var captureDevices = devices.Where(d => d.IsActive && (d.IsComposite || d.IsCapture)).Select(d => d.CaptureName);
	      if (!captureDevices.SequenceEqual(m_devicesAudioCapture))
	      {
	        var oldValue = m_devicesAudioCapture.Swap(captureDevices);
	        // An update is needed only when opening is enabled and the capture list changes
	        // between empty and non-empty.
	        needUpdate = IsOpenEnabled && (oldValue.Count == 0) != (m_devicesAudioCapture.Count == 0);
	      }

	      // detect capture communications device
	      dev = devices.FirstOrDefault(d => d.CaptureCaps.HasFlag(ATTAudioDeviceInfo.DeviceCaps.DefaultCommunication));
	      if (dev != null && m_devicesAudioCapture.Contains(dev.CaptureName))
	        DefaultAudioCaptureCommunicationDevice = dev.CaptureName;
	      else
	        DefaultAudioCaptureCommunicationDevice = null;

	      // reselect devices according to new device list
	      if (SelectedAudioDeviceConfig.Count > 0)
	        SelectedAudioDeviceConfig = SelectedAudioDeviceConfig;
	      else
	      {
	        // Assigning a property to itself reruns its setter, so the selection is checked again
	        // against the new device lists.
	        SelectedAudioCaptureDevice = SelectedAudioCaptureDevice; // always reselect with fact flags
	        SelectedAudioRenderDevice = SelectedAudioRenderDevice; // always reselect with fact flags
	      }
	    }
	    catch (Exception e)
	    {
	      Log.ERROR(e);
	    }
	    finally
	    {
	      Monitor.Exit(m_refreshDeviceLock);
	    }

	    // The server connection is updated after the lock is released.
	    if (needUpdate)
	      UpdateActiveServerConnection();
	  }

	  internal MMDevice ActiveCaptureDeviceObject
	  {
	    get
	    {
	      return m_activeCaptureDeviceObject;
	    }
	  }
	  internal string ActiveCaptureDeviceName
	  {
	    get
	    {
	      return NAHelpers.GetDeviceName(ActiveCaptureDeviceObject);
	    }
	  }
	  internal Tuple<MMDevice, MMDevice, bool, bool> ActiveRenderDeviceObject
	  {
	    get
	    {
	      return m_activeRenderDeviceObject;
	    }
	  }
	  internal string ActiveRenderDeviceName
	  {
	    get
	    {
	      var args = ActiveRenderDeviceObject;
	      // Returns an empty string, not null, when no render device object is set.
	      return args == null ? string.Empty : NAHelpers.GetDeviceName(args.Item1);
	    }
	  }
	  /// <summary>
	  /// Returns a list with at most the local media's audio source; an error is logged and yields
	  /// an empty list.
	  /// </summary>
	  internal List<FMAudioSource> GetActiveAudioSources()
	  {
	    var result = new List<FMAudioSource>();
	    try
	    {
	      var localmedia = m_localMedia.FM();
	      if (localmedia != null)
	      {
	        var audioSource = localmedia.GetAudioSource();
	        if (audioSource != null)
	          result.Add(audioSource);
	      }
	    }
	    catch (Exception e) { Log.ERROR(e); }
	    return result;
	  }
	}
}
