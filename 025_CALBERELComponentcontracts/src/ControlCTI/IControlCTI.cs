/*
 * Lets a host drive the CTI component through In_ calls whose answers arrive on Out_ events rather
 * than as return values: In_Resolve_Contact pairs with Out_Resolved_Contact,
 * In_Parse_Contacts_String with Out_Parse_Contacts_String, In_Create_Contacts_String with
 * Out_Create_Contacts_String and In_ActionDlg with Out_ActionDlg. In_IsStarted and GetClientState
 * are the only members that return a value directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALBEREL.Component.contracts.ControlCTI
{
    public interface IControlCTI
    {
        #region XPhone.ControlCTI methods

        void In_DialOrSearch(string numberOrSearchString, bool a_bCheckServerConnection = true);
        void In_ShowContacts(IEnumerable<ContactCTI> contacts);
        void In_Start();
        bool In_IsStarted();
        void In_ShutDown();
        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
        void In_ActionDlg(string a_actionDlgTitle, ToSearch4 a_search4, IntPtr a_hWndParent);
        event Action<ActionDlg.ActionDlgSearchResult, ToSearch4> Out_ActionDlg;
        void In_Resolve_Contact(ResolveSender.ResolveContactRequest a_request);
        event Action<ResolveSender.ResolvedContact> Out_Resolved_Contact;
        void In_Resolve_persisted_Contacts();
        void In_CleanUp();
        void In_CultureInfo(CultureInfo a_culture);
        void In_Parse_Contacts_String(string a_string);
        event Action<IEnumerable<ActionDlg.ActionDlgSearchResult>> Out_Parse_Contacts_String;
        void In_Create_Contacts_String(IEnumerable<ActionDlg.ActionDlgSearchResult> a_contacts);
        event Action<string> Out_Create_Contacts_String;
        void In_SendEMail(SendEMailData a_data);
        /// <summary>
        /// Returns a ClientStateFlags bit set; compare it with EverythingIsOkay through a mask, not
        /// with ==.
        /// </summary>
        ClientStateFlags GetClientState();

        #endregion

    }
}
