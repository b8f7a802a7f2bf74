/*
 * Wraps a function returning T; Action exposes it as a parameterless delegate that calls it and
 * discards the result.
 */
using System;

namespace CALBEREL.Atlas.TPL{

    // Represents an Action which has a result
    public sealed class ATActionWithResult<T> : IATActionWrapper
    {
        public ATActionWithResult(Func<T> function)
        {
            Function = function;
        }

        public Func<T> Function { get; private set; }
        public Action Action => Function == null ? null : () => Function();
    }
}
