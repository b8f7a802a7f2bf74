/*
 * A SynchronizationContext that runs posted callbacks on an ATThreadPool shared by all instances.
 * The pool is started by the static constructor or by InitThreadPool and stopped when the
 * AppDomain unloads. Post wraps the callback and state in a WorkItem, and the pool calls DoWork,
 * which unwraps and invokes it. Send runs the callback inline on the calling thread.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
namespace CALBEREL.Atlas.Connection {
	public class ATWcfWorkerThreadPoolSynchronizer : SynchronizationContext {

		public const int MaxThreadCount = 2000;
		public const int InitThreadCount = 5;

		private static readonly object s_sync;

		private static ATThreadPool s_threadPool;

		static ATWcfWorkerThreadPoolSynchronizer () {
			s_sync = new object ();
			try {
				// The unload hook is attached before the pool starts. A failure in either step is
				// logged and leaves s_threadPool null until InitThreadPool succeeds.
				AppDomain.CurrentDomain.DomainUnload += CurrentDomainOnDomainUnload;
				StartThreadPool ();
			}
			catch (Exception x) {
				AtlasCltLog.Connection.TRACE (x, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
		}

		public static event EventHandler<ATThreadPool.PerformanceInfosEventArgs> PerformanceInfosChanged {
			add {
				// Subscribing before the pool exists throws, while unsubscribing at that point is
				// silently ignored.
				if (s_threadPool == null)
					throw new Exception ("ThreadPool not started!");
				s_threadPool.PerformanceInfosChanged += value;
			}
			remove {
				if (s_threadPool != null)
					s_threadPool.PerformanceInfosChanged -= value;
			}
		}

		public override void Post (SendOrPostCallback a_d, object a_state) {
			s_threadPool.PostRequest (DoWork, new WorkItem (a_d, a_state));
		}

		public override void Send (SendOrPostCallback a_d, object a_state) {
			a_d (a_state);
		}

		public static void InitThreadPool () {
			StartThreadPool ();
		}

		private void DoWork (object a_state, DateTime a_queuingTime) {
			var workItem = a_state as WorkItem;
			if (workItem != null) {
				workItem.Callback (workItem.State);
			}
		}

		private static void CurrentDomainOnDomainUnload (object a_sender, EventArgs a_eventArgs) {
			try {
				StopThreadPool ();
			}
			catch (Exception x) {
				AtlasCltLog.Connection.TRACE (x, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
		}

		private static void StartThreadPool () {
			// The null check under s_sync makes starting idempotent, so the static constructor and
			// InitThreadPool can both call it.
			lock (s_sync) {
				if (s_threadPool == null) {
					s_threadPool = new ATThreadPool (InitThreadCount, MaxThreadCount, "WCFWorkerThreadPoolSynchronizer");
					s_threadPool.Start ();
					s_threadPool.PropogateCallContext = true;
				}
			}
		}

		private static void StopThreadPool () {
			s_threadPool.StopAndWait (5000);
		}

		private class WorkItem {
			public WorkItem (SendOrPostCallback a_callback, object a_state) {
				Callback = a_callback;
				State = a_state;
			}

			public SendOrPostCallback Callback {
				get;
				private set;
			}

			public object State {
				get;
				private set;
			}
		}
	}
}
