/*
 * Schedules actions at UTC due times: a batch waits for its DateTime priority minus the current
 * UTC time, or not at all once past.
 */
using System;

namespace CALBEREL.Atlas.TPL
{
    public class ATTimedActionScheduler : ATActionScheduler<DateTime, ATGuid>
    {
        public ATTimedActionScheduler(bool overwriteAction, Log.IATLog log = null) : base(overwriteAction, log)
        {
        }

        protected override TimeSpan GetWaitTimeUntilDequeue(DateTime priority)
        {
            return priority - DateTime.UtcNow;
        }
    }
}
