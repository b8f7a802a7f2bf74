using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using SimpleHID;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// controls the HID library; only contains busy light code
	/// </summary>
	public sealed class ATTBusyLight : ATPropertyChangedBase, IDisposable
	{
		/// <summary>
		/// identifies the property which contains whether a BUSYLIGHT HID device is attached
		/// </summary>
		public static readonly ATPropertyInfo BusyLightAvailableProperty = ATPropertyInfo.Create<ATTBusyLight>(x => x.BusyLightAvailable, true, false);

		/// <summary>
		/// amount of time to wait after WM_DEVICECHANGE before querying for new HID devices
		/// </summary>
		private static readonly TimeSpan UpdateDelay = TimeSpan.FromSeconds(2);

		/// <summary>
		/// instantiates the class, and initializes it
		/// </summary>
		public ATTBusyLight(bool a_init = true)
			: base()
		{
			// constructor sets no IsInitialized, so the getter reports false until Init succeeds.
			this.BusyLightAvailable = false;

			if (a_init == true)
			{
				try
				{
					// failures here are swallowed; IsInitialized stays false and Init may be
					// called again.
					Init();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// disposes the class
		/// </summary>
		public void Dispose()
		{
			this.m_disposed = true;
		}

		/// <summary>
		/// gets whether the class has been initialized
		/// </summary>
		/// <remarks>
		/// this property is set by Init(), but not by ctor()
		/// </remarks>
		public bool IsInitialized { get; private set; }

		/// <summary>
		/// property containing whether a busylight is available
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool BusyLightAvailable
		{
			get
			{
				// reports false after Dispose or before Init, whatever value was stored.
				if (this.m_disposed == true || this.IsInitialized == false)
				{
					return false;
				}

				return AutoGet<bool>(false);
			}

			private set
			{
				AutoSet<bool>(value);
			}
		}

		/// <summary>
		/// initializes the class
		/// </summary>
		/// <param name="a_throw">whether to throw on an error</param>
		public void Init(bool a_throw = true)
		{
			if (this.m_disposed == true)
			{
				if (a_throw == true)
				{
					throw new ObjectDisposedException(GetType().Name);
				}

				return;
			}

			if (this.IsInitialized == true)
			{
				return;
			}

			if (a_throw == true)
			{
				// the device query must succeed before marking initialized, so an exception leaves
				// the object re-initializable.
				UpdateState();
				this.IsInitialized = true;
			}
			else
			{
				// marked first so window messages are handled while the first query runs in the
				// background; a failed query leaves the stored false.
				this.IsInitialized = true;

				Task.Run(() =>
					{
						try
						{
							UpdateState();
						}
						catch
						{
						}
					});
			}
		}

		/// <summary>
		/// receives Windows messages, in order to update the busy light
		/// </summary>
		public async void HandleWindowMessage(int a_message, IntPtr a_wParam, IntPtr a_lParam)
		{
			if (this.IsInitialized == false)
			{
				return;
			}

			try
			{
				// handle events:
				// 537: WM_DEVICECHANGE
				// 7: DBT_DEVNODES_CHANGED

				if (a_message == 537 && a_wParam.ToInt32() == 7)
				{
					// each device change takes a new id; only the last request within UpdateDelay
					// queries devices, coalescing bursts of messages into one query.
					int id = Interlocked.Increment(ref this.m_nextUpdateId);

					await Task.Delay(UpdateDelay).ContinueWithThreadPool(false);

					if (this.m_nextUpdateId != id)
					{
						// new update has been requested
						return;
					}

					UpdateState();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// updates the state of attached HID devices
		/// </summary>
		private void UpdateState()
		{
			var list = HIDManager.GetInfoSets();

			// product name matched case-insensitively; any one matching device counts as
			// available.
			this.BusyLightAvailable = list.Any(d => string.Equals(d.ProductName, "BUSYLIGHT", StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// whether the object has been disposed
		/// </summary>
		private bool m_disposed;

		/// <summary>
		/// ever-increasing integer
		/// </summary>
		/// <remarks>
		/// used to track when the next update should occur
		/// </remarks>
		private int m_nextUpdateId;
	}
}
