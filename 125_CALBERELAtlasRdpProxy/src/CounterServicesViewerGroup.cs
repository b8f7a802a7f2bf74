namespace CALBEREL.Atlas.RdpProxy
{
	/// <summary>
	/// The class uses for counting the number of sessions per instance
	/// </summary>
	/// <seealso cref="CounterServicesViewerGroup.Instance"/>
	public class CounterServicesViewerGroup
	{
		#region PerfCounters	

		internal class PerfCounters
		{
			internal System.Diagnostics.PerformanceCounter m_ViewerCount;
			internal System.Diagnostics.PerformanceCounter m_SessionNumber;
			internal System.Diagnostics.PerformanceCounter m_WcfOnChunkCount;
			internal System.Diagnostics.PerformanceCounter m_WcfOnChunkCountPerSecond;

			private readonly CounterServicesViewerGroup m_Parent;

			#region Constructors
			internal PerfCounters(CounterServicesViewerGroup a_parent, string a_instanceName)
			{
				// Both arguments are checked before any counter is opened, so a bad call leaves no
				// half-built instance in the category.
				if (a_parent == null)
				{
					throw new System.ArgumentNullException("a_parent");
				}

				if (string.IsNullOrEmpty(a_instanceName))
				{
					throw new System.ArgumentNullException("a_instanceName");
				}

				m_Parent = a_parent;

				// The last argument false opens the counter writable; RawValue = 0 starts each
				// counter at zero, clearing any value a same-named instance held before.
				m_ViewerCount = new System.Diagnostics.PerformanceCounter(PERF_COUNTER_CATEGORY_NAME, "Viewer count", a_instanceName, false);
				m_ViewerCount.RawValue = 0;

				m_SessionNumber = new System.Diagnostics.PerformanceCounter(PERF_COUNTER_CATEGORY_NAME, "Session number", a_instanceName, false);
				m_SessionNumber.RawValue = 0;

				m_WcfOnChunkCount = new System.Diagnostics.PerformanceCounter(PERF_COUNTER_CATEGORY_NAME, "WCF OnChunk count", a_instanceName, false);
				m_WcfOnChunkCount.RawValue = 0;

				m_WcfOnChunkCountPerSecond = new System.Diagnostics.PerformanceCounter(PERF_COUNTER_CATEGORY_NAME, "WCF OnChunk count (per second)", a_instanceName, false);
				m_WcfOnChunkCountPerSecond.RawValue = 0;
			}
			#endregion

			#region Method DestroyCounters
			/// <summary>
			/// Removes the counters of the given instance.
			/// </summary>
			internal void DestroyCounters(string a_instanceName)
			{
				try
				{
					// An empty name would address the category's default instance, so it is
					// rejected before any counter is opened.
					if (string.IsNullOrEmpty(a_instanceName)) { return; }

					var _counterSet = new string[] { "Viewer count", "Session number", "WCF OnChunk count", "WCF OnChunk count (per second)" };

					var _prfCategory = new System.Diagnostics.PerformanceCounterCategory(PERF_COUNTER_CATEGORY_NAME);

					foreach (var _counter in _counterSet)
					{
						// Opening the counter writable creates the instance if it is absent, so
						// RemoveInstance below has something to remove even if this process never
						// created it.
						var _perfCounter = new System.Diagnostics.PerformanceCounter(_prfCategory.CategoryName, _counter, a_instanceName, false) { RawValue = 0 };

						// Removing the instance through one counter drops it for every counter of
						// the category; the later names in the loop open and remove it again.
						_perfCounter.RemoveInstance();
						_perfCounter.Close();
					}
				}
				catch (System.Exception e)
				{
					// Errors are logged and swallowed so a failed removal never breaks
					// DestroyInstance, which has already taken the entry out of the collection.
					Log.Common.ERROR(() => { return string.Format("CounterServicesViewerGroup.PerfCounters.DestroyCounters: Exception\n[{0}]", e); });
				}
			}
			#endregion
		}
		#endregion PerfCounters

		#region Constants

		/// <summary>
		/// Constant string that uses for the counter category name "XPhone Server Web Meeting Group Instances".
		/// </summary>
		private const string PERF_COUNTER_CATEGORY_NAME = "XPhone Server Web Meeting Group Instances";

		#endregion Constants

		#region Public Static Properties

		/// <summary>
		/// Property for getting singleton object.
		/// </summary>
		public static readonly CounterServicesViewerGroup Instance = new CounterServicesViewerGroup();

		#endregion Public Static Properties

		#region Fields

		private System.Collections.Concurrent.ConcurrentDictionary<string, PerfCounters> m_instanceCollection = new System.Collections.Concurrent.ConcurrentDictionary<string, PerfCounters>();

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Private constructor of the singleton
		/// </summary>
		private CounterServicesViewerGroup()
		{
		}

		#endregion Constructor

		#region Initialization

		/// <summary>
		/// Initialize counters 
		/// </summary>
		public void Init()
        { }

		#endregion Initialization

		#region Help functions for Setup

		/// <summary>
		/// Setup for counters 
		/// </summary>
		public static void SetupCategory()
		{ }

		#endregion Help functions for Setup

		#region Instance Count

		/// <summary>
		/// Creating a new instance of the counters.
		/// </summary>
		/// <param name="a_instanceName">Instance name</param>
		public bool CreateInstance(string a_instanceName)
		{
			// check parameters
			try
			{
				if (string.IsNullOrEmpty(a_instanceName))
				{
					return false;
				}

				// The lock makes the ContainsKey check and the add one step, so two callers with
				// the same name cannot both get true; GetOrAdd alone could run the factory twice.
				lock (m_instanceCollection)
				{
					if (m_instanceCollection.ContainsKey(a_instanceName))
					{
						return false;
					}

					// add instance value to instance collection
					m_instanceCollection.GetOrAdd(a_instanceName, (string a_name) => { return (new PerfCounters(this, a_name)); });
				}

				return true;
			}
			catch (System.Exception e)
			{
				Log.Common.ERROR(() => { return string.Format("CounterServicesViewerGroup.CreateInstance: Exception\n[{0}]", e); });
				return false;
			}
		}

		/// <summary>
		/// Destroying the instance counters.
		/// </summary>
		/// <param name="a_instanceName">Instance name</param>
		public void DestroyInstance(string a_instanceName)
		{
			// check parameters
			try
			{
				if (string.IsNullOrEmpty(a_instanceName)) { return; }

				lock (m_instanceCollection)
				{
					PerfCounters _temp;
					// TryRemove runs under the same lock as creation, so a create for this name
					// cannot slip in between removing the entry and removing its counters.
					if (m_instanceCollection.TryRemove(a_instanceName, out _temp))
					{
						_temp.DestroyCounters(a_instanceName);
					}
				}
			}
			catch (System.Exception e)
			{
				Log.Common.ERROR(() => { return string.Format("CounterServicesViewerGroup.DestroyInstance: Exception\n[{0}]", e); });
			}
		}

		/// <summary>
		/// Destroying the all instances counters.
		/// </summary>
		public void DestroyAllInstances()
		{
			try
			{
				var _counterSet = new string[] { "Viewer count", "Session number", "WCF OnChunk count", "WCF OnChunk count (per second)" };

				lock (m_instanceCollection)
				{
					var _prfCategory = new System.Diagnostics.PerformanceCounterCategory(PERF_COUNTER_CATEGORY_NAME);
					// This walks every instance name in the category, not only those in the
					// collection, so instances left by earlier runs or other processes are removed
					// as well.
					foreach (var _instance in _prfCategory.GetInstanceNames())
					{
						foreach (var _counter in _counterSet)
						{
							var _perfCounter = new System.Diagnostics.PerformanceCounter(_prfCategory.CategoryName, _counter, _instance, false) { RawValue = 0 };

							_perfCounter.RemoveInstance();
							_perfCounter.Close();
							_perfCounter.Dispose();
						}
					}

					// The collection is cleared only after every instance is removed; if one
					// removal throws, the catch skips this line and the dictionary still holds
					// entries whose counters may be gone.
					m_instanceCollection.Clear();
				}
			}
			catch (System.Exception e)
			{
				Log.Common.ERROR(() => { return string.Format("CounterServicesViewerGroup.DestroyAllInstances: Exception\n[{0}]", e); });
			}
		}

		#endregion Instance Count

		#region Methods for perfmon

		#region Viewer count

		/// <summary>
		/// Increments the value of the performance counter by one
		/// </summary>
		/// <remarks>
		/// <para>
		/// Attention! This method must be thread-safe.
		/// </para>
		/// </remarks>
		public void ViewerCount_Increment(string a_instanceName)
		{
			try
			{
				if (string.IsNullOrEmpty(a_instanceName)) { return; }

				PerfCounters _instance;
				// These update methods read without the lock because ConcurrentDictionary lookups
				// need none; an unknown or removed name is ignored.
				if ((m_instanceCollection.TryGetValue(a_instanceName, out _instance)) && (_instance != null))
				{
					// PerformanceCounter.Increment is an interlocked update, so many threads may
					// call this at once without losing counts.
					_instance.m_ViewerCount.Increment();
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Decrements the value of the performance counter by one
		/// </summary>
		/// <remarks>
		/// <para>
		/// Attention! This method must be thread-safe.
		/// </para>
		/// </remarks>
		public void ViewerCount_Decrement(string a_instanceName)
		{
			try
			{
				if (string.IsNullOrEmpty(a_instanceName)) { return; }

				PerfCounters _instance;
				if ((m_instanceCollection.TryGetValue(a_instanceName, out _instance)) && (_instance != null))
				{
					_instance.m_ViewerCount.Decrement();
				}
			}
			catch
			{ }
		}
		#endregion Viewer count

		#region SessionNumber
		/// <summary>
		/// Set the RawValue of the performance counter 
		/// </summary>
		/// <remarks>
		/// <para>
		/// Attention! This method must be thread-safe.
		/// </para>
		/// </remarks>
		public void SessionNumber_SetValue(string a_instanceName, long a_value)
		{
			try
			{
				if (string.IsNullOrEmpty(a_instanceName)) { return; }

				PerfCounters _instance;
				if ((m_instanceCollection.TryGetValue(a_instanceName, out _instance)) && (_instance != null))
				{
					// Setting RawValue replaces the value outright, unlike Increment; the last
					// writer wins when threads race.
					_instance.m_SessionNumber.RawValue = a_value;
				}
			}
			catch
			{ }
		}
		#endregion SessionNumber

		#region WCF OnChunk count
		/// <summary>
		/// Increments the value of the performance counter by param value
		/// </summary>
		/// <remarks>
		/// <para>
		/// Attention! This method must be thread-safe.
		/// </para>
		/// </remarks>
		public void WcfOnChunkCount_IncrementBy(string a_instanceName, long a_value)
		{
			try
			{
				// Negative amounts are dropped so neither chunk counter can be lowered; zero
				// passes and changes nothing.
				if (a_value < 0) { return; }

				if (string.IsNullOrEmpty(a_instanceName)) { return; }

				PerfCounters _instance;
				if ((m_instanceCollection.TryGetValue(a_instanceName, out _instance)) && (_instance != null))
				{
					// Both counters get the same amount: the first keeps a running total, the
					// second is read by perfmon as a rate, so 30 chunks added within one second
					// show as 30 per second.
					_instance.m_WcfOnChunkCount.IncrementBy(a_value);
					_instance.m_WcfOnChunkCountPerSecond.IncrementBy(a_value);
				}
			}
			catch
			{ }
		}

		#endregion WCF OnChunk count
		#endregion Methods for perfmon
	}
}
