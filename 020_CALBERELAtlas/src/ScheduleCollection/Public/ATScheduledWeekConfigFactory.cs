/*
 * Public entry point that creates a week configuration, with an optional logger.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  public class ATScheduledWeekConfigFactory
  {
    public static IATScheduledWeekConfig GetAnInstance(IATLog log = null)
    {
      return new ATScheduledWeekConfigImpl(log);
    }
  }
}
