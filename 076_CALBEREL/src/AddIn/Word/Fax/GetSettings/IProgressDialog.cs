namespace CALBEREL.AddIn.Word.Fax.GetSettings
{
    using CALBEREL.AddIn.Word.Fax.GetSettings.Dialog;

    using System;

    /// <summary>
    /// Methods for the progress dialog.
    /// </summary>
    internal interface IProgressDialog
    {
        #region Events

        /// <summary>
        /// Raised when the user asks to cancel the merge fax from the progress dialog. The shown
        /// code defines no sender or argument contents, so handlers should not rely on either.
        /// </summary>
        event EventHandler CancelMergeFax;

        #endregion Events

        #region Methods

        /// <summary>
        /// Sets the fax progress data to the <see cref="ProgressDialog"/>.
        /// </summary>
        /// <param name="data">The progress data.</param>
        void SetProgressData(ProgressData data);
        #endregion
    }
}
