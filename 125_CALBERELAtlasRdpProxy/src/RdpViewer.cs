/*
 * Wraps one viewer's side of a remote desktop session. Static Init stores the Unity container and
 * the client connector that all viewers share. StartSession gets a Dispatcher for the connection
 * string and binds the viewer to it. Connect, ReverseConnect, Disconnect, StopContinue,
 * TriggerWholeFrame and GetSnapshot then forward to that Dispatcher by the viewer's Id. The
 * Dispatcher reports back through the internal Handle_ methods, which queue the raising of the
 * public events on m_eventQueue and keep the connected flag, while ProcessNewSnapshot raises
 * OnNewSnapshot directly. Calls carrying browser bandwidth and latency store them and push them to
 * the performance counters, and public methods log exceptions instead of throwing.
 */
using RdpProxyUtils;
using System;
using System.Threading;
using Unity;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.RdpProxy
{
    #region RdpViewer

    public class RdpViewer
    {
        #region OnConnectionFailedEventArgs

        /// <summary>
        /// Sent with OnConnectionFailed; TimeoutOccurred copies the flag the Dispatcher passes to
        /// Handle_OnConnectionFailed.
        /// </summary>
        public class OnConnectionFailedEventArgs: EventArgs
        {
            public bool TimeoutOccurred;
        }

        #endregion

        #region OnErrorEventArgs

        public class OnErrorEventArgs: EventArgs
        {
            public string Error;
        }

        #endregion

        #region OnReverseConnectionStringEventArgs

        /// <summary>
        /// Carries the three values Handle_OnReverseConnectionString receives, unchanged, to
        /// OnReverseConnectionString subscribers.
        /// </summary>
        public class OnReverseConnectionStringEventArgs: EventArgs
        {
            public string ReverseConnectionString;
            public string ConnectionString;
            public ATUri SharerUri;
        }

        #endregion

        #region OnNewSnapshotEventArgs

        /// <summary>
        /// Built by the Dispatcher in GetOnNewSnapshotEventArgs, not by this class;
        /// ProcessNewSnapshot only forwards it to subscribers.
        /// </summary>
        public class OnNewSnapshotEventArgs: EventArgs
        {
            public bool BigSnapshotExpected;
            public bool FinalQualityExpected;
        }

        #endregion

        #region Const

        /// <summary>
        /// Tuning values for connection, bandwidth, quality and CPU reduction; this class only
        /// declares them, and none of them is read by RdpViewer's own code.
        /// </summary>
        public static class Const
        {
        #region Connection timeouts and parameters

            internal const int ReverseConnectTimeout = 15000;
            public const int LevelUpTimeout = 30000;
            public const int LevelUpGappingTime = 3000;
            public const int WaitForSnapshotOnSemaphoreTimeout = 500;
            public const int ForceSendFrameTimeoutMin = 10;
            public const int ForceSendFrameTimeoutMax = 30;

        #endregion

        #region Quality and bandwidth parameters

            /// <summary>
            /// BandwidthLow is one eighth of BandwidthDefault, and BandwidthUpperLimit is 1.25
            /// times BandwidthDefault.
            /// </summary>
            public const int BandwidthDefault = 8388608;
            public const int BandwidthLow = 1048576;
            public const double BandwidthLowHysteresisPercent = 1.4;
            public const int BandwidthUpperLimit = 10485760;
            public const int SmoothBandwidth = 5;
            public const int SamplingInterval = 250;

        #endregion

        #region Progressive JPEG paramerters

            public const int FirstFrameDelay = 1000;

        #endregion

        #region Event processing

            internal const int EventQueueCollectionTime = 2000;

        #endregion

            public const int FinalQuality = 90;
            public const int LowestQuality = 30;

        #region Cpu reduction parameters

            public const int ReduceCpuDelay = 5;
            public const int ReduceCpuLimit = 85;
            /// <summary>
            /// These evaluate to 15360 and 307200, written as multiples of 1024.
            /// </summary>
            public const int ReduceCpuDataLimit = 15 * 1024;
            public const int ReduceCpuTotalDataLimit = 300 * 1024;
            public const int ReduceCpuLevelUpTimeout = 5000;
        #endregion
        }

        #endregion

        #region private vars

        /// <summary>
        /// Shared counter behind the per-instance log id; incremented with Interlocked so that
        /// constructors running at the same time get distinct numbers.
        /// </summary>
        private static long s_logidNo = 0;
        /// <summary>
        /// Starts as RdpViewer plus a ten-digit number, and StartSession appends the Dispatcher's
        /// LogId to it.
        /// </summary>
        private string m_logid = string.Empty;
        internal string LogId
        {
            get { return m_logid; }
        }

        internal ATGuid Id
        {
            get;
            private set;
        }

        internal string PerfCounterInstanceName
        {
            get;
            private set;
        }

        /// <summary>
        /// Incremented by TriggerWholeFrame, StopContinue's stop branch and its continue branch
        /// respectively, pushed to the performance counters after each change and read by
        /// GetViewerInfo.
        /// </summary>
        internal long m_counterTriggerFrame;
        internal long m_counterStop;
        internal long m_counterContinue;

        /// <summary>
        /// Shared by every viewer and set by Init, then handed to Dispatcher.GetDispatcher in
        /// StartSession, so Init must run before any StartSession or nulls are passed on.
        /// </summary>
        private static IUnityContainer s_unity;
        private static ATClientConnector s_connector;
        /// <summary>
        /// Set by StartSession and cleared by Destroy; every forwarding method dereferences it, so
        /// calls before StartSession or after Destroy throw inside their try block and are only
        /// logged.
        /// </summary>
        private Dispatcher m_dispatcher;
        /// <summary>
        /// The Handle_ methods enqueue their event raising here as actions instead of invoking
        /// subscribers directly.
        /// </summary>
        private ATTaskQueueEx m_eventQueue;
        /// <summary>
        /// True only after the queued Handle_OnConnectionEstablished action runs, until a failure,
        /// termination or new StartSession; GetSnapshot and ProcessNewSnapshot do nothing while it
        /// is false.
        /// </summary>
        private bool m_connected;
        /// <summary>
        /// Latest values given in StartSession, StopContinue, TriggerWholeFrame or GetSnapshot;
        /// reported to the counters and by GetViewerInfo.
        /// </summary>
        private int m_browserBandwidth;
        private int m_browserLatency;

        #endregion

        #region Init/Deinit

        private static object s_sync = new object();
        /// <summary>
        /// Makes Init take effect once: later calls until Deinit keep the first container and
        /// connector.
        /// </summary>
        private static bool s_initDone = false;

        public static void Init(IUnityContainer a_unity, ATClientConnector a_connector)
        {
            // Null arguments throw even when Init already ran, because these checks come before
            // the s_initDone test.
            if (a_unity == null)
            {
                throw new System.ArgumentNullException("a_unity", "Init");
            }
            if (a_connector == null)
            {
                throw new System.ArgumentNullException("a_connector", "Init");
            }

            if (s_initDone)
            {
                return;
            }
            s_unity = a_unity;
            s_connector = a_connector;
            s_initDone = true;
        }

        public static void Deinit()
        {
            // Deinit only clears the flag; the stored container and connector stay until the next
            // Init overwrites them.
            if (!s_initDone)
                return;
            s_initDone = false;
        }
        #endregion

        public RdpViewer(ATGuid a_id, string a_perfCounterInstanceName)
        {
            // Example: the first viewer created gets RdpViewer0000000001, since D10 pads the
            // number to ten digits.
            m_logid = string.Format("RdpViewer{0:D10}", System.Threading.Interlocked.Increment(ref s_logidNo));
            this.Id = a_id;
            this.m_eventQueue = new ATTaskQueueEx(null);
            this.PerfCounterInstanceName = a_perfCounterInstanceName;
            Log.Common.INFO(() =>
            {
                return string.Format("RdpViewer Constructor\n Id: {0}\n LogId: {1}\n PerfCounterInstanceName: {2}", this.Id, this.m_logid, this.PerfCounterInstanceName);
            });
        }

        #region Events

        public event EventHandler OnConnectionEstablished;
        public event EventHandler OnConnectionTerminated;
        public event EventHandler<OnConnectionFailedEventArgs> OnConnectionFailed;
        public event EventHandler<OnErrorEventArgs> OnError;
        public event EventHandler<OnReverseConnectionStringEventArgs> OnReverseConnectionString;
        // NOTE: OnNewSnapshot: Informiert den Anwender der RdpViewer Klasse, das ein neuer Snapshot bereit steht.
        // Der Anwender kann dann mittels RdpViewer.GetSnapshot den Snapshot abholen
        public event EventHandler<OnNewSnapshotEventArgs> OnNewSnapshot;

        #endregion Events


        #region Public methods

        /// <summary>
        /// Must run before Connect or ReverseConnect. Returns false when no Dispatcher is obtained
        /// or anything throws, true once the viewer is bound; the password is logged as ***.
        /// </summary>
        public bool StartSession(string a_connectionString, string a_name, string a_password, ATUri a_sharerUri, int a_bandwidth, int a_latency, string a_visibilityState)
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer StartSession begin:\n Viewer:{0}\n ConnectionString:{1}\n Name:{2}\n Password:{3}\n Bandwidth:{4}\n [{5}]",
                        this.PerfCounterInstanceName, a_connectionString, a_name, "***", a_bandwidth, m_logid);
                });
                m_browserBandwidth = a_bandwidth;
                m_browserLatency = a_latency;
                // Passing this lets the Dispatcher reach the viewer's internal Handle_ methods and
                // ProcessNewSnapshot.
                m_dispatcher = Dispatcher.GetDispatcher(this, a_connectionString, a_name, a_password, s_unity, s_connector, a_sharerUri, a_bandwidth);
                if (m_dispatcher == null)
                {
                    Log.Common.INFO(() =>
                    {
                        return string.Format("Failed to get dispatcher \n Viewer:{0}", PerfCounterInstanceName);
                    });
                    return false;
                }
                // Appends to the current id, so a second StartSession on the same viewer appends
                // again.
                m_logid += m_dispatcher.LogId;
                // A new session starts disconnected until Handle_OnConnectionEstablished's queued
                // action runs.
                m_connected = false;

                CounterServicesWebMeeting.Instance.Bandwith_SetValue(PerfCounterInstanceName, m_browserBandwidth, m_browserLatency);

                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer StartSession end:\n Viewer:{0}\n [{1}]",
                       PerfCounterInstanceName, m_logid);
                });
                return true;
            }
            catch (Exception e)
            {
                Log.Common.WARNING(() =>
                {
                    return string.Format("StartSession Exception:\n {0}\n Viewer:{1}", e, PerfCounterInstanceName);
                });
                return false;
            }

        }

        public void Connect()
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer Connect called\n Viewer:{0}\n [{1}]", PerfCounterInstanceName, m_logid);
                });
                // Exceptions are logged at ERROR and swallowed; Connect has no return value to
                // report them.
                m_dispatcher.Connect(this);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() => { return string.Format("Connect Exception:\n {0}\nViewer{1}", e, PerfCounterInstanceName); });
            }
        }

        public void ReverseConnect()
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer ReverseConnect called\n Viewer:{0}\n [{1}]", PerfCounterInstanceName, m_logid);
                });
                m_dispatcher.ReverseConnect(this);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() => { return string.Format("ReverseConnect Exception:\n {0}\nViewer{1}", e, PerfCounterInstanceName); });
            }
        }

        public void Disconnect()
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer Disconnect called\n Viewer:{0}\n [{1}]", PerfCounterInstanceName, m_logid);
                });
                m_dispatcher.Disconnect(this);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() => { return string.Format("Disconnect Exception:\n {0}\nViewer{1}", e, PerfCounterInstanceName); });
            }
        }


        public void Destroy()
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("RdpViewer Destroy called\n Viewer:{0}\n [{1}]", PerfCounterInstanceName, m_logid);
                });
                if (m_dispatcher == null)
                {
                    return;
                }
                m_dispatcher.RemoveViewer(this, true);
                // Clearing the reference makes a second Destroy, such as one from a Handle_
                // method's catch block, return early.
                m_dispatcher = null;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() => { return string.Format("Destroy Exception:\n {0}\nViewer{1}", e, PerfCounterInstanceName); });
            }

        }

        /// <summary>
        /// a_stop true pauses snapshot sending for this viewer's Id, false resumes it; in both
        /// cases the bandwidth and latency are recorded first.
        /// </summary>
        public void StopContinue(bool a_stop, int a_bandwidth, int a_latency)
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("StopContinue '{0}'\n Viewer: {1}\n Bandwidth: {2}\n[{3}]", a_stop ? "STOP" : "CONTINUE", PerfCounterInstanceName, a_bandwidth, m_logid);
                });

                m_browserBandwidth = a_bandwidth;
                m_browserLatency = a_latency;
                CounterServicesWebMeeting.Instance.Bandwith_SetValue(PerfCounterInstanceName, m_browserBandwidth, m_browserLatency);

                if (a_stop)
                {
                    m_dispatcher.StopSendingSnapshot(this.Id);

                    m_counterStop++;
                    CounterServicesWebMeeting.Instance.CounterStopContinue_SetValue(PerfCounterInstanceName, true, m_counterStop, m_counterContinue);
                }
                else
                {
                    m_dispatcher.ContinueSendingSnapshot(this.Id, PerfCounterInstanceName, a_bandwidth);

                    m_counterContinue++;
                    CounterServicesWebMeeting.Instance.CounterStopContinue_SetValue(PerfCounterInstanceName, false, m_counterStop, m_counterContinue);

                    // NOTE: Nach der Aufhebung der Unterbrechung, wird nun umgehend ein neuer, d.h. der aktuelle Frame erzeugt
                    this.ProcessNewSnapshot();
                }
            }
            catch (Exception e)
            {
                Log.Common.WARNING(() =>
                {
                    return string.Format("StopContinue Exception: {0}\nViewer: {1}", e, PerfCounterInstanceName);
                });
            }
        }

        /// <summary>
        /// Same bookkeeping as StopContinue's continue branch, but asks the Dispatcher for a whole
        /// frame and counts it in m_counterTriggerFrame.
        /// </summary>
        public void TriggerWholeFrame(int a_bandwidth, int a_latency)
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("TriggerWholeFrame\n Viewer: {0}\n Bandwidth: {1}\n [{2}]", PerfCounterInstanceName, a_bandwidth, m_logid);
                });

                m_browserBandwidth = a_bandwidth;
                m_browserLatency = a_latency;
                CounterServicesWebMeeting.Instance.Bandwith_SetValue(PerfCounterInstanceName, m_browserBandwidth, m_browserLatency);

                m_dispatcher.TriggerWholeFrame(this.Id, this.PerfCounterInstanceName, a_bandwidth);
                m_counterTriggerFrame++;
                CounterServicesWebMeeting.Instance.CounterTriggerFrame_SetValue(PerfCounterInstanceName, m_counterTriggerFrame);

                // NOTE: Nun umgehend ein neuer, d.h. der aktuelle Frame erzeugt
                this.ProcessNewSnapshot();
            }
            catch (Exception e)
            {
                Log.Common.WARNING(() =>
                {
                    return string.Format("TriggerWholeFrame Exception: {0}\nViewer: {1}", e, PerfCounterInstanceName);
                });
            }
        }


        /// <summary>
        /// Returns null when not connected, when the Dispatcher has no snapshot, or on an
        /// exception, which is logged only at INFO level; the return value does not tell these
        /// cases apart.
        /// </summary>
        public Snapshot GetSnapshot(int a_bandwidth, int a_latency)
        {
            try
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("GetSnapshot\n Viewer: {0}\n Bandwidth: {1}\n [{2}]", PerfCounterInstanceName, a_bandwidth, m_logid);
                });

                m_browserBandwidth = a_bandwidth;
                m_browserLatency = a_latency;
                CounterServicesWebMeeting.Instance.Bandwith_SetValue(PerfCounterInstanceName, m_browserBandwidth, m_browserLatency);

                if (!m_connected)
                {
                    Log.Common.INFO(() =>
                    {
                        return string.Format("GetSnapshot\nViewer: {0}\nViewer is not connected", PerfCounterInstanceName);
                    });
                    return null;
                }

                Snapshot snapshot = m_dispatcher.GetSnapshot(this.Id, this.PerfCounterInstanceName, a_bandwidth);

                if (snapshot == null)
                {
                    Log.Common.INFO(() =>
                    {
                        return string.Format("GetSnapshot\nViewer: {0}\nSnapshot: NULL", PerfCounterInstanceName);
                    });
                }
                else
                {
                    Log.Common.INFO(() =>
                    {
                        return string.Format("GetSnapshot\nViewer: {0}\nSnapshot: {1}", PerfCounterInstanceName, snapshot.ToString());
                    });
                }

                return snapshot;
            }
            catch (Exception e)
            {
                Log.Common.INFO(() =>
                {
                    return string.Format("GetSnapshot Exception: {0}\nViewer: {1}", e, PerfCounterInstanceName);
                });
                return null;
            }
        }


        /// <summary>
        /// Returns an empty string, not null, when the Dispatcher call throws, which includes calls
        /// before StartSession.
        /// </summary>
        public string GetSessionInfo()
        {
            try
            {
                return m_dispatcher.GetSessionInfo();
            }
            catch (Exception e)
            {
                Log.Common.WARNING(() =>
                {
                    return string.Format("GetSessionInfo Exception: {0}\nViewer: {1}", e, PerfCounterInstanceName);
                });
                return string.Empty;
            }
        }

        public string GetViewerInfo()
        {
            // Bandwidth is divided by 1024 in integer arithmetic, so 8388608 prints as 8192 and
            // anything below 1024 as 0; the Id field prints PerfCounterInstanceName, not the Id
            // property.
            return string.Format("Id:{0} CounterTriggerFrame:{1} CounterStop:{2} CounterContinue:{3} Bandwidth:{4} kbit/s Latency:{5} ms", PerfCounterInstanceName, m_counterTriggerFrame, m_counterStop, m_counterContinue, m_browserBandwidth / 1024, m_browserLatency);
        }

        #endregion Public methods

        #region Handle events of RdpViewer Client incoming from Dispatcher

        /// <summary>
        /// Each Handle_ method wraps its work in an action on m_eventQueue, so m_connected changes
        /// when that action runs, not when the Dispatcher calls; a throwing subscriber is logged
        /// and the viewer is destroyed.
        /// </summary>
        internal void Handle_OnConnectionEstablished()
        {
            m_eventQueue.EnqueueAction(() =>
            {
                try
                {
                    m_connected = true;
                    if (this.OnConnectionEstablished != null)
                    {
                        // Passes null instead of EventArgs.Empty, so subscribers must not read the
                        // args argument.
                        this.OnConnectionEstablished(this, null);
                    }
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in OnConnectionEstablished: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
                    this.Destroy();
                }
            });
        }

        internal void Handle_OnConnectionFailed(bool a_bTimeout)
        {
            m_eventQueue.EnqueueAction(() =>
            {
                try
                {
                    // Cleared before subscribers are notified, so a subscriber that calls
                    // GetSnapshot gets null.
                    m_connected = false;
                    if (this.OnConnectionFailed != null)
                    {
                        this.OnConnectionFailed(this, new OnConnectionFailedEventArgs { TimeoutOccurred = a_bTimeout });
                    }
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in OnConnectionFailed: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
                    this.Destroy();
                }
            });
        }

        internal void Handle_OnConnectionTerminated()
        {
            m_eventQueue.EnqueueAction(() =>
            {
                try
                {
                    m_connected = false;
                    if (this.OnConnectionTerminated != null)
                    {
                        this.OnConnectionTerminated(this, null);
                    }
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in OnConnectionTerminated: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
                    this.Destroy();
                }
            });
        }

        /// <summary>
        /// Unlike the connection handlers, this leaves m_connected as it is.
        /// </summary>
        internal void Handle_OnError(string a_error)
        {
            m_eventQueue.EnqueueAction(() =>
            {
                try
                {
                    if (this.OnError != null)
                    {
                        this.OnError(this, new OnErrorEventArgs { Error = a_error });
                    }
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in OnError: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
                    this.Destroy();
                }
            });
        }

        /// <summary>
        /// Also leaves m_connected unchanged and forwards the three values as given.
        /// </summary>
        internal void Handle_OnReverseConnectionString(string a_reverseConnectionString, string a_connectionString, ATUri a_sharerUri)
        {
            m_eventQueue.EnqueueAction(() =>
            {
                try
                {
                    if (this.OnReverseConnectionString != null)
                    {
                        this.OnReverseConnectionString(this, new OnReverseConnectionStringEventArgs { ReverseConnectionString = a_reverseConnectionString, ConnectionString = a_connectionString, SharerUri = a_sharerUri });
                    }
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in OnReverseConnectionString: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
                    this.Destroy();
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread, not through m_eventQueue, and is also called by
        /// StopContinue and TriggerWholeFrame. It does nothing while disconnected, and with no
        /// subscriber it neither asks the Dispatcher for args nor increments the per-second
        /// counter.
        /// </summary>
        internal void ProcessNewSnapshot()
        {
            try
            {
                if (!m_connected)
                {
                    Log.Common.WARNING(() => { return string.Format("RdpViewer.ProcessNewSnapshot: Viewer is not connected\n[{0}]\n{1}", m_logid, PerfCounterInstanceName); });
                    return;
                }

                if (this.OnNewSnapshot != null)
                {
                    OnNewSnapshotEventArgs e = m_dispatcher.GetOnNewSnapshotEventArgs(this.Id);
                    this.OnNewSnapshot(this, e);
                    CounterServicesWebMeeting.Instance.OnNewSnapshotCountPerSecond_Increment(PerfCounterInstanceName);
                }
            }
            catch (Exception e)
            {
                // Unlike in the Handle_ methods, an exception here is only logged and the viewer
                // is not destroyed.
                Log.Common.ERROR(() => { return string.Format("RdpViewer Exception in ProcessNewSnapshot: {0}\n[{1}]\n{2}", e, m_logid, PerfCounterInstanceName); });
            }
        }

        #endregion Handle events of RdpViewer Client incoming from Dispatcher
    }

    #endregion RdpViewer
}
