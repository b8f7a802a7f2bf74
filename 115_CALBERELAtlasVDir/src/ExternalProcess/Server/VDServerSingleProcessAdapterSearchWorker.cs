/*
 * Runs one search request through an out-of-process adapter reached via
 * IVDServerSingleProcessAdapterSupport and turns the support object's callbacks into this worker's
 * OnNewResult and OnStateChange events. Execute resets the worker under m_lock, moves it to
 * Working and queues searchProc on the thread pool. searchProc asks the support object for a
 * principal and calls Process_Execute with the current job id, and every callback is matched
 * against that id string. Incoming results and state changes are queued on a one-thread scheduler,
 * guarded by a token source created for each run. Cancel, failure and completion close the worker
 * by unhooking the support events and disposing that source, so reuse needs a new Execute or
 * Reset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
	/// <summary>
	/// Worker spezialisiert für die Überbrückung über einen WCF- Connection Proxy.(WCF - Callback)
	/// </summary>
	public class VDServerSingleProcessAdapterSearchWorker :
		IVDSearchWorkerSingleProcess
	{
		#region Member variables

		/// <summary>
		/// Guards the static counter, which all instances share, so ids handed out in this process
		/// are distinct until the counter wraps.
		/// </summary>
		private static readonly object s_jobIdLock = new object();
		private static int m_nextJobId = 0;

		private readonly IVDServerSingleProcessAdapterSupport m_searchWorkerSupport;
		private readonly IATLoggingEx m_logger;

		//Kann alles beinhalten, wird in diesem Objekt nicht spezialisiert
		private readonly object m_WorkerInfo = null;

		private readonly object m_lock = new object();
		private readonly string m_nameForLog;
		private readonly SingleProcessAdapterSearchWorkerType m_workerType;

		/// <summary>
		/// Read and written under m_lock, and setState expects that lock to be held by its caller.
		/// </summary>
		private VDSearchWorker_State m_state = VDSearchWorker_State.Initialized;
		private double m_durationIndex = 0;
		private double m_durationDb = 0;

		private string m_lastError = String.Empty;
		/// <summary>
		/// Set by the cancel path and cleared only by reset; searchProc and the state callback
		/// check it to drop work that arrives after a cancel.
		/// </summary>
		private bool m_isCanceled = false;

		/// <summary>
		/// Created anew for each run in startExecute, canceled on cancel or failure, and disposed
		/// in closeWorker; the callbacks read it to decide whether to queue any work.
		/// </summary>
		private CancellationTokenSource m_cancellationTokenSource = null;

		/// <summary>
		/// Concurrency level 1 runs every callback-driven task of this worker one at a time, so
		/// result decoding and state changes never overlap.
		/// </summary>
		private readonly LimitedConcurrencyLevelTaskScheduler m_limitedConcurrencyScheduler = new LimitedConcurrencyLevelTaskScheduler(1);

		#endregion

		/// <summary>
		/// A null logger falls back to the common log. a_adapter must not be null, because its
		/// configuration is read here for the log name. An id is assigned at once, so the worker
		/// has one even before Execute.
		/// </summary>
		internal VDServerSingleProcessAdapterSearchWorker(IATLoggingEx a_logger, SingleProcessAdapterSearchWorkerType a_workerType, VDAdapterBase a_adapter, IVDServerSingleProcessAdapterSupport a_searchWorkerSupport, object a_workerInfo)
		{
			m_logger = a_logger;

			if (m_logger == null)
				m_logger = CALBEREL.Atlas.VDir.Log.Common;

			m_workerType = a_workerType;
			Adapter = a_adapter;
			m_nameForLog = Adapter.GetConfiguration().GetNameForLog();
			m_searchWorkerSupport = a_searchWorkerSupport;
			m_WorkerInfo = a_workerInfo;
			SearchWorkerId = createNewSearchWorkerId();
		}

		/// <summary>
		/// Undefined type means results are never routed to the index callback and always go
		/// through OnNewResult.
		/// </summary>
		internal VDServerSingleProcessAdapterSearchWorker(IATLoggingEx a_logger, VDAdapterBase a_adapter, IVDServerSingleProcessAdapterSupport a_searchWorkerSupport, object a_workerInfo)
			: this(a_logger, SingleProcessAdapterSearchWorkerType.Undefined, a_adapter, a_searchWorkerSupport, a_workerInfo)
		{ }

		/// <summary>
		/// Gibt den Typ des Suchworkers zurück
		/// </summary>
		public SingleProcessAdapterSearchWorkerType WorkerType
		{
			get { return m_workerType; }
		}

		/// <summary>
		/// Gibt den aktuellen Zustand des Worker zurück.
		/// </summary>
		public VDSearchWorker_State State
		{
			get
			{
				lock (m_lock)
				{
					return m_state;
				}
			}
			// The value is stored under the lock, but OnStateChange is raised after the lock is
			// released, so handlers run outside it; the event carries the value even when setState
			// ignored it.
			private set
			{
				lock (m_lock)
				{
					setState(value);
				}
				raiseOnStateChange(value);
			}
		}

		/// <summary>
		/// Eine einzigartige Id für das jeweilige Suchpaket.
		/// </summary>
		public string SearchWorkerId { get; private set; }

		/// <summary>
		/// Die referenz zu der genutzten Search-Settings.
		/// </summary>
		public VDAdapterBase Adapter { get; }

		/// <summary>
		///  Eine vom aufrufenden Programm einsetzbare Hilfestellung für die Ausführung des Searchworkers.
		/// </summary>
		public object UserInfo { get; set; }

		#region IVDSearchWorker implementation

		protected IATLoggingEx Logger
		{
			get { return m_logger ?? CALBEREL.Atlas.VDir.Log.Common; }
		}

		/// <summary>
		/// Each log helper returns silently when there is no logger, and most prefix the text with
		/// the adapter name and the current SearchWorkerId; the caller attributes supply the file,
		/// member and line at the call site.
		/// </summary>
		protected void logDebug(String a_msg, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			if (a_msg == null) return;
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			logger.LOG_DEBUG(logSource, GetLogMessageWithAdapterAndSearchWorkerId(a_msg));
		}

		private string GetLogMessageWithAdapterAndSearchWorkerId(string a_msg)
		{
			string adapterName = m_nameForLog ?? "";
			string responseString = a_msg ?? "";
			return $"AdapterId: {adapterName} SearchWorkerId: {SearchWorkerId} {responseString}";
		}

		/// <summary>
		/// The delegate is evaluated only when a logger exists, and unlike the string overload its
		/// text is logged without the adapter and id prefix.
		/// </summary>
		protected void logDebug(Func<Object> a_msgFunc, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			if (a_msgFunc == null) return;
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			string msg = (a_msgFunc()?.ToString()) ?? "";
			logger.LOG_DEBUG(logSource, msg);
		}

		protected void logDebug(System.Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			logger.LOG_DEBUG(logSource, GetLogMessageWithAdapterAndSearchWorkerId(a_ex.ToString()));
		}

		protected void logWarning(String a_msg, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			if (a_msg == null) return;
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			logger.LOG_WARNING(ATLogEventType.APPLICATION, logSource, GetLogMessageWithAdapterAndSearchWorkerId(a_msg));
		}

		protected void logWarning(System.Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			logger.LOG_WARNING(ATLogEventType.APPLICATION, logSource, GetLogMessageWithAdapterAndSearchWorkerId(a_ex.ToString()));
		}

		protected void logError(System.Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
		{
			var logger = m_logger;
			if (logger == null) return;
			var logSource = getLogSource(a_fileName, a_function, a_lineNumber);
			logger.LOG_ERROR(logSource, a_ex);
		}

		/// <summary>
		/// Die Suche wird mit diesem Befehl gestartet. Nach dem Einstieg wird das Lesen
		/// der Ergebnisse über die Event OnNewResult gestartet. 
		/// </summary>
		public void Execute(List<RfcSearchRequest> a_requests)
		{
			// Read before reset below assigns a new id, so this trace shows the id held before
			// this run.
			var searchWorkerId = SearchWorkerId;
			Logger.TRACE("VDEngineSingleProcessAdapterSearchWorker.Execute: AdapterId: {0} SearchWorkerId: {1}", new object[] { m_nameForLog, searchWorkerId });

			lock (m_lock)
			{
				// Closes any previous run and takes a fresh id, so late callbacks still carrying
				// the old id fail the id check and are ignored.
				reset();
				setState(VDSearchWorker_State.Working);
			}
			raiseOnStateChange(VDSearchWorker_State.Working);

			// Only the first request is used, matching MaxNumberRequestsAggregatable of 1; an
			// empty list throws here, after the state has already been raised as Working.
			if (a_requests == null)
			{
				// A null request is passed through; searchProc then skips principal creation and
				// hands null to startExecute.
				ThreadPool.QueueUserWorkItem(searchProc, null);
			}
			else
			{
				ThreadPool.QueueUserWorkItem(searchProc, a_requests[0]);
			}
		}

		public int MaxNumberRequestsAggregatable
		{
			get { return 1; }
		}

		/// <summary>
		/// The whole start runs under m_lock and returns quietly if a cancel came in before the
		/// thread pool picked it up. A failure records the message and sets Failed, and that event
		/// is raised only after the lock is released. On success no event is raised, because
		/// Execute already raised Working.
		/// </summary>
		private void searchProc(object a_request)
		{
			var req = (RfcSearchRequest)a_request;
			VDSearchWorker_State raiseState;
			raiseState = VDSearchWorker_State.Working;
			lock (m_lock)
			{
				if (m_isCanceled)
					return;
				try
				{
					if (req != null)
					{
						// The principal is replaced on the request object itself before it is
						// serialized in startExecute.
						req.Principal = m_searchWorkerSupport.CreateNewPrincipalForSearch(req.Principal);
					}
					startExecute(req);
				}
				catch (Exception ex)
				{
					var logger = Logger;
					if (logger != null)
						logger.WARNING(VDFormatStringWithPrefix.GetStringWithPrefix(m_nameForLog, $"VDEngineSingleProcessAdapterSearchWorker.searchProc: {ex}"));
					m_lastError = ex.Message;
					setState(VDSearchWorker_State.Failed);
					raiseState = VDSearchWorker_State.Failed;
				}
			}
			if (raiseState != VDSearchWorker_State.Working) raiseOnStateChange(raiseState);
		}

		public void CancelOperation()
		{
			cancelOrGotoErrorStateOperationSynced(VDSearchWorker_State.Canceled);
		}

		public void GotoErrorState()
		{
			cancelOrGotoErrorStateOperationSynced(VDSearchWorker_State.Failed);
		}

		/// <summary>
		/// Returned without taking m_lock.
		/// </summary>
		public string GetErrorMsg()
		{
			return m_lastError;
		}

		/// <summary>
		/// Clears the run under the lock but raises no state event.
		/// </summary>
		public void Reset()
		{
			lock (m_lock)
			{
				reset();
			}
		}

		public double DurationIndex
		{
			get
			{
				return m_durationIndex;
			}
		}

		public double DurationDB
		{
			get
			{
				return m_durationDb;
			}
		}

		public event VDSearchWorker_NewResultDelegate OnNewResult;
		public event VDSearchWorker_StateDelegate OnStateChange;

		/// <summary>
		/// Results are dropped with a warning unless the state is Working. The bytes are decoded
		/// and forwarded to the typed overload. Any exception is logged as a warning and not
		/// rethrown, and the decoder is closed only when no exception occurred.
		/// </summary>
		private void raiseOnNewResult(byte[] a_resultEntry)
		{
			try
			{
				var sta = State;
				if (VDSearchWorker_State.Working != sta)
				{
					var msg = $"Received Results while State is {sta}";
					logWarning(msg);
					return;
				}
				RfcSearchResultEntry resultEntry;
				var dec = new RfcSearchResultEntryDecoder();
				resultEntry = dec.Decode(a_resultEntry);
				raiseOnNewResult(resultEntry);
				// The trace text is built only when tracing asks for it, and a failure while
				// building it yields an empty string instead of an exception.
				Logger.TRACE(() =>
				{
					try
					{
						string resString = $"{resultEntry}";
						// Caps the logged entry, e.g. a 1000-character entry is cut to its first
						// 300 characters.
						if (resString.Length > 300) resString = resString.Substring(0, 300);
						return "VDEngineSingleProcessAdapterSearchWorker.raiseOnNewResult AdapterId: " + m_nameForLog + " SearchWorkerId: " + SearchWorkerId + " Result: " + resString;
					}
					catch
					{
					}
					return string.Empty;
				});
				dec.Close();
			}
			catch (Exception x)
			{
				logWarning(x);
			}
		}

		/// <summary>
		/// For an Index worker with a support object, results go to
		/// ProcessCallback_OnNewIndexResult and OnNewResult is not raised; otherwise subscribers
		/// get the entry, or it is logged as a warning when there are none.
		/// </summary>
		private void raiseOnNewResult(RfcSearchResultEntry a_resultEntry)
		{
			if (SingleProcessAdapterSearchWorkerType.Index == m_workerType)
			{
				var support = getProcessSupport();
				if (support != null)
				{
					support.ProcessCallback_OnNewIndexResult(a_resultEntry);
					return;
				}
			}

			// Copying the delegate to a local keeps it from turning null if a handler unsubscribes
			// between the check and the call.
			var de2 = OnNewResult;
			if (de2 != null)
			{
				de2.Invoke(this, a_resultEntry);
			}
			else
			{
				logWarning($"Result: {a_resultEntry}");
			}
		}
		/// <summary>
		/// Handler exceptions are caught and logged as warnings, so a faulty subscriber cannot
		/// break the caller's path; the debug line is written after the handler returns.
		/// </summary>
		private void raiseOnStateChange(VDSearchWorker_State a_state)
		{
			try
			{
				var handler = OnStateChange;
				if (handler != null)
					handler(this, a_state);

				logDebug($"VDSearchWorker_State: {a_state}");
			}
			catch (Exception ex)
			{
				logWarning(ex);
			}
		}

		#endregion

		/// <summary>
		/// A worker already Canceled, Completed or Failed is left untouched, so repeated cancels do
		/// nothing. The token is canceled first, so callback tasks queued on the scheduler but not
		/// yet started will not run. Then the terminal state closes the worker, the flag blocks
		/// later state callbacks, and the server is told to cancel the current id. The event is
		/// raised outside the lock, and any exception ends in errorOccured, which sets Failed.
		/// </summary>
		private void cancelOrGotoErrorStateOperationSynced(VDSearchWorker_State a_state)
		{
			try
			{
				lock (m_lock)
				{
					var state = m_state;
					if (VDSearchWorker_State.Canceled == state
						|| VDSearchWorker_State.Completed == state
						|| VDSearchWorker_State.Failed == state)
						return;

					cancelCancellationTokenSource();

					setState(a_state);
					unregisterEvents();

					m_isCanceled = true;
					try
					{
						var support = getProcessSupport();
						if (support != null)
						{
							support.Process_CancelOperation(SearchWorkerId);
						}
						else
						{
							logWarning("No connection! GotoState" + a_state.ToString());
						}
					}
					catch (Exception ex)
					{
						logWarning(ex);
					}
				}
				raiseOnStateChange(a_state);
			}
			catch (Exception x)
			{
				errorOccured(x);
			}
		}

		/// <summary>
		/// Must be called with m_lock held. An Initialized value is ignored while Working, so a
		/// late Initialized callback cannot move a running search back, and an unchanged value is
		/// ignored too. Example: Working to Completed logs the change, stores it and closes the
		/// worker.
		/// </summary>
		private void setState(VDSearchWorker_State a_val)
		{
			if (a_val == VDSearchWorker_State.Initialized && VDSearchWorker_State.Working == m_state)
			{
				return;
			}
			if (a_val == m_state) return;

			logDebug($"old state: {m_state}, new state: {a_val}");
			m_state = a_val;

			switch (a_val)
			{
				case VDSearchWorker_State.Completed:
				case VDSearchWorker_State.Canceled:
				case VDSearchWorker_State.Failed:
					closeWorker();
					break;
			}
		}

		/// <summary>
		/// Assigns m_state directly instead of through setState, so Initialized is applied even
		/// from Working and the change is not logged.
		/// </summary>
		private void reset()
		{
			closeWorker();
			m_lastError = String.Empty;
			m_durationDb = 0;
			m_durationIndex = 0;
			m_isCanceled = false;
			m_state = VDSearchWorker_State.Initialized;
			SearchWorkerId = createNewSearchWorkerId();
		}

		/// <summary>
		/// Ids count up from 1. Once the counter passes MaxJobId it wraps to 0, e.g. a counter at
		/// MaxJobId is incremented and reset to 0, giving "0". MaxJobId is below int.MaxValue, so
		/// the increment cannot overflow.
		/// </summary>
		private string createNewSearchWorkerId()
		{
			int nextJobId;
			lock (s_jobIdLock)
			{
				m_nextJobId++;
				if (m_nextJobId > MaxJobId) m_nextJobId = 0;
				nextJobId = m_nextJobId;
			}
			return nextJobId.ToString();
		}

		private const int MaxJobId = 2147482647;

		/// <summary>
		/// Creates a new token source and attaches the callbacks before Process_Execute, so results
		/// that arrive right after the call already find handlers. A negative return or a missing
		/// support object throws, and searchProc turns that into Failed.
		/// </summary>
		private void startExecute(RfcSearchRequest a_request)
		{
			disposeCancellationTokenSource();
			m_cancellationTokenSource = new CancellationTokenSource();
			registerEvents();

			int err;
			var support = getProcessSupport();
			if (support != null)
			{
				err = support.Process_Execute(SearchWorkerId, new RfcSearchRequestSerializable(a_request), UserInfo, m_WorkerInfo);
				if (err < 0)
				{
					throw new Exception(VDFormatStringWithPrefix.GetStringWithPrefix(m_nameForLog, $"Adapter in error state or wcf channel not open {err}"));
				}
			}
			else
			{
				throw new Exception(VDFormatStringWithPrefix.GetStringWithPrefix(m_nameForLog, "processSupport reference == null (EngineAdapterbase)"));
			}
		}

		/// <summary>
		/// The field is cleared before disposing, so callbacks that read it see null rather than a
		/// disposed source; errors from Dispose are swallowed.
		/// </summary>
		private void disposeCancellationTokenSource()
		{
			var src = m_cancellationTokenSource;
			m_cancellationTokenSource = null;
			try
			{
				if (src != null) src.Dispose();
			}
			catch
			{ }
		}

		/// <summary>
		/// Errors from Cancel, for example on a source already disposed, are swallowed.
		/// </summary>
		private void cancelCancellationTokenSource()
		{
			try
			{
				var src = m_cancellationTokenSource;
				if (src != null) src.Cancel();
			}
			catch
			{ }
		}

		/// <summary>
		/// sollte danach nicht mehr benutzt werden. Wird sofort nach Beendigung (Failed, Canceled, Completed) von setState aufgerufen.
		/// </summary>
		private void closeWorker()
		{
			try
			{
				unregisterEvents();

				disposeCancellationTokenSource();
			}
			catch (Exception x)
			{
				logWarning(x);
			}
		}

		private IVDServerSingleProcessAdapterSupport getProcessSupport()
		{
			return m_searchWorkerSupport;
		}

		private void errorOccured(Exception a_occuredException)
		{
			logDebug(a_occuredException);
			m_lastError = a_occuredException.Message;
			State = VDSearchWorker_State.Failed;
		}

		#region Channel Callback Event handling

		/// <summary>
		/// Unhooking first keeps repeated registration from attaching the handlers twice; each
		/// handler then filters by job id.
		/// </summary>
		private void registerEvents()
		{
			unregisterEvents();
			m_searchWorkerSupport.ProcessCallbackEvent_SendOnNewResult += _connectionCallback_SendOnNewResultEvent;
			m_searchWorkerSupport.ProcessCallbackEvent_SendOnStateChanged += _connectionCallback_SendOnStateChangedEvent;
			m_searchWorkerSupport.ProcessCallbackEvent_OnNewResult += _connectionCallback_OnNewResultEvent;
			m_searchWorkerSupport.Adapter_NotificationEvent += _onAdapter_Notification;
		}

		private void unregisterEvents()
		{
			try
			{
				m_searchWorkerSupport.ProcessCallbackEvent_SendOnNewResult -= _connectionCallback_SendOnNewResultEvent;
				m_searchWorkerSupport.ProcessCallbackEvent_SendOnStateChanged -= _connectionCallback_SendOnStateChangedEvent;
				m_searchWorkerSupport.ProcessCallbackEvent_OnNewResult -= _connectionCallback_OnNewResultEvent;
				m_searchWorkerSupport.Adapter_NotificationEvent -= _onAdapter_Notification;
			}
			catch { }
		}

		/// <summary>
		/// Event occurs on server side.
		/// </summary>
		/// <param name="a_searchWorkerId">Job id.</param>
		/// <param name="a_state">new state</param>
		private void _connectionCallback_SendOnStateChangedEvent(string a_searchWorkerId, VDSearchWorker_State a_state)
		{
			if (m_isCanceled) return;

			if (SearchWorkerId != a_searchWorkerId) return;
			var src = m_cancellationTokenSource;
			if (src != null && !src.IsCancellationRequested)
			{
				Task.Factory.StartNew(() =>
				{
					return State = a_state;
				}, src.Token, TaskCreationOptions.HideScheduler, m_limitedConcurrencyScheduler);
			}
		}

		/// <summary>
		/// Event occurs on server side.
		/// </summary>
		private void _connectionCallback_SendOnNewResultEvent(string a_searchWorkerId, byte[] a_resultEntry)
		{
			if (SearchWorkerId != a_searchWorkerId) return;
			if (a_resultEntry == null)
			{
				logWarning("Ignore new result because ResultEntry is null.");
				return;
			}
			var src = m_cancellationTokenSource;
			if (src == null)
			{
				logWarning("Ignore new result because m_cancelOperationCancellationSource is null.");
				return;
			}
			if (src.IsCancellationRequested)
			{
				logWarning("Ignore new result because cancellation is already requested. ");
				return;
			}
			Task.Factory.StartNew(() =>
			{
				raiseOnNewResult(a_resultEntry);
			}, src.Token, TaskCreationOptions.HideScheduler, m_limitedConcurrencyScheduler);
		}

		/// <summary>
		/// A cancel notification takes the full cancel path. A connection change fails the worker
		/// only while it is Working or Initialized and only when the link leaves Connected. That
		/// sets Failed through the property, so Process_CancelOperation is not called, but the
		/// worker is still closed.
		/// </summary>
		private void _onAdapter_Notification(SingleProcessAdapterNotificationType a_what, Object a_eventObject)
		{
			if (a_what == SingleProcessAdapterNotificationType.CancelSearchWorker)
			{
				onCancelNotification();
			}
			else if (a_what == SingleProcessAdapterNotificationType.ConnectionStateChanged)
			{
				var a = a_eventObject as ATWcfConnectionStateEventArgs;
				if (a == null)
					return;

				var state = State;
				if (!(state == VDSearchWorker_State.Working || state == VDSearchWorker_State.Initialized))
					return;

				if (a.NewState != ATWcfConnectionState.Connected && a.OldState == ATWcfConnectionState.Connected)
				{
					State = VDSearchWorker_State.Failed;
				}
			}
		}

		/// <summary>
		/// Event occurs on client side
		/// </summary>
		/// <param name="a_searchJobId">Job Id</param>
		/// <param name="a_searchJobState">New  state</param>
		/// <param name="a_resultEntry">Serialized result</param>
		private void _connectionCallback_OnNewResultEvent(string a_searchJobId, int a_searchJobState, byte[] a_resultEntry)
		{
			// Applies the same id, payload and token checks as the server-side result callback
			// before queueing the decode.
			if (SearchWorkerId != a_searchJobId) return;
			if (a_resultEntry == null)
			{
				logWarning("Ignore new result because ResultEntry is null.");
				return;
			}
			var src = m_cancellationTokenSource;
			if (src == null)
			{
				logWarning("Ignore new result because m_cancelOperationCancellationSource is null.");
				return;
			}
			if (src.IsCancellationRequested)
			{
				logWarning("Ignore new result because cancellation is already requested.");
				return;
			}
			Task.Factory.StartNew(() =>
			{
				raiseOnNewResult(a_resultEntry);
			}, src.Token, TaskCreationOptions.HideScheduler, m_limitedConcurrencyScheduler);
		}

		/// <summary>
		/// When the threading application is canceled, this handled stops the associated operation if it is in progress.
		/// </summary>
		private void onCancelNotification()
		{
			// Goes through the same synced path as CancelOperation, so it is ignored when the
			// worker already ended.
			cancelOrGotoErrorStateOperationSynced(VDSearchWorker_State.Canceled);
		}

		#endregion

		/// <summary>
		/// Returns log source as "FileName".FunctionName.LineNumber if available.
		/// If caller info is missing, "n.a." is returned and at least the FunctionName is logged additinally (if given)
		/// </summary>
		private static string getLogSource(string a_fileName = "", string a_function = "", int a_lineNumber = 0)
		{
			try
			{
				return $"{a_fileName}.{a_function}.{a_lineNumber}";
			}
			catch { }
			return "n.a.";
		}
	}
}
