using System.Collections.Generic;

namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// Creates the watchdog that fits the UM kind of the observed item.
    /// </summary>
    internal class WatchDogFactory
    {
        public WatchDogBase Create(WatchDogData a_data)
        {
            var strategies = new List<ProcessOlItemEventsStrategyBase>();
            if (a_data.UmType == UMType.Voice)
                return new WatchDogVoice(strategies);
            return new WatchDogFax(strategies);
        }
    }
}
