/*
 * Builds a read-only week from its serialized snapshot, rejecting a null snapshot with
 * ArgumentNullException.
 */
using System;

using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  public static class ATScheduledWeekReadonlyFactory
  {
    public static IATScheduledWeekReadonly CreateReadonly(ATScheduledWeekReadonlyDto dto)
    {
      if(dto == null) { throw new ArgumentNullException(nameof(dto)); }
      return new ATScheduledWeekReadonlyImpl(dto);
    }
  }
}
