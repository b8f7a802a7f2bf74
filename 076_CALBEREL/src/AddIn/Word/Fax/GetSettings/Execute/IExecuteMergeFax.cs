namespace CALBEREL.AddIn.Word.Fax.GetSettings.Execute
{
    using System;

    /// <summary>
    /// The tasks from the presenter to the ribbon controller.
    /// </summary>
    internal interface IExecuteMergeFax
    {
        #region Events

        /// <summary>
        /// Carries the progress data the dialog shows while the merge fax runs.
        /// </summary>
        event EventHandler<SendProgressDataEventArgs> SendProgressData;

        /// <summary>
        /// Raised once for each fax that should be sent.
        /// </summary>
        event EventHandler<SendFaxEventArgs> SendFax;

        #endregion Events
    }
}
