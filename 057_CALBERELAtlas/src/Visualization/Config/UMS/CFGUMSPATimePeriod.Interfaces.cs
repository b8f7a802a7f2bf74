/*
 * Declares interfaces for objects that expose named filter or time-period choices, each keyed by
 * string, plus a time-period category.
 */
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization.Config.UMS {
  public interface ICFGUMSPAFilter {
    Dictionary<string, CFGUMSPAVisualObject> AvailableFilters { get; set; }
  }

  public interface ICFGUMSPATimePeriod {
    Dictionary<string, CFGUMSPAVisualObject> AvailableTimePeriods { get; set; }
    CFGUMSPATimePeriod.Categories Category { get; set; }
  }
}
