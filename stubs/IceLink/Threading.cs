// Stand-in for the IceLink core library (media engine, not served): threads, timers and conditions.
using System.Threading;

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// A background thread that runs a loop given the thread itself.
    /// </summary>
    public class ManagedThread
    {
        private readonly Thread _Thread;

        public ManagedThread(Action1<ManagedThread> loop)
        {
            _Thread = new Thread(() => loop(this)) { IsBackground = true };
        }

        public void Start()
        {
            _Thread.Start();
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }

    /// <summary>
    /// Wait and wake-up used inside lock (condition) { ... }.
    /// </summary>
    public class ManagedCondition
    {
        public void Pulse()
        {
            Monitor.PulseAll(this);
        }

        public void Halt()
        {
            Monitor.Wait(this);
        }
    }

    /// <summary>
    /// Calls the callback on its own thread, then waits the interval, until stopped.
    /// </summary>
    public class ManagedTimer
    {
        private readonly int _Interval;
        private readonly Action0 _Callback;
        private volatile bool _Running;
        private Thread _Thread;

        public ManagedTimer(int interval, Action0 callback)
        {
            _Interval = interval;
            _Callback = callback;
        }

        public static int PerSecondInterval(double perSecond)
        {
            return (int)(1000 / perSecond);
        }

        public void Start()
        {
            _Running = true;
            _Thread = new Thread(() =>
            {
                while (_Running)
                {
                    _Callback();
                    Thread.Sleep(_Interval);
                }
            }) { IsBackground = true };
            _Thread.Start();
        }

        public Future<object> StopAsync()
        {
            _Running = false;
            var thread = _Thread;
            return Promise<object>.WrapAsync(() => thread?.Join());
        }
    }
}
