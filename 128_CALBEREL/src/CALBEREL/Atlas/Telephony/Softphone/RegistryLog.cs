/*
 * Writes timestamped diagnostic entries about HID phone reports to the current user's registry,
 * and defines the report identifier that those entries print. RegistryLog checks flags from the
 * phone configuration, picks a rotating value name for each report direction, and hands the
 * registry write to a task queue. The text is formatted inside that queued action. ReportId pairs
 * input and output report numbers with an optional command type.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.TPL;
using Microsoft.Win32;
using SimpleHID;
using SimpleHID.Report;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    ////////////////////////////////////////////////////////////////////////////////
    internal class RegistryLog
    {
        private const ushort UsagePageTelephony = 0x0B;
        private const ushort UsagePageLed = 0x08;
        private const ushort UsageHookSwitch = 0x20;
        private const ushort UsageOffHook = 0x17;

        /// <summary>
        /// Phone may be null; then every Log call finds no flags and writes nothing.
        /// </summary>
        public RegistryLog(ATTHIDPhone a_phone = null)
        {
            Phone = a_phone;
        }

        /// <summary>
        /// An empty report logs as all buttons off. A non-empty report is logged only when it
        /// contains the hook switch button, so other button changes leave no entry. The input
        /// counter advances only when an entry is about to be logged.
        /// </summary>
        public void LogInputReport(ReportId a_reportId, IReadOnlyList<ButtonBaseItem> a_report, int a_monitorToggleButtonTimeout)
        {
            if (a_reportId == null || a_report == null)
            {
                return;
            }
            if(a_report.Count == 0)
            {
                int logIndex = IncrementLogIndex(ref m_nextInputReportLogIndex);
                Log("InputReport" + logIndex, RegistryLogFlags.InputReport, () => $"{a_reportId}: All buttons off, toggleTime={a_monitorToggleButtonTimeout}ms");
            }
            else
            {
                ButtonItem btHookSwitch = a_report.FindButton(UsagePageTelephony, UsageHookSwitch);
                if (btHookSwitch == null)
                {
                    return;
                }
                int logIndex = IncrementLogIndex(ref m_nextInputReportLogIndex);
                Log("InputReport" + logIndex, RegistryLogFlags.InputReport, () => $"{a_reportId}: {btHookSwitch}, toggleTime={a_monitorToggleButtonTimeout}ms");
            }
        }

        public void LogOutputReport(ReportId a_reportId, IReadOnlyList<ButtonBaseItem> a_report)
        {
            if (a_reportId == null || a_report == null)
            {
                return;
            }
            // Only output reports that carry the off-hook LED produce an entry, and they rotate
            // their own counter, separate from the input one.
            ButtonItem btOffHook = a_report.FindButton(UsagePageLed, UsageOffHook);
            if (btOffHook == null)
            {
                return;
            }
            int logIndex = IncrementLogIndex(ref m_nextOutputReportLogIndex);
            Log("OutputReport" + logIndex, RegistryLogFlags.InputReport, () => $"{a_reportId}: {btOffHook}");
        }

        private readonly ATTHIDPhone Phone;

        /// <summary>
        /// Both this context flag and the On flag must be set in the phone's RegistryLog
        /// configuration, because the other overload checks On again. A missing phone or config
        /// counts as no flags. Errors are swallowed, so logging never throws to callers.
        /// </summary>
        public void Log(string a_key, RegistryLogFlags a_context, Func<string> a_text = null)
        {
            try
            {
                if (((Phone?.Config?.RegistryLog ?? 0) & a_context) == 0)
                {
                    return;
                }
                Log(a_key, a_text);
            }
            catch
            { }
        }

        public void Log(string a_key, Func<string> a_text = null)
        {
            try
            {
                if (((Phone?.Config?.RegistryLog ?? 0) & RegistryLogFlags.On) == 0)
                {
                    return;
                }
                // The text delegate and the timestamp are evaluated when the queued action runs,
                // not when it is enqueued. The text is never built while logging is off.
                m_logQueue.EnqueueAction(() =>
                {
                    try
                    {
                        var key = Registry.CurrentUser.CreateSubKey(LogToRegistryKey);
                        if (key == null)
                        {
                            return;
                        }
                        try
                        {
                            // Each rotating name holds one value, so a later entry with the same
                            // name overwrites the older one.
                            key.SetValue(a_key, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + ": " + a_text?.Invoke());
                        }
                        finally
                        {
                            key.SafeDispose();
                        }
                    }
                    catch
                    { }
                });
            }
            catch
            { }
        }

        private static readonly string LogToRegistryKey = @"Software\CALBEREL\Softphone\HID\Log";
        private readonly ATTaskQueueEx m_logQueue = new ATTaskQueueEx();

        private const int MaxReportLogIndex = 6;
        private int m_nextInputReportLogIndex;
        private int m_nextOutputReportLogIndex;

        /// <summary>
        /// Atomically advances the counter and wraps it. From 6, Increment gives 7, which exceeds
        /// MaxReportLogIndex; CompareExchange resets the counter to 0 if it is still 7 and returns
        /// 0. Names therefore run 1, 2 … 6, 0, 1. If another thread changed the counter in between,
        /// the exchange fails and the call retries.
        /// </summary>
        private static int IncrementLogIndex(ref int a_index)
        {
            int index = System.Threading.Interlocked.Increment(ref a_index);
            if (index > MaxReportLogIndex)
            {
                if (index == System.Threading.Interlocked.CompareExchange(ref a_index, 0, index))
                {
                    return 0;
                }
                return IncrementLogIndex(ref a_index);
            }
            return index;
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    internal class ReportId : ICloneable
    {
        /// <summary>
        /// Fallback returned by MaxInput; SetCommandType returns a clone rather than changing it.
        /// </summary>
        public static readonly ReportId EmptyInput = new ReportId(true, 0, 0);

        public readonly bool IsInput;
        public readonly long InputReportId;
        public readonly long OutputReportId;

        public ReportId(bool a_isInput, long a_inputReportId, long a_outputReportId)
        {
            IsInput = a_isInput;
            InputReportId = a_inputReportId;
            OutputReportId = a_outputReportId;
        }

        /// <summary>
        /// Returns the element with the largest InputReportId, skipping nulls; on ties the earliest
        /// one wins. For ids 3, null, 5 it returns the one with 5. Null, empty or all-null input
        /// gives EmptyInput.
        /// </summary>
        public static ReportId MaxInput(params ReportId[] a_reports)
        {
            if (null == a_reports || 0 == a_reports.Length)
            {
                return EmptyInput;
            }

            ReportId value = a_reports[0];
            for (int i = 0; i < a_reports.Length; i++)
            {
                ReportId item = a_reports[i];
                if (item == null)
                {
                    continue;
                }
                if (value == null || value.InputReportId < item.InputReportId)
                {
                    value = item;
                }
            }
            return value ?? EmptyInput;
        }

        public string CommandType { get; private set; }

        /// <summary>
        /// Returns this when the command type is unchanged, otherwise a memberwise clone with the
        /// new type. The clone copies the cached text, so the cache is cleared to be rebuilt.
        /// </summary>
        public ReportId SetCommandType(string a_commandType)
        {
            if (string.Equals(a_commandType, CommandType))
            {
                return this;
            }
            var reportId = Clone();
            reportId.CommandType = a_commandType;
            reportId.m_toString = null;
            return reportId;
        }

        private string m_toString;

        /// <summary>
        /// The text is built once and cached. IN lists the input ID first, OUT the output ID first.
        /// For example, an input report 4/2 with command type Set gives Report(IN(Set): 4/2).
        /// </summary>
        public override string ToString()
        {
            if(m_toString == null)
            {
                string commandType = null;
                if (!string.IsNullOrEmpty(CommandType))
                {
                    commandType = "(" + CommandType + ")";
                }
                if (IsInput)
                {
                    m_toString = $"Report(IN{commandType}: {InputReportId}/{OutputReportId})";
                }
                else
                {
                    m_toString = $"Report(OUT{commandType}: {OutputReportId}/{InputReportId})";
                }
            }
            return m_toString;
        }

        object ICloneable.Clone() => Clone();
        public ReportId Clone() => (ReportId)MemberwiseClone();
    }
}
