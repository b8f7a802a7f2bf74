using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
	using CALBEREL.Atlas.Log;

	using VDir.ExternalProcess.Shared;

	/// <summary>
	/// Spezialisierung für aktuelle Serverseite von XPhone.
	/// Es wird eine geschlossene Anwendung aufgebaut und es wird damit die Session von XPhone nachgebaut.
	/// 
	/// Abgeleitete Adapter werden in einer eigenen Anwendung ausgeführt.
	/// .
	/// </summary>
	/// <typeparam name="TAdapterEngineContract"></typeparam>
	public class VDServerSingleProcessSingleSessionEngineProxy<TAdapterEngineContract> : VDServerSingleProcessConnectionProxy<TAdapterEngineContract>
			where TAdapterEngineContract : class, IVDAdapterEngineProcess
	{
		#region Member

		/// <summary>
		/// Set in the constructor and cleared by Close; OnCheckChannel copies it to a local first
		/// because Close can null it concurrently.
		/// </summary>
		private IServerSingleProcessConnectionCallback m_adapterCallback;

		#endregion

		/// <summary>
		/// Spezialisierung für aktuelle Serverseite von XPhone.
		/// 
		/// Abgeleitete Adapter werden in einer eigenen Anwendung ausgeführt.
		/// .
		/// </summary>
		/// <param name="a_logger"></param>
		/// <param name="a_adapterCallback"></param>
		public VDServerSingleProcessSingleSessionEngineProxy(IATLoggingEx a_logger,IServerSingleProcessConnectionCallback a_adapterCallback)
			: base(a_logger)
		{
			m_adapterCallback = a_adapterCallback;
		}

		/// <summary>
		/// Channel setup is delegated to the callback; after disposal it is refused with false
		/// without touching the callback.
		/// </summary>
		public override bool InitializeChannel(TAdapterEngineContract a_channel)
		{
			if (IsDisposed)
			{
				return false;
			}
			return m_adapterCallback.InitializeChannel(a_channel);
		}

		/// <summary>
		/// Es ist kein sofortiger Recovery vom Proxy notwendig. Wenn eine neue Verbindung angefordert wird
		/// erkennt man ob die Gegenseite wieder da ist.
		/// </summary>
		/// <returns></returns>
		protected override bool OnSignalStartup()
		{
			return true;
		}

		/// <summary>
		/// A missing callback or one that throws counts as a healthy channel (true); only a
		/// disposed proxy or an explicit false from the callback reports failure.
		/// </summary>
		protected override bool OnCheckChannel(TAdapterEngineContract a_channel)
		{
			if (IsDisposed)
			{
				return false;
			}
			var cb = m_adapterCallback;
			try
			{
				if (cb != null)
				{
					return cb.OnCheckChannel(a_channel);
				}
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// The callback is dropped before the base closes so later channel checks fall through to
		/// true instead of reaching it.
		/// </summary>
		public override void Close()
		{
			m_adapterCallback = null;
			base.Close();
		}
	}
}
