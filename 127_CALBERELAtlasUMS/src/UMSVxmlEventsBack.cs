/*
 * Collects string constants for events the UMS server reports back. Each value is identical to its
 * constant's name, so a received string can be compared with the constant directly. Names
 * containing _E_ mark error events and names containing _I_ mark informational events; the nested
 * Mail class keeps the same split for mail access. The a_eventBack parameter of
 * IUMSVoicemailModelConfigCallbackContract.OnEventBackToModel is documented as carrying one of
 * these values.
 */
namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Browser VXML Events contains all VXML events without parameters, which are submitted
    /// by the UMS server to the browser using the UMSWorkflowTask
    /// </summary>
    public class UMSVxmlEventsBack
    {
        /// <summary>
        /// Error events cover timeouts, job start, licenses, channels, placing a call, fetching a
        /// workflow, saving a file, and user or voicebox lookup. UNKNOWN_ERROR serves as the
        /// catch-all.
        /// </summary>
        public const string VXML_EVENT_BACK_E_TIMEOUT = "VXML_EVENT_BACK_E_TIMEOUT";
        public const string VXML_EVENT_BACK_E_JOB_ALREADY_RUNNING_FOR_THE_SESSION = "VXML_EVENT_BACK_E_JOB_ALREADY_RUNNING_FOR_THE_SESSION";
        public const string VXML_EVENT_BACK_E_CANNOT_START_JOB = "VXML_EVENT_BACK_E_CANNOT_START_JOB";
        public const string VXML_EVENT_BACK_E_NOT_ENOUGH_CHANNEL_LICENSES = "VXML_EVENT_BACK_E_NOT_ENOUGH_CHANNEL_LICENSES";
        public const string VXML_EVENT_BACK_E_NO_ISDN_CHANNELS_AVAILABLE = "VXML_EVENT_BACK_E_NO_ISDN_CHANNELS_AVAILABLE";
        public const string VXML_EVENT_BACK_E_CANNOT_MAKE_CALL = "VXML_EVENT_BACK_E_CANNOT_MAKE_CALL";
        public const string VXML_EVENT_BACK_E_CANNOT_GET_WORKFLOW = "VXML_EVENT_BACK_E_CANNOT_GET_WORKFLOW";
        public const string VXML_EVENT_BACK_E_CANNOT_SAVE_FILE = "VXML_EVENT_BACK_E_CANNOT_SAVE_FILE";
        public const string VXML_EVENT_BACK_E_NO_VALID_LICENSE = "VXML_EVENT_BACK_E_NO_VALID_LICENSE";
        public const string VXML_EVENT_BACK_E_USER_DUPLICATE = "VXML_EVENT_BACK_E_USER_DUPLICATE";
        public const string VXML_EVENT_BACK_E_USER_NOT_FOUND = "VXML_EVENT_BACK_E_USER_NOT_FOUND";
        public const string VXML_EVENT_BACK_E_VOICEBOX_NOT_FOUND = "VXML_EVENT_BACK_E_VOICEBOX_NOT_FOUND";
        public const string VXML_EVENT_BACK_E_UNKNOWN_ERROR = "VXML_EVENT_BACK_E_UNKNOWN_ERROR";

        /// <summary>
        /// Informational events cover call progress, recording, file saving, job completion and
        /// workflow changes.
        /// </summary>
        public const string VXML_EVENT_BACK_I_PHONE_START_CALLING = "VXML_EVENT_BACK_I_PHONE_START_CALLING";
        public const string VXML_EVENT_BACK_I_PHONE_CONNECTED = "VXML_EVENT_BACK_I_PHONE_CONNECTED";
        public const string VXML_EVENT_BACK_I_FILE_START_RECORDING = "VXML_EVENT_BACK_I_FILE_START_RECORDING";
        public const string VXML_EVENT_BACK_I_FILE_RECORDING_FINISHED = "VXML_EVENT_BACK_I_FILE_RECORDING_FINISHED";
        public const string VXML_EVENT_BACK_I_FILE_SAVED = "VXML_EVENT_BACK_I_FILE_SAVED";
        public const string VXML_EVENT_BACK_I_JOB_FINISHED = "VXML_EVENT_BACK_I_JOB_FINISHED";
        public const string VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_STARTED = "VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_STARTED";
        public const string VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_FINISHED = "VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_FINISHED";
        public const string VXML_EVENT_BACK_I_JOB_FINISHED_FILE_SAVED = "VXML_EVENT_BACK_I_JOB_FINISHED_FILE_SAVED";
        public const string VXML_EVENT_BACK_I_FORM_CHANGED = "VXML_EVENT_BACK_I_FORM_CHANGED";
        public const string VXML_EVENT_BACK_I_WORKFLOW_INFO = "VXML_EVENT_BACK_I_WORKFLOW_INFO";
        /// <summary>
        /// WORKFLOW_INFO and WORKFLOW_CHANGED are the only workflow-related informational events. A
        /// failure to fetch a workflow is reported through the error CANNOT_GET_WORKFLOW above.
        /// </summary>
        public const string VXML_EVENT_BACK_I_WORKFLOW_CHANGED = "VXML_EVENT_BACK_I_WORKFLOW_CHANGED";

        /// <summary>
        /// Mail-access events sit in their own nested class, so they are referenced through
        /// UMSVxmlEventsBack.Mail followed by the constant name. The error constants come first and
        /// the informational ones after.
        /// </summary>
        public class Mail
        {
            public const string VXML_EVENT_BACK_E_MAIL_CANNOT_LOGIN_TO_MAIL_SERVER = "VXML_EVENT_BACK_E_MAIL_CANNOT_LOGIN_TO_MAIL_SERVER";
            public const string VXML_EVENT_BACK_E_MAIL_CANNOT_READ_MAILS = "VXML_EVENT_BACK_E_MAIL_CANNOT_READ_MAILS";
            public const string VXML_EVENT_BACK_I_MAIL_START_LOGIN = "VXML_EVENT_BACK_I_MAIL_START_LOGIN";
            public const string VXML_EVENT_BACK_I_MAIL_COUNT = "VXML_EVENT_BACK_I_MAIL_COUNT";
            public const string VXML_EVENT_BACK_I_MAIL_GET_ERROR = "VXML_EVENT_BACK_I_MAIL_GET_ERROR";
            public const string VXML_EVENT_BACK_I_MAIL_GET_OK = "VXML_EVENT_BACK_I_MAIL_GET_OK";
            public const string VXML_EVENT_BACK_I_MAIL_GET_FINISHED = "VXML_EVENT_BACK_I_MAIL_GET_FINISHED";
        }
	}
}
