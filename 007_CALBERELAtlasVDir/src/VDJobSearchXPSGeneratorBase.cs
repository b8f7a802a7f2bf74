/*
 * Turns a map of virtual directories to endpoints into search jobs. A subclass supplies CreateJob,
 * and each Create overload pairs every created job with the next finished-event from the caller's
 * list, queues it on its directory and returns all created jobs. The two overloads differ only in
 * passing callbacks and a query key through to CreateJob.
 */
using CALBEREL.Atlas.VDir.Endpoint;
using System.Collections.Generic;
using System.Threading;
using static CALBEREL.Atlas.VDir.VDServices;

namespace CALBEREL.Atlas.VDir
{
    abstract class VDJobSearchXPSGeneratorBase<TJob> where TJob : VDJobSearch
    {
        protected abstract TJob CreateJob(IVDVirtualDirectory a_vdir, VDEndpointBase a_xpsEp, ManualResetEvent a_finishedEvent);

        protected abstract TJob CreateJob(IVDVirtualDirectory a_vdir, VDEndpointBase a_xpsEp, ManualResetEvent a_finishedEvent,
                                    VDContactsFoundDelegate a_contactsFoundCallback, VDSearchFinishedDelegate a_searchFinishedCallback, ATGuid a_queryKey);

        public void Create(List<System.Threading.ManualResetEvent> a_executionFinishedEvents,
                            Dictionary<IVDVirtualDirectory, VDEndpointBase> a_vDirs2XpsEps, out List<TJob> a_jobs)
        {
            a_jobs = new List<TJob>();

            TJob job = null;
            int eventIndex = 0;
            foreach (var item in a_vDirs2XpsEps)
            {
                // eventIndex advances only after a non-null job, so a null result offers the same
                // event to the next pair. The list needs an entry at every index reached.
                job = CreateJob(item.Key, item.Value, a_executionFinishedEvents[eventIndex]);

                if (job != null)
                {
                    eventIndex++;

                    // Jobs with ResultCode 201 go into a_jobs but are not queued on the directory.
                    if (job.ResultCode != 201)
                    {
                        item.Key.AddJob(job);
                    }

                    a_jobs.Add(job);
                }
            }
        }

        public void Create(List<System.Threading.ManualResetEvent> a_executionFinishedEvents,
                           Dictionary<IVDVirtualDirectory, VDEndpointBase> a_vDirs2XpsEps, out List<TJob> a_jobs,
                           VDContactsFoundDelegate a_contactsFoundCallback, VDSearchFinishedDelegate a_searchFinishedCallback, ATGuid a_queryKey)
        {
            a_jobs = new List<TJob>();

            TJob job = null;
            int eventIndex = 0;
            foreach (var item in a_vDirs2XpsEps)
            {
                // Same event pairing and queueing as the first overload, with the callbacks and
                // query key passed to each job.
                job = CreateJob(item.Key, item.Value, a_executionFinishedEvents[eventIndex], a_contactsFoundCallback, a_searchFinishedCallback, a_queryKey);

                if (job != null)
                {
                    eventIndex++;

                    if (job.ResultCode != 201)
                    {
                        item.Key.AddJob(job);
                    }

                    a_jobs.Add(job);
                }
            }
        }
    }
}
