using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using Unity;

namespace CALBEREL.Atlas.UserService
{
	/// <summary>
	/// Client of the user service: registers and unregisters subscriptions of user data elements
	/// and hands the service's change reports on through DataChanged.
	/// </summary>
	public sealed class USMClient : IUserServiceCallbackContract, IDisposable
	{
		private readonly IATLog m_log;
		private ATContractWrapper<IUserServiceContract, IUserServiceCallbackContract> m_service;

		/// <summary>Raised for every change report of the service (subscription data, event data).</summary>
		public event EventHandler<ATEventArg<Tuple<List<OnSubscriptionDataChangedEventData>, List<OnDataChangedEventData>>>> DataChanged;

		public USMClient(IUnityContainer a_unity, IATLog a_log)
		{
			if (a_unity == null)
				throw new ArgumentNullException(nameof(a_unity));
			m_log = a_log;
			m_service = ATContractWrapper<IUserServiceContract, IUserServiceCallbackContract>.Create(a_unity, this);
		}

		public bool IsConnected => m_service?.IsConnected ?? false;

		/// <summary>Registers subscriptions; the ids (and the status of the observed users) come back in order.</summary>
		public async Task<(ulong, USMUserStatusFlags)[]> RegisterAsync(IEnumerable<USMSubscription> a_subscriptions)
		{
			var data = a_subscriptions?.ToArray() ?? new USMSubscription[0];
			if (data.Length == 0 || !IsConnected)
				return new (ulong, USMUserStatusFlags)[0];
			var ret = await m_service.Interface.RegisterExAsync(data).ConfigureAwait(false);
			// The data of the new subscriptions is sent once right away.
			m_service.Interface.SendInitialEvent(ret.Select(x => x.Item1).ToArray(), true);
			return ret;
		}

		public Task UnregisterAsync(IEnumerable<ulong> a_subscriptionIds)
		{
			var ids = a_subscriptionIds?.ToArray() ?? new ulong[0];
			if (ids.Length == 0 || !IsConnected)
				return Task.FromResult(false);
			return m_service.Interface.UnregisterAsync(ids);
		}

		public void OnDataChanged(List<OnSubscriptionDataChangedEventData> a_subscriptionData, List<OnDataChangedEventData> a_eventData)
		{
			m_log?.TRACE("USMClient.OnDataChanged: subscriptions={0}, events={1}", new object[] { a_subscriptionData?.Count, a_eventData?.Count });
			ATCSServices.SaveInvoke(DataChanged, this, new ATEventArg<Tuple<List<OnSubscriptionDataChangedEventData>, List<OnDataChangedEventData>>>(Tuple.Create(a_subscriptionData, a_eventData)));
		}

		public void Dispose()
		{
			ATCSServices.SafeDispose(m_service);
			m_service = null;
		}
	}
}
