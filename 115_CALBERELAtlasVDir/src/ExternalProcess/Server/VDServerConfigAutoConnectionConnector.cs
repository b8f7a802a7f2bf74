/*
 * Connector that hands channel initialization and channel checks to a callback supplied at
 * construction. A check reports failure once the connector is disposed or when the callback
 * throws, and reports success when no callback is set.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
	using System.ServiceModel;
	using Atlas.ExternalProcess;
	using Atlas.Log;
	using Atlas.VDir.ExternalProcess.Shared;

	public class VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> : VDServerConfigProcessConnector<TAdapterAdminConfigContract>

		where TAdapterAdminConfigContract : class, IVDAdapterAdminConfigProcess
	{
		#region Members
		private IServerSingleProcessConnectionCallback m_serverProxyCallback;
		#endregion

		#region Constructor
		public VDServerConfigAutoConnectionConnector(IServerSingleProcessConnectionCallback a_serverProxyCallback,  IATLog a_logger) : base(a_logger)
		{
			m_serverProxyCallback = a_serverProxyCallback;
		}
		#endregion

		#region Connector Overwrites
		public override bool InitializeChannel(TAdapterAdminConfigContract a_channel)
		{
			return m_serverProxyCallback.InitializeChannel(a_channel);
		}

		protected override bool OnCheckChannel(TAdapterAdminConfigContract a_channel)
		{
			if (this.IsDisposedSynchronized())
			{
				return false;
			}
			
			// Read into a local so the null test and the call use the same reference.
			var cb = this.m_serverProxyCallback;
			try
			{
				if (null != cb)
				{
					return cb.OnCheckChannel(a_channel);
				}
			}
			catch
			{
				// An exception from the callback counts as a failed check instead of propagating.
				return false;
			}
		
			// With no callback, the channel is treated as good.
			return true;
		}
		#endregion
	}
}
