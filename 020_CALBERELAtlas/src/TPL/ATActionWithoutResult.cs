using System;

namespace CALBEREL.Atlas.TPL{

    // Represents an Action without an associated Cancellation Token source
    public sealed class ATActionWithoutResult : IATActionWrapper
    {
        /// <summary>
        /// Wraps a plain Action so it can be stored with result-returning actions as
        /// IATActionWrapper.
        /// </summary>
        public ATActionWithoutResult(Action action)
        {
            Action = action;
        }

        public Action Action { get; private set; }
    }
}
