#region Using Directives

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

#endregion

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// State of a federation contact request
	/// </summary>
	public class XPFederationContactRequest : ATPropertyChangedBase
	{
		/// <summary>
		/// reference to federation component
		/// </summary>
		private readonly XPComponentFederation m_component;

		internal XPFederationContactRequest(XPComponentFederation a_component,
		                                    XPContact a_contact,
		                                    long a_contactRequestId,
		                                    DateTime a_requestTime,
		                                    FederationContactRequestState a_state,
		                                    string a_senderDn)
		{
			if (a_component == null || a_contact == null)
			{
				throw new ArgumentException("a_component und a_contact dürfen nicht null sein");
			}
			m_component = a_component;
			ContactRequestId = a_contactRequestId;
			Contact = a_contact;
			// The incoming time is treated as UTC and shown in the root component's local time
			// zone.
			RequestTime = TimeZoneInfo.ConvertTimeFromUtc(a_requestTime, a_component.Root.LocalTimeZone);
			State = a_state;
			SenderDN = a_senderDn;
			// Fire-and-forget lookup of the company; CompanyName may stay null until it finishes
			// or if the lookup finds nothing.
			FillCompanyName(null);
		}

		#region Properties

		/// <summary>
		/// State of the contact request
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public FederationContactRequestState State
		{
			get { return AutoGet(FederationContactRequestState.New); }
			private set { AutoSet(value); }
		}

		/// <summary>
		/// Contact that requested the request
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPContact Contact
		{
			get { return AutoGet<XPContact>(default(XPContact)); }
			internal set { AutoSet(value); }
		}

		/// <summary>
		/// Extracted company name from alternative contact
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public string CompanyName
		{
			get { return AutoGet<string>(default(string)); }
			private set { AutoSet(value); }
		}

		/// <summary>
		/// Time the request was created
		/// </summary>
		public DateTime RequestTime { get; }

		/// <summary>
		/// Id of the contact request
		/// </summary>
		public long ContactRequestId { get; }

		public string SenderDN { get; }

		public static readonly ATPropertyInfo StateProperty      = ATPropertyInfo.Create<XPFederationContactRequest>(c => c.State, true);
		public static readonly ATPropertyInfo ContactProperty    = ATPropertyInfo.Create<XPFederationContactRequest>(c => c.Contact, true);
		public static readonly ATPropertyInfo CompanyNameProperty = ATPropertyInfo.Create<XPFederationContactRequest>(c => c.CompanyName, true);

		#endregion

		#region public methods

		/// <summary>
		/// Changes the state of a federation contact request
		/// </summary>
		/// <param name="a_toState">The new state of the federation contact request</param>
		public void ChangeState(FederationContactRequestState a_toState)
		{
			// States only move forward: a target equal to or below the current state is ignored,
			// so this never downgrades a request.
			if ((int)a_toState <= (int)State)
			{
				return;
			}
			// State is not set here; the component performs the change and the request object
			// learns of it from there.
			m_component.ChangeContactRequestsState(ContactRequestId, a_toState);
		}

		/// <summary>
		/// Process federation contact request: Create contact and move the contact request to processed.
		/// </summary>
		/// <param name="a_displayName">Opt. the display name of the contact</param>
		/// <param name="a_senderDN">Opt. The recipient of the confirmation</param>
		/// <returns>True when request was successfully accepted</returns>
		public Task ProcessRequestAsync(string a_displayName = null, string a_senderDN = null)
		{
			try
			{
				// An empty display name falls back to the contact's current display name.
				return m_component.UpdateContactRequestAsync(ContactRequestId, FederationContactRequestState.DoStore,
					string.IsNullOrEmpty(a_displayName) ? Contact?.DisplayName : a_displayName, a_senderDN);
			}
			catch (Exception ex)
			{
				XPLog.Federation.ERROR(ex);
				return Task.FromResult(false);
			}
		}

		#endregion

		/// <summary>
		/// Gets the alternative contact
		/// </summary>
		/// <returns>Returns XPContact on success. Returns null when not found.</returns>
		private Task<XPContact> GetAlternativeContactAsync(XPComponentContacts a_componentContacts)
		{
			try
			{
				// Without a sender DN there is nothing to search for, so no contact is returned.
				if (string.IsNullOrEmpty(SenderDN))
				{
					return Task.FromResult((XPContact)null);
				}

				// A contacts component that is not running yields no contact.
				if (a_componentContacts == null || a_componentContacts.State != XPComponentState.Running)
				{
					return Task.FromResult((XPContact)null);
				}
				var uri = new ATUri(SenderDN);
				return a_componentContacts.SearchFirstAsync(
					uri,
					null,
					XPContactExtensions.Disabled,
					a_reason: "XPFederationContactSearch",
					a_memberName: "GetAlternativeContactAsync");
			}
			catch (Exception ex)
			{
				XPLog.Federation.ERROR(ex);
				return null;
			}
		}

		private async void FillCompanyName(XPComponentContacts a_componentContacts)
		{
			try
			{
				// The lookup runs at most until a company name is set, and never without a sender
				// DN.
				if (!string.IsNullOrEmpty(CompanyName) || string.IsNullOrEmpty(SenderDN))
				{
					return;
				}

				// With no component passed in, the contacts component is fetched from the root; if
				// that also fails, nothing is filled.
				if (a_componentContacts == null && (a_componentContacts = m_component.Root.GetComponent<XPComponentContacts>()) == null)
				{
					return;
				}

				if (a_componentContacts.State != XPComponentState.Running)
				{
					return;
				}

				var xpContact = await GetAlternativeContactAsync(a_componentContacts).ContinueWithThreadPool();
				// A contact without base contact or company leaves CompanyName null.
				CompanyName = xpContact?.BaseContact?.Company?.GetFlatString();
			}
			catch (Exception ex)
			{
				// Errors are only logged, because an async void method has no caller that could
				// observe them.
				XPLog.Federation.ERROR(ex);
			}
		}
	}
}
