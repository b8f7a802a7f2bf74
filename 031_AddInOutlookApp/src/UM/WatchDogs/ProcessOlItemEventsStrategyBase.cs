namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// A step that a watchdog runs for the events of its observed mail item.
    /// </summary>
    internal abstract class ProcessOlItemEventsStrategyBase
    {
    }
}
