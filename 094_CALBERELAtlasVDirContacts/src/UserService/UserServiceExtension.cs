using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using Unity;

namespace CALBEREL.Atlas.VDir.Contacts.UserService
{
	/// <summary>
	/// Contact extension for the data of the user service (presence, telephone and IM state ...):
	/// a contact it is attached to (or, with optional monitoring, a contact whose monitor is
	/// switched on) gets a subscription of its user at the user service, which is given back when
	/// the contact leaves or the extension stops. The data itself is read from the user service
	/// fields of the contact (UserServiceFields).
	/// </summary>
	public class UserServiceExtension : IExtension<VDCContact>, IVDCContactOptionalExtension
	{
		private static readonly IReadOnlyDictionary<Type, string> s_dataFields = new Dictionary<Type, string>
		{
			{ typeof(USMDataPresenceState), UserServiceFields.us_precenseState },
			{ typeof(USMDataTelephoneState), UserServiceFields.us_telState },
			{ typeof(USMDataTelephoneDetail), UserServiceFields.us_telStateDetail },
			{ typeof(IMState), UserServiceFields.us_imState },
			{ typeof(USMDataPickupCalls), UserServiceFields.us_pickupState },
			{ typeof(USMDataCallCenterState), UserServiceFields.us_callCenterState },
			{ typeof(USMDataRoleAndRights), UserServiceFields.us_roleAndRights },
			{ typeof(USMDataWebRTC), UserServiceFields.us_webRTC },
		};

		private readonly bool m_enableMonitoring;
		private readonly Func<VDCContact, (ATUri, ATUri[])?> m_querySubscriptions;
		private readonly Func<VDCContact, ATUri[]> m_getSubscriptionUris;
		private readonly IATLog m_trace;
		private readonly ConcurrentDictionary<VDCContact, ulong?> m_contacts = new ConcurrentDictionary<VDCContact, ulong?>();
		private USMClient m_client;
		private AUPClient m_presenceClient;
		private USMDataType[] m_userServiceData = new USMDataType[0];

		/// <param name="enableMonitoring">True: a contact is subscribed only while its monitor is switched on (optional extension).</param>
		/// <param name="querySubscriptions">Names the user to subscribe for a contact (and further users), or null for the contact's own user.</param>
		/// <param name="getSubscriptionUris">Names the users of a contact; by default its user guid and IM address.</param>
		public UserServiceExtension(IUnityContainer a_unity = null, USMClient a_client = null, AUPClient a_presenceClient = null, USMDataType[] a_userServiceData = null,
			bool enableMonitoring = false, Func<VDCContact, (ATUri, ATUri[])?> querySubscriptions = null, Func<VDCContact, ATUri[]> getSubscriptionUris = null, IATLog trace = null)
		{
			m_enableMonitoring = enableMonitoring;
			m_querySubscriptions = querySubscriptions;
			m_getSubscriptionUris = getSubscriptionUris;
			m_trace = trace;
			UserServiceFields.Init();
			if (a_client != null)
				Start(a_unity, a_client, a_presenceClient, a_userServiceData);
		}

		/// <summary>The IM states reported for contacts (others are masked out).</summary>
		public IMState IMStateFilter { get; set; } = IMState.MaskChannel;

		/// <summary>The data elements subscribed for every contact; a change subscribes the contacts anew.</summary>
		public USMDataType[] UserServiceData
		{
			get { return m_userServiceData; }
			set
			{
				m_userServiceData = value ?? new USMDataType[0];
				UpdateSubscriptions();
			}
		}

		public bool IsStarted => m_client != null;

		public void Start(IUnityContainer a_unity, USMClient a_client, AUPClient a_presenceClient, USMDataType[] a_userServiceData)
		{
			m_client = a_client;
			m_presenceClient = a_presenceClient;
			m_userServiceData = a_userServiceData ?? new USMDataType[0];
			UpdateSubscriptions();
		}

		public void Stop()
		{
			var ids = m_contacts.Values.Where(v => v.HasValue).Select(v => v.Value).ToList();
			foreach (var contact in m_contacts.Keys.ToList())
				m_contacts[contact] = null;
			UnregisterAsync(ids).Forget();
			m_client = null;
			m_presenceClient = null;
		}

		/// <summary>Subscribes every contact again (e.g. after the data elements or the connection changed).</summary>
		public void UpdateSubscriptions()
		{
			var contacts = m_contacts.Keys.ToList();
			var old = m_contacts.Values.Where(v => v.HasValue).Select(v => v.Value).ToList();
			contacts.ForEach(c => m_contacts[c] = null);
			Task.Run(async () =>
			{
				await UnregisterAsync(old).ContinueWithThreadPool(false);
				foreach (var contact in contacts)
					await SubscribeAsync(contact).ContinueWithThreadPool(false);
			}).Forget();
		}

		#region Data

		public static UserServiceExtension Lookup(VDCContact a_contact)
		{
			var ret = a_contact?.HasExtensions == true ? a_contact.Extensions.Find<UserServiceExtension>() : null;
			if (ret == null)
				throw new InvalidOperationException("UserServiceExtension missing");
			return ret;
		}

		public ATUri GetUser(VDCContact a_contact)
		{
			return a_contact?.GetData(UserServiceFields.us_user).TryGetValueOrDefault((ATUri)null);
		}

		public T GetData<T>(VDCContact a_contact)
		{
			if (a_contact == null || !s_dataFields.TryGetValue(typeof(T), out var field))
				return default(T);
			var value = a_contact.GetData(field).TryGetValueOrDefault(default(T));
			if (value is IMState state)
				return (T)(object)(state & IMStateFilter);
			return value;
		}

		/// <summary>The presence status of a_statusGuid (the contact's own status when it carries that one).</summary>
		public AUPAppointmentStatus GetPresenceStatus(ATGuid a_statusGuid, VDCContact a_contact)
		{
			var status = a_contact?.GetData(UserServiceFields.us_precenseState).TryGetValueOrDefault((AUPAppointmentStatus)null);
			return status != null && status.StatusGuid == a_statusGuid ? status : null;
		}

		public bool IsMonitored(VDCContact a_contact)
		{
			return a_contact != null && m_contacts.TryGetValue(a_contact, out var id) && id.HasValue;
		}

		#endregion

		#region Subscriptions

		private ATUri[] GetSubscriptionUris(VDCContact a_contact)
		{
			var query = m_querySubscriptions?.Invoke(a_contact);
			if (query.HasValue)
			{
				var uris = new List<ATUri>();
				if (query.Value.Item1 != null) uris.Add(query.Value.Item1);
				if (query.Value.Item2 != null) uris.AddRange(query.Value.Item2);
				return uris.ToArray();
			}
			if (m_getSubscriptionUris != null)
				return m_getSubscriptionUris(a_contact);
			var user = a_contact.UserGuid?.Value;
			var im = a_contact.IMAddress.GetValueOrDefault((ATUri)null);
			return new[] { user, im }.Where(u => ATUri.IsUriValidAndNotEmpty(u)).ToArray();
		}

		private async Task SubscribeAsync(VDCContact a_contact)
		{
			var client = m_client;
			if (client == null || m_userServiceData.Length == 0 || !m_contacts.ContainsKey(a_contact))
				return;
			try
			{
				var uris = GetSubscriptionUris(a_contact);
				if (uris.Length == 0)
					return;
				var ret = await client.RegisterAsync(new[] { new USMSubscription(uris, m_userServiceData) }).ContinueWithThreadPool(false);
				if (ret.Length > 0)
				{
					if (m_contacts.ContainsKey(a_contact))
						m_contacts[a_contact] = ret[0].Item1;
					else
						await UnregisterAsync(new[] { ret[0].Item1 }).ContinueWithThreadPool(false);
				}
			}
			catch (Exception e)
			{
				m_trace?.WARNING(e);
			}
		}

		private async Task UnregisterAsync(IReadOnlyCollection<ulong> a_ids)
		{
			var client = m_client;
			if (client == null || a_ids.Count == 0)
				return;
			try
			{
				await client.UnregisterAsync(a_ids).ContinueWithThreadPool(false);
			}
			catch (Exception e)
			{
				m_trace?.WARNING(e);
			}
		}

		private void Add(VDCContact a_contact)
		{
			if (a_contact != null && m_contacts.TryAdd(a_contact, null))
				SubscribeAsync(a_contact).Forget();
		}

		private void Remove(VDCContact a_contact)
		{
			if (a_contact != null && m_contacts.TryRemove(a_contact, out var id) && id.HasValue)
				UnregisterAsync(new[] { id.Value }).Forget();
		}

		#endregion

		#region IExtension<VDCContact>, IVDCContactOptionalExtension

		public void Attach(VDCContact owner)
		{
			if (!m_enableMonitoring)
				Add(owner);
		}

		public void Detach(VDCContact owner)
		{
			Remove(owner);
		}

		public void ChangeOptionalExtension(VDCContact a_contact, bool? a_enable)
		{
			if (!m_enableMonitoring || a_enable == null)
				return;
			if (a_enable.Value)
				Add(a_contact);
			else
				Remove(a_contact);
		}

		#endregion
	}
}
