/*
 * Holds the settings of a voice mail integration template as a data contract, with serialized
 * private fields behind pass-through properties and a few serialized auto-properties. The
 * constructor sets defaults and stores the caller's access-type codes, audio formats and IMAP
 * encryption modes. Some setters keep groups of flags consistent: the three SMS notification
 * options, the two receipt sources and the IMAP/MAPI pair. AccessType converts between an int code
 * and the IMAP/MAPI flags. AddChangeListener passes the parameter-name constants, together with
 * names from the base templates, to change listeners keyed by type name.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.UMS.UMSClientDefines;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    /// Only members marked DataMember are serialized: the private fields and the marked
    /// auto-properties, not the pass-through properties. DataContractSerializer does not run
    /// constructors, so the defaults set in the constructor do not apply to a deserialized
    /// instance. Such an instance keeps only the serialized values, plus type defaults for anything
    /// that was absent.
    /// </summary>
    [DataContract]
    public class CFGTemplateUMSVoiceMail : CFGTemplateIntegration
    {
        #region Template Parameter Namen

        /// <summary>
        /// Every constant in this region appears in the name list built by AddChangeListener. Most
        /// values repeat a private field name exactly, including its spelling.
        /// </summary>
        public const string ParamVoiceMailPort = "m_voiceMailPort";
        public const string ParamVoiceMailMWIOnIfNotification = "m_voiceMailMWIOnIfNotification";
        public const string ParamVoiceMailMWIOffIfRemoteRead = "m_voiceMailMWIOffIfRemoteRead";
        public const string ParamVoiceMailMWIOffIfClientRead = "m_voiceMailMWIOffIfClientRead";

        public const string ParamVoiceMailForwardingCopyOfMessage = "m_voiceMailForwardingCopyOfMessage";
        public const string ParamVoiceMailForwardingList = "m_voiceMailForwardingList";
        public const string ParamVoiceMailAllowUserToSendToOwnMailAdress = "m_voiceMailAllowUserToSendToOwnMailAdress";
        public const string ParamVoiceMailAllowUserToSendToOtherMailAdress = "m_voiceMailAllowUserToSendToOtherMailAdress";
        /// <summary>
        /// Unlike the group above, these two values have no m_ prefix and match the property names
        /// VoiceMailReceiptUserSourceNo_Receipt and VoiceMailReceiptUserSourceGenericMail.
        /// </summary>
        public const string ParamVoiceMailReceiptUserSourceNo_Receipt = "VoiceMailReceiptUserSourceNo_Receipt";
        public const string ParamVoiceMailReceiptUserSourceGenericMail = "VoiceMailReceiptUserSourceGenericMail";

        public const string ParamVoiceMailUserCanModifySMSNotification = "m_voiceMailUserCanModifySMSNotification";
        public const string ParamVoiceMailSmsNotificationOff = "m_voiceMailSmsNotificationOff";
        public const string ParamVoiceMailSmsNotificationAlways = "m_voiceMailSmsNotificationAlways";
        public const string ParamVoiceMailSmsNotificationIfMessage = "m_voiceMailSmsNotificationIfMessage";

        public const string ParamVoiceMailRemoteInquiryAllowed = "m_voiceMailRemoteInquiryAllowed";
        public const string ParamVoiceMailAllowRemoteAccessOnlyUserNumber = "m_voiceMailAllowRemoteAccessOnlyUserNumber";
        public const string ParamVoiceMailUserCanModifyDirectAccessNumber = "m_voiceMailUserCanModifyDirectAccessNumber";
        public const string ParamVoiceMailRequestPinOnDirectAccessNumber = "m_voiceMailRequestPinOnDirectAccessNumber";
        /// <summary>
        /// The value keeps the field's spelling "Connet" even though the constant is named
        /// ...ConnectToCaller. Change both together, or the name in the listener list no longer
        /// matches the field.
        /// </summary>
        public const string ParamVoiceMailAllowConnectToCaller = "m_voiceMailAllowConnetToCaller";

        /// <summary>
        /// Of the mailbox names, the first four values are property names and the last four are
        /// field names.
        /// </summary>
        public const string ParamExternalMailserverIMAP = "ExternalMailserverIMAP";
        public const string ParamExternalMailserverIMAPEncryptionMode = "ExternalMailserverIMAPEncryptionMode";
        public const string ParamExternalMailserverIMAPUsesEncryption = "ExternalMailserverIMAPUsesEncryption";
        public const string ParamExternalMailserverMAPI = "ExternalMailserverMAPI";
        public const string ParamMailboxServerAddress = "m_mailboxServerAddress";
        public const string ParamMailboxServerAddressSource = "m_mailboxServerAddressSource";
        public const string ParamMailboxServerPort = "m_mailboxServerPort";
        public const string ParamMailboxInboxFolder = "m_mailboxInboxFolder";

        public const string ParamVoiceMailAudioFormat = "m_voiceMailAudioFormat";
        public const string ParamVoiceMailAudioMaxLength = "m_voiceMailAudioMaxLength";
        /// <summary>
        /// These values match property names rather than the m_ fields that back them.
        /// </summary>
        public const string ParamVoiceMailAllowUserToChangeMailNotification = "VoiceMailAllowUserToChangeMailNotification";
        public const string ParamVoiceMailNotificationOnMail = "VoiceMailNotificationOnMail";
        public const string ParamVoiceMailNotificationOnMailNoMessage = "VoiceMailNotificationOnMailNoMessage";
        public const string ParamVoiceMailNotificationOnMailIfNoMessage = "VoiceMailNotificationOnMailIfNoMessage";
        public const string ParamVoiceMailNotificationOnMailIfTransfer = "VoiceMailNotificationOnMailIfTransfer";
        public const string ParamVoiceMailNotificationOnMailIfRecordSupressed = "VoiceMailNotificationOnMailIfRecordSupressed";

        public const string ParamVoiceMailTranscriptionEnabled = "VoiceMailTranscriptionEnabled";
        public const string ParamVoiceMailTranscriptionAgent = "VoiceMailTranscriptionAgent";
        #endregion

        /// <summary>
        /// The two int access-type fields are serialized but are written only by the constructor.
        /// AccessType compares against them, so they must be restored along with the flags for
        /// AccessType to return the right code.
        /// </summary>
        [DataMember]
        private string m_voiceMailPort;

        // m_voiceMailMWIOnIfNotification 
        [DataMember]
        private bool m_voiceMailMWIOnIfNotification;
        // m_voiceMailMWIOffIfRemoteRead
        [DataMember]
        private bool m_voiceMailMWIOffIfRemoteRead;
        // m_voiceMailMWIOffIfClientRead
        [DataMember]
        private bool m_voiceMailMWIOffIfClientRead;

        // m_voiceMailForwardingCopyOfMessage
        [DataMember]
        private bool m_voiceMailForwardingCopyOfMessage;
        // m_voiceMailForwardingList
        [DataMember]
        private string m_voiceMailForwardingList;
        // m_voiceMailAllowUserToSendToOwnMailAdress
        [DataMember]
        private bool m_voiceMailAllowUserToSendToOwnMailAdress;
        // m_voiceMailAllowUserToSendToOtherMailAdress
        [DataMember]
        private bool m_voiceMailAllowUserToSendToOtherMailAdress;
        // m_voiceMailReceiptUserSourceNo_Receipt
        [DataMember]
        private bool m_voiceMailReceiptUserSourceNo_Receipt;
        // m_voiceMailReceiptUserSourceGenericMail
        [DataMember]
        private bool m_voiceMailReceiptUserSourceGenericMail;

        // m_voiceMailUserCanModifySMSNotification
        [DataMember]
        private bool m_voiceMailUserCanModifySMSNotification;
        // m_voiceMailSmsNotificationOff
        [DataMember]
        private bool m_voiceMailSmsNotificationOff;
        // m_voiceMailSmsNotificationAlways
        [DataMember]
        private bool m_voiceMailSmsNotificationAlways;
        // m_voiceMailSmsNotificationIfMessage
        [DataMember]
        private bool m_voiceMailSmsNotificationIfMessage;

        // m_voiceMailRemoteInquiryAllowed
        [DataMember]
        private bool m_voiceMailRemoteInquiryAllowed;
        // m_voiceMailAllowRemoteAccessOnlyUserNumber
        [DataMember]
        private bool m_voiceMailAllowRemoteAccessOnlyUserNumber;
        // m_voiceMailUserCanModifyDirectAccessNumber
        [DataMember]
        private bool m_voiceMailUserCanModifyDirectAccessNumber;
        // m_voiceMailRequestPinOnDirectAccessNumber
        [DataMember]
        private bool m_voiceMailRequestPinOnDirectAccessNumber;
        // m_voiceMailAllowConnetToCaller
        [DataMember]
        private bool m_voiceMailAllowConnetToCaller;
        // m_accessTypeExternalMailserverIMAP
        [DataMember]
        private int m_accessTypeExternalMailserverIMAP;
        // m_accessTypeExternalMailserverMAPI
        [DataMember]
        private int m_accessTypeExternalMailserverMAPI;
        // m_externalMailserverIMAP
        [DataMember]
        private bool m_externalMailserverIMAP;
        // m_externalMailserverMAPI
        [DataMember]
        private bool m_externalMailserverMAPI;

        // m_mailboxServerAddressSource
        [DataMember]
        private int m_mailboxServerAddressSource;
        // m_mailboxServerAddress
        [DataMember]
        private string m_mailboxServerAddress;
        // m_mailboxServerPort 
        [DataMember]
        private string m_mailboxServerPort;
        // m_mailboxInboxFolder
        [DataMember]
        private string m_mailboxInboxFolder;

        // m_voiceMailAudioFormat
        [DataMember]
        private int m_voiceMailAudioFormat;
        // m_voiceMailAudioMaxLength
        [DataMember]
        private int m_voiceMailAudioMaxLength;
        // m_voiceMailAllowUserToChangeMailNotification
        [DataMember]
        private bool m_voiceMailAllowUserToChangeMailNotification;
        // m_voiceMailNotificationOnMail
        [DataMember]
        private bool m_voiceMailNotificationOnMail;
        // m_voiceMailNotificationOnMailNoMessage
        [DataMember]
        private bool m_voiceMailNotificationOnMailNoMessage;
        // m_voiceMailNotificationOnMailIfNoMessage
        [DataMember]
        private bool m_voiceMailNotificationOnMailIfNoMessage;

        // m_voiceMailNotificationOnMailIfRecordSupressed
        [DataMember]
        private bool m_voiceMailNotificationOnMailIfRecordSupressed;
        // m_voiceMailNotificationOnMailIfTransfer
        [DataMember]
        private bool m_voiceMailNotificationOnMailIfTransfer;

        /// <summary>
        /// Sets defaults partly through property setters, so the exclusive groups start consistent.
        /// SMS starts as Off, the receipt source as No_Receipt, and MAPI is selected rather than
        /// IMAP. The two access-type codes, the encryption mode list and the audio format list come
        /// from the caller and are stored as given.
        /// </summary>
        public CFGTemplateUMSVoiceMail(ArrayList a_availableAudioFormats, int a_accessTypeExternalMailserverIMAP,
            int a_accessTypeExternalMailserverMAPI,
            List<DictionaryEntry> a_imapEncryptionModes, IMAPEncryptionModes a_imapEncryptionMode)
        {
            // These three serialized flags start false. Nothing in this class changes them
            // afterwards; callers set them through the public setters.
            IsExternalMailServerEnabled = false;     
            IsAIStudioActivated = false;
            IsAIStudioConnected = false;

            // A null argument becomes an empty list, so after construction
            // VoiceMailAvailableAudioFormats is never null. A non-null list is stored by
            // reference, so later changes the caller makes to it show up here.
            if (a_availableAudioFormats == null)
            {
                VoiceMailAvailableAudioFormats = new ArrayList();
            }
            else
            {
                VoiceMailAvailableAudioFormats = a_availableAudioFormats;
            }

            // Setting VoiceMailSmsNotificationOff to true also clears Always and IfMessage.
            // Setting No_Receipt to true clears GenericMail. Both are already false on a new
            // object, but routing through the setters keeps the groups valid.
            VoiceMailAllowRemoteAccessOnlyUserNumber = false;
            VoiceMailNotificationOnMailNoMessage = false;
            VoiceMailSmsNotificationOff = true;
            VoiceMailReceiptUserSourceNo_Receipt = true;
            // These codes are the only reference values for AccessType. If both codes are equal,
            // the AccessType setter always selects IMAP.
            m_accessTypeExternalMailserverIMAP = a_accessTypeExternalMailserverIMAP;
            m_accessTypeExternalMailserverMAPI = a_accessTypeExternalMailserverMAPI;
            // Writing the fields directly bypasses the paired setters, so both assignments are
            // needed to keep exactly one of IMAP and MAPI true. MAPI is the starting selection.
            m_externalMailserverIMAP = false;
            m_externalMailserverMAPI = true;
            ExternalMailserverIMAPEncryptionMode = a_imapEncryptionMode;
            ExternalMailserverIMAPEncryptionModes = a_imapEncryptionModes;
            // Derived once from the mode. imapEncryptionModeDisabled gives false and any other
            // mode gives true. Setting ExternalMailserverIMAPEncryptionMode later does not
            // recompute this flag.
            ExternalMailserverIMAPUsesEncryption = ( a_imapEncryptionMode != IMAPEncryptionModes.imapEncryptionModeDisabled ) ;
            VoiceMailTranscriptionEnabled = false;
            // No transcription agent is chosen at the start, and the agent list starts empty
            // rather than null.
            VoiceMailTranscriptionAgent = ATGuid.Empty;
            _voiceMailTranscriptionAgents = new List<ATVisualListItem>();
        }

        /// <summary>
        /// Auto-properties carry their own DataMember, so they serialize directly without a backing
        /// field.
        /// </summary>
        [DataMember]
        public bool IsExternalMailServerEnabled { get; set; }

        [DataMember]
        public bool IsAIStudioActivated { get; set; }

        [DataMember]
        public bool IsAIStudioConnected { get; set; }

        /// <summary>
        /// The port is kept as a string and accepted unchecked, so any text, including null or
        /// empty, is stored as given.
        /// </summary>
        public string VoiceMailPort
        {
            get { return m_voiceMailPort; }
            set { m_voiceMailPort = value; }
        }

        public bool VoiceMailMWIOnIfNotification
        {
            get { return m_voiceMailMWIOnIfNotification; }
            set { m_voiceMailMWIOnIfNotification = value; }
        }
        public bool VoiceMailMWIOffIfRemoteRead
        {
            get { return m_voiceMailMWIOffIfRemoteRead; }
            set { m_voiceMailMWIOffIfRemoteRead = value; }
        }
        public bool VoiceMailMWIOffIfClientRead
        {
            get { return m_voiceMailMWIOffIfClientRead; }
            set { m_voiceMailMWIOffIfClientRead = value; }
        }

        public bool VoiceMailUserCanModifySmsNotification
        {
            get { return m_voiceMailUserCanModifySMSNotification; }
            set { m_voiceMailUserCanModifySMSNotification = value; }
        }
        /// <summary>
        /// Works like a radio group with VoiceMailSmsNotificationAlways and
        /// VoiceMailSmsNotificationIfMessage: a true value clears the other two. A false value
        /// clears nothing, so all three can end up false. Example: Always=true then Off=true leaves
        /// Off only; a following Off=false leaves none set.
        /// </summary>
        public bool VoiceMailSmsNotificationOff
        {
            get { return m_voiceMailSmsNotificationOff; }
            set
            {
                m_voiceMailSmsNotificationOff = value;
                if (value)
                {
                    m_voiceMailSmsNotificationAlways = false;
                    m_voiceMailSmsNotificationIfMessage = false;
                }
            }
        }
        /// <summary>
        /// Setting true clears Off and IfMessage. Setting false leaves them unchanged.
        /// </summary>
        public bool VoiceMailSmsNotificationAlways
        {
            get { return m_voiceMailSmsNotificationAlways; }
            set
            {
                m_voiceMailSmsNotificationAlways = value;
                if (value)
                {
                    m_voiceMailSmsNotificationOff = false;
                    m_voiceMailSmsNotificationIfMessage = false;
                }
            }
        }
        /// <summary>
        /// Setting true clears Off and Always. Setting false leaves them unchanged.
        /// </summary>
        public bool VoiceMailSmsNotificationIfMessage
        {
            get { return m_voiceMailSmsNotificationIfMessage; }
            set
            {
                m_voiceMailSmsNotificationIfMessage = value;
                if (value)
                {
                    m_voiceMailSmsNotificationOff = false;
                    m_voiceMailSmsNotificationAlways = false;
                }
            }
        }

        /// <summary>
        /// These remote access flags are independent of one another. No setter here enforces a
        /// combination, such as PIN only when direct access is allowed.
        /// </summary>
        public bool VoiceMailRemoteInquiryAllowed
        {
            get { return m_voiceMailRemoteInquiryAllowed; }
            set { m_voiceMailRemoteInquiryAllowed = value; }
        }
        public bool VoiceMailAllowRemoteAccessOnlyUserNumber
        {
            get { return m_voiceMailAllowRemoteAccessOnlyUserNumber; }
            set { m_voiceMailAllowRemoteAccessOnlyUserNumber = value; }
        }
        public bool VoiceMailUserCanModifyDirectAccessNumber
        {
            get { return m_voiceMailUserCanModifyDirectAccessNumber; }
            set { m_voiceMailUserCanModifyDirectAccessNumber = value; }
        }
        public bool VoiceMailRequestPinOnDirectAccessNumber
        {
            get { return m_voiceMailRequestPinOnDirectAccessNumber; }
            set { m_voiceMailRequestPinOnDirectAccessNumber = value; }
        }
        public bool VoiceMailAllowConnetToCaller
        {
            get { return m_voiceMailAllowConnetToCaller; }
            set { m_voiceMailAllowConnetToCaller = value; }
        }

        /// <summary>
        /// Reads back the stored code of whichever server type is selected. Writing compares the
        /// value with the IMAP code: a match selects IMAP and any other value, known or not,
        /// selects MAPI. Example: with IMAP code 1 and MAPI code 2, setting 7 selects MAPI and the
        /// getter then returns 2, not 7.
        /// </summary>
        public int AccessType
        {
            get
            {
                if (ExternalMailserverIMAP)
                    return m_accessTypeExternalMailserverIMAP;

                return m_accessTypeExternalMailserverMAPI;
            }
            set
            {
                // Int Equals compares by value, so this behaves like ==.
                if (value.Equals(m_accessTypeExternalMailserverIMAP))
                    ExternalMailserverIMAP = true;
                else
                    ExternalMailserverMAPI = true;
            }
        }

        /// <summary>
        /// IMAP and MAPI are kept as exact opposites: each setter writes the other flag as its
        /// negation. Setting IMAP to false therefore selects MAPI, unlike the SMS group, where
        /// false clears nothing.
        /// </summary>
        public bool ExternalMailserverIMAP
        {
            get { return m_externalMailserverIMAP; }
            set
            {
                m_externalMailserverIMAP = value;
                if (value)
                    m_externalMailserverMAPI = false;
                else
                    m_externalMailserverMAPI = true;
            }
        }
        /// <summary>
        /// Mirror of ExternalMailserverIMAP. Setting MAPI to false selects IMAP.
        /// </summary>
        public bool ExternalMailserverMAPI
        {
            get { return m_externalMailserverMAPI; }
            set
            {
                m_externalMailserverMAPI = value;
                if (value)
                    m_externalMailserverIMAP = false;
                else
                    m_externalMailserverIMAP = true;
            }
        }
        /// <summary>
        /// Mailbox address, port and inbox folder are plain strings with no validation. The address
        /// source is an int whose values are not checked here.
        /// </summary>
        public string MailboxServerAddress
        {
            get { return m_mailboxServerAddress; }
            set { m_mailboxServerAddress = value; }
        }
        public int MailboxServerAddressSource
        {
            get { return m_mailboxServerAddressSource; }
            set { m_mailboxServerAddressSource = value; }
        }
        public string MailboxServerPort
        {
            get { return m_mailboxServerPort; }
            set { m_mailboxServerPort = value; }
        }
        public string MailboxInboxFolder
        {
            get { return m_mailboxInboxFolder; }
            set { m_mailboxInboxFolder = value; }
        }

        /// <summary>
        /// Settable independently of ExternalMailserverIMAPUsesEncryption, which is derived from
        /// the mode only in the constructor.
        /// </summary>
        [DataMember]
        //UMSClientDefines.IMAPEncryptionModes
        public IMAPEncryptionModes ExternalMailserverIMAPEncryptionMode { get; set; }

        //UMSClientDefines.IMAPEncryptionModes
        [DataMember]
        public List<DictionaryEntry> ExternalMailserverIMAPEncryptionModes { get; private set; }

        /// <summary>
        /// Starts as the constructor's derived value. It is a plain auto-property afterwards, so it
        /// can disagree with the mode if either one is changed alone.
        /// </summary>
        [DataMember]
        public bool ExternalMailserverIMAPUsesEncryption { get; set; }

        /// <summary>
        /// The forwarding list is stored as one string. Its format is not parsed or checked in this
        /// class.
        /// </summary>
        public bool VoiceMailForwardingCopyOfMessage
        {
            get { return m_voiceMailForwardingCopyOfMessage; }
            set { m_voiceMailForwardingCopyOfMessage = value; }
        }
        public string VoiceMailForwardingList
        {
            get { return m_voiceMailForwardingList; }
            set { m_voiceMailForwardingList = value; }
        }
        public bool VoiceMailAllowUserToSendToOwnMailAdress
        {
            get { return m_voiceMailAllowUserToSendToOwnMailAdress; }
            set { m_voiceMailAllowUserToSendToOwnMailAdress = value; }
        }
        public bool VoiceMailAllowUserToSendToOtherMailAdress
        {
            get { return m_voiceMailAllowUserToSendToOtherMailAdress; }
            set { m_voiceMailAllowUserToSendToOtherMailAdress = value; }
        }
        /// <summary>
        /// Two-way choice with VoiceMailReceiptUserSourceGenericMail: setting either one true
        /// clears the other. Setting false clears nothing, so both can be false at once.
        /// </summary>
        public bool VoiceMailReceiptUserSourceNo_Receipt
        {
            get { return m_voiceMailReceiptUserSourceNo_Receipt; }
            set
            {
                m_voiceMailReceiptUserSourceNo_Receipt = value;
                if (value)
                {
                    m_voiceMailReceiptUserSourceGenericMail = false;
                }
            }
        }
        /// <summary>
        /// Setting true clears No_Receipt. Setting false leaves No_Receipt unchanged.
        /// </summary>
        public bool VoiceMailReceiptUserSourceGenericMail
        {
            get { return m_voiceMailReceiptUserSourceGenericMail; }
            set
            {
                m_voiceMailReceiptUserSourceGenericMail = value;
                if (value)
                {
                    m_voiceMailReceiptUserSourceNo_Receipt = false;
                }
            }
        }

        /// <summary>
        /// Never null after construction, but the private setter means its contents are whatever
        /// the constructor received. VoiceMailAudioFormat is an int that is not checked against
        /// this list.
        /// </summary>
        [DataMember]
        public ArrayList VoiceMailAvailableAudioFormats { get; private set; }
        public int VoiceMailAudioFormat
        {
            get { return m_voiceMailAudioFormat; }
            set { m_voiceMailAudioFormat = value; }
        }
        /// <summary>
        /// Stored unchecked: zero or negative values are accepted as given.
        /// </summary>
        public int VoiceMailAudioMaxLength
        {
            get { return m_voiceMailAudioMaxLength; }
            set { m_voiceMailAudioMaxLength = value; }
        }
        public bool VoiceMailAllowUserToChangeMailNotification
        {
            get { return m_voiceMailAllowUserToChangeMailNotification; }
            set { m_voiceMailAllowUserToChangeMailNotification = value; }
        }        
        /// <summary>
        /// The mail notification flags are independent. Unlike the SMS group, no setter clears
        /// another, so NoMessage and IfNoMessage can both be true.
        /// </summary>
        public bool VoiceMailNotificationOnMail
        {
            get { return m_voiceMailNotificationOnMail; }
            set { m_voiceMailNotificationOnMail = value; }
        }
        public bool VoiceMailNotificationOnMailNoMessage
        {
            get { return m_voiceMailNotificationOnMailNoMessage; }
            set { m_voiceMailNotificationOnMailNoMessage = value; }
        }

        public bool VoiceMailNotificationOnMailIfNoMessage
        {
            get { return m_voiceMailNotificationOnMailIfNoMessage; }
            set { m_voiceMailNotificationOnMailIfNoMessage = value; }
        }

        public bool VoiceMailNotificationOnMailIfTransfer
        {
            get { return m_voiceMailNotificationOnMailIfTransfer; }
            set { m_voiceMailNotificationOnMailIfTransfer = value; }
        }

        public bool VoiceMailNotificationOnMailIfRecordSupressed
        {
            get { return m_voiceMailNotificationOnMailIfRecordSupressed; }
            set { m_voiceMailNotificationOnMailIfRecordSupressed = value; }
        }

        /// <summary>
        /// Serialized directly. Turning it on does not check that VoiceMailTranscriptionAgent is
        /// set.
        /// </summary>
        [DataMember]
        public Boolean VoiceMailTranscriptionEnabled { get; set; }

        /// <summary>
        /// The constructor sets this to ATGuid.Empty. Nothing here checks that it names an entry in
        /// VoiceMailTranscriptionAgents.
        /// </summary>
        [DataMember]
        public ATGuid VoiceMailTranscriptionAgent { get; set; }

        /// <summary>
        /// Backing field for VoiceMailTranscriptionAgents. The constructor fills it, and
        /// deserialization can leave it null.
        /// </summary>
        private List<ATVisualListItem> _voiceMailTranscriptionAgents;

        [DataMember]
        public List<ATVisualListItem> VoiceMailTranscriptionAgents
        {
            // When the field is null, each read returns a fresh empty list that is not stored.
            // Items added to that returned list are lost; assign a list through the setter
            // instead.
            get { return _voiceMailTranscriptionAgents ?? new List<ATVisualListItem>(); }
            set { _voiceMailTranscriptionAgents = value; }
        }

        /// <summary>
        /// Registers three listeners, each named after a type and given parameter names. This
        /// type's listener receives every constant declared above, plus ParamDescription and
        /// ParamName. A new constant must also be added to this array to be included.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener(typeof(CFGTemplateUMSVoiceMail).Name, new[] {ParamDescription, ParamExternalMailserverIMAP,
                ParamExternalMailserverIMAPEncryptionMode, ParamExternalMailserverIMAPUsesEncryption, ParamExternalMailserverMAPI, ParamMailboxServerAddress, ParamMailboxServerAddressSource,
                ParamMailboxServerPort, ParamMailboxInboxFolder, ParamName, ParamVoiceMailAllowConnectToCaller,
                ParamVoiceMailAllowRemoteAccessOnlyUserNumber, ParamVoiceMailAllowUserToChangeMailNotification,
                ParamVoiceMailAllowUserToSendToOtherMailAdress, ParamVoiceMailAllowUserToSendToOwnMailAdress,
                ParamVoiceMailAudioFormat, ParamVoiceMailAudioMaxLength, ParamVoiceMailForwardingCopyOfMessage,
                ParamVoiceMailForwardingList, ParamVoiceMailMWIOffIfClientRead, ParamVoiceMailMWIOffIfRemoteRead,
                ParamVoiceMailMWIOnIfNotification, ParamVoiceMailNotificationOnMail, ParamVoiceMailNotificationOnMailIfNoMessage, ParamVoiceMailNotificationOnMailIfRecordSupressed, ParamVoiceMailNotificationOnMailIfTransfer, ParamVoiceMailNotificationOnMailNoMessage,
                ParamVoiceMailSmsNotificationOff, ParamVoiceMailSmsNotificationAlways, ParamVoiceMailSmsNotificationIfMessage, ParamVoiceMailPort,
                ParamVoiceMailReceiptUserSourceGenericMail, ParamVoiceMailReceiptUserSourceNo_Receipt,
                ParamVoiceMailRemoteInquiryAllowed, ParamVoiceMailRequestPinOnDirectAccessNumber, ParamVoiceMailUserCanModifyDirectAccessNumber, ParamVoiceMailUserCanModifySMSNotification, ParamVoiceMailTranscriptionEnabled, ParamVoiceMailTranscriptionAgent }));

            // The base template's function parameter is registered under CFGTemplateBase's name
            // rather than this type's.
            base.AddChangeListener(new ATVisualParamChangeListener(typeof(CFGTemplateBase).Name, new[] {ParamFunction }));

            // The integration type parameter is registered under CFGTemplateIntegration's name, so
            // it stays apart from this type's own list.
            base.AddChangeListener(new ATVisualParamChangeListener(typeof(CFGTemplateIntegration).Name, new[] {ParamIntegrationType }));
        }

        /// <summary>
        /// Returns a fixed string from ResX, so every instance shows the same text whatever its
        /// settings.
        /// </summary>
        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateUMSVoicemail;
        }
    }
}
