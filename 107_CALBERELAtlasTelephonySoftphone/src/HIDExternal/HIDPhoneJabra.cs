/*
 * Connects a headset found through the JabraSDK device and integration services to the
 * IHIDPhoneExternal contract. Open stores the host callbacks, then on one dedicated scheduler
 * thread it creates the SDK services, subscribes to their events, waits for a device whose
 * ProductId equals Pid, and registers as an integration client. Translated button presses are
 * moved onto that same thread and reported to the host as HID state or command reports.
 * RaiseOutputReport turns host lamp bits into device setter calls and skips values that are
 * already set. Close unsubscribes, disconnects and disposes, and RaiseClosed reports device
 * removal to the host at most once.
 */
using JabraSDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace CALBEREL.Atlas.Telephony.Softphone.HIDExternal
{
  /// <summary>
  /// One instance binds to at most one SDK device: the first available one whose ProductId equals
  /// Pid. Device, cache and queue state is changed mainly from work queued on m_scheduler, but the
  /// scan and removal handlers run on SDK event threads.
  /// </summary>
  public class HIDPhoneJabra : DynamicObject, IHIDPhoneExternal
  {
    /// <summary>
    /// Host callbacks set by Open. m_raiseClosed is cleared by the public Close and taken
    /// atomically by RaiseClosed, so the closed notification fires at most once per Open.
    /// </summary>
    private Action<(uint? type, ulong[] raw)> m_raiseInputReport = null;
    private Action m_raiseClosed = null;
    private Action<(uint type, Func<string> message, string memberName, string filePath, int lineNumber)> m_raiseLogMessage = null;

    /// <summary>
    /// SDK objects are created in Open and released in Close. A null m_jabDevice means no device is
    /// bound, and the event handlers then drop device events.
    /// </summary>
    private IServiceFactory m_jabServiceFactory = null;
    private IDeviceService m_jabDeviceService = null;
    private IIntegrationService m_jabIntegrationService = null;
    private IDevice m_jabDevice = null;

    private const string ApiKey = "YOUR_JABRA_API_KEY";
    private static readonly Guid ClientGuid = new Guid("00000000-0000-0000-0000-000000000000");
    /// <summary>
    /// A single worker thread runs all queued actions in submission order, which serializes Open,
    /// Close, input handling and output reports without locks.
    /// </summary>
    private readonly SingleThreadTaskScheduler m_scheduler = new SingleThreadTaskScheduler(null, ThreadPriority.Normal, ApartmentState.MTA);
    private readonly TaskFactory m_factory;

    /// <summary>
    /// Completed by FirstScanDone or by a DeviceAdded event with a matching PID, and cancelled by
    /// the public Close; Open blocks on it.
    /// </summary>
    private TaskCompletionSource<bool> m_scanFinished = null;
    /// <summary>
    /// Mapped button presses with their UTC time. RaiseOutputReport first drops entries older than
    /// s_inputButtonTimeout.
    /// </summary>
    private readonly List<(ButtonId id, DateTime timestamp)> m_inputButtonQueue = new List<(ButtonId id, DateTime timestamp)>();
    /// <summary>
    /// Last value written per setter name, so a report that repeats the current lamp state makes no
    /// device call.
    /// </summary>
    private readonly Dictionary<string, bool> m_activeLamps = new Dictionary<string, bool>();

    /// <summary>
    /// Translated buttons in this set are discarded before logging or mapping.
    /// </summary>
    private static readonly HashSet<ButtonId> s_ignoreButton = new HashSet<ButtonId>()
    {
      ButtonId.SpecialButtonDown, ButtonId.SpecialButtonUp,
      ButtonId.OnHook,
      ButtonId.Ring, ButtonId.Silent,
      ButtonId.RedialLast, ButtonId.Search,
      ButtonId.PhoneMute
    };
    private static readonly TimeSpan s_inputButtonTimeout = TimeSpan.FromSeconds(3);
    /// <summary>
    /// These buttons are reconciled on every output report, even with no recent input.
    /// </summary>
    private static readonly ButtonId[] s_outputButtonLamps = new[] { ButtonId.OffHook, ButtonId.Ring, ButtonId.Flash, ButtonId.Mute };

    /// <summary>
    /// Only stores identity; no SDK work happens until Open.
    /// </summary>
    public HIDPhoneJabra(ushort a_pid, string a_devicePath, string a_productName)
    {
      m_factory = new TaskFactory(m_scheduler);
      Pid = a_pid;
      DevicePath = a_devicePath;
      ProductName = a_productName;
    }

    public override string ToString() => $"{nameof(HIDPhoneJabra)}(PID=0x{Pid:X4}, {ProductName})";
    public string Trace() => $"{this}: ver={Version}";

    // IHIDPhoneExternal
    public ushort Pid { get; }
    public string DevicePath { get; }
    public string ProductName { get; }
    public int Version => 1;

    /// <summary>
    /// Runs on the scheduler thread and blocks the caller until it finishes. It returns true only
    /// when a matching device is found and supports hook state. Exceptions close the session and
    /// surface through Task.Result as an AggregateException.
    /// </summary>
    public bool Open(Action<(uint?, ulong[])> a_raiseInputReport, Action a_raiseClosed, Action<(uint, Func<string>, string, string, int)> a_raiseLogMessage)
    {
      m_raiseInputReport = a_raiseInputReport ?? throw new ArgumentNullException(nameof(a_raiseInputReport));
      m_raiseClosed = a_raiseClosed ?? throw new ArgumentNullException(nameof(a_raiseClosed));
      m_raiseLogMessage = a_raiseLogMessage;

      return SwitchToThread(() =>
      {
        try
        {
          // Ends any previous session but keeps the new m_raiseClosed, because a_openPending is
          // true.
          Close(a_openPending: true);

          Log(HidLogType.Info, () => $"{this}: Open");

          m_jabServiceFactory = new ServiceFactory();
          m_jabServiceFactory.SetClientId(ApiKey);
          m_jabServiceFactory.DetectNonJabraDevice = false;
          m_jabDeviceService = m_jabServiceFactory.CreateDeviceService();

          var sw = Stopwatch.StartNew();
          // Created before subscribing, so scan events raised during subscription already find it
          // non-null.
          m_scanFinished = new TaskCompletionSource<bool>();

          m_jabDeviceService.DeviceAdded += DeviceService_DeviceAdded;
          m_jabDeviceService.DeviceRemoved += DeviceService_DeviceRemoved;
          m_jabDeviceService.FirstScanDone += DeviceService_FirstScanDone;
          m_jabDeviceService.RawButtonInput += DeviceService_RawButtonInput;
          m_jabDeviceService.TranslatedButtonInput += DeviceService_TranslatedButtonInput;

          // If the device is already listed, no wait is needed. Otherwise this waits with no
          // timeout until a scan event completes the source or Close cancels it. Cancellation
          // makes Wait throw, and the catch below then closes and rethrows.
          m_jabDevice = m_jabDeviceService.AvailableDevices.FirstOrDefault(d => d.ProductId == Pid);
          if (m_jabDevice == null)
          {
            m_scanFinished.Task.Wait();
          }

          // Queried again because FirstScanDone can complete the wait without the device being
          // present.
          m_jabDevice = m_jabDeviceService.AvailableDevices.FirstOrDefault(d => d.ProductId == Pid);

          Log(HidLogType.Info, () => $"Devicesearch finished after {sw.ElapsedMilliseconds} ms (found={m_jabDevice != null})");

          if (m_jabDevice != null)
          {
            // Cached lamp values and queued input belong to the previous device, so both are
            // reset.
            m_activeLamps.Clear();
            m_inputButtonQueue.Clear();
            m_jabIntegrationService = m_jabServiceFactory.CreateIntegrationService();
            m_jabIntegrationService.ConnectClient(ClientGuid, "XPhone Connect", Assembly.GetCallingAssembly().GetName().Version);
            // Close sets this back to NotManaged before disconnecting.
            m_jabIntegrationService.ClientState = ClientStateId.Managed;

            if (m_jabDevice.IsHookStateSupported)
            {
              return true;
            }

            Log(HidLogType.Warning, () => $"{this}: IsHookStateSupported=false");
            return false;
          }
        }
        catch
        {
          Close();
          throw;
        }

        Log(HidLogType.Info, () => $"{this}: Device not found");
        Close();
        return false;
      });
    }

    /// <summary>
    /// Cancelling the scan first releases an Open that is blocked on the scheduler thread.
    /// Otherwise the Close work queued behind it could never run. Clearing m_raiseClosed means an
    /// explicit Close does not report a closed event.
    /// </summary>
    public void Close()
    {
      m_scanFinished?.TrySetCanceled();
      Close(a_openPending: false);
    }

    // Closes device and frees resources (threadsafe)
    private void Close(bool a_openPending)
    {
      if (!a_openPending)
      {
        m_raiseClosed = null;
      }

      SwitchToThread(a_wait: true, () =>
      {
        int cnt = 0;
        try
        {
          // Runs one teardown step, counts it and logs any failure, so a failing step does not
          // skip the ones after it. cnt is the number of steps attempted.
          void nok(Action a)
          {
            try
            {
              cnt++;
              a();
            }
            catch (Exception ex)
            {
              Log(HidLogType.Error, () => $"{ex}");
            }
          }

          // Cleared first so that handlers queued after this point drop their events.
          m_jabDevice = null;

          if (m_jabIntegrationService != null)
          {
            nok(() => m_jabIntegrationService.ClientState = ClientStateId.NotManaged);
            nok(() => m_jabIntegrationService.DisconnectClient(ClientGuid));
            m_jabIntegrationService = null;
          }

          if (m_jabDeviceService != null)
          {
            // Unsubscribed before Dispose so no handler runs against a disposed service.
            m_jabDeviceService.DeviceAdded -= DeviceService_DeviceAdded;
            m_jabDeviceService.DeviceRemoved -= DeviceService_DeviceRemoved;
            m_jabDeviceService.FirstScanDone -= DeviceService_FirstScanDone;
            m_jabDeviceService.RawButtonInput -= DeviceService_RawButtonInput;
            m_jabDeviceService.TranslatedButtonInput -= DeviceService_TranslatedButtonInput;
            nok(() => m_jabDeviceService.Dispose());
            m_jabDeviceService = null;
          }
        }
        catch (Exception ex)
        {
          Log(HidLogType.Error, () => $"{ex}");
        }

        Log(HidLogType.Info, () => $"Close: cnt={cnt}");
      });
    }

    /// <summary>
    /// Raised on an SDK thread. The work is queued to the scheduler without waiting, so the SDK
    /// thread is not held up.
    /// </summary>
    private void DeviceService_TranslatedButtonInput(object sender, TranslatedButtonInputEventArgs e)
    {
      // Forward things we need to the incoming event thread
      SwitchToThread(a_wait: false, () =>
      {
        try
        {
          // We are only interested in events on our current jabra device
          if (e.DeviceId != m_jabDevice?.DeviceId)
            return;

          if (s_ignoreButton.Contains(e.ButtonId))
            return;

          Log(HidLogType.Info, () => $"Input: buttonId={e.ButtonId}, value={e.Value}");

          // Only mapped buttons are queued. Unmapped ones still reach the log but produce no
          // report.
          bool save = true;

          switch (e.ButtonId)
          {
            // Reject is reported as a single state that combines hook switch, flash and on.
            case ButtonId.RejectCall:
              RaiseInputReport(HidButtonState.HookSwitch | HidButtonState.Flash | HidButtonState.On);
              break;

            case ButtonId.OffHook:
              RaiseInputReport(HidButtonState.HookSwitch | (e.Value == true ? HidButtonState.On : HidButtonState.Off));
              break;

            // When the event carries a value it is sent as a mute state; when the value is null it
            // is sent as a mute command instead.
            case ButtonId.Mute:
              if (e.Value != null)
                RaiseInputReport(HidButtonState.Mute | (e.Value == true ? HidButtonState.On : HidButtonState.Off));
              else
                RaiseInputReport(HidButtonCommand.Mute);
              break;

            case ButtonId.Flash:
              RaiseInputReport(HidButtonState.Flash | HidButtonState.On);
              break;

            default:
              save = false;
              break;
          }

          if (save)
          {
            m_inputButtonQueue.Add((e.ButtonId, DateTime.UtcNow));
          }
        }
        catch (Exception ex)
        {
          Log(HidLogType.Error, () => $"{ex}");
        }
      });
    }

    private void DeviceService_RawButtonInput(object sender, RawButtonInputEventArgs e)
    {
      try
      {
        // We are only interested in events on our current jabra device
        if (e.DeviceId != m_jabDevice?.DeviceId)
          return;
      }
      catch (Exception ex)
      {
        Log(HidLogType.Error, () => $"{ex}");
      }
    }

    /// <summary>
    /// Runs on an SDK thread. TrySetResult ignores events that arrive after the source is already
    /// completed or cancelled.
    /// </summary>
    private void DeviceService_DeviceAdded(object sender, DeviceAddedEventArgs e)
    {
      try
      {
        if (e.Device.ProductId == Pid)
        {
          m_scanFinished.TrySetResult(true);
        }
      }
      catch (Exception ex)
      {
        Log(HidLogType.Error, () => $"{ex}");
      }
    }

    /// <summary>
    /// Reports closed only for the bound device. Removal of other devices is ignored.
    /// </summary>
    private void DeviceService_DeviceRemoved(object sender, DeviceRemovedEventArgs e)
    {
      try
      {
        if (e.Device.DeviceId == m_jabDevice?.DeviceId)
        {
          Log(HidLogType.Info, () => $"Device removed");
          RaiseClosed();
        }
      }
      catch (Exception ex)
      {
        Log(HidLogType.Error, () => $"{ex}");
      }
    }

    /// <summary>
    /// Ends the wait even when no matching device appeared; Open checks the device list again
    /// afterwards.
    /// </summary>
    private void DeviceService_FirstScanDone(object sender, EventArgs e)
    {
      try
      {
        m_scanFinished.TrySetResult(true);
      }
      catch (Exception ex)
      {
        Log(HidLogType.Error, () => $"{ex}");
      }
    }

    /// <summary>
    /// Queued without waiting. If the lamp value is null or no device is bound, nothing is written.
    /// </summary>
    public void RaiseOutputReport(uint? a_hidButtonLamps = default, uint? a_hidButtonLampsMask = default, (Guid, uint)[] a_calls = null)
    {
      SwitchToThread(a_wait: false, () =>
      {
        try
        {
          HidButtonLamp? lamps = default;
          HidButtonLamp? lampsMask = default;

          if (a_hidButtonLamps != null)
            lamps = (HidButtonLamp)a_hidButtonLamps;

          if (a_hidButtonLampsMask != null)
            lampsMask = (HidButtonLamp)a_hidButtonLampsMask;

          if (a_calls != null)
            a_calls.Select(c => (c.Item1, (HidCallState)c.Item2)).ToArray();

          if (m_jabDevice != null && lamps != null)
          {
            Log(HidLogType.Info, () => $"Output: lamps={lamps.Value}, lampsMask={lampsMask}");

            // Inner local that sets lamp state, but not if it is anyway equal to already set state
            bool success(HidButtonLamp lamp, string lampKey, Func<bool> lampGet, Action<bool> lampSet)
            {
              // With no mask, GetValueOrDefault(lamp) falls back to the lamp itself, so every lamp
              // counts as selected. When a mask is given, only lamps whose bits are in it are
              // touched.
              if (lampsMask.GetValueOrDefault(lamp).HasAnyLamp(lamp))
              {
                bool value = lamps.HasAnyLamp(lamp);
                try
                {
                  // On a cache miss, the current value is read from the device through lampGet.
                  if (!m_activeLamps.TryGetValue(lampKey, out bool activeValue))
                  {
                    activeValue = lampGet?.Invoke() ?? default;
                  }

                  // Example: lamps=Mute with no mask, and the cache holds
                  // SetMicrophoneMuted=false. The value is true, so SetMicrophoneMuted(true) is
                  // called and the cache becomes true, and an identical later report makes no
                  // call. If the setter throws, the cache keeps its old value and the method
                  // returns false.
                  if (activeValue != value)
                  {
                    Log(HidLogType.Info, () => $"{lampKey}={value} pending");

                    lampSet(value);
                    m_activeLamps[lampKey] = value;
                  }

                  return true;
                }
                catch (Exception ex)
                {
                  Log(HidLogType.Error, () => $"{lampKey}={value} failed: {ex}");
                }
              }

              return false;
            };

            // Entries older than three seconds are removed before the union below is built.
            var time = DateTime.UtcNow - s_inputButtonTimeout;
            m_inputButtonQueue.RemoveAll(x => x.timestamp < time);

            // Union removes duplicates, so each setter runs at most once per report. Example:
            // queue Mute, Mute, RejectCall gives Mute, RejectCall, OffHook, Ring, Flash, and
            // RejectCall matches no case.
            foreach (var buttonId in m_inputButtonQueue.Select(x => x.id).Union(s_outputButtonLamps).ToList())
            {
              switch (buttonId)
              {
                case ButtonId.OffHook:
                  success(HidButtonLamp.OffHook, $"{nameof(IDevice.SetHookState)}", () => m_jabDevice.IsOffHook, val => m_jabDevice.SetHookState(val));
                  break;

                case ButtonId.Ring:
                  success(HidButtonLamp.Ringing, $"{nameof(IDevice.SetRinger)}", () => m_jabDevice.IsRinging, val => m_jabDevice.SetRinger(val));
                  break;

                case ButtonId.Flash:
                  // Hold and mute are only written when the device reports support for them.
                  if (m_jabDevice.IsCallOnHoldSupported)
                    success(HidButtonLamp.Hold, $"{nameof(IDevice.SetCallOnHold)}", () => m_jabDevice.IsOnHold, val => m_jabDevice.SetCallOnHold(val));
                  break;

                case ButtonId.Mute:
                  if (m_jabDevice.IsMicrophoneMuteSupported)
                    success(HidButtonLamp.Mute, $"{nameof(IDevice.SetMicrophoneMuted)}", () => m_jabDevice.IsMicrophoneMuted, val => m_jabDevice.SetMicrophoneMuted(val));
                  break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Log(HidLogType.Error, () => $"{this}: {ex}");
        }
      });
    }

    /// <summary>
    /// The message is built lazily by the host, caller details are filled in by the compiler
    /// attributes, and any exception from the callback is swallowed so logging cannot break device
    /// handling.
    /// </summary>
    internal void Log(HidLogType a_type, Func<string> a_message, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
    {
      try
      {
        m_raiseLogMessage?.Invoke(((uint)a_type, a_message, a_memberName, a_filePath, a_lineNumber));
      }
      catch
      { }
    }

    private void RaiseClosed()
    {
      // Atomically takes the callback and clears the field, so only one caller gets a non-null
      // value. It runs on the thread pool so the SDK event thread is not blocked.
      var raiseClosed = Interlocked.CompareExchange(ref m_raiseClosed, null, m_raiseClosed);
      if (raiseClosed != null)
        Task.Run(() =>
        {
          try
          {
            raiseClosed();
          }
          catch (Exception ex)
          {
            Log(HidLogType.Error, () => $"{this}: {ex}");
          }
        });
    }

    private void RaiseInputReport(params HidButtonCommand[] a_commands)
    {
      Log(HidLogType.Info, () => $"Commands: {string.Join(", ", a_commands)}");
      // Commands travel in the raw array with a null type.
      m_raiseInputReport(((uint?)null, a_commands.Cast<ulong>().ToArray()));
    }

    private void RaiseInputReport(HidButtonState a_state)
    {
      Log(HidLogType.Info, () => $"State: {a_state}");
      // The state bits travel as the type with a null raw array.
      m_raiseInputReport(((uint?)a_state, null));
    }

    private void SwitchToThread(bool a_wait, Action a_action)
    {
      // SingleThreadTaskScheduler has internal TPL task queue,
      // so here we queue tasks to that, instead of lock.
      var task = m_factory.StartNew(a_action);
      // Waiting blocks the caller until every action queued before this one has also run.
      if (a_wait)
      {
        task.Wait();
      }
    }

    /// <summary>
    /// Always blocks for the result, and an exception from a_action is rethrown by Result wrapped
    /// in an AggregateException.
    /// </summary>
    private T SwitchToThread<T>(Func<T> a_action)
    {
      var task = m_factory.StartNew(a_action);
      return task.Result;
    }
  }
}
