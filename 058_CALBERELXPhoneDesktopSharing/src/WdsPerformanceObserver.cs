/*
 * Samples Windows performance counters about once a second while observing is active, and writes
 * the non-zero values to the desktop-sharing log. StartObservingAsync builds the counter list on
 * its first call only, cancels any earlier sampling loop and starts a new one on the thread pool.
 * StopObserving clears the active flag and cancels that loop. The loop calls TracePerformance,
 * which can also be called directly and does nothing unless observing is active and debug logging
 * is on. A lock guards the counter list and the cancellation source, and the loop ends by itself
 * after sixty minutes.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALBEREL.XPhone.DesktopSharing
{
    /// <summary>
    /// Measures performance counters during a webmeeting.
    /// </summary>
    internal class WdsPerformanceObserver
    {
        #region ctors/dtor

        internal WdsPerformanceObserver()
        {
            m_lock = new object();
            m_performanceCounters = new List<PerformanceCounter>();
        }

        #endregion ctors/dtor


        #region Public/ITC interface

        /// <summary>
        /// Any exception is logged as a warning and not rethrown, so the caller gets no failure
        /// signal. Despite its name, the method returns void as soon as the loop is scheduled.
        /// </summary>
        internal void StartObservingAsync(string a_logMessage)
        {
            try
            {
                lock (m_lock)
                {
                    // Cancelling the previous source first stops a loop started by an earlier
                    // call, so repeated starts do not leave two loops sampling.
                    if (m_taskCancellation != null && !m_taskCancellation.IsCancellationRequested)
                    {
                        m_taskCancellation.Cancel();
                    }

                    // Counters are created once per instance; later starts reuse the same list.
                    InitializePerformanceCounters();

                    m_taskCancellation = new CancellationTokenSource();
                    m_active = true;
                    WdsLog.DesktopSharing.TRACE("Start performance observing\n" + a_logMessage);
                    // The token is also passed to Task.Run, so if cancellation comes before the
                    // task starts, the loop body never runs.
                    Task.Run(() =>
                    {
                        HandlePerformanceTrace(m_taskCancellation.Token);
                    }, m_taskCancellation.Token);
                }
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"Start performance observing failed\n{a_logMessage}\nException: {a_ex}");
            }
        }

        /// <summary>
        /// Clearing the flag stops direct TracePerformance calls from logging as well, not only the
        /// background loop.
        /// </summary>
        internal void StopObserving(string a_logMessage)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE("Stop performance observing\n" + a_logMessage);
                lock (m_lock)
                {
                    m_active = false;
                    if (m_taskCancellation != null && !m_taskCancellation.IsCancellationRequested)
                    {
                        WdsLog.DesktopSharing.TRACE("Cancel task\n" + a_logMessage);
                        m_taskCancellation.Cancel();
                    }
                }
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"Stop performance observing failed\n{a_logMessage}\nException: {a_ex}");
            }
        }

        internal void TracePerformance(string a_logMessage)
        {
            try
            {
                // This check comes before the log-level test and the lock, so calls made while
                // inactive return at once.
                if (!m_active)
                {
                    return;
                }

                // Sampling only happens at debug level, even though the result is written with
                // TRACE.
                if (!WdsLog.DesktopSharing.IsLogEnabled(ATLogLevel.Debug))
                {
                    return;
                }

                var values = string.Empty;
                lock (m_lock)
                {
                    foreach (var counter in m_performanceCounters)
                    {
                        
                        try
                        {
                            // NextValue returns a float and the cast truncates it, so a reading of
                            // 0.7 becomes 0 and is not logged. The first NextValue call on a rate
                            // counter such as % Processor Time returns 0, so the first sample
                            // lacks those lines.
                            var value = (long)counter.NextValue();
                            if (value != 0)
                            {
                                values += $"{counter.CategoryName}, {counter.CounterName}, {counter.InstanceName}: {value}\n";
                            }
                        }
                        catch
                        {
                            // Ignore single performance counter nextValue() failures
                        }
                    }
                }
                WdsLog.DesktopSharing.TRACE(a_logMessage + "\n" + values);
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"TracePerformance failed\nException: {a_ex}");
            }
        }

        /// <summary>
        /// Each pass checks for cancellation, logs a sample and waits one second. The loop stops
        /// once 60 minutes have passed since the start; a loop started at 10:00 ends at the first
        /// check after 11:00. On cancellation, ThrowIfCancellationRequested or Task.Delay throws,
        /// and the catch logs the ending as a trace, so a normal stop ends in that branch.
        /// </summary>
        private async void HandlePerformanceTrace(CancellationToken a_cancellationToken)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE("HandlePerformanceTrace started");
                if (a_cancellationToken.IsCancellationRequested) { a_cancellationToken.ThrowIfCancellationRequested(); }

                // Elapsed time is measured in UTC, so a daylight-saving change does not stretch or
                // shorten the 60 minutes.
                var dtStarted = DateTime.UtcNow;

                do
                {
                    if (a_cancellationToken.IsCancellationRequested) { a_cancellationToken.ThrowIfCancellationRequested(); }

                    // The label uses local time, formatted with the invariant culture so it reads
                    // the same on every system locale.
                    TracePerformance("Task: " + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    await Task.Delay(1000, a_cancellationToken);

                    if (a_cancellationToken.IsCancellationRequested) { a_cancellationToken.ThrowIfCancellationRequested(); }

                } while (((TimeSpan)(DateTime.UtcNow - dtStarted)).TotalMinutes < 60);

                WdsLog.DesktopSharing.TRACE("HandlePerformanceTrace finished");
            }
            catch(Exception a_ex)
            {
                WdsLog.DesktopSharing.TRACE($"HandlePerformanceTrace finished\nException: {a_ex}");
            }
        }

        /// <summary>
        /// The counter is opened read-only. If creation fails, for example because the category is
        /// missing, the error is logged and the counter is left out, so the list holds only
        /// counters that could be created.
        /// </summary>
        private void AddPerformanceCounter(string a_categoryName, string a_counterName)
        {
            try
            {
                var counter = new PerformanceCounter(a_categoryName, a_counterName, true);
                m_performanceCounters.Add(counter);
                WdsLog.DesktopSharing.TRACE($"Performance counter successfully created\n{counter.CategoryName}, {counter.CounterName}\n{counter.CounterHelp}");
            }
            catch(Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"CreatePerformanceCounter1 failed\nPerformance counter: {a_categoryName}, {a_counterName}\nException: {a_ex}");
            }
        }

        private void AddPerformanceCounter(string a_categoryName, string a_counterName, string a_instanceName)
        {
            try
            {
                var counter = new PerformanceCounter(a_categoryName, a_counterName, a_instanceName, true);
                m_performanceCounters.Add(counter);
                WdsLog.DesktopSharing.TRACE($"Performance counter successfully created\n{counter.CategoryName}, {counter.CounterName}, {counter.InstanceName}\n{counter.CounterHelp}");
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"CreatePerformanceCounter2 failed\nPerformance counter: {a_categoryName}, {a_counterName}, {a_instanceName}\nException: {a_ex}");
            }
        }

        /// <summary>
        /// Adds one counter per instance for each name, so 2 network adapters and 3 names give 6
        /// counters. If listing the instances fails, the whole category is skipped. A failure on a
        /// single counter is handled inside AddPerformanceCounter and the others are still added.
        /// </summary>
        private void AddPerformanceCounterAllInstances(string a_categoryName, string[] a_counterNames)
        {
            try
            {
                var category = new PerformanceCounterCategory(a_categoryName);
                var instanceNames = category.GetInstanceNames();
                foreach (var instanceName in instanceNames)
                {
                    foreach (var counterName in a_counterNames)
                    {
                        AddPerformanceCounter(a_categoryName, counterName, instanceName);
                    }
                }
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"CreatePerformanceCounter3 failed\nPerformance counter: {a_categoryName}\nException: {a_ex}");
            }
        }

        private void AddPerformanceCounterAllRdpInstances(string a_categoryName)
        {
            try
            {
                var category = new PerformanceCounterCategory(a_categoryName);
                var instanceNames = category.GetInstanceNames().Where(e => e.StartsWith("RDP")).ToList();
                foreach (var instanceName in instanceNames)
                {
                    try
                    {
                        var counterNames = category.GetCounters(instanceName).Select(e => e.CounterName).ToList();
                        foreach (var counterName in counterNames)
                        {
                            AddPerformanceCounter(a_categoryName, counterName, instanceName);
                        }
                    }
                    catch(Exception a_ex)
                    {
                        WdsLog.DesktopSharing.WARNING($"CreatePerformanceCounter4 failed\nPerformance counter: {a_categoryName}, {instanceName}\nException: {a_ex}");
                    }
                }
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"CreatePerformanceCounter5 failed\nPerformance counter: {a_categoryName}\nException: {a_ex}");
            }
        }

        /// <summary>
        /// m_initialized is set before any counter is added. If creation fails partway, later
        /// starts do not retry and keep whatever counters were created.
        /// </summary>
        private void InitializePerformanceCounters()
        {
            lock (m_lock)
            {
                try
                {
                    if (m_initialized) { return; }

                    m_initialized = true;

                    if (m_performanceCounters.Count > 0)
                    {
                        return;
                    }

                    // The Process category names its instances by process name, so the current
                    // process's counters are looked up by this name.
                    var currentProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

                    AddPerformanceCounter("Processor", "% Processor Time", "_Total");
                    AddPerformanceCounter("Processor", "% Idle Time", "_Total");
                    AddPerformanceCounter("Process", "% Processor Time", currentProcessName);
                    AddPerformanceCounter("Memory", "Available MBytes");
                    AddPerformanceCounter("Process", "Private Bytes", currentProcessName);
                    AddPerformanceCounter("Process", "Page File Bytes", currentProcessName);
                    AddPerformanceCounter("Process", "Working Set", currentProcessName);
                    // Covers the network interfaces that exist at this moment; adapters added
                    // later are not sampled.
                    AddPerformanceCounterAllInstances("Network Interface", new[] { "Bytes Sent/sec", "Bytes Received/sec", "Packets Received Errors" });
                }
                catch (Exception a_ex)
                {
                    WdsLog.DesktopSharing.WARNING($"InitializePerformanceCounters failed\nException: {a_ex}");
                }
            }
        }
        #endregion Public/ITC interface


        #region Member variables

        readonly object m_lock;
        readonly List<PerformanceCounter> m_performanceCounters;

        /// <summary>
        /// Source for the running sampling loop. It is replaced on each start and cancelled by stop
        /// or by the next start.
        /// </summary>
        CancellationTokenSource m_taskCancellation;
        /// <summary>
        /// Set by start and cleared by stop; TracePerformance only logs while it is true.
        /// </summary>
        bool m_active;
        bool m_initialized;
        #endregion Member variables
    }
}
