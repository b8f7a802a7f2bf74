/*
 * Connects a HID phone device to a vendor assembly that is loaded at runtime and driven through
 * reflection and dynamic calls. Open validates the device, builds its configuration, picks an
 * assembly name from the device vendor id, and loads it from the program directory or from
 * embedded resources. It then calls the assembly's factory and passes three callbacks into the
 * returned phone object. Input reports from the phone are converted to local enums and queued
 * before reaching the base class. Output reports go the other way, with enums cast down to uint.
 * Close clears IsOpen before releasing the external object, so callbacks that arrive late are
 * dropped.
 */
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Atlas.Telephony.Softphone
{

    /// <summary>
    /// リフレクションによる実装依存処理の呼び出し。標準フォーマットのHIDとしてアクセス可能；主にPlantronics, Jabra対応
    /// </summary>
    internal sealed class HIDPhoneExternal : HIDPhone
	{
		/// <summary>
		/// m_currentDirectory is static, so only the first instance sets it, from the location of
		/// the assembly that calls this constructor.
		/// </summary>
		public HIDPhoneExternal(ATTHIDPhoneFlags a_phoneFlags = 0, Log.IATLog a_log = null, RegistryLog a_regLog = null) : base(a_phoneFlags, a_log, a_regLog)
		{
			if (m_currentDirectory == null)
			{
				m_currentDirectory = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		//// リフレクション

		public override string ToString() { return $"{nameof(HIDPhoneExternal)}({ProductName}): caps={Config.Caps}, flags={Config.Flags}, commands={Config.Commands}, lamps={Config.Lamps}, dll={ExternalDllName}"; }

		public override string Trace()
		{
			// Failures inside the external object are logged here, and the method returns null
			// instead of throwing.
			try { return m_phone?.Trace(); }
			catch (Exception ex) { Log.ERROR(ex); } // no account
			return null;
		}

		public override string Description() { return "HIDPhoneExternal(" + ExternalDllName + ")"; }

		public override bool Open(string a_devicePath, SimpleHID.HIDInfoSet a_info, string a_serverConfig)
		{
			// A path and an info set may both be given, but they must name the same device. If
			// only the info set is given, the path is taken from it.
			if (string.IsNullOrEmpty(a_devicePath) && a_info == null)
			{
				throw new ArgumentNullException(nameof(a_devicePath));
			}
			if (a_info != null)
			{
				if (a_devicePath == null)
				{
					a_devicePath = a_info.DevicePath;
				}
				else if (a_devicePath != a_info.DevicePath)
				{
					throw new ArgumentNullException(nameof(a_devicePath));
				}
			}

			// Any external phone that is already open is released before a new one is made.
			Close();
			try
			{
				if (a_info == null)
				{
					a_info = SimpleHID.HIDManager.GetInfoSets().FirstOrDefault(x => x.DevicePath == a_devicePath);
				}
				if (a_info == null)
				{
					Log.ERROR(() => "No HIDInfoSet found: devicePath=" + a_devicePath);
					return false;
				}
				HIDPhoneConfig config = GetConfiguration(a_info, a_serverConfig);
				if (config == null)
				{
					config = new HIDPhoneConfig(null, null, 0);
				}
				Config = config;

				// When the EnableExternalPhone flag is off, Open stops here, before DeviceInfo or
				// any assembly is touched.
				if (!Config.HasFlags(ConfigFlags.EnableExternalPhone))
				{
					Log.INFO(() => $"External HIDPhone disabled: {a_info}");
					return false;
				}

				DeviceInfo = a_info;

				// Vendor 0xB0E maps to the table name, giving "TelephonyHIDJabra.dll". An unlisted
				// vendor such as 0x1234 gives "TelephonyHID1234.dll", because X writes uppercase
				// hex with no leading zeros.
				if (m_vid2ExternalDllInfo.TryGetValue(DeviceInfo.Vid, out var dllInfo))
				{
					ExternalDllName = $"TelephonyHID{dllInfo.name}.dll";
				}
				else
				{
					ExternalDllName = $"TelephonyHID{DeviceInfo.Vid:X}.dll";
				}

				Assembly asm = null;
				string currentPath = Path.Combine(m_currentDirectory, ExternalDllName);
				// A file in the program directory is used before any embedded copy. When the
				// vendor id is not in the table, dllInfo stays at its default and dllResource is
				// null, so only a file on disk can be used.
				if (File.Exists(currentPath))
				{
					asm = Assembly.LoadFrom(currentPath);
					Log.INFO(() => $"External Dll found: {a_info}, dll={currentPath}");
				}
				else if (dllInfo.dllResource != null)
				{
					// The embedded bytes are written out through TempFile together with the extra
					// assemblies listed in the table, and the assembly is loaded from that file
					// path.
					var tf = new TempFile(ExternalDllName, dllInfo.dllResource, dllInfo.dllId, dllInfo.extraDlls);
					asm = Assembly.LoadFrom(tf.FilePath);
					Log.INFO(() => $"External Dll found: {a_info}, dll={tf.FilePath}");
				}
				else
				{
					// The log entry is raised to Information only when the vendor is in the table
					// but no assembly could be found.
					Log.TRACE(() => $"No external Dll found: {a_info}, dll={ExternalDllName}", !string.IsNullOrEmpty(dllInfo.name) ? CALBEREL.Atlas.Log.ATLogEventType.Information : CALBEREL.Atlas.Log.ATLogEventType.Auto, CALBEREL.Atlas.Log.ATLogLevel.DebugHigh);
					return false;
				}

				Type factoryType = asm.GetType("CALBEREL.Atlas.Telephony.Softphone.Factory");
				// The factory is found by its fixed type and method name and is called as a static
				// method. It receives vid, pid, device path and product name.
				m_phone = factoryType.GetMethod("CreateHIDPhone").Invoke(null, new object[] { DeviceInfo.Vid, DeviceInfo.Pid, DeviceInfo.DevicePath, DeviceInfo.ProductName });
				if (m_phone == null)
				{
					Log.ERROR(() => $"No external HIDPhone found: {a_info}, dll={ExternalDllName}");
					return false;
				}

				DevicePath = a_info.DevicePath;
				ProductName = a_info.ProductName;
				Vid = a_info.Vid;
				Pid = a_info.Pid;
				Version = m_phone.Version;
				Log.TRACE(() => $"Opening external HIDPhone: {a_info}, dll={ExternalDllName}, version={Version}: {Trace()}");
				// Each callback is wrapped in a concrete delegate type, because m_phone is dynamic
				// and its Open is bound at runtime against these exact signatures.
				if (!m_phone.Open(new Action<(uint?, ulong[])>(RaiseInputReport), new Action(RaiseClosed), new Action<(uint, Func<string>, string, string, int)>(RaiseLogMessage)))
				{
					Log.TRACE(() => $"Open=false");
					Close();
					return false;
				}
				IsOpen = true; // ここまでくればOKだよな！
				return true;
			}
			catch (Exception ex)
			{
				Log.ERROR(() => $"Failed creating external HIDPhone: {a_info}, dll={ExternalDllName}: {ex}");
				Close();
			}
			return false;
		}

		public SimpleHID.HIDInfoSet DeviceInfo { get; private set; }
		public string ExternalDllName { get; private set; }
		public int Version { get; private set; }

		public override void Close()
		{
			try
			{
				// IsOpen is cleared first, so input callbacks that arrive while the external
				// object is closing return early.
				IsOpen = false;
				m_phone?.Close();
			}
			catch (Exception ex) { Log.ERROR(ex); } // no account
			finally { m_phone = null; }
		}

		public override void RaiseOutputReport(HidButtonLamp? a_lamps = null, HidButtonLamp? a_lampsMask = null, (Guid, HidCallState)[] a_calls = null)
		{
			try
			{
				if (!IsOpen)
				{
					return;
				}

				uint? uLamps = null, uMask = null;
				(Guid, uint)[] callMap = null;
				// Lamps and call states are sent to the external object as uint, so the types on
				// both sides do not need to match.
				if (a_lamps != null) { uLamps = (uint)a_lamps; }
				if (a_lampsMask != null) { uMask = (uint)a_lampsMask; }
				if (a_calls != null) { callMap = a_calls.Select(c => (c.Item1, (uint)c.Item2)).ToArray(); }

				m_phone.RaiseOutputReport(uLamps, uMask, callMap);
			}
			catch (Exception ex) { Log.ERROR(ex); } // no account
		}

		// 入力受信
		private void RaiseInputReport((uint? buttonState, ulong[] commands) a_input)
		{
			if (!IsOpen)
			{
				return;
			}
			try
			{
				HidButtonState? state = null;
				HidButtonCommand[] commands = null;

				// Either part of the input may be null, and a null part stays null rather than
				// being replaced with a default.
				if (a_input.buttonState != null) { state = (HidButtonState)a_input.buttonState; }
				if (a_input.commands != null) { commands = a_input.commands.Select(x => (HidButtonCommand)x).ToArray(); }

				// NextInputReportId is called inside the queued action, so ids are assigned in the
				// order the queue runs the actions.
				m_inputQueue.EnqueueAction(() => { try { RaiseInputReport(NextInputReportId(), state, commands); } catch (Exception ex) { Log.ERROR(ex); } });
			}
			catch (Exception ex) { Log.ERROR(ex); } // no account
		}

		// ログメッセージ受信
		private void RaiseLogMessage((uint type, Func<string> getMessage, string func, string file, int line) a_message)
		{
			// The caller name, file and line reported by the external assembly replace the local
			// caller info on the log entry.
			Log.TRACE(() => ExternalDllName + ": " + a_message.getMessage?.Invoke(), ((HidLogType)a_message.type).ToLogEventType(), CALBEREL.Atlas.Log.ATLogLevel.Debug,
					  a_memberName: a_message.func, a_filePath: a_message.file, a_lineNumber: a_message.line);
		}

		private HIDPhoneConfig GetConfiguration(SimpleHID.HIDInfoSet a_info, string a_serverConfig)
		{
			// The result is never null, and all capabilities are enabled, whatever the device
			// reports.
			var result = new HIDPhoneConfig(null, (a_info.Vid, a_info.Pid), PhoneFlags, a_serverConfig, Log);
			var caps = ATTHIDPhoneCaps.Mask_All;
			result.InitCaps(caps);
			return result;
		}

		/// <summary>
		/// This is dynamic because the type is defined only in the loaded assembly. It is null
		/// whenever the phone is closed.
		/// </summary>
		private dynamic m_phone;
		private static string m_currentDirectory = null;
		private readonly ATTaskQueueEx m_inputQueue = new ATTaskQueueEx();

		/// <summary>
		/// Each entry holds the name used in the assembly file name, an optional embedded copy of
		/// that assembly, an id passed to TempFile, and extra assemblies written out alongside it.
		/// Entries without a resource are loaded only from the program directory.
		/// </summary>
		private static readonly IReadOnlyDictionary<ushort,
		                                                 (string name, Func<byte[]> dllResource, string dllId, (string dllName, Func<byte[]> dllResource)[] extraDlls)>
			m_vid2ExternalDllInfo =
				new Dictionary<ushort, (string name, Func<byte[]> dllResource, string dllId, (string dllName, Func<byte[]> dllResource)[] extraDlls)>() {
																// 関係するコードは以下の通り；
																// ATTHIDAccessories -> DllImportを使用しているのでDLL単体でおｋ
																// JabraSDK -> HIDProtocolJabra
																// YealinkUsbSDK -> HIDProtocolYealink
																{0x47F, ("Plantronics", () => Properties.Resources.TelephonyHIDPlantronics, "09E66270-2C75-4655-B5C9-1D606C6159EA", null)},
																{0x46D, ("Logitech", null, null, null)},
																{0xB0E, ("Jabra", () => Properties.Resources.TelephonyHIDJabra, "FAA7B246-AA68-4252-9D88-4B928B9C0481",
																			new[] {("JabraSDK.dll", (Func<byte[]>) (() => Properties.Resources.JabraSDK)),
																				   ("libjabra.dll", (Func<byte[]>) (() => Properties.Resources.libjabra))})},
																{0x1395, ("Sennheiser", null, null, null)},
																{0x6993, ("Yealink", () => Properties.Resources.TelephonyHIDYealink, "47BA71AE-B51F-4605-87D2-1E6154B4C288",
																		  new[] {("JabraSDK.dll", (Func<byte[]>) (() => Properties.Resources.YealinkUsbSDK)),
																				 ("libjabra.dll", (Func<byte[]>) (() => Properties.Resources.libyealinkusbsdk))})}};
    }
}
