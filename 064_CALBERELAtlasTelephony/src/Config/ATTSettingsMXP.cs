/*
 * Holds the mobile-client settings as a serializable ATUserSettings object under its root path.
 * Its setters normalise or clamp input so that stored values stay within fixed bounds. The
 * constructor assigns its defaults through those setters, so the null passed for ClientLanguage
 * and UCWebSmartphoneURL is stored as an empty string.
 */
using System;

namespace CALBEREL.Atlas.Telephony.Config
{
	[System.Serializable]
	[CALBEREL.Atlas.Settings.ATUserSettingsRootPathAttribute("Telephony/CFG/MXP")]
	public class ATTSettingsMXP : CALBEREL.Atlas.Settings.ATUserSettings
	{
		private string m_clientLanguage;
		private int m_keepAliveUMTS;
		private int m_keepAliveWLAN;
		private int m_popupDelay;
		private string m_ucWebSmartphoneURL;

		public ATTSettingsMXP(ATGuid a_guid) : base(a_guid)
		{
			ClientLanguage = null;
			JournalSync = ATTMXPJournalSync.JournalSyncOfADayEnabled;
			KeepAliveUMTS = 550;
			KeepAliveWLAN = 180;
			PopupDelay = 0;
			PopupMode = ATTMXPPopupMode.Popup_MXP_On_Incoming_Call;
			UCWebSmartphoneURL = null;
		}

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public string ClientLanguage
		{
			get
			{
				return this.m_clientLanguage;
			}
			set
			{
				// The value is trimmed and upper-cased before the comparison, and only DE and EN
				// are kept: " en " stores "EN", while "fr", blanks or null store an empty string.
				if ((string.IsNullOrWhiteSpace(value)) ||
					((value.Trim().ToUpper() != "DE") && (value.Trim().ToUpper() != "EN")))
					this.m_clientLanguage = string.Empty;
				else
					this.m_clientLanguage = value.Trim().ToUpper();
			}
		}

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public ATTMXPJournalSync JournalSync { get; set; }

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public int KeepAliveUMTS
		{
			get
			{
				return this.m_keepAliveUMTS;
			}
			set
			{
				// The value is clamped to 30..999: 10 stores 30 and 1200 stores 999. KeepAliveWLAN
				// below uses the same bounds, and both defaults (550 and 180) lie inside them.
				if (value < 30)
					value = 30;
				if (value > 999)
					value = 999;
				this.m_keepAliveUMTS = value;
			}
		}

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public int KeepAliveWLAN
		{
			get
			{
				return this.m_keepAliveWLAN;
			}
			set
			{
				if (value < 30)
					value = 30;
				if (value > 999)
					value = 999;
				this.m_keepAliveWLAN = value;
			}
		}

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public int PopupDelay
		{
			get
			{
				return this.m_popupDelay;
			}
			set
			{
				// The value is clamped to 0..60, so -5 stores 0 and 90 stores 60.
				if (value < 0)
					value = 0;
				if (value > 60)
					value = 60;
				this.m_popupDelay = value;
			}
		}

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public ATTMXPPopupMode PopupMode { get; set; }

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public string UCWebSmartphoneURL
		{
			get
			{
				return this.m_ucWebSmartphoneURL;
			}
			set
			{
				// Null becomes an empty string and any other value is trimmed, so after
				// construction the getter does not return null.
				if (value == null)
					this.m_ucWebSmartphoneURL = string.Empty;
				else
					this.m_ucWebSmartphoneURL = value.Trim();
			}
		}
	}
}
