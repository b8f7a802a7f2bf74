/*
 * Holds an SMS integration template: confirmation flags and e-mail targets for success and
 * failure, permission to edit the sender number, an external mail server switch and a limit on
 * combined SMS. Values are serialized from private fields and auto-properties. AddChangeListener
 * registers parameter names in three groups: this class, the base template and the integration
 * template.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.Visualization;
namespace CALBEREL.Atlas.Visualization.Config.Template {
	[DataContract]
	public class CFGTemplateUMSSMS : CFGTemplateIntegration {

		[DataMember]
		private bool m_smsConfirmationOnSuccess;

		[DataMember]
		private bool m_smsConfirmationOnFail;

		[DataMember]
		private string m_smsEMailToOnSuccess;

		[DataMember]
		private string m_smsEMailToOnFail;

		[DataMember]
		private bool m_smsAllowEditSenderNumber;

		/// <summary>
		/// The default of 1 applies only to objects built here; DataContract deserialization does
		/// not run constructors, so data lacking this member yields 0.
		/// </summary>
		public CFGTemplateUMSSMS() {
			IsExternalMailServerEnabled = false;
			SmsLongSmsMaxNumberOfCombinedSMS = 1;
		}

		[DataMember]
		public bool IsExternalMailServerEnabled { get; set; }

		public bool SmsConfirmationOnSuccess {
			get {
				return m_smsConfirmationOnSuccess;
			}
			set {
				m_smsConfirmationOnSuccess = value;
			}
		}

		public bool SmsConfirmationOnFail {
			get {
				return m_smsConfirmationOnFail;
			}
			set {
				m_smsConfirmationOnFail = value;
			}
		}

		public string SmsEMailToOnSuccess {
			get {
				return m_smsEMailToOnSuccess;
			}
			set {
				m_smsEMailToOnSuccess = value;
			}
		}

		public string SmsEMailToOnFail {
			get {
				return m_smsEMailToOnFail;
			}
			set {
				m_smsEMailToOnFail = value;
			}
		}

		public bool SmsAllowEditSenderNumber {
			get {
				return m_smsAllowEditSenderNumber;
			}
			set {
				m_smsAllowEditSenderNumber = value;
			}
		}

		public const string ParamSMSConfirmationOnSuccess = "m_smsConfirmationOnSuccess";

		public const string ParamSMSConfirmationOnFail = "m_smsConfirmationOnFail";

		public const string ParamSMSEMailToOnSuccess = "m_smsEMailToOnSuccess";

		public const string ParamSMSEMailToOnFail = "m_smsEMailToOnFail";

		public const string ParamSMSAllowEditSenderNumber = "m_smsAllowEditSenderNumber";

		[DataMember]
		public int SmsLongSmsMaxNumberOfCombinedSMS { get; set; }

		/// <summary>
		/// Unlike the other SMS parameter names, which name private fields, this one names the
		/// property.
		/// </summary>
		public const string ParamSMSLongSmsMaxNumberOfCombinedSMS = "SmsLongSmsMaxNumberOfCombinedSMS";

		public void AddChangeListener() {
			// Description and name are registered under this class, not under the base group.
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateUMSSMS", new string[] { ParamDescription, ParamName, ParamSMSAllowEditSenderNumber, ParamSMSConfirmationOnFail, ParamSMSConfirmationOnSuccess, ParamSMSEMailToOnFail, ParamSMSEMailToOnSuccess, ParamSMSLongSmsMaxNumberOfCombinedSMS }));
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[] { ParamFunction }));
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateIntegration", new string[] { ParamIntegrationType }));
		}

		public override string ToString() {
			return CALBEREL.Atlas.Config.ResX.Ids_Settings_TemplateUMSSMS;
		}
	}
}
