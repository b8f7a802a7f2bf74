/*
 * Holds a fax integration template: creation and headline options, CSID, success and failure
 * confirmations, forwarding of received faxes, cover pages, send report settings, document
 * formats, priority, dial-out prefix and signalling MSN. Each setting is a serialized private
 * field behind a property. The printer, report format and language lists come from the constructor
 * and are read back through Get methods. Two groups of setters enforce rules: the two forwarding
 * source flags exclude each other when set true, and the dial-out prefix and MSN are trimmed and
 * checked against character patterns. AddChangeListener registers parameter names in three groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UMS;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.Visualization.Config.Template {
	[DataContract]
	public class CFGTemplateUMSFax : CFGTemplateIntegration {
		[DataMember]
		private bool m_faxUserCanModifyCreation;

		[DataMember]
		private bool m_faxCreateAtClient;

		[DataMember]
		private bool m_faxUserCanModifyHeadline;

		[DataMember]
		private string m_faxUserHeadline;

		[DataMember]
		private int m_faxCSIDSource;

		[DataMember]
		private string m_faxCSID;

		[DataMember]
		private bool m_faxUserCanModifyNotification;

		[DataMember]
		private bool m_faxNotificationOnSMS;

		[DataMember]
		private bool m_faxConfirmationOnSuccess;

		[DataMember]
		private string m_faxEMailToOnSuccess;

		[DataMember]
		private bool m_faxAttachFaxCopyOnSuccess;

		[DataMember]
		private bool m_faxConfirmationOnFail;

		[DataMember]
		private string m_faxEMailToOnFail;

		[DataMember]
		private bool m_faxAttachFaxCopyOnFail;

		[DataMember]
		private bool m_faxForwardReceivedFax;

		[DataMember]
		private string m_faxForwardReceivedFaxTo;

		[DataMember]
		private bool m_faxForwardReceivedFaxSelf;

		[DataMember]
		private bool m_faxForwardReceivedFaxOther;

		[DataMember]
		private bool m_faxForwardReceivedFaxUserSourceNo_Receipt;

		[DataMember]
		private bool m_faxForwardReceivedFaxUserSourceGenericMail;

		/// <summary>
		/// The constructor does not set this, so it stays null until FaxCoverPageList is assigned
		/// or deserialization supplies it.
		/// </summary>
		[DataMember]
		private UMSFaxCoverPageCollection m_faxCoverPageList;

		/// <summary>
		/// The true default applies only to objects built with the constructor; deserialization
		/// skips field initializers, so stored data without this member reads false.
		/// </summary>
		[DataMember]
		private bool m_faxAllowChangeCoverpage = true;

		[DataMember]
		/// <summary>
		/// Activates the fax send report
		/// </summary>
		private bool m_faxSendReportActivate;

		[DataMember]
		/// <summary>
		/// The type of the fax send report
		/// </summary>
		private string m_faxSendReportType;

		[DataMember]
		/// <summary>
		/// The send report format for the first page
		/// </summary>
		private string m_faxSendReportFirstPage;

		[DataMember]
		/// <summary>
		/// The send report format for other pages
		/// </summary>
		private string m_faxSendReportOtherPage;

		[DataMember]
		/// <summary>
		/// The printer for sendreports
		/// </summary>
		private string m_faxSendReportPrinter;

		[DataMember]
		/// <summary>
		/// Adds datetime on send report
		/// </summary>
		private string m_faxSendReportDateTime;

		[DataMember]
		/// <summary>
		/// The email address
		/// </summary>
		private string m_faxSendReportEmail;

		[DataMember]
		/// <summary>
		/// The language for send report
		/// </summary>
		private string m_faxSendReportLanguage;

		/// <summary>
		/// The constructor always replaces these initial collections with its arguments, null ones
		/// included, so the empty instances created here never survive construction.
		/// </summary>
		[DataMember]
		/// <summary>
		/// The list of printers
		/// </summary>
		private ATStringCollection m_printerList = new ATStringCollection();

		[DataMember]
		/// <summary>
		/// The list of sendreport format for the first page
		/// </summary>
		private Hashtable m_firstPageReportFormatList = new Hashtable();

		[DataMember]
		/// <summary>
		/// The list of sendreport format for other pages
		/// </summary>
		private Hashtable m_otherPageReportFormatList = new Hashtable();

		[DataMember]
		/// <summary>
		/// The list of available languages
		/// </summary>
		private Dictionary<string, string> m_languages = new Dictionary<string, string>();

		/// <summary>
		/// The three document format flags are independent booleans; no setter keeps them
		/// exclusive.
		/// </summary>
		[DataMember]
		private bool m_faxDocumentTIFF;

		[DataMember]
		private bool m_faxDocumentPDF;

		[DataMember]
		private bool m_faxDocumentALL;

		[DataMember]
		private string m_defaultCoverPage;

		[DataMember]
		private int m_faxPriority;

		[DataMember]
		private string m_faxDialoutPrefix;

		[DataMember]
		private string m_faxSignallingMSN;

		#region Validators
		/// <summary>
		/// Neither pattern is anchored, so IsMatch succeeds when at least one character anywhere in
		/// the text fits: "12" and "a1" both match regexDigits, while "ab" does not.
		/// </summary>
		private static readonly Regex regexDigits = new Regex("[0-9]+", RegexOptions.Compiled);
		/// <summary>
		/// Accepts a digit, an asterisk or a hash; inside the character class the escaped asterisk
		/// is a literal.
		/// </summary>
		private static readonly Regex regexDigitsAsteriskHash = new Regex("[0-9\\*#]", RegexOptions.Compiled);
		#endregion

		/// <summary>
		/// The four collections are stored as given, not copied, so the caller and the Get methods
		/// share the same instances.
		/// </summary>
		public CFGTemplateUMSFax(ATStringCollection a_printerList, Hashtable a_firstPageReportFormatList, Hashtable a_otherPageReportFormatList, Dictionary<string, string> a_languages) {
			m_printerList = a_printerList;
			m_firstPageReportFormatList = a_firstPageReportFormatList;
			m_otherPageReportFormatList = a_otherPageReportFormatList;
			m_languages = a_languages;

			// Makes the receipt source the default; through its setter this also clears the
			// generic mail flag.
			FaxForwardReceivedFaxUserSourceNo_Receipt = true;

			IsExternalMailServerEnabled = false;

			// Null passed through the checking setters is stored as String.Empty, so a new
			// template starts with an empty prefix and MSN rather than null.
			FaxDialoutPrefix = null;
			FaxSignallingMSN = null;
		}

		/// <summary>
		/// A serialized auto-property, so it is persisted under its property name rather than an m_
		/// field name.
		/// </summary>
		[DataMember]
		public bool IsExternalMailServerEnabled { get; set; }

		public bool FaxDocumentTIFF {
			get {
				return m_faxDocumentTIFF;
			}
			set {
				m_faxDocumentTIFF = value;
			}
		}

		public bool FaxDocumentPDF {
			get {
				return m_faxDocumentPDF;
			}
			set {
				m_faxDocumentPDF = value;
			}
		}

		public bool FaxDocumentALL {
			get {
				return m_faxDocumentALL;
			}
			set {
				m_faxDocumentALL = value;
			}
		}

		public int FaxPriority {
			get {
				return m_faxPriority;
			}
			set {
				m_faxPriority = value;
			}
		}

		public bool FaxUserCanModifyCreation {
			get {
				return m_faxUserCanModifyCreation;
			}
			set {
				m_faxUserCanModifyCreation = value;
			}
		}

		public bool FaxCreateAtClient {
			get {
				return m_faxCreateAtClient;
			}
			set {
				m_faxCreateAtClient = value;
			}
		}

		public bool FaxUserCanModifyHeadline {
			get {
				return m_faxUserCanModifyHeadline;
			}
			set {
				m_faxUserCanModifyHeadline = value;
			}
		}

		public string FaxUserHeadline {
			get {
				return m_faxUserHeadline;
			}
			set {
				m_faxUserHeadline = value;
			}
		}

		public int FaxCsidSource {
			get {
				return m_faxCSIDSource;
			}
			set {
				m_faxCSIDSource = value;
			}
		}

		public string FaxCsid {
			get {
				return m_faxCSID;
			}
			set {
				m_faxCSID = value;
			}
		}

		public bool FaxUserCanModifyNotification {
			get {
				return m_faxUserCanModifyNotification;
			}
			set {
				m_faxUserCanModifyNotification = value;
			}
		}

		public bool FaxNotificationOnSms {
			get {
				return m_faxNotificationOnSMS;
			}
			set {
				m_faxNotificationOnSMS = value;
			}
		}

		/// <summary>
		/// Confirmation flags and their e-mail targets are stored independently; turning on a
		/// confirmation does not require an address here.
		/// </summary>
		public bool FaxConfirmationOnSuccess {
			get {
				return m_faxConfirmationOnSuccess;
			}
			set {
				m_faxConfirmationOnSuccess = value;
			}
		}

		public string FaxEMailToOnSuccess {
			get {
				return m_faxEMailToOnSuccess;
			}
			set {
				m_faxEMailToOnSuccess = value;
			}
		}

		public bool FaxAttachFaxCopyOnSuccess {
			get {
				return m_faxAttachFaxCopyOnSuccess;
			}
			set {
				m_faxAttachFaxCopyOnSuccess = value;
			}
		}

		public bool FaxConfirmationOnFail {
			get {
				return m_faxConfirmationOnFail;
			}
			set {
				m_faxConfirmationOnFail = value;
			}
		}

		public string FaxEMailToOnFail {
			get {
				return m_faxEMailToOnFail;
			}
			set {
				m_faxEMailToOnFail = value;
			}
		}

		public bool FaxAttachFaxCopyOnFail {
			get {
				return m_faxAttachFaxCopyOnFail;
			}
			set {
				m_faxAttachFaxCopyOnFail = value;
			}
		}

		/// <summary>
		/// The forward flag, its target text and the self and other flags are independent; only the
		/// two user source flags below affect each other.
		/// </summary>
		public bool FaxForwardReceivedFax {
			get {
				return m_faxForwardReceivedFax;
			}
			set {
				m_faxForwardReceivedFax = value;
			}
		}

		public string FaxForwardReceivedFaxTo {
			get {
				return m_faxForwardReceivedFaxTo;
			}
			set {
				m_faxForwardReceivedFaxTo = value;
			}
		}

		public bool FaxForwardReceivedFaxSelf {
			get {
				return m_faxForwardReceivedFaxSelf;
			}
			set {
				m_faxForwardReceivedFaxSelf = value;
			}
		}

		public bool FaxForwardReceivedFaxOther {
			get {
				return m_faxForwardReceivedFaxOther;
			}
			set {
				m_faxForwardReceivedFaxOther = value;
			}
		}

		/// <summary>
		/// Setting this true clears the generic mail flag, while setting it false leaves the other
		/// flag alone, so both may be false but these setters never leave both true.
		/// </summary>
		public bool FaxForwardReceivedFaxUserSourceNo_Receipt {
			get {
				return m_faxForwardReceivedFaxUserSourceNo_Receipt;
			}
			set {
				m_faxForwardReceivedFaxUserSourceNo_Receipt = value;
				if (value) {
					m_faxForwardReceivedFaxUserSourceGenericMail = false;
				}
			}
		}

		/// <summary>
		/// Mirrors the receipt setter: true clears m_faxForwardReceivedFaxUserSourceNo_Receipt
		/// directly, bypassing its setter so the two setters do not call each other.
		/// </summary>
		public bool FaxForwardReceivedFaxUserSourceGenericMail {
			get {
				return m_faxForwardReceivedFaxUserSourceGenericMail;
			}
			set {
				m_faxForwardReceivedFaxUserSourceGenericMail = value;
				if (value) {
					m_faxForwardReceivedFaxUserSourceNo_Receipt = false;
				}
			}
		}

		public bool FaxAllowChangeCoverpage {
			get {
				return m_faxAllowChangeCoverpage;
			}
			set {
				m_faxAllowChangeCoverpage = value;
			}
		}

		/// <summary>
		/// None of the send report setters check values against the printer, format or language
		/// lists; any string, null included, is stored as given.
		/// </summary>
		public bool FaxSendReportActivate {
			get {
				return m_faxSendReportActivate;
			}
			set {
				m_faxSendReportActivate = value;
			}
		}

		public string FaxSendReportType {
			get {
				return m_faxSendReportType;
			}
			set {
				m_faxSendReportType = value;
			}
		}

		public string FaxSendReportFirstPage {
			get {
				return m_faxSendReportFirstPage;
			}
			set {
				m_faxSendReportFirstPage = value;
			}
		}

		public string FaxSendReportOtherPage {
			get {
				return m_faxSendReportOtherPage;
			}
			set {
				m_faxSendReportOtherPage = value;
			}
		}

		public string FaxSendReportPrinter {
			get {
				return m_faxSendReportPrinter;
			}
			set {
				m_faxSendReportPrinter = value;
			}
		}

		public string FaxSendReportDateTime {
			get {
				return m_faxSendReportDateTime;
			}
			set {
				m_faxSendReportDateTime = value;
			}
		}

		public string FaxSendReportEmail {
			get {
				return m_faxSendReportEmail;
			}
			set {
				m_faxSendReportEmail = value;
			}
		}

		public string FaxSendReportLanguage {
			get {
				return m_faxSendReportLanguage;
			}
			set {
				m_faxSendReportLanguage = value;
			}
		}

		public string DefaultCoverPage {
			get {
				return m_defaultCoverPage;
			}
			set {
				m_defaultCoverPage = value;
			}
		}

		public UMSFaxCoverPageCollection FaxCoverPageList {
			get {
				return m_faxCoverPageList;
			}
			set {
				m_faxCoverPageList = value;
			}
		}

		/// <summary>
		/// The check runs only in the setter; deserialization writes m_faxDialoutPrefix directly.
		/// </summary>
		public String FaxDialoutPrefix {
			get {
				return m_faxDialoutPrefix;
			}
			// Null and text with no digit, asterisk or hash are stored as String.Empty; otherwise
			// the trimmed text is kept whole, so " *9 " becomes "*9" and "abc" becomes empty.
			set {
				if (value == null) {
					m_faxDialoutPrefix = String.Empty;
				}
				else {
					// Trimming happens before the match, so a value of only spaces becomes empty
					// and fails the pattern.
					value = value.Trim();
					if (regexDigitsAsteriskHash.IsMatch(value)) {
						m_faxDialoutPrefix = value;
					}
					else {
						m_faxDialoutPrefix = String.Empty;
					}
				}
			}
		}

		public String FaxSignallingMSN {
			get {
				return m_faxSignallingMSN;
			}
			// Same scheme as FaxDialoutPrefix, but only digits count: " 123 " is stored as "123",
			// while "*#" becomes String.Empty.
			set {
				if (value == null) {
					m_faxSignallingMSN = String.Empty;
				}
				else {
					value = value.Trim();
					if (regexDigits.IsMatch(value)) {
						m_faxSignallingMSN = value;
					}
					else {
						m_faxSignallingMSN = String.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Returns the stored instance itself, so changes made by the caller alter the template's
		/// list; it is null if the constructor received null.
		/// </summary>
		public ATStringCollection GetPrinterList() {
			return m_printerList;
		}

		/// <summary>
		/// Returns the same Hashtable the constructor received; nothing here constrains its key or
		/// value types.
		/// </summary>
		public Hashtable GetFirstPageReportFormatList() {
			return m_firstPageReportFormatList;
		}

		public Hashtable GetOtherPageReportFormatList() {
			return m_otherPageReportFormatList;
		}

		/// <summary>
		/// Like the other three Get methods, this exposes a serialized field that has no property.
		/// </summary>
		public Dictionary<string, string> GetLanguages() {
			return m_languages;
		}

		/// <summary>
		/// Most of these values are private field names; the two forwarding source flags, the
		/// dial-out prefix and the MSN use property names instead.
		/// </summary>
		public const string ParamFaxUserCanModifyCreation = "m_faxUserCanModifyCreation";

		public const string ParamFaxCreateAtClient = "m_faxCreateAtClient";

		public const string ParamFaxUserCanModifyHeadline = "m_faxUserCanModifyHeadline";

		public const string ParamFaxUserHeadline = "m_faxUserHeadline";

		public const string ParamFaxCSIDSource = "m_faxCSIDSource";

		public const string ParamFaxCSID = "m_faxCSID";

		public const string ParamFaxUserCanModifyNotification = "m_faxUserCanModifyNotification";

		public const string ParamFaxNotificationOnSMS = "m_faxNotificationOnSMS";

		public const string ParamFaxConfirmationOnSuccess = "m_faxConfirmationOnSuccess";

		public const string ParamFaxEMailToOnSuccess = "m_faxEMailToOnSuccess";

		public const string ParamFaxAttachFaxCopyOnSuccess = "m_faxAttachFaxCopyOnSuccess";

		public const string ParamFaxConfirmationOnFail = "m_faxConfirmationOnFail";

		public const string ParamFaxEMailToOnFail = "m_faxEMailToOnFail";

		public const string ParamFaxAttachFaxCopyOnFail = "m_faxAttachFaxCopyOnFail";

		public const string ParamFaxForwardReceivedFax = "m_faxForwardReceivedFax";

		public const string ParamFaxForwardReceivedFaxTo = "m_faxForwardReceivedFaxTo";

		public const string ParamFaxForwardReceivedFaxSelf = "m_faxForwardReceivedFaxSelf";

		public const string ParamFaxForwardReceivedFaxOther = "m_faxForwardReceivedFaxOther";

		public const string ParamFaxForwardReceivedFaxUserSourceNo_Receipt = "FaxForwardReceivedFaxUserSourceNo_Receipt";

		public const string ParamFaxForwardReceivedFaxUserSourceGenericMail = "FaxForwardReceivedFaxUserSourceGenericMail";

		public const string ParamFaxCoverPageList = "m_faxCoverPageList";

		public const string ParamFaxAllowChangeCoverpage = "m_faxAllowChangeCoverpage";

		public const string ParamFaxSendReportActivate = "m_faxSendReportActivate";

		public const string ParamFaxSendReportType = "m_faxSendReportType";

		public const string ParamFaxSendReportFirstPage = "m_faxSendReportFirstPage";

		public const string ParamFaxSendReportOtherPage = "m_faxSendReportOtherPage";

		public const string ParamFaxSendReportPrinter = "m_faxSendReportPrinter";

		public const string ParamFaxSendReportDateTime = "m_faxSendReportDateTime";

		public const string ParamFaxSendReportEmail = "m_faxSendReportEmail";

		public const string ParamFaxSendReportLanguage = "m_faxSendReportLanguage";

		public const string ParamFaxDocumentTIFF = "m_faxDocumentTIFF";

		public const string ParamFaxDocumentPDF = "m_faxDocumentPDF";

		public const string ParamFaxDocumentALL = "m_faxDocumentALL";

		public const string ParamFaxDefaultCoverPage = "m_defaultCoverPage";

		public const string ParamFaxPriority = "m_faxPriority";

		public const string ParamFaxDialoutPrefix = "FaxDialoutPrefix";

		public const string ParamFaxSignallingMSN = "FaxSignallingMSN";

		/// <summary>
		/// Registers three listeners: the fax parameters plus description and name under this
		/// class, the function under CFGTemplateBase and the integration type under
		/// CFGTemplateIntegration.
		/// </summary>
		public void AddChangeListener() {
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateUMSFax", new string[] { ParamDescription, ParamFaxAllowChangeCoverpage, ParamFaxAttachFaxCopyOnFail, ParamFaxAttachFaxCopyOnSuccess, ParamFaxConfirmationOnFail, ParamFaxConfirmationOnSuccess, ParamFaxCoverPageList, ParamFaxCreateAtClient, ParamFaxCSID, ParamFaxCSIDSource, ParamFaxDefaultCoverPage, ParamFaxDialoutPrefix, ParamFaxDocumentALL, ParamFaxDocumentPDF, ParamFaxDocumentTIFF, ParamFaxEMailToOnFail, ParamFaxEMailToOnSuccess, ParamFaxForwardReceivedFax, ParamFaxForwardReceivedFaxOther, ParamFaxForwardReceivedFaxSelf, ParamFaxForwardReceivedFaxTo, ParamFaxForwardReceivedFaxUserSourceGenericMail, ParamFaxForwardReceivedFaxUserSourceNo_Receipt, ParamFaxNotificationOnSMS, ParamFaxPriority, ParamFaxSendReportActivate, ParamFaxSendReportDateTime, ParamFaxSendReportEmail, ParamFaxSendReportFirstPage, ParamFaxSendReportLanguage, ParamFaxSendReportOtherPage, ParamFaxSendReportPrinter, ParamFaxSendReportType, ParamFaxSignallingMSN, ParamFaxUserCanModifyCreation, ParamFaxUserCanModifyHeadline, ParamFaxUserCanModifyNotification, ParamFaxUserHeadline, ParamName }));
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[] { ParamFunction }));
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateIntegration", new string[] { ParamIntegrationType }));
		}

		/// <summary>
		/// Returns the resource text for this template kind instead of the type name.
		/// </summary>
		public override string ToString() {
			return CALBEREL.Atlas.Config.ResX.Ids_Settings_TemplateUMSFax;
		}
	}
}
