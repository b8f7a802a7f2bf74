/*
 * Declares the COM contract that COM clients use to call into this component. It is a dual
 * interface, so callers can bind early through the vtable or late through IDispatch by the fixed
 * dispatch IDs. The methods fall into three groups: search and dial calls, dialog calls that take
 * a caption and a parent window handle, and conference calls that pass GUID strings and hand text
 * back through out parameters.
 */
namespace CALBEREL.XpNotesCOMClient
{
    using System;
    using System.Runtime.InteropServices;
 
    /// <summary> 
    /// Interface to communicate with XPhoneCTI. 
    /// </summary> 
    [Guid("70DC500E-33A0-47AC-88F2-6835702920CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IXPCti
    {
        /// <summary>
        /// Late-bound callers invoke members by these IDs, so each must stay stable and unique;
        /// 1000 to 1006 cover lookup and dialogs, and 1020 to 1024 cover conferences.
        /// </summary>
        [DispId(1000)]
        bool DialOrSearch([In] string a_number);

        [DispId(1001)]
        bool Search([In] string a_search);

        [DispId(1002)]
        bool OpenActionDlg([In] string a_caption, [In] string a_search, [In] long a_hwnd);

        [DispId(1003)]
        bool DropCall();

        [DispId(1004)]
        bool SearchByEmailOrName([In] string a_email, [In] string a_name);

        [DispId(1005)]
        bool SearchByEmails([In] string a_emails, [In] string a_phoneNumber, [In] string a_caption);

        [DispId(1006)]
        bool OpenConfigurationDlg([In] string a_caption, [In] long a_hwnd);

        /// <summary>
        /// Besides the bool return, every result, including the error text, reaches the caller only
        /// through out parameters.
        /// </summary>
        [DispId(1020)]
        bool CreateConference([In] string a_fontName,
                                out string a_guidConference,
                                out string a_guidModerator,
                                out string a_lang,
                                out string a_body,
                                out string a_bodyHtml,
                                out string a_htmlFile,
                                out string a_location,
                                out string a_errorMsg);

        [DispId(1021)]
        bool OpenConferenceModeratorOptionsDlg([In] string a_guidConference,
                                    [In] string a_guidModerator,
                                    [In] string a_langIn,
                                    [In] bool a_showOnly,
                                    [In] string a_fontName,
                                    out string a_lang,
                                    out string a_body,
                                    out string a_bodyHtml,
                                    out string a_htmlFile,
                                    out string a_location,
                                    out bool a_dlgCanceled,
                                    out string a_errorMsg);

        /// <summary>
        /// This method returns nothing, so a_errorMsg is the caller's only outcome, and an object
        /// parameter marshals as a VARIANT.
        /// </summary>
        [DispId(1022)]
        void DeleteConference([In] string a_guidConference,
                              [In] string a_guidModerator,
                              [In] object a_appointment,
                                out string a_errorMsg);

        [DispId(1023)]
        bool UpdateConference([In] string a_guidConference,
                              [In] string a_guidModerator,
                              [In] object a_appointment,
                                out string a_errorMsg);


        /// <summary>
        /// This method takes the moderator dialog's inputs plus an e-mail list and an appointment
        /// object, and it returns the same outputs.
        /// </summary>
        [DispId(1024)]
        bool OpenMeetingOptionsDlg([In] string a_guidConference,
                                    [In] string a_guidModerator,
                                    [In] string a_emails,
                                    [In] object a_appointmentDoc,
                                    [In] string a_langIn,
                                    [In] bool a_showOnly,
                                    [In] string a_fontName,
                                    out string a_lang,
                                    out string a_body,
                                    out string a_bodyHtml,
                                    out string a_htmlFile,
                                    out string a_location,
                                    out bool a_dlgCanceled,
                                    out string a_errorMsg);
    }
}
