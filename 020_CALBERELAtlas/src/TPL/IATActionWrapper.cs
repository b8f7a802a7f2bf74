/*
 * Exposes a single read-only Action for callers to fetch and run.
 */
using System;

namespace CALBEREL.Atlas.TPL
{
    public interface IATActionWrapper
    {
        Action Action { get; }
    }
}
