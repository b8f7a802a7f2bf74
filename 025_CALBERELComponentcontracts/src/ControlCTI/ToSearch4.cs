namespace CALBEREL.Component.contracts.ControlCTI
{
    #region enums

    /// <summary>
    /// Used to tell XpComponent to start the special stuff stuff
    /// </summary>
    public enum ToSearch4
    {
        /// <summary>
        /// Selects which dialog mode to use, and is echoed back in Out_ActionDlg.
        /// </summary>
        FAX,
        SMS,
        Voice,
        Contact,
    }
    
    #endregion
}
