/*
 * Public entry point that builds an exclusion from its ID, texts, annual flag and start and end.
 */
using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  public static class ATScheduledExclusionFactory
  {
    public static IATScheduledExclusion GetAnInstance(Guid id, string name, string description, bool annual, DateTime start, DateTime end)
    {
      return new ATScheduledExclusionImpl(id, name, description, annual, start, end);
    }
  }
}
