#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using Microsoft.Win32.SafeHandles;
using SimpleHID.Report;

#endregion

namespace SimpleHID
{
    /// <summary>
    /// One opened HID device: its top level usage, its input and output buttons (from the preparsed data), reading
    /// input reports as the list of pressed buttons and writing output reports from a list of buttons.
    /// </summary>
    internal sealed class HIDDevice : IDisposable
    {
        private readonly IATLog m_log;
        private SafeFileHandle m_handle;
        private FileStream m_stream;
        private IntPtr m_preparsedData;
        private NativeMethods.HIDP_CAPS m_caps;

        public HIDDevice(IATLog a_log = null)
        {
            m_log = CALBEREL.Atlas.ATLogExtensions.Verify(a_log);
        }

        public string DevicePath { get; private set; }
        public string ProductName { get; private set; }
        public ushort Vid { get; private set; }
        public ushort Pid { get; private set; }
        public ushort UsagePage { get { return m_caps.UsagePage; } }
        public ushort Usage { get { return m_caps.Usage; } }
        public IReadOnlyList<ButtonBaseItem> InputButtonCaps { get; private set; } = new List<ButtonBaseItem>();
        public IReadOnlyList<ButtonBaseItem> OutputButtonCaps { get; private set; } = new List<ButtonBaseItem>();

        public void Init(HIDInfoSet a_info)
        {
            Init(a_info.DevicePath);
            ProductName = a_info.ProductName;
        }

        public void Init(string a_devicePath)
        {
            Dispose();
            DevicePath = a_devicePath;
            var parsed = HIDManager.TryParseVidPid(a_devicePath);
            if (parsed != null)
            {
                Vid = parsed.Item1;
                Pid = parsed.Item2;
            }
            IntPtr handle = NativeMethods.CreateFile(a_devicePath, (uint)(NativeMethods.Ces.Read | NativeMethods.Ces.Write),
                                                     (uint)(NativeMethods.Shfc.Read | NativeMethods.Shfc.Write), IntPtr.Zero,
                                                     (uint)NativeMethods.Cd.OpenExisting, (uint)NativeMethods.Fafc.Overlapped, IntPtr.Zero);
            if (handle == NativeMethods.InvalidHandleValue || handle == IntPtr.Zero)
                throw new HIDDeviceException();
            m_handle = new SafeFileHandle(handle, true);
            if (string.IsNullOrEmpty(ProductName))
                ProductName = HIDManager.GetProductName(handle);
            if (!NativeMethods.HidD_GetPreparsedData(m_handle, out m_preparsedData))
                throw new HIDDeviceException();
            int status = NativeMethods.HidP_GetCaps(m_preparsedData, out m_caps);
            if (status != (int)NativeMethods.HidError.Success)
                throw new HIDDeviceException(status);
            InputButtonCaps = GetButtonCaps(NativeMethods.HidpReportType.Input, m_caps.NumberInputButtonCaps);
            OutputButtonCaps = GetButtonCaps(NativeMethods.HidpReportType.Output, m_caps.NumberOutputButtonCaps);
            m_stream = new FileStream(m_handle, FileAccess.ReadWrite, Math.Max(1, (int)m_caps.InputReportByteLength), true);
        }

        /// <summary>
        /// Waits for the next input report and returns its pressed buttons (an empty list: all buttons released).
        /// </summary>
        public async Task<List<ButtonBaseItem>> ReadInputReportAsync(CancellationToken a_token)
        {
            var stream = m_stream ?? throw new ObjectDisposedException(nameof(HIDDevice));
            var buffer = new byte[m_caps.InputReportByteLength];
            int read = await stream.ReadAsync(buffer, 0, buffer.Length, a_token).ConfigureAwait(false);
            if (read <= 0)
                throw new EndOfStreamException();
            var result = new List<ButtonBaseItem>();
            foreach (var group in InputButtonCaps.Where(b => b.ReportId == buffer[0]).GroupBy(b => b.UsagePage))
            {
                var usages = new ushort[256];
                int count = usages.Length;
                if (NativeMethods.HidP_GetUsages(NativeMethods.HidpReportType.Input, group.Key, 0, usages, ref count, m_preparsedData, buffer, buffer.Length) != (int)NativeMethods.HidError.Success)
                    continue;
                foreach (var usage in usages.Take(count))
                {
                    var cap = group.FirstOrDefault(b => Covers(b, usage));
                    if (cap != null)
                        result.Add(new ButtonItem { UsagePage = group.Key, Usage = usage, ReportId = cap.ReportId, IsAbsolute = cap.IsAbsolute, On = true, RawValue = usage });
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the buttons of the report, one output report per report id; buttons that are On are set.
        /// </summary>
        public void WriteOutputReport(IEnumerable<ButtonBaseItem> a_report)
        {
            var stream = m_stream ?? throw new ObjectDisposedException(nameof(HIDDevice));
            foreach (var reportGroup in a_report.OfType<ButtonItem>().GroupBy(b => b.ReportId))
            {
                var buffer = new byte[m_caps.OutputReportByteLength];
                int status = NativeMethods.HidP_InitializeReportForID(NativeMethods.HidpReportType.Output, reportGroup.Key, m_preparsedData, buffer, buffer.Length);
                if (status != (int)NativeMethods.HidError.Success)
                    throw new HIDDeviceException(status);
                foreach (var pageGroup in reportGroup.Where(b => b.On).GroupBy(b => b.UsagePage))
                {
                    var usages = pageGroup.Select(b => b.Usage).ToArray();
                    int count = usages.Length;
                    status = NativeMethods.HidP_SetUsages(NativeMethods.HidpReportType.Output, pageGroup.Key, 0, usages, ref count, m_preparsedData, buffer, buffer.Length);
                    if (status != (int)NativeMethods.HidError.Success)
                        throw new HIDDeviceException(status);
                }
                stream.Write(buffer, 0, buffer.Length);
            }
        }

        public string Trace()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"HIDDevice({ProductName}): VID=0x{Vid:X4}, PID=0x{Pid:X4}, usagePage={NativeMethods.FormatHIDUsagePage(UsagePage)}, path={DevicePath}");
            foreach (var bt in InputButtonCaps)
                sb.AppendLine("  IN:  " + bt);
            foreach (var bt in OutputButtonCaps)
                sb.AppendLine("  OUT: " + bt);
            return sb.ToString();
        }

        public void Dispose()
        {
            try
            {
                m_stream?.Dispose();
                m_handle?.Dispose();
                if (m_preparsedData != IntPtr.Zero)
                    NativeMethods.HidD_FreePreparsedData(m_preparsedData);
            }
            catch (Exception ex)
            {
                m_log.ERROR(ex);
            }
            m_stream = null;
            m_handle = null;
            m_preparsedData = IntPtr.Zero;
        }

        private static bool Covers(ButtonBaseItem a_cap, ushort a_usage)
        {
            if (a_cap is ButtonRangeItem range)
                return a_usage >= range.UsageMin && a_usage <= range.UsageMax;
            return ((ButtonItem)a_cap).Usage == a_usage;
        }

        private List<ButtonBaseItem> GetButtonCaps(NativeMethods.HidpReportType a_type, ushort a_count)
        {
            var list = new List<ButtonBaseItem>();
            if (a_count == 0)
                return list;
            var caps = new NativeMethods.HIDP_BUTTON_CAPS[a_count];
            int status = NativeMethods.HidP_GetButtonCaps(a_type, caps, ref a_count, m_preparsedData);
            if (status != (int)NativeMethods.HidError.Success)
                throw new HIDDeviceException(status);
            foreach (var cap in caps.Take(a_count))
            {
                if (cap.IsRange)
                {
                    // A range of single-bit usages is listed as single buttons, so each can be found by its usage.
                    for (int usage = cap.UsageMin; usage <= cap.UsageMax; usage++)
                        list.Add(new ButtonItem { UsagePage = cap.UsagePage, Usage = (ushort)usage, ReportId = cap.ReportID, IsAbsolute = cap.IsAbsolute });
                }
                else
                {
                    list.Add(new ButtonItem { UsagePage = cap.UsagePage, Usage = cap.Usage, ReportId = cap.ReportID, IsAbsolute = cap.IsAbsolute });
                }
            }
            return list;
        }
    }
}
