/*
 * Derives what a team view shows for one contact from that contact's presence data: a presence
 * category, a short status icon and text, presence, company, forwarding, ACD agent, call-partner
 * and media-channel details, each exposed as a change-notifying property. A caller runs RefreshAll
 * for a full rebuild or RefreshChangedData with the keys of changed presence fields. Both run the
 * Refresh methods while property changes are suspended, and each Refresh method computes through a
 * Get or TryGet helper and catches its own failures. Priority chains decide between sources: the
 * call-center queue outranks telephone state, which outranks the user status, and the self agent's
 * ACD state is tried before call-center and line data. For the self contact, a weak observer on
 * the telephony component's active device re-runs RefreshForwardInfo so the follow-me text names
 * the current device. SmartDispose releases that observer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
	public partial class XPContactTeamInfo: ATPropertyChangedBase, IATSmartDisposable
	{
		// - PUBLIC
		public XPContact Contact { get; private set; }

		/// <summary>
		/// OnFiredPropertyChanged raises a change for Description along with any other fired
		/// change, so bindings to Description re-evaluate after every batch of updates of this
		/// object.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public object Description { get; private set; }
		/// <summary>
		/// Each static ATPropertyInfo names one property of this class through a lambda;
		/// RaisePropertyChanged and the change check in OnFiredPropertyChanged refer to properties
		/// through these descriptors.
		/// </summary>
		public static readonly ATPropertyInfo DescriptionProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.Description,true,false);
		public static readonly ATPropertyInfo ShortInfoTextProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ShortInfoText,true,false);

		/// <summary>
		/// Coarse presence category written by RefreshAdvancedPresenceState; it falls back to
		/// Offline when computing it throws.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPContactAdvancedPresenceState AdvancedPresenceState { get; private set; }
		public static readonly ATPropertyInfo AdvancedPresenceStateProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.AdvancedPresenceState,true,false);
		public static readonly ATPropertyInfo ShortInfoStateIconProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ShortInfoStateIcon,true,false);

		/// <summary>
		/// Icon for the short info line; while the phone is busy it may hold an ACD icon even
		/// though PhoneStateIcon still shows the busy phone.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPContactTeamState ShortInfoStateIcon { get; private set; }
		public static readonly ATPropertyInfo PhoneStateIconProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.PhoneStateIcon,true,false);

		[ATSupportPropertyChanged(true)]
		public string ShortInfoText { get; private set; }

		[ATSupportPropertyChanged(true)]
		public (XPContactTeamState stateIcon, int phoneNumberCount) PhoneStateIcon { get; private set; }
		public static readonly ATPropertyInfo PresenceInfoProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.PresenceInfo,true,false);

		[ATSupportPropertyChanged(true)]
		public string PresenceInfo { get; private set; }
		public static readonly ATPropertyInfo CompanyInfoProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.CompanyInfo,true,false);

		[ATSupportPropertyChanged(true)]
		public string CompanyInfo { get; private set; }
		public static readonly ATPropertyInfo ForwardInfoProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ForwardInfo,true,false);

		[ATSupportPropertyChanged(true)]
		public string ForwardInfo { get; private set; }
		public static readonly ATPropertyInfo ForwardStateIconProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ForwardStateIcon,true,false);

		[ATSupportPropertyChanged(true)]
		public XPContactTeamState ForwardStateIcon { get; private set; }
		public static readonly ATPropertyInfo ACDInfoProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ACDInfo,true,false);

		[ATSupportPropertyChanged(true)]
		public string ACDInfo { get; private set; }
		public static readonly ATPropertyInfo ACDStateIconProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ACDStateIcon,true,false);

		[ATSupportPropertyChanged(true)]
		public XPContactTeamState ACDStateIcon { get; private set; }
		public static readonly ATPropertyInfo ACDProviderProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.ACDProvider,true,false);

		/// <summary>
		/// Source of the ACD state from the last RefreshACDInfo, Unknown when none was found;
		/// ShowACDInfo passes it to the contacts component, so that answer follows the most recent
		/// refresh.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public XPAgentProvider ACDProvider { get; private set; }
		public static readonly ATPropertyInfo CallPartnerInfoProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.CallPartnerInfo,true,false);

		/// <summary>
		/// RefreshCallPartnerInfos stores a List&lt;string&gt; here and casts it back for
		/// comparison, replacing it and raising a change only when the entries differ.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public IReadOnlyList<string> CallPartnerInfo { get; private set; }
		public static readonly ATPropertyInfo MediaChatAvailableProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.MediaChatAvailable,true,false);

		[ATSupportPropertyChanged(true)]
		public bool MediaChatAvailable { get; private set; }
		public static readonly ATPropertyInfo MediaDesktopSharingAvailableProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.MediaDesktopSharingAvailable,true,false);

		[ATSupportPropertyChanged(true)]
		public bool MediaDesktopSharingAvailable { get; private set; }
		public static readonly ATPropertyInfo MediaVideoAvailableProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.MediaVideoAvailable,true,false);

		[ATSupportPropertyChanged(true)]
		public bool MediaVideoAvailable { get; private set; }
		public static readonly ATPropertyInfo AnyConversationChannelRegisteredProperty=ATPropertyInfo.Create<XPContactTeamInfo>(a_c=>a_c.AnyConversationChannelRegistered,true,false);

		[ATSupportPropertyChanged(true)]
		public bool AnyConversationChannelRegistered { get; private set; }
		public static readonly ATPropertyInfo MayCreateAppointmentProperty = ATPropertyInfo.Create<XPContactTeamInfo>(a_c => a_c.MayCreateAppointment, true, false);

		/// <summary>
		/// Taken from the MayCreateAppointment bit of Contact.PresenceFlags during
		/// RefreshPresenceInfo.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool MayCreateAppointment { get; private set; }
		/// <summary>
		/// a_contact must not be null. CompanyInfo, ACDInfo and CallPartnerInfo are not set here
		/// and stay null until the first refresh.
		/// </summary>
		internal XPContactTeamInfo(XPContact a_contact)
		{
			// - Check parameters.
			Contact = a_contact ?? throw new ArgumentNullException(nameof(a_contact));

			// - Set initial values.
			ShortInfoStateIcon = XPContactTeamState.None;
			ShortInfoText = String.Empty;
			PhoneStateIcon = new ValueTuple<XPContactTeamState, int>(XPContactTeamState.None, 0);
			PresenceInfo = String.Empty;
			ForwardInfo = String.Empty;

			// - We may need to notify if the local device (XPComponentTelephony.ActiveDevice) changes. 
			//   Relevant for displaying the ForwardInfo of a follow me device.
			ObserveDeviceIfRequired();
		}

		/// <summary>
		/// Only the self contact gets a property observer; for all other contacts
		/// m_propertyObserver stays null, which GetActiveDeviceName treats as having no device name
		/// to show. The handler is registered and registration completed before the telephony
		/// component is added as a weakly held source.
		/// </summary>
		private void ObserveDeviceIfRequired()
		{
			if (Contact.IsSelf == false)
			{
				return;
			}

			// - Observe the active device.
			m_propertyObserver = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, null, true, true);
			m_propertyObserver.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceProperty, LocalActiveDeviceChanged);
			m_propertyObserver.CompleteRegistration();

			// - Try to find an available phone component.
			XPComponentTelephony xpComponentTelephony=Contact.Root.GetComponent<XPComponentTelephony>();
			// Without a telephony component the observer exists but has no source, so device
			// changes are never reported; GetActiveDeviceName still looks the component up again
			// on each call.
			if (xpComponentTelephony != null)
			{
				m_propertyObserver.AddSource(xpComponentTelephony,ATPropertyObserver.SourceReference.Weak);
			}
			else
			{
				XPLog.Contacts.TRACE("Could not observe XPComponentTelephony.ActiveDevice because XPComponentTelephony not loaded.");
			}
		}

		/// <summary>
		/// Builds the follow-me target: the active device's display number alone, or that number
		/// followed by the device name in parentheses when a name exists. A stopped observer, a
		/// missing component, no active device or any exception gives an empty string, which
		/// GetForwardInfos turns into the plain follow-me text.
		/// </summary>
		private string GetActiveDeviceName()
		{
			try
			{
				if (m_propertyObserver == null)
				{
					// - Observing has stopped.
					return String.Empty;
				}

				XPComponentTelephony xpComponentTelephony=Contact.Root.GetComponent<XPComponentTelephony>();
				if (xpComponentTelephony != null)
				{
					IXPDevice activeDevice=xpComponentTelephony.ActiveDevice;
					if (activeDevice != null)
					{
						string displayName=activeDevice.DisplayName;
						if (String.IsNullOrEmpty(displayName))
						{
							return activeDevice.DisplayNumber.DisplayNumber;
						}
						else
						{
							return activeDevice.DisplayNumber.DisplayNumber+" ("+displayName+")";
						}
					}
				}
			}
			catch (Exception)
			{
				// nothing to do
			}
			return String.Empty;
		}

		// - OBSERVERS
		private void LocalActiveDeviceChanged(XPComponentTelephony a_xpComponentTelephony,PropertyChangedEventArgs a_propertyChangedEventArgs)
		{
			// Raised by the observer when the self contact's active device changes; only the
			// forwarding text and icon depend on that device, so only they are recomputed.
			DoLocalActiveDeviceChanged();
		}

		/// <summary>
		/// Keeps any exception from escaping into the observer callback; failures are logged as
		/// warnings.
		/// </summary>
		private void DoLocalActiveDeviceChanged()
		{
			try
			{
				RefreshForwardInfo();
			}
			catch (Exception e)
			{
				XPLog.Contacts.WARNING(e);
			}
		}

		/// <summary>
		/// Refreshes only the groups whose source keys appear in a_changedKeys; keys that match
		/// nothing change nothing. Example: a change set holding only "us_telStateDetail" matches
		/// the short-info, ACD, forward and call-partner keys, so those four groups are recomputed,
		/// while presence state, presence info, company and media stay as they are.
		/// </summary>
		internal void RefreshChangedData(IEnumerable<string> a_changedKeys)
		{
			if (a_changedKeys == null)
			{
				return;
			}

			// Property changes raised by the refreshers are suspended for this block. Short-info
			// icon and text share one key list, so they are always recomputed together.
			using (SuspendPropertyChanged())
			{
				// Keep in sync with method RefreshAll.
				if (m_getShortInfoFields.Any(a_key => IsRelevant(a_key, a_changedKeys)))
				{
					RefreshShortInfoIcon();
					RefreshShortInfoText();
				}

				if (m_getAdvancedPresenceStateFields.Any(a_key => IsRelevant(a_key, a_changedKeys)))
				{
					RefreshAdvancedPresenceState();
				}
				
				if (m_getPresenceInfoFields.Any(a_key => IsRelevant(a_key, a_changedKeys)))
				{
					RefreshPresenceInfo();
				}

				if (IsRelevant(m_getCompanyInfoFields, a_changedKeys))
				{
					RefreshCompanyInfo();
				}

				if (IsRelevant(m_getForwardInfoFields, a_changedKeys))
				{
					RefreshForwardInfo();
				}

				if (m_getAcdInfoFields.Any(a_key => IsRelevant(a_key, a_changedKeys)))
				{
					RefreshACDInfo();
				}

				if (IsRelevant(m_getCallPartnerInfosFields, a_changedKeys))
				{
					RefreshCallPartnerInfos();
				}

				if (IsRelevant(m_getMediaStateInfoFields, a_changedKeys))
				{
					RefreshMediaState();
				}
			}
		}

		/// <summary>
		/// Recomputes every group regardless of which data changed; unlike RefreshChangedData, it
		/// also catches exceptions and writes them to the journal log.
		/// </summary>
		internal void RefreshAll()
		{
			try
			{
				// Keep in sync with RefreshChangedData.
				using (SuspendPropertyChanged())
				{
					// None of these refreshers reads a property set by another one, so this order
					// does not affect the resulting values.
					RefreshAdvancedPresenceState();
					RefreshShortInfoIcon();
					RefreshShortInfoText();
					RefreshPresenceInfo();
					RefreshCompanyInfo();
					RefreshForwardInfo();
					RefreshACDInfo();
					RefreshCallPartnerInfos();
					RefreshMediaState();
				}
			}
			catch (Exception e)
			{
				XPLog.Journal.WARNING(e);
			}
		}

		/// <summary>
		/// Returns the cached XPUserPresence once one exists. A null result, from an empty user
		/// GUID or a missing presence component, is not cached, so later calls try again.
		/// </summary>
		private XPUserPresence GetUserPresence()
		{
			// - Components do not change later. So use a cache.
			XPUserPresence userPresence=m_userPresence;
			if (userPresence != null)
			{
				return userPresence;
			}

			ATGuid userGuid=GetUserGuid();
			if (userGuid.IsEmptyGuid)
			{
				return null;
			}

			// - Get presence component.
			XPComponentPresence componentPresence=Contact.Root.GetComponent<XPComponentPresence>();
			if (componentPresence == null)
			{
				return null;
			}

			// - Create user presence.
			userPresence=componentPresence.Create(ATUri.FromUserGuid(userGuid),true);
			m_userPresence=userPresence;
			return userPresence;
		}

		/// <summary>
		/// Never returns null: a missing user presence is logged as a warning, an exception is
		/// traced, and both end with an empty string.
		/// </summary>
		public string GetNextAppointment()
		{
			string ret=null;
			try
			{
				XPUserPresence userPresence=GetUserPresence();
				if (userPresence != null)
				{
					ret=userPresence.GetNextAppointmentInfo();
				}
				else
				{
					XPLog.Contacts.WARNING("{0}: GetUserPresence=null",new object[]{this});
				}
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}

			if (ret == null)
			{
				ret=String.Empty;
			}

			XPLog.Contacts.TRACE("{0}: {1}",new object[]{this,ret});
			
			return ret;
		}

		/// <summary>
		/// Same contract as GetNextAppointment. The GUID and component lookup in GetUserPresence
		/// still runs synchronously on the caller's thread, before the first await.
		/// </summary>
		public async Task<string> GetNextAppointmentAsync()
		{
			string ret=null;
			try
			{
				XPUserPresence userPresence=GetUserPresence();
				if (userPresence != null)
				{
					ret=await userPresence.GetNextAppointmentInfoAsync().ContinueWithThreadPool(false);
				}
				else
				{
					XPLog.Contacts.WARNING("{0}: GetUserPresence=null",new object[]{this});
				}
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}

			if (ret == null)
			{
				ret=String.Empty;
			}

			XPLog.Contacts.TRACE("{0}: {1}",new object[]{this,ret});

			return ret;
		}

		/// <summary>
		/// On any failure the category becomes Offline rather than keeping a stale value.
		/// </summary>
		private void RefreshAdvancedPresenceState()
		{
			try
			{
				AdvancedPresenceState=GetAdvancedPresenceState();
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				AdvancedPresenceState=XPContactAdvancedPresenceState.Offline;
			}
		}

		/// <summary>
		/// Priority: a call-center queue state or configured queue decides alone; then telephone
		/// flags, with external before internal and busy before ringing; then the status icon;
		/// anything unmatched is Offline. Example: PresenceTelephone with the Busy and Ringing
		/// flags but not BusyExternal gives SpeakingInternal, because Busy is tested before
		/// Ringing.
		/// </summary>
		private XPContactAdvancedPresenceState GetAdvancedPresenceState()
		{
			// - 1. priority has CallCenter
			ATCallCenterQueueState callCenterState=Contact.PresenceCallCenterState?.QueueState??ATCallCenterQueueState.Unknown;
			// A configured queue counts even when the queue state is Unknown; that case falls to
			// the default branch and yields Offline.
			if (callCenterState != ATCallCenterQueueState.Unknown || 
			    Contact.CallCenterInfo?.Queue!=null)
			{
				switch (callCenterState)
				{
					case ATCallCenterQueueState.Available:

						return XPContactAdvancedPresenceState.Online;

					case ATCallCenterQueueState.Unavailable:

						return XPContactAdvancedPresenceState.Offline;

					case ATCallCenterQueueState.Busy:

						return XPContactAdvancedPresenceState.Busy;

					default:

						return XPContactAdvancedPresenceState.Offline;
				}
			}

			// - Phone is a common use case. So check it secondly.
			USMDataTelephoneState telephoneState=Contact.PresenceTelephone;
			// Flags are matched with (state & flag) == flag, so every bit of a composite flag must
			// be set.
			if ((telephoneState&USMDataTelephoneState.BusyExternal)==USMDataTelephoneState.BusyExternal)
			{
				return XPContactAdvancedPresenceState.SpeakingExternal;
			}

			if ((telephoneState&USMDataTelephoneState.Busy)==USMDataTelephoneState.Busy)
			{
				return XPContactAdvancedPresenceState.SpeakingInternal;
			}

			if ((telephoneState&USMDataTelephoneState.RingingExternal)==USMDataTelephoneState.RingingExternal)
			{
				return XPContactAdvancedPresenceState.RingingExternal;
			}

			if ((telephoneState&USMDataTelephoneState.Ringing)==USMDataTelephoneState.Ringing)
			{
				return XPContactAdvancedPresenceState.RingingInternal;
			}

			// - When nothing else is relevant also consider PresenceStatus
			if (Contact.PresenceStatus!=null)
			{
				// Icons outside the five handled cases leave the switch and end as Offline below.
				switch (Contact.PresenceStatus.Icon)
				{
					case AUPStatusIcon.Away:
						
						return XPContactAdvancedPresenceState.Away;

					case AUPStatusIcon.Busy:
						
						return XPContactAdvancedPresenceState.Busy;

					case AUPStatusIcon.DoNotDisturb:
						
						return XPContactAdvancedPresenceState.DoNotDisturb;
				
					case AUPStatusIcon.Offline:
						
						return XPContactAdvancedPresenceState.Offline;

					case AUPStatusIcon.Online:
						
						return XPContactAdvancedPresenceState.Online;
				}
			}

			return XPContactAdvancedPresenceState.Offline;
		}
		/// <summary>
		/// Both icons come from one GetShortInfoIcon result; on failure both go back to None, with
		/// a phone number count of 0.
		/// </summary>
		internal void RefreshShortInfoIcon()
		{
			try
			{
				(XPContactTeamState shortInfoState,(XPContactTeamState stateIcon,int phoneNumberCount) phoneStateIcon) newStates=GetShortInfoIcon();
				ShortInfoStateIcon=newStates.shortInfoState;
				PhoneStateIcon=newStates.phoneStateIcon;
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				ShortInfoStateIcon=XPContactTeamState.None;
				PhoneStateIcon=new ValueTuple<XPContactTeamState, int>(XPContactTeamState.None, 0);
			}
		}

		/// <summary>
		/// Precedence: a ringing, hold or pickup phone state returns at once; otherwise an ACD
		/// state from the self agent or from call-center or line data; otherwise a busy phone
		/// state; otherwise a do-not-disturb or forwarding icon, or None. Example: a busy contact
		/// who is an ACD agent in NotReady gets ShortInfoStateIcon ACDNotReady while PhoneStateIcon
		/// stays (Busy, 2).
		/// </summary>
		private (XPContactTeamState shortInfoState, (XPContactTeamState stateIcon, int phoneNumberCount)phoneStateIcon) GetShortInfoIcon()
		{
			// - phone state -----------------------------
			XPContactTeamState stateIcon=XPContactTeamState.None;
			XPContactTeamState phoneStateIcon=XPContactTeamState.None;
			int phoneNumberCount=0;
			USMDataTelephoneState phoneState=Contact.PresenceTelephone;
			USMDataPickupCalls pickupCalls=Contact.PresencePickupCalls;
			USMDataWebRTC webRTC=Contact.PresenceWebRTC;
			if (TryGetPhoneIconState(phoneState,pickupCalls,webRTC,ref phoneStateIcon))
			{
				// 2 marks a busy state; for every other phone icon the branch below lowers it to 1
				// and returns.
				phoneNumberCount=2;
				if (phoneStateIcon!=XPContactTeamState.Busy && phoneStateIcon!=XPContactTeamState.BusyExternal)
				{
					// - When busy talking we need this more detailed state. This state we want to use as PhoneStateIcon but not as ShortInfoStateIcon.
					phoneNumberCount=1;
					return (phoneStateIcon,(phoneStateIcon,phoneNumberCount));
				}
			}

			// - ACD state -----------------------------
			string acdInfo;
			XPAgentProvider acdProvider;
			USMDataTelephoneDetail phoneDetailState=Contact.PresenceTelephoneDetail;
			// The self-agent check runs without success-when-logged-off, so a logged-off agent
			// falls through to TryGetACDIconState; a non-null tuple from that call means an ACD
			// icon was written to stateIcon.
			if (TryGetACDSelfState(ref stateIcon,out acdInfo,out acdProvider,false) || TryGetACDIconState(phoneDetailState,Contact.PresenceCallCenterState,ref stateIcon,out ATResourceString acdState,out acdProvider)!=null)
			{
				return (stateIcon, (phoneStateIcon, phoneNumberCount));
			}

			// - If phone number is found either in busy or ring state we need not additionally use telephone and status state.
			// - return phone state
			if (phoneNumberCount>0)
			{
				return (phoneStateIcon,(phoneStateIcon,phoneNumberCount));
			}

			//- telephone state -----------------------------
			TryGetForwardingIconState(phoneState,phoneDetailState,ref stateIcon);
			// Reached only when there is no phone or ACD state; stateIcon stays None when neither
			// do-not-disturb nor forward is flagged.
			return (stateIcon, (phoneStateIcon, phoneNumberCount));
		}

		/// <summary>
		/// Pickup calls outrank every call state, but only for other contacts; for the self contact
		/// they are ignored. HoldInternal shares the Ringing icon. Returns false and leaves
		/// a_stateIcon untouched when nothing matches.
		/// </summary>
		private bool TryGetPhoneIconState(USMDataTelephoneState a_phoneState,USMDataPickupCalls a_pickupCalls,USMDataWebRTC a_webRTC,ref XPContactTeamState a_stateIcon)
		{
			bool retVal=true;
			if (a_pickupCalls != null && a_pickupCalls.Calls != null && a_pickupCalls.Calls.Count > 0 && Contact.IsSelf == false)
			{
				a_stateIcon=XPContactTeamState.PickUpIsPossible;
			}
			else if ((a_phoneState&USMDataTelephoneState.BusyExternal)==USMDataTelephoneState.BusyExternal)
			{
				a_stateIcon=XPContactTeamState.BusyExternal; // #1
			}
			else if ((a_phoneState&USMDataTelephoneState.Busy)==USMDataTelephoneState.Busy)
			{
				a_stateIcon=XPContactTeamState.Busy; // #2
			}
			else if ((a_phoneState&USMDataTelephoneState.RingingExternal)==USMDataTelephoneState.RingingExternal)
			{
				a_stateIcon=XPContactTeamState.RingingExternal; // #3
			}
			else if ((a_phoneState&USMDataTelephoneState.Ringing)==USMDataTelephoneState.Ringing || (a_phoneState&USMDataTelephoneState.HoldInternal)==USMDataTelephoneState.HoldInternal)
			{
				a_stateIcon=XPContactTeamState.Ringing; // #4
			}
			else
			{
				retVal=false;
			}

			return retVal;
		}

		/// <summary>
		/// Maps TeamDesk agent states; null means the agent is logged out or not active, so no ACD
		/// icon is shown.
		/// </summary>
		private static XPContactTeamState? ToACDIconState(ATCallCenterAgentSimpleState a_agentState)
		{
			switch (a_agentState)
			{
				case ATCallCenterAgentSimpleState.LoggedOut:
				case ATCallCenterAgentSimpleState.NotActive:
					return null;

				case ATCallCenterAgentSimpleState.Available:
				case ATCallCenterAgentSimpleState.AvailableWithWrapUp:
				// An Unknown agent state is shown as ready rather than hidden.
				case ATCallCenterAgentSimpleState.Unknown:
					return XPContactTeamState.ACDReady;

				case ATCallCenterAgentSimpleState.NotReady:
				case ATCallCenterAgentSimpleState.OnBreak:
					return XPContactTeamState.ACDNotReady;

				case ATCallCenterAgentSimpleState.WrapUp:
					return XPContactTeamState.ACDWorkingAfterCall;

				case ATCallCenterAgentSimpleState.InAQueueCall:
					return XPContactTeamState.ACDBusy;
			}

			return null;
		}

		/// <summary>
		/// Only the bits under AGENTSTATE_MASK are compared, so extra flag bits do not change the
		/// mapping; unknown and logged-off states give null.
		/// </summary>
		private static XPContactTeamState? ToACDIconState(enumAgentStates a_agentState)
		{
			switch (a_agentState&enumAgentStates.AGENTSTATE_MASK)
			{
				case enumAgentStates.AGENTSTATE_UNKNOWN:
				case enumAgentStates.AGENTSTATE_LOGGEDOFF:
					return null;

				case enumAgentStates.AGENTSTATE_READY:
					return XPContactTeamState.ACDReady;

				case enumAgentStates.AGENTSTATE_NOTREADY:
					return XPContactTeamState.ACDNotReady;

				case enumAgentStates.AGENTSTATE_WORKINGAFTERCALL:
					return XPContactTeamState.ACDWorkingAfterCall;

				case enumAgentStates.AGENTSTATE_BUSY:
					return XPContactTeamState.ACDBusy;
			}

			return null;
		}

		/// <summary>
		/// Text counterpart of the CTI icon mapping; returns null for unknown, logged-off and
		/// unmatched states.
		/// </summary>
		private static ATResourceString ToACDInfo(enumAgentStates a_agentState)
		{
			switch (a_agentState&enumAgentStates.AGENTSTATE_MASK)
			{
				case enumAgentStates.AGENTSTATE_READY:
					return ResX.Ids_ContactTeamInfo_ACD_ReadyObj;

				case enumAgentStates.AGENTSTATE_NOTREADY:
					return ResX.Ids_ContactTeamInfo_ACD_NotReadyObj;

				case enumAgentStates.AGENTSTATE_WORKINGAFTERCALL:
					return ResX.Ids_ContactTeamInfo_ACD_WorkingAfterCallObj;

				case enumAgentStates.AGENTSTATE_BUSY:
					return ResX.Ids_ContactTeamInfo_ACD_BusyObj;
			}

			return null;
		}

		/// <summary>
		/// Returns a tuple only when an ACD icon was written: (null, 0) for a TeamDesk state,
		/// otherwise the chosen line and a count. A null result means no ACD state and leaves
		/// a_stateIcon unchanged, though a_provider may already be TeamDesk or CTI.
		/// </summary>
		private Tuple<USMDataTelephoneDetail.Line,int> TryGetACDIconState(USMDataTelephoneDetail a_phoneDetailState,USMDataCallCenterState a_callCenterState,ref XPContactTeamState a_stateIcon,out ATResourceString a_stateInfo, out XPAgentProvider a_provider)
		{
			a_stateInfo=null;
			USMDataTelephoneDetail.Line bestLine=null;
			a_provider=XPAgentProvider.Unknown;

			// - 1. priority is callcenter: TeamDesk
			if (a_callCenterState != null && a_callCenterState.AgentState!=ATCallCenterAgentSimpleState.LoggedOut)
			{
				// Any call-center state other than LoggedOut takes over the result, so a NotActive
				// agent returns null here without trying the CTI lines.
				a_provider=XPAgentProvider.TeamDesk;
				XPContactTeamState? newIconState=ToACDIconState(a_callCenterState.AgentState);
				if (newIconState==null)
				{
					return null;
				}

				a_stateIcon=newIconState.Value;
				a_stateInfo=a_callCenterState.AgentState.Description();
				return Tuple.Create<USMDataTelephoneDetail.Line,int>(null,0);
			}

			// - 2. priority is phone, CTI
			if (a_phoneDetailState==null)
			{
				return null;
			}

			// lines/directions
			List<USMDataTelephoneDetail.Line> lines=a_phoneDetailState.Lines.Values.ToList();
			// count covers only entries of Lines; MainLine and UserMainLine are inserted
			// afterwards and are not counted, so GetACDInfos appends a line suffix only when at
			// least two entries of Lines carry an ACD state.
			int count=lines.Count(x=>x!=null && x.ACDState!=USMTelephoneAgentState.Unknown);

			// main line directly from CTI
			if (count==0)
			{
				// With no agent line, the self contact shows no ACD state. Other contacts may get
				// one derived from the main line's call state, but only when the contacts
				// component enables TeamInfoShowLineState for that line address and contact.
				if (Contact.IsSelf)
				{
					return null;
				}

				bestLine=a_phoneDetailState.MainLine;
				if (bestLine!=null && Contact?.Root?.GetComponent<XPComponentContacts>()?.TeamInfoShowLineState(bestLine.Address,Contact.Uri) == true)
				{
					// On the main line, forwarding being disabled or a consulted or conference
					// hold maps to not ready, a free or unknown call state to ready, and any other
					// call state to busy. The tuple carries count 0, so no line suffix follows.
					if (!bestLine.CallForwardingEnabled || bestLine.CallState==USMDataTelephoneDetail.CallStates.ConsultedOnHold || bestLine.CallState==USMDataTelephoneDetail.CallStates.ConferenceOnHold)
					{
						a_stateIcon=XPContactTeamState.ACDNotReady;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_NotReadyObj;
					}
					else if (bestLine.CallState==USMDataTelephoneDetail.CallStates.Free || bestLine.CallState==USMDataTelephoneDetail.CallStates.Unknown)
					{
						a_stateIcon=XPContactTeamState.ACDReady;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_ReadyObj;
					}
					else
					{
						a_stateIcon=XPContactTeamState.ACDBusy;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_BusyObj;
					}
					return Tuple.Create<USMDataTelephoneDetail.Line,int>(bestLine,count);
				}

				return null;
			}

			// For the self contact that is also the contacts component's Self, UserMainLine is
			// tried before MainLine, and the first line with any known ACD state wins.
			if (Contact.IsSelf && Contact.Root.GetComponent<XPComponentContacts>()?.Self == Contact)
			{
				lines.Insert(0,a_phoneDetailState.MainLine);
				lines.Insert(0,a_phoneDetailState.UserMainLine); // User first.
				bestLine=lines.FirstOrDefault(x=>x!=null && x.ACDState!=USMTelephoneAgentState.Unknown);
			}
			else
			{
				// 2."main line user" from cti
				lines.Insert(0,a_phoneDetailState.UserMainLine);
				lines.Insert(0,a_phoneDetailState.MainLine);

				// For other contacts MainLine comes first, and a line whose state is Ready or a
				// later enum value is preferred; only when none exists is any known state taken.
				// This depends on the order of USMTelephoneAgentState values.
				bestLine=lines.FirstOrDefault(x=>x!=null && x.ACDState>=USMTelephoneAgentState.Ready);
				if (bestLine==null)
				{
					bestLine=lines.FirstOrDefault(x=>x!=null && x.ACDState!=USMTelephoneAgentState.Unknown);
				}
			}

			if (bestLine!=null)
			{
				a_provider=XPAgentProvider.CTI;
				switch (bestLine.ACDState)
				{
					case USMTelephoneAgentState.Ready:
						a_stateIcon=XPContactTeamState.ACDReady;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_ReadyObj;
						break;
					case USMTelephoneAgentState.NotReady:
						a_stateIcon=XPContactTeamState.ACDNotReady;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_NotReadyObj;
						break;
					case USMTelephoneAgentState.Busy:
						a_stateIcon=XPContactTeamState.ACDBusy;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_BusyObj;
						break;
					case USMTelephoneAgentState.WorkingAfterCall:
						a_stateIcon=XPContactTeamState.ACDWorkingAfterCall;
						a_stateInfo=ResX.Ids_ContactTeamInfo_ACD_WorkingAfterCallObj;
						break;
					// An unmapped state returns null here after a_provider has already been set to
					// CTI.
					default:
						return null;
				}

				return Tuple.Create(bestLine,count);
			}
			return null;
		}

		/// <summary>
		/// Reads XPContactSelfAgent for this contact: a TeamDesk agent state has priority,
		/// otherwise a CTI agent state that is not unknown. A mapped state writes the icon and text
		/// and returns true. An unmapped one, such as logged out, returns true only when
		/// a_successWhenLoggedOff is set, with the icon untouched and the text null, so GetACDInfos
		/// stops there instead of falling back to line data.
		/// </summary>
		private bool TryGetACDSelfState(ref XPContactTeamState a_stateIcon, out string a_info, out XPAgentProvider a_provider, bool a_successWhenLoggedOff = false)
		{
			a_info = null;
			a_provider=XPAgentProvider.Unknown;
			XPContactSelfAgent selfAgentOfContact=XPContactSelfAgent.GetSelfAgent(Contact);
			if (selfAgentOfContact!=null)
			{
				// - 1. Priority CallCenter ACD state
				ATCallCenterAgentSimpleState? callCenterAgentState=selfAgentOfContact.CallCenterAgentState;
				if (callCenterAgentState!=null)
				{
					a_provider=XPAgentProvider.TeamDesk;
					XPContactTeamState? newIconState=ToACDIconState(callCenterAgentState.Value);
					if (newIconState!=null)
					{
						a_stateIcon=newIconState.Value;
						a_info=callCenterAgentState.Value.Description()?.ToString();
						return true;
					}

					if (a_successWhenLoggedOff)
					{
						return true;
					}
				}
				else
				{
					// - 2. Priority Agent is configured with CTI server.
					enumAgentStates agentState=selfAgentOfContact.AgentState&enumAgentStates.AGENTSTATE_MASK;
					if (agentState!=enumAgentStates.AGENTSTATE_UNKNOWN)
					{
						a_provider=XPAgentProvider.CTI;
						XPContactTeamState? newIconState=ToACDIconState(agentState);
						if (newIconState!=null)
						{
							a_stateIcon=newIconState.Value;
							a_info=ToACDInfo(agentState)?.ToString();
							return true;
						}

						if (a_successWhenLoggedOff)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Do-not-disturb wins over forwarding, and a forward becomes ForwardFollowMe when
		/// IsForwardFollowMe finds follow-me lines; otherwise returns false with a_stateIcon
		/// unchanged.
		/// </summary>
		private bool TryGetForwardingIconState(USMDataTelephoneState a_phoneState,USMDataTelephoneDetail a_phoneDetail,ref XPContactTeamState a_stateIcon)
		{
			bool retVal=true;
			if ((a_phoneState&USMDataTelephoneState.DoNotDisturb)==USMDataTelephoneState.DoNotDisturb)
			{
				a_stateIcon=XPContactTeamState.DoNotDisturb;
			}
			else if ((a_phoneState&USMDataTelephoneState.Forward)==USMDataTelephoneState.Forward)
			{
				a_stateIcon=XPContactTeamState.Forward;
				if (IsForwardFollowMe(a_phoneDetail))
				{
					a_stateIcon=XPContactTeamState.ForwardFollowMe;
				}
			}
			else
			{
				retVal=false;
			}

			return retVal;
		}

		/// <summary>
		/// On failure the text is cleared rather than left stale.
		/// </summary>
		private void RefreshShortInfoText()
		{
			try
			{
				ShortInfoText=GetShortInfoText();
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				ShortInfoText=String.Empty;
			}
		}

		/// <summary>
		/// Builds "main - detail". Main is the queue-state text (returned alone), a ringing or busy
		/// text, the team text, or the status name. Detail is, in order: a screen-sharing role, the
		/// partners of ringing or busy lines, the team text when main is a phone state, or
		/// Contact.PresenceInfo. Example: a busy contact talking to one named partner gives the
		/// busy text, " - ", then that name.
		/// </summary>
		private string GetShortInfoText()
		{
			// - CallCenter --------------------

			// - priority is official statement of user
			ATCallCenterQueueState queueState=Contact.PresenceCallCenterState?.QueueState??ATCallCenterQueueState.Unknown;
			if (queueState!=ATCallCenterQueueState.Unknown || Contact.CallCenterInfo?.Queue!=null)
			{
				return queueState.Description()?.ToString()??String.Empty;
			}

			// - Telephone --------------------
			bool isPhone=false;
			bool isPhoneBusy=false;
			bool isPhoneRinging=false;
			string phoneState=String.Empty;
			USMDataTelephoneState USMPhoneState=Contact.PresenceTelephone;
			string phoneText=Contact.PresenceStatusText;
			string shortinfoText=Contact.PresenceInfo;
			string statusText=String.Empty;
			AUPAppointmentStatus status=Contact.PresenceStatus;
			if (status!=null)
			{
				statusText=status.GetName(ATResourceServices.CurrentResourceCultureInfo);
			}
			USMDataWebRTC webRTC=Contact.PresenceWebRTC;
			bool teamText=false;
			bool isTeamTextEmpty=String.IsNullOrWhiteSpace(phoneText);
			string ret;
			// Ringing is tested before Busy here, the reverse of the icon logic, so a contact with
			// both flags shows ringing text.
			if ((USMPhoneState&USMDataTelephoneState.Ringing)==USMDataTelephoneState.Ringing)
			{
				isPhone=true;
				isPhoneRinging=true;
				// When NoInternalMark is set, the internal variants are never used, so internal
				// calls read like external ones.
				if ((USMPhoneState&USMDataTelephoneState.RingingExternal)!=0 || NoInternalMark)
				{
					ret=ResX.Ids_ContactTeamInfo_Ringing;
				}
				else
				{
					ret=ResX.Ids_ContactTeamInfo_RingingInternal;
				}
			}
			else if ((USMPhoneState&USMDataTelephoneState.Busy)==USMDataTelephoneState.Busy)
			{
				isPhone=true;
				isPhoneBusy=true;
				if ((USMPhoneState&USMDataTelephoneState.BusyExternal)!=0 || NoInternalMark)
				{
					ret=ResX.Ids_ContactTeamInfo_Busy;
				}
				else
				{
					ret=ResX.Ids_ContactTeamInfo_BusyInternal;
				}
			}
			else if (isTeamTextEmpty==false)
			{
				ret=phoneText;
				teamText=true;
			}
			else
			{
				ret=statusText;
			}

			// A presenter session outranks a viewer session, and either role replaces the partner
			// list as the detail.
			if (webRTC!=null)
			{
				// - 1. Presenter
				if (webRTC.AnySessionOfType(USMDataWebRTC.WebRTCSessionType.MeetingScreenSharing,USMDataWebRTC.WebRTCSessionFlags.ScreenSharingPresenter))
				{
					phoneState=ResX.Ids_TeamInfoScreenSharingPresenter;
				}
				// - 2. Viewer
				else if (webRTC.AnySessionOfType(USMDataWebRTC.WebRTCSessionType.MeetingScreenSharing,USMDataWebRTC.WebRTCSessionFlags.ScreenSharingViewer))
				{
					phoneState=ResX.Ids_TeamInfoScreenSharingViewer;
				}
			}
			if (isPhone && String.IsNullOrEmpty(phoneState))
			{
				// - In case of phone number at start: Show no additional text
				phoneState=GetPhoneNumberForShortInfo(isPhoneRinging,isPhoneBusy);
			}
			// Reached without screen sharing or partner text. teamText false with non-empty
			// phoneText means main is a phone state, so the team text becomes the detail;
			// otherwise Contact.PresenceInfo is used, which may be empty.
			if (String.IsNullOrEmpty(phoneState))
			{
				// - take state from presense
				phoneState=teamText==false && isTeamTextEmpty==false ? phoneText : shortinfoText;
			}
			// Without detail, main is returned alone, without the separator.
			if (phoneState!=null && phoneState.Length>0)
			{
				ret=string.Format("{0} - {1}",ret,phoneState);
			}

			return ret;
		}

		/// <summary>
		/// True only when the root and contacts component exist and TeamInfoNoInternalMark is set;
		/// a missing component counts as false.
		/// </summary>
		private bool NoInternalMark
		{
			get
			{
				return Contact?.Root?.GetComponent<XPComponentContacts>()?.TeamInfoNoInternalMark==true;
			}
		}

		/// <summary>
		/// Asks the contacts component whether ACD info is shown for the current ACDProvider; false
		/// when the component is missing.
		/// </summary>
		internal bool ShowACDInfo
		{
			get
			{
				return Contact?.Root?.GetComponent<XPComponentContacts>()?.TeamInfoShowACDInfo(ACDProvider)==true;
			}
		}
		
		/// <summary>
		/// Joins with ", " one label per line whose call state matches the requested kind: the
		/// conference text, the partner name, or the formatted partner number. Blank labels are
		/// skipped. Example: two busy lines with partners A and B give "A, B".
		/// </summary>
		private string GetPhoneNumberForShortInfo(bool a_interestedInRinging,bool a_interestedInBusy)
		{
			string retVal=String.Empty;
			USMDataTelephoneDetail phoneDetail=Contact.PresenceTelephoneDetail;
			if (phoneDetail!=null)
			{
				foreach (USMDataTelephoneDetail.Line line in phoneDetail.Lines.Values)
				{
					bool add=false;
					switch (line.CallState)
					{
						case USMDataTelephoneDetail.CallStates.External:
						case USMDataTelephoneDetail.CallStates.Internal:
							{
								// - #1 and #2
								// - is status busy
								if (a_interestedInBusy==true)
								{
									add=true;
								}
								break;
							}
						case USMDataTelephoneDetail.CallStates.RingingExternal:
						case USMDataTelephoneDetail.CallStates.RingingInternal:
							{
								// - #3 and #4
								//  = status ringing
								if (a_interestedInRinging==true)
								{
									add=true;
								}
								break;
							}
						default:
							{
								break;
							}
					} // of switch

					if (add==true)
					{
						string line_string;
						if (line.IsConference)
						{
							line_string=ResX.Ids_Conversation_ConferenceEmpty;
						}
						else if (!String.IsNullOrWhiteSpace(line.PartnerName))
						{
							line_string=line.PartnerName;
						}
						else
						{
							line_string=GetPartnerDisplayNumber(line);
						}

						if (!string.IsNullOrWhiteSpace(line_string))
						{
							if (!string.IsNullOrEmpty(retVal))
							{
								retVal+=", ";
							}
							retVal+=line_string;
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Resolution order: the raw PartnerNumber when the line marks it empty; else the name of a
		/// well-known contact matching the URI; else the number formatted by the telephony
		/// component in Team format. A missing component or an exception falls back to the raw
		/// PartnerNumber.
		/// </summary>
		private string GetPartnerDisplayNumber(USMDataTelephoneDetail.Line a_line)
		{
			if (a_line.IsPartnerNumberEmpty)
			{
				return a_line.PartnerNumber;
			}

			string partner=TryGetPhoneNumberType(a_line.PartnerNumberUri);
			if (string.IsNullOrEmpty(partner))
			{
				try
				{
					XPComponentTelephony phone=Contact.Root.GetComponent<XPComponentTelephony>();
					if (phone!=null)
					{
						partner=phone.FormatDisplayNumber(phone.ToCallNumber(a_line.PartnerNumberUri,enumCallNumbers.CN_PARTNER,true),XPCallNumberDisplayFormat.Team);
						return partner;
					}
				}
				catch
				{
					// nothing to do
				}
				
				return a_line.PartnerNumber;
			}
			return partner;
		}

		/// <summary>
		/// Formats the line's own address rather than its partner's; null for no line, and the raw
		/// Address when formatting is impossible or throws.
		/// </summary>
		private string GetLineDisplayNumber(USMDataTelephoneDetail.Line a_line)
		{
			if (a_line==null)
			{
				return null;
			}

			try
			{
				XPComponentTelephony phone=Contact.Root.GetComponent<XPComponentTelephony>();
				if (phone!=null)
				{
					return phone.FormatDisplayNumber(phone.ToCallNumber(a_line.Address,enumCallNumbers.CN_PARTNER,true),XPCallNumberDisplayFormat.Team);
				}
			}
			catch
			{
				// nothing to do
			}
			return a_line.Address;
		}
		/// <summary>
		/// If GetPresenceInfo throws, only PresenceInfo is reset; MayCreateAppointment keeps its
		/// previous value because its assignment is skipped.
		/// </summary>
		private void RefreshPresenceInfo()
		{
			try
			{
				PresenceInfo=GetPresenceInfo();
				MayCreateAppointment = (Contact.PresenceFlags & USMPresenceState.MayCreateAppointment) != 0;
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				PresenceInfo=String.Empty;
			}
		}

		/// <summary>
		/// Returns the status text, or the localized status name when that text is empty, followed
		/// by the period display in parentheses when one exists. Example: text "Lunch" with period
		/// display "1h" gives "Lunch (1h)".
		/// </summary>
		private string GetPresenceInfo()
		{
			// - CallCenter --------------------

			// - priority is official statement of user
			ATCallCenterQueueState queueState=Contact.PresenceCallCenterState?.QueueState??ATCallCenterQueueState.Unknown;
			if (queueState!=ATCallCenterQueueState.Unknown || Contact.CallCenterInfo?.Queue!=null)
			{
				// - empty because of shortinfo
				return String.Empty;
			}

			// - USC user status, teamdesk status
			StringBuilder retString=new StringBuilder();
			string userStatusText=Contact.PresenceStatusText; // = "us_precense"
			IAUPPeriod timerInfo=Contact.PresencePeriod; // = "us_presencePeriod"

			if (String.IsNullOrEmpty(userStatusText) && Contact.PresenceStatus!=null)
			{
				userStatusText=Contact.PresenceStatus.GetName(ATResourceServices.CurrentResourceCultureInfo);
			}
			retString.Append(userStatusText);

			// The period is appended only after some status text, so a period alone never yields a
			// bare parenthesis.
			if (timerInfo!=null && retString.Length > 0)
			{
				// - show period
				string timerAsString=timerInfo.Display;
				if (!String.IsNullOrEmpty(timerAsString))
				{
					retString.Append(" (");
					retString.Append(timerAsString);
					retString.Append(")");
				}
			}

			return retString.ToString();
		}

		private void RefreshCompanyInfo()
		{
			try
			{
				string new_companyText=Contact.PresenceInfo;
				CompanyInfo=GetCompanyInfo(new_companyText);
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				CompanyInfo=String.Empty;
			}
		}

		/// <summary>
		/// Blank or whitespace-only text becomes empty; anything else passes through unchanged and
		/// untrimmed.
		/// </summary>
		private string GetCompanyInfo(string a_companyText)
		{
			if (string.IsNullOrWhiteSpace(a_companyText))
			{
				return String.Empty;
			}

			return a_companyText;

		}

		/// <summary>
		/// Both properties are always written, falling back to empty text and None on failure.
		/// Called by the active-device observer as well as by both refresh paths.
		/// </summary>
		internal void RefreshForwardInfo()
		{
			// init
			string new_forwardInfo=String.Empty;
			XPContactTeamState new_stateIcon=XPContactTeamState.None;
			try
			{
				Tuple<string,XPContactTeamState> new_info=GetForwardInfos();
				new_forwardInfo=new_info.Item1??String.Empty;
				new_stateIcon=new_info.Item2;
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}

			ForwardInfo=new_forwardInfo;
			ForwardStateIcon=new_stateIcon;
		}

		/// <summary>
		/// Follow-me counts when any entry of Lines is flagged FollowMe and the main line is either
		/// flagged itself or has forwarding off, so an active forward on an unflagged main line
		/// takes precedence.
		/// </summary>
		private bool IsForwardFollowMe(USMDataTelephoneDetail a_phoneDetail)
		{
			if (a_phoneDetail==null)
			{
				return false;
			}

			USMDataTelephoneDetail.Line mainLine=a_phoneDetail.MainLine;
			if (mainLine==null)
			{
				return false;
			}

			if (a_phoneDetail.Lines.Any(a_line => a_line.Value.FollowMe))
			{
				if (mainLine.FollowMe || mainLine.CallForwardingMode==ATTSimpleForwardMode.Off)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Without telephone detail or a main line, the result is (empty, None). Follow-me text
		/// names the active device only for the self contact, because only that contact has the
		/// observer GetActiveDeviceName needs.
		/// </summary>
		private Tuple<string,XPContactTeamState> GetForwardInfos()
		{
			string info=String.Empty;
			XPContactTeamState icon=XPContactTeamState.None;

			USMDataTelephoneDetail phoneDetail=Contact.PresenceTelephoneDetail;
			USMDataTelephoneDetail.Line mainLine=phoneDetail?.MainLine;
			if (phoneDetail!=null && mainLine!=null)
			{
				if (IsForwardFollowMe(phoneDetail))
				{
					icon=XPContactTeamState.ForwardFollowMe;
					string activeDeviceName = GetActiveDeviceName();
					if (String.IsNullOrEmpty(activeDeviceName))
					{
						info=ResX.Ids_ContactTeamInfo_FollowMeActive;
					}
					else
					{
						info=ResX.Ids_ContactTeamInfo_FollowMeActiveTo(activeDeviceName);
					}
				}
				else if (mainLine!=null)
				{
					icon=GetForwardStateIcon(mainLine);
					info=GetForwardInfo(mainLine);
				}
			}

			return new Tuple<string,XPContactTeamState>(info,icon);
		}

		/// <summary>
		/// All three unconditional modes share the Forward icon; Off and unlisted modes give None.
		/// </summary>
		private XPContactTeamState GetForwardStateIcon(USMDataTelephoneDetail.Line a_line)
		{
			switch (a_line.CallForwardingMode)
			{
				case ATTSimpleForwardMode.UnconditionalInternal:
				case ATTSimpleForwardMode.UnconditionalExternal:
				case ATTSimpleForwardMode.Unconditional:
					{
						return XPContactTeamState.Forward;
					}
				case ATTSimpleForwardMode.DoNotDisturb:
					{
						return XPContactTeamState.DoNotDisturb;
					}
				case ATTSimpleForwardMode.Off:
				default:
					{
						return XPContactTeamState.None;
					}
			}
		}

		/// <summary>
		/// The forwarding target is resolved first, even for modes whose text does not use it. For
		/// Off and unlisted modes the line's own FollowMe flag still yields the follow-me text.
		/// </summary>
		private string GetForwardInfo(USMDataTelephoneDetail.Line a_line)
		{
			string forwardTarget=GetForwardingDisplayNumber(a_line);
			string retVal;
			switch (a_line.CallForwardingMode)
			{
				case ATTSimpleForwardMode.Unconditional:
					retVal=ResX.Ids_ContactTeamInfo_ForwardAllCalls(forwardTarget);
					break;
				case ATTSimpleForwardMode.UnconditionalInternal:
					retVal=ResX.Ids_ContactTeamInfo_ForwardInternalCalls(forwardTarget);
					break;
				case ATTSimpleForwardMode.UnconditionalExternal:
					retVal=ResX.Ids_ContactTeamInfo_ForwardExternalCalls(forwardTarget);
					break;
				case ATTSimpleForwardMode.DoNotDisturb:
					retVal=ResX.Ids_ContactTeamInfo_DoNotDisturb;
					break;
				case ATTSimpleForwardMode.Off:
				default:
					if (a_line.FollowMe)
					{
						return ResX.Ids_ContactTeamInfo_FollowMeActive;
					}
					else
					{
						return String.Empty;
					}
			} // of switch

			if (!String.IsNullOrEmpty(retVal))
			{
				return String.Format(retVal,forwardTarget);
			}

			return String.Empty;
		}

		/// <summary>
		/// Target text: the no-caller-ID text when the line has no forwarding number; else a
		/// well-known contact name; else the telephony-formatted number, built from the URI when it
		/// is valid and from the raw number otherwise. Without a telephony component it is the raw
		/// number.
		/// </summary>
		private string GetForwardingDisplayNumber(USMDataTelephoneDetail.Line a_line)
		{
			if (a_line.IsCallForwardingNumberEmpty)
			{
				return ResX.Ids_Journal_NoCallerID; // "<none>"
			}
			string ret=TryGetPhoneNumberType(a_line.CallForwardingNumberUri);
			if (string.IsNullOrEmpty(ret))
			{
				XPComponentTelephony phone=Contact.Root.GetComponent<XPComponentTelephony>();
				if (phone != null)
				{
					if (ATUri.IsUriValidAndNotEmpty(a_line.CallForwardingNumberUri))
					{
						ret=phone.FormatDisplayNumber(phone.ToCallNumber(a_line.CallForwardingNumberUri,enumCallNumbers.CN_PARTNER,true),XPCallNumberDisplayFormat.Forwarding);
					}
					else
					{
						// - Do not forget the modifying dial prefix
						ret=phone.FormatDisplayNumber(phone.ToCallNumber(a_line.CallForwardingNumber,enumCallNumbers.CN_PARTNER,true),XPCallNumberDisplayFormat.Forwarding);
					}
					return ret;
				}

				return a_line.CallForwardingNumber;
			}
			return ret;
		}

		/// <summary>
		/// Defaults are set before the call, so a thrown exception still resets all three
		/// properties; null info becomes empty.
		/// </summary>
		internal void RefreshACDInfo()
		{
			string new_acdInfo=String.Empty;
			XPContactTeamState new_stateIcon=XPContactTeamState.None;
			XPAgentProvider new_provider=XPAgentProvider.Unknown;
			try
			{
				GetACDInfos(out new_acdInfo,out new_stateIcon,out new_provider);
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}

			ACDInfo=new_acdInfo??String.Empty;
			ACDStateIcon=new_stateIcon;
			ACDProvider=new_provider;
		}

		/// <summary>
		/// The self-agent state is tried first with success-when-logged-off, so a logged-out agent
		/// ends here with null info and a None icon. Otherwise call-center or line state is used,
		/// and with more than one ACD line the chosen line's formatted address is appended.
		/// Example: two ACD lines and text X give "X (address)".
		/// </summary>
		private void GetACDInfos(out string a_info,out XPContactTeamState a_stateIcon,out XPAgentProvider a_provider)
		{
			a_info=null;
			a_stateIcon=XPContactTeamState.None;

			if (TryGetACDSelfState(ref a_stateIcon,out a_info,out a_provider,true))
			{
				return;
			}

			Tuple<USMDataTelephoneDetail.Line,int> availableLine=TryGetACDIconState(Contact.PresenceTelephoneDetail,Contact.PresenceCallCenterState,ref a_stateIcon,out ATResourceString acdInfo,out a_provider);
			if (availableLine == null)
			{
				return;
			}

			a_info=acdInfo?.ToString();
			if (!string.IsNullOrWhiteSpace(a_info) && availableLine.Item2>1)
			{
				a_info += " (" + GetLineDisplayNumber(availableLine.Item1)+")";
			}
		}

		private void RefreshMediaState()
		{
			try
			{
				SetMediaStates();
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}
		}
		/// <summary>
		/// Each media flag is true when its bit is set in Contact.PresenceImState; all four are
		/// recomputed together from one read.
		/// </summary>
		private void SetMediaStates()
		{
			IMState webrtc_state=Contact.PresenceImState;

			MediaChatAvailable = ( (webrtc_state & IMState.AnyChatChannelRegistered) !=0);

			MediaDesktopSharingAvailable=(webrtc_state&IMState.AnyDesktopSharingChannelRegistered)!=0;
			MediaVideoAvailable=(webrtc_state&IMState.AnyVideoChannelRegistered)!=0;

			AnyConversationChannelRegistered=((webrtc_state&IMState.AnyConversationChannelRegistered)!=0);
		}

		/// <summary>
		/// The new list is compared by content with the current one and assigned only when it
		/// differs, so an unchanged partner list raises no change. On failure an empty list is
		/// assigned. Example: before the first refresh CallPartnerInfo is null, so even an empty
		/// new list counts as changed.
		/// </summary>
		private void RefreshCallPartnerInfos()
		{
			List<string> wasList;
			bool isChanged;
			try
			{
				wasList=GetCallPartnerInfos();
				List<string> stillList=CallPartnerInfo as List<string>;
				isChanged=IsCallPartnerInfosChanged(wasList,stillList);
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				wasList=new List<string>();
				isChanged=true;
			}

			if (isChanged)
			{
				CallPartnerInfo=wasList;
			}
		}

		/// <summary>
		/// Builds one entry per talking or ringing line of Lines, in the order Values yields them;
		/// lines without a label add nothing.
		/// </summary>
		private List<string> GetCallPartnerInfos()
		{
			List<string> ret=new List<string>();
			USMDataTelephoneDetail phoneDetail=Contact.PresenceTelephoneDetail;
			if (phoneDetail!=null)
			{
				foreach (USMDataTelephoneDetail.Line line in phoneDetail.Lines.Values)
				{
					string state_string=TryFormatPartnerNumber(line);
					if (!String.IsNullOrEmpty(state_string))
					{
						ret.Add(state_string);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Talking lines get the speak-to text and ringing lines the ringing text, each built
		/// around the conference text, partner name or formatted number; other call states and
		/// blank labels give null.
		/// </summary>
		private string TryFormatPartnerNumber(USMDataTelephoneDetail.Line a_line)
		{
			string state=null;
			bool add=false;
			bool isRinging=false;
			switch (a_line.CallState)
			{
				case USMDataTelephoneDetail.CallStates.External:
				case USMDataTelephoneDetail.CallStates.Internal:
					{
						// - is status busy -> speak to {0}
						add=true;
						break;
					}
				case USMDataTelephoneDetail.CallStates.RingingExternal:
				case USMDataTelephoneDetail.CallStates.RingingInternal:
					{
						// - #3 and #4
						// - is status ringing -> ring at {0}
						add=true;
						isRinging=true;
						break;
					}
				default:
					{
						break;
					}
			} // of switch on call state

			if (add==true)
			{
				string line;
				if (a_line.IsConference)
				{
					line=ResX.Ids_Conversation_ConferenceEmpty; // "[w/o name]"
				}
				else if (!String.IsNullOrWhiteSpace(a_line.PartnerName))
				{
					line=a_line.PartnerName;
				}
				else
				{
					line=GetPartnerDisplayNumber(a_line);
				}

				if (!String.IsNullOrWhiteSpace(line))
				{
					if (isRinging)
					{
						line=ResX.Ids_ContactTeamInfo_CallPartnerInfo_Ringing(line);
					}
					else
					{
						line=ResX.Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo(line);
					}
					state=line;
				}
			}
			return state;
		}

		/// <summary>
		/// Both null counts as unchanged and one null as changed. Otherwise the lists differ when
		/// their counts differ or any position differs by ordinal, case-sensitive comparison.
		/// Example: ["a","b"] against ["a","c"] is changed.
		/// </summary>
		private bool IsCallPartnerInfosChanged(List<string> a_list1,List<string> a_list2)
		{
			if (a_list1==null && a_list2==null)
			{
				return false;
			}

			if (a_list1==null || a_list2==null)
			{
				return true;
			}

			if (a_list1.Count!=a_list2.Count)
			{
				return true;
			}

			return a_list1.Where((a_item1,a_i) => String.CompareOrdinal(a_item1,a_list2[a_i])!=0).Any();
		}

		/// <summary>
		/// String == is ordinal and case-sensitive, so change keys must match the spelling in the
		/// field lists exactly.
		/// </summary>
		private bool IsRelevant(string a_relevantKey,IEnumerable<string> a_changedKeys)
		{
			if (a_changedKeys == null)
			{
				return false;
			}

			return a_changedKeys.Any(a_key => a_relevantKey==a_key);
		}

		/// <summary>
		/// The GUID comes from the contact URI first. Only when that is empty is the base contact's
		/// user GUID field parsed, and the parsed value is returned when parsing succeeds.
		/// </summary>
		private ATGuid GetUserGuid()
		{
			// - In ContactSearchResults user guid is in Uri (really?), but not in BaseContact.UserGuid.
			ATGuid userGuid=Contact.Uri.ToUserGuid();
			if (userGuid.IsEmptyGuid)
			{
				VDCFieldUserGuid userGuidField=Contact.BaseContact.UserGuid;
				{
					if (userGuidField!=null && !userGuidField.IsEmpty && userGuidField.Value!=null && ATGuid.TryParse(userGuidField.Value.Value,out userGuid))
					{
						return userGuid;
					}
				} // if userGuid.IsEmptyGuid
			}

			return userGuid;
		}

		/// <summary>
		/// Returns the display name of the first well-known contact found for the number. It
		/// returns null when there is no match, when the search fails or when the component is
		/// missing, and callers then format the number themselves.
		/// </summary>
		private string TryGetPhoneNumberType(ATUri a_number)
		{
			string ret=null;
			try
			{
				XPComponentContacts contacts=Contact.Root.GetComponent<XPComponentContacts>();
				if (contacts!=null)
				{
					VDCSearchResponse response=contacts.SearchWellknown(a_number);
					if (response!=null && response.State==VDCSearchState.Success && response.Contacts!=null)
					{
						VDCContact contactVD=response.Contacts.FirstOrDefault();
						if (contactVD!=null)
						{
							ret=contactVD.DisplayName.Value;
						}
					}
				}
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}
			return ret;
		}
		protected override bool HasPropertyOverride
		{
			get { return true; }
		}

		/// <summary>
		/// Whenever a non-empty batch of changes fires without Description in it, a Description
		/// change is raised as well, so listeners bound to Description update after any change.
		/// </summary>
		protected override void OnFiredPropertyChanged(Lazy<List<System.ComponentModel.PropertyChangedEventArgs>> a_changes)
		{
			if (a_changes!=null)
			{
				List<PropertyChangedEventArgs> changes=a_changes.Value;
				if (changes!=null & changes.Count>0)
				{
					bool hasDescriptionChange=changes.Any(x => x.Contains(DescriptionProperty));
					if (!hasDescriptionChange)
					{
						RaisePropertyChanged(DescriptionProperty,this,this);
					}
				}
			}

			base.OnFiredPropertyChanged(a_changes);
		}

		/// <summary>
		/// Releases the active-device observer that ObserveDeviceIfRequired created for the self
		/// contact.
		/// </summary>
		public void SmartDispose()
		{
			m_propertyObserver.SafeDispose();
		}

		public override string ToString()
		{
			return String.Format("XPContactTeamInfo({0})",Contact);
		}

		// - PRIVATE
		private readonly static IReadOnlyList<string> m_getAdvancedPresenceStateFields=new List<string>() {"us_precenseState",                          "us_telState",                                              "us_callCenterState"}.AsReadOnly();
		/// <summary>
		/// Single keys are checked directly with IsRelevant, and lists through Any over IsRelevant.
		/// A key may appear in several groups, and each match runs that group's refresher.
		/// </summary>
		private const string m_getCompanyInfoFields="us_companyText";
		private readonly static IReadOnlyList<string> m_getShortInfoFields=new List<string>() {"us_companyText",                                              "us_precense", "us_teamText", "us_telState", "us_precenseState", "us_pickupState", "us_telStateDetail", "us_callCenterState",             "us_webRTC"}.AsReadOnly();
		private readonly static IReadOnlyList<string> m_getPresenceInfoFields=new List<string>() {                                                            "us_precenseState",                             "us_presencePeriod", "us_teamText",                                        "us_callCenterState"}.AsReadOnly();
		private readonly static IReadOnlyList<string> m_getAcdInfoFields=new List<string>() {                                                                 "us_telStateDetail",                                                                                                       "us_callCenterState"}.AsReadOnly();
		/// <summary>
		/// Forwarding and call-partner data both come from the telephone detail, so one key
		/// triggers both refreshers.
		/// </summary>
		private const string m_getForwardInfoFields="us_telStateDetail";
		private const string m_getCallPartnerInfosFields=m_getForwardInfoFields;
		private const string m_getMediaStateInfoFields="us_imState";
		
		/// <summary>
		/// Created only for the self contact in ObserveDeviceIfRequired; while it is null,
		/// GetActiveDeviceName returns an empty name.
		/// </summary>
		private ATPropertyObserver m_propertyObserver;
		/// <summary>
		/// Filled by GetUserPresence on its first successful lookup and reused afterwards.
		/// </summary>
		private XPUserPresence m_userPresence;
	}
}
