// Stand-in for the Windows HID and SetupAPI functions (hid.dll, setupapi.dll, kernel32 CreateFile/CloseHandle; not on
// this machine) that 128's SimpleHID calls, compiled into 128 in place of its src/SimpleHID/NativeMethods.Win32.cs.
// The attached HID devices are the lines of the file named by HID_STANDIN_DEVICES, one device a line:
// "devicePath|vid|pid|product|manufacturer|serial" (vid and pid in hex); none when it is unset. The file is read at
// each enumeration, so a device is plugged in or out by editing it. A listed device opens as a real, empty file
// handle (the list file itself, read-only). The devices carry no report descriptor, so they have no preparsed data
// and no report is read or written through them: a headset is driven through its vendor plug-in (e.g. 107 over the
// Jabra SDK stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace SimpleHID
{
    internal static partial class NativeMethods
    {
        private sealed class StandInDevice
        {
            public string Path, Product, Manufacturer, Serial;
            public ushort Vid, Pid;
        }

        /// <summary>The HID device interface class.</summary>
        private static readonly Guid s_hidGuid = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        private static readonly Dictionary<IntPtr, List<StandInDevice>> s_infoSets = new Dictionary<IntPtr, List<StandInDevice>>();
        private static readonly Dictionary<IntPtr, StandInDevice> s_openDevices = new Dictionary<IntPtr, StandInDevice>();
        private static int s_nextInfoSet;

        private static List<StandInDevice> ReadDevices()
        {
            var file = Environment.GetEnvironmentVariable("HID_STANDIN_DEVICES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return new List<StandInDevice>();
            return File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length >= 3 && f[0].Trim().Length > 0).Select(f => new StandInDevice
            {
                Path = f[0].Trim(),
                Vid = Convert.ToUInt16(f[1].Trim(), 16),
                Pid = Convert.ToUInt16(f[2].Trim(), 16),
                Product = f.Length > 3 ? f[3] : string.Empty,
                Manufacturer = f.Length > 4 ? f[4] : string.Empty,
                Serial = f.Length > 5 ? f[5] : string.Empty,
            }).ToList();
        }

        private static StandInDevice OpenDevice(IntPtr a_handle)
        {
            lock (s_openDevices)
                return s_openDevices.TryGetValue(a_handle, out var device) ? device : null;
        }

        private static bool GetString(IntPtr a_handle, Func<StandInDevice, string> a_value, StringBuilder a_buffer, int a_bufferLength)
        {
            var value = OpenDevice(a_handle) is StandInDevice device ? a_value(device) : null;
            if (string.IsNullOrEmpty(value))
                return false;
            a_buffer.Clear().Append(value.Length * 2 < a_bufferLength ? value : value.Substring(0, a_bufferLength / 2 - 1));
            return true;
        }

        public static void HidD_GetHidGuid(out Guid a_guid)
        {
            a_guid = s_hidGuid;
        }

        public static bool HidD_GetAttributes(IntPtr a_handle, ref HIDD_ATTRIBUTES a_attributes)
        {
            var device = OpenDevice(a_handle);
            if (device == null)
                return false;
            a_attributes.VendorID = device.Vid;
            a_attributes.ProductID = device.Pid;
            a_attributes.VersionNumber = 0;
            return true;
        }

        public static bool HidD_GetProductString(IntPtr a_handle, StringBuilder a_buffer, int a_bufferLength) => GetString(a_handle, d => d.Product, a_buffer, a_bufferLength);

        public static bool HidD_GetSerialNumberString(IntPtr a_handle, StringBuilder a_buffer, int a_bufferLength) => GetString(a_handle, d => d.Serial, a_buffer, a_bufferLength);

        public static bool HidD_GetManufacturerString(IntPtr a_handle, StringBuilder a_buffer, int a_bufferLength) => GetString(a_handle, d => d.Manufacturer, a_buffer, a_bufferLength);

        /// <summary>No report descriptor: there is no preparsed data.</summary>
        public static bool HidD_GetPreparsedData(SafeFileHandle a_handle, out IntPtr a_preparsedData)
        {
            a_preparsedData = IntPtr.Zero;
            return false;
        }

        public static bool HidD_FreePreparsedData(IntPtr a_preparsedData) => false;

        public static int HidP_GetCaps(IntPtr a_preparsedData, out HIDP_CAPS a_caps)
        {
            a_caps = default(HIDP_CAPS);
            return (int)HidError.InvalidPreparsedData;
        }

        public static int HidP_GetButtonCaps(HidpReportType a_reportType, HIDP_BUTTON_CAPS[] a_buttonCaps, ref ushort a_length, IntPtr a_preparsedData) => (int)HidError.InvalidPreparsedData;

        public static int HidP_GetUsages(HidpReportType a_reportType, ushort a_usagePage, ushort a_linkCollection, ushort[] a_usageList, ref int a_usageLength, IntPtr a_preparsedData, byte[] a_report, int a_reportLength) => (int)HidError.InvalidPreparsedData;

        public static int HidP_SetUsages(HidpReportType a_reportType, ushort a_usagePage, ushort a_linkCollection, ushort[] a_usageList, ref int a_usageLength, IntPtr a_preparsedData, byte[] a_report, int a_reportLength) => (int)HidError.InvalidPreparsedData;

        public static int HidP_InitializeReportForID(HidpReportType a_reportType, byte a_reportId, IntPtr a_preparsedData, byte[] a_report, int a_reportLength) => (int)HidError.InvalidPreparsedData;

        /// <summary>A snapshot of the attached devices of the HID class.</summary>
        public static IntPtr SetupDiGetClassDevs(ref Guid a_classGuid, string a_enumerator, IntPtr a_hwndParent, uint a_flags)
        {
            var devices = a_classGuid == s_hidGuid ? ReadDevices() : new List<StandInDevice>();
            lock (s_infoSets)
            {
                var handle = new IntPtr(++s_nextInfoSet);
                s_infoSets[handle] = devices;
                return handle;
            }
        }

        private static List<StandInDevice> InfoSet(IntPtr a_deviceInfoSet)
        {
            lock (s_infoSets)
                return s_infoSets.TryGetValue(a_deviceInfoSet, out var devices) ? devices : new List<StandInDevice>();
        }

        public static bool SetupDiEnumDeviceInterfaces(IntPtr a_deviceInfoSet, IntPtr a_deviceInfoData, ref Guid a_interfaceClassGuid, uint a_memberIndex, ref DeviceInterfaceData a_deviceInterfaceData)
        {
            if (a_memberIndex >= InfoSet(a_deviceInfoSet).Count)
                return false;
            a_deviceInterfaceData.InterfaceClassGuid = a_interfaceClassGuid;
            a_deviceInterfaceData.Reserved = new IntPtr(a_memberIndex);
            return true;
        }

        /// <summary>Without a buffer only the size needed is told, and the call fails as it does on Windows.</summary>
        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr a_deviceInfoSet, ref DeviceInterfaceData a_deviceInterfaceData, IntPtr a_deviceInterfaceDetailData, uint a_detailSize, ref uint a_requiredSize, IntPtr a_deviceInfoData)
        {
            var devices = InfoSet(a_deviceInfoSet);
            var index = a_deviceInterfaceData.Reserved.ToInt32();
            if (index < devices.Count)
                a_requiredSize = (uint)(4 + 2 * (devices[index].Path.Length + 1));
            return false;
        }

        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr a_deviceInfoSet, ref DeviceInterfaceData a_deviceInterfaceData, ref DeviceInterfaceDetailData a_deviceInterfaceDetailData, uint a_detailSize, ref uint a_requiredSize, IntPtr a_deviceInfoData)
        {
            var devices = InfoSet(a_deviceInfoSet);
            var index = a_deviceInterfaceData.Reserved.ToInt32();
            if (index >= devices.Count)
                return false;
            a_deviceInterfaceDetailData.DevicePath = devices[index].Path;
            return true;
        }

        public static bool SetupDiDestroyDeviceInfoList(IntPtr a_deviceInfoSet)
        {
            lock (s_infoSets)
                return s_infoSets.Remove(a_deviceInfoSet);
        }

        /// <summary>
        /// Opens a listed device as a real file handle owned by the caller (CloseHandle or a SafeFileHandle closes it).
        /// </summary>
        public static IntPtr CreateFile(string a_fileName, uint a_desiredAccess, uint a_shareMode, IntPtr a_securityAttributes, uint a_creationDisposition, uint a_flagsAndAttributes, IntPtr a_templateFile)
        {
            var device = ReadDevices().FirstOrDefault(d => string.Equals(d.Path, a_fileName, StringComparison.OrdinalIgnoreCase));
            if (device == null)
                return InvalidHandleValue;
            var stream = new FileStream(Environment.GetEnvironmentVariable("HID_STANDIN_DEVICES"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            var handle = stream.SafeFileHandle.DangerousGetHandle();
            // The caller owns the handle from here on.
            stream.SafeFileHandle.SetHandleAsInvalid();
            lock (s_openDevices)
                s_openDevices[handle] = device;
            return handle;
        }

        public static bool CloseHandle(IntPtr a_handle)
        {
            lock (s_openDevices)
                s_openDevices.Remove(a_handle);
            new SafeFileHandle(a_handle, true).Dispose();
            return true;
        }
    }
}
