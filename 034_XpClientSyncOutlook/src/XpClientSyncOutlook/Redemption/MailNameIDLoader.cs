using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using UMSMAPICalWrapper;
using Redemption64CALBEREL;

namespace XpClientSyncOutlook.Redemption
{
    /// <summary>
    /// Mail property identifiers
    /// </summary>
    public class MailNameIDLoader : RecurrencePatternConverter
    {
        /// <summary>
        /// MAPITags - PropType
        /// </summary>
        public const int PT_UNSPECIFIED = 0;
        public const int PT_NULL = 1;
        public const int PT_ERROR = 0xA;
        public const int PT_SYSTIME = 0x40;
        public const int PT_BOOLEAN = 0xB;
        public const int PT_BINARY = 0x102;
        public const int PT_SHORT = 0x2;
        public const int PT_LONG = 0x3;
        public const int PT_STRING8 = 0x1E;
        public const int PT_MV_STRING8 = 0x101e;
        public const int PT_UNICODE = 0x1F;
        public const int PT_MV_UNICODE = 0x101F;

        public static class PropType
        {
            public static bool IsError(int nTag)
            {
                // The property type sits in the low 16 bits of a tag; masking with 0xFF keeps only
                // the low byte, which is enough to tell PT_ERROR (0xA) apart but would also match
                // any type whose low byte is 0x0A.
                int nPropType = (nTag & 0xFF);
                if (PT_ERROR == nPropType)
                    return true;
                return false;
            }

        }

        /// <summary>
        /// https://blogs.msdn.microsoft.com/webdav_101/2015/06/08/outlook-category-how-to-set-and-get-outlook-category/
        /// </summary>
        private const string DefaultNameIdGuid = "{00062002-0000-0000-C000-000000000046}";

        /// <summary>
        /// https://blogs.msdn.microsoft.com/webdav_101/2015/06/08/outlook-category-how-to-set-and-get-outlook-category/
        /// </summary>
        private const string CategoryNameIdGuid = "{00020329-0000-0000-C000-000000000046}";

        private const string CALBERELConferenceNameIdGuid = "{00020329-0000-0000-C000-000000000046}";
        private const string CALBERELOriginalEntryIDNameIdGuid = "{00020329-0000-0000-C000-000000000046}";

        // self defined String8/StringUTF16 properties for UI Events module
        public static class NameID
        { 
            /// <summary>
            /// https://blogs.technet.microsoft.com/exovation/2013/07/02/namelid-to-namesid-integer-to-ascii/
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx and HEX
            ///  PidLidBusyStatus
            /// </summary>
            public const int BusyStatus = 0x8205; // 33285;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx and HEX
            ///  PidLidResponseStatus
            /// </summary>
            public const int ResponseStatus = 0x8218;  // 33304;
            /// <summary>
            /// https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidstarttime-canonical-property
            /// </summary>
            public const int StartTime = 0x820d;  // 33293;
            /// <summary>
            /// https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidendtime-canonical-property
            /// </summary>
            public const int EndTime = 0x820e;  // 33294;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidRecurring
            ///  https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidrecurring-canonical-property
            /// </summary>
            public const int RecurrenceState = 0x8216; // 33302;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidAppointmentTimeZoneDefinitionRecurring and HEX
            ///  https://msdn.microsoft.com/hu-hu/library/gg600046.aspx
            /// </summary>
            public const int RecurrenceStateTimeZone = 0x8260; // 33376; // 0x8260
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx and HEX
            ///  PidLidIsRecurring
            ///  Indicates whether this appointment is the first instance of a recurring series that has at least one other instance.
            /// </summary>
            public const int IsRecurring = 0x8223;  // 33315;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx and HEX
            ///  PidLidAppointmentStateFlags
            /// </summary>
            public const int AppointmentStateFlags = 0x8217; // 33303;
            /// <summary>
            /// https://interoperability.blob.core.windows.net/files/MS-OXOCAL/[MS-OXOCAL].pdf
            /// 4.1 Appointment and Meeting Object Copy Properties 
            /// </summary>
            public const int AppointmentAuxiliaryFlags = 0x8207; // 33287;
            /// <summary>
            /// PidLidLocation
            /// </summary>
            public const int Location = 0x8208; // 33288;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx and HEX
            ///  PidLidAppointmentDuration
            /// </summary>
            public const int AppointmentDuration = 0x8213; // 33299;
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidAppointmentSubType
            /// </summary>
            public const int AppointmentSubType = 0x8215; // 33301;
            public const int AppointmentTimeZoneDefinitionRecurring = 0x8260; // PidLidAppointmentTimeZoneDefinitionRecurring
            public const int AppointmentTimeZoneDefinitionStartDisplay = 0x825E; // PidLidAppointmentTimeZoneDefinitionStartDisplay
            public const int AppointmentTimeZoneDefinitionEndDisplay = 0x825F; // PidLidAppointmentTimeZoneDefinitionEndDisplay
            public const int ATZDR = 0x8260; // 33376; // Not official named id
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidExceptionReplaceTime
            /// </summary>
            public const int ExceptionReplaceTime = 0x8228; // 33320; // PidLidExceptionReplaceTime
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidExceptionalAttendees
            /// </summary>
            public const int FExceptionalAttendees = 0x822B; // 33323; // PidLidExceptionalAttendees
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidExceptionalBody
            /// </summary>
            public const int FExceptionalBody = 0x8206;  // 33286; // PidLidExceptionalBody
            /// <summary>
            /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
            ///  PidLidFInvited
            /// </summary>
            public const int FInvited = 0x8229; // 33321; // PidLidFInvited

            /// <summary>
            /// Category propID: https://blogs.msdn.microsoft.com/webdav_101/2015/06/08/outlook-category-how-to-set-and-get-outlook-category/
            /// </summary>
            public const string CategorySID = "Keywords";

            /// <summary>
            /// Getting the meeting ID for the conference
            /// </summary>
            public const string CALBERELConferenceGuid = "x-c4bconferenceguid";

            /// <summary>
            /// Identifies the client that sent the invitation for the conference
            /// </summary>
            public const string CALBERELConferenceOwnerGuid = "x-c4bconferenceownerguid";

            /// <summary>
            /// Original entry ID when the entry is moved to a different folder
            /// </summary>
            public const string CALBERELOriginalEntryID = "x-c4boriginalentryid";

            /// <summary>
            /// Web Addin custom properties blob (e.g. {"cc2invite":"true"})
            /// </summary>
            public const string WebAddinCustomProps = "cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890";

            /// <summary>
            /// Error flag
            /// </summary>
            public const string CALBERELProduceError = "x-c4bproduceerror";
        }

        // MAPITags: outlook PropID
        /// <summary>
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        /// </summary>
        protected List<int> m_nameIdList;

        protected int _propStartTime;
        protected int _propEndTime;
        protected int _propBusyStatus;
        protected int _propResponseStatus;
        protected int _propLocation;
        protected int _propDuration;
        protected int _propIsRecurring;
        protected int _propRecurrencePattern;
        protected int _propRecurrenceTimeZone;
        protected int _propAppointmentSubType;
        protected int _propAppointmentStateFlags;
        protected int _propAppointmentAuxiliaryFlags;
        protected int _propCategory;
        protected int _propCALBERELConferenceGuid;
        protected int _propCALBERELConferenceOwnerGuid;
        protected int _propCALBERELOriginalEntryId;
        protected int _propWebAddinCustomProps;
        private int _propCALBERELProduceError;

        /// <summary>
        /// Array of needed MAPITags
        /// Needed in GetTagsForOpenEntry(), when non-name-id tags are needed.
        /// </summary>
        protected static readonly MAPITags[] ALL_REQUIRED_NONNAMED_CALENDAR_TAGS = new MAPITags[]
        {
            MAPITags.PR_LONGTERM_ENTRYID_FROM_TABLE,
            MAPITags.PR_ENTRYID,
            MAPITags.PR_SUBJECT,
            MAPITags.PR_INSTANCE_KEY,
            MAPITags.PR_MESSAGE_CLASS, // "IPM.Appointment"
            MAPITags.PR_Sensitivity,
            MAPITags.PR_FtCn,
            MAPITags.PR_SENT_REPRESENTING_NAME,
            MAPITags.PR_SENT_REPRESENTING_EMAIL_ADDRESS,
            MAPITags.PR_HASATTACH
        };


        /// <summary>
        /// PropID
        /// </summary>
        public static bool IsError(object value)
        {
            // Only a boxed uint or int equal to ErrorNotFound (0x8004010F) counts; other MAPI
            // error codes and other boxed types are not treated as errors.
            if (value == null)
                return false;
            if (value is uint nValUInt)
            {
                if (ErrorNotFound == nValUInt)
                    return true;
            }
            else if (value is int nValInt)
            {
                // Stored as a signed int the code is negative, so it is cast to uint before
                // comparing, e.g. -2147221233 becomes 0x8004010F.
                if (ErrorNotFound == (uint)nValInt)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        /// https://msdn.microsoft.com/en-us/library/cc765956.aspx
        /// SensitivityNone 0        No sensitivity required. The meeting is not private.  
        /// SensitivityPrivate 2     A meeting cannot be created as private; only existing meetings published as private through replication retain this sensitivity. 
        /// </summary>
        public const int OutlookSensitivityPrivate = 2;       // OlSensitivity.olPrivate;

        /// <summary>
        /// GetIDsFromNames : folderItems.GetIDsFromNames
        /// </summary>
        public const uint ErrorNotFound = 0x8004010F;  // MAPI.CONST

        /// <summary>
        /// Returns an Object of type byte(), or Nothing in this context
        /// </summary>
        public static byte[] ObjectArrayToByteArray(Object[] obj)
        {
            // Null and empty input both give null, so callers cannot tell an empty binary value
            // from a missing one.
            if (obj == null)
                return null;
            if (obj.Count() < 1)
                return null;

            try
            {
                var byteList = new List<byte>();
                // Each element is unboxed as byte; any element of another boxed type throws, and
                // the whole conversion returns null.
                foreach (byte oneByte in obj)
                    byteList.Add(oneByte);
                return byteList.ToArray();
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return null;
        }

        /// <summary>
        /// Returns an Object of type byte(), or Nothing in this context
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;
            // byte[] is returned as is, not copied; object[] is unboxed element by element; any
            // other type gives null.
            if (obj is byte[])      // byte[]
                return (byte[])obj;
            else if (obj is object[])        // object[]
                return ObjectArrayToByteArray(obj as object[]);
            else
                return null;
        }


        public static char[] ObjectToCharArray(Object[] obj)
        {
            if (obj == null)
                return null;
            if (obj.Count() < 1)
                return null;

            try
            {
                var charList = new List<Char>();
                foreach (object oneChar in obj)
                {
                    // Each element must be a boxed byte and maps to the char of the same code,
                    // e.g. 65 becomes 'A'; other types throw and the result is null.
                    var c1 = (Char)((byte)oneChar);
                    charList.Add(c1);
                }
                var a1 = new String(charList.ToArray());
                return charList.ToArray();
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return null;
        }


        /// <summary>
        /// Gets the start time limitation.
        /// </summary>
        /// <returns>The start time limitation.</returns>
        public static DateTime GetUtcNowNormalized()
        {
            // Minutes, seconds and ticks are dropped, so 10:47:12 UTC becomes 10:00:00 UTC with
            // Kind left Unspecified.
            DateTime datetimeNow = DateTime.UtcNow;
            return new DateTime(datetimeNow.Year, datetimeNow.Month, datetimeNow.Day, datetimeNow.Hour, 0, 0);
        }

        /// <summary>
        /// NameIdList
        /// </summary>
        protected bool GetNameIds(RDOFolder2 calendarFolder)
        {
            try
            {
                // GetIDsFromNames returns the property id already in the high word; OR-ing in the
                // type builds the full tag, e.g. an id of 0x80010000 with PT_SYSTIME becomes
                // 0x80010040.
                _propStartTime = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.StartTime);
                // PT_SYSTIME = 0x40
                _propStartTime = _propStartTime | PT_SYSTIME;

                _propEndTime = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.EndTime);
                // PT_SYSTIME = 0x40
                _propEndTime = _propEndTime | PT_SYSTIME;

                // The values read later are looked up by the full tag, so the type OR-ed in here
                // must match the stored type or the dictionary lookup misses.
                _propBusyStatus = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.BusyStatus);
                _propBusyStatus = _propBusyStatus | PT_LONG;

                _propResponseStatus = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.ResponseStatus);
                _propResponseStatus = _propResponseStatus | PT_LONG;

                _propLocation = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.Location);
                _propLocation = _propLocation | PT_UNICODE;

                _propDuration = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.AppointmentDuration);
                _propDuration = _propDuration | PT_LONG;

                _propIsRecurring = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.IsRecurring);
                _propIsRecurring = _propIsRecurring | PT_BOOLEAN;

                _propRecurrencePattern = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.RecurrenceState);
                _propRecurrencePattern = _propRecurrencePattern | PT_BINARY;

                // ATZDR has the same value as RecurrenceStateTimeZone and
                // AppointmentTimeZoneDefinitionRecurring (0x8260), so any of the three resolves
                // the same named property.
                _propRecurrenceTimeZone = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.ATZDR);
                _propRecurrenceTimeZone = _propRecurrenceTimeZone | PT_BINARY;

                // AppointmentSubType is tagged as PT_BOOLEAN, so AppointmentSubTypeValue reads it
                // as a bool.
                _propAppointmentSubType = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.AppointmentSubType);
                _propAppointmentSubType = _propAppointmentSubType | PT_BOOLEAN;

                _propAppointmentStateFlags = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.AppointmentStateFlags);
                _propAppointmentStateFlags = _propAppointmentStateFlags | PT_LONG;

                _propAppointmentAuxiliaryFlags = calendarFolder.GetIDsFromNames(DefaultNameIdGuid, NameID.AppointmentAuxiliaryFlags);
                _propAppointmentAuxiliaryFlags = _propAppointmentAuxiliaryFlags | PT_LONG;

                // Categories are looked up by string name under CategoryNameIdGuid and tagged as a
                // multi-valued string8, and CategoryValue later joins the values into a single
                // string.
                _propCategory = calendarFolder.GetIDsFromNames(CategoryNameIdGuid, NameID.CategorySID);
                _propCategory = _propCategory | PT_MV_STRING8;

                // The conference, owner, original entry id and Web Addin properties all use the
                // same GUID as CategoryNameIdGuid and are told apart only by their string names.
                _propCALBERELConferenceGuid = calendarFolder.GetIDsFromNames(CALBERELConferenceNameIdGuid, NameID.CALBERELConferenceGuid);
                _propCALBERELConferenceGuid = _propCALBERELConferenceGuid | PT_STRING8;

                _propCALBERELConferenceOwnerGuid = calendarFolder.GetIDsFromNames(CALBERELConferenceNameIdGuid, NameID.CALBERELConferenceOwnerGuid);
                _propCALBERELConferenceOwnerGuid = _propCALBERELConferenceOwnerGuid | PT_STRING8;

                _propCALBERELOriginalEntryId = calendarFolder.GetIDsFromNames(CALBERELOriginalEntryIDNameIdGuid, NameID.CALBERELOriginalEntryID);
                _propCALBERELOriginalEntryId = _propCALBERELOriginalEntryId | PT_BINARY;

                _propWebAddinCustomProps = calendarFolder.GetIDsFromNames(CALBERELConferenceNameIdGuid, NameID.WebAddinCustomProps);
                _propWebAddinCustomProps = _propWebAddinCustomProps | PT_STRING8;

                // Every id is resolved or the whole call fails; an exception part way leaves the
                // earlier fields set and the later ones still zero.
                return true;       // !! valid
            }
            catch (Exception e)
            {
                // On failure false is returned and any field not yet set stays zero, which
                // TryGetProp treats as "not requested".
                Logger.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// Canonical Property (PropID): PidLidStartTime  
        /// https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidstarttime-canonical-property
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        ///	Description	Type	Status	Set By
        ///   Start time	  PT_SYSTIME format	1 (Required)  	Client expects both start and end time to be set
        /// PID.DEFAULT = 33293 = 0x820D
        /// + PT_SYSTIME = 0x40
        /// </summary>
        public int PropertyStartTime
        {
            get { return _propStartTime; }
        }

        /// <summary>
        /// Canonical Property (PropID): PidLidEndTime  
        /// https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidendtime-canonical-property
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        ///	Description	Type	Status	Set By
        ///   End time	  PT_SYSTIME format	1 (Required)	Client expects both start and end time to be set
        /// PID.DEFAULT = 33294 = 0x820E
        /// + PT_SYSTIME = 0x40
        /// </summary>
        public int PropertyEndTime
        {
            get { return _propEndTime; }
        }

        /// <summary>
        /// Canonical Property (PropID): PidLidBusyStatus  
        /// https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidlidbusystatus-canonical-property
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        ///   Description	Type	Status	Set By
        ///   Free/busy display status	PT_LONG	1 (Required)	Client displays the stored value
        /// https://msdn.microsoft.com/en-us/library/cc842189.aspx
        /// PID.DEFAULT = 33285 = 0x8205
        /// + PT_LONG = 3
        /// Attention: this is PID in "0x8000xxxx" format, NOT DEFAULT PID value = 0x8205!!!!
        /// </summary>
        public int PropertyBusyStatus
        {
            get { return _propBusyStatus; }
        }

        /// <summary>
        /// Canonical Property (PropID): PidLidResponseStatus  
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        ///   Description	Type	Status	Set By
        ///   Response status	PT_LONG	1 (Required)	Client displays the stored value in the user interface
        /// PID.DEFAULT = 33304 = 0x8218
        /// + PT_LONG = 3 
        /// Attention: this is PID in "0x8000xxxx" format, NOT DEFAULT PID value = 0x8218!!!!
        /// </summary>
        public int PropertyResponseStatus
        {
            get { return _propResponseStatus; }
        }

        /// <summary>
        /// PID.DEFAULT = 0x8208 = 33288 = PidLidLocation
        /// + PT_UNICODE = 0x1F
        /// </summary>
        public int PropertyLocation
        {
            get { return _propLocation; }
        }

        /// <summary>
        /// PID.DEFAULT = 0x8213 = 33299 = PidLidAppointmentDuration
        /// + PT_LONG = 3;
        /// </summary>
        public int PropertyDuration
        {
            get { return _propDuration; }
        }


        /// <summary>
        /// PID.DEFAULT = 0x8223 = 33315 = PidLidIsRecurring
        /// + PT_BOOLEAN = 0x0B
        /// </summary>
        public int PropertyIsRecurring
        {
            get { return _propIsRecurring; }
        }

        /// <summary>
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx HEX
        /// PID.DEFAULT = 0x8216 = 33302
        /// + PT_BINARY = 0x0102
        /// </summary>
        public int PropertyRecurrencePattern
        {
            get { return _propRecurrencePattern; }
        }

        /// <summary>
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx PidLidAppointmentTimeZoneDefinitionRecurring HEX
        /// https://msdn.microsoft.com/hu-hu/library/gg600046.aspx
        /// PID.DEFAULT = 0x8260 = 33376
        /// + PT_BINARY = 0x0102
        /// Attention: this is PID in "0x8000xxxx" format, NOT DEFAULT PID value = 0x8260!!!!
        /// </summary>
        public int PropertyRecurrenceTimeZone
        {
            get { return _propRecurrenceTimeZone; }
        }

        /// <summary>
        /// PID.DEFAULT = 0x8215 = 33301
        /// + PT_BOOLEAN = 0x0B
        /// </summary>
        public int PropertyAppointmentSubType
        {
            get { return _propAppointmentSubType; }
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxocal/eada78db-23fa-492b-942c-154c0ddfc32a
        /// Use PidLidAppointmentStateFlags to set an appointment object as a meeting, so it is available to other clients.
        /// PID.DEFAULT = 0x8217 = 33303
        /// + PT_LONG = 0x0003
        /// </summary>
        public int PropertyAppointmentStateFlags
        {
            get { return _propAppointmentStateFlags; }
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxocal/eada78db-23fa-492b-942c-154c0ddfc32a
        /// https://msdn.microsoft.com/en-us/library/cc842012.aspx
        /// PID.DEFAULT = 0x8207 = 33287
        /// + PT_LONG = 0x0003
        /// </summary>
        public int PropertyAppointmentAuxiliaryFlags
        {
            get { return _propAppointmentAuxiliaryFlags; }
        }

        /// <summary>
        /// Category pid 
        /// https://blogs.msdn.microsoft.com/webdav_101/2015/06/08/outlook-category-how-to-set-and-get-outlook-category/
        /// </summary>
        public int PropertyCategory
        {
            get { return _propCategory; }
        }

        /// <summary>
        /// Getting the meeting ID for the conference
        /// </summary>
        public int PropertyCALBERELConferenceGuid
        {
            get { return _propCALBERELConferenceGuid; }
        }

        /// <summary>
        /// Identifies the client that sent the invitation for the conference
        /// </summary>
        public int PropertyCALBERELConferenceOwnerGuid
        {
            get { return _propCALBERELConferenceOwnerGuid; }
        }

        /// <summary>
        /// Original entry ID when the entry is moved to a different folder
        /// </summary>
        public int PropertyCALBERELOriginalEntryId
        {
            get { return _propCALBERELOriginalEntryId; }
        }

        /// <summary>
        /// Web Addin custom properties blob
        /// </summary>
        public int PropertyWebAddinCustomProps
        {
            get { return _propWebAddinCustomProps; }
        }

        protected bool GetNameIdsIfNecessary(RDOFolder2 calendarFolder)
        {
            // A non-zero start time tag is taken as proof that all ids were loaded; the ids are
            // resolved once per instance and the folder passed on later calls is ignored.
            if (_propStartTime != 0)
                return true;
            else
                return GetNameIds(calendarFolder);
        }

        /// <summary>
        /// Same check as GetNameIdsIfNecessary, exposed publicly; a repeat call with another folder
        /// returns the ids resolved for the first one.
        /// </summary>
        public bool Load(RDOFolder2 calendarFolder)
        {
            if (_propStartTime != 0)           // NameID not null             
                return true;
            else
                return GetNameIds(calendarFolder);      // PropId not null
        }

        /// <summary>
        /// Get Property
        /// </summary>
        protected static T GetProp<T>(Dictionary<int, object> props, int nPropIdx, out bool errorNotFound)
        {
            // errorNotFound is set only when the stored value is the MAPI not-found code, not when
            // the tag is absent from the dictionary; an absent tag returns default(T) with the
            // flag false.
            errorNotFound = false;

            if (props == null)
                return default(T);

            try
            {
                object val;
                if (props.TryGetValue(nPropIdx, out val))
                {
                    // Tables return an error code in place of a missing value, so that code must
                    // be caught before the cast below or it would be read as an int.
                    if (IsError(val))
                    {
                        errorNotFound = true;
                        return default(T);
                    }
                    // An exact unboxing cast: a boxed value of another type, such as an int read
                    // as bool, throws here and ends in the warning and default(T) below.
                    return (T)val;
                }
                return default(T);
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return default(T);
        }

        /// <summary>
        /// Optional value, if null request, or not found.
        /// </summary>
        protected static T TryGetProp<T>(Dictionary<int, object> props, int nPropIdx, T propNotFoundValue)
        {
            // A zero tag means the id was never resolved; the fallback is returned without
            // touching the dictionary.
            if (nPropIdx == 0)
                return propNotFoundValue;

            bool errorNotFound;
            T val = GetProp<T>(props, nPropIdx, out errorNotFound);
            // Only the not-found error falls back to propNotFoundValue; an absent key or failed
            // cast yields default(T) instead, which differs when the fallback is not the default.
            if (errorNotFound)
                return propNotFoundValue;

            return val;
        }

        /// <summary>
        /// Get Property from Dictionary
        /// </summary>
        protected static object GetProp(Dictionary<int, object> a_mapiTags, int a_requestedTag)
        {
            // A null dictionary makes TryGetValue throw, so it ends in a warning and null.
            try
            {
                object val;
                if (a_mapiTags.TryGetValue(a_requestedTag, out val))
                    return val;
                else
                    return null;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return null;
        }

        protected static byte[] GetByteArray(Dictionary<int, object> a_mapiTags, int a_requestedTag)
        {
            return ObjectToByteArray(GetProp(a_mapiTags, a_requestedTag));
        }

        protected static string GetHexString(Dictionary<int, object> a_mapiTags, int a_requestedTag)
        {
            byte[] barr = ObjectToByteArray(GetProp(a_mapiTags, a_requestedTag));
            if (barr == null)
                return null;
            var hexStr = ByteArrayToString(barr);
            return hexStr;
        }


        protected static ATGuid GetGuid(Dictionary<int, object> a_mapiTags, int a_guidTag)
        {
            var retval = ATGuid.EmptyGuid();
            // A missing or unresolved tag gives a null string, which leaves the empty guid; an
            // unparsable string is also turned back into the empty guid.
            string val = TryGetProp<string>(a_mapiTags, a_guidTag, null);
            if (val != null && !ATGuid.TryParse(val, ref retval))
                retval = ATGuid.EmptyGuid();
            return retval;
        }

        /// <summary>
        /// Extracts a single custom property value from the Web Addin JSON blob.
        /// Format: {"cc2invite":"true","sc_guid":"1"}
        /// </summary>
        protected static string GetWebAddinCustomProperty(Dictionary<int, object> a_mapiTags, int a_blobTag, string a_propertyName)
        {
            string blob = TryGetProp<string>(a_mapiTags, a_blobTag, null);
            // Null and empty blobs give null, the same as a blob without the key.
            if (string.IsNullOrEmpty(blob))
                return null;

            // simple pattern: "propertyName":"value"
            int startIdx = blob.IndexOf('{');
            if (startIdx < 0)
                return null;

            // Matches only a string value written exactly as "name":"value" with no space around
            // the colon; numbers, booleans, nested objects or escaped quotes in the value are not
            // handled.
            string key = "\"" + a_propertyName + "\":\"";
            int keyIdx = blob.IndexOf(key, startIdx, StringComparison.Ordinal);
            if (keyIdx < 0)
                return null;

            int valStart = keyIdx + key.Length;
            // The value ends at the next quote, so for {"cc2invite":"true"} and name cc2invite the
            // result is true.
            int valEnd = blob.IndexOf('"', valStart);
            if (valEnd < 0)
                return null;

            return blob.Substring(valStart, valEnd - valStart);
        }

        /// <summary>
        /// Gets a GUID from the Web Addin custom properties blob.
        /// </summary>
        protected static ATGuid GetGuidFromWebAddinBlob(Dictionary<int, object> a_mapiTags, int a_blobTag, string a_propertyName)
        {
            string val = GetWebAddinCustomProperty(a_mapiTags, a_blobTag, a_propertyName);
            ATGuid guid = default(ATGuid);
            // A missing, empty or unparsable value gives the empty guid, never null.
            if (!string.IsNullOrEmpty(val) && ATGuid.TryParse(val, ref guid))
                return guid;
            return ATGuid.EmptyGuid();
        }

        protected static IATLog Logger
        {
            get { return ATLog.Write; }
        }

        protected readonly object m_lock = new object();

        public DateTime StartTimeValue(Dictionary<int, object> props)
        {
            // Missing or unresolved start and end times come back as DateTime.MinValue, not null.
            return TryGetProp<DateTime>(props, _propStartTime, default(DateTime));
        }
        public DateTime EndTimeValue(Dictionary<int, object> props)
        {
            return TryGetProp<DateTime>(props, _propEndTime, default(DateTime));
        }
        public int BusyStatusValue(Dictionary<int, object> props)
        {
            return TryGetProp<int>(props, _propBusyStatus, 0);
        }
        public int ResponseStatusValue(Dictionary<int, object> props)
        {
            return TryGetProp<int>(props, _propResponseStatus, 0);
        }
        public int DurationValue(Dictionary<int, object> props)
        {
            return TryGetProp<int>(props, _propDuration, 0);
        }
        public string LocationValue(Dictionary<int, object> props)
        {
            return TryGetProp<string>(props, _propLocation, null);
        }

        /// <summary>
        /// Category ("Keywords" named property)
        /// </summary>
        public string CategoryValue(Dictionary<int, object> props)
        {
            // The category tag was built as a multi-valued string8, so the array of values is
            // joined into a single string.
            object val = TryGetProp<object>(props, _propCategory, null);
            if (val is string[] strArr)
                return string.Join(", ", strArr);
            if (val is object[] objArr)
                return string.Join(", ", objArr);
            return val as string;
        }

        public bool IsRecurringValue(Dictionary<int, object> props)
        {
            return TryGetProp<bool>(props, _propIsRecurring, false);
        }
        /// <summary>
        /// HEX value
        /// </summary>
        public byte[] GetRecurrencePatternValue(Dictionary<int, object> props)
        {
            // The value is returned as a byte array if it came as byte[] or as object[] of bytes;
            // anything else, including the not-found error code, gives null.
            object objRecurrPatt = GetProp(props, _propRecurrencePattern);
            return ObjectToByteArray(objRecurrPatt);
        }
        public RecurrencePatternBlob_t? GetRecurrencePatternBlob(Dictionary<int, object> props)
        {
            byte[] byRecurrPatt = GetRecurrencePatternValue(props);
            if (byRecurrPatt == null)
                return null;
            // Parse failure gives null here, so a blob that is present but unreadable looks the
            // same as no recurrence.
            CalAppointmentRecurrencePattern calRepAttern = MailCalendarRecLoader.Parse(byRecurrPatt);
            if (calRepAttern == null)
                return null;
            RecurrencePatternBlob_t? oReccurPattern = MailCalendarRecLoader.CreateRecurrencePattern(calRepAttern);
            return oReccurPattern;
        }

        /// <summary>Get both parsed recurrence pattern blob and CalAppointmentRecurrencePattern (including Exceptions).</summary>
        public (RecurrencePatternBlob_t? pattern, CalAppointmentRecurrencePattern calPattern) GetRecurrencePatternClasses(Dictionary<int, object> props)
        {
            byte[] byRecurrPatt = GetRecurrencePatternValue(props);
            if (byRecurrPatt == null)
                return (null, null);
            CalAppointmentRecurrencePattern calRepAttern = MailCalendarRecLoader.Parse(byRecurrPatt);
            if (calRepAttern == null)
                return (null, null);
            RecurrencePatternBlob_t? oReccurPattern = MailCalendarRecLoader.CreateRecurrencePattern(calRepAttern);
            // The parsed pattern is returned even if CreateRecurrencePattern yields null, so
            // callers can still read the exceptions from it.
            return (oReccurPattern, calRepAttern);
        }

        /// <summary>
        /// HEX value
        /// </summary>
        public byte[] GetRecurrenceTimeZoneValue(Dictionary<int, object> props)
        {
            object objRecurrTimeZone = GetProp(props, _propRecurrenceTimeZone);
            return ObjectToByteArray(objRecurrTimeZone);
        }

        /// <summary>
        /// Get recurrence time zone name via MAPITZParser (KeyName from parsed timezone).
        /// </summary>
        public string GetRecurrenceTimeZoneName(Dictionary<int, object> props)
        {
            byte[] byRecurrTimeZone = GetRecurrenceTimeZoneValue(props);
            if (byRecurrTimeZone == null)
                return null;
            // Returns null when the blob is missing or cannot be parsed.
            CalTimeZoneDefinition calTimeZoneDefinition = MAPITZParser.Parse(byRecurrTimeZone);
            if (calTimeZoneDefinition == null)
                return null;
            return calTimeZoneDefinition.KeyName;
        }

        public bool AppointmentSubTypeValue(Dictionary<int, object> props)
        {
            return TryGetProp<bool>(props, _propAppointmentSubType, false);
        }
        public int AppointmentStateFlagsValue(Dictionary<int, object> props)
        {
            return TryGetProp<int>(props, _propAppointmentStateFlags, 0);
        }
        public int AppointmentAuxiliaryFlagsValue(Dictionary<int, object> props)
        {
            return TryGetProp<int>(props, _propAppointmentAuxiliaryFlags, 0);
        }

        /// <summary>
        /// Original entry ID as HEX string
        /// </summary>
        public string GetCALBERELOriginalEntryIdValue(Dictionary<int, object> props)
        {
            // The entry id is rendered as lower-case hex, two characters per byte.
            byte[] byOriginalEntryId = ObjectToByteArray(GetProp(props, _propCALBERELOriginalEntryId));
            if (byOriginalEntryId == null)
                return null;
            return ByteArrayToString(byOriginalEntryId);
        }

        /// <summary>
        /// PR_SENT_REPRESENTING_NAME (0x0042001F)
        /// </summary>
        public static string OrganizerNameValue(Dictionary<int, object> props)
        {
            // Fixed tag 4325407 is 0x0042001F, a Unicode string; a value stored under the string8
            // form of the same id is not found.
            return TryGetProp<string>(props, 4325407, null);
        }
        /// <summary>
        /// PR_SENT_REPRESENTING_EMAIL_ADDRESS (0x0065001F)
        /// </summary>
        public static string OrganizerEmailValue(Dictionary<int, object> props)
        {
            return TryGetProp<string>(props, 6619167, null);
        }
        public static string RequiredAttendeesValue(Dictionary<int, object> props)
        {
            return TryGetProp<string>(props, 235143199, null);     // PR_DISPLAY_TO (0x0E04001F)
        }
        public static string OptionalAttendeesValue(Dictionary<int, object> props)
        {
            return TryGetProp<string>(props, 235077663, null);     // PR_DISPLAY_CC (0x0E03001F)
        }
        public static DateTime ModificationTimeValue(Dictionary<int, object> props)
        {
            // Fixed tag 805830720 is 0x30080040; a missing value gives DateTime.MinValue.
            return TryGetProp<DateTime>(props, 805830720, default(DateTime));     // PR_LAST_MODIFICATION_TIME (0x30080040)
        }

        /// <summary>
        /// PidTagSensitivity.DEFAULT = 3538947
        /// </summary>
        public static int SensitivityValue(Dictionary<int, object> props)
        {
            // 3538947 is 0x00360003, the PT_LONG form of the sensitivity tag; a missing value
            // gives 0, which is not private.
            return TryGetProp<int>(props, 3538947, 0);
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/cc842178.aspx
        /// https://technet.microsoft.com/en-us/library/jj265462%28v=exchg.150%29.aspx
        /// </summary>
        public static bool SensitivityPrivateValue(Dictionary<int, object> props)
        {
            return SensitivityValue(props) == OutlookSensitivityPrivate;
        }
        public static string SubjectValue(Dictionary<int, object> props)
        {
            return TryGetProp<string>(props, 3604511, null);     // PR_SUBJECT (0x0037001F)
        }

        public static bool HasAttachValue(Dictionary<int, object> props)
        {
            return TryGetProp<bool>(props, 236650507, false);     // PR_HASATTACH (0x0E1B000B)
        }

        /// <summary>
        /// Generating the PropTagArray - used in TableFilter.Restrict function
        /// https://msdn.microsoft.com/en-us/library/aa177189.aspx
        /// </summary>
        public object[] GetTagsForOpenEntry()
        {
            // Named tags come first, then the fixed tags, so the column index of each tag depends
            // on this order and on which ids are zero.
            return (CombineArrays(GetNameIdListClone(), ALL_REQUIRED_NONNAMED_CALENDAR_TAGS));
        }

        /// <summary>
        /// First is properties in list sorted order, 
        /// second is the loaded properties order 
        /// </summary>
        public (object[] sorted_declared, int[] loaded) GetTagsForOpenEntryEx()
        {
            return (CombineEx(GetNameIdListClone(), ALL_REQUIRED_NONNAMED_CALENDAR_TAGS));
        }

        /// <summary>
        /// Get tags as a dictionary of order and tags
        /// </summary>
        public static Dictionary<int, int> GetTagOffsetMap(object[] tagsForOpenEntry)
        {
            return CreatePropTagOffsetMap(tagsForOpenEntry);
        }

        public (object[] tagsForOpenEntry, Dictionary<int, int> propTagOffsetMap) GetTagsForOpenEntryMap()
        {
            // Zero ids were filtered out by GetNameIdListClone, so the column offsets match only
            // the tags actually requested.
            var columns = CombineArrays(GetNameIdListClone(), ALL_REQUIRED_NONNAMED_CALENDAR_TAGS);
            if (columns == null)
                return (null, null);
            return (columns, CreatePropTagOffsetMap(columns));
        }

        /// <summary>
        /// Test of reading the restricted calendar table
        /// </summary>
        public void TestIt(RDOFolder2 calendarFolder)
        {
            // Prepare
            MAPITable maitTable = calendarFolder.Items.MAPITable;
            string lastEntry = null;
            // The columns are set before the filter so the named start time tag is registered for
            // the restriction.
            object[] tagsForOpenEntry = GetTagsForOpenEntry();                  // GetTagsForOpenEntry - !!! register named properties
            maitTable.Columns = tagsForOpenEntry;

            TableFilter tableFilter = maitTable.Filter;
            tableFilter.Clear();
            IRestrictionProperty restpropRestrictProperty = tableFilter.SetKind(RestrictionKind.RES_PROPERTY) as IRestrictionProperty;
            restpropRestrictProperty.ulPropTag = PropertyStartTime; 
            restpropRestrictProperty.relop = PropsRelop.RELOP_GE;

            // Fixed cut-off date used only by this test method.
            DateTime dtRestr = new DateTime(2024, 11, 01);
            restpropRestrictProperty.lpProp = dtRestr;
            tableFilter.Restrict();
                        
            // Cal the table items
            maitTable.GoToFirst();
            int intIll = 0;
            int nRowCount = maitTable.RowCount;
                        
            // Iterate rows
            do
            {
                // Get following row on the table
                object[] tableRows = maitTable.GetRows(2) as object[];
                if (tableRows == null)
                    break;
                // Counts the rows fetched; the loop ends once it reaches the row count taken
                // before iterating.
                intIll += tableRows.GetLength(0);    // Uj elemek szama
                object[] rowArr1 = tableRows[0] as object[];

                // Iterate properties
                int nArrLen = rowArr1.GetLength(0);
                for (int nArrIdx = 0; nArrIdx < nArrLen; nArrIdx++)
                {
                    object property1 = rowArr1[nArrIdx];
                    if (property1 == null)
                        continue;
                    object[] obj1 = property1 as object[];
                    if (obj1 == null)
                        continue;
                    byte[] byteArray = ObjectArrayToByteArray(obj1);
                    if (byteArray == null)
                        continue;
                    string id1 = ByteArrayToString(byteArray);
                    // Only the first binary column of the first row is kept, and it is opened
                    // after the loop.
                    if (lastEntry == null)
                        lastEntry = id1;
                }
            }
            while (intIll < nRowCount);
            
            // Open the first found entry
            calendarFolder.GetMessageFromID(lastEntry);
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Two lower-case hex digits per byte, e.g. {0x0A, 0xFF} becomes "0aff"; a null array
            // throws.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }


        /// <summary>
        /// Map of the requested column index to its PropTag
        /// </summary>
        protected static System.Collections.Generic.Dictionary<int, int> CreatePropTagOffsetMap(Object[] columsRequested)
        {
            if (columsRequested == null)
                return null;
            var nReturnedColsCnt = columsRequested.Length;
            // An empty column list gives null rather than an empty map.
            if (nReturnedColsCnt < 1)
                return null;

            System.Collections.Generic.Dictionary<int, int> dictTagIndex = new Dictionary<int, int>();
            for (int nColumnIdx = 0; nColumnIdx < nReturnedColsCnt; nColumnIdx++)
            {
                object objProData = columsRequested[nColumnIdx];
                if (objProData == null)
                    continue;
                try
                {
                    // Only boxed ints are kept; MAPITags enum values fail this unboxing cast and
                    // are skipped silently, so the fixed tags appended by CombineArrays may be
                    // missing from the map.
                    int tagInt = (int)objProData;
                    dictTagIndex.Add(nColumnIdx, tagInt);
                }
                catch { }
            }
            return dictTagIndex;
        }


        protected static (object[] list, int[] loadOrder) CombineEx(List<int> a_list, MAPITags[] a_array2)
        {
            if (a_list == null)
                return (null, null);
            try
            {
                int arrayListLen = a_list.Count;
                var len = arrayListLen + a_array2.Length;

                // Load the ID order only
                var loadNameIdsArr = (int[])Array.CreateInstance(typeof(int), arrayListLen + a_array2.Length);
                a_list.ToArray().CopyTo(loadNameIdsArr, 0);
                a_array2.CopyTo(loadNameIdsArr, arrayListLen);

                // Get the properties order
                object[] propArr2 = (Object[])Array.CreateInstance(typeof(object), len);
                a_list.ToArray().CopyTo(propArr2, 0);
                a_array2.CopyTo(propArr2, arrayListLen);

                return (propArr2, loadNameIdsArr);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return (null, null);
        }

        /// <summary>
        /// PropTag: uint
        /// </summary>
        protected static int[] CombineTags(List<int> a_list, MAPITags[] a_array2)
        {
            if (a_list == null)
                return null;
            try
            {
                int arrayListLen = a_list.Count;

                var a_ret = (int[])Array.CreateInstance(typeof(int), arrayListLen + a_array2.Length);

                a_list.ToArray().CopyTo(a_ret, 0);
                a_array2.CopyTo(a_ret, arrayListLen);
                return a_ret;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Could be used sort the loaded value by PropID order
        /// https://msdn.microsoft.com/en-us/library/cc980936.aspx
        /// </summary>
        protected static object[] CombineArrays(List<int> a_list, MAPITags[] a_array2)
        {
            if (a_list == null)
                return null;

            int arrayListLen = a_list.Count;
            // A null a_array2 throws here, as this method has no try block unlike CombineEx and
            // CombineTags.
            var a_ret = (object[])Array.CreateInstance(typeof(object), arrayListLen + a_array2.Length);

            a_list.ToArray().CopyTo(a_ret, 0);
            a_array2.CopyTo(a_ret, arrayListLen);
            return a_ret;
        }

        protected List<int> GetNameIdListClone()
        {
            var baseLst = GetNameIdList();
            if (baseLst == null)
                return null;
            var clnLst = new List<int>();
            // The list is copied under the lock so callers get their own list and zero ids are
            // left out.
            lock (m_lock)
            {
                foreach (var nameId in baseLst)
                    if (nameId != 0)
                        clnLst.Add(nameId);
            }
            return clnLst;
        }

        /// <summary>
        /// PropTag function:
        /// https://msdn.microsoft.com/en-us/library/cc980516.aspx
        /// List of the loaded named property tags
        /// </summary>
        protected List<int> GetNameIdList()
        {
            // Double-checked build: a first read without the lock, then a second read inside it so
            // the list is built only once.
            var nLstTemp = m_nameIdList;
            if (nLstTemp != null)
                return nLstTemp;

            lock (m_lock)
            {
                nLstTemp = m_nameIdList;
                if (nLstTemp != null)
                    return nLstTemp;

                // Built from the current field values; if this runs before the ids are loaded,
                // zeros are cached and never replaced.
                nLstTemp = new System.Collections.Generic.List<int>();
                nLstTemp.Add(PropertyBusyStatus);                      // free/busy - 0 = free, 2 = busy
                nLstTemp.Add(PropertyResponseStatus);
                nLstTemp.Add(PropertyStartTime);
                nLstTemp.Add(PropertyEndTime);
                nLstTemp.Add(PropertyRecurrencePattern);
                nLstTemp.Add(PropertyRecurrenceTimeZone);
                nLstTemp.Add(PropertyIsRecurring);
                nLstTemp.Add(PropertyCategory);
                nLstTemp.Add(PropertyCALBERELConferenceGuid);
                nLstTemp.Add(PropertyCALBERELConferenceOwnerGuid);
                nLstTemp.Add(PropertyCALBERELOriginalEntryId);
                nLstTemp.Add(PropertyWebAddinCustomProps);
                nLstTemp.Add(PropertyLocation);
                nLstTemp.Add(PropertyAppointmentStateFlags);
                nLstTemp.Add(PropertyAppointmentAuxiliaryFlags);
                nLstTemp.Add(PropertyDuration);
                nLstTemp.Add(PropertyAppointmentSubType);

                // The list is published only after it is complete, so a reader without the lock
                // never sees a half-built list.
                m_nameIdList = nLstTemp;
            }
            return nLstTemp;
        }

        protected static char GetHexValue(int i)
        {
            // Maps 0 to 9 to '0' to '9' and 10 to 15 to 'A' to 'F', using PT_ERROR only for its
            // value 10; other inputs give other characters.
            if (i < PT_ERROR)
                return (char)(i + 48);
            else
                return (char)(i - PT_ERROR + 65);
        }

      
        /// <summary>
        /// Determinate the "RecurrState" property then the IsRecurring. 
        /// https://msdn.microsoft.com/en-us/library/cc765709.aspx
        /// Appointment objects with recurrence properties set to TRUE. 
        /// </summary>
        protected static bool IsRecurring(Dictionary<int, object> a_dict, int propIsPrecurring)
        {
            try
            {
                // A missing key gives false without a lookup; a present not-found error also gives
                // false through TryGetProp.
                if (a_dict.ContainsKey(propIsPrecurring))
                    return TryGetProp<bool>(a_dict, propIsPrecurring, false);
                else
                    return false;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }
    }
}
