/*
 * Lets callers query a host's disposed and connected state and its last session access time, and
 * delivers faulted and closed notifications.
 */
using System;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public interface IVDSingleProcessServiceHostNotification
    {
        bool IsDisposed();
        bool IsConnected();
        DateTime GetLastSessionAccessTime();
        void OnFaulted();
        void OnClosed();
    }
}
