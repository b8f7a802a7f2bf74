/*
 * Static extension helpers that connect directory contact records (VDCContact), the model's
 * XPContact wrapper and server configuration sections. The self-contact builders gather
 * configuration values into a dictionary keyed by directory attribute names, then either assign it
 * to an existing contact or wrap it in a new contact on the temporary adapter. Other helpers read
 * call numbers from fixed field names, turn IM state flags into media statuses, classify contacts
 * (temporary, person, contact-list user, call center queue) and resolve a user GUID from several
 * sources in a fixed priority. Most helpers return a neutral result for null input, but
 * IsNotifyWhenPresentAllowed throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Internal;
using CALBEREL.Atlas.VDir.Contacts.Telephony;

namespace CALBEREL.XPhone.Model.Extensions {
	/// <summary>
	/// Helper methods for XPContact 
	/// </summary>
	public static class XPContactExtensions {

		#region SelfContact

		/// <summary>
		/// Passing an existing contact updates it through AssignData(Dict, true); otherwise a new
		/// VDCContact is created on VDCAdapter.Temporary. With null configuration the dictionary
		/// stays empty, so an update assigns nothing and a new contact gets no fields at all, not
		/// even a distinguishedName.
		/// </summary>
		internal static VDCContact CreateOrUpdateSelfContact(this CCServerSectionMasterData a_configData, VDCContact a_contact = null) {
			var Dict = new Dictionary<string, object>();
			if (a_configData != null) {
				// An empty GUID is stored as a plain null value under intuserguid instead of a
				// VDCFieldUserGuid.
				if (a_configData.Guid.IsEmptyGuid) {
					Dict.Add("intuserguid", null);
				}
				else {
					Dict.Add("intuserguid", new VDCFieldUserGuid("intuserguid", null, ATUri.FromUserGuid(a_configData.Guid), true));
				}
				Dict.Add("sn", a_configData.LastName);
				Dict.Add("givenName", a_configData.FirstName);
				Dict.Add("xmppAddress", a_configData.XmppAddress);
				Dict.Add("telephoneNumber", a_configData.TelephoneNumber);
				Dict.Add("mobile", a_configData.MobileTelephoneNumber);
				Dict.Add("homePhone", a_configData.HomePhoneNumber);
				Dict.Add("telephoneNumber2", a_configData.HomeOfficeNumber);
				Dict.Add("facsimileTelephoneNumber", a_configData.FaxNumber);
				Dict.Add("mail", a_configData.Email);
				Dict.Add("department", a_configData.Department);
				Dict.Add("company", a_configData.Company);
				Dict.Add("streetAddress", a_configData.Street);
				Dict.Add("postalCode", a_configData.PostalCode);
				Dict.Add("l", a_configData.City);
				Dict.Add("co", a_configData.Country);
				Dict.Add("salutation", a_configData.Salutation);
				Dict.Add("personalTitle", a_configData.Position);
				Dict.Add("title", a_configData.Title);
				// Only a newly created contact gets a temporary distinguished name; an update
				// leaves the contact's existing name untouched.
				if (a_contact == null) {
					Dict.Add("distinguishedName", VDCAdapter.BuildTemporaryDistinguishedName());
				}
				Dict.Add("hasPhoto", a_configData.HasPhoto);
				// Without a usable photo, a null jpegPhoto entry is passed only when the contact
				// being updated already holds one; a new contact simply gets no jpegPhoto key.
				if (a_configData.HasPhoto && a_configData.Photo != null) {
					Dict.Add("jpegPhoto", VDCFieldPicture.Create(a_configData.Photo));
				}
				else if (a_contact != null && a_contact.ContainsData("jpegPhoto")) {
					Dict.Add("jpegPhoto", null);
				}
			}
			if (a_contact != null) {
				a_contact.AssignData(Dict, true);
			}
			else {
				a_contact = new VDCContact(VDCAdapter.Temporary, Dict);
			}
			return a_contact;
		}

		/// <summary>
		/// Stores only xp_voicemailnumber, using the same create-or-update pattern as the master
		/// data overload.
		/// </summary>
		internal static VDCContact CreateOrUpdateSelfContact(this CCServerSectionVoicemail a_configData, VDCContact a_contact = null, CCServerSectionClientTemplate a_customConfigData = null) {
			var Dict = new Dictionary<string, object>();
			if (a_configData != null) {
				string VoiceMailNumberE164 = a_configData.VoiceMailNumberE164;
				if (a_customConfigData != null) {
					// The client template number wins when its override flag is set or the server
					// number is null or empty. For example, server "" and template "123" gives
					// "123"; a server number with the flag false keeps the server number. If the
					// template lacks the key, the result is an empty string.
					if (a_customConfigData.GetBool("Telephony.OverrideVoiceMailNumber", false) || string.IsNullOrEmpty(VoiceMailNumberE164)) {
						VoiceMailNumberE164 = a_customConfigData.GetString("Telephony.VoiceMailNumber", string.Empty);
					}
				}
				Dict.Add("xp_voicemailnumber", new VDCFieldCallNumber("xp_voicemailnumber", VoiceMailNumberE164));
				if (a_contact == null) {
					Dict.Add("distinguishedName", VDCAdapter.BuildTemporaryDistinguishedName());
				}
			}
			if (a_contact != null) {
				a_contact.AssignData(Dict, true);
			}
			else {
				a_contact = new VDCContact(VDCAdapter.Temporary, Dict);
			}
			return a_contact;
		}

		#endregion

		#region CallNumbers

		/// <summary>
		/// Reads eight number fields in a fixed order, and the returned list keeps that order. Null
		/// or empty numbers are skipped by the Add helper, and a null contact yields an empty list.
		/// </summary>
		internal static List<XPCallNumber> GetCallNumbers(this VDCContact a_this, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default) {
			var ret = new List<XPCallNumber>();
			if (a_this != null) {
				Action<XPCallNumberType, ATTCallNumber> Add = (t, n) => {
					if (n != null && !n.IsEmpty) {
						ret.Add(new XPCallNumber(n, t, a_format));
					}
				};
				// Call center queue contacts tag every number as CallCenterQueue; other contacts
				// map each field to its own number type.
				if (a_this.IsCallCenterQueue()) {
					// CC
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("telephoneNumber").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("mobile").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("telephoneNumber2").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("homePhone").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("telephoneNumber3").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("facsimileTelephoneNumber").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("facsimileTelephoneNumber2").GetCallNumber());
					Add(XPCallNumberType.CallCenterQueue, a_this.GetData<VDCFieldCallNumber>("xp_voicemailnumber").GetCallNumber());
				}
				else {
					// Telephony etc.
					Add(XPCallNumberType.Office, a_this.GetData<VDCFieldCallNumber>("telephoneNumber").GetCallNumber());
					Add(XPCallNumberType.Mobile, a_this.GetData<VDCFieldCallNumber>("mobile").GetCallNumber());
					Add(XPCallNumberType.HomeOffice, a_this.GetData<VDCFieldCallNumber>("telephoneNumber2").GetCallNumber());
					Add(XPCallNumberType.Private, a_this.GetData<VDCFieldCallNumber>("homePhone").GetCallNumber());
					Add(XPCallNumberType.Additional1, a_this.GetData<VDCFieldCallNumber>("telephoneNumber3").GetCallNumber());
					Add(XPCallNumberType.Fax, a_this.GetData<VDCFieldCallNumber>("facsimileTelephoneNumber").GetCallNumber());
					Add(XPCallNumberType.Fax2, a_this.GetData<VDCFieldCallNumber>("facsimileTelephoneNumber2").GetCallNumber());
					Add(XPCallNumberType.Voicemail, a_this.GetData<VDCFieldCallNumber>("xp_voicemailnumber").GetCallNumber());
				}
			}
			return ret;
		}

		#endregion

		#region AdvertisedMediaSupport

		/// <summary>
		/// A null contact falls back to the default chat status from XPConversationExtensions;
		/// otherwise the result depends only on the contact's IM presence flags.
		/// </summary>
		internal static XPCMediaStatus GetMediaStatusChat(this XPContact a_contact) {
			if (a_contact == null) {
				return XPConversationExtensions.GetDefaultMediaStatus(XPCMediaType.Chat);
			}
			return a_contact.PresenceImState.GetMediaStatusChat();
		}
		/// <summary>
		/// Chat is reported as Disabled only when the Unregistered flag is set; otherwise it is
		/// Hidden, never enabled.
		/// </summary>
		internal static XPCMediaStatus GetMediaStatusChat(this IMState a_usState) {
			if (a_usState.HasFlag(IMState.Unregistered)) {
				return XPCMediaStatus.Disabled;
			}
			return XPCMediaStatus.Hidden;
		}

		/// <summary>
		/// Same null fallback as chat, but using the DesktopSharing default status.
		/// </summary>
		internal static XPCMediaStatus GetMediaStatusDesktopSharing(this XPContact a_contact) {
			if (a_contact == null) {
				return XPConversationExtensions.GetDefaultMediaStatus(XPCMediaType.DesktopSharing);
			}
			return a_contact.PresenceImState.GetMediaStatusDesktopSharing();
		}
		/// <summary>
		/// Desktop sharing is not available (Disabled) while no end-point has registered its channel.
		/// </summary>
		internal static XPCMediaStatus GetMediaStatusDesktopSharing(this IMState a_usState) {
			if (!a_usState.HasFlag(IMState.AnyDesktopSharingChannelRegistered)) {
				return XPCMediaStatus.Disabled;
			}
			return XPCMediaStatus.Hidden;
		}

		#endregion

		/// <summary>
		/// Self contacts never count as temporary, even if their adapter is. Otherwise only the
		/// VDirClient and Temporary providers count, and a null contact gives false.
		/// </summary>
		public static bool IsTemporary(this XPContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			if (a_contact.IsSelf) {
				return false;
			}
			VDCProvider Provider = a_contact.BaseContact.AdapterRef.Provider;
			if (Provider == VDCProvider.VDirClient || Provider == VDCProvider.Temporary) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same checks as IsTemporary, except that a null contact gives true.
		/// </summary>
		public static bool IsNullOrTemporary(this XPContact a_contact) {
			if (a_contact == null) {
				return true;
			}
			if (a_contact.IsSelf) {
				return false;
			}
			VDCProvider Provider = a_contact.BaseContact.AdapterRef.Provider;
			if (Provider == VDCProvider.VDirClient || Provider == VDCProvider.Temporary) {
				return true;
			}
			return false;
		}

		public static bool IsContactListUserContact(this XPContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			return a_contact.BaseContact.IsContactListUserContact();
		}
		/// <summary>
		/// Anything that is not a CLSContact, null included, is not a contact-list user contact.
		/// </summary>
		public static bool IsContactListUserContact(this VDCContact a_contact) {
			var CLSContact = a_contact as CLSContact;
			if (CLSContact == null) {
				return false;
			}
			return CLSContact.IsUserContact;
		}
		
		public static bool IsPersonContact(this XPContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			// Both the wrapper's IsPerson flag and the base contact check must hold.
			return a_contact.IsPerson && a_contact.BaseContact.IsPersonContact();
		}

		/// <summary>
		/// A non-CLSContact counts as a person. A CLSContact counts only when its ProviderInfo is
		/// empty, so a queue entry with "cc;queue" is not a person.
		/// </summary>
		public static bool IsPersonContact(this VDCContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			var CLSContact = a_contact as CLSContact;
			if (CLSContact == null) {
				return true;
			}
			return string.IsNullOrEmpty(CLSContact.ProviderInfo.GetValueOrDefault(""));
		}
		
		/// <summary>
		/// Resolves the URI with a null default and converts it, so a_default is returned whenever
		/// no source yields a user GUID.
		/// </summary>
		public static ATGuid? GetUserGuid(this XPContact a_contact, ATGuid? a_default = null, bool a_contactListOnly = false, bool a_normalUserOnly = true) {
			if (a_contact == null) {
				return a_default;
			}
			ATUri Result = a_contact.GetUserGuidUri(null, a_contactListOnly, a_normalUserOnly);
			if (Result != null) {
				return Result.ToUserGuid();
			}
			return a_default;
		}

		/// <summary>
		/// Sources are tried in order. First, a contact-list user contact returns its Id as a GUID,
		/// whatever the two flags say. Unless a_contactListOnly is set, the contact URI follows,
		/// then the contact URI parsed as a user constant XMPP address, then the base contact's
		/// XMPP address parsed the same way. The first accepted source wins.
		/// </summary>
		public static ATUri GetUserGuidUri(this XPContact a_contact, ATUri a_default = null, bool a_contactListOnly = false, bool a_normalUserOnly = true) {
			if (a_contact == null) {
				return a_default;
			}
			var CLCContact = a_contact.BaseContact as CLSContact;
			if (CLCContact != null && CLCContact.IsUserContact) {
				return ATUri.FromUserGuid(new ATGuid(CLCContact.Id));
			}
			if (!a_contactListOnly) {
				ATUri Uri = a_contact.Uri;
				if (ATUri.IsUriValidAndNotEmpty(Uri, ATUri.UriKind.UserGuid, true)) {
					// With a_normalUserOnly set, a valid user GUID URI is still rejected when it
					// is a temporary user XMPP address.
					if (!a_normalUserOnly || !ATUserCltServices.IsTemporaryUserXmpp(Uri)) {
						return a_contact.Uri;
					}
				}
				var UriTuple = ATUserCltServices.TryParseXPhoneUserConstXmpp(a_contact.Uri);
				if (UriTuple != null) {
					// The parsed tuple gives the GUID in Item1. When Item2 is true, the match is
					// accepted only if a_normalUserOnly is false.
					if (!a_normalUserOnly || !UriTuple.Value.Item2) {
						return ATUri.FromUserGuid(UriTuple.Value.Item1);
					}
				}
				UriTuple = ATUserCltServices.TryParseXPhoneUserConstXmpp(a_contact.BaseContact.XmppAddress.GetValueOrDefault());
				if (UriTuple != null) {
					if (!a_normalUserOnly || !UriTuple.Value.Item2) {
						return ATUri.FromUserGuid(UriTuple.Value.Item1);
					}
				}
			}
			return a_default;
		}

		internal static bool IsTemporaryUserXmpp(this XPContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			return ATUserCltServices.IsTemporaryUserXmpp(a_contact.BaseContact.XmppAddress.GetValueOrDefault());
		}

		/// <summary>
		/// A null sequence is a no-op. Null elements are handled by the single-contact overload's
		/// null-conditional check.
		/// </summary>
		internal static void ClearTemporaryUserXmpp(this IEnumerable<XPContact> a_contacts) {
			if (a_contacts == null) {
				return;
			}
			a_contacts.ForEach(x => x.ClearTemporaryUserXmpp());
		}
		internal static void ClearTemporaryUserXmpp(this XPContact a_contact) {
			// Reference comparison: only contacts backed by the journal adapter instance are
			// changed. A null contact, base contact or adapter compares unequal, so the method
			// returns.
			if ((object)(a_contact?.BaseContact?.AdapterRef) != (object)JournalAdapter.Instance) {
				return;
			}
			// The XPContact object stays the same; only its BaseContact is replaced by the
			// filtered clone.
			if (ATUserCltServices.IsTemporaryUserXmpp(a_contact.BaseContact.XmppAddress.GetValueOrDefault())) {
				// Make a copy of the underlying contact data, removing the "temporary" XMPP address
				a_contact.BaseContact = a_contact.BaseContact.Clone(null, name => name != "xmppAddress");
			}
		}

		/// <summary>
		/// Returns false for a null contact or an invalid or empty URI. An XMPP URI is first
		/// reduced with ToXMPPUser, then tried against the contact's own URI before the
		/// scheme-specific comparisons.
		/// </summary>
		internal static bool IsSearchMatch(this XPContact a_contact, ATUri a_uri) {
			if (a_contact == null || !ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown, true)) {
				return false;
			}
			ATUri Uri = a_uri;
			if (a_uri.Kind == ATUri.UriKind.XMPP) {
				Uri = a_uri.ToXMPPUser();
			}
			if (a_contact.UriEquals(Uri)) {
				return true;
			}
			switch (Uri.SchemeKind) {
				case ATUri.UriKind.XMPP: {
					return object.Equals(a_contact.BaseContact.XmppAddress.GetValueOrDefault(), Uri);
				}
				// Only numbers flagged IsCTI are compared, using the telephony component's
				// NumberEquals. Without that component the case breaks out and returns false.
				case ATUri.UriKind.Tel: {
					var Tel = a_contact.Root.GetComponent<XPComponentTelephony>();
					if (Tel != null) {
						return a_contact.CallNumbers.Where(x => x.IsCTI).Any(x => Tel.NumberEquals(x, Uri.Number));
					}
					break;
				}
				// Matches if any of the three e-mail fields equals the URI.
				case ATUri.UriKind.Mailto: {
					return object.Equals(a_contact.BaseContact.EMail1.GetValueOrDefault(), Uri)
						|| object.Equals(a_contact.BaseContact.EMail2.GetValueOrDefault(), Uri)
						|| object.Equals(a_contact.BaseContact.EMail3.GetValueOrDefault(), Uri);
				}
				// A blank distinguished name never matches. Otherwise the names are compared with
				// string.Equals, which is ordinal and case-sensitive.
				case ATUri.UriKind.VDir: {
					var Dn = a_contact.BaseContact.DistinguishedName.GetValueOrDefault("");
					if (string.IsNullOrWhiteSpace(Dn)) {
						break;
					}
					return string.Equals(Dn, Uri.Value);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first call number whose CallNumber equals the given number, or null when
		/// none match or the input is null or empty.
		/// </summary>
		internal static XPCallNumber MatchNumber(this XPContact a_contact, ATTCallNumber a_number) {
			if (a_contact == null || ATTCallNumber.IsNullOrEmpty(a_number)) {
				return null;
			}
			return a_contact.CallNumbers.FirstOrDefault(x => Equals(x.CallNumber, a_number));
		}
		
		/// <summary>
		/// Looks up the observer in the object's extensions. A disposed observer is reported as
		/// null, the same as an absent one or a null owner.
		/// </summary>
		public static XPContactListObserver Contact(this ATCallCenterUser a_user) {
			var Net = a_user?.Extensions.Find<XPContactListObserver>();
			if (Net != null && Net.IsDisposed) {
				return null;
			}
			return Net;
		}
		/// <summary>
		/// Supervisors and agents reach the observer through their User, so a null User also yields
		/// null.
		/// </summary>
		public static XPContactListObserver Contact(this ATCallCenterSuperVisor a_user) {
			var Net = a_user?.User?.Extensions.Find<XPContactListObserver>();
			if (Net != null && Net.IsDisposed) {
				return null;
			}
			return Net;
		}
		public static XPContactListObserver Contact(this ATCallCenterAgent a_user) {
			var Net = a_user?.User?.Extensions.Find<XPContactListObserver>();
			if (Net != null && Net.IsDisposed) {
				return null;
			}
			return Net;
		}
		public static XPContactListObserver Contact(this ATCallCenterQueue a_queue) {
			var Net = a_queue?.Extensions.Find<XPContactListObserver>();
			if (Net != null && Net.IsDisposed) {
				return null;
			}
			return Net;
		}

		/// <summary>
		/// Passing ATGuid.Empty as the default means GetUserGuid always returns a value here, so
		/// .Value does not throw. A null contact or an unresolvable one gives false.
		/// </summary>
		public static bool IsXPhoneContact(this XPContact a_contact) {
			return !a_contact.GetUserGuid(ATGuid.Empty).Value.IsEmptyGuid;
		}

		public static VDCFieldUri GetIMAddressField(this XPContact a_contact) {
			if (a_contact == null) {
				return null;
			}
			return new VDCFieldUri("imAddress", null, a_contact.IMAddress, false);
		}

		/// <summary>
		/// Reason reported through the out parameter of IsNotifyWhenPresentAllowed.
		/// </summary>
		public enum PresenceAvailability {
			Available,
			FeatureNotActivatedOnServer,
			NoSubscriptions,
			ContactTypeDoesNotSupportPresence,
		}

		/// <summary>
		/// Checks run in order: the presence feature on both workplace and license, then non-empty
		/// monitor subscriptions, then the PhonePresent flag, then a user GUID, then federation.
		/// The first failing check sets the reason. The out value is Available exactly when the
		/// method returns true.
		/// </summary>
		public static bool IsNotifyWhenPresentAllowed(this XPContact a_xpContact, XPComponentConfiguration a_config, out PresenceAvailability a_presenceAvailability) {
			if (a_xpContact == null) {
				throw new ArgumentNullException(nameof(a_xpContact));
			}
			if (a_config == null) {
				throw new ArgumentNullException(nameof(a_config));
			}
			// The "!= true" comparison treats a missing Workplace or License the same as a missing
			// feature.
			if (a_config.Workplace?.HasFeature(ATFeature.Presence) != true || a_config.License?.HasFeature(ATFeature.Presence) != true) {
				a_presenceAvailability = PresenceAvailability.FeatureNotActivatedOnServer;
				return false;
			}
			var MonitorSubscription = a_xpContact.GetMonitorSubscription(true);
			if (MonitorSubscription == null || MonitorSubscription.Length == 0) {
				a_presenceAvailability = PresenceAvailability.NoSubscriptions;
				return false;
			}
			if (!a_xpContact.PresenceFlags.HasFlag(USMPresenceState.PhonePresent)) {
				a_presenceAvailability = PresenceAvailability.ContactTypeDoesNotSupportPresence;
				return false;
			}
			// The GUID comes from the base contact's UserGuid field first and falls back to the
			// contact URI only when that result is empty.
			ATGuid UserGuid = ATGuid.Empty;
			var UserGuidField = a_xpContact.BaseContact.UserGuid;
			if (UserGuidField?.Value != null) {
				UserGuid = UserGuidField.Value.ToUserGuid();
			}
			if (UserGuid.IsEmptyGuid) {
				if (a_xpContact.Uri?.Value != null) {
					UserGuid = a_xpContact.Uri.ToUserGuid();
				}
			}
			if (!UserGuid.IsEmptyGuid) {
				a_presenceAvailability = PresenceAvailability.Available;
				return true;
			}

			// A federation user without a resolvable GUID is still allowed.
			if (a_xpContact.IsFederationUser) {
				a_presenceAvailability = PresenceAvailability.Available;
				return true;
			}

			a_presenceAvailability = PresenceAvailability.ContactTypeDoesNotSupportPresence;
			return false;
		}

		/// <summary>
		/// A queue is recognised only by ProviderInfo exactly equal to "cc;queue", compared
		/// case-sensitively. A missing ProviderInfo reads as "" and does not match.
		/// </summary>
		public static bool IsCallCenterQueue(this XPContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			return a_contact.BaseContact.ProviderInfo.GetValueOrDefault("") == "cc;queue";
		}
		public static bool IsCallCenterQueue(this VDCContact a_contact) {
			if (a_contact == null) {
				return false;
			}
			return a_contact.ProviderInfo.GetValueOrDefault("") == "cc;queue";
		}

		
		/// <summary>
		/// Identifies the group by comparing its Id with XPContactList.SelfQueuesGuid; a null group
		/// gives false.
		/// </summary>
		public static bool IsSelfQueuesGroup(this CLSGroup a_group) {
			if (a_group == null) {
				return false;
			}
			return a_group.Id == XPContactList.SelfQueuesGuid;
		}
	}
}
