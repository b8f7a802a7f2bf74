/*
 * Models one call-forwarding choice for a telephony device and builds lists of such choices from
 * the line's current forwarding, the modes the line supports, a default target or saved recent
 * entries. The static Create methods query the device's IATTLine for forwarding data and
 * capabilities, fill ForwardMode, ForwardNumber and IsActive, and clear EnableSetActive when the
 * line cannot change forwarding; each change of IsActive or ForwardNumber recomputes CanSetActive.
 * Follow-me entries come as an on/off pair that watches the ATTClient's FmcDevice through a weak
 * observer and keeps IsActive in step with it. SetActiveAsync applies an entry, and GetConfigData
 * writes the keys that CreateRecentForwarding reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
  public class XPForwarding: ATPropertyChangedBase
  {
    /// <summary>
    /// Shared instance flagged as separator with mode Unknown; EnableSetActive is false, so
    /// EvaluateCanSetActive can never report it as activatable.
    /// </summary>
    public static readonly XPForwarding SeperatorRecentForwarding = new XPForwarding(true);
    /// <summary>
    /// Property descriptors for the three properties stored through AutoGet/AutoSet and marked with
    /// ATSupportPropertyChanged.
    /// </summary>
    public static readonly ATPropertyInfo IsActiveProperty = ATPropertyInfo.Create<XPForwarding>(c => c.IsActive, true, false);
    public static readonly ATPropertyInfo ForwardNumberProperty = ATPropertyInfo.Create<XPForwarding>(c => c.ForwardNumber, true, false);
    public static readonly ATPropertyInfo CanSetActiveProperty = ATPropertyInfo.Create<XPForwarding>(c => c.CanSetActive, true, false);

    /// <summary>
    /// Throws outside design mode, so at runtime instances come only from the private constructors
    /// via the static Create methods.
    /// </summary>
    public XPForwarding() { // ctr used by xaml designer
      if (!XPServices.IsInDesignMode) throw new Exception(@"Constructor used only during design time by the VS Designer to display design time data.");
    }

    private XPForwarding(bool a_seperatorRecentForwarding)
    {
      this.IsSeperatorRecentForwarding = a_seperatorRecentForwarding;
      this.ForwardMode = ATTSimpleForwardMode.Unknown;
      this.EnableSetActive = false;
      this.CanSetForwardNumber = false;
      return;
    }

    /// <summary>
    /// Device is mandatory; EnableSetActive starts true and CreateCTIForwarding turns it off when
    /// the line cannot set forwarding.
    /// </summary>
    private XPForwarding(IXPDevice a_device, IXPDevice a_followMeCTIDevice = null) {
      this.Device = a_device ?? throw new ArgumentNullException(nameof(a_device));
      this.FollowMeCTIDevice = a_followMeCTIDevice;
      this.EnableSetActive = true;
      this.CanSetForwardNumber = false;
      return;
    }

    public IXPDevice Device {
      get;
      private set;
    }

    public IXPDevice FollowMeCTIDevice {
      get;
      private set;
    }

    public ATTSimpleForwardMode ForwardMode {
      get;
      private set;
    }

    [ATSupportPropertyChanged(true)]
    public XPCallNumber ForwardNumber {
      get {
        return this.AutoGet(XPCallNumber.Empty);
      }
      set {
        using (SuspendPropertyChanged()) {
          // CanSetActive is recomputed only when AutoSet reports a change, which here means a
          // different XPCallNumber reference, not a different number text.
          if (AutoSet(value, XPCallNumber.CompareByReference)) {
            this.CanSetActive = this.EvaluateCanSetActive();
          }
        }
      }
    }

    public bool CanSetForwardNumber {
      get;
      private set;
    }

    [ATSupportPropertyChanged(true)]
    public bool IsActive {
      get {
        return this.AutoGet(false);
      }
      private set {
        using (SuspendPropertyChanged()) {
          // A change of IsActive must refresh CanSetActive, because an active entry is never
          // activatable.
          if (AutoSet(value)) {
            this.CanSetActive = this.EvaluateCanSetActive();
          }
        }
      }
    }

    /// <summary>
    /// True only after SetFollowMeMonitor has run, which happens just for the pair built by
    /// CreateFMCForwarding.
    /// </summary>
    public bool IsFollowMe {
      get {
        return (m_observer != null);
      }
    }

    public bool IsSeperatorRecentForwarding {
      get;
      private set;
    }

    [ATSupportPropertyChanged(true)]
    public bool CanSetActive {
      get {
        return this.AutoGet(false);
      }
      private set {
        AutoSet(value);
      }
    }

    public async Task SetActiveAsync() {
      try {
        if (this.IsActive) return;
        // Already-active entries return quietly; inactive entries that fail EvaluateCanSetActive
        // are rejected and end in the catch block below.
        if (!this.CanSetActive) throw new InvalidOperationException(@"access denied");

        // FollowMe: direct lineDevice must be ignored, also when IsInService
        if (this.IsFollowMe) {
          // 0 = leave CTI forwarding alone, 1 = it should be switched off, 2 = it was switched
          // off; the value is only logged.
          int disableCTIForwarding = 0;
          // Only the Off entry may clear CTI forwarding, and only when the Off state is forced
          // false, the device line is not in service, or the client's FmcDevice does not have
          // Item2 true.
          if (this.ForwardMode == ATTSimpleForwardMode.Off)
            if (this.m_followMeOffActive == false || this.Device?.Line?.IsInService == false || m_client?.FmcDevice?.Item2 != true)
              disableCTIForwarding = 1;
          // Passes true only for the Unconditional (on) entry, so the same call turns the mode on
          // or off.
          if (m_client != null) m_client.SetFmcDevice(null, this.ForwardMode == ATTSimpleForwardMode.Unconditional, false, null);
          // The Off forward is sent to the CTI device's line only when that line is in service;
          // otherwise the value stays 1.
          if (disableCTIForwarding == 1 && this.FollowMeCTIDevice?.Line?.IsInService == true) {
            disableCTIForwarding = 2;
            await ((IATTLine)FollowMeCTIDevice.Line).SetFeatureForwardAsync(enumFeatures.FEATURE_FORWARD, ATTForwardDataList.Create(ATTSimpleForwardMode.Off, ATTCallNumber.Empty)).ContinueWithThreadPool(false);
          }
          XPLog.Telephony.INFO(() => $"{this}, success, disableCTIForwarding={disableCTIForwarding}");
          return;
        }

        // Non-follow-me path: writes this entry's mode and number straight to the device's line.
        await ((IATTLine)this.Device.Line).SetFeatureForwardAsync(enumFeatures.FEATURE_FORWARD, ATTForwardDataList.Create(this.ForwardMode, this.ForwardNumber.CallNumber)).ContinueWithThreadPool(false);
        XPLog.Telephony.INFO(@"{0}, success", new[] { this });
      } catch (Exception exc) {
        XPLog.Telephony.ERROR(@"{0}: {1}", new object[] { this, exc });
        // Every failure is logged with this entry and rethrown in the form produced by
        // XPExceptionToDisplayConverter.
        throw XPExceptionToDisplayConverter.Convert(exc);
      }
    }

    /// <summary>
    /// Equal when the same instance, or when mode and number match; IsActive and Device are not
    /// compared.
    /// </summary>
    public bool ForwardingEquals(XPForwarding a_other) {
      if (a_other == null) return false;
      if (this == a_other) return true;
      return this.ForwardMode == a_other.ForwardMode && this.ForwardNumber.NumberEquals(a_other.ForwardNumber);
    }

    /// <summary>
    /// Three text forms: separator, follow-me (mode and CTI device name), and ordinary (device,
    /// mode, number).
    /// </summary>
    public override string ToString() {
      if (this.IsSeperatorRecentForwarding) return "XPForwarding(SeperatorRecentForwarding)";
      if (this.IsFollowMe) return $"XPForwarding(FollowMe/{this.ForwardMode}, IsActive={this.IsActive}/CanSetActive={this.CanSetActive}, CTI={this.FollowMeCTIDevice?.DisplayName})";
      return $"XPForwarding({this.Device.DisplayName}, IsActive={this.IsActive}/CanSetActive={this.CanSetActive}, Forward={this.ForwardMode}/{this.ForwardNumber}/CanSetForwardNumber={this.CanSetForwardNumber})";
    }

    /// <summary>
    /// Writes the Device, ForwardNumber and ForwardMode keys that CreateRecentForwarding later
    /// reads back and checks.
    /// </summary>
    internal CCCustomData GetConfigData() {
      var data = new CCCustomData();
      data.Set(@"Device", this.Device.ID);
      data.Set(@"ForwardNumber", this.ForwardNumber.DisplayNumber);
      data.Set(@"ForwardMode", this.ForwardMode);
      return data;
    }

    private bool EnableSetActive { get; set; }

    private bool EvaluateCanSetActive() {
      // Example: inactive, enabled, non-follow-me entry whose mode needs a number but whose
      // ForwardNumber is empty gives false; entering a number makes it true.
      var can = !this.IsActive && this.EnableSetActive;
      // FollowMe: always activatable: can decide to disable own CTI forwarding
      if (can && !this.IsFollowMe && this.ForwardMode.ForwardNumberRequired() && this.ForwardNumber.IsEmpty) can = false;
      return can;
    }

    /// <summary>
    /// Returns null unless the device is of type FMC with CTI forwarding disabled; with
    /// a_onlyWhenActive it also returns null while the client's FmcDevice lacks Item2 true.
    /// </summary>
    internal static List<XPForwarding> CreateFMCForwarding(XPComponentTelephony a_telephony, IXPDevice a_fmcDevice, ATTClient a_client, bool a_onlyWhenActive = false) {
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      if (a_fmcDevice == null) throw new ArgumentNullException(nameof(a_fmcDevice));
      if (a_client == null) throw new ArgumentNullException(nameof(a_client));
      if (a_fmcDevice.Type != XPDeviceType.FMC || a_fmcDevice.EnableCTIForwarding()) return null;
      if ((a_client.FmcDevice?.Item2 != true) && a_onlyWhenActive) return null;
      // Both entries pair the device with the first primary CTI device, or null when none exists.
      var telephonyObject = new XPForwarding(a_fmcDevice, a_telephony.Devices.FirstOrDefault(x => (x.IsPrimaryCTIDevice()))); // Mobile Mode On
      var dbgFollowMeOff = new XPForwarding(a_fmcDevice, a_telephony.Devices.FirstOrDefault(x => (x.IsPrimaryCTIDevice()))); // Mobile Mode Off (without ForwardNumber)
      // SetFollowMeMonitor sets the mode (Unconditional or Off) and the initial IsActive of each
      // entry.
      telephonyObject.SetFollowMeMonitor(a_client, true);
      dbgFollowMeOff.SetFollowMeMonitor(a_client, false);
      var result = new List<XPForwarding>() { telephonyObject, dbgFollowMeOff };
      return result;
    }

    /// <summary>
    /// Mirrors the line's current forwarding; with a_overrideMode it instead builds an entry for
    /// that mode, which is active only if the line already forwards in that mode.
    /// </summary>
    internal static XPForwarding CreateCTIForwarding(XPComponentTelephony a_telephony, IXPDevice a_device, ATTSimpleForwardMode? a_overrideMode = null, bool a_offlineFowarding = true) {
      ATTForwardDataList fwdList;
      ATTForwardData fwd;
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      // Devices without CTI forwarding enabled give no entry.
      if (!a_device.EnableCTIForwarding()) return null;
      var result = new XPForwarding(a_device, null);
      result.ForwardMode = ATTSimpleForwardMode.Unknown;
      result.ForwardNumber = XPCallNumber.Empty;

      XPLog.Telephony.TRACE(@"{0}: override={1}", new object[] { a_device, a_overrideMode });
      if (a_device.Line != null && a_device.Line.IsInService) {
        var lineExt = (IATTLine)a_device.Line;
        // The entry is still returned when the line cannot set forwarding, but it is never
        // activatable.
        if (!lineExt.CanSetFeatureForward) result.EnableSetActive = false;
        fwdList = ((IATTLine)a_device.Line).GetFeatureForward(enumFeatures.FEATURE_FORWARD);
        if (fwdList != null) {
          fwd = fwdList.FindSimpleMode();
          XPLog.Telephony.TRACE(() => {
            var sb = new StringBuilder();
            sb.AppendFormat(@"LineFeatures={0}", ((IATTLine)a_device.Line).Features);
            sb.AppendLine();
            fwdList.ForEach(f => sb.AppendLine(f.ToString()));
            sb.AppendLine(@"SimpleMode:");
            sb.Append(fwd?.ToString());
            return sb.ToString();
          });
          if (fwd != null) {
            if (a_overrideMode.HasValue) {
              // An override the line's simple caps lack yields no entry at all, so callers get
              // null.
              if (!lineExt.GetSimpleForwardCaps().HasFlag(a_overrideMode.Value)) {
                XPLog.Telephony.TRACE(@"override {0} not supported, caps={1}", new object[] { a_overrideMode, lineExt.GetSimpleForwardCaps() });
                return null; // NA
              }
              result.ForwardMode = a_overrideMode.Value;
            } else result.ForwardMode = fwd.SimpleMode;

            // Off and DoNotDisturb carry no target, so ForwardNumber stays empty for them.
            if (result.ForwardMode != ATTSimpleForwardMode.Off && result.ForwardMode != ATTSimpleForwardMode.DoNotDisturb) {
              result.ForwardNumber = new XPCallNumber(fwd.ForwardNumber, XPCallNumberType.Any, XPCallNumberDisplayFormat.Forwarding) { NumberFormat = a_telephony.NumberFormat };
            }
            // Without override this is always true; with override, e.g. override Unconditional
            // while the line is Off, IsActive becomes false.
            result.IsActive = result.ForwardMode == fwd.SimpleMode;
          }
        }
      } else {
        // A line that is missing or out of service still yields an inactive entry with mode
        // Unknown, unless a_offlineFowarding is false.
        if (a_offlineFowarding == false) return null;
      }
      XPLog.Telephony.TRACE(result);
      return result;
    }

    /// <summary>
    /// Builds one blank inactive entry per mode in the line's simple caps, skipping Unknown and,
    /// unless a_includeOff, Off; null when the line cannot set forwarding.
    /// </summary>
    internal static List<XPForwarding> CreateCustomForwarding(XPComponentTelephony a_telephony, IXPDevice a_device, bool a_includeOff) {
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      if (!a_device.EnableCTIForwarding()) return null;
      if (a_device.Line == null || !a_device.Line.IsInService) return null;
      var lineExt = (IATTLine)a_device.Line;
      if (!lineExt.CanSetFeatureForward) return null;
      var caps = lineExt.GetSimpleForwardCaps();
      if (caps == ATTSimpleForwardMode.Unknown) return null;
      var result = new List<XPForwarding>();
      foreach (ATTSimpleForwardMode mode in Enum.GetValues(typeof(ATTSimpleForwardMode))) {
        if (mode == ATTSimpleForwardMode.Unknown) continue;
        if (mode == ATTSimpleForwardMode.Off && !a_includeOff) continue;
        if (caps.HasFlag(mode)) {
          var forwarding = new XPForwarding(a_device) {
            ForwardMode = mode,
            ForwardNumber = XPCallNumber.Empty,
            CanSetForwardNumber = mode.ForwardNumberRequired()
          };
          result.Add(forwarding);
        }
      }
      return result;
    }

    /// <summary>
    /// Returns an entry for a_mode with target a_number, or null when the mode is unsupported, not
    /// settable or points at the device's own number.
    /// </summary>
    internal static XPForwarding CreateDefaultForwarding(XPComponentTelephony a_telephony, IXPDevice a_device, ATTSimpleForwardMode a_mode,
                                                                XPCallNumber a_number, bool a_offlineFowarding = true) {
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      if (a_number == null) throw new ArgumentNullException(nameof(a_number));

      var forwarding = CreateCTIForwarding(a_telephony, a_device, a_mode, a_offlineFowarding);
      if (forwarding == null) return null;
      // The line already forwards in this mode to the same number: keep it active and only take
      // over a_number's form.
      if (forwarding.IsActive && forwarding.ForwardNumber.NumberEquals(a_number, a_device.Line)) {
        forwarding.ForwardNumber = a_number.ChangeDisplayFormat(XPCallNumberDisplayFormat.Forwarding);
      }
      else {
        // Otherwise the entry becomes an inactive proposal, offered only if forwarding can be set
        // and the target is not the device itself.
        if (!forwarding.EnableSetActive) return null;
        if (a_device.DeviceNumberEquals(a_number)) return null;
        forwarding.ForwardNumber = a_number.ChangeDisplayFormat(XPCallNumberDisplayFormat.Forwarding);
        forwarding.IsActive = false;
      }
      return forwarding;
    }

    /// <summary>
    /// Returns null instead of an empty list when a_data is null or no entry survives the checks.
    /// </summary>
    internal static List<XPForwarding> CreateRecentForwarding(XPComponentTelephony a_telephony, IXPDevice a_device, IReadOnlyList<CCCustomData> a_data) {
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      if (a_data == null) return null;

      List<XPForwarding> result = null;
      foreach (var data in a_data) {
        var forwarding = CreateRecentForwarding(a_telephony, a_device, data);
        if (forwarding != null) {
          if (result == null) result = new List<XPForwarding> { forwarding };
          else result.Add(forwarding);
        }
      }
      return result;
    }

    /// <summary>
    /// Rebuilds one saved entry; null for Unknown or Off modes, for data saved for another device
    /// ID, and when it equals the forwarding already active on the line.
    /// </summary>
    private static XPForwarding CreateRecentForwarding(XPComponentTelephony a_telephony, IXPDevice a_device, CCCustomData a_data) {
      if (a_telephony == null) throw new ArgumentNullException(nameof(a_telephony));
      if (a_data == null) return null;

      var forwardMode = a_data.Get(@"ForwardMode", ATTSimpleForwardMode.Unknown);
      if (forwardMode == ATTSimpleForwardMode.Unknown || forwardMode == ATTSimpleForwardMode.Off) return null;
      var forwarding = CreateCTIForwarding(a_telephony, a_device, forwardMode);
      if (forwarding == null) return null;
      // The saved ID must match, so entries stored for another device are dropped.
      if (a_data.GetInt(@"Device", 0) != forwarding.Device.ID) return null;
      var forwardNumber = a_data.GetString(@"ForwardNumber", string.Empty);
      if (forwarding.IsActive && forwarding.ForwardMode == forwardMode && forwarding.ForwardNumber.NumberEquals(forwardNumber, a_device.Line)) return null;

      if (!forwarding.EnableSetActive) return null;
      if (forwarding.Device.DeviceNumberEquals(forwardNumber)) return null;
      // The stored DisplayNumber is parsed again with the telephony's current number format.
      forwarding.ForwardNumber = new XPCallNumber(forwardNumber, XPCallNumberType.Any, XPCallNumberDisplayFormat.Forwarding) { NumberFormat = a_telephony.NumberFormat };
      forwarding.IsActive = false;
      return forwarding;
    }

    private ATTClient m_client;
    private ATPropertyObserver m_observer;

    private void SetFollowMeMonitor(ATTClient a_client, bool a_isFollowMeOn) {
      // May run once per instance; a second call throws because the observer is already set.
      if (m_observer != null) throw new InvalidOperationException();
      if (a_client == null) throw new ArgumentNullException(nameof(a_client));
      m_observer = ATPropertyObserver.CreateWeak();
      m_client = a_client;
      this.ForwardMode = a_isFollowMeOn ? ATTSimpleForwardMode.Unconditional : ATTSimpleForwardMode.Off;
      // On entry: active while the client's FmcDevice has Item2 true. Off entry: a value from
      // SetFollowMeOff wins, else the inverse.
      if (a_isFollowMeOn) m_observer.RegisterHandler<ATTClient>(ATTClient.FmcDeviceProperty, (s, c) => { this.IsActive = (s.FmcDevice != null && s.FmcDevice.Item2); });
      else m_observer.RegisterHandler<ATTClient>(ATTClient.FmcDeviceProperty, (s, c) => { this.IsActive = this.m_followMeOffActive ?? (s.FmcDevice == null || !s.FmcDevice.Item2); });
      m_observer.AddSource(a_client);
      // The same rule is applied once here from the client's current state.
      if (a_isFollowMeOn) this.IsActive = (a_client.FmcDevice != null && a_client.FmcDevice.Item2);
      else this.IsActive = this.m_followMeOffActive ?? (a_client.FmcDevice == null || !a_client.FmcDevice.Item2);
    }

    /// <summary>
    /// Null means the Off entry follows the client; true or false pins its IsActive.
    /// </summary>
    private bool? m_followMeOffActive;

    /// <summary>
    /// Ignored unless this is the follow-me Off entry; passing null returns it to the
    /// client-derived value, recomputed right away.
    /// </summary>
    internal void SetFollowMeOff(bool? a_followMeOffActive) {
      if (!this.IsFollowMe) return;
      if (this.ForwardMode != ATTSimpleForwardMode.Off) return;
      if (m_client == null) return;
      this.m_followMeOffActive = a_followMeOffActive;
      IsActive = this.m_followMeOffActive ?? (m_client.FmcDevice == null || !m_client.FmcDevice.Item2);
    }
  }
}
