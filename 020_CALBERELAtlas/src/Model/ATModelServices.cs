using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Practices.Unity.Configuration;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Typbasierende Dienste auf Model-Ebene
	/// </summary>
	public static class ATModelServices
	{
		#region Singleton zur Bereitstellung von Dispatchern

		// Trägt die Typ-Zuordnung des Dispatchers
		private static readonly ConcurrentDictionary<Type, SynchronizationContext> m_dispatcher =
			new ConcurrentDictionary<Type, SynchronizationContext>();

		/// <summary>
		/// True, wenn der aktuelle Thread der UI-Thread ist.
		/// </summary>
		public static bool IsUIThread
		{
			get
			{
				// Abfrage über SynchronizationContext z.B. bei WPF
				if (SynchronizationContext.Current is System.Windows.Threading.DispatcherSynchronizationContext)
				{
					return true;
				}
				// Abfrage über einen zusätzlichen UIDispatcher
				if (UIDispatcher != null
				    && ReferenceEquals(UIDispatcher, SynchronizationContext.Current))
				{
					return true;
				}
				return false;
			}
		}

		private static SynchronizationContext m_uiDispatcher = null;

		/// <summary>
		/// Per Property aktualisierter Verweis auf den Dispatcher, um Dispatcher-Methoden
		/// zu aktivieren.
		/// </summary>
		public static SynchronizationContext UIDispatcher
		{
			get
			{
				return m_uiDispatcher;
			}
			set
			{
				// The setter only moves forward: same value, null, or an already installed WPF
				// dispatcher context all leave the current value unchanged.
				if (ReferenceEquals(m_uiDispatcher, value)) {
					return; // same do nothing
				}
				if (value == null) {
					return; // kein Reset auf NULL
				}
				// Once a WPF dispatcher context is stored, this setter never replaces it.
				if (m_uiDispatcher is System.Windows.Threading.DispatcherSynchronizationContext) {
					return; // Default-Dispatcher, kann hierüber nicht ersetzt werden
				}
				m_uiDispatcher = value;
			}
		}

		/// <summary>
		/// Ordnet dem Typ eines Property-Sources die zu benutzende UI-Dispatcher-Instanz zu.
		/// </summary>
		/// <typeparam name="TPropertySource">Typ eines Property-Sources.</typeparam>
		/// <param name="a_dispatcher">Dispatcher mit dem Property-Änderungen asynchron signalisiert werden sollen.</param>
		public static void EnableAutoDispatcher<TPropertySource>(SynchronizationContext a_dispatcher = null)
		{
			// Storing null is allowed and means "use UIDispatcher at lookup time"; a later call
			// for the same type overwrites the earlier entry.
			m_dispatcher.AddOrUpdate(typeof(TPropertySource), a_dispatcher,
				(t1, d) => { return a_dispatcher; });
		}

		/// <summary>
		/// Generischer Aufruf, leitet an die Variante mit einem System.Type weiter.
		/// </summary>
		/// <typeparam name="T">Typ eines Property-Sources.</typeparam>
		/// <param name="a_dispatcher">Liefert den zu benutzenden Dispatcher.</param>
		public static bool UseDispatcher<T>(out SynchronizationContext a_dispatcher)
		{
			return UseDispatcher(typeof(T), out a_dispatcher);
		}

		/// <summary>
		/// Ermittelt den für einen Typ zu benutzenden Dispatcher.
		/// </summary>
		/// <param name="a_type">Typ des PropertySources.</param>
		/// <param name="a_dispatcher">liefert den Dispatcher hinter 'return true',
		/// falls es einen gibt.</param>
		/// <returns>True, falls Dispatcher vorhanden und nicht der aktuelle, sonst false.</returns>
		public static bool UseDispatcher(Type a_type, out SynchronizationContext a_dispatcher)
		{
			// a_dispatcher is null whenever the method returns false.
			a_dispatcher = null;
			if (a_type == null)
			{
				return false;
			}
			// ist der Dispatcher des PropertySource bekannt?
			if (m_dispatcher.TryGetValue(a_type, out a_dispatcher))
			{
				// null = UIDispatcher verwenden
				if (a_dispatcher == null)
				{
					// Resolved on every call, so a UIDispatcher set after registration still takes
					// effect.
					a_dispatcher = UIDispatcher;
				}
				// kein Dispatcher oder bereits im aktuellen Dispatcher-Thread
                if (a_dispatcher == null
                       || (ReferenceEquals(a_dispatcher, SynchronizationContext.Current)
                           && a_dispatcher is System.Windows.Threading.DispatcherSynchronizationContext))
                {
                    return false;
				}
				// bekannter Dispatcher und nicht dieser aktuelle Thread...
				return true;
			}
			// kein Dispatcher auf diesem Type angelegt
			return false;
		}
		#endregion

		#region Unity-Container Implementierung

		private static global::Unity.IUnityContainer  m_unity = null;
		private static readonly object m_lockUnity = new object();

		public static global::Unity.IUnityContainer Unity
		{
			get {
				if (m_unity == null)
				{
					// Double-checked creation makes all threads get the same container instance.
					lock (m_lockUnity) {
						if (m_unity == null) {
							// Published only once configured, so no other thread sees it half loaded.
							var unity = new global::Unity.UnityContainer();
							// A config load failure is swallowed, so the container may be returned
							// empty or only partly configured.
							try {
								// LoadConfiguration is called only when a "unity" section exists,
								// which avoids an exception when the config file has no such
								// section.
								if (System.Configuration.ConfigurationManager.GetSection("unity") != null) {
									// aus der App.config-Datei die 'unity'-Section lesen, wenn eine da ist
									unity.LoadConfiguration();
								}
							} catch {
								// nichts, dh. Container-Erzeugung auf keinen Fall gefährden!
							}
							m_unity = unity;
						}
					}
				}
				return m_unity;
			}
		}
		#endregion
	}
}
