/*
 * Carries a client user's identity, display name, language and admin flag as a WCF data contract.
 * UserXmpp falls back to UcUsername both in the constructor and after deserialization, because the
 * data contract serializer does not run constructors.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection {

	/// <summary>
	/// Information about a client user.
	/// </summary>
	[DataContract]
	public class ATClientUserInfo : IExtensibleDataObject {

		/// <summary>
		/// Cache for Language. It is not a data member, so after deserialization it is null and is
		/// rebuilt from LanguageName on first access.
		/// </summary>
		private CultureInfo m_language;

		public ATClientUserInfo (ATGuid a_guid, string a_ucUsername, string a_fullname, CultureInfo a_language, bool a_isAdmin = false, string a_userXmpp = null) {
			UcUsername = a_ucUsername;
			Guid = a_guid;
			Fullname = a_fullname;
			// Only the culture name is stored, and a null a_language throws here.
			LanguageName = a_language.Name;
			IsAdmin = a_isAdmin;

			UserXmpp = a_userXmpp;
			if (string.IsNullOrWhiteSpace (UserXmpp))
				UserXmpp = UcUsername;
		}

		[OnDeserialized]
		private void OnDeserialized (StreamingContext context) {
			if (string.IsNullOrWhiteSpace (UserXmpp))
				UserXmpp = UcUsername;
		}

		[DataMember]
		public ATGuid Guid { get; private set; }

		[DataMember]
		public string Fullname { get; private set; }

		[DataMember]
		public string UcUsername { get; private set; }

		[DataMember]
		public string UserXmpp { get; private set; }

		[DataMember]
		public string LanguageName { get; private set; }

		public CultureInfo Language {
			get { return m_language ?? (m_language = new CultureInfo (LanguageName)); }
		}

		[DataMember]
		public bool IsAdmin { get; private set; }

		public ExtensionDataObject ExtensionData { get; set; }
	}
}
