namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Names and window messages shared by the UM parts of the add-in.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// Messages that the timer threads send to the add-in's UI thread (handled by UMModule).
        /// </summary>
        internal static class WindowMessages
        {
            public const int WM_DELAYED_RENDERING = 3045;
            public const int WM_CHANGE_MSGCLASS = 3046;
            public const int WM_RELEASE_COM_OBJECTS = 3047;
            public const int WM_ADD_ATTACHMENT = 3048;
        }

        /// <summary>
        /// Control names of the published fax form (property names raised by PropertyChange).
        /// </summary>
        internal static class OLForm_FAXIn_ControlNames
        {
            public const string Edt_To = "To";
            public const string Cmb_Deckblatt = "Cmb_Deckblatt";
        }

        internal static class OLForm_SMSIn_ControlNames
        {
            public const string Edt_To = "To";
            public const string Txt_Message = "Txt_Message";
        }

        internal static class ContextMenuItems2SelectContactSource
        {
            public const string Outlook = "Outlook";
            public const string XPhone = "XPhone";
        }
    }
}
