/*
 * Event data for a dashboard failure that pairs an ErrorType (a general exception or the WebView2
 * category) with its Exception; both are fixed at construction.
 */
using System;

namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// Describes an error that occurred in the dashboard.
    /// </summary>
    public class DashboardErrorEventArgs : EventArgs
    {
        public enum ErrorType
        {
            Exception = 0,
            WebView2 = 1
        }
        public ErrorType Error { get; }
        public Exception Exception { get; }
        public DashboardErrorEventArgs(ErrorType a_error, Exception a_exception)
        {
            Error = a_error;
            Exception = a_exception;
        }
    }
}
