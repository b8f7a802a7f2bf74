/*
 * Base for HID phone devices. It holds device identity and configuration, numbers input and output
 * reports, and publishes button input and closing through events. Subclasses implement Open,
 * Close, RaiseOutputReport and the description texts, and call the protected raise and numbering
 * methods. Both report counters share one lock, so each ReportId captures a consistent pair.
 */
using System;
using System.Linq;

using CALBEREL.Atlas.Log;

using SimpleHID;
using SimpleHID.Report;


namespace CALBEREL.Atlas.Telephony.Softphone {
	internal abstract class HIDPhone : IDisposable {
		protected readonly IATLog Log;
		protected readonly RegistryLog RegLog;
		private readonly Object m_lockReportId = new Object();
		private Int64 m_lastInputReportId = 0;
		private Int64 m_lastOutputReportId = 0;

		public HIDPhone(ATTHIDPhoneFlags a_phoneFlags = 0, IATLog a_log = null, RegistryLog a_regLog = null) {
			PhoneFlags = a_phoneFlags;
			Log = a_log.Verify();
			RegLog = a_regLog != null ? a_regLog : new RegistryLog();
		}
		~HIDPhone() {
			Dispose(false);
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Runs for both Dispose and the finalizer, so Close may be called on the finalizer thread.
		/// </summary>
		protected virtual void Dispose(Boolean a_disposing) {
			Close();
		}
		public HIDPhoneConfig Config { get; protected set; } = new HIDPhoneConfig(null, null, 0);
		public String DevicePath { get; protected set; }
		public String ProductName { get; protected set; }
		public UInt16 Vid { get; protected set; }
		public UInt16 Pid { get; protected set; }
		public ATTHIDPhoneFlags PhoneFlags { get; }
		public abstract String Description();
		public abstract String Trace();
		public Boolean IsOpen { get; protected set; }
		/// <summary>
		/// Each ReportId records both counters at creation. An input id carries the output count
		/// seen at that moment, which IsInputReportCanceled compares later.
		/// </summary>
		protected ReportId NextInputReportId() {
			lock (m_lockReportId) {
				++m_lastInputReportId;
				return new ReportId(true, m_lastInputReportId, m_lastOutputReportId);
			}
		}
		protected ReportId NextOutputReportId() {
			lock (m_lockReportId) {
				++m_lastOutputReportId;
				return new ReportId(false, m_lastInputReportId, m_lastOutputReportId);
			}
		}
		/// <summary>
		/// An input report counts as canceled once any output report is numbered after it. Example:
		/// an input made at output count 3, then NextOutputReportId raises the count to 4, and 3
		/// &lt; 4 gives true. Null ids, output ids and input ids of 0 are never canceled.
		/// </summary>
		public virtual Boolean IsInputReportCanceled(ReportId a_inpurtReportId) {
			if (a_inpurtReportId == null || !a_inpurtReportId.IsInput || a_inpurtReportId.InputReportId == 0)
				return false;
			lock (m_lockReportId) {
				if (a_inpurtReportId.OutputReportId < m_lastOutputReportId)
					return true;
			}
			return false;
		}
		public event EventHandler<ATEventArg<(ReportId, HidButtonState?, HidButtonCommand[])>> HandleInputReport;
		/// <summary>
		/// Maps the button through the configured input conversion, keeping the original if none
		/// applies, and drops buttons whose usage page is not 0x0B. The event arguments are built
		/// lazily and carry no commands.
		/// </summary>
		protected void RaiseInputReport(ReportId a_reportId, ButtonItem a_button) {
			if (!IsOpen || a_button == null)
				return;
			var button = a_button.ConvertButton(Config?.ConvertInputButton, true) ?? a_button;
			if (button.UsagePage != 0x0B)
				return;
			if (!ReferenceEquals(button, a_button))
				Log.TRACE(() => $"Report({a_reportId}): Converted button: {button} from {a_button}");
			HandleInputReport.SaveInvoke(this, () => new(
				(a_reportId, button.ToButtonState(), null)
			), true);
		}
		/// <summary>
		/// Ignored while closed, or when there is neither a state nor commands.
		/// </summary>
		protected void RaiseInputReport(ReportId a_reportId, HidButtonState? a_state, HidButtonCommand[] a_commands) {
			if (!IsOpen || !a_state.HasValue && a_commands == null)
				return;
			HandleInputReport.SaveInvoke(this, () => new(
				(a_reportId, a_state, a_commands)
			), true);
		}
		public event EventHandler Closed;
		/// <summary>
		/// Fires only while IsOpen is still true, so a subclass must raise it before clearing
		/// IsOpen.
		/// </summary>
		protected void RaiseClosed() {
			if (!IsOpen)
				return;
			Closed.SaveInvoke(this, EventArgs.Empty);
		}
		public abstract Boolean Open(String a_devicePath, HIDInfoSet a_info, String a_serverConfig);
		public abstract void Close();
		public abstract void RaiseOutputReport(HidButtonLamp? a_lamps = null, HidButtonLamp? a_lampsMask = null, (Guid, HidCallState)[] a_calls = null);
	}
}
