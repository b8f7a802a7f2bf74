using System;

namespace CALBEREL.Component.contracts.Fax
{
    public class GetSettingsEventArgs : EventArgs
    {
        #region public properties

        /// <summary>
        /// Sets the result of the AddInDialog window that is called to retrieve
        /// relevant settings. Returns DIALOG_CANCEL if no settings have been
        /// collected.
        /// </summary>
        public eGetSettingsDialogResult DialogResult { get; set; }

        /// <summary>
        /// The settings collected by the AddInDialog that is opened to ask the
        /// client for the settings. Can be null if the dialog was cancelled.
        /// </summary>
        public WordFaxSettings Settings { get; set; }

        #endregion
    }
}
