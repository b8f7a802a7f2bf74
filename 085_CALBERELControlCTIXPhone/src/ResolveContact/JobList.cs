/*
 * Runs queued jobs one at a time on a single background thread. In_Execute drops a job equal to
 * one already queued or running, enqueues it, publishes a copy of the queue through
 * Out_Update_Registry and wakes the worker. The worker hands a job to Out_Execute_Job only while
 * no job is current and the commander instance reports it is started, and In_JobFinished clears
 * the current job. Queue and current-job access goes through _sync. In_CleanUp makes the worker
 * exit, after which the next In_Execute starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.XPhone.Commander.Api;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
  internal class JobList
  {
    #region Events

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;
    public event Action<IEnumerable<Job>> Out_Update_Registry;
    public event Action<Job> Out_Execute_Job;

    #endregion

    #region Constructor

    public JobList()
    {
      _sync = new object();
      _jobs = new Queue<Job>();
      _isCloseThread = false;
      _process_JobList_Event = new AutoResetEvent(false);
    }

    #endregion

    #region Data

    private const string LogPrefix = "ControlCTI.XPhone.JobList - ";
    private readonly object _sync;
    private Thread _worker;
    private readonly Queue<Job> _jobs;
    private Job _currentJob;
    private bool _isCloseThread;
    private readonly AutoResetEvent _process_JobList_Event;

    #endregion

    #region Methods...

    public void In_Execute(Job a_job)
    {
      try
      {
        if (a_job == null) { return; }
        Start_Worker();

        int count;
        lock (_sync) { count = _jobs.Where(x => x.Equals(a_job)).Count(); }
        if (count > 0) { Out_Log_Debug($"{LogPrefix} Job already contained => ignore"); return; }

        bool runningOrWaiting;
        lock (_sync) { runningOrWaiting = _currentJob != null && _currentJob.Equals(a_job); }
        if (runningOrWaiting) { Out_Log_Debug($"{LogPrefix} Job already in progress => ignore"); return; }

        lock (_sync) { _jobs.Enqueue(a_job); }
        Update_Registry();
        _process_JobList_Event.Set();
      }
      catch (Exception ex) { Out_Log_Error($"{LogPrefix}Add Exception: {ex}"); }
    }


    private void Update_Registry()
    {
      var jobs = new List<Job>();

      lock (_sync)
      {
        // Deep copies are published so subscribers get a snapshot that later queue changes don't
        // alter. A dequeued job stays in the last published list until In_JobFinished republishes.
        _jobs.ToList().ForEach(job => { jobs.Add(Job.Create_deep_Copy(job)); });
      }

      Out_Update_Registry(jobs);
    }

    #endregion

    #region Thread...

    private void Start_Worker()
    {
      if (_worker != null) { return; }
      _isCloseThread = false;
      _worker = new Thread((x) => { Process_JobProc(null); });
      _worker.Start();
    }

    private void Process_JobProc(object a_data)
    {
      try
      {
        while (true)
        {
          // The one-second timeout lets still-queued jobs be retried after a job finishes or the
          // commander starts, even without a new Set.
          bool hasSignal = _process_JobList_Event.WaitOne(1000);

          int count = 0;
          lock (_sync) { count = _jobs.Count; }
          if (!hasSignal && count == 0) { continue; }

          lock (_sync)
          {
            if (_isCloseThread)
            {
              Out_Log_Debug($"{LogPrefix} JobWorkerThread closed");
              _currentJob = null;
              _worker = null;
              return;
            }
          }

          Job job = null;
          lock (_sync)
          {
            // A continue inside the lock releases it, and the job stays queued for the next pass.
            if (_currentJob != null) { continue; }
            if (_jobs.Count == 0) { continue; }
            if (!IsCommanderRunning()) { continue; }

            try { job = _jobs.Dequeue(); _currentJob = job; }
            catch (Exception ex) { Out_Log_Error($"{LogPrefix}_jobs.Dequeue Exception: {ex}"); }
          }

          // Called outside the lock so other threads can enqueue while the handler runs. On
          // failure the current job is cleared so the worker can take the next one.
          try { Out_Execute_Job(job); }
          catch (Exception ex)
          {
            Out_Log_Error($"{LogPrefix}Out_Execute_Job Exception: {ex}");
            lock (_sync) { if (_currentJob == job) { _currentJob = null; } }
          }
        }
      }
      catch (Exception ex) { Out_Log_Error($"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}"); }
    }

    #endregion

    #region IsCommanderRunning

    private bool IsCommanderRunning()
    {
      return CommanderInstance.Instance.IsStarted;
    }

    #endregion

    #region In_...

    public void In_JobFinished()
    {
      lock (_sync)
      {
        _currentJob = null;
      }
      Update_Registry();
    }

    public void In_CleanUp()
    {
      lock (_sync)
      {
        _isCloseThread = true;
      }
      _process_JobList_Event.Set();
    }

    #endregion
  }
}
