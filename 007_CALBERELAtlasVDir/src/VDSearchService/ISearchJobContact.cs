/*
 * Declares what a search job exposes: its request id, stress-test identity and comparison,
 * cancellation, and an interim-result event.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
  internal interface ISearchJobContact
  {
    ATGuid RequestId { get; }
    
    bool IsStressTest { get; }

    StressTestData.SimulIdentifiers? StressSimulIdentifier { get; }

    bool IsSameStressTest(ISearchJobContact jobToCompare);

    void Cancel();

    /// <summary>
    /// Each interim batch arrives as a list of tuples alongside one ATGuid.
    /// </summary>
    event Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>, ATGuid> InterimResult;
  }
}
