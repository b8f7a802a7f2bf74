/*
 * Defines the message and event shapes exchanged with an app container that hosts meeting content.
 * Message types have settable properties and share a MessageName. Event types are filled only
 * through their constructors, store their AppContainerEventType as a string, and name their JSON
 * fields through Newtonsoft attributes. Contacts are flattened into SerializedContactDto, which
 * also embeds a DataContract XML form of a conference member built from the contact. Receivers
 * therefore get both the display fields and a ready-made conference member description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;


namespace CALBEREL.XPhone.View.Classes
{
	class MeetingHelper
	{
		/// <summary>
		/// Common base of the message types, holding the MessageName that every message carries.
		/// </summary>
		public class AppContainerMessage
		{
			public MessageName MessageName { get; set; }
		}

		public class ShowContactSearchMessage : AppContainerMessage
		{
			public double X { get; set; }
			public double Y { get; set; }
			public double Width { get; set; }
			public double Height { get; set; }
		}

		public class CreateMeetingLoadedMessage : AppContainerMessage
		{
			public string MeetingId { get; set; }
		}

		public class MeetingTitleChangedMessage : AppContainerMessage
		{
			public string Title { get; set; }
		}

		public class GroupwareMeetingItemGuidMessage : AppContainerMessage
		{
			public string MeetingGuid { get; set; }
		}

		public class RequestMeetingSourceMessage : AppContainerMessage
		{
			public string MeetingGuid { get; set; }
		}

		public class ScreenSharingStartedMessage : AppContainerMessage
		{
			public string Label { get; set; }
		}

		public class ScreenSharingStoppedMessage : AppContainerMessage { }

		public class OpenContactCardMessage : AppContainerMessage
		{
			public string ContactGuid { get; set; }
			public string DistinguishedName { get; set; }
		}

		public class AppContainerEvent
		{
			/// <summary>
			/// Holds the enum member name, so renaming an AppContainerEventType member changes the
			/// eventType string that is sent; for example, ContactSelected becomes
			/// "ContactSelected".
			/// </summary>
			[JsonProperty("eventType")]
			public string EventType { get; }
			public AppContainerEvent(AppContainerEventType a_eventType)
			{
				EventType = a_eventType.ToString();
			}
		}

		/// <summary>
		/// JSON-ready snapshot of an XPContact, filled entirely in the constructor. The attributes
		/// give the camelCase field names.
		/// </summary>
		public class SerializedContactDto
		{
			[JsonProperty("contactUri")]
			public string ContactUri { get; }
			[JsonProperty("displayName")]
			public string DisplayName { get; }
			[JsonProperty("picture")]
			public string Picture { get; }
			[JsonProperty("serializedContact")]
			public string SerializedContact { get; }
			[JsonProperty("isInternalUser")]
			public bool IsInternalUser { get; }
			[JsonProperty("distinguishedName")]
			public string DistinguishedName { get; }
			[JsonProperty("eMail")]
			public string Email { get; }

			public SerializedContactDto(XPContact a_contact)
			{
				ContactUri = a_contact.Uri.Value;
				DisplayName = a_contact.DisplayName;
				SerializedContact = GetSetupConferenceMemberAsString(a_contact);
				// A contact counts as internal only when its URI is a user GUID; every other URI
				// kind counts as external.
				IsInternalUser = a_contact.Uri.Kind == ATUri.UriKind.UserGuid;
				DistinguishedName = a_contact.BaseContact.DistinguishedName.Value;
				// Takes the first of the three e-mail fields whose value is non-null. An empty
				// string is not null, so it stops the chain.
				Email = a_contact.BaseContact.EMail1.Value.Value ?? a_contact.BaseContact.EMail2.Value.Value ?? a_contact.BaseContact.EMail3.Value.Value;

				// Picture stays null when the contact has none; otherwise it holds the raw bytes
				// as a Base64 string.
				if (a_contact.Picture != null)
				{
					Picture = Convert.ToBase64String(a_contact.Picture);
				}
			}

			private string GetSetupConferenceMemberAsString(XPContact a_contact)
			{
				return Atlas.Serialisation.ATSerialisationServices.SerializeDataContractAsXml(GetSetupConferenceMember(a_contact));
			}

			/// <summary>
			/// An internal user is described only by its URI. An external contact gets valid e-mail
			/// addresses, CTI call numbers, IM address, company, display name and original DN. Any
			/// exception is logged and null is returned in its place.
			/// </summary>
			private Atlas.Telephony.Conference.ATTSetupConferenceMember GetSetupConferenceMember(XPContact a_contact)
			{
				Atlas.Telephony.Conference.ATTSetupConferenceMember setupConferenceMember;

				try
				{
					if (a_contact.Uri.Kind == ATUri.UriKind.UserGuid)
					{
						setupConferenceMember = new Atlas.Telephony.Conference.ATTSetupConferenceMember
						{
							UserId = a_contact.Uri,
							User = Atlas.Telephony.Conference.ATTSetupConferenceUser.XPhone
						};
					}
					else
					{
						// Reads every e-mail field definition from the contact and keeps only
						// entries whose URI is valid and not empty.
						var emailAddresses = VDCFields.EMailFields.Select(a_f => a_contact.BaseContact.GetData<VDCFieldEMail>(a_f.Name))
							.Where(a_f => a_f != null && ATUri.IsUriValidAndNotEmpty(a_f.Value)).Select(a_x => a_x.Value);

						// Only non-empty numbers flagged as CTI are passed to the conference
						// member.
						var callNumbers = a_contact.CallNumbers.Where(a_n => !XPCallNumber.IsNullOrEmpty(a_n) && a_n.IsCTI).Select(a_n => a_n.CallNumber);

						setupConferenceMember = new Atlas.Telephony.Conference.ATTSetupConferenceMember(null, null, Atlas.Telephony.Conference.ATTSetupConferenceUser.External, callNumbers, null, emailAddresses)
						{
							User = Atlas.Telephony.Conference.ATTSetupConferenceUser.External,
							XpXmppAddress = a_contact.BaseContact.IMAddress.GetValueOrDefault(ATUri.Empty).Value,
							Company = a_contact.BaseContact.Company.GetValueOrDefault(""),
							DisplayName = a_contact.DisplayName,
							DnReference = a_contact.BaseContact.VDirOriginalDistinguishedName
						};
					}
				}
				catch (Exception ex)
				{
					Log.Write.ERROR(ex);
					// A failed build yields null instead of an exception leaving this method.
					setupConferenceMember = null;
				}

				return setupConferenceMember;
			}
		}

		public class ContactSelectedEvent : AppContainerEvent
		{
			[JsonProperty("contact")]
			public SerializedContactDto Contact { get; }

			public ContactSelectedEvent(XPContact a_contact) : base(AppContainerEventType.ContactSelected)
			{
				Contact = new SerializedContactDto(a_contact);
			}
		}

		public class InitialAttendeesEvent : AppContainerEvent
		{
			[JsonProperty("contacts")]
			public SerializedContactDto[] Contacts { get; }

			public InitialAttendeesEvent(IEnumerable<XPContact> a_contacts) : base(AppContainerEventType.InitialAttendees)
			{
				// A null sequence leaves Contacts null rather than an empty array.
				Contacts = a_contacts?.Select(a_c => new SerializedContactDto(a_c)).ToArray();
			}
		}

		public class AuthenticationTokenReceivedEvent : AppContainerEvent
		{
			[JsonProperty("authenticationToken")]
			public string AuthenticationToken { get; }

			public AuthenticationTokenReceivedEvent(string a_authenticationToken) : base(AppContainerEventType.AuthenticationTokenReceived)
			{
				AuthenticationToken = a_authenticationToken;
			}
		}

		public class MeetingSourceReceivedEvent : AppContainerEvent
		{
			[JsonProperty("meetingSource")]
			public string MeetingSource { get; }

			public MeetingSourceReceivedEvent(string a_meetingSource) : base(AppContainerEventType.MeetingSourceReceived)
			{
				MeetingSource = a_meetingSource;
			}
		}

		public class SoftphoneGuidReceivedEvent : AppContainerEvent
		{
			[JsonProperty("softphoneGuid")]
			public string SoftphoneGuid { get; }

			public SoftphoneGuidReceivedEvent(string a_softphoneGuid) : base(AppContainerEventType.SoftphoneGuidReceived)
			{
				SoftphoneGuid = a_softphoneGuid;
			}
		}

		public class SelectedConsolidatedDeviceEvent : AppContainerEvent
		{
			[JsonProperty("audioInputDeviceLabel")]
			public string AudioInputDeviceLabel { get; }

			[JsonProperty("audioOutputDeviceLabel")]
			public string AudioOutputDeviceLabel { get; }

			public SelectedConsolidatedDeviceEvent(string a_micDeviceName, string a_speakerDeviceName) : base(AppContainerEventType.SelectedConsolidatedDevice)
			{
				this.AudioInputDeviceLabel = a_micDeviceName;
				this.AudioOutputDeviceLabel = a_speakerDeviceName;
			}
		}

		public class ActiveDeviceChanged : AppContainerEvent
		{
			public ActiveDeviceChanged() : base(AppContainerEventType.ActiveDeviceChanged)
			{ }
		}

		/// <summary>
		/// Only member names reach the output through ToString, so reordering these members does
		/// not change what is sent.
		/// </summary>
		public enum AppContainerEventType
		{
			AuthenticationTokenReceived,
			CloseMeeting,
			ContactSelected,
			ContainerInitialized,
			InitialAttendees,
			MeetingSourceReceived,
			SoftphoneGuidReceived,
			ActiveDeviceChanged,
			SelectedConsolidatedDevice,
		}

		public enum MessageName
		{
			ContainerInitialized,
			CloseContainer,
			CreateMeetingLoaded,
			MeetingTitleChanged,
			RequestAuthenticationToken,
			ShowContactSearch,
			OpenGroupwareMeetingItem,
			RequestMeetingSource,
			ScreenSharingStarted,
			ScreenSharingStopped,
			RequestSoftphoneGuid,
			OpenContactCard,
		}
	}
}
