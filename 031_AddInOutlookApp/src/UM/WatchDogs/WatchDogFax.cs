using System.Collections.Generic;

namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// Observes a fax item; carries the EntryID of a reply or forward created from it.
    /// </summary>
    internal class WatchDogFax : WatchDogBase
    {
        public WatchDogFax(IEnumerable<ProcessOlItemEventsStrategyBase> a_strategies)
            : base(a_strategies)
        {
        }

        public string ReplyOrForwardEntryId { get; set; }
    }
}
