/*
 * Polls a caller-supplied availability check on a timer until the data source answers, and reports
 * each result through OnStateChanged. Start stores the connection parameters and creates a
 * System.Threading.Timer that calls Retry2ConnectProc every retryInSeconds, with the first call
 * after the same delay. A failed or throwing check raises NotAvailable and polling continues; a
 * successful check stops the timer and raises Available.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public class VDDataSourceAvailable<TConnectionParams>
    {
        public event Action<State> OnStateChanged;
        public enum State
        {
            Available    = 0,
            NotAvailable = 1, 
        }

        Timer                                        _checkAvailabilityTimer;
        readonly Func<TConnectionParams, bool>       _checkAvailability;
        readonly int                                 _retryInSeconds;
        readonly IATLoggingEx                        _logging;

        TConnectionParams                            _connectionParams;
        
        public string                               LastError { get; private set; }

        public VDDataSourceAvailable(Func<TConnectionParams, bool> callbackToCheckAvailability, Int32 retryInSeconds, IATLoggingEx logging                /*true if available */)
        {
            _checkAvailability      = callbackToCheckAvailability;
            _retryInSeconds         = retryInSeconds;
            _logging                = logging;
        }

        public void Start(TConnectionParams connectionParams)
        {
            // The parameters are replaced on every call, even when the timer already exists, so a
            // running poll uses the newest ones from its next tick on.
            _connectionParams = connectionParams;

            if (_checkAvailabilityTimer != null)
                return;

            try
            {
                var retryTimeSpan = TimeSpan.FromSeconds(_retryInSeconds);
                // Due time and period are the same. A negative value makes the constructor throw;
                // the exception is swallowed and the timer stays null, so a later Start can try
                // again.
                _checkAvailabilityTimer = new Timer(Retry2ConnectProc, null, retryTimeSpan, retryTimeSpan);
            }
            catch (Exception)
            {
            }
        }

        void Retry2ConnectProc(object a_val)
        {
            // Clear security context initialized in this thread, since retry are not done within the user's context
            AuthenticationCallContext.DeleteContext();

            // Nothing is checked until parameters have been supplied.
            if (_connectionParams == null)
                return;

            // Cleared before each check, so it holds only the error of the latest check.
            LastError       = string.Empty;
                                                                                
            // perform the NOT thread save cal to the callback which allows to gat more information from the sender.
            var _available  = true;
            try
            {
                _available              = _checkAvailability(_connectionParams);   // true if available
            }
            catch (Exception ex)
            {
                LastError               = ex.ToString();
                _available              = false;
            }

            try
            {
                if (_available)
                {
                    // Stopping first sets the timer to null, so a Start called from an Available
                    // handler creates a new timer.
                    Stop();
                    OnStateChanged(State.Available);
                }
                else 
                {
                    // The timer keeps running, so the check repeats after retryInSeconds. If no
                    // handler is attached, invoking the null event throws and the catch ignores
                    // it.
                    OnStateChanged(State.NotAvailable);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Stop()
        {
            if (_checkAvailabilityTimer == null)
                return;

            try
            {
                // prevent concurrence disposing (Timer.Dispose can be called multiple times by multiple threads)
                //      http://stackoverflow.com/a/3854654 
                //      https://msdn.microsoft.com/en-us/library/b97tkt95.aspx
                _checkAvailabilityTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _checkAvailabilityTimer.Dispose();
                _checkAvailabilityTimer = null;
            }
            catch (Exception)
            {
            }
        }
    }
}
