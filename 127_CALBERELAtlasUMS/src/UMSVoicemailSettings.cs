/*
 * Describes voicemail greetings and per-user voicemail state for the UMS, marked for DataContract
 * serialization. Greetings are either personal, identified by nine fixed id strings whose leading
 * digit gives the number 1–9, or central, whose ids may be any other string of the same length.
 * Outside subclasses, instances come from the static factories. CreatePersonalAnnouncement or
 * CreateCentralAnnouncement validates the id and builds a base object, and the derived Create
 * methods copy it through the protected copy constructor before setting their DTMF fields.
 * UMSVoicemailUserSettings stores its values through ATPropertyChangedBase's AutoGet/AutoSet and
 * sets its defaults in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;

using SysA = System.Reflection;

namespace CALBEREL.Atlas.UMS
{
    #region VoicemailAnnouncement

    #region UMSVoicemailAnnouncement
    /**************************************************************************/
    /// <summary>
    /// UMS Voicemail Announcement
    /// </summary>
    [DataContract]
    public class UMSVoicemailAnnouncement
    {
        /// <summary>
        /// Ids personal greetings on UMS
        /// </summary>
        public class PersonalIds
        {
            /// <summary>
            /// IdFromNumber and NumberFromId rely on each personal id being its digit followed by
            /// "0000000-0000-0000-0000-000000000000", so Greeting_3 maps to 3 and back.
            /// </summary>
            public const string Greeting_1 = "10000000-0000-0000-0000-000000000000";
            public const string Greeting_2 = "20000000-0000-0000-0000-000000000000";
            public const string Greeting_3 = "30000000-0000-0000-0000-000000000000";
            public const string Greeting_4 = "40000000-0000-0000-0000-000000000000";
            public const string Greeting_5 = "50000000-0000-0000-0000-000000000000";
            public const string Greeting_6 = "60000000-0000-0000-0000-000000000000";
            public const string Greeting_7 = "70000000-0000-0000-0000-000000000000";
            public const string Greeting_8 = "80000000-0000-0000-0000-000000000000";
            public const string Greeting_9 = "90000000-0000-0000-0000-000000000000";

            /// <summary>
            /// Neither of these ids is in IsValidPersonalId's list, so an announcement with either
            /// id can only be created as central.
            /// </summary>
            public const string Greeting_Unknown = "00000000-0000-0000-0000-000000000000";
            public const string Greeting_Empty = "00000000-0000-0000-0000-000000000000";

            // statische Guids für Standard-Greetings 1 - 9 und unknown, z.B. for switchcommandlist.
            public static ATGuid GuidGreeting_1 = new ATGuid(PersonalIds.Greeting_1);
            /// <summary>
            /// Each field is parsed once from the matching string when PersonalIds is first used;
            /// Greeting_Empty has no ATGuid field of its own.
            /// </summary>
            public static ATGuid GuidGreeting_2 = new ATGuid(PersonalIds.Greeting_2);
            public static ATGuid GuidGreeting_3 = new ATGuid(PersonalIds.Greeting_3);
            public static ATGuid GuidGreeting_4 = new ATGuid(PersonalIds.Greeting_4);
            public static ATGuid GuidGreeting_5 = new ATGuid(PersonalIds.Greeting_5);
            public static ATGuid GuidGreeting_6 = new ATGuid(PersonalIds.Greeting_6);
            public static ATGuid GuidGreeting_7 = new ATGuid(PersonalIds.Greeting_7);
            public static ATGuid GuidGreeting_8 = new ATGuid(PersonalIds.Greeting_8);
            public static ATGuid GuidGreeting_9 = new ATGuid(PersonalIds.Greeting_9);
            public static ATGuid GuidGreeting_Unknown = new ATGuid(PersonalIds.Greeting_Unknown);
        }

        #region Ctor
        /// <summary>
        /// Checks that a_id is one of the nine personal ids before construction, so a wrong id
        /// fails with ArgumentException here. Number comes from the id's first character; for
        /// example, Greeting_7 yields 7. IsConfigured is supplied by the caller, unlike for central
        /// greetings.
        /// </summary>
        public static UMSVoicemailAnnouncement CreatePersonalAnnouncement(string a_id, string a_name, string a_description, bool a_isConfigured)
        {
            if (!IsValidPersonalId(a_id))
                throw new ArgumentException("Invalid announcement id.");
            
            var _Ret = new UMSVoicemailAnnouncement(a_id, a_name, a_description);

            _Ret.Number = Int32.Parse(a_id[0].ToString());
            _Ret.IsPersonalAnnouncement = true;
            _Ret.IsConfigured = a_isConfigured;

            return _Ret;
        }

        /// <summary>
        /// The constructor runs first, so a null, blank or wrong-length id, or a missing name or
        /// description, throws before the personal-id test. Any same-length id outside the nine
        /// personal ones is accepted, with Number 0 and IsConfigured true.
        /// </summary>
        public static UMSVoicemailAnnouncement CreateCentralAnnouncement(string a_id, string a_name, string a_description)
        {
            var _Ret = new UMSVoicemailAnnouncement(a_id, a_name, a_description);

            if (IsValidPersonalId(a_id))
                throw new ArgumentException("Invalid announcement id.");

            _Ret.Number = 0;
            _Ret.IsPersonalAnnouncement = false;
            _Ret.IsConfigured = true; // central Greetings are always configured

            return _Ret;
        }


        /// <summary>
        /// Requires a non-blank id of the same length as the PersonalIds strings, a non-empty name
        /// and a non-null description (an empty description is allowed). The fields get central
        /// defaults, which the personal factory then overwrites.
        /// </summary>
        private UMSVoicemailAnnouncement(string a_id, string a_name, string a_description)
        {
            if (String.IsNullOrWhiteSpace(a_id))
                throw new ArgumentNullException("a_id");
            if (a_id.Length != PersonalIds.Greeting_Unknown.Length)
                throw new ArgumentException("Invalid announcement id.");

            if (String.IsNullOrEmpty(a_name))
                throw new ArgumentNullException("a_name");
            if (a_description == null)
                throw new ArgumentNullException("a_description");

            this.Id = a_id;
            this.Name = a_name;
            this.Description = a_description;
            this.IsPersonalAnnouncement = false;
            this.Number = 0;
            this.IsConfigured = true;
        }

        /// <summary>
        /// Copies all six base properties from a finished announcement so that the derived Create
        /// methods can reuse the validated base; only the id length is checked again.
        /// </summary>
        protected UMSVoicemailAnnouncement(UMSVoicemailAnnouncement a_other)
        {
            if (a_other == null)
                throw new ArgumentNullException("a_other");
            if (a_other.Id.Length != PersonalIds.Greeting_Unknown.Length)
                throw new ArgumentException("Invalid announcement id.");

            this.Id = a_other.Id;
            this.Name = a_other.Name;
            this.Description = a_other.Description;
            this.IsPersonalAnnouncement = a_other.IsPersonalAnnouncement;
            this.Number = a_other.Number;
            this.IsConfigured = a_other.IsConfigured;
        }
        #endregion

        #region Id
        /// <summary>
        /// Exact, case-sensitive comparison with the nine personal ids; null or whitespace returns
        /// false without comparing.
        /// </summary>
        public static bool IsValidPersonalId(string a_id)
        {
            if (String.IsNullOrWhiteSpace(a_id)) return false;
            if (a_id == PersonalIds.Greeting_1 || 
                a_id == PersonalIds.Greeting_2 || 
                a_id == PersonalIds.Greeting_3 || 
                a_id == PersonalIds.Greeting_4 || 
                a_id == PersonalIds.Greeting_5 || 
                a_id == PersonalIds.Greeting_6 || 
                a_id == PersonalIds.Greeting_7 || 
                a_id == PersonalIds.Greeting_8 || 
                a_id == PersonalIds.Greeting_9)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the id by appending the fixed tail to the number; for example, 4 gives
        /// "40000000-0000-0000-0000-000000000000", which equals Greeting_4. Numbers outside 1–9
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public static string IdFromNumber(int a_number)
        {
            if (a_number < 1 || a_number > 9)
               throw new ArgumentOutOfRangeException("a_number");

            return a_number + "0000000-0000-0000-0000-000000000000";
        }
        /// <summary>
        /// Inverse of IdFromNumber: returns 0 for any non-personal id instead of throwing, and
        /// otherwise parses the leading digit; for example, Greeting_9 gives 9.
        /// </summary>
        public static int NumberFromId(string a_Id)
        {
            if (!IsValidPersonalId(a_Id)) return 0;

            return Int32.Parse (a_Id[0].ToString());
        }
        #endregion Id

        #region Properties
        /// <summary>
        /// Id, IsPersonalAnnouncement, Number and IsConfigured have private setters, so once a
        /// factory has built an announcement, only Name and Description can change.
        /// </summary>
        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public bool IsPersonalAnnouncement { get; private set; }

        /// <summary>
        /// 1-9 only for IsPersonalAnnouncement else 0
        /// </summary>
        [DataMember]
        public int Number { get; private set; }

        /// <summary>
        /// False only for personal announcements created with a_isConfigured false; central ones
        /// are always true.
        /// </summary>
        [DataMember]
        public bool IsConfigured { get; private set; }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        #endregion
    }
    #endregion Voicemail Announcement

    #region UMSVoicemailPersonalAnnouncement
    [DataContract]
    public class UMSVoicemailPersonalAnnouncement : UMSVoicemailAnnouncement
    {
        #region Construction
        /// <summary>
        /// Rejects null for every reference argument, then delegates id validation and Number to
        /// CreatePersonalAnnouncement, which throws ArgumentException for a non-personal id. The
        /// resulting base is copied into the derived instance before the four personal fields are
        /// set. An empty a_name passes the null check here but is rejected by the base constructor.
        /// </summary>
        public static UMSVoicemailPersonalAnnouncement Create(
            string a_id, 
            string a_name, 
            string a_description,
            bool a_isConfigured,
            string a_systemPromptLanguge,
            UMSDtmfKey a_defaultAction, 
            bool a_allowPersonalDtmf, 
            UMSDtmfKey a_dtmf1)
        {
            if (a_id == null)
                throw new ArgumentNullException("a_id");
            if (a_name == null)
                throw new ArgumentNullException("a_name");
            if (a_description == null)
                throw new ArgumentNullException("a_description");
            if (a_systemPromptLanguge == null)
                throw new ArgumentNullException("a_systemPromptLanguge");
            if (a_defaultAction == null)
                throw new ArgumentNullException("a_defaultAction");
            if (a_dtmf1 == null)
                throw new ArgumentNullException("a_dtmf1");


            UMSVoicemailAnnouncement _Base = CreatePersonalAnnouncement(a_id, a_name, a_description, a_isConfigured);
            var _Ret = new UMSVoicemailPersonalAnnouncement(_Base);
            _Ret.SystemPromptLanguge = a_systemPromptLanguge;
            _Ret.DefaultAction = a_defaultAction;
            _Ret.Dtmf1 = a_dtmf1;
            _Ret.AllowPersonalDtmf = a_allowPersonalDtmf;
            return _Ret;
        }

        /// <summary>
        /// Uses the protected copy constructor so that all base state comes from the announcement
        /// validated in Create.
        /// </summary>
        private UMSVoicemailPersonalAnnouncement(UMSVoicemailAnnouncement a_base)
            : base(a_base)
        {
        }
        #endregion

        #region Properties
        [DataMember]
        public string SystemPromptLanguge { get; set; }

        /// <summary>
        /// DefaultAction, Dtmf1 and AllowPersonalDtmf are set once in Create and then fixed by
        /// their private setters, while SystemPromptLanguge stays writable.
        /// </summary>
        [DataMember]
        public UMSDtmfKey DefaultAction { get; private set; }
        [DataMember]
        public UMSDtmfKey Dtmf1 { get; private set; }
        [DataMember]
        public bool AllowPersonalDtmf { get; private set; }
        #endregion
    }
    #endregion Personall announcement
    
    #region UMSVoicemailCentralAnnouncement
    [DataContract]
    public class UMSVoicemailCentralAnnouncement : UMSVoicemailAnnouncement
    {
        #region Construction
        /// <summary>
        /// Rejects null for every reference argument, then CreateCentralAnnouncement rejects ids
        /// that match a personal greeting. Both key lists are stored as given, so later changes to
        /// the caller's List objects show up in this announcement.
        /// </summary>
        public static UMSVoicemailCentralAnnouncement Create(
                string a_id,
                string a_name, 
                string a_description, 
                string a_text,

                UMSDtmfKey a_defaultAction,
                List<UMSDtmfKey> a_dtmfKeyListAdmin,

                bool a_allowCentralDtmfDestinations,
                List<UMSDtmfKey> a_dtmfKeyListUser,
                
                bool a_bPrompt2NameActive)
        {
            if (a_id == null)
                throw new ArgumentNullException("a_id");
            if (a_name == null)
                throw new ArgumentNullException("a_name");
            if (a_description == null)
                throw new ArgumentNullException("a_description");
            if (a_text == null)
                throw new ArgumentNullException("a_text");
            
            if (a_defaultAction == null)
                throw new ArgumentNullException("a_defaultAction");
            if (a_dtmfKeyListAdmin == null)
                throw new ArgumentNullException("a_dtmfKeyListAdmin");

            if (a_dtmfKeyListUser == null)
                throw new ArgumentNullException("a_dtmfKeyListUser");

            UMSVoicemailAnnouncement _Base = CreateCentralAnnouncement(a_id, a_name, a_description);
            var _Ret = new UMSVoicemailCentralAnnouncement(_Base);
            _Ret.Text = a_text;
            _Ret.DefaultAction = a_defaultAction;
            _Ret.DtmfKeyListAdmin = a_dtmfKeyListAdmin;
            _Ret.DtmfKeyListUser = a_dtmfKeyListUser;
            _Ret.AllowCentralDtmfDestinations = a_allowCentralDtmfDestinations;
            _Ret.Prompt2NameActive = a_bPrompt2NameActive;
            return _Ret;
        }

        /// <summary>
        /// Uses the protected copy constructor to take the base state validated by
        /// CreateCentralAnnouncement.
        /// </summary>
        private UMSVoicemailCentralAnnouncement(UMSVoicemailAnnouncement a_base)
            : base(a_base)
        {
        }
        #endregion

        #region Properties
        [DataMember]
        public string Text { get; private set; }
        [DataMember]
        public UMSDtmfKey DefaultAction { get; private set; }
        /// <summary>
        /// The getter returns the live list, so items can be added or removed even though the
        /// property cannot be reassigned from outside.
        /// </summary>
        [DataMember]
        public List<UMSDtmfKey> DtmfKeyListAdmin { get; private set; }
        [DataMember]
        public List<UMSDtmfKey> DtmfKeyListUser { get; private set; }
        [DataMember]
        public bool AllowCentralDtmfDestinations { get; private set; }

        [DataMember]
        public bool Prompt2NameActive { get; private set; }
        #endregion
    }
    #endregion Central announcement
    #endregion voicemail announcement

    #region UMSVoicemailUserSettings
    [DataContract]
    public class UMSVoicemailUserSettings : ATPropertyChangedBase
    {
        #region Properties / Fields
        /// <summary>
        /// Descriptors created with ATPropertyInfo.Create from a property lambda exist for
        /// IsPinDefinded, IsPasswordDefinded, IsNameRecorded and MailboxAccessType; PinMinLength
        /// and MailboxAccessDisplayName have none.
        /// </summary>
        public static readonly ATPropertyInfo IsPinDefindedProperty =
            ATPropertyInfo.Create<UMSVoicemailUserSettings>(c => c.IsPinDefinded, true);
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public bool IsPinDefinded
        {
            get { return AutoGet<bool>(false); }
            set { AutoSet(value); }
        }

        [DataMember]
        [ATSupportPropertyChanged(true)]
        public Int32 PinMinLength
        {
            // AutoGet is given 0 here, while the constructor assigns 6.
            get { return AutoGet<Int32>(0); }
            set { AutoSet(value); }
        }

        public static readonly ATPropertyInfo IsPasswordDefindedProperty =
            ATPropertyInfo.Create<UMSVoicemailUserSettings>(c => c.IsPasswordDefinded, true);
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public bool IsPasswordDefinded
        {
            get { return AutoGet<bool>(false); }
            set { AutoSet(value); }
        }

        public static readonly ATPropertyInfo IsNameRecordedProperty =
            ATPropertyInfo.Create<UMSVoicemailUserSettings>(c => c.IsNameRecorded, true);
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public bool IsNameRecorded
        {
            get { return AutoGet<bool>(false); }
            set { AutoSet(value); }
        }

        public static readonly ATPropertyInfo MailboxAccessTypeProperty =
            ATPropertyInfo.Create<UMSVoicemailUserSettings>(c => c.MailboxAccessType, true);
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public UMSMailAccessTypeEnum MailboxAccessType
        {
            get { return AutoGet<UMSMailAccessTypeEnum>(UMSMailAccessTypeEnum.NO_ACCESS); }
            set { AutoSet(value); }
        }
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public string MailboxAccessDisplayName
        {
            // AutoGet is given null here, while the constructor assigns String.Empty.
            get { return AutoGet<string>((string)null); }
            set { AutoSet(value); }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Assigns every property explicitly: PIN and password flags false, a PIN minimum of 6,
        /// name not recorded, no mailbox access and an empty display name.
        /// </summary>
        public UMSVoicemailUserSettings()
        {
            this.IsPinDefinded = false;
            this.PinMinLength = 6;
            this.IsPasswordDefinded = false;

            this.IsNameRecorded = false;

            this.MailboxAccessType = UMSMailAccessTypeEnum.NO_ACCESS;
            this.MailboxAccessDisplayName = String.Empty;
        }
        #endregion Construction
    }
    #endregion
}
