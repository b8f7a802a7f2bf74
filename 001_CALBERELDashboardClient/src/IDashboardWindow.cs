namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// A dashboard window that the Lync adapter ties to a Lync conversation through its Tag.
    /// </summary>
    public interface IDashboardWindow
    {
        object Tag { get; set; }
    }
}
