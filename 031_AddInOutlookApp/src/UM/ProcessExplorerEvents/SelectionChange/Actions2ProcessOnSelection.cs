namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    /// <summary>
    /// What the explorer's selection change has to do with the UM forms.
    /// </summary>
    public enum Actions2ProcessOnSelection
    {
        Nothing,
        HideUmForms,
        Process,
        Process0L_Selection_Empty,
    }
}
