namespace CALBEREL.Atlas.EWS.Logging
{
    /// <summary>
    /// Log whose content can be shown as text.
    /// </summary>
    public interface IDisplayLogger
    {
        string ToDisplayString();
    }
}
