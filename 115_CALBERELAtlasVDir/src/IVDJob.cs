namespace CALBEREL.Atlas.VDir
{
    using System;

    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas;

    /// <summary>
    /// Interface for Job Management of <ctsTerm term="Virtual Directory Job"/>.
    /// </summary>
    public interface IVDJob
    {
        /// <summary>
        /// Gets a value representing a unique job identifier.
        /// </summary>
        string JobIdentity { get; }

        /// <summary>
        /// Gets or sets a reference to the job queued in a work request or null if not queued
        /// </summary>
        IATWorkRequest JobManager_QueueItem { get; set; }

        /// <summary>
        /// Executes the job.
        /// </summary>
        /// <param name="a_obj">Job object.</param>
        /// <param name="a_jobEnqueueTime">Enqueue time of this job. If this job was not queued or
        /// resubmitted, this value is DateTime.MaxValue.</param>
        void Execute(object a_obj, DateTime a_jobEnqueueTime);

        /// <summary>
        /// Informs the job that the work manager would execute the job now, and the work manager
        /// caller may also cancel this job.
        /// </summary>
        /// <param name="a_obj">Job object.</param>
        /// <param name="a_jobEnqueueTime">Enqueue time of this job. If this job was not queued or
        /// resubmitted, this value is DateTime.MaxValue.</param>
        void Validate(object a_obj, DateTime a_jobEnqueueTime);
    }
}
