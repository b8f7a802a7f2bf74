namespace AddInOutlookApp.UM
{
    /// <summary>
    /// UM kind of the item shown in the explorer's reading pane.
    /// </summary>
    public enum ExplorerPreviewUmType
    {
        Unknown,
        Fax,
        Voice,
    }
}
