/*
 * Builds the per-device settings for a HID softphone: timing delays, behavior flags, capability
 * and command masks, and input button remapping. The constructor sets fixed defaults, then adds
 * vendor-specific flags and button mappings based on the device's reported input buttons, then
 * lets a configuration key found by OpenConfigKey override or extend them, and finally copies
 * absolute overrides onto converted buttons. Caps, Commands and Lamps keep their default values
 * until InitCaps is called, and InitCaps filters them through the masks chosen here. ToString
 * dumps the resulting state as one line per setting.
 */
namespace CALBEREL.Atlas.Telephony.Softphone {
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using SimpleHID;
using SimpleHID.Report;

/// <summary>Configuration informations.</summary>
internal class HIDPhoneConfig
{
  // Members

  /// <summary>Default monitor toggle button timeout initial value.</summary>
  static readonly TimeSpan DefaultMonitorToggleButtonTimeoutInit = TimeSpan.FromMilliseconds(1000);

  /// <summary>Default monitor toggle button timeout minimum value.</summary>
  static readonly TimeSpan DefaultMonitorToggleButtonTimeoutMin = TimeSpan.FromMilliseconds(200);

  /// <summary>Default output delay. Time period between return output report and previous write.</summary>
  static readonly TimeSpan DefaultOutputDelay = TimeSpan.FromMilliseconds(200);

  /// <summary>Default input delay.</summary>
  static readonly TimeSpan DefaultInputDelay = TimeSpan.FromMilliseconds(300);

  /// <summary>Default phone call command execution sleep value in ms.</summary>
  static readonly TimeSpan DefaultCallCommandExecutionMinDifference = TimeSpan.FromMilliseconds(1500);

  /// <summary>HID usage page: Button.</summary>
  const UInt16 UsagePageButton = 0x09;

  /// <summary>HID usage page: Telephony.</summary>
  const UInt16 UsagePageTelephony = 0x0B;

  /// <summary>Telephony usage: Flash.</summary>
  const UInt16 TelephonyUsageFlash = 0x21;

  /// <summary>Telephony usage: Drop.</summary>
  const UInt16 TelephonyUsageDrop = 0x26;

  /// <summary>Button usage: button 7.</summary>
  const UInt16 ButtonUsage7 = 0x07;

  /// <summary>USB vendor ids.</summary>
  const UInt16 VendorLogitech = 0x046D;
  const UInt16 VendorPlantronics = 0x047F;
  const UInt16 VendorJabra = 0x0B0E;
  const UInt16 VendorSennheiser = 0x1395;
  const UInt16 VendorYealink = 0x6993;

  /// <summary>
  /// Server configuration passed to the ATTCltRoot option lookups in OpenConfigKey; it is used both
  /// to decide whether the registry is read and as the fallback source of settings.
  /// </summary>
  private readonly string ServerConfig;


  // Methods

  /// <summary>Ctor.</summary>
  public HIDPhoneConfig(HIDDevice a_device = null, (ushort vendorId, ushort productId)? a_deviceId = null, ATTHIDPhoneFlags a_phoneFlags = 0, string a_serverConfig = null, CALBEREL.Atlas.Log.IATLog a_log = null)
  {
    // PhoneFlags is set before the device branch because the external-phone case below reads it.
    PhoneFlags = a_phoneFlags;
    ServerConfig = a_serverConfig;

    MonitorToggleButtonTimeoutInit = DefaultMonitorToggleButtonTimeoutInit;
    MonitorToggleButtonTimeoutMin = DefaultMonitorToggleButtonTimeoutMin;
    OutputDelay = DefaultOutputDelay;
    InputDelay = DefaultInputDelay;
    CallCommandExecutionMinDifference = DefaultCallCommandExecutionMinDifference;
    RegistryLog = RegistryLogFlags.DefaultOn;

    Flags = ConfigFlags.Empty;
    // All bits set, so InitCaps keeps every capability unless the configuration key supplies a
    // narrower CapsMask.
    CapsMask = unchecked((ATTHIDPhoneCaps)~0);
    CommandsMask = HidButtonCommand.Mask_All;

    // Both maps are built as mutable locals and exposed through the read-only properties as the
    // same instances, so entries added later in the constructor still show through the properties.
    var convertInputButton = new Dictionary<Tuple<UInt16, UInt16>, Tuple<UInt16, UInt16>>();
    var overrideInputButtonAbsolute = new Dictionary<Tuple<UInt16, UInt16>, bool>();
    ConvertInputButton = convertInputButton;
    OverrideInputButtonAbsolute = overrideInputButtonAbsolute;

    try
    {
      if (a_device != null)
      {
        // Any attached device starts with both toggle directions enabled; the vendor cases below
        // only add to or remove from this.
        Flags |= ConfigFlags.EnableToggleButton_0_to_1 | ConfigFlags.EnableToggleButton_1_to_0;

        var caps = a_device.InputButtonCaps;
        // A Flash (hook) button that the device reports as absolute is overridden to non-absolute.
        var buttonHook = caps.FindButton(UsagePageTelephony, TelephonyUsageFlash);
        if (buttonHook != null && buttonHook.IsAbsolute)
          overrideInputButtonAbsolute.Add(Tuple.Create(UsagePageTelephony, TelephonyUsageFlash), false);

        switch (a_device.Vid)
        {
        case VendorPlantronics:
          // Only when the device has no telephony Drop button but does have button 7 is button 7
          // remapped to Drop and marked non-absolute; the same test is repeated in two other
          // vendor cases.
          if (!caps.Any(b => b.IsButton(UsagePageTelephony, TelephonyUsageDrop)) && caps.Any(b => b.IsButton(UsagePageButton, ButtonUsage7)))
          {
            convertInputButton.Add(Tuple.Create(UsagePageButton, ButtonUsage7), Tuple.Create(UsagePageTelephony, TelephonyUsageDrop));
            overrideInputButtonAbsolute.Add(Tuple.Create(UsagePageButton, ButtonUsage7), false);
          }
          Flags |= ConfigFlags.AutoUpdateStateOffHook | ConfigFlags.DropWhenCampedOn_LockCampedOnCall | ConfigFlags.EnableTeamsFake;
          break;

        case VendorLogitech:
          Flags &= ~(ConfigFlags)4;
          break;
        case VendorJabra:
          if (!caps.Any(b => b.IsButton(UsagePageTelephony, TelephonyUsageDrop)) && caps.Any(b => b.IsButton(UsagePageButton, ButtonUsage7)))
          {
            convertInputButton.Add(Tuple.Create(UsagePageButton, ButtonUsage7), Tuple.Create(UsagePageTelephony, TelephonyUsageDrop));
            overrideInputButtonAbsolute.Add(Tuple.Create(UsagePageButton, ButtonUsage7), false);
          }
          Flags |= ConfigFlags.KeepOffHookWithCampedOn | ConfigFlags.DropWhenCampedOn_LockCampedOnCall | ConfigFlags.DropWhenCampedOn_EnableWithHookSwitchOn;
          break;
        case VendorSennheiser:
          Flags |= ConfigFlags.DropWhenCampedOn_LockCampedOnCall | ConfigFlags.DropWhenCampedOn_EnableWithHookSwitchOn;
          break;
        case VendorYealink:
          if (!caps.Any(b => b.IsButton(UsagePageTelephony, TelephonyUsageDrop)) && caps.Any(b => b.IsButton(UsagePageButton, ButtonUsage7)))
          {
            convertInputButton.Add(Tuple.Create(UsagePageButton, ButtonUsage7), Tuple.Create(UsagePageTelephony, TelephonyUsageDrop));
            overrideInputButtonAbsolute.Add(Tuple.Create(UsagePageButton, ButtonUsage7), false);
          }
          Flags |= ConfigFlags.KeepOffHookWithCampedOn | ConfigFlags.DropWhenCampedOn_LockCampedOnCall | ConfigFlags.DropWhenCampedOn_EnableWithHookSwitchOn;
          break;

        //default for HID
        default:
          break;
        }
      }
      else if (a_deviceId != null)
      {
        // A device id without a device means an external phone, which is enabled unless bit 1 of
        // PhoneFlags is set.
        if ((PhoneFlags & (ATTHIDPhoneFlags)1) == 0)
          Flags |= ConfigFlags.EnableExternalPhone;
      }
    }
    catch (Exception ex) //Catch, log and ignore
    {
      // An exception here skips the remaining device defaults, but the configuration key below is
      // still read.
      CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_log).ERROR(ex);
    }

    // Declared outside the try so the finally block can dispose whatever was opened, even after a
    // failure.
    ConfigKey key = null;
    try
    {
      key = OpenConfigKey(a_device, a_deviceId);
      if (key != null)
      {
        // Keeps the key's text form so ToString can show which source was used.
        UsedRegKey = key.ToString();
        // Each timing value is stored in milliseconds, and the value computed above is the
        // fallback when the entry is absent; the cast to int drops any fractional milliseconds.
        MonitorToggleButtonTimeoutInit = TimeSpan.FromMilliseconds((int)key.GetValue<int>("MonitorToggleButtonTimeoutInit", (int)MonitorToggleButtonTimeoutInit.TotalMilliseconds));
        MonitorToggleButtonTimeoutMin = TimeSpan.FromMilliseconds((int)key.GetValue<int>("MonitorToggleButtonTimeoutMin", (int)MonitorToggleButtonTimeoutMin.TotalMilliseconds));
        OutputDelay = TimeSpan.FromMilliseconds((int)key.GetValue<int>("OutputDelay", (int)OutputDelay.TotalMilliseconds));
        InputDelay = TimeSpan.FromMilliseconds((int)key.GetValue<int>("InputDelay", (int)InputDelay.TotalMilliseconds));
        CallCommandExecutionMinDifference = TimeSpan.FromMilliseconds((int)key.GetValue<int>("CallCommandExecutionMinDifference", (int)CallCommandExecutionMinDifference.TotalMilliseconds));

        // Flags replaces the computed flags entirely, then AddFlags and RemoveFlags apply in that
        // order. Example: computed 0x3, Flags=0x10 gives 0x10, AddFlags=0x1 gives 0x11,
        // RemoveFlags=0x10 leaves 0x1.
        object value = key.GetValue<int>("Flags", null);
        if (value != null)
          Flags = (ConfigFlags)(int)value;
        value = key.GetValue<int>("AddFlags", null);
        if (value != null)
          Flags |= (ConfigFlags)(int)value;
        value = key.GetValue<int>("RemoveFlags", null);
        if (value != null)
          Flags &= ~(ConfigFlags)(int)value;

        value = key.GetValue<string>("DisableExternal", null);
        if (value != null)
        {
          // Accepts a nonzero integer, the text "true" in any case, or exactly "1"; any other
          // value leaves Flags unchanged.
          if (value is int && (int)value != 0)
            Flags &= ~(ConfigFlags)128;
          else if (value is string text)
          {
            if (text.Equals("true", StringComparison.InvariantCultureIgnoreCase) || text.Equals("1"))
              Flags &= ~(ConfigFlags)128;
          }
        }

        value = key.GetValue<int>("CapsMask", null);
        if (value != null)
          CapsMask = (ATTHIDPhoneCaps)(int)value;
        value = key.GetValue<int>("CommandsMask", null);
        if (value != null)
          CommandsMask = (HidButtonCommand)(int)value;
        value = key.GetValue<int>("RegistryLog", null);
        if (value != null)
          RegistryLog = (RegistryLogFlags)(int)value;

        // Entries "page,usage,page,usage"; an empty first entry clears the defaults
        for (var i = 0; ; i++)
        {
          // Entries are read at index 0, 1, 2 and so on until one is missing, so a gap in the
          // numbering ends the list.
          value = key.GetValue<string>($"ConvertInputButton{i}", null);
          if (value == null)
            break;
          // Any present entry at index 0, including an empty one, discards the vendor defaults; an
          // empty entry 0 therefore leaves no conversions at all.
          if (i == 0)
            convertInputButton.Clear();
          if (value.Equals(string.Empty))
            break;
          var parts = ((string)value).Split(',');
          // Numbers are parsed as decimal. Example: "9,7,11,38" maps (9,7) to (11,38). A duplicate
          // key or a malformed entry throws, which the catch below logs, and the reading stops
          // there.
          convertInputButton.Add(Tuple.Create(Convert.ToUInt16(parts[0]), Convert.ToUInt16(parts[1])), Tuple.Create(Convert.ToUInt16(parts[2]), Convert.ToUInt16(parts[3])));
        }

        // Entries "page,usage,isAbsolute"; an empty first entry clears the defaults
        for (var i = 0; ; i++)
        {
          value = key.GetValue<string>($"OverrideInputButtonAbsolute{i}", null);
          if (value == null)
            break;
          if (i == 0)
            overrideInputButtonAbsolute.Clear();
          if (value.Equals(string.Empty))
            break;
          var parts = ((string)value).Split(',');
          // Example: "11,33,true" sets (11,33) to absolute; parts[2] must parse as a boolean.
          overrideInputButtonAbsolute.Add(Tuple.Create(Convert.ToUInt16(parts[0]), Convert.ToUInt16(parts[1])), Convert.ToBoolean(parts[2]));
        }
      }
    }
    catch (Exception ex) //Catch, log and ignore
    {
      CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_log).ERROR(ex);
    }
    finally
    {
      CALBEREL.Atlas.ATCSServices.SafeDispose(key);
    }

    // Converted buttons inherit the absolute override of their source
    foreach (var conversion in convertInputButton)
    {
      // Runs after the registry so it sees the final maps. Example: (9,7)->(11,38) with
      // (9,7)=false adds (11,38)=false, unless (11,38) already has its own override.
      if (overrideInputButtonAbsolute.ContainsKey(conversion.Key) && !overrideInputButtonAbsolute.ContainsKey(conversion.Value))
        overrideInputButtonAbsolute.Add(conversion.Value, overrideInputButtonAbsolute[conversion.Key]);
    }
  }

  /// <summary>Monitor toggle button timeout initial value.</summary>
  public TimeSpan MonitorToggleButtonTimeoutInit { get; private set; }

  /// <summary>Monitor toggle button timeout minimum value.</summary>
  public TimeSpan MonitorToggleButtonTimeoutMin { get; private set; }

  /// <summary>Output delay. Time period between return output report and previous write.</summary>
  public TimeSpan OutputDelay { get; private set; }

  /// <summary>Input delay.</summary>
  public TimeSpan InputDelay { get; private set; }

  /// <summary>Phone call command execution sleep value in ms.</summary>
  public TimeSpan CallCommandExecutionMinDifference { get; private set; }

  /// ATTHIDPhone flags.
  public ATTHIDPhoneFlags PhoneFlags { get; private set; }

  /// Special flags.
  public ConfigFlags Flags { get; private set; }

  /// Checks special flags.
  public bool HasFlags(ConfigFlags a_flags, bool a_any = true)
  {
    // An empty argument asks whether no flag is set at all, because the masked tests below would
    // always give false for it.
    if (a_flags == 0)
      return Flags == 0;
    else if (a_any)
      return (Flags & a_flags) != 0;
    else //all flags
      return a_flags == (Flags & a_flags);
  }

  /// Capacities mask.
  public ATTHIDPhoneCaps CapsMask { get; private set; }

  /// Capacities.
  public ATTHIDPhoneCaps Caps { get; private set; }

  /// Commands mask.
  public HidButtonCommand CommandsMask { get; private set; }

  /// Commands.
  public HidButtonCommand Commands { get; private set; }

  /// Lamps.
  public HidButtonLamp Lamps { get; private set; }

  // Methods

  /// <summary>Initialize capabilities and corresponding flags.</summary>
  internal void InitCaps(ATTHIDPhoneCaps a_caps)
  {
    // The mask is applied first, so Caps, Commands and Lamps all come from the masked
    // capabilities.
    a_caps &= CapsMask;

    Caps = a_caps;
    // Commands is additionally filtered by CommandsMask, while Lamps is limited only by CapsMask.
    Commands = a_caps.ToCommands() & CommandsMask;
    Lamps = a_caps.ToLamps();
  }

  // Input button conversions (usagePage, usage)->(usagePage, usage)
  public IReadOnlyDictionary<Tuple<UInt16, UInt16>, Tuple<UInt16, UInt16>> ConvertInputButton { get; private set; }

  // Input button absolute overrides (usagePage, usage)->isAbsolute
  public IReadOnlyDictionary<Tuple<UInt16, UInt16>, bool> OverrideInputButtonAbsolute { get; private set; }

  /// Used configuration registry key.
  public String UsedRegKey { get; private set; }

  /// Registry log level.
  public RegistryLogFlags RegistryLog { get; private set; }

  /// <summary>Text representation.</summary>
  public override String ToString()
  {
    var sb = new StringBuilder();
    sb.AppendLine($"Flags={Flags}");
    sb.AppendLine($"PhoneFlags={PhoneFlags}");
    sb.AppendLine($"Cap={Caps}");
    sb.AppendLine($"CapsMask={CapsMask}");
    sb.AppendLine($"Commands={Commands}");
    sb.AppendLine($"CommandsMask={CommandsMask}");
    // Durations are printed as whole milliseconds, with the fraction truncated by the cast.
    sb.AppendLine($"MonitorToggleButtonTimeoutInit={(long)MonitorToggleButtonTimeoutInit.TotalMilliseconds} ms");
    sb.AppendLine($"MonitorToggleButtonTimeoutMin={(long)MonitorToggleButtonTimeoutMin.TotalMilliseconds} ms");
    sb.AppendLine($"OutputDelay={(long)OutputDelay.TotalMilliseconds} ms");
    sb.AppendLine($"InputDelay={(long)InputDelay.TotalMilliseconds} ms");
    sb.AppendLine($"CallCommandExecutionMinDifference={(long)CallCommandExecutionMinDifference.TotalMilliseconds} ms");
    sb.AppendLine($"RegistryLog={RegistryLog}");
    // Lists the effective maps after the vendor defaults, the registry entries and the inheritance
    // step have all been applied.
    sb.AppendLine($"ConvertInputButtonCount={ConvertInputButton.Count}");
    foreach (var input in ConvertInputButton) //Item1 -> Item2
      sb.AppendLine($"  ConvertInputButton: {NativeMethods.FormatHIDUsage(input.Key, true)} -> {NativeMethods.FormatHIDUsage(input.Value, true)}");
    sb.AppendLine($"OverrideInputButtonAbsoluteCount={OverrideInputButtonAbsolute.Count}");
    foreach (var input in OverrideInputButtonAbsolute) //Item1 => IsAbsolute
      sb.AppendLine($"  OverrideInputButtonAbsolute: {NativeMethods.FormatHIDUsage(input.Key, true)} -> absolute={input.Value}");
    sb.AppendLine("UsedRegKey=" + UsedRegKey);
    return sb.ToString();
  }

  /// <summary>Opens corresponding configuration registry key.</summary>
  private ConfigKey OpenConfigKey(HIDDevice a_device, (UInt16 vendorId, UInt16 productId)? a_deviceId)
  {
    // Without a device or an id there is no vendor to key on, so no configuration is looked up.
    if (a_device == null && a_deviceId == null)
      return null;

    // l marks the length of the common prefix, so Substring(l) later gives the same path relative
    // to it for the server configuration.
    var path = @"Software\CALBEREL\Softphone\";
    var l = path.Length;
    path += @"HID";
    if (a_device == null)
      path += @"\External";
    else
    {
      path += @"\Internal";
      // A device's own ids take the place of any id that was passed in.
      a_deviceId = (a_device.Vid, a_device.Pid);
    }
    // Ids are written as four uppercase hex digits. Example: vendor 0x46D and product 0xC0A gives
    // "...\HID\Internal\046D\0C0A".
    var pathV = $@"{path}\{a_deviceId.Value.vendorId:X4}";
    var pathVP = $@"{pathV}\{a_deviceId.Value.productId:X4}";

    // The registry is consulted only if the server option allows it; the default is true.
    var configK = ATTCltRoot.GetOptionBool(ServerConfig, "HID", "EnableRegistry", true);

    RegistryKey reg = null;
    // Searches from most to least specific, vendor plus product, then vendor, then the Internal or
    // External node, and returns the first match.
    foreach (var path1 in new[] { pathVP, pathV, path })
    {
      if (configK)
      {
        // The current user's hive is tried before the machine hive, so per-user values win.
        reg = Registry.CurrentUser.OpenSubKey(path1);
        if (reg == null)
          reg = Registry.LocalMachine.OpenSubKey(path1);
      }
      if (reg != null)
        return new ConfigKey(reg);
      else
      {
        // When neither hive has the key, the relative path such as "HID\Internal\046D" is tried as
        // a section of the server configuration before moving to the next, less specific level.
        var pathS = path1.Substring(l);
        if (ATTCltRoot.HasOptionSection(ServerConfig, pathS))
          return new ConfigKey(ServerConfig, pathS);
      }
    }
    // Nothing matched at any level, so the constructor keeps its computed defaults.
    return null;
  }
}
}
