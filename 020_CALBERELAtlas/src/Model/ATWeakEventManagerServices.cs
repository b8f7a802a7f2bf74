/*
 * Picks which weak event manager holds a subscription: WPF's WeakEventManager or
 * ATWeakEventManager. AddHandler turns the requested ManagerType into WPF or Atlas, subscribes
 * through it, and returns that type. Callers keep the returned value and pass it to RemoveHandler
 * so the unsubscription reaches the same manager. UseWPFImplementation is shared static state that
 * steers both methods.
 */
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.ExternalProcess;

namespace CALBEREL.Atlas.Model
{
	public static class ATWeakEventManagerServices
	{
		public enum ManagerType
		{
			/// <summary>Select bestType by environment </summary>
			Auto,
			/// <summary>Automatic for all event handlers that belongs to the UI thread <seealso cref="System.Windows.WeakEventManager{TEventSource,TEventArgs}"/></summary>
			AutoForUIThread,
			/// <summary><see cref="System.Windows.WeakEventManager{TEventSource,TEventArgs}"/></summary>
			WPF,
			/// <summary><see cref="ATWeakEventManager&lt;TEventSource, TEventArgs&gt;"/>t</summary>
			Atlas,
			/// <summary>No handler registered</summary>
			Disabled
		}

		private static bool? m_useWPFImplementation;
		public static bool UseWPFImplementation
		{
			get
			{
				// A null backing field means nothing was assigned, so the process type decides.
				// Any assigned value overrides this for all later calls.
				return m_useWPFImplementation ?? ATProcessInfo.IsClientProcess;
			}
			set { m_useWPFImplementation = value; }
		}
	}

	public static class ATWeakEventManager<TEventSource, TEventArgs> where TEventArgs : System.EventArgs
	{
		public static ATWeakEventManagerServices.ManagerType AddHandler(TEventSource source, string eventName, System.EventHandler<TEventArgs> handler, ATWeakEventManagerServices.ManagerType a_manager = ATWeakEventManagerServices.ManagerType.Auto)
		{
			// Every request ends as WPF or Atlas, even Disabled, so the returned value is never
			// Auto. Example: with WPF enabled, AutoForUIThread on a non-UI thread becomes Atlas,
			// while Auto becomes WPF.
			if (a_manager != ATWeakEventManagerServices.ManagerType.Atlas)
			{
				if (ATWeakEventManagerServices.UseWPFImplementation)
				{
					if (a_manager == ATWeakEventManagerServices.ManagerType.Auto || a_manager == ATWeakEventManagerServices.ManagerType.WPF || (a_manager == ATWeakEventManagerServices.ManagerType.AutoForUIThread && ATModelServices.IsUIThread))
					{
						a_manager = ATWeakEventManagerServices.ManagerType.WPF;
					}
					else
					{
						a_manager = ATWeakEventManagerServices.ManagerType.Atlas;
					}
				}
				else
				{
					a_manager = ATWeakEventManagerServices.ManagerType.Atlas;
				}
			}

			if (a_manager == ATWeakEventManagerServices.ManagerType.WPF)
			{
				AddWpfHandler(source, eventName, handler);
			}
			else
			{
				ATWeakEventManager.AddHandler<TEventSource, TEventArgs>(source, eventName, handler);
			}
			return a_manager;
		}

		public static void RemoveHandler(TEventSource source, string eventName, System.EventHandler<TEventArgs> handler, ATWeakEventManagerServices.ManagerType? a_manager = null)
		{
			// A null manager means WPF removal when the WPF implementation is enabled, and Atlas
			// removal otherwise. A recorded Atlas type skips the first branch even when WPF is
			// enabled. Auto, AutoForUIThread and Disabled remove nothing.
			if (ATWeakEventManagerServices.UseWPFImplementation && (a_manager ?? ATWeakEventManagerServices.ManagerType.WPF) == ATWeakEventManagerServices.ManagerType.WPF)
			{
				RemoveWpfHandler(source, eventName, handler);
			}
			else if ((a_manager ?? ATWeakEventManagerServices.ManagerType.Atlas) == ATWeakEventManagerServices.ManagerType.Atlas)
			{
				ATWeakEventManager.RemoveHandler<TEventSource, TEventArgs>(source, eventName, handler);
			}
		}

		// The WPF manager is only loaded when it is used: runtimes without it (Mono) still run the Atlas manager.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddWpfHandler(TEventSource source, string eventName, System.EventHandler<TEventArgs> handler)
		{
			System.Windows.WeakEventManager<TEventSource, TEventArgs>.AddHandler(source, eventName, handler);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveWpfHandler(TEventSource source, string eventName, System.EventHandler<TEventArgs> handler)
		{
			System.Windows.WeakEventManager<TEventSource, TEventArgs>.RemoveHandler(source, eventName, handler);
		}
	}
}
